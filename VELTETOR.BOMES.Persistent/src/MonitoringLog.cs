using System;
using DevExpress.ExpressApp.Model;
using DevExpress.Xpo;
using DevExpress.Persistent.Base;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo.ValueConverters;

using VELTETOR.Utils;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.DB.Helpers;
using System.Linq;
using System.ComponentModel;


namespace VELTETOR.BOMES.Persistent
{
    [ModelDefault("AllowNew", "False")]
    [ModelDefault("AllowEdit", "False")]
    [ModelDefault("IsVisibleInDashboards", "True")]

    [DeferredDeletion(true)]
    public sealed class MonitoringLog : ElrivioBaseObject
    {

        #region Constructor
        /// <General>
        /// Initializes a new instance of the <see cref="MonitoringLog"/> class.
        /// </summary>
        /// <param name="session">The session.</param>
        /// </General>
        public MonitoringLog(Session session) : base(session)
        {
        }

        /// <General>
        /// AfterConstruction() fires as a part of the constructor only when the object is created in the Session.
        /// You can handle this event to provide default values for an object's properties.
        /// Note, that defaults provided in the AfterConstruction method are not the default values for a corresponding storage column, 
        /// so they will not be applied after you change the object's class via the TypeCast method.
        /// </General>
        protected override void AfterConstructionInternal()
        {
            base.AfterConstructionInternal();
        }


        /// <General>
        /// OnLoading() is fired when the object is loaded from the database by an explicitly called Reload() method, 
        /// or implicitly via data links.
        /// Before this event, the object's property values contain default or null values.
        /// OnLoading() is not fired when a new object is constructed.
        /// In this event, it's not recommended to do anything that could change any property value.   
        /// </General>
        protected override void OnLoading()
        {
            base.OnLoading();
        }


        /// <General>
        /// OnLoaded() is fired when the object is loaded from the database by an explicitly called Reload() method, 
        /// or implicitly via data links.
        /// You can handle this event to perform some custom actions required right after an object is successfully loaded from the database. 
        /// OnLoaded() is fired after OnLoading().
        /// OnLoaded() is not fired when a new object is constructed.
        /// </General>
        protected override void OnLoaded()
        {
            base.OnLoaded();
        }
        #endregion

        #region OnChanged Event
        /// <General>
        /// OnChanged() is fired when a property value is changed: a loaded property is assigned a new value.
        /// Before this event is fired, a property would have a new value until you call the Reload() method.
        /// As a rule, OnChanged() is fired when a property value of a persistent object is assigned by user or by the application.
        /// OnChanged() is never fired when a calculable property recalculates its value or an object is loaded from the database.
        /// </General>
        protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
        {
            base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
        }

        #endregion

        #region OnSave Events
        /// <General>
        /// OnSaving() is fired before any object is saved.
        /// You can handle this event to perform some custom actions required prior to an object being saved to the database.
        /// In this event, you can change or revert a property value: the changed value will be saved to the database. 
        /// This event is never fired for non-persistent objects: i.e. objects determined as types and calculable properties.
        /// </General>
        protected override void OnSavingInternal()
        {
            base.OnSavingInternal();
        }

        /// <General>
        /// OnSaved() is fired after any object is saved.
        /// You can handle this event to perform additional actions after an object was saved to the database.
        /// In this event, you cannot change (set a new value) or revert the persistent property value.
        /// Generally, this event implements a pair for the OnSaving event, and is not fired for non-persistent objects. 
        /// </General>
        protected override void OnSavedInternal()
        {
            base.OnSavedInternal();
        }
        #endregion

        #region OnDelete Events
        /// <General>
        /// OnDeleting() is fired before an object is deleted.
        /// Since a persistent object is deleted from the database and from memory, you cannot revert property modifications in this event.
        /// </General>
        protected override void OnDeletingInternal()
        {
            base.OnDeletingInternal();
        }

        /// <General>
        /// OnDeleted() is fired after an object is deleted.
        /// When an object is deleted there are no more operations possible.
        /// This event is generally used as a pair for the OnDeleting event, and is fired for persistent objects only.
        /// </General>
        protected override void OnDeletedInternal()
        {
            base.OnDeletedInternal();
        }
        #endregion

