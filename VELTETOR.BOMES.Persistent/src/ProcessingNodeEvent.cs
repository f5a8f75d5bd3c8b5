/*
 * Stores one event recorded against a processing node: its level, type, message, start and end
 * times, a duration in seconds and a link to the owning node. Property setters adjust incoming
 * values before storing them through SetPropertyValue: dates go through FloorToSecond and the
 * message through TrimToEmptyString. RegisterEntity declares the same properties to a fluent model
 * builder with own-table inheritance, deferred deletion, optimistic locking, and auditing and
 * notification turned off. The value converters, the message size and the key flag appear both as
 * attributes and in RegisterEntity. ProcessingNodeRefId exposes the node's key and turns a key
 * back into a node through the session.
 */
using DevExpress.Xpo;
using DevExpress.Data.Filtering;
using DevExpress.Xpo.DB;
using System;
using System.Linq;
using System.ComponentModel;
using DevExpress.Persistent.Base;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using VELTETOR.Utils;
using VELTETOR.Utils.Converters;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using DevExpress.Xpo.Metadata;

namespace VELTETOR.BOMES.Persistent
{
    /// <summary>
    /// Application model defaults disable creating and editing these records in views and show the
    /// type in dashboards. DeferredDeletion keeps deleted rows marked as deleted rather than
    /// removing them at once.
    /// </summary>
    [ModelDefault("AllowNew", "False")]
    [ModelDefault("AllowEdit", "False")]
    [ModelDefault("IsVisibleInDashboards", "True")]
    [DeferredDeletion(true)]
    public sealed class ProcessingNodeEvent : ElrivioBaseObject
    {
        public ProcessingNodeEvent(Session session) : base(session) { }

        protected override void AfterConstructionInternal()
        {
            base.AfterConstructionInternal();
            // New events start at Info, the same value as BoardEventLevelDefaultValue, so the two
            // should change together.
            BoardEventLevel = BoardEventLevel.Info;
        }

        /// <summary>
        /// Each override from here to CheckModel only calls its base implementation, so all
        /// lifecycle behaviour comes from ElrivioBaseObject.
        /// </summary>
        protected override void OnLoading()
        {
            base.OnLoading();
        }

        protected override void OnLoaded()
        {
            base.OnLoaded();
        }

        protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
        {
            base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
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

        public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
        {
            base.InitializePersistentPropertyCalculations(property);
        }

        protected override void CheckModel()
        {
            base.CheckModel();
        }

        #region Model

        /// <summary>
        /// These name constants are used both by the setters and by RegisterEntity, so renaming a
        /// property means changing the constant rather than the literal strings.
        /// </summary>
        public const string BoardEventLevelPropertyName = "BoardEventLevel";
        public const BoardEventLevel BoardEventLevelDefaultValue = BoardEventLevel.Info;
        public const string DateEndPropertyName = "DateEnd";
        public const string DateStartedPropertyName = "DateStarted";
        public const string DurationPropertyName = "Duration";
        public const string EventTypePropertyName = "EventType";
        public const string IdPropertyName = "Id";
        public const string MessagePropertyName = "Message";
        /// <summary>
        /// This size is applied twice, by the Size attribute on Message and by the Size call in
        /// RegisterEntity.
        /// </summary>
        public const int MessagePropertySize = 6000;
        public const string ProcessingNodePropertyName = "ProcessingNode";

        /// <summary>
        /// ImmediatePostData posts edits to the object at once, so dependent UI refreshes without
        /// leaving the editor.
        /// </summary>
        [ImmediatePostData]
        public BoardEventLevel BoardEventLevel
        {
            get { return boardEventLevel; }
            set { SetPropertyValue(BoardEventLevelPropertyName, ref boardEventLevel, value); }
        }

        [ModelDefault("DisplayFormat", "G")]
        [ModelDefault("EditMask", "G")]
        [ValueConverter(typeof(VELTETOR.Enterprise.Xpo.ValueConverters.GeneralDateTimeConverter))]
        public DateTime DateEnd
        {
            get { return dateEnd; }
            // The value passes through FloorToSecond before SetPropertyValue, so change detection
            // compares the adjusted value rather than the one assigned.
            set { SetPropertyValue(DateEndPropertyName, ref dateEnd, value.FloorToSecond()); }
        }

        [ModelDefault("DisplayFormat", "G")]
        [ModelDefault("EditMask", "G")]
        [ValueConverter(typeof(VELTETOR.Enterprise.Xpo.ValueConverters.GeneralDateTimeConverter))]
        public DateTime DateStarted
        {
            get { return dateStarted; }
            set { SetPropertyValue(DateStartedPropertyName, ref dateStarted, value.FloorToSecond()); }
        }

        /// <summary>
        /// Duration is stored as a double number of seconds. The editor options display it in day,
        /// hour and minute parts.
        /// </summary>
        [EditorAlias("ELRIVIO DoubleAsJiraTimeSpanPropertyEditor")]
        [TimeSpanEditorOptions(24, TimeSpanUnit.Second, "10000000d", "0h", "d|h|m", "0h", false)]
        public double Duration
        {
            get { return duration; }
            set { SetPropertyValue(DurationPropertyName, ref duration, value); }
        }

        public TimeSpan DurationAsTimeSpan()
        {
            // For example, Duration 5400 gives a TimeSpan of 1 hour 30 minutes.
            return TimeSpan.FromSeconds(Duration);
        }
        public void SetDuration(TimeSpan value)
        {
            // TotalSeconds keeps any fractional part, so unlike the dates the duration is not
            // rounded to whole seconds. 90 minutes is stored as 5400.
            this.Duration = value.TotalSeconds;
        }

        [ImmediatePostData]
        public ProcessingNodeEventType EventType
        {
            get { return eventType; }
            set { SetPropertyValue(EventTypePropertyName, ref eventType, value); }
        }

        /// <summary>
        /// Id is the object key and is hidden in detail, list and lookup views. RegisterEntity
        /// marks the same property as key.
        /// </summary>
        [Key(true)]
        [ModelDefault("DisplayFormat", "#,0.##")]
        [ModelDefault("EditMask", "")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        public long Id
        {
            get { return id; }
            set { SetPropertyValue(IdPropertyName, ref id, value); }
        }

        [Size(MessagePropertySize)]
        public string Message
        {
            get { return message; }
            // Assigned text passes through TrimToEmptyString. Because the field starts as
            // string.Empty, a new event's message is empty rather than null.
            set { SetPropertyValue(MessagePropertyName, ref message, value.TrimToEmptyString()); }
        }

        /// <summary>
        /// This side of the ProcessingNodeEvents-ProcessingNode association is registered as an
        /// aggregate in RegisterEntity.
        /// </summary>
        [ImmediatePostData]
        [Association("ProcessingNodeEvents-ProcessingNode")]
        public ProcessingNode ProcessingNode
        {
            get { return processingNode; }
            set { SetPropertyValue(ProcessingNodePropertyName, ref processingNode, value); }
        }

        /// <summary>
        /// The PersistentAlias lets criteria use ProcessingNode.Id through this member. The getter
        /// returns null when no node is set.
        /// </summary>
        [Browsable(false), NonCloneable]
        [PersistentAlias(ProcessingNodePropertyName + ".Id")]
        [RefId]
        public int? ProcessingNodeRefId
        {
            get { return this.ProcessingNode?.Id; }
            set
            {
                // Assignments made while the object is loading are ignored, so the loaded
                // ProcessingNode reference is not replaced by a key lookup.
                if (IsLoading) return;

                // A null key clears the node reference.
                if (value == null)
                {
                    this.ProcessingNode = null;
                }
                else
                {
                    // A key with no matching record throws instead of leaving the reference empty.
                    // For example, assigning 42 when no ProcessingNode has key 42 raises
                    // InvalidOperationException and ProcessingNode keeps its old value.
                    this.ProcessingNode = ((IElrivioDataAccessor)ElrivioSession).GetObjectByKey<BOMES.Persistent.ProcessingNode>(value.Value, false)
                        ?? throw new InvalidOperationException("The record of type 'ProcessingNode' with the key '" + value + "' was not found!");
                }
            }
        }

        private BoardEventLevel boardEventLevel;
        private DateTime dateEnd;
        private DateTime dateStarted;
        private double duration;
        private ProcessingNodeEventType eventType;
        private long id;
        private string message = string.Empty;
        private ProcessingNode processingNode;

        /// <summary>
        /// Declares the persistence model for this type. The fixed TypeId Guid identifies the type
        /// in the model, so it must not change once data exists.
        /// </summary>
        public static void RegisterEntity(ModelBuilder modelBuilder)
        {
            var processingNodeEventType = modelBuilder.Entity<BOMES.Persistent.ProcessingNodeEvent>()
                .MapInheritance(MapInheritanceType.OwnTable)
                .DeferredDeletion(true)
                .OptimisticLocking(true)
                .IsAuditable(false)
                .IsNotifiable(false)
                .TypeId(new Guid("1cf62aad-eabd-4098-8d75-5d33908d0dd5"));

            // The builder creates instances through this delegate, passing the session supplied by
            // the framework.
            processingNodeEventType.Constructor(x => new BOMES.Persistent.ProcessingNodeEvent(x.Session));

            // The setter lambdas assign through the public properties, so values set through the
            // model also go through FloorToSecond and TrimToEmptyString.
            processingNodeEventType
                .Property<DateTime>(DateEndPropertyName).MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.DateEnd).Setter((obj, value) => obj.DateEnd = value)
                .ValueConverter(typeof(VELTETOR.Enterprise.Xpo.ValueConverters.GeneralDateTimeConverter))
                .IsAuditable(false)
                .IsNotifiable(false);

            processingNodeEventType
                .Property<DateTime>(DateStartedPropertyName).MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.DateStarted).Setter((obj, value) => obj.DateStarted = value)
                .ValueConverter(typeof(VELTETOR.Enterprise.Xpo.ValueConverters.GeneralDateTimeConverter))
                .IsAuditable(false)
                .IsNotifiable(false);

            processingNodeEventType
                .Property<double>(DurationPropertyName).MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.Duration).Setter((obj, value) => obj.Duration = value)
                .IsAuditable(false)
                .IsNotifiable(false);

