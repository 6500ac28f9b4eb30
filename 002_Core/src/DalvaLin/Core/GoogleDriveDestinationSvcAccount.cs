#region

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.AccessControl;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Google;
using Google.Apis.Authentication;
using Google.Apis.Authentication.OAuth2;
using Google.Apis.Authentication.OAuth2.DotNetOpenAuth;
using Google.Apis.Drive.v2;
using Google.Apis.Drive.v2.Data;
using Google.Apis.Util;
using DalvaLin.Common;
using DalvaLin.ConvertPermission;
using DalvaLin.Licenses;
using DalvaLin.Logging;
using DalvaLin.Utils;

#endregion

namespace DalvaLin.Core
{
	public class GoogleDriveDestinationSvcAccount : IMigrationDestination, IDisposable
	{
		#region Private Fields

		/// <summary>
		///     Client Service Accout Id
		/// </summary>
		private const string ClientServiceAccountId =
			"YOUR_SERVICE_ACCOUNT_ID@developer.gserviceaccount.com";

		/// <summary>
		///     Service Account Private Key
		/// </summary>
		private const string ServiceAccountPrivateKey = "YOUR_SERVICE_ACCOUNT_KEY-privatekey.p12";

		/// <summary>
		///     Max item size allowed on Google Drive
		/// </summary>
		private const long MaxAllowedItemSize = 10L << 10 << 10 << 10;

		/// <summary>
		///     Google OAuth Secret
		/// </summary>
		private const string Secret = "notasecret";

		/// <summary>
		///     Root folder name format
		/// </summary>
		private const string RootFolderNameFormat = "yyyy-MM-dd_HH-mm-ss";

		private Logger _logger;

		private readonly GoogleDriveSvcAccountDestinationConfiguration _configuration;
		private readonly IMigrationSource _migrationSource;
		private IReadOnlyDictionary<string, string> _userEmailMapping;

		private string _authorizationDomain;

		private string _authorizationEmail;

		private Dictionary<string, DriveSession> _userAppropriators = new Dictionary<string, DriveSession>( StringComparer.OrdinalIgnoreCase );

		public GoogleDriveDestinationSvcAccount( JobConfiguration configuration, IMigrationSource migrationSource )
		{
			if( configuration == null ) throw new ArgumentNullException( "configuration" );

			_migrationSource = migrationSource;
			_configuration = configuration.DestinationConfiguration as GoogleDriveSvcAccountDestinationConfiguration;
		}

		#endregion

		#region IMigrationDestinationInterface