        #region PersistentProperty Calculations
        /// <General>
        /// InitializePersistentPropertyCalculations() is fired before an object is loaded.
        /// Override this method to define how to calculate values for calculable properties of a persistent object.
        /// Use the Property.Calculated method to define calculable functions for properties.
        /// </General>
        public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
        {
            base.InitializePersistentPropertyCalculations(property);
        }
        #endregion

        #region CheckModel
        /// <General>
        /// CheckModel() is fired when its overriden method is called inside the Session.
        /// Override it in your business classes to perform additional OnChanged checks.
        /// </General>
        protected override void CheckModel()
        {
            base.CheckModel();
        }
        #endregion


        //========================================================================================//

        #region Register Fields

        [ModelDefault("DisplayFormat", "G")]
        [ModelDefault("EditMask", "G")]
        [Indexed(Unique=false)]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        public DateTime DateOccured
        {
            get { return dateOccured; }
            // The value is floored to whole seconds before it is stored, so two events in the same
            // second compare equal and a value read back from storage matches the one that was
            // set. For example, 10:15:42.870 is kept as 10:15:42.000.
            set { SetPropertyValue(nameof(DateOccured), ref dateOccured, value.FloorToSecond()); }
        }
        private DateTime dateOccured;
        public const string DateOccuredPropertyName = "DateOccured";


        /// <summary>
        /// The key is generated by the data layer when the record is saved, so a new log has Id 0
        /// until then; the property is hidden from every view because it carries no meaning for the
        /// user.
        /// </summary>
        [Key(true)]
        [ModelDefault("DisplayFormat", "#,0.##")]
        [ModelDefault("EditMask", "")]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ElrivioVisibleInDetailView(false)]
        public long Id
        {
            get { return id; }
            set { SetPropertyValue(nameof(Id), ref id, value); }
        }
        private long id;
        public const string IdPropertyName = "Id";


        [Size(MessagePropertySize)]
        public string Message
        {
            get { return message; }
            // Null or padded input is normalised to a trimmed string, so Message is never null and
            // an empty or blank message is stored as an empty string; the column is limited to
            // MessagePropertySize characters.
            set { SetPropertyValue(nameof(Message), ref message, value.TrimToEmptyString()); }
        }
        private string message = string.Empty;
        public const string MessagePropertyName = "Message";
        public const int MessagePropertySize = 1000;


        /// <summary>
        /// ImmediatePostData makes the UI post the value as soon as it is changed, so dependent
        /// editors can refresh before the record is saved.
        /// </summary>
        [ImmediatePostData]
        public MonitoringLogType MonitoringLogType
        {
            get { return monitoringLogType; }
            set { SetPropertyValue(nameof(MonitoringLogType), ref monitoringLogType, value); }
        }
        private MonitoringLogType monitoringLogType;
        public const string MonitoringLogTypePropertyName = "MonitoringLogType";

        [ImmediatePostData]
        public ProcessingNodeEventType ProcessingNodeEventType
        {
            get { return processingNodeEventType; }
            set { SetPropertyValue<ProcessingNodeEventType>(nameof(ProcessingNodeEventType), ref processingNodeEventType, value); }
        }
        private ProcessingNodeEventType processingNodeEventType;
        public const string ProcessingNodeEventTypePropertyName = "ProcessingNodeEventType";

        [ImmediatePostData]
        [DevExpress.Xpo.Association("MonitoringLogs-ProcessingNode")]
        public ProcessingNode ProcessingNode
        {
            get { return processingNode; }
            set { SetPropertyValue<ProcessingNode>(nameof(ProcessingNode), ref processingNode, value); }
        }
        private ProcessingNode processingNode;
        public const string ProcessingNodePropertyName = "ProcessingNode";

