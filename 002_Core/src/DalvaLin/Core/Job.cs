using System;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using DalvaLin.Common;
using DalvaLin.Logging;

namespace DalvaLin.Core
{
    /// <summary>
    /// A job that runs in the background until it finishes or is stopped. It crosses WCF in the job list,
    /// where clients read its configuration, status and counts.
    /// </summary>
    [DataContract]
    [KnownType(typeof(PerLevelFileSystemMigreationJob))]
    [KnownType(typeof(PerUserFileSystemMigreationJob))]
    public abstract class Job : IDisposable
    {
        [ThreadStatic]
        private static double itemElapsedTime;

        private readonly Stopwatch watcher = new Stopwatch();
        private CancellationTokenSource cancellation = new CancellationTokenSource();
        private Task task;
        private int itemsProcessed;

        protected Job(JobConfiguration configuration)
        {
            Configuration = configuration;
        }

        [DataMember]
        public JobConfiguration Configuration { get; set; }

        [DataMember]
        public JobStatus Status { get; set; }

        [DataMember]
        public int ItemsCount { get; set; }

        [DataMember]
        public int ItemsProcessed
        {
            get { return itemsProcessed; }
            set { itemsProcessed = value; }
        }

        public abstract JobTypes Type { get; set; }

        public Logger CurrentLogger { get; private set; }

        public bool IsCancellationRequested
        {
            get { return cancellation.IsCancellationRequested; }
        }

        public CancellationToken CancellationToken
        {
            get { return cancellation.Token; }
        }

        /// <summary>
        /// Milliseconds the job has been running, over all its runs since the last reset.
        /// </summary>
        public double AbsoluteElapsedTime
        {
            get { return watcher.Elapsed.TotalMilliseconds; }
        }

        /// <summary>
        /// Milliseconds the item this thread migrated last took.
        /// </summary>
        public double ItemElapsedTime
        {
            get { return itemElapsedTime; }
        }

        /// <summary>
        /// Runs the job in the background.
        /// </summary>
        public void Start()
        {
            cancellation = new CancellationTokenSource();
            task = Task.Factory.StartNew(Run, TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// Asks the running job to stop; Wait waits until it has.
        /// </summary>
        public void Stop()
        {
            cancellation.Cancel();
        }

        public void Wait()
        {
            if (task != null)
                task.Wait();
        }

        /// <summary>
        /// Brings the job back to its start, so that it runs again from the beginning.
        /// </summary>
        public virtual void Reset()
        {
            Status = JobStatus.NotStarted;
        }

        /// <summary>
        /// Brings a finished or failed job back to a paused one, so that it runs again.
        /// </summary>
        public virtual void Reprocess()
        {
            Configuration.Reset();
            Status = JobStatus.Stopped;
        }

        protected abstract void Run();

        protected void CreateLogger(JobConfiguration configuration)
        {
            if (CurrentLogger != null)
                CurrentLogger.Dispose();
            CurrentLogger = new Logger(configuration.Name, configuration.LogLevel);
            if (!string.IsNullOrEmpty(configuration.LogFile))
                CurrentLogger.AddWriter(new FileLogWriter(configuration.LogFile));
        }

        protected void StartWatcher()
        {
            watcher.Start();
        }

        protected void StopWatcher()
        {
            watcher.Stop();
        }

        protected void ResetWatcher()
        {
            watcher.Reset();
        }

        protected void IncrementElapsedTime(long milliseconds)
        {
            itemElapsedTime = milliseconds;
        }

        protected void IncrementItemsProcessed()
        {
            Interlocked.Increment(ref itemsProcessed);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && CurrentLogger != null)
            {
                CurrentLogger.Dispose();
                CurrentLogger = null;
            }
        }
    }
}
