/*
 * Abstract base for stored credentials; its attributes let XML and data-contract serializers
 * round-trip the Google and Dropbox subclasses through this base type.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace DalvaLin.Common
{
    [DataContract]
    [XmlInclude(typeof(GoogleAuthorizationData))]
    [KnownType(typeof(DropboxAuthorizationData))]
    [KnownType(typeof(GoogleAuthorizationData))]
    [XmlInclude(typeof(DropboxAuthorizationData))]
    public abstract class AuthorizationData
    {
        [DataMember]
        public abstract AuthorizationMethod AuthorizationMethod { get; set; }
    }
}
