/*
 * String and numeric constants used when working with Google Drive: the MIME types that mark
 * folders and native Google document kinds, a wildcard MIME type, a backoff setting, a default
 * export type, and the root folder's name and description.
 */
namespace DalvaLin.Common
{
	public static class GoogleConstants
	{
		public const string GOOGLE_FOLDER_MIME_TYPE = "application/vnd.google-apps.folder";
		public const string GOOGLE_DEFAULT_MIME_TYPE = "*/*";

		public const int EXP_BACKOFF = 5;

        public const string GOOGLE_DOC_MIME_TYPE = "application/vnd.google-apps.document";
        public const string GOOGLE_KIX_MIME_TYPE = "application/vnd.google-apps.kix";
        public const string GOOGLE_PRESENT_MIME_TYPE = "application/vnd.google-apps.presentation";
        public const string GOOGLE_SHEET_MIME_TYPE = "application/vnd.google-apps.spreadsheet";
        public const string GOOGLE_DRAW_MIME_TYPE = "application/vnd.google-apps.drawing";
        public const string GOOGLE_FORM_MIME_TYPE = "application/vnd.google-apps.form";
        /// <summary>
        /// Equals the PDF Description in each export format enum.
        /// </summary>
        public const string DEFAULT_EXPORT_KEY = "application/pdf";

        /// <summary>
        /// Name and description of the folder a migration puts its items under, when none is given.
        /// </summary>
        public const string ROOT_FOLDER_NAME = "DalvaLin_Migration";
        public const string ROOT_FOLDER_DESCRIPTION = "Items migrated by DalvaLin.";
	}
}
