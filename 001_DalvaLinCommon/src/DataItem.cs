/*
 * Abstract record of one source item to migrate, shared by the file-system, Google Drive and
 * SkyDrive subclasses. Each subclass supplies its own checksum, its Google-document test and its
 * persistence through the migration data access object.
 */
using DalvaLin.Logging;

namespace DalvaLin.Common
{
    public abstract class DataItem
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string ParentId { get; set; }
        public string Description { get; set; }
        public string LastModified { get; set; }
        public long Size { get; set; }
        public bool IsDirectory { get; set; }
        public string Owner { get; set; }
        public string ChecksumLocal { get; set; }
        public long Level { get; set; }
        public string SrcThirdPartyId { get; set; }
        public string DestThirdPartyId { get; set; }
        public string ThirdPartyParentId { get; set; }
        public long RetryCount { get; set; }
        public string URI { get; set; }
        public string MimeType { get; set; }

        public abstract bool IsGoogleDoc { get; }
        public abstract string GetDataItemChecksum();
        /// <summary>
        /// The file-system and Google Drive implementations first write the item with
        /// CreateDataItem, then save permissions under the id that call returns.
        /// </summary>
        public abstract void StoreDataItem(IMigrationDao dao);
    }
}
