/*
 * Tests the job database through the IMigrationDao from DaoFactory.Create, opened on a unique
 * folder under jobs and closed and deleted in Dispose. Items are FileSystemItem objects built from
 * a small temporary tree: folder dir holding the 5-byte a.txt, and the 2-byte b.txt. Prepare
 * stores them in one transaction, and Migrated marks them successful through UpdateItem. The tests
 * follow the items through per-level and per-owner enumeration, retry counts, failure and
 * integrity reports, reprocessing, size and time sums, and Reset.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using DalvaLin.Common;
using DalvaLin.Dao;
using Xunit;

namespace DalvaLin.Tests
{
    /// <summary>
    /// The job database through DaoFactory on a job folder under the working directory, items from a tree made here.
    /// </summary>
    public class DaoTests : IDisposable
    {
        private readonly string _job = "dao-test-" + Guid.NewGuid().ToString("N");
        private readonly string _tree = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly IMigrationDao _dao;

        public DaoTests()
        {
            Directory.CreateDirectory(Path.Combine("jobs", _job));
            Directory.CreateDirectory(Path.Combine(_tree, "dir"));
            File.WriteAllText(Path.Combine(_tree, "dir", "a.txt"), "hello");
            File.WriteAllText(Path.Combine(_tree, "b.txt"), "hi");
            _dao = DaoFactory.Create(_job);
        }

        public void Dispose()
        {
            _dao.Dispose();
            Directory.Delete(Path.Combine("jobs", _job), true);
            Directory.Delete(_tree, true);
        }

        /// <summary>
        /// The parent id is the parent directory's full path and the size is 0 for a folder or the
        /// file length otherwise; the caller gives the level.
        /// </summary>
        private FileSystemItem Item(string relative, long level, string owner = "host/u")
        {
            var uri = Path.Combine(_tree, relative);
            return new FileSystemItem { URI = uri, Name = Path.GetFileName(uri), ParentId = Path.GetDirectoryName(uri), Level = level,
                IsDirectory = Directory.Exists(uri), Size = Directory.Exists(uri) ? 0 : new FileInfo(uri).Length, Owner = owner };
        }

        /// <summary>
        /// Stores every item in one transaction so they are committed together.
        /// </summary>
        private void Prepare(params FileSystemItem[] items)
        {
            _dao.StartTransaction();
            foreach (var item in items)
                item.StoreDataItem(_dao);
            _dao.Commit();
        }

        /// <summary>
        /// The destination id stored here becomes the ThirdPartyParentId of this item's children on
        /// the next level.
        /// </summary>
        private void Migrated(DataItem item, string destId, double elapsed = 0, string checksum = null)
        {
            _dao.UpdateItem(new ItemMigrationResult { ItemId = item.Id, Status = ItemStatus.Success, DestThirdPartyId = destId, ItemElapsedTime = elapsed, Checksum = checksum });
        }

        [Fact]
        public void StoredItemsComeBackLevelByLevelWithTheirParentsDestinationIds()
        {
            // A store that is rolled back leaves no rows.
            _dao.StartTransaction();
            Item("dir", 0).StoreDataItem(_dao);
            _dao.Rollback();
            Assert.Equal(0, _dao.GetTotalItems());

            Prepare(Item("dir", 0), Item("b.txt", 0), Item("dir/a.txt", 1));

            // Returns the level-0 items, in the order they were stored here.
            var level0 = _dao.EnumerateNextLevel<FileSystemItem>(false).ToList();
            Assert.Equal(new[] { "dir", "b.txt" }, level0.Select(i => i.Name));
            Assert.True(level0[0].IsDirectory);
            // MimeType was never set on the item, yet it comes back as text/plain for b.txt.
            Assert.Equal("text/plain", level0[1].MimeType);
            foreach (var item in level0)
                Migrated(item, "dest-" + item.Name);

            // With level 0 migrated, the next call yields the level-1 item, carrying its parent's
            // destination id as ThirdPartyParentId.
            var level1 = _dao.EnumerateNextLevel<FileSystemItem>(false).Single();
            Assert.Equal(Path.Combine(_tree, "dir", "a.txt"), level1.URI);
            Assert.Equal(1, level1.Level);
            Assert.Equal(5, level1.Size);
            Assert.Equal("dest-dir", level1.ThirdPartyParentId);

            Migrated(level1, "dest-a");
            // Once every item is migrated, nothing is left to enumerate.
            Assert.Empty(_dao.EnumerateNextLevel<FileSystemItem>(false));
        }

        [Fact]
        public void DistributedLevelsGoPerOwnerAndTakeOnlyTheOwnersParentIds()
        {
            // Owner x holds dir and b.txt, and owner y holds a.txt one level down; unique owners
            // come back in that order.
            Prepare(Item("dir", 0, "host/x"), Item("b.txt", 0, "host/x"), Item("dir/a.txt", 1, "host/y"));
            Assert.Equal(new[] { "host/x", "host/y" }, _dao.GetUniqueOwners());

            // With distribution on, y's item comes back before level 0 is migrated, because levels
            // are walked per owner.
            Assert.Equal("a.txt", _dao.EnumerateNextLevel<FileSystemItem>(true, "host/y").Single().Name);
            foreach (var item in _dao.EnumerateNextLevel<FileSystemItem>(true, "host/x"))
                Migrated(item, "dest-" + item.Name);
            Assert.Empty(_dao.EnumerateNextLevel<FileSystemItem>(true, "host/x"));

            // The parent's folder is in another user's drive: only the per-level walk lends its id.
            Assert.Null(_dao.EnumerateNextLevel<FileSystemItem>(true, "host/y").Single().ThirdPartyParentId);
            Assert.Equal("dest-dir", _dao.EnumerateNextLevel<FileSystemItem>(false, "host/y").Single().ThirdPartyParentId);
        }

        [Fact]
        public void FailedItemCountsRetriesIsReportedAndReprocessPutsItBack()
        {
            Prepare(Item("b.txt", 0));
            var item = _dao.EnumerateNextLevel<FileSystemItem>(false).Single();
            Assert.Equal(0, _dao.GetItemRetryCount(item.Id));
            // AddRetryCount raises the stored count and returns the new value: 0, then 1, then 2.
            _dao.AddRetryCount(item.Id);
            Assert.Equal(2, _dao.AddRetryCount(item.Id));
            Assert.Equal(2, _dao.EnumerateNextLevel<FileSystemItem>(false).Single().RetryCount);

            // A Failed item is no longer enumerated but counts as processed.
            _dao.UpdateItem(new ItemMigrationResult { ItemId = item.Id, Status = ItemStatus.Failed, Exception = new IOException("disk gone") });
            Assert.Empty(_dao.EnumerateNextLevel<FileSystemItem>(false));
            Assert.Equal(1, _dao.GetProcessedItems());

            var report = _dao.GetErrorDetailReport();
            Assert.False(string.IsNullOrEmpty(report.TableName));
            // Four captioned columns; the retry count comes back as a long and the reason is the
            // exception message.
            Assert.Equal(new[] { "File Name", "Source Full Path", "Retry Count", "Failure Reason" }, report.Columns.Cast<DataColumn>().Select(c => c.Caption));
            Assert.Equal(new object[] { "b.txt", item.URI, 2L, "disk gone" }, report.Rows.Cast<DataRow>().Single().ItemArray);

            // Reprocess returns the number of failed items it put back as New with a retry count
            // of 0; a second call finds none.
            Assert.Equal(1, _dao.Reprocess());
            Assert.Equal(0, _dao.GetItemRetryCount(item.Id));
            Assert.Equal(1, _dao.GetTotalItemsByStatus(ItemStatus.New));
            Assert.Equal(0, _dao.Reprocess());
        }

        [Fact]
        public void CountsSumsAndIntegrityReportFollowTheItemsUntilReset()
        {
            Prepare(Item("dir", 0), Item("b.txt", 0), Item("dir/a.txt", 1));
            var level0 = _dao.EnumerateNextLevel<FileSystemItem>(false).ToList();
            // Sets b.txt's size to 2 and its local checksum, which the integrity report pairs with
            // the destination checksum.
            _dao.UpdateItemContentValues(level0[1].Id, 2, "local-md5");
            Migrated(level0[0], "d", 10.4);
            Migrated(level0[1], "f", 20.4, "dest-md5");

            Assert.Equal(3, _dao.GetTotalItems());
            // Sizes are dir 0, b.txt 2 and a.txt 5, so 7 in total; 2 bytes succeeded and 5 remain.
            Assert.Equal(7, _dao.GetTotalItemsSize());
            Assert.Equal(2, _dao.GetProcessedItems());
            Assert.Equal(2, _dao.GetTotalItemsByStatus(ItemStatus.Success));
            Assert.Equal(2, _dao.GetItemsSizeByStatus(ItemStatus.Success));
            Assert.Equal(5, _dao.GetItemsReaminSize());
            // Elapsed times of 10.4 and 20.4 make 30.8, which is reported as 31.
            Assert.Equal(31, _dao.GetElapsedTimeByStatus(ItemStatus.Success));
            Assert.Equal(0, _dao.GetTotalItemsByStatus(ItemStatus.Failed));

            var integrity = _dao.GetMigrationIntegrityReport();
            Assert.False(string.IsNullOrEmpty(integrity.TableName));
            // Only the item with checksums on both sides appears, as URI, local checksum and
            // destination checksum.
            Assert.Equal(new object[] { level0[1].URI, "local-md5", "dest-md5" }, integrity.Rows.Cast<DataRow>().Single().ItemArray);

            // Reset empties the items, their sizes and the error report.
            _dao.Reset();
            Assert.Equal(0, _dao.GetTotalItems());
            Assert.Equal(0, _dao.GetTotalItemsSize());
            Assert.Empty(_dao.GetErrorDetailReport().Rows);
        }
    }
}
