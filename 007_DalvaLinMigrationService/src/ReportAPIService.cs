/*
 * Answers report queries for a job by opening its SQLite database through DaoFactory and reading
 * counts, sizes and detail tables from it. Only one DAO is held at a time. Each call disposes the
 * previous DAO and opens a new one for the requested job, and Dispose releases the last one.
 * Failures are logged and returned as a FaultException.
 */
namespace DalvaLin.MigrationService
{
	using System;
	using System.Data;
	using System.IO;
	using System.ServiceModel;
	using DalvaLin.Dao;
	using DalvaLin.Common;
	using DalvaLin.Core;
	using DalvaLin.Logging;

	[ServiceBehavior(
		InstanceContextMode = InstanceContextMode.Single,
		ConcurrencyMode = ConcurrencyMode.Single,
		IncludeExceptionDetailInFaults = true)]
	public class ReportAPIService : IServiceAPI, IReportAPI, IDisposable
	{
		private const string CONFIG_FILE_EXT   = ".xml";
		/// <summary>
		/// Holds the DAO of the most recent report call, which stays open until the next call or
		/// Dispose.
		/// </summary>
		private IMigrationDao dao_;
		private Logger logger_ = new Logger("DalvaLin", LogEntryType.Warning | LogEntryType.Error);
		
		private readonly string jobsPath_ = Path.Combine(Environment.CurrentDirectory, "jobs");

		public ReportAPIService()
		{ logger_.AddWriter(new EventLogWriter("DalvaLin", "Application")); }

		#region IServiceAPI Members

		public string Url { get { return "http://localhost:8080/dalvalin/reporting"; } }

		#endregion

		#region IReportAPI Members

		/// <summary>
		/// The configuration is loaded from jobs/&lt;name&gt;/&lt;name&gt;.xml through
		/// CheckJobPath. Its stored name, not the argument, selects the database.
		/// </summary>
		public JobReportData GetTaskReportData(string jobName)
		{
			try
			{
				var config = JobConfiguration.LoadFromXml(CheckJobPath(Path.Combine(jobsPath_, jobName, jobName + CONFIG_FILE_EXT)));
				if (dao_ != null) dao_.Dispose();
				dao_ = DaoFactory.Create(config.Name, DaoFactory.DatabaseType.SQLite, true);
				var jobReportData = new JobReportData();
				jobReportData.Name                             = config.Name;
				jobReportData.TotalItemsCount                  = dao_.GetTotalItems();
				jobReportData.TotalItemsSize                   = dao_.GetTotalItemsSize();
				jobReportData.ItemProcessedCount               = dao_.GetProcessedItems();
				jobReportData.ItemRemainingSize                = dao_.GetItemsReaminSize();
				jobReportData.ItemFailedCount                  = dao_.GetTotalItemsByStatus(ItemStatus.Failed);
				jobReportData.ItemSuccessfullyMigratedSize     = dao_.GetItemsSizeByStatus(ItemStatus.Success);
				jobReportData.ItemSuccessfullyMigratedCount    = dao_.GetTotalItemsByStatus(ItemStatus.Success);
				jobReportData.TimeElapsed                      = dao_.GetElapsedTimeByStatus(ItemStatus.Success);
				// Counts items that have neither migrated nor failed: 200 total, 120 succeeded and
				// 10 failed gives 70.
				jobReportData.ItemRemainingCount               = jobReportData.TotalItemsCount - (jobReportData.ItemSuccessfullyMigratedCount + jobReportData.ItemFailedCount);
				// A zero total gives 0; 50 processed out of 200 gives 25.
				jobReportData.PercentComplete                  = jobReportData.TotalItemsCount > 0 ? jobReportData.ItemProcessedCount * 100 / jobReportData.TotalItemsCount : 0;
				// Gives items per second, treating TimeElapsed as milliseconds: 300 items in 60000
				// gives 5.
				jobReportData.MigrationRate                    = jobReportData.ItemSuccessfullyMigratedCount == 0 ? 0 : jobReportData.ItemSuccessfullyMigratedCount / (jobReportData.TimeElapsed / 1000.0d);
				jobReportData.AverageItemsSize                 = jobReportData.TotalItemsCount == 0 ? 0 : (double)jobReportData.TotalItemsSize / jobReportData.TotalItemsCount;
				// Multiplies elapsed time per migrated size unit by the remaining size: 60000 for
				// 3,000,000 migrated and 1,500,000 remaining gives 30000. It stays 0 until
				// something has migrated.
				jobReportData.EstimatedTime                    = (long)(jobReportData.ItemSuccessfullyMigratedSize == 0 ? 0 : (double)jobReportData.TimeElapsed / jobReportData.ItemSuccessfullyMigratedSize * jobReportData.ItemRemainingSize);
                return jobReportData;
			}
			catch(Exception e)
			{
				logger_.ErrorException("Get task report data failed.", e);
				throw new FaultException(e.Message);
			}
		}

		public DataTable GetErrorDetailReportData(string jobName)
		{
			try
			{
				// Here the argument itself names the database.
				if (dao_ != null) dao_.Dispose();
				dao_ = DaoFactory.Create(jobName, DaoFactory.DatabaseType.SQLite, true);
				return dao_.GetErrorDetailReport();
			}
			catch(Exception e)
			{
				logger_.ErrorException("Get error detail report data failed.", e);
				throw new FaultException(e.Message);
			}
		}

		public DataTable GetMigrationIntegrityReportData(string jobName)
		{
			try
			{
				if (dao_ != null) dao_.Dispose();
				dao_ = DaoFactory.Create(jobName, DaoFactory.DatabaseType.SQLite, true);
				return dao_.GetMigrationIntegrityReport();
			}
			catch (Exception e)
			{
				logger_.ErrorException("Get migration integrity report data failed.", e);
				throw new FaultException(e.Message);
			}
		}

		/// <summary>
		/// Uses the same containment check as ClientAPIService: the resolved path must lie inside
		/// the jobs folder, compared ignoring case.
		/// </summary>
		private string CheckJobPath(string path)
		{
			string root = Path.GetFullPath(jobsPath_).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			if (!Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase))
				throw new FaultException("Job name is not valid.");
			return path;
		}

		/// <summary>
		/// The fields are nulled so that a second Dispose does nothing.
		/// </summary>
		public void Dispose()
		{
			if (dao_ != null)
			{
				dao_.Dispose();
				dao_ = null;
			}
			if(logger_ != null)
			{
				logger_.Dispose();
				logger_ = null;
			}
		}

		#endregion
	}
}
