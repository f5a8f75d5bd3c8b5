/*
 * Implements the SQL Server side of the shared ADO wrapper: it builds SqlConnection and SqlCommand
 * objects, clears pools, and checks, creates and drops databases through a separate connection to
 * master. It also runs maintenance scripts for recovery model, backup, restore, schema teardown
 * and data deletion. Names and paths are spliced into SQL text through three escape helpers, while
 * the existence check binds the name as a parameter. Database creation builds its script first,
 * then lets subscribers of a static event replace it before it runs.
 */
using Microsoft.Data.SqlClient;
using VELTETOR.Data.Db;
using System.Threading.Tasks;
using VELTETOR.Utils.Configuration;
using System;
using System.Linq;
using System.Threading;
using System.Data.Common;
using VELTETOR.Data.Mssql.Core;
using System.Text;
using System.ComponentModel;

namespace VELTETOR.Data.Mssql
{
    public class MssqlAdoWrapper : BaseAdoWrapper<SqlConnection, SqlCommand>
    {
        /// <summary>
        /// ProductVersion is a dotted four-part string and PARSENAME counts parts from the right,
        /// so part 4 is the leftmost one; e.g. '16.0.1000.6' gives '16'.
        /// </summary>
        private const string SQL_GET_MAJOR_VERSION = "SELECT PARSENAME(CAST(SERVERPROPERTY('ProductVersion') AS NVARCHAR), 4)";

        #region Events

        /// <summary>
        /// Nastaví vlastní SQL pro vytvoření MSSQL databáze (používá se pouze při vytváření databáze).
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static event EventHandler<CreateDatabaseEventArgs> CustomizeCreateDatabaseSql;

        #endregion

        #region Constructors

        /// <summary>
        /// The provider check runs after the base constructor, so whatever the base does with the
        /// connection string happens before the rejection.
        /// </summary>
        public MssqlAdoWrapper(ConnectionString connectionString, TimeSpan? commandTimeout = default) : base(connectionString, commandTimeout) {
            if (connectionString.DatabaseProvider != Utils.DatabaseProviderType.Mssql) {
                throw new ArgumentException(
                    $"MssqlAdoWrapper can use only MSSQL connection strings! ConnectionString: {connectionString.Value}, ProviderName: {connectionString.ProviderName}",
                    nameof(connectionString)
                );
            }
        }
        #endregion

        /// <summary>
        /// Doubles each closing bracket so the name can sit inside [ ... ]; e.g. a]b becomes a]]b,
        /// written as [a]]b]. Null gives an empty string.
        /// </summary>
        internal static string EscapeIdentifier(string? name) => name?.Replace("]", "]]") ?? string.Empty;

        /// <summary>
        /// Doubles double quotes for names placed inside a double-quoted identifier, as in the
        /// CREATE DATABASE statement below; null gives an empty string.
        /// </summary>
        internal static string EscapeQuotedIdentifier(string? name) => name?.Replace("\"", "\"\"") ?? string.Empty;

        /// <summary>
        /// Doubles single quotes for text inside '...' literals; e.g. it's becomes it''s, so the
        /// quote can't end the literal early. Null gives an empty string.
        /// </summary>
        internal static string EscapeLiteral(string? value) => value?.Replace("'", "''") ?? string.Empty;

        #region BaseAdoWrapper Methods
        #region Synchronous
        protected override SqlCommand CreateCommandCore(SqlConnection connection) {
            return connection.CreateCommand();
        }

        protected override SqlConnection CreateConnectionCore() {
            return new SqlConnection(ConnectionString.ValueWithoutXpoProvider);
        }

        protected override void ClearAllPoolsCore() {
            SqlConnection.ClearAllPools();
        }

        /// <summary>
        /// Clears only the pool that this connection's string belongs to, unlike ClearAllPoolsCore.
        /// </summary>
        protected override void ClearPoolCore(SqlConnection connection) {
            SqlConnection.ClearPool(connection);
        }

