/*
 * Defines a persisted SQL data source record that either stores its own database engine and
 * connection string or reuses the application's main database connection. GetDatabaseEngine and
 * GetConnectionString pick between those two sources based on UseCurrentApplicationConnection, and
 * ToDataSourceParamters passes their results on together with the timeout. The timeout is stored
 * as a double in hours and converted to and from TimeSpan. JSON export masks the connection
 * string, and JSON import restores engine, flag and string. RegisterEntity repeats the persistent
 * members for the model builder.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using DevExpress.Utils;

using VELTETOR.BOMES.Persistent.Connectors;

using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Scripting;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;

using VELTETOR.Utils;
using VELTETOR.Utils.Configuration;
using VELTETOR.Utils.Converters;

namespace VELTETOR.BOMES.Persistent
{
    /// <summary>
    /// The engine and connection string pair is checked for uniqueness on save, and
    /// SkipNullOrEmptyValues is false, so empty values also take part in the comparison.
    /// </summary>
    [RuleCombinationOfPropertiesIsUnique("VR_SqlDataSource_Unique_data_source", DefaultContexts.Save, "DatabaseEngine, ConnectionString", CustomMessageTemplate = "", ResultType = ValidationResultType.Error, InvertResult = false,
        SkipNullOrEmptyValues = false, Name = "Unique data source")]
    [AppearanceRule("Hide database engine and connection string if current connection is used", AppearanceItemType.ViewItem,
        Context = "DetailView", Visibility = ViewItemVisibility.Show, Enabled = DefaultBoolean.True,
        Criteria = "UseCurrentApplicationConnection=True", TargetItems = nameof(SqlDataSource.DatabaseEngine) + ", " + nameof(SqlDataSource.ConnectionString))]
    [ModelDefault("IsVisibleInDashboards", "True")]
    [MapInheritance(MapInheritanceType.ParentTable)]
    [DeferredDeletion(true)]
    public sealed class SqlDataSource : DataSource, ICodeIdentifiedObject
    {
        public SqlDataSource(Session session) : base(session) { }

        #region Overridden Methods

        protected override void AfterConstructionInternal()
        {
            base.AfterConstructionInternal();
            // New objects start with a two-second timeout, which is stored as 2 / 3600 ≈ 0.000556
            // hours.
            this.SetConnectionTimeout(ConnectionTimeoutDefaultValue);
        }
        protected override void OnLoading() { base.OnLoading(); }
        protected override void OnLoaded() { base.OnLoaded(); }
        protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
        {
            base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
        }
        protected override void OnSavingInternal() { base.OnSavingInternal(); }
        protected override void OnSavedInternal() { base.OnSavedInternal(); }
        protected override void OnDeletingInternal() { base.OnDeletingInternal(); }
        protected override void OnDeletedInternal() { base.OnDeletedInternal(); }
        public override void InitializePersistentPropertyCalculations(CalculatedProperty property) { base.InitializePersistentPropertyCalculations(property); }
        protected override void CheckModel() { base.CheckModel(); }
        #endregion

        #region Persistent Property Declaration

        /// <summary>
        /// Built from the resolved engine-independent connection string and the engine from
        /// GetDatabaseEngine, so with the application connection reused the two agree.
        /// </summary>
        public override DataSourceParameters ToDataSourceParamters()
        {
            // Both the engine and the string go through the resolving getters, so the stored
            // fields are bypassed when the application connection is reused.
            var connectionString = this.GetConnectionString();
            return new SqlDataSourceParameters(this.GetDatabaseEngine(), connectionString, this.Id, this.ConnectionTimeoutAsTimeSpan());
        }

        protected override IEnumerable<string> GetMonitoringServiceRelevantProperties()
        {
            // Only the three settings that decide which database is reached are yielded;
            // ConnectionTimeout is not listed.
            yield return ConnectionStringPropertyName;
            yield return DatabaseEnginePropertyName;
            yield return UseCurrentApplicationConnectionPropertyName;
        }

        public override JsonObject ToJsonObject()
        {
            var jsonObject = base.ToJsonObject();
            // A non-blank connection string is replaced with a placeholder so the secret is not
            // exported; a blank one leaves whatever the base object wrote under that key.
            if (!string.IsNullOrWhiteSpace(this.ConnectionString))
            {
                jsonObject[ConnectionStringPropertyName] = "***removed***";
            }

            // The engine is written as its enum name, which is the form LoadFromJsonNode parses
            // back.
            jsonObject[DatabaseEnginePropertyName] = this.DatabaseEngine.ToString();
            jsonObject[UseCurrentApplicationConnectionPropertyName] = this.UseCurrentApplicationConnection;
            return jsonObject;
        }

        public override void LoadFromJsonNode(JsonNode jsonNode)
        {
            base.LoadFromJsonNode(jsonNode);
            // A missing engine key falls back to MSSQL; Enum.Parse is case-sensitive here and
            // throws on a name that is not a DatabaseEngine member.
            var databaseEngineString = jsonNode[DatabaseEnginePropertyName]?.GetValue<string>() ?? nameof(DatabaseEngine.MSSQL);
            this.DatabaseEngine = Enum.Parse<DatabaseEngine>(databaseEngineString);
            // A missing flag means the record uses its own connection settings.
            this.UseCurrentApplicationConnection = jsonNode[UseCurrentApplicationConnectionPropertyName]?.GetValue<bool>() ?? false;
            // The connection string is assigned only when the key is present, so an absent key
            // keeps the current value.
            if (jsonNode[ConnectionStringPropertyName] != null)
            {
                this.ConnectionString = jsonNode[ConnectionStringPropertyName].GetValue<string>();
            }
        }

        /// <summary>
        /// Maps an ADO.NET provider name to an engine: "Npgsql" gives PostgreSql, and any name
        /// other than the two listed throws ArgumentOutOfRangeException.
        /// </summary>
        private static DatabaseEngine ConvertProviderToDatabaseEngine(string providerName)
        {
            var databaseEngine = providerName switch
            {
                "Microsoft.Data.SqlClient" => DatabaseEngine.MSSQL,
                "Npgsql" => DatabaseEngine.PostgreSql,
                _ => throw new ArgumentOutOfRangeException(nameof(providerName), "Not expected ProviderName value: " + providerName),
            };

            return databaseEngine;
        }

        public DatabaseEngine GetDatabaseEngine()
        {
            // With the flag set, the engine comes from the main connection's ProviderName and the
            // stored DatabaseEngine is ignored; an unsupported provider makes this throw.
            return
                this.UseCurrentApplicationConnection
                ? ConvertProviderToDatabaseEngine(AppConfigManager.GetMainDatabaseConnectionString().ProviderName)
                : this.DatabaseEngine;
        }

        public string GetConnectionString()
        {
            // With the flag set, the main connection's ValueWithoutXpoProvider form is returned,
            // and the stored ConnectionString is ignored even when it is filled.
            return
                this.UseCurrentApplicationConnection
                ? AppConfigManager.GetMainDatabaseConnectionString().ValueWithoutXpoProvider
                : this.ConnectionString;
        }

        /// <summary>
        /// A new TimeSpan is built on each access, and it is applied only in
        /// AfterConstructionInternal, so loaded records keep their saved timeout.
        /// </summary>
        public static TimeSpan ConnectionTimeoutDefaultValue => TimeSpan.FromSeconds(2);

        public const string ConnectionStringPropertyName = nameof(ConnectionString);
        public const int ConnectionStringPropertySize = 255;
        private string connectionString = string.Empty;

        /// <summary>
        /// The string is required only when the application connection is not reused, which matches
        /// the branch in GetConnectionString.
        /// </summary>
        [RuleRequiredField("VR_SqlDataSource_ConnectionString_RequiredField", DefaultContexts.Save, TargetCriteria = "UseCurrentApplicationConnection = False")]
        [Size(ConnectionStringPropertySize)]
        public string ConnectionString
        {
            get { return this.connectionString; }
            set
            {
                // The value is run through StringUtils.TrimToEmptyString before SetPropertyValue
                // compares and stores it, so the change check sees the converted value.
                SetPropertyValue(ConnectionStringPropertyName, ref connectionString, StringUtils.TrimToEmptyString(value));
            }
        }

        public const string ConnectionTimeoutPropertyName = nameof(ConnectionTimeout);
        /// <summary>
        /// Held in hours; for example 30 seconds is stored as 30 / 3600 ≈ 0.00833.
        /// </summary>
        private double connectionTimeout;
        [EditorAlias("ELRIVIO DoubleAsJiraTimeSpanPropertyEditor")]
        [TimeSpanEditorOptions(24, TimeSpanUnit.Hour, "10000000d", "0h", "m|s|ms", "0s", false)]
        public double ConnectionTimeout
        {
            get { return this.connectionTimeout; }
            set { SetPropertyValue(ConnectionTimeoutPropertyName, ref this.connectionTimeout, value); }
        }

        /// <summary>
        /// TimeSpan.FromHours turns the stored hours back into a span, so 0.000556 gives about two
        /// seconds.
        /// </summary>
        public TimeSpan ConnectionTimeoutAsTimeSpan() => TimeSpan.FromHours(this.ConnectionTimeout);
        /// <summary>
        /// TotalHours keeps the fraction, so SetConnectionTimeout followed by
        /// ConnectionTimeoutAsTimeSpan returns the same span up to double precision.
        /// </summary>
        public void SetConnectionTimeout(TimeSpan value) => this.ConnectionTimeout = value.TotalHours;

        public const string DatabaseEnginePropertyName = nameof(DatabaseEngine);
        private DatabaseEngine databaseEngine;
        /// <summary>
        /// ImmediatePostData posts the value as soon as it changes in the UI, so dependent views
        /// and appearance criteria refresh right away.
        /// </summary>
        [ImmediatePostData]
        public DatabaseEngine DatabaseEngine
        {
            get { return this.databaseEngine; }
            set { SetPropertyValue(DatabaseEnginePropertyName, ref this.databaseEngine, value); }
        }

        public const string UseCurrentApplicationConnectionPropertyName = nameof(UseCurrentApplicationConnection);
        private bool useCurrentApplicationConnection;
        /// <summary>
        /// Changing this flag immediately re-evaluates the appearance rule keyed on
        /// UseCurrentApplicationConnection and the required-field rule on ConnectionString.
        /// </summary>
        [ImmediatePostData]
        public bool UseCurrentApplicationConnection
        {
            get { return this.useCurrentApplicationConnection; }
            set { SetPropertyValue(UseCurrentApplicationConnectionPropertyName, ref this.useCurrentApplicationConnection, value); }
        }

        public const string SqlReadersPropertyName = nameof(SqlReaders);
        /// <summary>
        /// The association name must match the one passed in RegisterEntity, or the two
        /// registrations describe different relations.
        /// </summary>
        [DevExpress.Xpo.Association("SqlReaders-SqlDataSource")]
        public XPCollection<SqlReader> SqlReaders { get { return GetCollection<SqlReader>(nameof(SqlReaders)); } }
        #endregion
        /// <summary>
        /// Registers the same inheritance, deferred deletion, type id and members with the model
        /// builder, and also turns on optimistic locking, auditing and notification.
        /// </summary>
        public static void RegisterEntity(ModelBuilder modelBuilder)
        {
            EntityBuilder<SqlDataSource> sqlDataSourceEntityBuilder = modelBuilder.Entity<SqlDataSource>()
                .Parent(modelBuilder.Entity<DataSource>())
                .MapInheritance(MapInheritanceType.ParentTable)
                .DeferredDeletion(true)
                .OptimisticLocking(true)
                .IsAuditable(true)
                .IsNotifiable(true)
                .TypeId(new Guid("748de7a3-2745-4d37-aad1-404c5896f0fa"));

            // The builder creates instances through the Session constructor, so
            // AfterConstructionInternal and its default timeout still apply.
            sqlDataSourceEntityBuilder.Constructor(x => new SqlDataSource(x.Session));

            // Getters and setters delegate to the public properties, so trimming and change
            // notification also run for values set through the model.
            sqlDataSourceEntityBuilder.Property<string>(ConnectionStringPropertyName)
                .MemberType(ElrivioMemberType.RegularProperty)
                .Getter(x => x.ConnectionString)
                .Setter((obj, value) => obj.ConnectionString = value)
                .Size(ConnectionStringPropertySize)
                .IsAuditable(true)
                .IsNotifiable(true);

            sqlDataSourceEntityBuilder.Property<double>(ConnectionTimeoutPropertyName)
                .MemberType(ElrivioMemberType.RegularProperty)
                .Getter(x => x.ConnectionTimeout)
                .Setter((obj, value) => obj.ConnectionTimeout = value)
                .IsAuditable(true)
                .IsNotifiable(true);

            sqlDataSourceEntityBuilder.Property<bool>(UseCurrentApplicationConnectionPropertyName)
                .MemberType(ElrivioMemberType.RegularProperty)
                .Getter(x => x.UseCurrentApplicationConnection)
                .Setter((obj, value) => obj.UseCurrentApplicationConnection = value)
                .IsAuditable(true)
                .IsNotifiable(true);

            sqlDataSourceEntityBuilder.Property<DatabaseEngine>(DatabaseEnginePropertyName)
                .MemberType(ElrivioMemberType.RegularProperty)
                .Getter(x => x.DatabaseEngine)
                .Setter((obj, value) => obj.DatabaseEngine = value)
                .IsAuditable(true)
                .IsNotifiable(true);

            // The collection is registered with a getter only, because XPO fills the association
            // rather than callers assigning it.
            sqlDataSourceEntityBuilder.Property<XPCollection<SqlReader>>(SqlReadersPropertyName)
                .Association("SqlReaders-SqlDataSource", AssociationType.Collection)
                .Getter(x => x.SqlReaders);
        }
    }
}
