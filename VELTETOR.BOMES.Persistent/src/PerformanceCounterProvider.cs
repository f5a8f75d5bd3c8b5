/*
 * Defines a persisted processing node that reads one Windows performance counter and pushes each
 * reading to every output as a timestamped signal value. The four name properties form a
 * PerformanceCounterKey, and the key's string form indexes a process-wide dictionary, so each
 * distinct counter is created once and then shared by all nodes that give the same key. On the
 * first run for a key the node creates and primes the counter and then waits the configured
 * warm-up time before the first reading. Editing any of the configuration properties asks the
 * factory-data layer to register monitoring-board versioning, and the JSON methods read and write
 * the same five values under their property names.
 */
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.DC;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using VELTETOR.BOMES.Persistent;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.BOMES.Persistent.FactoryData.Interactions;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Utils;
using System;
using System.Drawing;
using System.Text.Json.Nodes;
using System.Diagnostics;
using VELTETOR.Utils.Converters;
using System.Threading;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using VELTETOR.Enterprise.Xpo.Model.Core;

namespace VELTETOR.BOMES.Persistent
{
    #region
    [ModelDefault("IsVisibleInDashboards", "True")]
    [MapInheritance(MapInheritanceType.ParentTable)]
    [DeferredDeletion(true)]
    #endregion
    public sealed class PerformanceCounterProvider : ExecutableNode, IProcessingNodeRuleSet
    {
        #region properties and members

        /// <summary>
        /// Process-wide cache shared by every instance and thread; keys are
        /// PerformanceCounterKey.ToString() values. Entries are added here and in
        /// GetPerformanceCounter, and this class never removes them.
        /// </summary>
        public static ConcurrentDictionary<string, PerformanceCounter> PerformanceCounters { get; } = new();

        /// <summary>
        /// Each name property has a constant for its name, used for change detection, JSON keys and
        /// registration, and a size of 255 used by both the Size attribute and the model builder.
        /// </summary>
        public const string CategoryNamePropertyName = nameof(PerformanceCounterProvider.CategoryName);
        public const int CategoryNamePropertySize = 255;
        public const string CounterNamePropertyName = nameof(PerformanceCounterProvider.CounterName);
        public const int CounterNamePropertySize = 255;
        public const string InstanceNamePropertyName = nameof(PerformanceCounterProvider.InstanceName);
        public const int InstanceNamePropertySize = 255;
        public const string MachineNamePropertyName = nameof(PerformanceCounterProvider.MachineName);
        public const int MachineNamePropertySize = 255;

        /// <summary>
        /// Start as String.Empty so a new node reports empty names rather than null.
        /// </summary>
        private string categoryName = String.Empty;
        private string counterName = String.Empty;
        private string instanceName = String.Empty;
        private string machineName = String.Empty;

        [Size(CategoryNamePropertySize)]
        public string CategoryName
        {
            get { return categoryName; }
            // Incoming values pass through StringUtils.TrimToEmptyString before they are stored,
            // so the stored value and the counter key use the processed form.
            set { SetPropertyValue(CategoryNamePropertyName, ref categoryName, StringUtils.TrimToEmptyString(value)); }
        }

        [Size(CounterNamePropertySize)]
        public string CounterName
        {
            get { return counterName; }
            set { SetPropertyValue(CounterNamePropertyName, ref counterName, StringUtils.TrimToEmptyString(value)); }
        }

        [Size(InstanceNamePropertySize)]
        public string InstanceName
        {
            get { return instanceName; }
            set { SetPropertyValue(InstanceNamePropertyName, ref instanceName, StringUtils.TrimToEmptyString(value)); }
        }

        [Size(MachineNamePropertySize)]
        public string MachineName
        {
            get { return machineName; }
            set { SetPropertyValue(MachineNamePropertyName, ref machineName, StringUtils.TrimToEmptyString(value)); }
        }

        #region WarmUpTime
        /// <summary>
        /// Warm-up delay stored in hours as a double; for example 0.25 means 15 minutes.
        /// </summary>
        private double warmUpTime;
        public const string WarmUpTimePropertyName = nameof(PerformanceCounterProvider.WarmUpTime);
        [EditorAlias("ELRIVIO DoubleAsJiraTimeSpanPropertyEditor"), TimeSpanEditorOptions(24, TimeSpanUnit.Hours, "10000000d", "0h", "d|h|m", "0h", false)]
        public double WarmUpTime
        {
            get { return warmUpTime; }
            set { SetPropertyValue(WarmUpTimePropertyName, ref warmUpTime, value); }
        }

