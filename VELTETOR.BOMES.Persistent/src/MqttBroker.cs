/*
 * Stores an MQTT broker connection as a persistent data source: host, port, credentials and
 * connection type, plus the listeners and publishers associated with it. Host and port can hold
 * placeholder values, the HOST_VARIABLE string or port 0. GetHost and GetPort replace these at
 * read time with the broker settings from the task server configuration of the object's session.
 * ToDeviceParameters gathers the resolved values into the parameter object that
 * ToDataSourceParamters hands to the base class. JSON export masks credentials, JSON import
 * restores only host and port, and RegisterEntity repeats the persistence metadata in the model
 * builder.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using VELTETOR.BOMES.Persistent.Connectors;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Persistent;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;





#pragma warning disable XPO1000
namespace VELTETOR.BOMES.Persistent
{
    [MapInheritance(MapInheritanceType.ParentTable)]
    [DeferredDeletion(true)]
    [RuleCombinationOfPropertiesIsUnique("VR_MqttBroker_Unique_data_source", DefaultContexts.Save, nameof(Host) + ", " + nameof(Port))]
    [ModelDefault("IsVisibleInDashboards"     , "True")]
    public sealed class MqttBroker
        : DataSource, IBomesCodeIdentifiedObject
    {
        /// <summary>
        /// Stored in Host to mean that the real host comes from the task server configuration;
        /// GetHost compares against this exact string.
        /// </summary>
        public const string HOST_VARIABLE = "$__bomesMqttBrokerHost";
        /// <summary>
        /// A stored Port of 0 is the matching placeholder for the configured port; the range rule
        /// allows 0, so a broker can be saved with it.
        /// </summary>
        public const uint PORT_VARIABLE = 0;


        public override JsonObject ToJsonObject()
        {
            var json = base.ToJsonObject();

            json[HostPropertyName] = this.Host;
            json[PortPropertyName] = this.Port;

            // A non-blank credential becomes a fixed marker and a null or whitespace one becomes
            // an empty string, so the output only shows whether a value was set.
            json[PasswordPropertyName] = string.IsNullOrWhiteSpace(this.Password) ? "" : "***removed***";
            json[UsernamePropertyName] = string.IsNullOrWhiteSpace(this.Username) ? "" : "***removed***";


            return json;
        }

        public override void LoadFromJsonNode(JsonNode jsonNode)
        {
            base.LoadFromJsonNode(jsonNode);

            // Username, Password and MqttConnectionType keep their current values here. A missing
            // Port yields 0, which GetPort treats as the placeholder, so an imported broker
            // without a port uses the configured one.
            this.Host = jsonNode[HostPropertyName]?.GetValue<string>();
            this.Port = jsonNode[PortPropertyName]?.GetValue<int>() ?? 0;
        }


        public const int    PortDefaultValue                = 1883;

        public const string HostPropertyName = "Host";
        public const int HostPropertySize = 255;
        

        private string host = string.Empty;
        [RuleRequiredField("VR_MqttBroker_Host_RequiredField", DefaultContexts.Save)]
        [NonCloneable]
        [Size(HostPropertySize)]
        public string Host {
            get { return this.host; }
            set { SetPropertyValue(HostPropertyName, ref this.host, value.TrimToEmptyString()); }
        }

        /// <summary>
        /// Returns the stored host unless it equals HOST_VARIABLE, in which case MqttBrokerHost
        /// from the session's task server configuration is used. A blank configured host throws
        /// InvalidOperationException, so ToDeviceParameters fails rather than producing parameters
        /// with an empty host.
        /// </summary>
        public string GetHost() {
            if(this.Host == HOST_VARIABLE) {
                string host = ApplicationSetup.GetTaskServerConfiguration(this.ElrivioSession).MqttBrokerHost;
                if (string.IsNullOrWhiteSpace(host)) {
                    throw new InvalidOperationException();
                }

                return host;
            }
            return this.Host;
        }

        private MqttConnectionType mqttConnectionType;
        public const string MqttConnectionTypePropertyName = "MqttConnectionType";
        [ImmediatePostData]
        public MqttConnectionType MqttConnectionType
        {
            get => mqttConnectionType;
            set => SetPropertyValue(MqttConnectionTypePropertyName, ref mqttConnectionType, value);
        }

        public const string PasswordPropertyName  = "Password";
        public const int PasswordPropertySize = 255;
        private string password = string.Empty;
        [Size(PasswordPropertySize)]
        public string Password {
            get { return this.password; }
            set { SetPropertyValue(PasswordPropertyName, ref this.password, value.TrimToEmptyString()); }
        }

        public const string PortPropertyName = "Port";
        private int port;
        /// <summary>
        /// Together with MinValue this keeps Port non-negative, with 0 reserved as the placeholder.
        /// </summary>
        [RuleRange   ("VR_MqttBroker_Port_Range", DefaultContexts.Save, 0, int.MaxValue)]
        [ModelDefault("MinValue"                , "0")]
        [ModelDefault("DisplayFormat"           , "#,0.##")]
        [ModelDefault("EditMask"                , "")]
        public int Port
        {
            get { return port; }
            set { SetPropertyValue(PortPropertyName, ref port, value); }
        }

        public int GetPort() {
            // Casting to uint turns negative ports into large numbers, so only a stored 0 matches.
            // For example, Port 1883 is returned as stored, while Port 0 returns the configured
            // MqttBrokerPort. Unlike GetHost, the configured value is not checked.
            if((uint)this.Port == PORT_VARIABLE) {
                return ApplicationSetup.GetTaskServerConfiguration(this.ElrivioSession).MqttBrokerPort;                
            }
            return this.Port;
        }

        public const string UsernamePropertyName = "Username";
        public const int UsernamePropertySize = 255;
        private string username = string.Empty;
        [Size(UsernamePropertySize)]
        public string Username
        {
            get { return this.username; }
            set { SetPropertyValue(UsernamePropertyName, ref this.username, value.TrimToEmptyString()); }
        }

        public const string MqttListenersPropertyName = "MqttListeners";
        [Association("MqttListeners-MqttBroker")]
        public XPCollection<MqttListener> MqttListeners
        {
            get => GetCollection<MqttListener>(MqttListenersPropertyName);
        }

        public const string MqttPublishersPropertyName = "MqttPublishers";
        [Association("MqttPublishers-MqttBroker")]
        public XPCollection<MqttPublisher> MqttPublishers
        {
            get => GetCollection<MqttPublisher>(MqttPublishersPropertyName);
        }
        /// <summary>
        /// Names the five properties whose changes the base class treats as relevant for
        /// monitoring; the listener and publisher collections are not among them.
        /// </summary>
        protected override IEnumerable<string> GetMonitoringServiceRelevantProperties() {
            yield return HostPropertyName;
            yield return PortPropertyName;
            yield return UsernamePropertyName;
            yield return PasswordPropertyName;
            yield return MqttConnectionTypePropertyName;
        }

        /// <summary>
        /// Placeholders are resolved through GetHost and GetPort on each call, so the result
        /// follows the current task server configuration; username and password are passed as
        /// stored.
        /// </summary>
        public MQTTBrokerParameters ToDeviceParameters()
        {
            return new MQTTBrokerParameters(
                this.Id,
                this.GetHost(),
                this.Username,
                this.Password,
                this.GetPort(),
                this.MqttConnectionType
            );
        }

        /// <summary>
        /// Fulfils the base class contract by returning the MQTT-specific parameters built above.
        /// </summary>
        public override DataSourceParameters ToDataSourceParamters() => this.ToDeviceParameters();


        public MqttBroker(Session session) : base(session) { }

        protected override void AfterConstructionInternal()
        {
            base.AfterConstructionInternal();
            // New brokers start on 1883 instead of 0, so they use their own port rather than the
            // configured one until Port is set to 0.
            this.Port = PortDefaultValue;
        }
        protected override void OnLoading() {
            base.OnLoading();
        }

        protected override void OnLoaded() {
            base.OnLoaded();
        }

        protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue) {
            base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
        }

        protected override void OnSavingInternal() {
            base.OnSavingInternal();
        }

        protected override void OnSavedInternal() {
            base.OnSavedInternal();
        }

        protected override void OnDeletingInternal() {
            base.OnDeletingInternal();
        }

        protected override void OnDeletedInternal() {
            base.OnDeletedInternal();
        }
        public override void InitializePersistentPropertyCalculations(CalculatedProperty property) {
            base.InitializePersistentPropertyCalculations(property);
        }
        protected override void CheckModel() {
            base.CheckModel();
        }

        public static void RegisterEntity(Enterprise.Xpo.Model.Core.ModelBuilder modelBuilder) {

            // Declares the same inheritance and deferred deletion settings as the class
            // attributes, adds optimistic locking, auditing and notification, and gives the entity
            // a fixed TypeId.
            Enterprise.Xpo.Model.Core.EntityBuilder<MqttBroker> entity = modelBuilder.Entity<MqttBroker>().Parent(modelBuilder.Entity<DataSource>()).MapInheritance(MapInheritanceType.ParentTable).DeferredDeletion(true).OptimisticLocking(true).IsAuditable(true).IsNotifiable(true).TypeId(new Guid("9b587596-94c6-42e8-8d6f-165681aa7380"));
            entity.Constructor(x => new MqttBroker(x.Session));
            // Host is the only property registered as non-cloneable, matching the NonCloneable
            // attribute on the property.
            entity.Property<string>(HostPropertyName).MemberType(Enterprise.Xpo.Model.ElrivioMemberType.PersistentProperty).Getter(x => x.Host).Setter((obj, value) => obj.Host = value).Size(HostPropertySize).NonCloneable(true).IsAuditable(true).IsNotifiable(true);
            entity.Property<string>(PasswordPropertyName).MemberType(Enterprise.Xpo.Model.ElrivioMemberType.PersistentProperty).Getter(x => x.Password).Setter((obj, value) => obj.Password = value).Size(PasswordPropertySize).IsAuditable(true).IsNotifiable(true);
            entity.Property<int>(PortPropertyName).MemberType(Enterprise.Xpo.Model.ElrivioMemberType.PersistentProperty).Getter(x => x.Port).Setter((obj, value) => obj.Port = value).IsAuditable(true).IsNotifiable(true);
            entity.Property<string>(UsernamePropertyName).MemberType(Enterprise.Xpo.Model.ElrivioMemberType.PersistentProperty).Getter(x => x.Username).Setter((obj, value) => obj.Username = value).Size(UsernamePropertySize).IsAuditable(true).IsNotifiable(true);
            entity.Property<MqttConnectionType>(MqttConnectionTypePropertyName).MemberType(Enterprise.Xpo.Model.ElrivioMemberType.PersistentProperty).Getter(x => x.MqttConnectionType).Setter((obj, value) => obj.MqttConnectionType = value).IsAuditable(true).IsNotifiable(true);
            // The collections are registered with a getter only; their contents change through the
            // association with the listener and publisher objects.
            entity.Property<XPCollection<MqttListener>>(MqttListenersPropertyName).Association("MqttListeners-MqttBroker", Enterprise.Xpo.Model.Core.AssociationType.List).Getter(x => x.MqttListeners);
            entity.Property<XPCollection<MqttPublisher>>(MqttPublishersPropertyName).Association("MqttPublishers-MqttBroker", Enterprise.Xpo.Model.Core.AssociationType.List).Getter(x => x.MqttPublishers);

        }
    }
}
