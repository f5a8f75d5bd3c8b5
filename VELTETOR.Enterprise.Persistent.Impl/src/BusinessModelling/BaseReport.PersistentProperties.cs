/*
 * Declares BaseReport's public persistent members with XPO and XAF attributes, each backed by a
 * field declared in the main class file. Most string setters pass the value through
 * TrimToEmptyString and then SetPropertyValue, which stores it and raises the property change. Id,
 * Content and the read-only members are handled differently. DateInsert and DateUpdate have only
 * getters over fields that the save path writes, and the two ReportDelivery collections come from
 * GetCollection by association name. Sizes, converters and association names here must agree with
 * RegisterEntity, which registers the same members through their name constants.
 */
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using System;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Utils;
using VELTETOR.Enterprise.BusinessModelling.General;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using VELTETOR.Enterprise.Xpo.Validation.Rules;
using VELTETOR.Enterprise.Xpo;
using DevExpress.Persistent.Validation;
using VELTETOR.Enterprise.BusinessModelling.Auditing;
using DevExpress.ExpressApp.Editors;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Enterprise.BusinessModelling.Tags;

namespace VELTETOR.Enterprise.BusinessModelling
{
    partial class BaseReport
    {
        #region Code

        /// <summary>
        /// The code is unique together with GCRecord, so a soft-deleted report frees its code. The
        /// code is NonCloneable, so a copy receives its code in CustomizeAfterCloning.
        /// </summary>
        [DevExpress.Persistent.Base.NonCloneable]
        [DevExpress.Xpo.Indexed("GCRecord", Unique = true)]
        [DevExpress.Xpo.Size(255)]
        [VELTETOR.Enterprise.BusinessModelling.Attributes.LocalizableData(false)]
        [DevExpress.Persistent.Validation.RuleRequiredField("VR_BaseReport_Code_RequiredField", DefaultContexts.Save, ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField", CustomMessageTemplate = "")]
        [DevExpress.Persistent.Validation.RuleUniqueValue("VR_BaseReport_Code_unique", DefaultContexts.Save, ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "unique", CustomMessageTemplate = "")]
        public string Code
        {
            get
            {
                return code;
            }
            // SetPropertyValue raises a change only when the trimmed value differs from the stored
            // one, so assigning the same code again is not a change.
            set
            {
                // Assigning null stores an empty string, which the required rule then rejects on
                // save.
                SetPropertyValue(nameof(Code), ref code, value.TrimToEmptyString());
            }
        }

        #endregion

        #region Content

        
        /// <summary>
        /// The layout bytes are delayed, so they load only when read and listing reports stays
        /// cheap.
        /// </summary>
        [DevExpress.Xpo.Delayed(true)]
        [DevExpress.Xpo.MemberDesignTimeVisibility(false)]
        public byte[] Content
        {
            // The bytes are fetched on first read. A new report with no stored layout returns
            // null.
            get
            {
                return GetDelayedPropertyValue<byte[]>(nameof(Content));
            }
            set
            {
                // The value is copied into a local so that OnContentChanging can replace it by
                // reference before it is stored.
                var newValue = value;
                OnContentChanging(ref newValue);
                SetDelayedPropertyValue(nameof(Content), newValue);
            }
        }
        /// <summary>
        /// Leaves the value as is, so the bytes given are stored unchanged.
        /// </summary>
        private void OnContentChanging(ref byte[] newValue)
        {
            
        }

        #endregion

        #region Criteria

        /// <summary>
        /// The criteria editor and the validation rule take their target type from
        /// CriteriaObjectType, so the criteria is checked against ReportObjectType's system type.
        /// Size -1 means unlimited length.
        /// </summary>
        [EditorAlias("CriteriaPropertyEditor")]
        [DevExpress.ExpressApp.Editors.CriteriaOptions(nameof(CriteriaObjectType))]
        [DevExpress.Xpo.Size(-1)]
        [DevExpress.Persistent.Base.ImmediatePostData()]
        [VELTETOR.Enterprise.Xpo.Validation.Rules.RuleValidCriteria("VR_BaseReport_RuleValidCriteria", DefaultContexts.Save, ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RuleValidCriteria", CustomMessageTemplate = "", TypeSource = VELTETOR.Enterprise.Xpo.Validation.RuleValidCriteriaSource.CriteriaOptions)]
        public string Criteria
        {
            get
            {
                return criteria;
            }
            // Trimming turns a whitespace-only criteria into an empty string before the
            // RuleValidCriteria check runs on save.
            set
            {
                SetPropertyValue(nameof(Criteria), ref criteria, value.TrimToEmptyString());
            }
        }

        #endregion

        #region DateInsert

        /// <summary>
        /// DateInsert is hidden in all views and read-only. The PersistentAlias points at the
        /// dateInsert field, so criteria on DateInsert use that field's DateInsert column. Its
        /// value is set only on a report's first save.
        /// </summary>
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ReadOnlyPersistentProperty()]
        [NonCloneable()]
        [ModelDefault("DisplayFormat", "G")]
        [ModelDefault("EditMask", "G")]
        [DevExpress.Xpo.PersistentAlias("dateInsert")]
        public System.DateTime DateInsert
        {
            get
            {
                // A new report that has not been saved yet returns DateTime.MinValue, the field's
                // default.
                return dateInsert;
            }
        }

        #endregion

        #region DateUpdate

        /// <summary>
        /// DateUpdate differs from DateInsert by LockingDisabled and IgnoreSystemObjectValidation.
        /// It is rewritten with the save timestamp each time the report is saved.
        /// </summary>
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ReadOnlyPersistentProperty()]
        [LockingDisabled()]
        [NonCloneable()]
        [IgnoreSystemObjectValidation]
        [ModelDefault("DisplayFormat", "G")]
        [ModelDefault("EditMask", "G")]
        [DevExpress.Xpo.PersistentAlias("dateUpdate")]
        public System.DateTime DateUpdate
        {
            get
            {
                return dateUpdate;
            }
        }

        #endregion

        #region Description

        /// <summary>
        /// Uses the DescriptionPropertySize constant, 2000, whereas Code and Name give 255 as a
        /// literal.
        /// </summary>
        [DevExpress.Xpo.Size(DescriptionPropertySize)]
        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                SetPropertyValue(nameof(Description), ref description, value.TrimToEmptyString());
            }
        }

