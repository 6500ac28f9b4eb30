/*
 * Describes a local file or directory whose checksum is an MD5 hash of the file at URI. When
 * stored, it derives a MIME type from its name, writes itself through the data access object, then
 * saves one permission entry per security rule on that path, each with the path's owner.
 */
using Alphaleonis.Win32.Filesystem;
using DalvaLin.Utils;

namespace DalvaLin.Common
{
    public class FileSystemItem : DataItem
    {
        public FileSystemItem()
        {
        }

        public int DirectoryChildsCount { get; set; }
        public int FileChildsCount { get; set; }


        public override bool IsGoogleDoc
        {
            get { return false; }
        }

        public override string GetDataItemChecksum()
        {
            return MD5Hasher.ComputeFileHashString(URI);
        }


        public override void StoreDataItem(IMigrationDao dao)
        {
            MimeType = GetMimeType();

            var itemId = dao.CreateDataItem(this);
            StoreFileSystemObjectPremission(itemId, dao);
        }

        private string GetMimeType()
        {
            // Directories get an empty MIME type, so only files go through the extension lookup.
            if (IsDirectory) return string.Empty;
            try
            {

                // Example: "report.PDF" gives "pdf". A name without an extension makes
                // Substring(1) throw, and the catch then returns an empty string.
                var fileExtension = Path.GetExtension(Name).Substring(1).ToLower();
                return FileSystem.GetMimeTypeByExtension(fileExtension) ?? string.Empty;
            }
            catch
            {

            }
            return string.Empty;
        }

        private void StoreFileSystemObjectPremission(long itemId, IMigrationDao dao)
        {
            foreach (var itemRule in FileSystem.GetItemSecurityRules(URI))
                dao.SaveItemPermissions(itemId, FileSystem.GetItemOwner(URI), itemRule);
        }
    }
}
