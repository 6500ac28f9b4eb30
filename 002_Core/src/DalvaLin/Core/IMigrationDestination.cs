/*
 * Defines what a migration target must offer: authorization details, connecting and refreshing
 * with authorization data, setup and loading, and taking items one at a time through AddItem,
 * which receives a result object and a cancellation token. It also reports free space and whether
 * it is distributed, and is disposable.
 */
using System;
using System.Threading;
using DalvaLin.Common;
using DalvaLin.Logging;

namespace DalvaLin.Core
{
    public interface IMigrationDestination : IDisposable
    {
        void AddItem(DataItem item, ItemMigrationResult result, CancellationToken token);
    
        void Connect(AuthorizationData authorizationData);

        void Refresh(AuthorizationData authorizationData);

        void Initialize();        

        void InitializeLoggerObject(Logger logger);
        
        void Load(bool firstRun);

        string ComposeDestMimeType(DataItem item);
        
        #region Property AuthorizationMethod
        
        AuthorizationMethod AuthorizationMethod { get; }
        
        #endregion

        #region Property IsDistributed

        bool IsDistributed { get; }

        #endregion

        #region Property AuthorizationUrl

        string AuthorizationUrl { get; }

        #endregion

        #region Property AuthorizationDomain

        /// <summary>
        /// Unlike the other properties, domain and email can be written as well as read.
        /// </summary>
        string AuthorizationDomain { get; set; }

        #endregion

        #region Property AuthorizationEmail

        string AuthorizationEmail { get; set; }

        #endregion

        #region Property AvailableSpace

        long AvailableSpace { get; }

        #endregion
    }
}