        /// <summary>
        /// This integer mirrors the key of the related node for use in queries and data exchange;
        /// it is hidden in the UI and excluded from cloning so a copy does not reuse the reference
        /// through this member.
        /// </summary>
        [Browsable(false)]
        [RefId]
        [PersistentAlias("ProcessingNode.Id")]
        [NonCloneable]
        public int? ProcessingNodeRefId
        {
            get
            {
                // Null when no node is linked, otherwise the node key, matching the persistent
                // alias "ProcessingNode.Id".
                return ProcessingNode?.Id;
            }
            set
            {
                // While the object is being loaded the reference is filled through ProcessingNode
                // itself, so assigning here would look the node up a second time and could mark
                // the object as changed.
                if (IsLoading)
                {
                    return;
                }

                // A null key clears the link instead of looking anything up.
                if (value == null)
                {
                    ProcessingNode = null;
                    return;
                }

                // A key that does not exist fails loudly rather than leaving the log silently
                // unlinked; the lookup uses the current session so the node belongs to the same
                // unit of work as this log.
                ProcessingNode = ((IElrivioDataAccessor)ElrivioSession).GetObjectByKey<ProcessingNode>(value.Value, false)
                              ?? throw new InvalidOperationException($"The record of type 'ProcessingNode' with the key '{value}' was not found!");
            }
        }

        /// <General>
        /// Registers the related entity.
        /// </General>
        public static void RegisterEntity(ModelBuilder modelBuilder)
        {
            // Logs get their own table, are neither audited nor sent to notification, and use
            // optimistic locking; the TypeId fixes the identity of the type and must not change
            // once records exist.
            var m = modelBuilder.Entity<MonitoringLog>()
                .MapInheritance(MapInheritanceType.OwnTable)
                .DeferredDeletion(true)
                .OptimisticLocking(true)
                .IsAuditable(false)
                .IsNotifiable(false)
                .TypeId(new Guid("CBF52D65-522A-4AFA-8572-BC16E51B0EE5"));


            // Factory used when the data layer constructs the object while loading or reloading
            // it.
            m.Constructor(x => new MonitoringLog(x.Session)); // = wenn XPO beim laden/nachladen das Objekt konstruiert, können auch parameter spezifiziert werden.

            #region DateOccured
            // The property registration repeats the converter from the attribute so the model
            // builder and the attribute map the column the same way.
            m.Property(x => x.DateOccured)
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.DateOccured)
            .Setter((obj, value) => obj.DateOccured = value)
            .ValueConverter(typeof(GeneralDateTimeConverter))
            .IsAuditable(false)
            .IsNotifiable(false);
            #endregion

            #region Id
            m.Property(x => x.Id)
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.Id)
            .Setter((obj, value) => obj.Id = value)
            .Key(true)
            .IsAuditable(false)
            .IsNotifiable(false);
            #endregion

            #region Message
            m.Property(x => x.Message)
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.Message)
            .Setter((obj, value) => obj.Message = value)
            .Size(MessagePropertySize)
            .IsAuditable(false)
            .IsNotifiable(false);
            #endregion

            #region MonitoringLogType
            m.Property(x => x.MonitoringLogType)
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.MonitoringLogType)
            .Setter((obj, value) => obj.MonitoringLogType = value)
            .IsAuditable(false)
            .IsNotifiable(false);
            #endregion

            #region ProcessingNode
            // The association is aggregated, so logs are treated as parts of their processing
            // node; the name must match the one on ProcessingNode for the two ends to pair.
            m.Property(x => x.ProcessingNode)
            .MemberType(ElrivioMemberType.Persistent)
            .Association("MonitoringLogs-ProcessingNode", AssociationType.Aggregated)
            .Getter(x => x.ProcessingNode)
            .Setter((obj, value) => obj.ProcessingNode = value)
            .IsAuditable(false)
            .IsNotifiable(false);
            #endregion

            #region ProcessingNodeEventType
            m.Property(x => x.ProcessingNodeEventType)
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.ProcessingNodeEventType)
            .Setter((obj, value) => obj.ProcessingNodeEventType = value)
            .IsAuditable(false)
            .IsNotifiable(false);
            #endregion

        }





        #endregion

    }
}
