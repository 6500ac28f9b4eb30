using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using DevExpress.XtraEditors;
using DalvaLin.Editors;
using DalvaLin.Logging;
using DalvaLin.Utils;

namespace DalvaLin.Common
{

    /// <summary>
    /// Migration job configuration class
    /// </summary>
    [DataContract]
    public class JobConfiguration
    {
        #region General Fields

        private string _name;
        private string _logFile;
        private string _description;
        private int _threadCount = 1;
        private int _retryCount = 5;
        private SourceConfiguration _sourceConfiguration;
        private DestinationConfiguration _destinationConfiguration;
        private bool _autoStart;
        private bool _reProcessFailures;
        private LogEntryType _logLevel;

        #endregion //  General Fields

        #region Email Fields

        private string _emailTo;
        private string _smtpServer;
        private int _smtpPort;
        private string _smtpUser;
        private string _password;
        private bool _failureNotification;

        #endregion // Email Fields

        #region Performance Fields

        private double? _migrationRate;

        #endregion //  Performance Fields

        #region System Fields

        private bool _isFailed;
        private string _failReason;

        #endregion  // System Fields

        #region General Properties

        /// <summary>
        /// Unique identification for the job
        /// </summary>
        [DataMember]
        [Category("Job Configuration")]
        [DisplayName("Job Name")]
        [Description("Unique job name to use for configuration files and as display name.")]
        [ReadOnly(false)]
        public string Name
        {
            get { return _name; }
            set
            {
                // Null or empty names throw, so a stored name is never empty once it has been set.
                if (String.IsNullOrEmpty(value))
                    throw new Exception("Please provide a valid job name");
                _name = value;
            }
        }

        /// <summary>
        /// Job description ( a brief description of what the job does)
        /// </summary>
        [DataMember]
        [Category("Job Configuration")]
        [DisplayName("Job Description")]
        [Description("Brief description of what the job actually does.")]
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        /// <summary>
        /// Number of OS process threads used during migration
        /// </summary>
        [DataMember]
        [Category("Job Configuration")]
        [DisplayName("Thread Count")]
        [Description("Number of OS threads to use.")]
        public int ThreadCount
        {
            get { return _threadCount; }
            set 
            {
                // Accepted range is 1 to 64 inclusive; anything outside throws and leaves the
                // previous count in place.
                if (value < 1 || value > 64)
                    throw new Exception("Thread count must be between 1 and 64");
                _threadCount = value; 
            }
        }

        /// <summary>
        /// Failure resilience, the number of retries before marking as failure not able to migrate.
        /// </summary>
        [DataMember]
        [Category("Job Configuration")]
        [DisplayName("Retry Count")]
        [Description("Number of retries before the item is marked as failed.")]
        public int RetryCount
        {
            get { return _retryCount; }
            set 
            {
                // Accepted range is 0 to 5 inclusive, so 0 means a single attempt with no retries.
                if (value < 0 || value > 5)
                    throw new Exception("Retry count must be between 0 and 5");
                _retryCount = value; 
            }
        }

        /// <summary>
        /// General migration source configuration
        /// </summary>
        [DataMember]
        [Browsable(false)]
        public SourceConfiguration SourceConfiguration
        {
            get { return _sourceConfiguration; }
            set 
            {
                // Null is rejected so that Replace can call into the existing source configuration
                // without a null check.
                if (value == null)
                    throw new NullReferenceException("Source Configuration cannot be empty.");
                _sourceConfiguration = value;
            }
        }

        /// <summary>
        /// General migration destination configuration
        /// </summary>
        [DataMember]
        [Browsable(false)]
        public DestinationConfiguration DestinationConfiguration
        {
            get { return _destinationConfiguration; }
            set 
            {
                // Null is rejected so that Replace can call into the existing destination
                // configuration without a null check.
                if (value == null)
                    throw new NullReferenceException("Destination configuration cannot be empty.");
                _destinationConfiguration = value; 
            }
        }

        /// <summary>
        /// Flag to start the job automatically on service startup.
        /// </summary>
        [DataMember]
        [Category("Job Configuration")]
        [DisplayName("Start Automatically")]
        [Description("Starts the job automatically on service startup.")]
        public bool AutoStart
        {
            get { return _autoStart; }
            set { _autoStart = value; }
        }

        /// <summary>
        /// Flag to indicate whether the failed items should be retried for migration
        /// </summary>
        [DataMember]
        [Category("Job Configuration")]
        [DisplayName("Reprocess Failures")]
        [Description("If True, failed items will be retried migration for.")]
        public bool ReprocessFailures
        {
            get { return _reProcessFailures; }
            set { _reProcessFailures = value; }
        }

