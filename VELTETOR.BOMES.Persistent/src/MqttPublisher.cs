/*
 * Persists a processing node that publishes incoming signal values to the MQTT broker it
 * references. PushCoreAsync checks for a broker, builds a SleepHandler from SleepDuration on the
 * first push, and asks it whether this push may run. If it may, Basic mode gets a connector for
 * the broker and publishes one templated message to Topic for each signal whose value passes the
 * From/To filter. The class also exports and imports its settings as JSON and reports broken board
 * rules. It declares graph limits of at most one input and no outputs, and changes to its
 * publishing settings trigger board versioning registration.
 */
namespace VELTETOR.BOMES.Persistent
{
    // Keeps the MqttPublisherMode editor disabled and hidden in views, so the mode is set in code,
    // for example to Basic at construction, rather than by the user.
    [VELTETOR.Enterprise.BusinessModelling.Attributes.AppearanceRuleAttribute("MqttPublisher_HiddenScripting", Enabled = DevExpress.Utils.DefaultBoolean.False, Visibility = DevExpress.ExpressApp.Editors.ViewItemVisibility.Hide, TargetItems = "MqttPublisherMode")]
    [VELTETOR.Enterprise.BusinessModelling.Attributes.AppearanceRuleAttribute("CA: Hide CustomScript when ComputationMode is StoredFunction", DevExpress.ExpressApp.ConditionalAppearance.AppearanceItemType.ViewItem, Criteria = "ComputationMode!=0", Context = "Any", Visibility = DevExpress.ExpressApp.Editors.ViewItemVisibility.Hide, TargetItems = "CustomScript")]
    [VELTETOR.Enterprise.BusinessModelling.Attributes.AppearanceRuleAttribute("CA: Hide in Advanced mode", DevExpress.ExpressApp.ConditionalAppearance.AppearanceItemType.ViewItem, Criteria = "MqttPublisherMode!=0", Context = "Any", Visibility = DevExpress.ExpressApp.Editors.ViewItemVisibility.Hide, TargetItems = "From, To, MessageTemplate")]
    [VELTETOR.Enterprise.BusinessModelling.Attributes.AppearanceRuleAttribute("CA: Hide in Basic mode", DevExpress.ExpressApp.ConditionalAppearance.AppearanceItemType.ViewItem, Criteria = "MqttPublisherMode=0", Context = "Any", Visibility = DevExpress.ExpressApp.Editors.ViewItemVisibility.Hide, TargetItems = "CustomScript, StoredFunction.Script, StoredFunction, ComputationMode")]
    [VELTETOR.Enterprise.BusinessModelling.Attributes.AppearanceRuleAttribute("CA: Hide StoredFunction.Script and StoredFunction when ComputationMode is CustomScript", DevExpress.ExpressApp.ConditionalAppearance.AppearanceItemType.ViewItem, Criteria = "ComputationMode=0", Context = "Any", Visibility = DevExpress.ExpressApp.Editors.ViewItemVisibility.Hide, TargetItems = "StoredFunction.Script, StoredFunction")]
    [DevExpress.ExpressApp.Model.ModelDefault("IsVisibleInDashboards", "True")]
    [DevExpress.Xpo.MapInheritance(DevExpress.Xpo.MapInheritanceType.OwnTable)]
    [DevExpress.Xpo.DeferredDeletion(true)]
    public sealed class MqttPublisher : ProcessingNode, VELTETOR.BOMES.Persistent.FactoryData.IProcessingNodeRuleSet, VELTETOR.BOMES.Persistent.FactoryData.IMqttBrokerDependent, VELTETOR.BOMES.Persistent.FactoryData.IDataSourceProvider
    {
        #region Fields

        // Lower bound of the value filter, passed with To to PublisherHelper.CanApply for each
        // signal; null is a valid stored value.
        private System.Nullable<double> from;
        public const string FromPropertyName = "From";

