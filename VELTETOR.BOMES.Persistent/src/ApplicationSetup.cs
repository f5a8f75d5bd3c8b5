/*
 * Defines the persisted application settings record: one entity, derived from SystemSetup, that
 * holds the Grafana, metering, scripting, task-server and general settings under group-prefixed
 * property names. Durations are stored as a double count of hours. Each duration has an AsTimeSpan
 * reader and a Set method that convert to and from TimeSpan. Each reference setting is paired with
 * a hidden nullable RefId property that resolves a key through the session. New records get their
 * defaults in AfterConstructionInternal. Static accessors return the stored record typed as one of
 * the five configuration interfaces, and RegisterEntity describes the same properties to the model
 * builder.
 */
#pragma warning disable 1591

using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Base.General;
using DevExpress.Persistent.Validation;

using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Utils;
using VELTETOR.Utils.Converters;

namespace VELTETOR.BOMES.Persistent
{
	// WARNING !! Plase use property names instead of boolean value when edit or make custom logic
	[MapInheritance(MapInheritanceType.ParentTable)]
	[DeferredDeletion(true)]
	public sealed class ApplicationSetup : SystemSetup, IGeneralConfiguration, IGrafanaConfiguration, IMeteringConfiguration, IScriptingConfiguration, ITaskServerConfiguration
	{
		/// <summary>
		/// Initial values for new records, assigned in AfterConstructionInternal. Changing one
		/// affects only records created afterwards, not records already saved.
		/// </summary>
		public const bool Metering_IsAutoCreateSignalEnabledDefaultValue = true;
		public const int Metering_OutdatedDataCleanerBatchSizeDefaultValue = 2000;
		public const bool Scripting_IsAutoRecompileScriptEnabledDefaultValue = true;
		public const double Scripting_ScriptTestInputValueDefaultValue = 1d;
		public const bool TaskServer_IsMqttEnabledDefaultValue = true;
		public const string TaskServer_MqttBrokerHostDefaultValue = "127.0.0.1";
		public const int TaskServer_MqttBrokerPortDefaultValue = 1883;

		/// <summary>
		/// Names passed to SetPropertyValue and to RegisterEntity. Each must match its property's
		/// name exactly, or change notifications and the registered metadata would point at a
		/// member that does not exist.
		/// </summary>
		public const string Grafana_BaseUrlPropertyName = "Grafana_BaseUrl";
		/// <summary>
		/// Each size constant feeds both the [Size] attribute and the .Size(...) call in
		/// RegisterEntity, so both places stay in agreement.
		/// </summary>
		public const int Grafana_BaseUrlPropertySize = 255;
		public const string Grafana_MetricDashboardPropertyName = "Grafana_MetricDashboard";
		public const int Grafana_MetricDashboardPropertySize = 255;
		public const string Metering_DiagnosticDataCleanIntervalPropertyName = "Metering_DiagnosticDataCleanInterval";
		public const string Metering_IsAutoCreateSignalEnabledPropertyName = "Metering_IsAutoCreateSignalEnabled";
		public const string Metering_OutdatedDataCleanerBatchSizePropertyName = "Metering_OutdatedDataCleanerBatchSize";
		public const string Scripting_IsAutoRecompileScriptEnabledPropertyName = "Scripting_IsAutoRecompileScriptEnabled";
		public const string Scripting_ScriptTestInputValuePropertyName = "Scripting_ScriptTestInputValue";
		public const string TaskServer_FastRemoveDuplicitiesWindowPropertyName = "TaskServer_FastRemoveDuplicitiesWindow";
		public const string TaskServer_IsMqttEnabledPropertyName = "TaskServer_IsMqttEnabled";
		public const string TaskServer_LastProcessingSavingFrequencyPropertyName = "TaskServer_LastProcessingSavingFrequency";
		public const string TaskServer_MqttBrokerHostPropertyName = "TaskServer_MqttBrokerHost";
		public const int TaskServer_MqttBrokerHostPropertySize = 255;
		public const string TaskServer_MqttBrokerPortPropertyName = "TaskServer_MqttBrokerPort";
		public const string General_DefaultCountryPropertyName = "General_DefaultCountry";
		public const string General_DefaultPartyCurrencyPropertyName = "General_DefaultPartyCurrency";
		public const string General_DesktopUserManualPropertyName = "General_DesktopUserManual";
		public const string General_OwningOrganizationUnitPropertyName = "General_OwningOrganizationUnit";
		public const string Metering_DefaultMonitoringServicePropertyName = "Metering_DefaultMonitoringService";
		public const string Metering_UnassignedSignalBoxPropertyName = "Metering_UnassignedSignalBox";

