/*
 * Runs the console's Job and Configuration Tcl commands against the shared service. It checks
 * their returned strings, the text they print, and the job they leave behind. The interpreter's
 * print callback appends to printed, and xUnit builds a new instance per test, so each test sees
 * only its own output.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using DalvaLin.Common;
using DalvaLin.Core;
using DalvaLin.Interpreters.Tcl;
using Eagle._Components.Public;
using Xunit;

/// <summary>
/// The console's Tcl commands against the hosted service, their proxies configured by App.config.
/// </summary>
[Collection("service")]
public class TclTests
{
    private readonly ServiceFixture service;
    private readonly IClientAPI client = ServiceFixture.Client<IClientAPI>("http://localhost:8080/dalvalin");
    private readonly List<object> printed = new List<object>();
    private readonly TclInterpreter tcl;

    public TclTests(ServiceFixture service)
    {
        this.service = service;
        tcl = new TclInterpreter(printed.Add);
    }

    private string Run(string script)
    {
        // Commands with no result come back as null.
        return tcl.Evaluate(script)?.ToString();
    }

    [Fact]
    public void JobIsLoadedStartedWithItsStoredSignInReportedEditedAndSaved()
    {
        var account = "tcl-" + Guid.NewGuid().ToString("N");
        var tree = Path.Combine(service.Folder, "tcl-tree");
        CoreTests.MakeTree(tree);
        var configuration = CommonTests.S3Job("tcl-file", tree, "unused");
        // The access token is a unique account name, so the stub store folder created for it shows
        // that the stored sign-in was used.
        configuration.DestinationConfiguration = new DropboxDestinationConfiguration
        {
            DestinationRootFolder = "Root",
            AuthorizationData = new DropboxAuthorizationData { AccessToken = account, AccessSecret = "secret" }
        };
        var file = Path.Combine(service.Folder, "tcl.xml");
        configuration.SaveToXml(file);

        // The file holds the name tcl-file, but the job is listed under the name given to the
        // command.
        Assert.Null(Run("Configuration load tcl-job " + file));
        Assert.Equal("tcl-job", Run("Job list"));
        Assert.Contains("Status: NotStarted", Run("Job config tcl-job"));
        Assert.Contains("DestinationType: Dropbox", Run("Job config tcl-job"));

        Assert.Equal("1", Run("Job start tcl-job"));
        var job = ServiceTests.WaitUntilEnded(client, "tcl-job");
        Assert.Equal(JobStatus.Failed, job.Status);
        Assert.True(Directory.Exists(Path.Combine("stub-store", "dropbox", account, "Root")));
        // While the job is Failed, the -i listing is empty; after the restart below, the Stopped
        // job is listed.
        Assert.Null(Run("Job list -i"));
        Assert.Contains("Total Items:6", Run("Job stats tcl-job"));
        Assert.Contains("Failed Items:", Run("Job stats tcl-job"));

        var xml = Path.Combine("jobs", "tcl-job", "tcl-job.xml");
        // Waits up to about 5 s for the failure to reach the stored XML, before saving it back and
        // before the restart.
        for (var i = 0; i < 100 && !File.ReadAllText(xml).Contains("<IsFailed>true</IsFailed>"); i++)
            Thread.Sleep(50);
        Assert.Null(Run("Configuration save tcl-job " + file));
        var saved = JobConfiguration.LoadFromXml(file);
        Assert.Equal("tcl-job", saved.Name);
        Assert.True(saved.IsFailed);
        Assert.Equal(account, ((DropboxAuthorizationData)saved.DestinationConfiguration.AuthorizationData).AccessToken);

        // Loading a file under an existing job's name updates that job. The thread count changes,
        // while the file's own name is ignored and no other job is created.
        saved.Name = "other";
        saved.IsFailed = false;
        saved.ThreadCount = 3;
        saved.SaveToXml(file);
        Assert.Null(Run("Configuration load tcl-job " + file));
        Assert.Equal(3, client.GetJobList().Single().Configuration.ThreadCount);
        Assert.False(Directory.Exists(Path.Combine("jobs", "other")));

        // reloaded with no failure and items left, the job comes back paused
        service.Stop();
        service.Start();
        Assert.Equal("tcl-job", Run("Job list -i"));
        Assert.Contains("Status: Stopped", Run("Job config tcl-job"));
        Assert.Equal("Cannot perform operation with the job. Job is already stopped.", Run("Job stop tcl-job"));
        // Removes the job so the other tests' single-job checks hold.
        client.DeleteJob(0);
        Assert.Null(Run("Job list"));
    }

    [Fact]
    public void UnknownJobsAndShortCommandsFailAndPutsPrints()
    {
        // Unknown jobs and a missing job name come back as messages.
        Assert.Equal("no such job", Run("Job start nosuch"));
        Assert.Equal("no such job", Run("Job stats nosuch"));
        Assert.Equal("start|stop|stats need job name", Run("Job stop"));
        Assert.Equal("no such job", Run("Configuration save nosuch x.xml"));

        Result result = null;
        long token = 0;
        // Added straight to a safe Eagle interpreter, JobCommand returns ReturnCode.Error for an
        // unknown job and for a bare Job.
        var interpreter = Interpreter.Create(new List<string>(), CreateFlags.SafeInterpreter, ref result);
        interpreter.AddCommand(new JobCommand(printed.Add), ClientData.Empty, ref token, ref result);
        Assert.Equal(ReturnCode.Error, interpreter.EvaluateScript("Job config nosuch", ref result));
        Assert.Equal(ReturnCode.Error, interpreter.EvaluateScript("Job", ref result));

        Assert.Null(Run("Configuration load only-name"));
        Assert.Null(Run("puts {hello world}"));
        // These are the only three entries printed in the whole test: the Job usage, the
        // Configuration usage from the one-argument load, and the puts text.
        Assert.Equal(new object[]
        {
            Environment.NewLine + "Job list|start|stop|stats name" + Environment.NewLine + Environment.NewLine,
            Environment.NewLine + "Configuration load|save filename" + Environment.NewLine + Environment.NewLine,
            "hello world"
        }, printed);
    }
}
