/*
 * Drives the main window end to end against the shared hosted service. A job seeded through a
 * direct client must appear in the grid, the New button's modal setup dialog is filled in, and
 * Start, Stop and Delete are clicked on chosen rows. A modal dialog or message box blocks the
 * click that opened it, so a WinForms timer finds the open forms and acts on them, because its
 * ticks still run in that nested message loop. The finally block removes both jobs, so the other
 * tests in the collection, which expect a single job, start from an empty list.
 */
using System;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Windows.Forms;
using DalvaLin.Common;
using DalvaLin.GUI;
using Xunit;

/// <summary>
/// The GUI's main window, opened as Program.Main opens it behind the licence check, against the hosted
/// service through the GUI's own proxies (the endpoints of App.config). WinForms: run under xvfb-run.
/// </summary>
[Collection("service")]
public class GuiTests
{
    private readonly ServiceFixture service;
    private readonly DalvaLin.Core.IClientAPI client = ServiceFixture.Client<DalvaLin.Core.IClientAPI>("http://localhost:8080/dalvalin");

    public GuiTests(ServiceFixture service)
    {
        this.service = service;
    }

    private static T Find<T>(Control form, string name) where T : Control
    {
        return (T)form.Controls.Find(name, true).Single();
    }

    private static string[] Row(DataGridView grid, int row)
    {
        return grid.Rows[row].Cells.Cast<DataGridViewCell>().Select(c => Convert.ToString(c.Value)).ToArray();
    }

    [Fact]
    public void MainWindowListsCreatesStartsAndStopsJobs()
    {
        // Created before the window opens, so the window's first listing shows it as row 0.
        client.CreateJob(JobTypes.Migration, ServiceTests.NewS3Job(service.Folder, "gui-listed"));
        var created = ServiceTests.NewS3Job(service.Folder, "gui-new");
        // Updated only from the timer's ticks, which run on this same thread.
        int errors = 0;
        bool filled = false, stayed = false;
        try
        {
            using (var main = new Main())
            using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                main.Show();
                var grid = Find<DataGridView>(main, "gcJobs");
                Assert.Equal(new[] { "NotStarted", "gui-listed", "File System", "Amazon S3", "", "0" }, Row(grid, 0));

                // New opens JobSetup modally: the timer closes error boxes and fills the dialog in, first
                // under a name the service refuses (its message shows, the dialog stays), then a new one.
                timer.Tick += (s, e) =>
                {
                    // Closing the error box lets the dialog's OK click return; errors counts how
                    // many boxes were shown.
                    var error = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "Error");
                    if (error != null)
                    {
                        errors++;
                        error.Close();
                    }
                    var setup = Application.OpenForms.OfType<JobSetup>().FirstOrDefault();
                    // filled makes the dialog be filled in only once, although ticks keep coming
                    // while it stays open.
                    if (setup == null || filled) return;
                    filled = true;
                    // BeginInvoke lets this tick return before the clicks run; while the first
                    // click's error box is open, later ticks keep running and close it.
                    setup.BeginInvoke((Action)(() =>
                    {
                        Find<ComboBox>(setup, "cbSourceType").SelectedIndex = (int)MigrationSourceType.FileSystem;
                        Find<ComboBox>(setup, "cbDestinationType").SelectedIndex = (int)MigrationDestinationType.Amazon;
                        setup.Configuration.Replace(created);
                        setup.Configuration.Name = "gui-listed";
                        Find<Button>(setup, "btnOK").PerformClick();
                        // DialogResult still None after the refused name means the dialog did not
                        // close.
                        stayed = setup.DialogResult == DialogResult.None;
                        setup.Configuration.Name = "gui-new";
                        Find<Button>(setup, "btnOK").PerformClick();
                        // Closes the dialog in case the second OK left it open, so the blocked New
                        // click can return.
                        setup.Close();
                    }));
                };
                timer.Start();
                Find<Button>(main, "btnNew").PerformClick();
                timer.Stop();
                Assert.Equal(1, errors);
                Assert.True(stayed);
                Assert.Equal(new[] { "gui-listed", "gui-new" }, client.GetJobList().Select(j => j.Configuration.Name));
                Assert.Equal("gui-new", Row(grid, 1)[1]);

                grid.CurrentCell = grid[0, 1];
                Find<Button>(main, "btnStart").PerformClick();
                var job = ServiceTests.WaitUntilEnded(client, "gui-new");
                Assert.Equal(6, job.ItemsCount);
                // The refresh timer brings the job's end into the grid.
                var expected = new[] { job.Status.ToString(), "gui-new", "File System", "Amazon S3", "", (job.ItemsProcessed * 100 / 6).ToString() };
                // At most 50 passes of about 100 ms; DoEvents lets the window's refresh timer run
                // on this thread.
                for (int i = 0; i < 50 && !Row(grid, 1).SequenceEqual(expected); i++)
                {
                    Application.DoEvents();
                    Thread.Sleep(100);
                }
                Assert.Equal(expected, Row(grid, 1));

                grid.CurrentCell = grid[0, 0];
                // gui-listed was never started; the service's fault escapes the click handler into
                // the test.
                var fault = Assert.ThrowsAny<FaultException>(() => Find<Button>(main, "btnStop").PerformClick());
                Assert.Contains("never been started", fault.Message);

                // Deleting the last row's job (its Yes box answered) leaves the other job listed.
                timer.Tick += (s, e) =>
                {
                    // The confirmation box carries the main window's title. The first handler is
                    // still attached, but with filled set it only closes error boxes.
                    var box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != main && f.Text == main.Text);
                    box?.Controls.OfType<Button>().Single(b => b.Text.Contains("Yes")).PerformClick();
                };
                grid.CurrentCell = grid[0, 1];
                timer.Start();
                Find<Button>(main, "btnDelete").PerformClick();
                timer.Stop();
                Assert.Equal(new[] { "gui-listed" }, grid.Rows.Cast<DataGridViewRow>().Select(r => Convert.ToString(r.Cells[1].Value)));
            }
        }
        finally
        {
            // Looks each index up again, because deleting a job shifts the later ones; names
            // already gone are skipped.
            foreach (var name in new[] { "gui-new", "gui-listed" })
            {
                var index = client.GetJobList().Select(j => j.Configuration.Name).ToList().IndexOf(name);
                if (index >= 0) client.DeleteJob(index);
            }
        }
    }
}