        /// <summary>
        /// Connects to master rather than the target database, since the target may not exist yet;
        /// the database name is bound as a parameter, so it needs no escaping.
        /// </summary>
        protected override bool DatabaseExistsCore() {
            using(var connection = new SqlConnection(ConnectionString.GetMasterConnectionString().ValueWithoutXpoProvider)) {
                connection.Open();

                using(var cmd = connection.CreateCommand()) {
                    cmd.CommandText = "SELECT COUNT(*) FROM sys.databases WHERE name = @dbName";
                    cmd.Parameters.AddWithValue("@dbName", ConnectionString.Database);

                    // ExecuteScalar returns object; COUNT(*) yields int, so the pattern match
                    // gives true for a count above zero and false for null or any other type.
                    return cmd.ExecuteScalar() is int count && count > 0;
                }
            }
        }
        #endregion
        #region Asynchronous
        /// <summary>
        /// Async twin of DatabaseExistsCore with the same master connection and query; the token
        /// reaches both the open and the execute, and ConfigureAwait(false) keeps continuations off
        /// the caller's context.
        /// </summary>
        protected override async Task<bool> DatabaseExistsCoreAsync(CancellationToken cancellationToken) {
            var masterConnectionString = ConnectionString.GetMasterConnectionString();

            using(var connection = new SqlConnection(masterConnectionString.ValueWithoutXpoProvider)) {
                await connection.OpenAsync(cancellationToken).ConfigureAwait(false);

                using(var command = connection.CreateCommand()) {
                    command.CommandText = "SELECT COUNT(*) FROM sys.databases WHERE name = @dbName";
                    command.Parameters.AddWithValue("@dbName", ConnectionString.Database);

                    var result = await command.ExecuteScalarAsync(cancellationToken)
                        .ConfigureAwait(false);

                    return result is int cnt && cnt > 0;
                }
            }
        }
        #endregion
        #endregion


