using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Reflection;
using DalvaLin.Common;
using ObfuscatedAssembly;

namespace DalvaLin.Dao.SQLite
{
    /// <summary>
    /// Job database on SQLite: one row per item, its columns named like the DataItem properties so that
    /// RecordMapper reads rows back, and one row per permission rule. The jobs call it from several task
    /// threads, so every call holds the lock on the connection.
    /// </summary>
    public sealed class SQLiteFileSystemMigrationDao : IMigrationDao
    {
        #region SQL

        private const string CreateTables =
            "CREATE TABLE IF NOT EXISTS Items (Id INTEGER PRIMARY KEY, Name TEXT, ParentId TEXT, Description TEXT, LastModified TEXT, " +
            "Size INTEGER NOT NULL DEFAULT 0, IsDirectory INTEGER NOT NULL DEFAULT 0, Owner TEXT, ChecksumLocal TEXT, Level INTEGER NOT NULL DEFAULT 0, " +
            "SrcThirdPartyId TEXT, DestThirdPartyId TEXT, URI TEXT, MimeType TEXT, Status INTEGER NOT NULL DEFAULT 0, RetryCount INTEGER NOT NULL DEFAULT 0, " +
            "ChecksumDest TEXT, ElapsedTime REAL NOT NULL DEFAULT 0, FailureReason TEXT);" +
            "CREATE INDEX IF NOT EXISTS ItemsByStatus ON Items (Status, Level);" +
            "CREATE INDEX IF NOT EXISTS ItemsByURI ON Items (URI);" +
            "CREATE TABLE IF NOT EXISTS Permissions (Id INTEGER PRIMARY KEY, ItemId INTEGER NOT NULL, Owner TEXT, Account TEXT, Rights TEXT)";

        private const string InsertItem =
            "INSERT INTO Items (Name, ParentId, Description, LastModified, Size, IsDirectory, Owner, ChecksumLocal, Level, SrcThirdPartyId, DestThirdPartyId, URI, MimeType) " +
            "VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12); SELECT last_insert_rowid()";

        /// <summary>
        /// New items of the lowest level that still has New items (@p0: the owner, or null for all), each with the
        /// destination id of its parent, the item whose URI is its ParentId. When distributed (@p1) each owner's items
        /// go to that owner's own drive, so only a parent of the same owner lends its destination id.
        /// </summary>
        private const string SelectNextLevel =
            "SELECT i.*, (SELECT p.DestThirdPartyId FROM Items p WHERE p.URI = i.ParentId AND p.DestThirdPartyId <> '' " +
            "AND (@p1 = 0 OR p.Owner IS i.Owner) LIMIT 1) AS ThirdPartyParentId FROM Items i " +
            "WHERE i.Status = 0 AND (@p0 IS NULL OR i.Owner = @p0) " +
            "AND i.Level = (SELECT MIN(Level) FROM Items WHERE Status = 0 AND (@p0 IS NULL OR Owner = @p0)) ORDER BY i.Id";

        private const string SelectErrorDetail =
            "SELECT Name AS [File Name], URI AS [Source Full Path], RetryCount AS [Retry Count], FailureReason AS [Failure Reason] " +
            "FROM Items WHERE Status = 2 ORDER BY Id";

        private const string SelectIntegrity =
            "SELECT URI AS [Source Full Path], ChecksumLocal AS [Local Checksum], ChecksumDest AS [Destination Checksum] " +
            "FROM Items WHERE Status = 1 AND IsDirectory = 0 ORDER BY Id";

        #endregion

        private static readonly MethodInfo MapMethod = typeof(RecordMapper).GetMethod("Map");

        private readonly SQLiteConnection _connection;
        private SQLiteTransaction _transaction;

        /// <summary>
        /// Takes an open connection and creates the tables it lacks
        /// </summary>
        public SQLiteFileSystemMigrationDao(SQLiteConnection connection)
        {
            _connection = connection;
            NonQuery(CreateTables);
        }

        #region Transactions

        public void StartTransaction()
        {
            lock (_connection)
                _transaction = _transaction ?? _connection.BeginTransaction();
        }

        public void Commit()
        {
            lock (_connection)
            {
                if (_transaction == null) return;
                _transaction.Commit();
                _transaction = null;
            }
        }

        /// <summary>
        /// Prepare may roll back twice (an error while cancelled), so a rollback without a transaction does nothing
        /// </summary>
        public void Rollback()
        {
            lock (_connection)
            {
                if (_transaction == null) return;
                _transaction.Rollback();
                _transaction = null;
            }
        }

        #endregion

        #region Items

        public void Reset()
        {
            NonQuery("DELETE FROM Permissions; DELETE FROM Items");
        }

        /// <summary>
        /// Puts the Failed items back to New with no retries
        /// </summary>
        /// <returns>How many items were put back</returns>
        public int Reprocess()
        {
            return NonQuery("UPDATE Items SET Status = 0, RetryCount = 0 WHERE Status = 2");
        }

        public long CreateDataItem(DataItem item)
        {
            return Convert.ToInt64(Scalar(InsertItem, item.Name, item.ParentId, item.Description, item.LastModified, item.Size, item.IsDirectory,
                item.Owner, item.ChecksumLocal, item.Level, item.SrcThirdPartyId, item.DestThirdPartyId, item.URI, item.MimeType));
        }

        public void SaveItemPermissions(long itemId, string itemOwner, KeyValuePair<string, string> itemSecurityRule)
        {
            NonQuery("INSERT INTO Permissions (ItemId, Owner, Account, Rights) VALUES (@p0, @p1, @p2, @p3)",
                itemId, itemOwner, itemSecurityRule.Key, itemSecurityRule.Value);
        }