		/// <summary>
		/// String fields start as empty rather than null, so the getters return empty on a record
		/// that has not been set up yet.
		/// </summary>
		private string grafana_BaseUrl = string.Empty;
		private string grafana_MetricDashboard = string.Empty;
		/// <summary>
		/// Duration fields hold hours as a double, for example 336 for 14 days. Use the AsTimeSpan
		/// and Set helpers rather than converting by hand.
		/// </summary>
		private double metering_DiagnosticDataCleanInterval;
		private bool metering_IsAutoCreateSignalEnabled;
		private int metering_OutdatedDataCleanerBatchSize;
		private bool scripting_IsAutoRecompileScriptEnabled;
		private double scripting_ScriptTestInputValue;
		private double taskServer_FastRemoveDuplicitiesWindow;
		private bool taskServer_IsMqttEnabled;
		/// <summary>
		/// Null means no saving frequency is configured;
		/// TaskServer_LastProcessingSavingFrequencyAsTimeSpan then returns null instead of a zero
		/// span.
		/// </summary>
		private double? taskServer_LastProcessingSavingFrequency;
		private string taskServer_MqttBrokerHost = string.Empty;
		private int taskServer_MqttBrokerPort;
		/// <summary>
		/// Persistent references to other records. Each has a RefId companion that reads and writes
		/// it by key.
		/// </summary>
		private Country general_DefaultCountry;
		private Currency general_DefaultPartyCurrency;
		private Document general_DesktopUserManual;
		private OrganizationUnit general_OwningOrganizationUnit;
		private MonitoringService metering_DefaultMonitoringService;
		private Resource metering_UnassignedSignalBox;

		/// <summary>
		/// Expressed as properties because a TimeSpan cannot be a const. The Set helpers turn them
		/// into hours: 14 days gives 336, 7 days gives 168, and 1 minute gives about 0.0167.
		/// </summary>
		public static TimeSpan Metering_DiagnosticDataCleanIntervalDefaultValue => TimeSpan.FromDays(14);
		public static TimeSpan TaskServer_FastRemoveDuplicitiesWindowDefaultValue => TimeSpan.FromDays(7);
		public static TimeSpan TaskServer_LastProcessingSavingFrequencyDefaultValue => TimeSpan.FromMinutes(1);

		/// <summary>
		/// Only hands the session to the base. Defaults are not set here but in
		/// AfterConstructionInternal, so values loaded from the database are not overwritten by
		/// defaults.
		/// </summary>
		public ApplicationSetup(Session session) : base(session) { }

		#region Properties

		[Size(Grafana_BaseUrlPropertySize)]
		public string Grafana_BaseUrl
		{
			get { return grafana_BaseUrl; }
			// The incoming value passes through StringUtils.TrimToEmptyString before it is
			// compared and stored, so callers never write the raw value directly.
			set { SetPropertyValue(Grafana_BaseUrlPropertyName, ref grafana_BaseUrl, StringUtils.TrimToEmptyString(value)); }
		}

		[Size(Grafana_MetricDashboardPropertySize)]
		public string Grafana_MetricDashboard
		{
			get { return grafana_MetricDashboard; }
			set { SetPropertyValue(Grafana_MetricDashboardPropertyName, ref grafana_MetricDashboard, StringUtils.TrimToEmptyString(value)); }
		}

		/// <summary>
		/// A double holding hours, shown with a custom time-span editor that TimeSpanEditorOptions
		/// configures.
		/// </summary>
		[EditorAlias("ELRIVIO DoubleAsJiraTimeSpanPropertyEditor")]
		[TimeSpanEditorOptions(24, TimeSpanUnit.Hours, "10000000d", "0h", "d|h|m", "0h", false)]
		public double Metering_DiagnosticDataCleanInterval
		{
			get { return metering_DiagnosticDataCleanInterval; }
			set { SetPropertyValue(Metering_DiagnosticDataCleanIntervalPropertyName, ref metering_DiagnosticDataCleanInterval, value); }
		}

		/// <summary>
		/// Reads the stored hours back as a span; a stored 336 gives 14 days.
		/// </summary>
		public TimeSpan Metering_DiagnosticDataCleanIntervalAsTimeSpan()
		{
			return TimeSpan.FromHours(Metering_DiagnosticDataCleanInterval);
		}

		/// <summary>
		/// Stores TotalHours, so a span of 1 day 6 hours is kept as 30. The value goes through the
		/// property setter, which raises the change notification.
		/// </summary>
		public void SetMetering_DiagnosticDataCleanInterval(TimeSpan value)
		{
			Metering_DiagnosticDataCleanInterval = value.TotalHours;
		}

		/// <summary>
		/// ImmediatePostData makes the UI post this value as soon as it changes, so dependent UI
		/// logic reacts before the record is saved.
		/// </summary>
		[ImmediatePostData]
		public bool Metering_IsAutoCreateSignalEnabled
		{
			get { return metering_IsAutoCreateSignalEnabled; }
			set { SetPropertyValue(Metering_IsAutoCreateSignalEnabledPropertyName, ref metering_IsAutoCreateSignalEnabled, value); }
		}

		/// <summary>
		/// Shows the number with group separators and up to two decimals, so 2000 appears as 2,000.
		/// The empty EditMask removes any input mask.
		/// </summary>
		[ModelDefault("DisplayFormat", "#,0.##")]
		[ModelDefault("EditMask", "")]
		public int Metering_OutdatedDataCleanerBatchSize
		{
			get { return metering_OutdatedDataCleanerBatchSize; }
			set { SetPropertyValue(Metering_OutdatedDataCleanerBatchSizePropertyName, ref metering_OutdatedDataCleanerBatchSize, value); }
		}

