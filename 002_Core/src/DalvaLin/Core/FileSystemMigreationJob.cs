/*
 * Defines an abstract migration job that builds a source and a destination from its configuration,
 * stores the source's item list in a per-job database, and has derived classes copy the items in
 * Execute. The constructor creates the logger, source, destination and data access in that order,
 * then rebuilds the item counters and status from what the store already holds. Run prepares a job
 * that has not started, inside one transaction, then loads source and destination, runs Execute
 * under the watcher, turns exceptions into a job status, and finally logs a summary and saves the
 * configuration to XML. MigrateItem and HandleItemMigrationResult are the helpers for per-item
 * work: the first uploads one item and reports the outcome, the second applies the retry limit,
 * records the item, and can end the run when a directory fails.
 */
using System;
using System.IO;
using System.Linq;
using System.Diagnostics;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using DalvaLin.Common;
using DalvaLin.Exceptions;
using DalvaLin.Logging;
using DalvaLin.Utils;
using DalvaLin.Dao;
using DalvaLin.Licenses;
using DalvaLin.ConvertPermission;
using Environment = System.Environment;

namespace DalvaLin.Core
{
    /// <summary>
    /// File System Migration Job object 
    /// </summary>
    [DataContract]
    [CLSCompliant(false)]
    public abstract class FileSystemMigreationJob : Job
    {
        #region Private Constants

        /// <summary>
        /// Appended to the job name to form the configuration file name: for a job named "Alpha",
        /// GetConfigurationFilePath returns ConfigurationFilePath/Alpha/Alpha.xml.
        /// </summary>
        private const string ConfigurationDataFileExtention = ".xml";


        #endregion

        #region Private Fields

        /// <summary>
        /// Job configuration respository
        /// </summary>
        private IMigrationSource _source;

        /// <summary>
        /// Data repository
        /// </summary>
        private IMigrationDestination _destination;

        /// <summary>
        /// Mapping DAO
        /// </summary>
        private IMigrationDao _dataAccess;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates new instance of FileSystemMigreationJob
        /// </summary>
        /// <param name="configuration">Job Configuration</param>
        protected FileSystemMigreationJob(JobConfiguration configuration)
            : base(configuration)
        {
            // The order matters: the logger exists before source and destination receive it, and
            // the source is built before the destination because every destination constructor
            // takes the source.
            try
            {
                CreateLogger(configuration);
                InitMigrationSource();
                InitMigrationDestination();
                // The store is keyed by job name and outlives a single run, so the counts read
                // next describe earlier preparation and progress.
                DataAccess = DaoFactory.Create(Configuration.Name, DaoFactory.DatabaseType.SQLite, true);

                //Set the latest Jobs parameters
                ItemsCount = DataAccess.GetTotalItems();
                // The processed count is only queried when a stored item list exists; otherwise
                // both counters are zero.
                ItemsProcessed = ItemsCount <= 0 ? 0 : DataAccess.GetProcessedItems();

                // A saved failure flag takes precedence over the counts, so a failed job comes
                // back as Failed even when ItemsCount equals ItemsProcessed.
                if (configuration.IsFailed)
                {
                    Status = JobStatus.Failed;
                }
                else if (ItemsCount <= 0) //Job has been created but not migrated yet
                {
                    Status = JobStatus.NotStarted;
                }
                else
                {
                    // Status is rebuilt from stored counts alone: equal totals mean Finished,
                    // anything less means the run was interrupted, so the job comes back as
                    // Stopped and resumes later.
                    Status = ItemsCount == ItemsProcessed ? JobStatus.Finished : JobStatus.Stopped;
                }
            }
            catch (Exception)
            {
                // The disposal override below skips members that are still null, so a constructor
                // failing part way releases only what it had already built before rethrowing.
                Dispose();
                throw;
            }
        }



        #endregion

        #region Private Properties

        /// <summary>
        /// Resolved once, at type initialization, from the process current directory; later changes
        /// to the current directory do not move where configurations are saved.
        /// </summary>
        private static readonly string ConfigurationFilePath = Path.Combine(
            Environment.CurrentDirectory,
            LogCommon.MigrationConfigurationDirectory);
        #endregion

        #region Public Member Functions

