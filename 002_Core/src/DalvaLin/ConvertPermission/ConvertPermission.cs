/*
 * Converts a file-system access rule or a Google Drive permission into an Amazon S3 grant, or a
 * file-system rule into a Google Drive permission, picking the nearest level of access. Every
 * conversion passes the source account through MapAccount. An account that is missing from the
 * user mapping, or a null account, therefore ends the conversion with a KeyNotFoundException,
 * which SetItemPermissions catches and logs.
 */
using System.Collections.Generic;
using System.Security.AccessControl;
using Amazon.S3.Model;
using DalvaLin.Common;
using Permission = Google.Apis.Drive.v2.Data.Permission;

namespace DalvaLin.ConvertPermission
{
    /// <summary>
    /// Turns a source's access rule into the destination's, for the destination account that the
    /// user mapping gives; an unmapped account is a KeyNotFoundException.
    /// </summary>
    public static class ConvertPermission
    {
        public static S3Grant CotvertToAmazon(KeyValuePair<string, FileSystemRights> rule, IReadOnlyDictionary<string, string> userEmailMapping)
        {
            // FullControl is a set of several rights, so a rule must hold all of its bits to
            // become FULL_CONTROL. Otherwise any WriteData bit gives WRITE, and everything else
            // falls to READ, including a rule with only ReadData or no bits at all.
            var permission = (rule.Value & FileSystemRights.FullControl) == FileSystemRights.FullControl ? S3Permission.FULL_CONTROL
                : (rule.Value & FileSystemRights.WriteData) != 0 ? S3Permission.WRITE : S3Permission.READ;
            return new S3Grant { Grantee = new S3Grantee { EmailAddress = MapAccount(rule.Key, userEmailMapping) }, Permission = permission };
        }

        public static S3Grant CotvertToAmazon(Permission googlePermission, IReadOnlyDictionary<string, string> userEmailMapping)
        {
            // Owner becomes FULL_CONTROL and writer becomes WRITE; every other role, including a
            // null role, becomes READ.
            var permission = googlePermission.Role == GooglePermissionRole.PERMISSION_ROLE_OWNER ? S3Permission.FULL_CONTROL
                : googlePermission.Role == GooglePermissionRole.PERMISSION_ROLE_WRITER ? S3Permission.WRITE : S3Permission.READ;
            return new S3Grant { Grantee = new S3Grantee { EmailAddress = MapAccount(googlePermission.Value, userEmailMapping) }, Permission = permission };
        }

        /// <summary>
        /// Only writer or reader comes out: FullControl contains the WriteData bit, so a
        /// full-control rule becomes writer.
        /// </summary>
        public static Permission CotvertToGoogle(KeyValuePair<string, FileSystemRights> rule, IReadOnlyDictionary<string, string> userEmailMapping)
        {
            return new Permission
            {
                Type = GooglePermissionType.USER,
                Value = MapAccount(rule.Key, userEmailMapping),
                Role = (rule.Value & FileSystemRights.WriteData) != 0 ? GooglePermissionRole.PERMISSION_ROLE_WRITER : GooglePermissionRole.PERMISSION_ROLE_READER
            };
        }

        private static string MapAccount(string account, IReadOnlyDictionary<string, string> userEmailMapping)
        {
            string email;
            // The null check comes first because a null key would make a Dictionary's TryGetValue
            // throw ArgumentNullException; both cases end in the same KeyNotFoundException, whose
            // message names the account.
            if (account == null || !userEmailMapping.TryGetValue(account, out email))
                throw new KeyNotFoundException(string.Format("Account '{0}' has no destination user in the mapping file.", account));
            return email;
        }
    }
}
