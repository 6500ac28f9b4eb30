/*
 * Describes a migration target in Google Drive reached through a service account, as a
 * serializable settings object whose browsable properties can be edited in a property grid. Fields
 * carry the defaults. Two setters check their input: the chunk size has an upper limit and the
 * mapping file must exist. The other setters store values as given. Replace copies settings from
 * another configuration of the same type through the setters, then takes the authorization data
 * from whatever configuration it is given. Reset clears only the root folder, and ToString builds
 * a short text summary.
 */
namespace DalvaLin.Common
{
    using Microsoft.Win32;
    using System;
    using System.ComponentModel;
    using System.Drawing.Design;
    using System.IO;
    using System.Runtime.Serialization;
    using System.Security.Cryptography;
    using System.Text;
    using System.Windows.Forms.Design;
    using DalvaLin.Logging;

    [DataContract]
    public class GoogleDriveSvcAccountDestinationConfiguration : DestinationConfiguration
    {
        /// <summary>
        /// Stays null until it is assigned or copied in by Replace.
        /// </summary>
        private AuthorizationData _authorizationData;
        private bool _convert;
        private string _destinationRootFolderId;
        private bool _emailNotification;
        private string _DefaultUser;
        /// <summary>
        /// The default of 262144 is 256 × 1024, a quarter of the 1048576 upper limit that the
        /// setter enforces.
        /// </summary>
        private int _ChunkSize = 262144;
        /// <summary>
        /// These default to empty strings, so an unset folder or mapping file reads as empty rather
        /// than null.
        /// </summary>
        private string _DestinationRootFolder = string.Empty;
        private string _UserEmailMappingFileName = string.Empty;
        private bool _PreserveModificationDate = true;

        public GoogleDriveSvcAccountDestinationConfiguration()
        {

        }

        /// <summary>
        /// Specifies the type of the migration destination.
        /// </summary>
        [DataMember]
        [ReadOnly(true)]
        public override MigrationDestinationType DestinationType
        {
            // Always GoogleDriveSvcAccount; the setter ignores assignments, including the one made
            // in Replace.
            get { return MigrationDestinationType.GoogleDriveSvcAccount; }
            set { }
        }

        /// <summary>
        /// Browsable(false) keeps the value out of the property grid, while DataMember still
        /// serializes it.
        /// </summary>
        [DataMember]
        [Browsable(false)]
        public override AuthorizationData AuthorizationData
        {
            get
            {
                return _authorizationData;
            }
            set
            {
                _authorizationData = value;
            }
        }

        [DataMember]
        [Browsable(false)]
        public override MigrationConcept MigrationConcept
        {
            // Always User, whatever is assigned.
            get { return MigrationConcept.User; }
            set { }
        }

        [DataMember]
        [Browsable(false)]
        [DisplayName("Chunk Size")]
        [Description("Google drive file upload chunk size.")]
        public int ChunkSize
        {
            get
            {
                return _ChunkSize;
            }
            set
            {
                // Only values above 1048576 are refused. For example, 1048576 is accepted, while
                // 1048577 throws and leaves the previous size in place.
                if (value > 1024 * 1024) { throw new IndexOutOfRangeException("Max 1 MB chunks allowed."); }
                _ChunkSize = value;
            }
        }

        [ReadOnly(false)]
        [DataMember]
        [DisplayName("Destination Root Folder")]
        [Description("Create a folder in Google Drive to migrate the source to. \r\n\r\nNote: source folder structure will be replicated.")]
        public string DestinationRootFolder
        {
            get { return _DestinationRootFolder; }
            set { _DestinationRootFolder = value; }
        }

        [DataMember]
        [ReadOnly(false)]
        [DisplayName("Convert")]
        [Description("Convert files to the corresponding Google Docs format.")]
        public bool Convert
        {
            get
            {
                return _convert;
            }

            set
            {
                _convert = value;
            }
        }

        /// <summary>
        /// Hidden from the property grid and stored as given; Replace copies it along with the
        /// folder name.
        /// </summary>
        [DataMember]
        [Description("Destination Root Folder ID")]
        [Browsable(false)]
        public string DestinationRootFolderId
        {
            get
            {
                return _destinationRootFolderId;
            }

            set
            {
                _destinationRootFolderId = value;
            }
        }