        public const string MessageTemplatePropertyName = "MessageTemplate";
        // The single size limit shared by the [Size] attribute and RegisterEntity, so both read
        // the same number.
        public const int MessageTemplatePropertySize = 10000;
        private string messageTemplate = string.Empty;

        private MqttPublisherMode mqttPublisherMode;
        public const string MqttPublisherModePropertyName = "MqttPublisherMode";

        // Pause length stored as a number of hours, for example 1.5 means one hour thirty minutes;
        // SleepDurationAsTimeSpan turns it into a TimeSpan.
        private System.Nullable<double> sleepDuration;
        public const string SleepDurationPropertyName = "SleepDuration";

        private System.Nullable<double> to;
        public const string ToPropertyName = "To";

        public const string TopicPropertyName = "Topic";
        public const int TopicPropertySize = 255;
        private string topic = string.Empty;

        #endregion

        #region Properties

        // Not persisted or registered. It is built on the first push and then reused, so a later
        // change to SleepDuration does not reach an existing handler.
        private VELTETOR.BOMES.Persistent.FactoryData.SleepHandler SleepHandler { get; set; }

        #endregion

        #region Methods

        // The broker is checked first, so a push with no broker throws before any handler is
        // created. Nothing is published unless the handler allows the context start date. When it
        // declines, even an unsupported mode passes silently.
        protected override async System.Threading.Tasks.Task PushCoreAsync(VELTETOR.BOMES.Persistent.FactoryData.PushContext context, System.Threading.CancellationToken cancellationToken = default)
        {
            if (this.MqttBroker is null)
            {
                throw new System.InvalidOperationException("MqttBroker is not defined.");
            }
            if (this.SleepHandler is null)
            {
                // SleepDurationAsTimeSpan returns null when no duration is set, and that null is
                // passed to the handler as it stands.
                this.SleepHandler = new VELTETOR.BOMES.Persistent.FactoryData.SleepHandler(this.SleepDurationAsTimeSpan());
            }
            if (this.SleepHandler.CanBeExecuted(context.StartDate, context.Diagnostics))
            {
                switch (this.MqttPublisherMode)
                {
                    case VELTETOR.BOMES.Persistent.MqttPublisherMode.Basic:
                        await this.ExecuteBasicProcessing(context, cancellationToken);
                        break;
                    // Every mode except Basic ends here, so such a node throws
                    // NotSupportedException on each push that the handler allows.
                    default:
                        throw new System.NotSupportedException($"Not supported {MqttPublisherModePropertyName} {this.MqttPublisherMode}");
                }
            }
        }

        // Hands the node, a broker connector and the diagnostics to the monitoring board's script
        // executor, which runs the publisher script in place of the template path.
        private async System.Threading.Tasks.Task ExecuteAdvancedProcessing(VELTETOR.BOMES.Persistent.FactoryData.PushContext context, System.Threading.CancellationToken cancellationToken = default)
        {
            // Connectors come from the shared MQTT repository keyed by the broker's device
            // parameters, the same lookup the Basic path uses.
            var connector = VELTETOR.BOMES.Persistent.Connectors.ConnectorRepository.GetMQTTConnectorRepository().GetConnector(this.MqttBroker.ToDeviceParameters());
            var scriptParameter = new VELTETOR.BOMES.Persistent.FactoryData.Scripting.MqttPublisherScriptParameter(this, connector, context.Diagnostics);
            await this.MonitoringBoard.ScriptExecutorInRunner.ExecuteMqttPublisherScriptAsync(scriptParameter, cancellationToken);
        }