		/// <summary>
		///     Adds item to destination
		/// </summary>
		/// <param name="item">item being added</param>
		/// <param name="result">Result of successful/failed adding of item</param>
		/// <param name="token">Cancelation token</param>
		public void AddItem( DataItem item, ItemMigrationResult result, CancellationToken token )
		{
			if( item == null )
			{
				throw new InvalidCastException();
			}
			if( result == null )
			{
				throw new NullReferenceException();
			}

			//get user to appropriate
			string userEmail;
			// Requires Load to have run first; the mapping is null until then. A missing owner
			// leaves userEmail null rather than throwing.
			_userEmailMapping.TryGetValue( item.Owner, out userEmail );

			//check whether item belongs to a valid user
			if( string.IsNullOrEmpty(userEmail) && string.IsNullOrEmpty(_configuration.DefaultUser) )
				throw new KeyNotFoundException( string.Format( "Item {0} ownership could not be found to be mapped to any destination user", item.Owner ) );

			//if user is not mapped, use the default user if any
			if( string.IsNullOrEmpty(userEmail) )
			{
				if( !string.IsNullOrEmpty(_configuration.DefaultUser) )
				{
					userEmail = _configuration.DefaultUser;
					_logger.Info( string.Format( "Item {0} ownership could not be found to be mapped to any destination user. Using the default user '{1}'", item.Owner, userEmail ) );
				}
			}

			// Throws KeyNotFoundException if the resolved email has no session, e.g. when Load has
			// not run or the default user was added to the configuration after Load.
			var userAppropriator = _userAppropriators[userEmail];

			if( !item.IsDirectory )
			{
				if( item.Size > MaxAllowedItemSize )
					throw new ApplicationException( "File size is too big for Google Drive" );
			}

			var file = new Google.Apis.Drive.v2.Data.File
				{
					Title = item.Name,
					OriginalFilename = item.Name,
					MimeType = ComposeDestMimeType( item ),
					Description = item.Description,
					ModifiedDate = _configuration.PreserveModificationDate ? item.LastModified : DateUtils.RFC3339DateTime( DateTime.Now )
				};

			/*if root is specified as parent
			 * then take the value from root folder
			 * */
			if( item.Level == 0 )
			{
				// Top-level items are reparented under the per-user root folder created at load
				// time; when no root was created, the item's own parent id, if any, is kept.
				if( !string.IsNullOrEmpty( userAppropriator.RootId ) )
				{
					item.ThirdPartyParentId = userAppropriator.RootId;
				}
			}

			if( !string.IsNullOrEmpty( item.ThirdPartyParentId ) )
			{
				file.Parents = new List<ParentReference> { new ParentReference { Id = item.ThirdPartyParentId } };
			}

			var shouldRetry = true;
			// At most five attempts; each success path breaks, and a non-retryable error rethrows,
			// so the loop only repeats after a rate-limit error. The fifth failed attempt
			// rethrows its error.
			for( var i = 0; i < 5 && shouldRetry != false; i++ )
			{
				shouldRetry = false;
				try
				{
					if( item.IsDirectory )
					{
						result.DestThirdPartyId = userAppropriator.Service.Files.Insert( file ).Fetch().Id;
						if( string.IsNullOrEmpty( result.DestThirdPartyId ) ) throw new WebException();

						SetItemPermissions(userAppropriator, item, result.DestThirdPartyId);

						break;
					}
					if( _migrationSource.SourceType == MigrationSourceType.GoogleDrive )
					{
						result.DestThirdPartyId = userAppropriator.Service.Files.Copy( file, item.SrcThirdPartyId ).Fetch().Id;

						if( string.IsNullOrEmpty( result.DestThirdPartyId ) )
							throw new WebException();

						SetItemPermissions(userAppropriator, item, result.DestThirdPartyId);

						break;
					}

					using( var stream = _migrationSource.GetDataItemContent( item.URI ) )
					{
						var request = userAppropriator.Service.Files.Insert( file, stream, file.MimeType );
						// The request's Convert is always set here, so reading its Value below
						// cannot hit a null.
						request.Convert = item.IsGoogleDoc || _configuration.Convert;

						// Set QuotaUser to "machineIdHash:threadId"
						request.QuotaUser = string.Format( "{0}:{1}", MD5Hasher.ComputeHashString( License.GetMachineId() ), Thread.CurrentThread.ManagedThreadId );

						request.Upload( token );

						result.DestThirdPartyId = request.ResponseBody.Id;
						result.Checksum = request.ResponseBody.Md5Checksum;
						if( string.IsNullOrEmpty( result.DestThirdPartyId ) )
							throw new WebException();

						// Checksums are compared only for unconverted uploads, since a converted
						// document is stored in a different format and its checksum cannot match
						// the local one.
						if( !request.Convert.Value )
						{
							if( string.Compare( result.Checksum, item.ChecksumLocal, StringComparison.OrdinalIgnoreCase ) != 0 )
								throw new WebException( string.Format( "Calculated checksums doesn't match: Google:{0} Local:{1}", request.ResponseBody.Md5Checksum, item.ChecksumLocal ) );
						}

						SetItemPermissions(userAppropriator, item, result.DestThirdPartyId);
					}
				}
				catch( GoogleApiRequestException e )
				{
					if( IsRetryAllowedStatus( e ) && i < 4 )
					{
						shouldRetry = true;
						// Backoff doubles per attempt plus up to 1000 ms of jitter: attempt 0
						// waits 1000 to 2000 ms, attempt 3 waits 8000 to 9000 ms.
						var stime = ( 1 << i ) * 1000 + new Random().Next( 1001 );
						_logger.Error( "Retrying because error occured in GoogleDrive request. i => {0}; stime => {1}", i, stime );
						Thread.Sleep( stime );
					}
					else
					{
						throw;
					}
				}
			}
		}

		/// <summary>
		///     Connect gets when authorization mehtod of the migration destination is FromBrowser
		/// </summary>
		/// <param name="authorizationData">AuthorizationData</param>
		public void Connect( AuthorizationData authorizationData )
		{
		}

		public void Initialize()
		{
		}

