using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace DalvaLin.MigrationService {
    public partial class ProjectInstaller {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.ServiceProcess.ServiceProcessInstaller spiDalvaLinInstaller;
        private System.ServiceProcess.ServiceInstaller siDalvaLinServiceInstaller;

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

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {

            this.spiDalvaLinInstaller = new System.ServiceProcess.ServiceProcessInstaller();
            this.siDalvaLinServiceInstaller = new System.ServiceProcess.ServiceInstaller();

            // 
            // spiDalvaLinInstaller
            // 
            this.spiDalvaLinInstaller.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
            this.spiDalvaLinInstaller.Password = null;
            this.spiDalvaLinInstaller.Username = null;


            // 
            // siDalvaLinServiceInstaller
            // 
            this.siDalvaLinServiceInstaller.Description = "DalvaLin data migration services";
            this.siDalvaLinServiceInstaller.DisplayName = "DalvaLin";
            this.siDalvaLinServiceInstaller.ServiceName = "DalvaLin";
            this.siDalvaLinServiceInstaller.StartType = System.ServiceProcess.ServiceStartMode.Automatic;

            // 
            // ProjectInstaller
            // 
            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.spiDalvaLinInstaller,
            this.siDalvaLinServiceInstaller});
        }

        #endregion
    }
}
