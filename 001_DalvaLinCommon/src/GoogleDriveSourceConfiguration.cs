/*
 * Holds the settings for migrating from Google Drive: which items to take, and which format each
 * native Google kind (documents, spreadsheets, drawings and presentations) is exported to. Every
 * setting is a DataMember, so it travels with the serialized configuration, and the attributes
 * control how a property grid shows and edits it. Replace copies another configuration's values
 * into this one, and ToString gives a short text summary.
 */
using System;
using System.CodeDom;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Serialization;

namespace DalvaLin.Common 
{
	[DataContract]
	public class GoogleDriveSourceConfiguration : SourceConfiguration
	{
		public GoogleDriveSourceConfiguration() 
		{
		}

		[ReadOnly(true)]
        [DataMember]
		public override MigrationSourceType SourceType 
		{
			get { return MigrationSourceType.GoogleDrive; }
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

		/// <summary>
		/// When unset, this is All (value 0), which per its Description covers every item that is
		/// not trashed.
		/// </summary>
		private GoogleDriveItemStatus _itemStatus;
		[DataMember]
		[Category("Source Settings")]
		[Editor(typeof(DevExpress.XtraEditors.ComboBoxEdit), typeof(UITypeEditor))]
		[ReadOnly(false)]
		[Description("Specify the category of items to be migrated.")]
		[DisplayName("Item Status")]
		public GoogleDriveItemStatus ItemStatus
		{
			get { return _itemStatus; }
			set { _itemStatus = value; }
		}

		private GoogleDocExportFormat _docExportFormat;
		[DataMember]
		[Category("Google DOC Export Format")]
		[Editor(typeof(DevExpress.XtraEditors.ComboBoxEdit), typeof(UITypeEditor))]
		[ReadOnly(false)]
		[Description("Google documents export format.")]
		[DisplayName("Documents Export Format")]
		public GoogleDocExportFormat DocExportFormat
		{
			get { return _docExportFormat; }
			set { _docExportFormat = value; }
		}

        private GoogleSheetExportFormat _sheetsExportFormat;
        [DataMember]
        [Category("Google DOC Export Format")]
        [Editor(typeof(DevExpress.XtraEditors.ComboBoxEdit), typeof(UITypeEditor))]
        [ReadOnly(false)]
        [Description("Google spreadsheets export format.")]
        [DisplayName("Spreadsheets Export Format")]
        public GoogleSheetExportFormat SheetExportFormat
        {
            get { return _sheetsExportFormat; }
            set { _sheetsExportFormat = value; }
        }

        private GoogleDrawExportFormat _drawExportFormat;
        [DataMember]
        [Category("Google DOC Export Format")]
        [Editor(typeof(DevExpress.XtraEditors.ComboBoxEdit), typeof(UITypeEditor))]
        [ReadOnly(false)]
        [Description("Google drawings export format.")]
        [DisplayName("Drawings Export Format")]
        public GoogleDrawExportFormat DrawExportFormat
        {
            get { return _drawExportFormat; }
            set { _drawExportFormat = value; }
        }

        private GooglePresentExportFormat _presentExportFormat;
        [DataMember]
        [Category("Google DOC Export Format")]
        [Editor(typeof(DevExpress.XtraEditors.ComboBoxEdit), typeof(UITypeEditor))]
        [ReadOnly(false)]
        [Description("Google presentations export format.")]
        [DisplayName("Presentations Export Format")]
        public GooglePresentExportFormat PresentExportFormat
        {
            get { return _presentExportFormat; }
            set { _presentExportFormat = value; }
        }

		/// <summary>
		/// The Google-specific settings are copied only when the argument is a
		/// GoogleDriveSourceConfiguration, and any other kind contributes just its
		/// AuthorizationData. The argument must not be null, because AuthorizationData is read from
		/// it unconditionally.
		/// </summary>
		public override void Replace(SourceConfiguration sourceConfiguration)
		{
			var googleSourceConfiguration = sourceConfiguration as GoogleDriveSourceConfiguration;
			if (googleSourceConfiguration != null)
			{
				ItemStatus = googleSourceConfiguration.ItemStatus;

                DocExportFormat = googleSourceConfiguration.DocExportFormat;
			    SheetExportFormat = googleSourceConfiguration.SheetExportFormat;
			    DrawExportFormat = googleSourceConfiguration.DrawExportFormat;
			    PresentExportFormat = googleSourceConfiguration.PresentExportFormat;
			}

			AuthorizationData = sourceConfiguration.AuthorizationData;
		}

		/// <summary>
		/// Nothing is cleared here, so all settings keep their values.
		/// </summary>
		public override void Reset()
		{
		}

		/// <summary>
		/// Only ItemStatus is written after the heading, so the export formats and authorization
		/// data are left out of the summary.
		/// </summary>
		public override string ToString()
		{
			var sb = new StringBuilder();
			var row = sb.AppendLine("Migration Source Configuration:");
			sb.AppendLine(String.Format("Google Drive Item Status: {0}", ItemStatus));

			return (sb.ToString());
		}
	}
}
