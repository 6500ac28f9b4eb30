using System.Runtime.Serialization;
using DalvaLin.Common;

namespace DalvaLin.Core
{
    /// <summary>
    /// Migrates the items user by user, each user's items level by level; it serves the destinations
    /// whose MigrationConcept is User.
    /// </summary>
    [DataContract]
    public class PerUserFileSystemMigreationJob : PerLevelFileSystemMigreationJob
    {
        public PerUserFileSystemMigreationJob(JobConfiguration configuration)
            : base(configuration)
        {
        }

        protected override void Execute()
        {
            foreach (var owner in DataAccess.GetUniqueOwners())
            {
                if (IsCancellationRequested)
                    break;
                MigrateLevels(owner);
            }
        }
    }
}
