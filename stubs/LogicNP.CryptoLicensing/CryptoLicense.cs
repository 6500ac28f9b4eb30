// Stand-in for LogicNP.CryptoLicensing: a licence that always refuses. No licence ever loads as valid,
// the evaluation dialog answers false; the machine code is computed from this machine.
using System;
using System.Collections;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;

namespace LogicNP.CryptoLicensing
{
    public enum LicenseStorageMode { ToFile }

    public enum LicenseStatus { NotValidated, Valid, InValid }

    public class CryptoLicense
    {
        public string FileStoragePath { get; set; }
        public string ValidationKey { get; set; }
        public LicenseStorageMode StorageMode { get; set; }
        public LicenseStatus Status { get; private set; }
        public string LicenseCode { get { return null; } }
        public int RemainingUsageDays { get { return 0; } }

        public bool Load()
        {
            // Load never reads FileStoragePath or checks ValidationKey, and always marks the
            // licence invalid, whereas the library validates a stored licence.
            Status = LicenseStatus.InValid;
            return false;
        }

        public bool IsEvaluationLicense() { return false; }

        public bool ShowEvaluationInfoDialog(string productName, string purchaseUrl) { return false; }

        public Hashtable ParseUserData(string headSegment) { return new Hashtable(); }

        public string GetLocalMachineCodeAsString()
        {
            var macs = NetworkInterface.GetAllNetworkInterfaces().Select(n => n.GetPhysicalAddress().ToString()).OrderBy(m => m);
            using (var sha = SHA1.Create())
            {
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + string.Join(",", macs)));
                return Convert.ToBase64String(hash);
            }
        }
    }
}
