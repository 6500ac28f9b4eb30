/*
 * Reads license files through the CryptoLicense library and reports license state, migration and
 * user limits, and a running total of migrated data kept in the registry. Every license object
 * comes from CreateLicense, which sets file storage and the validation key from the embedded
 * string table; the private IsValid extension calls Load before reading Status. Besides the given
 * file, a backup folder is consulted: some checks accept any good file there,
 * GetTotalMigrationLimit sums limits over distinct license codes, and
 * LoadDefaultOrLatestLicenseFile uses whichever of the given file and the newest backup was
 * written last.
 */
using EmbeddedResources;
using LogicNP.CryptoLicensing;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace DalvaLin.Licenses
{
    public static class License
    {
        private const string DefaultLicensePath = "DalvaLin.license";

        /// <summary>
        /// These values are read from the embedded string table the first time the class is used;
        /// each number is a byte offset into that table, not an index.
        /// </summary>
        private static readonly string BackupLicenseFolder = StringTable.ReadEmbeddedString(1);
        private static readonly string EvaluationFullVersion = StringTable.ReadEmbeddedString(18);
        private static readonly string HeadUserDataSegment = StringTable.ReadEmbeddedString(41);
        private static readonly string MigrationLimitKey = StringTable.ReadEmbeddedString(44);
        private static readonly string UserLimitKey = StringTable.ReadEmbeddedString(73);
        private static readonly string MigratedDataRegKeyPath = StringTable.ReadEmbeddedString(92);
        private static readonly string MigratedDataRegValueName = StringTable.ReadEmbeddedString(131);
        private static readonly string LicenseValidationKey = StringTable.ReadEmbeddedString(622);

        /// <summary>
        /// Only the newer of the given file and the newest backup file is checked, so a valid but
        /// older backup license is not considered here.
        /// </summary>
        public static bool IsValid(string file = DefaultLicensePath) => IsValid(LoadDefaultOrLatestLicenseFile(file));

        /// <summary>
        /// Returns true when no license that is both valid and non-evaluation is found, trying the
        /// given file first and then each backup file, and stopping at the first good one. Example:
        /// an evaluation main file plus one full valid backup returns false.
        /// </summary>
        public static bool IsInValidOrEvaluation(string file = DefaultLicensePath)
        {
            var license = CreateLicense(file);
            var valid = IsValid(license) && !license.IsEvaluationLicense();
            if (!valid)
            {
                if (Directory.Exists(BackupLicenseFolder))
                {
                    foreach (var f in Directory.EnumerateFiles(BackupLicenseFolder))
                    {
                        license = CreateLicense(f);
                        valid = IsValid(license) && !license.IsEvaluationLicense();
                        if (valid)
                        {
                            break;
                        }
                    }
                }
            }

            return !valid;
        }

        /// <summary>
        /// Nothing is shown and false is returned when the chosen file fails to load.
        /// </summary>
        public static bool ShowEvaluationInfoDialog(string purchaseUrl, string file = DefaultLicensePath)
        {
            var license = LoadDefaultOrLatestLicenseFile(file);
            if (license.Load())
            {
                return license.ShowEvaluationInfoDialog(EvaluationFullVersion, purchaseUrl);
            }

            return false;
        }

        #region getting license information

        /// <param name="license">The license.</param>
        public static long GetMigrationLimit(CryptoLicense license)
        {
            // The limit is read by key from the parsed user data; a non-string entry becomes null
            // through the as cast, and null, empty or non-numeric text all give 0.
            var data = license.ParseUserData(HeadUserDataSegment);
            var limit = data[MigrationLimitKey] as string;
            if(!string.IsNullOrEmpty(limit))
            {
                if(long.TryParse(limit, out long result))
                {
                    return result;
                }
            }
            return 0;
        }

        /// <summary>
        /// The set of license codes keeps copies of the same license from being counted twice.
        /// Example: a valid main license A with limit 100 and backups A (100) and B (50) give 150.
        /// </summary>
        public static long GetTotalMigrationLimit(string filePath = DefaultLicensePath)
        {
            var licenseCodes = new SortedSet<string>();
            var license = CreateLicense(filePath);
            if (IsValid(license))
            {
                licenseCodes.Add(license.LicenseCode);
            }

            var size = GetMigrationLimit(license);
            if (Directory.Exists(BackupLicenseFolder))
            {
                foreach (var f in Directory.EnumerateFiles(BackupLicenseFolder))
                {
                    license = CreateLicense(f);
                    if (IsValid(license))
                    {
                        if (licenseCodes.Add(license.LicenseCode))
                        {
                            size += GetMigrationLimit(license);
                        }
                    }
                }
            }

            return size;
        }

        /// <summary>
        /// Parsed like GetMigrationLimit but with the user limit key; missing or unparsable text
        /// gives 0.
        /// </summary>
        public static long GetUserLimit(CryptoLicense license)
        {
            var data = license.ParseUserData(HeadUserDataSegment);
            var limit = data[UserLimitKey] as string;
            if (!string.IsNullOrEmpty(limit))
            {
                if (long.TryParse(limit, out long result))
                {
                    return result;
                }
            }

            return 0;
        }

        public static long GetMigratedDataSize()
        {
            // CreateSubKey opens the key for writing or creates it, so the key exists after the
            // first call.
            using (var migratedDataKey = Registry.LocalMachine.CreateSubKey(MigratedDataRegKeyPath))
            {
                var val = migratedDataKey.GetValue(MigratedDataRegValueName);
                // Only a QWORD value boxes as long; a DWORD or string value counts as 0.
                return val is long ? Convert.ToInt64(val) : 0;
            }
        }

        /// <summary>
        /// Serializes the read-modify-write in AddMigratedDataSize within this process only; other
        /// processes writing the same value are not covered.
        /// </summary>
        private static readonly object MigratedDataRegKeyLock = new object();

        /// <summary>
        /// Adds the migrated data size.
        /// </summary>
        /// <param name="size">The size.</param>
        /// <returns>the total migrated data size</returns>
        public static long AddMigratedDataSize(long size)
        {
            // Without the lock, two concurrent adds could both read the same old total and one
            // addition would be lost. Example: stored 300, add 200, writes and returns 500.
            lock (MigratedDataRegKeyLock)
            {
                using (var migratedDataKey = Registry.LocalMachine.CreateSubKey(MigratedDataRegKeyPath))
                {
                    var val = migratedDataKey.GetValue(MigratedDataRegValueName);
                    long total = val is long ? Convert.ToInt64(val) : 0;
                    total += size;
                    migratedDataKey.SetValue(MigratedDataRegValueName, total, RegistryValueKind.QWord);
                    return total;
                }
            }
        }

        public static string BuildLicenseInformation()
        {
            var sb = new StringBuilder();
            var license = LoadDefaultOrLatestLicenseFile();
            if (IsValid(license))
            {
                sb.AppendLine($"License Status: {license.Status}");
                if (license.IsEvaluationLicense())
                {
                    sb.AppendLine("This is an evaluation license.");
                    sb.AppendLine($"Remaining Evaluation Days: {license.RemainingUsageDays}");
                }
                else
                {
                    sb.AppendLine("This is not an evaluation license.");
                }

                // Bytes are converted to megabytes. The "##.##" format drops a leading zero, so
                // 1,572,864 bytes prints as "1.5" and 524,288 bytes as ".5".
                var totalMigrationLimit = GetTotalMigrationLimit() / 1024.0 / 1024.0;
                if (totalMigrationLimit > 0)
                {
                    sb.AppendFormat($"Total Migration Limit {totalMigrationLimit.ToString("##.##")} MB");
                    sb.AppendLine();
                }

                var migratedDataSize = GetMigratedDataSize() / 1024.0 / 1024.0;
                if (migratedDataSize > 0)
                {
                    sb.AppendFormat($"Total Migrated {migratedDataSize.ToString("##.##")} MB");
                    sb.AppendLine();
                }

                sb.AppendLine();
                // No line break follows the machine ID; GetAboutInfo appends one.
                sb.AppendFormat($"Machine ID: {license.GetLocalMachineCodeAsString()}");
            }
            else
            {
                sb.AppendLine($"License is invalid.");
            }

            return sb.ToString();
        }

        public static string GetMachineId()
        {
            // A fresh license with no file loaded is enough, because the machine code depends only
            // on the local machine.
            var license = new CryptoLicense();
            return license.GetLocalMachineCodeAsString();
        }

        public static string GetAboutTitle()
        {
            // A load failure gives an empty title; Status is not checked, so a loaded but invalid
            // license still gets a title.
            var license = LoadDefaultOrLatestLicenseFile();
            if (license.Load())
            {
                if (!license.IsEvaluationLicense())
                {
                    return "DalvaLin Migration Tool";
                }
                else
                {
                    return "DalvaLin Migration Tool Evaluation";
                }
            }
            else
            {
                return string.Empty;
            }
        }

        public static string GetAboutInfo() => BuildLicenseInformation() + Environment.NewLine;
        #endregion

        private static CryptoLicense CreateLicense(string file = DefaultLicensePath)
        {
            var license = new CryptoLicense();
            license.FileStoragePath = file;
            license.ValidationKey = LicenseValidationKey;
            license.StorageMode = LicenseStorageMode.ToFile;
            return license;
        }

        /// <summary>
        /// When neither the given file nor any backup file exists, a license for the default path
        /// is still returned, and its Load then reads that path.
        /// </summary>
        private static CryptoLicense LoadDefaultOrLatestLicenseFile(string file = DefaultLicensePath)
        {
            FileInfo defaultFile = null;
            FileInfo latestBackupFile = null;
            if (File.Exists(file))
            {
                defaultFile = new FileInfo(file);
            }

            var backupFolder = new DirectoryInfo(BackupLicenseFolder);
            if (backupFolder.Exists)
            {
                if (backupFolder.GetFiles().Length > 0)
                {
                    var files = backupFolder.GetFiles();
                    // Any file in the backup folder counts; the newest by LastWriteTime is taken
                    // without filtering by name or extension.
                    latestBackupFile = files.OrderByDescending(f => f.LastWriteTime).First();
                }
            }

            var path = GetNewerFilePath(defaultFile, latestBackupFile);
            if (path != null)
            {
                return CreateLicense(path);
            }

            return CreateLicense(DefaultLicensePath);
        }

        /// <summary>
        /// Returns null only when both are null. Equal write times go to first, so the given file
        /// wins a tie with the backup.
        /// </summary>
        private static string GetNewerFilePath(FileSystemInfo first, FileSystemInfo second)
        {
            if (first == null && second == null)
            {
                return null;
            }

            if (first != null && second == null)
            {
                return first.FullName;
            }

            if (first == null)
            {
                return second.FullName;
            }

            if (!(first.LastWriteTime >= second.LastWriteTime))
            {
                return second.FullName;
            }

            return first.FullName;
        }

        /// <summary>
        /// Evaluation licenses can also report Valid, which is why callers that need a full license
        /// also test IsEvaluationLicense.
        /// </summary>
        private static bool IsValid(this CryptoLicense license)
        {
            if (license.Load())
            {
                return license.Status == LicenseStatus.Valid;
            }

            return false;
        }
    }
}