        /// <summary>
        /// Converts the stored hours to a TimeSpan: 1.5 gives 1 hour 30 minutes.
        /// </summary>
        public TimeSpan WarmUpTimeAsTimeSpan() => TimeSpan.FromHours(WarmUpTime);

        public void SetWarmUpTime(TimeSpan value)
        {
            // Stores fractional hours: a TimeSpan of 90 minutes stores 1.5.
            WarmUpTime = value.TotalHours;
        }
        #endregion



        public override void LoadFromJsonNode(JsonNode jsonNode)
        {
            base.LoadFromJsonNode(jsonNode);


            // A missing key yields null, which is passed to the setter as is.
            CategoryName = jsonNode[CategoryNamePropertyName]?.GetValue<string>();
            CounterName = jsonNode[CounterNamePropertyName]?.GetValue<string>();
            InstanceName = jsonNode[InstanceNamePropertyName]?.GetValue<string>();
            MachineName = jsonNode[MachineNamePropertyName]?.GetValue<string>();
            // A missing WarmUpTime loads as 0, which means no warm-up wait.
            WarmUpTime = jsonNode[WarmUpTimePropertyName]?.GetValue<double>() ?? 0;

        }


        /// <summary>
        /// Writes the same five keys that LoadFromJsonNode reads, so a node can be restored from
        /// its own output.
        /// </summary>
        public override JsonObject ToJsonObject()
        {
            var json = base.ToJsonObject();
            json[CategoryNamePropertyName] = CategoryName;
            json[CounterNamePropertyName] = CounterName;
            json[InstanceNamePropertyName] = InstanceName;
            json[MachineNamePropertyName] = MachineName;
            json[WarmUpTimePropertyName] = WarmUpTime;

            return json;
        }

        /// <summary>
        /// Builds a display name from the Id; Id 7 gives "PerformanceCounterProvider (7)".
        /// </summary>
        public override string ComposeName() => $"{nameof(PerformanceCounterProvider)} ({Id})";


        protected override async Task ExecuteAsyncCore(NodeExecutionContext context, CancellationToken cancellationToken = default)
        {
            // The key is rebuilt from the current property values on every run, so a changed name
            // selects a different cached counter.
            var counterKey = CreatePerformanceCounterKey();
            // A missing entry means this is the first run for this counter in the process, so it
            // must be created and warmed up before a usable reading exists.
            if (!PerformanceCounters.ContainsKey(counterKey.ToString()))
            {
                // Called without a warm-up value, so this call creates and primes the counter but
                // does not block the thread.
                GetPerformanceCounter(counterKey);
                // The warm-up runs here as a cancellable Task.Delay rather than a thread sleep;
                // cancellation during the wait throws and no value is pushed.
                var warmUp = WarmUpTimeAsTimeSpan();
                if (warmUp > TimeSpan.Zero)
                    await Task.Delay(warmUp, cancellationToken);
            }
            // The counter is cached by now, so the warm-up passed inside GetSignalValue is skipped
            // and the read does not block again.
            var value = GetSignalValue(context.Diagnostics, context.StartDate);

			// The same value goes to all outputs; the rule set allows 1 to 255 outputs.
			await NodeRunner.PushValuesToAllOutputsAsync(value, context.Diagnostics, cancellationToken);
		}

