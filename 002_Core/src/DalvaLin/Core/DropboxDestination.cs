/*
 * Migrates data items into a Dropbox account through the Spring.Social Dropbox API, acting as the
 * destination of a migration job. The caller first connects with a Dropbox access token and
 * secret, which builds the API client and reads the account profile. Initialize then makes sure a
 * root folder exists, generating a timestamped name when none is configured, and Load reads a
 * user-to-email mapping file. AddItem creates folders or uploads file content pulled from the
 * migration source, placing level-0 items under the root folder. After each upload, users who held
 * permissions on the source item and appear in the mapping are emailed a shareable link using the
 * job's SMTP settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.AccessControl;
using System.Threading;
using Spring.IO;
using Spring.Social.Dropbox.Api;
using Spring.Social.Dropbox.Connect;
using Spring.Social.OAuth1;
using DalvaLin.Common;
using DalvaLin.Logging;
using DalvaLin.Utils;
using EmbeddedResources;

namespace DalvaLin.Core
{
    /// <summary>
    /// Each instance holds one API client and one profile. Connect must succeed before Initialize
    /// or AddItem touch the client, and InitializeLoggerObject must run before any error path
    /// writes to the logger.
    /// </summary>
    public class DropboxDestination : IMigrationDestination, IDisposable
    {
        #region Fields (14)

        private const string AppKey = "YOUR_DROPBOX_APP_KEY";
        private const string AppSecret = "YOUR_DROPBOX_APP_SECRET";
        /// <summary>
        /// Upper bound in bytes on a single file; AddItem rejects anything larger before opening
        /// the source content.
        /// </summary>
        private const long MaxFileSize = 5497558138880L;
        /// <summary>
        /// Pattern for the local-time timestamp appended to a generated root folder name; it uses
        /// dashes and underscores and contains no colons.
        /// </summary>
        private const string
 FolderDateFormat = "yyyy-MM-dd_HH-mm-ss";
        private readonly DropboxServiceProvider _serviceProvider;
        /// <summary>
        /// Stays null until Connect succeeds; AddItem checks for this before doing any work.
        /// </summary>
        private IDropbox _dropbox;
        /// <summary>
        /// Read once in Connect; AvailableSpace and AuthorizationEmail are both derived from it.
        /// </summary>
        private DropboxProfile _profile;
        private readonly DropboxDestinationConfiguration _destinationConfiguration;
        private readonly JobConfiguration _jobConfiguration;
        private readonly IMigrationSource _migrationSource;
        private Logger _logger;
        /// <summary>
        /// Maps source user identifiers (file-system permission keys or Google Drive email
        /// addresses) to the addresses that receive share links; when null or empty, sharing is
        /// skipped.
        /// </summary>
        private IReadOnlyDictionary<string, string> _userEmailMapping;
        private string _authorizationDomain;
        private string _authorizationEmail;
        #endregion Fields

        #region Constructors (1)

        public DropboxDestination(JobConfiguration configuration, IMigrationSource migrationSource)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }

            _migrationSource = migrationSource;

            _jobConfiguration = configuration;

            _destinationConfiguration = configuration.DestinationConfiguration as DropboxDestinationConfiguration;

            // App-folder access level, so the paths this class creates resolve inside the
            // application's own Dropbox folder.
            _serviceProvider = new DropboxServiceProvider(AppKey, AppSecret, AccessLevel.AppFolder);
        }

        #endregion Constructors

        #region Properties (7)

        public AuthorizationMethod AuthorizationMethod
        {
            get
            {
                return AuthorizationMethod.Dropbox;
            }
        }

        public string AuthorizationUrl
        {
            get
            {
                // Blocks on .Result until the request token arrives, and every read of this
                // property fetches a new token.
                OAuthToken requestToken = _serviceProvider.OAuthOperations.FetchRequestTokenAsync(null, null).Result;

                OAuth1Parameters parameters = new OAuth1Parameters();
                // The request token's value and secret are attached as parameters of the authorize
                // URL built below.
                parameters.Add("oauth_request_token", requestToken.Value);
                parameters.Add("oauth_request_token_secret", requestToken.Secret);

                string authorizeUrl = _serviceProvider.OAuthOperations.BuildAuthenticateUrl(requestToken.Value, parameters);

                return authorizeUrl;
            }
        }

        public string AuthorizationDomain
        {
            get { return _authorizationDomain; }
            set { _authorizationDomain = value; }
        }

        public string AuthorizationEmail
        {
            get { return _authorizationEmail; }
            set { _authorizationEmail = value; }
        }

        public long AvailableSpace
        {
            // Free quota is what remains after normal and shared usage, e.g. 1000 - 300 - 200 =
            // 500; it requires Connect to have loaded the profile.
            get { return _profile.Quota - _profile.QuotaNormal - _profile.QuotaShared; }
        }

        public bool IsDistributed
        {
            get { return false; }
        }

        private bool HasUserEmailMapping
        {
            // True only when Load found at least one mapping entry.
            get { return _userEmailMapping != null && _userEmailMapping.Count > 0; }
        }
        #endregion Properties

        #region Methods (10)

        // Public Methods (8)

        public void AddItem(DataItem item, ItemMigrationResult result, CancellationToken token)
        {
          
            if (_dropbox == null)
            {
                throw new UnauthorizedAccessException("Connection to the destination is not initialized.");
            }

            if (item == null)
            {
                throw new InvalidCastException("Source data item is not a Dropbox data item.");
            }
            if (result == null)
            {
                throw new NullReferenceException("Result parameter is null.");
            }

            if (!item.IsDirectory)
            {
                // Directories carry no size, so only files are checked against the limit.
                if (item.Size > MaxFileSize)
                {
                    throw new ApplicationException("Item size should not exceed 5497558138880 bytes.");
                }
            }

            // add destination root folder
            if (item.Level == 0)
            {
                // Top-level items get the root folder plus a slash as their parent, e.g. "/Backup"
                // becomes "/Backup/". With no root configured, the parent id is left as the source
                // set it.
                if (!string.IsNullOrEmpty(_destinationConfiguration.DestinationRootFolder))
                {
                    item.ThirdPartyParentId = _destinationConfiguration.DestinationRootFolder + "/";
                }
            }

            try
            {
                if (item.IsDirectory)
                {
                    // Folder ids end in a slash, e.g. parent "/Backup/" and name "Docs" give
                    // "/Backup/Docs/", while an empty parent gives "Docs/".
                    var itemId = string.IsNullOrEmpty(item.ThirdPartyParentId) ? item.Name + "/" : item.ThirdPartyParentId + item.Name + "/";

                    try
                    {
                        Entry entry = _dropbox.CreateFolder(itemId);
                    }
                    catch (DropboxApiException ex)
                    {
                        // target directory already exists: taken as it is
                        if (ex.Error == DropboxApiError.OperationNotPermitted)
                        {
                            // Records the same id that a fresh creation would have produced, so an
                            // existing folder counts as migrated rather than failed.
                            result.DestThirdPartyId = itemId;
                            return;
                        }
                        else
                        {
                            _logger.Error(ex.Message);
                            throw;
                        }
                    }
                    result.DestThirdPartyId = itemId;
                }
                else
                {
                    // Streams the content from the source by URI to parent plus name, e.g.
                    // "/Backup/Docs/" + "a.txt". Whether an existing file is replaced follows the
                    // configuration's Overwrite flag.
                    Entry entry = _dropbox.UploadFile(new StreamResource(_migrationSource.GetDataItemContent(item.URI)), item.ThirdPartyParentId + item.Name, _destinationConfiguration.Overwrite, null);

                    // The stored id is the path Dropbox reports plus a trailing slash, and the
                    // entry hash becomes the checksum.
                    result.DestThirdPartyId = entry.Path + "/";
                    result.Checksum = entry.Hash;

                    // Sharing runs only after a file upload; folders are never shared.
                    ShareItemWithUsers(item, entry.Path);
                }
            }
            catch (DropboxApiException ex)
            {
                // Any API error other than the folder-exists case is logged and rethrown, so the
                // caller sees the item fail.
                _logger.Error(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// This method is used to connect to the source/destination and to initialize the source/destination environment.
        /// </summary>
        /// <param name="authorizationData">The data required for connection to the source/destination.</param>
        public void Connect(AuthorizationData authorizationData)
        {
            DropboxAuthorizationData data = authorizationData as DropboxAuthorizationData;
            if (data == null)
            {
                throw new InvalidCastException("Authorization data is not a Dropbox authorization data.");
            }

            // Builds the API client from the stored access token and secret; this is the only
            // place that sets the client.
            _dropbox = _serviceProvider.GetApi(data.AccessToken, data.AccessSecret);

            // get user info
            _profile = _dropbox.GetUserProfile();
            // The signed-in account's email replaces any value set earlier through the property.
            AuthorizationEmail = _profile.Email;
        }

        /// <summary>
        /// This method is called after the source/destination objects are loaded and connected. The method will then create the root folder.
        /// </summary>
        public void Initialize()
        {
            if (string.IsNullOrEmpty(_destinationConfiguration.DestinationRootFolder))
            {
                // The generated name is written back into the configuration, so later AddItem
                // calls use it as the parent of level-0 items.
                _destinationConfiguration.DestinationRootFolder = string.Format("/{0}_{1}", StringTable.ReadEmbeddedString(967), DateTime.Now.ToString(FolderDateFormat));
            }

            // add root folder
            try
            {
                // The trailing slash matches the folder id format AddItem uses.
                Entry entry = _dropbox.CreateFolder(_destinationConfiguration.DestinationRootFolder + "/");
            }
            catch (DropboxApiException ex)
            {
                // root folder already exists
                if (ex.Error == DropboxApiError.OperationNotPermitted)
                {
                    // An existing root folder is reused as it is.
                    return;
                }
                else
                {
                    _logger.Error(ex.Message);
                    throw;
                }
            }
        }

        /// <summary>
        /// This method should be called after the source/destination are connected. The method should load environment properties for the source/destination.
        /// </summary>
        public void Load(bool firstRun)
        {
            // The mapping file name comes from the destination configuration; the result drives
            // ShareItemWithUsers.
            _userEmailMapping = FileSystem.GetUserEmailMapping(_destinationConfiguration.UserEmailMappingFileName, false);
        }

        public void Refresh(AuthorizationData authorizationData)
        {
        }

        /// <summary>
        /// Assign the created logger object to the one in the Destination object
        /// </summary>
        /// <param name="logger"></param>
        public void InitializeLoggerObject(Logger logger)
        {
            _logger = logger;
        }

        public string ComposeDestMimeType(DataItem item)
        {
            if (item.IsGoogleDoc)
            {
                // Google Docs exported by the source carry the default extension in their URI,
                // followed by a separator and the real extension.
                int idx = item.URI.IndexOf(GoogleDriveSource.GoogleDocDefaultExtension, StringComparison.OrdinalIgnoreCase);
                if (idx == -1)
                {
                    // With no default extension in the URI, the source MIME type is kept.
                    return item.MimeType;
                }

                // Skips the default extension plus one separator character, so a URI ending in the
                // default extension, a dot and "pdf" yields "pdf". An unknown extension falls back
                // to the source MIME type.
                string extension = item.URI.Substring(idx + GoogleDriveSource.GoogleDocDefaultExtension.Length + 1);
                return FileSystem.GetMimeTypeByExtension(extension) ?? item.MimeType;
            }
            else
            {
                return item.MimeType;
            }
        }

        public void Dispose()
        {
        }


        // Private Methods (2)

        private void ShareItemWithUsers(DataItem item, string path)
        {
            // Without a mapping there is nobody to notify, so no link is requested.
            if (!HasUserEmailMapping)
            {
                return;
            }

            // source is file system
            if (_migrationSource.SourceType == MigrationSourceType.FileSystem)
            {
                try
                {
                    FileSystemSource fileSystemSource = _migrationSource as FileSystemSource;
                    // Permissions are keyed by the user identifier the source reports for the
                    // item's file-system path.
                    IReadOnlyDictionary<string, FileSystemRights> permissions = fileSystemSource.GetDataUserPermissions(item.URI);

                    foreach (var acl in permissions)
                    {
                        string key = acl.Key;
                        try
                        {
                            if (!_userEmailMapping.ContainsKey(key))
                            {
                                throw new KeyNotFoundException(string.Format("Email mapping for user identified as {0} was not found.", key));
                            }
                            // A fresh shareable link is requested for every mapped user rather
                            // than once per file.
                            DropboxLink link = _dropbox.GetShareableLink(path);
                            SendShareLink(link, _userEmailMapping[key]);
                        }
                        catch (KeyNotFoundException ex)
                        {
                            // An unmapped user only produces a warning, and the loop moves on to
                            // the next permission.
                            _logger.Warn(ex.Message);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any other failure ends sharing for this item with a warning; the upload
                    // itself stays successful.
                    _logger.Warn(ex.Message);
                }
            }
            else if (_migrationSource.SourceType == MigrationSourceType.GoogleDrive)
            {
                try
                {
                    var googleDriveSource = _migrationSource as GoogleDriveSource;
                    // Google Drive permissions are looked up by the item's source-side id, and the
                    // user's email address is used as the mapping key.
                    var permissions = googleDriveSource.GetDataUserPermissions(item.SrcThirdPartyId);

                    if (permissions == null || permissions.Count == 0)
                    {
                        return;
                    }

                    foreach (var permission in permissions)
                    {
                        try
                        {
                            if (!_userEmailMapping.ContainsKey(permission.emailAddress))
                            {
                                throw new KeyNotFoundException(string.Format("Email mapping for user identified as {0} was not found.", permission.emailAddress));
                            }

                            DropboxLink link = _dropbox.GetShareableLink(path);
                            SendShareLink(link, _userEmailMapping[permission.emailAddress]);
                        }
                        catch (KeyNotFoundException ex)
                        {
                            _logger.Warn(ex.Message);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // As in the file-system branch, a sharing failure is logged as a warning and
                    // never fails the item.
                    _logger.Warn(ex.Message);
                }
            }
        }

        private void SendShareLink(DropboxLink link, string email)
        {
            try
            {
                // Sends the link URL to the mapped address, using the job name and the job's SMTP
                // server, port, user and password.
                EmailSender.SendMail(_jobConfiguration.Name, email, _jobConfiguration.SMTPServer, _jobConfiguration.SMTPPort, _jobConfiguration.SMTPUser, _jobConfiguration.Password, link.Url);
            }
            catch (Exception ex)
            {
                // Mail failures are only logged, so one bad address does not stop links being sent
                // to the other users.
                _logger.Warn(ex.Message);
            }
        }

        #endregion Methods
    }
}
