namespace DalvaLin.Core
{
    #region Using directives

    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Security;
    using System.Threading;
    using DotNetOpenAuth.OAuth2;
    using EmbeddedResources;
    using Google;
    using Google.Apis.Authentication;
    using Google.Apis.Authentication.OAuth2;
    using Google.Apis.Authentication.OAuth2.DotNetOpenAuth;
    using Google.Apis.Drive.v2;
    using Google.Apis.Drive.v2.Data;
    using Google.Apis.Requests;
    using Google.Apis.Services;
    using Google.Apis.Util;

    using DalvaLin.Common;
    using DalvaLin.Logging;

    using File = Google.Apis.Drive.v2.Data.File;
    using IAuthenticator = Google.Apis.Authentication.IAuthenticator;
    #endregion

    public class GoogleDriveSource : IMigrationSource, IDisposable
    {
        #region Constants

        /// <summary>
        /// Google Client Id
        /// </summary>
        private const string GoogleClientId = "YOUR_CLIENT_ID.apps.googleusercontent.com";

        /// <summary>
        /// Google Client Secret
        /// </summary>
        private const string GoogleClientSecret = "YOUR_CLIENT_SECRET";

        /// <summary>
        /// Maximum number of attempts for a rate limited request
        /// </summary>
        private const int MaxRetryCount = 5;

        /// <summary>
        /// The query parameter of a Google document's export link that names the format it is
        /// exported in, e.g. "exportFormat=docx"; the format follows it after one character.
        /// </summary>
        public const string GoogleDocDefaultExtension = "exportFormat";

        #endregion

        #region Fields

        private DriveService driveService;

        private About about;

        private readonly NativeApplicationClient nativeClient;

        private IAuthorizationState state;

        private IAuthenticator authenticator;

        private readonly GoogleDriveSourceConfiguration googleDriveSourceConfiguration;

        private Logger tempLogObject;

        private string authorizationDomain;

        private string authorizationEmail;

        #endregion

        #region Constructors

        public GoogleDriveSource(JobConfiguration configuration)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException(StringTable.ReadEmbeddedString(1107));
            }