		/// <summary>
		/// Returns the cached counter for the key, creating and priming it on a miss; the optional
		/// warm-up blocks the calling thread only when the counter is new.
		/// </summary>
		public static PerformanceCounter GetPerformanceCounter(PerformanceCounterKey counterKey, TimeSpan? warmUptime = null)
		{
			var key = counterKey.ToString();
			// Hits return at once without priming or sleeping again.
			if (!PerformanceCounters.TryGetValue(key, out var performanceCounter))
			{
				// If construction throws, for example on an unknown category, nothing is cached
				// and the exception reaches the caller.
				performanceCounter = new PerformanceCounter(counterKey.CategoryName, counterKey.CounterName, counterKey.InstanceName, counterKey.MachineName);
				// The indexer overwrites, so if two threads miss at the same time, the later
				// counter replaces the earlier one in the cache.
				PerformanceCounters[key] = performanceCounter;
				// The first NextValue call on a calculated counter has no earlier sample to
				// compare with, so this call sets a baseline for later readings.
				performanceCounter.NextValue();
				if (warmUptime != null)
				{
					var totalMilliseconds = warmUptime.Value.TotalMilliseconds;
					// Zero or negative warm-up skips the sleep; otherwise milliseconds are
					// rounded, so 0.5 hours sleeps 1,800,000 ms. Values above Int32.MaxValue
					// milliseconds make Convert.ToInt32 throw OverflowException.
					if (totalMilliseconds > 0.0)
						Thread.Sleep(Convert.ToInt32(Math.Round(totalMilliseconds)));
				}
			}
			return performanceCounter;
		}

		/// <summary>
		/// Reads one value from this node's counter and stamps it with the execution date rather
		/// than the time the value was read.
		/// </summary>
		public ISignalValue GetSignalValue(IBoardDiagnostics diagnostics, DateTime executeDate)
		{
			var counterKey = CreatePerformanceCounterKey();
			// Passes the node's warm-up, so a direct call that misses the cache blocks the current
			// thread for that time before reading.
			var performanceCounter = PerformanceCounterProvider.GetPerformanceCounter(counterKey, WarmUpTimeAsTimeSpan());
            
			var value = new SignalValue(executeDate, performanceCounter.NextValue());
			// Diagnostics get the value plus the key text, so each logged value shows which
			// counter produced it.
			if (diagnostics.IsDiagnosticEnabled)
				diagnostics.WriteResult(value, false, $" => {counterKey}");
			return value;
		}

        /// <summary>
        /// Snapshot of the four name properties; nodes whose keys give the same ToString share one
        /// cached counter.
        /// </summary>
        internal PerformanceCounterKey CreatePerformanceCounterKey()
        {
            return new PerformanceCounterKey
            {
                CategoryName = CategoryName,
                CounterName = CounterName,
                InstanceName = InstanceName,
                MachineName = MachineName
            };
        }

        #region IProcessingNodeRuleSet

        /// <summary>
        /// The push and pull permissions come from the shared node setup for this node type, not
        /// from this instance.
        /// </summary>
        bool IProcessingNodeRuleSet.CanPullFromSourceNode => ProcessingNodeSetup.PerformanceCounterProviderDetail.CanPullFromSourceNode;
        bool IProcessingNodeRuleSet.CanSourcePushToThisNode => ProcessingNodeSetup.PerformanceCounterProviderDetail.CanSourcePushToThisNode;
        bool IProcessingNodeRuleSet.CanTargetPullFromThisNode => ProcessingNodeSetup.PerformanceCounterProviderDetail.CanTargetPullFromThisNode;
        bool IProcessingNodeRuleSet.CanPushToTargetNode => ProcessingNodeSetup.PerformanceCounterProviderDetail.CanPushToTargetNode;
        bool IProcessingNodeRuleSet.IsPullableInputRequired => false;
        /// <summary>
        /// No inputs are allowed, so the node acts only as a source of values.
        /// </summary>
        byte IProcessingNodeRuleSet.MinInputCount => 0;
        byte IProcessingNodeRuleSet.MaxInputCount => 0;
        /// <summary>
        /// At least one output is required and at most 255, the largest value a byte can hold.
        /// </summary>
        byte IProcessingNodeRuleSet.MinOutputCount => 1;
        byte IProcessingNodeRuleSet.MaxOutputCount => 255;

        #endregion IProcessingNodeRuleSet


		#endregion properties

		#region IElrivioObject API

		#region Constructor

		public PerformanceCounterProvider(Session session) : base(session) { }

		protected override void AfterConstructionInternal()
        {
            base.AfterConstructionInternal();
        }

        #endregion Constructor

        #region IElrivioObject members

        #region Executing

        protected override void OnLoading()
        {
            base.OnLoading();
        }

        protected override void OnLoaded()
        {
            base.OnLoaded();
        }
        #endregion Executing

