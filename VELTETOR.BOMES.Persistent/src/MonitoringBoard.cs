/*
 * Keeps a design-time monitoring board (processing nodes, flows, diagnostic settings and view
 * position) and deploys it as a MonitoringBoardInstance under a MonitoringService. Changing a
 * diagnostic property sets the non-persistent SaveAsNewVersion flag. The next save then raises
 * Version by one, unless Version was already changed, and the flag is cleared after the save.
 * EnsureInstance finds or creates the instance and rebuilds its nodes when versions differ,
 * keeping pending push requests and flow processing dates. ToJsonObject writes the referenced
 * resources, data sources, units, metrics and templates before the nodes and flows, and
 * LoadFromJsonNode reads the sections back in that same order.
 */
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using DevExpress.Xpo.Exceptions;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.BOMES.Persistent.FactoryData.Json;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using Guid = System.Guid;

namespace VELTETOR.BOMES.Persistent
{
    /// <summary>
    /// RegisterEntity repeats these settings (own table, deferred deletion) and adds optimistic
    /// locking, auditing and notification, so the attributes and the builder registration have to
    /// be kept in step.
    /// </summary>
    [DeferredDeletion(true)]
    [ModelDefault("IsVisibleInDashboards", "True")]
    [MapInheritance(MapInheritanceType.OwnTable)]
    public sealed class MonitoringBoard : BaseMonitoringBoard, ISerializableToJson, INamingSupported, INamedObject
    {
        #region Constants
        /// <summary>
        /// The size constants are used by both the Size attributes and the RegisterEntity property
        /// registrations, so changing one here changes both mappings.
        /// </summary>
        public const string DescriptionPropertyName = nameof(Description);
        public const int DescriptionPropertySize = 2000;
        
        public const string NamePropertyName = nameof(Name);
        public const int NamePropertySize = 255;
        #endregion

        #region Persistent properties
        #region Description
            /// <summary>
            /// Starts as an empty string, so a new board never reports a null Description before it
            /// is first set.
            /// </summary>
            private string description = string.Empty;

