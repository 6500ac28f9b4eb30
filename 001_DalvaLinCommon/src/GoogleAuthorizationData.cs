/*
 * Holds the values of a Google authorization as a data contract derived from AuthorizationData,
 * with the method fixed to Google. Its four strings are kept exactly as given, without validation.
 */
namespace DalvaLin.Common
{
    using Google.Apis.Drive.v2.Data;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    [DataContract]
    public class GoogleAuthorizationData : AuthorizationData
    {
        /// <summary>
        /// All four backing fields start as null.
        /// </summary>
        private string _AuthorizationCode;
        private string _AuthorizationDomain;
        private string _AuthorizationEmail;
        private string _RefreshToken;

        public GoogleAuthorizationData() : base()
        {

        }

        [DataMember]
        public override AuthorizationMethod AuthorizationMethod
        {
            // The getter always returns Google; the setter discards what it receives, so neither
            // assignment nor deserialization can change the method.
            get { return AuthorizationMethod.Google; }
            set { }
        }

        /// <summary>
        /// XmlIgnore hides the authorization code from XmlSerializer only. DataMember still has the
        /// data contract serializer write and read it, so the two formats differ on this field.
        /// </summary>
        [XmlIgnore]
        [DataMember]
        public string AuthorizationCode
        {
            get
            {
                return _AuthorizationCode;
            }

            set
            {
                _AuthorizationCode = value;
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
