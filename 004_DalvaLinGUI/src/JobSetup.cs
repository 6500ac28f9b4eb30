/*
 * Provides a dialog that edits a JobConfiguration through three property grids: one for general
 * settings, one for the source sub-configuration and one for the destination sub-configuration.
 * The constructor binds each grid to its object and fills the two type combos from enum
 * descriptions. It then preselects each combo from the existing sub-configuration and only
 * afterwards attaches the change handlers. Picking a different type replaces that
 * sub-configuration with a fresh object of the chosen class and rebinds its grid. OK validates the
 * active grid, checks the source/destination pair and raises Confirmed before closing with
 * DialogResult.OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DalvaLin.Common;
using DalvaLin.Utils;
using DevExpress.XtraGrid.Columns;
using DalvaLin.Interpreters;

namespace DalvaLin.GUI
{
    public class JobSetup : XtraForm
    {
        /// <summary>
        /// Disposed together with the form in Dispose, when it is not null.
        /// </summary>
        private IContainer components;
        private DevExpress.XtraTab.XtraTabControl tcSetup;
        private DevExpress.XtraTab.XtraTabPage tpGeneral;
        private DevExpress.XtraTab.XtraTabPage tpSource;
        private LabelControl lblSourceType;
        private PanelControl pcSourcePropertyPanel;
        private DevExpress.XtraVerticalGrid.PropertyGridControl pgcSourcePropertyEditor;
        private DevExpress.XtraVerticalGrid.PropertyDescriptionControl pdcSourceDescription;
        private ComboBoxEdit cbSourceType;
        private DevExpress.XtraTab.XtraTabPage tpDestination;
        private LabelControl lblDestinationType;
        private ComboBoxEdit cbDestinationType;
        private PanelControl pcDestinationPropertyPanel;
        private DevExpress.XtraVerticalGrid.PropertyGridControl pgcDestinationPropertyEditor;
        private DevExpress.XtraVerticalGrid.PropertyDescriptionControl pdcDestinationDescription;
        private SimpleButton btnCancel;
        private SimpleButton btnOK;
        private DevExpress.XtraVerticalGrid.PropertyGridControl pgcGeneral;
        private DevExpress.XtraVerticalGrid.PropertyDescriptionControl pdgGeneral;

        public JobSetup(JobConfiguration configuration = null)
        {
            InitializeComponent();

            // With no argument, the dialog edits a new default configuration, and Configuration
            // exposes the edited object to the caller afterwards.
            Configuration = configuration ?? new JobConfiguration();

            pgcGeneral.SelectedObject = Configuration;
            pgcSourcePropertyEditor.SelectedObject = Configuration.SourceConfiguration;
            pgcDestinationPropertyEditor.SelectedObject = Configuration.DestinationConfiguration;

            // RetrieveFields rebuilds the grid rows from SelectedObject, so it has to follow every
            // change of SelectedObject, as the type handlers also do.
            pgcGeneral.RetrieveFields();
            pgcSourcePropertyEditor.RetrieveFields();
            pgcDestinationPropertyEditor.RetrieveFields();

            // Only values with a non-empty description become items. Later code casts the combo
            // index straight back to the enum, so each item's position must equal its enum value's
            // integer.
            foreach (MigrationSourceType migrationSourceType in Enum.GetValues(typeof(MigrationSourceType)))
            {
                var description = migrationSourceType.GetDescription();
                if (!string.IsNullOrEmpty(description))
                    cbSourceType.Properties.Items.Add(migrationSourceType.GetDescription());
            }

            foreach (MigrationDestinationType migrationDestinationType in Enum.GetValues(typeof(MigrationDestinationType)))
            {
                var description = migrationDestinationType.GetDescription();
                if (!string.IsNullOrEmpty(description))
                    cbDestinationType.Properties.Items.Add(migrationDestinationType.GetDescription());
            }

            // Either sub-configuration may be null, and then its combo stays unselected.
            if (Configuration.SourceConfiguration != null)
            {
                cbSourceType.SelectedIndex = (int)Configuration.SourceConfiguration.SourceType;
            }

            if (Configuration.DestinationConfiguration != null)
            {
                cbDestinationType.SelectedIndex = (int)Configuration.DestinationConfiguration.DestinationType;
            }

            // These handlers are attached after the preselection above, so setting SelectedIndex
            // there does not replace the passed-in sub-configurations with fresh defaults.
            cbSourceType.SelectedIndexChanged += SourceTypeSelectedIndexChanged;
            cbDestinationType.SelectedIndexChanged += DestinationTypeSelectedIndexChanged;
        }

        public JobConfiguration Configuration { get; private set; }

        /// <summary>
        /// The getter reads only the OK button. The setter disables the OK button and all three
        /// grids, and locks the type combos through TypeReadOnly.
        /// </summary>
        public bool ReadOnly
        {
            get { return !(btnOK.Enabled); }
            set
            {
                btnOK.Enabled = pgcSourcePropertyEditor.Enabled =
                    pgcDestinationPropertyEditor.Enabled = pgcGeneral.Enabled = !value;
                TypeReadOnly = value;
            }
        }

        /// <summary>
        /// Can be set on its own to lock only the two type combos while the grids stay editable.
        /// </summary>
        public bool TypeReadOnly
        {
            get { return !(cbSourceType.Enabled); }
            set { cbSourceType.Enabled = cbDestinationType.Enabled = !value; }
        }

        /// <summary>
        /// Any value edited in the previous source object is discarded for a new default instance.
        /// An index with no matching case keeps the current object but still rebinds the grid.
        /// </summary>
        private void SourceTypeSelectedIndexChanged(object sender, EventArgs e)
        {
            switch ((MigrationSourceType)cbSourceType.SelectedIndex)
            {
                case MigrationSourceType.FileSystem:
                    Configuration.SourceConfiguration = new FileSystemSourceConfiguration();
                    break;

                case MigrationSourceType.GoogleDrive:
                    Configuration.SourceConfiguration = new GoogleDriveSourceConfiguration();
                    break;

                case MigrationSourceType.SkyDrive:
                    Configuration.SourceConfiguration = new SkyDriveSourceConfiguration();
                    break;
            }

            pgcSourcePropertyEditor.SelectedObject = Configuration.SourceConfiguration;
            pgcSourcePropertyEditor.RetrieveFields();
        }

        private void DestinationTypeSelectedIndexChanged(object sender, EventArgs e)
        {
            switch ((MigrationDestinationType)cbDestinationType.SelectedIndex)
            {
                case MigrationDestinationType.GoogleDrive:
                    Configuration.DestinationConfiguration = new GoogleDriveDestinationConfiguration();
                    break;

                case MigrationDestinationType.GoogleDriveSvcAccount:
                    Configuration.DestinationConfiguration = new GoogleDriveSvcAccountDestinationConfiguration();
                    break;

                case MigrationDestinationType.Amazon:
                    Configuration.DestinationConfiguration = new AmazonS3DestinationConfiguration();
                    break;

                case MigrationDestinationType.Dropbox:
                    Configuration.DestinationConfiguration = new DropboxDestinationConfiguration();
                    break;
            }

            pgcDestinationPropertyEditor.SelectedObject = Configuration.DestinationConfiguration;
            pgcDestinationPropertyEditor.RetrieveFields();
        }



        public event JobSetupConfirmation Confirmed;

		/// <summary>
		/// Copying the delegate to a local keeps the null check and the call on the same handler
		/// list.
		/// </summary>
		private void OnConfirmed(System.ComponentModel.CancelEventArgs e)
        {
            JobSetupConfirmation confirmed = Confirmed;
            if (confirmed != null) confirmed(this, e);
        }

        private void OKClick(object sender, EventArgs e)
        {
            // In this mode, a control that loses focus runs its validation, and a failed
            // validation keeps the focus where it is.
            AutoValidate = AutoValidate.EnablePreventFocusChange;

            // Focusing the grid on the visible tab makes the later btnOK.Focus() take focus away
            // from it, so that grid is the one validated. Indexes 0, 1 and 2 follow the order
            // General, Source, Destination.
            switch (tcSetup.SelectedTabPageIndex)
            {
                case 0:
                    pgcGeneral.Focus();
                    break;

                case 1:
                    pgcSourcePropertyEditor.Focus();
                    break;

                case 2:
                    pgcDestinationPropertyEditor.Focus();
                    break;
            }

            // The compatibility check runs before validation and before the Confirmed event. An
            // incompatible pair leaves the dialog open with validation switched off again.
            if (!ValidateCompatibility())
            {
                AutoValidate = AutoValidate.Disable;
                return;
            }

            // Focus returns false when validation of the grid keeps the focus, and the dialog then
            // stays open.
            if (btnOK.Focus())
            {
                var args = new CancelEventArgs();
                // Subscribers can set Cancel to keep the dialog open. DialogResult is then left
                // unset and validation is switched off again.
                OnConfirmed(args);
                if (args.Cancel)
                {
                    AutoValidate = AutoValidate.Disable;
                    return;
                }

                // Setting DialogResult closes the form when it is shown modally.
                DialogResult = System.Windows.Forms.DialogResult.OK;
            }
            else
            {
                // Validation is switched back off so that ordinary focus moves elsewhere in the
                // dialog do not trigger it.
                AutoValidate = AutoValidate.Disable;
            }

        }

        /// <summary>
        /// Reads the combo indexes instead of the configuration objects. The warning is shown here,
        /// and the caller only sees the false result.
        /// </summary>
        private bool ValidateCompatibility()
        {
            var sourceType = (MigrationSourceType)cbSourceType.SelectedIndex;
            var destType = (MigrationDestinationType)cbDestinationType.SelectedIndex;

            // This is the only rejected pair: a GoogleDrive source with a
            // GoogleDriveSvcAccount destination.
            if (sourceType == MigrationSourceType.GoogleDrive && destType == MigrationDestinationType.GoogleDriveSvcAccount)
            {
                MsgUtils.ShowWarningMessage("Source not compatible with destination.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Releases the component container only on explicit disposal and then defers to the base
        /// form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout. Each description control is linked to its grid through PropertyGrid.
        /// The form starts with AutoValidate disabled, Enter maps to btnOK so it runs OKClick, and
        /// Escape maps to btnCancel, whose DialogResult.Cancel closes the form without raising
        /// Confirmed.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(JobSetup));
            tcSetup = new DevExpress.XtraTab.XtraTabControl();
            tpGeneral = new DevExpress.XtraTab.XtraTabPage();
            pgcGeneral = new DevExpress.XtraVerticalGrid.PropertyGridControl();
            pdgGeneral = new DevExpress.XtraVerticalGrid.PropertyDescriptionControl();
            tpSource = new DevExpress.XtraTab.XtraTabPage();
            lblSourceType = new LabelControl();
            pcSourcePropertyPanel = new PanelControl();
            pgcSourcePropertyEditor = new DevExpress.XtraVerticalGrid.PropertyGridControl();
            pdcSourceDescription = new DevExpress.XtraVerticalGrid.PropertyDescriptionControl();
            cbSourceType = new ComboBoxEdit();
            tpDestination = new DevExpress.XtraTab.XtraTabPage();
            lblDestinationType = new LabelControl();
            cbDestinationType = new ComboBoxEdit();
            pcDestinationPropertyPanel = new PanelControl();
            pgcDestinationPropertyEditor = new DevExpress.XtraVerticalGrid.PropertyGridControl();
            pdcDestinationDescription = new DevExpress.XtraVerticalGrid.PropertyDescriptionControl();
            btnCancel = new SimpleButton();
            btnOK = new SimpleButton();
            ((ISupportInitialize)tcSetup).BeginInit();
            tcSetup.SuspendLayout();
            tpGeneral.SuspendLayout();
            ((ISupportInitialize)pgcGeneral).BeginInit();
            tpSource.SuspendLayout();
            ((ISupportInitialize)pcSourcePropertyPanel).BeginInit();
            pcSourcePropertyPanel.SuspendLayout();
            ((ISupportInitialize)pgcSourcePropertyEditor).BeginInit();
            ((ISupportInitialize)cbSourceType.Properties).BeginInit();
            tpDestination.SuspendLayout();
            ((ISupportInitialize)cbDestinationType.Properties).BeginInit();
            ((ISupportInitialize)pcDestinationPropertyPanel).BeginInit();
            pcDestinationPropertyPanel.SuspendLayout();
            ((ISupportInitialize)pgcDestinationPropertyEditor).BeginInit();
            SuspendLayout();
            // 
            // tcSetup
            // 
            tcSetup.Dock = DockStyle.Top;
            tcSetup.Location = new Point(0, 0);
            tcSetup.Name = "tcSetup";
            tcSetup.SelectedTabPage = tpGeneral;
            tcSetup.Size = new Size(395, 463);
            tcSetup.TabIndex = 0;
            tcSetup.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] { tpGeneral, tpSource, tpDestination });
            // 
            // tpGeneral
            // 
            tpGeneral.Controls.Add(pgcGeneral);
            tpGeneral.Controls.Add(pdgGeneral);
            tpGeneral.Name = "tpGeneral";
            tpGeneral.Size = new Size(389, 435);
            tpGeneral.Text = "General";
            // 
            // pgcGeneral
            // 
            pgcGeneral.Dock = DockStyle.Fill;
            pgcGeneral.Location = new Point(0, 0);
            pgcGeneral.Name = "pgcGeneral";
            pgcGeneral.OptionsBehavior.PropertySort = DevExpress.XtraVerticalGrid.PropertySort.NoSort;
            pgcGeneral.OptionsBehavior.ResizeRowHeaders = false;
            pgcGeneral.OptionsBehavior.ResizeRowValues = false;
            pgcGeneral.Size = new Size(389, 370);
            pgcGeneral.TabIndex = 5;
            // 
            // pdgGeneral
            // 
            pdgGeneral.Dock = DockStyle.Bottom;
            pdgGeneral.Location = new Point(0, 370);
            pdgGeneral.Name = "pdgGeneral";
            pdgGeneral.PropertyGrid = pgcGeneral;
            pdgGeneral.Size = new Size(389, 65);
            pdgGeneral.TabIndex = 4;
            pdgGeneral.TabStop = false;
            // 
            // tpSource
            // 
            tpSource.Controls.Add(lblSourceType);
            tpSource.Controls.Add(pcSourcePropertyPanel);
            tpSource.Controls.Add(cbSourceType);
            tpSource.Name = "tpSource";
            tpSource.Size = new Size(363, 435);
            tpSource.Text = "Source";
            // 
            // lblSourceType
            // 
            lblSourceType.Location = new Point(10, 25);
            lblSourceType.Name = "lblSourceType";
            lblSourceType.Size = new Size(64, 13);
            lblSourceType.TabIndex = 4;
            lblSourceType.Text = "Source Type:";
            // 
            // pcSourcePropertyPanel
            // 
            pcSourcePropertyPanel.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            pcSourcePropertyPanel.Controls.Add(pgcSourcePropertyEditor);
            pcSourcePropertyPanel.Controls.Add(pdcSourceDescription);
            pcSourcePropertyPanel.Dock = DockStyle.Bottom;
            pcSourcePropertyPanel.Location = new Point(0, 65);
            pcSourcePropertyPanel.Name = "pcSourcePropertyPanel";
            pcSourcePropertyPanel.Size = new Size(363, 370);
            pcSourcePropertyPanel.TabIndex = 3;
            // 
            // pgcSourcePropertyEditor
            // 
            pgcSourcePropertyEditor.Dock = DockStyle.Fill;
            pgcSourcePropertyEditor.Location = new Point(0, 0);
            pgcSourcePropertyEditor.Name = "pgcSourcePropertyEditor";
            pgcSourcePropertyEditor.OptionsBehavior.PropertySort = DevExpress.XtraVerticalGrid.PropertySort.NoSort;
            pgcSourcePropertyEditor.OptionsBehavior.ResizeRowHeaders = false;
            pgcSourcePropertyEditor.OptionsBehavior.ResizeRowValues = false;
            pgcSourcePropertyEditor.Size = new Size(363, 310);
            pgcSourcePropertyEditor.TabIndex = 3;
            // 
            // pdcSourceDescription
            // 
            pdcSourceDescription.Dock = DockStyle.Bottom;
            pdcSourceDescription.Location = new Point(0, 310);
            pdcSourceDescription.Name = "pdcSourceDescription";
            pdcSourceDescription.PropertyGrid = pgcSourcePropertyEditor;
            pdcSourceDescription.Size = new Size(363, 60);
            pdcSourceDescription.TabIndex = 2;
            pdcSourceDescription.TabStop = false;
            // 
            // cbSourceType
            // 
            cbSourceType.Location = new Point(80, 22);
            cbSourceType.Name = "cbSourceType";
            cbSourceType.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
            cbSourceType.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            cbSourceType.Size = new Size(255, 20);
            cbSourceType.TabIndex = 2;
            // 
            // tpDestination
            // 
            tpDestination.Controls.Add(lblDestinationType);
            tpDestination.Controls.Add(cbDestinationType);
            tpDestination.Controls.Add(pcDestinationPropertyPanel);
            tpDestination.Name = "tpDestination";
            tpDestination.Size = new Size(363, 435);
            tpDestination.Text = "Destination";
            // 
            // lblDestinationType
            // 
            lblDestinationType.Location = new Point(10, 25);
            lblDestinationType.Name = "lblDestinationType";
            lblDestinationType.Size = new Size(85, 13);
            lblDestinationType.TabIndex = 6;
            lblDestinationType.Text = "Destination Type:";
            // 
            // cbDestinationType
            // 
            cbDestinationType.Location = new Point(101, 22);
            cbDestinationType.Name = "cbDestinationType";
            cbDestinationType.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo) });
            cbDestinationType.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            cbDestinationType.Size = new Size(234, 20);
            cbDestinationType.TabIndex = 5;
            // 
            // pcDestinationPropertyPanel
            // 
            pcDestinationPropertyPanel.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            pcDestinationPropertyPanel.Controls.Add(pgcDestinationPropertyEditor);
            pcDestinationPropertyPanel.Controls.Add(pdcDestinationDescription);
            pcDestinationPropertyPanel.Dock = DockStyle.Bottom;
            pcDestinationPropertyPanel.Location = new Point(0, 65);
            pcDestinationPropertyPanel.Name = "pcDestinationPropertyPanel";
            pcDestinationPropertyPanel.Size = new Size(363, 370);
            pcDestinationPropertyPanel.TabIndex = 4;
            // 
            // pgcDestinationPropertyEditor
            // 
            pgcDestinationPropertyEditor.Dock = DockStyle.Fill;
            pgcDestinationPropertyEditor.Location = new Point(0, 0);
            pgcDestinationPropertyEditor.Name = "pgcDestinationPropertyEditor";
            pgcDestinationPropertyEditor.OptionsBehavior.PropertySort = DevExpress.XtraVerticalGrid.PropertySort.NoSort;
            pgcDestinationPropertyEditor.OptionsBehavior.ResizeRowHeaders = false;
            pgcDestinationPropertyEditor.OptionsBehavior.ResizeRowValues = false;
            pgcDestinationPropertyEditor.Size = new Size(363, 268);
            pgcDestinationPropertyEditor.TabIndex = 3;
            // 
            // pdcDestinationDescription
            // 
            pdcDestinationDescription.Dock = DockStyle.Bottom;
            pdcDestinationDescription.Location = new Point(0, 268);
            pdcDestinationDescription.Name = "pdcDestinationDescription";
            pdcDestinationDescription.PropertyGrid = pgcDestinationPropertyEditor;
            pdcDestinationDescription.Size = new Size(363, 102);
            pdcDestinationDescription.TabIndex = 2;
            pdcDestinationDescription.TabStop = false;
            // 
            // btnCancel
            // 
            btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            btnCancel.Location = new Point(227, 469);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(75, 23);
            btnCancel.TabIndex = 1;
            btnCancel.Text = "&Cancel";
            // 
            // btnOK
            // 
            btnOK.Location = new Point(308, 469);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(75, 23);
            btnOK.TabIndex = 2;
            btnOK.Text = "&OK";
            btnOK.Click += OKClick;
            // 
            // JobSetup
            // 
            AcceptButton = btnOK;
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            AutoValidate = AutoValidate.Disable;
            CancelButton = btnCancel;
            ClientSize = new Size(395, 501);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            Controls.Add(tcSetup);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            Icon = (Icon)resources.GetObject("$this.Icon");
            MaximizeBox = false;
            MinimizeBox = false;
            MinimumSize = new Size(340, 520);
            Name = "JobSetup";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Job Configuration";
            ((ISupportInitialize)tcSetup).EndInit();
            tcSetup.ResumeLayout(false);
            tpGeneral.ResumeLayout(false);
            ((ISupportInitialize)pgcGeneral).EndInit();
            tpSource.ResumeLayout(false);
            tpSource.PerformLayout();
            ((ISupportInitialize)pcSourcePropertyPanel).EndInit();
            pcSourcePropertyPanel.ResumeLayout(false);
            ((ISupportInitialize)pgcSourcePropertyEditor).EndInit();
            ((ISupportInitialize)cbSourceType.Properties).EndInit();
            tpDestination.ResumeLayout(false);
            tpDestination.PerformLayout();
            ((ISupportInitialize)cbDestinationType.Properties).EndInit();
            ((ISupportInitialize)pcDestinationPropertyPanel).EndInit();
            pcDestinationPropertyPanel.ResumeLayout(false);
            ((ISupportInitialize)pgcDestinationPropertyEditor).EndInit();
            ResumeLayout(false);
        }
    }
}
