// Stand-in for the Google Drive API v2 beta client (Google.Apis.Drive.v2, Google.Apis.Services,
// Google.Apis.Requests, Google). No network: each account's drive lives on disk (see Store.cs); the
// account is the one the service's authenticator signs requests with. Errors are
// GoogleApiRequestException carrying a RequestError (code and reason).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Threading;
using Google.Apis.Authentication;
using Google.Apis.Drive.v2.Data;
using Google.Apis.Requests;
using Google.Apis.Util;
using File = Google.Apis.Drive.v2.Data.File;

namespace Google
{
    public class GoogleApiRequestException : Exception
    {
        public GoogleApiRequestException(int code, string reason, string message) : base(message)
        {
            RequestError = new RequestError { Code = code, Message = message, Errors = new List<SingleError> { new SingleError { Reason = reason, Message = message } } };
        }

        public RequestError RequestError { get; set; }
    }
}

namespace Google.Apis.Requests
{
    public class RequestError
    {
        public int Code { get; set; }
        public string Message { get; set; }
        public IList<SingleError> Errors { get; set; }
    }

    public class SingleError
    {
        public string Reason { get; set; }
        public string Message { get; set; }
    }
}

namespace Google.Apis.Services
{
    public abstract class BaseClientService
    {
        protected BaseClientService(Initializer initializer)
        {
            Authenticator = initializer.Authenticator;
        }

        public IAuthenticator Authenticator { get; private set; }

        public class Initializer
        {
            public IAuthenticator Authenticator { get; set; }
        }
    }
}

namespace Google.Apis.Drive.v2.Data
{
    public class File
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string OriginalFilename { get; set; }
        public string MimeType { get; set; }
        public string Description { get; set; }
        /// <summary>RFC 3339 text.</summary>
        public string ModifiedDate { get; set; }
        public string Md5Checksum { get; set; }
        public long? FileSize { get; set; }
        public string DownloadUrl { get; set; }
        public IDictionary<string, string> ExportLinks { get; set; }
        public IList<ParentReference> Parents { get; set; }
        public IList<User> Owners { get; set; }
        public Permission UserPermission { get; set; }
        public LabelsData Labels { get; set; }

        public class LabelsData
        {
            public bool? Starred { get; set; }
            public bool? Trashed { get; set; }
        }
    }

    public class FileList
    {
        public IList<File> Items { get; set; }
        public string NextPageToken { get; set; }
    }

    public class ParentReference
    {
        public string Id { get; set; }
        public bool? IsRoot { get; set; }
    }

    public class User
    {
        public string DisplayName { get; set; }
        public string EmailAddress { get; set; }
    }

    public class Permission
    {
        public string Id { get; set; }
        /// <summary>owner, writer or reader.</summary>
        public string Role { get; set; }
        /// <summary>user, group, domain or anyone.</summary>
        public string Type { get; set; }
        /// <summary>The grantee's email address or domain.</summary>
        public string Value { get; set; }
        public string Name { get; set; }
        /// <summary>The grantee's email address (user and group), spelt as DropboxDestination reads it.</summary>
        public string emailAddress { get; set; }
    }

    public class PermissionList
    {
        public IList<Permission> Items { get; set; }
    }

    public class About
    {
        public string Name { get; set; }
        public string RootFolderId { get; set; }
        public long? QuotaBytesTotal { get; set; }
        public long? QuotaBytesUsed { get; set; }
    }
}

namespace Google.Apis.Drive.v2
{
    public class DriveService : Services.BaseClientService
    {
        public DriveService(Initializer initializer) : base(initializer)
        {
            Files = new FilesResource(this);
            Permissions = new PermissionsResource(this);
            About = new AboutResource(this);
        }

        public enum Scopes
        {
            [StringValue("https://www.googleapis.com/auth/drive")] Drive,
            [StringValue("https://www.googleapis.com/auth/drive.appdata")] DriveAppdata,
            [StringValue("https://www.googleapis.com/auth/drive.file")] DriveFile,
            [StringValue("https://www.googleapis.com/auth/drive.metadata")] DriveMetadata
        }

        public FilesResource Files { get; private set; }
        public PermissionsResource Permissions { get; private set; }
        public AboutResource About { get; private set; }

        /// <summary>Signs a blank request with the authenticator and opens the drive its bearer names.</summary>
        internal DriveStore Open()
        {
            // The probe request is only built to read the Authorization header back and is never
            // sent; the library sends each call over HTTP to the Drive endpoint.
            var probe = WebRequest.CreateHttp("http://localhost/");
            Authenticator.ApplyAuthenticationToRequest(probe);
            var bearer = probe.Headers[HttpRequestHeader.Authorization];
            if (string.IsNullOrEmpty(bearer) || !bearer.StartsWith("Bearer ") || bearer.Length == 7)
                throw new GoogleApiRequestException(401, "authError", "Invalid Credentials");
            return new DriveStore(bearer.Substring(7));
        }
    }

    /// <summary>A call that is run by Fetch.</summary>
    public class DriveRequest<T>
    {
        private readonly Func<DriveStore, T> call;

        internal DriveRequest(DriveService service, Func<DriveStore, T> call)
        {
            Service = service;
            this.call = call;
        }

