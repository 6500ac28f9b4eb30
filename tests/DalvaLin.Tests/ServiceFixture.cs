using System;
using System.IO;
using System.ServiceModel;
using DalvaLin.MigrationService;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The migration service hosted as MainService.OnStart hosts it; Folder holds the test's trees.
/// </summary>
public class ServiceFixture : IDisposable
{
    private class HostedService : MainService
    {
        public void Begin() { OnStart(null); }
        public void End() { OnStop(); }
    }

    private HostedService service;

    public ServiceFixture()
    {
        Folder = Path.Combine(Path.GetTempPath(), "dalvalin-service-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Folder);
        Start();
    }

    public string Folder { get; private set; }

    /// <summary>
    /// Starts on a thread of its own, as a service does: Mono's WCF client leaves its finished
    /// transaction scope on the thread that called it.
    /// </summary>
    public void Start()
    {
        service = new HostedService();
        System.Threading.Tasks.Task.Factory.StartNew(service.Begin, System.Threading.Tasks.TaskCreationOptions.LongRunning).Wait();
    }

    public void Stop()
    {
        service.End();
        service.Dispose();
    }

    public static T Client<T>(string address)
    {
        return new ChannelFactory<T>(new BasicHttpBinding { MaxReceivedMessageSize = 1 << 24 }, address).CreateChannel();
    }

    public void Dispose()
    {
        Stop();
        Directory.Delete(Folder, true);
    }
}

[CollectionDefinition("service")]
public class ServiceCollection : ICollectionFixture<ServiceFixture> { }