		[ImmediatePostData]
		public bool Scripting_IsAutoRecompileScriptEnabled
		{
			get { return scripting_IsAutoRecompileScriptEnabled; }
			set { SetPropertyValue(Scripting_IsAutoRecompileScriptEnabledPropertyName, ref scripting_IsAutoRecompileScriptEnabled, value); }
		}

		[ModelDefault("DisplayFormat", "#,0.##")]
		[ModelDefault("EditMask", "")]
		public double Scripting_ScriptTestInputValue
		{
			get { return scripting_ScriptTestInputValue; }
			set { SetPropertyValue(Scripting_ScriptTestInputValuePropertyName, ref scripting_ScriptTestInputValue, value); }
		}

		[EditorAlias("ELRIVIO DoubleAsJiraTimeSpanPropertyEditor")]
		[TimeSpanEditorOptions(24, TimeSpanUnit.Hours, "10000000d", "0h", "d|h|m", "0h", false)]
		public double TaskServer_FastRemoveDuplicitiesWindow
		{
			get { return taskServer_FastRemoveDuplicitiesWindow; }
			set { SetPropertyValue(TaskServer_FastRemoveDuplicitiesWindowPropertyName, ref taskServer_FastRemoveDuplicitiesWindow, value); }
		}

		/// <summary>
		/// A stored 168 hours comes back as a 7-day span.
		/// </summary>
		public TimeSpan TaskServer_FastRemoveDuplicitiesWindowAsTimeSpan()
		{
			return TimeSpan.FromHours(TaskServer_FastRemoveDuplicitiesWindow);
		}

		public void SetTaskServer_FastRemoveDuplicitiesWindow(TimeSpan value)
		{
			TaskServer_FastRemoveDuplicitiesWindow = value.TotalHours;
		}

		[ImmediatePostData]
		public bool TaskServer_IsMqttEnabled
		{
			get { return taskServer_IsMqttEnabled; }
			set { SetPropertyValue(TaskServer_IsMqttEnabledPropertyName, ref taskServer_IsMqttEnabled, value); }
		}

		[EditorAlias("ELRIVIO DoubleAsJiraTimeSpanPropertyEditor")]
		[TimeSpanEditorOptions(24, TimeSpanUnit.Hours, "10000000d", "0h", "d|h|m", "0h", false)]
		public double? TaskServer_LastProcessingSavingFrequency
		{
			get { return taskServer_LastProcessingSavingFrequency; }
			set { SetPropertyValue(TaskServer_LastProcessingSavingFrequencyPropertyName, ref taskServer_LastProcessingSavingFrequency, value); }
		}

		/// <summary>
		/// A null stored value is passed through as null rather than becoming TimeSpan.Zero.
		/// </summary>
		public TimeSpan? TaskServer_LastProcessingSavingFrequencyAsTimeSpan()
		{
			if (!TaskServer_LastProcessingSavingFrequency.HasValue)
				return null;
			return TimeSpan.FromHours(TaskServer_LastProcessingSavingFrequency.Value);
		}

		public void SetTaskServer_LastProcessingSavingFrequency(TimeSpan? value)
		{
			// A 1-minute span is stored as 1/60 hour (about 0.0167), and a null span stores null.
			TaskServer_LastProcessingSavingFrequency = value.HasValue ? value.Value.TotalHours : (double?)null;
		}

		[RuleRange("VR_ApplicationSetup_TaskServer_MqttBrokerHost_Range", "Save", (object)"0", (object)ParametersMode.Value, ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "Range", CustomMessageTemplate = "")]
		[ModelDefault("MinValue", "0")]
		[Size(TaskServer_MqttBrokerHostPropertySize)]
		public string TaskServer_MqttBrokerHost
		{
			get { return taskServer_MqttBrokerHost; }
			// Like the Grafana strings, the host is passed through StringUtils.TrimToEmptyString
			// before storing.
			set { SetPropertyValue(TaskServer_MqttBrokerHostPropertyName, ref taskServer_MqttBrokerHost, StringUtils.TrimToEmptyString(value)); }
		}

		[ModelDefault("DisplayFormat", "#,0.##")]
		[ModelDefault("EditMask", "")]
		public int TaskServer_MqttBrokerPort
		{
			get { return taskServer_MqttBrokerPort; }
			set { SetPropertyValue(TaskServer_MqttBrokerPortPropertyName, ref taskServer_MqttBrokerPort, value); }
		}

		[ImmediatePostData]
		public Country General_DefaultCountry
		{
			get { return general_DefaultCountry; }
			set { SetPropertyValue<Country>(General_DefaultCountryPropertyName, ref general_DefaultCountry, value); }
		}

