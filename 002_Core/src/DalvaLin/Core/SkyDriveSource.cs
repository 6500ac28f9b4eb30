/*
 * A migration source reported as SkyDrive that holds only its configuration plus settable domain
 * and email values; connecting, refreshing, initializing, loading, logger setup, temp removal and
 * disposal all do nothing. Authorization is reported as internal, the URL cannot be read, the id
 * is null and the total size is a fixed maximum.
 */
using System;
using DalvaLin.Common;
using DalvaLin.Logging;

namespace DalvaLin.Core
{
    public partial class SkyDriveSource : IMigrationSource
    {
        readonly SkyDriveSourceConfiguration _configuration;
                      
        public SkyDriveSource(SkyDriveSourceConfiguration configuration)
        {
            // A null configuration is rejected at construction, so _configuration is never null
            // afterwards.
            if (configuration == null)
            {
                throw new ArgumentNullException(Resources.Resource.errorMessageInvalidCredentialsConfiguration);
            }

            _configuration = configuration;
        }

        #region Property AuthorizationMethod

        public AuthorizationMethod AuthorizationMethod { get { return AuthorizationMethod.Internal; } }

        #endregion

        #region Property AuthorizationUrl

        /// <summary>
        /// Throws NotSupportedException on every read, in line with the Internal authorization
        /// method above, which has no URL to offer.
        /// </summary>
        public string AuthorizationUrl { get { throw new NotSupportedException(); } }

        #endregion

        #region Property AuthorizationDomain

        private string _authorizationDomain;
        public string AuthorizationDomain { get { return _authorizationDomain; } set { _authorizationDomain = value; } }

        #endregion

        #region Property AuthorizationEmail

        private string _authorizationUserName;
        /// <summary>
        /// The email value is kept in a field named for a user name; getter and setter pass it
        /// through unchanged.
        /// </summary>
        public string AuthorizationEmail { get { return _authorizationUserName; } set { _authorizationUserName = value; } }

        #endregion

        #region Property Id

        public string Id
        {
            get { return null; }
        }

        #endregion

        #region Property TotalItemSize

        /// <summary>
        /// A constant long.MaxValue is returned rather than a measured total of item sizes.
        /// </summary>
        public long TotalItemSize { get { return long.MaxValue; } }

        #endregion

        #region Property SourceType

        /// <summary>
        /// Reported as SkyDrive.
        /// </summary>
        public MigrationSourceType SourceType { get { return MigrationSourceType.SkyDrive; } }

        #endregion

        #region Method Connect

        /// <summary>
        /// Authorization data passed here and to Refresh is ignored.
        /// </summary>
        public void Connect(AuthorizationData authorizationData) { }

        #endregion

        #region Method Refresh

        public void Refresh(AuthorizationData authorizationData){}

        #endregion

        #region Method Initialize

        public void Initialize() { }

        #endregion

        #region Method Load

        public void Load(bool firstRun){ }

        #endregion

        #region Method InitializeLoggerObject

        public void InitializeLoggerObject(Logger logger)
        {
        }

        #endregion

        #region Method RemoveTemp

        public void RemoveTemp()
        {
        }

        #endregion

        #region Disposable
        public void Dispose()
        {
        }
        #endregion
    }
}