        [Size(DescriptionPropertySize)]
        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                // Writing through SetPropertyValue under the property-name constant lets change
                // tracking see the edit and reach OnChangedInternal with that name.
                SetPropertyValue(DescriptionPropertyName, ref description, StringUtils.TrimToEmptyString(value));
            }
        }
        #endregion

        #region Name
            /// <summary>
            /// Starts empty like Description, and the setter trims the value the same way.
            /// </summary>
            private string name = string.Empty;

        [Size(NamePropertySize)]
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                SetPropertyValue(NamePropertyName, ref name, StringUtils.TrimToEmptyString(value));
            }
        }
        #endregion

        #region DefaultResource
            private Resource defaultResource;
            
        public const string DefaultResourcePropertyName = nameof(DefaultResource);

        /// <summary>
        /// The association name must match the string used for DefaultResource in RegisterEntity
        /// and the matching Resource-side association.
        /// </summary>
        [ImmediatePostData]
        [Association("MonitoringBoards-DefaultResource")]
        public Resource DefaultResource
        {
            get
            {
                return defaultResource;
            }
            set
            {
                SetPropertyValue(DefaultResourcePropertyName, ref defaultResource, value);
            }
        }

        /// <summary>
        /// Exposes the key of DefaultResource through the persistent alias. Setting it resolves the
        /// key back to a Resource in the current session.
        /// </summary>
        [Browsable(false)]
        [NonCloneable]
        [PersistentAlias("DefaultResource.Id")]
        [RefId]
        public int? DefaultResourceRefId
        {
            get
            {
                return DefaultResource?.Id;
            }
            set
            {
                // Assignments made while the object is being loaded are ignored, so no lookup runs
                // during materialization.
                if (IsLoading)
                    return;
                // A null key clears the reference instead of looking anything up.
                if (!value.HasValue)
                {
                    DefaultResource = null;
                    return;
                }
                // An unknown key throws before DefaultResource is assigned. For example, value 42
                // with no Resource 42 raises the exception and leaves the previous reference in
                // place.
                DefaultResource = ElrivioSession.GetObjectByKey<Resource>(value.Value, false)
                                  ?? throw new InvalidOperationException($"The record of type 'Resource' with the key '{value}' was not found!");
            }
        }
        #endregion

        #region MonitoringBoardInstances
            
        public const string MonitoringBoardInstancesPropertyName = nameof(MonitoringBoardInstances);

        /// <summary>
        /// The UI cannot edit this list. Instances are attached through EnsureInstance and
        /// CreateInstance.
        /// </summary>
        [ModelDefault("AllowEdit", "False")]
        [Association("MonitoringBoardInstances-MonitoringBoard")]
        public XPCollection<MonitoringBoardInstance> MonitoringBoardInstances
        {
            get
            {
                return GetCollection<MonitoringBoardInstance>(MonitoringBoardInstancesPropertyName);
            }
        }
        #endregion

        #endregion
        
        #region Specific members
        /// <summary>
        /// Pending-new-version flag. It is set by RegisterMonitoringBoardVersioning, read during
        /// OnSavingCore, and cleared in OnLoaded and OnSavedInternal, so it lives only between a
        /// change and the next save.
        /// </summary>
        [NonPersistent, Browsable(false)]
        private bool SaveAsNewVersion { get; set; }
        
        /// <summary>
        /// Raises Version only when the flag is set and Version has not already been changed in
        /// this or a nested session. For example, Version 3 with the flag set and untouched becomes
        /// 4. If the user already set it to 5, it stays 5, so an explicit edit is never bumped a
        /// second time.
        /// </summary>
        public void TryPromoteToNewVersion()
        {
            if (SaveAsNewVersion && !Changes.IsPropertyChangedIncludingNestedSessions(VersionPropertyName))
                Version += 1;
        }

        /// <summary>
        /// Compares the highest-versioned instance with this board. With no instance the result is
        /// None. Board v4 with newest instance v3 gives Outdated, and any equal or higher instance
        /// version gives Latest.
        /// </summary>
        public override DeployedVersion CalculateDeployedVersion()
        {
            var latest = MonitoringBoardInstances
                .Where(x => x.MonitoringBoard == this)
                .OrderByDescending(x => x.Version).FirstOrDefault();

            if (latest == null)
                return DeployedVersion.None;
            
            if (latest.Version < this.Version)
                return DeployedVersion.Outdated;
            
            return DeployedVersion.Latest;
        }

        /// <summary>
        /// Name and version joined, for example Name "Line A" with Version 3 gives "Line A-v3".
        /// </summary>
        public override string ToString() => $"{Name}-v{Version}";

        public override MonitoringBoard GetMonitoringBoard() => this;

        /// <summary>
        /// Marks the board for a version bump. An existing object that is not yet queued for saving
        /// is also passed to Save, so the coming commit runs OnSavingInternal and
        /// TryPromoteToNewVersion.
        /// </summary>
        public void RegisterMonitoringBoardVersioning()
        {
            SaveAsNewVersion = true;
            if (!IsNewObject && !IsObjectToSave) Save();
        }

        protected override MonitoringBoardType GetBoardType() => MonitoringBoardType.Board;
        #endregion

        #region Generated members

        public MonitoringBoard(Session session) : base(session)
        {
        }

        protected override void AfterConstructionInternal()
        {
            base.AfterConstructionInternal();
        }
        
        #region Loading management
        protected override void OnLoading()
        {
            base.OnLoading();
        }
        
        /// <summary>
        /// Clearing the flag after load means a freshly loaded board has no version bump pending.
        /// </summary>
        protected override void OnLoaded()
        {
            base.OnLoaded();
            OnLoadedCore();
        }
        private void OnLoadedCore()
        {
            SaveAsNewVersion = false;
        }
        #endregion

        #region Changed management
        /// <summary>
        /// The base runs first, then the board-specific reactions in OnChangedCore.
        /// </summary>
        protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object? oldValue, object? newValue)
        {
            base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
            OnChangedCore(memberInfo, propertyName, oldValue, newValue);
        }
        private void OnChangedCore(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
        {
            // Only these two diagnostic properties trigger versioning here. Other edits do not
            // raise Version on their own.
            if (propertyName == EnableDiagnosticOnStartupPropertyName ||
                propertyName == DiagnosticDataCleanIntervalPropertyName)
            {
                RegisterMonitoringBoardVersioning();
            }
            // A changed Version alters the result of CalculateDeployedVersion, so each instance's
            // info is asked to recalculate its DeployedVersion. Instances without an info object
            // are skipped.
            if (propertyName == VersionPropertyName)
            {
                MonitoringBoardInstances.ForEach(x =>
                {
                    x.BaseMonitoringBoardInfo?.RegisterPropertyUpdateRequest(nameof(BaseMonitoringBoardInfo.DeployedVersion));
                });
            }
        }
        #endregion

        #region Saving management
        protected override void OnSavingInternal()
        {
            base.OnSavingInternal();
            OnSavingCore();
        }
        /// <summary>
        /// TryPromoteToNewVersion must run while SaveAsNewVersion is still true. The flag is
        /// cleared only afterwards, in OnSavedInternal.
        /// </summary>
        private void OnSavingCore()
        {
            TryPromoteToNewVersion();

            // A pending new version also requests a recalculation of the board info's IsValid
            // value.
            if (SaveAsNewVersion)
            {
                BaseMonitoringBoardInfo.RegisterPropertyUpdateRequest(nameof(BaseMonitoringBoardInfo.IsValid));
            }
        }
        #endregion

        /// <summary>
        /// Resetting the flag after the save means one diagnostic change bumps Version once, even
        /// if the object is committed twice.
        /// </summary>
        protected override void OnSavedInternal()
        {
            base.OnSavedInternal();
            SaveAsNewVersion = false;
        }
        
        protected override void OnDeletingInternal()
        {
            base.OnDeletingInternal();
        }
        protected override void OnDeletedInternal()
        {
            base.OnDeletedInternal();
        }

        #region Persistent property calculation initialization
        public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
        {
            base.InitializePersistentPropertyCalculations(property);
        }
        #endregion

        #region Model management
        protected override void CheckModel()
        {
            base.CheckModel();
        }

        /// <summary>
        /// Registers the type and its members with the model builder. It mirrors the class
        /// attributes and uses the same association strings and size constants, so renaming either
        /// side breaks the match.
        /// </summary>
        public static void RegisterEntity(ModelBuilder modelBuilder)
        {
            var entity = modelBuilder.Entity<MonitoringBoard>()
                .Parent(modelBuilder.Entity<BaseMonitoringBoard>())
                .MapInheritance(MapInheritanceType.OwnTable)
                .DeferredDeletion(true)
                .OptimisticLocking(true)
                .IsAuditable(true)
                .IsNotifiable(true)
                .TypeId(new Guid("57023372-a56a-4457-9635-6b28c35e6c24"));
            // The factory builds the board with the session supplied by the builder, the same as
            // the public constructor.
            entity.Constructor(x => new MonitoringBoard(x.Session));
            entity.Property<string>(DescriptionPropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.Description)
                .Setter((obj, value) => obj.Description = value)
                .Size(DescriptionPropertySize)
                .IsAuditable(true)
                .IsNotifiable(true);
            entity.Property<string>(NamePropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.Name)
                .Setter((obj, value) => obj.Name = value)
                .Size(NamePropertySize)
                .IsAuditable(true)
                .IsNotifiable(true);
            entity.Property<Resource>(DefaultResourcePropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Association("MonitoringBoards-DefaultResource", AssociationType.ManyToOne)
                .Getter(x => x.DefaultResource)
                .Setter((obj, value) => obj.DefaultResource = value)
                .IsAuditable(true)
                .IsNotifiable(true);
            // The collection is registered with only an association and a getter, matching the
            // read-only property.
            entity.Property<XPCollection<MonitoringBoardInstance>>(MonitoringBoardInstancesPropertyName)
                .Association("MonitoringBoardInstances-MonitoringBoard", AssociationType.OneToMany)
                .Getter(x => x.MonitoringBoardInstances);
        }
        #endregion
        
        /// <summary>
        /// Ensures that everything needed for monitoring of current monitoring board is correctly inplace
        /// </summary>
        /// <returns>The instance of monitoring board instance</returns>
        public MonitoringBoardInstance EnsureInstance(MonitoringService? monitoringService = null)
        {
            // Without an explicit service, the current monitoring service of this session is used.
            if (monitoringService == null)
                monitoringService = MonitoringService.GetCurrentMonitoringService(ElrivioSession);

            // Instances are matched by reference to this board, and only the first match in the
            // service is used.
            var instance = monitoringService.MonitoringBoardInstances.FirstOrDefault(i => i.MonitoringBoard == this);
            
            if (instance == null)
            {
                // No instance yet, so the board itself is cloned into a new instance, and then
                // every board node is cloned and attached to it.
                instance = CreateInstance();

                foreach (var node in ProcessingNodes)
                {
                    var remoteProcess = new XpoCloner().Clone(node);
                    // Code is copied onto the clone explicitly because later calls match board
                    // nodes to instance nodes by Code (position sync and push-request transfer).
                    remoteProcess.Code = node.Code;
                    remoteProcess.MonitoringBoard = instance;
                }

                instance.MonitoringService = monitoringService;
               
            }
            else
            {
                // Check if existing with other version, if yes update completely
                if (instance.Version != Version)
                {
                    // Loads the input and output flows of both the old instance nodes and the
                    // board nodes in one prefetch, so the in-memory flow scans below see them.
                    var prefetchNodes = new List<ProcessingNode>(100);
                    prefetchNodes.AddRange(instance.ProcessingNodes);
                    prefetchNodes.AddRange(ProcessingNodes);
                    
                    ElrivioSession.PreFetch(prefetchNodes,
                        new string[] { nameof(ProcessingNode.InputFlows), nameof(ProcessingNode.OutputFlows) });

                    // Maps each old instance flow's SourceGuid to the flow, so new flows with the
                    // same SourceGuid can take over its processing dates. If a SourceGuid appears
                    // twice, the later flow wins.
                    var oldProcessFlows = new Dictionary<Guid, ProcessingFlow>(20);
                    foreach (var x in ElrivioSession.FindObjectsInMemory<ProcessingFlow>()
                                 .Where(x => x.SourceGuid.HasValue && x.MonitoringBoard == instance))
                        oldProcessFlows[x.SourceGuid!.Value] = x;

                    // The prefetch list is reused to gather the old instance's signal storages.
                    prefetchNodes.Clear();
                    prefetchNodes.AddRange(instance.ProcessingNodes.OfType<SignalStorage>());
                    var oldStorages = prefetchNodes.OfType<SignalStorage>().ToArray();
                    var storagePushRequests = new Dictionary<string, List<SignalStoragePushRequest>>(10);

                    if (oldStorages.Length > 0)
                    {
                        ElrivioSession.PreFetch(oldStorages,
                            new string[] { nameof(SignalStorage.SignalStoragePushRequests) });
                        foreach (var oldStorage in oldStorages)
                        {
                            // Iterates over a copy because each request is either deleted or
                            // detached from the storage, which changes the live collection.
                            foreach (var request in oldStorage.SignalStoragePushRequests.ToArray())
                            {
                                // Processed requests are discarded. Pending ones are detached and
                                // grouped by the storage's Code. For example, old storage "T1"
                                // with processed A and pending B leaves only B, in
                                // storagePushRequests["T1"].
                                if (request.IsProcessed)
                                {
                                    request.Delete();
                                }
                                else
                                {
                                    List<SignalStoragePushRequest> list;
                                    if (!storagePushRequests.TryGetValue(oldStorage.Code, out list))
                                    {
                                        list = new List<SignalStoragePushRequest>();
                                        storagePushRequests[oldStorage.Code] = list;
                                    }

                                    request.SignalStorage = null;
                                    list.Add(request);
                                }
                            }
                        }
                    }

                    // Old nodes and their board-scoped flows are deleted before cloning.
                    ElrivioSession.Delete(instance.ProcessingNodes);

                    foreach (var flow in ElrivioSession.FindObjectsInMemory<ProcessingFlow>().Where(x =>
                                 x.SourceGuid.HasValue && x.MonitoringBoard == instance).ToArray())
                    {
                        flow.Delete();
                    }

                    // CommitChanges flushes every pending change of this unit of work, including
                    // the deletions and detached requests, before any new clone exists.
                    base.ElrivioUnitOfWork.CommitChanges();

                    var cloner = new XpoCloner();

                    foreach (var node in ProcessingNodes.ToArray())
                    {
                        var remoteProcess = cloner.Clone(node);
                        remoteProcess.MonitoringBoard = instance;
                        remoteProcess.Code = node.Code;
                        // Grid positions are copied explicitly onto the clone's node info.
                        remoteProcess.ProcessingNodeInfo.PositionX = node.ProcessingNodeInfo.PositionX;
                        remoteProcess.ProcessingNodeInfo.PositionY = node.ProcessingNodeInfo.PositionY;

                        // Pending requests of an old storage are re-attached to the new storage
                        // that has the same Code.
                        if (remoteProcess is SignalStorage storage && storagePushRequests.TryGetValue(remoteProcess.Code, out var value))
                        {
                            foreach (var storagePushRequest in value)
                            {
                                storagePushRequest.SignalStorage = storage;
                            }
                        }
                    }

                    // Requests whose storage Code no longer exists on the board still have no
                    // SignalStorage at this point and are deleted.
                    foreach (var kvp in storagePushRequests)
                    {
                        foreach (var req in kvp.Value)
                        {
                            if (req.SignalStorage == null) req.Delete();
                        }
                    }

                    // Only newly created flows are touched. Each one whose SourceGuid matches an
                    // old flow keeps that flow's LastProcessingDateFrom and LastProcessingDateTo.
                    foreach (ProcessingFlow flow in ElrivioSession
                                 .FindObjectsInMemory<ProcessingFlow>(true)
                                 .Where(x => x.SourceGuid.HasValue && x.MonitoringBoard == instance))
                    {
                        if (flow.IsNewObject)
                        {
                            if (oldProcessFlows.TryGetValue(flow.SourceGuid!.Value, out var oldFlow))
                            {
                                flow.LastProcessingDateFrom = oldFlow.LastProcessingDateFrom;
                                flow.LastProcessingDateTo = oldFlow.LastProcessingDateTo;
                            }
                        }
                    }
                    
                    // The version is written last, so the next call with an unchanged board takes
                    // the position-only branch.
                    instance.Version = this.Version;
                    
                }
                else
                {
                    // Update nodes Location on grid from monitoring board
                    var queryNodesToUpdate =
                        ProcessingNodes
                            .Where(x => !string.IsNullOrWhiteSpace(x.Code))
                            .ToDictionary(x => x.Code, x => x);
                    foreach (var node in instance.ProcessingNodes)
                    {
                        if (node.Code != null && queryNodesToUpdate.TryGetValue(node.Code, out var value))
                        {
                            node.ProcessingNodeInfo.PositionX = value.ProcessingNodeInfo.PositionX;
                            node.ProcessingNodeInfo.PositionY = value.ProcessingNodeInfo.PositionY;
                        }
                    }
                }

                // Missing or deleted info objects on an existing instance are replaced with new
                // ones before they are used below.
                if (instance.MonitoringBoardInstanceInfo.IsNullOrDeleted())
                    instance.MonitoringBoardInstanceInfo = new MonitoringBoardInstanceInfo(ElrivioSession.Session);

                if (instance.BaseMonitoringBoardInfo.IsNullOrDeleted())
                    instance.BaseMonitoringBoardInfo = new BaseMonitoringBoardInfo(ElrivioSession.Session);
            }


            // View state (zoom and scroll position) is copied on every call, whichever branch ran.
            instance.BaseMonitoringBoardInfo.ZoomFactor = this.BaseMonitoringBoardInfo.ZoomFactor;
            instance.BaseMonitoringBoardInfo.VerticalPosition = this.BaseMonitoringBoardInfo.VerticalPosition;
            instance.BaseMonitoringBoardInfo.HorizontalPosition = this.BaseMonitoringBoardInfo.HorizontalPosition;
            
            // Ensure required dataSource entries
            {
                // Builds availability identifiers as "<service code>-<data source identifier>".
                // For example, service "SRV1" and identifier "DB01" give "SRV1-DB01". Nodes whose
                // data source is an MqttBroker, or that yield a blank identifier, are skipped, and
                // equal identifiers collapse into one key.
                var identifiers = new Dictionary<string, DataSource>();
                foreach (var node in instance.ProcessingNodes.OfType<IDataSourceProvider>().Where(x => x.DataSource is not MqttBroker))
                {
                    var value = node.DataSource?.GetAvailabilityIdentifier();
                    if (!string.IsNullOrWhiteSpace(value))
                    {
                        var availabilityValue = monitoringService.Code + "-" + value;
                        identifiers[availabilityValue] = node.DataSource;
                    } 
                }

                if (identifiers.Count > 0)
                {
                    // Finds the existing availability metrics for these identifiers that are not
                    // safely deleted. ToDictionary throws if two such metrics share a
                    // SystemIdentificator.
                    var metrics = (from m in new ElrivioXPQuery<Metric>(ElrivioSession)
                        where m.MetricType == MetricType.Availability && m.DateSafelyDeleted == null && identifiers.Keys.Contains(m.SystemIdentificator)
                        select m).ToDictionary(x => x.SystemIdentificator);
                    foreach (var identifier in identifiers)
                    {
                        // A missing metric is created with both Code and SystemIdentificator set
                        // to the identifier, so the query above finds it on the next call.
                        if (!metrics.TryGetValue(identifier.Key, out var metric))
                        {
                            metric = new Metric(ElrivioSession.Session)
                            {
                                MetricType = MetricType.Availability,
                                Code = identifier.Key,
                                SystemIdentificator = identifier.Key
                            };
                        }
                    }
                }
            }
            // Diagnostic settings are pushed to the instance on every call, whether it was
            // created, rebuilt or only repositioned.
            instance.EnableDiagnosticOnStartup = EnableDiagnosticOnStartup;
            instance.DiagnosticDataCleanInterval =  DiagnosticDataCleanInterval;
            
            return instance;
        }

        /// <summary>
        /// Clones the board's own data into a MonitoringBoardInstance, links it back to this board,
        /// and copies the startup-diagnostic flag and view state. DiagnosticDataCleanInterval is
        /// set later by EnsureInstance.
        /// </summary>
        private MonitoringBoardInstance CreateInstance()
        {
            var instance = (MonitoringBoardInstance)new XpoCloner().CloneTo(this, typeof(MonitoringBoardInstance));

            instance.MonitoringBoard = this;
            instance.EnableDiagnosticOnStartup = EnableDiagnosticOnStartup;
            instance.BaseMonitoringBoardInfo.HorizontalPosition = this.BaseMonitoringBoardInfo.HorizontalPosition;
            instance.BaseMonitoringBoardInfo.VerticalPosition = this.BaseMonitoringBoardInfo.VerticalPosition;
            instance.BaseMonitoringBoardInfo.ZoomFactor = this.BaseMonitoringBoardInfo.ZoomFactor;
            return instance;
        }

        void ISerializableToJson.LoadFromJsonNode(JsonNode jsonNode)
        {
            // Read generic resources ignore already loaded ones
            var resourcesSection = (JsonArray)jsonNode["Resources"]!;
            // An absent section yields null, so the loop is skipped. A present value that is not
            // an array fails at the cast.
            if (resourcesSection != null)
            {
                foreach (JsonNode item in resourcesSection)
                {
                    MonitoringBoardJsonHelper.EnsurePersistentObjectFromJsonNode(ElrivioSession, item, typeof(Resource));
                }
            }

            var dataSourcesSection = (JsonArray)jsonNode["DataSources"]!;
            if (dataSourcesSection != null)
            {
                foreach (JsonNode item in dataSourcesSection)
                {
                    // Data sources have several concrete types, so each item must name its type in
                    // __ObjectType. An item without it stops the whole load.
                    string? objectTypeName = item["__ObjectType"]?.GetValue<string>();
                    if (objectTypeName == null)
                        throw new InvalidOperationException(
                            "Processed JSON data does not contains DataSoruce type property. Property __ObjectType is mandatory in DataSource segment.");
                    var objectTypeInfo = XpoCache.FindTypeInfo(objectTypeName, true);
                    MonitoringBoardJsonHelper.EnsurePersistentObjectFromJsonNode(ElrivioSession, item, objectTypeInfo.Type);
                }
            }

            var measurementUnitSection = (JsonArray)jsonNode["MeasurementUnits"]!;
            if (measurementUnitSection != null)
            {
                foreach (JsonNode item in measurementUnitSection)
                {
                    MonitoringBoardJsonHelper.EnsurePersistentObjectFromJsonNode(ElrivioSession, item, typeof(MeasurementUnit));
                }
            }
            
            var metricSection = (JsonArray)jsonNode["Metrics"]!;
            if (metricSection != null)
            {
                foreach (JsonNode item in metricSection)
                {
                    MonitoringBoardJsonHelper.EnsurePersistentObjectFromJsonNode(ElrivioSession, item, typeof(Metric));
                }
            }
            
            // Read notification templates
            var templates = (JsonArray)jsonNode["NotificationTemplates"]!;
            if (templates != null)
            {
                foreach (JsonNode item in templates)
                {
                    MonitoringBoardJsonHelper.EnsurePersistentObjectFromJsonNode(ElrivioSession, item, typeof(MonitoringNotificationTemplate));
                }
            }
            
            // Read DefaultResource
            var resourceCode = jsonNode[DefaultResourcePropertyName]?.GetValue<string>();
            if (resourceCode != null)
            {
                // The default resource is looked up by Code among the objects in the transaction,
                // which include the resources ensured above.
                DefaultResource = ElrivioSession.FindObjectInTransaction<Resource>(i => i.Code == resourceCode);
            }
            
            // create all processing nodes
            foreach (JsonNode item in (JsonArray)jsonNode[ProcessingNodesPropertyName]!)
            {
                // Node are hosted on one monitoring board so there is no need to check nodes existence
                var type = MonitoringBoardJsonHelper.GetObjectTypeFromJsonNode(item, ElrivioSession.UnitOfWorkFactory, nameof(ProcessingNode.ProcessingNodeType));
                var node = (ProcessingNode)MonitoringBoardJsonHelper.CreatePersistentObjectFromJsonNode(ElrivioSession, item, type);
                node.MonitoringBoard = this;
            }
            
            // Create all processing flows using pre-created node references per unique code
            foreach (JsonNode item in (JsonArray)jsonNode["ProcessingFlows"]!)
            {
                // Flows are hosted on one monitortin board too so there is no need to check flow existence too
                _ = (ProcessingFlow)MonitoringBoardJsonHelper.CreatePersistentObjectFromJsonNode(ElrivioSession, item, typeof(ProcessingFlow));
            }
            
            // These scalar keys are optional. When a key is absent, the current value is kept.
            if (jsonNode[EnableDiagnosticOnStartupPropertyName] != null)
            {
                EnableDiagnosticOnStartup = jsonNode[EnableDiagnosticOnStartupPropertyName]!.GetValue<bool>();
            }
            
            if (jsonNode[DiagnosticDataCleanIntervalPropertyName] != null)
            {
                DiagnosticDataCleanInterval =  jsonNode[DiagnosticDataCleanIntervalPropertyName]!.GetValue<double>();
            }

            if (jsonNode["HorizontalPosition"] != null)
            {
                this.BaseMonitoringBoardInfo.HorizontalPosition = jsonNode["HorizontalPosition"]!.GetValue<float>();
            }

            if (jsonNode["VerticalPosition"] != null)
            {
                this.BaseMonitoringBoardInfo.VerticalPosition = jsonNode["VerticalPosition"]!.GetValue<float>();
            }

            if (jsonNode["ZoomFactor"] != null)
            {
                this.BaseMonitoringBoardInfo.ZoomFactor = jsonNode["ZoomFactor"]!.GetValue<float>();
            }
        }
        
        /// <summary>
        /// Writes the board's own fields, then the shared objects collected from its nodes, then
        /// nodes and flows. This is the section set LoadFromJsonNode reads.
        /// </summary>
        JsonObject ISerializableToJson.ToJsonObject()
        {
            var jsonObject = MonitoringBoardJsonHelper.CreateJsonObject(this);
            jsonObject[EnableDiagnosticOnStartupPropertyName] = EnableDiagnosticOnStartup;
            jsonObject[DiagnosticDataCleanIntervalPropertyName] = DiagnosticDataCleanInterval;
            jsonObject["HorizontalPosition"] = BaseMonitoringBoardInfo.HorizontalPosition;
            jsonObject["VerticalPosition"] = BaseMonitoringBoardInfo.VerticalPosition;
            jsonObject["ZoomFactor"] = BaseMonitoringBoardInfo.ZoomFactor;
            
            AddResourcesToJson(jsonObject);
            AddDataSourcesToJson(jsonObject);
            AddMeasurementUnits(jsonObject);
            AddMetrics(jsonObject);
            AddNotificationTemplatesToJson(jsonObject);

            // processing nodes are ordered by Id
            var nodes = new JsonArray();
            // Ordering by Id makes repeated exports of the same board produce the same node order.
            foreach (var node in ProcessingNodes.OrderBy(i => i.Id))
            {
                var jn = node.ToJsonObject();
                nodes.Add(jn);
            }
            jsonObject[ProcessingNodesPropertyName] = nodes;
            
            // processing flows are ordered by Id. 
            var flows = new JsonArray();
            // Flows are selected by a query on their input node's board rather than a collection
            // on the board, and are ordered by Id.
            foreach (var flow in new ElrivioXPQuery<ProcessingFlow>(ElrivioSession).Where(i => i.ProcessingFlowInput.InputToNode.MonitoringBoard == this).OrderBy(i => i.Id))
            {
                var jn = flow.ToJsonObject();
                flows.Add(jn);
            }
            jsonObject["ProcessingFlows"] = flows;
            
            return jsonObject;
        }
        
        /// <summary>
        /// The HashSet writes a data source used by several nodes only once, sorted by Id.
        /// </summary>
        private void AddDataSourcesToJson(JsonObject jsonObject)
        {
            var dataSources = new HashSet<DataSource>();
            ProcessingNodes.OfType<IDataSourceProvider>().ForEach(i => dataSources.AddIfNotNullOrDeleted(i.DataSource));
            var arr = new JsonArray();
            foreach (var item in dataSources.OrderBy(i => i.Id))
            {
                var jn = item.ToJsonObject();
                arr.Add(jn);
            }
            jsonObject["DataSources"] = arr;
        }
        
        /// <summary>
        /// Collects the templates referenced by notification nodes, each written once and sorted by
        /// Id.
        /// </summary>
        private void AddNotificationTemplatesToJson(JsonObject jsonObject)
        {
            var templates = new HashSet<MonitoringNotificationTemplate>();
            ProcessingNodes.OfType<NotificationNode>().ForEach(i => templates.AddIfNotNullOrDeleted(i.NotificationTemplate));
            var arr = new JsonArray();
            foreach (var item in templates.OrderBy(i => i.Id))
            {
                var jn = item.ToJsonObject();
                arr.Add(jn);
            }
            jsonObject["NotificationTemplates"] = arr;            
        }

        /// <summary>
        /// Resources come from three places: the default resource, every node's Resource, and the
        /// resource of each signal storage's metric.
        /// </summary>
        private void AddResourcesToJson(JsonObject jsonObject)
        {
            var resources = new HashSet<Resource>(5);
            resources.AddIfNotNullOrDeleted(DefaultResource);
            ProcessingNodes.ForEach(i => resources.AddIfNotNullOrDeleted(i.Resource));
            ProcessingNodes.OfType<SignalStorage>().ForEach(i => resources.AddIfNotNullOrDeleted(i.Metric?.Resource));
            var arr = new JsonArray();
            foreach (var item in resources.OrderBy(i => i.Id))
            {
                var jn = item.ToJsonObject();
                arr.Add(jn); 
            }
            jsonObject["Resources"] = arr;            
        }

        /// <summary>
        /// Only metrics referenced by signal storages are exported.
        /// </summary>
        private void AddMetrics(JsonObject jsonObject)
        {
            var metrics = new HashSet<Metric>();
            ProcessingNodes.OfType<SignalStorage>().ForEach(i => metrics.AddIfNotNullOrDeleted(i.Metric));
            
            var arr = new JsonArray();
            foreach (ISerializableToJson item in metrics.OrderBy(i => i.Id))
            {
                var jn = item.ToJsonObject();
                arr.Add(jn);
            }
            jsonObject["Metrics"] = arr;            
        }
        
        
        /// <summary>
        /// Units come from signal storage metrics and from SqlReader nodes, merged into one set so
        /// a shared unit appears once.
        /// </summary>
        private void AddMeasurementUnits(JsonObject jsonObject)
        {
            var list = new HashSet<MeasurementUnit>();
            ProcessingNodes.OfType<SignalStorage>().ForEach(i => list.AddIfNotNullOrDeleted(i.Metric?.MeasurementUnit));
            ProcessingNodes.OfType<SqlReader>().ForEach(i => list.AddIfNotNullOrDeleted(i.MeasurementUnit));
            var arr = new JsonArray();
            foreach (ISerializableToJson item in list.OrderBy(i => i.Id))
            {
                var jn = item.ToJsonObject();
                arr.Add(jn);
            }
            jsonObject["MeasurementUnits"] = arr;            
        }
        #endregion
    }
}
