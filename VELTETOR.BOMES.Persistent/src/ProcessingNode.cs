/*
 * Runs the lifecycle hooks of a processing node that sits on a monitoring board. On construction
 * it stamps the node's identity and owner, creates its companion ProcessingNodeInfo, and then runs
 * the code, node-type and scripting steps. Every property change asks the owning board to
 * recompute IsValid, and changes to code or resource register board versioning. The board link is
 * special: once a node has a board, moving it to a different board throws, while a first
 * assignment notifies the new board and fills the resource. Saving stamps audit fields and dates,
 * and deletion drops the info link.
 */
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.BOMES.Persistent.FactoryData.Diagnostics;
using VELTETOR.BOMES.Persistent.FactoryData.Interactions;
using VELTETOR.BOMES.Persistent.FactoryData.Json;
using VELTETOR.BOMES.Persistent.FactoryData.Scripting;
using VELTETOR.BOMES.Persistent.Localization;
using VELTETOR.BOMES.Persistent.UserInterface.Diagrams;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Utils;
using VELTETOR.Utils.Metadata;
using System;
using System.ComponentModel;
using System.Text.Json.Nodes;

namespace VELTETOR.BOMES.Persistent
{
    [DefaultProperty("Title")]
    [DeferredDeletion(true)]
    [ModelDefault("IsVisibleInDashboards", "True")]
    [AppearanceRule("ProcessingNode_Is_Code_Editable", Criteria = "IsCodeEditable = False", TargetItems = "Code, Name, Resource, Description", Enabled = DevExpress.Utils.DefaultBoolean.False)]
    [RuleCombinationOfPropertiesIsUnique("VR_ProcessingNode_Code_must_be_unique_within_the_scope_of_MonitoringBoard",
        DefaultContexts.Save,
        "Code, MonitoringBoard",
        Name = "Code must be unique within the scope of MonitoringBoard")]
    public abstract partial class ProcessingNode : ElrivioBaseObject, FactoryData.IProcessingNode, IElrivioUnitOfWorkProvider, ICustomMetadataProvider
    {
        #region Constants
        /// <summary>
        /// Upper bound of 255 connections, matching the 255 limit quoted in the connection-count
        /// rule comments of GetBrokenBoardRules.
        /// </summary>
        protected const byte MAX_CONNECTION_COUNT = byte.MaxValue;
        #endregion

        #region Fields
        private string code = string.Empty;

        /// <summary>
        /// Stored under the column name "DateInsert" and written only from OnSavingInternal, on the
        /// first save of a new object.
        /// </summary>
        [DevExpress.Xpo.Persistent("DateInsert")]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        private DateTime dateInsert;

        /// <summary>
        /// Rewritten on every save with the same timestamp that DateInsert gets on the first save.
        /// </summary>
        [DevExpress.Xpo.Persistent("DateUpdate")]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        private DateTime dateUpdate;

        private string description = string.Empty;

        private Guid guid;

        private int id;

        /// <summary>
        /// Holds the text form of Guid; it is filled at construction and refilled on save if it has
        /// become blank.
        /// </summary>
        private string idOriginal = string.Empty;

        private string name = string.Empty;

        private string objectLastUpdateAuthorName = string.Empty;

        private int? objectOwnerId;

        private string objectOwnerName = string.Empty;

        /// <summary>
        /// Lazy cache read through the ProcessingNodeDetail property; nothing in the shown code
        /// resets it once filled.
        /// </summary>
        private FactoryData.ProcessingNodeDetail processingNodeDetail;

        /// <summary>
        /// Runtime runner, null until assigned through NodeRunner; DisposeNodeRunner sets it back
        /// to null.
        /// </summary>
        private FactoryData.ProcessingNodeRunner nodeRunner;
        #endregion

        #region Constructors
        public ProcessingNode(Session session)
            : base(session)
        { }
        #endregion

        #region Finally, the general Class members - a favourite part of mine ;)
        #region AfterConstructionInternal
        protected override void AfterConstructionInternal()
        {
            base.AfterConstructionInternal();

            // Guid must be set before IdOriginal, because IdOriginal is its string form.
            Guid = ElrivioObjectMetadata.SessionIdentificator;
            IdOriginal = Guid.ToString();

            // With no current security user the node gets no owner: a null id and an empty name.
            IElrivioSecurityUser currentUser = ElrivioSession.GetAuditableCurrentUserFromSecurity();
            if (currentUser is not null)
            {
                ObjectOwnerId = currentUser.Id;
                ObjectOwnerName = currentUser.Name;
            }
            else
            {
                ObjectOwnerId = null;
                ObjectOwnerName = string.Empty;
            }

            // The info object must exist before anything reads or writes PositionX and PositionY,
            // as the JSON loading and cloning code do.
            ProcessingNodeInfo = new ProcessingNodeInfo(Session);

            // Runs last, after identity, owner and info have been set on the new object.
            AfterConstructionCore();
        }

