using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceProcess;

namespace DalvaLin.MigrationService {
    /// <summary>
    /// DalvaLin data migration service
    /// </summary>
    public class MainService : ServiceBase
    {
        private System.ComponentModel.IContainer components = null;
        private readonly Logging.Logger logger_ = new Logging.Logger("DalvaLin.Service", Logging.LogEntryType.Info);
        private readonly List<ServiceHost> serviceHosts_ = new List<ServiceHost>();

        public MainService() {
            InitializeComponent();
            logger_.AddWriter(new Logging.EventLogWriter("DalvaLin", "Application"));
        }
        /// <summary>
        /// Starts the service
        /// </summary>
        public static void Start() {
            using (var service = new MainService()) {
                ServiceBase.Run(service);
            }
        }

        protected override void OnStart(string[] args) {
            logger_.Info("DalvaLin service is starting.");
            // find and open services
            var enumerable = AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(s => s.GetTypes())
                .Where(p => typeof(Core.IServiceAPI).IsAssignableFrom(p) && !p.IsAbstract);

            // Each implementing type needs a public parameterless constructor, because
            // Activator.CreateInstance builds it with no arguments.
            foreach (Core.IServiceAPI s in enumerable.Select(Activator.CreateInstance).OfType<Core.IServiceAPI>()) {
                // Hosting a given instance makes it a singleton, so WCF requires its
                // ServiceBehavior to use InstanceContextMode.Single or the host fails to open.
                var host = new ServiceHost(s, new Uri(s.Url));
                // Enable metadata publishing
                var metadata = new System.ServiceModel.Description.ServiceMetadataBehavior {
                    HttpGetEnabled = true,
                };
                // HttpGetEnabled without HttpGetUrl needs an http base address, so s.Url must use
                // http.
                host.Description.Behaviors.Add(metadata);
                serviceHosts_.Add(host);
                // Hosts open one after the other: Mono's HTTP listener table breaks when two hosts on
                // one port open at once.
                host.Open();
            }
            logger_.Info("DalvaLin service is started.");
        }

        protected override void OnStop() {
            logger_.Info("DalvaLin service is stopping.");
            //close hosts and release resources
            serviceHosts_.ForEach(h => {
                // Close the host before disposing its instance, so calls still in progress finish
                // first.
                h.Close();
                var api = (IDisposable)h.SingletonInstance;
                if (api != null) {
                    api.Dispose();
                }
            });
            logger_.Info("DalvaLin service is stopped.");
        }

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
            // 
            // MainService
            // 
            this.ServiceName = "DalvaLin";
        }

        #endregion
    }
}
