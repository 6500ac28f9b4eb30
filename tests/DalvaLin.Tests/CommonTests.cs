/*
 * Unit tests for the shared configuration, description, file-system and task helpers, each test
 * instance working in a fresh temporary folder that the constructor creates and Dispose deletes
 * recursively. Configuration tests save and load jobs through XML files and through
 * DataContractSerializer, checking that secrets never show as plain text yet come back intact.
 * They also check that Replace copies the edited settings and that setters throw on values outside
 * their rules. The file-system test reads an owner, access rules and a CSV owner-to-email mapping,
 * and the last test drives a TaskManager with six short tasks and two slots.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.AccessControl;
using System.Threading;
using DalvaLin.Common;
using DalvaLin.Utils;
using Xunit;

public class CommonTests : IDisposable
{
    /// <summary>
    /// The GUID suffix gives every test instance its own folder, so tests running in parallel do
    /// not collide.
    /// </summary>
    private readonly string folder = Path.Combine(Path.GetTempPath(), "dalvalin-common-" + Guid.NewGuid().ToString("N"));

    public CommonTests() { Directory.CreateDirectory(folder); }

    public void Dispose() { Directory.Delete(folder, true); }

    /// <summary>
    /// Builds a minimal file-system to Amazon S3 job. CoreTests and DropboxJobTests reuse it, and
    /// the latter swaps the destination. The log name is derived from the job name, so job1 gives
    /// job1.log.
    /// </summary>
    internal static JobConfiguration S3Job(string name, string sourceFolder, string bucket)
    {
        return new JobConfiguration
        {
            Name = name,
            LogFile = name + ".log",
            SourceConfiguration = new FileSystemSourceConfiguration { SourceRootFolder = sourceFolder },
            DestinationConfiguration = new AmazonS3DestinationConfiguration { AccessKeyId = "key-id", SecretAccessKeyId = "secret", BucketName = bucket }
        };
    }

    [Fact]
    public void ConfigurationRoundTripsThroughXmlWithSecretsEncrypted()
    {
        var job = S3Job("job1", folder, "bucket");
        job.Password = "smtp-pass";
        var file = Path.Combine(folder, "job1.xml");
        // SaveToXml must encrypt both the SMTP password and the S3 secret, so the raw file text is
        // searched for them before loading back.
        job.SaveToXml(file);

        var text = File.ReadAllText(file);
        Assert.DoesNotContain("smtp-pass", text);
        // The angle brackets match only element content holding the plain secret; the word may
        // still appear elsewhere, such as inside tag names.
        Assert.DoesNotContain(">secret<", text);
        // Loading decrypts, so every field read back must equal what was set before saving.
        var loaded = JobConfiguration.LoadFromXml(file);
        var destination = (AmazonS3DestinationConfiguration)loaded.DestinationConfiguration;
        Assert.Equal("smtp-pass", loaded.Password);
        Assert.Equal("key-id", destination.AccessKeyId);
        Assert.Equal("secret", destination.SecretAccessKeyId);
        Assert.Equal("bucket", destination.BucketName);
        Assert.Equal(folder, ((FileSystemSourceConfiguration)loaded.SourceConfiguration).SourceRootFolder);

        // saved before the keys and the mapping file were entered
        job.DestinationConfiguration = new AmazonS3DestinationConfiguration { BucketName = "bucket" };
        // Keys that were never set come back as empty strings, not null, after a save and load.
        job.SaveToXml(file);
        Assert.Equal(string.Empty, ((AmazonS3DestinationConfiguration)JobConfiguration.LoadFromXml(file).DestinationConfiguration).AccessKeyId);
        // The same holds for a service-account destination whose mapping file name was never set.
        job.DestinationConfiguration = new GoogleDriveSvcAccountDestinationConfiguration();
        job.SaveToXml(file);
        Assert.Equal(string.Empty, ((GoogleDriveSvcAccountDestinationConfiguration)JobConfiguration.LoadFromXml(file).DestinationConfiguration).UserEmailMappingFileName);
    }

    [Fact]
    public void ConfigurationCrossesTheServiceWithSecretsEncrypted()
    {
        var job = S3Job("job1", folder, "bucket");
        job.Password = "smtp-pass";
        // The secrets must stay encrypted through DataContractSerializer as well as through the
        // XML file path above.
        var serializer = new DataContractSerializer(typeof(JobConfiguration));
        using (var stream = new MemoryStream())
        {
            serializer.WriteObject(stream, job);
            var text = System.Text.Encoding.UTF8.GetString(stream.ToArray());
            Assert.DoesNotContain("smtp-pass", text);
            Assert.DoesNotContain(">secret<", text);
            // Rewinds the stream so that ReadObject starts from the first written byte.
            stream.Position = 0;
            var received = (JobConfiguration)serializer.ReadObject(stream);
            Assert.Equal("smtp-pass", received.Password);
            Assert.Equal("secret", ((AmazonS3DestinationConfiguration)received.DestinationConfiguration).SecretAccessKeyId);
        }
    }

    [Fact]
    public void ReplaceTakesEverySettingOfTheEditedConfiguration()
    {
        var google = new GoogleDriveDestinationConfiguration();
        // Replace copies the settings of the edited configuration into this one; three Google
        // Drive fields are checked.
        google.Replace(new GoogleDriveDestinationConfiguration { Convert = true, CopyPermissions = true, OwnerRoleInDest = GoogleDriveItemOwnerInDest.NoPermission });
        Assert.True(google.Convert && google.CopyPermissions);
        Assert.Equal(GoogleDriveItemOwnerInDest.NoPermission, google.OwnerRoleInDest);

        var mapping = Path.Combine(folder, "map.csv");
        File.WriteAllText(mapping, "");
        var serviceAccount = new GoogleDriveSvcAccountDestinationConfiguration { UserEmailMappingFileName = mapping };
        serviceAccount.Replace(new GoogleDriveSvcAccountDestinationConfiguration { Convert = true, DestinationRootFolderId = "root-id", DefaultUser = "user@example.com" });
        Assert.True(serviceAccount.Convert);
        Assert.Equal("root-id", serviceAccount.DestinationRootFolderId);
        Assert.Equal("user@example.com", serviceAccount.DefaultUser);
        // The edited configuration named no mapping file, so Replace clears the target's path to
        // empty rather than keeping the old one.
        Assert.Equal(string.Empty, serviceAccount.UserEmailMappingFileName);

        var source = new FileSystemSourceConfiguration { SourceRootFolder = folder };
        var authorization = new GoogleAuthorizationData();
        // Assert.Same checks reference identity, so Replace must take over the authorization data
        // object itself.
        source.Replace(new FileSystemSourceConfiguration { AuthorizationData = authorization });
        Assert.Same(authorization, source.AuthorizationData);
    }

    [Fact]
    public void GoogleDocumentWithoutItsExportFormatHasNoLink()
    {
        // A Google Docs file whose export links offer only plain text gets an empty URI, because
        // its own export format is not among them.
        var file = new Google.Apis.Drive.v2.Data.File
        {
            Title = "doc", MimeType = GoogleConstants.GOOGLE_DOC_MIME_TYPE,
            ExportLinks = new Dictionary<string, string> { { "text/plain", "http://localhost/doc.txt" } }
        };
        Assert.Equal(string.Empty, new GoogleDriveItem(file, new GoogleDriveSourceConfiguration()).URI);
    }

    [Fact]
    public void SettersRejectValuesOutsideTheirRules()
    {
        var job = S3Job("job1", folder, "bucket");
        // Assert.Throws matches the exact type, so these setters must throw System.Exception
        // itself. ThreadCount rejects 0 and 65 but takes 64, RetryCount rejects 6 and takes 0, and
        // MigrationRate rejects 0.
        Assert.Throws<Exception>(() => job.ThreadCount = 0);
        Assert.Throws<Exception>(() => job.ThreadCount = 65);
        job.ThreadCount = 64;
        Assert.Throws<Exception>(() => job.RetryCount = 6);
        job.RetryCount = 0;
        // A pipe character makes the log path invalid, while a full Windows-style path is
        // accepted.
        Assert.Throws<Exception>(() => job.LogFile = "|job.log");
        job.LogFile = @"C:\logs\job.log";
        Assert.Throws<Exception>(() => job.MigrationRate = 0);
        job.MigrationRate = 0.5;
        Assert.Equal(64, job.ThreadCount);
        Assert.Equal(0.5, job.MigrationRate);
        // A missing source root throws DirectoryNotFoundException as soon as it is set inside the
        // object initializer.
        Assert.Throws<DirectoryNotFoundException>(() => new FileSystemSourceConfiguration { SourceRootFolder = Path.Combine(folder, "missing") });
    }

    [Fact]
    public void DescriptionsHideBrowsableFalseMembers()
    {
        // GetDescription gives a member's description text, and an empty string for members hidden
        // from browsing, such as Dropbox as a destination and SkyDrive as a source.
        Assert.Equal("Amazon S3", MigrationDestinationType.Amazon.GetDescription());
        Assert.Equal(string.Empty, MigrationDestinationType.Dropbox.GetDescription());
        Assert.Equal(string.Empty, MigrationSourceType.SkyDrive.GetDescription());
        Assert.Equal("skip", GoogleDriveItemOwnerInDest.NoPermission.GetDescription());
    }

    [Fact]
    public void MappingFileIsReadAndFilesHaveOwnerAndRules()
    {
        var file = Path.Combine(folder, "a.txt");
        File.WriteAllText(file, "a");
        // The owner has the form machine/user, built here from the environment; the mapping keys
        // below use the same form.
        var owner = FileSystem.GetFileOwner(file);
        Assert.Equal(Environment.MachineName + "/" + Environment.UserName, owner);

        var rules = FileSystem.GetSecurityRules(file);
        // Rules map each identity to its FileSystemRights; masking checks that the owner holds at
        // least Read.
        Assert.True((rules[owner] & FileSystemRights.Read) == FileSystemRights.Read);
        Assert.Contains(FileSystem.GetItemSecurityRules(file), r => r.Key == owner);

        var csv = Path.Combine(folder, "map.csv");
        // The CSV holds owner,email lines. The blank line is skipped and the space before the
        // first email is trimmed, so two entries result.
        File.WriteAllLines(csv, new[] { owner + ", user@example.com", "", "host/other,other@example.com" });
        var mapping = FileSystem.GetUserEmailMapping(csv, false);
        Assert.Equal(2, mapping.Count);
        Assert.Equal("user@example.com", mapping[owner]);
        // A null mapping path yields an empty mapping, not an exception.
        Assert.Empty(FileSystem.GetUserEmailMapping(null, false));
    }

    [Fact]
    public void TaskManagerKeepsAtMostThreadCountTasks()
    {
        // running counts the task bodies in progress and most keeps their peak. The peak is
        // updated under a lock because reading and writing it with Math.Max is not atomic.
        int running = 0, most = 0;
        using (var manager = new TaskManager<int>(2))
        {
            var finished = new List<int>();
            for (var i = 0; i < 6; i++)
            {
                var n = i;
                // A non-null return is a task that has left the manager's list, and its result is
                // collected here. The tasks still held are collected after the loop, so all six
                // numbers must appear exactly once.
                var done = manager.CreateTask(() =>
                {
                    var now = Interlocked.Increment(ref running);
                    lock (finished) most = Math.Max(most, now);
                    Thread.Sleep(50);
                    Interlocked.Decrement(ref running);
                    return n;
                });
                Assert.True(manager.Tasks.Count() <= 2);
                if (done != null) finished.Add(done.Result);
            }
            finished.AddRange(manager.Tasks.Select(t => t.Result));
            Assert.Equal(Enumerable.Range(0, 6), finished.OrderBy(n => n));
        }
        // Checked after Dispose: with a thread count of 2, no more than two bodies may have run at
        // once.
        Assert.InRange(most, 1, 2);
    }
}
