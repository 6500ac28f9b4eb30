/*
 * Runs file-system to Google Drive jobs end to end with one worker thread. One job signs in as a
 * user through PerLevelFileSystemMigreationJob, the other uses a service account acting for each
 * user through PerUserFileSystemMigreationJob. Results are read back with a DriveService for a
 * given account, and Find walks a title path down from a parent id, folder by folder. The
 * owner-to-email mapping CSV is written beside the tree and deleted after the run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using DalvaLin.Common;
using DalvaLin.Core;
using DalvaLin.Utils;
using Google.Apis.Authentication.OAuth2;
using Google.Apis.Authentication.OAuth2.DotNetOpenAuth;
using Google.Apis.Drive.v2;
using Google.Apis.Services;
using Mono.Security.X509;
using Xunit;

/// <summary>
/// File-system → Google Drive jobs (a user's sign-in; service account per user) on the Google stand-in.
/// </summary>
public class GoogleJobTests : IDisposable
{
    private readonly string name = "google-" + Guid.NewGuid().ToString("N");
    private readonly string tree = Path.Combine(Path.GetTempPath(), "dalvalin-tree-" + Guid.NewGuid().ToString("N"));

    public GoogleJobTests()
    {
        Directory.CreateDirectory(Path.Combine("jobs", name));
    }

    public void Dispose()
    {
        Directory.Delete(tree, true);
        Directory.Delete(Path.Combine("jobs", name), true);
    }

    /// <summary>
    /// ThreadCount 1 makes items go one at a time, and ReprocessFailures lets RunToTheEnd restart
    /// after a failure.
    /// </summary>
    private JobConfiguration Job(DestinationConfiguration destination)
    {
        return new JobConfiguration
        {
            Name = name, LogFile = name + ".log", ReprocessFailures = true, ThreadCount = 1,
            SourceConfiguration = new FileSystemSourceConfiguration { SourceRootFolder = tree }, DestinationConfiguration = destination
        };
    }

    private static DriveService Drive(string account)
    {
        // Acts as the given account by setting it as ServiceAccountUser on an assertion flow
        // client.
        var client = new AssertionFlowClient(GoogleAuthenticationServer.Description, null) { ServiceAccountUser = account };
        return new DriveService(new BaseClientService.Initializer { Authenticator = new OAuth2Authenticator<AssertionFlowClient>(client, AssertionFlowClient.GetState) });
    }

    /// <summary>
    /// The items found under the path (a run may leave spare copies of an item it did not record)
    /// </summary>
    private static List<Google.Apis.Drive.v2.Data.File> Find(DriveService drive, string parentId, params string[] path)
    {
        IEnumerable<string> parents = new[] { parentId };
        var found = new List<Google.Apis.Drive.v2.Data.File>();
        foreach (var title in path)
        {
            // Searches under every current parent for children with the next title and keeps them
            // all, so the next step searches under each.
            found = parents.SelectMany(p =>
            {
                var list = drive.Files.List();
                list.Q = string.Format("'{0}' in parents and title = '{1}'", p, title);
                return list.Fetch().Items;
            }).ToList();
            parents = found.Select(f => f.Id).ToList();
        }
        Assert.NotEmpty(found);
        return found;
    }

    [Fact]
    public void GoogleDriveJobLeavesTheTreeUnderTheRootFolderOfTheSignedInAccount()
    {
        CoreTests.MakeTree(tree);
        var account = name + "@example.com";
        var mapping = tree + ".csv";
        File.WriteAllText(mapping, FileSystem.GetFileOwner(Path.Combine(tree, "a.txt")) + ",reader@example.com");
        var destination = new GoogleDriveDestinationConfiguration { UserEmailMappingFileName = mapping };
        // The account name serves as the authorization code and must come back as the refresh
        // token after the run.
        var auth = new GoogleAuthorizationData { AuthorizationCode = account };
        using (var job = new PerLevelFileSystemMigreationJob(Job(destination)))
            CoreTests.RunToTheEnd(job, null, auth);
        File.Delete(mapping);

        Assert.Equal(account, auth.RefreshToken);
        // The job names the destination root from ROOT_FOLDER_NAME plus a suffix and records its
        // id.
        Assert.StartsWith(GoogleConstants.ROOT_FOLDER_NAME + "_", destination.DestinationRootFolder);
        var drive = Drive(account);
        Find(drive, "root", destination.DestinationRootFolder, "empty");
        var a = Find(drive, destination.DestinationRootFolderId, "a.txt").First();
        // DownloadUrl is a file URI, so the content is read from its local path.
        Assert.Equal("alpha", File.ReadAllText(new Uri(a.DownloadUrl).LocalPath));
        // The modified date must equal the source's UTC last write time, formatted as RFC 3339.
        Assert.Equal(DateUtils.RFC3339DateTime(File.GetLastWriteTimeUtc(Path.Combine(tree, "a.txt"))), a.ModifiedDate);
        // The mapped reader gets writer permission on a.txt.
        Assert.Contains(drive.Permissions.List(a.Id).Fetch().Items, p => p.Value == "reader@example.com" && p.Role == "writer");
        var c = Find(drive, destination.DestinationRootFolderId, "sub", "deep", "c.txt").Single();
        Assert.Equal("charlie", File.ReadAllText(new Uri(c.DownloadUrl).LocalPath));
    }

    [Fact]
    public void ServiceAccountJobMakesEachUsersRootFolderAndTheFoldersInTheOwnersDrive()
    {
        CoreTests.MakeTree(Path.Combine(tree, "top"));
        var key = "YOUR_SERVICE_ACCOUNT_KEY-privatekey.p12";
        // If the PKCS#12 key file is absent, a one-day self-signed certificate with a new 1024-bit
        // RSA key is written to it.
        if (!File.Exists(key))
        {
            var rsa = new RSACryptoServiceProvider(1024);
            var certificate = new X509CertificateBuilder { SerialNumber = new byte[] { 1 }, IssuerName = "CN=test", SubjectName = "CN=test", NotBefore = DateTime.Now, NotAfter = DateTime.Now.AddDays(1), SubjectPublicKey = rsa };
            var p12 = new PKCS12 { Password = "notasecret" };
            p12.AddCertificate(new X509Certificate(certificate.Sign(rsa)));
            p12.AddPkcs8ShroudedKeyBag(rsa);
            p12.SaveToFile(key);
        }
        string owner = name + "-owner@example.com", other = name + "-other@example.com", mapping = tree + ".csv";
        // The tree's owner maps to one user and nobody/else to another, so two users take part.
        File.WriteAllLines(mapping, new[] { FileSystem.GetFileOwner(tree) + "," + owner, "nobody/else," + other });
        var destination = new GoogleDriveSvcAccountDestinationConfiguration { UserEmailMappingFileName = mapping, DestinationRootFolder = "Root" };
        using (var job = new PerUserFileSystemMigreationJob(Job(destination)))
            CoreTests.RunToTheEnd(job);
        File.Delete(mapping);

        // The second user gets its own Root folder although it owns no items.
        Find(Drive(other), "root", "Root");
        var drive = Drive(owner);
        // The folders are made in the owner's drive.
        Find(drive, "root", "Root", "top", "empty");
        Find(drive, "root", "Root", "top", "sub", "deep");
        using (var dao = DalvaLin.Dao.DaoFactory.Create(name))
        {
            // Every file failed, each with License in its reason, while the folders were made.
            var failed = dao.GetErrorDetailReport().Rows.Cast<DataRow>().ToList();
            Assert.Equal(new[] { "a.txt", "b.txt", "c.txt" }, failed.Select(r => (string)r[0]).OrderBy(n => n));
            Assert.All(failed, r => Assert.Contains("License", (string)r[3]));
        }
    }
}
