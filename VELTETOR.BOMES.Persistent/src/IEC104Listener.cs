/*
 * Binds a persisted processing node to an IEC104 device and an IO address, and turns incoming
 * readings into values pushed to its outputs. SubscribeAsync and UnsubscribeAsync get a connector
 * from the IEC104 connector repository, keyed by the device parameters, and register or remove
 * this node's Id there. For each reading, CanBeExecuted filters by IO address and by MinPeriod
 * against LastTimestamp. ExecuteAsync moves LastTimestamp forward, so the two share that
 * throttling state. The rest maps the node to JSON, checks board rules and registers the entity's
 * persistent members with the model builder.
 */
using System.ComponentModel;
using System.Text.Json.Nodes;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using Microsoft.Extensions.Logging;
using VELTETOR.BOMES.Persistent.Connectors;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.BOMES.Persistent.FactoryData.Interactions;
using VELTETOR.BOMES.Persistent.Localization;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Utils;
using VELTETOR.Utils.Converters;
using static VELTETOR.BOMES.Persistent.FactoryData.ProcessingNodeSetup;

namespace VELTETOR.BOMES.Persistent
{
    /// <summary>
    /// Listener in case of IEC104 server.
    /// </summary>
    /// <seealso cref="BOMES.Persistent.ProcessingNode" />
    /// <seealso cref="BOMES.Persistent.Connectors.IListener" />
    /// <seealso cref="BOMES.Persistent.FactoryData.IProcessingNodeRuleSet" />
    [ModelDefault(name: "IsVisibleInDashboards", value: "True")]
    [MapInheritance(MapInheritanceType.ParentTable)][DeferredDeletion(true)]
    public sealed class IEC104Listener : ProcessingNode, IListener, IProcessingNodeRuleSet, IDataSourceProvider {
        /// <summary>
        /// These backing fields are set only through SetPropertyValue with the matching name
        /// constant, and RegisterEntity uses the same constants, so a renamed property must keep
        /// its constant in step.
        /// </summary>
        private uint ioAddress;
        public const string IoAddressPropertyName = "IoAddress";
        private double? minPeriod;
        public const string MinPeriodPropertyName = "MinPeriod";
        private IEC104Device iEC104Device;
        public const string IEC104DevicePropertyName = "IEC104Device";

        /// <summary>
        /// The device is written by its Code, not its Id, and LoadFromJsonNode resolves it again by
        /// that code, so the export can move between databases.
        /// </summary>
        public override JsonObject ToJsonObject() {
            var res = base.ToJsonObject();
            res[nameof(IoAddress)] = IoAddress;
            res[nameof(MinPeriod)] = MinPeriod;
            res[nameof(IEC104Device)] = IEC104Device?.Code;
            return res;
        }
        public override void LoadFromJsonNode(JsonNode jsonNode) {
            base.LoadFromJsonNode(jsonNode);
            // A missing IoAddress becomes 0, while a missing MinPeriod stays null, which turns
            // throttling off in CanBeExecuted.
            IoAddress = jsonNode[nameof(IoAddress)]?.GetValue<uint>() ?? 0;
            MinPeriod = jsonNode[nameof(MinPeriod)]?.GetValue<double?>();
            IEC104Device = JsonExportHelper.FindDataSourceByCode<IEC104Device>(ElrivioSession, jsonNode, nameof(IEC104Device));
        }

        /// <summary>
        /// Adds one broken rule when the device is null or deleted; the message uses the translated
        /// display name of the IEC104Device member.
        /// </summary>
        public override HashSet<BrokenBoardRule> GetBrokenBoardRules() {
            HashSet<BrokenBoardRule> result = base.GetBrokenBoardRules();

            if (IEC104Device.IsNullOrDeleted()) result.Add(new BrokenBoardRule(this, string.Format(LocalizationResource.Common_MemberIsMissing, XpoCache.FindTranslation(TypeInfo.Type, nameof(IEC104Device)))));

            return result;
        }

