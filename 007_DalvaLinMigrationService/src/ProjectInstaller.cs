/*
 * Starts the DalvaLin service right after installation commits and waits up to 60 seconds for it
 * to run; failures go to the event log instead of failing the install.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace DalvaLin.MigrationService {
    [RunInstaller(true)]
    public partial class ProjectInstaller : Installer {
        public ProjectInstaller() {
            // Creates siDalvaLinServiceInstaller, which OnCommitted reads for the service name.
            InitializeComponent();
        }

        protected override void OnCommitted(IDictionary savedState) {
            try {
                using (var controller = new ServiceController(siDalvaLinServiceInstaller.ServiceName)) {
                    controller.Start();
                    // A timeout here throws, so it is logged like a failed start.
                    controller.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(60));
                }
            }
            catch (Exception e) {
                // Eat up exception as we cannot rollback now
                System.Diagnostics.EventLog.WriteEntry("DalvaLin", String.Format("{0} Error: {1}, StackTrace: {2} ",
                    "The service could not be started. Please start the service manually.", e.Message, e.StackTrace),
                    System.Diagnostics.EventLogEntryType.Error);
            }
        }

     
    }
}
