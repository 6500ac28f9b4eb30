/*
 * Defines what a migration source must offer: authorization details, connecting and refreshing
 * with authorization data, setup and loading, and enumeration of its data items, whose content is
 * read as a stream by uri. It also reports an id, a total item size and its source type, and can
 * remove temporary data and be disposed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DalvaLin.Common;
using DalvaLin.Logging;

namespace DalvaLin.Core
{
    public interface IMigrationSource: IDisposable
    {
        #region Property AuthorizationMethod

        AuthorizationMethod AuthorizationMethod { get; }

        #endregion		

        #region Property AuthorizationUrl

        string AuthorizationUrl { get; }

        #endregion

        #region Property AuthorizationDomain

        string AuthorizationDomain { get; set; }

        #endregion

        #region Property AuthorizationEmail

        string AuthorizationEmail { get; set; }

        #endregion

        #region Property Id

        string Id { get; }

        #endregion

        #region Property TotalItemSize

        long TotalItemSize { get; }

        #endregion

        #region Property SourceType

        MigrationSourceType SourceType { get; }

        #endregion

        #region Method EnumerateItems

        /// <summary>
        /// The flag selects distributed enumeration; what that means is left to each
        /// implementation.
        /// </summary>
        IEnumerable<DataItem> EnumerateItems(bool distributed);

        #endregion

        void Connect(AuthorizationData authorizationData);

        void Refresh(AuthorizationData authorizationData);

        void Initialize();

        void Load(bool firstRun);	
       
        Stream GetDataItemContent(string uri );                                 
        
        void InitializeLoggerObject(Logger logger);
        
        void RemoveTemp();
    }
}
