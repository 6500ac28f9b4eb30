namespace DalvaLin.Interpreters.ReportAPI {
    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThrough]
    public class ReportAPIClient : System.ServiceModel.ClientBase<DalvaLin.Interpreters.ReportAPI.IReportAPI>, DalvaLin.Interpreters.ReportAPI.IReportAPI {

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
        
        public System.Data.DataTable GetErrorDetailReportData(string jobName) {
            return base.Channel.GetErrorDetailReportData(jobName);
        }
        
        public System.Data.DataTable GetMigrationIntegrityReportData(string jobName) {
            return base.Channel.GetMigrationIntegrityReportData(jobName);
        }
    }
}
