namespace DalvaLin.UserControls {
    partial class ConsoleWindow : DevExpress.XtraEditors.XtraUserControl {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private DevExpress.XtraEditors.MemoEdit _command;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            _command = new DevExpress.XtraEditors.MemoEdit();
            ((System.ComponentModel.ISupportInitialize)(_command.Properties)).BeginInit();
            SuspendLayout();
            // 
            // _command
            // 
            _command.Dock = System.Windows.Forms.DockStyle.Fill;
            _command.Location = new System.Drawing.Point(0, 0);
            _command.Name = "_command";
            _command.Properties.Appearance.Font = new System.Drawing.Font("Consolas", 9F);
            _command.Properties.Appearance.Options.UseFont = true;
            _command.Size = new System.Drawing.Size(551, 333);
            _command.TabIndex = 0;
            _command.KeyDown += new System.Windows.Forms.KeyEventHandler(this._command_KeyDown);
            // 
            // ConsoleWindow
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(this._command);
            Name = "ConsoleWindow";
            Size = new System.Drawing.Size(551, 333);
            ((System.ComponentModel.ISupportInitialize)(_command.Properties)).EndInit();
            ResumeLayout(false);

        }
        #endregion
    }
}