        private async System.Threading.Tasks.Task ExecuteBasicProcessing(VELTETOR.BOMES.Persistent.FactoryData.PushContext context, System.Threading.CancellationToken cancellationToken = default)
        {
            // Only the first 50 characters of each message go into the diagnostic log, through
            // StringUtils.Truncate; the published message is not shortened.
            const int DefaultMessagePreviewSize = 50;

            var connector = VELTETOR.BOMES.Persistent.Connectors.ConnectorRepository.GetMQTTConnectorRepository().GetConnector(this.MqttBroker.ToDeviceParameters());
            // Broker host and port are logged once per push, before the signal loop.
            if (context.Diagnostics.IsDiagnosticEnabled)
            {
                context.Diagnostics.WriteInfo("MqttBroker.Host: " + this.MqttBroker.Host, true);
                context.Diagnostics.WriteInfo($"MqttBroker.Port: {this.MqttBroker.Port}", true);
            }
            // With an empty request the loop does nothing: a connector is still fetched, but no
            // message is sent.
            foreach (var signal in context.Request.Values.Values)
            {
                // Signals whose value fails the From/To check are skipped without any log entry.
                if (VELTETOR.BOMES.Persistent.FactoryData.PublisherHelper.CanApply(signal.Value, this.From, this.To))
                {
                    var messageArguments = VELTETOR.BOMES.Persistent.FactoryData.PublisherHelper.GetMessageArguments(this, signal);
                    var message = VELTETOR.BOMES.Persistent.FactoryData.PublisherHelper.GetMessage(this.MessageTemplate, messageArguments, true);
                    // Publishes are awaited one at a time, in the order the request yields them.
                    // If one throws, the loop stops and the messages sent before it stay sent.
                    await connector.PublishAsync(this.Topic, message);
                    if (context.Diagnostics.IsDiagnosticEnabled)
                    {
                        context.Diagnostics.WriteEmptyLine();
                        context.Diagnostics.WriteInfo("Message sucessfully published", true);
                        // Reads the backing field directly; it holds the same value as Topic.
                        context.Diagnostics.WriteInfo($" - Topic: [{topic}]", true);
                        context.Diagnostics.WriteInfo($" - Message: [{VELTETOR.Utils.StringUtils.Truncate(message, DefaultMessagePreviewSize)}]", true);
                    }
                }
            }
        }

        // Adds this node's settings to the base JSON. MqttPublisherMode is not written, so an
        // export carries no mode.
        public override System.Text.Json.Nodes.JsonObject ToJsonObject()
        {
            var jsonObject = base.ToJsonObject();
            jsonObject[TopicPropertyName] = this.Topic;
            jsonObject[MessageTemplatePropertyName] = this.MessageTemplate;
            jsonObject[ToPropertyName] = this.To;
            jsonObject[FromPropertyName] = this.From;
            // The broker is exported by its Code, or null when none is set, and LoadFromJsonNode
            // resolves it back by that code.
            jsonObject[MqttBrokerPropertyName] = this.MqttBroker?.Code;
            jsonObject[SleepDurationPropertyName] = this.SleepDuration;
            return jsonObject;
        }

        // A key that is missing from the JSON sets its property to null, so loading replaces
        // values instead of merging. The mode is not read and keeps its current value.
        public override void LoadFromJsonNode(System.Text.Json.Nodes.JsonNode jsonNode)
        {
            base.LoadFromJsonNode(jsonNode);

            this.Topic = jsonNode[TopicPropertyName]?.GetValue<string>();
            // The broker is looked up by code in this object's session through
            // JsonExportHelper.FindDataSourceByCode.
            this.MqttBroker = VELTETOR.BOMES.JsonExportHelper.FindDataSourceByCode<VELTETOR.BOMES.Persistent.MqttBroker>(this.ElrivioSession, jsonNode, MqttBrokerPropertyName);
            this.MessageTemplate = jsonNode[MessageTemplatePropertyName]?.GetValue<string>();
            this.To = jsonNode[ToPropertyName]?.GetValue<double?>();
            this.From = jsonNode[FromPropertyName]?.GetValue<double?>();
            this.SleepDuration = jsonNode[SleepDurationPropertyName]?.GetValue<double?>();
        }