        private void AfterConstructionCore()
        {
            this.EnsureCode();

            // Reading ProcessingNodeDetail here fills the lazy detail cache for the new object.
            EnsureDataSourceType();

            RegisterScriptingCheck();
        }
        #endregion

        #region OnLoading
        protected override void OnLoading()
        {
            base.OnLoading();
        }
        #endregion

        #region OnLoaded
        protected override void OnLoaded()
        {
            base.OnLoaded();
        }
        #endregion

        #region OnChanged
        protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
        {
            base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);

            OnChangedCore(memberInfo, propertyName, oldValue, newValue);
        }

        private void OnChangedCore(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
        {
            // Only a change to Code or Resource registers versioning of the board.
            if (propertyName is CodePropertyName or ResourcePropertyName)
            {
                this.TryRegisterMonitoringBoardVersioning();
            }

            // Every property change, not just board-related ones, queues a recompute of the owning
            // board's IsValid.
            if (!MonitoringBoard.IsNullOrDeleted())
            {
                MonitoringBoard.BaseMonitoringBoardInfo.RegisterPropertyUpdateRequest(nameof(BaseMonitoringBoardInfo.IsValid));
            }

            if (propertyName == nameof(MonitoringBoard))
            {
                // Objects are compared by reference. A first assignment (old value null) and
                // clearing the board (new value null) both pass; only a move from one board to
                // another throws.
                if (oldValue is not null && newValue is not null && newValue != oldValue)
                {
                    throw new NotImplementedException(string.Format(LocalizationResource.ProcessingNode_CannotBeReassignedToAnotherBoard, this));
                }

                // Versioning is registered only when the board is a MonitoringBoard, but every
                // BaseMonitoringBoard gets the IsValid update. UpdateResource then copies the
                // board's DefaultResource if the node has no live resource.
                if (newValue is BaseMonitoringBoard monitoringBoard)
                {
                    (monitoringBoard as MonitoringBoard)?.RegisterMonitoringBoardVersioning();
                    monitoringBoard.BaseMonitoringBoardInfo.RegisterPropertyUpdateRequest(nameof(BaseMonitoringBoardInfo.IsValid));

                    UpdateResource();
                }

                // The board the node leaves is notified as well, so that its validity and
                // versioning reflect the removed node.
                if (oldValue is BaseMonitoringBoard oldMonitoringBoard)
                {
                    (oldMonitoringBoard as MonitoringBoard)?.RegisterMonitoringBoardVersioning();
                    oldMonitoringBoard.BaseMonitoringBoardInfo.RegisterPropertyUpdateRequest(nameof(BaseMonitoringBoardInfo.IsValid));
                }
            }

            // Re-registers the script validation after every property change.
            RegisterScriptingCheck();
        }
        #endregion

        #region OnSaving
        protected override void OnSavingInternal()
        {
            base.OnSavingInternal();

            if (string.IsNullOrWhiteSpace(IdOriginal))
            {
                IdOriginal = Guid.ToString();
            }

            // Becomes null when no security user is available.
            ObjectLastUpdateAuthorName = ElrivioSession.GetAuditableCurrentUserFromSecurity()?.Name;

            // One timestamp is read, so on a first save DateInsert and DateUpdate hold the same
            // value.
            DateTime now = DateTimeProvider.Now;
            if (IsNewObject)
                SetPropertyValue(nameof(DateInsert), ref dateInsert, now);
            SetPropertyValue(nameof(DateUpdate), ref dateUpdate, now);

            OnSavingCore();
        }

        private void OnSavingCore()
        {
            // The board assignment is attempted before EnsureCode runs at save time.
            ModelInfo.TryAssignMonitoringBoard(this);
            this.EnsureCode();
        }
        #endregion

        #region OnSaved
        protected override void OnSavedInternal()
        {
            base.OnSavedInternal();
        }
        #endregion

        #region OnDeleting
        protected override void OnDeletingInternal()
        {
            base.OnDeletingInternal();
        }
        #endregion

        #region OnDeleted
        protected override void OnDeletedInternal()
        {
            base.OnDeletedInternal();

            // inverse navigator members are not deleted automatically
            ProcessingNodeInfo = null;
        }
        #endregion

        #region InitializePersistentPropertyCalculations
        public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
        {
            base.InitializePersistentPropertyCalculations(property);
        }
        #endregion

        #region CheckModel
        protected override void CheckModel()
        {
            base.CheckModel();

            CheckModelCore();
        }

        private void CheckModelCore()
        {
            // The model check currently consists only of validating the node's code.
            this.ValidateCodeIdentifiedObject();
        }
        #endregion
        #endregion
    }
}
