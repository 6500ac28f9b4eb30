/*
 * Takes one job, svc-s3, from creation to deletion through real WCF proxies. Along the way it
 * covers refused creations and starts, a failing first run, and reruns after ReprocessFailures is
 * enabled. It then reads the three reports and restarts the hosted service, which must reload the
 * job's saved state. The service is shared with the other test classes, so GetJobList().Single()
 * relies on each of them removing its jobs.
 */
using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using DalvaLin.Common;
using DalvaLin.Core;
using Xunit;

/// <summary>
/// The ClientAPI and ReportAPI jobs through WCF clients on the service's real endpoints.
/// </summary>
[Collection("service")]
public class ServiceTests
{
    private readonly ServiceFixture service;
    private readonly IClientAPI client = ServiceFixture.Client<IClientAPI>("http://localhost:8080/dalvalin");
    private readonly IReportAPI reports = ServiceFixture.Client<IReportAPI>("http://localhost:8080/dalvalin/reporting");

    public ServiceTests(ServiceFixture service)
    {
        this.service = service;
    }

    /// <summary>
    /// Builds the six-item tree under the test folder and creates the stub store's folder for the
    /// name, relative to the working directory. It also sets the S3 root to Root, the folder the
    /// c.txt check reads under.
    /// </summary>
    internal static JobConfiguration NewS3Job(string folder, string name)
    {
        var tree = Path.Combine(folder, name + "-tree");
        CoreTests.MakeTree(tree);
        Directory.CreateDirectory(Path.Combine("stub-store", "s3", name));
        var configuration = CommonTests.S3Job(name, tree, name);
        ((AmazonS3DestinationConfiguration)configuration.DestinationConfiguration).DestinationRootFolder = "Root";
        return configuration;
    }

    internal static Job WaitUntilEnded(IClientAPI client, string name)
    {
        // Polls every 100 ms and returns the job once it has Failed or Finished, or regardless
        // after 202 polls, about 20 s; Single throws if the name is missing or duplicated.
        for (var i = 0; ; i++)
        {
            var job = client.GetJobList().Single(j => j.Configuration.Name == name);
            if (i > 200 || job.Status == JobStatus.Failed || job.Status == JobStatus.Finished)
                return job;
            Thread.Sleep(100);
        }
    }

    [Fact]
    public void JobsAreCreatedRunReportedAndDeletedThroughTheService()
    {
        var configuration = NewS3Job(service.Folder, "svc-s3");
        client.CreateJob(JobTypes.Migration, configuration);
        // The job is stored under jobs/<name> in the working directory, both as XML and as a
        // second file with the bare name.
        Assert.True(File.Exists(Path.Combine("jobs", "svc-s3", "svc-s3.xml")));
        Assert.True(File.Exists(Path.Combine("jobs", "svc-s3", "svc-s3")));
        var listed = client.GetJobList().Single();
        Assert.Equal(JobStatus.NotStarted, listed.Status);
        Assert.Equal(configuration.SourceConfiguration.ToString(), listed.Configuration.SourceConfiguration.ToString());

        // A duplicate name, a name leading outside the jobs folder, and stopping a job never
        // started are all refused as faults.
        Assert.ThrowsAny<FaultException>(() => client.CreateJob(JobTypes.Migration, configuration));
        configuration.Name = "../outside";
        Assert.ThrowsAny<FaultException>(() => client.CreateJob(JobTypes.Migration, configuration));
        Assert.ThrowsAny<FaultException>(() => client.StopJob(0));

        client.StartJob(0, null, null);
        var job = WaitUntilEnded(client, "svc-s3");
        Assert.Equal(JobStatus.Failed, job.Status);
        Assert.Equal(6, job.ItemsCount);
        // A failed job cannot simply be started again; once ReprocessFailures is set below, the
        // reruns are accepted.
        Assert.ThrowsAny<FaultException>(() => client.StartJob(0, null, null));

        job.Configuration.ReprocessFailures = true;
        client.EditJob(0, job.Configuration);
        job.Configuration.Name = "svc-renamed";
        // EditJob refuses a changed name and keeps the stored one.
        Assert.ThrowsAny<FaultException>(() => client.EditJob(0, job.Configuration));
        Assert.Equal("svc-s3", client.GetJobList().Single().Configuration.Name);
        // Up to 20 reruns, stopping once all six items are processed.
        for (var run = 0; run < 20 && job.ItemsProcessed < job.ItemsCount; run++)
        {
            client.StartJob(0, null, null);
            job = WaitUntilEnded(client, "svc-s3");
        }
        Assert.Equal(6, job.ItemsProcessed);
        Assert.Equal("charlie", File.ReadAllText(Path.Combine("stub-store", "s3", "svc-s3", "Root", "sub", "deep", "c.txt")));

        var data = reports.GetTaskReportData("svc-s3");
        Assert.Equal(6, data.TotalItemsCount);
        Assert.Equal(6, data.ItemSuccessfullyMigratedCount);
        Assert.Equal(0, reports.GetErrorDetailReportData("svc-s3").Rows.Count);
        Assert.Equal(3, reports.GetMigrationIntegrityReportData("svc-s3").Rows.Count);
        Assert.ThrowsAny<FaultException>(() => reports.GetTaskReportData("../svc-s3"));

        var xml = Path.Combine("jobs", "svc-s3", "svc-s3.xml");
        // Waits up to about 5 s for the failed state to reach the job's XML, so the restart below
        // reloads it from disk.
        for (var i = 0; i < 100 && !File.ReadAllText(xml).Contains("<IsFailed>true</IsFailed>"); i++)
            Thread.Sleep(50);
        service.Stop();
        service.Start();
        var reloaded = client.GetJobList().Single();
        Assert.Equal(JobStatus.Failed, reloaded.Status);
        Assert.Equal(6, reloaded.ItemsProcessed);

        client.ResetJob(0, null, null);
        Assert.Equal(JobStatus.NotStarted, client.GetJobList().Single().Status);
        client.DeleteJob(0);
        Assert.Empty(client.GetJobList());
        Assert.False(Directory.Exists(Path.Combine("jobs", "svc-s3")));
    }
}