        #endregion

        #region Guid

        /// <summary>
        /// Guid is unique per GCRecord, like Code and IdOriginal. It is hidden in every view, and
        /// copies do not inherit it.
        /// </summary>
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [DevExpress.Persistent.Base.NonCloneable]
        [DevExpress.Xpo.Indexed("GCRecord", Unique = true)]
        public Guid Guid
        {
            get
            {
                return guid;
            }
            set
            {
                SetPropertyValue(nameof(Guid), ref guid, value);
            }
        }

        #endregion

        #region Id

        [DevExpress.Xpo.Key(true)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ModelDefault("DisplayFormat", "#,0.##")]
        [ModelDefault("EditMask", "")]
        public int Id
        {
            get
            {
                return id;
            }
            // The field is written directly, without SetPropertyValue, so no change is raised,
            // matching the IsNotifiable(false) and IsAuditable(false) registration.
            set
            {
                id = value;
            }
        }

        #endregion

        #region IdOriginal

        /// <summary>
        /// IdOriginal is unique per GCRecord, and every path that creates, saves or copies a report
        /// fills it.
        /// </summary>
        [DevExpress.Persistent.Base.NonCloneable]
        [DevExpress.Xpo.Indexed("GCRecord", Unique = true)]
        [DevExpress.Xpo.Size(255)]
        [VELTETOR.Enterprise.BusinessModelling.Attributes.LocalizableData(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ModelDefault("AllowEdit", "False")]
        public string IdOriginal
        {
            get
            {
                return idOriginal;
            }
            // Because of AllowEdit False, users cannot edit IdOriginal in the UI. Code changes it
            // during construction, saving and cloning, and each value is trimmed.
            set
            {
                SetPropertyValue(nameof(IdOriginal), ref idOriginal, value.TrimToEmptyString());
            }
        }

        #endregion

        #region IsInplaceReport

        /// <summary>
        /// IsInplaceReport and IsSubReport are the target items of the class's appearance rule.
        /// That rule disables them in the detail view when IsDisabledRuleAppliedForCurrentUser
        /// returns true, which is for users below administrator. IsInplaceReport is also hidden in
        /// list views.
        /// </summary>
        [ElrivioVisibleInListView(false)]
        [DevExpress.Persistent.Base.ImmediatePostData()]
        public bool IsInplaceReport
        {
            get
            {
                return isInplaceReport;
            }
            set
            {
                SetPropertyValue(nameof(IsInplaceReport), ref isInplaceReport, value);
            }
        }

        #endregion

        #region IsSubReport

        /// <summary>
        /// Unlike IsInplaceReport, IsSubReport stays visible in list views. ImmediatePostData posts
        /// each change as soon as the editor value changes.
        /// </summary>
        [DevExpress.Persistent.Base.ImmediatePostData()]
        public bool IsSubReport
        {
            get
            {
                return isSubReport;
            }
            set
            {
                SetPropertyValue(nameof(IsSubReport), ref isSubReport, value);
            }
        }

        #endregion

        #region OrderIndex

        /// <summary>
        /// OrderIndex has no attributes, so it keeps default visibility and is cloned with the
        /// report.
        /// </summary>
        public int OrderIndex
        {
            get => orderIndex;
            set => SetPropertyValue(nameof(OrderIndex), ref orderIndex, value);
        }

        #endregion

        #region IsSystemObject

        /// <summary>
        /// While this is true, OnSavingCore sets IdOriginal to Code on each save, so a system
        /// report's IdOriginal follows its code.
        /// </summary>
        [DevExpress.Persistent.Base.ImmediatePostData()]
        [DevExpress.Persistent.Base.NonCloneable]
        public bool IsSystemObject
        {
            get
            {
                return isSystemObject;
            }
            set
            {
                SetPropertyValue(nameof(IsSystemObject), ref isSystemObject, value);
            }
        }

        #endregion

        #region Name

        /// <summary>
        /// The name is NonCloneable, so a copy is renamed in CustomizeAfterCloning. It is required
        /// because the code is derived from it when the code is blank.
        /// </summary>
        [DevExpress.Persistent.Base.NonCloneable]
        [DevExpress.Xpo.Size(255)]
        [DevExpress.Persistent.Validation.RuleRequiredField("VR_BaseReport_Name_RequiredField", DefaultContexts.Save, ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField", CustomMessageTemplate = "")]
        public string Name
        {
            get
            {
                return name;
            }
            // Trims the value, so a name such as "  Sales " is stored as "Sales".
            // UpdateCodeFromName then builds Code from this trimmed text when Code is blank.
            set
            {
                SetPropertyValue(nameof(Name), ref name, value.TrimToEmptyString());
            }
        }

        #endregion

        #region ObjectLastUpdateAuthorName

        /// <summary>
        /// OnSavingInternal overwrites this on every save with the current user's name. When no
        /// user is found, the null name passes through TrimToEmptyString, which the class's field
        /// comment says stores an empty string.
        /// </summary>
        [DevExpress.Persistent.Base.NonCloneable]
        [DevExpress.Xpo.Size(100)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ModelDefault("AllowEdit", "False")]
        [LockingDisabled()]
        [IgnoreSystemObjectValidation]
        public string ObjectLastUpdateAuthorName
        {
            get
            {
                return objectLastUpdateAuthorName;
            }
            set
            {
                SetPropertyValue(nameof(ObjectLastUpdateAuthorName), ref objectLastUpdateAuthorName, value.TrimToEmptyString());
            }
        }

        #endregion

        #region ObjectOwnerId

        /// <summary>
        /// ObjectOwnerId is null when no user was found at construction, because
        /// AfterConstructionInternal assigns default to this int?. It is read-only in the UI.
        /// </summary>
        [DevExpress.Persistent.Base.NonCloneable]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ModelDefault("AllowEdit", "False")]
        [ModelDefault("DisplayFormat", "#,0.##")]
        [ModelDefault("EditMask", "")]
        public int? ObjectOwnerId
        {
            get
            {
                return objectOwnerId;
            }
            set
            {
                SetPropertyValue(nameof(ObjectOwnerId), ref objectOwnerId, value);
            }
        }

        #endregion

        #region ObjectOwnerName

        /// <summary>
        /// The size of 100 matches ObjectOwnerNamePropertySize, and the value is filled once at
        /// construction from the current user.
        /// </summary>
        [DevExpress.Persistent.Base.NonCloneable]
        [DevExpress.Xpo.Size(100)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ModelDefault("AllowEdit", "False")]
        public string ObjectOwnerName
        {
            get
            {
                return objectOwnerName;
            }
            set
            {
                SetPropertyValue(nameof(ObjectOwnerName), ref objectOwnerName, value.TrimToEmptyString());
            }
        }

        #endregion

        #region ParametersObjectTypeName

        /// <summary>
        /// SetParametersObjectType fills this with a type's full name, and the ParametersObjectType
        /// getter resolves it back through XafTypesInfo. An empty name resolves to null.
        /// </summary>
        [DevExpress.Xpo.Size(512)]
        [DevExpress.Xpo.MemberDesignTimeVisibility(false)]
        public string ParametersObjectTypeName
        {
            get
            {
                return parametersObjectTypeName;
            }
            set
            {
                SetPropertyValue(nameof(ParametersObjectTypeName), ref parametersObjectTypeName, value.TrimToEmptyString());
            }
        }

        #endregion

        #region ReportObjectType

        /// <summary>
        /// Read-only in the UI. SetDataType changes it, and GetDataType and CriteriaObjectType read
        /// its SystemType for the criteria editor and validation.
        /// </summary>
        [ModelDefault("AllowEdit", "False")]
        [ValueConverter(typeof(BusinessModelTypeValueConverter))]
        public BusinessModelType ReportObjectType
        {
            get
            {
                return reportObjectType;
            }
            set
            {
                SetPropertyValue(nameof(ReportObjectType), ref reportObjectType, value);
            }
        }

        #endregion

        #region ReportObjectTypeFullName

        /// <summary>
        /// This alias text repeats the ReportObjectTypeFullNameAliasExpression constant as a
        /// literal, so both must change together. In memory the getter returns null when
        /// ReportObjectType is null.
        /// </summary>
        [Browsable(false)]
        [PersistentAlias("[<TypeObject>][Id = [^.ReportObjectType]].Single([FullName])")]
        public string ReportObjectTypeFullName
        {
            get { return ReportObjectType?.GetFullName(); }
        }

        #endregion

        #region EmailBodyTemplateReportDeliveries

        /// <summary>
        /// The association name must match both RegisterEntity and the ReportDelivery side of this
        /// link.
        /// </summary>
        [MemberDesignTimeVisibility(false)]
        [DevExpress.Xpo.Association("EmailBodyTemplateReportDeliveries-MailBodyTemplate")]
        public XPCollection<ReportDelivery> EmailBodyTemplateReportDeliveries
        {
            get
            {
                // GetCollection returns the XPO collection of ReportDelivery objects linked
                // through the named association.
                return GetCollection<ReportDelivery>(nameof(EmailBodyTemplateReportDeliveries));
            }
        }

        #endregion

        #region ReportDeliveries

        [MemberDesignTimeVisibility(false)]
        [DevExpress.Xpo.Association("ReportDeliveries-XtraReport")]
        public XPCollection<ReportDelivery> ReportDeliveries
        {
            get
            {
                return GetCollection<ReportDelivery>(nameof(ReportDeliveries));
            }
        }

        #endregion

        #region TagCollection

        /// <summary>
        /// The PersistentAlias maps criteria on TagCollection to the Tags column, so filtering on
        /// tags runs against the stored string.
        /// </summary>
        [PersistentAlias(nameof(Tags))]
        [ModelDefault("IsVisibleInDashboards", "False")]
        [PersistentAliasEvaluationVary]
        public TagCollection TagCollection
        {
            get
            {
                // The collection is created once and writes its changes back through the Tags
                // setter, so edits are persisted and raise change notifications.
                return tagCollection ??= new TagCollection(Tags, value => Tags = value);
            }
        }

        #endregion

        #region Tags

        /// <summary>
        /// Tags is the stored text behind TagCollection, limited to 2000 characters. It is hidden
        /// in all views, dashboards and reports, so users edit tags only through the collection.
        /// </summary>
        [Size(2000)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInLookupListView(false)]
        [DevExpress.Persistent.Base.VisibleInDashboards(false)]
        [DevExpress.Persistent.Base.VisibleInReports(false)]
        public string Tags
        {
            get
            {
                return tags;
            }
            set
            {
                // Unlike the other string setters, this one does not trim, so null is stored as
                // given.
                SetPropertyValue(nameof(Tags), ref tags, value);
            }
        }

        #endregion
    }
}
