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
        /// Connection string for a database file; a busy database is waited on up to 30 seconds
        /// </summary>
        public const string ConnectionStringFormat = "Data Source={0};Default Timeout=30";
    }
}
