// Stand-in store for the Google Drive v2 client: each account's drive is the folder
// <store>/google/<account>/ (store = env DALVALIN_STUB_STORE, default ./stub-store) holding, per file
// or folder, <id>.json (title, mime type, parents, owner, permissions, MD5, size, modified date) and,
// for uploaded content, <id>.data. A converted upload keeps its bytes and becomes a Google document
// exported as them. Download and export links are file URIs of the stored bytes; an export link ends
// in "?exportFormat=<extension>".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Google.Apis.Drive.v2.Data;
using DriveFile = Google.Apis.Drive.v2.Data.File;
using IOFile = System.IO.File;

namespace Google.Apis.Drive.v2
{
    [DataContract]
    internal class Entry
    {
        [DataMember] public string Id, Owner, Title, OriginalFilename, MimeType, SourceMime, Description, ModifiedDate, Md5;
        [DataMember] public long? Size;
        [DataMember] public List<string> Parents;
        [DataMember] public List<Permission> Permissions;
    }

    internal class DriveStore
    {
        internal const string Root = "root";
        internal const string FolderMime = "application/vnd.google-apps.folder";
        /// <summary>
        /// Every account gets the same fixed 15 GiB quota, whereas Drive reports each account's
        /// own.
        /// </summary>
        internal const long QuotaBytesTotal = 15L << 30;

        private static readonly DataContractJsonSerializer Json = new DataContractJsonSerializer(typeof(Entry));
        private static readonly string[] Roles = { "owner", "writer", "reader" };
        private static readonly string[] Types = { "user", "group", "domain", "anyone" };

        /// <summary>Upload types that Convert turns into Google documents.</summary>
        private static readonly Dictionary<string, string> Convertible = new Dictionary<string, string>
        {
            { "text/plain", "document" }, { "text/html", "document" }, { "application/rtf", "document" },
            { "application/msword", "document" }, { "application/vnd.oasis.opendocument.text", "document" },
            { "application/vnd.openxmlformats-officedocument.wordprocessingml.document", "document" },
            { "text/csv", "spreadsheet" }, { "application/vnd.ms-excel", "spreadsheet" },
            { "application/x-vnd.oasis.opendocument.spreadsheet", "spreadsheet" },
            { "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", "spreadsheet" },
            { "application/vnd.ms-powerpoint", "presentation" },
            { "application/vnd.openxmlformats-officedocument.presentationml.presentation", "presentation" }
        };

        /// <summary>
        /// Only clauses of the form 'id' in parents, or field = / != value, joined by and, are
        /// parsed; Drive's query language also has or, not, contains and comparisons, which this
        /// stub rejects as invalid.
        /// </summary>
        private static readonly Regex Clause = new Regex(@"\G(?:^\s*|\s+and\s+)(?:'(?<p>(?:[^'\\]|\\.)*)'\s+in\s+parents|(?<f>\w+)\s*(?<op>!=|=)\s*(?:'(?<v>(?:[^'\\]|\\.)*)'|(?<v>\w+)))", RegexOptions.IgnoreCase);

        internal DriveStore(string account)
        {
            Account = account;
        }

        internal string Account { get; private set; }

        private static string GoogleFolder
        {
            get { return Path.Combine(Path.GetFullPath(Environment.GetEnvironmentVariable("DALVALIN_STUB_STORE") ?? "stub-store"), "google"); }
        }

        private string Folder
        {
            get { return Path.Combine(GoogleFolder, Account); }
        }

        private static string DataPath(Entry e)
        {
            return Path.Combine(GoogleFolder, e.Owner, e.Id + ".data");
        }

        internal Entry Read(string id)
        {
            var path = Path.Combine(Folder, id + ".json");
            // Only this account's folder is searched, so a file another account owns and has
            // shared with this one is not found, whereas Drive lets the grantee read it.
            if (id.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || !IOFile.Exists(path))
                throw new GoogleApiRequestException(404, "notFound", "File not found: " + id);
            lock (Sync)
                using (var s = IOFile.OpenRead(path))
                    return (Entry)Json.ReadObject(s);
        }

        /// <summary>
        /// A job's threads read and write the store at once; one at a time keeps each file whole.
        /// </summary>
        private static readonly object Sync = new object();