        /// <summary>
        /// Log File
        /// </summary>
        [DataMember]
        [Category("Log Configuration")]
        [DisplayName("Log File")]
        [Description("Log file full path to write log information to.")]
        [Editor(typeof(SaveFileNameEditor), typeof(UITypeEditor))]
        [ReadOnly(false)]
        public string LogFile
        {
            get { return _logFile; }
            set
            {
                // Accepts an optional drive prefix such as C:\ or a UNC prefix, then
                // backslash-separated folder names and a file name without path-forbidden
                // characters.
                var regEx = new Regex(@"^(([a-zA-Z]:\\)|(\\\\))?(([^\\/:\*?""<>|]+)\\)*([^.\\/:\*?""<>|]+)(.*)?$");
                // Null or empty paths and paths that fail the pattern throw, so the field keeps
                // its previous value.
                if (String.IsNullOrEmpty(value) || !regEx.Match(value).Success)
                    throw new Exception("Please provide a valid log file name.");
                _logFile = value;
            }
        }

        /// <summary>
        /// Log Level
        /// </summary>
       
        [DataMember]
        [Category("Log Configuration")]
        [DisplayName("Log level")]
        [Description("Log level.")]
        [Editor(typeof(ComboBoxEdit), typeof(UITypeEditor))]
        [ReadOnly(false)]
        public LogEntryType LogLevel {
            get { return _logLevel; }
            set { _logLevel = value; }
        }
        #endregion // General Properties

        #region Email Properties

        /// <summary>
        /// Email address to send notifications to.
        /// </summary>
        [DataMember]
        [Category("Email Configuration")]
        [DisplayName("Email To")]
        [Description("Email Address to send notifications to.")]
        public string EmailTo
        {
            get { return _emailTo; }
            set { _emailTo = value; }
        }

        /// <summary>
        /// SMTP server name or IP Address
        /// </summary>
        [DataMember]
        [Category("Email Configuration")]
        [DisplayName("SMTP Server")]
        [Description("Name or IP address of the host used for SMTP transactions.")]
        public string SMTPServer
        {
            get { return _smtpServer; }
            set { _smtpServer = value; }
        }

        /// <summary>
        /// SMTP server Port
        /// </summary>
        [DataMember]
        [Category("Email Configuration")]
        [DisplayName("SMTP Port")]
        [Description("Port used for SMTP transactions.")]
        public int SMTPPort
        {
            get { return _smtpPort; }
            set { _smtpPort = value; }
        }

        /// <summary>
        /// Email address to send notifications from.
        /// </summary>
        [DataMember]
        [Category("Email Configuration")]
        [DisplayName("SMTP User")]
        [Description("Email address to send notifications from.")]
        public string SMTPUser
        {
            get { return _smtpUser; }
            set { _smtpUser = value; }
        }

        /// <summary>
        /// Email address password
        /// </summary>
        [Category("Email Configuration")]
        [XmlIgnore]
        [DisplayName("SMTP Password")]
        [Description("Email password for the From user.")]
        [PasswordPropertyText(true)]
        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }

        /// <summary>
        /// Password is excluded from XML by XmlIgnore and is no data member, so XML files and
        /// service messages carry the secret only through this encrypted form.
        /// </summary>
        [Browsable(false)]
        [DataMember]
        public string EncryptedPassword
        {
            get {
                // A null password is written as an empty string rather than passed to the
                // encryptor, so serialized output always carries this member.
                return Password == null ? string.Empty : Encryption.RijndaelEncrypt(Password);
            }
            // Setting this replaces Password with the decrypted text, so whichever of Password or
            // EncryptedPassword is assigned last wins.
            set { Password = Encryption.RijndaelDecrypt(value); }
        }

        /// <summary>
        /// Send email noticiation on job failure
        /// </summary>
        [DataMember]
        [Category("Email Configuration")]
        [DisplayName("Failure Notification")]
        [Description("If True, Email notification will be sent if there would be long term errors.")]
        public bool FailureNotification {
            get { return _failureNotification; }
            set { _failureNotification = value; }
        }
        #endregion // Email Properties

        #region Performance Properties

        /// <summary>
        /// Email notification if the our migration rate goes below the specified minimum
        /// </summary>
        [DataMember]
        [Category("Performance Configuration")]
        [DisplayName("Migration Rate")]
        [Description("If specified, Email notification will be sent if migration performance is below the specified rate Items/sec.")]
        [ReadOnly(false)]
        public double? MigrationRate {
            get { return _migrationRate; }
            set
            {
                // A null value skips the check and clears the alert; only zero and negative rates
                // are rejected, so any positive value such as 0.5 Items/sec is accepted.
                if (value.HasValue && value <= 0 && value != null)
                    throw new Exception("The migration rate must be greater than 0 Items/sec.");
                _migrationRate = value;
            }
        }

