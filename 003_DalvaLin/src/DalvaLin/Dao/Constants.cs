namespace DalvaLin.Dao
{
    /// <summary>
    /// Where the job databases live and how they are opened
    /// </summary>
    internal static class Constants
    {
        /// <summary>
        /// The jobs folder under the working directory, shared with the service's job folders
        /// </summary>
        public const string DatabaseFolderName = "jobs";

        /// <summary>
        /// Connection string for a database file; a busy database is waited on up to 30 seconds. The
        /// connection keeps out of the service call's ambient transaction, which would hold the
        /// database locked for as long as the job lives.
        /// </summary>
        public const string ConnectionStringFormat = "Data Source={0};Default Timeout=30;Enlist=False";
    }
}