        private void Save(Entry e)
        {
            Directory.CreateDirectory(Folder);
            lock (Sync)
                using (var s = IOFile.Create(Path.Combine(Folder, e.Id + ".json")))
                    Json.WriteObject(s, e);
        }

        private List<Entry> All()
        {
            if (!Directory.Exists(Folder))
                return new List<Entry>();
            return Directory.GetFiles(Folder, "*.json").Select(f => Read(Path.GetFileNameWithoutExtension(f))).ToList();
        }

        internal long UsedBytes()
        {
            return All().Sum(e => e.Size ?? 0);
        }

        /// <summary>The files matching the query, ordered by title.</summary>
        internal List<Entry> List(string q)
        {
            var clauses = new List<Match>();
            if (!string.IsNullOrWhiteSpace(q))
            {
                for (var m = Clause.Match(q); m.Success; m = m.NextMatch())
                    clauses.Add(m);
                if (clauses.Sum(m => m.Length) != q.TrimEnd().Length)
                    throw new GoogleApiRequestException(400, "invalid", "Invalid Value: q");
            }
            return All().Where(e => clauses.All(m => Matches(e, m))).OrderBy(e => e.Title, StringComparer.Ordinal).ThenBy(e => e.Id).ToList();
        }

        private static bool Matches(Entry e, Match m)
        {
            if (m.Groups["p"].Success)
                return e.Parents.Contains(Unescape(m.Groups["p"].Value));
            string value;
            switch (m.Groups["f"].Value)
            {
                case "title": value = e.Title; break;
                case "mimeType": value = e.MimeType; break;
                // Every entry counts as not trashed, because this store has no trash; Drive
                // filters on each file's real trashed state.
                case "trashed": value = "false"; break;
                default: throw new GoogleApiRequestException(400, "invalid", "Invalid Value: q");
            }
            return (value == Unescape(m.Groups["v"].Value)) == (m.Groups["op"].Value == "=");
        }

        private static string Unescape(string text)
        {
            return Regex.Replace(text, @"\\(.)", "$1");
        }

        private Entry NewEntry(DriveFile body, string mimeType)
        {
            var parents = body.Parents == null || body.Parents.Count == 0 ? new List<string> { Root } : body.Parents.Select(p => p.Id).ToList();
            foreach (var parent in parents.Where(p => p != Root))
                Read(parent);
            return new Entry
            {
                Id = Guid.NewGuid().ToString("N"), Owner = Account, Title = body.Title ?? "Untitled", OriginalFilename = body.OriginalFilename,
                MimeType = mimeType, Description = body.Description, ModifiedDate = body.ModifiedDate ?? Now(), Parents = parents,
                Permissions = new List<Permission>()
            };
        }

        private static string Now()
        {
            return DateTime.UtcNow.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture);
        }

