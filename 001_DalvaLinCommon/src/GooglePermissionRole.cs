/*
 * Google Drive permission role names, where reader and writer match the GoogleDriveItemOwnerInDest
 * descriptions.
 */
namespace DalvaLin.Common
{
	public static class GooglePermissionRole
	{
		public const string PERMISSION_ROLE_OWNER = "owner";
		public const string PERMISSION_ROLE_WRITER = "writer";
		public const string PERMISSION_ROLE_READER = "reader";
	}
}
