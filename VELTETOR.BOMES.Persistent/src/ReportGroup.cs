namespace VELTETOR.BOMES.Persistent {
    using System;
    using DevExpress.Xpo;
    using DevExpress.Data.Filtering;
    using VELTETOR.Utils;
    using VELTETOR.Enterprise.Xpo;
    using VELTETOR.Enterprise.IO;
    using VELTETOR.Enterprise.BusinessModelling;
    using VELTETOR.Enterprise.BusinessModelling.Attributes;
    using VELTETOR.Enterprise.BusinessModelling.Security;
    using VELTETOR.Enterprise.Scripting;
   	using EnterpriseXpo = VELTETOR.Enterprise.Xpo;
   	using BM = VELTETOR.Enterprise.BusinessModelling;
#region ElrivioCheckModel     
    using DevExpress.Xpo.Metadata;
    using DevExpress.Data.Linq;
    using DevExpress.Xpo.DB;
    using VELTETOR.Enterprise.Xpo.Model;
    using VELTETOR.Enterprise.Xpo.ValueConverters;
    using VELTETOR.Utils.Metadata;
#if XAF
    using DevExpress.Persistent.Validation;
    using DevExpress.ExpressApp.Model;
#endif    
#endregion ElrivioCheckModel

	using DevExpress.ExpressApp.Model;

    using DevExpress.Persistent.Base;

    [DeferredDeletion(true)]
    [ModelDefault("IsVisibleInDashboards", "True")]    
    public sealed partial class ReportGroup : ElrivioBaseObject, IInt16ApplicationObject
    {              
        [Persistent("DateInsert")]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        private DateTime dateInsert;

        public const string DateInsertPropertyName = "DateInsert";

#if XAF
        [ModelDefault("DisplayFormat", "G")]
        [ModelDefault("EditMask", "G")]
#endif
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]        
        [NonCloneable]
        [PersistentAlias("dateInsert")]
        [ReadOnlyPersistentProperty()]
        public DateTime DateInsert
        {
            get
            {
                return dateInsert;
            }
        }

        [Persistent("DateUpdate")]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        private DateTime dateUpdate;

        public const string DateUpdatePropertyName = "DateUpdate";

#if XAF
        [ModelDefault("DisplayFormat", "G")]
        [ModelDefault("EditMask", "G")]
#endif
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]        
        [IgnoreSystemObjectValidation]
        [LockingDisabled]
        [NonCloneable]
        [PersistentAlias("dateUpdate")]
        [ReadOnlyPersistentProperty()]
        public DateTime DateUpdate
        {
            get
            {
                return dateUpdate;
            }
        }

        public const string DescriptionPropertyName = "Description";
        public const int DescriptionPropertySize = 2000;

        [Size(DescriptionPropertySize)]
        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                value = VELTETOR.Utils.StringUtils.TrimToEmptyString(value);
                SetPropertyValue(DescriptionPropertyName, ref description, value);
            }
        }

        private Guid guid;

        public const string GuidPropertyName = "Guid";

        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]        
        [NonCloneable]
        [Indexed("GCRecord", Unique = true)]
        public Guid Guid
        {
            get
            {
                return guid;
            }
            set
            {
                SetPropertyValue(GuidPropertyName, ref guid, value);
            }
        }

        private int id;

        public const string IdPropertyName = "Id";

#if XAF
        [ModelDefault("DisplayFormat", "#,0.##")]
        [ModelDefault("EditMask", "")]
#endif
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]        
    [Key(true)]
        public int Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }

        public const string IdOriginalPropertyName = "IdOriginal";
        public const int IdOriginalPropertySize = 255;

#if XAF
        [ModelDefault("AllowEdit", "False")]
#endif
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]        
        [NonCloneable]
        [Indexed("GCRecord", Unique = true)]
        [Size(IdOriginalPropertySize)]
        [LocalizableData(false)]
        public string IdOriginal
        {
            get
            {
                return idOriginal;
            }
            set
            {
                value = VELTETOR.Utils.StringUtils.TrimToEmptyString(value);
                SetPropertyValue(IdOriginalPropertyName, ref idOriginal, value);
            }
        }

        public const string NamePropertyName = "Name";
        public const int NamePropertySize = 255;

#if XAF
        [RuleRequiredField("VR_ReportGroup_Name_RequiredField", DefaultContexts.Save, ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField", CustomMessageTemplate = "")]
#endif
        [NonCloneable]
        [Size(NamePropertySize)]
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                value = VELTETOR.Utils.StringUtils.TrimToEmptyString(value);
                SetPropertyValue(NamePropertyName, ref name, value);
            }
        }

        public const string ObjectLastUpdateAuthorNamePropertyName = "ObjectLastUpdateAuthorName";
        public const int ObjectLastUpdateAuthorNamePropertySize = 100;

#if XAF
        [ModelDefault("AllowEdit", "False")]
#endif
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]        
        [IgnoreSystemObjectValidation]
        [LockingDisabled]
        [NonCloneable]
        [Size(ObjectLastUpdateAuthorNamePropertySize)]
        public string ObjectLastUpdateAuthorName
        {
            get
            {
                return objectLastUpdateAuthorName;
            }
            set
            {
                value = VELTETOR.Utils.StringUtils.TrimToEmptyString(value);
                SetPropertyValue(ObjectLastUpdateAuthorNamePropertyName, ref objectLastUpdateAuthorName, value);
            }
        }

        private Int32? objectOwnerId;

        public const string ObjectOwnerIdPropertyName = "ObjectOwnerId";

#if XAF
        [ModelDefault("AllowEdit", "False")]
        [ModelDefault("DisplayFormat", "#,0.##")]
        [ModelDefault("EditMask", "")]
#endif
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]        
        [NonCloneable]
        public Int32? ObjectOwnerId
        {
            get
            {
                return objectOwnerId;
            }
            set
            {
                SetPropertyValue(ObjectOwnerIdPropertyName, ref objectOwnerId, value);
            }
        }

        public const string ObjectOwnerNamePropertyName = "ObjectOwnerName";
        public const int ObjectOwnerNamePropertySize = 100;

#if XAF
        [ModelDefault("AllowEdit", "False")]
#endif
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]        
        [NonCloneable]
        [Size(ObjectOwnerNamePropertySize)]
        public string ObjectOwnerName
        {
            get
            {
                return objectOwnerName;
            }
            set
            {
                value = VELTETOR.Utils.StringUtils.TrimToEmptyString(value);
                SetPropertyValue(ObjectOwnerNamePropertyName, ref objectOwnerName, value);
            }
        }

		public const string ApplicationReportsPropertyName = "ApplicationReports";

		[Association("ApplicationReports-ReportGroup")]
		public XPCollection<ApplicationReport> ApplicationReports
		{
			get
			{
				return GetCollection<ApplicationReport>(ApplicationReportsPropertyName);
			}
		}
    }
}
