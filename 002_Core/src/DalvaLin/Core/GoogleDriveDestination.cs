/*
 * Writes migrated items into one user's Google Drive through the Drive v2 API. Connect creates the
 * DriveService that AddItem, AvailableSpace and Initialize use, and AddItem refuses to run without
 * it. Load reads the user mapping that SetItemPermissions uses. Initialize creates the job's root
 * folder and stores its id in the configuration, and AddItem makes that folder the parent of
 * level-0 items. AddItem builds the file metadata and calls Upload, retrying on rate limits.
 * Upload creates a folder, copies a Drive file on the server, or uploads the content in chunks.
 * SetItemPermissions then shares the new item.
 */
namespace DalvaLin.Core
{
    #region Using directives

    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Threading;
    using DotNetOpenAuth.OAuth2;
    using Google;
    using Google.Apis.Authentication.OAuth2;
    using Google.Apis.Authentication.OAuth2.DotNetOpenAuth;
    using Google.Apis.Drive.v2;
    using Google.Apis.Drive.v2.Data;
    using Google.Apis.Services;
    using Google.Apis.Util;

    using DalvaLin.Common;
    using DalvaLin.Logging;
    using DalvaLin.Utils;

    using File = Google.Apis.Drive.v2.Data.File;
    #endregion

    /// <summary>
    /// Google Drive destination signed in as one user: the whole job lands under one root folder in
    /// that user's drive.
    /// </summary>
    public class GoogleDriveDestination : IMigrationDestination, IDisposable
    {
        #region Constants

        private const string GoogleClientId = "YOUR_CLIENT_ID.apps.googleusercontent.com";
        private const string GoogleClientSecret = "YOUR_CLIENT_SECRET";
        /// <summary>
        /// 10 &lt;&lt; 10 &lt;&lt; 10 &lt;&lt; 10 is 10 × 1024³ bytes, or 10 GiB; AddItem refuses a
        /// larger file before it sends any request.
        /// </summary>
        private const long MaxAllowedItemSize = 10L << 10 << 10 << 10;
        /// <summary>
        /// Attempts per item, counting the first. With 5 attempts, the waits before attempts 2 to 5
        /// are 1, 2, 4 and 8 seconds, each plus up to one more second.
        /// </summary>
        private const int MaxRetryCount = 5;
        /// <summary>
        /// Timestamp part of a generated root folder name; it uses only digits, dashes and one
        /// underscore, so the names sort in time order.
        /// </summary>
        private const string RootFolderNameFormat = "yyyy-MM-dd_HH-mm-ss";

        #endregion

        #region Fields

        /// <summary>
        /// The as cast in the constructor leaves this null when the job's destination configuration
        /// is of another type.
        /// </summary>
        private readonly GoogleDriveDestinationConfiguration configuration;
        private readonly IMigrationSource migrationSource;
        private readonly NativeApplicationClient nativeClient;
        /// <summary>
        /// OAuth state shared by Refresh and GetAuthorization; each writes the refresh token into
        /// it before refreshing, and a first sign-in replaces it.
        /// </summary>
        private IAuthorizationState state;
        private DriveService driveService;
        private Logger logger;
        private IReadOnlyDictionary<string, string> userEmailMapping;
        private string authorizationDomain;
        private string authorizationEmail;

        #endregion

        public GoogleDriveDestination(JobConfiguration configuration, IMigrationSource migrationSource)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }

