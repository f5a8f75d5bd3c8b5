/*
 * Builds a fixed catalogue of processing node kinds when the type is first used and answers
 * questions about it. The static constructor creates seven group descriptors and twenty-three node
 * descriptors. Each node descriptor names its node class, its input and output types, four link
 * flags and an optional diagram shape. InitProcessingNodeDetails then attaches each descriptor to
 * a group, resolves its ProcessingNodeType value and stores it in a map keyed by node class.
 * GetPossibleInputs and GetPossibleOutputs match one class's link flags against every registered
 * class, and the lookup methods read the same map.
 */
using DevExpress.Persistent.Base.General;
using DevExpress.Xpo.Helpers;
using VELTETOR.Utils;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace VELTETOR.BOMES.Persistent.FactoryData
{
    public static class ProcessingNodeSetup
    {
        /// <summary>
        /// Each group descriptor pairs a group name with a display colour. It is assigned once in
        /// the static constructor and the same instance is shared by every node registered into
        /// that group.
        /// </summary>
        internal static readonly ProcessingNodeGroupDetail ReadersGroupDetail;
        internal static readonly ProcessingNodeGroupDetail ProvidersGroupDetail;
        internal static readonly ProcessingNodeGroupDetail ListenersGroupDetail;
        internal static readonly ProcessingNodeGroupDetail PublishersGroupDetail;
        internal static readonly ProcessingNodeGroupDetail FlowAndProcessingGroupDetail;
        internal static readonly ProcessingNodeGroupDetail DevelopmentAndDiagnosticsGroupDetail;
        internal static readonly ProcessingNodeGroupDetail StorageGroupDetail;

        /// <summary>
        /// There is one descriptor per node class. A pull link from a source to a target needs
        /// target.CanPullFromSourceNode and source.CanTargetPullFromThisNode. A push link needs
        /// source.CanPushToTargetNode and target.CanSourcePushToThisNode. GetPossibleInputs and
        /// GetPossibleOutputs pair the flags in exactly this way.
        /// </summary>
        internal static readonly ProcessingNodeDetail ModbusReaderDetail;
        internal static readonly ProcessingNodeDetail MTConnectReaderDetail;
        internal static readonly ProcessingNodeDetail OpcUaReaderDetail;
        internal static readonly ProcessingNodeDetail Snap7ReaderDetail;
        internal static readonly ProcessingNodeDetail SnmpReaderDetail;
        internal static readonly ProcessingNodeDetail ZapsiReaderDetail;
        internal static readonly ProcessingNodeDetail IEC104ListenerDetail;
        internal static readonly ProcessingNodeDetail MqttListenerDetail;
        internal static readonly ProcessingNodeDetail MqttPublisherDetail;
        internal static readonly ProcessingNodeDetail RunnerHealthNodeDetail;
        internal static readonly ProcessingNodeDetail PerformanceCounterProviderDetail;
        internal static readonly ProcessingNodeDetail SineSignalProviderDetail;
        internal static readonly ProcessingNodeDetail SqlReaderDetail;
        internal static readonly ProcessingNodeDetail HttpReaderDetail;
        internal static readonly ProcessingNodeDetail SunriseSunsetProviderDetail;
        internal static readonly ProcessingNodeDetail DigitalSignalTransformationDetail;
        internal static readonly ProcessingNodeDetail SignalForwarderDetail;
        internal static readonly ProcessingNodeDetail FunctionNodeDetail;
        internal static readonly ProcessingNodeDetail FilterNodeDetail;
        internal static readonly ProcessingNodeDetail RangeNodeDetail;
        internal static readonly ProcessingNodeDetail RateLimitNodeDetail;
        internal static readonly ProcessingNodeDetail NotificationNodeDetail;
        internal static readonly ProcessingNodeDetail SignalStorageDetail;

        /// <summary>
        /// The registry is keyed by the exact node class, so a subclass of a registered class finds
        /// nothing. The property initializer runs before the static constructor body, so the map
        /// already exists when registration starts.
        /// </summary>
        private static Dictionary<Type, ProcessingNodeDetail> ProcessingNodeDetails { get; } = new Dictionary<Type, ProcessingNodeDetail>();
        private static Dictionary<string, ProcessingNodeGroupDetail> ProcessingNodeGroupDetails { get; } = new Dictionary<string, ProcessingNodeGroupDetail>();

        /// <summary>
        /// Every descriptor field must be assigned before InitProcessingNodeDetails runs at the
        /// end, because registration reads ProcessingNodeSystemType from each one and a null field
        /// throws NullReferenceException. An exception anywhere here reaches callers as a
        /// TypeInitializationException, and every later access to the class throws it again.
        /// </summary>
        static ProcessingNodeSetup()
        {
            // READERS
            ReadersGroupDetail = new ProcessingNodeGroupDetail("Readers", Color.FromArgb(0x60, 0xB0, 0xDC));
            ProvidersGroupDetail = new ProcessingNodeGroupDetail("Providers", Color.FromArgb(0x00, 0x64, 0x8C));
            ListenersGroupDetail = new ProcessingNodeGroupDetail("Listeners", Color.FromArgb(0x85, 0x00, 0xDE));

            PublishersGroupDetail = new ProcessingNodeGroupDetail("Publishers", Color.FromArgb(0x82, 0x18, 0x7B));
            FlowAndProcessingGroupDetail = new ProcessingNodeGroupDetail("FlowAndProcessing", Color.FromArgb(0x2D, 0x9D, 0x27));
            DevelopmentAndDiagnosticsGroupDetail = new ProcessingNodeGroupDetail("DevelopmentAndDiagnostics", Color.FromArgb(0x18, 0xBA, 0xA6));
            StorageGroupDetail = new ProcessingNodeGroupDetail("Storage", Color.FromArgb(0xBE, 0x5A, 0x00));

            // Reader descriptors allow no incoming link of either kind and can only push onward,
            // so they act as sources of a flow. They set no Shape and keep whatever default
            // ProcessingNodeDetail gives that property.
            ModbusReaderDetail = new ProcessingNodeDetail("MDS")
            {
                ProcessingNodeSystemType = typeof(ModbusReader),
                InputType = typeof(ProcessingFlowInput),
                OutputType = typeof(ProcessingFlowOutput),
                CanPullFromSourceNode = false,
                CanSourcePushToThisNode = false,
                CanTargetPullFromThisNode = false,
                CanPushToTargetNode = true,
            };
            MTConnectReaderDetail = new ProcessingNodeDetail("MTC")
            {
                ProcessingNodeSystemType = typeof(MTConnectReader),
                InputType = typeof(ProcessingFlowInput),
                OutputType = typeof(ProcessingFlowOutput),
                CanPullFromSourceNode = false,
                CanSourcePushToThisNode = false,
                CanTargetPullFromThisNode = false,
                CanPushToTargetNode = true,
            };
            OpcUaReaderDetail = new ProcessingNodeDetail("OPC")
            {
                ProcessingNodeSystemType = typeof(OpcUaReader),
                InputType = typeof(ProcessingFlowInput),
                OutputType = typeof(ProcessingFlowOutput),
                CanPullFromSourceNode = false,
                CanSourcePushToThisNode = false,
                CanTargetPullFromThisNode = false,
                CanPushToTargetNode = true,
            };
            Snap7ReaderDetail = new ProcessingNodeDetail("SP7")
            {
                ProcessingNodeSystemType = typeof(Snap7Reader),
                InputType = typeof(ProcessingFlowInput),
                OutputType = typeof(ProcessingFlowOutput),
                CanPullFromSourceNode = false,
                CanSourcePushToThisNode = false,
                CanTargetPullFromThisNode = false,
                CanPushToTargetNode = true,
            };
            SnmpReaderDetail = new ProcessingNodeDetail("SNP")
            {
                ProcessingNodeSystemType = typeof(SnmpReader),
                InputType = typeof(ProcessingFlowInput),
                OutputType = typeof(ProcessingFlowOutput),
                CanPullFromSourceNode = false,
                CanSourcePushToThisNode = false,
                CanTargetPullFromThisNode = false,
                CanPushToTargetNode = true,
            };
            ZapsiReaderDetail = new ProcessingNodeDetail("ZPS")
            {
                ProcessingNodeSystemType = typeof(ZapsiReader),
                InputType = typeof(ProcessingFlowInput),
                OutputType = typeof(ProcessingFlowOutput),
                CanPullFromSourceNode = false,
                CanSourcePushToThisNode = false,
                CanTargetPullFromThisNode = false,
                CanPushToTargetNode = true,
            };

            // LISTENERS
            IEC104ListenerDetail = new ProcessingNodeDetail("IEL")
            {
                ProcessingNodeSystemType = typeof(IEC104Listener),
                InputType = typeof(ProcessingFlowInput),
                OutputType = typeof(NamedNodeOutput),
                CanPullFromSourceNode = false,
                CanSourcePushToThisNode = false,
                CanTargetPullFromThisNode = false,
                CanPushToTargetNode = true,
                Shape = "ArrowShapes.QuadArrowBlock",
            };
            // Like the IEC104 listener above, this is a pure source. Its output type is
            // NamedNodeOutput rather than ProcessingFlowOutput.
            MqttListenerDetail = new ProcessingNodeDetail("MQL")
            {
                ProcessingNodeSystemType = typeof(MqttListener),
                InputType = typeof(ProcessingFlowInput),
                OutputType = typeof(NamedNodeOutput),
                CanPullFromSourceNode = false,
                CanSourcePushToThisNode = false,
                CanTargetPullFromThisNode = false,
                CanPushToTargetNode = true,
                Shape = "ArrowShapes.QuadArrowBlock",
            };
            // The publisher mirrors a reader: it accepts links by pull and by push but offers
            // neither to targets. GetPossibleOutputs therefore returns an empty set for it, and it
            // can only end a flow.
            MqttPublisherDetail = new ProcessingNodeDetail("MSP")
            {
                ProcessingNodeSystemType = typeof(MqttPublisher),
                InputType = typeof(ProcessingFlowInput),
                OutputType = typeof(ProcessingFlowOutput),
                CanPullFromSourceNode = true,
                CanSourcePushToThisNode = true,
                CanTargetPullFromThisNode = false,
                CanPushToTargetNode = false,
                Shape = "ArrowShapes.QuadArrowBlock",
            };

            // The group is not decided by where a descriptor sits in this constructor. This one is
            // registered into the development and diagnostics group.
            RunnerHealthNodeDetail = new ProcessingNodeDetail("SSP")
            {
                ProcessingNodeSystemType = typeof(RunnerHealthNode),
                InputType = typeof(ProcessingFlowInput),
                OutputType = typeof(ProcessingFlowOutput),
                CanPullFromSourceNode = false,
                CanSourcePushToThisNode = false,
                CanTargetPullFromThisNode = false,
                CanPushToTargetNode = true,
            };
            PerformanceCounterProviderDetail = new ProcessingNodeDetail("PCP")
            {
                ProcessingNodeSystemType = typeof(PerformanceCounterProvider),
                InputType = typeof(ProcessingFlowInput),
                OutputType = typeof(ProcessingFlowOutput),
                CanPullFromSourceNode = false,
                CanSourcePushToThisNode = false,
                CanTargetPullFromThisNode = false,
                CanPushToTargetNode = true,
            };
            SineSignalProviderDetail = new ProcessingNodeDetail("SIN")
            {
                ProcessingNodeSystemType = typeof(SineSignalProvider),
                InputType = typeof(ProcessingFlowInput),
                OutputType = typeof(ProcessingFlowOutput),
                CanPullFromSourceNode = false,
                CanSourcePushToThisNode = false,
                CanTargetPullFromThisNode = false,
                CanPushToTargetNode = true,
                Shape = "SDLDiagramShapes.Document",
            };
            // SqlReader and HttpReader are registered into the readers group by
            // InitProcessingNodeDetails, whatever block they appear in here.
            SqlReaderDetail = new ProcessingNodeDetail("SQL")
            {
                ProcessingNodeSystemType = typeof(SqlReader),
                InputType = typeof(ProcessingFlowInput),
                OutputType = typeof(ProcessingFlowOutput),
                CanPullFromSourceNode = false,
                CanSourcePushToThisNode = false,
                CanTargetPullFromThisNode = false,
                CanPushToTargetNode = true,
                Shape = "SDLDiagramShapes.Decision1",
            };
            HttpReaderDetail = new ProcessingNodeDetail("HTR")
            {
                ProcessingNodeSystemType = typeof(HttpReader),
                InputType = typeof(ProcessingFlowInput),
                OutputType = typeof(ProcessingFlowOutput),
                CanPullFromSourceNode = false,
                CanSourcePushToThisNode = false,
                CanTargetPullFromThisNode = false,
                CanPushToTargetNode = true,
                Shape = "SDLDiagramShapes.MessageToUser",
            };
            SunriseSunsetProviderDetail = new ProcessingNodeDetail("SUN")
            {
                ProcessingNodeSystemType = typeof(SunriseSunsetProvider),
                InputType = typeof(ProcessingFlowInput),
                OutputType = typeof(ProcessingFlowOutput),
                CanPullFromSourceNode = false,
                CanSourcePushToThisNode = false,
                CanTargetPullFromThisNode = false,
                CanPushToTargetNode = true,
                Shape = "BasicShapes.Star24",
            };
            // This node pulls from a source but refuses pushed input. GetPossibleInputs with push
            // only returns an empty set for it. With pull it returns the classes that let targets
            // pull, which in this table is only SignalStorage.
            DigitalSignalTransformationDetail = new ProcessingNodeDetail("DST")
            {
                ProcessingNodeSystemType = typeof(DigitalSignalTransformation),
                InputType = typeof(FunctionNodeInput),
                OutputType = typeof(ProcessingFlowOutput),
                CanPullFromSourceNode = true,
                CanSourcePushToThisNode = false,
                CanTargetPullFromThisNode = false,
                CanPushToTargetNode = true,
                Shape = "BasicFlowchartShapes.Custom3",
            };
            // This is a pure source like the readers, with a shape of its own.
            SignalForwarderDetail = new ProcessingNodeDetail("FWD")
            {
                ProcessingNodeSystemType = typeof(SignalForwarder),
                InputType = typeof(ProcessingFlowInput),
                OutputType = typeof(ProcessingFlowOutput),
                CanPullFromSourceNode = false,
                CanSourcePushToThisNode = false,
                CanTargetPullFromThisNode = false,
                CanPushToTargetNode = true,
                Shape = "SDLDiagramShapes.MessageToUser",
            };
            // FunctionNode is the only descriptor that pulls, accepts pushes and pushes onward.
            // Example: GetPossibleInputs(typeof(FunctionNode)) unions SignalStorage, the only
            // class allowing targets to pull, with the 21 classes that push. That gives 21 types,
            // because SignalStorage is already among them, and FunctionNode itself is included.
            FunctionNodeDetail = new ProcessingNodeDetail("FNC")
            {
                ProcessingNodeSystemType = typeof(FunctionNode),
                InputType = typeof(FunctionNodeInput),
                OutputType = typeof(NamedNodeOutput),
                CanPullFromSourceNode = true,
                CanSourcePushToThisNode = true,
                CanTargetPullFromThisNode = false,
                CanPushToTargetNode = true,
                Shape = "BasicShapes.Octagon",
            };
            // Filter, range, rate limit and notification nodes accept only pushed input. The
            // notification node also offers no outgoing link, so like the publisher it can only
            // end a flow.
            FilterNodeDetail = new ProcessingNodeDetail("FTR")
            {
                ProcessingNodeSystemType = typeof(FilterNode),
                InputType = typeof(ProcessingFlowInput),
                OutputType = typeof(ProcessingFlowOutput),
                CanPullFromSourceNode = false,
                CanSourcePushToThisNode = true,
                CanTargetPullFromThisNode = false,
                CanPushToTargetNode = true,
                Shape = "BasicShapes.Cross",
            };
            RangeNodeDetail = new ProcessingNodeDetail("RNG")
            {
                ProcessingNodeSystemType = typeof(RangeNode),
                InputType = typeof(ProcessingFlowInput),
                OutputType = typeof(ProcessingFlowOutput),
                CanPullFromSourceNode = false,
                CanSourcePushToThisNode = true,
                CanTargetPullFromThisNode = false,
                CanPushToTargetNode = true,
                Shape = "BasicShapes.Cross",
            };
            RateLimitNodeDetail = new ProcessingNodeDetail("RLM")
            {
                ProcessingNodeSystemType = typeof(RateLimitNode),
                InputType = typeof(ProcessingFlowInput),
                OutputType = typeof(ProcessingFlowOutput),
                CanPullFromSourceNode = false,
                CanSourcePushToThisNode = true,
                CanTargetPullFromThisNode = false,
                CanPushToTargetNode = true,
                Shape = "BasicShapes.Cross",
            };
            NotificationNodeDetail = new ProcessingNodeDetail("NTF")
            {
                ProcessingNodeSystemType = typeof(NotificationNode),
                InputType = typeof(ProcessingFlowInput),
                OutputType = typeof(ProcessingFlowOutput),
                CanPullFromSourceNode = false,
                CanSourcePushToThisNode = true,
                CanTargetPullFromThisNode = false,
                CanPushToTargetNode = false,
                Shape = "BasicShapes.Cross",
            };

            // STORAGE
            SignalStorageDetail = new ProcessingNodeDetail("SST")
            {
                ProcessingNodeSystemType = typeof(SignalStorage),
                InputType = typeof(ProcessingFlowInput),
                OutputType = typeof(ProcessingFlowOutput),
                CanPullFromSourceNode = false,
                CanSourcePushToThisNode = true,
                CanTargetPullFromThisNode = true,
                CanPushToTargetNode = true,
                Shape = "BasicShapes.Can",
            };

            // This must remain the last step, after every descriptor above has been constructed.
            InitProcessingNodeDetails();
        }

        /// <summary>
        /// Assigns each descriptor to a group, fills its ProcessingNodeType and adds it to
        /// ProcessingNodeDetails. Each of the 23 descriptor fields is registered exactly once.
        /// Registering a class twice makes Dictionary.Add throw ArgumentException. A descriptor
        /// left out is reported as not registered by GetProcessingNodeDetail and never appears in
        /// GetPossibleInputs or GetPossibleOutputs results.
        /// </summary>
        private static void InitProcessingNodeDetails()
        {
            void RegisterProcessingNodeDetail(ProcessingNodeDetail processingNodeDetail, ProcessingNodeGroupDetail processingNodeGroupDetail)
            {
                ProcessingNodeType processingNodeType;
                // The enum member must match the class name exactly, with case. For example,
                // typeof(ModbusReader).Name is "ModbusReader", so ProcessingNodeType needs a
                // ModbusReader member or type initialization fails with this exception.
                if (!System.Enum.TryParse<ProcessingNodeType>(processingNodeDetail.ProcessingNodeSystemType.Name, out processingNodeType))
                    throw new InvalidOperationException("Unable to find processing node type in the ProcessingNodeType enumeration. In case you added new ProcessingNode class, do not forget to add respective item to this enumeration.");

                processingNodeDetail.ProcessingNodeType = processingNodeType;
                processingNodeDetail.ProcessingNodeGroupDetail = processingNodeGroupDetail;
                ProcessingNodeDetails.Add(processingNodeDetail.ProcessingNodeSystemType, processingNodeDetail);
            }

            #region READERS GROUP
            // The group a descriptor belongs to is fixed only by the group argument of these
            // calls. Their order does not affect lookups.
            RegisterProcessingNodeDetail(SnmpReaderDetail, ReadersGroupDetail);
            RegisterProcessingNodeDetail(ZapsiReaderDetail, ReadersGroupDetail);
            RegisterProcessingNodeDetail(MTConnectReaderDetail, ReadersGroupDetail);
            RegisterProcessingNodeDetail(OpcUaReaderDetail, ReadersGroupDetail);
            RegisterProcessingNodeDetail(Snap7ReaderDetail, ReadersGroupDetail);
            RegisterProcessingNodeDetail(ModbusReaderDetail, ReadersGroupDetail);
            RegisterProcessingNodeDetail(SqlReaderDetail, ReadersGroupDetail);
            RegisterProcessingNodeDetail(HttpReaderDetail, ReadersGroupDetail);
            #endregion

            #region PROVIDERS GROUP
            RegisterProcessingNodeDetail(SunriseSunsetProviderDetail, ProvidersGroupDetail);
            RegisterProcessingNodeDetail(SineSignalProviderDetail, ProvidersGroupDetail);
            #endregion

            #region LISTENERS GROUP
            RegisterProcessingNodeDetail(IEC104ListenerDetail, ListenersGroupDetail);
            RegisterProcessingNodeDetail(MqttListenerDetail, ListenersGroupDetail);
            #endregion

            #region PUBLISHERS GROUP
            RegisterProcessingNodeDetail(MqttPublisherDetail, PublishersGroupDetail);
            #endregion

            #region FUNCTIONS AND PROCESSING GROUP
            RegisterProcessingNodeDetail(FunctionNodeDetail, FlowAndProcessingGroupDetail);
            RegisterProcessingNodeDetail(FilterNodeDetail, FlowAndProcessingGroupDetail);
            RegisterProcessingNodeDetail(RangeNodeDetail, FlowAndProcessingGroupDetail);
            RegisterProcessingNodeDetail(DigitalSignalTransformationDetail, FlowAndProcessingGroupDetail);
            RegisterProcessingNodeDetail(RateLimitNodeDetail, FlowAndProcessingGroupDetail);
            RegisterProcessingNodeDetail(NotificationNodeDetail, FlowAndProcessingGroupDetail);
            #endregion

            #region STORAGE GROUP
            RegisterProcessingNodeDetail(SignalStorageDetail, StorageGroupDetail);
            #endregion

            #region DEVELOPMENT AND DIAGNOSTICS GROUP
            RegisterProcessingNodeDetail(RunnerHealthNodeDetail, DevelopmentAndDiagnosticsGroupDetail);
            RegisterProcessingNodeDetail(PerformanceCounterProviderDetail, DevelopmentAndDiagnosticsGroupDetail);
            RegisterProcessingNodeDetail(SignalForwarderDetail, DevelopmentAndDiagnosticsGroupDetail);
            #endregion
        }

        /// <summary>
        /// Returns the node classes that may be linked as a source of processingNodeType. The pull
        /// and push arguments switch off each link kind independently, and with both false the set
        /// is always empty. A null type gives an empty set. An unregistered non-null type makes the
        /// dictionary indexer throw KeyNotFoundException rather than the InvalidOperationException
        /// raised by GetProcessingNodeDetail.
        /// </summary>
        public static HashSet<Type> GetPossibleInputs(Type processingNodeType, bool pull = true, bool push = true)
        {
            // The set removes duplicates when a class qualifies through both pull and push.
            var result = new HashSet<Type>();
            if (processingNodeType is null)
                return result;

            var detail = ProcessingNodeDetails[processingNodeType];
            if (detail.CanPullFromSourceNode && pull)
                result.AddRange(ProcessingNodeDetails.Values.Where(x => x.CanTargetPullFromThisNode).Select(x => x.ProcessingNodeSystemType));
            // Example: FilterNode does not pull, so only this branch runs. It adds the 21 classes
            // whose CanPushToTargetNode is true, which is every class except MqttPublisher and
            // NotificationNode.
            if (detail.CanSourcePushToThisNode && push)
                result.AddRange(ProcessingNodeDetails.Values.Where(x => x.CanPushToTargetNode).Select(x => x.ProcessingNodeSystemType));
            return result;
        }

        /// <summary>
        /// Mirrors GetPossibleInputs for targets, but without switches, so both link kinds are
        /// always considered. Example: SignalStorage allows pull and push. It gets the three
        /// classes that pull (MqttPublisher, DigitalSignalTransformation, FunctionNode) plus the
        /// seven that accept pushes, eight distinct classes once duplicates are removed, itself
        /// included.
        /// </summary>
        public static HashSet<Type> GetPossibleOutputs(Type processingNodeType)
        {
            var result = new HashSet<Type>();

            if (processingNodeType is null)
                return result;
            else
            {
                // As in GetPossibleInputs, an unregistered non-null type throws
                // KeyNotFoundException here.
                var detail = ProcessingNodeDetails[processingNodeType];
                if (detail is not null)
                {
                    if (detail.CanTargetPullFromThisNode)
                        result.AddRange(ProcessingNodeDetails.Values.Where(x => x.CanPullFromSourceNode).Select(x => x.ProcessingNodeSystemType));
                    if (detail.CanPushToTargetNode)
                        result.AddRange(ProcessingNodeDetails.Values.Where(x => x.CanSourcePushToThisNode).Select(x => x.ProcessingNodeSystemType));
                }
            }
            return result;
        }

        /// <summary>
        /// Resolves the node's persistent class through its XPO ClassInfo and then delegates to the
        /// Type overload. A node object that does not implement IXPClassInfoProvider makes the cast
        /// throw InvalidCastException.
        /// </summary>
        public static ProcessingNodeDetail GetProcessingNodeDetail(this IProcessingNode processingNode)
        {
            return GetProcessingNodeDetail(((IXPClassInfoProvider)processingNode).ClassInfo.ClassType);
        }

        /// <summary>
        /// An unregistered type throws InvalidOperationException naming the type. A null type makes
        /// TryGetValue throw ArgumentNullException.
        /// </summary>
        public static ProcessingNodeDetail GetProcessingNodeDetail(this Type processingNodeType)
        {
            // The static constructor has normally already filled the map, so this runs only when
            // the map is empty.
            if (ProcessingNodeDetails.Count == 0)
                InitProcessingNodeDetails();
            if (!ProcessingNodeDetails.TryGetValue(processingNodeType, out ProcessingNodeDetail processingNodeDetail))
                throw new InvalidOperationException($"Processing node type {processingNodeType.FullName} is not registered.");

            return processingNodeDetail;
        }

        public static IEnumerable<ProcessingNodeDetail> GetAllProcessingNodeDetails()
        {
            if (ProcessingNodeDetails.Count == 0)
                InitProcessingNodeDetails();
            // Returns the registry's live Values view, not a copy.
            return ProcessingNodeDetails.Values;
        }
    }
}