        // Extends the base rule set: a missing broker is always reported. Only in Basic mode is
        // the message template validated and a blank or whitespace-only Topic reported.
        public override System.Collections.Generic.HashSet<VELTETOR.BOMES.Persistent.FactoryData.BrokenBoardRule> GetBrokenBoardRules()
        {
            var result = base.GetBrokenBoardRules();
            if (this.MqttBroker is null)
            {
                result.Add(new VELTETOR.BOMES.Persistent.FactoryData.BrokenBoardRule(this, "MqttBroker is missing."));
            }
            if (this.MqttPublisherMode == VELTETOR.BOMES.Persistent.MqttPublisherMode.Basic)
            {
                // Uses the translated display name of MessageTemplate so template errors name the
                // field as users see it.
                var messageTemplateDisplayName = VELTETOR.Enterprise.Xpo.XpoCache.FindTranslation(this.TypeInfo.Type, MessageTemplatePropertyName);
                VELTETOR.BOMES.Persistent.FactoryData.PublisherHelper.ValidateMessageTemplate(result, this, this.MessageTemplate, messageTemplateDisplayName);
                // Topic is required in Basic mode.
                if (string.IsNullOrWhiteSpace(this.Topic))
                {
                    result.Add(new VELTETOR.BOMES.Persistent.FactoryData.BrokenBoardRule(this, "Topic for Basic mode is missing."));
                }
            }
            return result;
        }

        // Offers both computation modes, CustomScript first.
        public System.Collections.Generic.IEnumerable<ComputationMode> GetAvailableComputationModes()
        {
            yield return ComputationMode.CustomScript;
            yield return ComputationMode.StoredFunction;
        }

        // The broker serves as this node's data source, which is null when no broker is set.
        DataSource VELTETOR.BOMES.Persistent.FactoryData.IDataSourceProvider.DataSource
        {
            get
            {
                return this.MqttBroker;
            }
        }

        // The four connection flags come from the shared ProcessingNodeSetup.MqttPublisherDetail
        // settings, not from values stored on this node.
        bool VELTETOR.BOMES.Persistent.FactoryData.IProcessingNodeRuleSet.CanPullFromSourceNode
        {
            get
            {
                return VELTETOR.BOMES.Persistent.FactoryData.ProcessingNodeSetup.MqttPublisherDetail.CanPullFromSourceNode;
            }
        }

        bool VELTETOR.BOMES.Persistent.FactoryData.IProcessingNodeRuleSet.CanSourcePushToThisNode
        {
            get
            {
                return VELTETOR.BOMES.Persistent.FactoryData.ProcessingNodeSetup.MqttPublisherDetail.CanSourcePushToThisNode;
            }
        }

        bool VELTETOR.BOMES.Persistent.FactoryData.IProcessingNodeRuleSet.CanTargetPullFromThisNode
        {
            get
            {
                return VELTETOR.BOMES.Persistent.FactoryData.ProcessingNodeSetup.MqttPublisherDetail.CanTargetPullFromThisNode;
            }
        }

        bool VELTETOR.BOMES.Persistent.FactoryData.IProcessingNodeRuleSet.CanPushToTargetNode
        {
            get
            {
                return VELTETOR.BOMES.Persistent.FactoryData.ProcessingNodeSetup.MqttPublisherDetail.CanPushToTargetNode;
            }
        }

        // A source node may push into this node, but it needs no input that can be pulled.
        bool VELTETOR.BOMES.Persistent.FactoryData.IProcessingNodeRuleSet.IsPullableInputRequired
        {
            get
            {
                return false;
            }
        }

        byte VELTETOR.BOMES.Persistent.FactoryData.IProcessingNodeRuleSet.MinInputCount
        {
            get
            {
                return 0;
            }
        }

        // Takes zero or one input.
        byte VELTETOR.BOMES.Persistent.FactoryData.IProcessingNodeRuleSet.MaxInputCount
        {
            get
            {
                return 1;
            }
        }

        byte VELTETOR.BOMES.Persistent.FactoryData.IProcessingNodeRuleSet.MinOutputCount
        {
            get
            {
                return 0;
            }
        }

