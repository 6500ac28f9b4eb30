/*
 * Uploads migration items into an Amazon S3 bucket as an IMigrationDestination. The constructor
 * builds one S3 client and a TransferUtility that shares it. Initialize then writes the root
 * folder marker, and Load reads the user-to-email mapping; both must run before AddItem. AddItem
 * turns each item into a key under its parent key. Directories become empty objects ending in "/".
 * Files under 100 MB go in one PutObject that carries grants and is checksum-checked; larger files
 * go through TransferUtility, and their grants are applied afterwards with SetACL. Grants are the
 * source's per-user permissions, converted through the email mapping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.AccessControl;
using System.Threading;
using Amazon;
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.S3.Transfer;
using DalvaLin.Common;
using DalvaLin.ConvertPermission;
using DalvaLin.Exceptions;
using DalvaLin.Logging;
using DalvaLin.Utils;

namespace DalvaLin.Core
{
    /// <summary>
    /// The logger is set only by InitializeLoggerObject, and the grant and ACL warnings below write
    /// to it, so it must be supplied before AddItem runs.
    /// </summary>
    public class AmazonS3Destination : IMigrationDestination, IDisposable
    {
        /// <summary>
        /// 5 TiB = 5,497,558,138,880 bytes; only files are checked against it, and directories skip
        /// the check.
        /// </summary>
        private const long MaxDataSize = 5L * 1024L * 1024L * 1024L * 1024L; // 5Tb.
        /// <summary>
        /// Part-size floor handed to TransferUtility: 5,242,880 bytes.
        /// </summary>
        private const long MinSizeBeforePartUpload = 5L * 1024L * 1024L; // 5Mb.
        /// <summary>
        /// Files under 104,857,600 bytes use a single PutObject; files of exactly that size or more
        /// use TransferUtility.
        /// </summary>
        private const long DataSizeThreshhold = 100L * 1024L * 1024L; // 100Mb.
        /// <summary>
        /// One hour, 3,600,000 ms: the transfer utility's default timeout and the read/write
        /// timeout of the single-request upload.
        /// </summary>
        private const int TransferUtilityTimeoutInMillisec = 1000 * 60 * 60;
        private const string DestinationRootFolderNameFormatString = "yyyy-MM-dd_HH-mm-ss";

        private AmazonS3 s3Client;
        private TransferUtility s3Uploader;
        private readonly AmazonS3DestinationConfiguration configuration;
        private readonly IMigrationSource migrationSource;
        private Logger logger;
        /// <summary>
        /// Null until Load runs; while it is null or empty, GetDataPermissions returns no grants
        /// and no ACLs are written.
        /// </summary>
        private IReadOnlyDictionary<string, string> userEmailMapping;

        private string authorizationDomain;
        private string authorizationEmail;

        public AmazonS3Destination(JobConfiguration configuration, IMigrationSource migrationSource)
        {
            if (configuration == null)
                throw new ArgumentNullException("configuration");

            this.migrationSource = migrationSource;
            // DestinationConfiguration must be an AmazonS3DestinationConfiguration, since `as`
            // yields null otherwise and the next line reads from it.
            this.configuration = configuration.DestinationConfiguration as AmazonS3DestinationConfiguration;

            // The job's RetryCount becomes the client's automatic retry count for failed requests.
            var s3Config = new AmazonS3Config {MaxErrorRetry = this.configuration.RetryCount};
            s3Client = AWSClientFactory.CreateAmazonS3Client(this.configuration.AccessKeyId, this.configuration.SecretAccessKeyId, s3Config);

            var transferUtilityConfig = new TransferUtilityConfig {MinSizeBeforePartUpload = MinSizeBeforePartUpload, DefaultTimeout = TransferUtilityTimeoutInMillisec};
            this.s3Uploader = new TransferUtility(s3Client, transferUtilityConfig);
        }

        public AuthorizationMethod AuthorizationMethod
        {
            get { return AuthorizationMethod.Amazon; }
        }

        public string AuthorizationUrl
        {
            get { return s3Client.GetPreSignedURL(new GetPreSignedUrlRequest()); }
        }

        public string AuthorizationDomain
        {
            get { return authorizationDomain; }
            set { authorizationDomain = value; }
        }

        public string AuthorizationEmail
        {
            get { return authorizationEmail; }
            set { authorizationEmail = value; }
        }

        public long AvailableSpace
        {
            // Int64.MaxValue reports the bucket as having no space limit.
            get { return Int64.MaxValue; }
        }

        public bool IsDistributed
        {
            get { return false; }
        }

        public void AddItem(DataItem item, ItemMigrationResult result, CancellationToken token)
        {
            // In the shown code s3Client becomes null only in Dispose, so this guards use after
            // disposal; Connect itself does nothing.
            if (s3Client == null)
                throw new UnauthorizedAccessException("You must call Connect() successfully before starting migration.");

            if (item == null)
                throw new InvalidCastException("Parameter 'item' cannot be null.");

            if (result == null)
                throw new NullReferenceException("Parameter 'result' cannot be null.");


            if (!item.IsDirectory)
            {
                if (item.Size > MaxDataSize)
                    throw new ApplicationException("Unable to migrate objects bigger than 5Tb into Amazon S3.");
            }

            // Top-level items go under the root folder: with root "R", ThirdPartyParentId becomes
            // "R/". This replaces any parent id the item had; with an empty root the id is left as
            // it is.
            if (item.Level == 0)
            {
                if (!string.IsNullOrEmpty(configuration.DestinationRootFolder))
                    item.ThirdPartyParentId = configuration.DestinationRootFolder + "/";
            }

            try
            {
                if (item.IsDirectory)
                {
                    // The key is the parent key, which already ends in "/", plus the name. Parent
                    // "R/" and name "Docs" give "R/Docs/", and with no parent the key is "Docs/".
                    // The trailing slash and empty body make the key act as a folder.
                    var destinationDirectoryKey = string.IsNullOrEmpty(item.ThirdPartyParentId) ? item.Name + "/" : item.ThirdPartyParentId + item.Name + "/";

                    var putObjectRequest = new PutObjectRequest
                    {
                        BucketName = configuration.BucketName,
                        Key = destinationDirectoryKey,
                        ContentBody = string.Empty,
                    };

                    using (s3Client.PutObject(putObjectRequest))
                    {
                        // The key is recorded only after PutObject returns without throwing.
                        result.DestThirdPartyId = destinationDirectoryKey;
                    }
                }
                else
                {
                    if (item.Size < DataSizeThreshhold)
                    {
                        var putObjectRequest = new PutObjectRequest
                        {
                            BucketName = configuration.BucketName,
                            Key = item.ThirdPartyParentId + item.Name,
                            ContentType = ComposeDestMimeType(item),
                            ReadWriteTimeout = TransferUtilityTimeoutInMillisec,
                            InputStream = migrationSource.GetDataItemContent(item.URI),
                        };

                        // GetDataPermissions builds a List eagerly, so any error it raises, such
                        // as NotSupportedException, surfaces here while the source stream is
                        // already open.
                        try
                        {
                            putObjectRequest.Grants.AddRange(GetDataPermissions(item));
                        }
                        catch
                        {
                            // The content is open already; it is closed before the error goes on.
                            putObjectRequest.InputStream.Dispose();
                            throw;
                        }

                        using (var response = s3Client.PutObject(putObjectRequest))
                        {
                            // S3 returns the ETag wrapped in double quotes, so "\"abc\"" becomes
                            // abc before the comparison.
                            result.Checksum = response.ETag.Replace("\"", string.Empty);
                            result.DestThirdPartyId = putObjectRequest.Key;

                            // Google Docs skip the comparison. Every other file must match
                            // ChecksumLocal, ignoring case, or a WebException is thrown after the
                            // object is already stored.
                            if (!item.IsGoogleDoc)
                            {
                                if (String.Compare(result.Checksum, item.ChecksumLocal, StringComparison.OrdinalIgnoreCase) != 0)
                                    throw new WebException(string.Format("Checsum check failed: S3=[{0}], Local=[{1}] => Item did not migrate successfully.", result.Checksum, item.ChecksumLocal));
                            }
                        }
                    }
                    else
                    {
                        var uploadRequest = new TransferUtilityUploadRequest
                        {
                            BucketName = configuration.BucketName,
                            Key = item.ThirdPartyParentId + item.Name,
                            ContentType = ComposeDestMimeType(item),
                            InputStream = migrationSource.GetDataItemContent(item.URI),
                        };

                        // Upload blocks until it finishes, splitting into parts of at least 5 MB
                        // per the config. No grants travel with this request, so ACLs are set
                        // afterwards.
                        s3Uploader.Upload(uploadRequest);

                        // Upload returns nothing to compare against here, so the local checksum is
                        // copied unchanged.
                        result.Checksum = item.ChecksumLocal;
                        result.DestThirdPartyId = uploadRequest.Key;

                        var acls = GetDataPermissions(item).ToList();

                        // With no grants the object keeps its default ACL, and the method returns
                        // with the result already filled.
                        if (acls.Count == 0)
                            return;

                        // The owner is read from the uploaded object because SetACL writes a whole
                        // access control list, and that list names its owner.
                        var getAcl = new GetACLRequest {BucketName = configuration.BucketName, Key = item.ThirdPartyParentId + item.Name};

                        Owner owner;

                        using (var getResponse = s3Client.GetACL(getAcl))
                        {
                            owner = getResponse.AccessControlList.Owner;
                        }
                        
                        // The new list holds only the owner and the converted grants, and it
                        // replaces the object's previous grants.
                        var setAcl = new SetACLRequest {BucketName = configuration.BucketName, Key = uploadRequest.Key, ACL = new S3AccessControlList {Owner = owner, Grants = acls}};

                        try
                        {
                            using (s3Client.SetACL(setAcl))
                            {
                            }
                        }
                        catch (AmazonS3Exception s3e)
                        {
                            // A failed ACL write is only logged; the upload stands and AddItem
                            // returns normally.
                            logger.Warn("Migration set ACL failed for item [{0}]: [{1}].", setAcl.Key, s3e.Message);
                        }
                    }
                }
            }
            catch (AmazonS3Exception s3e)
            {
                // These two error codes end the whole job through MigrationFailedException. Any
                // other S3 error, including one without a code, is rethrown unchanged.
                if (s3e.ErrorCode != null)
                {
                    if (s3e.ErrorCode.Equals("AccountProblem") || s3e.ErrorCode.Equals("OperationAborted"))
                    {
                        throw new MigrationFailedException("Migration job was cancelled at the request of the Amazon S3 storage service.");
                    }
                }

                throw;
            }
        }

        /// <summary>
        /// Left empty: the client is already built in the constructor from the configured keys.
        /// </summary>
        public void Connect(AuthorizationData authorizationData)
        {
        }

        public void Initialize()
        {
            // When no root folder is configured, one is named from the local time, e.g.
            // "DalvaLin_Migration_2013-05-01_14-30-00". Initialize must run before AddItem,
            // because AddItem reads the name for every level-0 item.
            if (string.IsNullOrEmpty(configuration.DestinationRootFolder))
                configuration.DestinationRootFolder = string.Format("{0}{1}", "DalvaLin_Migration_", DateTime.Now.ToString(DestinationRootFolderNameFormatString));

            // Writes the empty root marker, for example key "R/", that level-0 items are placed
            // under.
            var putObjectRequest = new PutObjectRequest
            {
                BucketName = configuration.BucketName,
                Key = configuration.DestinationRootFolder + "/",
                ContentBody = string.Empty,
            };

            using (s3Client.PutObject(putObjectRequest))
            {
            }
        }

        public void Load(bool firstRun)
        {
            userEmailMapping = FileSystem.GetUserEmailMapping(configuration.UserEmailMappingFileName, false);
        }
        public void Refresh(AuthorizationData authorizationData)
        {
        }
        public void InitializeLoggerObject(Logger logger)
        {
            this.logger = logger;
        }

        public string ComposeDestMimeType(DataItem item)
        {
            // Only Google Docs are remapped; their type comes from the extension that follows
            // GoogleDocDefaultExtension in the URI.
            if (item.IsGoogleDoc)
            {
                var index = item.URI.IndexOf(GoogleDriveSource.GoogleDocDefaultExtension, StringComparison.OrdinalIgnoreCase);

                if (index == -1)
                    return item.MimeType;

                // The +1 skips one character after the constant. Writing the constant as E, the
                // URI "x" + E + ".pdf" gives "pdf". IndexOf takes the first match.
                var extension = item.URI.Substring(index + GoogleDriveSource.GoogleDocDefaultExtension.Length + 1);
                // An extension with no known type, where the lookup returns null, falls back to
                // the item's own MimeType.
                return FileSystem.GetMimeTypeByExtension(extension) ?? item.MimeType;
            }
            
            return item.MimeType;
        }

        public void Dispose()
        {
            // Both fields are nulled, so a second Dispose does nothing and a later AddItem throws
            // UnauthorizedAccessException.
            if (s3Client != null)
            {
                s3Client.Dispose();
                s3Client = null;
            }

            if (s3Uploader != null)
            {
                s3Uploader.Dispose();
                s3Uploader = null;
            }
        }

        private IEnumerable<S3Grant> GetDataPermissions(DataItem item)
        {
            // Returned as a filled List rather than a lazy sequence, so callers get every error at
            // call time.
            var permissions = new List<S3Grant>();

            // Without a mapping no grants are produced, whatever the source type.
            if (userEmailMapping == null || userEmailMapping.Count == 0)
                return permissions;

            // File system permissions are looked up by URI; Google Drive permissions, below, by
            // SrcThirdPartyId.
            if (migrationSource.SourceType == MigrationSourceType.FileSystem)
            {
                var fsSource = migrationSource as FileSystemSource;
                var fsPermissions = fsSource.GetDataUserPermissions(item.URI);

                foreach (var kvp in fsPermissions)
                {
                    try
                    {
                        // A permission whose user has no mapping entry raises
                        // KeyNotFoundException; it is logged and skipped so the remaining grants
                        // still apply.
                        permissions.Add(DalvaLin.ConvertPermission.ConvertPermission.CotvertToAmazon(kvp, userEmailMapping));
                    }
                    catch (KeyNotFoundException e)
                    {
                        logger.Warn(e.Message);
                    }
                }
                return permissions;
            }

            if (migrationSource.SourceType == MigrationSourceType.GoogleDrive)
            {
                var gdriveSource = migrationSource as GoogleDriveSource;
                var drivePermissions = gdriveSource.GetDataUserPermissions(item.SrcThirdPartyId);

                // A null or empty permission set from Drive yields no grants.
                if (drivePermissions == null || drivePermissions.Count == 0)
                    return permissions;

                foreach (var dp in drivePermissions)
                {
                    try
                    {
                        permissions.Add(DalvaLin.ConvertPermission.ConvertPermission.CotvertToAmazon(dp, userEmailMapping));
                    }
                    catch (KeyNotFoundException e)
                    {
                        logger.Warn(e.Message);
                    }
                }
                return permissions;
            }

            // Reached only for other source types, and only when the mapping is non-empty.
            throw new NotSupportedException("Unsupported migration source is provided.");
        }
    }
}
