/*
 * Abstract base for a migration target's settings, serializable through XML and data contracts as
 * its Google Drive, Google Drive service-account, Amazon S3 or Dropbox subclass. Each subclass
 * reports its destination type, carries authorization data and a migration concept, and implements
 * Replace and Reset.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace DalvaLin.Common
{
    [DataContract]
    [XmlInclude(typeof(GoogleDriveDestinationConfiguration))]
    [XmlInclude(typeof(GoogleDriveSvcAccountDestinationConfiguration))]
    [XmlInclude(typeof(AmazonS3DestinationConfiguration))]
    [XmlInclude(typeof(DropboxDestinationConfiguration))]
    [KnownType(typeof(AmazonS3DestinationConfiguration))]
    [KnownType(typeof(DropboxDestinationConfiguration))]
    [KnownType(typeof(GoogleDriveDestinationConfiguration))]
    [KnownType(typeof(GoogleDriveSvcAccountDestinationConfiguration))]
    public abstract class DestinationConfiguration
    {
        /// <summary>
        /// Browsable(false) hides the destination type from property grids, while DataMember still
        /// serializes it.
        /// </summary>
        [DataMember]
        [ReadOnly(false)]
        [Browsable(false)]
        public abstract MigrationDestinationType DestinationType { get; set; }
        [DataMember]
        public abstract AuthorizationData AuthorizationData { get; set; }
        [DataMember]
        public abstract MigrationConcept MigrationConcept { get; set; }

        public abstract void Replace(DestinationConfiguration destinationConfiguration);

        public abstract void Reset();
    }
}
