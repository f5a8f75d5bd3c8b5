using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Installer.Framework
{
    /// <summary>
    /// Finds and edits the configuration of a PostgreSQL server on this machine
    /// (postgresql.conf and pg_hba.conf in its data folder) and restarts the server, so that the
    /// applications can connect to it over the network.
    /// </summary>
    internal static class PgConfigHelper
    {
        private static readonly Regex ListenAddressesRegex = new(@"^\s*listen_addresses\s*=\s*'([^']*)'", RegexOptions.IgnoreCase);
        private static readonly Regex CommentedListenAddressesRegex = new(@"^\s*#\s*listen_addresses\s*=", RegexOptions.IgnoreCase);

        /// <summary>
        /// postgresql.conf of the local server, or null when none is found.
        /// </summary>
        public static string? FindPostgreSqlConfFile() => FindDataFile("postgresql.conf");

        /// <summary>
        /// pg_hba.conf of the local server, or null when none is found.
        /// </summary>
        public static string? FindPgHbaConfFile() => FindDataFile("pg_hba.conf");

        /// <summary>
        /// True when the server listens on all addresses (listen_addresses = '*'). Without an
        /// active setting the server listens on localhost only.
        /// </summary>
        public static bool CheckListenAddresses(string postgreSqlConfPath)
        {
            string? value = File.ReadAllLines(postgreSqlConfPath)
                .Select(line => ListenAddressesRegex.Match(line))
                .Where(match => match.Success)
                .Select(match => match.Groups[1].Value)
                .LastOrDefault();
            return value != null && value.Split(',').Any(address => address.Trim() == "*");
        }

        /// <summary>
        /// Makes the server listen on all addresses: the active setting is replaced, else the
        /// commented default is enabled, else the setting is appended. False when the file cannot
        /// be written.
        /// </summary>
        public static bool SetListenAddresses(string postgreSqlConfPath)
        {
            try
            {
                List<string> lines = File.ReadAllLines(postgreSqlConfPath).ToList();
                const string setting = "listen_addresses = '*'";
                int index = lines.FindLastIndex(line => ListenAddressesRegex.IsMatch(line));
                if (index < 0)
                {
                    index = lines.FindIndex(line => CommentedListenAddressesRegex.IsMatch(line));
                }

                if (index >= 0)
                {
                    lines[index] = setting;
                }
                else
                {
                    lines.Add(setting);
                }

                File.WriteAllLines(postgreSqlConfPath, lines);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Lets the given IPv4 address connect to all databases with password authentication by
        /// appending a host rule. True also when such a rule is already there; false when the file
        /// cannot be written.
        /// </summary>
        public static bool AddIpAddressToPgHbaConf(string pgHbaPath, string ipAddress)
        {
            try
            {
                string address = ipAddress + "/32";
                bool exists = File.ReadAllLines(pgHbaPath)
                    .Select(line => line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
                    .Any(fields => fields.Length >= 4 && fields[0] == "host" && fields[3] == address);
                if (!exists)
                {
                    File.AppendAllText(pgHbaPath, $"{Environment.NewLine}host    all    all    {address}    scram-sha-256{Environment.NewLine}");
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Restarts the PostgreSQL Windows service through PowerShell and waits up to a minute.
        /// True when the restart succeeded.
        /// </summary>
        public static bool RestartPostgreSQLService()
        {
            using Process process = Process.Start(new ProcessStartInfo
            {
                FileName = "powershell.exe",
                Arguments = "-ExecutionPolicy Bypass -Command \"Get-Service -Name 'postgresql*' | Restart-Service -Force -ErrorAction Stop\"",
                UseShellExecute = false,
                CreateNoWindow = true
            })!;
            return process.WaitForExit(60000) && process.ExitCode == 0;
        }

        /// <summary>
        /// Opens a configuration file in Notepad for editing by hand.
        /// </summary>
        public static void OpenPgHbaConfFileInEditor(string path)
        {
            Process.Start(new ProcessStartInfo("notepad.exe", $"\"{path}\"") { UseShellExecute = true });
        }

        /// <summary>
        /// Looks in the data folder named by PGDATA, then in the data folders of the PostgreSQL
        /// versions under Program Files, newest version first.
        /// </summary>
        private static string? FindDataFile(string fileName)
        {
            var dataFolders = new List<string>();
            string? pgData = Environment.GetEnvironmentVariable("PGDATA");
            if (!string.IsNullOrEmpty(pgData))
            {
                dataFolders.Add(pgData!);
            }

            foreach (var programFiles in new[] { Environment.SpecialFolder.ProgramFiles, Environment.SpecialFolder.ProgramFilesX86 })
            {
                string root = Path.Combine(Environment.GetFolderPath(programFiles), "PostgreSQL");
                if (Directory.Exists(root))
                {
                    dataFolders.AddRange(Directory.GetDirectories(root)
                        .OrderByDescending(dir => Version.TryParse(Path.GetFileName(dir).Contains('.') ? Path.GetFileName(dir) : Path.GetFileName(dir) + ".0", out Version? version) ? version : new Version(0, 0))
                        .Select(dir => Path.Combine(dir, "data")));
                }
            }

            return dataFolders.Select(folder => Path.Combine(folder, fileName)).FirstOrDefault(File.Exists);
        }
    }
}
