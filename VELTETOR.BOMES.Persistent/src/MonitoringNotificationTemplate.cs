using DevExpress.ExpressApp.Model;
using DevExpress.Xpo;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.BOMES.Persistent.FactoryData.Json;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model.Core;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace VELTETOR.BOMES.Persistent
{
    [ModelDefault("IsVisibleInDashboards", "True")]
    [MapInheritance(MapInheritanceType.ParentTable)]
    [DeferredDeletion(true)]
    public sealed class MonitoringNotificationTemplate : NotificationTemplate, IBomesCodeIdentifiedObject, IGuidIdentifiedObject, ISerializableToJson
    {
        /// <summary>
        /// Hides the base constant with the same value so callers that refer to this type get the
        /// collection name of this class.
        /// </summary>
        public new const string NotificationNodesPropertyName = "NotificationNodes";

        #region Constructor
        /// <General>
        /// Initializes a new instance of the <see cref="MonitoringNotificationTemplate"/> class.
        /// </summary>
        /// <param name="session">The session.</param>
        /// </General>
        public MonitoringNotificationTemplate(Session session) : base(session)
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

            // Defaults are applied only for new objects; loaded templates keep the stored values.
            AfterConstructionCore();
        }

        private void AfterConstructionCore()
        {
            // Every new monitoring template starts flagged as used internally.
            IsUsedInternally = true;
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


        /// <summary>
        /// Identifies these templates as monitoring templates to the shared notification template
        /// logic.
        /// </summary>
        protected override NotificationTemplateType GetTemplateType()
        {
            return NotificationTemplateType.Monitoring;
        }

        #region Serialization
        /// <summary>
        /// The helper creates the base object with the shared identification fields; the properties
        /// below are then added or overwritten. LoadFromJsonNode reads the same names, so a key
        /// renamed here must be renamed there as well.
        /// </summary>
        public JsonObject ToJsonObject()
        {
            var json = MonitoringBoardJsonHelper.CreateJsonObject(this);

            json["Name"] = Name;
            json["Code"] = Code;
            json["IsSystemObject"] = IsSystemObject;
            json["IsEnabled"] = IsEnabled;
            json["Description"] = Description;
            json["IsEmailNotification"] = IsEmailNotification;
            json["IsEmailInHtml"] = IsEmailInHtml;
            json["IsApplicationNotification"] = IsApplicationNotification;
            json["IsNotificationInHtml"] = IsNotificationInHtml;
            json["EmailSubject"] = EmailSubject;
            json["EmailBody"] = EmailBody;
            json["NotificationSubject"] = NotificationSubject;
            json["NotificationBody"] = NotificationBody;
            json["NotificationAlertBody"] = NotificationAlertBody;

            return json;
        }

        public void LoadFromJsonNode(JsonNode jsonNode)
        {
            // A missing key turns into null for text fields. IsEnabled defaults to true, while the
            // other flags default to false.
            Code = jsonNode["Code"]?.GetValue<string>();
            Name = jsonNode["Name"]?.GetValue<string>();
            Description = jsonNode["Description"]?.GetValue<string>();
            IsEnabled = jsonNode["IsEnabled"]?.GetValue<bool>() ?? true;

            // Only a session running under the system account may import the system flag; any
            // other import always creates an ordinary template, whatever the JSON says.
            if (ElrivioSession.HasCurrentUserSystemAccount())
                IsSystemObject = jsonNode["IsSystemObject"]?.GetValue<bool>() ?? false;
            else
                IsSystemObject = false;

            IsEmailNotification = jsonNode["IsEmailNotification"]?.GetValue<bool>() ?? false;
            IsEmailInHtml = jsonNode["IsEmailInHtml"]?.GetValue<bool>() ?? false;
            IsApplicationNotification = jsonNode["IsApplicationNotification"]?.GetValue<bool>() ?? false;
            IsNotificationInHtml = jsonNode["IsNotificationInHtml"]?.GetValue<bool>() ?? false;
            // Bodies and subjects are taken as plain strings; a missing key clears the existing
            // value rather than keeping it.
            EmailSubject = jsonNode["EmailSubject"]?.GetValue<string>();
            EmailBody = jsonNode["EmailBody"]?.GetValue<string>();
            NotificationSubject = jsonNode["NotificationSubject"]?.GetValue<string>();
            NotificationBody = jsonNode["NotificationBody"]?.GetValue<string>();
            NotificationAlertBody = jsonNode["NotificationAlertBody"]?.GetValue<string>();
        }
        #endregion



        #region Register Fields

        /// <General>
        /// Member contains a collection of NotificationNodes.
        /// </General>
        [DevExpress.Xpo.Association("NotificationNodes-NotificationTemplate")]
        public XPCollection<NotificationNode> NotificationNodes
        {
            // The collection is created lazily by the base class and kept in step with the
            // NotificationTemplate end of the association.
            get => GetCollection<NotificationNode>(NotificationNodesPropertyName);
        }

        /// <General>
        /// Registers the related entity.
        /// </General>
        public new static void RegisterEntity(ModelBuilder modelBuilder)
        {
            // The template shares the table of NotificationTemplate; unlike monitoring logs it is
            // audited and notifiable. The TypeId must stay stable because it identifies the stored
            // type.
            var m = modelBuilder.Entity<MonitoringNotificationTemplate>()
                .Parent(modelBuilder.Entity<NotificationTemplate>())
                .MapInheritance(MapInheritanceType.ParentTable)
                .DeferredDeletion(true)
                .OptimisticLocking(true)
                .IsAuditable(true)
                .IsNotifiable(true)
                .TypeId(new Guid("6BEA188D-4B26-4B55-A4CA-F7D7F070A3A5"));

            m.Constructor(x => new MonitoringNotificationTemplate(x.Session)); // = wenn XPO beim laden/nachladen das Objekt konstruiert, können auch parameter spezifiziert werden.

            #region NotificationNodes
            // The association name must match the one declared on NotificationNode; the collection
            // is read only, so members are added or removed through the collection itself.
            m.Property(x => x.NotificationNodes)
            .Association("NotificationNodes-NotificationTemplate", AssociationType.Collection)
            .Getter(x => x.NotificationNodes);
            #endregion
        }

        #endregion
    }
}
