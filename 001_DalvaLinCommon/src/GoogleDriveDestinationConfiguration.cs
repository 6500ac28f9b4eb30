using System;
using System.Text;

using DalvaLin.Logging;
using DalvaLin.Utils;

namespace DalvaLin.Common
{
    using System;
    using System.Runtime.Serialization;
    using System.Text;
    using System.ComponentModel;

    /// <summary>
    /// Provides settings for the GoogleDrive Destination.
    /// </summary>
    [DataContract]
    public class GoogleDriveDestinationConfiguration : DestinationConfiguration
    {
        private AuthorizationData authorizationData;
        private string userEmailMappingFile;
        private string destinationRootFolder=string.Empty;
        private string destinationRootFolderId;
        /// <summary>
        /// Modification dates are preserved unless turned off.
        /// </summary>
        private bool preserveModificationDate=true;
        private bool convert;
        private bool emailNotification;
        private bool copyPermissions;
        private GoogleDriveItemOwnerInDest ownerRoleInDest;  
        /// <summary>
        /// 256 KiB default, well under the 1 MiB ceiling enforced by the ChunkSize setter.
        /// </summary>
        private int chunkSize = 256 * 1024; // 262,144 bytes
 
        //Constructors
        public GoogleDriveDestinationConfiguration() : base() { }

        /// <summary>
        /// Gets or sets migration destination type.
        /// </summary>
        [DataMember]
        [ReadOnly(true)]
        public override MigrationDestinationType DestinationType
        {
            // Fixed to GoogleDrive; assigned and deserialized values are ignored.
            get { return MigrationDestinationType.GoogleDrive; }
            set { /*do nothing, keep "GoogleDrive"*/ }
        }

        /// <summary>
        /// Gets or sets the authorization data
        /// </summary>
        [Browsable(false)]
        [DataMember]
        public override AuthorizationData AuthorizationData { get { return this.authorizationData; } set { this.authorizationData = value; } }

        /// <summary>
        /// Gets or sets the Migration concept: Level or Item
        /// </summary>
        [Browsable(false)]
        [DataMember]
        public override MigrationConcept MigrationConcept { get { return MigrationConcept.Level; } set { } } //do nothing, keep Level

