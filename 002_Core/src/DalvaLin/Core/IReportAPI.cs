/*
 * WCF service contract that returns report data for a job named by string: a task report object,
 * plus error-detail and integrity results as DataTables.
 */
using System.Data;
using System.ServiceModel;
using DalvaLin.Common;

namespace DalvaLin.Core
{
    [ServiceContract]
    public interface IReportAPI
    {
        [OperationContract]
        JobReportData GetTaskReportData(string jobName);

        [OperationContract]
        DataTable GetErrorDetailReportData(string jobName);

        [OperationContract]
        DataTable GetMigrationIntegrityReportData(string jobName);
    }
}