            this.migrationSource = migrationSource;
            this.configuration = configuration.DestinationConfiguration as GoogleDriveDestinationConfiguration;
            this.nativeClient = new NativeApplicationClient(GoogleAuthenticationServer.Description)
            {
                ClientIdentifier = GoogleClientId,
                ClientSecret = GoogleClientSecret
            };
            // Gives Refresh a state to write the refresh token into, even before Connect has run.
            this.state = GetState();
        }

        #region Properties

        public AuthorizationMethod AuthorizationMethod
        {
            get { return AuthorizationMethod.Google; }
        }

        public string AuthorizationUrl
        {
            // Builds a fresh state on every read, so the URL asks for the Drive scope with the
            // out-of-band callback; the code that Google then shows the user is what Connect
            // expects as AuthorizationCode.
            get { return this.nativeClient.RequestUserAuthorization(GetState()).ToString(); }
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

        /// <summary>
        /// The account's free quota; needs Connect first.
        /// </summary>
        public long AvailableSpace
        {
            get
            {
                var about = this.driveService.About.Get().Fetch();
                // A missing total or used value counts as 0, so an unknown total gives 0 or a
                // negative result; a 15 GB total with 4 GB used gives 11 GB.
                return (about.QuotaBytesTotal ?? 0) - (about.QuotaBytesUsed ?? 0);
            }
        }

        public bool IsDistributed
        {
            // Every item goes into the one signed-in drive, so EnumerateNextLevel lets a parent of
            // any owner lend its destination id.
            get { return false; }
        }

        #endregion

        #region IMigrationDestination Members

        public void AddItem(DataItem item, ItemMigrationResult result, CancellationToken token)
        {
            if (this.driveService == null)
            {
                throw new UnauthorizedAccessException("You must call Connect() successfully before starting migration.");
            }

            if (item == null)
            {
                throw new InvalidCastException("Parameter 'item' cannot be null.");
            }

            if (result == null)
            {
                throw new NullReferenceException("Parameter 'result' cannot be null.");
            }

            // Only files are held to the 10 GiB limit; a folder's Size is not checked.
            if (!item.IsDirectory && item.Size > MaxAllowedItemSize)
            {
                throw new ApplicationException("File size is too big for Google Drive");
            }

            // Top-level items go under the job's root folder; deeper items already carry their
            // parent's destination id.
            if (item.Level == 0)
            {
                item.ThirdPartyParentId = this.configuration.DestinationRootFolderId;
            }

            // ModifiedDate keeps the source time only when PreserveModificationDate is set;
            // otherwise it is the current local time, formatted by DateUtils.RFC3339DateTime.
            var file = new File
            {
                Title = item.Name,
                OriginalFilename = item.Name,
                MimeType = ComposeDestMimeType(item),
                Description = item.Description,
                ModifiedDate = this.configuration.PreserveModificationDate ? item.LastModified : DateUtils.RFC3339DateTime(DateTime.Now)
            };

            // An item with no parent id gets no Parents and lands in the root of the drive; a
            // level-0 item does so when Initialize has not set the root id.
            if (!string.IsNullOrEmpty(item.ThirdPartyParentId))
            {
                file.Parents = new List<ParentReference> { new ParentReference { Id = item.ThirdPartyParentId } };
            }

            // A rate-limited request is tried again after a growing wait; the last failure is
            // thrown.
            for (var i = 0; ; i++)
            {
                try
                {
                    Upload(item, file, result, token);
                    break;
                }
                catch (GoogleApiRequestException e)
                {
                    // An error that is not a rate limit is rethrown at once; a rate-limit error is
                    // rethrown on the fifth attempt, when i is 4.
                    if (i == MaxRetryCount - 1 || !IsRetryAllowedStatus(e))
                    {
                        throw;
                    }

                    // Exponential backoff with random jitter: at i = 2 the wait is 4000 ms plus 0
                    // to 1000 ms, because Next(1001) returns 0 through 1000.
                    var waitTime = (1 << i) * 1000 + new Random().Next(1001);
                    this.logger.Error("Retrying because error occured in GoogleDrive request. i => {0}; stime => {1}", i, waitTime);
                    Thread.Sleep(waitTime);
                }
            }

            // Reached only after a successful upload. SetItemPermissions logs every failure, so
            // permissions never fail the item.
            SetItemPermissions(item, result.DestThirdPartyId);
        }

        /// <summary>
        /// Signs in with the authorization code, or with the refresh token of an earlier sign-in
        /// </summary>
        public void Connect(AuthorizationData authorizationData)
        {
            var googleAuthorizationData = authorizationData as GoogleAuthorizationData;

            if (googleAuthorizationData == null)
            {
                throw new InvalidCastException("The authorization data supplied does not match the authorization data expected");
            }

            this.authorizationDomain = googleAuthorizationData.AuthorizationDomain;
            this.authorizationEmail = googleAuthorizationData.AuthorizationEmail;

            // The authenticator calls GetAuthorization whenever it needs a token and passes the
            // same googleAuthorizationData object, so the refresh token is written into the
            // caller's data.
            var authenticator = new OAuth2Authenticator<NativeApplicationClient>(this.nativeClient, client => this.GetAuthorization(client, googleAuthorizationData));
            this.driveService = new DriveService(new BaseClientService.Initializer { Authenticator = authenticator });

            // Signs in now, so the refresh token is written back before the job starts.
            this.driveService.About.Get().Fetch();
        }

        /// <summary>
        /// Data of another type is ignored; otherwise the given refresh token is put into the
        /// shared state and exchanged for a new access token.
        /// </summary>
        public void Refresh(AuthorizationData authorizationData)
        {
            var googleAuthorizationData = authorizationData as GoogleAuthorizationData;

            if (googleAuthorizationData != null)
            {
                this.state.RefreshToken = googleAuthorizationData.RefreshToken;
                this.nativeClient.RefreshToken(this.state);
            }
        }

        /// <summary>
        /// Creates the root folder, named from the local time when none is given
        /// </summary>
        public void Initialize()
        {
            if (string.IsNullOrEmpty(this.configuration.DestinationRootFolder))
            {
                // The name is ROOT_FOLDER_NAME, an underscore and the timestamp. It is stored back
                // in the configuration, so a later Initialize uses the same name.
                this.configuration.DestinationRootFolder = string.Format("{0}_{1}", GoogleConstants.ROOT_FOLDER_NAME, DateTime.Now.ToString(RootFolderNameFormat));
            }

            var folder = new File
            {
                Title = this.configuration.DestinationRootFolder,
                Description = GoogleConstants.ROOT_FOLDER_DESCRIPTION,
                OriginalFilename = this.configuration.DestinationRootFolder,
                MimeType = GoogleConstants.GOOGLE_FOLDER_MIME_TYPE
            };

            // The new folder's id goes into the configuration, where AddItem reads it for every
            // level-0 item; an empty id ends Initialize with a WebException.
            this.configuration.DestinationRootFolderId = this.driveService.Files.Insert(folder).Fetch().Id;

            if (string.IsNullOrEmpty(this.configuration.DestinationRootFolderId))
            {
                throw new WebException();
            }
        }

        public void Load(bool firstRun)
        {
            // Loads the account-to-email mapping that SetItemPermissions uses for both source
            // types.
            this.userEmailMapping = FileSystem.GetUserEmailMapping(this.configuration.UserEmailMappingFileName, false);
        }

        public void InitializeLoggerObject(Logger logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// The item's MIME type; a Google document takes the type of the format it was exported in
        /// </summary>
        public string ComposeDestMimeType(DataItem item)
        {
            if (item.IsDirectory)
            {
                return GoogleConstants.GOOGLE_FOLDER_MIME_TYPE;
            }

            // This check runs before the Google document case, so a Google document with no type
            // also gets GOOGLE_DEFAULT_MIME_TYPE.
            if (string.IsNullOrEmpty(item.MimeType))
            {
                return GoogleConstants.GOOGLE_DEFAULT_MIME_TYPE;
            }

            if (item.IsGoogleDoc)
            {
                var index = item.URI.IndexOf(GoogleDriveSource.GoogleDocDefaultExtension, StringComparison.OrdinalIgnoreCase);
                // The first match of the marker in the URI is used. One character after the marker
                // is skipped, and the rest of the URI is looked up as an extension. The item's own
                // type is kept when the marker is absent or the lookup returns null.
                return index == -1 ? item.MimeType : FileSystem.GetMimeTypeByExtension(item.URI.Substring(index + GoogleDriveSource.GoogleDocDefaultExtension.Length + 1)) ?? item.MimeType;
            }

            return item.MimeType;
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Creates the folder, copies the Google file or uploads the content, and records the new id
        /// </summary>
        private void Upload(DataItem item, File file, ItemMigrationResult result, CancellationToken token)
        {
            if (item.IsDirectory)
            {
                result.DestThirdPartyId = this.driveService.Files.Insert(file).Fetch().Id;
            }
            else if (this.migrationSource.SourceType == MigrationSourceType.GoogleDrive)
            {
                // A Google Drive source is copied on the server from the source file id, so no
                // content passes through here and no checksum is compared.
                result.DestThirdPartyId = this.driveService.Files.Copy(file, item.SrcThirdPartyId).Fetch().Id;
            }
            else
            {
                // The source stream is disposed when the upload ends or throws.
                using (var stream = this.migrationSource.GetDataItemContent(item.URI))
                {
                    var request = this.driveService.Files.Insert(file, stream, file.MimeType);
                    // Google documents are always converted to Google format; other files are
                    // converted only when the Convert setting is on.
                    request.Convert = item.IsGoogleDoc || this.configuration.Convert;
                    request.ChunkSize = this.configuration.ChunkSize;
                    request.Upload(token);

                    result.DestThirdPartyId = request.ResponseBody.Id;
                    result.Checksum = request.ResponseBody.Md5Checksum;

                    // A converted document is stored in another format, so only unconverted
                    // uploads can be compared with the local checksum.
                    if (!request.Convert.Value && string.Compare(result.Checksum, item.ChecksumLocal, StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        throw new WebException(string.Format("Calculated checksums doesn't match: Google:{0} Local:{1}", result.Checksum, item.ChecksumLocal));
                    }
                }
            }

            // Every branch must yield an id. An empty id, like a checksum mismatch, raises a
            // WebException, which is not a GoogleApiRequestException and so is not retried by
            // AddItem.
            if (string.IsNullOrEmpty(result.DestThirdPartyId))
            {
                throw new WebException();
            }
        }

        /// <summary>
        /// Shares the new item: file-system rules through the mapping; for a Google source the
        /// owner gets OwnerRoleInDest and, with CopyPermissions, the others keep their roles.
        /// A permission that cannot be set is only logged.
        /// </summary>
        private void SetItemPermissions(DataItem item, string itemId)
        {
            var permissions = new List<Permission>();
            try
            {
                // File-system rules are read only when the mapping has entries, because without
                // entries no rule's account could be mapped.
                if (this.migrationSource.SourceType == MigrationSourceType.FileSystem && this.userEmailMapping.Count > 0)
                {
                    foreach (var rule in ((FileSystemSource)this.migrationSource).GetDataUserPermissions(item.URI))
                    {
                        try
                        {
                            // A rule whose account is not in the mapping is skipped with a
                            // warning; the other rules still become permissions.
                            permissions.Add(DalvaLin.ConvertPermission.ConvertPermission.CotvertToGoogle(rule, this.userEmailMapping));
                        }
                        catch (KeyNotFoundException e)
                        {
                            this.logger.Warn(e.Message);
                        }
                    }
                }
                else if (this.migrationSource.SourceType == MigrationSourceType.GoogleDrive)
                {
                    foreach (var permission in ((GoogleDriveSource)this.migrationSource).GetDataUserPermissions(item.SrcThirdPartyId))
                    {
                        var isOwner = permission.Role == GooglePermissionRole.PERMISSION_ROLE_OWNER;
                        // The owner is kept unless OwnerRoleInDest is NoPermission, and then takes
                        // the role named by that setting's description. Any other permission is
                        // kept only when CopyPermissions is on.
                        if (isOwner ? this.configuration.OwnerRoleInDest == GoogleDriveItemOwnerInDest.NoPermission : !this.configuration.CopyPermissions)
                        {
                            continue;
                        }

                        string email;
                        permissions.Add(new Permission
                        {
                            Type = permission.Type,
                            Role = isOwner ? this.configuration.OwnerRoleInDest.GetDescription() : permission.Role,
                            Value = permission.Value != null && this.userEmailMapping.TryGetValue(permission.Value, out email) ? email : permission.Value
                        });
                    }
                }
            }
            catch (Exception e)
            {
                // An error while reading the source permissions is logged, and the permissions
                // collected before it are still applied below.
                this.logger.Warn(e.Message);
            }

            foreach (var permission in permissions)
            {
                try
                {
                    var request = this.driveService.Permissions.Insert(permission, itemId);
                    // EmailNotification decides whether Drive emails each newly shared user.
                    request.SendNotificationEmails = this.configuration.EmailNotification;
                    request.Fetch();
                }
                catch (Exception e)
                {
                    this.logger.Warn("Could not set permission for user {0} on item {1}, error: {2}", permission.Value, item.Name, e.Message);
                }
            }
        }

        /// <summary>
        /// Returns the Google authorization state or completes the authorization, writing the
        /// refresh token back to the authorization data
        /// </summary>
        private IAuthorizationState GetAuthorization(NativeApplicationClient client, GoogleAuthorizationData googleAuthorizationData)
        {
            // Without a refresh token, the authorization code is exchanged once. The new refresh
            // token is written back, so a later call with the same data refreshes instead of
            // reusing the code.
            if (googleAuthorizationData.RefreshToken == null)
            {
                this.state = client.ProcessUserAuthorization(googleAuthorizationData.AuthorizationCode, GetState());
                googleAuthorizationData.RefreshToken = this.state.RefreshToken;
            }
            else
            {
                this.state.RefreshToken = googleAuthorizationData.RefreshToken;
                client.RefreshToken(this.state);
            }

            return this.state;
        }

        private static AuthorizationState GetState()
        {
            // Each call returns a new object, so states never share tokens; each asks for the full
            // Drive scope with the out-of-band redirect.
            return new AuthorizationState(new[] { DriveService.Scopes.Drive.GetStringValue() }) { Callback = new Uri("urn:ietf:wg:oauth:2.0:oob") };
        }

        /// <summary>
        /// Rate limits (403 userRateLimitExceeded or rateLimitExceeded) may be retried
        /// </summary>
        private static bool IsRetryAllowedStatus(GoogleApiRequestException ex)
        {
            // Only the first error entry's reason is checked; any other 403, or any error without
            // details, is not retried.
            return ex.RequestError != null && ex.RequestError.Code == 403 && ex.RequestError.Errors != null && ex.RequestError.Errors.Count > 0
                && (ex.RequestError.Errors[0].Reason == "userRateLimitExceeded" || ex.RequestError.Errors[0].Reason == "rateLimitExceeded");
        }

        #endregion
    }
}
