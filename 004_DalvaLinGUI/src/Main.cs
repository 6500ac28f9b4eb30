/*
 * Hosts the main window: a grid of jobs fetched from a job service, buttons that act on the
 * focused job, and a console tab that evaluates Tcl commands. The grid is bound once to the jobs
 * list. RefreshJobs clears and refills that list from the service, and each button handler that
 * changes a job ends by calling it, so the grid shows the service's new state. The refresh timer
 * is started only at the end of RefreshJobs and is stopped at each tick before the call, so a
 * refresh that throws leaves it stopped. Form Load is wired to RefreshTick, so the first list is
 * fetched when the form loads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.ServiceModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DalvaLin.Common;
using DalvaLin.GUI.ClientAPI;
using DalvaLin.GUI.ModelEntities;
using DalvaLin.GUI.ReportAPI;
using DalvaLin.Interpreters.Tcl;
using DalvaLin.Reports.JobReport;
using DalvaLin.UserControls;
using DalvaLin.Utils;

namespace DalvaLin.GUI
{
    public class Main : XtraForm
    {
        private IContainer components;
        private DevExpress.XtraTab.XtraTabControl tcMain;
        private DevExpress.XtraTab.XtraTabPage tpJobs;
        private DevExpress.XtraTab.XtraTabPage tpConsole;
        private PanelControl pcButtons;
        private SimpleButton btnNew;
        private SimpleButton btnEdit;
        private SimpleButton btnStart;
        private SimpleButton btnStop;
        private SimpleButton btnReset;
        private SimpleButton btnDelete;
        private SimpleButton btnReport;
        private SimpleButton btnAbout;
        private DevExpress.XtraGrid.GridControl gcJobs;
        private DevExpress.XtraGrid.Views.Grid.GridView gvJobs;
        private GridColumn gcolStatus;
        private GridColumn gcolName;
        private GridColumn gcolSourceType;
        private GridColumn gcolDestinationType;
        private GridColumn gcolDescription;
        private GridColumn gcolProgress;
        private ConsoleWindow cwConsole;
        private Timer tmrRefresh;

        /// <summary>
        /// Both service clients live as long as the form and are shared by all handlers; every job
        /// action goes through client, and only the report button uses reports.
        /// </summary>
        private readonly ClientAPIClient client = new ClientAPIClient();
        private readonly ReportAPIClient reports = new ReportAPIClient();
        /// <summary>
        /// The same instance is bound to the grid and refilled in place, so the binding never has
        /// to be set again.
        /// </summary>
        private readonly List<JobEntity> jobs = new List<JobEntity>();
        /// <summary>
        /// Its output callback writes each value it is given to the console tab as one line.
        /// </summary>
        private readonly TclInterpreter tcl;

        // Under Mono a service call made on the UI thread can wait for ever when the forms'
        // synchronization context is installed, so none is.
        static Main()
        {
            WindowsFormsSynchronizationContext.AutoInstall = false;
        }

        public Main()
        {
            InitializeComponent();
            // Binding the list here means RefreshJobs only has to refill it and call RefreshData.
            gcJobs.DataSource = jobs;
            tcl = new TclInterpreter(output => cwConsole.WriteLine(Convert.ToString(output)));
        }

        /// <summary>
        /// Null when no row is focused, for example when the list is empty; each handler that uses
        /// it returns early in that case.
        /// </summary>
        private JobEntity SelectedJob
        {
            get { return (JobEntity)gvJobs.GetFocusedRow(); }
        }

        private void RefreshTick(object sender, EventArgs e)
        {
            // The timer stays stopped while the service fails, so its error is shown once, not at
            // every tick; the next list that comes through starts it again.
            tmrRefresh.Stop();
            RefreshJobs();
        }

        private void RefreshJobs()
        {
            // A job's Id is its place in the service's list, which is what the service's calls take.
            var list = client.GetJobList();
            // The list is rebuilt rather than merged, so jobs removed on the service side
            // disappear and each Id matches its row's position in the latest list.
            jobs.Clear();
            for (int i = 0; i < list.Length; i++)
            {
                var configuration = list[i].Configuration;
                // Progress is a whole-number percentage from integer division: 7 of 9 items gives
                // 700 / 9 = 77, and a job with zero items shows 0 instead of dividing by zero.
                // JobObject keeps the service's record so Edit and Authorized can read its
                // configuration.
                jobs.Add(new JobEntity
                {
                    Id = i,
                    Status = list[i].Status,
                    Name = configuration.Name,
                    SourceType = configuration.SourceConfiguration.SourceType.GetDescription(),
                    DestinationType = configuration.DestinationConfiguration.DestinationType.GetDescription(),
                    Description = configuration.Description,
                    Progress = list[i].ItemsCount == 0 ? 0 : list[i].ItemsProcessed * 100 / list[i].ItemsCount,
                    JobObject = list[i]
                });
            }
            // RefreshData makes the grid reread its bound list, because a List<T> raises no change
            // events of its own.
            gvJobs.RefreshData();
            // Reached only when GetJobList returned and every row was built, which restarts the
            // one-second polling.
            tmrRefresh.Start();
        }

        private void NewClick(object sender, EventArgs e)
        {
            // Every job created from this button is a migration job.
            Setup(new JobSetup(), configuration => client.CreateJob(JobTypes.Migration, configuration));
        }

        private void EditClick(object sender, EventArgs e)
        {
            var job = SelectedJob;
            // A job that is preparing or running opens read-only; the save callback sends the
            // captured Id to EditJob.
            if (job == null) return;
            // ReadOnly also sets TypeReadOnly, so the types are locked after it.
            Setup(new JobSetup(job.JobObject.Configuration)
                {
                    ReadOnly = job.Status == JobStatus.Preparing || job.Status == JobStatus.Running,
                    TypeReadOnly = true
                },
                configuration => client.EditJob(job.Id, configuration));
        }

        /// <summary>
        /// Shows the dialog modally and calls save on each confirmation. A FaultException from the
        /// service cancels the close so the user can correct the input; other exceptions are not
        /// caught here. The using block disposes the dialog, and the list is refreshed whether the
        /// dialog was saved or cancelled.
        /// </summary>
        private void Setup(JobSetup setup, Action<JobConfiguration> save)
        {
            using (setup)
            {
                // A fault keeps the dialog open with the service's message.
                setup.Confirmed += (s, e) =>
                {
                    try { save(setup.Configuration); }
                    catch (FaultException ex)
                    {
                        MsgUtils.ShowErrorMessage(ex.Message);
                        e.Cancel = true;
                    }
                };
                setup.ShowDialog(this);
            }
            RefreshJobs();
        }

        private void StartClick(object sender, EventArgs e)
        {
            // StartJob and ResetJob take the same arguments, so both go through Authorized with
            // the service call passed in.
            Authorized((id, source, destination) => client.StartJob(id, source, destination));
        }

        private void ResetClick(object sender, EventArgs e)
        {
            Authorized((id, source, destination) => client.ResetJob(id, source, destination));
        }

        /// <summary>
        /// Collects authorization data for both ends of the focused job, then runs the call and
        /// refreshes the list. The service is asked which method each end uses, the source first,
        /// so cancelling the source prompt skips the destination prompt and the service call
        /// entirely.
        /// </summary>
        private void Authorized(Action<int, AuthorizationData, AuthorizationData> call)
        {
            var job = SelectedJob;
            if (job == null) return;
            // Google sign-ins take a fresh code from the user; other methods send the job's stored data.
            var source = job.JobObject.Configuration.SourceConfiguration.AuthorizationData;
            var destination = job.JobObject.Configuration.DestinationConfiguration.AuthorizationData;
            // The && short-circuits: the sign-in URL is fetched and the prompt shown only for a
            // Google source, and a false return from AskCode means the user cancelled.
            if (client.GetSourceAuthorizationMethod(job.Id) == AuthorizationMethod.Google &&
                !AskCode(client.GetSourceAuthorizationUrl(job.Id), ref source)) return;
            if (client.GetDestinationAuthorizationMethod(job.Id) == AuthorizationMethod.Google &&
                !AskCode(client.GetDestinationAuthorizationUrl(job.Id), ref destination)) return;
            call(job.Id, source, destination);
            RefreshJobs();
        }

        /// <summary>
        /// Builds a small dialog in code: a read-only box holding the sign-in URL so it can be
        /// copied, a box for the code, and an OK button that also answers Enter. Closing it any
        /// other way returns false and leaves data as passed in; OK replaces data with a
        /// GoogleAuthorizationData holding whatever was typed, even empty text.
        /// </summary>
        private bool AskCode(string url, ref AuthorizationData data)
        {
            using (var form = new XtraForm())
            {
                var address = new TextEdit { Text = url, ReadOnly = true, Location = new Point(10, 10), Width = 440 };
                var code = new TextEdit { Location = new Point(10, 40), Width = 440 };
                var ok = new SimpleButton { Text = "&OK", DialogResult = DialogResult.OK, Location = new Point(375, 70) };
                form.Controls.AddRange(new Control[] { address, code, ok });
                form.AcceptButton = ok;
                form.ClientSize = new Size(460, 100);
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.StartPosition = FormStartPosition.CenterParent;
                form.Text = "Sign in at this address and paste the code";
                if (form.ShowDialog(this) != DialogResult.OK) return false;
                data = new GoogleAuthorizationData { AuthorizationCode = code.Text };
                return true;
            }
        }

        private void StopClick(object sender, EventArgs e)
        {
            var job = SelectedJob;
            if (job == null) return;
            // Stopping needs no authorization, only the job's Id.
            client.StopJob(job.Id);
            RefreshJobs();
        }

        private void DeleteClick(object sender, EventArgs e)
        {
            var job = SelectedJob;
            // The question is asked only when a job is focused; any answer but Yes leaves the job
            // in place.
            if (job == null || MessageBox.Show(this, "Delete job '" + job.Name + "'?", Text, MessageBoxButtons.YesNo) != DialogResult.Yes) return;
            client.DeleteJob(job.Id);
            RefreshJobs();
        }

        private void ReportClick(object sender, EventArgs e)
        {
            var job = SelectedJob;
            if (job == null) return;
            using (var configuration = new ReportConfiguration())
            {
                // The dialog raises Configure with a folder and a base name; folder reports and
                // name run1 give reports/run1.html for the job report and "reports/run1
                // errors.html" for the error details. Both report lookups use the job's name, not
                // its Id.
                configuration.Configure += (s, location) =>
                {
                    var file = Path.Combine(location.ReportPath, location.ReportName);
                    new JobReport(reports.GetTaskReportData(job.Name)).ExportToHtml(file + ".html");
                    new ErrorDetailedReport(job.Name, reports.GetErrorDetailReportData(job.Name)).ExportToHtml(file + " errors.html");
                };
                configuration.ShowDialog(this);
            }
        }

        private void AboutClick(object sender, EventArgs e)
        {
            MessageBox.Show(this, Licenses.License.GetAboutInfo(), Licenses.License.GetAboutTitle());
        }

        private void ConsoleCommand(object sender, ConsoleEventArgs e)
        {
            // Every console command goes to the one interpreter created in the constructor; a null
            // result prints nothing.
            var result = tcl.Evaluate(e.Command);
            if (result != null) cwConsole.WriteLine(result.ToString());
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the tab control, the grid, the button row and the console, and wires each button
        /// to its handler. Each column's FieldName must match a JobEntity property name for the
        /// grid to show it. The timer ticks every 1000 ms, and Load is wired to RefreshTick.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            tcMain = new DevExpress.XtraTab.XtraTabControl();
            tpJobs = new DevExpress.XtraTab.XtraTabPage();
            gcJobs = new DevExpress.XtraGrid.GridControl();
            gvJobs = new DevExpress.XtraGrid.Views.Grid.GridView();
            gcolStatus = new GridColumn();
            gcolName = new GridColumn();
            gcolSourceType = new GridColumn();
            gcolDestinationType = new GridColumn();
            gcolDescription = new GridColumn();
            gcolProgress = new GridColumn();
            pcButtons = new PanelControl();
            btnNew = new SimpleButton();
            btnEdit = new SimpleButton();
            btnStart = new SimpleButton();
            btnStop = new SimpleButton();
            btnReset = new SimpleButton();
            btnDelete = new SimpleButton();
            btnReport = new SimpleButton();
            btnAbout = new SimpleButton();
            tpConsole = new DevExpress.XtraTab.XtraTabPage();
            cwConsole = new ConsoleWindow();
            tmrRefresh = new Timer(components);
            ((ISupportInitialize)tcMain).BeginInit();
            tcMain.SuspendLayout();
            tpJobs.SuspendLayout();
            ((ISupportInitialize)gcJobs).BeginInit();
            ((ISupportInitialize)gvJobs).BeginInit();
            ((ISupportInitialize)pcButtons).BeginInit();
            pcButtons.SuspendLayout();
            tpConsole.SuspendLayout();
            SuspendLayout();
            // 
            // tcMain
            // 
            tcMain.Dock = DockStyle.Fill;
            tcMain.Name = "tcMain";
            tcMain.SelectedTabPage = tpJobs;
            tcMain.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] { tpJobs, tpConsole });
            // 
            // tpJobs
            // 
            tpJobs.Controls.Add(gcJobs);
            tpJobs.Controls.Add(pcButtons);
            tpJobs.Name = "tpJobs";
            tpJobs.Text = "Jobs";
            // 
            // gcJobs
            // 
            gcJobs.Dock = DockStyle.Fill;
            gcJobs.MainView = gvJobs;
            gcJobs.Name = "gcJobs";
            // 
            // gvJobs
            // 
            gvJobs.Columns.AddRange(new GridColumn[] {
                gcolStatus, gcolName, gcolSourceType, gcolDestinationType, gcolDescription, gcolProgress });
            gvJobs.GridControl = gcJobs;
            gcolStatus.Caption = "Status";
            gcolStatus.FieldName = "Status";
            gcolStatus.VisibleIndex = 0;
            gcolName.Caption = "Job Name";
            gcolName.FieldName = "Name";
            gcolName.VisibleIndex = 1;
            gcolSourceType.Caption = "Source Type";
            gcolSourceType.FieldName = "SourceType";
            gcolSourceType.VisibleIndex = 2;
            gcolDestinationType.Caption = "Destination Type";
            gcolDestinationType.FieldName = "DestinationType";
            gcolDestinationType.VisibleIndex = 3;
            gcolDescription.Caption = "Description";
            gcolDescription.FieldName = "Description";
            gcolDescription.VisibleIndex = 4;
            gcolProgress.Caption = "Progress";
            gcolProgress.FieldName = "Progress";
            gcolProgress.VisibleIndex = 5;
            // 
            // pcButtons
            // 
            pcButtons.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            pcButtons.Controls.AddRange(new Control[] { btnNew, btnEdit, btnStart, btnStop, btnReset, btnDelete, btnReport, btnAbout });
            pcButtons.Dock = DockStyle.Top;
            pcButtons.Name = "pcButtons";
            pcButtons.Size = new Size(778, 35);
            // 
            // btnNew
            // 
            btnNew.Location = new Point(6, 6);
            btnNew.Name = "btnNew";
            btnNew.Text = "&New";
            btnNew.Click += NewClick;
            // 
            // btnEdit
            // 
            btnEdit.Location = new Point(87, 6);
            btnEdit.Name = "btnEdit";
            btnEdit.Text = "&Edit";
            btnEdit.Click += EditClick;
            // 
            // btnStart
            // 
            btnStart.Location = new Point(168, 6);
            btnStart.Name = "btnStart";
            btnStart.Text = "&Start";
            btnStart.Click += StartClick;
            // 
            // btnStop
            // 
            btnStop.Location = new Point(249, 6);
            btnStop.Name = "btnStop";
            btnStop.Text = "S&top";
            btnStop.Click += StopClick;
            // 
            // btnReset
            // 
            btnReset.Location = new Point(330, 6);
            btnReset.Name = "btnReset";
            btnReset.Text = "&Reset";
            btnReset.Click += ResetClick;
            // 
            // btnDelete
            // 
            btnDelete.Location = new Point(411, 6);
            btnDelete.Name = "btnDelete";
            btnDelete.Text = "&Delete";
            btnDelete.Click += DeleteClick;
            // 
            // btnReport
            // 
            btnReport.Location = new Point(492, 6);
            btnReport.Name = "btnReport";
            btnReport.Text = "Re&port";
            btnReport.Click += ReportClick;
            // 
            // btnAbout
            // 
            btnAbout.Location = new Point(573, 6);
            btnAbout.Name = "btnAbout";
            btnAbout.Text = "&About";
            btnAbout.Click += AboutClick;
            // 
            // tpConsole
            // 
            tpConsole.Controls.Add(cwConsole);
            tpConsole.Name = "tpConsole";
            tpConsole.Text = "Console";
            // 
            // cwConsole
            // 
            cwConsole.Dock = DockStyle.Fill;
            cwConsole.Name = "cwConsole";
            cwConsole.Command += ConsoleCommand;
            // 
            // tmrRefresh
            // 
            tmrRefresh.Interval = 1000;
            tmrRefresh.Tick += RefreshTick;
            // 
            // Main
            // 
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(784, 441);
            Controls.Add(tcMain);
            MinimumSize = new Size(680, 300);
            Name = "Main";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "DalvaLin";
            Load += RefreshTick;
            ((ISupportInitialize)tcMain).EndInit();
            tcMain.ResumeLayout(false);
            tpJobs.ResumeLayout(false);
            ((ISupportInitialize)gcJobs).EndInit();
            ((ISupportInitialize)gvJobs).EndInit();
            ((ISupportInitialize)pcButtons).EndInit();
            pcButtons.ResumeLayout(false);
            tpConsole.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
