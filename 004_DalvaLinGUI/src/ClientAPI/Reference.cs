namespace DalvaLin.GUI.ClientAPI {
    using System.Threading.Tasks;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ClientAPI.IClientAPI")]
    public interface IClientAPI {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientAPI/CreateJob", ReplyAction="http://tempuri.org/IClientAPI/CreateJobResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DalvaLin.Common.DropboxDestinationConfiguration))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DalvaLin.Common.GoogleDriveDestinationConfiguration))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DalvaLin.Common.AmazonS3DestinationConfiguration))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DalvaLin.Common.DropboxAuthorizationData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DalvaLin.Common.GoogleDriveSourceConfiguration))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DalvaLin.Common.GoogleDriveSvcAccountDestinationConfiguration))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DalvaLin.Common.SkyDriveSourceConfiguration))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DalvaLin.Common.GoogleAuthorizationData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DalvaLin.Common.FileSystemSourceConfiguration))]
        void CreateJob(DalvaLin.Common.JobTypes type, DalvaLin.Common.JobConfiguration config);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientAPI/CreateJob", ReplyAction="http://tempuri.org/IClientAPI/CreateJobResponse")]
        System.Threading.Tasks.Task CreateJobAsync(DalvaLin.Common.JobTypes type, DalvaLin.Common.JobConfiguration config);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientAPI/DeleteJob", ReplyAction="http://tempuri.org/IClientAPI/DeleteJobResponse")]
        void DeleteJob(int jobId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientAPI/DeleteJob", ReplyAction="http://tempuri.org/IClientAPI/DeleteJobResponse")]
        System.Threading.Tasks.Task DeleteJobAsync(int jobId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientAPI/EditJob", ReplyAction="http://tempuri.org/IClientAPI/EditJobResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DalvaLin.Common.DropboxDestinationConfiguration))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DalvaLin.Common.GoogleDriveDestinationConfiguration))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DalvaLin.Common.AmazonS3DestinationConfiguration))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DalvaLin.Common.DropboxAuthorizationData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DalvaLin.Common.GoogleDriveSourceConfiguration))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DalvaLin.Common.GoogleDriveSvcAccountDestinationConfiguration))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DalvaLin.Common.SkyDriveSourceConfiguration))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DalvaLin.Common.GoogleAuthorizationData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DalvaLin.Common.FileSystemSourceConfiguration))]
        void EditJob(int jobId, DalvaLin.Common.JobConfiguration config);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientAPI/EditJob", ReplyAction="http://tempuri.org/IClientAPI/EditJobResponse")]
        System.Threading.Tasks.Task EditJobAsync(int jobId, DalvaLin.Common.JobConfiguration config);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientAPI/GetJobList", ReplyAction="http://tempuri.org/IClientAPI/GetJobListResponse")]
        DalvaLin.Core.Job[] GetJobList();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientAPI/GetJobList", ReplyAction="http://tempuri.org/IClientAPI/GetJobListResponse")]
        System.Threading.Tasks.Task<DalvaLin.Core.Job[]> GetJobListAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientAPI/ResetJob", ReplyAction="http://tempuri.org/IClientAPI/ResetJobResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DalvaLin.Common.DropboxAuthorizationData))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DalvaLin.Common.GoogleAuthorizationData))]
        void ResetJob(int jobId, DalvaLin.Common.AuthorizationData srcAuth, DalvaLin.Common.AuthorizationData dstAuth);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientAPI/ResetJob", ReplyAction="http://tempuri.org/IClientAPI/ResetJobResponse")]
        System.Threading.Tasks.Task ResetJobAsync(int jobId, DalvaLin.Common.AuthorizationData srcAuth, DalvaLin.Common.AuthorizationData dstAuth);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IClientAPI/StartJob", ReplyAction="http://tempuri.org/IClientAPI/StartJobResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(DalvaLin.Common.DropboxAuthorizationData))]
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
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class ClientAPIClient : System.ServiceModel.ClientBase<DalvaLin.GUI.ClientAPI.IClientAPI>, DalvaLin.GUI.ClientAPI.IClientAPI {
        
        public ClientAPIClient() {
        }
        
        public ClientAPIClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public ClientAPIClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ClientAPIClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ClientAPIClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public void CreateJob(DalvaLin.Common.JobTypes type, DalvaLin.Common.JobConfiguration config) {
            base.Channel.CreateJob(type, config);
        }
        
        public System.Threading.Tasks.Task CreateJobAsync(DalvaLin.Common.JobTypes type, DalvaLin.Common.JobConfiguration config) {
            return base.Channel.CreateJobAsync(type, config);
        }
        
        public void DeleteJob(int jobId) {
            base.Channel.DeleteJob(jobId);
        }
        
        public System.Threading.Tasks.Task DeleteJobAsync(int jobId) {
            return base.Channel.DeleteJobAsync(jobId);
        }
        
        public void EditJob(int jobId, DalvaLin.Common.JobConfiguration config) {
            base.Channel.EditJob(jobId, config);
        }
        
        public System.Threading.Tasks.Task EditJobAsync(int jobId, DalvaLin.Common.JobConfiguration config) {
            return base.Channel.EditJobAsync(jobId, config);
        }
        
        public DalvaLin.Core.Job[] GetJobList() {
            return base.Channel.GetJobList();
        }
        
        public System.Threading.Tasks.Task<DalvaLin.Core.Job[]> GetJobListAsync() {
            return base.Channel.GetJobListAsync();
        }
        
        public void ResetJob(int jobId, DalvaLin.Common.AuthorizationData srcAuth, DalvaLin.Common.AuthorizationData dstAuth) {
            base.Channel.ResetJob(jobId, srcAuth, dstAuth);
        }
        
        public System.Threading.Tasks.Task ResetJobAsync(int jobId, DalvaLin.Common.AuthorizationData srcAuth, DalvaLin.Common.AuthorizationData dstAuth) {
            return base.Channel.ResetJobAsync(jobId, srcAuth, dstAuth);
        }
        
        public void StartJob(int jobId, DalvaLin.Common.AuthorizationData srcAuth, DalvaLin.Common.AuthorizationData dstAuth) {
            base.Channel.StartJob(jobId, srcAuth, dstAuth);
        }
        
        public System.Threading.Tasks.Task StartJobAsync(int jobId, DalvaLin.Common.AuthorizationData srcAuth, DalvaLin.Common.AuthorizationData dstAuth) {
            return base.Channel.StartJobAsync(jobId, srcAuth, dstAuth);
        }
        
        public void StopJob(int jobId) {
            base.Channel.StopJob(jobId);
        }
        
        public System.Threading.Tasks.Task StopJobAsync(int jobId) {
            return base.Channel.StopJobAsync(jobId);
        }
        
        public DalvaLin.Common.AuthorizationMethod GetSourceAuthorizationMethod(int jobId) {
            return base.Channel.GetSourceAuthorizationMethod(jobId);
        }
        
        public System.Threading.Tasks.Task<DalvaLin.Common.AuthorizationMethod> GetSourceAuthorizationMethodAsync(int jobId) {
            return base.Channel.GetSourceAuthorizationMethodAsync(jobId);
        }
        
        public DalvaLin.Common.AuthorizationMethod GetDestinationAuthorizationMethod(int jobId) {
            return base.Channel.GetDestinationAuthorizationMethod(jobId);
        }
        
        public System.Threading.Tasks.Task<DalvaLin.Common.AuthorizationMethod> GetDestinationAuthorizationMethodAsync(int jobId) {
            return base.Channel.GetDestinationAuthorizationMethodAsync(jobId);
        }
        
        public string GetSourceAuthorizationUrl(int jobId) {
            return base.Channel.GetSourceAuthorizationUrl(jobId);
        }
        
        public System.Threading.Tasks.Task<string> GetSourceAuthorizationUrlAsync(int jobId) {
            return base.Channel.GetSourceAuthorizationUrlAsync(jobId);
        }
        
        public string GetDestinationAuthorizationUrl(int jobId) {
            return base.Channel.GetDestinationAuthorizationUrl(jobId);
        }
        
        public System.Threading.Tasks.Task<string> GetDestinationAuthorizationUrlAsync(int jobId) {
            return base.Channel.GetDestinationAuthorizationUrlAsync(jobId);
        }
    }
}