        internal Entry Insert(DriveFile body, Stream content, bool convert, int chunkSize, CancellationToken token, string contentType = null)
        {
            var e = NewEntry(body, body.MimeType ?? contentType ?? "application/octet-stream");
            if (content != null)
            {
                Directory.CreateDirectory(Folder);
                using (var md5 = MD5.Create())
                using (var output = IOFile.Create(DataPath(e)))
                {
                    var buffer = new byte[chunkSize > 0 ? chunkSize : 256 * 1024];
                    int read;
                    long size = 0;
                    while ((read = content.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        token.ThrowIfCancellationRequested();
                        md5.TransformBlock(buffer, 0, read, null, 0);
                        output.Write(buffer, 0, read);
                        size += read;
                    }
                    md5.TransformFinalBlock(buffer, 0, 0);
                    e.Md5 = string.Concat(md5.Hash.Select(b => b.ToString("x2")));
                    e.Size = size;
                }
                string kind;
                if (convert && Convertible.TryGetValue(e.MimeType, out kind))
                {
                    e.SourceMime = e.MimeType;
                    e.MimeType = "application/vnd.google-apps." + kind;
                    e.Md5 = null;
                    e.Size = null;
                }
            }
            Save(e);
            return e;
        }

        /// <summary>Copies a file found in any account's drive; the body's fields override its own.</summary>
        internal Entry Copy(DriveFile body, string fileId)
        {
            // The source is found in any account's folder with no permission check, whereas Drive
            // answers not found when the caller has no access to the file.
            var path = Directory.Exists(GoogleFolder) ? Directory.GetFiles(GoogleFolder, fileId + ".json", SearchOption.AllDirectories).FirstOrDefault() : null;
            if (path == null)
                throw new GoogleApiRequestException(404, "notFound", "File not found: " + fileId);
            var source = new DriveStore(Path.GetFileName(Path.GetDirectoryName(path))).Read(fileId);
            var e = NewEntry(body, body.MimeType ?? source.MimeType);
            e.Title = body.Title ?? source.Title;
            e.Description = body.Description ?? source.Description;
            e.SourceMime = source.SourceMime;
            e.Md5 = source.Md5;
            e.Size = source.Size;
            if (IOFile.Exists(DataPath(source)))
            {
                Directory.CreateDirectory(Folder);
                IOFile.Copy(DataPath(source), DataPath(e));
            }
            Save(e);
            return e;
        }

        internal Entry Patch(string fileId, DriveFile body, bool setModifiedDate)
        {
            var e = Read(fileId);
            e.Title = body.Title ?? e.Title;
            e.Description = body.Description ?? e.Description;
            if (body.Parents != null && body.Parents.Count > 0)
                e.Parents = NewEntry(body, e.MimeType).Parents;
            e.ModifiedDate = setModifiedDate && body.ModifiedDate != null ? body.ModifiedDate : Now();
            Save(e);
            return e;
        }

        internal Permission Grant(string fileId, Permission body)
        {
            if (!Roles.Contains(body.Role) || !Types.Contains(body.Type) || body.Value == null && body.Type != "anyone")
                throw new GoogleApiRequestException(400, "invalidSharingRequest", "Invalid permission: " + body.Role + " " + body.Type + " " + body.Value);
            var e = Read(fileId);
            var granted = new Permission { Id = PermissionId(body.Value ?? body.Type), Role = body.Role, Type = body.Type, Value = body.Value, Name = body.Name, emailAddress = body.Type == "user" || body.Type == "group" ? body.Value : null };
            e.Permissions.RemoveAll(p => p.Id == granted.Id);
            e.Permissions.Add(granted);
            Save(e);
            return granted;
        }

        internal IList<Permission> Permissions(Entry e)
        {
            var owner = new Permission { Id = PermissionId(e.Owner), Role = "owner", Type = "user", Value = e.Owner, Name = e.Owner, emailAddress = e.Owner };
            return new[] { owner }.Concat(e.Permissions).ToList();
        }

        private static string PermissionId(string value)
        {
            using (var md5 = MD5.Create())
                return BitConverter.ToUInt64(md5.ComputeHash(Encoding.UTF8.GetBytes(value.ToLowerInvariant())), 0).ToString(CultureInfo.InvariantCulture);
        }

        internal DriveFile ToFile(Entry e)
        {
            // Download and export links are local file URIs, not Drive's https links, and a
            // converted file's pdf export link serves the stored upload bytes rather than a PDF.
            var url = new Uri(DataPath(e)).AbsoluteUri;
            var file = new DriveFile
            {
                Id = e.Id, Title = e.Title, OriginalFilename = e.OriginalFilename, MimeType = e.MimeType, Description = e.Description,
                ModifiedDate = e.ModifiedDate, Md5Checksum = e.Md5, FileSize = e.Size, DownloadUrl = e.Md5 == null ? null : url,
                Parents = e.Parents.Select(p => new ParentReference { Id = p, IsRoot = p == Root }).ToList(),
                Owners = new List<User> { new User { DisplayName = e.Owner, EmailAddress = e.Owner } },
                UserPermission = Permissions(e).FirstOrDefault(p => p.Value == Account) ?? new Permission { Id = PermissionId(Account), Role = "reader", Type = "user", Value = Account },
                Labels = new DriveFile.LabelsData { Starred = false, Trashed = false }
            };
            // Only two export formats are offered, the upload's own type and pdf, whereas Drive
            // offers several for each document kind.
            if (e.SourceMime != null)
            {
                file.ExportLinks = new Dictionary<string, string>();
                file.ExportLinks[e.SourceMime] = url + "?exportFormat=" + Path.GetExtension(e.OriginalFilename ?? e.Title).TrimStart('.');
                file.ExportLinks["application/pdf"] = url + "?exportFormat=pdf";
            }
            return file;
        }
    }
}
