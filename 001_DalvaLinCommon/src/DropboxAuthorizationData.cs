/*
 * Holds the credentials of a Dropbox authorization as a serializable data contract derived from
 * AuthorizationData. Its five string values are stored and returned unchanged, without checks, and
 * the authorization method is fixed to Dropbox.
 */
namespace DalvaLin.Common
{
    using System.Runtime.Serialization;

    /// <summary>
    /// With DataContract, the data contract serializer writes and reads only members marked
    /// DataMember, so the private fields travel through their properties.
    /// </summary>
    [DataContract]
    public class DropboxAuthorizationData : AuthorizationData
    {
        /// <summary>
        /// Backing fields start as null and accept any value, including null or empty strings.
        /// </summary>
        private string _AccessToken;
        private string _AccessSecret;
        private string _AuthorizationDomain;
        private string _AuthorizationEmail;
        private string _RefreshToken;

        public DropboxAuthorizationData() : base()
        {

        }

        [DataMember]
        public override AuthorizationMethod AuthorizationMethod
        {
            // The getter always returns Dropbox. The empty setter exists so the property can be a
            // read-write data member, and any value that is assigned or deserialized is dropped.
            get { return AuthorizationMethod.Dropbox; }
            set { }
        }

        [DataMember]
        public string AccessToken
        {
            get
            {
                return _AccessToken;
            }

            set
            {
                _AccessToken = value;
            }
        }

        [DataMember]
        public string AccessSecret
        {
            get
            {
                return _AccessSecret;
            }

            set
            {
                _AccessSecret = value;
            }
        }

        [DataMember]
        public string AuthorizationDomain
        {
            get
            {
                return _AuthorizationDomain;
            }

            set
            {
                _AuthorizationDomain = value;
            }
        }

        [DataMember]
        public string AuthorizationEmail
        {
            get
            {
                return _AuthorizationEmail;
            }

            set
            {
                _AuthorizationEmail = value;
            }
        }

        [DataMember]
        public string RefreshToken
        {
            get
            {
                return _RefreshToken;
            }

            set
            {
                _RefreshToken = value;
            }
        }
    }
}
