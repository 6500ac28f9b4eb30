/*
 * Runs file-system to Amazon S3 migration jobs end to end against a bucket folder under stub-store
 * through PerLevelFileSystemMigreationJob. Afterwards it checks the stored files, an object ACL
 * read through the AWS SDK, and the job database opened with DaoFactory. Each instance gets a
 * unique name that serves as the job name, the bucket name and the jobs folder, plus a temporary
 * tree built by MakeTree. RunToTheEnd is the shared driver, reused by DropboxJobTests and
 * GoogleJobTests: it reconnects both ends and restarts the job until every counted item is
 * processed.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Amazon;
using Amazon.S3.Model;
using DalvaLin.Common;
using DalvaLin.Core;
using DalvaLin.Utils;
using Mono.Unix;
using Xunit;

/// <summary>
/// File-system → Amazon S3 jobs on the S3 stand-in, run as the service runs them.
/// </summary>
public class CoreTests : IDisposable
{
    private readonly string name = "core-" + Guid.NewGuid().ToString("N");
    private readonly string tree = Path.Combine(Path.GetTempPath(), "dalvalin-tree-" + Guid.NewGuid().ToString("N"));
    private readonly string bucket;

    public CoreTests()
    {
        // The bucket is a folder named after the job under stub-store/s3, relative to the working
        // directory.
        bucket = Path.Combine("stub-store", "s3", name);
        Directory.CreateDirectory(bucket);
        // Creates the jobs folder whose database DaoFactory.Create(name) opens by the same name.
        Directory.CreateDirectory(Path.Combine("jobs", name));
        MakeTree(tree);
    }

    public void Dispose()
    {
        Directory.Delete(tree, true);
        Directory.Delete(Path.Combine("jobs", name), true);
    }

    /// <summary>
    /// Builds a.txt, sub/b.txt, sub/deep/c.txt and an empty folder: three files and three folders,
    /// six items in all.
    /// </summary>
    internal static void MakeTree(string root)
    {
        Directory.CreateDirectory(Path.Combine(root, "sub", "deep"));
        Directory.CreateDirectory(Path.Combine(root, "empty"));
        File.WriteAllText(Path.Combine(root, "a.txt"), "alpha");
        File.WriteAllText(Path.Combine(root, "sub", "b.txt"), "bravo");
        File.WriteAllText(Path.Combine(root, "sub", "deep", "c.txt"), "charlie");
    }

    /// <summary>
    /// Starts the job until no item is left: every run stops after its first migrated item while
    /// License's strings are hidden, and ReprocessFailures lets the next start go on.
    /// </summary>
    internal static void RunToTheEnd(FileSystemMigreationJob job, AuthorizationData source = null, AuthorizationData destination = null)
    {
        // Allows at most 50 runs; after the first, the loop goes on only while processed items lag
        // the count. A Failed or Finished job is reprocessed first, and both ends are reconnected
        // before every Start.
        for (var run = 0; run < 50 && (run == 0 || job.ItemsProcessed < job.ItemsCount); run++)
        {
            if (job.Status == JobStatus.Failed || job.Status == JobStatus.Finished)
                job.Reprocess();
            job.Source.Connect(source);
            job.Destination.Connect(destination);
            job.Start();
            job.Wait();
        }
        // Fails the test if 50 runs were not enough to process every item.
        Assert.Equal(job.ItemsCount, job.ItemsProcessed);
    }

    /// <summary>
    /// Each job writes under Root in the bucket and keeps failed items for reprocessing; configure
    /// may then change any setting.
    /// </summary>
    private FileSystemMigreationJob NewJob(Action<JobConfiguration> configure = null)
    {
        var configuration = CommonTests.S3Job(name, tree, name);
        configuration.ReprocessFailures = true;
        ((AmazonS3DestinationConfiguration)configuration.DestinationConfiguration).DestinationRootFolder = "Root";
        if (configure != null)
            configure(configuration);
        return new PerLevelFileSystemMigreationJob(configuration);
    }

    [Fact]
    public void S3JobLeavesTheTreeInTheBucketAndRecordsAFailingItem()
    {
        // A dangling symbolic link adds a seventh item that cannot be read, so it ends as the one
        // failed row.
        new UnixSymbolicLinkInfo(Path.Combine(tree, "sub", "gone.txt")).CreateSymbolicLinkTo(Path.Combine(tree, "missing.txt"));
        var mapping = Path.Combine(tree, "..", name + ".csv");
        // Maps the owner of a.txt to a reader address; the ACL of Root/a.txt must then grant that
        // address.
        File.WriteAllText(mapping, FileSystem.GetFileOwner(Path.Combine(tree, "a.txt")) + ",reader@example.com");
        using (var job = NewJob(c => { c.RetryCount = 2; ((AmazonS3DestinationConfiguration)c.DestinationConfiguration).UserEmailMappingFileName = mapping; }))
        {
            RunToTheEnd(job);
            // Seven items: the six from MakeTree plus the broken link.
            Assert.Equal(7, job.ItemsCount);
        }
        File.Delete(mapping);

        var root = Path.Combine(bucket, "Root");
        Assert.Equal("alpha", File.ReadAllText(Path.Combine(root, "a.txt")));
        Assert.Equal("bravo", File.ReadAllText(Path.Combine(root, "sub", "b.txt")));
        Assert.Equal("charlie", File.ReadAllText(Path.Combine(root, "sub", "deep", "c.txt")));
        Assert.True(Directory.Exists(Path.Combine(root, "empty")));
        Assert.False(File.Exists(Path.Combine(root, "sub", "gone.txt")));

        using (var s3 = AWSClientFactory.CreateAmazonS3Client("key-id", "secret"))
        using (var acl = s3.GetACL(new GetACLRequest { BucketName = name, Key = "Root/a.txt" }))
            Assert.Contains(acl.AccessControlList.Grants, g => g.Grantee.EmailAddress == "reader@example.com");

        using (var dao = DalvaLin.Dao.DaoFactory.Create(name))
        {
            // The error row holds the file name in column 0 and the retry count in column 2; with
            // RetryCount 2 the link shows two retries.
            var failed = dao.GetErrorDetailReport().Rows.Cast<System.Data.DataRow>().Single();
            Assert.Equal("gone.txt", failed[0]);
            Assert.Equal(2L, Convert.ToInt64(failed[2]));
            // The six real items all succeeded.
            Assert.Equal(6, dao.GetTotalItemsByStatus(ItemStatus.Success));
        }
    }

    [Fact]
    public void StoppedJobGoesOnWhenStartedAgainAndResetEmptiesIt()
    {
        using (var job = NewJob())
        {
            job.Source.Connect(null);
            job.Destination.Connect(null);
            job.Start();
            // Stopping right after Start may come before the job begins, so either NotStarted or
            // Stopped is accepted.
            job.Stop();
            job.Wait();
            Assert.Contains(job.Status, new[] { JobStatus.NotStarted, JobStatus.Stopped });

            // Starting again goes on from the stop and prepares the six tree items.
            job.Start();
            job.Wait();
            var prepared = job.ItemsCount;
            Assert.Equal(6, prepared);
            // Reprocess is called only on a job that ended Failed or Finished; otherwise the job
            // is restarted as it stands.
            if (job.Status == JobStatus.Failed || job.Status == JobStatus.Finished)
                job.Reprocess();
            job.Start();
            job.Stop();
            job.Wait();
            Assert.Equal(JobStatus.Stopped, job.Status);
            // Stopping keeps the prepared item rows in the database.
            using (var dao = DalvaLin.Dao.DaoFactory.Create(name))
                Assert.Equal(prepared, dao.GetTotalItems());

            RunToTheEnd(job);
            Assert.Equal(JobStatus.Failed, job.Status);
            Assert.Equal("charlie", File.ReadAllText(Path.Combine(bucket, "Root", "sub", "deep", "c.txt")));

            // Reset returns the job to NotStarted and deletes every item row.
            job.Reset();
            Assert.Equal(JobStatus.NotStarted, job.Status);
            Assert.Equal(0, job.ItemsCount);
            using (var dao = DalvaLin.Dao.DaoFactory.Create(name))
                Assert.Equal(0, dao.GetTotalItems());
        }
    }

    [Fact]
    public void SourceWalkGivesEachFolderItsOwnChildCountOnArrival()
    {
        var source = new FileSystemSource(CommonTests.S3Job(name, tree, name));
        // Each folder's DirectoryChildsCount counts its direct children: empty has none, deep has
        // c.txt, and sub has b.txt and deep.
        var folders = source.EnumerateItems(false).Cast<FileSystemItem>().Where(i => i.IsDirectory).ToDictionary(i => i.Name, i => i.DirectoryChildsCount);
        Assert.Equal(new[] { 0, 1, 2 }, new[] { folders["empty"], folders["deep"], folders["sub"] });
    }

    [Fact]
    public void RunBelowTheMigrationRateMailsTheJobsAddress()
    {
        // The tree is rebuilt to hold only a broken link, and with RetryCount 0 that single item
        // fails on its first try.
        Directory.Delete(tree, true);
        Directory.CreateDirectory(tree);
        new UnixSymbolicLinkInfo(Path.Combine(tree, "gone.txt")).CreateSymbolicLinkTo(Path.Combine(tree, "missing.txt"));
        // Port 0 lets the OS pick a free port, which is read back from LocalEndpoint for the SMTP
        // setting.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var mails = DropboxJobTests.Listen(listener);
        using (var job = NewJob(c =>
        {
            c.RetryCount = 0;
            // A rate of 1e9 puts the run below the specified rate, so a mail to EmailTo quoting
            // 1000000000 is expected.
            c.MigrationRate = 1e9;
            c.EmailTo = "admin@example.com";
            c.SMTPServer = "localhost";
            c.SMTPPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            c.SMTPUser = "dalvalin@example.com";
        }))
        {
            RunToTheEnd(job);
            Assert.Equal(JobStatus.Finished, job.Status);
        }
        listener.Stop();
        // The listener thread adds mails under the same lock.
        lock (mails)
            Assert.Contains(mails, m => m.Contains("admin@example.com") && m.Contains("Specified migration rate: 1000000000"));
    }
}
