/*
 * Holds composite format strings for migration log entries, whose numbered placeholders are filled
 * by string.Format. A Logger method called with no arguments writes such a string as it stands,
 * braces included.
 */
namespace DalvaLin.Logging
{
    /// <summary>
    /// Message formats of the migration jobs.
    /// </summary>
    public static class LogMessages
    {
        public const string PrepareJob = "Preparing job '{0}'.";
        public const string NotEnoughSpace = "Insufficient space for migration!";
        public const string MigrationItemCount = "{0} items to migrate.";
        public const string MigrationJobPrepareFailed = "Preparing job '{0}' failed.";
        public const string MigrationJobPrepareCompleted = "Job '{0}' prepared in {1} ms.";
        public const string MigrationJobCanceled = "Job '{0}' was cancelled.";
        public const string RunJob = "Running job '{0}'.";
        public const string JobStatus = "Job '{0}' status: {1}.";
        public const string MigrationJobFailed = "Job '{0}' failed.";
        public const string MigrationJobCompleted = "Job '{0}' completed.";
        public const string MigrationZeroFailedItems = "Job '{0}' has no failed items to reprocess.";
        public const string MigrationFailedItemsWereReset = "{0} failed items were reset for reprocessing.";
        public const string MigrationItemInfo = "File '{0}' ({1} bytes, owner '{2}') migrated in {3} ms.";
        public const string MigrationDirectoryInfo = "Directory '{0}' migrated in {1} ms.";
        public const string DirectoryUploading = "A directory of '{0}' could not be created in the destination.";
        /// <summary>
        /// Needs six arguments in order, with {1} being a word placed before the quoted {2}. Fewer
        /// arguments make string.Format throw FormatException.
        /// </summary>
        public const string RetryCount = "Job '{0}': {1} '{2}' failed, retry {3} of {4} (owner '{5}').";
    }
}
