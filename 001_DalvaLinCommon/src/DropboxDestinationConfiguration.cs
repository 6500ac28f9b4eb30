using System.Linq;
using System.Text;

using DalvaLin.Logging;
using DalvaLin.Common;

namespace DalvaLin.Common
{
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Text;
    using System.ComponentModel;
    
    /// <summary>
    /// Provides settings for the Dropbox Destination.
    /// </summary>
    [DataContract]
    public class DropboxDestinationConfiguration : DestinationConfiguration
    {
        AuthorizationData authorizationData;
        private string userEmailMappingFile;
        private string destinationRootFolder=string.Empty;
        /// <summary>
        /// Defaults to false, so by default an existing file is kept and the new one is renamed.
        /// </summary>
        private bool overwrite;
        

        //Constructors
        public DropboxDestinationConfiguration() : base() { }

        /// <summary>
        /// Gets or sets migration destination type.
        /// </summary>
        [DataMember]
        [ReadOnly(true)]
        public override MigrationDestinationType DestinationType
        {
            // Fixed to Dropbox; the setter discards any assigned or deserialized value.
            get { return MigrationDestinationType.Dropbox; }
            set { /*do nothing, keep dropbox*/ }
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
        public override MigrationConcept MigrationConcept { get { return MigrationConcept.Level; } set { } } //do nothing, keep level

        /// <summary>
        /// Gets or sets CSV file containing email addresses for source users and their coresponding Dropbox users.
        /// </summary>
        [DisplayName("Mapping File")]
        [Description("CSV format for File System Source: computer-name/user-name, email addres \r\nCSV format for Google Drive Source: SourceAccountEmailAddress, DestAccountEmailAddress.")]
        [ReadOnly(false)]
        [DataMember]        
        [Editor( typeof(System.Windows.Forms.Design.FileNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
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
        [Description("Create a folder in Dropbox to migrate the source to. \r\n\r\nNote: source folder structure will be replicated.")]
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
        /// Gets or sets a value indicating whether existing file will be overwritten in case it already exists in destination.
        /// </summary>
        [DataMember]      
        [DisplayName("Overwrite")]
        [ReadOnly(false)]
        [Description("If True, the existing file will be overwritten by the new one. If False the new file will be automatically renamed.")]
        public bool Overwrite
        {
            get { return this.overwrite; }
            set { this.overwrite = value; }
        }
        
        public override void Replace(DestinationConfiguration destinationConfiguration)
        {
            var dropboxDestinationConfiguration = destinationConfiguration as DropboxDestinationConfiguration;

            if (dropboxDestinationConfiguration != null)
            {                               
                // Dropbox has no credential fields here; everything copied is optional and no
                // setter throws.
                this.UserEmailMappingFileName = dropboxDestinationConfiguration.UserEmailMappingFileName;
                this.DestinationType = dropboxDestinationConfiguration.DestinationType;
                this.DestinationRootFolder = dropboxDestinationConfiguration.DestinationRootFolder;
                this.Overwrite = dropboxDestinationConfiguration.Overwrite;
                this.MigrationConcept = dropboxDestinationConfiguration.MigrationConcept;
            }

            // Taken from the argument even when it is another destination type, so restoring from
            // a configuration file always carries its authorization data across.
            this.AuthorizationData = destinationConfiguration.AuthorizationData; //must include to restore from configuration filee
        }

        public override void Reset()
        {          
            // Sets the root folder to null, not back to the empty-string default of a new
            // instance.
            this.DestinationRootFolder = null;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            StringBuilder b = sb.AppendLine("General Settings for Destination Item:");
            return sb.ToString();
        }

    }
}
