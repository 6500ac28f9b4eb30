namespace DalvaLin.Interpreters.ClientAPI {
    using System;
    using System.Runtime.Serialization;
    
    
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ClientAPI.IClientAPI")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface IClientAPI {
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientAPI/CreateJob", ReplyAction="http://tempuri.org/IClientAPI/CreateJobResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DalvaLin.Common.FileSystemSourceConfiguration))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DalvaLin.Common.GoogleAuthorizationData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DalvaLin.Common.AmazonS3DestinationConfiguration))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DalvaLin.Common.GoogleDriveDestinationConfiguration))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DalvaLin.Common.GoogleDriveSourceConfiguration))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DalvaLin.Common.GoogleDriveSvcAccountDestinationConfiguration))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DalvaLin.Common.SkyDriveSourceConfiguration))]
        void CreateJob(DalvaLin.Common.JobTypes type, DalvaLin.Common.JobConfiguration config);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientAPI/CreateJob", ReplyAction="http://tempuri.org/IClientAPI/CreateJobResponse")]
        System.Threading.Tasks.Task CreateJobAsync(DalvaLin.Common.JobTypes type, DalvaLin.Common.JobConfiguration config);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientAPI/DeleteJob", ReplyAction="http://tempuri.org/IClientAPI/DeleteJobResponse")]
        void DeleteJob(int jobId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientAPI/DeleteJob", ReplyAction="http://tempuri.org/IClientAPI/DeleteJobResponse")]
        System.Threading.Tasks.Task DeleteJobAsync(int jobId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientAPI/EditJob", ReplyAction="http://tempuri.org/IClientAPI/EditJobResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DalvaLin.Common.FileSystemSourceConfiguration))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DalvaLin.Common.GoogleAuthorizationData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DalvaLin.Common.AmazonS3DestinationConfiguration))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DalvaLin.Common.GoogleDriveDestinationConfiguration))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DalvaLin.Common.GoogleDriveSourceConfiguration))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DalvaLin.Common.GoogleDriveSvcAccountDestinationConfiguration))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DalvaLin.Common.SkyDriveSourceConfiguration))]
        void EditJob(int jobId, DalvaLin.Common.JobConfiguration config);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientAPI/EditJob", ReplyAction="http://tempuri.org/IClientAPI/EditJobResponse")]
        System.Threading.Tasks.Task EditJobAsync(int jobId, DalvaLin.Common.JobConfiguration config);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientAPI/GetJobList", ReplyAction="http://tempuri.org/IClientAPI/GetJobListResponse")]
        DalvaLin.Core.Job[] GetJobList();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientAPI/GetJobList", ReplyAction="http://tempuri.org/IClientAPI/GetJobListResponse")]
        System.Threading.Tasks.Task<DalvaLin.Core.Job[]> GetJobListAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientAPI/ResetJob", ReplyAction="http://tempuri.org/IClientAPI/ResetJobResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DalvaLin.Common.GoogleAuthorizationData))]
        void ResetJob(int jobId, DalvaLin.Common.AuthorizationData srcAuth, DalvaLin.Common.AuthorizationData dstAuth);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientAPI/ResetJob", ReplyAction="http://tempuri.org/IClientAPI/ResetJobResponse")]
        System.Threading.Tasks.Task ResetJobAsync(int jobId, DalvaLin.Common.AuthorizationData srcAuth, DalvaLin.Common.AuthorizationData dstAuth);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientAPI/StartJob", ReplyAction="http://tempuri.org/IClientAPI/StartJobResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DalvaLin.Common.GoogleAuthorizationData))]
        void StartJob(int jobId, DalvaLin.Common.AuthorizationData srcAuth, DalvaLin.Common.AuthorizationData dstAuth);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientAPI/StartJob", ReplyAction="http://tempuri.org/IClientAPI/StartJobResponse")]
        System.Threading.Tasks.Task StartJobAsync(int jobId, DalvaLin.Common.AuthorizationData srcAuth, DalvaLin.Common.AuthorizationData dstAuth);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientAPI/StopJob", ReplyAction="http://tempuri.org/IClientAPI/StopJobResponse")]
        void StopJob(int jobId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientAPI/StopJob", ReplyAction="http://tempuri.org/IClientAPI/StopJobResponse")]
        System.Threading.Tasks.Task StopJobAsync(int jobId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientAPI/GetSourceAuthorizationMethod", ReplyAction="http://tempuri.org/IClientAPI/GetSourceAuthorizationMethodResponse")]
        DalvaLin.Common.AuthorizationMethod GetSourceAuthorizationMethod(int jobId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientAPI/GetSourceAuthorizationMethod", ReplyAction="http://tempuri.org/IClientAPI/GetSourceAuthorizationMethodResponse")]
        System.Threading.Tasks.Task<DalvaLin.Common.AuthorizationMethod> GetSourceAuthorizationMethodAsync(int jobId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientAPI/GetDestinationAuthorizationMethod", ReplyAction="http://tempuri.org/IClientAPI/GetDestinationAuthorizationMethodResponse")]
        DalvaLin.Common.AuthorizationMethod GetDestinationAuthorizationMethod(int jobId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientAPI/GetDestinationAuthorizationMethod", ReplyAction="http://tempuri.org/IClientAPI/GetDestinationAuthorizationMethodResponse")]
        System.Threading.Tasks.Task<DalvaLin.Common.AuthorizationMethod> GetDestinationAuthorizationMethodAsync(int jobId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientAPI/GetSourceAuthorizationUrl", ReplyAction="http://tempuri.org/IClientAPI/GetSourceAuthorizationUrlResponse")]
        string GetSourceAuthorizationUrl(int jobId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientAPI/GetSourceAuthorizationUrl", ReplyAction="http://tempuri.org/IClientAPI/GetSourceAuthorizationUrlResponse")]
        System.Threading.Tasks.Task<string> GetSourceAuthorizationUrlAsync(int jobId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientAPI/GetDestinationAuthorizationUrl", ReplyAction="http://tempuri.org/IClientAPI/GetDestinationAuthorizationUrlResponse")]
        string GetDestinationAuthorizationUrl(int jobId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientAPI/GetDestinationAuthorizationUrl", ReplyAction="http://tempuri.org/IClientAPI/GetDestinationAuthorizationUrlResponse")]
        System.Threading.Tasks.Task<string> GetDestinationAuthorizationUrlAsync(int jobId);
    }
    
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://schemas.datacontract.org/2004/07/DalvaLin.Logging", Name="LogEntryType")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    public enum LogEntryType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Error = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Warning = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Info = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Debug = 3,
    }
}