		/// <summary>
		/// Exposes the referenced Country by its integer key for code that works with keys instead
		/// of objects. It is hidden from the UI, excluded from cloning, and mapped by
		/// PersistentAlias onto the reference's Id.
		/// </summary>
		[Browsable(false)]
		[NonCloneable]
		[PersistentAlias("General_DefaultCountry.Id")]
		[RefId]
		public int? General_DefaultCountryRefId
		{
			// Returns null when no country is set.
			get { return General_DefaultCountry?.Id; }
			set
			{
				// Ignored while the object is being loaded. Assigning the reference during a load
				// would mark the record as changed and could run the lookup before the session is
				// ready.
				if (IsLoading)
					return;
				if (!value.HasValue)
				{
					General_DefaultCountry = null;
					return;
				}
				// The lookup is by primary key. An unknown key throws instead of silently clearing
				// the reference, so a bad key can never leave the previous country in place
				// unnoticed.
				General_DefaultCountry = ((IElrivioDataAccessor)ElrivioSession).GetObjectByKey<Country>(value.Value, false)
					?? throw new InvalidOperationException($"The record of type 'Country' with the key '{value}' was not found!");
			}
		}

		[ImmediatePostData]
		public Currency General_DefaultPartyCurrency
		{
			get { return general_DefaultPartyCurrency; }
			set { SetPropertyValue<Currency>(General_DefaultPartyCurrencyPropertyName, ref general_DefaultPartyCurrency, value); }
		}

		/// <summary>
		/// Works the same way as General_DefaultCountryRefId, as do the other RefId properties
		/// below: null clears the reference, an unknown key throws, and any set during loading is
		/// skipped.
		/// </summary>
		[Browsable(false)]
		[NonCloneable]
		[PersistentAlias("General_DefaultPartyCurrency.Id")]
		[RefId]
		public int? General_DefaultPartyCurrencyRefId
		{
			get { return General_DefaultPartyCurrency?.Id; }
			set
			{
				if (IsLoading)
					return;
				if (!value.HasValue)
				{
					General_DefaultPartyCurrency = null;
					return;
				}
				General_DefaultPartyCurrency = ((IElrivioDataAccessor)ElrivioSession).GetObjectByKey<Currency>(value.Value, false)
					?? throw new InvalidOperationException($"The record of type 'Currency' with the key '{value}' was not found!");
			}
		}

		[ImmediatePostData]
		public Document General_DesktopUserManual
		{
			get { return general_DesktopUserManual; }
			set { SetPropertyValue<Document>(General_DesktopUserManualPropertyName, ref general_DesktopUserManual, value); }
		}

		[Browsable(false)]
		[NonCloneable]
		[PersistentAlias("General_DesktopUserManual.Id")]
		[RefId]
		public int? General_DesktopUserManualRefId
		{
			get { return General_DesktopUserManual?.Id; }
			set
			{
				if (IsLoading)
					return;
				if (!value.HasValue)
				{
					General_DesktopUserManual = null;
					return;
				}
				General_DesktopUserManual = ((IElrivioDataAccessor)ElrivioSession).GetObjectByKey<Document>(value.Value, false)
					?? throw new InvalidOperationException($"The record of type 'Document' with the key '{value}' was not found!");
			}
		}

		[ImmediatePostData]
		public OrganizationUnit General_OwningOrganizationUnit
		{
			get { return general_OwningOrganizationUnit; }
			set { SetPropertyValue<OrganizationUnit>(General_OwningOrganizationUnitPropertyName, ref general_OwningOrganizationUnit, value); }
		}

		[Browsable(false)]
		[NonCloneable]
		[PersistentAlias("General_OwningOrganizationUnit.Id")]
		[RefId]
		public int? General_OwningOrganizationUnitRefId
		{
			get { return General_OwningOrganizationUnit?.Id; }
			set
			{
				if (IsLoading)
					return;
				if (!value.HasValue)
				{
					General_OwningOrganizationUnit = null;
					return;
				}
				General_OwningOrganizationUnit = ((IElrivioDataAccessor)ElrivioSession).GetObjectByKey<OrganizationUnit>(value.Value, false)
					?? throw new InvalidOperationException($"The record of type 'OrganizationUnit' with the key '{value}' was not found!");
			}
		}

		[ImmediatePostData]
		public MonitoringService Metering_DefaultMonitoringService
		{
			get { return metering_DefaultMonitoringService; }
			set { SetPropertyValue<MonitoringService>(Metering_DefaultMonitoringServicePropertyName, ref metering_DefaultMonitoringService, value); }
		}

		[Browsable(false)]
		[NonCloneable]
		[PersistentAlias("Metering_DefaultMonitoringService.Id")]
		[RefId]
		public int? Metering_DefaultMonitoringServiceRefId
		{
			get { return Metering_DefaultMonitoringService?.Id; }
			set
			{
				if (IsLoading)
					return;
				if (!value.HasValue)
				{
					Metering_DefaultMonitoringService = null;
					return;
				}
				Metering_DefaultMonitoringService = ((IElrivioDataAccessor)ElrivioSession).GetObjectByKey<MonitoringService>(value.Value, false)
					?? throw new InvalidOperationException($"The record of type 'MonitoringService' with the key '{value}' was not found!");
			}
		}

