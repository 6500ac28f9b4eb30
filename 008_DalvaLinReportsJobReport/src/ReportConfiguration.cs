/*
 * A fixed-size dialog collects a report name and a destination folder, and passes both to
 * Configure subscribers when OK is pressed. The folder box is read-only, so it is filled only
 * through the folder browser. OkClick requires both fields to be non-empty. It reports the first
 * missing one and keeps the dialog open, otherwise it raises Configure and closes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DalvaLin.Utils;

namespace DalvaLin.Reports.JobReport
{
    public class ReportConfiguration : DevExpress.XtraEditors.XtraForm
    {
        private IContainer components;
        private LabelControl lblReportName;
        private TextEdit txtReportName;
        private LabelControl lblReportFolder;
        private TextEdit txtReportFolder;
        private SimpleButton btnBrowse;
        private SimpleButton btnOK;

        public ReportConfiguration()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only an OK result replaces the folder text; cancelling keeps whatever was chosen before.
        /// </summary>
        private void BrowseClick(object sender, EventArgs e)
        {
            using (var dialog = new FolderBrowserDialog())
            {
                dialog.Description = "Select report location";
                var dialogResult = dialog.ShowDialog();
                if (dialogResult == DialogResult.OK)
                {
                    txtReportFolder.Text = dialog.SelectedPath;
                }
            }
        }

        private void OkClick(object sender, EventArgs e)
        {
            // Whitespace-only names pass this check; with both fields empty only the name error is
            // shown.
            if (string.IsNullOrEmpty(txtReportName.Text))
            {
                MsgUtils.ShowErrorMessage("Please fill report name.");
                return;
            }
            if (string.IsNullOrEmpty(txtReportFolder.Text))
            {
                MsgUtils.ShowErrorMessage("Please select report folder.");
                return;
            }
            // Without a subscriber the dialog still closes and the entered values are lost.
            if (Configure != null)
            {
                Configure(this, new ReportLocationEventArgs
                    {
                        ReportPath = txtReportFolder.Text,
                        ReportName = txtReportName.Text
                    });
            }
            this.Close();
        }

        public event OnReportConfirmation Configure;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(ReportConfiguration));
            this.lblReportName = new LabelControl();
            this.txtReportName = new TextEdit();
            this.lblReportFolder = new LabelControl();
            this.txtReportFolder = new TextEdit();
            this.btnBrowse = new SimpleButton();
            this.btnOK = new SimpleButton();
            ((ISupportInitialize)(this.txtReportName.Properties)).BeginInit();
            ((ISupportInitialize)(this.txtReportFolder.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // lblReportName
            // 
            this.lblReportName.Location = new Point(13, 24);
            this.lblReportName.Name = "lblReportName";
            this.lblReportName.Size = new Size(67, 13);
            this.lblReportName.TabIndex = 0;
            this.lblReportName.Text = "Report Name:";
            // 
            // txtReportName
            // 
            this.txtReportName.Location = new Point(97, 21);
            this.txtReportName.Name = "txtReportName";
            this.txtReportName.Size = new Size(187, 20);
            this.txtReportName.TabIndex = 1;
            // 
            // lblReportFolder
            // 
            this.lblReportFolder.Location = new Point(13, 62);
            this.lblReportFolder.Name = "lblReportFolder";
            this.lblReportFolder.Size = new Size(70, 13);
            this.lblReportFolder.TabIndex = 2;
            this.lblReportFolder.Text = "Report Folder:";
            // 
            // txtReportFolder
            // 
            this.txtReportFolder.Location = new Point(97, 59);
            this.txtReportFolder.Name = "txtReportFolder";
            this.txtReportFolder.Properties.ReadOnly = true;
            this.txtReportFolder.Size = new Size(187, 20);
            this.txtReportFolder.TabIndex = 3;
            // 
            // btnBrowse
            // 
            this.btnBrowse.Location = new Point(290, 56);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new Size(49, 23);
            this.btnBrowse.TabIndex = 4;
            this.btnBrowse.Text = "...";
            this.btnBrowse.Click += new EventHandler(this.BrowseClick);
            // 
            // btnOK
            // 
            this.btnOK.Location = new Point(264, 102);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 23);
            this.btnOK.TabIndex = 5;
            this.btnOK.Text = "&OK";
            this.btnOK.Click += new EventHandler(this.OkClick);
            // 
            // ReportConfiguration
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(362, 141);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnBrowse);
            this.Controls.Add(this.txtReportFolder);
            this.Controls.Add(this.lblReportFolder);
            this.Controls.Add(this.txtReportName);
            this.Controls.Add(this.lblReportName);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ReportConfiguration";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Report Configuration";
            ((ISupportInitialize)(this.txtReportName.Properties)).EndInit();
            ((ISupportInitialize)(this.txtReportFolder.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Carries the folder and the name separately, exactly as entered; they are not combined
        /// into one path here.
        /// </summary>
        public sealed class ReportLocationEventArgs : EventArgs
        {
            public string ReportName { get; set; }

            public string ReportPath { get; set; }
        }
    }

    public delegate void OnReportConfirmation(object sender, ReportConfiguration.ReportLocationEventArgs e);
}
