/*
 * Static helpers that back up, restore, check and drop SQL Server databases for unit tests, each
 * call opening a fresh wrapper on the main configured connection string. Backup paths for the main
 * database combine the drive root of its data file, a UnitTests folder and the database name.
 * Restore reads the logical file names from the backup, then moves the files onto the main
 * database's own paths, or beside them or into a given folder under a prefixed name, so a restore
 * under another name doesn't collide with existing files.
 */
using VELTETOR.Utils.Configuration;
using VELTETOR.Utils;
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace VELTETOR.Data.Mssql
{
    public static class MssqlDatabaseHandler
    {
        /// <summary>
        /// {0} is a drive root and {1} the database name; e.g. root C:\ and database Shop give
        /// C:\\UnitTests\Shop.bak, since GetPathRoot keeps its trailing backslash.
        /// </summary>
        public const string DEFAULT_UNITTESTS_BACKUP_FILE_PATH_STRINGFORMAT = @"{0}\UnitTests\{1}.bak";

        private static MssqlAdoWrapper CreateAdoWrapper() {
            return new MssqlAdoWrapper(VELTETOR.Utils.Configuration.AppConfigManager.GetMainDatabaseConnectionString());
        }

        /// <summary>
        /// Obnoveni hlavni databaze ze zalohy pro unit testy.
        /// </summary>
        public static void RestoreDatabase() {
            // If no data-file row comes back, the default pair has a null Value and ToString
            // throws NullReferenceException.
            var pathResult = GetMSSqlLogicalInfoMdf();
            string backupRoot = Path.GetPathRoot(pathResult.Value.ToString());
            var connString = AppConfigManager.GetMainDatabaseConnectionString();
            var backupFilePath = string.Format(DEFAULT_UNITTESTS_BACKUP_FILE_PATH_STRINGFORMAT, backupRoot, connString.Database);
            GuardBackupFilePath(backupFilePath);
            // An empty data directory makes restored files reuse the main database's paths for the
            // main database, or sit beside them for any other name.
            RestoreMSSqlDatabase(backupFilePath, connString.Database, String.Empty);
        }

        public static void RestoreMSSqlDatabase(string backupFilePath, string databaseName, string dataDirectoryPath) {
            GuardBackupFilePath(backupFilePath);
            if(!string.IsNullOrWhiteSpace(dataDirectoryPath) && !Directory.Exists(dataDirectoryPath)) {
                Directory.CreateDirectory(dataDirectoryPath);
            }
            // Checked before the script is built, because single-user mode can only be set, and is
            // only needed, on a database that already exists.
            bool isDbExists = IsMSSqlDatabaseExists(databaseName);
            using (var wrap = CreateAdoWrapper()) {
                var fileListCmd = string.Format(@"RESTORE FILELISTONLY FROM DISK = '{0}'", MssqlAdoWrapper.EscapeLiteral(backupFilePath));
                // RESTORE FILELISTONLY returns one row per file; column 2 (Type) keys the
                // dictionary and column 0 (LogicalName) is the value, so D is the data file and L
                // the log file.
                var dict = wrap.GetDictionary(fileListCmd, 2, 0);
                var logicalNameMdf = dict["D"].ToString();
                var logicalNameLdf = dict["L"].ToString();

                var sqlSb = new StringBuilder();
                if (isDbExists) {
                    sqlSb.Append("USE master;");
                    sqlSb.AppendFormat("ALTER DATABASE [{0}] SET SINGLE_USER WITH ROLLBACK IMMEDIATE;", MssqlAdoWrapper.EscapeIdentifier(databaseName));
                    sqlSb.AppendLine();
                }
                sqlSb.AppendFormat("RESTORE DATABASE [{0}] FROM DISK='{1}' WITH REPLACE", MssqlAdoWrapper.EscapeIdentifier(databaseName), MssqlAdoWrapper.EscapeLiteral(backupFilePath));
                if(!string.IsNullOrWhiteSpace(logicalNameMdf)) {
                    // MOVE places the restored files at paths derived from the main database's
                    // current physical paths, which are queried again here.
                    sqlSb.AppendFormat(",MOVE '{0}' TO '{1}'", MssqlAdoWrapper.EscapeLiteral(logicalNameMdf), MssqlAdoWrapper.EscapeLiteral(GetRestoreFilePath(GetMSSqlLogicalInfoMdf().Value.ToString(), databaseName, dataDirectoryPath)));
                }
                if(!string.IsNullOrWhiteSpace(logicalNameLdf)) {
                    sqlSb.AppendFormat(",MOVE '{0}' TO '{1}'", MssqlAdoWrapper.EscapeLiteral(logicalNameLdf), MssqlAdoWrapper.EscapeLiteral(GetRestoreFilePath(GetMSSqlLogicalInfoLdf().Value.ToString(), databaseName, dataDirectoryPath)));
                }
                if (isDbExists) {
                    sqlSb.AppendLine();
                    sqlSb.AppendFormat("ALTER DATABASE [{0}] SET MULTI_USER WITH ROLLBACK IMMEDIATE;", MssqlAdoWrapper.EscapeIdentifier(databaseName));
                }
                wrap.ExecuteNonQuery(sqlSb.ToString());
            }
        }

        /// <summary>
        /// Zkontroluje a vrati strukturu s nazvem souboru s daty a cesta k nemu.
        /// </summary>
        public static KeyValuePair<object, object> GetMSSqlLogicalInfoMdf() {
            // The key is the logical name (column 0) and the value the physical path (column 1) of
            // the connected database's data file; with no row, a default pair with null key and
            // value comes back.
            using (var wrap = CreateAdoWrapper()) {
                var cmd = @"SELECT TOP 1 name, physical_name FROM sys.database_files WHERE type=0"; // Vrati informace pouze o MDF souboru
                var dict = wrap.GetDictionary(cmd, 0, 1);
                if (dict.Count > 0) {
                    var item = dict.GetEnumerator();
                    if (item.MoveNext()) {
                        return item.Current;
                    }
                }
                return new KeyValuePair<object, object>();
            }
        }

        /// <summary>
        /// Zkontroluje a vrati strukturu s nazvem souboru s log a cesta k nemu.
        /// </summary>
        public static KeyValuePair<object, object> GetMSSqlLogicalInfoLdf() {
            // Same lookup as GetMSSqlLogicalInfoMdf, but returns the log file's logical name and
            // physical path, or a default pair with nulls when there is no row.
            using (var wrap = CreateAdoWrapper()) {
                var cmd = @"SELECT TOP 1 name, physical_name FROM sys.database_files WHERE type=1"; // Vrati informace pouze o LDF souboru
                var dict = wrap.GetDictionary(cmd, 0, 1);
                if (dict.Count > 0) {
                    var item = dict.GetEnumerator();
                    if (item.MoveNext()) {
                        return item.Current;
                    }
                }
                return new KeyValuePair<object, object>();
            }
        }

        /// <summary>
        /// Zjisti, zda existuje datovy prostor
        /// </summary>
        public static bool IsMSSqlDatabaseExists(string databaseName) {
            ElrivioArgumentException.ThrowIfNullOrWhiteSpace(databaseName, nameof(databaseName));

            bool isExists = false;
            using (var wrap = CreateAdoWrapper()) {
                var cmd = string.Format("SELECT TOP 1 name FROM master.sys.databases WHERE name='{0}'", MssqlAdoWrapper.EscapeLiteral(databaseName));
                var dbName = wrap.GetScalar(cmd, null) as string;
                // The SQL match follows the server collation, which may ignore case, so the
                // ordinal C# comparison also requires the same case; e.g. asking for shop when the
                // database is Shop gives false.
                isExists = !string.IsNullOrWhiteSpace(dbName) && databaseName == dbName;
            }
            return isExists;
        }

        /// <summary>
        /// Backs up the main database to its UnitTests path only when no file is there yet or
        /// overwrite is true, and returns the database name and path either way.
        /// </summary>
        public static KeyValuePair<string, string> BackupMSSqlDatabase(bool overwrite) {
            var pathResult = GetMSSqlLogicalInfoMdf();
            string backupRoot = Path.GetPathRoot(pathResult.Value.ToString());
            var connString = AppConfigManager.GetMainDatabaseConnectionString();
            var backupFilePath = string.Format(DEFAULT_UNITTESTS_BACKUP_FILE_PATH_STRINGFORMAT, backupRoot, connString.Database);

            // Kontrola zda existuje
            if (!File.Exists(backupFilePath) | overwrite) {
                BackupMSSqlDatabase(backupFilePath, connString.Database);
            }

            return new KeyValuePair<string, string>(connString.Database, backupFilePath);
        }

        public static void BackupMSSqlDatabase(string backupFilePath, string databaseName) {
            ElrivioArgumentException.ThrowIfNullOrWhiteSpace(backupFilePath, nameof(backupFilePath));
            ElrivioArgumentException.ThrowIfNullOrWhiteSpace(databaseName, nameof(databaseName));

            // The folder is created by this process on its own file system, before the server is
            // asked to write the file.
            var folder = Path.GetDirectoryName(backupFilePath);
            if (!string.IsNullOrWhiteSpace(folder) && !Directory.Exists(folder)) {
                Directory.CreateDirectory(folder);
            }

            if (!IsMSSqlDatabaseExists(databaseName)) {
                throw new InvalidOperationException("Databáze nebyla nalezena! Název: "+ databaseName);
            }

            using (var wrap = CreateAdoWrapper()) {
                // COPY_ONLY keeps the backup out of the database's regular backup sequence, and
                // INIT overwrites existing backup sets in the file; the command may run for up to
                // 120 seconds.
                var cmd = string.Format("BACKUP DATABASE [{0}] TO DISK = '{1}' WITH COPY_ONLY,INIT", MssqlAdoWrapper.EscapeIdentifier(databaseName), MssqlAdoWrapper.EscapeLiteral(backupFilePath));
                wrap.ExecuteNonQuery(cmd, System.TimeSpan.FromSeconds(120));
                // Checking afterwards turns a backup that reported success but left no file
                // visible at this path into a FileNotFoundException.
                GuardBackupFilePath(backupFilePath);
            }
        }

        public static void DropMSSqlDatabase(string databaseName) {

            // A missing database makes the call a no-op; a blank name throws inside the existence
            // check.
            if (IsMSSqlDatabaseExists(databaseName)) {
                using (var wrap = CreateAdoWrapper()) {
                    var sqlStr = new StringBuilder();
                    sqlStr.Append("USE master;");
                    sqlStr.AppendFormat("ALTER DATABASE [{0}] SET SINGLE_USER WITH ROLLBACK IMMEDIATE;", MssqlAdoWrapper.EscapeIdentifier(databaseName));
                    sqlStr.AppendFormat("DROP DATABASE [{0}]", MssqlAdoWrapper.EscapeIdentifier(databaseName));
                    wrap.ExecuteNonQuery(sqlStr.ToString());
                }
            }
        }

        /// <summary>
        /// Restoring the main database itself (name matched ignoring case) reuses its file paths;
        /// any other name gets a databaseName_ prefix in dataDirectoryPath or the main file's
        /// folder, e.g. D:\Data\Shop.mdf restored as Test gives D:\Data\Test_Shop.mdf.
        /// </summary>
        private static string GetRestoreFilePath(string mainFilePath, string databaseName, string dataDirectoryPath) {
            var mainDatabase = AppConfigManager.GetMainDatabaseConnectionString().Database;
            if (string.Equals(databaseName, mainDatabase, StringComparison.OrdinalIgnoreCase)) {
                return mainFilePath;
            }
            var directory = string.IsNullOrWhiteSpace(dataDirectoryPath) ? Path.GetDirectoryName(mainFilePath) : dataDirectoryPath;
            return Path.Combine(directory, databaseName + "_" + Path.GetFileName(mainFilePath));
        }

        /// <summary>
        /// A blank path fails the argument check, and a path with no file behind it throws
        /// FileNotFoundException.
        /// </summary>
        private static void GuardBackupFilePath(string backupFilePath) {
            ElrivioArgumentException.ThrowIfNullOrWhiteSpace(backupFilePath, nameof(backupFilePath));
            if (!File.Exists(backupFilePath)) {
                throw new FileNotFoundException("Backup soubor nebyl nalezen! Cesta: " + backupFilePath);
            }
        }
    }
}