        #region Notification

        protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
        {
            base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
            OnChangedCore(memberInfo, propertyName, oldValue, newValue);
        }

        #endregion Notification

        /// <summary>
        /// Called after the base change handling for every property change, and reacts only to the
        /// five values that define the counter or its warm-up.
        /// </summary>
        private void OnChangedCore(ElrivioMemberInfo memberInfo, String propertyName, Object oldValue, Object newValue)
        {
            if (propertyName is CategoryNamePropertyName
                        or CounterNamePropertyName
                        or InstanceNamePropertyName
                        or MachineNamePropertyName
                        or WarmUpTimePropertyName)
                FactoryDataExtension.TryRegisterMonitoringBoardVersioning(this);
        }

		#region Saving

		protected override void OnSavingInternal()
        {
            base.OnSavingInternal();
        }

        protected override void OnSavedInternal()
        {
            base.OnSavedInternal();
        }

        #endregion Saving

        #region Deleting

        protected override void OnDeletingInternal()
        {
            base.OnDeletingInternal();
        }

        protected override void OnDeletedInternal()
        {
            base.OnDeletedInternal();
        }

        #endregion Deleting
        #endregion IElrivioObject members
        #endregion IElrivioObject API

        #region CustomMetadata

        public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
        {
            base.InitializePersistentPropertyCalculations(property);
        }
        protected override void CheckModel()
        {
            base.CheckModel();
        }

        #endregion CustomMetadata

        #region Entity registering

        /// <summary>
        /// DO NOT DELETE THIS COMMENT!!!
        /// </summary>
        public static void RegisterEntity(ModelBuilder modelBuilder)
        {
            // Registers the type under ExecutableNode in the parent table, with deferred deletion
            // and optimistic locking enabled, audited and notifiable; the Guid is the fixed type
            // identifier.
            var entity = modelBuilder.Entity<PerformanceCounterProvider>()
                .Parent(modelBuilder.Entity<ExecutableNode>())
                .MapInheritance(MapInheritanceType.ParentTable)
                .DeferredDeletion(true)
                .OptimisticLocking(true)
                .IsAuditable(true)
                .IsNotifiable(true)
                .TypeId(new Guid("9d362f6f-1cbc-45ed-a012-0c786cf28a67"));
            // Factory the model builder uses to create instances in a session.
            entity.Constructor(x => new PerformanceCounterProvider(x.Session));
            // persistent properties, calculated persistent and non-persistent properties
            entity.Property<string>(CategoryNamePropertyName)
                .MemberType(ElrivioMemberType.PersistentProperty)
                .Getter(x => x.CategoryName)
                .Setter((obj, value) => obj.CategoryName = value)
                .Size(CategoryNamePropertySize)
                .IsAuditable(true)
                .IsNotifiable(true);
            entity.Property<string>(CounterNamePropertyName)
                .MemberType(ElrivioMemberType.PersistentProperty)
                .Getter(x => x.CounterName)
            .Setter((obj, value) => obj.CounterName = value)
            .Size(CounterNamePropertySize)
            .IsAuditable(true)
            .IsNotifiable(true);
            entity.Property<string>(InstanceNamePropertyName)
                .MemberType(ElrivioMemberType.PersistentProperty)
                .Getter(x => x.InstanceName)
            .Setter((obj, value) => obj.InstanceName = value)
            .Size(InstanceNamePropertySize)
            .IsAuditable(true)
            .IsNotifiable(true);
            entity.Property<string>(MachineNamePropertyName)
                .MemberType(ElrivioMemberType.PersistentProperty)
                .Getter(x => x.MachineName)
            .Setter((obj, value) => obj.MachineName = value)
            .Size(MachineNamePropertySize)
            .IsAuditable(true)
            .IsNotifiable(true);
            // WarmUpTime is registered without a size because it is stored as a double in hours.
            entity.Property<double>(WarmUpTimePropertyName)
                .MemberType(ElrivioMemberType.PersistentProperty)
                .Getter(x => x.WarmUpTime)
            .Setter((obj, value) => obj.WarmUpTime = value)
            .IsAuditable(true)
            .IsNotifiable(true);
        }
        #endregion Entity registering
    }

}
