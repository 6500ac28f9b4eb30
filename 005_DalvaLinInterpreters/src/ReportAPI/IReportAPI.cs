namespace DalvaLin.Interpreters.ReportAPI {
    using System.Data;
    
    
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ReportAPI.IReportAPI")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface IReportAPI {
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IReportAPI/GetTaskReportData", ReplyAction="http://tempuri.org/IReportAPI/GetTaskReportDataResponse")]
        DalvaLin.Common.JobReportData GetTaskReportData(string jobName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IReportAPI/GetErrorDetailReportData", ReplyAction="http://tempuri.org/IReportAPI/GetErrorDetailReportDataResponse")]
        System.Data.DataTable GetErrorDetailReportData(string jobName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IReportAPI/GetMigrationIntegrityReportData", ReplyAction="http://tempuri.org/IReportAPI/GetMigrationIntegrityReportDataResponse")]
        System.Data.DataTable GetMigrationIntegrityReportData(string jobName);
    }
}