        /// <summary>
        /// Defaults to Latin1_General_CI_AI; a null, empty or whitespace collation in options also
        /// falls back to it.
        /// </summary>
        protected override void EnsureDatabaseCore(CreateDatabaseOptions options) {
            var collation = "Latin1_General_CI_AI";
            if(!string.IsNullOrWhiteSpace(options.Collation)) {
                collation = options.Collation;
            }
            // The collation is spliced into SQL unquoted, so only letters, digits and underscores
            // pass; e.g. SQL_Latin1_General_CP1_CI_AS passes, while a name with a space or
            // semicolon throws.
            if(!collation.All(c => char.IsLetterOrDigit(c) || c == '_')) {
                throw new ArgumentException("Invalid collation name: " + collation, nameof(options));
            }

            using(var connection = new SqlConnection(ConnectionString.GetMasterConnectionString().ValueWithoutXpoProvider)) {
                connection.Open();

                using(var command = connection.CreateCommand()) {
                    // db_id takes the name as a string literal, hence EscapeLiteral, while CREATE
                    // DATABASE takes a double-quoted identifier, hence EscapeQuotedIdentifier; the
                    // IF turns a repeated call into a no-op.
                    command.CommandText = $@"
                        IF db_id('{EscapeLiteral(ConnectionString.Database)}') IS NULL
                          CREATE DATABASE ""{EscapeQuotedIdentifier(ConnectionString.Database)}"" COLLATE {collation}
                        ";

                    // Handlers see the finished default SQL; their SQL is used only when they also
                    // set Handled, otherwise any edits to args are ignored and the default script
                    // runs.
                    if(CustomizeCreateDatabaseSql != null) {
                        var args = new CreateDatabaseEventArgs(ConnectionString) {
                            Collation = collation,
                            DatabaseName = ConnectionString.Database,
                            SQL = command.CommandText,
                        };
                        CustomizeCreateDatabaseSql(null, args);

                        if(args.Handled) {
                            command.CommandText = args.SQL;
                        }
                    }

                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Unlike the create and drop paths, this opens no master connection of its own; it goes
        /// through the base class CreateCommand.
        /// </summary>
        public void SetSimpleRecoveryModel() {
            var cmdText = "ALTER DATABASE [" + EscapeIdentifier(ConnectionString.Database) + "] SET RECOVERY SIMPLE";

            using (var cmd = CreateCommand(cmdText)) {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The script switches to master, puts the database into single-user mode and rolls back
        /// other sessions so the restore gets exclusive access, overwrites it with REPLACE, then
        /// returns it to multi-user.
        /// </summary>
        public void RestoreDatabase(string pathToBackupFile) {
            var cmdText = $@"
USE [master]
ALTER DATABASE [{EscapeIdentifier(ConnectionString.Database)}] SET SINGLE_USER WITH ROLLBACK IMMEDIATE;
RESTORE DATABASE [{EscapeIdentifier(ConnectionString.Database)}] FROM DISK = N'{EscapeLiteral(pathToBackupFile)}' WITH REPLACE;
ALTER DATABASE [{EscapeIdentifier(ConnectionString.Database)}] SET MULTI_USER WITH ROLLBACK IMMEDIATE;";

            using (var cmd = CreateCommand(cmdText)) {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Appends .bak to the file name; e.g. folder C:\B and name db1 give C:\B\db1.bak.
        /// </summary>
        public void RestoreDatabase(string pathToBackupFolder, string fileNameWithoutExtension) {
            var pathToBackupFile = System.IO.Path.Combine(pathToBackupFolder, fileNameWithoutExtension + ".bak");
            RestoreDatabase(pathToBackupFile);
        }

        /// <summary>
        /// Returns the combined path so the caller knows where the file went; naming matches the
        /// restore overload.
        /// </summary>
        public string CreateBackup(string pathToFolder, string fileNameWithoutExtension) {
            var pathToBackupFile = System.IO.Path.Combine(pathToFolder, fileNameWithoutExtension + ".bak");
            CreateBackup(pathToBackupFile);
            return pathToBackupFile;
        }

        public void CreateBackup(string pathToBackupFile) {
            // WITH FORMAT writes a new media header, overwriting any backup sets already in the
            // file; MEDIANAME and NAME are fixed labels.
            var cmdText = $@"
USE [{EscapeIdentifier(ConnectionString.Database)}];
BACKUP DATABASE [{EscapeIdentifier(ConnectionString.Database)}]
TO DISK = '{EscapeLiteral(pathToBackupFile)}'
   WITH FORMAT,
      MEDIANAME = 'MSSQL_Test_Backup',
      NAME = 'Backup of the MSSQL Test DB';";

            using (var cmd = CreateCommand(cmdText)) {
                cmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Works from master because a database can't be dropped while it is the current one;
        /// single-user mode with immediate rollback ends other sessions first, and IF EXISTS turns
        /// a missing database into a no-op.
        /// </summary>
        protected override void DropDatabaseCore() {
            using (var connection = new SqlConnection(ConnectionString.GetMasterConnectionString().ValueWithoutXpoProvider)) {
                connection.Open();

                var cmdSB = new StringBuilder();
                cmdSB.AppendLine($"  IF EXISTS(SELECT * FROM sys.databases WHERE name = '{EscapeLiteral(ConnectionString.Database)}')");
                cmdSB.AppendLine("  BEGIN");
                cmdSB.AppendLine($"    ALTER DATABASE [{EscapeIdentifier(ConnectionString.Database)}] SET SINGLE_USER WITH ROLLBACK IMMEDIATE;");
                cmdSB.AppendLine($"    DROP DATABASE [{EscapeIdentifier(ConnectionString.Database)}];");
                cmdSB.AppendLine("  END");

                using (var cmd = CreateCommandCore(connection)) {
                    cmd.CommandText = cmdSB.ToString();
                    cmd.CommandTimeout = 180;  // 3 minuty
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Drops user objects in dependency order, procedures, views and functions first, then
        /// foreign keys before primary keys, then tables, so no DROP TABLE fails on a reference;
        /// __MigrationHistory is kept. The object loops step alphabetically to the next name after
        /// the last one, and every statement assumes the dbo schema. The constraint loops re-read
        /// the first table that still has constraints after each pass, which moves on because that
        /// table's constraints were just dropped. The script runs with a 300-second timeout.
        /// </summary>
        protected override void DropSchemaCore() {
            var sql = @"
BEGIN TRAN


DECLARE @name VARCHAR(2000)
DECLARE @SQL VARCHAR(2000)
DECLARE @constraint VARCHAR(2000)


/* Drop all non-system stored procs */
SELECT @name = (SELECT TOP 1 [name] FROM sysobjects WHERE [type] = 'P' AND category = 0 ORDER BY [name])

WHILE @name is not null
BEGIN
    SELECT @SQL = 'DROP PROCEDURE [dbo].[' + RTRIM(@name) +']'
    EXEC (@SQL)
    PRINT 'Dropped Procedure: ' + @name
    SELECT @name = (SELECT TOP 1 [name] FROM sysobjects WHERE [type] = 'P' AND category = 0 AND [name] > @name ORDER BY [name])
END


/* Drop all views */
SELECT @name = (SELECT TOP 1 [name] FROM sysobjects WHERE [type] = 'V' AND category = 0 ORDER BY [name])

WHILE @name IS NOT NULL
BEGIN
    SELECT @SQL = 'DROP VIEW [dbo].[' + RTRIM(@name) +']'
    EXEC (@SQL)
    PRINT 'Dropped View: ' + @name
    SELECT @name = (SELECT TOP 1 [name] FROM sysobjects WHERE [type] = 'V' AND category = 0 AND [name] > @name ORDER BY [name])
END


/* Drop all functions */
SELECT @name = (SELECT TOP 1 [name] FROM sysobjects WHERE [type] IN (N'FN', N'IF', N'TF', N'FS', N'FT') AND category = 0 ORDER BY [name])

WHILE @name IS NOT NULL
BEGIN
    SELECT @SQL = 'DROP FUNCTION [dbo].[' + RTRIM(@name) +']'
    EXEC (@SQL)
    PRINT 'Dropped Function: ' + @name
    SELECT @name = (SELECT TOP 1 [name] FROM sysobjects WHERE [type] IN (N'FN', N'IF', N'TF', N'FS', N'FT') AND category = 0 AND [name] > @name ORDER BY [name])
END


/* Drop all Foreign Key constraints */
SELECT @name = (SELECT TOP 1 TABLE_NAME FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS WHERE constraint_catalog=DB_NAME() AND CONSTRAINT_TYPE = 'FOREIGN KEY' ORDER BY TABLE_NAME)

WHILE @name is not null
BEGIN
    SELECT @constraint = (SELECT TOP 1 CONSTRAINT_NAME FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS WHERE constraint_catalog=DB_NAME() AND CONSTRAINT_TYPE = 'FOREIGN KEY' AND TABLE_NAME = @name ORDER BY CONSTRAINT_NAME)
    WHILE @constraint IS NOT NULL
    BEGIN
        SELECT @SQL = 'ALTER TABLE [dbo].[' + RTRIM(@name) +'] DROP CONSTRAINT [' + RTRIM(@constraint) +']'
        EXEC (@SQL)
        PRINT 'Dropped FK Constraint: ' + @constraint + ' on ' + @name
        SELECT @constraint = (SELECT TOP 1 CONSTRAINT_NAME FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS WHERE constraint_catalog=DB_NAME() AND CONSTRAINT_TYPE = 'FOREIGN KEY' AND CONSTRAINT_NAME <> @constraint AND TABLE_NAME = @name ORDER BY CONSTRAINT_NAME)
    END
SELECT @name = (SELECT TOP 1 TABLE_NAME FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS WHERE constraint_catalog=DB_NAME() AND CONSTRAINT_TYPE = 'FOREIGN KEY' ORDER BY TABLE_NAME)
END


/* Drop all Primary Key constraints */
SELECT @name = (SELECT TOP 1 TABLE_NAME FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS WHERE constraint_catalog=DB_NAME() AND CONSTRAINT_TYPE = 'PRIMARY KEY' ORDER BY TABLE_NAME)

WHILE @name IS NOT NULL
BEGIN
    SELECT @constraint = (SELECT TOP 1 CONSTRAINT_NAME FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS WHERE constraint_catalog=DB_NAME() AND CONSTRAINT_TYPE = 'PRIMARY KEY' AND TABLE_NAME = @name ORDER BY CONSTRAINT_NAME)
    WHILE @constraint is not null
    BEGIN
        SELECT @SQL = 'ALTER TABLE [dbo].[' + RTRIM(@name) +'] DROP CONSTRAINT [' + RTRIM(@constraint)+']'
        EXEC (@SQL)
        PRINT 'Dropped PK Constraint: ' + @constraint + ' on ' + @name
        SELECT @constraint = (SELECT TOP 1 CONSTRAINT_NAME FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS WHERE constraint_catalog=DB_NAME() AND CONSTRAINT_TYPE = 'PRIMARY KEY' AND CONSTRAINT_NAME <> @constraint AND TABLE_NAME = @name ORDER BY CONSTRAINT_NAME)
    END
SELECT @name = (SELECT TOP 1 TABLE_NAME FROM INFORMATION_SCHEMA.TABLE_CONSTRAINTS WHERE constraint_catalog=DB_NAME() AND CONSTRAINT_TYPE = 'PRIMARY KEY' ORDER BY TABLE_NAME)
END


/* Drop all tables */
SELECT @name = (SELECT TOP 1 [name] FROM sysobjects WHERE [name] <> '__MigrationHistory' AND [type] = 'U' AND category = 0 ORDER BY [name])

WHILE @name IS NOT NULL
BEGIN
    SELECT @SQL = 'DROP TABLE [dbo].[' + RTRIM(@name) +']'
    EXEC (@SQL)
    PRINT 'Dropped Table: ' + @name
    SELECT @name = (SELECT TOP 1 [name] FROM sysobjects WHERE [name] <> '__MigrationHistory' AND [type] = 'U' AND category = 0 AND [name] > @name ORDER BY [name])
END


COMMIT TRAN";

        ExecuteNonQueryInTransaction(sql, TimeSpan.FromSeconds(300));
        }

        /// <summary>
        /// Empties every table but keeps the schema: triggers and constraint checks are switched
        /// off so delete order doesn't matter, then switched back on, and sp_MSForEachTable puts
        /// each table name where ? stands, which is why inner quotes are doubled. Only tables whose
        /// identity has already issued a value are reseeded to 0, so with increment 1 the next
        /// insert gets 1; a never-used identity is skipped because reseeding it would make its
        /// first value 0. The timeout is 600 seconds.
        /// </summary>
        public void DeleteAllData() {
            var sql = @"
BEGIN TRAN

-- Disable referential integrity.
EXEC sp_MSForEachTable 'DISABLE TRIGGER ALL ON ?'
EXEC sp_MSForEachTable 'ALTER TABLE ? NOCHECK CONSTRAINT ALL'

-- Delete records.
EXEC sp_MSForEachTable 'SET QUOTED_IDENTIFIER ON; DELETE FROM ?'

-- Enable referential integrity again.
EXEC sp_MSForEachTable 'ALTER TABLE ? CHECK CONSTRAINT ALL'
EXEC sp_MSForEachTable 'ENABLE TRIGGER ALL ON ?'

-- Reset counters ID.
EXEC sp_MSForEachTable 'IF
	NOT EXISTS(
		SELECT *
		FROM SYS.IDENTITY_COLUMNS
			JOIN SYS.TABLES
				ON SYS.IDENTITY_COLUMNS.Object_ID = SYS.TABLES.Object_ID
		WHERE SYS.TABLES.Object_ID = OBJECT_ID(''?'')
			AND SYS.IDENTITY_COLUMNS.Last_Value IS NULL)
	AND OBJECTPROPERTY(OBJECT_ID(''?''), ''TableHasIdentity'') = 1
		BEGIN
			DBCC CHECKIDENT (''?'', RESEED, 0) WITH NO_INFOMSGS
		END'

COMMIT TRAN";

            ExecuteNonQueryInTransaction(sql, TimeSpan.FromSeconds(600));
        }

        /// <summary>
        /// Supplies the major-version query to the base class.
        /// </summary>
        protected override string GetDatabaseMajorVersionSql() => SQL_GET_MAJOR_VERSION;
    }
}
