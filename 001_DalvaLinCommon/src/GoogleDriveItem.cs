/*
 * Maps a Google Drive API v2 file onto the common item model and stores it together with its
 * single user permission. The mapping constructor fills the base properties from the file. It
 * treats the folder MIME type as a directory and keeps the first parent and the first owner, or an
 * empty string when there are none. For the URI it uses the download URL, else the id for folders,
 * else an export link chosen by the source configuration's format for each Google document type.
 * The copy constructor copies the mapped properties but not the configuration or the parent flag.
 * The checksum is the MD5 value Drive reported.
 */
using System;
using System.Collections.Generic;
using DalvaLin.Utils;
using Google.Apis.Drive.v2;
using Google.Apis.Drive.v2.Data;

namespace DalvaLin.Common
{
    [CLSCompliant(false)]
    public class GoogleDriveItem : DataItem
    {
        private readonly bool _hasNoParents;
        private readonly GoogleDriveSourceConfiguration _configuration;

        public GoogleDriveItem() { }

        /// <summary>
        /// Copy Constructor
        /// </summary>
        public GoogleDriveItem(GoogleDriveItem dataItem)
        {
            Level = dataItem.Level;
            Name = dataItem.Name;
            SrcThirdPartyId = dataItem.SrcThirdPartyId;
            MimeType = dataItem.MimeType;
            Description = dataItem.Description;
            ChecksumLocal = dataItem.ChecksumLocal;
            LastModified = dataItem.LastModified;
            URI = dataItem.URI;
            UserPermission = dataItem.UserPermission;
            Size = dataItem.Size;
            IsDirectory = dataItem.IsDirectory;
            ParentId = dataItem.ParentId;
            Owner = dataItem.Owner;
        }

        public GoogleDriveItem(Google.Apis.Drive.v2.Data.File googleFile, GoogleDriveSourceConfiguration configuration, int level = 0)
        {
            _configuration = configuration;
            Level = level;
            Name = googleFile.Title;
            SrcThirdPartyId = googleFile.Id;
            MimeType = googleFile.MimeType;
            Description = googleFile.Description;
            ChecksumLocal = googleFile.Md5Checksum;
            LastModified = googleFile.ModifiedDate;
            URI = GetFileUriByMimeType(googleFile);
            UserPermission = googleFile.UserPermission;
            // A null FileSize converts to 0.
            Size = Convert.ToInt64(googleFile.FileSize);
            IsDirectory = googleFile.MimeType == "application/vnd.google-apps.folder";
            _hasNoParents = googleFile.Parents == null || googleFile.Parents.Count == 0;
            // With no parents the parent id is an empty string; with several, only the first is
            // kept.
            ParentId = _hasNoParents ? String.Empty : googleFile.Parents[0].Id;
            Owner = googleFile.Owners != null && googleFile.Owners.Count > 0 ? googleFile.Owners[0].DisplayName : String.Empty;
        }

        public override bool IsGoogleDoc
        {
            get
            {
                // Documents, presentations, sheets, drawings and forms count as Google documents;
                // every other MIME type does not.
                switch (MimeType)
                {
                    case "application/vnd.google-apps.document":
                    case GoogleConstants.GOOGLE_PRESENT_MIME_TYPE:
                    case GoogleConstants.GOOGLE_SHEET_MIME_TYPE:
                    case GoogleConstants.GOOGLE_DRAW_MIME_TYPE:
                    case GoogleConstants.GOOGLE_FORM_MIME_TYPE:
                        return true;
                    default:
                        return false;
                }
            }
        }

        public Permission UserPermission { get; set; }


        public override string GetDataItemChecksum()
        {
            return ChecksumLocal;
        }


        public override void StoreDataItem(IMigrationDao dao)
        {
            var itemId = dao.CreateDataItem(this);
            StoreGoogleDriveObjectPremission(itemId, dao);
        }

        private void StoreGoogleDriveObjectPremission(long itemId, IMigrationDao dao)
        {
            // UserPermission must be set before storing, since its Id and Role are read directly;
            // it is paired with the item's owner name.
            dao.SaveItemPermissions(itemId, Owner, new KeyValuePair<string, string>(UserPermission.Id, UserPermission.Role));
        }

        /// <summary>
        /// Example: a Google sheet with no download URL resolves to the export link for the
        /// configured sheet format, while a type not listed below takes the PDF link.
        /// </summary>
        private string GetFileUriByMimeType(Google.Apis.Drive.v2.Data.File googleFile)
        {
            if (!String.IsNullOrEmpty(googleFile.DownloadUrl))
                return googleFile.DownloadUrl;

            if (googleFile.MimeType == "application/vnd.google-apps.folder")
                return googleFile.Id;

            if (googleFile.ExportLinks == null)
                return String.Empty;

            try
            {
                switch (googleFile.MimeType)
                {
                    case GoogleConstants.GOOGLE_DOC_MIME_TYPE:
                    case GoogleConstants.GOOGLE_FORM_MIME_TYPE:
                        // Indexing a key the dictionary lacks throws, and the catch then falls
                        // back to the PDF link.
                        return googleFile.ExportLinks[_configuration.DocExportFormat.GetDescription()];
                    case GoogleConstants.GOOGLE_PRESENT_MIME_TYPE:
                        return googleFile.ExportLinks[_configuration.PresentExportFormat.GetDescription()];
                    case GoogleConstants.GOOGLE_SHEET_MIME_TYPE:
                        return googleFile.ExportLinks[_configuration.SheetExportFormat.GetDescription()];
                    case GoogleConstants.GOOGLE_DRAW_MIME_TYPE:
                        return googleFile.ExportLinks[_configuration.DrawExportFormat.GetDescription()];
                    default:
                        return googleFile.ExportLinks["application/pdf"];
                }

            }
            catch
            {
                // Neither the chosen format nor PDF: the item has no export link.
                string pdfLink;
                return googleFile.ExportLinks.TryGetValue("application/pdf", out pdfLink) ? pdfLink : String.Empty;
            }
        }
    }
}