		/// <summary>
		///     Loads migration destination
		/// </summary>
		/// <param name="firstRun" />
		public void Load( bool firstRun )
		{
			_userEmailMapping = FileSystem.GetUserEmailMapping(_configuration.UserEmailMappingFileName, false);

			_userAppropriators.Clear();
			// Several source owners can map to one email; Distinct keeps a single session per
			// destination user, since Add would throw on a duplicate key.
			foreach (var value in _userEmailMapping.Values.Distinct())
			{
				_userAppropriators.Add(value, GetServiceCredentials(value, firstRun));
			}

			//if default user has mapping and was not present in
			//the distinct list
			var defaultUser = _configuration.DefaultUser;
			// The default user gets a session only when no mapped owner already produced one for
			// the same email (case-insensitive, per the dictionary comparer).
			if( !string.IsNullOrEmpty(defaultUser) && !_userAppropriators.ContainsKey(defaultUser) )
			{
				_userAppropriators.Add(defaultUser, GetServiceCredentials(defaultUser, firstRun));
			}
		}

		public void Refresh( AuthorizationData authorizationData )
		{
			// Fetches fresh tokens for every session; the authorization data argument is not used
			// because the sessions authenticate with the service-account key.
			foreach( var userSvc in _userAppropriators.Values )
			{
				AssertionFlowClient.GetState( userSvc.Client );
			}
		}

		public void InitializeLoggerObject( Logger logger )
		{
			_logger = logger;
		}
		#endregion

		#region Private methods

		/// <summary>
		///     this method converts file extensions to appropriate mime types
		///     this is used when file's mime type cannot be retrieved
		///     from metadata
		/// </summary>
		/// <param name="item">Item whose mime type to be retrived</param>
		/// <returns>mait type of the item for gooogle</returns>
		public string ComposeDestMimeType( DataItem item )
		{
			if( item.IsDirectory )
				return GoogleConstants.GOOGLE_FOLDER_MIME_TYPE;
			if( string.IsNullOrEmpty( item.MimeType ) )
				return GoogleConstants.GOOGLE_DEFAULT_MIME_TYPE;
			if( item.IsGoogleDoc )
			{
				var indexOfSeperator = item.URI.IndexOf( GoogleDriveSource.GoogleDocDefaultExtension, StringComparison.OrdinalIgnoreCase );
				// For native documents the target type comes from the extension that follows the
				// separator in the URI; the +1 skips one more character after the separator. An
				// unknown extension keeps the item's own type.
				return indexOfSeperator == -1 ? item.MimeType : FileSystem.GetMimeTypeByExtension( item.URI.Substring( indexOfSeperator + GoogleDriveSource.GoogleDocDefaultExtension.Length + 1 ) ) ?? item.MimeType;
			}
			return item.MimeType;
		}
		#endregion

		#region Disposable implemention

		/// <summary>
		///     Dispose
		/// </summary>
		public void Dispose()
		{
			if( _userAppropriators != null )
			{
				_userAppropriators.Clear();
				_userAppropriators = null;
			}
		}

		#endregion

		#region Properties
		/// <summary>
		///     Refer to AuthorizationMethod
		/// </summary>
		public AuthorizationMethod AuthorizationMethod
		{
			get
			{
				return AuthorizationMethod.Internal;
			}
		}

		/// <summary>
		///     Not needed since the authorization is taking place using the JSON document
		/// </summary>
		public string AuthorizationUrl
		{
			get { return null; }
		}

		/// <summary>
		///     Gets or Sets the current authorization domain for GoogleDrive Account.
		/// </summary>
		public string AuthorizationDomain
		{
			get { return _authorizationDomain; }
			set { _authorizationDomain = value; }
		}

		/// <summary>
		///     Gets or Sets the email added
		/// </summary>
		public string AuthorizationEmail
		{
			get { return _authorizationEmail; }
			set { _authorizationEmail = value; }
		}

		public long AvailableSpace
		{
			get { return Int64.MaxValue; }
		}

		public bool IsDistributed
		{
			get { return true; }
		}

		#endregion