        // Allows no outputs, so no other node can be connected downstream of a publisher.
        byte VELTETOR.BOMES.Persistent.FactoryData.IProcessingNodeRuleSet.MaxOutputCount
        {
            get
            {
                return 0;
            }
        }

#endregion

#region Xpo

        // The session constructor, which RegisterEntity's constructor lambda also calls.
        public MqttPublisher(DevExpress.Xpo.Session session) : base(session)
        {
        }

        // Runs the base initialisation first, then sets the mode to Basic.
        protected override void AfterConstructionInternal()
        {
            base.AfterConstructionInternal();
            this.AfterConstructionCore();
        }

        private void AfterConstructionCore()
        {
            this.MqttPublisherMode = VELTETOR.BOMES.Persistent.MqttPublisherMode.Basic;
        }


        // Passes through to the base implementation; the overrides below do the same.
        protected override void OnLoading()
        {
            base.OnLoading();
        }


        protected override void OnLoaded()
        {
            base.OnLoaded();
        }

        // The base change handling runs before this class reacts to the change.
        protected override void OnChangedInternal(VELTETOR.Enterprise.Xpo.ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
        {
            base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
            this.OnChangedCore(memberInfo, propertyName, oldValue, newValue);
        }

        // Only these six properties trigger TryRegisterMonitoringBoardVersioning, so a change to
        // SleepDuration alone does not.
        private void OnChangedCore(VELTETOR.Enterprise.Xpo.ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
        {
            if (propertyName == TopicPropertyName
                || propertyName == MqttPublisherModePropertyName
                || propertyName == MqttBrokerPropertyName
                || propertyName == FromPropertyName
                || propertyName == ToPropertyName
                || propertyName == MessageTemplatePropertyName)
            {
                FactoryDataExtension.TryRegisterMonitoringBoardVersioning(this);
            }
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

        public override void InitializePersistentPropertyCalculations(VELTETOR.Enterprise.BusinessModelling.CalculatedProperty property)
        {
            base.InitializePersistentPropertyCalculations(property);
        }

        protected override void CheckModel()
        {
            base.CheckModel();
        }

#endregion

        #region Designer

        // Format "#,0.##" shows group separators and at most two decimals, for example 1234.567 is
        // shown as 1,234.57 in an en-US culture.
        [DevExpress.ExpressApp.Model.ModelDefault("DisplayFormat", "#,0.##")]
        [DevExpress.ExpressApp.Model.ModelDefault("EditMask", "")]
        public System.Nullable<double> From
        {
            get
            {
                return this.from;
            }
            set
            {
                SetPropertyValue<System.Nullable<double>>(FromPropertyName, ref this.from, value);
            }
        }

        [DevExpress.Xpo.Size(MessageTemplatePropertySize)]
        public string MessageTemplate
        {
            get
            {
                return this.messageTemplate;
            }
            set
            {
                // The value goes through StringUtils.TrimToEmptyString before it is stored, so
                // JSON loads and direct assignments are normalised the same way.
                SetPropertyValue<string>(MessageTemplatePropertyName, ref this.messageTemplate, VELTETOR.Utils.StringUtils.TrimToEmptyString(value));
            }
        }

        // ImmediatePostData sends a mode change at once, so appearance rules that depend on the
        // mode are evaluated again without a save.
        [DevExpress.Persistent.Base.ImmediatePostData()]
        public VELTETOR.BOMES.Persistent.MqttPublisherMode MqttPublisherMode
        {
            get
            {
                return this.mqttPublisherMode;
            }
            set
            {
                SetPropertyValue<VELTETOR.BOMES.Persistent.MqttPublisherMode>(MqttPublisherModePropertyName, ref this.mqttPublisherMode, value);
            }
        }

        // Edited as a time span whose unit is hours, the same unit SleepDurationAsTimeSpan uses
        // when it converts the stored number.
        [DevExpress.Persistent.Base.EditorAlias("ELRIVIO DoubleAsJiraTimeSpanPropertyEditor")]
        [VELTETOR.Enterprise.BusinessModelling.Attributes.TimeSpanEditorOptions(24, VELTETOR.Utils.Converters.TimeSpanUnit.Hours, "10000000d", "0h", "d|h|m|s|ms", "0h", false)]
        public System.Nullable<double> SleepDuration
        {
            get
            {
                return this.sleepDuration;
            }
            set
            {
                SetPropertyValue<System.Nullable<double>>(SleepDurationPropertyName, ref this.sleepDuration, value);
            }
        }

        // Converts stored hours to a TimeSpan, for example 0.25 gives 15 minutes; no stored value
        // gives null, not zero.
        public System.Nullable<System.TimeSpan> SleepDurationAsTimeSpan()
        {
            if (this.SleepDuration.HasValue == false)
            {
                return null;
            }
            return System.TimeSpan.FromHours(this.SleepDuration.Value);
        }

        // Inverse of SleepDurationAsTimeSpan: 90 minutes are stored as 1.5, and null clears the
        // duration.
        public void SetSleepDuration(System.Nullable<System.TimeSpan> value)
        {
            this.SleepDuration = value?.TotalHours;
        }

        [DevExpress.ExpressApp.Model.ModelDefault("DisplayFormat", "#,0.##")]
        [DevExpress.ExpressApp.Model.ModelDefault("EditMask", "")]
        public System.Nullable<double> To
        {
            get
            {
                return this.to;
            }
            set
            {
                SetPropertyValue<System.Nullable<double>>(ToPropertyName, ref this.to, value);
            }
        }

        // Topic is limited to 255 characters by TopicPropertySize, and its setter trims through
        // StringUtils.TrimToEmptyString.
        [DevExpress.Xpo.Size(TopicPropertySize)]
        public string Topic
        {
            get
            {
                return this.topic;
            }
            set
            {
                SetPropertyValue<string>(TopicPropertyName, ref this.topic, VELTETOR.Utils.StringUtils.TrimToEmptyString(value));
            }
        }

        // The association name must match the one given in RegisterEntity. ImmediatePostData sends
        // a broker change at once.
        [DevExpress.Persistent.Base.ImmediatePostData()]
        [DevExpress.Xpo.Association("MqttPublishers-MqttBroker")]
        public VELTETOR.BOMES.Persistent.MqttBroker MqttBroker
        {
            get
            {
                return this.mqttBroker;
            }
            set
            {
                SetPropertyValue<MqttBroker>(MqttBrokerPropertyName, ref this.mqttBroker, value);
            }
        }

        // Hidden, non-cloneable view of the broker's Id. The getter returns null when no broker is
        // set.
        [System.ComponentModel.Browsable(false)]
        [DevExpress.Persistent.Base.NonCloneable()]
        [DevExpress.Xpo.PersistentAlias("MqttBroker.Id")]
        [VELTETOR.Enterprise.BusinessModelling.Attributes.RefIdAttribute()]
        public int? MqttBrokerRefId
        {
            get
            {
                return this.MqttBroker?.Id;
            }
            set
            {
                // Assignments made while the object is loading are ignored, so only later
                // assignments resolve a broker.
                if (this.IsLoading)
                {
                    return;
                }
                // Assigning null clears the broker.
                if (value == null)
                {
                    this.MqttBroker = default;
                    return;
                }
                var key = value.Value;
                // Loads the broker by key through the session. An unknown key throws
                // InvalidOperationException and leaves MqttBroker as it was.
                this.MqttBroker = ((VELTETOR.Enterprise.Xpo.IElrivioDataAccessor)this.ElrivioSession).GetObjectByKey<VELTETOR.BOMES.Persistent.MqttBroker>(key, false) ?? throw new System.InvalidOperationException($"The record of type '{nameof(MqttBroker)}' with the key '{key}' was not found!");
            }
        }
        #endregion
        #region NotMapped

        // Backing field for MqttBroker. The constant is also the JSON key and one of the names
        // that OnChangedCore watches.
        private MqttBroker mqttBroker;
        public const string MqttBrokerPropertyName = "MqttBroker";

        #endregion

        #region Registration

        // Declares the entity's model mapping: ProcessingNode as parent, its own table, deferred
        // deletion, optimistic locking, auditing and notification, plus a fixed type id. Seven
        // properties are registered as persistent: From, MessageTemplate, SleepDuration, To,
        // Topic, MqttBroker and MqttPublisherMode. SleepHandler and MqttBrokerRefId are not
        // registered.
        public static void RegisterEntity(VELTETOR.Enterprise.Xpo.Model.Core.ModelBuilder modelBuilder)
        {
            var entity = modelBuilder.Entity<VELTETOR.BOMES.Persistent.MqttPublisher>()
                .Parent(modelBuilder.Entity<VELTETOR.BOMES.Persistent.ProcessingNode>())
                .MapInheritance(DevExpress.Xpo.MapInheritanceType.OwnTable)
                .DeferredDeletion(true)
                .OptimisticLocking(true)
                .IsAuditable(true)
                .IsNotifiable(true)
                .TypeId(new System.Guid("2a07f7aa-9d82-48b9-8929-694a083226ef"));

            // Objects are created through the session constructor, as XPO does when it loads them.
            entity.Constructor(x => new VELTETOR.BOMES.Persistent.MqttPublisher(x.Session));

            // Each setter lambda goes through the public property, so normalisation and change
            // handling still apply to values the model sets.
            entity.Property<System.Nullable<double>>(nameof(From))
                .MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Persistent)
                .Getter(x => x.From)
                .Setter((obj,value) => obj.From = value)
                .IsAuditable(true)
                .IsNotifiable(true);

            entity.Property<string>(nameof(MessageTemplate))
                .MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Persistent)
                .Getter(x => x.MessageTemplate)
                .Setter((obj,value) => obj.MessageTemplate = value)
                .Size(MqttPublisher.MessageTemplatePropertySize)
                .IsAuditable(true)
                .IsNotifiable(true);

            entity.Property<System.Nullable<double>>(nameof(SleepDuration))
                .MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Persistent)
                .Getter(x => x.SleepDuration)
                .Setter((obj,value) => obj.SleepDuration = value)
                .IsAuditable(true)
                .IsNotifiable(true);

            entity.Property<System.Nullable<double>>(nameof(To))
                .MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Persistent)
                .Getter(x => x.To)
                .Setter((obj,value) => obj.To = value)
                .IsAuditable(true)
                .IsNotifiable(true);

            entity.Property<string>(nameof(Topic))
                .MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Persistent)
                .Getter(x => x.Topic)
                .Setter((obj,value) => obj.Topic = value)
                .Size(TopicPropertySize)
                .IsAuditable(true)
                .IsNotifiable(true);

            // The association name must match the [Association] attribute on MqttBroker.
            entity.Property<VELTETOR.BOMES.Persistent.MqttBroker>(nameof(MqttBroker))
                .MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Persistent)
                .Association("MqttPublishers-MqttBroker", VELTETOR.Enterprise.Xpo.Model.Core.AssociationType.Association)
                .Getter(x => x.MqttBroker)
                .Setter((obj,value) => obj.MqttBroker = value)
                .IsAuditable(true)
                .IsNotifiable(true);

            entity.Property<VELTETOR.BOMES.Persistent.MqttPublisherMode>(nameof(MqttPublisherMode))
                .MemberType(VELTETOR.Enterprise.Xpo.Model.ElrivioMemberType.Persistent)
                .Getter(x => x.MqttPublisherMode)
                .Setter((obj,value) => obj.MqttPublisherMode = value)
                .IsAuditable(true)
                .IsNotifiable(true);
        }

        #endregion
    }
}
