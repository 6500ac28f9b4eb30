/*
 * Holds the settings for a SkyDrive source: the account user name, the password and the
 * authorization data. The password is kept as plain text in memory but is serialized only in
 * encrypted form, through EncryptedPassword. Replace copies another configuration's values in.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Serialization;
using DalvaLin.Utils;

namespace DalvaLin.Common
{
	[DataContract]
	public class SkyDriveSourceConfiguration : SourceConfiguration
	{
		public SkyDriveSourceConfiguration()
		{
		}

		[ReadOnly(true)]
        [DataMember]
		public override MigrationSourceType SourceType
		{
			// Fixed at SkyDrive, and the setter ignores its value.
			get { return MigrationSourceType.SkyDrive; }
			set { }
		}

		private AuthorizationData _authorizationData;
        [DataMember]
        [Browsable(false)]
		public override AuthorizationData AuthorizationData
		{
			get { return _authorizationData; }
			set { _authorizationData = value; }
		}

		private string _userName;
        [DataMember]
        [ReadOnly(false)]
        [Description("SkyDrive account username.")]
		[DisplayName("SkyDrive Username")]
		public string UserName
		{
			get { return _userName; }
			set { _userName = value; }
		}

		/// <summary>
		/// It is neither a DataMember nor XML-serialized, so neither serializer writes the plain
		/// password, and PasswordPropertyText masks it in the grid.
		/// </summary>
		private string _password;
		[ReadOnly(false)]
		[Description("SkyDrive account password.")]
		[DisplayName("SkyDrive Password")]
		[PasswordPropertyText(true)]
		[XmlIgnore]
		public string Password
		{
			get { return _password; }
			set { _password = value; }
		}

        [DataMember]
        [Browsable(false)]
		public string EncryptedPassword
		{
			get { return Password != null ? Encryption.RijndaelEncrypt(Password) : String.Empty; }
			set { Password = Encryption.RijndaelDecrypt(value); }
		}

		/// <summary>
		/// UserName and Password are copied first, and then assigning the other's encrypted
		/// password decrypts it back into Password, which replaces the plain copy.
		/// </summary>
		public override void Replace(SourceConfiguration sourceConfiguration)
		{
			var skyDriveSourceConfiguration = sourceConfiguration as SkyDriveSourceConfiguration;
			if (skyDriveSourceConfiguration != null)
			{
				UserName = skyDriveSourceConfiguration.UserName;
				Password = skyDriveSourceConfiguration.Password;
				EncryptedPassword = skyDriveSourceConfiguration.EncryptedPassword;
			}
			AuthorizationData = sourceConfiguration.AuthorizationData;
		}

		public override void Reset()
		{
		}

		public override string ToString()
		{
			var sb = new StringBuilder();
			var row = sb.AppendLine("Migration Source Configuration:");
			return (sb.ToString());
		}
	}
}
