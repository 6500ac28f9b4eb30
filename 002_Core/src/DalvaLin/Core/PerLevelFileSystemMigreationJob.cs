using System.Runtime.Serialization;
using System.Linq;
using DalvaLin.Common;
using DalvaLin.Utils;

namespace DalvaLin.Core
{
    /// <summary>
    /// Migrates the items level by level, a level's parents before their children, at most ThreadCount
    /// items at once.
    /// </summary>
    [DataContract]
    public class PerLevelFileSystemMigreationJob : FileSystemMigreationJob
    {
        public PerLevelFileSystemMigreationJob(JobConfiguration configuration)
            : base(configuration)
        {
        }

        protected override void Execute()
        {
            MigrateLevels(null);
        }

        /// <summary>
        /// Migrates the owner's items (all owners' when null) as the item type of the job's source.
        /// </summary>
        protected void MigrateLevels(string owner)
        {
            if (Configuration.SourceConfiguration.SourceType == MigrationSourceType.GoogleDrive)
                MigrateLevels<GoogleDriveItem>(owner);
            else
                MigrateLevels<FileSystemItem>(owner);
        }

        /// <summary>
        /// Migrates the New items of the owner (of all owners when null) until none is left or the job
        /// is cancelled. A failed item stays New while it has retries left, so its level comes again.
        /// </summary>
        private void MigrateLevels<T>(string owner) where T : DataItem
        {
            using (var taskManager = new TaskManager<ItemMigrationResult>(Configuration.ThreadCount))
            {
                while (!IsCancellationRequested)
                {
                    var items = DataAccess.EnumerateNextLevel<T>(Destination.IsDistributed, owner).ToList();
                    if (items.Count == 0)
                        break;
                    foreach (var item in items)
                    {
                        if (IsCancellationRequested)
                            break;
                        var finished = taskManager.CreateTask(() => MigrateItem(item, DataAccess));
                        if (finished != null)
                            HandleItemMigrationResult(DataAccess, finished.Result);
                    }
                    foreach (var task in taskManager.Tasks)
                        HandleItemMigrationResult(DataAccess, task.Result);
                    taskManager.Reset();
                }
            }
        }
    }
}