		[ImmediatePostData]
		public Resource Metering_UnassignedSignalBox
		{
			get { return metering_UnassignedSignalBox; }
			set { SetPropertyValue<Resource>(Metering_UnassignedSignalBoxPropertyName, ref metering_UnassignedSignalBox, value); }
		}

		[Browsable(false)]
		[NonCloneable]
		[PersistentAlias("Metering_UnassignedSignalBox.Id")]
		[RefId]
		public int? Metering_UnassignedSignalBoxRefId
		{
			get { return Metering_UnassignedSignalBox?.Id; }
			set
			{
				if (IsLoading)
					return;
				if (!value.HasValue)
				{
					Metering_UnassignedSignalBox = null;
					return;
				}
				Metering_UnassignedSignalBox = ((IElrivioDataAccessor)ElrivioSession).GetObjectByKey<Resource>(value.Value, false)
					?? throw new InvalidOperationException($"The record of type 'Resource' with the key '{value}' was not found!");
			}
		}

		#endregion

		/// <summary>
		/// Runs for newly constructed records. The base runs first, then every scalar setting is
		/// given its default through its setter or Set helper, then the report-delivery defaults
		/// are looked up.
		/// </summary>
		protected override void AfterConstructionInternal()
		{
			base.AfterConstructionInternal();
			// The 14-day default is stored as 336 hours through the conversion helper, not as a
			// raw number.
			SetMetering_DiagnosticDataCleanInterval(Metering_DiagnosticDataCleanIntervalDefaultValue);
			Metering_IsAutoCreateSignalEnabled = Metering_IsAutoCreateSignalEnabledDefaultValue;
			Metering_OutdatedDataCleanerBatchSize = Metering_OutdatedDataCleanerBatchSizeDefaultValue;
			Scripting_IsAutoRecompileScriptEnabled = Scripting_IsAutoRecompileScriptEnabledDefaultValue;
			Scripting_ScriptTestInputValue = Scripting_ScriptTestInputValueDefaultValue;
			SetTaskServer_FastRemoveDuplicitiesWindow(TaskServer_FastRemoveDuplicitiesWindowDefaultValue);
			TaskServer_IsMqttEnabled = TaskServer_IsMqttEnabledDefaultValue;
			SetTaskServer_LastProcessingSavingFrequency(TaskServer_LastProcessingSavingFrequencyDefaultValue);
			TaskServer_MqttBrokerHost = TaskServer_MqttBrokerHostDefaultValue;
			TaskServer_MqttBrokerPort = TaskServer_MqttBrokerPortDefaultValue;
			// Runs last, after all scalar defaults are in place, and needs the session because it
			// queries for existing records.
			AfterConstructionCore();
		}

		private void AfterConstructionCore()
		{
			// Each lookup takes the first record whose IdOriginal equals the fixed value. If none
			// exists, FirstOrDefault yields null and the default stays empty without an error.
			ReportDelivery_DefaultGroup = Session.Query<ReportDeliveryGroup>().FirstOrDefault(x => x.IdOriginal == "Nezařazeno");
			ReportDelivery_DefaultMailBodyTemplate = Session.Query<BaseReport>().FirstOrDefault(x => x.IdOriginal == "Mail_Body_Template");
		}

		/// <summary>
		/// This and the overrides below only call the base implementation. Any logic added to them
		/// should keep the base call.
		/// </summary>
		protected override void OnLoading()
		{
			base.OnLoading();
		}

		protected override void OnLoaded()
		{
			base.OnLoaded();
		}

		protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
		{
			base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
		}

		protected override void OnSavingInternal()
		{
			base.OnSavingInternal();
		}

		protected override void OnSavedInternal()
		{
			base.OnSavedInternal();
		}

		protected override void OnDeletingInternal()
		{
			base.OnDeletingInternal();
		}

		protected override void OnDeletedInternal()
		{
			base.OnDeletedInternal();
		}

		public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
		{
			base.InitializePersistentPropertyCalculations(property);
		}

		protected override void CheckModel()
		{
			base.CheckModel();
		}

		#region Configuration access

		/// <summary>
		/// Returns the stored settings record found through the accessor; how it is found or
		/// created is decided by SystemSetup.GetConfigurationInternal.
		/// </summary>
		public static ApplicationSetup GetConfiguration(IElrivioDataAccessor accessor)
		{
			return SystemSetup.GetConfigurationInternal<ApplicationSetup>(accessor);
		}

		public static Task<ApplicationSetup> GetConfigurationAsync(IElrivioDataAccessor accessor)
		{
			return SystemSetup.GetConfigurationInternalAsync<ApplicationSetup>(accessor);
		}

		/// <summary>
		/// Passes the flag through unchanged; by default it is true, asking the base to throw when
		/// a record already exists.
		/// </summary>
		public static ApplicationSetup CreateConfiguration(IElrivioSession session, bool throwExpcetionIfExists = true)
		{
			return SystemSetup.CreateConfiguration<ApplicationSetup>(session, throwExpcetionIfExists);
		}

