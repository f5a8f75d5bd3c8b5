/*
 * Extends the shared database builder with this application's setup steps: configuration creation,
 * the initial data import, the re-import after an upgrade, monitoring board import and MSSQL
 * metric procedures. The base class drives these overridden hooks, and each override runs the base
 * behaviour first before adding its own steps. Monitoring boards come from JSON text, either
 * embedded in the assembly or found as files. Each JSON document is restored into a unit of work
 * that the caller commits. Creating or updating the schema always ends by recreating the metric
 * upsert procedure, but only on MSSQL.
 */
using VELTETOR.BOMES.Persistent;
using VELTETOR.BOMES.Persistent.Interoperability.DataView;
using VELTETOR.Data;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.BusinessModelling.TaskServer;
using VELTETOR.Enterprise.DatabaseBuilder.Impl;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using VELTETOR.Utils.IO;
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace VELTETOR.BOMES.Tools.DatabaseBuilder
{
    /// <summary>
    /// Steps take their output methods and the unit-of-work factory from the base class; the first
    /// constructor passes a null output to the base.
    /// </summary>
    public class DataBuilder : ElrivioDataBuilder
    {

        public DataBuilder(IUnitOfWorkFactory factory) : base(factory, null) { }

        public DataBuilder(IUnitOfWorkFactory factory, IStandardOutput output) : base(factory, output) { }

        protected override void CreateConfigurationCore()
        {
            CreateConfiguration<ApplicationSetup>();
            WriteSeparator();
        }

        /// <summary>
        /// Order matters here: system users are created before the system user logs in, and stored
        /// views, reports, general data and boards are imported only after that login.
        /// </summary>
        protected override void ImportInitialDataCore(Assembly assembly, ElrivioLanguage language, bool createSysAdmin)
        {
            base.ImportInitialDataCore(assembly, language, createSysAdmin);

            string? languageCode = language.ToCode();

            ImportConfigurationFromEmbeddedResource(assembly, "InitData_Configuration.xlsx");
            WriteSeparator();

            ImportRolesFromEmbeddedResource(assembly, "Roles.xml");
            WriteSeparator();

            // The same createSysAdmin flag is passed to three options, and Person is given as the
            // person type.
            CreateSystemUsersAndRoles(new SystemUsersOptions(UnitOfWorkFactory.UserType, UnitOfWorkFactory.RoleType, createSysAdmin, createSysAdmin, createSysAdmin, typeof(VELTETOR.BOMES.Persistent.Person)));
            WriteSeparator();

            ImportDefaultExecutionRecurrences(languageCode);

            ImportDataFromEmbeddedResource(assembly, "SystemData_General.xlsx", false, true);
            WriteSeparator();

            LoginSystemUser();
            WriteSeparator();

            ImportStoredViewsFromEmbeddedResource(assembly, "StoredComponents");
            WriteSeparator();

            ImportReportsFromEmbeddedResource(assembly, "Reports.xlsx", "Reports");
            WriteSeparator();

            ImportDataFromEmbeddedResource(assembly, "InitData_General.xlsx");
            WriteSeparator();

            MarkAllStoredObjectsAsFavoriteForAllUsers();
            WriteSeparator();

            // nameof keeps the prefix in step with renamed namespaces. It yields
            // "VELTETOR.BOMES.Tools.DatabaseBuilder.Resources.InitData.MonitoringBoards.", which
            // already ends with a dot.
            ImportMonitoringBoardsFromAssemblyResource(assembly, $"{nameof(VELTETOR)}.{nameof(BOMES)}.{nameof(Tools)}.{nameof(DatabaseBuilder)}.Resources.InitData.MonitoringBoards.");

            ImportDataFromEmbeddedResource(assembly, "InitData_local-grafana-setup.xlsx");
        }

        /// <summary>
        /// Builds one ExecutionRecurrence per template returned for the given language code and
        /// copies four fields from each. All records are created in a single unit of work and
        /// committed together, so the printed count equals the number of records created; with no
        /// templates it prints count=0.
        /// </summary>
        private void ImportDefaultExecutionRecurrences(string? language)
        {
            WriteInfo("Importing default execution recurrences (cron expressions) ... ");
            int count = 0;

            // Nové prázdné UOW od ExecutionRecurrences.
            using (IElrivioUnitOfWork uow = this.UnitOfWorkFactory.CreateUnitOfWork())
            {
                // The templates are read through the same unit of work that the new records are
                // created in.
                foreach (CronExpressionTemplate template in CronExpressionTemplateManager.GetTemplates(uow, language))
                {
                    ExecutionRecurrence entity = new ExecutionRecurrence(uow.Session);
                    entity.Name = template.Name;
                    entity.QuartzInterval = template.Interval;
                    entity.CronExpression = template.CronExpression;
                    entity.OrderIndex = template.OrderIndex;
                    count++;
                }

                uow.CommitChanges();
            }

            WriteInfoLine($"OK (count={count})");
        }

        /// <summary>
        /// After an upgrade, only roles, stored views, reports and system data are imported again,
        /// and the system objects are forced. Configuration, users, recurrences and initial data
        /// are not touched. Here the login comes first, because no users step precedes it.
        /// </summary>
        protected override void ImportDataAfterUpgradeDatabaseCore(Assembly assembly, ElrivioLanguage language)
        {
            base.ImportDataAfterUpgradeDatabaseCore(assembly, language);

            LoginSystemUser();
            WriteSeparator();

            ImportRolesFromEmbeddedResource(assembly, "Roles.xml");
            WriteSeparator();

            ImportStoredViewsFromEmbeddedResource(assembly, "StoredComponents", true);
            WriteSeparator();

            ImportReportsFromEmbeddedResource(assembly, "Reports.xlsx", "Reports", forceSystemObjects: true);
            WriteSeparator();

            ImportDataFromEmbeddedResource(assembly, "SystemData_General.xlsx", forceSystemObjects: true);
            WriteSeparator();
        }

        /// <summary>
        /// The base import still runs when directory is null; only the monitoring board step is
        /// skipped in that case.
        /// </summary>
        protected override void ImportDataFromDirectoryCore(DirectoryInfo directory)
        {
            base.ImportDataFromDirectoryCore(directory);

            if (directory != null)
            {
                string directoryPath = Path.Combine(directory.FullName, "MonitoringBoards");

                if (Directory.Exists(directoryPath))
                {
                    // Matches *.json in the MonitoringBoards subfolder and every folder nested
                    // below it.
                    string[] allResourcesToImport = Directory.GetFiles(directoryPath, "*.json", SearchOption.AllDirectories);

                    // With no files, no unit of work is opened and nothing is written to the
                    // output.
                    if (allResourcesToImport.Length > 0)
                    {
                        using (IElrivioUnitOfWork uow = this.UnitOfWorkFactory.CreateUnitOfWork())
                        {
                            WriteInfoLine("Importing monitoring boards ...");

                            // Sorting the full paths with the default string order makes the
                            // import order the same no matter what order the file system lists the
                            // files in.
                            foreach (string? resource in allResourcesToImport.OrderBy(x => x))
                            {
                                string? fileName = Path.GetFileName(resource);

                                WriteInfo($" - {fileName} ... ");
                                // Uses the overload that does not commit, so all boards are saved
                                // together by the single commit that follows the loop.
                                ImportMonitoringBoardFromFile(uow, resource);
                                WriteInfoLine("OK");
                            }

                            WriteInfo("Saving changes ... ");
                            uow.CommitChanges();
                            WriteInfoLine("OK");

                            WriteSeparator();
                        }
                    }
                }
            }
        }

        [Obsolete("Toto zatím nemá smysl používat, dokud nebudeme umět generovat databázové pohledy i pro PostgreSQL. To se bude možná řešit v projektu PRIS/LANLENO.", true)]
        private void ImportViews()
        {
            WriteInfo("Importing Database Views ... ");

            if (this.UnitOfWorkFactory.DatabaseProvider == DatabaseProviderType.MSSql)
            {
                var manager = new DashboardsDataViewManager(this.UnitOfWorkFactory);
                manager.ImportSqlViews();
            }

            WriteInfoLine("OK");
        }

        /// <summary>
        /// Every matching resource is restored into one unit of work, and the commit happens only
        /// after all of them have been read.
        /// </summary>
        public void ImportMonitoringBoardsFromAssemblyResource(Assembly assembly, string resourceNamePrefix)
        {
            // A missing trailing dot is added so that "X.Boards" cannot also match
            // "X.BoardsOld.*". A null prefix becomes ".". A whole resource name imports that one resource.
            if (resourceNamePrefix?.EndsWith('.') != true)
            {
                resourceNamePrefix += ".";
            }

            // With prefix "A.Boards.", resource "A.Boards.x.json" matches by StartsWith, and a
            // resource named exactly "A.Boards" matches by the equality test. "A.BoardsOld.y.json"
            // does not match.
            string[] allResourcesToImport = assembly.GetManifestResourceNames().Where(i => i.StartsWith(resourceNamePrefix) || i + "." == resourceNamePrefix).ToArray();

            using (IElrivioUnitOfWork uow = this.UnitOfWorkFactory.CreateUnitOfWork())
            {
                foreach (string? resourceName in allResourcesToImport)
                {
                    // Each resource is read as text with the StreamReader default encoding
                    // detection.
                    using (Stream? stream = assembly.GetManifestResourceStream(resourceName))
                    using (StreamReader reader = new StreamReader(stream!))
                    {
                        string jsonData = reader.ReadToEnd();

                        CreateMonitoringBoard(uow, jsonData);
                    }
                }

                uow.CommitChanges();
            }
        }

        /// <summary>
        /// Restores the board into the caller's unit of work and then tries to promote it to a new
        /// version. Nothing is committed here, so the board is saved only when the caller commits.
        /// </summary>
        private MonitoringBoard CreateMonitoringBoard(IElrivioUnitOfWork uow, string json)
        {
            MonitoringBoard monitoringBoard = MonitoringBoardJsonHelper.RestoreMonitoringBoardFromJson(uow, json);
            monitoringBoard.TryPromoteToNewVersion();

            return monitoringBoard;
        }

        /// <summary>
        /// Opens and commits its own unit of work around a single file, for callers that have no
        /// unit of work of their own.
        /// </summary>
        public void ImportMonitoringBoardFromFile(IUnitOfWorkFactory uowFactory, string file)
        {
            using (IElrivioUnitOfWork uow = uowFactory.CreateUnitOfWork())
            {
                ImportMonitoringBoardFromFile(uow, file);
                uow.CommitChanges();
            }
        }

        /// <summary>
        /// Leaves the commit to the caller, so several files can be saved as one batch.
        /// </summary>
        public MonitoringBoard ImportMonitoringBoardFromFile(IElrivioUnitOfWork uow, string file)
        {
            string json = File.ReadAllText(file);
            return CreateMonitoringBoard(uow, json);
        }

        /// <summary>
        /// Both schema creation and schema update end by recreating the metric database items, so
        /// the procedure is in place after either path.
        /// </summary>
        protected override void CreateSchemaCore(Assembly assembly, string? collation)
        {
            base.CreateSchemaCore(assembly, collation);

            UpdateStoredProceduresAndDatabaseItems();
        }

        protected override void UpdateSchemaCore(Assembly assembly)
        {
            base.UpdateSchemaCore(assembly);

            UpdateStoredProceduresAndDatabaseItems();
        }

        /// <summary>
        /// The procedure is dropped before the table type because the procedure's parameter uses
        /// that type. GO splits the script into batches, since CREATE TYPE and CREATE PROCEDURE
        /// must each start their own batch. The first MERGE upserts on Timestamp plus Metric. The
        /// second MERGE picks, for each metric, the newest row in the batch (RowNum 1) and updates
        /// only LastMetricValue rows that already exist. For example, incoming 10:00 and 10:05 for
        /// metric 5 give 10:05, which is written only if it is at or after the stored timestamp.
        /// </summary>
        private const string CREATE_METRICS_DATABASE_ITEMS_MSSQL =
@"
IF EXISTS (SELECT * FROM sys.procedures WHERE name = 'UpsertMetricValues')  
    DROP PROCEDURE [UpsertMetricValues];  

GO

-- Poté drop samotného typu  
IF TYPE_ID('UpsertMetricValueTableType') IS NOT NULL   
    DROP TYPE [UpsertMetricValueTableType];  

GO

-- Nyní vytvoření nového typu  
CREATE TYPE [UpsertMetricValueTableType] AS TABLE (  
    [Timestamp] DATETIME,  
    [DateRecorded] DATETIME,  
    [Value] FLOAT,  
    [Metric] INT
);

GO

CREATE PROCEDURE [UpsertMetricValues]  
    @MetricsTable UpsertMetricValueTableType READONLY
AS  
BEGIN  
    SET NOCOUNT ON;  

    -- Aktualizace nebo vložení do MetricValue  
    MERGE [MetricValue] AS target  
    USING @MetricsTable AS source  
    ON (target.[Timestamp] = source.[Timestamp] AND target.[Metric] = source.[Metric])  
    WHEN MATCHED THEN   
        UPDATE SET   
            [DateRecorded] = source.[DateRecorded],  
            [Value] = source.[Value],  
            [IsValid] = 1,
            [IsUserChange] = 0
    WHEN NOT MATCHED THEN   
        INSERT ([Timestamp], [DateRecorded], [Value], [Metric], [IsValid], [IsUserChange])  
        VALUES (source.[Timestamp], source.[DateRecorded], source.[Value], source.[Metric], 1, 0);  

    -- Aktualizace LastMetricValue pouze pokud je příchozí timestamp novější  
    MERGE [LastMetricValue] AS target  
    USING (  
        SELECT   
            [Metric],  
            [Timestamp],  
            [DateRecorded],  
            [Value],  
            ROW_NUMBER() OVER (PARTITION BY [Metric] ORDER BY [Timestamp] DESC) AS RowNum  
        FROM @MetricsTable  
    ) AS source  
    ON (target.[Metric] = source.[Metric])  
    WHEN MATCHED AND source.RowNum = 1 AND source.[Timestamp] >= target.[Timestamp] THEN  
        UPDATE SET   
            [Timestamp] = source.[Timestamp],  
            [DateRecorded] = source.[DateRecorded],  
            [Value] = source.[Value];
END  ";

        /// <summary>
        /// For InMemory no server is contacted, and the message shows the provider instead of a
        /// version.
        /// </summary>
        public void CheckDatabaseServerVersionValid()
        {
            WriteInfo("Checking database server version ... ");
            var versionInfo = default(string);

            // pokud se jedná o InMemory databáze, tak se nebude kontrolovat verze serveru
            if (UnitOfWorkFactory.DatabaseProvider == DatabaseProviderType.InMemory)
            {
                versionInfo = " (InMemory)";
            }
            else
            {
                Version? serverVersion = null;

                // The check runs on a connection to the master database rather than on the
                // application database.
                using (IAdoWrapper dbCommander = CreateAdoWrapperWithMasterConnection())
                {
                    DatabaseUtils.CheckDatabaseServerVersionValid(dbCommander);
                }

                versionInfo = serverVersion == null ? string.Empty : $" ({serverVersion})";
            }

            WriteInfoLine($"OK{versionInfo}");
        }

        /// <summary>
        /// Providers other than MSSql get none of these items. The command comes from the
        /// application configuration rather than from the unit-of-work factory.
        /// </summary>
        private void UpdateStoredProceduresAndDatabaseItems()
        {
            if (UnitOfWorkFactory.DatabaseProvider == DatabaseProviderType.MSSql)
            {
                using (var command = AdoWrapperRepository.CreateFromAppConfig())
                {
                    // This call handles the GO separators in the script, which a plain
                    // single-batch execute would not.
                    command.ExecuteNonQueryWithGoClausules(CREATE_METRICS_DATABASE_ITEMS_MSSQL);
                }
            }
        }
    }
}
