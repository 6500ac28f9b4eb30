/*
 * Hosts the job-management service. It keeps an in-memory list of jobs, indexed by position, and
 * mirrors each job on disk as a folder under the jobs directory that holds its XML configuration
 * and a database file. On construction it loads the saved configurations, starts the auto-start
 * ones, and launches a timer that refreshes the source and destination connections of running jobs
 * every minute. Client calls look a job up by its list index, check its status against the
 * operation, and then act. Failures are logged and reported to the client as a FaultException.
 * Connect saves the authorization data into the configuration file, and later auto-starts reuse
 * it.
 */
namespace DalvaLin.MigrationService
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.IO;
	using System.ServiceModel;
	using System.Threading;
	using System.Threading.Tasks;
	using DalvaLin.Core;
	using DalvaLin.Common;
	using DalvaLin.Logging;

	[ServiceBehavior(
		InstanceContextMode = InstanceContextMode.Single,
		ConcurrencyMode     = ConcurrencyMode.Single,
		IncludeExceptionDetailInFaults = true)]
	public class ClientAPIService : IServiceAPI, IClientAPI, IDisposable
	{
		private const string CONFIG_FILE_EXT    = ".xml";
		/// <summary>
		/// This is the period of the refresh timer; at 60000 ms a running job's connections are
		/// refreshed once a minute.
		/// </summary>
		private const int    REFRESH_PERIOD     = 60000 /* millisecond */;

		/// <summary>
		/// Root of all job folders, resolved against the current directory, which Program sets to
		/// the executable's folder.
		/// </summary>
		private readonly string           jobsPath_ = Path.Combine(Environment.CurrentDirectory, "jobs");
		/// <summary>
		/// A job's id in the client calls is its index in this list, so ids shift when a job is
		/// removed.
		/// </summary>
		private readonly List<Job>        jobList_  = new List<Job>();
		private readonly Logger           logger_   = new Logger("DalvaLin", LogEntryType.Warning|LogEntryType.Error);
		/// <summary>
		/// Fires Refresh; it is created last in the constructor and disposed last in Dispose.
		/// </summary>
		private readonly Timer            timer_;

		/// <summary>
		/// The event log writer is added before loading so that PopulateJobs' load errors are
		/// recorded. A missing jobs folder is simply created, since there is nothing to load.
		/// </summary>
		public ClientAPIService()
		{
			logger_.AddWriter(new EventLogWriter("DalvaLin", "Application"));

			if (!Directory.Exists(jobsPath_)) {
				Directory.CreateDirectory(jobsPath_);
			} else {
				PopulateJobs();
			}
			
			AppDomain.CurrentDomain.UnhandledException += UnhandledException;
			// Due time 0 runs the first Refresh right away, after the jobs have been loaded and
			// auto-started.
			timer_ = new Timer(Refresh, null, 0, REFRESH_PERIOD);
		}

		#region IServiceAPI Members

		public string Url { get { return "http://localhost:8080/dalvalin" ; } }

		#endregion

		#region IClientAPI Members

		/// <summary>
		/// Validates the name, writes the job's folder, configuration and database file, then
		/// registers the job at the next free index.
		/// </summary>
		public void CreateJob(JobTypes type, JobConfiguration config)
		{
			try
			{
				if (CheckJobIsExists(config.Name)) throw new FaultException("Job with such name already exists.");
				
				Directory.CreateDirectory(GetJobFolder(config.Name));
				config.SaveToXml(GetJobConfigurationFile(config.Name));
				
				switch (type)
				{
					case JobTypes.Migration:
					{
						// The database file is seeded from an embedded resource, and the migration
						// concept then picks the job class.
						File.WriteAllBytes(GetJobDatabaseFile(config.Name), Resources.FileSystemMigration);
                        switch (config.DestinationConfiguration.MigrationConcept)
                        {
                            case MigrationConcept.Level :
                            {
						        lock (jobList_) jobList_.Add(new PerLevelFileSystemMigreationJob(config));
						        break;
                            }
                            case MigrationConcept.User :
                            {
                                lock (jobList_) jobList_.Add(new PerUserFileSystemMigreationJob(config));
                                break;
                            }        
                        }
					    break;
					}
					
					default:
						// Not a fault yet, so the general handler removes the folder just written.
						throw new NotSupportedException("Job type is not supported.");
				}
			}
			catch(FaultException e)
			{
				// The duplicate-name and path faults come before any write, so this path leaves
				// the folder in place; with a duplicate name that folder belongs to the existing
				// job.
				logger_.ErrorException(string.Format("Job '{0}' creation failed.", config.Name), e);
				throw;
			}
			catch(Exception e)
			{
				logger_.ErrorException(string.Format("Job '{0}' creation failed.", config.Name), e);
				// Any other failure may have left a half-written folder, so it is removed
				// best-effort; a failed delete is ignored so that the original error is the one
				// reported.
				try
				{ Directory.Delete(GetJobFolder(config.Name), true); }
				catch
				{}
				throw new FaultException(e.Message);
			}
		}

		/// <summary>
		/// Refuses running or preparing jobs and disposes the job before removing its files. The
		/// list entry is dropped last, so a failed delete leaves the job listed. Removing an entry
		/// shifts later ids down: with jobs 0, 1 and 2, deleting 1 makes the old job 2 become job
		/// 1.
		/// </summary>
		public void DeleteJob(int jobId)
		{
			try
			{
				Job job = GetJobAt(jobId);
				
				CheckJobIsRunning(job);
				job.Dispose();
				
				File.Delete(GetJobDatabaseFile(job.Configuration.Name));
				File.Delete(GetJobConfigurationFile(job.Configuration.Name));
				Directory.Delete(GetJobFolder(job.Configuration.Name), true);
				lock (jobList_) jobList_.RemoveAt(jobId);

				logger_.Info("Job {0} successfully deleted.", job.Configuration.Name);
			}
			catch(Exception e)
			{
				logger_.ErrorException("Job deletion failed.", e);
				throw new FaultException(e.Message);
			}
		}

		public void EditJob(int jobId, JobConfiguration config)
		{
			try
			{
				Job job = GetJobAt(jobId);

				CheckJobIsRunning(job);
				// The job's folder, files and database are named after the job, so its name stays.
				if (config.Name != job.Configuration.Name) throw new FaultException("Job name cannot be changed.");

				// The path is taken from the unchanged name. The in-memory configuration is
				// updated first and the file is rewritten after.
				string configFile = GetJobConfigurationFile(config.Name);
				job.Configuration.Replace(config);
				config.SaveToXml(configFile);
			}
			catch(Exception e)
			{
				logger_.ErrorException("Job configuration update failed.", e);
				throw new FaultException(e.Message);
			}
		}

		public IList<Job> GetJobList()
		{ return jobList_; }

		/// <summary>
		/// Works only for a job that is neither running nor never started. Each part of the
		/// configuration and the job itself are reset. A migration job then reconnects with the new
		/// credentials, which Connect also saves to the configuration file.
		/// </summary>
		public void ResetJob(int jobId, AuthorizationData srcAuth, AuthorizationData dstAuth)
		{
			try
			{
				Job job = GetJobAt(jobId);

				CheckJobIsRunning(job);
				CheckJobIsNotStarted(job);

				job.Configuration.Reset();
				job.Configuration.SourceConfiguration.Reset();
				job.Configuration.DestinationConfiguration.Reset();
				job.Reset();

				FileSystemMigreationJob fsJob = job as FileSystemMigreationJob;
				if (fsJob != null) Connect(fsJob, srcAuth, dstAuth);

				logger_.Info("Job {0} successfully reseted.", job.Configuration.Name);
			}
			catch (Exception e)
			{
				logger_.ErrorException("Job reset failed.", e);
				throw new FaultException(e.Message);
			}
		}

		public void StartJob(int jobId, AuthorizationData srcAuth = null, AuthorizationData dstAuth = null)
		{
			try
			{
				Job job = GetJobAt(jobId);

				CheckJobIsRunning(job);

				// Without ReprocessFailures, a finished or failed job cannot start again. With it,
				// such a job is prepared by Reprocess and then started. For example, Failed with
				// ReprocessFailures false gives a fault, while Failed with true runs Reprocess
				// then Start.
				if (!job.Configuration.ReprocessFailures) {
					CheckJobIsFinished(job);
					CheckJobIsFailed(job);
				}
				
				if (job.Configuration.ReprocessFailures) {
					if (job.Status == JobStatus.Failed || job.Status == JobStatus.Finished) {
						job.Reprocess();
					}
				}

				// Connecting on each start means the given credentials are used and stored before
				// the job runs.
				FileSystemMigreationJob fsJob = job as FileSystemMigreationJob;
				if (fsJob != null) Connect(fsJob, srcAuth, dstAuth);

				job.Start();

				logger_.Info("Job {0} successfully started.", job.Configuration.Name);
			}
			catch (Exception e)
			{
				logger_.ErrorException("Starting job failed.", e);
				throw new FaultException(e.Message);
			}
		}

		/// <summary>
		/// A job is stopped only if it is in none of the Finished, Failed, NotStarted or Stopped
		/// states. Wait blocks the call until the job has wound down, so the success message means
		/// it has stopped.
		/// </summary>
		public void StopJob(int jobId)
		{
			try
			{
				Job job = GetJobAt(jobId);
				
				CheckJobIsFinished(job);
				CheckJobIsFailed(job);
				CheckJobIsNotStarted(job);
				CheckJobIsStopped(job);
				job.Stop();
				job.Wait();
				
				logger_.Info("Job {0} successfully stoped.", job.Configuration.Name);
			}
			catch (Exception e)
			{
				logger_.ErrorException("Stopping job failed.", e);
				throw new FaultException(e.Message);
			}
		}

		/// <summary>
		/// A job that is not a migration job has no source and reports None; an index past the list
		/// end becomes a fault.
		/// </summary>
		public AuthorizationMethod GetSourceAuthorizationMethod(int jobId)
		{
			try
			{
				FileSystemMigreationJob job = GetMigrationJobAt(jobId);
				return job == null ? AuthorizationMethod.None : job.Source.AuthorizationMethod;
			}
			catch (Exception e)
			{
				logger_.ErrorException("Failed to get source authorization method for job.", e);
				throw new FaultException(e.Message);
			}
		}

		public AuthorizationMethod GetDestinationAuthorizationMethod(int jobId)
		{
			try
			{
				FileSystemMigreationJob job = GetMigrationJobAt(jobId);
				return job == null ? AuthorizationMethod.None : job.Destination.AuthorizationMethod;
			}
			catch (Exception e)
			{
				logger_.ErrorException("Failed to get destination authorization method for job.", e);
				throw new FaultException(e.Message);
			}
		}

		/// <summary>
		/// Returns null for a job that is not a migration job.
		/// </summary>
		public string GetSourceAuthorizationUrl(int jobId)
		{
			try
			{
				FileSystemMigreationJob job = GetMigrationJobAt(jobId);
				return job == null ? null : job.Source.AuthorizationUrl;
			}
			catch (Exception e)
			{
				logger_.ErrorException("Failed to get source authorization URL for job.", e);
				throw new FaultException(e.Message);
			}
		}

		public string GetDestinationAuthorizationUrl(int jobId)
		{
			try
			{
				FileSystemMigreationJob job = GetMigrationJobAt(jobId);
				return job == null ? null : job.Destination.AuthorizationUrl;
			}
			catch (Exception e)
			{
				logger_.ErrorException("Failed to get destination authorization URL for job.", e);
				throw new FaultException(e.Message);
			}
		}
		
		#endregion

		#region Private Members

		/// <summary>
		/// Both sides connect before anything is stored, so the configuration file only takes
		/// authorization data that has just connected. Any failure, on either side or in saving, is
		/// turned into a FaultException with the same message.
		/// </summary>
		private void Connect(FileSystemMigreationJob job, AuthorizationData srcAuth, AuthorizationData dstAuth)
		{
			try
			{
				job.Source.Connect(srcAuth);
				job.Destination.Connect(dstAuth);
				
				job.Configuration.SourceConfiguration.AuthorizationData = srcAuth;
				job.Configuration.DestinationConfiguration.AuthorizationData = dstAuth;
				job.Configuration.SaveToXml(GetJobConfigurationFile(job.Configuration.Name));
			}
			catch (Exception e)
			{ throw new FaultException(e.Message); }
		}

		private void Refresh(object state)
		{
			// The timer runs beside the client calls, so it walks a copy of the list taken under
			// the lock that guards the list's changes.
			Job[] jobs;
			lock (jobList_) jobs = jobList_.ToArray();
			foreach (Job job in jobs) {
				FileSystemMigreationJob fsJob = job as FileSystemMigreationJob;
				// Only running migration jobs are refreshed, using the authorization data stored
				// by Connect. A failure is logged per job, so one failing job doesn't skip the
				// rest.
				if (fsJob != null && fsJob.Status == JobStatus.Running) {
					try {
						fsJob.Source.Refresh(fsJob.Configuration.SourceConfiguration.AuthorizationData);
						fsJob.Destination.Refresh(fsJob.Configuration.DestinationConfiguration.AuthorizationData);
					}
					catch(Exception e) {
						logger_.ErrorException("Error refreshing token.", e);
					}
				}
			}
		}

		/// <summary>
		/// Loads every .xml file found anywhere below the jobs folder as a job configuration.
		/// Auto-start jobs in the Stopped state start on worker tasks in parallel while loading
		/// goes on. Each loaded job joins the list whether or not it starts, and the method returns
		/// only once all start tasks have ended. It runs in the constructor before the timer
		/// exists, so it takes no lock.
		/// </summary>
		private void PopulateJobs()
		{
			var files  = Directory.EnumerateFiles(jobsPath_, '*' + CONFIG_FILE_EXT, SearchOption.AllDirectories);
			var tasks  = new List<Task>();

			foreach (var f in files) {
				FileSystemMigreationJob job;
				try {
					var configuration = JobConfiguration.LoadFromXml(f);

					switch (configuration.DestinationConfiguration.MigrationConcept)
					{
						case MigrationConcept.Level:
							job = new PerLevelFileSystemMigreationJob(configuration);
							break;
						case MigrationConcept.User:
							job = new PerUserFileSystemMigreationJob(configuration);
							break;
						default:
							throw new NotSupportedException("Migration concept type is not supported.");
					}
				}
				catch (Exception e) {
					// A job that can't be loaded is logged and left out; the others still load.
					logger_.ErrorException(string.Format("Job '{0}' could not be loaded.", f), e);
					continue;
				}
                
				if (job.Configuration.AutoStart && job.Status == JobStatus.Stopped) {
					// job is declared inside the loop, so each task captures its own job.
					tasks.Add(Task.Factory.StartNew(() => StartJob(job)));
				}

				jobList_.Add(job);
			}

			// A failed start is logged from the task's AggregateException and does not stop the
			// other tasks or the constructor.
			foreach (Task task in tasks) {
				using (task) {
					try { task.Wait(); }
					catch (AggregateException e) {
						foreach(Exception ex in e.InnerExceptions) {
							logger_.ErrorException(ex.Message, ex);
						}
					}
				}
			}
		}

		/// <summary>
		/// This is the start path used during loading. It reuses the authorization data saved in
		/// the configuration and makes no status checks of its own.
		/// </summary>
		private static void StartJob(FileSystemMigreationJob job)
		{
			job.Source.Connect(job.Configuration.SourceConfiguration.AuthorizationData);
			job.Destination.Connect(job.Configuration.DestinationConfiguration.AuthorizationData);
			job.Start();
		}


		/// <summary>
		/// Only the upper bound is checked here.
		/// </summary>
		private Job GetJobAt(int jobId)
		{
			if (jobId >= jobList_.Count) throw new IndexOutOfRangeException();
			return jobList_[jobId];
		}
		
		private FileSystemMigreationJob GetMigrationJobAt(int jobId)
		{
			return GetJobAt(jobId) as FileSystemMigreationJob;
		}
		
		/// <summary>
		/// For a job named Alpha, the folder is jobs/Alpha, the configuration is
		/// jobs/Alpha/Alpha.xml and the database is jobs/Alpha/Alpha; each path passes through
		/// CheckJobPath.
		/// </summary>
		private string GetJobConfigurationFile(string name)
		{ return CheckJobPath(Path.Combine(jobsPath_, name, name + CONFIG_FILE_EXT)); }
		
		private string GetJobDatabaseFile(string name)
		{ return CheckJobPath(Path.Combine(jobsPath_, name, name)); }
		
		private string GetJobFolder(string name)
		{ return CheckJobPath(Path.Combine(jobsPath_, name)); }
		
		/// <summary>
		/// Resolves both paths and requires the target to lie strictly inside the jobs folder. The
		/// root gets a trailing separator, so jobs/Alpha passes but a sibling such as jobs2/Alpha
		/// does not. A name like .. that resolves outside the folder also fails. The comparison
		/// ignores case.
		/// </summary>
		private string CheckJobPath(string path)
		{
			string root = Path.GetFullPath(jobsPath_).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			if (!Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase))
				throw new FaultException("Job name is not valid.");
			return path;
		}
		
		#endregion

		#region Inner Checks Members

		/// <summary>
		/// Preparing counts as running.
		/// </summary>
		private static void CheckJobIsRunning(Job job)
		{
			if (job.Status == JobStatus.Preparing || job.Status == JobStatus.Running) {
				throw new FaultException("Cannot perform operation with the job. Job is currently running.");
			}
		}

		private static void CheckJobIsFinished(Job job)
		{
			if (job.Status == JobStatus.Finished) {
				throw new FaultException("Cannot perform operation with the job. Job is currently finished.");
			}
		}

		private static void CheckJobIsFailed(Job job)
		{
			if (job.Status == JobStatus.Failed) {
				throw new FaultException("Cannot perform operation with the job. Job is currently failed.");
			}
		}

		private static void CheckJobIsNotStarted(Job job)
		{
			if (job.Status == JobStatus.NotStarted) {
				throw new FaultException("Cannot perform operation with the job. Job never been started.");
			}
		}

		private static void CheckJobIsStopped(Job job)
		{
			if (job.Status == JobStatus.Stopped) {
				throw new FaultException("Cannot perform operation with the job. Job is already stopped.");
			}
		}

		/// <summary>
		/// Uses an ordinal, case-sensitive match against the loaded jobs.
		/// </summary>
		private bool CheckJobIsExists(string jobName)
		{
			return jobList_.Any(job => job.Configuration.Name == jobName);
		}

		#endregion

		/// <summary>
		/// All jobs are told to stop first so they wind down together. The ones still preparing or
		/// running are then waited on one by one, and the timer is disposed last.
		/// </summary>
		public void Dispose()
		{
			foreach (Job job in jobList_) { job.Stop(); }
			foreach (Job job in jobList_)
				if (job.Status == JobStatus.Preparing || job.Status == JobStatus.Running) {
					job.Wait();
					logger_.Info("Job {0} successfully stopped.", job.Configuration.Name);
				}

			timer_.Dispose();
		}

		#region Unhandled Exception Handler Members

		/// <summary>
		/// Logs anything that escapes to the app domain; an object that is not an Exception is
		/// logged as a generic internal error.
		/// </summary>
		private void UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			HandleException(e.ExceptionObject as Exception);
		}

		private void HandleException(Exception ex)
		{
			if(ex != null)
				logger_.ErrorException(ex);
			else
				logger_.Error("Application internal error.");
		}

		#endregion
	}
}