        public IEnumerable<T> EnumerateNextLevel<T>(bool distributed, string owner = null)
        {
            // RecordMapper needs T : new(), which the interface does not promise, so it is reached through reflection.
            var map = MapMethod.MakeGenericMethod(typeof(T));
            var items = new List<T>();
            lock (_connection)
                using (var command = Command(SelectNextLevel, owner, distributed ? 1 : 0))
                using (var reader = command.ExecuteReader())
                    while (reader.Read())
                        items.Add((T)map.Invoke(null, new object[] { reader }));
            return items;
        }

        public IEnumerable<string> GetUniqueOwners()
        {
            var owners = new List<string>();
            lock (_connection)
                using (var command = Command("SELECT DISTINCT Owner FROM Items ORDER BY Owner"))
                using (var reader = command.ExecuteReader())
                    while (reader.Read())
                        owners.Add(reader.IsDBNull(0) ? null : reader.GetString(0));
            return owners;
        }

        /// <summary>
        /// Stores the outcome of an item's migration
        /// </summary>
        public void UpdateItem(ItemMigrationResult result)
        {
            NonQuery("UPDATE Items SET Status = @p0, DestThirdPartyId = @p1, ChecksumDest = @p2, ElapsedTime = @p3, FailureReason = @p4 WHERE Id = @p5",
                (int)result.Status, result.DestThirdPartyId, result.Checksum, result.ItemElapsedTime,
                result.Exception == null ? null : result.Exception.Message, result.ItemId);
        }

        public long GetItemRetryCount(long id)
        {
            return Convert.ToInt64(Scalar("SELECT RetryCount FROM Items WHERE Id = @p0", id));
        }

        /// <returns>The new retry count</returns>
        public long AddRetryCount(long id)
        {
            return Convert.ToInt64(Scalar("UPDATE Items SET RetryCount = RetryCount + 1 WHERE Id = @p0; SELECT RetryCount FROM Items WHERE Id = @p0", id));
        }

        public void UpdateItemContentValues(long id, long size, string checksum)
        {
            NonQuery("UPDATE Items SET Size = @p0, ChecksumLocal = @p1 WHERE Id = @p2", size, checksum, id);
        }

        #endregion

        #region Counts and reports

        public int GetTotalItems()
        {
            return Convert.ToInt32(Scalar("SELECT COUNT(*) FROM Items"));
        }

        public long GetTotalItemsSize()
        {
            return Convert.ToInt64(Scalar("SELECT IFNULL(SUM(Size), 0) FROM Items"));
        }

        public long GetItemsSizeByStatus(ItemStatus status)
        {
            return Convert.ToInt64(Scalar("SELECT IFNULL(SUM(Size), 0) FROM Items WHERE Status = @p0", (int)status));
        }

        /// <summary>
        /// Size of the items still New
        /// </summary>
        public long GetItemsReaminSize()
        {
            return GetItemsSizeByStatus(ItemStatus.New);
        }

        /// <summary>
        /// Sum of the items' elapsed milliseconds
        /// </summary>
        public long GetElapsedTimeByStatus(ItemStatus status)
        {
            return Convert.ToInt64(Scalar("SELECT IFNULL(SUM(ElapsedTime), 0) FROM Items WHERE Status = @p0", (int)status));
        }

        public int GetTotalItemsByStatus(ItemStatus status)
        {
            return Convert.ToInt32(Scalar("SELECT COUNT(*) FROM Items WHERE Status = @p0", (int)status));
        }

        /// <summary>
        /// Items no longer New
        /// </summary>
        public int GetProcessedItems()
        {
            return Convert.ToInt32(Scalar("SELECT COUNT(*) FROM Items WHERE Status <> 0"));
        }

        /// <summary>
        /// One row per Failed item, in the column order of ErrorDetailedReport's titles
        /// </summary>
        public DataTable GetErrorDetailReport()
        {
            return Table("ErrorDetailReport", SelectErrorDetail);
        }

        /// <summary>
        /// One row per migrated file: source path, local checksum, destination checksum
        /// </summary>
        public DataTable GetMigrationIntegrityReport()
        {
            return Table("MigrationIntegrityReport", SelectIntegrity);
        }

        #endregion

        public void Dispose()
        {
            lock (_connection)
            {
                if (_transaction != null) _transaction.Dispose();
                _transaction = null;
                _connection.Dispose();
            }
        }

        #region Helpers

        /// <summary>
        /// A command whose values are bound to @p0, @p1, ... in order; call it under the lock
        /// </summary>
        private SQLiteCommand Command(string sql, params object[] values)
        {
            var command = new SQLiteCommand(sql, _connection);
            for (int i = 0; i < values.Length; i++)
                command.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
            return command;
        }

        private int NonQuery(string sql, params object[] values)
        {
            lock (_connection)
                using (var command = Command(sql, values))
                    return command.ExecuteNonQuery();
        }

        private object Scalar(string sql, params object[] values)
        {
            lock (_connection)
                using (var command = Command(sql, values))
                    return command.ExecuteScalar();
        }

        /// <summary>
        /// Reads a query into a named table (WCF serializes only named tables)
        /// </summary>
        private DataTable Table(string name, string sql)
        {
            var table = new DataTable(name);
            lock (_connection)
                using (var command = Command(sql))
                using (var reader = command.ExecuteReader())
                    table.Load(reader);
            return table;
        }

        #endregion
    }
}