        /// <summary>
        /// Gets or sets CSV file containing email addresses for source users and their coresponding GoogleDrive users.
        /// </summary>
        [DisplayName("Mapping File")]
        [Description("CSV format for File System Source: computer-name/user-name, email addres \r\nCSV format for Google Drive Source: SourceAccountEmailAddress, DestAccountEmailAddress.")]
        [ReadOnly(false)]
        [DataMember]        
        [Editor(typeof(System.Windows.Forms.Design.FileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string UserEmailMappingFileName
        {
            get
            {
                return this.userEmailMappingFile;
            }
            set   
            {
                this.userEmailMappingFile = value;
            }
        }

        /// <summary>
        /// Gets or sets the Folder that Items will be migrated to inside destination. 
        /// </summary>
        [DataMember]
        [DisplayName("Destination Root Folder")]
        [ReadOnly(false)]
        [Description("Create a folder in Google Drive to migrate the source to. \r\n\r\nNote: source folder structure will be replicated.")]
        public string DestinationRootFolder
        {
            get
            {
                return this.destinationRootFolder;
            }
            set
            {
                this.destinationRootFolder = value;
            }
        }

        /// <summary>
        /// Gets or sets a settings value stating if items will be converted to Google docs file type
        /// </summary> 
        [ReadOnly(false)]
        [DataMember]
        [DisplayName("Convert")]
        [Description("Convert files to the corresponding Google Docs format.")]
        public bool Convert
        {
            get
            {
                return this.convert;
            }
            
            set
            {
                this.convert = value;
            }
        }
        
        /// <summary>
        /// Gets or sets a settings value stating wheteher the users will be notified regarding the migrated items.
        /// </summary>
        [DataMember]
        [DisplayName("Email Notification")]
        [Description("Notify user via email about shared items.")]
        public bool EmailNotification
        {
            get
            {
                return this.emailNotification;
            }

            set
            {
                this.emailNotification = value;
            }
        }

        /// <summary>
        /// Gets or sets the DestinationRootFolderId.
        /// </summary>
        [Browsable(false)]
        [DataMember]
        [Description("Destination Root Folder ID")]
        public string DestinationRootFolderId
        {
            get
            {
                return this.destinationRootFolderId;
            }

            set
            {
                // Kept alongside DestinationRootFolder and cleared with it in Reset, so the two
                // stay in step.
                this.destinationRootFolderId = value;
            }

        }

        /// <summary>
        /// Gets or sets a value indicating whether the modification will be preserved at destination.
        /// </summary>
        [DataMember]
        [DisplayName("Preserve Modification Date")]
        [Description("If True, the 'Modified' date of the source will be preserved at the destination.")]
        [Category("Misc")]
        [ReadOnly(false)]
        public bool PreserveModificationDate
        {
            get { return this.preserveModificationDate; }
            set { this.preserveModificationDate = value; }
        }

		/// <summary>
		/// Gets or sets a value indicating whether the item permissions will be copied at the destination.
		/// </summary>
        [DataMember]
        [DisplayName("Copy Permissions")]
        [Description("Copy source item permissions. \r\n\r\n Note: This option should only be used for inter-domain migrations.")]
        [Category("For Google Source")]
        [ReadOnly(false)]
        public bool CopyPermissions
        {
            get { return this.copyPermissions; }
            set { this.copyPermissions = value; }
        }

        /// <summary>
        /// Gets or sets the role assigned to the owner of source item at the destination. 
        /// </summary>
        [DataMember]
        [DisplayName("Original Owner Role")]
        [Description("The owner of source item will be assigned the selected permission at the destination.")]
        [Category("For Google Source")]
        [ReadOnly(false)]
        public GoogleDriveItemOwnerInDest OwnerRoleInDest
        {
            get { return this.ownerRoleInDest; }
            set { this.ownerRoleInDest = value; }
        }

        /// <summary>
        /// Gets or sets the Chunk Size for Google upload blocks.
        /// </summary>
        [DataMember]
        [Category("Misc")]
        [DisplayName("Chunk Size")]
        [Description("Google drive file upload chunk size.")]
        [Browsable(false)]
        public int ChunkSize
        {
            get { return this.chunkSize; }
            set
            {
                // Only the upper bound is checked: 1024 * 1024 = 1,048,576 bytes is the largest
                // value accepted; zero and negative sizes pass.
                if (value > (1024 * 1024))
                    throw new IndexOutOfRangeException("Chunk size can not be larger than 1MB");
                else
                    this.chunkSize = value;
            }
        }

        public override void Replace(DestinationConfiguration destinationConfiguration)
        {
            var googleDriveDestinationConfiguration = destinationConfiguration as GoogleDriveDestinationConfiguration;

            if (googleDriveDestinationConfiguration != null)
            {                
                // Copied first and through the setter, so a source with a chunk size above 1 MiB
                // throws before any other field is replaced.
                this.ChunkSize = googleDriveDestinationConfiguration.ChunkSize;
                this.UserEmailMappingFileName = googleDriveDestinationConfiguration.UserEmailMappingFileName;
                this.DestinationRootFolder = googleDriveDestinationConfiguration.DestinationRootFolder;
                this.DestinationRootFolderId = googleDriveDestinationConfiguration.DestinationRootFolderId;
                // Has no effect; DestinationType and MigrationConcept setters discard their value.
                this.DestinationType = googleDriveDestinationConfiguration.DestinationType;
                this.EmailNotification = googleDriveDestinationConfiguration.EmailNotification;
                this.MigrationConcept = googleDriveDestinationConfiguration.MigrationConcept;
                this.Convert = googleDriveDestinationConfiguration.Convert;
                this.CopyPermissions = googleDriveDestinationConfiguration.CopyPermissions;
                this.OwnerRoleInDest = googleDriveDestinationConfiguration.OwnerRoleInDest;
                this.PreserveModificationDate = googleDriveDestinationConfiguration.PreserveModificationDate;
            }

            // Applied whatever the argument's type, so authorization data is always replaced from
            // the argument.
            this.AuthorizationData = destinationConfiguration.AuthorizationData; //must include ro restricted method
        }

        public override void Reset()
        {           
            // Clears both the folder name and its id, leaving them null rather than the
            // empty-string initial name.
            this.DestinationRootFolder = null;
            this.DestinationRootFolderId = null;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            StringBuilder b = sb.AppendLine("General Settings for Destination Item:");

            // ChunkSize is the only setting written after the heading.
            sb.AppendLine(string.Format("ChunkSize={0} ", this.ChunkSize));            
            return sb.ToString();
        }
    }
}
