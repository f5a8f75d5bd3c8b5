/*
 * Decides whether a host string refers to this computer and rewrites loopback hosts to 127.0.0.1.
 * IsLocalHost checks a fixed alias list, then IP literals, then DNS. IsLocalMachine builds on it
 * and also matches the machine name and local interface addresses. NormalizeHost and
 * NormalizeUrlHost map alias names or URL hosts onto LoopbackAddress. IsLocalHost and
 * IsLocalMachine trim input, treat blank input as not local and return false on lookup errors.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Installer.Framework
{
    public static class NetworkHelper
    {
        public const string LoopbackAddress = "127.0.0.1";
        /// <summary>
        /// Compared case-insensitively with the trimmed host by IsLocalHost and NormalizeHost; a
        /// match here skips IP parsing and DNS.
        /// </summary>
        private static readonly string[] LoopbackAliases = new[]
            {
                "localhost",
                "127.0.0.1",
                "::1",
                "::0"
            };

        public static bool IsLocalHost(string host)
        {
            if (string.IsNullOrWhiteSpace(host))
            {
                return false;
            }

            string normalized = host.Trim();

            foreach (var alias in LoopbackAliases)
            {
                if (alias.Equals(normalized, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            if (IPAddress.TryParse(normalized, out var parsedIp))
            {
                return IPAddress.IsLoopback(parsedIp);
            }

            try
            {
                var entry = Dns.GetHostEntry(normalized);
                if (entry.AddressList == null || entry.AddressList.Length == 0)
                {
                    return false;
                }

                return entry.AddressList.All(addr => IPAddress.IsLoopback(addr));
            }
            catch (SocketException)
            {
                return false;
            }
            catch
            {
                return false;
            }
        }

        public static string NormalizeHost(string host)
        {
            if (string.IsNullOrWhiteSpace(host))
            {
                return string.Empty;
            }

            string normalized = host.Trim();
            bool loopbackRequested = false;

            foreach (var alias in LoopbackAliases)
            {
                if (alias.Equals(normalized, StringComparison.OrdinalIgnoreCase))
                {
                    loopbackRequested = true;
                    break;
                }
            }

            if (!loopbackRequested)
            {
                return normalized;
            }

            return LoopbackAddress;
        }

        /// <summary>
        /// Checks in order and returns at the first hit: IsLocalHost, then the machine name, then
        /// an IP literal against each unicast address of each local interface, then DNS for names.
        /// An IP literal never reaches DNS; if no interface holds it, the result is false.
        /// </summary>
        public static bool IsLocalMachine(string host)
        {
            if (string.IsNullOrWhiteSpace(host))
            {
                return false;
            }

            string normalized = host.Trim();

            // Check if it's localhost
            if (IsLocalHost(normalized))
            {
                return true;
            }

            // Get local machine name
            string localMachineName = System.Environment.MachineName;

            // Check if host matches machine name
            if (normalized.Equals(localMachineName, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            // Parse normalized to IP address if possible
            if (IPAddress.TryParse(normalized, out var targetIp))
            {
                // Verify if target IP belongs to any local network interface
                foreach (var networkInterface in NetworkInterface.GetAllNetworkInterfaces())
                {
                    var ipProps = networkInterface.GetIPProperties();
                    foreach (var addr in ipProps.UnicastAddresses)
                    {
                        if (addr.Address.Equals(targetIp))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }

            // If it's a hostname, resolve it and check
            try
            {
                // Both lookups must return addresses; the own entry comes from resolving
                // Dns.GetHostName, and an empty list on either side gives false.
                var hostEntry = Dns.GetHostEntry(normalized);
                var localEntry = Dns.GetHostEntry(Dns.GetHostName());

                if (hostEntry.AddressList == null || hostEntry.AddressList.Length == 0)
                {
                    return false;
                }

                if (localEntry.AddressList == null || localEntry.AddressList.Length == 0)
                {
                    return false;
                }

                // Check if any of the target IPs matches any local IP
                foreach (var targetAddr in hostEntry.AddressList)
                {
                    if (IPAddress.IsLoopback(targetAddr))
                    {
                        continue; // Skip loopback addresses in this check (already handled by IsLocalHost)
                    }

                    // Compare with registered local IPs from DNS
                    foreach (var localAddr in localEntry.AddressList)
                    {
                        if (targetAddr.Equals(localAddr))
                        {
                            return true;
                        }
                    }

                    // Also compare with actual network interfaces
                    foreach (var networkInterface in NetworkInterface.GetAllNetworkInterfaces())
                    {
                        // A non-loopback target that is missing from the DNS entry for this host
                        // still counts when one of the interfaces carries it.
                        var ipProps = networkInterface.GetIPProperties();
                        foreach (var addr in ipProps.UnicastAddresses)
                        {
                            if (addr.Address.Equals(targetAddr))
                            {
                                return true;
                            }
                        }
                    }
                }

                return false;
            }
            catch (SocketException)
            {
                return false;
            }
            catch
            {
                return false;
            }
        }

        public static string NormalizeUrlHost(string url, bool forceLoopback)
        {
            if (!forceLoopback || string.IsNullOrWhiteSpace(url))
            {
                return url ?? string.Empty;
            }

            if (!Uri.TryCreate(url, UriKind.Absolute, out var parsedUri))
            {
                return url;
            }

            var builder = new UriBuilder(parsedUri)
            {
                Host = LoopbackAddress
            };

            return builder.Uri.ToString();
        }
    }
}
