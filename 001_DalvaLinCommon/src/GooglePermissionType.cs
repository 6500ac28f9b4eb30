/*
 * Google Drive permission grantee kinds: a single user, a group or a whole domain.
 */
namespace DalvaLin.Common
{
	public static class GooglePermissionType
	{
		public const string USER = "user";
		public const string GROUP = "group";
		public const string DOMAIN = "domain";
	}
}