        [DataMember]
        [DisplayName("Email Notification")]
        [Description("Notify user via email about shared items.")]
        public bool EmailNotification
        {
            get
            {
                return _emailNotification;
            }

            set
            {
                _emailNotification = value;
            }
        }

        /// <summary>
        /// Stored without any check of the email format; ToString shows it only when it is not
        /// empty.
        /// </summary>
        [DataMember]
        [ReadOnly(false)]
        [DisplayName("Default User")]
        [Description("Provide a valid Email address. If the owner of a file is not found in the mapping CSV, the file will go to the default owner.")]
        public string DefaultUser
        {
            get
            {
                return _DefaultUser;
            }

            set
            {
                _DefaultUser = value;
            }
        }

        [DataMember]
        [ReadOnly(false)]
        [Category("Misc")]
        [DisplayName("Preserve Modification Date")]
        [Description("If True, the 'Modified' date of the source will be preserved at the destination.")]
        public bool PreserveModificationDate
        {
            get
            {
                return _PreserveModificationDate;
            }

            set
            {
                _PreserveModificationDate = value;
            }
        }

        [DataMember]
        [ReadOnly(false)]
        [DisplayName("Mapping File")]
        [Description("CSV mapping file. CSV format for File System Source: computer-name/user-name, email addres.")]
        [Editor(typeof(FileNameEditor), typeof(UITypeEditor))]
        public string UserEmailMappingFileName
        {
            get
            {
                return _UserEmailMappingFileName;
            }

            set
            {
                // No file (the default) is taken, and gives an empty mapping; a named file must
                // exist on this machine at that moment.
                if (!string.IsNullOrEmpty(value) && !File.Exists(value))
                {
                    throw new FileNotFoundException("Please select an existing file.");
                }

                _UserEmailMappingFileName = value;
            }
        }

        public override void Replace(DestinationConfiguration destinationConfiguration)
        {
            // The pattern match binds the typed variable only when the argument is another service
            // account configuration. Otherwise the block is skipped and only the authorization
            // data is copied.
            if (destinationConfiguration is GoogleDriveSvcAccountDestinationConfiguration destinationConfigurationReplace)
            {
                // Copying is done through the setters in this order. If the source chunk size is
                // too large, an exception stops the copy before anything is overwritten. The
                // mapping file name is taken as it is, whether or not the file is here.
                ChunkSize = destinationConfigurationReplace.ChunkSize;
                _UserEmailMappingFileName = destinationConfigurationReplace.UserEmailMappingFileName;
                DestinationRootFolder = destinationConfigurationReplace.DestinationRootFolder;
                DestinationRootFolderId = destinationConfigurationReplace.DestinationRootFolderId;
                Convert = destinationConfigurationReplace.Convert;
                // The setters of DestinationType and MigrationConcept ignore their value, so these
                // two assignments leave both properties unchanged.
                DestinationType = destinationConfigurationReplace.DestinationType;
                EmailNotification = destinationConfigurationReplace.EmailNotification;
                DefaultUser = destinationConfigurationReplace.DefaultUser;
                MigrationConcept = destinationConfigurationReplace.MigrationConcept;
                PreserveModificationDate = destinationConfigurationReplace.PreserveModificationDate;
            }

            // This runs whether or not the types matched. When the argument is of this type, both
            // configurations then hold the same AuthorizationData object rather than a copy.
            this.AuthorizationData = destinationConfiguration.AuthorizationData;
        }

        public override void Reset()
        {
            // Only the root folder is cleared, and it is set to null rather than to its empty
            // default. Every other setting, including the folder ID, stays as it was.
            DestinationRootFolder = null;
        }

        /// <summary>
        /// Prepare a formatted summary of the configuration.
        /// </summary>
        public override string ToString()
        {
            // The summary has a title line, a chunk size line and, only when DefaultUser is
            // neither null nor empty, a default owner line. AppendLine ends each of them with a
            // newline.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Google Drive Migration: Service Account");
            sb.AppendLine(string.Format("Chunk Size: {0}KB", ChunkSize));

            if (!string.IsNullOrEmpty(this.DefaultUser))
            {
                sb.AppendLine(string.Format("Default Owner: '{0}'", DefaultUser));
            }

            return sb.ToString();
        }
    }
}
