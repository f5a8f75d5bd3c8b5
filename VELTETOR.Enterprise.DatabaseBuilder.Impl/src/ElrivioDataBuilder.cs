/*
 * Builds and upgrades an application database through a unit-of-work factory. It drops and
 * recreates the database or schema together with document storage, runs upgrade scripts and their
 * registered actions, and imports data, configuration, roles, reports, stored views and dashboards
 * from embedded resources, files or a data directory. Public entry points lead into core import
 * methods. Each creates an importer, attaches progress handlers, runs the importer and detaches
 * the handlers, forwarding events to this class's own events and to the optional Output. For a
 * non-English language, values are replaced from Excel translation dictionaries as worksheets are
 * imported.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using VELTETOR.Enterprise.Xpo;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.Metadata;
using DevExpress.XtraReports.UI;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Data;
using VELTETOR.Enterprise.DatabaseBuilder.Impl.Database;
using VELTETOR.Enterprise.DatabaseBuilder.Impl.Database.Scripts;
using VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport;
using VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Parameters;
using VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Reporting;
using VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Roles;
using VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.StoredComponents;
using VELTETOR.Enterprise.Xpo.Globalization.Data;
using VELTETOR.Utils;
using VELTETOR.Utils.Configuration;
using VELTETOR.Utils.IO;
using VELTETOR.Utils.Logging;
using VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Base;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.DMS;
using DevExpress.Data.Filtering.Helpers;
using VELTETOR.Enterprise.BusinessModelling.Organization;
using VELTETOR.Enterprise.Persistent.Impl.Security.ModelSerializer;
using Microsoft.Extensions.Logging;
using VELTETOR.Enterprise.Logging;

namespace VELTETOR.Enterprise.DatabaseBuilder.Impl;

/// <summary>
/// Class is used for import of initial data
/// </summary>
public class ElrivioDataBuilder
{
	#region Constants

		/// <summary>
		/// Code of the administrator role. FindOrCreateAdminRole searches by this value, and a
		/// newly created role gets the code as both Code and IdOriginal.
		/// </summary>
		public static string ADMIN_ROLE_CODE { get { return "ADMINISTRATOR"; } }

	#endregion Constants

	#region Events

		/// <summary>
		/// Raised after the worksheet name has been written to Output, with the importer's own
		/// arguments passed on unchanged.
		/// </summary>
		public event EventHandler<WorksheetArgs> WorksheetImportBegin;
		public event EventHandler<WorksheetArgs> WorksheetImportEnd;
		/// <summary>
		/// Raised for every worksheet importer that a workbook importer creates.
		/// ImportConfiguration subscribes the builder itself for the length of a configuration
		/// import to capture SystemSetup values.
		/// </summary>
		public event EventHandler<WorksheetImporterArgs> WorksheetImporterCreated;
		/// <summary>
		/// Report events are forwarded from the ReportImporter while ImportReports runs, after the
		/// name or OK has been written to Output.
		/// </summary>
		public event EventHandler<ReportImportArgs> ReportImportBegin;
		public event EventHandler<ReportImportArgs> ReportImportEnd;
		/// <summary>
		/// Raised at the end of ImportData when the workbook importer logged errors. During that
		/// import the builder is subscribed to this event itself, so the messages also reach
		/// Output.
		/// </summary>
		public event EventHandler<ImporterErrorArgs> ImporterError;
		/// <summary>
		/// Role events are forwarded from the RoleImporter during ImportRoles; the begin events
		/// fire after the role code has been written.
		/// </summary>
		public event EventHandler<PermissionPolicyRoleArgs> UpdateRoleBegin;
		public event EventHandler<PermissionPolicyRoleArgs> UpdateRoleEnd;
		public event EventHandler<DeleteRoleArgs> DeleteRoleBegin;
		public event EventHandler<DeleteRoleArgs> DeleteRoleEnd;

	#endregion Events

	#region Fields

		/// <summary>
		/// Backing field for LocalizationLanguage. It is only assigned through that property, which
		/// keeps the cached language code in step with it.
		/// </summary>
		private ElrivioLanguage _localizationLanguage;

	#endregion Fields

	#region Properties

		public IUnitOfWorkFactory UnitOfWorkFactory { get; }
		public IStandardOutput Output { get; }

		/// <summary>
		/// Logger for translated and detailed messages
		/// </summary>
		protected ILogger Logger { get; }
		/// <summary>
		/// Translation data loaded from Excel dictionaries. It is created on first use and stays
		/// null until a non-English language is enabled; while it is null, no translation handler
		/// is attached to worksheet importers.
		/// </summary>
		protected DataSetToLocalize LocalizationDataSet { get; private set; }
		protected ElrivioDataLocalizer DataLocalizer { get; }
		/// <summary>
		/// Module name handed to the upgrade manager when the current database version is read.
		/// Derived builders can override it.
		/// </summary>
		protected virtual string ModuleInfoNameInDatabase { get { return "XAFModule"; } }
		/// <summary>
		/// Collation passed to CreateDatabase when CreateSchemaCore creates a new database.
		/// </summary>
		protected virtual string DefaultCollation { get { return "Latin1_General_CI_AI"; } }
		/// <summary>
		/// Controls whether UpgradeDatabase creates missing info extender objects after the schema
		/// update.
		/// </summary>
		protected virtual bool GenerateMissingInfoExtendersOnUpdate { get { return true; } }
		/// <summary>
		/// Setting the language also recomputes LocalizationLanguageCode. The translation handler
		/// uses that code as the key into each member's translations.
		/// </summary>
		private ElrivioLanguage LocalizationLanguage { get => _localizationLanguage;
			set
			{
				_localizationLanguage = value;
				LocalizationLanguageCode = _localizationLanguage.ToCode();
			}
		}
		private string LocalizationLanguageCode { get; set; }
		/// <summary>
		/// When true, ImportInitialData marks startup configuration as executed in the database
		/// after the initial data has been imported.
		/// </summary>
		public bool StartupConfigurationComplete { get; set; }

	#endregion Properties

	#region Construction

		/// <summary>
		/// Initializes a new instance of the <see cref="ElrivioDataBuilder" /> class.
		/// </summary>
		/// <param name="factory">The factory.</param>
		/// <param name="output">The output.</param>
		public ElrivioDataBuilder(IUnitOfWorkFactory factory, IStandardOutput? output = null)
		{
			// The factory is required because every operation opens its units of work, sessions
			// and ADO wrappers through it. Output may be null; every write goes through a
			// null-conditional call.
			ElrivioArgumentException.ThrowIfNull(factory, nameof(factory));
			Logger = ElrivioLogger.Get(this);
			UnitOfWorkFactory = factory;
			Output = output;

			// CreateDataLocalizer is virtual and called from the constructor, so an override runs
			// before the body of any derived constructor.
			DataLocalizer = CreateDataLocalizer();
		}

	#endregion Construction

	#region RecreateDatabase

		public void RecreateDatabase(RecreateDatabaseMode mode)
		{
			Assembly resourceAssembly = GetType().Assembly;

			// Only the two drop modes are supported. Any other value throws before anything is
			// dropped.
			if (mode == RecreateDatabaseMode.DropDatabase)
			{
				DropDatabaseCore();
			}
			else if (mode == RecreateDatabaseMode.DropSchema)
			{
				DropSchemaCore();
			}
			else
			{
				throw ElrivioNotSupportedException.Create(mode);
			}

			WriteSeparator(true, true);

			// Schema creation runs inside the factory's update scope. That scope is disposed
			// before the document storage is ensured again.
			using (UnitOfWorkFactory.CreateUpdateDatabaseScope())
			{
				CreateSchemaCore(resourceAssembly, DefaultCollation);
				WriteSeparator(true, true);
			}

			// Storage is ensured after the schema exists, following whichever drop mode removed
			// the storage or its data.
			EnsureDmsStorage();
			WriteSeparator(true, true);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual void EnsureDmsStorage()
		{
			WriteInfo("Creating DMS storage ... ");
			// Gets the storage from the repository and makes sure it exists. RecreateDatabase
			// calls this after every drop.
			var storage = DocumentStorageRepository.GetStorage();
			storage.EnsureStorage();
			WriteInfoLine("OK");
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual void DropDmsStorage(DocumentStorageDropMode dropMode)
		{
			WriteInfo($"Deleting DMS storage (mode: {dropMode}) ... ");
			var storage = DocumentStorageRepository.GetStorage();
			// DropDatabaseCore passes DropStorage and DropSchemaCore passes DropStorageData, so
			// the mode follows how much of the database was dropped.
			storage.DropStorage(dropMode);
			WriteInfoLine("OK");
		}

	#endregion RecreateDatabase

	#region ImportInitialData

		public void ImportInitialData(ElrivioLanguage language, ElrivioRegionalFormat regionalFormat, bool createSysAdmin)
		{
			Assembly resourceAssembly = GetType().Assembly;
			// Localization is enabled before anything is created or imported. Worksheet importers
			// created later can then attach the translation handler for the chosen language.
			EnableDataLocalization(resourceAssembly, language);
			CreateConfigurationCore();

			WriteSeparator(true, true);
			// The language and regional format are written to SystemSetup, and to users, before
			// the data import starts.
			SetApplicationLanguageInDatabase(language, regionalFormat);

			ImportInitialDataCore(resourceAssembly, language, createSysAdmin);

			// The caller sets this flag beforehand. If it is not set, the startup flag in the
			// database is left as it is.
			if (StartupConfigurationComplete)
			{
				UpdateStartupConfiguration(true);
			}
		}

		void UpdateStartupConfiguration(bool startupComplete)
		{
			WriteInfo("Setting the GeneralSystemInfo.IsStartupConfigurationExecuted=true ... ");

			using (IElrivioUnitOfWork uow = UnitOfWorkFactory.CreateUnitOfWork())
			{
				// Writes the flag in its own unit of work and commits at once. The progress
				// message always names true, while the stored flag takes the value passed in.
				var generalSystemInfo = GeneralSystemInfo.Create(uow, false);
				generalSystemInfo.IsStartupConfigurationExecuted = startupComplete;

				uow.CommitChanges();
			}

			WriteInfoLine("OK");
			WriteSeparator(true, true);
		}

		/// <summary>
		/// Drops the whole database, then removes the document storage with the DropStorage mode.
		/// </summary>
		protected virtual void DropDatabaseCore()
		{
			DropDatabase();
			DropDmsStorage(DocumentStorageDropMode.DropStorage);
		}

		/// <summary>
		/// Drops only the schema, then removes stored document data with the DropStorageData mode.
		/// </summary>
		protected virtual void DropSchemaCore()
		{
			DropSchema();
			DropDmsStorage(DocumentStorageDropMode.DropStorageData);
		}

		/// <summary>
		/// Creates the database with the collation, gives derived builders the
		/// BeforeUpdateSchemaCore hook, then updates the schema.
		/// </summary>
		protected virtual void CreateSchemaCore(Assembly assembly, string collation)
		{
			WriteInfo("Creating schema of the target database ... ");
			UnitOfWorkFactory.CreateDatabase(collation);
			BeforeUpdateSchemaCore();
			UnitOfWorkFactory.UpdateDatabaseSchema(true);
			
			WriteInfoLine("OK");
		}

		/// <summary>
		/// Empty hook that runs just before each schema update, both when the database is created
		/// and when it is upgraded.
		/// </summary>
		protected virtual void BeforeUpdateSchemaCore()
		{
		}

		/// <summary>
		/// Same hook-then-update sequence as CreateSchemaCore, without creating the database.
		/// UpgradeDatabase uses it.
		/// </summary>
		protected virtual void UpdateSchemaCore(Assembly assembly)
		{
			WriteInfo("Updating schema of the target database ... ");
			BeforeUpdateSchemaCore();
			UnitOfWorkFactory.UpdateDatabaseSchema(true);
			
			WriteInfoLine("OK");
		}

		/// <summary>
		/// Empty hook for derived builders. ImportInitialData calls it after localization,
		/// configuration creation and the language update.
		/// </summary>
		protected virtual void ImportInitialDataCore(Assembly assembly, ElrivioLanguage language, bool createSysAdmin)
		{
		}

		/// <summary>
		/// Empty hook that ImportInitialData calls right after data localization has been enabled.
		/// </summary>
		protected virtual void CreateConfigurationCore()
		{
		}

	#endregion ImportInitialData

	#region UpgradeDatabase

		public void UpgradeDatabase()
		{
			Assembly resourceAssembly = GetType().Assembly;

			// run update scripts
			UpgradeActionRegister registeredActions = ExecuteUpdateScripts(resourceAssembly, ModuleInfoNameInDatabase);

			WriteSeparator(true, true);

			// update the database schema
			using (UnitOfWorkFactory.CreateUpdateDatabaseScope())
			{
				// The update scripts run before the schema update. The register they return is
				// used only after the schema is current and the database language is known.
				UpdateSchemaCore(resourceAssembly);
				WriteSeparator(true, true);
			}

			// get language saved in the database
			ElrivioLanguage language = LoadLanguageFromDatabase();

			// execute custom actions
			CustomActionsAfterUpdateScripts(resourceAssembly, language);

			// Localization uses the language stored in the database, which is read only after the
			// schema update.
			EnableDataLocalization(resourceAssembly, language);

			// Rewrites report layouts whose data source type name does not match the report's
			// object type.
			UpdateRecordsByTypeObject();

			// actions within the database builder of the module, registered from the update scripts
			foreach (Action<IUnitOfWorkFactory, IStandardOutput> action in registeredActions.GetAfterSchemaUpdateActions())
			{
				// Each after-schema action receives the factory and Output. These actions run
				// before missing info extenders are created and before
				// ImportDataAfterUpgradeDatabaseCore.
				action(UnitOfWorkFactory, Output);
			}

			// create missing data
			if (GenerateMissingInfoExtendersOnUpdate)
			{
				CreateMissingInfoExtenders(UnitOfWorkFactory, Output);
			}

			// import new data after the database schema update
			ImportDataAfterUpgradeDatabaseCore(resourceAssembly, language);
			
			// execute final actions
			ExecuteUpgradeActions(registeredActions, language);
		}

		public IAdoWrapper? CreateAdoWrapperWithMasterConnection()
		{
			ConnectionString connectionString = AppConfigManager.GetMainDatabaseConnectionString();

			// An in-memory database has no master connection, so null is returned instead of a
			// wrapper.
			if (connectionString.DatabaseProvider == DatabaseProviderType.InMemory)
			{
				return null;
			}

			// Switches the main connection string to its master form and creates a wrapper for it.
			// The wrapper is returned without being disposed.
			ConnectionString conStr = connectionString.GetMasterConnectionString();

			return AdoWrapperRepository.Create(conStr);
		}

		protected void UpdateRecordsByTypeObject()
		{
			WriteEmptyLine();
			WriteInfo("Upgrading report data types in xml ... ");

			using IElrivioUnitOfWork uow = UnitOfWorkFactory.CreateUnitOfWork();

			// All type objects are loaded once, so each report can fall back to a lookup by full
			// name without a query per report.
			TypeObject[] typeObjects = TypeObject.GetAllTypes(uow, true);
			// Only reports that have stored layout content are processed.
			BaseReport[] reports = new ElrivioXPQuery<BaseReport>(uow)
				.Where(x => x.Content != null)
				.ToArray();
			int index = 0;

			foreach (BaseReport reportDelivery in reports)
			{
				// Each report is handled in its own try block. A failure is logged and the loop
				// moves on, and changes made to earlier reports are still committed at the end.
				try
				{
					using XtraReport layout = reportDelivery.LoadReportLayout();

					// Layouts whose data source is not a DataSourceBase are skipped unchanged.
					if (layout.DataSource is not DevExpress.Persistent.Base.ReportsV2.DataSourceBase dataSource)
					{
						continue;
					}

					// Nothing to do when the layout's type name already equals the full name of
					// the report's type, compared without regard to case.
					if (!string.IsNullOrWhiteSpace(dataSource.ObjectTypeName) && reportDelivery.ReportObjectType != null &&
						dataSource.ObjectTypeName.Equals(reportDelivery.ReportObjectType.GetFullName(), StringComparison.OrdinalIgnoreCase))
					{
						continue;
					}

					BusinessModelType type = reportDelivery.ReportObjectType;

					// When the report has no valid type, the layout's type name is matched exactly
					// against TypeObject full names and the type is resolved by that object's Id.
					// Otherwise the report's own type wins. Example: report type null, layout name
					// "A.B.Order" gives the type of the TypeObject with that FullName.
					if ((type == null || !type.IsValid) && !string.IsNullOrWhiteSpace(dataSource.ObjectTypeName))
					{
						TypeObject to = typeObjects.FirstOrDefault(x => x.FullName == dataSource.ObjectTypeName);
						if (to != null)
						{
							type = XpoCache.BusinessModelTypeRepository.GetType(to.Id);
						}
					}

					// Both sides are then aligned. The layout receives the resolved type's full
					// name, or null if none was found, and the report receives the type.
					dataSource.ObjectTypeName = type?.GetFullName();
					reportDelivery.ReportObjectType = type;

					using MemoryStream stream = new();
					// The changed layout is serialized to XML and stored back into the report
					// content.
					layout.SaveLayoutToXml(stream);

					reportDelivery.SaveReportLayoutToContent(stream);
					// index counts updated reports. The blank line is written once, before the
					// first name, so the list starts below the progress message.
					if (index == 0)
					{
						WriteEmptyLine();
					}

					WriteInfoLine("  - " + reportDelivery.Name);
					index++;
				}
				catch (Exception ex)
				{
					this.Logger.LogError(ElrivioLogSections.DATABASE_BUILDER, ex, $"Error occured while updating ReportDelivery '{reportDelivery.Name}'!");
				}
			}

			// A single commit covers all updated reports.
			uow.CommitChanges();
			WriteInfoLine("OK");
		}

		/// <summary>
		/// Empty hook that runs after the schema update with the database language, before data
		/// localization is enabled.
		/// </summary>
		protected virtual void CustomActionsAfterUpdateScripts(Assembly assembly, ElrivioLanguage language)
		{
		}

		/// <summary>
		/// Empty hook near the end of UpgradeDatabase, before the imports and final actions
		/// registered by the scripts.
		/// </summary>
		protected virtual void ImportDataAfterUpgradeDatabaseCore(Assembly assembly, ElrivioLanguage language)
		{
		}

		/// <summary>
		/// Called from the constructor, so an override cannot rely on fields that the derived
		/// constructor sets.
		/// </summary>
		protected virtual ElrivioDataLocalizer CreateDataLocalizer()
		{
			return new ElrivioDataLocalizer(ElrivioTypesInfo.Instance);
		}

		protected void EnableDataLocalization(Assembly assembly, ElrivioLanguage language)
		{
			Output?.WriteInfo("Enabling data localization ... ");

			ElrivioLanguage defaultLanguage = ElrivioLanguage.EN;
			// English is the source language. For it, LocalizationLanguage and the data set are
			// left untouched, and no translation handler will be attached.
			if (language != defaultLanguage)
			{
				LocalizationLanguage = language;
				// An existing data set is reused, so dictionaries loaded by an earlier call stay
				// and the new ones are added to it.
				LocalizationDataSet ??= new DataSetToLocalize();

				// The dictionary of this builder's own library is loaded first, then the one from
				// the caller's assembly, into the same data set.
				LoadLocalizationDictionaryCore(typeof(ElrivioDataBuilder).Assembly, LocalizationDataSet);
				LoadLocalizationDictionaryCore(assembly, LocalizationDataSet);

				Output?.WriteInfoLine("OK");
				Output?.WriteInfoLine($" - data will be translated to the '{LocalizationLanguage}' language");
			}
			else
			{
				Output?.WriteInfoLine("OK");
				Output?.WriteInfoLine($" - using default language '{defaultLanguage}' - translation is not needed");
			}
		}

		protected virtual void LoadLocalizationDictionaryCore(Assembly assembly, DataSetToLocalize dataSet)
		{
			// Takes the first manifest resource whose name ends with
			// Resources.LocalizationDictionary.xlsx. An assembly without such a resource adds
			// nothing.
			string? resourceName = assembly.GetManifestResourceNames()
				.FirstOrDefault(x => x != null && x.EndsWith(@"Resources.LocalizationDictionary.xlsx"));

			if (resourceName != null)
			{
				using Stream stream = assembly.GetManifestResourceStream(resourceName);
				DataLocalizer.LoadFromExistingLocalizationExcelStream(dataSet, stream);
			}
		}

	#endregion UpgradeDatabase

	#region ImportDataFromEmbeddedResource

		public void ImportDataFromEmbeddedResource(Assembly resourceAssembly, string embeddedResourceNameSuffix, bool deleteLegacySystemObjects = false, bool forceSystemObjects = false, string customDateTimeFormats = null)
		{
			WriteInfoLine("Importing data from embedded resource ...");
			WriteDebugLine(" - Resource name suffix: " + embeddedResourceNameSuffix);
			WriteDebugLine(" - Assembly: " + resourceAssembly.GetName().Name);

			// CreateEmbeddedImportSource throws when the assembly is null or the suffix is blank.
			EmbeddedDataSource excelSource = CreateEmbeddedImportSource(resourceAssembly, embeddedResourceNameSuffix);

			ImportData(excelSource, deleteLegacySystemObjects, forceSystemObjects, customDateTimeFormats);
		}

	#endregion ImportDataFromEmbeddedResource

	#region ImportDataFromFile

		public void ImportDataFromFile(string filePath, bool deleteLegacySystemObjects = false, bool forceSystemObjects = false, string customDateTimeFormats = null)
		{
			// FileInfo is used only to show the full path in the debug line.
			FileInfo info = new FileInfo(filePath);

			WriteInfoLine("Importing data from file");
			WriteDebugLine(" - File: " + info.FullName);

			FileDataSource excelSource = CreateFileImportSource(filePath);

			ImportData(excelSource, deleteLegacySystemObjects, forceSystemObjects, customDateTimeFormats);
		}
		
		/// <summary>
		/// CSV files bypass ImportData. The import cache, worksheet events and translation handler
		/// play no part, and the options go straight to the CSV importer along with Output.
		/// </summary>
		public void ImportDataFromCsvFile(string filePath, bool deleteLegacySystemObjects = false, bool forceSystemObjects = false, string customDateTimeFormats = null)
		{
			var options = new ImportOptions();
			options.DeleteLegacySystemObjects = deleteLegacySystemObjects;
			options.ForceSystemObjects = forceSystemObjects;
			options.CustomDateTimeFormats = customDateTimeFormats;
			
			var importer = new CsvImporter(";", 10000, true, Output);
			importer.Options = options;
			importer.ImportFile(UnitOfWorkFactory, filePath);
		}

		public void ImportDataFromFile(byte[] bytes, bool deleteLegacySystemObjects = false, bool forceSystemObjects = false, string customDateTimeFormats = null)
		{
			WriteInfoLine("Importing data from byte array");
			WriteEmptyLine();

			// Same as the path overload, but the workbook comes from a byte array. A null array
			// throws in CreateFileImportSource.
			FileDataSource excelSource = CreateFileImportSource(bytes);

			ImportData(excelSource, deleteLegacySystemObjects, forceSystemObjects, customDateTimeFormats);
		}

		private void ImportData(IDataImportSource source, bool deleteLegacySystemObjects = false, bool forceSystemObjects = false, string customDateTimeFormats = null)
		{
			// Wraps the three flags into ImportOptions and leaves ImportMode at its default. The
			// report, view and dashboard imports instead set AllObjects.
			var importOptions = new ImportOptions()
				{ DeleteLegacySystemObjects = deleteLegacySystemObjects, ForceSystemObjects = forceSystemObjects, CustomDateTimeFormats = customDateTimeFormats }; 
			ImportData(source, importOptions);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ImportData(IDataImportSource source, ImportOptions importOptions)
		{
			InMemoryImportSource resource = null;
			// A source whose DataSource key is already cached is replayed from memory by
			// InMemoryImporter. This path has no worksheet events, no translation handler and no
			// error event.
			if (Cache?.Resources.TryGetValue(source.DataSource, out resource) ?? false)
			{
				InMemoryImporter importer = new InMemoryImporter(UnitOfWorkFactory, resource, Output);
				importer.Import(importOptions);
			}
			else
			{
				WorkbookImporter importer = source.GetWorkbookImporter(UnitOfWorkFactory);

				// in this case we want to allow users to update data
				if (Cache != null)
				{
					// When a cache exists, the workbook importer gets a fresh in-memory source
					// that shares the current ImportedConfiguration. After a successful import
					// that source is stored under the DataSource key for the next call.
					importer.Cache = new InMemoryImportSource
					{
						ImportedConfiguration = ImportedConfiguration,
					};
				}

				try
				{
					importer.WorksheetImportBegin += WorkBookImporter_WorksheetImportBegin;
					importer.WorksheetImportEnd += WorkBookImporter_WorksheetImportEnd;
					importer.WorksheetImporterCreated += Importer_WorksheetImporterCreated;
					// The builder subscribes to its own ImporterError event so reported errors are
					// written to Output. The finally block removes the subscription again.
					this.ImporterError += DataBuilder_ImporterError;

					importer.Import(importOptions);

					// This line is reached only when Import did not throw, so a failed import is
					// never cached.
					if (importer.Cache != null)
					{
						Cache.Resources[source.DataSource] = importer.Cache;
					}
				}
				finally
				{
					// Errors are reported even when Import threw, and before the builder's own
					// subscription is removed. The logger is asked for its messages with the
					// argument 50.
					if (importer.ImportLogger.IsAnyError)
					{
						string allMessages = importer.ImportLogger.GetAllMessageError(50);
						ImporterError?.Invoke(this,
							new ImporterErrorArgs(allMessages));
					}

					this.ImporterError -= DataBuilder_ImporterError;
					importer.WorksheetImportBegin -= WorkBookImporter_WorksheetImportBegin;
					importer.WorksheetImportEnd -= WorkBookImporter_WorksheetImportEnd;
					importer.WorksheetImporterCreated -= Importer_WorksheetImporterCreated;
				}
			}
		}

		private void Importer_WorksheetImporterCreated(object sender, WorksheetImporterArgs e)
		{
			// Subscribers are told about the new worksheet importer first, which lets
			// ImportConfiguration capture SystemSetup rows. The translation handler is attached
			// only when a data set exists and the language is not English.
			WorksheetImporterCreated?.Invoke(this, e);

			if (LocalizationDataSet != null && DataLocalizer != null && LocalizationLanguage != ElrivioLanguage.EN)
			{
				e.Importer.LocalizeObjectPropertyValue += Importer_LocalizeObjectPropertyValue;
			}
		}

		private void Importer_LocalizeObjectPropertyValue(object sender, CustomizeObjectPropertyValueArgs e)
		{
			if (LocalizationLanguage != ElrivioLanguage.EN && e.MemberInfo.IsLocalizable)
			{
				// The lookup goes type, then object by IdOriginal, then member name, then language
				// code. A miss at any step, or a blank translation, leaves the imported value
				// unchanged.
				ObjectTypesToLokalize typeToLocalize = LocalizationDataSet.FindObjectType(e.TypeInfo);
				if (typeToLocalize != null && typeToLocalize.TryFindObjectToLocalize(e.IdOriginal, out ObjectToLocalize objectToLocalize))
				{
					if (objectToLocalize.MembersToLocalize.TryGetValue(e.MemberInfo.Name, out MemberToLocalize memberToLocalize))
					{
						if (memberToLocalize.Localizations.TryGetValue(LocalizationLanguageCode, out LocalizationValue localization))
						{
							string localized = localization.GetLocalization();
							if (!string.IsNullOrWhiteSpace(localized))
							{
								e.Value = localized;
							}
						}
					}
				}
			}
		}

		private void DataBuilder_ImporterError(object sender, ImporterErrorArgs e)
		{
			// Handler that the builder attaches to its own ImporterError event while ImportData
			// runs.
			Output?.WriteError(e.Messsage);
		}

		#region Events

		private void WorkBookImporter_WorksheetImportBegin(object sender, WorksheetArgs e)
		{
			// The sheet name is written without a newline, so the OK from the end handler
			// completes the same line.
			Output?.WriteInfo(e.Info.Worksheet.Name + " ... ");

			WorksheetImportBegin?.Invoke(this, e);
		}

		private void WorkBookImporter_WorksheetImportEnd(object sender, WorksheetArgs e)
		{
			Output?.WriteInfoLine("OK");

			// Tells the configuration cache which class the finished worksheet imported.
			if (this.ImportedConfiguration != null)
			{
				// only config cache is configured, so we can always call this
				this.ImportedConfiguration.HandleType(e.Info.ClassInfo.ClassType);
			}

			WorksheetImportEnd?.Invoke(this, e);
		}

		#endregion Events

	#endregion ImportDataFromFile

	#region ImportReportsFromEmbeddedResource

		public void ImportReportsFromEmbeddedResource(Assembly resourceAssembly, string excelResourceSuffix, string repxResourceDirectirySuffix, bool deleteLegacySystemObjects = false, bool forceSystemObjects = false)
		{
			WriteInfoLine("Importing reports from embedded resource ...");
			WriteDebugLine(" - Excel suffix: " + excelResourceSuffix);
			WriteDebugLine(" - Repx directory suffix: " + repxResourceDirectirySuffix);
			WriteDebugLine(" - Assembly: " + resourceAssembly.GetName().Name);
			WriteEmptyLine();

			// The workbook and the repx directory are both embedded sources from the same
			// assembly, each found by its own suffix.
			EmbeddedDataSource excelSource = CreateEmbeddedImportSource(resourceAssembly, excelResourceSuffix);
			EmbeddedDataSource reportSource = CreateEmbeddedImportSource(resourceAssembly, repxResourceDirectirySuffix);

			ImportReports(excelSource, reportSource, deleteLegacySystemObjects, forceSystemObjects);
		}

	#endregion ImportReportsFromEmbeddedResource

	#region ImportReportsFromFile

		public void ImportReportsFromFile(string excelFilePath, string repxDirectoryPath, bool deleteLegacySystemObjects = false, bool forceSystemObjects = false)
		{
			FileInfo fileInfo = new FileInfo(excelFilePath);
			DirectoryInfo directoryInfo = new DirectoryInfo(repxDirectoryPath);

			WriteInfoLine("Importing reports from file ...");
			WriteDebugLine(" - Excel: " + fileInfo.FullName);
			WriteDebugLine(" - Repx directory: " + directoryInfo.FullName);
			WriteEmptyLine();

			FileDataSource excelSource = CreateFileImportSource(excelFilePath);
			// The repx directory goes through the same factory as the workbook; only a blank path
			// is rejected there.
			FileDataSource reportSource = CreateFileImportSource(repxDirectoryPath);

			ImportReports(excelSource, reportSource, deleteLegacySystemObjects, forceSystemObjects);
		}

	#endregion ImportReportsFromFile

	#region ImportReports

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ImportReports(IDataImportSource excelSource, IDataImportSource reportSource, bool deleteLegacySystemObjects = false, bool forceSystemObjects = false)
		{
			// Report imports through this overload always use AllObjects mode.
			ImportOptions options = new ImportOptions()
			{
				DeleteLegacySystemObjects = deleteLegacySystemObjects,
				ForceSystemObjects = forceSystemObjects,
				ImportMode = SystemObjectImportMode.AllObjects
			};

			ImportReports(excelSource, reportSource, options);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ImportReports(IDataImportSource excelSource, IDataImportSource reportSource, ImportOptions options)
		{
			ReportImporter importer = new ReportImporter(UnitOfWorkFactory);

			try
			{
				importer.ReportImportBegin += Importer_ReportImportBegin;
				importer.ReportImportEnd += Importer_ReportImportEnd;

				using (IElrivioUnitOfWork uow = UnitOfWorkFactory.CreateUnitOfWork())
				{
					// IdOriginal values are brought in line with codes in a separate unit of work
					// that is committed before the import, so the import sees the updated values.
					importer.UpdateIdOriginalByCodeIfNeeded(uow);
					uow.CommitChanges();
				}

				importer.Import(excelSource, reportSource, options);
			}
			finally
			{
				importer.ReportImportBegin -= Importer_ReportImportBegin;
				importer.ReportImportEnd -= Importer_ReportImportEnd;
			}

			// Registers the report type with the configuration cache. This is skipped when Import
			// threw, because the exception leaves the method through the finally block.
			if (ImportedConfiguration != null)
			{
				// only config cache is configured, so we can always call this				
				ImportedConfiguration.HandleType(UnitOfWorkFactory.ReportType);
			}
		}

		private void Importer_ReportImportEnd(object sender, ReportImportArgs e)
		{
			Output?.WriteInfoLine("OK");
			ReportImportEnd?.Invoke(this, e);
		}

		private void Importer_ReportImportBegin(object sender, ReportImportArgs e)
		{
			// The report name is written without a newline, and the end handler appends OK.
			Output?.WriteInfo(e.Info.Report.Name + " ... ");
			ReportImportBegin?.Invoke(this, e);
		}

	#endregion ImportReports

	#region Delete

		public int DeleteData(Type? type)
		{
			// Delegates to the string overload with the type's full name.
			return DeleteData(type.FullName);
		}

		public int DeleteData(string typeName)
		{
			WriteInfo($"Deleting data of the type '{typeName}' ... ");

			using IElrivioUnitOfWork uow = UnitOfWorkFactory.CreateUnitOfWork();

			// Matches either the short or the full class name and takes the first hit in the
			// session dictionary. A short name shared by two classes resolves to whichever comes
			// first.
			XPClassInfo classInfo = uow.Session.Dictionary.Classes.OfType<XPClassInfo>()
				.FirstOrDefault(x => x.ClassType.Name == typeName || x.ClassType.FullName == typeName);

			if (classInfo == null)
			{
				throw new InvalidOperationException($"Type '{typeName}' was not found in the class info dictionary!");
			}

			// Loads every object of the class, with no criteria, sorting or paging, before
			// deleting them.
			object[]? objects = uow.GetObjects(classInfo, null, null, 0, 0, false, false).OfType<object>().ToArray();
			int result = 0;
			if (objects.Length > 0)
			{
				result = objects.Length;
				uow.Delete(objects);
			}
			// Commits even when nothing was found. The return value is the number of objects
			// passed to Delete, and 0 for an empty table.
			uow.CommitChanges();

			WriteInfoLine("OK");
			return result;
		}

	#endregion Delete

	#region Database Methods

		private void DropDatabase()
		{
			WriteInfo("Dropping the target database ... ");
			UnitOfWorkFactory.DropDatabase();
			WriteInfoLine("OK");
		}

		private void DropSchema()
		{
			WriteInfo("Dropping the target database schema ... ");
			UnitOfWorkFactory.DropSchema();
			WriteInfoLine("OK");
		}

	#endregion Database Methods

	#region Users

		public virtual void CreateSystemUsersAndRoles(SystemUsersOptions options)
		{
			var logMessage = $"Creating system users. " +
							 $"CreateSysAdmin = {options.CreateSysAdmin}, " +
							 $"CreatePersonForSysAdmin = {options.CreatePersonForSysAdmin}, " +
							 $"CreatePersonForAdmin = {options.CreatePersonForAdmin}";
			
			if (this.Logger.IsEnabled(LogLevel.Debug)) { this.Logger.LogDebug(ElrivioLogSections.DATABASE_BUILDER, logMessage); }
			WriteInfoLine(logMessage);
			WriteEmptyLine();

			using IElrivioUnitOfWork uow = UnitOfWorkFactory.CreateUnitOfWork();

			// Role and user classes come from the options, so derived persistent types are created
			// through their own class infos.
			XPClassInfo roleClassInfo = uow.GetClassInfo(options.RoleType);
			XPClassInfo userClassInfo = uow.GetClassInfo(options.UserType);

			string sysAdminIdOriginal = PermissionPolicyUser.GenerateSysAdminIdOriginal();
			// The admin role is created with the AllowAllByDefault policy only when it is missing.
			// An existing role keeps its settings.
			PermissionPolicyRole     role = FindOrCreateAdminRole(uow, roleClassInfo, ADMIN_ROLE_CODE);

			// Keys are the IdOriginal values of the users this method manages. Values start as
			// null and are filled from the database, so FindOrCreateUser can tell existing users
			// from missing ones.
			Dictionary<string, PermissionPolicyUser> users = new Dictionary<string, PermissionPolicyUser>()
			{
				{ PermissionPolicyUser.GenerateSysAdminIdOriginal(), null },
				{ PermissionPolicyUser.GenerateSystemIdOriginal(), null },
				{ "admin", null }
			};

			if (options.CreateSysAdmin)
			{
				users[sysAdminIdOriginal] = null;
			}

			// A single query fetches every managed user that already exists.
			foreach (PermissionPolicyUser user in uow.Query<PermissionPolicyUser>().Where(x => users.Keys.Contains(x.IdOriginal)))
			{
				users[user.IdOriginal] = user;
			}

			// The system user is ensured whatever the options say.
			FindOrCreateUser(uow, userClassInfo, PermissionPolicyUser.GenerateSystemIdOriginal(), "system", users);
			PermissionPolicyUser admin = FindOrCreateUser(uow, userClassInfo, "admin", "admin", users);

			// FindOrCreateUser marks every user as a system object. Admin is switched back to a
			// normal object and given the administrator role.
			admin.IsSystemObject = false;
			admin.AddRole(role);

			// A person is linked only when the options ask for it and the user class implements
			// IElrivioUserWithPerson.
			if (options.CreatePersonForAdmin &&
				admin is IElrivioUserWithPerson adminWithPerson)
			{
				adminWithPerson.Person = FindOrCreatePerson(uow, options.PersonType, "admin", "admin", null);
			}

			if (options.CreateSysAdmin)
			{
				// The sysadmin username comes from the virtual GetSysAdminUsername.
				PermissionPolicyUser sysAdmin = FindOrCreateUser(uow, userClassInfo, sysAdminIdOriginal, GetSysAdminUsername(), users);
				if (options.CreatePersonForSysAdmin &&
					sysAdmin is IElrivioUserWithPerson sysAdminWithPerson)
				{
					sysAdminWithPerson.Person = FindOrCreatePerson(uow, options.PersonType, "sysadmin", "VELTETOR", "SERVIS");
				}
			}

			// Role, users and persons are committed together.
			uow.CommitChanges();
		}

		protected virtual string GetSysAdminUsername()
		{
			return "sysadmin";
		}

		private static PermissionPolicyRole FindOrCreateAdminRole(IElrivioSession session, XPClassInfo roleClassInfo, string code)
		{
			// Searches for the role by ADMIN_ROLE_CODE. A missing role is created through the
			// class info, so it has the configured role type.
			var admin = session.Query<PermissionPolicyRole>().FirstOrDefault(x => x.Code == ADMIN_ROLE_CODE);
			if (admin == null)
			{
				admin = roleClassInfo.CreateNewObject(session.Session) as PermissionPolicyRole;
				admin.PermissionPolicy = ElrivioPermissionPolicy.AllowAllByDefault;
				admin.Code = code;
				admin.IdOriginal = code;
				admin.Name = "Administrator";
			}
			return admin;
		}

		private PermissionPolicyUser FindOrCreateUser(IElrivioSession session, XPClassInfo userClassInfo, string idOriginal, string userName, Dictionary<string, PermissionPolicyUser> users)
		{
			// Creates the user when the dictionary has no entry or a null entry, and records it,
			// so a second call with the same IdOriginal returns the same object. In both cases
			// UserName is overwritten and IsSystemObject is set to true.
			if (!users.TryGetValue(idOriginal,out PermissionPolicyUser user) || user == null)
			{
				user = (PermissionPolicyUser)userClassInfo.CreateNewObject(session.Session);
				user.IdOriginal = idOriginal;
				users[idOriginal] = user;
			}
			user.UserName = userName;
			user.IsSystemObject = true;

			// IsNewObject separates created users from updated ones only for the log and Output
			// messages.
			if (user.IsNewObject)
			{
				Output?.WriteInfoLine("User " + userName + " was created.");
				if (this.Logger.IsEnabled(LogLevel.Debug)) { this.Logger.LogDebug(ElrivioLogSections.DATABASE_BUILDER, $"User {userName} was created."); }
			}
			else
			{
				Output?.WriteInfoLine("User " + userName + " was updated.");
				if (this.Logger.IsEnabled(LogLevel.Debug)) { this.Logger.LogDebug(ElrivioLogSections.DATABASE_BUILDER, $"User {userName} was updated."); }
			}
			return user;
		}

		protected virtual IPerson FindOrCreatePerson(IElrivioSession session, Type personType, string idOriginal, string firstName, string lastName)
		{
			// Searches for the person by exact IdOriginal and creates one when none is found. Both
			// names are then overwritten and UpdateName(true) is called.
			CriteriaOperator idsPredicate = new BinaryOperator(nameof(IIdOriginalSupported.IdOriginal), idOriginal);
			XPClassInfo personClassInfo = session.GetClassInfo(personType);

			IPerson person = session.FindObject(personClassInfo, idsPredicate, false) as IPerson;
			if (person == null)
			{
				person = (IPerson)personClassInfo.CreateNewObject(session.Session);
				person.IdOriginal = idOriginal;
			}

			person.FirstName = firstName;
			person.LastName = lastName;
			person.UpdateName(true);
			return person;
		}
	#endregion Users

	#region Configuration

	/// <summary>
	/// Values collected from SystemSetup worksheets. It stays null until a configuration import
	/// sees such a worksheet, and every HandleType call checks for null first.
	/// </summary>
	protected CachedImportConfiguration ImportedConfiguration { get; set; }

	public void CreateConfiguration<T>(bool throwExceptionIfAlreadyExists = false) where T : SystemSetup
	{
		WriteInfo($"Creating configuration ({typeof(T).Name}) ... ");

		using (IElrivioUnitOfWork uow = UnitOfWorkFactory.CreateUnitOfWork())
		{
			// SystemSetup creates the configuration of type T in this unit of work. The flag
			// decides whether an existing configuration throws.
			SystemSetup.CreateConfiguration<T>(uow, throwExceptionIfAlreadyExists);
			uow.CommitChanges();
		}

		WriteInfoLine("OK");
	}

	public void ImportConfigurationFromEmbeddedResource(Assembly resourceAssembly, string configurationResourceSuffix)
	{
		WriteInfoLine("Importing configuration from embedded resource");
		WriteDebug(" - Configuration suffix: ");
		WriteDebugLine(configurationResourceSuffix);
		WriteDebug(" - Assembly: ");
		WriteDebugLine(resourceAssembly.GetName().Name);
		WriteEmptyLine();

		// The suffix is trimmed and must not be blank.
		EmbeddedDataSource configurationSource = CreateEmbeddedImportSource(resourceAssembly, configurationResourceSuffix);

		ImportConfiguration(configurationSource);
	}

	public void ImportConfigurationFromFile(string filePath)
	{
		FileInfo fileInfo = new FileInfo(filePath);

		WriteInfoLine("Importing configuration from file ... ");
		WriteDebug(" - File: ");
		WriteDebugLine(fileInfo.FullName);
		WriteEmptyLine();

		FileDataSource configurationSource = CreateFileImportSource(filePath);

		ImportConfiguration(configurationSource);
	}

	private void ImportConfiguration(IDataImportSource source)
	{
		try
		{
			// The capture handler is attached to this builder's event only while the import runs.
			// The options force AllObjects mode and temporarily unlock locked objects.
			WorksheetImporterCreated += DataBuilder_ConfigurationWorksheetImporterCreated;

			var importOptions = new ImportOptions()
			{ DeleteLegacySystemObjects = false, ForceSystemObjects = false, ImportMode = SystemObjectImportMode.AllObjects, TemporaryUnlockLockedObjects = true}; 
			ImportData(source, importOptions);
		}
		finally
		{
			WorksheetImporterCreated -= DataBuilder_ConfigurationWorksheetImporterCreated;
		}
	}

	private void DataBuilder_ConfigurationWorksheetImporterCreated(object sender, WorksheetImporterArgs e)
	{
		// Only worksheets for SystemSetup or a derived type are read, and only their first row is
		// used.
		if (typeof(SystemSetup).IsAssignableFrom(e.Importer.TypeInfo.Type))
		{
			if (e.Importer.DataTable != null && e.Importer.DataTable.Rows.Count > 0)
			{
				DataRow? row = e.Importer.DataTable.Rows[0];

				if (ImportedConfiguration == null)
				{
					// The cache is created lazily, so it stays null when no configuration
					// worksheet was imported.
					ImportedConfiguration = new CachedImportConfiguration(UnitOfWorkFactory);
				}

				// Every column with a member type adds its value as text. Cells that TrimToNull
				// turns into null are skipped.
				foreach (var column in e.Importer.Columns.Values)
				{
					if (column.MemberInfo.MemberTypeInfo != null)
					{
						string propertyValue = row[column.Name]?.ToString()?.TrimToNull();
						if (propertyValue != null)
						{
							ImportedConfiguration.AddProperty(column.MemberInfo.MemberTypeInfo, column.MemberInfo.Name, propertyValue);
						}
					}
				}
			}
		}
	}

	#endregion Configuration

	#region ImportRolesFromEmbeddedResource

		public void ImportRolesFromEmbeddedResource(Assembly resourceAssembly, string embeddedResourceNameSuffix)
		{
			ElrivioArgumentException.ThrowIfNull(resourceAssembly, nameof(resourceAssembly));

			WriteInfoLine("Importing roles from embedded resource ... ");
			WriteDebugLine(" - Resource suffix: " + embeddedResourceNameSuffix);
			WriteDebugLine(" - Assembly: " + resourceAssembly.GetName().Name);
			WriteEmptyLine();

			EmbeddedDataSource xml = CreateEmbeddedImportSource(resourceAssembly, embeddedResourceNameSuffix);

			ImportRoles(xml);
		}

	#endregion ImportRolesFromEmbeddedResource
		
	#region ImportRolesFromFile

		/// <summary>
		/// Unlike the embedded-resource variant, the mode can be chosen here; it defaults to
		/// SystemObjects.
		/// </summary>
		public void ImportRolesFromFile(string filePath, SystemObjectImportMode mode = SystemObjectImportMode.SystemObjects)
		{
			ElrivioArgumentException.ThrowIfNullOrWhiteSpace(filePath, nameof(filePath));
			
			FileInfo fileInfo = new FileInfo(filePath);

			WriteInfoLine("Importing roles from file ...");
			WriteDebugLine(" - File: " + fileInfo.FullName);
			WriteEmptyLine();

			FileDataSource externalSource = CreateFileImportSource(filePath);

			ImportRoles(externalSource, mode);
		}

	#endregion ImportRolesFromFile

	#region ImportRoles

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ImportRoles(IDataImportSource source,
								SystemObjectImportMode mode = SystemObjectImportMode.SystemObjects)
		{
			RoleImporter importer = new RoleImporter();

			try
			{
				importer.UpdateRoleBegin += RoleImporter_UpdateRoleBegin;
				importer.UpdateRoleEnd += RoleImporter_UpdateRoleEnd;

				importer.DeleteRoleBegin += RoleImporter_DeleteRoleBegin;
				importer.DeleteRoleEnd += RoleImporter_DeleteRoleEnd;

				// All roles from the source are imported and committed in one unit of work.
				using (IElrivioUnitOfWork uow = UnitOfWorkFactory.CreateUnitOfWork())
				{
					importer.Import(uow, source, mode);
					uow.CommitChanges();
				}
			}
			finally
			{
				importer.UpdateRoleBegin -= RoleImporter_UpdateRoleBegin;
				importer.UpdateRoleEnd -= RoleImporter_UpdateRoleEnd;
				importer.DeleteRoleBegin -= RoleImporter_DeleteRoleBegin;
				importer.DeleteRoleEnd -= RoleImporter_DeleteRoleEnd;
			}

			if (ImportedConfiguration != null)
			{
				// only config cache is configured, so we can always call this				
				ImportedConfiguration.HandleType(UnitOfWorkFactory.RoleType);
			}
		}

		private void RoleImporter_DeleteRoleEnd(object sender, DeleteRoleArgs e)
		{
			WriteInfoLine("OK");
			DeleteRoleEnd?.Invoke(this, e);
		}

		private void RoleImporter_DeleteRoleBegin(object sender, DeleteRoleArgs e)
		{
			WriteInfo("Deleting: " + e.Role.Code + " ... ");
			DeleteRoleBegin?.Invoke(this, e);
		}

		private void RoleImporter_UpdateRoleEnd(object sender, PermissionPolicyRoleArgs e)
		{
			WriteInfoLine("OK");
			UpdateRoleEnd?.Invoke(this, e);
		}

		private void RoleImporter_UpdateRoleBegin(object sender, PermissionPolicyRoleArgs e)
		{
			// The role's IsNewObject state picks the word written before its code.
			string operation = e.Role.IsNewObject ? "Creating" : "Updating";

			WriteInfo($"{operation}: {e.Role.Code} ... ");
			UpdateRoleBegin?.Invoke(this, e);
		}

	#endregion ImportRoles

	#region ExecuteUpdateScripts

		/// <summary>
		/// Returns the register of actions the scripts recorded. UpgradeDatabase uses it after the
		/// schema update.
		/// </summary>
		public UpgradeActionRegister ExecuteUpdateScripts(Assembly assemblyResource, string moduleInfoNameForGettingDBVersion = null)
		{
			UpgradeManager upgradeManager = new UpgradeManager(UnitOfWorkFactory, Output);
			return upgradeManager.ExecuteUpdateScripts(assemblyResource, moduleInfoNameForGettingDBVersion);
		}

		/// <summary>
		/// Opens a short-lived ADO wrapper and asks the upgrade manager for the version stored
		/// under ModuleInfoNameInDatabase.
		/// </summary>
		public Version GetActualDbVersion()
		{
			using IAdoWrapper wrapper = UnitOfWorkFactory.CreateAdoWrapper();
			UpgradeManager upgradeManager = new UpgradeManager(UnitOfWorkFactory, Output);
			return upgradeManager.GetActualDbVersion(wrapper, ModuleInfoNameInDatabase);
		}

		protected void ExecuteUpgradeActions(UpgradeActionRegister actionRegister, ElrivioLanguage language)
		{
			// Property recalculation runs before the registered data imports and the final
			// actions.
			RecalculatePersistentProperties(actionRegister);
			
			IReadOnlyCollection<Action<UpdateAction>> registeredDataSources = actionRegister.GetRegisteredDataImportActions();
			if (registeredDataSources != null && registeredDataSources.Count > 0)
			{
				string languageCode = language.ToCode();

				Dictionary<string, ImportDataUpdateAction> updates = new();
				int orderIndex = 0;
				foreach (Action<UpdateAction> action in registeredDataSources)
				{
					// Each registered action fills a fresh UpdateAction preset with the language
					// code. Actions that leave DataSource null or the worksheet name blank add
					// nothing.
					var updateAction = new UpdateAction(languageCode);
					action(updateAction);

					if (updateAction.DataSource != null && !string.IsNullOrWhiteSpace(updateAction.WorksheetName))
					{
						// easier management for the workbooks with multiple worksheets
						string dataSourceFullName = updateAction.DataSource.GetDataSourceFullName();
						// Actions are grouped by data source full name, so a workbook is imported
						// once with all its registered worksheets. OrderIndex records first
						// appearance. Example: X/Sheet1, Y/Sheet1, X/Sheet2 give X with order 1
						// and two sheets, then Y with order 2.
						if (!updates.TryGetValue(dataSourceFullName, out ImportDataUpdateAction dataSourceUpdateAction))
						{
							dataSourceUpdateAction = new ImportDataUpdateAction(updateAction.DataSource);
							// ImportOnlyRegisteredWorksheets limits the import to the sheets added
							// below.
							dataSourceUpdateAction.Options = new WorkbookImportOptions()
							{
								ImportOnlyRegisteredWorksheets = true
							};
							dataSourceUpdateAction.OrderIndex = ++orderIndex;
							updates.Add(dataSourceFullName, dataSourceUpdateAction);								
						}

						dataSourceUpdateAction.Options.AddWorksheetImportOptions(updateAction.WorksheetName, updateAction.Options);
					}
				}

				ImportDataAfterSchemaUpdate(updates.Values.ToArray());
			}
			
			// actions with the database builder of the external module
			foreach (Action<IUnitOfWorkFactory, IStandardOutput> action in actionRegister.GetFinalActions())
			{
				action(UnitOfWorkFactory, Output);
			}
		}

		private void RecalculatePersistentProperties(UpgradeActionRegister actionRegister)
		{
			PersistentTypeRecalculationRequest[] types = actionRegister.GetPropertiesToRecalculate();

			if (types.Length == 0)
			{
				return;
			}
			
			Stopwatch timer = Stopwatch.StartNew();
			Output?.WriteEmptyLine();
			Output?.WriteInfoLine($"Recalculating persistent properties...");
			
			// Requests that list no property and do not set AllProperties are skipped. They still
			// cause the header and timing lines to be written.
			foreach (PersistentTypeRecalculationRequest type in types.Where(x => x.Properties.Count > 0 || x.AllProperties))
			{
				Output?.WriteInfoLine($"Type: {type.ObjectType.FullName}. Properties: {string.Join(", ", type.Properties.OrderBy(x => x))}");
				PersistentPropertyCalculator.RecalculatePersistentProperties(UnitOfWorkFactory, type);
			}

			timer.Stop();
			Output?.WriteInfoLine($"OK - {timer.Elapsed.TotalSeconds}s");
		}

		private void ImportDataAfterSchemaUpdate(ImportDataUpdateAction[] registeredDataSources)
		{
			if (registeredDataSources != null && registeredDataSources.Length > 0)
			{
				Stopwatch timer = Stopwatch.StartNew();
				Output?.WriteEmptyLine();
				Output?.WriteInfoLine($"Import data registered in the update scripts ...");

				// Sources run by OrderIndex. These importers are not connected to the builder's
				// events, so neither the translation handler nor the import cache applies to them.
				foreach (ImportDataUpdateAction updateAction in registeredDataSources.OrderBy(x => x.OrderIndex))
				{
					Output?.WriteInfo(updateAction.Source.GetDataSourceFullName() + " ... ");
					WorkbookImporter importer = updateAction.Source.GetWorkbookImporter(UnitOfWorkFactory);
					importer.Import(updateAction.Options);
					Output?.WriteInfoLine("OK");
				}

				timer.Stop();
				Output?.WriteInfoLine($"Import data registered in the update scripts ... OK - {timer.Elapsed.TotalSeconds}s");
			}
		}

	#endregion Execute Update Scripts

	#region Import Views

		public void ImportStoredViewsFromEmbeddedResource(Assembly resourceAssembly, string embeddedResourceDirectorySuffix, bool deleteLegacySystemObjects = false, bool forceSystemObjects = false)
		{
			WriteInfoLine("Importing stored components from embedded resource");
			WriteDebugLine(" - Directory suffix: " + embeddedResourceDirectorySuffix);
			WriteDebugLine(" - Assembly: " + resourceAssembly.GetName().Name);
			WriteEmptyLine();

			EmbeddedDataSource dataSource = CreateEmbeddedImportSource(resourceAssembly, embeddedResourceDirectorySuffix);

			ImportStoredViews(dataSource, deleteLegacySystemObjects, forceSystemObjects);
		}

		public void ImportStoredViewsFromDirectory(string directoryPath, bool deleteLegacySystemObjects = false, bool forceSystemObjects = false)
		{
			DirectoryInfo info = new DirectoryInfo(directoryPath);

			WriteDebugLine("Importing stored views from directory");
			WriteDebugLine(" - Directory: " + info.FullName);
			WriteEmptyLine();

			FileDataSource dataSource = CreateFileImportSource(directoryPath);

			ImportStoredViews(dataSource, deleteLegacySystemObjects, forceSystemObjects);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ImportStoredViews(IDataImportSource source, bool deleteLegacySystemObjects = false, bool forceSystemObjects = false)
		{
			// Stored view imports through this overload use AllObjects mode.
			var options = new ImportOptions()
				{ DeleteLegacySystemObjects = deleteLegacySystemObjects, ForceSystemObjects = forceSystemObjects, ImportMode = SystemObjectImportMode.AllObjects };
			ImportStoredViews(source, options);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ImportStoredViews(IDataImportSource source, ImportOptions options)
		{
			if(this.Logger.IsEnabled(LogLevel.Debug)) { this.Logger.LogDebug(ElrivioLogSections.DATABASE_BUILDER, $"Importing stored components. DeleteLegacySystemObjects = {options.DeleteLegacySystemObjects}, ForceSystemObjects = {options.ForceSystemObjects}"); }
			
			StoredComponentImporter importer = new StoredComponentImporter(UnitOfWorkFactory);
			importer.ImportBegin += ImporterStoredView_ImportBegin;
			// The begin handler writes the view name and the end handler appends OK, giving one
			// line per stored view.
			importer.ImportEnd += ImporterStoredView_ImportEnd;

			importer.Import(source, options, Logger);

			importer.ImportBegin -= ImporterStoredView_ImportBegin;
			importer.ImportEnd -= ImporterStoredView_ImportEnd;

			// Registers StoredView with the configuration cache after the import.
			if (ImportedConfiguration != null)
			{
				// only config cache is configured, so we can always call this
				ImportedConfiguration.HandleType(typeof(StoredView));
			}
		}

		private void ImporterStoredView_ImportEnd(object sender, StoredViewImportArgs e)
		{
			Output?.WriteInfoLine("OK");
		}

		private void ImporterStoredView_ImportBegin(object sender, StoredViewImportArgs e)
		{
			Output?.WriteInfo("[Stored View] " + e.Name + " ... ");
		}

	#endregion Import Views

	#region Import Dashboards

	public void ImportDashboardsFromEmbeddedResource(Assembly resourceAssembly, string embeddedResourceDirectorySuffix, bool deleteLegacySystemObjects = false, bool forceSystemObjects = false)
	{
		WriteInfoLine("Importing dashboards from embedded resource");
		WriteDebugLine(" - Directory suffix: " + embeddedResourceDirectorySuffix);
		WriteDebugLine(" - Assembly: " + resourceAssembly.GetName().Name);
		WriteEmptyLine();

		EmbeddedDataSource dataSource = CreateEmbeddedImportSource(resourceAssembly, embeddedResourceDirectorySuffix);

		ImportDashboards(dataSource, deleteLegacySystemObjects, forceSystemObjects);
	}

	public void ImportDashboardsFromDirectory(string directoryPath, bool deleteLegacySystemObjects = false, bool forceSystemObjects = false)
	{
		DirectoryInfo info = new DirectoryInfo(directoryPath);

		WriteDebugLine("Importing dashboards from directory");
		WriteDebugLine(" - Directory: " + info.FullName);
		WriteEmptyLine();

		FileDataSource dataSource = CreateFileImportSource(directoryPath);

		ImportDashboards(dataSource, deleteLegacySystemObjects, forceSystemObjects);
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void ImportDashboards(IDataImportSource source, bool deleteLegacySystemObjects = false, bool forceSystemObjects = false)
	{
		var options = new ImportOptions()
			{ DeleteLegacySystemObjects = deleteLegacySystemObjects, ForceSystemObjects = forceSystemObjects, ImportMode = SystemObjectImportMode.AllObjects };
		ImportDashboards(source, options);
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public void ImportDashboards(IDataImportSource source, ImportOptions options)
	{
		if(this.Logger.IsEnabled(LogLevel.Debug)) { this.Logger.LogDebug(ElrivioLogSections.DATABASE_BUILDER, $"Importing dashboards. DeleteLegacySystemObjects = {options.DeleteLegacySystemObjects}, ForceSystemObjects = {options.ForceSystemObjects}"); }
		// Same pattern as the stored view import, with the dashboard importer and DashboardData as
		// the type registered in the cache.
		DashboardImporter importer = new DashboardImporter(UnitOfWorkFactory);
		importer.ImportBegin += ImporterDashboard_ImportBegin;
		importer.ImportEnd += ImporterDashboard_ImportEnd;

		importer.Import(source, options, Logger);

		importer.ImportBegin -= ImporterDashboard_ImportBegin;
		importer.ImportEnd -= ImporterDashboard_ImportEnd;

		if (ImportedConfiguration != null)
		{
			// only config cache is configured, so we can always call this
			ImportedConfiguration.HandleType(typeof(DashboardData));
		}
	}

	private void ImporterDashboard_ImportEnd(object sender, DashboardImportArgs e)
	{
		Output?.WriteInfoLine("OK");
	}

	private void ImporterDashboard_ImportBegin(object sender, DashboardImportArgs e)
	{
		Output?.WriteInfo("[Dashboard] " + e.Name + " ... ");
	}

	#endregion Import Dashboards

	#region Favorites

	public void MarkAllStoredObjectsAsFavoriteForAllUsers()
	{
		if(this.Logger.IsEnabled(LogLevel.Debug)) { this.Logger.LogDebug(ElrivioLogSections.DATABASE_BUILDER, $"Assigning all stored objects as favorite (for each user)."); }
		WriteInfo("Assigning all stored objects as favorite (for each user) ... ");

		// Marks every StoredView as a favorite for each user through FavoriteObjectManager.
		FavoriteObjectManager.MarkAllObjectsAsFavoriteForAllUsers<StoredView>(UnitOfWorkFactory);

		WriteInfoLine("OK");
	}

	#endregion Favorites

	#region Login

		protected void LoginSystemUser()
		{
			// Logs in the system user through the factory and reports it on Output.
			UnitOfWorkFactory.LoginSystemUser();
			WriteInfoLine("System user was successfully logged in.");
		}

	#endregion Login

	#region Language

		protected void SetApplicationLanguageInDatabase(ElrivioLanguage language, ElrivioRegionalFormat regionalFormat)
		{
			WriteInfo($"Updating language in database as '{language}' with region '{regionalFormat}' ... ");

			using IElrivioUnitOfWork uow = UnitOfWorkFactory.CreateUnitOfWork();

			// update SystemSetup
			SystemSetup ss = SystemSetup.GetConfiguration(uow);
			// Users are changed only when SystemSetup differs. If SystemSetup already matches,
			// users with other settings are left as they are.
			if (ss.General_Language != language || ss.General_RegionalFormat != regionalFormat)
			{
				ss.General_Language = language;
				ss.General_RegionalFormat = regionalFormat;

				// The enums are compared as ints in the query. ToArray loads the users into memory
				// before they are changed.
				foreach (PermissionPolicyUser user in uow.Query<PermissionPolicyUser>().Where(x => ((int)x.Language != (int)language || (int)x.RegionalFormat != (int)regionalFormat)).ToArray())
				{
					user.Language = language;
					user.RegionalFormat = regionalFormat;
				}
			}

			// Commits even when nothing changed.
			uow.CommitChanges();
			WriteInfoLine("OK");
		}

		protected virtual ElrivioLanguage LoadLanguageFromDatabase()
		{
			using IElrivioSession session = UnitOfWorkFactory.CreateSession();

			// Reads only the language of the SystemSetup row with the fixed identifier. When no
			// such row exists, FirstOrDefault gives default(ElrivioLanguage).
			return session.Query<SystemSetup>()
				.Where(x => x.Guid == SystemSetup.Identifier)
				.Select(x => x.General_Language)
				.FirstOrDefault();
		}

	#endregion Language

	#region CreateMissingInfoExtenders

		/// <summary>
		/// Creates info extenders for all object types that have defined IElrivioInfoExtenderOwner interface.
		/// </summary>
		/// <param name="uowFactory">The session factory.</param>
		/// <param name="output">The output.</param>
		private void CreateMissingInfoExtenders(IUnitOfWorkFactory uowFactory, IStandardOutput output)
		{
			output?.WriteEmptyLine();
			output?.WriteInfoLine("Check for missing info extenders.");

			// needNewSession makes CreateUnitOfWorkIfNeeded dispose the current unit of work and
			// open a new one. It is set after every commit, so each pass starts with a new unit of
			// work.
			bool needNewSession = true;
			IElrivioUnitOfWork uow = null;

			void CreateUnitOfWorkIfNeeded()
			{
				if (uow == null || needNewSession)
				{
					uow?.Dispose();
					uow = uowFactory.CreateUnitOfWork();
					needNewSession = false;
				}
			}

			try
			{
				// Only concrete, persistent types that own info extenders are processed, ordered
				// by type name.
				ElrivioTypeInfo[] ownersInfoExtender = ElrivioTypesInfo.Instance.PersistentTypes
					.Where(x => !x.Source.IsAbstract &&
								x.IsPersistent &&
								x.IsInfoExtenderOwner)
					.OrderBy(x => x.Type.Name)
					.ToArray();

				foreach (ElrivioTypeInfo info in ownersInfoExtender)
				{
					CreateUnitOfWorkIfNeeded();
					XPClassInfo classInfo = info.XPClassInfo;
					ElrivioMemberInfo[] infoExtenders = info.FindInfoExtenders();

					// The criteria OR together one null test per extender member, so they select
					// objects where at least one extender reference is empty. Example: members A
					// and B give "A is null or B is null".
					CriteriaOperator criteria = null;
					foreach (ElrivioMemberInfo infoExtender in infoExtenders)
					{
						CriteriaOperator notNullCrop = new NullOperator(new OperandProperty(infoExtender.Name));
						if (criteria == null)
						{
							criteria = notNullCrop;
						}
						else
						{
							criteria = CriteriaOperator.Or(criteria, notNullCrop);
						}
					}

					// Types without extender members produce no criteria and are skipped.
					if (criteria != null)
					{
						int take = 0;
						int pageindex = 0;
						int pagesize = 5000;
						// The count decides whether the type is processed at all and is shown in
						// the progress line.
						int count = (int)uow.Evaluate(classInfo, CriteriaOperator.Parse("Count()"), criteria);
						if (count > 0)
						{
							if (output != null)
							{
								output.WriteInfo($" - creating info extenders for '{info.Type.Name}' ({count}) ... ");
							}
							do
							{
								CreateUnitOfWorkIfNeeded();

								ElrivioBaseObject[] objects = uow.GetObjects(classInfo, criteria,
										new SortingCollection(new SortProperty(classInfo.KeyProperty.Name, SortingDirection.Ascending)),
										take * pageindex, take, false, false)
									.OfType<ElrivioBaseObject>()
									.ToArray();

								foreach (ElrivioBaseObject obj in objects)
								{
									foreach (ElrivioMemberInfo infoExtender in infoExtenders)
									{
										ElrivioBaseObject ie = infoExtender.GetValue(obj) as ElrivioBaseObject;

										// A new extender is created when the reference is null or
										// points to a deleted object, and is assigned back to the
										// owner.
										if (ie == null || ie.IsDeleted)
										{
											ie = infoExtender.MemberTypeInfo.XPClassInfo.CreateNewObject(uow.Session) as ElrivioBaseObject;
											infoExtender.SetValue(obj, ie);
										}
									}
								}

								// Each pass commits and asks for a new unit of work before the
								// loop condition is checked.
								pageindex++;
								uow.CommitChanges();
								needNewSession = true;
							} while (take == pagesize);

							if (output != null)
							{
								output.WriteInfoLine("OK");
							}
						}
					}
				}
			}
			finally
			{
				// The last unit of work is disposed even when an exception leaves the loop.
				uow?.Dispose();
				uow = null;
			}
		}

	#endregion

	#region WriteToOutput

	/// <summary>
	/// The write helpers are virtual pass-throughs to Output and do nothing when Output is null.
	/// </summary>
	protected virtual void WriteDebug(string message)
		{
			Output?.WriteDebug(message);
		}

		public virtual void WriteDebugLine(string message)
		{
			Output?.WriteDebugLine(message);
		}

		protected virtual void WriteInfo(string message)
		{
			Output?.WriteInfo(message);
		}

		public virtual void WriteInfoLine(string message)
		{
			Output?.WriteInfoLine(message);
		}

		protected virtual void WriteError(string message)
		{
			Output?.WriteError(message);
		}

		public virtual void WriteWarning(string message)
		{
			Output?.WriteWarning(message);
		}

		protected virtual void WriteWarningLine(string message)
		{
			Output?.WriteWarningLine(message);
		}

		protected virtual void WriteErrorLine(string message)
		{
			Output?.WriteErrorLine(message);
		}

		protected virtual void Write(string message, StandardOutputColor color)
		{
			Output?.Write(message, color);
		}

		protected virtual void WriteLine(string message, StandardOutputColor color)
		{
			Output?.WriteLine(message, color);
		}

		protected void WriteEmptyLine()
		{
			Output?.WriteEmptyLine();
		}

		/// <summary>
		/// Writes a dashed line, with optional blank lines before and after; callers here pass true
		/// for both.
		/// </summary>
		protected void WriteSeparator(bool emptyLineBefore = true, bool emptyLineAfter = true)
	{
		if (emptyLineBefore)
		{
			WriteEmptyLine();
		}
		WriteInfoLine("---------------------------------------------");
		if (emptyLineAfter)
		{
			WriteEmptyLine();
		}
	}

	#endregion WriteToOutput

	#region ImportDataFromDirectoryWithCustomDataSource

		protected DirectoryInfo GetDirectoryForCustomDataSource(string customDataSourcePath)
		{
			// A blank path returns null, and the custom data source methods treat null as no
			// directory. A path that is not blank but does not exist throws.
			if (!string.IsNullOrWhiteSpace(customDataSourcePath))
			{
				DirectoryInfo customDataSourceDirectory =
					new DirectoryInfo(customDataSourcePath);
				if (!customDataSourceDirectory.Exists)
				{
					throw new
						InvalidOperationException(
							"Directory was not found! Path: " + customDataSourceDirectory.FullName);
				}
	
				return customDataSourceDirectory;
			}
	
			return null;
		}

		public void ImportConfigurationFromCustomDataSource(DirectoryInfo directoryInfo)
		{
			if (directoryInfo != null)
			{
				// Imports Configuration.xlsx from the directory root when it exists; otherwise
				// does nothing.
				string configurationPath = Path.Combine(directoryInfo.FullName, "Configuration.xlsx");
				if (File.Exists(configurationPath))
				{
					ImportConfigurationFromFile(configurationPath);
				}
			}
		}

		public bool ImportRolesFromCustomDataSource(DirectoryInfo directoryInfo)
		{
			if (directoryInfo != null)
			{
				// Returns true only when Roles.xml existed and was imported with the default
				// SystemObjects mode.
				string rolesPath = Path.Combine(directoryInfo.FullName, "Roles.xml");
				if (File.Exists(rolesPath))
				{
					ImportRolesFromFile(rolesPath);
					return true;
				}
			}
			return false;
		}

		private void ImportStoredComponentsFromCustomDataSource(DirectoryInfo directoryInfo)
		{
			if (directoryInfo != null)
			{
				// Subfolders are imported in a fixed order: StoredFilters, StoredDataSets,
				// StoredHeaders, StoredListViews and StoredViews through the stored view importer,
				// then Dashboards. A missing folder is skipped.
				string filterPath = Path.Combine(directoryInfo.FullName, "StoredFilters");
				if (Directory.Exists(filterPath))
				{
					ImportStoredViewsFromDirectory(filterPath);
					WriteSeparator(true, true);
				}

				string dataSetPath = Path.Combine(directoryInfo.FullName, "StoredDataSets");
				if (Directory.Exists(dataSetPath))
				{
					ImportStoredViewsFromDirectory(dataSetPath);
					WriteSeparator(true, true);
				}
			}

			if (directoryInfo != null)
			{
				string headerPath = Path.Combine(directoryInfo.FullName, "StoredHeaders");
				if (Directory.Exists(headerPath))
				{
					ImportStoredViewsFromDirectory(headerPath);
					WriteSeparator(true, true);
				}
			}

			if (directoryInfo != null)
			{
				string dataSourcePath = Path.Combine(directoryInfo.FullName, "StoredListViews");
				if (Directory.Exists(dataSourcePath))
				{
					ImportStoredViewsFromDirectory(dataSourcePath);
					WriteSeparator(true, true);
				}

				dataSourcePath = Path.Combine(directoryInfo.FullName, "StoredViews");
				if (Directory.Exists(dataSourcePath))
				{
					ImportStoredViewsFromDirectory(dataSourcePath);
					WriteSeparator(true, true);
				}
			}

			if (directoryInfo != null)
			{
				string dataSourcePath = Path.Combine(directoryInfo.FullName, "Dashboards");
				if (Directory.Exists(dataSourcePath))
				{
					ImportDashboardsFromDirectory(dataSourcePath);
					WriteSeparator(true, true);
				}
			}
		}

		private void ImportReportsFromCustomDataSource(DirectoryInfo directoryInfo)
		{
			if (directoryInfo != null)
			{
				// Requires Reports/Reports.xlsx, with the repx files taken from Reports/Repx.
				string excelAndRepxDirectoryPath = Path.Combine(directoryInfo.FullName, "Reports");
				DirectoryInfo reportsDirectoryInfo = new DirectoryInfo(excelAndRepxDirectoryPath);
				if (reportsDirectoryInfo.Exists)
				{
					string excelPath = Path.Combine(excelAndRepxDirectoryPath, "Reports.xlsx");
					FileInfo reportsInfo = new FileInfo(excelPath);
					if (reportsInfo.Exists && !reportsInfo.Name.StartsWith('~'))
					{
						string repxDirectoryPath = Path.Combine(excelAndRepxDirectoryPath, "Repx");
						ImportReportsFromFile(excelPath, repxDirectoryPath);
						WriteSeparator(true, true);
					}
				}
			}
		}

		public void ImportDataFromCustomDataSource(DirectoryInfo directoryInfo)
		{
			if (directoryInfo != null)
			{
				// When a non-English language is set, a LocalizationDictionary.xlsx in the
				// directory root is merged into the data set. Without it only a warning is written
				// and the import goes on.
				if (DataLocalizer != null && LocalizationLanguage != ElrivioLanguage.EN)
				{
					LocalizationDataSet ??= new DataSetToLocalize();
					FileInfo customDataLocalization = new FileInfo(Path.Combine(directoryInfo.FullName, "LocalizationDictionary.xlsx"));
					if (customDataLocalization.Exists)
					{
						Output?.WriteInfo($"Loading custom data package localization - {LocalizationLanguage} ... ");
						DataLocalizer.LoadFromExistingLocalizationExcelFile(LocalizationDataSet, customDataLocalization);
						Output?.WriteInfoLine("OK");
					}
					else
					{
						Output?.WriteWarningLine($"Data package does not have a localization dictionary! Language: {LocalizationLanguage}");
					}
				}

				// Stored components and reports are imported before the workbooks in Data.
				ImportStoredComponentsFromCustomDataSource(directoryInfo);
				ImportReportsFromCustomDataSource(directoryInfo);

				string excelDirectoryPath = Path.Combine(directoryInfo.FullName, "Data");
				if (Directory.Exists(excelDirectoryPath))
				{
					// Workbooks in Data are imported in the order of their sorted paths. Files
					// whose name starts with ~ are skipped.
					string[] customExcelFiles = Directory.GetFiles(excelDirectoryPath, "*.xlsx").OrderBy(x => x).ToArray();
					for (var i = 0; i < customExcelFiles.Length; i++)
					{
						var customExcelFile = customExcelFiles[i];
						if (!Path.GetFileName(customExcelFile).StartsWith('~'))
						{
							// A blank line comes before every file after the first, and a
							// separator follows every file except the last.
							if (i > 0)
							{
								WriteEmptyLine();
							}

							ImportDataFromFile(customExcelFile);
							if (i < customExcelFiles.Length - 1)
							{
								// not the last one --> emptyLines needed for empty line after the FilePath from the last one import
								WriteSeparator(true, true);
							}
						}
					}
				}
			}
		}

		public virtual void ImportDataFromDirectory(string path, bool markAllStoredObjectsAsFavoriteForAllUsers = false)
		{
			// Throws when the directory does not exist. The language stored in the database is
			// loaded so the custom dictionary and the translation handler use it.
			DirectoryInfo directory = ElrivioArgumentException.ThrowIfDirectoryDoesNotExist(path, "path");

			LocalizationLanguage = LoadLanguageFromDatabase();
			ImportDataFromDirectoryCore(directory);

			if (markAllStoredObjectsAsFavoriteForAllUsers)
			{
				MarkAllStoredObjectsAsFavoriteForAllUsers();
			}

			WriteSeparator(true, true);
		}

		protected virtual void ImportDataFromDirectoryCore(DirectoryInfo directory)
		{
			// Order is configuration, then roles, then data, each followed by a separator.
			ImportConfigurationFromCustomDataSource(directory);
			WriteSeparator(true, true);
			
			ImportRolesFromCustomDataSource(directory);
			WriteSeparator(true, true);

			ImportDataFromCustomDataSource(directory);
			WriteSeparator(true, true);
		}

	#endregion ImportDataFromDirectoryWithCustomDataSource

	#region Utils

		public static FileDataSource CreateFileImportSource(string filePath)
		{
			// The path is trimmed, and a null or blank result throws InvalidOperationException.
			filePath = filePath.TrimToNull();
	
			if (filePath == null)
			{
				throw new InvalidOperationException("FilePath cannot be empty!");
			}
	
			return new
				FileDataSource(){DataSource = filePath};
		}

		public static FileDataSource CreateFileImportSource(byte[] bytes)
		{
	
			// The byte overload only rejects null; the bytes are kept as they are.
			ElrivioArgumentException.ThrowIfNull(bytes, nameof(bytes));
	
			return new
				FileDataSource(){Bytes = bytes};
		}

		public static EmbeddedDataSource CreateEmbeddedImportSource(Assembly resourceAssembly, string embeddedResourceNameSuffix)
		{
			// The assembly must not be null, and the suffix is trimmed and must not be blank.
			ElrivioArgumentException.ThrowIfNull(resourceAssembly, nameof(resourceAssembly));
	
			embeddedResourceNameSuffix = embeddedResourceNameSuffix.TrimToNull();
	
			if (embeddedResourceNameSuffix == null)
			{
				throw new InvalidOperationException("EmbeddedResourceNameSuffix cannot be empty!");
			}
	
			return new
				EmbeddedDataSource() { Assembly = resourceAssembly, DataSource = embeddedResourceNameSuffix};
		}

		public static string ComposeResourceName(string name, string extension, string? languageCode = null)
		{
			// Appends the optional language suffix and the extension to the name;
			// ComposeResourceExtension builds that ending.
			string resourceExtension = ComposeResourceExtension(languageCode, extension);

			return name + resourceExtension;
		}

		public static string ComposeResourceNameXlsx(string name, string? languageCode = null)
		{
			string resourceExtension = ComposeResourceExtension(languageCode, "xlsx");

			return name + resourceExtension;
		}

		public static string ComposeResourceNameXml(string name, string? languageCode = null)
		{
			string resourceExtension = ComposeResourceExtension(languageCode, "xml");

			return name + resourceExtension;
		}

		protected static string ComposeResourceExtension(string? languageCode, string extension)
		{
			// Builds "_code.ext" and leaves out either part when it is blank. Example: ("de",
			// "xlsx") gives "_de.xlsx", (null, "xlsx") gives ".xlsx", and ("de", "") gives "_de".
			string result = string.IsNullOrWhiteSpace(languageCode) ? "" : "_" + languageCode;
			if (!string.IsNullOrWhiteSpace(extension))
			{
				result += "." + extension;
			}

			return result;
		}

	#endregion Utils

	#region Cache

		/// <summary>
		/// Optional store of in-memory import sources keyed by data source. When a derived builder
		/// sets it, ImportData replays cached sources and caches new ones.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		protected DataBuilderImportCache? Cache { get; set; }

	#endregion Cache
}