		#endregion

		#region IGeneralConfiguration

		/// <summary>
		/// Returns the same record as GetConfiguration, typed as the interface so callers can see
		/// only the general settings.
		/// </summary>
		public static IGeneralConfiguration GetGeneralConfiguration(IElrivioDataAccessor accessor)
		{
			return GetConfiguration(accessor);
		}

		/// <summary>
		/// Awaiting and returning is needed because Task&lt;ApplicationSetup&gt; does not convert
		/// to Task&lt;IGeneralConfiguration&gt;; the await unwraps the record so it can be upcast.
		/// </summary>
		public static async Task<IGeneralConfiguration> GetGeneralConfigurationAsync(IElrivioDataAccessor accessor)
		{
			return await GetConfigurationAsync(accessor);
		}

		/// <summary>
		/// Explicit implementations map the interface's unprefixed names onto the prefixed
		/// properties. Interface writes therefore go through the same setters, with trimming and
		/// change notification.
		/// </summary>
		Country IGeneralConfiguration.DefaultCountry
		{
			get { return General_DefaultCountry; }
			set { General_DefaultCountry = value; }
		}

		Currency IGeneralConfiguration.DefaultPartyCurrency
		{
			get { return General_DefaultPartyCurrency; }
			set { General_DefaultPartyCurrency = value; }
		}

		Document IGeneralConfiguration.DesktopUserManual
		{
			get { return General_DesktopUserManual; }
			set { General_DesktopUserManual = value; }
		}

		OrganizationUnit IGeneralConfiguration.OwningOrganizationUnit
		{
			get { return General_OwningOrganizationUnit; }
			set { General_OwningOrganizationUnit = value; }
		}

		#endregion

		#region IGrafanaConfiguration

		public static IGrafanaConfiguration GetGrafanaConfiguration(IElrivioDataAccessor accessor)
		{
			return GetConfiguration(accessor);
		}

		public static async Task<IGrafanaConfiguration> GetGrafanaConfigurationAsync(IElrivioDataAccessor accessor)
		{
			return await GetConfigurationAsync(accessor);
		}

		string IGrafanaConfiguration.BaseUrl
		{
			get { return Grafana_BaseUrl; }
			set { Grafana_BaseUrl = value; }
		}

		string IGrafanaConfiguration.MetricDashboard
		{
			get { return Grafana_MetricDashboard; }
			set { Grafana_MetricDashboard = value; }
		}

		#endregion

		#region IMeteringConfiguration

		public static IMeteringConfiguration GetMeteringConfiguration(IElrivioDataAccessor accessor)
		{
			return GetConfiguration(accessor);
		}

		public static async Task<IMeteringConfiguration> GetMeteringConfigurationAsync(IElrivioDataAccessor accessor)
		{
			return await GetConfigurationAsync(accessor);
		}

		bool IMeteringConfiguration.IsAutoCreateSignalEnabled
		{
			get { return Metering_IsAutoCreateSignalEnabled; }
			set { Metering_IsAutoCreateSignalEnabled = value; }
		}

		int IMeteringConfiguration.OutdatedDataCleanerBatchSize
		{
			get { return Metering_OutdatedDataCleanerBatchSize; }
			set { Metering_OutdatedDataCleanerBatchSize = value; }
		}

		double IMeteringConfiguration.DiagnosticDataCleanInterval
		{
			get { return Metering_DiagnosticDataCleanInterval; }
			set { Metering_DiagnosticDataCleanInterval = value; }
		}

		/// <summary>
		/// Forwards to the class's own conversion helpers, so interface callers get the same
		/// hours-to-TimeSpan rules.
		/// </summary>
		TimeSpan IMeteringConfiguration.DiagnosticDataCleanIntervalAsTimeSpan()
		{
			return Metering_DiagnosticDataCleanIntervalAsTimeSpan();
		}

		void IMeteringConfiguration.SetDiagnosticDataCleanInterval(TimeSpan value)
		{
			SetMetering_DiagnosticDataCleanInterval(value);
		}

		Resource IMeteringConfiguration.UnassignedSignalBox
		{
			get { return Metering_UnassignedSignalBox; }
			set { Metering_UnassignedSignalBox = value; }
		}

		MonitoringService IMeteringConfiguration.DefaultMonitoringService
		{
			get { return Metering_DefaultMonitoringService; }
			set { Metering_DefaultMonitoringService = value; }
		}

		#endregion

		#region IScriptingConfiguration

		public static IScriptingConfiguration GetScriptingConfiguration(IElrivioDataAccessor accessor)
		{
			return GetConfiguration(accessor);
		}

		public static async Task<IScriptingConfiguration> GetScriptingConfigurationAsync(IElrivioDataAccessor accessor)
		{
			return await GetConfigurationAsync(accessor);
		}

		bool IScriptingConfiguration.IsAutoRecompileScriptEnabled
		{
			get { return Scripting_IsAutoRecompileScriptEnabled; }
			set { Scripting_IsAutoRecompileScriptEnabled = value; }
		}