            // Matches the Key attribute on Id, so the attribute and this registration agree on the
            // key.
            processingNodeEventType
                .Property<long>(IdPropertyName).MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.Id).Setter((obj, value) => obj.Id = value)
                .Key(true)
                .IsAuditable(false)
                .IsNotifiable(false);

            processingNodeEventType
                .Property<string>(MessagePropertyName).MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.Message).Setter((obj, value) => obj.Message = value)
                .Size(MessagePropertySize)
                .IsAuditable(false)
                .IsNotifiable(false);

            processingNodeEventType
                .Property<BOMES.Persistent.BoardEventLevel>(BoardEventLevelPropertyName).MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.BoardEventLevel).Setter((obj, value) => obj.BoardEventLevel = value)
                .IsAuditable(false)
                .IsNotifiable(false);

            processingNodeEventType
                .Property<BOMES.Persistent.ProcessingNodeEventType>(EventTypePropertyName).MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.EventType).Setter((obj, value) => obj.EventType = value)
                .IsAuditable(false)
                .IsNotifiable(false);

            // The association name must match the Association attribute on ProcessingNode exactly.
            // AssociationType.Aggregate marks these events as parts of their node.
            processingNodeEventType
               .Property<BOMES.Persistent.ProcessingNode>(ProcessingNodePropertyName).MemberType(ElrivioMemberType.Persistent)
               .Association("ProcessingNodeEvents-ProcessingNode", AssociationType.Aggregate)
               .Getter(x => x.ProcessingNode).Setter((obj, value) => obj.ProcessingNode = value)
               .IsAuditable(false)
               .IsNotifiable(false);
        }

        #endregion
    }
}