            this.nativeClient = new NativeApplicationClient(GoogleAuthenticationServer.Description)
            {
                ClientIdentifier = StringTable.ReadEmbeddedString(3132),
                ClientSecret = StringTable.ReadEmbeddedString(3211)
            };
            this.state = GetState();
            // A configuration of another source type leaves this null, and EnumerateItems then
            // fails on first use.
            this.googleDriveSourceConfiguration = configuration.SourceConfiguration as GoogleDriveSourceConfiguration;
        }

        #endregion

        #region Properties

        public AuthorizationMethod AuthorizationMethod
        {
            get
            {
                return AuthorizationMethod.Google;
            }
        }

        public string AuthorizationUrl
        {
            get
            {
                // A fresh state is built on each read, so the link always carries the full scope
                // set.
                return this.nativeClient.RequestUserAuthorization(GetState()).ToString();
            }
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

        public string Id
        {
            // Id and TotalItemSize read from the About data fetched in Connect and fail if read
            // before Connect.
            get { return this.about.Name; }
        }

        public long TotalItemSize
        {
            // Quota used arrives as a number type that is converted here to long.
            get { return Convert.ToInt64(this.about.QuotaBytesUsed); }
        }

        public MigrationSourceType SourceType
        {
            get { return MigrationSourceType.GoogleDrive; }
        }

        #endregion

        #region IMigrationSource Members

        /// <summary>
        /// Enumerates the Google Drive Files
        /// </summary>
        /// <param name="distributed">Distributed Mode</param>
        /// <returns>List of files</returns>
        public IEnumerable<DataItem> EnumerateItems(bool distributed)
        {
            // Used to retrieve the Google Drive files matching the configured item status
            IReadOnlyList<File> googleDriveItems = this.GetFilesByResourceType(this.googleDriveSourceConfiguration.ItemStatus);

            // Keep only the files whose parent is not part of the retrieved files
            var sourceItems = GetRootFiles(googleDriveItems).ToList();

            // Convert files to Gooogle Drive Items
            var googleDriveItemsList = sourceItems.Select(item => new GoogleDriveItem(item, this.googleDriveSourceConfiguration, 0)).ToList();

            // Retrieve all child date items
            this.GetChildDataItems((IEnumerable<File>)sourceItems, googleDriveItems, googleDriveItemsList);

            // Return Google Drive files
            return googleDriveItemsList;
        }

        /// <summary>
        /// Configures the Google Drive API and determines the logged in user
        /// </summary>
        /// <param name="authorizationData">The authorization data</param>
        public void Connect(AuthorizationData authorizationData)
        {
            // Cast the authorization data to a Google authorization object
            var googleAuthorizationData = authorizationData as GoogleAuthorizationData;

            // Ensure that the authorization data has been successfully cast into a Google authorization object
            if (googleAuthorizationData == null)
            {
                throw new InvalidCastException(
                    "The authorization data supplied does not match the authorization data expected");
            }

            this.authorizationDomain = googleAuthorizationData.AuthorizationDomain;
            this.authorizationEmail = googleAuthorizationData.AuthorizationEmail;

            // Initialize authenticator
            this.authenticator = new OAuth2Authenticator<NativeApplicationClient>(this.nativeClient, client => this.GetAuthorization(client, googleAuthorizationData));

            // Get Google drive service object
            this.driveService = new DriveService(new BaseClientService.Initializer { Authenticator = this.authenticator });

            // Used to get information about the authenticated user
            this.about = this.driveService.About.Get().Fetch();
        }

        /// <summary>
        /// Refreshes the Google API authorization
        /// </summary>
        /// <param name="authorizationData">The authorization data.</param>
        public void Refresh(AuthorizationData authorizationData)
        {
            // Cast the authorization data to a Google authorization object
            var googleAuthorizationData = authorizationData as GoogleAuthorizationData;

            // Ensure that the authorization data has been successfully cast into a Google authorization object
            if (googleAuthorizationData != null)
            {
                // Unlike Connect, a mismatched authorization type is ignored here rather than
                // rejected.
                this.state.RefreshToken = googleAuthorizationData.RefreshToken;
                this.nativeClient.RefreshToken(this.state);
            }
        }

        public void Initialize()
        {
        }

        public void Load(bool firstRun)
        {
        }

        public Stream GetDataItemContent(string uri)
        {
            var httpRequest = (HttpWebRequest)WebRequest.Create(new Uri(uri));
            // Adds the OAuth bearer header to a plain web request; requires Connect to have run
            // first, otherwise authenticator is null.
            this.authenticator.ApplyAuthenticationToRequest(httpRequest);

            var httpResponse = (HttpWebResponse)httpRequest.GetResponse();
            try
            {
                if (httpResponse.StatusCode == HttpStatusCode.OK)
                {
                    using (var responseStream = httpResponse.GetResponseStream())
                    {
                        // The whole body is copied into memory before the response is disposed, so
                        // the returned stream stays usable afterwards.
                        return GetReadableStreamToMemory(responseStream);
                    }
                }
            }
            finally
            {
                ((IDisposable)httpResponse).Dispose();
            }

            // Reached only for a success status other than 200; GetResponse throws for error
            // statuses instead of returning here.
            return null;
        }

        [CLSCompliant(false)]
        public IReadOnlyList<Permission> GetDataUserPermissions(string itemId)
        {
            var itemPermissions = this.driveService.Permissions.List(itemId).Fetch().Items;

            // The cast succeeds only if the returned item list implements IReadOnlyList, which
            // List does on this framework.
            return (IReadOnlyList<Permission>)itemPermissions;
        }

        public void InitializeLoggerObject(Logger logger)
        {
            this.tempLogObject = logger;
        }

        public void RemoveTemp()
        {
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns the Google authorization state or completes the authorization to be used for Google API calls
        /// </summary>
        /// <param name="client">The native application client</param>
        /// <param name="googleAuthorizationData">The Google authorization data that was set by the user</param>
        /// <returns>Authorization state</returns>
        private IAuthorizationState GetAuthorization(NativeApplicationClient client, GoogleAuthorizationData googleAuthorizationData)
        {
            // If we have no refresh token then we have not yet authenticated
            if (googleAuthorizationData.RefreshToken == null)
            {
                // Get the authorization state and process the user's authorization
                this.state = GetState();
                // First sign-in exchanges the user's authorization code for tokens. The refresh
                // token is copied back into the authorization data so later calls take the refresh
                // branch.
                this.state = client.ProcessUserAuthorization(googleAuthorizationData.AuthorizationCode, this.state);
                googleAuthorizationData.RefreshToken = this.state.RefreshToken;
            }

            // Request that the refresh token be used to facilitate authorization
            else
            {
                // Later sign-ins reuse the stored refresh token on the current state instead of
                // asking the user again.
                this.state.RefreshToken = googleAuthorizationData.RefreshToken;
                this.nativeClient.RefreshToken(this.state);
            }

            return this.state;
        }

        /// <summary>
        /// Gets the Google Authorization State
        /// </summary>
        /// <returns></returns>
        private static AuthorizationState GetState()
        {
            // The out-of-band callback makes the consent page show the code to the user rather
            // than redirect, matching the web-link authorization method.
            var state = new AuthorizationState(new[] { DriveService.Scopes.Drive.GetStringValue(), DriveService.Scopes.DriveAppdata.GetStringValue(), DriveService.Scopes.DriveFile.GetStringValue(), DriveService.Scopes.DriveMetadata.GetStringValue() }) { Callback = new Uri("urn:ietf:wg:oauth:2.0:oob") };
            return state;
        }

        /// <summary>
        /// Returns either all files or files listed by the Google Drive item status (e.g. Starred)
        /// </summary>
        /// <param name="googleDriveItemStatus"></param>
        /// <returns></returns>
        private IReadOnlyList<File> GetFilesByResourceType(GoogleDriveItemStatus googleDriveItemStatus)
        {
            var request = this.driveService.Files.List();
            // Folders are excluded from the query, so hierarchy below is built only from
            // file-to-file parent links.
            request.Q = "mimeType != 'application/vnd.google-apps.folder'";

            var users = new List<File>();
            do
            {
                try
                {
                    FileList currentPage = null;
                    bool retry = true;

                    // At most MaxRetryCount fetch attempts per page. If every attempt is rate
                    // limited, currentPage stays null and the loop over its items throws, which
                    // the outer catch passes on, so no partial list is taken as the whole.
                    for (int i = 0; i < MaxRetryCount && retry; i++)
                    {
                        retry = false;
                        try
                        {
                            currentPage = request.Fetch();
                        }
                        catch (GoogleApiRequestException e)
                        {
                            if (IsRateLimitExceeded(e))
                            {
                                retry = true;

                                // Exponential backoff with jitter: attempt i waits 2^i seconds
                                // plus 0 to 1000 ms, so attempt 0 waits 1.0 to 2.0 s and attempt 4
                                // waits 16.0 to 17.0 s. Random.Next(1001) has an exclusive upper
                                // bound, so the jitter tops out at 1000 ms.
                                var waitTime = (1 << i) * 1000 + new Random().Next(1001);
                                this.tempLogObject.Error("LocalToGoogleDriveMigration:GetFilesByResourceType: Submit Error: {0} Retry: {1}", i, waitTime);
                                Thread.Sleep(waitTime);
                            }
                            else
                            {
                                // Any error other than a rate limit leaves this retry loop at
                                // once; the outer catch clears the page token and passes it on.
                                throw;
                            }
                        }
                    }

                    foreach (var file in currentPage.Items)
                    {
                        switch (googleDriveItemStatus)
                        {
                            case GoogleDriveItemStatus.Owned:
                                {
                                    // Under the Owned status the filter keeps the files on which
                                    // the caller's role is the stored owner role name.
                                    if (file.UserPermission.Role == StringTable.ReadEmbeddedString(6245))
                                    {
                                        users.Add(file);
                                    }

                                    break;
                                }

                            case GoogleDriveItemStatus.Starred:
                                {
                                    // Starred is nullable; only an explicit true keeps the file.
                                    bool? isStarred = file.Labels.Starred;

                                    if (isStarred == true)
                                    {
                                        users.Add(file);
                                    }

                                    break;
                                }

                            default:
                                {
                                    users.Add(file);
                                    break;
                                }
                        }
                    }

                    // Set pagetoken to given page after file enumeration
                    request.PageToken = currentPage.NextPageToken;
                }
                catch (Exception)
                {
                    // In the event an exception was thrown while retrieving files, default page token
                    // to null; the listing fails rather than return only the pages read so far
                    request.PageToken = null;
                    throw;
                }
            }
            while (!string.IsNullOrEmpty(request.PageToken));

            return users;
        }

        /// <summary>
        /// Returns the files whose parent is not part of the given files
        /// </summary>
        /// <param name="files">The files to filter</param>
        /// <returns>The top level files</returns>
        private static IEnumerable<File> GetRootFiles(IReadOnlyList<File> files)
        {
            foreach (var file in files)
            {
                string parentId = file.Parents != null && file.Parents.Count > 0 ? file.Parents[0].Id : null;

                // A file counts as a root only when its first parent is absent from the fetched
                // set; files whose parent is a folder or was filtered out by status therefore
                // become roots. Only Parents[0] is checked, so additional parents are ignored.
                if (parentId != null && files.Count(item => item.Id == parentId) > 0)
                {
                    continue;
                }

                yield return file;
            }
        }

        /// <summary>
        /// Adds every descendant of parentItems to googleDriveItems depth first, matching children
        /// by their first parent only. A cycle of first-parent links would recurse without end.
        /// </summary>
        private void GetChildDataItems(IEnumerable<File> parentItems, IReadOnlyList<File> allItems, ICollection<GoogleDriveItem> googleDriveItems, int i = 1)
        {
            foreach (var parentItem in parentItems)
            {
                List<File> children =
                    allItems.Where(
                        item =>
                        {
                            if (item.Parents != null && item.Parents.Count > 0)
                            {
                                return item.Parents[0].Id == parentItem.Id;
                            }

                            return false;
                        }).ToList();

                foreach (var child in children)
                {
                    googleDriveItems.Add(new GoogleDriveItem(child, this.googleDriveSourceConfiguration, i));
                }

                // Every sibling passes the same next level down: with two roots, the children of
                // both recurse at level 2.
                this.GetChildDataItems(children, allItems, googleDriveItems, i + 1);
            }
        }

        private static MemoryStream GetReadableStreamToMemory(Stream responseStream)
        {
            var memoryStream = new MemoryStream();
            int iRead;
            var items = new byte[1024];
            do
            {
                iRead = responseStream.Read(items, 0, 1024);
                memoryStream.Write(items, 0, iRead);

                // Stops when the stream can no longer be read, as well as on a zero-length read,
                // which marks end of stream.
                if (!responseStream.CanRead)
                {
                    break;
                }
            }
            while (iRead > 0);

            // Rewinds so the caller reads the buffered content from the start.
            memoryStream.Seek(0, SeekOrigin.Begin);
            return memoryStream;
        }

        private static bool IsRateLimitExceeded(GoogleApiRequestException ex)
        {
            // Treated as transient: a 403 whose first error reason is a daily or per-user rate
            // limit, or a 502 recognised by its exact message text. The message comparison depends
            // on the framework's exact wording.
            if (ex.RequestError != null && ex.RequestError.Code == 403
                && ex.RequestError.Errors != null && ex.RequestError.Errors.Count > 0
                && !string.IsNullOrEmpty(ex.RequestError.Errors[0].Reason)
                && (ex.RequestError.Errors[0].Reason == "dailyLimitExceeded" ||
                    ex.RequestError.Errors[0].Reason == "userRateLimitExceeded")
                || ex.Message == "The remote server returned an error: (502) Bad Gateway.")
            {
                return true;
            }

            return false;
        }

        #endregion
    }
}