        #endregion // Performance Properties

        #region System Properties

        /// <summary>
        /// Status flag of the job, either failed or clean
        /// </summary>
        [DataMember]
        [Browsable(false)]
        public bool IsFailed {
            get { return _isFailed; }
            set { _isFailed = value; }
        }

        /// <summary>
        /// Job fail reason
        /// </summary>
        [DataMember]
        [Browsable(false)]
        public string FailReason {
            get { return _failReason; }
            set { _failReason = value; }
        }

        #endregion // System Properties

        /// <summary>
        /// Populates the JobConfiguration instance with the given instance data.
        /// </summary>
        /// <param name="configuration">Configuration instance to copy data from.</param>
        public void Replace(JobConfiguration configuration)
        {
            //General - Replace
            Name = configuration.Name;
            // Each assignment goes through its property setter, so an out-of-range value from the
            // other instance throws partway and leaves this one partly updated.
            Description = configuration.Description;
            ThreadCount = configuration.ThreadCount;
            RetryCount = configuration.RetryCount;
            AutoStart = configuration.AutoStart;
            ReprocessFailures = configuration.ReprocessFailures;
            // A null or malformed log file on the other instance throws here, after the fields
            // above have already been copied.
            LogFile = configuration.LogFile;
            LogLevel = configuration.LogLevel;

            //Email - Replace
            EmailTo = configuration.EmailTo;
            SMTPServer = configuration.SMTPServer;
            SMTPPort = configuration.SMTPPort;
            SMTPUser = configuration.SMTPUser;
            Password = configuration.Password;
            // This runs after Password and overwrites it with the decrypted copy of the source's
            // encrypted value, so the order of these two lines decides the final password.
            EncryptedPassword = configuration.EncryptedPassword;
            FailureNotification = configuration.FailureNotification;
            
            //Performance - Replace
            MigrationRate = configuration.MigrationRate;
            
            //Other
            SourceConfiguration.Replace(configuration.SourceConfiguration);
            // Both configurations are updated in place instead of having their references swapped,
            // so objects that hold these references see the new values.
            DestinationConfiguration.Replace(configuration.DestinationConfiguration);
            IsFailed = configuration.IsFailed;
            FailReason = configuration.FailReason;
        }

        /// <summary>
        /// Clears only the failure state; all other settings are left unchanged.
        /// </summary>
        public void Reset()
        {
            IsFailed = false;
            FailReason = null;
        }

        /// <summary>
        /// Method to deserialize an XML file
        /// </summary>
        /// <param name="xmlFile">Fully qualified XML configuration file path.</param>
        /// <returns></returns>
        public static JobConfiguration LoadFromXml(string xmlFile)
        {
            var ser = new XmlSerializer(typeof(JobConfiguration));
            // The reader is closed in the finally block even when deserialization throws on a
            // malformed file.
            var reader = new StreamReader(xmlFile);
            try
            {
                return (JobConfiguration)ser.Deserialize(reader);
            }
            finally
            {
                if (reader != null)
                    reader.Dispose();
            }
        }

        /// <summary>
        /// Method to serialize to XML file
        /// </summary>
        /// <param name="xmlFile">Fully qualified target XML configuration file path to persist to.</param>       
        public void SaveToXml(string xmlFile)
        {
            var ser = new XmlSerializer(typeof(JobConfiguration));
            // StreamWriter overwrites any existing file at this path.
            using (TextWriter writer = new StreamWriter(xmlFile))
                ser.Serialize(writer, this);
        }

        /// <summary>
        /// Method to return the instance data as string values
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.AppendLine(String.Format("Name: {0}", Name));
            sb.AppendLine(String.Format("Thread Count: {0}", ThreadCount));
            sb.AppendLine(String.Format("Retry Count: {0}", RetryCount));
            sb.AppendLine(String.Format("AutoStart: {0}", AutoStart));
            sb.AppendLine(String.Format("ReProcessFailures: {0}", ReprocessFailures));
            // Email counts as enabled whenever a recipient is set; the SMTP fields are not
            // checked.
            sb.AppendLine(String.Format("Email Enabled?: {0}", !String.IsNullOrEmpty(EmailTo)));
            sb.AppendLine(String.Format("LogLevel: {0}", LogLevel));
            return sb.ToString();
        }
    }
}
