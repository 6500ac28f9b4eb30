/*
 * Shared enums and the data-access contract for migration jobs. The job enums name the sources,
 * destinations, statuses and authorization methods a job is set up with. The item enums choose how
 * Google Drive items are filtered, permissioned and exported, and their Description attributes
 * carry the literal strings, such as roles and MIME types, that go with each choice. IMigrationDao
 * is the per-job item store that a migration reads from and writes results back to, keyed by
 * ItemStatus from a sibling file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Runtime.Serialization;
using DalvaLin.Common;

namespace DalvaLin.Common
{
    #region Job Enums

    [DataContract]
    public enum MigrationSourceType
    {
        /// <summary>
        /// Description supplies the display text for each member, and EnumMember puts the member
        /// into the data contract so it is serialized by name.
        /// </summary>
        [Description("File System")]
        [EnumMember]
        FileSystem,

        [Description("Google Drive")]
        [EnumMember]
        GoogleDrive,

        /// <summary>
        /// Browsable(false) keeps this member out of property-grid listings, while it stays a valid
        /// enum value.
        /// </summary>
        [Description("SkyDrive")]
        [Browsable(false)]
        SkyDrive   
    }

    [DataContract]
	public enum MigrationDestinationType
	{
		[Description("Amazon S3")]
        [EnumMember]
		Amazon,
        
		[Description("Google Drive")]
        [EnumMember]
		GoogleDrive,

		[Description("Google Drive (distributed)")]
		[EnumMember]
		GoogleDriveSvcAccount,

        /// <summary>
        /// Like SkyDrive, this member is hidden from browsing, but unlike it, it stays in the data
        /// contract through EnumMember.
        /// </summary>
        [Description("Dropbox")]
        [Browsable(false)]
        [EnumMember]
		Dropbox
    }

    public enum JobTypes
    {
        Migration
    }

    [DataContract]
    public enum JobStatus
    {
        [EnumMember]
        NotStarted,
        [EnumMember]
        Stopped,
        [EnumMember]
        Preparing,
        [EnumMember]
        Running,
        [EnumMember]
        Failed,
        [EnumMember]
        Finished
    }

    [DataContract]
    public enum AuthorizationMethod
    {
        [EnumMember]
        None,
        [EnumMember]
        Internal,
        [EnumMember]
        Google,
        [EnumMember]
        Amazon,
        [EnumMember]
        Dropbox
    }

    public enum MigrationConcept
    {
        Level,
        User
    }

    #endregion


    #region Item Enums
    [DataContract]
    public enum GoogleDriveItemOwnerInDest
    {
        /// <summary>
        /// EnumMember Value sets the serialized text, such as "Can view", and Description holds a
        /// role string. "reader" and "writer" equal GooglePermissionRole.PERMISSION_ROLE_READER and
        /// PERMISSION_ROLE_WRITER, while "skip" has no counterpart there.
        /// </summary>
        [EnumMember(Value = "Can view")]
        [Description("reader")]
        CanView,
        [EnumMember(Value = "Can edit")]
        [Description("writer")]
        CanEdit,
        [EnumMember(Value = "No permission")]
        [Description("skip")]
        NoPermission
    }

    [DataContract]
    public enum GoogleDriveItemStatus
    {
        [EnumMember]
        [Description("All not trashed items.")]
        All,
        [EnumMember]
        [Description("Owned items.")]
        Owned,
        [EnumMember]
        [Description("Starred items.")]
        Starred
    }
    [DataContract]
    public enum GoogleDocExportFormat
    {
        /// <summary>
        /// Each Description is the MIME type used as the export target. MSWord is first, so it has
        /// value 0 and is what an unset field holds.
        /// </summary>
        [EnumMember]
        [Description("application/vnd.openxmlformats-officedocument.wordprocessingml.document")]
        MSWord,
        [EnumMember]
        [Description("application/pdf")]
        PDF,
        [EnumMember]
        [Description("text/html")]
        HTML,
        [EnumMember]
        [Description("text/plain")]
        PlainText,
        [EnumMember]
        [Description("application/rtf")]
        RichText,
        [EnumMember]
        [Description("application/vnd.oasis.opendocument.text")]
        OpenOffice
    }
    [DataContract]
    public enum GoogleSheetExportFormat
    {
        /// <summary>
        /// Values are explicit and not in declaration order, so MSExcel is 0 and an unset field
        /// defaults to MSExcel, not PDF.
        /// </summary>
        [EnumMember]
        [Description("application/pdf")]
        PDF = 1,
        [EnumMember]
        [Description("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet")]
        MSExcel = 0,
        [EnumMember]
        [Description("application/x-vnd.oasis.opendocument.spreadsheet")]
        OpenOffice = 2
    }
    [DataContract]
    public enum GooglePresentExportFormat
    {
        /// <summary>
        /// As with spreadsheets, MSPowerPoint is 0 and is the default, even though PDF is listed
        /// first.
        /// </summary>
        [EnumMember]
        [Description("application/pdf")]
        PDF = 1,
        [EnumMember]
        [Description("application/vnd.openxmlformats-officedocument.presentationml.presentation")]
        MSPowerPoint = 0
    }
    [DataContract]
    public enum GoogleDrawExportFormat
    {
        [EnumMember]
        [Description("image/png")]
        PNG,
        [EnumMember]
        [Description("image/jpeg")]
        JPEG,
        [EnumMember]
        [Description("application/pdf")]
        PDF,
        [EnumMember]
        [Description("image/svg+xml")]
        SVG
    }
    
    #endregion

    #region Interfaces
    /// <summary>
    /// Disposable, so whoever owns an instance must dispose it. Item ids are longs: CreateDataItem
    /// returns one, and the per-item methods take one.
    /// </summary>
    public interface IMigrationDao : IDisposable
    {
        void StartTransaction();
        void Commit();
        void Rollback();

        void Reset();
        int Reprocess();

        long CreateDataItem(DataItem item);
        /// <summary>
        /// Only one key/value rule is passed per call, so an item with several rules needs one call
        /// for each.
        /// </summary>
        void SaveItemPermissions(long itemId, string itemOwner, KeyValuePair<string, string> itemSecurityRule);

        int GetTotalItems();
        long GetTotalItemsSize();
        /// <summary>
        /// The status-filtered queries take ItemStatus, which is New, Success or Failed.
        /// </summary>
        long GetItemsSizeByStatus(ItemStatus status);
        long GetItemsReaminSize();
        long GetElapsedTimeByStatus(ItemStatus status);
        int GetTotalItemsByStatus(ItemStatus status);
        int GetProcessedItems();
        IEnumerable<T> EnumerateNextLevel<T>(bool distributed, string owner = null);
        IEnumerable<string> GetUniqueOwners();
        void UpdateItem(ItemMigrationResult result);
        long GetItemRetryCount(long id);
        long AddRetryCount(long id);
        void UpdateItemContentValues(long id, long size, string checksum);
        DataTable GetErrorDetailReport();
        DataTable GetMigrationIntegrityReport();
    }
    #endregion
}
