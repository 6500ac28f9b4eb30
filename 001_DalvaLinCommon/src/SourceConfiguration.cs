using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace DalvaLin.Common
{
    #region Source Configuration Classes

    /// <summary>
    /// Base class for all migration source configurations
    /// </summary>
    [DataContract]
    [KnownType(typeof(FileSystemSourceConfiguration))]
    [KnownType(typeof(GoogleDriveSourceConfiguration))]
    [KnownType(typeof(SkyDriveSourceConfiguration))]
    [XmlInclude(typeof(GoogleDriveSourceConfiguration))]
    [XmlInclude(typeof (FileSystemSourceConfiguration))]
    [XmlInclude(typeof(SkyDriveSourceConfiguration))]
    public abstract class SourceConfiguration
    {
       /// <summary>
       /// Source type of migration
       /// </summary>
       [DataMember]
       [Browsable(false)]
       [ReadOnly(false)]
       public abstract MigrationSourceType SourceType { get; set; }

       /// <summary>
       /// Authorized OAuth2 data
       /// </summary>
       [DataMember]
       public abstract AuthorizationData AuthorizationData { get; set; }

       /// <summary>
       /// Replaces the properties of the object with another one.
       /// </summary>
       /// <param name="sourceConfiguration"></param>
       public abstract void Replace(SourceConfiguration sourceConfiguration);

       /// <summary>
       /// Resets any properties that are not required after a restart.
       /// </summary>
       public abstract void Reset();
    }

    /// <summary>
    /// Migration source configuration derived from SourceConfiguration
    /// </summary>
    [DataContract]
    public class FileSystemSourceConfiguration : SourceConfiguration
    {
        #region Private Members

        private string _sourceRootFolder = string.Empty;
        private AuthorizationData _authorizationData;

        #endregion // Private Members

        #region Public Properties

        [DataMember]
        [ReadOnly(true)]
        public override MigrationSourceType SourceType
        {
            // Always FileSystem whatever was last assigned, so the type cannot be changed by
            // deserialization or Replace.
            get { return MigrationSourceType.FileSystem; }
            // Assignments are discarded on purpose so that serializers can still set this member.
            set { return; }
        }

        [DataMember]
        [Browsable(false)]
        public override AuthorizationData AuthorizationData
        {
            get { return _authorizationData; }
            set { _authorizationData = value; }
        }

        /// <summary>
        /// Root Folder path
        /// </summary>
        [DataMember]
        [Category("Source Settings")]
        [DisplayName("Source Root Folder")]
        [Description("Root folder to migration data from.")]
        [Editor(typeof(System.Windows.Forms.Design.FolderNameEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [ReadOnly(false)]
        public string SourceRootFolder
        {
            get { return _sourceRootFolder; }
            set
            {
                // Existence is checked on the UNC form of the path, so a local path such as a
                // mapped drive is tested through its converted form.
                if (string.IsNullOrEmpty(value) || !Alphaleonis.Win32.Filesystem.Directory.Exists(Utils.FileSystem.ToUNCPath(value)))
                    throw new DirectoryNotFoundException(string.Format("Specified Source root folder does not exist {0}, please specify a valid folder.", value));
                // The UNC form is stored, so reading the value back can differ from the string
                // that was assigned.
                _sourceRootFolder = Utils.FileSystem.ToUNCPath(value);
            }
        }

        #endregion // Public Properties

        public override void Replace(SourceConfiguration sourceConfiguration)
        {
            // When the other configuration is a different source type, the folder is left
            // unchanged and only the authorization data is copied.
            var t = sourceConfiguration as FileSystemSourceConfiguration;
            if (t != null)
            {
                // Taken as it is: the other instance's setter has checked it, and an unset folder
                // stays unset.
                _sourceRootFolder = t.SourceRootFolder;
                SourceType = t.SourceType;
            }

            // Copied for every source type, and a null from the other instance clears the current
            // value.
            AuthorizationData = sourceConfiguration.AuthorizationData;
        }

        /// <summary>
        /// Nothing in this type needs clearing after a restart.
        /// </summary>
        public override void Reset()
        {
            
        }

        /// <summary>
        /// Method to return the instance data as string values
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            var sb=new System.Text.StringBuilder();
            sb.AppendLine(string.Format("Source Type: {0}", "File System"));
            sb.AppendLine(string.Format("Root Folder: {0}", SourceRootFolder));
            return sb.ToString();
        }
    }

    #endregion // Source Configuration Classes

}
