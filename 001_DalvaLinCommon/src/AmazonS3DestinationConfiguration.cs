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
    using System.Xml.Serialization;
    using DalvaLin.Editors;

    /// <summary>
    /// Provides settings for the Amazon S3 Destination.
    /// </summary>
    [DataContract]
    public class AmazonS3DestinationConfiguration : DestinationConfiguration
    {
        private string accessKeyId;
        private string secretAccessKeyId;
        private string bucketName;
        private string userEmailMappingFile;
        /// <summary>
        /// Default of three retries; the setter below rejects negatives but accepts zero, which
        /// means no retries.
        /// </summary>
        private int retryCount=3; //default
        private AuthorizationData authorizationData;
        /// <summary>
        /// Starts empty rather than null, so a fresh configuration has a non-null root folder until
        /// Reset clears it.
        /// </summary>
        private string destinationRootFolder=string.Empty;

        public AmazonS3DestinationConfiguration() : base() { }

        /// <summary>
        /// Gets or sets migration destination type.
        /// </summary>
        [DataMember]
        [ReadOnly(true)]
        public override MigrationDestinationType DestinationType
        {
            // Always reports Amazon whatever was serialized or assigned, so a restored file can
            // never change this configuration's type.
            get { return MigrationDestinationType.Amazon; }
            set { /*do nothing, keep \"Amazon\"*/ }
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
        /// Gets or sets the Amazon Access Key.
        /// </summary>
        [Category("Autorization Settings")]
        [Description("Amazon access key id.")]
        [DisplayName("Access Key Id")]
        [ReadOnly(false)]
        [XmlIgnore]
        public string AccessKeyId
        {
            get
            {
                return this.accessKeyId;
            }

            set
            {
                // Null or empty is rejected where a key is entered; a restored configuration takes
                // its key through EncryptedAccessKeyId.
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentException("Property value can't be null or empty");
                }

                this.accessKeyId = value;
            }
        }

        /// <summary>
        /// Gets or sets the encrypted value of the AccessKeyId
        /// </summary>
        [Browsable(false)]
        [DataMember]
        public string EncryptedAccessKeyId
        {
            get
            {
                // Only the encrypted form is meant for the configuration file; the plain key is
                // marked XmlIgnore and is no data member. A null key yields an empty string
                // instead of encrypting null.
                return this.AccessKeyId != null ? DalvaLin.Utils.Encryption.RijndaelEncrypt(this.AccessKeyId) : string.Empty;
            }

            set
            {
                // The decrypted text is stored as it is, so a configuration saved before its key
                // was entered loads with the key empty.
                this.accessKeyId = DalvaLin.Utils.Encryption.RijndaelDecrypt(value);
            }
        }

        [Category("Autorization Settings")]
        [Description("Amazon secret access key id.")]
        [DisplayName("Secret Key Access Id")]
        [ReadOnly(false)]
        [XmlIgnore]
        public string SecretAccessKeyId
        {
            get
            {
                return this.secretAccessKeyId;
            }

            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentException("Property value can't be null or empty");
                }

                this.secretAccessKeyId = value;
            }
        }

        /// <summary>
        /// Gets or sets the encrypted value of SecretAccessKey
        /// </summary>
        [Browsable(false)]
        [DataMember]
        public string EncryptedSecretAccessKeyId
        {
            get
            {
                // A null secret serializes as an empty string, which restores as an empty secret.
                return this.SecretAccessKeyId != null ? DalvaLin.Utils.Encryption.RijndaelEncrypt(this.SecretAccessKeyId) : string.Empty;
            }

            set
            {
                // Stored as it is, like the access key, so a secret that was never entered
                // restores as empty.
                this.secretAccessKeyId = DalvaLin.Utils.Encryption.RijndaelDecrypt(value);
            }
        }

        /// <summary>
        /// Gets or sets Amazon bucket name
        /// </summary>
        [Category("Destination Settings")]
        [Description("AmazonS3 bucket name.")]
        [DisplayName("Bucket Name")]
        [ReadOnly(false)]
        [DataMember]
        [Editor(typeof(SelectBucketNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string BucketName
        {
            get
            {
                return this.bucketName;
            }

            set
            {
                // An empty bucket name throws, so the bucket must be chosen before this property
                // is assigned.
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentException("Property value can't be null or empty");
                }

                this.bucketName = value;
            }
        }

        /// <summary>
        /// Gets or sets CSV file containing email addresses for source users and their coresponding Amazon users.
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
        /// Gets or sets the maximum retry count if an exception is thrown.
        /// </summary>
        [Category("Destination Settings")]
        [Description("Maximum error retry count.")]
        [DisplayName("Error Retry Count")]
        [ReadOnly(false)]
        [DataMember]
        [Browsable(false)]
        public int RetryCount
        {
            get
            {
                return this.retryCount;
            }

            set
            {
                // Zero is allowed; only negative counts are refused.
                if (value < 0)
                {
                    throw new ArgumentException("Property value cannot be negative");
                }

                this.retryCount = value;
            }

        }

        /// <summary>
        /// Gets or sets the Folder that Items will be migrated to inside destination. 
        /// </summary>
        [DataMember]
        [DisplayName("Destination Root Folder")]
        [ReadOnly(false)]
        [Description("Create a folder in Amazon S3 to migrate the source to. \r\n\r\nNote: source folder structure will be replicated.")]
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

        public override void Replace(DestinationConfiguration destinationConfiguration)
        {
            var amazonDestinationConfiguration = destinationConfiguration as AmazonS3DestinationConfiguration;

            if (amazonDestinationConfiguration != null)
            {               
                // The plain keys are copied first and then overwritten by decrypting the encrypted
                // copies; the plain keys pass the non-empty checks, so a source with missing keys
                // throws before the remaining fields are copied.
                this.AccessKeyId = amazonDestinationConfiguration.AccessKeyId;
                this.SecretAccessKeyId = amazonDestinationConfiguration.SecretAccessKeyId;
                this.EncryptedAccessKeyId = amazonDestinationConfiguration.EncryptedAccessKeyId;
                this.EncryptedSecretAccessKeyId = amazonDestinationConfiguration.EncryptedSecretAccessKeyId;

                // Throws when the source has no bucket name, leaving the fields after this line
                // unchanged.
                this.BucketName = amazonDestinationConfiguration.BucketName;
                
                this.RetryCount = amazonDestinationConfiguration.RetryCount;
                this.UserEmailMappingFileName = amazonDestinationConfiguration.UserEmailMappingFileName;
                // DestinationType and MigrationConcept setters ignore their value, so these
                // assignments have no effect.
                this.DestinationType = amazonDestinationConfiguration.DestinationType;
                this.DestinationRootFolder = amazonDestinationConfiguration.DestinationRootFolder;
                this.MigrationConcept = amazonDestinationConfiguration.MigrationConcept;
            }

            // Runs even when the source is a different destination type, so authorization data is
            // always taken from the argument, which must not be null.
            this.AuthorizationData = destinationConfiguration.AuthorizationData; //must include ro restricted method
        }

        public override void Reset()
        { 
           // Only the root folder is cleared; credentials, bucket and mapping file stay set.
           this.DestinationRootFolder = null;
        }
        
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // Only the heading line is produced; no settings values are appended.
            StringBuilder b = sb.AppendLine("General Settings for Destination Item:");           
            return sb.ToString();
        }
    }
}