        /// <summary>
        /// Extracts exact list of source resources for job
        /// </summary>
        /// <exception cref="System.IO.IOException">Insufficient space for migration!</exception>
        /// <exception cref="System.NotSupportedException">Processing of source data is supported only for FileSystem and GoogleDrive!</exception>
        public void Prepare()
        {
            //Prepare migration job before migration (store job statistics)
            Stopwatch stopwatch = new Stopwatch();

            // Every item stored by the loop joins one transaction, so the item list is either
            // committed whole or rolled back whole in the finally block.
            DataAccess.StartTransaction();

            CurrentLogger.Info(LogMessages.PrepareJob, Configuration.Name);
            try
            {
                //Check if source size is greater than free destination space
                if (Source.TotalItemSize > Destination.AvailableSpace)
                {
                    // This throw happens before the stopwatch starts and goes through the catch
                    // below, which rolls back and removes the source's temporary data.
                    throw new IOException(LogMessages.NotEnoughSpace);
                }

                stopwatch.Start();
                IEnumerable<DataItem> items;
                // OfType keeps only items of the class that matches the configured source type,
                // and the destination's distributed flag is handed to the enumeration.
                switch (Configuration.SourceConfiguration.SourceType)
                {
                    case MigrationSourceType.FileSystem:
                        items = Source.EnumerateItems(Destination.IsDistributed).OfType<FileSystemItem>();
                        break;
                    case MigrationSourceType.GoogleDrive:
                        items = Source.EnumerateItems(Destination.IsDistributed).OfType<GoogleDriveItem>();
                        break;
                    default:
                        throw new NotSupportedException("Processing of source data is supported only for FileSystem and GoogleDrive!");
                }

                // OfType is lazy, so the source is enumerated as the loop runs; ItemsCount grows
                // by one for each item stored, on top of its current value.
                foreach (DataItem item in items)
                {
                    item.StoreDataItem(DataAccess);
                    ItemsCount++;
                }

                CurrentLogger.Trace(String.Format(LogMessages.MigrationItemCount, DataAccess.GetTotalItems()));
            }
            catch (Exception exc)
            {
                // Zeroing the count keeps the finally block out of its completion branch; that
                // block still runs after this rollback and before the rethrow.
                ItemsCount = 0;
                DataAccess.Rollback();
                Source.RemoveTemp();
                CurrentLogger.ErrorException(String.Format(LogMessages.MigrationJobPrepareFailed, Configuration.Name), exc);
                throw;
            }
            finally
            {
                // The stopwatch is only running when the space check passed; otherwise it never
                // started.
                if (stopwatch.IsRunning)
                {
                    stopwatch.Stop();
                }

                // A cancellation request seen here discards everything stored, even if the loop
                // finished, so a cancelled preparation leaves no partial item list.
                if (IsCancellationRequested)
                {
                    ItemsCount = 0;
                    DataAccess.Rollback();
                    Source.RemoveTemp();
                    CurrentLogger.Warn(LogMessages.MigrationJobCanceled, Configuration.Name);
                }
                else if (ItemsCount > 0)
                {
                    // The elapsed time covers enumeration and storing of items, not the space
                    // check.
                    DataAccess.Commit();
                    CurrentLogger.Info(LogMessages.MigrationJobPrepareCompleted, Configuration.Name, stopwatch.Elapsed.TotalMilliseconds);
                }
                else
                {
                    // An empty listing, or one rolled back above: the transaction is closed.
                    DataAccess.Commit();
                }
            }
        }