		double IScriptingConfiguration.ScriptTestInputValue
		{
			get { return Scripting_ScriptTestInputValue; }
			set { Scripting_ScriptTestInputValue = value; }
		}

		#endregion

		#region ITaskServerConfiguration

		public static ITaskServerConfiguration GetTaskServerConfiguration(IElrivioDataAccessor accessor)
		{
			return GetConfiguration(accessor);
		}

		public static async Task<ITaskServerConfiguration> GetTaskServerConfigurationAsync(IElrivioDataAccessor accessor)
		{
			return await GetConfigurationAsync(accessor);
		}

		double ITaskServerConfiguration.FastRemoveDuplicitiesWindow
		{
			get { return TaskServer_FastRemoveDuplicitiesWindow; }
			set { TaskServer_FastRemoveDuplicitiesWindow = value; }
		}

		TimeSpan ITaskServerConfiguration.FastRemoveDuplicitiesWindowAsTimeSpan()
		{
			return TaskServer_FastRemoveDuplicitiesWindowAsTimeSpan();
		}

		void ITaskServerConfiguration.SetFastRemoveDuplicitiesWindow(TimeSpan value)
		{
			SetTaskServer_FastRemoveDuplicitiesWindow(value);
		}

		bool ITaskServerConfiguration.IsMqttEnabled
		{
			get { return TaskServer_IsMqttEnabled; }
			set { TaskServer_IsMqttEnabled = value; }
		}

		double? ITaskServerConfiguration.LastProcessingSavingFrequency
		{
			get { return TaskServer_LastProcessingSavingFrequency; }
			set { TaskServer_LastProcessingSavingFrequency = value; }
		}

		TimeSpan? ITaskServerConfiguration.LastProcessingSavingFrequencyAsTimeSpan()
		{
			return TaskServer_LastProcessingSavingFrequencyAsTimeSpan();
		}

		void ITaskServerConfiguration.SetLastProcessingSavingFrequency(TimeSpan? value)
		{
			SetTaskServer_LastProcessingSavingFrequency(value);
		}

		string ITaskServerConfiguration.MqttBrokerHost
		{
			get { return TaskServer_MqttBrokerHost; }
			set { TaskServer_MqttBrokerHost = value; }
		}

		int ITaskServerConfiguration.MqttBrokerPort
		{
			get { return TaskServer_MqttBrokerPort; }
			set { TaskServer_MqttBrokerPort = value; }
		}

		#endregion

