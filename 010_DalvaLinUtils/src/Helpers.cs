/*
 * Small static helpers shared across the program: MD5 hex digests of files and text, symmetric
 * encryption of configuration secrets with a key derived from a built-in passphrase, RFC 3339
 * formatting and parsing of dates, notification mail over SMTP, error and warning message boxes,
 * and display text for enum members.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace DalvaLin.Utils
{
    public static class MD5Hasher
    {
        public static string ComputeFileHashString(string fileName)
        {
            // The file is hashed from a stream rather than read into memory at once.
            using (var md5 = MD5.Create())
            using (var stream = File.OpenRead(fileName))
                return ToHex(md5.ComputeHash(stream));
        }

        /// <summary>
        /// Lower-case hex MD5 of the text's UTF-8 bytes.
        /// </summary>
        public static string ComputeHashString(string text)
        {
            using (var md5 = MD5.Create())
                return ToHex(md5.ComputeHash(Encoding.UTF8.GetBytes(text)));
        }

        private static string ToHex(byte[] hash)
        {
            // Two lowercase hex digits per byte, so a 16-byte MD5 hash gives 32 characters.
            return string.Concat(hash.Select(b => b.ToString("x2")));
        }
    }

    /// <summary>
    /// Rijndael with the product's own key, for the secrets kept in job configuration files.
    /// </summary>
    public static class Encryption
    {
        private static readonly byte[] Salt = Encoding.ASCII.GetBytes("DalvaLin.Configuration");
        private const string Passphrase = "DalvaLin migration job secrets";

        public static string RijndaelEncrypt(string text)
        {
            using (var rijndael = CreateRijndael())
            using (var encryptor = rijndael.CreateEncryptor())
            {
                var bytes = Encoding.UTF8.GetBytes(text);
                // The output is Base64 so it can be stored as text; RijndaelDecrypt reverses both
                // steps.
                return Convert.ToBase64String(encryptor.TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }

        public static string RijndaelDecrypt(string text)
        {
            // Null or empty text is returned unchanged; any other text has to be Base64 made by
            // RijndaelEncrypt, or decoding or the final block throws.
            if (string.IsNullOrEmpty(text))
                return text;
            using (var rijndael = CreateRijndael())
            using (var decryptor = rijndael.CreateDecryptor())
            {
                var bytes = Convert.FromBase64String(text);
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }

        private static Rijndael CreateRijndael()
        {
            var rijndael = Rijndael.Create();
            // Encryption and decryption use the same key and IV because both are derived the same
            // way on each call: 1000 PBKDF2 iterations, then the first 32 bytes become a 256-bit
            // key and the next 16 bytes the IV.
            using (var key = new Rfc2898DeriveBytes(Passphrase, Salt, 1000))
            {
                rijndael.Key = key.GetBytes(32);
                rijndael.IV = key.GetBytes(16);
            }
            return rijndael;
        }
    }

    public static class DateUtils
    {
        /// <summary>
        /// K writes the offset from the value's Kind: a UTC value ends in Z, a local one in an
        /// offset such as +02:00, and an Unspecified one in nothing.
        /// </summary>
        private const string RFC3339Format = "yyyy-MM-dd'T'HH:mm:ss.fffK";

        public static string RFC3339DateTime(DateTime date)
        {
            return date.ToString(RFC3339Format, CultureInfo.InvariantCulture);
        }

        public static DateTime DatabaseStringToDate(string value)
        {
            // A string without an offset is taken as UTC, and the result is converted to UTC with
            // Kind set to Utc.
            return DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
        }
    }

    public static class EmailSender
    {
        /// <summary>
        /// Mails the message about the job to emailTo through the given SMTP server; a job with no
        /// recipient or server set sends nothing.
        /// </summary>
        public static void SendMail(string jobName, string emailTo, string smtpServer, int smtpPort, string smtpUser, string password, string message)
        {
            if (string.IsNullOrEmpty(emailTo) || string.IsNullOrEmpty(smtpServer))
                return;
            using (var client = new SmtpClient(smtpServer, smtpPort))
            using (var mail = new MailMessage(smtpUser, emailTo, string.Format("DalvaLin job '{0}'", jobName), message))
            {
                // Without a password no credentials are sent, and smtpUser is still used as the
                // sender address.
                if (!string.IsNullOrEmpty(password))
                    client.Credentials = new NetworkCredential(smtpUser, password);
                client.Send(mail);
            }
        }
    }

    public static class MsgUtils
    {
        public static void ShowErrorMessage(string message)
        {
            MessageBox.Show(message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static void ShowErrorMessage(Exception exception)
        {
            ShowErrorMessage(exception.Message);
        }

        public static void ShowWarningMessage(string message)
        {
            MessageBox.Show(message, "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }

    public static class EnumExtensions
    {
        /// <summary>
        /// The member's Description text; empty for a member hidden with Browsable(false), so that
        /// selection lists leave it out.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            // A value that is not a single named member, such as a combination of flags or an
            // undefined number, has no field and gives an empty string.
            var field = value.GetType().GetField(value.ToString());
            if (field == null)
                return string.Empty;
            var browsable = (BrowsableAttribute)Attribute.GetCustomAttribute(field, typeof(BrowsableAttribute));
            if (browsable != null && !browsable.Browsable)
                return string.Empty;
            var description = (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            // Without a Description attribute the member's own name is shown.
            return description != null ? description.Description : value.ToString();
        }
    }
}
