namespace DalvaLin.GUI.ReportAPI {
    using System.Data;
    using System.Threading.Tasks;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ReportAPI.IReportAPI")]
    public interface IReportAPI {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IReportAPI/GetTaskReportData", ReplyAction="http://tempuri.org/IReportAPI/GetTaskReportDataResponse")]
        DalvaLin.Common.JobReportData GetTaskReportData(string jobName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IReportAPI/GetTaskReportData", ReplyAction="http://tempuri.org/IReportAPI/GetTaskReportDataResponse")]
        System.Threading.Tasks.Task<DalvaLin.Common.JobReportData> GetTaskReportDataAsync(string jobName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IReportAPI/GetErrorDetailReportData", ReplyAction="http://tempuri.org/IReportAPI/GetErrorDetailReportDataResponse")]
        System.Data.DataTable GetErrorDetailReportData(string jobName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IReportAPI/GetErrorDetailReportData", ReplyAction="http://tempuri.org/IReportAPI/GetErrorDetailReportDataResponse")]
        System.Threading.Tasks.Task<System.Data.DataTable> GetErrorDetailReportDataAsync(string jobName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IReportAPI/GetMigrationIntegrityReportData", ReplyAction="http://tempuri.org/IReportAPI/GetMigrationIntegrityReportDataResponse")]
        System.Data.DataTable GetMigrationIntegrityReportData(string jobName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IReportAPI/GetMigrationIntegrityReportData", ReplyAction="http://tempuri.org/IReportAPI/GetMigrationIntegrityReportDataResponse")]
        System.Threading.Tasks.Task<System.Data.DataTable> GetMigrationIntegrityReportDataAsync(string jobName);
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class ReportAPIClient : System.ServiceModel.ClientBase<DalvaLin.GUI.ReportAPI.IReportAPI>, DalvaLin.GUI.ReportAPI.IReportAPI {
        
        public ReportAPIClient() {
        }
        
        public ReportAPIClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public ReportAPIClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ReportAPIClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ReportAPIClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public DalvaLin.Common.JobReportData GetTaskReportData(string jobName) {
            return base.Channel.GetTaskReportData(jobName);
        }
        
        public System.Threading.Tasks.Task<DalvaLin.Common.JobReportData> GetTaskReportDataAsync(string jobName) {
            return base.Channel.GetTaskReportDataAsync(jobName);
        }
        
        public System.Data.DataTable GetErrorDetailReportData(string jobName) {
            return base.Channel.GetErrorDetailReportData(jobName);
        }
        
        public System.Threading.Tasks.Task<System.Data.DataTable> GetErrorDetailReportDataAsync(string jobName) {
            return base.Channel.GetErrorDetailReportDataAsync(jobName);
        }
        
        public System.Data.DataTable GetMigrationIntegrityReportData(string jobName) {
            return base.Channel.GetMigrationIntegrityReportData(jobName);
        }
        
        public System.Threading.Tasks.Task<System.Data.DataTable> GetMigrationIntegrityReportDataAsync(string jobName) {
            return base.Channel.GetMigrationIntegrityReportDataAsync(jobName);
        }
    }
}