		#region private methods
		/// <summary>
		/// Builds an impersonating session for one user; when checkForRootFolder is set it also
		/// creates that user's root folder and stores its id in RootId.
		/// </summary>
		private DriveSession GetServiceCredentials( string userToImpersonate, bool checkForRootFolder )
		{
			//------------------------- Obtain certificate -------------------------
			var certificate = new X509Certificate2(
								ServiceAccountPrivateKey,
								Secret,
								X509KeyStorageFlags.Exportable );
			//------------------------- Obtain certificate -------------------------
			var credential = new AssertionFlowClient( GoogleAuthenticationServer.Description, certificate ) {
				ServiceAccountId = ClientServiceAccountId,
				Scope = DriveService.Scopes.Drive.GetStringValue(),
				ServiceAccountUser = userToImpersonate
			};

			var userSvc = new DriveSession
			{
				Service = new DriveService( new Google.Apis.Services.BaseClientService.Initializer {
					Authenticator = new OAuth2Authenticator<AssertionFlowClient>( credential, AssertionFlowClient.GetState )
				} ),
				Client = credential
			};

			if( !checkForRootFolder ) return userSvc;

			try
			{
				// A probe call: if the impersonated user cannot be authorized, the session is
				// returned without a root folder and items at level 0 fall back to their own
				// parent id.
				userSvc.Service.About.Get().Fetch();
			}
			catch( ProtocolException )
			{
				return userSvc;
			}

			// The root folder name is generated once and written back to the configuration, so
			// every user loaded afterwards gets a folder with the same name.
			if( string.IsNullOrEmpty( _configuration.DestinationRootFolder ) )
			{
				_configuration.DestinationRootFolder = string.Format( "{0}_{1}", GoogleConstants.ROOT_FOLDER_NAME, DateTime.Now.ToString( RootFolderNameFormat ) );
			}

			var dirMetadata = new Google.Apis.Drive.v2.Data.File
			{
				Title = _configuration.DestinationRootFolder,
				Description = GoogleConstants.ROOT_FOLDER_DESCRIPTION,
				OriginalFilename = _configuration.DestinationRootFolder,
				MimeType = GoogleConstants.GOOGLE_FOLDER_MIME_TYPE
			};

			userSvc.RootId = userSvc.Service.Files.Insert( dirMetadata ).Fetch().Id;

			if( string.IsNullOrEmpty( userSvc.RootId ) )
			{
				throw new WebException();
			}

			return userSvc;
		}

		private void SetItemPermissions( DriveSession svcAppropriator, DataItem di, string itemId )
		{
			// Permissions are translated through the user mapping, so without a mapping nothing is
			// carried over.
			if( _userEmailMapping == null || _userEmailMapping.Count == 0 )
			{
				return;
			}

			// Only file-system sources expose access rights to convert; other sources skip this
			// step.
			if( _migrationSource.SourceType == MigrationSourceType.FileSystem )
			{
				try
				{
					var s = _migrationSource as FileSystemSource;
					var dict = s.GetDataUserPermissions( di.URI );

					foreach( var perm in dict )
					{
						try
						{
							setItemPermission( svcAppropriator, DalvaLin.ConvertPermission.ConvertPermission.CotvertToGoogle( perm, _userEmailMapping ), itemId );
						}
						catch( KeyNotFoundException ex )
						{
							_logger.Warn( ex.Message );
						}
					}
				}
				catch( Exception ex )
				{
					_logger.Warn( ex.Message );
				}
			}
		}

		private void setItemPermission( DriveSession svcAppropriator, Google.Apis.Drive.v2.Data.Permission permission, string itemId )
		{
			//Item owner already has default permission over his item
			if( permission.Value == svcAppropriator.Client.ServiceAccountUser )
			{
				return;
			}

			try
			{
				var request = svcAppropriator.Service.Permissions.Insert( permission, itemId );

				request.SendNotificationEmails = _configuration.EmailNotification;
				request.Fetch();
			}
			catch( Exception ex )
			{
				_logger.Warn( "Could not set permission for user {0} on item {1}, error: {2}", permission.Value, itemId, ex.Message );
			}
		}

		/// <summary>
		///     This method defines the types of web request errors that we can
		///     retry. We will consider "Quota Exceeded" and "Rate Limit Exceeded"
		///     types.
		/// </summary>
		/// <param name="ex"></param>
		/// <returns></returns>
		private static bool IsRetryAllowedStatus( GoogleApiRequestException ex )
		{
			// Only 403 responses whose first reason is a rate limit are retried, plus a response
			// body that failed to parse as JSON.
			if( ( ex.RequestError != null && ( ex.RequestError.Code == 403 && ex.RequestError.Errors != null && ( ex.RequestError.Errors.Count > 0 && !string.IsNullOrEmpty( ex.RequestError.Errors[0].Reason ) && ( ex.RequestError.Errors[0].Reason == "userRateLimitExceeded" || ex.RequestError.Errors[0].Reason == "rateLimitExceeded" ) ) ) ) || ex.Message == "JSON parsing error" )
			{
				return true;
			}
			return false;
		}
		#endregion

		/// <summary>
		/// A struct, so copies taken from the dictionary do not share changes; RootId is set before
		/// the session is stored.
		/// </summary>
		private struct DriveSession
		{
			public DriveService Service { get; set; }
			public AssertionFlowClient Client { get; set; }
			public string RootId { get; set; }
		}
	}
}
