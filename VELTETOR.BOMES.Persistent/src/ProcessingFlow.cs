/*
 * Stores and manages a persisted flow that links one processing node's output to another node's
 * input, and records whether data moves by push or pull. The two ends are aggregated one-to-one
 * objects. Their setters keep each end's back-reference to this flow in sync. The flow type is
 * worked out from what both ends support, and push and pull calls are passed on to the input and
 * output ends. Lifecycle hooks set identity and owner when the object is created, stamp audit
 * fields on save, build History on load and detach both ends on delete. Changes to key members
 * trigger board versioning and a validity refresh, and the object round-trips through JSON.
 */
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.XtraPrinting;
using DevExpress.Xpo;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.BOMES.Persistent.FactoryData.Interactions;
using VELTETOR.BOMES.Persistent.FactoryData.Json;
using VELTETOR.BOMES.Persistent.Localization;
using VELTETOR.BOMES.Persistent.UserInterface.Diagrams;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.BusinessModelling.UI;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Utils;
using VELTETOR.Utils.Converters;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

#pragma warning disable CS0618
namespace VELTETOR.BOMES.Persistent
{
    /// <summary>
    /// DeferredDeletion means a delete only marks the row through the XPO GCRecord column. That is
    /// why the unique indexes on Guid and IdOriginal include GCRecord, so a deleted row does not
    /// clash with a live one.
    /// </summary>
    [DeferredDeletion(true)]
    [ModelDefault("IsVisibleInDashboards", "True")]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public sealed class ProcessingFlow : ElrivioBaseObject, IProcessingFlow, IMonitoringBoardMember, ISerializableToJson, IDiagramPersistentObject, IInt32RootObject
    {
        /// <summary>
        /// Matches the literal true assigned in AfterConstructionInternal. The two are separate, so
        /// changing this constant does not change the initial value.
        /// </summary>
        public const bool IsActiveDefaultValue = true;

        /// <summary>
        /// Matches the literal true assigned in AfterConstructionInternal. Changing this constant
        /// alone has no effect on new objects.
        /// </summary>
        public const bool IsLastProcessingCompletedDefaultValue = true;

        #region Fields

        /// <summary>
        /// Persisted under the DateInsert name, but the public property only reads it. The value is
        /// written only in OnSavingInternal, through SetPropertyValue on the field.
        /// </summary>
        [DevExpress.Xpo.Persistent(DateInsertPropertyName)]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        private DateTime dateInsert;
        public const string DateInsertPropertyName = "DateInsert";

        /// <summary>
        /// Written on every save in OnSavingInternal. The public DateUpdate property has no setter.
        /// </summary>
        [DevExpress.Xpo.Persistent(DateUpdatePropertyName)]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        private DateTime dateUpdate;
        public const string DateUpdatePropertyName = "DateUpdate";

        private FlowType flowType;
        public const string FlowTypePropertyName = "FlowType";

        private Guid guid;
        public const string GuidPropertyName = "Guid";

        private int id;
        public const string IdPropertyName = "Id";

        /// <summary>
        /// Starts empty rather than null, and the setter trims every assigned value, so the
        /// property never holds surrounding whitespace.
        /// </summary>
        private string idOriginal = string.Empty;
        public const string IdOriginalPropertyName = "IdOriginal";
        public const int IdOriginalPropertySize = 255;

        private bool isActive;
        public const string IsActivePropertyName = "IsActive";

        private bool isLastProcessingCompleted;
        public const string IsLastProcessingCompletedPropertyName = "IsLastProcessingCompleted";

        private DateTime? lastProcessingDateFrom;
        public const string LastProcessingDateFromPropertyName = "LastProcessingDateFrom";

        private DateTime? lastProcessingDateTo;
        public const string LastProcessingDateToPropertyName = "LastProcessingDateTo";

        private double? lastProcessingSavingFrequency;
        public const string LastProcessingSavingFrequencyPropertyName = "LastProcessingSavingFrequency";

        private string objectLastUpdateAuthorName = string.Empty;
        public const string ObjectLastUpdateAuthorNamePropertyName = "ObjectLastUpdateAuthorName";
        public const int ObjectLastUpdateAuthorNamePropertySize = 100;

        private int? objectOwnerId;
        public const string ObjectOwnerIdPropertyName = "ObjectOwnerId";

        private string objectOwnerName = string.Empty;
        public const string ObjectOwnerNamePropertyName = "ObjectOwnerName";
        public const int ObjectOwnerNamePropertySize = 100;

        private Guid? sourceGuid;
        public const string SourceGuidPropertyName = "SourceGuid";

        /// <summary>
        /// Always assign this through ProcessingFlowInput, except while loading, so that the
        /// input's back-reference and change notifications stay consistent.
        /// </summary>
        private ProcessingFlowInput processingFlowInput;
        public const string ProcessingFlowInputPropertyName = "ProcessingFlowInput";

        /// <summary>
        /// Always assign this through ProcessingFlowOutput, except while loading, so that the
        /// output's back-reference and change notifications stay consistent.
        /// </summary>
        private ProcessingFlowOutput processingFlowOutput;
        public const string ProcessingFlowOutputPropertyName = "ProcessingFlowOutput";

        #endregion Fields

        /// <summary>
        /// Used for both new and loaded objects. Initial values are applied in
        /// AfterConstructionInternal, not here.
        /// </summary>
        public ProcessingFlow(Session session) : base(session) { }


        #region Non-persistent properties

        [MemberDesignTimeVisibility(false)]
        [NonPersistent]
        internal ProcessingFlow ClonnedSourceFlow { get; set; }

        /// <summary>
        /// Assigned only in OnLoadedCore, so it stays null on a new object that has not been loaded
        /// from storage.
        /// </summary>
        [MemberDesignTimeVisibility(false)]
        [NonPersistent]
        public ProcessingFlowHistory History { get; private set; }

        /// <summary>
        /// This and the following hidden, non-persistent getter-only properties have no initializer
        /// and nothing in this class assigns them. They always return null.
        /// </summary>
        [MemberDesignTimeVisibility(false)]
        [NonPersistent]
        [Obsolete("Toto je tu jen kvůli chybě v diagramu. Aby se bindoval.")]
        [Browsable(false)]
        public string Code
        {
            get;
        }

        [MemberDesignTimeVisibility(false)]
        [NonPersistent]
        [Obsolete("Toto je tu jen kvůli chybě v diagramu. Aby se bindoval.")]
        [Browsable(false)]
        public string Description
        {
            get;
        }

        [MemberDesignTimeVisibility(false)]
        [NonPersistent]
        [Obsolete("Toto je tu jen kvůli chybě v diagramu. Aby se bindoval.")]
        [Browsable(false)]
        public string Name
        {
            get;
        }

        [MemberDesignTimeVisibility(false)]
        [NonPersistent]
        [Obsolete("Toto je tu jen kvůli chybě v diagramu. Aby se bindoval.")]
        [Browsable(false)]
        public Resource Resource
        {
            get;
        }

        [MemberDesignTimeVisibility(false)]
        [NonPersistent]
        [Obsolete("Toto je tu jen kvůli chybě v diagramu. Aby se bindoval.")]
        [Browsable(false)]
        public Metric Metric
        {
            get;
        }

        [MemberDesignTimeVisibility(false)]
        [NonPersistent]
        [Obsolete("Toto je tu jen kvůli chybě v diagramu. Aby se bindoval.")]
        [Browsable(false)]
        public ProcessingNodeType? ProcessingNodeType
        {
            get;
        }

        [MemberDesignTimeVisibility(false)]
        [NonPersistent]
        [Obsolete("Toto je tu jen kvůli chybě v diagramu. Aby se bindoval.")]
        [Browsable(false)]
        public Metric ProcessingNodeMetric
        {
            get;
        }

        /// <summary>
        /// Reads only the output end, so ProcessingFlowOutput must be set before this is called.
        /// </summary>
        public bool IsPullMethodSupported
        {
            get => ProcessingFlowOutput.IsPullMethodSupported;
        }

        /// <summary>
        /// Reads only the input end, so ProcessingFlowInput must be set before this is called.
        /// </summary>
        public bool IsPushMethodSupported
        {
            get => ProcessingFlowInput.IsPushMethodSupported;
        }

        /// <summary>
        /// Supplies the values offered by the FlowType editor. Auto is never offered. Push is
        /// checked on the input end and Pull on the output end, in that order. For example, an
        /// input that supports push with an output that supports pull offers both Push and Pull.
        /// </summary>
        public IEnumerable<FlowType> GetAvailableFlowTypes()
        {
            if (IsPushMethodSupported)
            {
                yield return FlowType.Push;
            }

            if (IsPullMethodSupported)
            {
                yield return FlowType.Pull;
            }
        }

        /// <summary>
        /// A missing end returns a single rule. The output end is checked first, so when both ends
        /// are missing only the output rule is reported. Otherwise the two ends' rules are combined
        /// with Union, which drops duplicates.
        /// </summary>
        public IEnumerable<BrokenBoardRule> GetBrokenBoardRules()
        {
            if (ProcessingFlowOutput == null)
            {
                return new BrokenBoardRule(this, nameof(ProcessingFlowOutput) + " is missing!").ToEnumerable();
            }

            if (ProcessingFlowInput == null)
            {
                return new BrokenBoardRule(this, nameof(ProcessingFlowInput) + " is missing!").ToEnumerable();
            }

            return ProcessingFlowOutput.GetBrokenBoardRules().Union(ProcessingFlowInput.GetBrokenBoardRules());
        }

        /// <summary>
        /// Resolves the type only when it is Auto or forceUpdate is set. Push wins when both ends
        /// support it, and Pull is used when both support pull. If either end is null, or neither
        /// method is shared, FlowType keeps its current value. Example: forceUpdate true, current
        /// Pull, both ends support push, so the type becomes Push.
        /// </summary>
        public FlowType EnsureFlowType(bool forceUpdate = false)
        {
            if (FlowType == FlowType.Auto || forceUpdate)
            {
                if (ProcessingFlowInput != null && ProcessingFlowOutput != null)
                {
                    if (ProcessingFlowInput.IsPushMethodSupported && ProcessingFlowOutput.IsPushMethodSupported)
                    {
                        FlowType = FlowType.Push;
                    } else if (ProcessingFlowInput.IsPullMethodSupported && ProcessingFlowOutput.IsPullMethodSupported)
                    {
                        FlowType = FlowType.Pull;
                    }
                }
            }

            return FlowType;
        }

        /// <summary>
        /// Both ends must be non-null. When pull is not supported by both ends, FlowType is left
        /// unchanged and the method returns false, or throws if asked to.
        /// </summary>
        public bool SetPullFlowType(bool throwExceptionIfNotApplicable = false)
        {
            if (ProcessingFlowOutput.IsPullMethodSupported && ProcessingFlowInput.IsPullMethodSupported)
            {
                FlowType = FlowType.Pull;
                return true;
            }

            if (throwExceptionIfNotApplicable)
            {
                throw new InvalidOperationException(LocalizationResource.PullMethodIsNotSupported);
            }

            return false;
        }

        /// <summary>
        /// Same contract as SetPullFlowType, but for push on both ends.
        /// </summary>
        public bool SetPushFlowType(bool throwExceptionIfNotApplicable = false)
        {
            if (ProcessingFlowOutput.IsPushMethodSupported && ProcessingFlowInput.IsPushMethodSupported)
            {
                FlowType = FlowType.Push;
                return true;
            }

            if (throwExceptionIfNotApplicable)
            {
                throw new InvalidOperationException(LocalizationResource.PushMethodIsNotSupported);
            }

            return false;
        }

        /// <summary>
        /// For Auto, re-resolution is forced and the method always returns true, even if FlowType
        /// could not be resolved and stayed as it was. Any value other than Auto, Pull or Push
        /// throws, whatever throwExceptionIfNotApplicable says.
        /// </summary>
        public bool SetFlowType(FlowType flowType, bool throwExceptionIfNotApplicable = false)
        {
            if (flowType == FlowType.Auto)
            {
                EnsureFlowType(true);
                return true;
            }
            else if (flowType == FlowType.Pull)
            {
                return SetPullFlowType(throwExceptionIfNotApplicable);
            }
            else if (flowType == FlowType.Push)
            {
                return SetPushFlowType(throwExceptionIfNotApplicable);
            }
            else
            {
                throw new NotSupportedException(string.Format(LocalizationResource.FlowTypeIsNotSupported, flowType));
            }
        }

        /// <summary>
        /// Pull requests are served entirely by the output end.
        /// </summary>
        public Task<IPullResponse> PullAsync(IPullRequest pullRequest, CancellationToken cancellationToken = default)
        {
            return ProcessingFlowOutput.PullAsync(pullRequest, cancellationToken);
        }

        /// <summary>
        /// The request must name the same flow that the input end points back to. Because the
        /// ProcessingFlowInput setter links the input to this flow, a mismatch means the request
        /// targets another flow.
        /// </summary>
        public Task<PushResponse> PushAsync(IPushRequest pushRequest, CancellationToken cancellationToken = default)
        {
            if (pushRequest.ProcessingFlow != ProcessingFlowInput.ProcessingFlow)
            {
                throw new InvalidOperationException(string.Format(LocalizationResource.ProcessingInThePushRequestIsDifferentThenActualProcessingFlow, pushRequest.ProcessingFlow, this));
            }

            return ProcessingFlowInput.PushAsync(pushRequest, cancellationToken);
        }

        /// <summary>
        /// History writes go through the input end and are not recorded on this object.
        /// </summary>
        public void PushToHistory(IDataPacket dataResponse)
        {
            ProcessingFlowInput.PushToHistory(dataResponse);
        }

        private string DebuggerDisplay
        {
            get => ComposeName();
        }

        /// <summary>
        /// The arrow goes before the type name for Push and after it for Pull, and a missing end or
        /// node shows as "?". Example: output node A, input node B, Push gives "A [→Push] B"; Pull
        /// gives "A [Pull→] B"; Auto gives "A [Auto] B".
        /// </summary>
        public string ComposeName()
        {
            var pullArrow = FlowType == FlowType.Pull ? "→" : "";
            var pushArrow = FlowType == FlowType.Push ? "→" : "";
            var from = StringUtils.Coalesce(ProcessingFlowOutput?.OutputFromNode?.Code, "?") + " ";
            var to = " " + StringUtils.Coalesce(ProcessingFlowInput?.InputToNode?.Code, "?");
            var type = $"[{pushArrow}{FlowType.ToString()}{pullArrow}]";
            return $"{from}{type}{to}";
        }

        /// <summary>
        /// The interface setter casts to the concrete class, so any other IProcessingFlowInput
        /// implementation throws InvalidCastException.
        /// </summary>
        IProcessingFlowInput IProcessingFlow.ProcessingFlowInput 
        { 
            get => ProcessingFlowInput; 
            set => ProcessingFlowInput = (ProcessingFlowInput)value; 
        }

        /// <summary>
        /// Same cast rule as the input end, using the concrete ProcessingFlowOutput class.
        /// </summary>
        IProcessingFlowOutput IProcessingFlow.ProcessingFlowOutput 
        { 
            get => ProcessingFlowOutput; 
            set => ProcessingFlowOutput = (ProcessingFlowOutput)value; 
        }

        /// <summary>
        /// The board is taken from the input end only, and is null when there is no input.
        /// </summary>
        public BaseMonitoringBoard MonitoringBoard => ((IMonitoringBoardMember)ProcessingFlowInput)?.MonitoringBoard;

        #endregion Non-persistent properties


        #region Persistent properties

        /// <summary>
        /// A read-only alias of the dateInsert field. It is hidden in every view and excluded from
        /// cloning.
        /// </summary>
        [ModelDefault("DisplayFormat", "G")]
        [ModelDefault("EditMask", "G")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [NonCloneable]
        [PersistentAlias(nameof(dateInsert))]
        [ReadOnlyPersistentProperty]
        public DateTime DateInsert
        {
            get => dateInsert;
        }

        [ModelDefault("DisplayFormat", "G")]
        [ModelDefault("EditMask", "G")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [IgnoreSystemObjectValidation]
        [LockingDisabled]
        [NonCloneable]
        [PersistentAlias(nameof(dateUpdate))]
        [ReadOnlyPersistentProperty]
        public DateTime DateUpdate
        {
            get => dateUpdate;
        }

        /// <summary>
        /// ImmediatePostData sends edits at once, so the change handling in OnChangedCore runs
        /// while the user is still editing.
        /// </summary>
        [ImmediatePostData]
        [EnumPropertyEditorOptions(DataSourceMethod = nameof(GetAvailableFlowTypes))]
        public FlowType FlowType
        {
            get => flowType;
            set => SetPropertyValue(FlowTypePropertyName, ref flowType, value);
        }

        /// <summary>
        /// Set from the session identifier in AfterConstructionInternal and excluded from cloning,
        /// so a clone gets its own value.
        /// </summary>
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [NonCloneable]
        [Indexed("GCRecord", Unique = true)]
        public Guid Guid
        {
            get => guid;
            set => SetPropertyValue(GuidPropertyName, ref guid, value);
        }

        /// <summary>
        /// The key is generated by the store. The setter writes the field directly, so assigning Id
        /// raises no change notification.
        /// </summary>
        [Key(true)]
        [ModelDefault("DisplayFormat", "#,0.##")]
        [ModelDefault("EditMask", "")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        public int Id
        {
            get => id;
            set => id = value;
        }

        /// <summary>
        /// Filled from Guid on construction, and again on save if it is blank.
        /// </summary>
        [ModelDefault("AllowEdit", "False")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [NonCloneable]
        [Indexed("GCRecord", Unique = true)]
        [Size(IdOriginalPropertySize)]
        [LocalizableData(false)]
        public string IdOriginal
        {
            get => idOriginal;
            set => SetPropertyValue(IdOriginalPropertyName, ref idOriginal, StringUtils.TrimToEmptyString(value));
        }

        /// <summary>
        /// Changing this triggers board versioning in OnChangedCore.
        /// </summary>
        [ImmediatePostData]
        public bool IsActive
        {
            get => isActive;
            set => SetPropertyValue(IsActivePropertyName, ref isActive, value);
        }

        [ModelDefault("AllowEdit", "False")]
        [ImmediatePostData]
        public bool IsLastProcessingCompleted
        {
            get => isLastProcessingCompleted;
            set => SetPropertyValue(IsLastProcessingCompletedPropertyName, ref isLastProcessingCompleted, value);
        }

        /// <summary>
        /// The value passes through DateTimeUtils.FloorToSecond before it is stored. Null is stored
        /// as null.
        /// </summary>
        [ModelDefault("AllowEdit", "False")]
        [ModelDefault("DisplayFormat", "G")]
        [ModelDefault("EditMask", "G")]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        public DateTime? LastProcessingDateFrom
        {
            get => lastProcessingDateFrom;
            set => SetPropertyValue(LastProcessingDateFromPropertyName, ref lastProcessingDateFrom, value.HasValue ? DateTimeUtils.FloorToSecond(value.Value) : (DateTime?)null);
        }

        /// <summary>
        /// Normalized the same way as LastProcessingDateFrom.
        /// </summary>
        [ModelDefault("AllowEdit", "False")]
        [ModelDefault("DisplayFormat", "G")]
        [ModelDefault("EditMask", "G")]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        public DateTime? LastProcessingDateTo
        {
            get => lastProcessingDateTo;
            set => SetPropertyValue(LastProcessingDateToPropertyName, ref lastProcessingDateTo, value.HasValue ? DateTimeUtils.FloorToSecond(value.Value) : (DateTime?)null);
        }

        /// <summary>
        /// Stored as a number of hours, matching the Hours unit of the editor options and the
        /// TimeSpan conversions below. For example, 1.5 means 90 minutes.
        /// </summary>
        [EditorAlias("ELRIVIO DoubleAsJiraTimeSpanPropertyEditor")]
        [TimeSpanEditorOptions(24, TimeSpanUnit.Hours, "10000000d", "0h", "d|h|m", "0h", false)]
        public double? LastProcessingSavingFrequency
        {
            get => lastProcessingSavingFrequency;
            set => SetPropertyValue(LastProcessingSavingFrequencyPropertyName, ref lastProcessingSavingFrequency, value);
        }

        /// <summary>
        /// Converts the stored hours back to a TimeSpan. For example, 2.5 becomes 2 h 30 min, and
        /// null stays null.
        /// </summary>
        public TimeSpan? LastProcessingSavingFrequencyAsTimeSpan()
        {
            if (!LastProcessingSavingFrequency.HasValue)
            {
                return null;
            }

            return TimeSpan.FromHours(LastProcessingSavingFrequency.Value);
        }

        /// <summary>
        /// Stores TotalHours, so fractions of an hour are kept. For example, 45 minutes is stored
        /// as 0.75.
        /// </summary>
        public void SetLastProcessingSavingFrequency(TimeSpan? value)
        {
            LastProcessingSavingFrequency = value.HasValue ? value.Value.TotalHours : (double?)null;
        }

        /// <summary>
        /// Overwritten on every save with the current user's name.
        /// </summary>
        [ModelDefault("AllowEdit", "False")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [IgnoreSystemObjectValidation]
        [LockingDisabled]
        [NonCloneable]
        [Size(ObjectLastUpdateAuthorNamePropertySize)]
        public string ObjectLastUpdateAuthorName
        {
            get => objectLastUpdateAuthorName;
            set => SetPropertyValue(ObjectLastUpdateAuthorNamePropertyName, ref objectLastUpdateAuthorName, StringUtils.TrimToEmptyString(value));
        }

        /// <summary>
        /// Set only in AfterConstructionInternal. It is null when no current user was available.
        /// </summary>
        [ModelDefault("AllowEdit", "False")]
        [ModelDefault("DisplayFormat", "#,0.##")]
        [ModelDefault("EditMask", "")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [NonCloneable]
        public int? ObjectOwnerId
        {
            get => objectOwnerId;
            set => SetPropertyValue(ObjectOwnerIdPropertyName, ref objectOwnerId, value);
        }

        [ModelDefault("AllowEdit", "False")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [NonCloneable]
        [Size(ObjectOwnerNamePropertySize)]
        public string ObjectOwnerName
        {
            get => objectOwnerName;
            set => SetPropertyValue(ObjectOwnerNamePropertyName, ref objectOwnerName, StringUtils.TrimToEmptyString(value));
        }

        public Guid? SourceGuid
        {
            get => sourceGuid;
            set => SetPropertyValue(SourceGuidPropertyName, ref sourceGuid, value);
        }

        /// <summary>
        /// An aggregated one-to-one end. The setter below keeps the input's ProcessingFlow
        /// back-reference pointing at this flow.
        /// </summary>
        [ModelDefault("AllowEdit", "False")]
        [ImmediatePostData]
        [NonCloneable]
        [EditorAlias("ObjectProperty")]
        [Aggregated]
        [OneToOneAssociation("ProcessingFlowInput-ProcessingFlow")]
        [ExpandObjectMembers(ExpandObjectMembers.Never)]
        public ProcessingFlowInput ProcessingFlowInput
        {
            get => processingFlowInput;
            // While loading, only the field is set, because the stored back-reference is already
            // correct. Otherwise nothing happens unless the value actually changes.
            set
            {
                if (IsLoading)
                {
                    processingFlowInput = value;
                    return;
                }

                if (processingFlowInput != value)
                {
                    var oldValue = processingFlowInput;
                    processingFlowInput = value;

                    // The old input is cleared only if it still points here, so that an input
                    // already moved to another flow keeps its new link.
                    if (oldValue?.ProcessingFlow == this)
                    {
                        oldValue.ProcessingFlow = null;
                    }

                    if (processingFlowInput != null)
                    {
                        processingFlowInput.ProcessingFlow = this;
                    }

                    // Raising the change notification runs OnChangedCore, which registers board
                    // versioning for this property.
                    OnChanged(ProcessingFlowInputPropertyName, oldValue, processingFlowInput);
                }
            }
        }

        /// <summary>
        /// An integer view of the input's key. Setting null clears the input, and setting a key
        /// that does not exist throws. The setter is ignored during loading, because the object
        /// reference is loaded separately.
        /// </summary>
        [Browsable(false)]
        [NonCloneable]
        [PersistentAlias("ProcessingFlowInput.Id")]
        [RefId]
        public int? ProcessingFlowInputRefId
        {
            get => ProcessingFlowInput?.Id;
            set
            {
                if (IsLoading)
                {
                    return;
                }

                if (!value.HasValue)
                {
                    ProcessingFlowInput = null;
                    return;
                }

                ProcessingFlowInput = ((IElrivioDataAccessor)ElrivioSession).GetObjectByKey<ProcessingFlowInput>(value.Value, false)
                    ?? throw new InvalidOperationException($"The record of type '{nameof(ProcessingFlowInput)}' with the key '{value}' was not found!");
            }
        }

        /// <summary>
        /// Mirrors the input end: an aggregated one-to-one link whose setter keeps the output's
        /// back-reference consistent.
        /// </summary>
        [ModelDefault("AllowEdit", "False")]
        [ImmediatePostData]
        [NonCloneable]
        [EditorAlias("ObjectProperty")]
        [Aggregated]
        [OneToOneAssociation("ProcessingFlowOutput-ProcessingFlow")]
        [ExpandObjectMembers(ExpandObjectMembers.Never)]
        public ProcessingFlowOutput ProcessingFlowOutput
        {
            get => processingFlowOutput;
            // Same order as the input setter: assign only the field while loading, detach the old
            // output only if it still points here, attach the new one, then notify.
            set
            {
                if (IsLoading)
                {
                    processingFlowOutput = value;
                    return;
                }

                if (processingFlowOutput != value)
                {
                    var oldValue = processingFlowOutput;
                    processingFlowOutput = value;

                    if (oldValue?.ProcessingFlow == this)
                    {
                        oldValue.ProcessingFlow = null;
                    }

                    if (processingFlowOutput != null)
                    {
                        processingFlowOutput.ProcessingFlow = this;
                    }

                    OnChanged(ProcessingFlowOutputPropertyName, oldValue, processingFlowOutput);
                }
            }
        }

        /// <summary>
        /// Key-based setter for the output end. It is ignored while loading, clears the output on
        /// null and throws when the key is not found.
        /// </summary>
        [Browsable(false)]
        [NonCloneable]
        [PersistentAlias("ProcessingFlowOutput.Id")]
        [RefId]
        public int? ProcessingFlowOutputRefId
        {
            get => ProcessingFlowOutput?.Id;
            set
            {
                if (IsLoading)
                {
                    return;
                }

                if (!value.HasValue)
                {
                    ProcessingFlowOutput = null;
                    return;
                }

                ProcessingFlowOutput = ((IElrivioDataAccessor)ElrivioSession).GetObjectByKey<ProcessingFlowOutput>(value.Value, false)
                    ?? throw new InvalidOperationException($"The record of type '{nameof(ProcessingFlowOutput)}' with the key '{value}' was not found!");
            }
        }

        #endregion Persistent properties


        #region ELRIVIO Code

        #region void LoadFromJsonNode(JsonNode jsonNode) method

        /// <summary>
        /// Expects the root node to hold a ProcessingNodes array with a Code on each entry. Single
        /// throws if a referenced code matches no node or more than one. The node types decide the
        /// concrete input and output classes. FlowType goes through the plain setter, so it is not
        /// checked against what the ends support, and Enum.Parse is case-sensitive here.
        /// </summary>
        public void LoadFromJsonNode(JsonNode jsonNode)
        {
            var objectsArr = ((JsonArray)jsonNode.Root["ProcessingNodes"]);

            var inputToNodeCode = jsonNode[nameof(ProcessingFlowInput)]["InputToNode"].GetValue<string>();
            var outputFromNodeCode = jsonNode[nameof(ProcessingFlowOutput)]["OutputFromNode"].GetValue<string>();

            var inputToObject = objectsArr.Single(i => i["Code"].GetValue<string>() == inputToNodeCode);
            var inputToObjectType = MonitoringBoardJsonHelper.GetObjectTypeFromJsonNode(inputToObject, ElrivioSession.UnitOfWorkFactory, "ProcessingNodeType");

            var outputFromObject = objectsArr.Single(i => i["Code"].GetValue<string>() == outputFromNodeCode);
            var outputFromObjectType = MonitoringBoardJsonHelper.GetObjectTypeFromJsonNode(outputFromObject, ElrivioSession.UnitOfWorkFactory, "ProcessingNodeType");

            var inputType = inputToObjectType.GetProcessingFlowInputType();
            var outputType = outputFromObjectType.GetProcessingFlowOutputType();

            ProcessingFlowInput = (ProcessingFlowInput)MonitoringBoardJsonHelper.CreatePersistentObjectFromJsonNode(ElrivioSession, jsonNode[nameof(ProcessingFlowInput)], inputType);
            ProcessingFlowOutput = (ProcessingFlowOutput)MonitoringBoardJsonHelper.CreatePersistentObjectFromJsonNode(ElrivioSession, jsonNode[nameof(ProcessingFlowOutput)], outputType);
            FlowType = Enum.Parse<FlowType>(jsonNode[nameof(FlowType)].GetValue<string>());
        }

        #endregion void LoadFromJsonNode(JsonNode jsonNode) method


        #region JsonObject ToJsonObject() method

        /// <summary>
        /// Writes FlowType by name so that LoadFromJsonNode can parse it back. Both ends must be
        /// set, because their ToJsonObject is called without a null check.
        /// </summary>
        public JsonObject ToJsonObject()
        {
            var retVal = MonitoringBoardJsonHelper.CreateJsonObject(this);

            retVal[nameof(FlowType)] = FlowType.ToString();
            retVal[nameof(ProcessingFlowOutput)] = ProcessingFlowOutput.ToJsonObject();
            retVal[nameof(ProcessingFlowInput)] = ProcessingFlowInput.ToJsonObject();

            return retVal;
        }

        #endregion JsonObject ToJsonObject() method


        #region Tooltip methods

        /// <summary>
        /// Example result: output node A to input node B with Pull gives "A → B (Pull)".
        /// </summary>
        public string GetTooltipTitle()
        {
            var outputFromNode = ProcessingFlowOutput?.OutputFromNode;
            var inputToNode = ProcessingFlowInput?.InputToNode;
            var outputFromDetail = ProcessingNodeSetup.GetProcessingNodeDetail(outputFromNode);
            var inputToDetail = ProcessingNodeSetup.GetProcessingNodeDetail(inputToNode);
            return $"{outputFromDetail.Code} → {inputToDetail.Code} ({FlowType.ToString()})";
        }

        /// <summary>
        /// Builds the content in this order: a bold active/inactive line, output details, input
        /// details, then any broken board rules. Both ends must be set, because their tooltip
        /// methods are called directly.
        /// </summary>
        public string GetTooltipContent()
        {
            var content = new StringBuilder();
            var state = IsActive ? LocalizationResource.Active : LocalizationResource.NotActive;
            content.AppendLine($"<b>{state}</b>");
            ProcessingFlowOutput.CreateTooltipContentInternal(content);
            ProcessingFlowInput.CreateTooltipContentInternal(content);
            FactoryDataExtension.AppendBrokenRules(content, GetBrokenBoardRules());
            return content.ToString();
        }

        #endregion Tooltip methods


        #region void AfterConstruction() method

        /// <summary>
        /// Guid must be assigned before IdOriginal, which copies it. Without a current user, both
        /// owner fields are cleared.
        /// </summary>
        protected override void AfterConstructionInternal()
        {
            base.AfterConstructionInternal();

            Guid = ElrivioObjectMetadata.SessionIdentificator;
            IdOriginal = Guid.ToString();

            var user = ElrivioSession.GetAuditableCurrentUserFromSecurity();
            if (user != null)
            {
                ObjectOwnerId = user.Id;
                ObjectOwnerName = user.Name;
            }
            else
            {
                ObjectOwnerId = null;
                ObjectOwnerName = string.Empty;
            }

            IsActive = true;
            IsLastProcessingCompleted = true;
        }

        #endregion void AfterConstruction() method


        #region void OnLoaded() method

        protected override void OnLoading()
        {
            base.OnLoading();
        }

        /// <summary>
        /// Base loading runs first, so History is created only once the persisted state is in
        /// place.
        /// </summary>
        protected override void OnLoaded()
        {
            base.OnLoaded();

            OnLoadedCore();
        }

        private void OnLoadedCore()
        {
            History = new ProcessingFlowHistory(this);
        }

        #endregion void OnLoaded() method

        #region void OnChanged(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue) method

        protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
        {
            base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);

            OnChangedCore(memberInfo, propertyName, oldValue, newValue);
        }

        /// <summary>
        /// Versioning is registered only for the four members that change the board's structure.
        /// The validity refresh runs on every change, for both the input's and the output's boards,
        /// because the two nodes may sit on different boards.
        /// </summary>
        private void OnChangedCore(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
        {
            if (propertyName == nameof(IsActive) || propertyName == nameof(FlowType) 
                || propertyName == nameof(ProcessingFlowInput) || propertyName == nameof(ProcessingFlowOutput))
            {
                this.TryRegisterMonitoringBoardVersioning();
            }

            // dosaďuj IsValid do BaseMonitoringBoardInfo
            if (ProcessingFlowInput?.InputToNode?.MonitoringBoard?.BaseMonitoringBoardInfo is BaseMonitoringBoardInfo monitoringBoardInfoInput)
            {
                monitoringBoardInfoInput.RegisterPropertyUpdateRequest(nameof(monitoringBoardInfoInput.IsValid));
            }
            // dosaďuj IsValid do BaseMonitoringBoardInfo
            if (ProcessingFlowOutput?.OutputFromNode?.MonitoringBoard?.BaseMonitoringBoardInfo is BaseMonitoringBoardInfo monitoringBoardInfoOutput)
            {
                monitoringBoardInfoOutput.RegisterPropertyUpdateRequest(nameof(monitoringBoardInfoOutput.IsValid));
            }
        }

        #endregion void OnChanged(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue) method


        #region OnSaved method

        /// <summary>
        /// The time is read once, so on the first save DateInsert and DateUpdate are identical. The
        /// fields are written through SetPropertyValue because their public properties are
        /// read-only.
        /// </summary>
        protected override void OnSavingInternal()
        {
            base.OnSavingInternal();

            // Covers objects whose IdOriginal was blanked after construction. Trimming in the
            // setter means an all-whitespace value is treated as blank.
            if (string.IsNullOrWhiteSpace(IdOriginal))
            {
                IdOriginal = Guid.ToString();
            }

            ObjectLastUpdateAuthorName = ElrivioSession.GetAuditableCurrentUserFromSecurity()?.Name;

            var now = DateTimeProvider.Now;

            if (IsNewObject)
            {
                SetPropertyValue(DateInsertPropertyName, ref dateInsert, now);
            }

            SetPropertyValue(DateUpdatePropertyName, ref dateUpdate, now);
        }

        protected override void OnSavedInternal()
        {
            base.OnSavedInternal();
        }

        #endregion OnSaved method


        #region void OnDeleted() method

        protected override void OnDeletingInternal()
        {
            base.OnDeletingInternal();
        }

        /// <summary>
        /// Setting both ends to null goes through the property setters. These clear the ends'
        /// back-references, if they still point here, and raise change notifications.
        /// </summary>
        protected override void OnDeletedInternal()
        {
            base.OnDeletedInternal();

            ProcessingFlowInput = null;
            ProcessingFlowOutput = null;
        }

        #endregion void OnDeleted() method


        #region InitializePersistentPropertyCalculations method

        public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
        {
            base.InitializePersistentPropertyCalculations(property);
        }

        #endregion InitializePersistentPropertyCalculations method


        #region CheckModel method

        protected override void CheckModel()
        {
            base.CheckModel();
        }

        #endregion CheckModel method


        #region static void RegisterEntity(ModelBuilder modelBuilder) method

        /// <summary>
        /// Registers runtime metadata that repeats the attributes above: its own table, deferred
        /// deletion, optimistic locking, auditing, notifications and a fixed type identifier. Keep
        /// it in step with the property attributes whenever a member changes.
        /// </summary>
        public static void RegisterEntity(ModelBuilder modelBuilder)
        {
            var builder = modelBuilder.Entity<ProcessingFlow>();
            builder.MapInheritance(MapInheritanceType.OwnTable);
            builder.DeferredDeletion(true);
            builder.OptimisticLocking(true);
            builder.IsAuditable(true);
            builder.IsNotifiable(true);
            builder.TypeId(new Guid("d8dca620-c73a-4cb2-817e-b22ef51e9d90"));
            builder.Constructor(x => new ProcessingFlow(x.Session));

            // Both date members are registered with getters only, because they are written solely
            // during saving.
            builder.Property<DateTime>(DateInsertPropertyName).MemberType(ElrivioMemberType.Merged).Getter(x => x.DateInsert).ValueConverter(typeof(GeneralDateTimeConverter)).NonCloneable(true).IsAuditable(false).IsNotifiable(false);
            builder.Property<DateTime>(DateUpdatePropertyName).MemberType(ElrivioMemberType.Merged).Getter(x => x.DateUpdate).ValueConverter(typeof(GeneralDateTimeConverter)).NonCloneable(true).IsAuditable(false).IsNotifiable(false);
            builder.Property<Guid>(GuidPropertyName).MemberType(ElrivioMemberType.Persistent).Getter(x => x.Guid).Setter((obj, value) => obj.Guid = value).NonCloneable(true).IsAuditable(true).IsNotifiable(false);
            // Id is the only key, and it is neither audited nor notified.
            builder.Property<int>(IdPropertyName).MemberType(ElrivioMemberType.Persistent).Getter(x => x.Id).Setter((obj, value) => obj.Id = value).Key(true).IsAuditable(false).IsNotifiable(false);
            builder.Property<string>(IdOriginalPropertyName).MemberType(ElrivioMemberType.Persistent).Getter(x => x.IdOriginal).Setter((obj, value) => obj.IdOriginal = value).Size(IdOriginalPropertySize).NonCloneable(true).IsAuditable(true).IsNotifiable(false);
            builder.Property<bool>(IsActivePropertyName).MemberType(ElrivioMemberType.Persistent).Getter(x => x.IsActive).Setter((obj, value) => obj.IsActive = value).IsAuditable(true).IsNotifiable(true);
            builder.Property<bool>(IsLastProcessingCompletedPropertyName).MemberType(ElrivioMemberType.Persistent).Getter(x => x.IsLastProcessingCompleted).Setter((obj, value) => obj.IsLastProcessingCompleted = value).IsAuditable(true).IsNotifiable(true);
            builder.Property<DateTime?>(LastProcessingDateFromPropertyName).MemberType(ElrivioMemberType.Persistent).Getter(x => x.LastProcessingDateFrom).Setter((obj, value) => obj.LastProcessingDateFrom = value).ValueConverter(typeof(GeneralDateTimeConverter)).IsAuditable(true).IsNotifiable(true);
            builder.Property<DateTime?>(LastProcessingDateToPropertyName).MemberType(ElrivioMemberType.Persistent).Getter(x => x.LastProcessingDateTo).Setter((obj, value) => obj.LastProcessingDateTo = value).ValueConverter(typeof(GeneralDateTimeConverter)).IsAuditable(true).IsNotifiable(true);
            builder.Property<double?>(LastProcessingSavingFrequencyPropertyName).MemberType(ElrivioMemberType.Persistent).Getter(x => x.LastProcessingSavingFrequency).Setter((obj, value) => obj.LastProcessingSavingFrequency = value).IsAuditable(true).IsNotifiable(true);
            builder.Property<string>(ObjectLastUpdateAuthorNamePropertyName).MemberType(ElrivioMemberType.Persistent).Getter(x => x.ObjectLastUpdateAuthorName).Setter((obj, value) => obj.ObjectLastUpdateAuthorName = value).Size(ObjectLastUpdateAuthorNamePropertySize).NonCloneable(true).IsAuditable(false).IsNotifiable(false);
            builder.Property<int?>(ObjectOwnerIdPropertyName).MemberType(ElrivioMemberType.Persistent).Getter(x => x.ObjectOwnerId).Setter((obj, value) => obj.ObjectOwnerId = value).NonCloneable(true).IsAuditable(false).IsNotifiable(false);
            builder.Property<string>(ObjectOwnerNamePropertyName).MemberType(ElrivioMemberType.Persistent).Getter(x => x.ObjectOwnerName).Setter((obj, value) => obj.ObjectOwnerName = value).Size(ObjectOwnerNamePropertySize).NonCloneable(true).IsAuditable(false).IsNotifiable(false);
            builder.Property<Guid?>(SourceGuidPropertyName).MemberType(ElrivioMemberType.Persistent).Getter(x => x.SourceGuid).Setter((obj, value) => obj.SourceGuid = value).IsAuditable(true).IsNotifiable(true);
            builder.Property<FlowType>(FlowTypePropertyName).MemberType(ElrivioMemberType.Persistent).Getter(x => x.FlowType).Setter((obj, value) => obj.FlowType = value).IsAuditable(true).IsNotifiable(true);
            // The association name built here equals the literal in the OneToOneAssociation
            // attribute on ProcessingFlowInput. The two must match.
            builder.Property<ProcessingFlowInput>(ProcessingFlowInputPropertyName).MemberType(ElrivioMemberType.Persistent).Association($"{nameof(ProcessingFlowInput)}-{nameof(ProcessingFlow)}", AssociationType.Aggregation).Getter(x => x.ProcessingFlowInput).Setter((obj, value) => obj.ProcessingFlowInput = value).IsAuditable(true).IsNotifiable(true);
            // This name must likewise match the literal in the OneToOneAssociation attribute on
            // ProcessingFlowOutput.
            builder.Property<ProcessingFlowOutput>(ProcessingFlowOutputPropertyName).MemberType(ElrivioMemberType.Persistent).Association($"{nameof(ProcessingFlowOutput)}-{nameof(ProcessingFlow)}", AssociationType.Aggregation).Getter(x => x.ProcessingFlowOutput).Setter((obj, value) => obj.ProcessingFlowOutput = value).IsAuditable(true).IsNotifiable(true);
        }

        #endregion static void RegisterEntity(ModelBuilder modelBuilder) method

        #endregion ELRIVIO Code
    }
}

#pragma warning restore CS0618
