/*
 * Declares the stored and navigation members of the processing node. Scalar text values are
 * trimmed on write, the insert and update stamps are read-only, and the owner fields are hidden.
 * It also declares the collections of input flows, output flows, logs and events, plus the
 * references to the board, the info record and the resource. Each reference has a RefId companion
 * that reads the referenced row's Id; when set outside loading, it looks the row up in the session
 * and assigns the reference. Most setters go through SetPropertyValue, so OnChangedInternal sees
 * each write; Id bypasses it, and ProcessingNodeInfo raises OnChanged itself after relinking both
 * sides.
 */
using DevExpress.Data;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.BOMES.Persistent.FactoryData.Interactions;
using VELTETOR.BOMES.Persistent.Localization;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Utils;
using System;
using System.ComponentModel;

namespace VELTETOR.BOMES.Persistent
{
    public abstract partial class ProcessingNode
    {
        #region General
        #region Code
        /// <summary>
        /// Code is required, and unique per board among rows with the same GCRecord. The GCRecord
        /// column is used because of deferred deletion.
        /// </summary>
        [RuleRequiredField("VR_ProcessingNode_Code_RequiredField", DefaultContexts.Save, Name = "RequiredField")]
        [NonCloneable]
        [DevExpress.Xpo.Indexed("MonitoringBoard", "GCRecord", Unique = true)]
        [Size(CodePropertySize)]
        public string Code
        {
            get => code;
            // The value is stored trimmed.
            set => SetPropertyValue(nameof(Code), ref code, value.TrimToEmptyString());
        } 
        #endregion

        #region DateInsert
        /// <summary>
        /// Only a getter over the field. OnSavingInternal writes the field through
        /// SetPropertyValue, and only while IsNewObject is true, so the value is fixed at the first
        /// save. It is hidden from every view and marked NonCloneable, so a copy does not take the
        /// original's stamp.
        /// </summary>
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ElrivioVisibleInListView(false)]
        [NonCloneable]
        [PersistentAlias("dateInsert")]
        [ReadOnlyPersistentProperty()]
        [ModelDefault("DisplayFormat", "G")]
        [ModelDefault("EditMask", "G")]
        /// <summary>
        /// Date and time of last record creation (date insertion)
        /// </summary>
        public DateTime DateInsert => dateInsert;
        #endregion

