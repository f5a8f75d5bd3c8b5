// Stand-in for Microsoft.Web.Administration (the IIS configuration API, not served by NuGet).
// Written from this project's callers only (VELTETOR.AppInstaller IISTools): a plain in-process IIS
// configuration holding sites, applications and application pools; nothing is served.
using System.Collections;
using System.Net;

namespace Microsoft.Web.Administration;

/// <summary>Running state of an IIS object.</summary>
public enum ObjectState { Started, Stopped }

/// <summary>Identity an application pool's worker process runs as.</summary>
public enum ProcessModelIdentityType { ApplicationPoolIdentity }

/// <summary>Request pipeline mode of an application pool.</summary>
public enum ManagedPipelineMode { Integrated }

/// <summary>
/// Opens the IIS configuration of this machine. All instances share one configuration for the
/// life of the process; <see cref="CommitChanges"/> keeps what was changed.
/// </summary>
public sealed class ServerManager : IDisposable
{
    private static readonly SiteCollection SharedSites = new();
    private static readonly ApplicationPoolCollection SharedPools = new();

    public SiteCollection Sites => SharedSites;

    public ApplicationPoolCollection ApplicationPools => SharedPools;

    public void CommitChanges()
    {
    }

    public void Dispose()
    {
    }
}

/// <summary>Base of the named collections: lookup by name gives null when absent.</summary>
public abstract class NamedCollection<T> : IEnumerable<T>
{
    protected readonly List<T> Items = new();

    protected abstract string KeyOf(T item);

    public T? this[string name] => Items.FirstOrDefault(i => string.Equals(KeyOf(i), name, StringComparison.OrdinalIgnoreCase));

    public void Remove(T item) => Items.Remove(item);

    public void Clear() => Items.Clear();

    public IEnumerator<T> GetEnumerator() => Items.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

public sealed class ApplicationPoolCollection : NamedCollection<ApplicationPool>
{
    protected override string KeyOf(ApplicationPool item) => item.Name;

    public ApplicationPool Add(string name)
    {
        var pool = new ApplicationPool(name);
        Items.Add(pool);
        return pool;
    }
}

public sealed class ApplicationPool
{
    internal ApplicationPool(string name) => Name = name;

    public string Name { get; }

    public string ManagedRuntimeVersion { get; set; } = "v4.0";

    public ManagedPipelineMode ManagedPipelineMode { get; set; }

    public ProcessModel ProcessModel { get; } = new();

    public ObjectState State { get; private set; } = ObjectState.Started;

    public ObjectState Stop() => State = ObjectState.Stopped;
}

public sealed class ProcessModel
{
    public ProcessModelIdentityType IdentityType { get; set; } = ProcessModelIdentityType.ApplicationPoolIdentity;
}

public sealed class SiteCollection : NamedCollection<Site>
{
    protected override string KeyOf(Site item) => item.Name;

    /// <summary>Adds a site with one binding ("*:port:host") and its root application.</summary>
    public Site Add(string name, string bindingProtocol, string bindingInformation, string physicalPath)
    {
        var site = new Site(name);
        site.Bindings.Add(new Binding(bindingInformation));
        site.Applications.Add("/", physicalPath);
        Items.Add(site);
        return site;
    }
}

public sealed class Site
{
    internal Site(string name) => Name = name;

    public string Name { get; }

    public List<Binding> Bindings { get; } = new();

    public ApplicationCollection Applications { get; } = new();

    public ApplicationDefaults ApplicationDefaults { get; } = new();
}

public sealed class ApplicationDefaults
{
    public string ApplicationPoolName { get; set; } = "DefaultAppPool";
}

public sealed class Binding
{
    internal Binding(string bindingInformation)
    {
        // "*:8080:" -> any address, port 8080
        string[] parts = bindingInformation.Split(':');
        if (parts.Length > 1 && int.TryParse(parts[1], out int port))
        {
            IPAddress address = parts[0] is "*" or "" ? IPAddress.Any : IPAddress.Parse(parts[0]);
            EndPoint = new IPEndPoint(address, port);
        }
    }

    public IPEndPoint? EndPoint { get; }
}

public sealed class ApplicationCollection : NamedCollection<Application>
{
    protected override string KeyOf(Application item) => item.Path;

    public Application Add(string path, string physicalPath)
    {
        var application = new Application(path);
        application.VirtualDirectories.Add("/", physicalPath);
        Items.Add(application);
        return application;
    }
}

public sealed class Application
{
    internal Application(string path) => Path = path;

    public string Path { get; }

    public string ApplicationPoolName { get; set; } = "DefaultAppPool";

    public VirtualDirectoryCollection VirtualDirectories { get; } = new();
}

public sealed class VirtualDirectoryCollection : NamedCollection<VirtualDirectory>
{
    protected override string KeyOf(VirtualDirectory item) => item.Path;

    public VirtualDirectory Add(string path, string physicalPath)
    {
        var directory = new VirtualDirectory(path) { PhysicalPath = physicalPath };
        Items.Add(directory);
        return directory;
    }
}

public sealed class VirtualDirectory
{
    internal VirtualDirectory(string path) => Path = path;

    public string Path { get; }

    public string PhysicalPath { get; set; } = string.Empty;
}