		/// <summary>
		/// Describes this entity to the model builder: SystemSetup as parent, the same table
		/// mapping and deferred deletion as the class attributes, plus optimistic locking,
		/// auditing, notification and a fixed type id.
		/// </summary>
		public static void RegisterEntity(ModelBuilder modelBuilder)
		{
			EntityBuilder<ApplicationSetup> entity = modelBuilder.Entity<ApplicationSetup>()
				.Parent((IEntityBuilder)modelBuilder.Entity<SystemSetup>())
				.MapInheritance(MapInheritanceType.ParentTable)
				.DeferredDeletion(true)
				.OptimisticLocking(true)
				.IsAuditable(true)
				.IsNotifiable(true)
				.TypeId(new Guid("a2928cc3-076c-420b-abaa-2d3edeefbb42"));

			// The factory receives a wrapper session and builds the entity from its inner Session.
			entity.Constructor(session => new ApplicationSetup(session.Session));

			// Each persistent property is registered under its name constant. Its getter and
			// setter lambdas go through the public property, so writes made through the model
			// still apply trimming and notification. The RefId properties are not registered here.
			entity.Property<string>(Grafana_BaseUrlPropertyName).MemberType(ElrivioMemberType.Persistent)
				.Getter(x => x.Grafana_BaseUrl).Setter((obj, value) => obj.Grafana_BaseUrl = value)
				.Size(Grafana_BaseUrlPropertySize).IsAuditable(true).IsNotifiable(true);
			entity.Property<string>(Grafana_MetricDashboardPropertyName).MemberType(ElrivioMemberType.Persistent)
				.Getter(x => x.Grafana_MetricDashboard).Setter((obj, value) => obj.Grafana_MetricDashboard = value)
				.Size(Grafana_MetricDashboardPropertySize).IsAuditable(true).IsNotifiable(true);
			entity.Property<double>(Metering_DiagnosticDataCleanIntervalPropertyName).MemberType(ElrivioMemberType.Persistent)
				.Getter(x => x.Metering_DiagnosticDataCleanInterval).Setter((obj, value) => obj.Metering_DiagnosticDataCleanInterval = value)
				.IsAuditable(true).IsNotifiable(true);
			entity.Property<bool>(Metering_IsAutoCreateSignalEnabledPropertyName).MemberType(ElrivioMemberType.Persistent)
				.Getter(x => x.Metering_IsAutoCreateSignalEnabled).Setter((obj, value) => obj.Metering_IsAutoCreateSignalEnabled = value)
				.IsAuditable(true).IsNotifiable(true);
			entity.Property<int>(Metering_OutdatedDataCleanerBatchSizePropertyName).MemberType(ElrivioMemberType.Persistent)
				.Getter(x => x.Metering_OutdatedDataCleanerBatchSize).Setter((obj, value) => obj.Metering_OutdatedDataCleanerBatchSize = value)
				.IsAuditable(true).IsNotifiable(true);
			entity.Property<bool>(Scripting_IsAutoRecompileScriptEnabledPropertyName).MemberType(ElrivioMemberType.Persistent)
				.Getter(x => x.Scripting_IsAutoRecompileScriptEnabled).Setter((obj, value) => obj.Scripting_IsAutoRecompileScriptEnabled = value)
				.IsAuditable(true).IsNotifiable(true);
			entity.Property<double>(Scripting_ScriptTestInputValuePropertyName).MemberType(ElrivioMemberType.Persistent)
				.Getter(x => x.Scripting_ScriptTestInputValue).Setter((obj, value) => obj.Scripting_ScriptTestInputValue = value)
				.IsAuditable(true).IsNotifiable(true);
			entity.Property<double>(TaskServer_FastRemoveDuplicitiesWindowPropertyName).MemberType(ElrivioMemberType.Persistent)
				.Getter(x => x.TaskServer_FastRemoveDuplicitiesWindow).Setter((obj, value) => obj.TaskServer_FastRemoveDuplicitiesWindow = value)
				.IsAuditable(true).IsNotifiable(true);
			entity.Property<bool>(TaskServer_IsMqttEnabledPropertyName).MemberType(ElrivioMemberType.Persistent)
				.Getter(x => x.TaskServer_IsMqttEnabled).Setter((obj, value) => obj.TaskServer_IsMqttEnabled = value)
				.IsAuditable(true).IsNotifiable(true);
			// Registered as double? so that a null saving frequency survives a round trip through
			// the model.
			entity.Property<double?>(TaskServer_LastProcessingSavingFrequencyPropertyName).MemberType(ElrivioMemberType.Persistent)
				.Getter(x => x.TaskServer_LastProcessingSavingFrequency).Setter((obj, value) => obj.TaskServer_LastProcessingSavingFrequency = value)
				.IsAuditable(true).IsNotifiable(true);
			entity.Property<string>(TaskServer_MqttBrokerHostPropertyName).MemberType(ElrivioMemberType.Persistent)
				.Getter(x => x.TaskServer_MqttBrokerHost).Setter((obj, value) => obj.TaskServer_MqttBrokerHost = value)
				.Size(TaskServer_MqttBrokerHostPropertySize).IsAuditable(true).IsNotifiable(true);
			entity.Property<int>(TaskServer_MqttBrokerPortPropertyName).MemberType(ElrivioMemberType.Persistent)
				.Getter(x => x.TaskServer_MqttBrokerPort).Setter((obj, value) => obj.TaskServer_MqttBrokerPort = value)
				.IsAuditable(true).IsNotifiable(true);
			// The six reference settings are registered as persistent object properties. Their
			// RefId companions rely on PersistentAlias to the reference's Id instead.
			entity.Property<Country>(General_DefaultCountryPropertyName).MemberType(ElrivioMemberType.Persistent)
				.Getter(x => x.General_DefaultCountry).Setter((obj, value) => obj.General_DefaultCountry = value)
				.IsAuditable(true).IsNotifiable(true);
			entity.Property<Currency>(General_DefaultPartyCurrencyPropertyName).MemberType(ElrivioMemberType.Persistent)
				.Getter(x => x.General_DefaultPartyCurrency).Setter((obj, value) => obj.General_DefaultPartyCurrency = value)
				.IsAuditable(true).IsNotifiable(true);
			entity.Property<Document>(General_DesktopUserManualPropertyName).MemberType(ElrivioMemberType.Persistent)
				.Getter(x => x.General_DesktopUserManual).Setter((obj, value) => obj.General_DesktopUserManual = value)
				.IsAuditable(true).IsNotifiable(true);
			entity.Property<OrganizationUnit>(General_OwningOrganizationUnitPropertyName).MemberType(ElrivioMemberType.Persistent)
				.Getter(x => x.General_OwningOrganizationUnit).Setter((obj, value) => obj.General_OwningOrganizationUnit = value)
				.IsAuditable(true).IsNotifiable(true);
			entity.Property<MonitoringService>(Metering_DefaultMonitoringServicePropertyName).MemberType(ElrivioMemberType.Persistent)
				.Getter(x => x.Metering_DefaultMonitoringService).Setter((obj, value) => obj.Metering_DefaultMonitoringService = value)
				.IsAuditable(true).IsNotifiable(true);
			entity.Property<Resource>(Metering_UnassignedSignalBoxPropertyName).MemberType(ElrivioMemberType.Persistent)
				.Getter(x => x.Metering_UnassignedSignalBox).Setter((obj, value) => obj.Metering_UnassignedSignalBox = value)
				.IsAuditable(true).IsNotifiable(true);
		}
	}
}
