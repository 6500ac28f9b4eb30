using System.ComponentModel;
using System.Data.SQLite;
using System.IO;
using System;
using DalvaLin.Common;
using DalvaLin.Dao.SQLite;

namespace DalvaLin.Dao
{
    /// <summary>
    /// This class will return a specific implementation of the IMigrationDao interface based on the SQL library used
    /// </summary>
    [CLSCompliant(false)]
    public static class DaoFactory
    {
        #region Public methods

        /// <summary>
        /// Get the different database types available
        /// </summary>
        public enum DatabaseType
        {
            /// <summary>
            /// SQLite database type
            /// </summary>
            SQLite
        }

        /// <summary>
        /// Factory method for the implementation of IMigrationDao
        /// </summary>
        /// <param name="databaseName">The name of the database</param>
        /// <param name="type">The type of database that we want to achieve</param>
        /// <param name="pooling">Whether it is going to use connection pool</param>
        /// <returns>Return a concrete implementation for IMigrationDao based on the database required</returns>
        public static IMigrationDao Create(string databaseName, DatabaseType type = DatabaseType.SQLite, bool pooling = true)
        {
            // The database name is used twice, as a folder and as the file inside it, under the
            // current working directory rather than the executable's location.
            var path = Path.Combine(Environment.CurrentDirectory, Constants.DatabaseFolderName, databaseName, databaseName);
            var connectionString = string.Format(Constants.ConnectionStringFormat, path);
            switch (type)
            {
                case DatabaseType.SQLite:
                    // The connection is opened here, before the migration object exists, so a
                    // missing or locked file throws from this call.
                    return new SQLiteFileSystemMigrationDao(new SQLiteConnection(connectionString).OpenAndReturn());
                default:
                    // Only reachable if an integer outside the declared enum values is cast to
                    // DatabaseType.
                    throw new InvalidEnumArgumentException("type", (int)type, type.GetType());
            }
        }

        #endregion
    }
}
