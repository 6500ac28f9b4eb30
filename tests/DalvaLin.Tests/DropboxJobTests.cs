/*
 * Runs file-system to Dropbox jobs end to end. Run builds a new job each time from the S3 helper's
 * configuration with a Dropbox destination under Root. It drives the job through
 * CoreTests.RunToTheEnd with an access token named after the instance's account. Stored files land
 * in stub-store/dropbox/<account>/Root, and the tests read them there directly. Listen serves
 * minimal SMTP on a background thread so that mails sent by a job can be inspected; CoreTests
 * reuses it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using DalvaLin.Common;
using DalvaLin.Core;
using DalvaLin.Utils;
using Xunit;

/// <summary>
/// File-system → Dropbox jobs on the Dropbox stand-in, run as the service runs them.
/// </summary>
public class DropboxJobTests : IDisposable
{
    private readonly string account = "dropbox-" + Guid.NewGuid().ToString("N");
    private readonly string tree = Path.Combine(Path.GetTempPath(), "dalvalin-tree-" + Guid.NewGuid().ToString("N"));
    private readonly string root;

    public DropboxJobTests()
    {
        // Every run in one test shares this account and so this Root folder; only the job names
        // differ.
        root = Path.Combine("stub-store", "dropbox", account, "Root");
        CoreTests.MakeTree(tree);
    }

    public void Dispose()
    {
        Directory.Delete(tree, true);
    }

    private void Run(bool overwrite, Action<JobConfiguration> configure = null)
    {
        // A new job name per call gives each run a fresh database, so a second run migrates the
        // whole tree again instead of resuming.
        var name = "dropbox-" + Guid.NewGuid().ToString("N");
        Directory.CreateDirectory(Path.Combine("jobs", name));
        var configuration = CommonTests.S3Job(name, tree, name);
        configuration.ReprocessFailures = true;
        configuration.DestinationConfiguration = new DropboxDestinationConfiguration { DestinationRootFolder = "Root", Overwrite = overwrite };
        if (configure != null)
            configure(configuration);
        using (var job = new PerLevelFileSystemMigreationJob(configuration))
        {
            // AuthorizationUrl is built anew on each read, so two reads must differ.
            var url = job.Destination.AuthorizationUrl;
            Assert.StartsWith("https://www.dropbox.com/1/oauth/authenticate?oauth_token=", url);
            Assert.NotEqual(url, job.Destination.AuthorizationUrl);

            // The access token is the account folder name in the store, and AuthorizationEmail is
            // that account followed by a fixed domain.
            CoreTests.RunToTheEnd(job, null, new DropboxAuthorizationData { AccessToken = account, AccessSecret = "secret" });
            // Six items: this tree has no broken link.
            Assert.Equal(6, job.ItemsCount);
            Assert.Equal(account + "@dropbox.local", job.Destination.AuthorizationEmail);
        }
        Directory.Delete(Path.Combine("jobs", name), true);
    }

    /// <summary>
    /// A tiny SMTP server on localhost that keeps each mail's text.
    /// </summary>
    internal static List<string> Listen(TcpListener listener)
    {
        var mails = new List<string>();
        new Thread(() =>
        {
            try
            {
                // Serves one client at a time until the listener is stopped; AcceptTcpClient then
                // throws and the catch ends the thread.
                while (true)
                    using (var client = listener.AcceptTcpClient())
                    using (var reader = new StreamReader(client.GetStream()))
                    using (var writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\r\n" })
                    {
                        writer.WriteLine("220 localhost");
                        for (string line; (line = reader.ReadLine()) != null && !line.StartsWith("QUIT"); )
                        {
                            // Each command line gets 250. DATA first gets 354, then body lines are
                            // gathered up to the lone dot.
                            if (line == "DATA")
                            {
                                writer.WriteLine("354 go on");
                                var mail = string.Empty;
                                for (string data; (data = reader.ReadLine()) != "."; )
                                    mail += data.TrimEnd('=');
                                lock (mails)
                                    mails.Add(mail);
                            }
                            writer.WriteLine("250 ok");
                        }
                        writer.WriteLine("221 bye");
                    }
            }
            catch (Exception) { }
        }) { IsBackground = true }.Start();
        return mails;
    }

    [Fact]
    public void DropboxJobLeavesTheTreeInTheAppFolderAndMailsShareLinks()
    {
        // The mapping sits beside the tree, outside it, so the file is not migrated itself.
        var mapping = Path.Combine(tree, "..", account + ".csv");
        File.WriteAllText(mapping, FileSystem.GetFileOwner(Path.Combine(tree, "a.txt")) + ",reader@example.com");
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var mails = Listen(listener);
        Run(false, c =>
        {
            c.SMTPServer = "localhost";
            c.SMTPPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            c.SMTPUser = "dalvalin@example.com";
            ((DropboxDestinationConfiguration)c.DestinationConfiguration).UserEmailMappingFileName = mapping;
        });
        listener.Stop();
        File.Delete(mapping);

        Assert.Equal("alpha", File.ReadAllText(Path.Combine(root, "a.txt")));
        Assert.Equal("bravo", File.ReadAllText(Path.Combine(root, "sub", "b.txt")));
        Assert.Equal("charlie", File.ReadAllText(Path.Combine(root, "sub", "deep", "c.txt")));
        Assert.True(Directory.Exists(Path.Combine(root, "empty")));
        // The account's folder holds only Root.
        Assert.Equal(new[] { "Root" }, Directory.GetFileSystemEntries(Path.Combine(root, "..")).Select(Path.GetFileName));
        lock (mails)
            Assert.Contains(mails, m => m.Contains("reader@example.com") && m.Contains(new Uri(Path.GetFullPath(Path.Combine(root, "sub", "deep", "c.txt"))).AbsoluteUri));
    }

    [Fact]
    public void SecondRunKeepsBothCopiesUnlessOverwriteIsOn()
    {
        Run(false);
        File.WriteAllText(Path.Combine(tree, "sub", "deep", "c.txt"), "second");
        // After c.txt changes, a second run without Overwrite keeps the first copy and stores the
        // new content under another name.
        Run(false);
        var deep = Path.Combine(root, "sub", "deep");
        Assert.Equal("charlie", File.ReadAllText(Path.Combine(deep, "c.txt")));
        Assert.Contains(Directory.GetFiles(deep), f => File.ReadAllText(f) == "second");

        var copies = Directory.GetFiles(deep).Length;
        File.WriteAllText(Path.Combine(tree, "sub", "deep", "c.txt"), "third");
        // With Overwrite on, c.txt is replaced in place and the file count stays the same.
        Run(true);
        Assert.Equal("third", File.ReadAllText(Path.Combine(deep, "c.txt")));
        Assert.Equal(copies, Directory.GetFiles(deep).Length);
    }
}
