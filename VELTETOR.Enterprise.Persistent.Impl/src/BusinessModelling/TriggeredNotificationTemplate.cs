namespace VELTETOR.Enterprise.BusinessModelling{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using VELTETOR.Enterprise.BusinessModelling.Attributes;
    using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
    using VELTETOR.Enterprise.BusinessModelling.NotificationManagement;
    using VELTETOR.Enterprise.BusinessModelling.NotificationManagement.Caching;
    using VELTETOR.Enterprise.Persistent.Impl.Localization;
    using VELTETOR.Enterprise.Xpo;
    using VELTETOR.Enterprise.Xpo.Model;
    using VELTETOR.Enterprise.Xpo.Model.Core;
    using VELTETOR.Utils;
    using DevExpress.ExpressApp.ConditionalAppearance;
    using DevExpress.Persistent.Base;
    using DevExpress.Utils;
    using DevExpress.Xpo;
    
    /// <summary>
    /// Class for persisting a notification template for a triggered notification type.
    /// </summary>
    [DeferredDeletion(true)]
    [MapInheritance(MapInheritanceType.ParentTable)]
    [AppearanceRule("IsEmailContentGenerated_Is_True", AppearanceItemType.ViewItem, Criteria = "IsEmailContentGenerated = True", Context = "Any", TargetItems = "EmailBody, IsEmailInHtml", Enabled = DefaultBoolean.False)]
    [AppearanceRule("IsNotificationContentGenerated_Is_True", AppearanceItemType.ViewItem, Criteria = "IsNotificationContentGenerated = True", Context = "Any", TargetItems = "NotificationAlertBody, NotificationBody, IsNotificationInHtml", Enabled = DefaultBoolean.False)]
    [AppearanceRule("IsApplicationNotification_Is_False", AppearanceItemType.ViewItem, Criteria = "IsApplicationNotification = False", Context = "Any", TargetItems = "NotificationAlertBody, NotificationBody, NotificationSubject, IsNotificationContentGenerated, IsNotificationInHtml", Enabled = DefaultBoolean.False)]
    [AppearanceRule("IsEmailNotification_Is_False", AppearanceItemType.ViewItem, Criteria = "IsEmailNotification = False", Context = "Any", TargetItems = "EmailSubject, EmailBody, IsEmailInHtml, IsEmailContentGenerated", Enabled = DefaultBoolean.False)]
    [AppearanceRule("DisablePropertiesIfAllSelected", AppearanceItemType.ViewItem, Criteria = "AllPropertiesNotified = True", Context = "Any", TargetItems = "AvailableProperties", Enabled = DefaultBoolean.False)]
    public sealed class TriggeredNotificationTemplate : NotificationTemplate
    {
        private String notificationEvents = String.Empty;
        private String properties = String.Empty;

        private BindingList<CheckObjectModificator> availableNotificationEvents;
        private BindingList<CheckObjectModificator> availableProperties;

        private Boolean allPropertiesNotified;

        ///<summary>
        /// Gets or sets a value which indicates whether all the properties should be notified if it is needed.
        /// </summary>
        public const String AllPropertiesNotifiedPropertyName = "AllPropertiesNotified";

        private Boolean isEmailContentGenerated;

        ///<summary>
        /// Gets or sets a value which indicates whether an email content should be generated.
        /// </summary>
        public const String IsEmailContentGeneratedPropertyName = "IsEmailContentGenerated";

        private Boolean isNotificationContentGenerated;

        ///<summary>
        /// Gets or sets a value which indicates whether a navigation content should be generated.
        /// </summary>
        public const String IsNotificationContentGeneratedPropertyName = "IsNotificationContentGenerated";

        /// <summary>
        /// Gets notification events list as a string with separator. (Not Localizable!)
        /// </summary>
        public const String NotificationEventsPropertyName = "NotificationEvents";

        /// <summary>
        /// Gets notification events property size.
        /// </summary>
        public const Int32 NotificationEventsPropertySize = 1000;

        /// <summary>
        /// Gets notifiable properties list as a string with separator. (Not Localizable!)
        /// </summary>
        public const String PropertiesPropertyName = "Properties";

        /// <summary>
        /// Gets properties property size.
        /// </summary>
        public const Int32 PropertiesPropertySize = 10000;

        /// <summary>
        /// Gets a value which indicates an email content has been already generated or inserted.
        /// </summary>
        [Browsable(false)]
        public override Boolean IsEmailContentGeneratedInternal
        {
            // Exposes the user's generation choice to the base type, which only reads the Internal
            // member.
            get { return IsEmailContentGenerated; }
        }

        /// <summary>
        /// Gets a value which indicates a navigation content has been already generated or inserted.
        /// </summary>
        [Browsable(false)]
        public override Boolean IsNotificationContentGeneratedInternal
        {
            get { return IsNotificationContentGenerated; }
        }

        /// <summary>
        /// Gets list of notification events marked by a boolean value.
        /// </summary>
        public BindingList<CheckObjectModificator> AvailableNotificationEvents
        {
            get
            {
                // The list is created lazily on first access and filled once. Later changes to the
                // object type are reflected only through an explicit refresh call.
                if (availableNotificationEvents == null)
                {
                    availableNotificationEvents = new BindingList<CheckObjectModificator>();

                    RefreshAvailableNotificationEvents();
                }

                return availableNotificationEvents;
            }
        }

        /// <summary>
        /// Gets list of notifiable properties marked by a boolean value.
        /// </summary>
        public BindingList<CheckObjectModificator> AvailableProperties
        {
            get
            {
                // The list is created and filled lazily, as with the event list.
                // RefreshAvailableProperties reads this property, so the field must be assigned
                // before the refresh call, or the getter would recurse.
                if (availableProperties == null)
                {
                    availableProperties = new BindingList<CheckObjectModificator>();

                    RefreshAvailableProperties();
                }

                return availableProperties;
            }
        }

        /// <inheritdoc />
        protected override NotificationTemplateType GetTemplateType()
        {
            return NotificationTemplateType.Triggered;
        }

        /// <summary>
        /// Finds a value which indicates whether the notification event indentifier is included into event notification source string.
        /// </summary>
        /// <param name="source"> Now all the notification events as a string.</param>
        /// <param name="code"> Notification event identifier.</param>
        /// <returns> Returns true if identifier is in the source string.</returns>
        public static Boolean IsNotificationEvent(String source, String code)
        {
            // Event codes are stored as one string joined by ';', for example
            // "CREATE;DELETE;ADD_COMMENT". Splitting on ';' and matching whole entries means
            // "CHANGE" does not match "CHANGE_COMMENT". A null, empty or whitespace source always
            // yields false.
            return (!String.IsNullOrWhiteSpace(source) && source.Split(';').Contains(code));
        }

        /// <summary>
        /// Refreshes a list of notification events available for the assigned notification object type in ordeR to display current states.
        /// </summary>
        public void RefreshAvailableNotificationEvents()
        {
            // The list is always rebuilt from scratch. CREATE, CHANGE and DELETE are always
            // offered. Document and comment events are added only when the assigned object type
            // supports them, so changing NotificationObjectType needs a new call to show the right
            // set.
            AvailableNotificationEvents.Clear();

            // Every item writes back into NotificationEvents, the ';'-separated string that
            // IsNotificationEvent reads.
            String sourcePropertyName = NotificationEventsPropertyName;

            AvailableNotificationEvents.Add(new CheckObjectModificator(Session, "CREATE", NotificationManager.FindNotificationEventTranslation("CREATE"), sourcePropertyName, this));

            AvailableNotificationEvents.Add(new CheckObjectModificator(Session, "CHANGE", NotificationManager.FindNotificationEventTranslation("CHANGE"), sourcePropertyName, this));

            AvailableNotificationEvents.Add(new CheckObjectModificator(Session, "DELETE", NotificationManager.FindNotificationEventTranslation("DELETE"), sourcePropertyName, this));

            // With no object type, or no type info for it, only the three basic events are listed.
            if (NotificationObjectType != null && NotificationObjectType.SystemTypeInfo != null)
            {
                ElrivioTypeInfo typeInfo = NotificationObjectType.SystemTypeInfo;

                if (typeInfo.Source.Implements<IDocumentsSupported>())
                {
                    AvailableNotificationEvents.Add(new CheckObjectModificator(Session, "ADD_DOCUMENT", NotificationManager.FindNotificationEventTranslation("ADD_DOCUMENT"), sourcePropertyName, this));

                    AvailableNotificationEvents.Add(new CheckObjectModificator(Session, "REMOVE_DOCUMENT", NotificationManager.FindNotificationEventTranslation("REMOVE_DOCUMENT"), sourcePropertyName, this));
                }

                if (typeInfo.Source.Implements<ICommentsSupported>())
                {
                    AvailableNotificationEvents.Add(new CheckObjectModificator(Session, "ADD_COMMENT", NotificationManager.FindNotificationEventTranslation("ADD_COMMENT"), sourcePropertyName, this));

                    AvailableNotificationEvents.Add(new CheckObjectModificator(Session, "CHANGE_COMMENT", NotificationManager.FindNotificationEventTranslation("CHANGE_COMMENT"), sourcePropertyName, this));

                    AvailableNotificationEvents.Add(new CheckObjectModificator(Session, "REMOVE_COMMENT", NotificationManager.FindNotificationEventTranslation("REMOVE_COMMENT"), sourcePropertyName, this));
                }
            }
        }

        /// <summary>
        /// Refreshes a list of notifiable properties available for the assigned notification object type in ordeR to display current states.
        /// </summary>
        public void RefreshAvailableProperties()
        {
            AvailableProperties.Clear();

            try
            {
                // Change notifications are muted while the list is rebuilt so a bound grid does
                // not redraw once per added member. The finally block turns them back on and sends
                // a single reset, even if the type metadata throws.
                AvailableProperties.RaiseListChangedEvents = false;

                if (NotificationObjectType != null && NotificationObjectType.SystemTypeInfo != null)
                {
                    AddAllTranslatedProperties(NotificationObjectType.SystemTypeInfo);

                    // Members of info extenders are listed after the type's own members and carry
                    // a localized caption postfix that marks where they come from.
                    if (NotificationObjectType.SystemTypeInfo.IsInfoExtenderOwner)
                    {
                        String postFix = LocalizationResource.VELTETOR_ELRIVIO_BusinessModelling_NotificationManagement_NotificationCommitTrigger_RefreshAvailableProperties_InfoExtender;

                        foreach (ElrivioMemberInfo infoExtender in NotificationObjectType.SystemTypeInfo.FindInfoExtenders())
                        {
                            AddAllTranslatedProperties(infoExtender.MemberTypeInfo, infoExtender.Name, postFix);
                        }
                    }
                }
            }
            finally
            {
                AvailableProperties.RaiseListChangedEvents = true;

                // A single reset notification replaces the item-level events that were muted while
                // the list was built.
                AvailableProperties.ResetBindings();
            }
        }

        private void AddAllTranslatedProperties(ElrivioTypeInfo typeInfo, String? propertyPrefixId = null, String? propertyLocalizedPostFix = null)
        {
            foreach (ElrivioMemberInfo memberInfo in typeInfo.NotificationRelevantMembers)
            {
                // The postfix is appended without a separator. When it is null, the caption is
                // only the translation, because concatenating a null string adds nothing.
                String caption = XpoCache.FindTranslation(typeInfo.Type, memberInfo.Name) + propertyLocalizedPostFix;

                // Members of an info extender are stored as "ExtenderName.Member", for example
                // "Address.City", so they stay distinct from a member named City on the type
                // itself. Members without a prefix keep their plain name.
                String propertyName = String.IsNullOrWhiteSpace(propertyPrefixId) ? memberInfo.Name : String.Format("{0}.{1}", propertyPrefixId, memberInfo.Name);

                // An info extender can expose a member whose prefixed or plain name equals one
                // already listed. This check keeps the first entry, so each ObjectId appears at
                // most once and a checkbox never binds twice to the same stored name.
                if (!AvailableProperties.Any(x => x.ObjectId == propertyName))
                {
                    CheckObjectModificator newItem = new(Session, propertyName, caption, PropertiesPropertyName, this);

                    // New items take the current AllPropertiesNotified state so they show as
                    // checked when every property is notified. The non-persistent flag changes
                    // only the display and leaves the stored Properties string as it is.
                    newItem.IsCheckedOnlyAsNonPersistent = AllPropertiesNotified;

                    AvailableProperties.Add(newItem);
                }
            }
        }

        /// <inheritdoc />
        protected override void CustomizeCachedTemplate(CachedNotificationTemplate template)
        {
            // The base fills the shared fields first. The lines below add only the
            // trigger-specific settings, and the raw separated strings are copied unchanged into
            // the cached template.
            base.CustomizeCachedTemplate(template);

            template.AllPropertiesNotified = AllPropertiesNotified;

            template.EventCodes = NotificationEvents;

            template.Properties = Properties;

            template.IsEmailGenerated = IsEmailContentGenerated;

            template.IsNotificationGenerated = IsNotificationContentGenerated;
        }

        /// <summary>
        /// Finds a value which indicates whether the specified and all non-relevant property have been notified.
        /// </summary>
        /// <param name="source"> Now notified properties as a string.</param>
        /// <param name="propertyName"> Property name of objects notification.</param>
        /// <returns> Returns true if property is in the source string.</returns>
        public static Boolean IsPropertyNotified(String source, String propertyName)
        {
            return (!String.IsNullOrWhiteSpace(source) && source.Split(';').Contains(propertyName));
        }

        [DevExpress.Persistent.Base.ImmediatePostData]
        public Boolean AllPropertiesNotified
        {
            get => allPropertiesNotified;
            set => SetPropertyValue(AllPropertiesNotifiedPropertyName, ref allPropertiesNotified, value);
        }

        [DevExpress.Persistent.Base.ImmediatePostData]
        public Boolean IsEmailContentGenerated
        {
            get => isEmailContentGenerated;
            set => SetPropertyValue(IsEmailContentGeneratedPropertyName, ref isEmailContentGenerated, value);
        }

        [DevExpress.Persistent.Base.ImmediatePostData]
        public Boolean IsNotificationContentGenerated
        {
            get => isNotificationContentGenerated;
            set => SetPropertyValue(IsNotificationContentGeneratedPropertyName, ref isNotificationContentGenerated, value);
        }

        [Size(NotificationEventsPropertySize), LocalizableData(false)]
        public String NotificationEvents
        {
            get => notificationEvents;
            // Null or surrounding whitespace is normalized, so the field is never null and the
            // ';'-separated format has no stray blanks at the ends.
            set => SetPropertyValue(NotificationEventsPropertyName, ref notificationEvents, StringUtils.TrimToEmptyString(value));
        }

        [Size(PropertiesPropertySize), LocalizableData(false)]
        public String Properties
        {
            get => properties;
            // Normalized in the same way as NotificationEvents. The column holds up to
            // PropertiesPropertySize characters, which limits how many selected names can be
            // stored.
            set => SetPropertyValue(PropertiesPropertyName, ref properties, StringUtils.TrimToEmptyString(value));
        }

        /// <key>CTOR</key>
        /// <summary>
        /// Constructor of TriggeredNotificationTemplate
        /// </summary>
        /// <param name="session">A session that will be used in the object (see Session). You can specify a null reference (Nothing in Visual Basic) to use the <see cref="Session.DefaultSession"/> instance.</param>
        public TriggeredNotificationTemplate(Session session)
          : base(session)
        {
        }

        /// <inheritdoc />
        protected override void AfterConstructionInternal()
        {
            base.AfterConstructionInternal();
        }

        /// <inheritdoc />
        protected override void OnLoading()
        {
            base.OnLoading();
        }

        /// <inheritdoc />
        protected override void OnLoaded()
        {
            base.OnLoaded();
        }

        /// <inheritdoc />
        protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, String propertyName, Object oldValue, Object newValue)
        {
            base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
            OnChangedCore(memberInfo, propertyName, oldValue, newValue);
        }

        private void OnChangedCore(ElrivioMemberInfo memberInfo, String propertyName, Object oldValue, Object newValue)
        {
            if (propertyName == AllPropertiesNotifiedPropertyName)
            {
                // This branch runs only for AllPropertiesNotified, which is a Boolean property, so
                // the cast on newValue holds. The code does not touch the stored Properties
                // string. Turning the flag off restores each item's displayed state to the
                // unchecked non-persistent value.
                Boolean inputValue = (Boolean)newValue;

                try
                {
                    // Every item is updated with change events muted, then one reset is raised.
                    // Without the finally block, an exception here would leave the list silent and
                    // the view would stop updating.
                    AvailableProperties.RaiseListChangedEvents = false;

                    for (Int32 index = 0; index < AvailableProperties.Count; index++)
                    {
                        AvailableProperties[index].IsCheckedOnlyAsNonPersistent = inputValue;
                    }
                }
                finally
                {
                    AvailableProperties.RaiseListChangedEvents = true;

                    AvailableProperties.ResetBindings();
                }
            }

            // Always renders HTML templates for notification templates.
            if (propertyName == IsNotificationContentGeneratedPropertyName && (Boolean)newValue)
            {
                IsNotificationInHtml = true;
            }

            // Always renders HTML templates for email templates.
            if (propertyName == IsEmailContentGeneratedPropertyName && (Boolean)newValue)
            {
                IsEmailInHtml = true;
            }
        }

        /// <inheritdoc />
        protected override void OnSavingInternal()
        {
            base.OnSavingInternal();
        }

        /// <inheritdoc />
        protected override void OnSavedInternal()
        {
            base.OnSavedInternal();
            OnSavedCore();
        }

        private void OnSavedCore()
        {
            // The cache is refreshed only after a successful save, so it never holds values from
            // an uncommitted template. It must run after base.OnSavedInternal so any state set by
            // the base type is already in place.
            NotificationManager.UpdateNotificationCache(this);
        }

        /// <inheritdoc />
        protected override void OnDeletingInternal()
        {
            base.OnDeletingInternal();
        }

        /// <inheritdoc />
        protected override void OnDeletedInternal()
        {
            base.OnDeletedInternal();
        }

        /// <inheritdoc />
        public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
        {
            base.InitializePersistentPropertyCalculations(property);
        }

        /// <inheritdoc />
        protected override void CheckModel()
        {
            base.CheckModel();
        }

        /// <summary>
        /// Registers the entity model of this type.
        /// </summary>
        /// <param name="modelBuilder"> Model builder the entity is registered with.</param>
        public static void RegisterEntity(ModelBuilder modelBuilder)
        {
            // This registration must match the XPO attributes on the class: parent table mapping
            // and deferred deletion. The type id identifies the entity and must not change once
            // data exists.
            var builder = modelBuilder.Entity<TriggeredNotificationTemplate>()
                .Parent(modelBuilder.Entity<NotificationTemplate>())
                .MapInheritance(MapInheritanceType.ParentTable)
                .DeferredDeletion(true)
                .OptimisticLocking(true)
                .IsAuditable(true)
                .IsNotifiable(true)
                .TypeId(new Guid("b83cdc98-ba68-480f-bc3f-2e508ad16055"));

            builder.Constructor((IElrivioSession x) =>
                {
                    return new TriggeredNotificationTemplate(x.Session);
                });

            builder.ModelSource(XpoModelSource.Xpo);

            // Each persistent property is registered with getters and setters that go through the
            // public properties, so trimming and change handling also apply when the model writes
            // values.
            builder.Property<Boolean>(AllPropertiesNotifiedPropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.AllPropertiesNotified)
                .Setter((obj, value) => obj.AllPropertiesNotified = value)
                .IsAuditable(true)
                .IsNotifiable(true);

            builder.Property<Boolean>(IsEmailContentGeneratedPropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.IsEmailContentGenerated)
                .Setter((obj, value) => obj.IsEmailContentGenerated = value)
                .IsAuditable(true)
                .IsNotifiable(true);

            builder.Property<Boolean>(IsNotificationContentGeneratedPropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.IsNotificationContentGenerated)
                .Setter((obj, value) => obj.IsNotificationContentGenerated = value)
                .IsAuditable(true)
                .IsNotifiable(true);

            builder.Property<String>(NotificationEventsPropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.NotificationEvents)
                .Setter((obj, value) => obj.NotificationEvents = value)
                .Size(NotificationEventsPropertySize)
                .IsAuditable(true)
                .IsNotifiable(true);

            builder.Property<String>(PropertiesPropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.Properties)
                .Setter((obj, value) => obj.Properties = value)
                .Size(PropertiesPropertySize)
                .IsAuditable(true)
                .IsNotifiable(true);
        }
    }
}
