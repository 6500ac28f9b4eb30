using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Web;
using Mono.Unix;

namespace DalvaLin.Utils
{
    /// <summary>
    /// File system helpers. Windows ACLs are not there under Mono, so owners and security rules are read
    /// from the file's Unix owner, group and mode, with accounts written computer-name/user-name.
    /// </summary>
    public static class FileSystem
    {
        /// <summary>
        /// Mapped drives are a Windows notion; a local path is already its own UNC form.
        /// </summary>
        public static string ToUNCPath(string path)
        {
            return path;
        }

        public static bool IsDirectory(string path)
        {
            return Directory.Exists(path);
        }

        /// <summary>
        /// The MIME type of a file extension (without the dot), or null when it is unknown.
        /// </summary>
        public static string GetMimeTypeByExtension(string extension)
        {
            var mimeType = MimeMapping.GetMimeMapping("file." + extension);
            return mimeType == "application/octet-stream" ? null : mimeType;
        }

        public static string GetFileOwner(string path)
        {
            return GetItemOwner(path);
        }

        public static string GetItemOwner(string path)
        {
            return Account(UnixFileSystemInfo.GetFileSystemEntry(path).OwnerUser.UserName);
        }

        public static IEnumerable<KeyValuePair<string, string>> GetItemSecurityRules(string path)
        {
            return GetSecurityRules(path).Select(r => new KeyValuePair<string, string>(r.Key, r.Value.ToString()));
        }

        /// <summary>
        /// One rule for the owner and one for the group, from the read, write and execute bits of each.
        /// </summary>
        public static IReadOnlyDictionary<string, FileSystemRights> GetSecurityRules(string path)
        {
            var entry = UnixFileSystemInfo.GetFileSystemEntry(path);
            var perms = entry.FileAccessPermissions;
            var rules = new Dictionary<string, FileSystemRights>();
            rules[Account(entry.OwnerUser.UserName)] = Rights(perms, FileAccessPermissions.UserRead, FileAccessPermissions.UserWrite, FileAccessPermissions.UserExecute);
            var group = Account(entry.OwnerGroup.GroupName);
            if (!rules.ContainsKey(group))
                rules[group] = Rights(perms, FileAccessPermissions.GroupRead, FileAccessPermissions.GroupWrite, FileAccessPermissions.GroupExecute);
            return rules;
        }

        /// <summary>
        /// Reads the mapping CSV: a source account and a destination email on each line.
        /// No file name gives an empty mapping.
        /// </summary>
        public static IReadOnlyDictionary<string, string> GetUserEmailMapping(string fileName, bool hasHeader)
        {
            var mapping = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (string.IsNullOrEmpty(fileName))
                return mapping;
            foreach (var line in File.ReadAllLines(fileName).Skip(hasHeader ? 1 : 0))
            {
                var fields = line.Split(',');
                if (fields.Length >= 2 && fields[0].Trim().Length > 0)
                    mapping[fields[0].Trim()] = fields[1].Trim();
            }
            return mapping;
        }

        private static string Account(string name)
        {
            return Environment.MachineName + "/" + name;
        }

        private static FileSystemRights Rights(FileAccessPermissions perms, FileAccessPermissions read, FileAccessPermissions write, FileAccessPermissions execute)
        {
            FileSystemRights rights = 0;
            if ((perms & read) != 0) rights |= FileSystemRights.Read;
            if ((perms & write) != 0) rights |= FileSystemRights.Write;
            if ((perms & execute) != 0) rights |= FileSystemRights.ExecuteFile;
            return rights;
        }
    }
}