        /// <summary>
        /// Runs migration job
        /// </summary>
        protected override void Run()
        {
            // Is added to multithreaded runs different loggers
            CreateLogger(Configuration);
            // The logger was just re-created, so source and destination are handed the new
            // instance; otherwise they would keep the one set in the constructor.
            Source.InitializeLoggerObject(CurrentLogger);
            Destination.InitializeLoggerObject(CurrentLogger);

            CurrentLogger.Trace(GetConfigurationInfo());

            CurrentLogger.Info(LogMessages.RunJob, Configuration.Name);
            // Holds the exception that ended the run for the reporting after the finally block;
            // cancellation by exception leaves it null.
            Exception exc = null;
            try
            {
                // Only a NotStarted job is prepared; Stopped or Finished jobs skip straight to Load and
                // reuse the item list already stored.
                if (Status == JobStatus.NotStarted)
                {
                    // Preparing is set before the source is initialized, and the Load calls below
                    // read it to tell a fresh preparation from a resumed run.
                    Status = JobStatus.Preparing;
                    CurrentLogger.Debug(LogMessages.JobStatus, Configuration.Name, Status);
                    //Extracts exact list of source resources for job (add exact list of resources for job)
                    Source.Initialize();
                    // Prepare rethrows on insufficient space, an unsupported source type or any
                    // storage error, and the generic catch below then marks the job Failed.
                    Prepare();
                    //Initialize destination and if need create destination directories, where migration will write.
                    Destination.Initialize();
                }

                //Prepares resources before load
                Source.Load(Status == JobStatus.Preparing);
                Destination.Load(Status == JobStatus.Preparing);

                // A cancellation request during preparation or loading skips Execute entirely.
                if (!IsCancellationRequested)
                {
                    Status = JobStatus.Running;
                    CurrentLogger.Debug(LogMessages.JobStatus, Configuration.Name, Status);
                    // The watcher started here is always stopped in the finally block, even when
                    // Execute throws.
                    StartWatcher();
                    Execute();
                    // Execute can end early on cancellation without throwing; the job is then
                    // Stopped so it can resume rather than being marked Finished.
                    Status = IsCancellationRequested ? JobStatus.Stopped : JobStatus.Finished;
                    CurrentLogger.Debug(LogMessages.JobStatus, Configuration.Name, Status);
                }
                else if (Status == JobStatus.Preparing)
                {
                    // Cancellation before Running discards the item list this run prepared and
                    // returns the job to NotStarted, so the next run prepares again from scratch.
                    // A resumed job keeps its items and its status.
                    DataAccess.Reset();
                    Status = JobStatus.NotStarted;
                    CurrentLogger.Debug(LogMessages.JobStatus, Configuration.Name, Status);
                }
            }
            catch (IncorrectMappingException ime)
            {
                // A mapping error stops the job without setting IsFailed, so the next construction
                // does not restore it as Failed; the reporting below also returns early for it
                // without saving the configuration.
                exc = ime;
                Status = JobStatus.Stopped;
                CurrentLogger.Error(ime.Message);
                CurrentLogger.Debug(LogMessages.JobStatus, Configuration.Name, Status);
            }
            catch (AggregateException ae)
            {
                // Every inner exception is logged, but only the first is kept as the cause in the
                // final failure report.
                foreach (Exception e in ae.InnerExceptions)
                {
                    CurrentLogger.Error(e.Message);
                }

                exc = ae.InnerExceptions[0];
                Status = JobStatus.Failed;
                Configuration.IsFailed = true;
                CurrentLogger.Debug(LogMessages.JobStatus, Configuration.Name, Status);
            }
            catch (OperationCanceledException oce)
            {
                // The exception variable stays null here, so the reporting below takes the
                // cancellation branch if a request is flagged and the completion branch if not.
                Status = JobStatus.Stopped;
                CurrentLogger.Error(oce.Message);
                CurrentLogger.Debug(LogMessages.JobStatus, Configuration.Name, Status);
            }
            catch (MigrationFailedException mfe)
            {
                // IsFailedUploadDirectory throws this type through HandleItemMigrationResult; like
                // the other failures it sets IsFailed, which is saved to XML and read back by the
                // constructor.
                exc = mfe;
                Status = JobStatus.Failed;
                Configuration.IsFailed = true;
                CurrentLogger.Debug(LogMessages.JobStatus, Configuration.Name, Status);
            }
            catch (Exception e)
            {
                exc = e;
                Status = JobStatus.Failed;
                Configuration.IsFailed = true;
                CurrentLogger.Debug(LogMessages.JobStatus, Configuration.Name, Status);
            }
            finally
            {
                StopWatcher();
            }

            // Cancellation is tested before the stored exception, so a failure that coincides with
            // a cancellation request is reported only as cancelled, although its status is already
            // set.
            if (IsCancellationRequested)
            {
                CurrentLogger.Info(LogMessages.MigrationJobCanceled, Configuration.Name);
            }
            else if (exc != null)
            {
                // A mapping error returns here, skipping the result summary and the saving of the
                // configuration to XML.
                if (exc is IncorrectMappingException)
                {
                    CurrentLogger.Flush();
                    return;
                }
                CurrentLogger.ErrorException(String.Format(LogMessages.MigrationJobFailed, Configuration.Name), exc);
            }
            else
            {
                CurrentLogger.Info(LogMessages.MigrationJobCompleted, Configuration.Name);
                // The source's temporary data is removed only after a completed run; failed and
                // cancelled runs leave it in place.
                Source.RemoveTemp();
            }

            CurrentLogger.Trace(GetMigrationResult());
            
            CurrentLogger.Flush();
            // The saved file carries any IsFailed flag set above, which the constructor reads back
            // through configuration.IsFailed.
            Configuration.SaveToXml(GetConfigurationFilePath(Configuration.Name));
        }

