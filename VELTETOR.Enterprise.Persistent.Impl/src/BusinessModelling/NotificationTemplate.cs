/*
 * Defines the abstract persistent notification template: the business type it watches, its enable
 * and channel flags, its email and in-app subject and body texts, an optional shared header, and
 * its recipients and subscriber codes. On save, class- and property-level rules run. The
 * class-level rules read the ...TemplateErrors properties, which go through ValidateSubject or
 * ValidateBody to the DotLiquid parser and, for HTML bodies, to the notification-link builder.
 * AfterConstructionInternal gives a new object its Guid and its subclass-defined TemplateType.
 * OnSavingInternal stamps IdOriginal, the last author and the insert and update dates.
 * ConvertToCachedObjectIfEnabled copies an active template into a CachedNotificationTemplate, and
 * RegisterEntity declares the same members to a ModelBuilder by hand.
 */
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Utils;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.CodeManagement;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.BusinessModelling.NotificationManagement;
using VELTETOR.Enterprise.BusinessModelling.NotificationManagement.Caching;
using VELTETOR.Enterprise.BusinessModelling.NotificationManagement.Parsing;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.BusinessModelling.UI.ToolTip;
using VELTETOR.Enterprise.Persistent.Impl.Localization;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Enterprise.Xpo.Validation;
using VELTETOR.Enterprise.Xpo.Validation.Rules;
using VELTETOR.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VELTETOR.Enterprise.BusinessModelling
{
    // Each RuleCriteria below blocks saving while the matching "...TemplateErrors" property is
    // non-null. The message shown is that error text. Rules apply only to enabled templates of
    // that channel whose content isn't generated internally.
    [DeferredDeletion(true)]
    [RuleCriteria("NotificationTemplate_EmailSubject_Template_Valid", DefaultContexts.Save, "EmailSubjectTemplateErrors IS NULL", TargetCriteria = "IsEnabled AND IsEmailNotification = True AND IsEmailContentGeneratedInternal = false", ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "Email Subject template is valid", CustomMessageTemplate = "{TargetObject.EmailSubjectTemplateErrors}", UsedProperties = nameof(EmailSubject))]
    [RuleCriteria("NotificationTemplate_EmailBody_Template_Valid", DefaultContexts.Save, "EmailBodyTemplateErrors IS NULL", TargetCriteria = "IsEnabled AND IsEmailNotification = True AND IsEmailContentGeneratedInternal = false", ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "Email body template is valid", CustomMessageTemplate = "{TargetObject.EmailBodyTemplateErrors}", UsedProperties = nameof(EmailBody))]
    [RuleCriteria("NotificationTemplate_NotificationSubject_Template_Valid", DefaultContexts.Save, "NotificationSubjectTemplateErrors IS NULL", TargetCriteria = "IsEnabled AND IsApplicationNotification = True AND IsNotificationContentGeneratedInternal = false", ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "Notification Subject template is valid", CustomMessageTemplate = "{TargetObject.NotificationSubjectTemplateErrors}", UsedProperties = nameof(NotificationSubject))]
    [RuleCriteria("NotificationTemplate_NotificationBody_Template_Valid", DefaultContexts.Save, "NotificationBodyTemplateErrors IS NULL", TargetCriteria = "IsEnabled AND IsApplicationNotification = True AND IsNotificationContentGeneratedInternal = false", ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "Notification body template is valid", CustomMessageTemplate = "{TargetObject.NotificationBodyTemplateErrors}", UsedProperties = nameof(NotificationBody))]
    [RuleCriteria("NotificationTemplate_NotificationAlertBody_Template_Valid", DefaultContexts.Save, "NotificationAlertBodyTemplateErrors IS NULL", TargetCriteria = "IsEnabled AND IsApplicationNotification = True AND IsNotificationContentGeneratedInternal = false", ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "Notification Alert Body template is valid", CustomMessageTemplate = "{TargetObject.NotificationAlertBodyTemplateErrors}", UsedProperties = nameof(NotificationAlertBody))]
    [AppearanceRule("DisableCriteriaWhenTypeIsnull", AppearanceItemType.ViewItem, TargetItems = nameof(Criteria), Context = "DetailView", Criteria = "NotificationObjectType IS NULL", Enabled = DefaultBoolean.False)]
    [AppearanceRule("HideSubscribersIfNotAllowed", AppearanceItemType.ViewItem, TargetItems = nameof(Subscribers), Context = "DetailView", Method = nameof(HideExtraSubscribers), Visibility = ViewItemVisibility.Hide)]
    [AppearanceRule("Disabled_Properties", AppearanceItemType.ViewItem, TargetItems = nameof(PushBody) + ", " + nameof(SmsBody) + ", " + nameof(IsPushNotification) + ", " + nameof(IsSmsNotification) + ", " + nameof(IsUsedInternally), Enabled = DefaultBoolean.False, Context = "Any")]
    public abstract class NotificationTemplate : ElrivioBaseObject, IElrivioToolTipProvider, ICodeIdentifiedObject, IEnableDisable, IInt32ApplicationObject, IElrivioApplicationObject, IElrivioRootObject, IAuditingSupported, IGuidIdentifiedObject, IDateInsertUpdate, IDateInsert, IDateUpdate, IGuidIdentifiedEditableObject, IIdOriginalSupported, INotificationSupported, IObjectOwnerAndLastAuthor, IObjectLastUpdateAuthor, IObjectOwner, INamingSupported, INamedObject, IInt32IdentifiedObject, IIntIdentifiedObject, ISystemObject
    {
        // Split delimiter for HasSubscriber, held in a static array so each call reuses it instead
        // of allocating a new one.
        private static readonly string[] separator = new[] { ";" };

        public const bool IsApplicationNotificationDefaultValue = true;
        public const bool IsEmailInHtmlDefaultValue = true;
        public const bool IsEmailNotificationDefaultValue = true;
        public const bool IsNotificationInHtmlDefaultValue = true;

        // The name constants are passed to SetPropertyValue and to RegisterEntity. The size
        // constants feed both the [Size] attributes and RegisterEntity, so editing one constant
        // changes every place that uses it at once. Each name must spell its property exactly,
        // because SetPropertyValue reports the change under this string.
        public const string CodePropertyName = "Code";
        public const int CodePropertySize = 255;
        public const string CriteriaPropertyName = "Criteria";
        public const int CriteriaPropertySize = 1000;
        public const string DateInsertPropertyName = "DateInsert";
        public const string DateUpdatePropertyName = "DateUpdate";
        public const string DescriptionPropertyName = "Description";
        public const int DescriptionPropertySize = 2000;
        public const string EmailBodyPropertyName = "EmailBody";
        public const int EmailBodyPropertySize = 10000;
        public const string EmailSubjectPropertyName = "EmailSubject";
        public const int EmailSubjectPropertySize = 511;
        public const string GuidPropertyName = "Guid";
        public const string IdPropertyName = "Id";
        public const string IdOriginalPropertyName = "IdOriginal";
        public const int IdOriginalPropertySize = 255;
        public const string IsApplicationNotificationPropertyName = "IsApplicationNotification";
        public const string IsEmailInHtmlPropertyName = "IsEmailInHtml";
        public const string IsEmailNotificationPropertyName = "IsEmailNotification";
        public const string IsEnabledPropertyName = "IsEnabled";
        public const string IsNotificationInHtmlPropertyName = "IsNotificationInHtml";
        public const string IsPushNotificationPropertyName = "IsPushNotification";
        public const string IsSmsNotificationPropertyName = "IsSmsNotification";
        public const string IsSystemObjectPropertyName = "IsSystemObject";
        public const string IsUsedInternallyPropertyName = "IsUsedInternally";
        public const string NamePropertyName = "Name";
        public const int NamePropertySize = 255;
        public const string NotificationAlertBodyPropertyName = "NotificationAlertBody";
        public const int NotificationAlertBodyPropertySize = 1000;
        public const string NotificationBodyPropertyName = "NotificationBody";
        public const int NotificationBodyPropertySize = 10000;
        public const string NotificationObjectTypePropertyName = "NotificationObjectType";
        public const string NotificationSubjectPropertyName = "NotificationSubject";
        public const int NotificationSubjectPropertySize = 511;
        public const string ObjectLastUpdateAuthorNamePropertyName = "ObjectLastUpdateAuthorName";
        public const int ObjectLastUpdateAuthorNamePropertySize = 100;
        public const string ObjectOwnerIdPropertyName = "ObjectOwnerId";
        public const string ObjectOwnerNamePropertyName = "ObjectOwnerName";
        public const int ObjectOwnerNamePropertySize = 100;
        public const string PushBodyPropertyName = "PushBody";
        public const int PushBodyPropertySize = 1000;
        public const string SmsBodyPropertyName = "SmsBody";
        public const int SmsBodyPropertySize = 1000;
        public const string SubscribersPropertyName = "Subscribers";
        public const int SubscribersPropertySize = 1000;
        public const string TemplateTypePropertyName = "TemplateType";
        public const string RecipientsStringPropertyName = "RecipientsString";
        public const int RecipientsStringPropertySize = -1;
        public const string NotificationObjectTypeFullNamePropertyName = "NotificationObjectTypeFullName";
        // Criteria-language alias: it selects the TypeObject records whose Id equals this
        // template's NotificationObjectType, where [^.] steps out to the outer template, and reads
        // FullName from the single match.
        public const string NotificationObjectTypeFullNameAliasExpression = "[<TypeObject>][Id = [^.NotificationObjectType]].Single([FullName])";
        public const string NotificationObjectTypeFullNameAliasExpressionInMemory = "[<TypeObject>][Id = [^.NotificationObjectType]].Single([FullName])";
        public const string NotificationTemplateHeaderPropertyName = "NotificationTemplateHeader";
        public const string NotificationTemplateToRecipientLinksPropertyName = "NotificationTemplateToRecipientLinks";
        public const string RecipientsPropertyName = "Recipients";

        // Each concrete subclass returns its fixed kind here. It is read only from
        // AfterConstructionCore, which AfterConstructionInternal calls; a loaded object's
        // TemplateType comes from the persisted templateType field instead.
        protected abstract NotificationTemplateType GetTemplateType();

        // The link check runs only when the email body is flagged as HTML. A plain-text body gets
        // only the DotLiquid syntax check.
        [Browsable(false)]
        public string EmailBodyTemplateErrors => ValidateBody(EmailBody, nameof(EmailBody), IsEmailInHtml);

        // A subject gets only the DotLiquid syntax check, whatever the HTML flags say. The value
        // is recomputed on each read and not cached, so it always reflects the current
        // EmailSubject.
        [Browsable(false)]
        public string EmailSubjectTemplateErrors => ValidateSubject(EmailSubject, nameof(EmailSubject));

        // Mirrors EmailBodyTemplateErrors for the in-app body: the notification-link check runs
        // only when IsNotificationInHtml is true.
        [Browsable(false)]
        public string NotificationBodyTemplateErrors => ValidateBody(NotificationBody, nameof(NotificationBody), IsNotificationInHtml);

        // Alert bodies are checked for DotLiquid syntax only; passing false skips the
        // notification-link check that the HTML bodies get.
        [Browsable(false)]
        public string NotificationAlertBodyTemplateErrors => ValidateBody(NotificationAlertBody, nameof(NotificationAlertBody), false);

        // Syntax-only check, like EmailSubjectTemplateErrors. It is recomputed per read, so the
        // save rule sees the subject text as it stands at validation time.
        [Browsable(false)]
        public string NotificationSubjectTemplateErrors => ValidateSubject(NotificationSubject, nameof(NotificationSubject));

        // A subclass that returns true turns off the email template-validity rules and the
        // EmailBody required rule, because their TargetCriteria require this to be false. The
        // EmailSubject required rule doesn't test it.
        [Browsable(false)]
        public virtual bool IsEmailContentGeneratedInternal => false;

        // Same switch for the in-app channel. True disables the notification template-validity
        // rules and the NotificationBody and NotificationAlertBody required rules, but not the
        // NotificationSubject required rule.
        [Browsable(false)]
        public virtual bool IsNotificationContentGeneratedInternal => false;

        // Bindable list for the detail view; it is not persisted. The getter fills it once, and
        // nothing in this class refills it when NotificationObjectType changes, so
        // RefreshAvailableSubscribers must be called to see another type's entries.
        [VisibleInListView(false)]
        public BindingList<CheckObjectModificator> AvailableSubscribers
        {
            // Filled lazily on first read. The list is assigned before the refresh runs, because
            // RefreshAvailableSubscribers adds through this getter; without the assignment the
            // getter would call itself again.
            get
            {
                if (availableSubscribers is null)
                {
                    availableSubscribers = [];
                    RefreshAvailableSubscribers();
                }
                return availableSubscribers;
            }
        }

        // Clears and refills the same BindingList instance. An editor bound to it therefore keeps
        // its binding and receives the list-change events for the reset and for each added item.
        // The entries come from NotificationManager.GetExtraSubscribersFromType for this template.
        public void RefreshAvailableSubscribers()
        {
            // Before the first read the list is created here, so the getter used in the loop below
            // returns it without starting a refresh of its own.
            (availableSubscribers ??= []).Clear();

            // Items are appended after the clear, so calling this again replaces the list rather
            // than adding duplicates.
            foreach (var item in NotificationManager.GetExtraSubscribersFromType(this))
            {
                AvailableSubscribers.Add(item);
            }
        }

        // Built once per instance and cached. Types added to the model afterwards don't appear
        // until a new instance is created.
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal List<BusinessModelType> NotificationObjectTypeDataSource
            => notificationObjectTypeDataSource ??= (

            from x in XpoCache.GetAllModelTypes()
            where x.IsPersistent && x.SystemTypeInfo is not null && x.SystemTypeInfo.IsNotificationRelevant && x.SystemTypeInfo.ShouldBeVisibleInEsentLookup() && !x.SystemTypeInfo.IsInfoExtender
            select x).ToList();

        // Serves both the class-level HideSubscribersIfNotAllowed rule, through its Method
        // setting, and this method-level rule; both hide Subscribers in detail views when it
        // returns true. Example: a picked type whose SystemTypeInfo.Type implements
        // IExtraSubscribers gives false, so Subscribers is shown; a type that doesn't gives true
        // and hides it.
        [Appearance("NotificationTemplate_HideSubscribersIfNotAllowed", AppearanceItemType = "ViewItem", Visibility = ViewItemVisibility.Hide, TargetItems = nameof(Subscribers), Context = "DetailView")]
        public bool HideExtraSubscribers()
        {
            // Returns false while no type, or no system type info, is chosen, so Subscribers stays
            // visible until a type that doesn't implement IExtraSubscribers is picked.
            return NotificationObjectType is not null && NotificationObjectType.SystemTypeInfo is not null && !typeof(IExtraSubscribers).IsAssignableFrom(NotificationObjectType.SystemTypeInfo.Type);
        }

        // Matches whole ';'-separated entries exactly and case-sensitively, so "A" doesn't match
        // "AB;C". A null or blank Subscribers value gives false.
        public bool HasSubscriber(string code)
        {
            // The null-conditional chain ends in a bool?, so "== true" turns the empty case into
            // false.
            return StringUtils.TrimToNull(Subscribers)?
                            .Split(separator, StringSplitOptions.RemoveEmptyEntries)?
                            .Contains(code) == true;
        }

        // Returns null for a deleted or disabled template, or for one with no channel flag set.
        // forceConvert skips all of those checks, even deletion.
        public CachedNotificationTemplate ConvertToCachedObjectIfEnabled(bool forceConvert = false)
        {
            // '&&' binds tighter than '||', so forceConvert alone is enough; otherwise every
            // condition after it must hold.
            if (forceConvert || !IsDeleted && IsEnabled && (IsApplicationNotification || IsEmailNotification || IsSmsNotification || IsPushNotification))
            {
                // Footer and Header are null when no NotificationTemplateHeader is linked, because
                // of the null-conditional reads. Recipients takes the RecipientsString value
                // rather than walking the Recipients collection. Id is whatever key the template
                // has at this moment.
                var ret = new CachedNotificationTemplate
                {
                    Id = Id,
                    ObjectType = NotificationObjectType,
                    Name = Name,
                    EmailBody = EmailBody,
                    EmailSubject = EmailSubject,
                    NotificationBody = NotificationBody,
                    NotificationSubject = NotificationSubject,
                    NotificationAlertBody = NotificationAlertBody,
                    IsApplicationNotification = IsApplicationNotification,
                    IsEmailNotification = IsEmailNotification,
                    Subscribers = Subscribers,
                    Footer = NotificationTemplateHeader?.Footer,
                    Header = NotificationTemplateHeader?.Header,
                    IsEmailInHtml = IsEmailInHtml,
                    IsNotificationInHtml = IsNotificationInHtml,
                    Criteria = Criteria,
                    Recipients = RecipientsString
                };

                // Runs after the base fields are filled, so subclasses can overwrite any of them
                // as well as add their own.
                CustomizeCachedTemplate(ret);

                return ret;
            }

            // Callers get null, not an exception, for an inactive template. Example: IsEnabled
            // true but all four channel flags false reaches this return unless forceConvert is
            // true.
            return null;
        }

        // Returns null for a blank value or a valid template. Otherwise returns the localized
        // property name prefix followed by the parser message.
        private string ValidateSubject(string value, string propertyName)
        {
            // Null is the "no error" result, and it is kept for a blank value. An empty subject
            // therefore passes here, and only the property's required-field rule can reject it.
            string validationResult = null;

            if (!string.IsNullOrWhiteSpace(value))
            {
                // The parser's answer counts as an error only when it has visible text; a null,
                // empty or whitespace answer means the template parsed.
                validationResult = NotificationContentParser.ValidateDotLiquidTemplate(value);

                if (!string.IsNullOrWhiteSpace(validationResult))
                {
                    // ClassInfo.ClassType is the runtime subclass, so the caption is looked up for
                    // that class rather than for NotificationTemplate.
                    var propertNameTranslated = XpoCache.FindTranslation(ClassInfo.ClassType, propertyName, null);
                    // Example: EmailSubject with parser message M becomes the resource text
                    // formatted with the translated caption, then one space, then M. The
                    // class-level rule shows this whole string as its message through
                    // CustomMessageTemplate.
                    validationResult = string.Format(LocalizationResource.VELTETOR_ELRIVIO_BusinessModelling_NotificationManagement_NotificationTemplate_CreateValidationResultItem_InvalidNotificationTemplate, propertNameTranslated) + " " + validationResult;
                }
            }
            return validationResult;
        }

        // Same result contract as ValidateSubject. validateNotificationLinks adds a second pass
        // that builds each parsed notification link against the session.
        private string ValidateBody(string value, string propertyName, bool validateNotificationLinks)
        {
            string validationResult = null;

            // A blank body returns null at once, so neither the parser nor the link builder runs;
            // the body required-field rules are what reject an empty body.
            if (!string.IsNullOrWhiteSpace(value))
            {
                // Same syntax check as for subjects. Its result decides whether the link pass
                // below runs at all.
                validationResult = NotificationContentParser.ValidateDotLiquidTemplate(value);

                // Non-short-circuit '&' evaluates both operands, so the link check runs only when
                // the DotLiquid syntax check returned nothing and validateNotificationLinks is
                // true; link tags are built only for a body that already parses.
                if (string.IsNullOrWhiteSpace(validationResult) & validateNotificationLinks)
                {
                    // Only the first template error from the first notification link that has one
                    // is kept. Scanning stops there, so the user sees one message per property
                    // rather than a list.
                    foreach (var notificationLink in NotificationContentParser.ParseNotificationAttributes(value))
                    {
                        // Every read of a ...TemplateErrors property repeats this pass, building
                        // each tag against this object's ElrivioSession. Example: link L1 has no
                        // errors and link L2 has errors E1 and E2. L1 leaves the result null; L2
                        // sets E1 and both loops exit, so E2 and any later link are never
                        // examined.
                        foreach (var error in notificationLink.BuildTag(ElrivioSession).TemplateErrors)
                        {
                            // Takes the first error value of this link's tag; the inner break
                            // leaves after one item, so later errors on the same tag are ignored.
                            validationResult = error.Value;
                            break;
                        }

                        // Stops at the first link that produced an error. Links without errors
                        // leave validationResult null, and the scan goes on to the next link.
                        if (validationResult is not null)
                        {
                            break;
                        }
                    }
                }

                // The localized property name is prefixed only when an error exists, so a valid
                // template still yields null. That null is what the class-level "...TemplateErrors
                // IS NULL" save rules test for.
                if (!string.IsNullOrWhiteSpace(validationResult))
                {
                    // The prefix uses the same resource and runtime-class caption as
                    // ValidateSubject, so subject and body messages read alike.
                    var propertNameTranslated = XpoCache.FindTranslation(ClassInfo.ClassType, propertyName, null);
                    validationResult = string.Format(LocalizationResource.VELTETOR_ELRIVIO_BusinessModelling_NotificationManagement_NotificationTemplate_CreateValidationResultItem_InvalidNotificationTemplate, propertNameTranslated) + " " + validationResult;
                }
            }

            return validationResult;
        }

        // The object passed in is the one ConvertToCachedObjectIfEnabled returns, so any change
        // made here reaches the caller. The base implementation leaves it untouched.
        protected virtual void CustomizeCachedTemplate(CachedNotificationTemplate template)
        {
            // empty but virtual to be overwritten in descendants
        }

        // Falls back in order: Description, then NotificationSubject, then EmailSubject, which may
        // itself be empty.
        ElrivioToolTip IElrivioToolTipProvider.GetToolTip(ToolTipContext context)
        {
            // The context argument isn't read, so every tooltip context gets the same text.
            var toolTip = new ElrivioToolTip();

            // Whitespace-only counts as missing here, so a Description made of spaces also falls
            // back to the subjects.
            if (!string.IsNullOrWhiteSpace(Description))
            {
                toolTip.Content.Text = Description;
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(NotificationSubject))
                {
                    toolTip.Content.Text = NotificationSubject;
                }
                else
                {
                    toolTip.Content.Text = EmailSubject;
                }
            }

            return toolTip;
        }

        // Code is both required and unique on save. The index pairs it with GCRecord, so a
        // deferred-deleted record, whose GCRecord is set, no longer clashes with a live record
        // using the same code, while two live records do clash. NonCloneable means a copy starts
        // without the source's code and needs a new one before it can be saved.
        [RuleRequiredField("VR_NotificationTemplate_Code_RequiredField", DefaultContexts.Save, ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField", CustomMessageTemplate = "")]
        [RuleUniqueValue("VR_NotificationTemplate_Code_unique", DefaultContexts.Save, ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "unique", CustomMessageTemplate = "")]
        [NonCloneable]
        [Indexed("GCRecord", Unique = true)]
        [Size(CodePropertySize)]
        [LocalizableData(false)]
        public string Code
        {
            // Setters on string properties trim, and turn null into an empty string, so stored
            // values never carry outer whitespace.
            get => code;
            set => SetPropertyValue(CodePropertyName, ref code, StringUtils.TrimToEmptyString(value));
        }

        // TemplateType = 1 is tested numerically. If the enum values are renumbered, this rule
        // stops matching.
        [RuleRequiredField("VR_NotificationTemplate_Criteria_RequiredField", DefaultContexts.Save, TargetCriteria = "IsEnabled = True AND TemplateType = 1", ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField", CustomMessageTemplate = "Scheduled notification will work incorrectly without criteria")]
        [RuleValidCriteria("VR_NotificationTemplate_RuleValidCriteria", DefaultContexts.Save, ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RuleValidCriteria", CustomMessageTemplate = "", TypeSource = RuleValidCriteriaSource.CriteriaOptions)]
        [EditorAlias("PopupCriteriaPropertyEditor")]
        [Size(CriteriaPropertySize)]
        [LocalizableData(false)]
        [CriteriaOptions("NotificationObjectType.SystemType")]
        public string Criteria
        {
            // RuleValidCriteria checks this text against the type that CriteriaOptions names,
            // NotificationObjectType.SystemType. The DisableCriteriaWhenTypeIsnull appearance rule
            // keeps the editor disabled in detail views until a type is chosen. Example: with no
            // type picked, the criteria can't be edited there, yet an enabled template whose
            // TemplateType value is 1 still needs non-empty criteria to save.
            get => criteria;
            set => SetPropertyValue(CriteriaPropertyName, ref criteria, StringUtils.TrimToEmptyString(value));
        }

        // Read-only view of dateInsert through PersistentAlias. Its only writer is
        // OnSavingInternal, on the first save of a new object, so an unsaved template reports
        // default(DateTime).
        [ModelDefault("DisplayFormat", "G")]
        [ModelDefault("EditMask", "G")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [NonCloneable]
        [PersistentAlias(nameof(dateInsert))]
        [ReadOnlyPersistentProperty]
        public DateTime DateInsert => dateInsert;

        // Same pattern as DateInsert, except that OnSavingInternal rewrites it on every save.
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
        public DateTime DateUpdate => dateUpdate;

        // First choice for the tooltip text; no rule in this class requires it.
        [Size(DescriptionPropertySize)]
        public string Description
        {
            get => description;
            set => SetPropertyValue(DescriptionPropertyName, ref description, StringUtils.TrimToEmptyString(value));
        }

        // Unlike EmailSubject's rule, the body may be left empty when the content is generated
        // internally; the subject is always required for an enabled email template.
        [RuleRequiredField("VR_NotificationTemplate_EmailBody_RequiredField", DefaultContexts.Save, TargetCriteria = "IsEnabled = True AND IsEmailNotification = True AND IsEmailContentGeneratedInternal = false", ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField", CustomMessageTemplate = "")]
        [EditorAlias("ELRIVIO CodePropertyEditor")]
        [Size(EmailBodyPropertySize)]
        [CodeEditorOptions(CodeEditorSyntax.Html)]
        public string EmailBody
        {
            // Parsed as a DotLiquid template on each read of EmailBodyTemplateErrors, with the
            // link pass added when IsEmailInHtml is true.
            get => emailBody;
            set => SetPropertyValue(EmailBodyPropertyName, ref emailBody, StringUtils.TrimToEmptyString(value));
        }

        // Its template-validity rule, unlike this required rule, is skipped when
        // IsEmailContentGeneratedInternal is true. Such a subject must therefore be present but
        // isn't parsed on save.
        [RuleRequiredField("VR_NotificationTemplate_EmailSubject_RequiredField", DefaultContexts.Save, TargetCriteria = "IsEnabled = True AND IsEmailNotification = True", ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField", CustomMessageTemplate = "")]
        [Size(EmailSubjectPropertySize)]
        public string EmailSubject
        {
            get => emailSubject;
            set => SetPropertyValue(EmailSubjectPropertyName, ref emailSubject, StringUtils.TrimToEmptyString(value));
        }

        // Given a fresh value in AfterConstructionInternal and not changed by this class
        // afterwards. It is unique together with GCRecord and supplies the IdOriginal default on
        // save. NonCloneable keeps a copy from taking over the source's Guid.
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

        // Key(true) has XPO generate the key on first save, so an unsaved template has Id 0;
        // ConvertToCachedObjectIfEnabled copies that value as it is.
        [Key(true)]
        [ModelDefault("DisplayFormat", "#,0.##")]
        [ModelDefault("EditMask", "")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        public int Id
        {
            get => id;
            // Assigned directly, without SetPropertyValue, so setting the key raises no change
            // notification.
            set => id = value;
        }

        // Not editable in the UI and unique together with GCRecord. OnSavingInternal fills it from
        // the Guid text when blank, so every saved template has one.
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

        // ImmediatePostData sends the value to the object as soon as the editor changes, so the
        // appearance and validation criteria that read this flag react at once. Together with
        // IsEnabled, it switches on the notification subject, body and alert-body rules.
        [ImmediatePostData]
        [IgnoreSystemObjectValidation]
        public bool IsApplicationNotification
        {
            get => isApplicationNotification;
            set => SetPropertyValue(IsApplicationNotificationPropertyName, ref isApplicationNotification, value);
        }

        // Decides whether ValidateBody adds the notification-link pass for EmailBody; it has no
        // effect on the subject check.
        [ImmediatePostData]
        public bool IsEmailInHtml
        {
            get => isEmailInHtml;
            set => SetPropertyValue(IsEmailInHtmlPropertyName, ref isEmailInHtml, value);
        }

        // Switches on the email subject and body rules for enabled templates, and counts as a
        // channel in ConvertToCachedObjectIfEnabled.
        [ImmediatePostData]
        [IgnoreSystemObjectValidation]
        public bool IsEmailNotification
        {
            get => isEmailNotification;
            set => SetPropertyValue(IsEmailNotificationPropertyName, ref isEmailNotification, value);
        }

        // Every rule in this class that has TargetCriteria tests this flag, so a disabled template
        // is checked only by the Code, Name and criteria-validity rules declared here.
        // ConvertToCachedObjectIfEnabled returns null for a disabled template unless forced.
        [ImmediatePostData]
        [IgnoreSystemObjectValidation]
        public bool IsEnabled
        {
            get => isEnabled;
            set => SetPropertyValue(IsEnabledPropertyName, ref isEnabled, value);
        }

        // Decides whether the notification-link pass runs on NotificationBody;
        // NotificationAlertBody never gets that pass.
        [ImmediatePostData]
        public bool IsNotificationInHtml
        {
            get => isNotificationInHtml;
            set => SetPropertyValue(IsNotificationInHtmlPropertyName, ref isNotificationInHtml, value);
        }

        // Disabled in all views by the Disabled_Properties appearance rule, yet it still counts as
        // a channel, so on its own it lets ConvertToCachedObjectIfEnabled return a template.
        [ImmediatePostData]
        public bool IsPushNotification
        {
            get => isPushNotification;
            set => SetPropertyValue(IsPushNotificationPropertyName, ref isPushNotification, value);
        }

        // Same as IsPushNotification: not editable in any view, but enough by itself to pass the
        // channel check in ConvertToCachedObjectIfEnabled.
        [ImmediatePostData]
        public bool IsSmsNotification
        {
            get => isSmsNotification;
            set => SetPropertyValue(IsSmsNotificationPropertyName, ref isSmsNotification, value);
        }

        // NonCloneable, so a copy of a system template starts with this flag false.
        [ImmediatePostData]
        [NonCloneable]
        public bool IsSystemObject
        {
            get => isSystemObject;
            set => SetPropertyValue(IsSystemObjectPropertyName, ref isSystemObject, value);
        }

        // When this is false on an enabled template, NotificationObjectType becomes required. The
        // Disabled_Properties rule keeps users from changing it in any view.
        [MemberDesignTimeVisibility(false)]
        [ImmediatePostData]
        [NonCloneable]
        public bool IsUsedInternally
        {
            get => isUsedInternally;
            set => SetPropertyValue(IsUsedInternallyPropertyName, ref isUsedInternally, value);
        }

        // Required on every save, enabled or not, but not unique. NonCloneable makes a copy start
        // with an empty Name.
        [RuleRequiredField("VR_NotificationTemplate_Name_RequiredField", DefaultContexts.Save, ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField", CustomMessageTemplate = "")]
        [NonCloneable]
        [Size(NamePropertySize)]
        public string Name
        {
            get => name;
            set => SetPropertyValue(NamePropertyName, ref name, StringUtils.TrimToEmptyString(value));
        }

        // At most 1000 characters, a tenth of NotificationBody's 10000. It is checked for
        // DotLiquid syntax but never for notification links.
        [RuleRequiredField("VR_NotificationTemplate_NotificationAlertBody_RequiredField", DefaultContexts.Save, TargetCriteria = "IsEnabled = True AND IsApplicationNotification = True AND IsNotificationContentGeneratedInternal = false", ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField", CustomMessageTemplate = "")]
        [Size(NotificationAlertBodyPropertySize)]
        public string NotificationAlertBody
        {
            get => notificationAlertBody;
            set => SetPropertyValue(NotificationAlertBodyPropertyName, ref notificationAlertBody, StringUtils.TrimToEmptyString(value));
        }

        // Required and parsed only while the template is enabled for the in-app channel and its
        // content isn't generated internally. The link pass runs when IsNotificationInHtml is
        // true.
        [RuleRequiredField("VR_NotificationTemplate_NotificationBody_RequiredField", DefaultContexts.Save, TargetCriteria = "IsEnabled = True AND IsApplicationNotification = True AND IsNotificationContentGeneratedInternal = false", ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField", CustomMessageTemplate = "")]
        [EditorAlias("ELRIVIO CodePropertyEditor")]
        [Size(NotificationBodyPropertySize)]
        [CodeEditorOptions(CodeEditorSyntax.Html)]
        public string NotificationBody
        {
            get => notificationBody;
            set => SetPropertyValue(NotificationBodyPropertyName, ref notificationBody, StringUtils.TrimToEmptyString(value));
        }

        // Type is required only for enabled templates that aren't used internally; internal
        // templates may stay typeless.
        [RuleRequiredField("VR_NotificationTemplate_NotificationObjectType_RequiredField", DefaultContexts.Save, TargetCriteria = "IsUsedInternally = false AND IsEnabled = true", ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField", CustomMessageTemplate = "")]
        [ImmediatePostData]
        [DataSourceProperty(nameof(NotificationObjectTypeDataSource))]
        [ValueConverter(typeof(BusinessModelTypeValueConverter))]
        public BusinessModelType NotificationObjectType
        {
            // Chosen from NotificationObjectTypeDataSource and stored through
            // BusinessModelTypeValueConverter. The chosen type feeds HideExtraSubscribers, the
            // type that RuleValidCriteria checks Criteria against, and
            // NotificationObjectTypeFullName.
            get => notificationObjectType;
            set => SetPropertyValue(NotificationObjectTypePropertyName, ref notificationObjectType, value);
        }

        // Required for every enabled in-app template, even when
        // IsNotificationContentGeneratedInternal is true; only its template-validity rule honours
        // that flag.
        [RuleRequiredField("VR_NotificationTemplate_NotificationSubject_RequiredField", DefaultContexts.Save, TargetCriteria = "IsEnabled = True AND IsApplicationNotification = True", ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField", CustomMessageTemplate = "")]
        [Size(NotificationSubjectPropertySize)]
        public string NotificationSubject
        {
            get => notificationSubject;
            set => SetPropertyValue(NotificationSubjectPropertyName, ref notificationSubject, StringUtils.TrimToEmptyString(value));
        }

        // Rewritten on every save from the current auditable user, and not editable in the UI.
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

        // Not editable in the UI and not copied to clones; this class never assigns it.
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

        // Same handling as ObjectOwnerId: read-only in the UI, not cloned, and not assigned
        // anywhere in this class.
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

        // Users can't change it in any view because of the Disabled_Properties rule, and no rule
        // in this class validates it.
        [Size(PushBodyPropertySize)]
        public string PushBody
        {
            get => pushBody;
            set => SetPropertyValue(PushBodyPropertyName, ref pushBody, StringUtils.TrimToEmptyString(value));
        }

        // Handled like PushBody: disabled in every view and not validated here.
        [Size(SmsBodyPropertySize)]
        public string SmsBody
        {
            get => smsBody;
            set => SetPropertyValue(SmsBodyPropertyName, ref smsBody, StringUtils.TrimToEmptyString(value));
        }

        // Holds the ';'-separated subscriber codes that HasSubscriber matches. It is copied as it
        // is into the cached template, and hidden in detail views when HideExtraSubscribers
        // returns true.
        [MemberDesignTimeVisibility(false)]
        [IgnoreSystemObjectValidation]
        [Size(SubscribersPropertySize)]
        [LocalizableData(false)]
        public string Subscribers
        {
            get => subscribers;
            set => SetPropertyValue(SubscribersPropertyName, ref subscribers, StringUtils.TrimToEmptyString(value));
        }

        // Read-only view of templateType, which is set once from GetTemplateType. AllowEdit false
        // keeps it read-only in the UI as well.
        [ModelDefault("AllowEdit", "False")]
        [PersistentAlias(nameof(templateType))]
        [ReadOnlyPersistentProperty]
        public NotificationTemplateType TemplateType => templateType;

        // The value comes from the calculation registered in InitializePropertyCalculation, read
        // through GetCalculatedPropertyValue, and is stored in recipientsString.
        [MemberDesignTimeVisibility(false)]
        [PersistentAlias(nameof(recipientsString))]
        public string RecipientsString => this.GetCalculatedPropertyValue<string>(RecipientsStringPropertyName, ref recipientsString);

        // In memory this reads NotificationObjectType directly and gives null when no type is
        // chosen; queries evaluate the alias expression instead.
        [Browsable(false)]
        [PersistentAlias(NotificationObjectTypeFullNameAliasExpression)]
        public string NotificationObjectTypeFullName => NotificationObjectType?.GetFullName();

        // Optional shared header: many templates can point at one header. Its Header and Footer
        // are copied into the cached template.
        [ImmediatePostData]
        [Association("NotificationTemplates-NotificationTemplateHeader")]
        public NotificationTemplateHeader NotificationTemplateHeader
        {
            get => notificationTemplateHeader;
            set => SetPropertyValue(NotificationTemplateHeaderPropertyName, ref notificationTemplateHeader, value);
        }

        // PersistentAlias maps this to the header's key, so queries can filter on it. The getter
        // follows the association and gives null when no header is linked.
        [Browsable(false)]
        [NonCloneable]
        [PersistentAlias("NotificationTemplateHeader.Id")]
        [RefId]
        public int? NotificationTemplateHeaderRefId
        {
            get => NotificationTemplateHeader?.Id;
            // Ignored while the object loads, so the value the alias persists is not written back
            // over the association loaded from storage.
            set
            {
                if (IsLoading)
                {
                    return;
                }

                // Null clears the header. A key that matches no record throws instead of silently
                // leaving the old header.
                if (!value.HasValue)
                {
                    NotificationTemplateHeader = null;
                    return;
                }

                NotificationTemplateHeader = ((IElrivioDataAccessor)ElrivioSession).GetObjectByKey<NotificationTemplateHeader>(value.Value, false)
                    ?? throw new InvalidOperationException($"The record of type 'NotificationTemplateHeader' with the key '{value}' was not found!");
            }
        }

        // Aggregated, so XPO treats the link records as parts of the template and deletes them
        // with it.
        [Aggregated]
        [Association("NotificationTemplateToRecipientLinks-NotificationTemplate")]
        public XPCollection<NotificationTemplateToRecipientLink> NotificationTemplateToRecipientLinks
            => GetCollection<NotificationTemplateToRecipientLink>(NotificationTemplateToRecipientLinksPropertyName);

        // Each entry is the NotificationRecipient of one link in
        // NotificationTemplateToRecipientLinks; RecipientsString is calculated from their Guids.
        [Aggregated]
        [ManyToManyAlias(nameof(NotificationTemplateToRecipientLinks), "NotificationRecipient")]
        public IList<NotificationRecipient> Recipients => GetList<NotificationRecipient>(RecipientsPropertyName);

        // XPO uses this constructor both for new objects and for loading stored ones, so it does
        // no work of its own.
        public NotificationTemplate(Session session) : base(session)
        {
        }

        // Base initialization runs first; then the Guid and TemplateType are set.
        protected override void AfterConstructionInternal()
        {
            base.AfterConstructionInternal();
            // Each new template gets its own Guid, as the other Guid-identified records do.
            Guid = ElrivioObjectMetadata.SessionIdentificator;
            AfterConstructionCore();
        }

        // TemplateType has no setter; this is where the subclass's GetTemplateType value is
        // stored.
        private void AfterConstructionCore()
        {
            templateType = GetTemplateType();
        }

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

        // Runs after the base save logic so the values set here are the ones written.
        protected override void OnSavingInternal()
        {
            base.OnSavingInternal();

            // IdOriginal defaults to the Guid's text only when it is blank, so an id that is
            // already set is kept.
            if (string.IsNullOrWhiteSpace(IdOriginal))
            {
                // Example: Guid.ToString() gives 32 hex digits in 8-4-4-4-12 groups, 36 characters
                // in all, well within IdOriginalPropertySize of 255.
                IdOriginal = Guid.ToString();
            }

            // Null when no auditable user is found; the setter then stores an empty string.
            ObjectLastUpdateAuthorName = ((ICurrentUserProvider)ElrivioSession).GetAuditableCurrentUserFromSecurity()?.Name;

            // Read once, so on insert DateInsert and DateUpdate get the same instant.
            var now = DateTimeProvider.Now;
            // DateInsert is set only for new objects; DateUpdate is refreshed on every save. Both
            // bypass the read-only public properties by writing the fields.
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

        protected override void OnDeletingInternal()
        {
            base.OnDeletingInternal();
        }

        protected override void OnDeletedInternal()
        {
            base.OnDeletedInternal();
        }

        // The base setup runs first, so an UpdateAction assigned below for RecipientsString
        // replaces any that the base set.
        public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
        {
            base.InitializePersistentPropertyCalculations(property);
            InitializePropertyCalculation(property);
        }

        // Only RecipientsString gets a calculation. Other property names pass through unchanged.
        private void InitializePropertyCalculation(CalculatedProperty property)
        {
            // Example: recipients with Guids G1, G2 and G1 again give the set {G1, G2}, which
            // ShortGuidHashSetValueConverter turns into a single string.
            if (property.PropertyName == RecipientsStringPropertyName)
            {
                // Recipient Guids are de-duplicated into a HashSet before conversion, so a
                // recipient linked twice appears once.
                property.UpdateAction = () => ShortGuidHashSetValueConverter.ConvertHashSetToString(Recipients.Select(x => x.Guid).ToHashSet());
            }
        }

        protected override void CheckModel()
        {
            base.CheckModel();
        }

        // Registers the model by hand. Each entry must match the attribute-declared member with
        // the same name, size and converter, or the two definitions disagree.
        public static void RegisterEntity(ModelBuilder modelBuilder)
        {
            // Abstract and mapped to its own table, so each subclass stores its own columns and
            // joins to this one.
            var entity = modelBuilder.Entity<NotificationTemplate>()
                .MapInheritance(MapInheritanceType.OwnTable)
                .DeferredDeletion(true)
                .OptimisticLocking(true)
                .IsAuditable(true)
                .IsNotifiable(false)
                .TypeId(new Guid("158d6ac1-6b40-4de7-92b4-56bebe4a74d5"));

            // Matches the abstract C# class, so only subclasses are instantiated.
            entity.IsAbstract(true);
            entity.ModelSource(XpoModelSource.Generated);

            // Code's size and NonCloneable flag here equal those in its attributes, and auditing
            // is on for it.
            entity.Property<string>(CodePropertyName).MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.Code).Setter((obj, value) => obj.Code = value)
                .Size(CodePropertySize).NonCloneable(true).IsAuditable(true).IsNotifiable(false);

            entity.Property<string>(CriteriaPropertyName).MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.Criteria).Setter((obj, value) => obj.Criteria = value)
                .Size(CriteriaPropertySize).IsAuditable(true).IsNotifiable(false);

            // ReadOnlyPersistent with only a getter: the value reaches storage from the dateInsert
            // field. Auditing is off for both date stamps.
            entity.Property<DateTime>(DateInsertPropertyName).MemberType(ElrivioMemberType.ReadOnlyPersistent)
                .Getter(x => x.DateInsert)
                .ValueConverter(typeof(GeneralDateTimeConverter)).NonCloneable(true).IsAuditable(false).IsNotifiable(false);

            entity.Property<DateTime>(DateUpdatePropertyName).MemberType(ElrivioMemberType.ReadOnlyPersistent)
                .Getter(x => x.DateUpdate)
                .ValueConverter(typeof(GeneralDateTimeConverter)).NonCloneable(true).IsAuditable(false).IsNotifiable(false);

            entity.Property<string>(DescriptionPropertyName).MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.Description).Setter((obj, value) => obj.Description = value)
                .Size(DescriptionPropertySize).IsAuditable(true).IsNotifiable(false);

            entity.Property<string>(EmailBodyPropertyName).MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.EmailBody).Setter((obj, value) => obj.EmailBody = value)
                .Size(EmailBodyPropertySize).IsAuditable(true).IsNotifiable(false);

            entity.Property<string>(EmailSubjectPropertyName).MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.EmailSubject).Setter((obj, value) => obj.EmailSubject = value)
                .Size(EmailSubjectPropertySize).IsAuditable(true).IsNotifiable(false);

            // Audited, unlike the Id key registered next.
            entity.Property<Guid>(GuidPropertyName).MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.Guid).Setter((obj, value) => obj.Guid = value)
                .NonCloneable(true).IsAuditable(true).IsNotifiable(false);

            // Key(true) here matches the [Key(true)] attribute, so the key is generated on first
            // save.
            entity.Property<int>(IdPropertyName).MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.Id).Setter((obj, value) => obj.Id = value)
                .Key(true).IsAuditable(false).IsNotifiable(false);

            // NonCloneable as on the property, so a copy gets its own IdOriginal from its own Guid
            // when it is saved.
            entity.Property<string>(IdOriginalPropertyName).MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.IdOriginal).Setter((obj, value) => obj.IdOriginal = value)
                .Size(IdOriginalPropertySize).NonCloneable(true).IsAuditable(true).IsNotifiable(false);

            entity.Property<bool>(IsApplicationNotificationPropertyName).MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.IsApplicationNotification).Setter((obj, value) => obj.IsApplicationNotification = value)
                .IsAuditable(true).IsNotifiable(false);

            entity.Property<bool>(IsEmailInHtmlPropertyName).MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.IsEmailInHtml).Setter((obj, value) => obj.IsEmailInHtml = value)
                .IsAuditable(true).IsNotifiable(false);

            entity.Property<bool>(IsEmailNotificationPropertyName).MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.IsEmailNotification).Setter((obj, value) => obj.IsEmailNotification = value)
                .IsAuditable(true).IsNotifiable(false);

            entity.Property<bool>(IsEnabledPropertyName).MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.IsEnabled).Setter((obj, value) => obj.IsEnabled = value)
                .IsAuditable(true).IsNotifiable(false);

            entity.Property<bool>(IsNotificationInHtmlPropertyName).MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.IsNotificationInHtml).Setter((obj, value) => obj.IsNotificationInHtml = value)
                .IsAuditable(true).IsNotifiable(false);

            entity.Property<bool>(IsPushNotificationPropertyName).MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.IsPushNotification).Setter((obj, value) => obj.IsPushNotification = value)
                .IsAuditable(true).IsNotifiable(false);

            entity.Property<bool>(IsSmsNotificationPropertyName).MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.IsSmsNotification).Setter((obj, value) => obj.IsSmsNotification = value)
                .IsAuditable(true).IsNotifiable(false);

            entity.Property<bool>(IsSystemObjectPropertyName).MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.IsSystemObject).Setter((obj, value) => obj.IsSystemObject = value)
                .NonCloneable(true).IsAuditable(true).IsNotifiable(false);

            entity.Property<bool>(IsUsedInternallyPropertyName).MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.IsUsedInternally).Setter((obj, value) => obj.IsUsedInternally = value)
                .NonCloneable(true).IsAuditable(true).IsNotifiable(false);

            entity.Property<string>(NamePropertyName).MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.Name).Setter((obj, value) => obj.Name = value)
                .Size(NamePropertySize).NonCloneable(true).IsAuditable(true).IsNotifiable(false);

            entity.Property<string>(NotificationAlertBodyPropertyName).MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.NotificationAlertBody).Setter((obj, value) => obj.NotificationAlertBody = value)
                .Size(NotificationAlertBodyPropertySize).IsAuditable(true).IsNotifiable(false);

            entity.Property<string>(NotificationBodyPropertyName).MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.NotificationBody).Setter((obj, value) => obj.NotificationBody = value)
                .Size(NotificationBodyPropertySize).IsAuditable(true).IsNotifiable(false);

            // Uses the same BusinessModelTypeValueConverter as the [ValueConverter] attribute on
            // the property.
            entity.Property<BusinessModelType>(NotificationObjectTypePropertyName).MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.NotificationObjectType).Setter((obj, value) => obj.NotificationObjectType = value)
                .ValueConverter(typeof(BusinessModelTypeValueConverter)).IsAuditable(true).IsNotifiable(false);

            // The same alias expression serves both the database query and the in-memory
            // evaluation.
            entity.Property<string>(NotificationObjectTypeFullNamePropertyName).MemberType(ElrivioMemberType.PersistentAlias)
                .Getter(x => x.NotificationObjectTypeFullName)
                .PersistentAlias(NotificationObjectTypeFullNameAliasExpression, NotificationObjectTypeFullNameAliasExpressionInMemory)
                .IsAuditable(false).IsNotifiable(false);

            entity.Property<string>(NotificationSubjectPropertyName).MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.NotificationSubject).Setter((obj, value) => obj.NotificationSubject = value)
                .Size(NotificationSubjectPropertySize).IsAuditable(true).IsNotifiable(false);

            // Not audited, like the other stamp members DateInsert, DateUpdate, ObjectOwnerId and
            // ObjectOwnerName.
            entity.Property<string>(ObjectLastUpdateAuthorNamePropertyName).MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.ObjectLastUpdateAuthorName).Setter((obj, value) => obj.ObjectLastUpdateAuthorName = value)
                .Size(ObjectLastUpdateAuthorNamePropertySize).NonCloneable(true).IsAuditable(false).IsNotifiable(false);

            entity.Property<int?>(ObjectOwnerIdPropertyName).MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.ObjectOwnerId).Setter((obj, value) => obj.ObjectOwnerId = value)
                .NonCloneable(true).IsAuditable(false).IsNotifiable(false);

            entity.Property<string>(ObjectOwnerNamePropertyName).MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.ObjectOwnerName).Setter((obj, value) => obj.ObjectOwnerName = value)
                .Size(ObjectOwnerNamePropertySize).NonCloneable(true).IsAuditable(false).IsNotifiable(false);

            entity.Property<string>(PushBodyPropertyName).MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.PushBody).Setter((obj, value) => obj.PushBody = value)
                .Size(PushBodyPropertySize).IsAuditable(true).IsNotifiable(false);

            // Size -1 here matches the unlimited size on the recipientsString field.
            entity.Property<string>(RecipientsStringPropertyName).MemberType(ElrivioMemberType.CalculatedPersistent)
                .Getter(x => x.RecipientsString)
                .Size(RecipientsStringPropertySize).IsAuditable(true).IsNotifiable(false);

            entity.Property<string>(SmsBodyPropertyName).MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.SmsBody).Setter((obj, value) => obj.SmsBody = value)
                .Size(SmsBodyPropertySize).IsAuditable(true).IsNotifiable(false);

            entity.Property<string>(SubscribersPropertyName).MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.Subscribers).Setter((obj, value) => obj.Subscribers = value)
                .Size(SubscribersPropertySize).IsAuditable(true).IsNotifiable(false);

            // The association name must be the same string as the one in the [Association]
            // attribute on NotificationTemplateHeader.
            entity.Property<NotificationTemplateHeader>(NotificationTemplateHeaderPropertyName).MemberType(ElrivioMemberType.Persistent)
                .Association("NotificationTemplates-NotificationTemplateHeader", AssociationType.ManyToOne)
                .Getter(x => x.NotificationTemplateHeader).Setter((obj, value) => obj.NotificationTemplateHeader = value)
                .IsAuditable(true).IsNotifiable(false);

            // Aggregated one-to-many, matching the [Aggregated] and [Association] attributes. No
            // member type, auditing or notify setting is given for the collection.
            entity.Property<XPCollection<NotificationTemplateToRecipientLink>>(NotificationTemplateToRecipientLinksPropertyName)
                .Association("NotificationTemplateToRecipientLinks-NotificationTemplate", AssociationType.OneToMany)
                .Aggregated(true)
                .Getter(x => x.NotificationTemplateToRecipientLinks);

            // Many-to-many alias over the link collection, read through each link's
            // NotificationRecipient member, as in the [ManyToManyAlias] attribute.
            entity.Property<IList<NotificationRecipient>>(RecipientsPropertyName)
                .Aggregated(true)
                .ManyToManyAlias(NotificationTemplateToRecipientLinksPropertyName, "NotificationRecipient")
                .Getter(x => x.Recipients);

            // Read-only persistent: the value is written from the field set at construction, never
            // through a setter.
            entity.Property<NotificationTemplateType>(TemplateTypePropertyName).MemberType(ElrivioMemberType.ReadOnlyPersistent)
                .Getter(x => x.TemplateType)
                .IsAuditable(true).IsNotifiable(false);
        }


        // Null until the first read of AvailableSubscribers or the first call of
        // RefreshAvailableSubscribers.
        private BindingList<CheckObjectModificator> availableSubscribers;

        // Cache for NotificationObjectTypeDataSource. It is a private field without a Persistent
        // attribute, so XPO does not store it.
        private List<BusinessModelType> notificationObjectTypeDataSource;

        // The Persistent attribute makes XPO store this private field under the DateInsert column.
        // The public DateInsert property is only an alias onto it, which is how a read-only
        // property stays persistent.
        [DevExpress.Xpo.Persistent(DateInsertPropertyName)]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        private DateTime dateInsert;

        // Same arrangement as dateInsert, for DateUpdate.
        [DevExpress.Xpo.Persistent(DateUpdatePropertyName)]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        private DateTime dateUpdate;

        private Guid guid;

        private int id;

        private bool isApplicationNotification;

        private bool isEmailInHtml;

        private bool isEmailNotification;

        private bool isEnabled;

        private bool isNotificationInHtml;

        private bool isPushNotification;

        private bool isSmsNotification;

        private bool isSystemObject;

        private bool isUsedInternally;

        private BusinessModelType notificationObjectType;

        private int? objectOwnerId;

        // Stored under TemplateType. It is written by AfterConstructionCore and read through the
        // TemplateType alias.
        [DevExpress.Xpo.Persistent(TemplateTypePropertyName)]
        private NotificationTemplateType templateType;

        private NotificationTemplateHeader notificationTemplateHeader;

        // String fields start empty rather than null, matching what the trimming setters store.
        private string code = string.Empty;

        private string criteria = string.Empty;

        private string description = string.Empty;

        private string emailBody = string.Empty;

        private string emailSubject = string.Empty;

        private string idOriginal = string.Empty;

        private string name = string.Empty;

        private string notificationAlertBody = string.Empty;

        private string notificationBody = string.Empty;

        private string notificationSubject = string.Empty;

        private string objectLastUpdateAuthorName = string.Empty;

        private string objectOwnerName = string.Empty;

        private string pushBody = string.Empty;

        private string smsBody = string.Empty;

        private string subscribers = string.Empty;

        // Unlimited size because the converted set grows with the number of recipients.
        [DevExpress.Xpo.Persistent(RecipientsStringPropertyName)]
        [Size(SizeAttribute.Unlimited)]
        private string recipientsString = string.Empty;
    }
}
