/*
 * Creates, updates and removes IIS application pools, sites and applications through
 * ServerManager, with helpers that probe local TCP ports and check the W3SVC service. Each
 * operation opens its own ServerManager, edits the configuration and saves it with CommitChanges;
 * edits not committed before the using block ends are lost. Pools get an empty
 * ManagedRuntimeVersion, and a site that must be created gets an HTTP binding on a port from
 * FindAvailablePort. The pool and application create and delete methods catch every exception and
 * log its message; CreateWebsite writes to the console and lets exceptions through.
 */
using Installer.Localization;
using Microsoft.Web.Administration;
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceProcess;
using Application = Microsoft.Web.Administration.Application;

namespace Installer.Framework
{
    internal static class IISTools
    {
        /// <summary>
        /// An existing pool is reused and reconfigured rather than duplicated, and the same
        /// settings are committed in both cases; only the log message differs. Returns false when
        /// ServerManager or CommitChanges throws.
        /// </summary>
        public static bool CreateApplicationPool(string poolName, Action<string> UpdateLog = null)
        {
            try
            {
                using (var server = new ServerManager())
                {
                    // Read before the Add below so the log can tell reuse from creation.
                    bool existed = server.ApplicationPools[poolName] != null;
                    var pool = server.ApplicationPools[poolName] ?? server.ApplicationPools.Add(poolName);

                    // .NET Core/5+ no usa un runtime gestionado clásico: "" indica "No Managed Code" en IIS.
                    pool.ManagedRuntimeVersion = "";
                    pool.ProcessModel.IdentityType = ProcessModelIdentityType.ApplicationPoolIdentity;
                    pool.ManagedPipelineMode = ManagedPipelineMode.Integrated;

                    server.CommitChanges();
                    if (existed)
                    {
                        UpdateLog?.Invoke(string.Format(LocalizationResource.ApplicationPoolPoolNameAlreadyExists, poolName));
                    }
                    else
                    {
                        UpdateLog?.Invoke(string.Format(LocalizationResource.ApplicationPool0CreatedSuccessfully, poolName));
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                UpdateLog?.Invoke(string.Format(LocalizationResource.ApplicationPool0Exception1, poolName, ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Makes sure the site, pool and application exist and point where requested, returning the
        /// browse URL. An unknown siteName gets a new HTTP site rooted at
        /// %SystemDrive%\inetpub\wwwroot on a free port; if none is free, the ArgumentException
        /// from FindAvailablePort is caught and (false, null) returned.
        /// </summary>
        public static (bool Success, string Url) CreateApplication(string siteName, string appName, string poolName, string physicalPath, Action<string> UpdateLog = null)
        {
            try
            {
                using (var server = new ServerManager())
                {
                    Site site = server.Sites[siteName];
                    if (site == null)
                    {
                        string defaultWebRoot = System.Environment.ExpandEnvironmentVariables(@"%SystemDrive%\inetpub\wwwroot");
                        if (!System.IO.Directory.Exists(defaultWebRoot))
                        {
                            System.IO.Directory.CreateDirectory(defaultWebRoot);
                        }

                        int availablePort = FindAvailablePort(UpdateLog);
                        site = server.Sites.Add(siteName, "http", $"*:{availablePort}:", defaultWebRoot);
                        UpdateLog?.Invoke(string.Format(LocalizationResource.Website0CreatedOnPort1, siteName, availablePort));
                    }

                    // Ensure pool exists and is configured for .NET Core (No Managed Code)
                    var pool = server.ApplicationPools[poolName] ?? server.ApplicationPools.Add(poolName);
                    // Unlike CreateApplicationPool, only the runtime version is set here; identity
                    // and pipeline mode of a newly added pool keep their IIS defaults.
                    pool.ManagedRuntimeVersion = "";

                    string appPath = "/" + appName;
                    Application application = site.Applications[appPath];

                    // An existing application is patched in place: physical path and pool change
                    // only when they differ, compared case-insensitively, and the call still
                    // counts as success.
                    if (application != null)
                    {
                        if (!string.Equals(application.VirtualDirectories["/"].PhysicalPath, physicalPath, StringComparison.OrdinalIgnoreCase))
                        {
                            application.VirtualDirectories["/"].PhysicalPath = physicalPath;
                            UpdateLog?.Invoke(string.Format(LocalizationResource.IISTools_Log_UpdatedPhysicalPathForApplication, appName, siteName));
                        }

                        if (!string.Equals(application.ApplicationPoolName, poolName, StringComparison.OrdinalIgnoreCase))
                        {
                            application.ApplicationPoolName = poolName;
                            UpdateLog?.Invoke(string.Format(LocalizationResource.IISTools_Log_UpdatedApplicationPoolName, appName, poolName));
                        }

                        // Committed even when nothing changed, so a site or pool created above is
                        // saved on this path too.
                        server.CommitChanges();
                        UpdateLog?.Invoke(string.Format(LocalizationResource.Application0AlreadyExistsUnder1, appName, siteName));
                        return (true, GetApplicationUrl(site, appPath));
                    }

                    var app = site.Applications.Add(appPath, physicalPath);
                    app.ApplicationPoolName = poolName;

                    server.CommitChanges();

                    string applicationUrl = GetApplicationUrl(site, appPath);
                    UpdateLog?.Invoke(string.Format(LocalizationResource.Application0CreatedAt1, appName, applicationUrl));
                    return (true, applicationUrl);
                }
            }
            catch (Exception ex)
            {
                UpdateLog?.Invoke(string.Format(LocalizationResource.WebApplication0Exception1, appName, ex.Message));
                return (false, null);
            }
        }

        private static string GetApplicationUrl(Site site, string appPath)
        {
            string hostName = Dns.GetHostName();
            int port = site.Bindings.FirstOrDefault()?.EndPoint?.Port ?? 80;
            string separator = port == 80 ? string.Empty : $":{port}";
            return $"http://{hostName}{separator}{appPath}/";
        }

        /// <summary>
        /// Has no try/catch, so ServerManager errors and the no-free-port ArgumentException reach
        /// the caller; results go to the console, and UpdateLog is only passed on to
        /// FindAvailablePort.
        /// </summary>
        public static void CreateWebsite(string siteName, string poolName, string physicalPath, Action<string> UpdateLog)
        {
            using (var server = new ServerManager())
            {
                // Ensure pool exists and is configured for .NET Core (No Managed Code)
                var pool = server.ApplicationPools[poolName] ?? server.ApplicationPools.Add(poolName);
                pool.ManagedRuntimeVersion = "";

                // Check if the site already exists
                if (server.Sites.Any(s => s.Name.Equals(siteName, StringComparison.OrdinalIgnoreCase)))
                {
                    Console.WriteLine(string.Format(LocalizationResource.IISTools_WebsiteAlreadyExists, siteName));
                    // Returning here skips CommitChanges, so the pool added or changed above is
                    // not saved when the site already exists.
                    return;
                }

                // Find an available port
                int availablePort = FindAvailablePort(UpdateLog);

                // Create the site
                var site = server.Sites.Add(siteName, "http", $"*:{availablePort}:", physicalPath);
                site.ApplicationDefaults.ApplicationPoolName = poolName;

                // Commit the changes
                server.CommitChanges();

                Console.WriteLine(string.Format(LocalizationResource.IISTools_WebsiteCreated, siteName, physicalPath, availablePort));
            }
        }

        /// <summary>
        /// Probes by binding a listener on all IPv4 interfaces and releasing it at once; a
        /// SocketException, such as a port already in use, yields false. The port is not held
        /// afterwards, and an out-of-range port makes the TcpListener constructor throw, which is
        /// not caught here.
        /// </summary>
        public static bool IsPortAvailable(int port)
        {
            try
            {
                var listener = new TcpListener(IPAddress.Any, port);
                listener.Start();
                listener.Stop();
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        /// <summary>
        /// Tries 8080, 8081, 8090, 8100 and 8200 in that order, then scans 8000 to 9000 inclusive,
        /// which probes those five again. Example: with every preferred port taken and 8000 free,
        /// 8000 is returned. When every probe fails, the message is logged and an ArgumentException
        /// thrown.
        /// </summary>
        public static int FindAvailablePort(Action<string> UpdateLog = null)
        {
            // Preferred ports
            int[] preferredPorts = { 8080, 8081, 8090, 8100, 8200 };

            // Check preferred ports first
            foreach (var port in preferredPorts)
            {
                if (IsPortAvailable(port))
                {
                    return port;
                }
            }

            // Check other ports in the range 8000-9000 if no preferred port is available
            for (int port = 8000; port <= 9000; port++)
            {
                if (IsPortAvailable(port))
                {
                    return port; // Return the first available port 
                }
            }
            if (UpdateLog != null)
            {
                UpdateLog(LocalizationResource.NoAvailablePortsFound);
            }
            // If no port is available, throw an exception
            throw new ArgumentException(LocalizationResource.NoAvailablePortsFound);
        }

        /// <summary>
        /// True only when the W3SVC service exists and is Running. A stopped service gives false,
        /// and a missing one makes the Status read throw, which is caught and also gives false.
        /// </summary>
        public static bool IsIISInstalled()
        {
            try
            {
                using (var sc = new ServiceController("W3SVC"))
                {
                    return sc.Status == ServiceControllerStatus.Running;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Removes /appName from the site, then also deletes the whole site unless it is a
        /// default-named site or still has an application besides its root. Errors are logged, not
        /// thrown; an unknown site returns before anything is committed.
        /// </summary>
        public static void DeleteApplication(string siteName, string appName, Action<string> UpdateLog = null)
        {
            try
            {
                using (var server = new ServerManager())
                {
                    Site site = server.Sites[siteName];

                    if (site == null)
                    {
                        UpdateLog?.Invoke(string.Format(LocalizationResource.IISTools_WebNotFound, siteName));
                        return;
                    }

                    string appPath = "/" + appName;

                    // Remove the application
                    Application application = site.Applications[appPath];
                    if (application != null)
                    {
                        site.Applications.Remove(application);
                        UpdateLog?.Invoke(string.Format(LocalizationResource.IISTools_Log_ApplicationRemovedSuccessfully, appName));
                    }
                    else
                    {
                        UpdateLog?.Invoke(string.Format(LocalizationResource.IISTools_Log_ApplicationDoesNotExist, appName, siteName));
                    }

                    // Any site whose name contains "Default Web Site", in any case, is kept even
                    // when empty; "Default Web Site 2" also matches.
                    if (!siteName.Contains("Default Web Site", StringComparison.CurrentCultureIgnoreCase))
                    {
                        // Only the root application "/" may remain; the site's application list is
                        // cleared before the site itself is removed.
                        if (!site.Applications.Any(w => w.Path != "/"))
                        {
                            site.Applications.Clear();
                            server.Sites.Remove(site);
                        }
                    }

                    server.CommitChanges();
                }
            }
            catch (Exception ex)
            {
                UpdateLog?.Invoke(string.Format(LocalizationResource.IISTools_Log_ErrorRemovingApplication, appName, ex.Message));
            }
        }

        /// <summary>
        /// Refuses to remove a pool that any application on any site still names, comparing with
        /// ==, which is case-sensitive. Otherwise it stops the pool if it is not stopped, removes
        /// it and commits; an unknown pool is only logged.
        /// </summary>
        public static void DeleteApplicationPool(string poolName, Action<string> UpdateLog = null)
        {
            try
            {
                using (var server = new ServerManager())
                {
                    ApplicationPool pool = server.ApplicationPools[poolName];

                    if (pool != null)
                    {
                        // Check if any application is still using this pool
                        var applicationsUsingPool = server.Sites
                            .SelectMany(site => site.Applications)
                            .Where(app => app.ApplicationPoolName == poolName)
                            .ToList();

                        if (applicationsUsingPool.Count > 0)
                        {
                            UpdateLog?.Invoke(string.Format(LocalizationResource.IISTools_Log_AppPoolStillInUse, poolName));
                            return;
                        }

                        if (pool.State != ObjectState.Stopped)
                        {
                            pool.Stop();
                            UpdateLog?.Invoke(string.Format(LocalizationResource.IISTools_Log_AppPoolStopped, poolName));
                        }

                        // Remove the application pool
                        server.ApplicationPools.Remove(pool);
                        server.CommitChanges();
                        UpdateLog?.Invoke(string.Format(LocalizationResource.IISTools_Log_AppPoolRemovedSuccessfully, poolName));
                    }
                    else
                    {
                        UpdateLog?.Invoke(string.Format(LocalizationResource.IISTools_Log_AppPoolDoesNotExist, poolName));
                    }
                }
            }
            catch (Exception ex)
            {
                UpdateLog?.Invoke(string.Format(LocalizationResource.IISTools_Log_ErrorRemovingAppPool, poolName, ex.Message));
            }
        }
    }
}