        /// <summary>
        /// Resets job fields to default
        /// </summary>
        public override void Reset()
        {
            // Clearing the stored items means a later construction reads zero items and starts the
            // job as NotStarted.
            DataAccess.Reset();
            base.Reset();
            //Resets FileSystemMigreationJob properties to defaults
            ItemsProcessed = 0;
            ItemsCount = 0;

            ResetWatcher();
        }

        /// <summary>
        /// Resets all failed job items to let them be processed once again
        /// </summary>
        public override void Reprocess()
        {
            // Reprocess returns how many failed items it reset; the counters are then re-read from
            // the store rather than adjusted, so they match the store.
            int failedItems = DataAccess.Reprocess();
            base.Reprocess();

            //Reprocess FileSystemMigreationJob properties to defaults
            ItemsProcessed = DataAccess.GetProcessedItems();
            ItemsCount = DataAccess.GetTotalItems();

            if (failedItems == 0)
            {
                CurrentLogger.Info(LogMessages.MigrationZeroFailedItems, Configuration.Name);
            }
            else
            {
                CurrentLogger.Info(LogMessages.MigrationFailedItemsWereReset, failedItems);
            }
        }

        /// <summary>
        /// Releases data access, destination and source in that order and nulls each one, so a
        /// repeated call skips them; base disposal runs for either flag.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (DataAccess != null)
                {
                    DataAccess.Dispose();
                    DataAccess = null;
                }
                if (Destination != null)
                {
                    Destination.Dispose();
                    Destination = null;
                }
                if (Source != null)
                {
                    Source.Dispose();
                    Source = null;
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The method executes a specific migration task. The children must override it.
        /// </summary>
        protected abstract void Execute();

        /// <summary>
        /// Migrates data item
        /// </summary>
        /// <param name="item">Data item</param>
        /// <param name="dao">Data Access</param>
        /// <returns>Migration result</returns>
        protected ItemMigrationResult MigrateItem(DataItem item, IMigrationDao dao)
        {
            // The result starts as Success with an empty third-party id, and the destination's
            // AddItem receives this object to fill in.
            ItemMigrationResult result = new ItemMigrationResult
            {
                ItemId = item.Id,
                ItemName = item.Name,
                ItemSize = item.Size,
                ItemOwner = item.Owner,
                ItemURI = item.URI,
                IsDirectory = item.IsDirectory,
                DestThirdPartyId = String.Empty,
                Status = ItemStatus.Success
            };

            Stopwatch sw = new Stopwatch();
            try
            {
                sw.Start();

                // The hash is computed and stored before the upload, so a retried item reuses the
                // stored checksum instead of hashing again.
                CalculateItemHash(item, dao);

                Destination.AddItem(item, result, CancellationToken);
                sw.Stop();
                // Elapsed time is only added after a successful AddItem; on failure the finally
                // block stops the stopwatch and nothing is added.
                IncrementElapsedTime(sw.ElapsedMilliseconds);
                result.ItemElapsedTime = ItemElapsedTime;
                result.AbsoluteElapsedTime = AbsoluteElapsedTime;


                if (!result.IsDirectory) //if it's file:
                {
                    CurrentLogger.Info(LogMessages.MigrationItemInfo, result.ItemName, item.Size, result.ItemOwner, result.ItemElapsedTime);
                }
                else
                {
                    CurrentLogger.Info(LogMessages.MigrationDirectoryInfo, item.Name, result.ItemElapsedTime);
                }
            }
            catch (OperationCanceledException)
            {
                // Null signals an interruption; HandleItemMigrationResult returns on null without
                // touching the store, so the item stays as it was stored.
                return null;
            }
            catch (MigrationFailedException)
            {
                // Rethrown so it ends the whole run instead of becoming a per-item failure.
                throw;
            }
            catch (Exception exc)
            {
                // Any other error becomes a Failed result, which HandleItemMigrationResult may
                // count as a retry instead of recording it.
                result.Exception = exc;
                result.Status = ItemStatus.Failed;
                CurrentLogger.ErrorException(exc);
                return result;
            }
            finally 
            {
                if (sw.IsRunning)
                {
                    sw.Stop();
                }
            }
            return result;
        }

        /// <summary>
        /// Throws if a directory failed to upload to the destination
        /// </summary>
        /// <param name="result">Migration result</param>
        protected void IsFailedUploadDirectory(ItemMigrationResult result)
        {
            // Only failed directories can end the run, and a KeyNotFoundException cause is exempt;
            // failed files never throw here.
            if (result.Status == ItemStatus.Failed && result.IsDirectory)
            {
                if (result.Exception == null || !(result.Exception is KeyNotFoundException))
                {
                    //Throw exception if directory cannot be added to destination resource and retries couldn't handle it.
                    throw new MigrationFailedException(String.Format(LogMessages.DirectoryUploading, result.ItemOwner), result.Exception);
                }
            }
        }

        /// <summary>
        /// Handles migration result of ordinary item
        /// </summary>
        /// <param name="dao">Data Access</param>
        /// <param name="result">Migration result</param>
        protected void HandleItemMigrationResult(IMigrationDao dao, ItemMigrationResult result)
        {
            if (result == null) //if process is interrupted
            {
                return;
            }

            if (result.Status == ItemStatus.Failed)
            {
                // With RetryCount 3, a failed item whose stored retry count is 0, 1 or 2 only has
                // that count raised and is left unrecorded; at 3 it is written as Failed and
                // counted as processed.
                long itemRetryCount = dao.GetItemRetryCount(result.ItemId);

                CurrentLogger.Warn(LogMessages.RetryCount, Configuration.Name, result.IsDirectory ? "Directory" : "File",
                    result.ItemURI, itemRetryCount, Configuration.RetryCount, result.ItemOwner);

                if (itemRetryCount < Configuration.RetryCount)
                {
                    long count = dao.AddRetryCount(result.ItemId);
                    return;
                }
            }

            dao.UpdateItem(result);
            IncrementItemsProcessed();

            // Only successful items add their size to the license's migrated-data total.
            if (result.Status == ItemStatus.Success)
            {
                Licenses.License.AddMigratedDataSize(result.ItemSize);
            }
            // Called after UpdateItem, so a failed directory is already recorded as Failed in the
            // store when the exception ends the run.
            IsFailedUploadDirectory(result);
            EstimateSpeedOfMigration();
        }
        #endregion

        #region Data Members

        /// <summary>
        /// The type is fixed to Migration, and the setter discards any assigned value.
        /// </summary>
        public override JobTypes Type { get { return JobTypes.Migration; } set { } }

        #endregion

        #region Protected Properties

        /// <summary>
        /// Migration source
        /// </summary>
        public IMigrationSource Source
        {
            get { return _source; }
            private set { _source = value; }
        }

        /// <summary>
        /// Migration destination
        /// </summary>
        public IMigrationDestination Destination
        {
            get { return _destination; }
            private set { _destination = value; }
        }

        /// <summary>
        /// DAO routines for migration process
        /// </summary>
        protected IMigrationDao DataAccess
        {
            get { return _dataAccess; }
            private set { _dataAccess = value; }
        }


        #endregion

        #region Private Member Functions

        /// <summary>
        /// The source gets the constructor-time logger here; Run later hands it the logger Run
        /// creates.
        /// </summary>
        private void InitMigrationSource()
        {
            switch (Configuration.SourceConfiguration.SourceType)
            {
                case MigrationSourceType.FileSystem:
                    Source = new FileSystemSource(Configuration);
                    break;
                case MigrationSourceType.GoogleDrive:
                    Source = new GoogleDriveSource(Configuration);
                    break;
                default:
                    throw new NotSupportedException("Migrating this source type is not supported yet!");
            }
            Source.InitializeLoggerObject(CurrentLogger);
        }
        
        /// <summary>
        /// Every destination is given the source, which is why InitMigrationSource must run first.
        /// </summary>
        private void InitMigrationDestination()
        {
            switch (Configuration.DestinationConfiguration.DestinationType)
            {
                #region Google Drive
                case MigrationDestinationType.GoogleDrive:
                    Destination = new GoogleDriveDestination(Configuration, Source);
                    break;
                #endregion

                #region GoogleDriveServiceAccount
                case MigrationDestinationType.GoogleDriveSvcAccount:
                    Destination = new GoogleDriveDestinationSvcAccount(Configuration, Source);
                    break;
                #endregion
                
                #region Amazon S3
                case MigrationDestinationType.Amazon:
                    Destination = new AmazonS3Destination(Configuration, Source);
                    break;
                #endregion

                #region Dropbox
                case MigrationDestinationType.Dropbox:
                    Destination = new DropboxDestination(Configuration, Source);
                    break;
                #endregion

                default:
                    throw new NotSupportedException("Migrating to this destination type is not supported yet!");
            }
            Destination.InitializeLoggerObject(CurrentLogger);
        }

        private static void CalculateItemHash(DataItem item, IMigrationDao dao)
        {
            // Directories have no content hash, and a non-empty local checksum means it was
            // already computed and stored.
            if (item.IsDirectory || !String.IsNullOrEmpty(item.ChecksumLocal))
            {
                return;
            }

            item.ChecksumLocal = item.GetDataItemChecksum();
            dao.UpdateItemContentValues(item.Id, item.Size, item.ChecksumLocal);
        }

        private void EstimateSpeedOfMigration()
        {
            // A check happens only on every tenth processed item or on the last one: with 100
            // items, 25 is skipped and 30 or 100 are checked.
            if (ItemsProcessed == 0 || AbsoluteElapsedTime == 0 || Configuration.MigrationRate == null)
            {
                return;
            }

            if (ItemsProcessed != ItemsCount && ItemsProcessed % 10 != 0)
            {
                return;
            }
            
            // The elapsed time is in milliseconds: 30 items after 12000 ms gives 30 / 12.0 = 2.5
            // items/sec, and against a MigrationRate of 5 this falls through to the mail and
            // warning.
            double rate = ItemsProcessed / (AbsoluteElapsedTime / 1000.0);// Rate files / sec
            if (rate >= Configuration.MigrationRate && Configuration.MigrationRate != null)
            {
                return;
            }
            
            string message = String.Format("Migration rate: {0} items/sec. \nSpecified migration rate: {1} items/sec." +
                                           "\nThe program needs to reconfigure the destination, or the 'Migration Rate' must be reduced.",
                rate, Configuration.MigrationRate);

            // A mail goes out at every check where the rate is below the configured rate, so a job
            // that stays slow mails at every tenth item.
            EmailSender.SendMail(Configuration.Name, Configuration.EmailTo, Configuration.SMTPServer,
                Configuration.SMTPPort, Configuration.SMTPUser, Configuration.Password, message);

            CurrentLogger.Warn(message);
        }

        private static string GetConfigurationFilePath(string jobName)
        {
            return Path.Combine(ConfigurationFilePath, jobName, jobName + ConfigurationDataFileExtention);
        }

        private string GetConfigurationInfo()
        {
            // The configuration, source, destination and assembly descriptions are concatenated,
            // and Run traces the result at the start of each run.
            return Configuration.ToString() + Configuration.SourceConfiguration.ToString() +
                   Configuration.DestinationConfiguration.ToString() + CommonAssemblyInfo.ToString();
        }

        private string GetMigrationResult()
        {
            // All four counts come from the store, not the in-memory counters, so they include
            // items handled in earlier runs.
            int totalItems = DataAccess.GetTotalItems();
            int newItems = DataAccess.GetTotalItemsByStatus(ItemStatus.New);
            int migratedItems = DataAccess.GetTotalItemsByStatus(ItemStatus.Success);
            int failedItems = DataAccess.GetTotalItemsByStatus(ItemStatus.Failed);

            return String.Format(Logger.FileSystemMigrationResult, totalItems, newItems, migratedItems, failedItems);
        }
        #endregion

    }
}