        /// <summary>
        /// Exceptions are caught and sent to the monitoring logger, not rethrown, so a failing push
        /// never reaches the caller. A cancelled push also lands in the catch block.
        /// </summary>
        public async Task ExecuteAsync(DateTime timestamp, double value, bool isError, string flags, CancellationToken cancellationToken = default) {
            IBoardDiagnostics diagnostics = CreateDiagnostics(ProcessingNodeEventType.Execute);
            IMonitoringLogger monitoringLogger = CreateMonitoringLogger(ProcessingNodeEventType.Execute);

            try {
                diagnostics.LogBegin(); //start logging

                var s = new SignalValue(timestamp, value);

                // Readings marked as errors only go to the diagnostics: they neither move
                // LastTimestamp nor reach the outputs.
                if (isError) {
                    diagnostics.WriteWarning($"Invalid value (only written to the diagnostics):", true);
                    diagnostics.WriteWarning($" - Value: {s}", true);
                    diagnostics.WriteWarning($" - Flags: {flags}", true);
                }
                else {
                    // LastTimestamp only moves forward. If it is 10:00:05 and a reading stamped
                    // 10:00:02 arrives, it stays at 10:00:05, but the older value is still pushed.
                    if (LastTimestamp == null || LastTimestamp.Value < timestamp)
                        LastTimestamp = timestamp;

                    diagnostics.WriteInfo($" - Value: {s}", true);
                    await NodeRunner.PushValuesToAllOutputsAsync(s, diagnostics, cancellationToken);
                }

                diagnostics.LogEnd(); //end
            }
            catch(Exception ex) {
                diagnostics.LogEnd(ex); //end logging
                await monitoringLogger.LogAsync(MonitoringLogType.Error, Id, ex.ToFullString()).ConfigureAwait(false);
            }

            // save diagnostics in async mode
            if (diagnostics.IsDiagnosticEnabled) await diagnostics.SaveChangesToDataStoreAsync(cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Reports failure with a false result instead of an exception. LogEnd is called only on
        /// the failure path, and the diagnostics are saved in both cases.
        /// </summary>
        public async Task<bool> SubscribeAsync() {
            var diagnostics = CreateDiagnostics(ProcessingNodeEventType.Listener);
            bool result = true;

            try {
                // A null or deleted device throws here, and the catch below turns this into a
                // logged warning and a false result.
                if(IEC104Device == null || IEC104Device.IsDeleted)
                    throw new InvalidOperationException(string.Format(LocalizationResource.Common_DeviceIsEmptyOrDeleted, nameof(IEC104Device)));
                if(diagnostics.IsDiagnosticEnabled)
                    diagnostics.WriteInfo($"Subscribing listener [{Title}] to device [{IEC104Device.Name}].", true);

                // The connector is looked up by the device's parameters, so listeners on devices
                // with equal parameters get the same connector, if the repository shares them.
                var connector = ConnectorRepository.GetIEC104ConnectorRepository()
                    .GetConnector(IEC104Device.ToDeviceParameters());
                var availabilityManager = NodeRunner.GetAvailabilityManager(true);
                await connector.SubscribeAsync(Id, diagnostics, availabilityManager);
            }
            catch(Exception ex) {
                string msg = string.Format(LocalizationResource.IEC104Listener_ErrorWhileSubscribing, IEC104Device?.Code);
                this.GetLogger().LogWarning(LogSections.IEC104, ex, msg);
                diagnostics.LogEnd(ex);
                result = false;
            }

            // Unlike ExecuteAsync, this saves the diagnostics without checking
            // IsDiagnosticEnabled.
            if(diagnostics != null) await diagnostics.SaveChangesToDataStoreAsync().ConfigureAwait(false);
            return result;
        }

        /// <summary>
        /// Mirrors SubscribeAsync, but it only rejects a null device. A deleted device can
        /// therefore still be unsubscribed, and the catch does not call LogEnd.
        /// </summary>
        public async Task<bool> UnsubscribeAsync() {
            var diagnostics = CreateDiagnostics(ProcessingNodeEventType.Listener);
            bool result = true;

            try {
                if(IEC104Device == null)
                    throw new InvalidOperationException(string.Format(LocalizationResource.Common_DeviceIsEmptyOrDeleted, nameof(IEC104Device)));
                if(diagnostics.IsDiagnosticEnabled)
                    diagnostics.WriteInfo($"Unsubscribing listener [{Title}] from device [{IEC104Device.Name}].", true);
                var connector = ConnectorRepository.GetIEC104ConnectorRepository().GetConnector(IEC104Device.ToDeviceParameters());
                await connector.UnsubscribeAsync(Id);
            }
            catch(Exception ex) {
                // The warning names the listener by Title and the device by Name, whereas the
                // subscribe warning uses the device Code.
                string msg = string.Format(LocalizationResource.IEC104Listener_ErrorWhileUnsubscribing, Title, IEC104Device?.Name);
                this.GetLogger().LogWarning(LogSections.IEC104, ex, msg);
                result = false;
            }
            if(diagnostics != null) await diagnostics.SaveChangesToDataStoreAsync().ConfigureAwait(false);
            return result;
        }

        /// <summary>
        /// Last timestamp, which was processed (writen to monitoring).
        /// </summary>
        /// <value>The last timestamp.</value>
        [NonPersistent][Browsable(false)]
        DateTime? LastTimestamp { get; set; }

        /// <summary>
        /// Called in IEC104Connector.HandleChangesForConnectionAsync. If all conditions are met, IEC104Listener is processed.
        /// </summary>
        /// <param name="timestamp">The timestamp.</param>
        /// <param name="ioAddress">The IO address.</param>
        /// <returns><c>true</c> if the conditions are met, <c>false</c>false.</returns>
        public bool CanBeExecuted(DateTime timestamp, uint ioAddress) {
            //can be executed if IO address is the same and
            if(this.IoAddress != ioAddress) return false;
            //min period is undefined or
            TimeSpan? minPeriodValue = MinPeriodAsTimeSpan();
            // Accepts when no reading has been processed yet, when the reading is older than
            // LastTimestamp (out-of-order data is not throttled), or when MinPeriod is unset.
            if(LastTimestamp == null || timestamp < LastTimestamp.Value || minPeriodValue == null) return true;
            TimeSpan minPeriod = minPeriodValue.Value;
            // A negative MinPeriod acts like its absolute value, so -0.25 h throttles the same as
            // 0.25 h.
            if(minPeriod < TimeSpan.Zero) minPeriod = minPeriod.Negate();
            //LastTimestamp is older than the specified MinPeriod
            return timestamp.Subtract(LastTimestamp.Value) > minPeriod;
        }

        #region IDataSourcesProvider
        /// <summary>
        /// The device serves as the data source, so it may be null when no device is assigned.
        /// </summary>
        DataSource IDataSourceProvider.DataSource => IEC104Device;
        #endregion


        #region IProcessingNodeRuleSet

        /// <summary>
        /// The push and pull rules come from shared IEC104ListenerDetail values, so they stay in
        /// line with that class.
        /// </summary>
        bool IProcessingNodeRuleSet.CanPullFromSourceNode => IEC104ListenerDetail.CanPullFromSourceNode;

        bool IProcessingNodeRuleSet.CanSourcePushToThisNode => IEC104ListenerDetail.CanSourcePushToThisNode;

        bool IProcessingNodeRuleSet.CanTargetPullFromThisNode => IEC104ListenerDetail.CanTargetPullFromThisNode;

        bool IProcessingNodeRuleSet.CanPushToTargetNode => IEC104ListenerDetail.CanPushToTargetNode;

        // The following is technically not possible - In PushToListeners we push all updated values in a bulk, not individually
        bool IProcessingNodeRuleSet.IsPullableInputRequired => false;
        /// <summary>
        /// The node takes no inputs, since data enters only through the connector, and it needs
        /// between 1 and 10 outputs.
        /// </summary>
        byte IProcessingNodeRuleSet.MinInputCount => 0;
        byte IProcessingNodeRuleSet.MaxInputCount => 0;
        byte IProcessingNodeRuleSet.MinOutputCount => 1;
        byte IProcessingNodeRuleSet.MaxOutputCount => 10;

        #endregion

        /// <summary>
        /// Persisted as an unsigned number, and CanBeExecuted compares it for exact equality with
        /// the address the caller passes in.
        /// </summary>
        [ModelDefault("DisplayFormat", "#,0.##")]
        [ModelDefault("EditMask", "")]
        public uint IoAddress {
            get => ioAddress;
            set => SetPropertyValue(IoAddressPropertyName, ref ioAddress, value);
        }

        /// <summary>
        /// Stored as a number of hours; the editor options shown here set its units and bounds in
        /// the UI.
        /// </summary>
        [EditorAlias("ELRIVIO DoubleAsJiraTimeSpanPropertyEditor")]
        [TimeSpanEditorOptions(24, TimeSpanUnit.Hours, "10000000d", "0h", "d|h|m|s|ms", "0h", false)]
        public double? MinPeriod {
            get => minPeriod;
            set => SetPropertyValue(MinPeriodPropertyName, ref minPeriod, value);
        }

        /// <summary>
        /// Reads the value as hours, so 1.5 gives 1 h 30 min and null gives null.
        /// </summary>
        public TimeSpan? MinPeriodAsTimeSpan() => MinPeriod.HasValue ? TimeSpan.FromHours(MinPeriod.Value) : null;

        public void SetMinPeriod(TimeSpan? value) {
            // Reverses MinPeriodAsTimeSpan: 90 minutes is stored as 1.5, and null clears the
            // throttle.
            MinPeriod = value?.TotalHours;
        }

        /// <summary>
        /// ImmediatePostData sends the change to the server at once; the association makes this the
        /// many side of the device's listener collection.
        /// </summary>
        [ImmediatePostData]
        [Association("IEC104Listener-IEC104Device")]
        public IEC104Device IEC104Device {
            get => iEC104Device;
            set => SetPropertyValue(IEC104DevicePropertyName, ref iEC104Device, value);
        }

        [Browsable(false)][NonCloneable]
        [PersistentAlias($"{nameof(IEC104Device)}.Id")]
        [RefId]
        public int? IEC104DeviceRefId {
            // Exposes the device key. The setter does nothing while the object loads, clears the
            // device on null and throws if no device has that key.
            get => IEC104Device?.Id;
            set {
                if(IsLoading) return;
                if(value == null) IEC104Device = null;
                else IEC104Device = ElrivioSession.GetObjectByKey<IEC104Device>(value.Value) ?? throw new InvalidOperationException($"The record of type '{nameof(IEC104Device)}' with the key '{value}' was not found!");
            }
        }

        public IEC104Listener(Session session) : base(session) { }
        /// <summary>
        /// These lifecycle overrides only forward to the base class and add nothing of their own.
        /// </summary>
        protected override void AfterConstructionInternal() {
            base.AfterConstructionInternal();
        }
        protected override void OnLoading() {
            base.OnLoading();
        }
        protected override void OnLoaded() {
            base.OnLoaded();
        }
        /// <summary>
        /// The base handling runs first, then the check specific to this class.
        /// </summary>
        protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string? propertyName, object? oldValue, object? newValue) {
            base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
            OnChangedCore(memberInfo, propertyName, oldValue, newValue);
        }
        private void OnChangedCore(ElrivioMemberInfo memberInfo, string? propertyName, object? oldValue, object? newValue) {
            // Only changes to IoAddress or MinPeriod register board versioning. Changing the
            // device does not go through this check.
            if(propertyName == IoAddressPropertyName || propertyName == MinPeriodPropertyName)
                FactoryDataExtension.TryRegisterMonitoringBoardVersioning(this);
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

        /// <summary>
        /// Mirrors the attribute mapping (ParentTable inheritance, deferred deletion) in the model
        /// builder and adds optimistic locking, auditing and notification. Each property's getter
        /// and setter go through the public properties, so SetPropertyValue change tracking still
        /// applies.
        /// </summary>
        public static void RegisterEntity(ModelBuilder modelBuilder) {
            EntityBuilder<IEC104Listener> entity = modelBuilder.Entity<IEC104Listener>()
                .Parent(modelBuilder.Entity<ProcessingNode>())
                .MapInheritance(MapInheritanceType.ParentTable)
                .DeferredDeletion(true)
                .OptimisticLocking(true)
                .IsAuditable(true)
                .IsNotifiable(true)
                .TypeId(new Guid("24fcde0c-118c-474e-b140-3995a7774cdd"));
            // The factory builds the node from the session that the IElrivioSession wraps, using
            // the same constructor as direct creation.
            entity.Constructor((IElrivioSession x) => new IEC104Listener(x.Session));
            entity.Property<uint>(IoAddressPropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.IoAddress)
                .Setter((obj, value) => obj.IoAddress = value)
                .IsAuditable(true)
                .IsNotifiable(true);
            entity.Property<double?>(MinPeriodPropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.MinPeriod)
                .Setter((obj, value) => obj.MinPeriod = value)
                .IsAuditable(true)
                .IsNotifiable(true);
            // Declared many-to-one under the same association name as the attribute on the
            // IEC104Device property, so the two mappings must keep that name identical.
            entity.Property<IEC104Device>(IEC104DevicePropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Association("IEC104Listener-IEC104Device", AssociationType.ManyToOne)
                .Getter(x => x.IEC104Device)
                .Setter((obj, value) => obj.IEC104Device = value)
                .IsAuditable(true)
                .IsNotifiable(true);
        }
    }
}
