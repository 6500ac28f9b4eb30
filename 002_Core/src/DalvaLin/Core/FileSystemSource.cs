/*
 * Presents a local or network folder tree as a migration source that needs no authorization.
 * EnumerateItems lazily walks the tree depth first and turns each folder and file into an item
 * with its path, parent path, level, owner, size and last-write time, counting children along the
 * way. Content is served by reading a whole file into memory, and permissions come straight from
 * the file system's security rules. TotalItemSize walks the tree again on every read to sum file
 * lengths, while Connect, Load and the other lifecycle calls do nothing.
 */
namespace DalvaLin.Core
{
    using Alphaleonis.Win32.Filesystem;
    using DalvaLin.Common;
    using DalvaLin.Logging;
    using DalvaLin.Utils;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security.AccessControl;

    public class FileSystemSource : IMigrationSource, IDisposable
    {

        readonly FileSystemSourceConfiguration _configuration;
        string _migrationDomain;
        string _migrationEmail;

        public FileSystemSource(JobConfiguration configuration)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }
            // The job's source settings are taken with an as-cast, and SourceRootFolder from them
            // is the root for both the walk and the size total.
            _configuration = configuration.SourceConfiguration as FileSystemSourceConfiguration;
        }

        public AuthorizationMethod AuthorizationMethod
        {
            get
            {
                return AuthorizationMethod.None;
            }
        }

        public string AuthorizationUrl
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public string AuthorizationDomain
        {
            get
            {
                return _migrationDomain;
            }

            set
            {
                _migrationDomain = value;
            }
        }

        public string AuthorizationEmail
        {
            get
            {
                return _migrationEmail;
            }

            set
            {
                _migrationEmail = value;
            }
        }

        public string Id
        {
            get
            {
                return null;
            }
        }

        public long TotalItemSize
        {
            get
            {
                // Computed anew on every read: the configured root is turned into a UNC path and
                // its whole tree is summed by GetLength, so each read costs a full walk.
                return GetLength(FileSystem.ToUNCPath(_configuration.SourceRootFolder));
            }
        }

        public MigrationSourceType SourceType
        {
            get { return MigrationSourceType.FileSystem; }
        }

        public IEnumerable<DataItem> EnumerateItems(bool distributed)
        {
            // Lazy, so nothing is listed until the caller starts iterating; the distributed flag
            // only affects the top folder, because deeper folders are always walked
            // non-distributed.
            foreach (var item in EnumerateServerFiles(_configuration.SourceRootFolder, distributed))
            {
                yield return item;
            }
        }

        public void Connect(AuthorizationData authorizationData) { }

        public void Refresh(AuthorizationData authorizationData) { }

        public void Initialize() { }
        public void Load(bool firstRun) { }

        public System.IO.Stream GetDataItemContent(string uri)
        {
            // Directories have no content and give null; a file is read completely into a memory
            // stream, so its whole size is held in memory at once.
            return FileSystem.IsDirectory(uri)
                ? null
                : new System.IO.MemoryStream(File.ReadAllBytes(uri));
        }

        public IReadOnlyDictionary<string, FileSystemRights> GetDataUserPermissions(string uri)
        {
            return FileSystem.GetSecurityRules(uri);
        }

        public void InitializeLoggerObject(Logger logger) { }
        public void RemoveTemp() { }

        public void Dispose() { }

        /// <summary>
        /// Reparse points add 0 and are not entered, which keeps a link back up the tree from
        /// looping forever. An UnauthorizedAccessException is caught in the call that met it, so
        /// that folder adds only what it summed before the throw while its parent keeps counting
        /// other folders.
        /// </summary>
        private static long GetLength(string rootPath) {
            var rootDirectory = new Alphaleonis.Win32.Filesystem.DirectoryInfo(rootPath);
            long rootDirectorySize = 0;

            var attributes = File.GetAttributes(rootDirectory.FullName);
            if ((attributes & FileAttributes.ReparsePoint) != FileAttributes.ReparsePoint)
            {
                try
                {
                    rootDirectorySize += rootDirectory.GetFiles().Sum(t => t.Length);
                    rootDirectorySize += rootDirectory.GetDirectories().Sum(t => GetLength(t.FullName));
                }
                catch (UnauthorizedAccessException) { }
            }

            return rootDirectorySize;
        }

        /// <summary>
        /// Depth-first walk. Items at the top are level 0, and each subfolder recurses with level +
        /// 1. Directory and file lists are materialised before the first yield, so each folder is
        /// listed once and its counts are known.
        /// </summary>
        IEnumerable<FileSystemItem> EnumerateServerFiles(string sourceRootFolder, bool distributed, long level = 0L) {
            // Items are built with the depth of this folder's contents: the root's children get
            // level 0, a subfolder's children level 1, and so on.
            var directories = Directory.EnumerateDirectories(sourceRootFolder)
                .Select(t => FileSystemItemFactory(t, level)).ToList();
            // Files whose names begin with "~$" are neither yielded nor counted.
            var files = Directory.EnumerateFiles(sourceRootFolder).Where(t => !Path.GetFileName(t).StartsWith("~$"))
                .Select(t => FileSystemItemFactory(t, level)).ToList();

            FileSystemItem rootFileSystemItem = null;

            // Each folder is yielded once, by the walk of its parent; the item made here from the
            // parent path only collects the counts. The root folder itself is never yielded. On a
            // distributed walk a level-0 item for the root collects the counts.
            if (!distributed) {
                var parentDirectory = Path.GetDirectoryName(sourceRootFolder);
                // At the top call sourceRootFolder equals the configured root, so no counter item
                // is made there.
                if (sourceRootFolder != _configuration.SourceRootFolder && parentDirectory != null) {
                    rootFileSystemItem = FileSystemItemFactory(parentDirectory, level - 1);
                }
            } else {
                rootFileSystemItem = FileSystemItemFactory(FileSystem.ToUNCPath(_configuration.SourceRootFolder), 0);
            }

            foreach (var directory in directories) {
                if (rootFileSystemItem != null) {
                    rootFileSystemItem.DirectoryChildsCount++;
                }

                if (directory.IsDirectory) {
                    // Set before the yield, so a consumer reading the item as it arrives sees the
                    // subfolder's own child count.
                    directory.DirectoryChildsCount = Directory.EnumerateDirectories(directory.URI).Count() + Directory.EnumerateFiles(directory.URI).Count();
                    yield return directory;
                    // The recursion always passes false, so only the top call can create the
                    // level-0 root counter.
                    foreach (var t in EnumerateServerFiles(directory.URI, false, level + 1)) {
                        yield return t;
                    }
                } else {
                    yield return directory;
                }
            }

            foreach (var file in files) {
                if (rootFileSystemItem != null) {
                    rootFileSystemItem.FileChildsCount++;
                }
                yield return file;
            }
        }

        /// <summary>
        /// Every field is read from the file system when this runs, so an item reflects the path's
        /// state at the moment its folder was listed.
        /// </summary>
        static FileSystemItem FileSystemItemFactory(string fullPath, long level) {
            var fileSystemItem = new FileSystemItem {
                URI = fullPath,
                Name = Path.GetFileName(fullPath),
                IsDirectory = FileSystem.IsDirectory(fullPath),
                ParentId = Path.GetDirectoryName(fullPath),
                Level = level,
                // Directories carry their owner too, so a per-user destination puts them in that
                // user's drive with the owner's files under them.
                Owner = FileSystem.GetFileOwner(fullPath)
            };

            if (fileSystemItem.IsDirectory) {
                // A path with no parent directory is a drive or share root; it is named by its
                // full path and given an empty parent id.
                if (fileSystemItem.ParentId == null) {
                    fileSystemItem.Name = fullPath;
                    fileSystemItem.ParentId = String.Empty;
                }
                fileSystemItem.ChecksumLocal = String.Empty;
                fileSystemItem.LastModified = DateUtils.RFC3339DateTime(File.GetLastWriteTimeUtc(fullPath));
            } else {
                // A failure reading the length is swallowed, leaving Size at its default instead
                // of stopping the walk.
                try {
                    fileSystemItem.Size = new FileInfo(fullPath).Length;
                } catch {
                    fileSystemItem.ChecksumLocal = null;
                }
                fileSystemItem.LastModified = DateUtils.RFC3339DateTime(File.GetLastWriteTimeUtc(fullPath));
            }
            return fileSystemItem;
        }
    }
}