        internal DriveService Service { get; private set; }
        /// <summary>
        /// Kept but never sent anywhere, whereas the library adds it to the request as the
        /// quotaUser parameter.
        /// </summary>
        public string QuotaUser { get; set; }

        public T Fetch()
        {
            return call(Service.Open());
        }
    }

    public class AboutResource
    {
        private readonly DriveService service;

        internal AboutResource(DriveService service)
        {
            this.service = service;
        }

        public DriveRequest<About> Get()
        {
            return new DriveRequest<About>(service, s => new About { Name = s.Account, RootFolderId = DriveStore.Root, QuotaBytesTotal = DriveStore.QuotaBytesTotal, QuotaBytesUsed = s.UsedBytes() });
        }
    }

    public class FilesResource
    {
        private readonly DriveService service;

        internal FilesResource(DriveService service)
        {
            this.service = service;
        }

        public DriveRequest<File> Get(string fileId)
        {
            return new DriveRequest<File>(service, s => s.ToFile(s.Read(fileId)));
        }

        /// <summary>Metadata only, e.g. a folder.</summary>
        public DriveRequest<File> Insert(File body)
        {
            return new DriveRequest<File>(service, s => s.ToFile(s.Insert(body, null, false, 0, CancellationToken.None)));
        }

        public InsertMediaUpload Insert(File body, Stream stream, string contentType)
        {
            return new InsertMediaUpload(service, body, stream, contentType);
        }

        /// <summary>Copies a file of any account's drive into the caller's.</summary>
        public DriveRequest<File> Copy(File body, string fileId)
        {
            return new DriveRequest<File>(service, s => s.ToFile(s.Copy(body, fileId)));
        }

        public PatchRequest Patch(File body, string fileId)
        {
            return new PatchRequest(service, body, fileId);
        }

        public ListRequest List()
        {
            return new ListRequest(service);
        }

        public class ListRequest : DriveRequest<FileList>
        {
            internal ListRequest(DriveService service) : base(service, null) { }

            /// <summary>Clauses joined by "and": title/mimeType (=, !=) 'text', 'id' in parents, trashed/starred = true/false.</summary>
            public string Q { get; set; }
            public string PageToken { get; set; }
            public int? MaxResults { get; set; }

            public new FileList Fetch()
            {
                var s = Service.Open();
                var all = s.List(Q);
                // The page token is the start index as decimal text, e.g. with 250 matches and
                // MaxResults 100 the pages start at 0, 100 and 200 and the last gives no
                // NextPageToken; the library's tokens are opaque strings.
                var start = string.IsNullOrEmpty(PageToken) ? 0 : int.Parse(PageToken);
                var count = MaxResults ?? 100;
                return new FileList
                {
                    Items = all.Skip(start).Take(count).Select(s.ToFile).ToList(),
                    NextPageToken = start + count < all.Count ? (start + count).ToString() : null
                };
            }
        }

        public class PatchRequest : DriveRequest<File>
        {
            private readonly File body;
            private readonly string fileId;

            internal PatchRequest(DriveService service, File body, string fileId) : base(service, null)
            {
                this.body = body;
                this.fileId = fileId;
            }

            /// <summary>Without it the body's ModifiedDate is ignored.</summary>
            public bool? SetModifiedDate { get; set; }

            public new File Fetch()
            {
                var s = Service.Open();
                return s.ToFile(s.Patch(fileId, body, SetModifiedDate == true));
            }
        }

        /// <summary>Uploads the stream in ChunkSize pieces; the new file is then in ResponseBody.</summary>
        public class InsertMediaUpload
        {
            private readonly DriveService service;
            private readonly File body;
            private readonly Stream stream;

            internal InsertMediaUpload(DriveService service, File body, Stream stream, string contentType)
            {
                this.service = service;
                this.body = body;
                this.stream = stream;
                ContentType = contentType;
            }

            public string ContentType { get; private set; }
            /// <summary>Turns a convertible file (text, office, csv) into a Google document.</summary>
            public bool? Convert { get; set; }
            public string QuotaUser { get; set; }
            public int ChunkSize { get; set; } = 256 * 1024;
            public File ResponseBody { get; private set; }

            public void Upload()
            {
                Upload(CancellationToken.None);
            }

            public void Upload(CancellationToken token)
            {
                var s = service.Open();
                ResponseBody = s.ToFile(s.Insert(body, stream, Convert == true, ChunkSize, token, ContentType));
            }
        }
    }

    public class PermissionsResource
    {
        private readonly DriveService service;

        internal PermissionsResource(DriveService service)
        {
            this.service = service;
        }

        public DriveRequest<PermissionList> List(string fileId)
        {
            return new DriveRequest<PermissionList>(service, s => new PermissionList { Items = s.Permissions(s.Read(fileId)) });
        }

        public InsertRequest Insert(Permission body, string fileId)
        {
            return new InsertRequest(service, body, fileId);
        }

        public class InsertRequest : DriveRequest<Permission>
        {
            internal InsertRequest(DriveService service, Permission body, string fileId) : base(service, s => s.Grant(fileId, body)) { }

            /// <summary>Recorded nowhere: the stand-in sends no mail.</summary>
            public bool? SendNotificationEmails { get; set; }
        }
    }
}