        #region DateUpdate
        /// <summary>
        /// Rewritten from DateTimeProvider.Now on every save. LockingDisabled leaves the column out
        /// of the optimistic locking check, which RegisterEntity switches on for the entity.
        /// </summary>
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ElrivioVisibleInListView(false)]
        [LockingDisabled]
        [NonCloneable]
        [PersistentAlias("dateUpdate")]
        [ReadOnlyPersistentProperty()]
        [ModelDefault("DisplayFormat", "G")]
        [ModelDefault("EditMask", "G")]
        [IgnoreSystemObjectValidation]
        /// <summary>
        /// Date and time of last record update
        /// </summary>
        public DateTime DateUpdate => dateUpdate;
        #endregion

        #region Description
        /// <summary>
        /// Trimmed like Code and limited to DescriptionPropertySize (2000) characters. It has no
        /// required rule, so an empty value passes validation.
        /// </summary>
        [Size(DescriptionPropertySize)]
        public string Description
        {
            get => description;
            set => SetPropertyValue(nameof(Description), ref description, value.TrimToEmptyString());
        } 
        #endregion

        #region Guid
        /// <summary>
        /// Guid is unique per GCRecord value.
        /// </summary>
        [DevExpress.Xpo.Indexed("GCRecord", Unique = true)]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ElrivioVisibleInListView(false)]
        [NonCloneable]
        public Guid Guid
        {
            // For new nodes, AfterConstructionInternal sets this from
            // ElrivioObjectMetadata.SessionIdentificator. Its text form also seeds IdOriginal. The
            // index allows a given Guid once per GCRecord value, and NonCloneable keeps a copy
            // from carrying the same Guid.
            get => guid;
            set => SetPropertyValue(nameof(Guid), ref guid, value);
        } 
        #endregion

        #region Id
        [DevExpress.Xpo.Key(true)]
        [ModelDefault("DisplayFormat", "#,0.##")]
        [ModelDefault("EditMask", "")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ElrivioVisibleInListView(false)]
        public int Id
        {
            get => id;
            // Written without SetPropertyValue, so setting Id raises no change notification.
            set => id = value;
        }
        #endregion

        #region IdOriginal
        /// <summary>
        /// Unique per GCRecord value, like Guid. It starts as the text of Guid, which is 36
        /// characters in the default format and fits the 255 limit taken from NamePropertySize. The
        /// UI cannot edit it, and it is not cloned.
        /// </summary>
        [DevExpress.Xpo.Indexed("GCRecord", Unique = true)]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ElrivioVisibleInListView(false)]
        [LocalizableData(false)]
        [ModelDefault("AllowEdit", "False")]
        [NonCloneable]
        [Size(NamePropertySize)]
        public string IdOriginal
        {
            get => idOriginal;
            set => SetPropertyValue(nameof(IdOriginal), ref idOriginal, value.TrimToEmptyString());
        } 
        #endregion

        #region Name
        /// <summary>
        /// Trimmed and limited to NamePropertySize (255). Unlike Code, it has no required or unique
        /// rule.
        /// </summary>
        [Size(NamePropertySize)]
        public string Name
        {
            get => name; 
            set => SetPropertyValue(nameof(Name), ref name, value.TrimToEmptyString());
        }
        #endregion

        #region ObjectLastUpdateAuthorName
        /// <summary>
        /// OnSavingInternal overwrites this on every save with the auditable user's name, or passes
        /// null when there is no such user. It is kept out of locking and system validation in the
        /// same way as DateUpdate.
        /// </summary>
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ElrivioVisibleInListView(false)]
        [IgnoreSystemObjectValidation]
        [LockingDisabled]
        [ModelDefault("AllowEdit", "False")]
        [NonCloneable]
        [Size(ObjectLastUpdateAuthorNamePropertySize)]
        public string ObjectLastUpdateAuthorName
        {
            get => objectLastUpdateAuthorName;
            set => SetPropertyValue(nameof(ObjectLastUpdateAuthorName), ref objectLastUpdateAuthorName, value.TrimToEmptyString());
        } 
        #endregion
        #endregion

        #region Object owner
        /// <summary>
        /// Filled once for new nodes by AfterConstructionInternal, from the auditable user's Id or
        /// null when there is none. It is read-only in the UI and not cloned.
        /// </summary>
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ElrivioVisibleInListView(false)]
        [ModelDefault("AllowEdit", "False")]
        [ModelDefault("DisplayFormat", "#,0.##")]
        [ModelDefault("EditMask", "")]
        [NonCloneable]
        public int? ObjectOwnerId
        {
            get => objectOwnerId;
            set => SetPropertyValue(nameof(ObjectOwnerId), ref objectOwnerId, value);
        }

        /// <summary>
        /// Paired with ObjectOwnerId. It is set to an empty string when there is no auditable user
        /// at construction, and limited to 100 characters.
        /// </summary>
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ElrivioVisibleInListView(false)]
        [ModelDefault("AllowEdit", "False")]
        [NonCloneable]
        [Size(ObjectOwnerNamePropertySize)]
        public string ObjectOwnerName
        {
            get => objectOwnerName;
            set => SetPropertyValue(nameof(ObjectOwnerName), ref objectOwnerName, value.TrimToEmptyString());
        } 
        #endregion

        #region Input
        /// <summary>
        /// Aggregated: the input flows belong to this node and are deleted with it. The association
        /// name must match the one declared on the ProcessingFlowInput side.
        /// </summary>
        [DevExpress.Xpo.Association("InputFlows-InputToNode")]
        [DevExpress.Xpo.Aggregated]
        [ModelDefault("AllowEdit", "False")]
        public XPCollection<ProcessingFlowInput> InputFlows => GetCollection<ProcessingFlowInput>(nameof(InputFlows));
        #endregion

        #region MonitoringBoard
        private BaseMonitoringBoard monitoringBoard;
        /// <summary>
        /// Required on save. The UI cannot edit it, and ImmediatePostData posts a change at once,
        /// so OnChangedCore can refresh both boards' IsValid and default Resource straight away.
        /// </summary>
        [DevExpress.Xpo.Association("ProcessingNodes-MonitoringBoard")]
        [ImmediatePostData()]
        [NonCloneable]
        [RuleRequiredField("VR_ProcessingNode_MonitoringBoard_RequiredField", DefaultContexts.Save, Name = "RequiredField - aggregated composite")]
        [ModelDefault("AllowEdit", "False")]
        public BaseMonitoringBoard MonitoringBoard
        {
            get => monitoringBoard;
            // Changes go through OnChangedCore, which throws when the node is moved between two
            // boards.
            set => SetPropertyValue(MonitoringBoardPropertyName, ref monitoringBoard, value);
        }


        /// <summary>
        /// The alias maps this value to the board's Id, so criteria can use it. Example: setting 42
        /// loads the BaseMonitoringBoard with key 42 and assigns it, and an unknown key throws
        /// InvalidOperationException. Setting a different key on a node that already has a board
        /// reaches the reassignment check in OnChangedCore, which throws.
        /// </summary>
        [Browsable(false)]
        [PersistentAlias(nameof(MonitoringBoard) + "." + nameof(IIntIdentifiedObject.Id))]
        [NonCloneable]
        [RefId]
        public int? MonitoringBoardRefId
        {
            get => MonitoringBoard?.Id;
            set
            {
                // Query.Populate() sets the property in wrong order, most probably some inverzne relations like our this associtation trouble, so we have to set it here in this special case
                if (IsLoading)
                    return;

                // Assigning through MonitoringBoard instead of the field, so versioning, validity
                // refresh and the resource default in OnChangedCore all run.
                if (value == null)
                    MonitoringBoard = null;
                else
                    MonitoringBoard = ElrivioSession.GetObjectByKey<BaseMonitoringBoard>(value.Value) ?? throw new InvalidOperationException($"The record of type '{nameof(BaseMonitoringBoard)}' with the key '{value}' was not found!");
            }
        } 
        #endregion

        #region MonitoringLogs
        /// <summary>
        /// Not aggregated, so the logs are not deleted together with the node.
        /// </summary>
        [DevExpress.Xpo.Association("MonitoringLogs-ProcessingNode")]
        public XPCollection<MonitoringLog> MonitoringLogs => GetCollection<MonitoringLog>(nameof(MonitoringLogs));
        #endregion

        #region Output
        /// <summary>
        /// Aggregated, like InputFlows; the output flows are owned by this node.
        /// </summary>
        [DevExpress.Xpo.Association("OutputFlows-OutputFromNode")]
        [DevExpress.Xpo.Aggregated]
        [ModelDefault("AllowEdit", "False")]
        public XPCollection<ProcessingFlowOutput> OutputFlows => GetCollection<ProcessingFlowOutput>(nameof(OutputFlows));
        #endregion

        #region ProcessingNodeEvents
        /// <summary>
        /// Not aggregated, like MonitoringLogs.
        /// </summary>
        [DevExpress.Xpo.Association("ProcessingNodeEvents-ProcessingNode")]
        public XPCollection<ProcessingNodeEvent> ProcessingNodeEvents => GetCollection<ProcessingNodeEvent>(nameof(ProcessingNodeEvents));
        #endregion

        #region ProcessingNodeInfo
        /// <summary>
        /// Backing field. During loading the setter writes it directly, without the link-back.
        /// </summary>
        private ProcessingNodeInfo processingNodeInfo;
        /// <summary>
        /// Aggregated and loaded together with the node through ExplicitLoading(1).
        /// AfterConstructionInternal creates one for every new node, and OnDeletedInternal clears
        /// it when the node is deleted.
        /// </summary>
        [DevExpress.Xpo.Aggregated]
        [OneToOneAssociation("ProcessingNode-ProcessingNodeInfo")]
        [DevExpress.Xpo.ExplicitLoading(1)]
        [ImmediatePostData()]
        [ModelDefault("AllowEdit", "False")]
        [NonCloneable]
        [EditorAlias("ObjectProperty")]
        [ExpandObjectMembers(ExpandObjectMembers.Never)]
        public ProcessingNodeInfo ProcessingNodeInfo
        {
            get => processingNodeInfo;
            set
            {
                // While loading, the field is set directly without linking back to this node or
                // raising change events.
                if (IsLoading)
                {
                    processingNodeInfo = value;
                    return;
                }

                // during processing of object loading without this condition leads to stack overflow - Load -> OneToOne -> Load -> OneToOne
                if (processingNodeInfo != value)
                {
                    // The previous info is kept so it can be unlinked and reported as the old
                    // value to OnChanged.
                    var prevValue = processingNodeInfo;
                    processingNodeInfo = value;

                    // Now set the reference to this object in the Previous Info's Parent to null
                    if (prevValue?.ProcessingNode == this)
                    {
                        // Only cleared when the old info still points here, so an info already
                        // attached to another node is not cut loose.
                        prevValue.ProcessingNode = null;
                    }

                    // And set the reference to this object in the new Info's Parent to this
                    if (processingNodeInfo != null)
                    {
                        // This assignment runs the info's own setter. If that setter sets this
                        // property back to the same info, the inequality check above ends the
                        // cycle.
                        processingNodeInfo.ProcessingNode = this;
                    }

                    // Raised after both sides of the one-to-one link have been updated.
                    OnChanged(nameof(ProcessingNodeInfo), prevValue, processingNodeInfo);
                }
            }
        }

        /// <summary>
        /// Works like MonitoringBoardRefId, but assigns through the ProcessingNodeInfo setter, so
        /// the link-back also runs here. A null value detaches the current info.
        /// </summary>
        [Browsable(false)]
        [PersistentAlias(nameof(ProcessingNodeInfo) + "." + nameof(IIntIdentifiedObject.Id))]
        [NonCloneable]
        [RefId]
        public int? ProcessingNodeInfoRefId
        {
            get => ProcessingNodeInfo?.Id;
            set
            {
                // Query.Populate() sets the property in wrong order, most probably some inverzne relations like our this associtation trouble, so we have to set it here in this special case
                if (IsLoading)
                    return;

                if (value == null)
                    ProcessingNodeInfo = null;
                else
                    ProcessingNodeInfo = ElrivioSession.GetObjectByKey<ProcessingNodeInfo>(value.Value) ?? throw new InvalidOperationException($"The record of type '{nameof(ProcessingNodeInfo)}' with the key '{value}' was not found!");
            }
        } 
        #endregion

        #region ProcessingNodeType
        /// <summary>
        /// Not editable in the UI. At construction, EnsureDataSourceType fills it from the node
        /// detail.
        /// </summary>
        [ImmediatePostData]
        [ModelDefault("AllowEdit", "False")]
        public ProcessingNodeType ProcessingNodeType
        {
            get => processingNodeType;
            set => SetPropertyValue(ProcessingNodeTypePropertyName, ref processingNodeType, value);
        }
        private ProcessingNodeType processingNodeType;
        #endregion

        #region Resource
        /// <summary>
        /// Many nodes can share one resource. When the node joins a board and Resource is empty,
        /// UpdateResource defaults it. A change of Resource, like a change of Code, asks for board
        /// versioning.
        /// </summary>
        [DevExpress.Xpo.Association("ProcessingNodes-Resource")]
        [ImmediatePostData()]
        public Resource Resource
        {
            get => resource;
            set => SetPropertyValue(nameof(Resource), ref resource, value);
        }

        /// <summary>
        /// Same lookup pattern as the other RefId properties. Example: setting 7 assigns the
        /// Resource with key 7 or throws when no such record exists, and setting null clears
        /// Resource.
        /// </summary>
        [Browsable(false)]
        [PersistentAlias(nameof(Resource) + "." + nameof(IIntIdentifiedObject.Id))]
        [NonCloneable]
        [RefId]
        public int? ResourceRefId
        {
            get => Resource?.Id;
            set
            {
                // Query.Populate() sets the property in wrong order, most probably some inverzne relations like our this associtation trouble, so we have to set it here in this special case
                if (IsLoading)
                    return;

                if (value == null)
                    Resource = null;
                else
                    Resource = ElrivioSession.GetObjectByKey<Resource>(value.Value) ?? throw new InvalidOperationException($"The record of type '{nameof(Resource)}' with the key '{value}' was not found!");
            }
        }
        #endregion
        #region Fields
        private Resource resource;

        #endregion
    }
}
