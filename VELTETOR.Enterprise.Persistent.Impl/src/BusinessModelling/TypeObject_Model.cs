/*
 * Declares the persisted columns of TypeObject and registers matching metadata with the model
 * builder. The load and change hooks feed the caching flags of the other partial part: after
 * loading, or after FullName or AssemblyName change, SystemTypeInfo and Caption are recomputed on
 * their next read. IsObsolete is not stored; it is derived from whether DateMarkedAsObsolete holds
 * a value, and the lookups by name filter on it. RegisterEntity repeats the attribute settings in
 * builder form, using the same property-name constants.
 */
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Utils;
using System;
using System.Linq.Expressions;

namespace VELTETOR.Enterprise.BusinessModelling
{
    public sealed partial class TypeObject
    {
        /// <summary>
        /// The property-name constants are shared by SetPropertyValue, the builder registrations
        /// and the comparisons in OnChangedCore, so renaming a property means changing its constant
        /// too.
        /// </summary>
        public const string AssemblyNamePropertyName = "AssemblyName";
        /// <summary>
        /// Column length for AssemblyName, applied both by the Size attribute and by the builder's
        /// Size call.
        /// </summary>
        public const int AssemblyNamePropertySize = 255;
        private System.Nullable<System.DateTime> dateMarkedAsObsolete;
        public const string DateMarkedAsObsoletePropertyName = "DateMarkedAsObsolete";
        public const string FullNamePropertyName = "FullName";
        public const int FullNamePropertySize = 255;
        private int id;
        public const string IdPropertyName = "Id";
        private bool isPersistent;
        public const string IsPersistentPropertyName = "IsPersistent";
        private System.Guid typeId;
        public const string TypeIdPropertyName = "TypeId";
        public const string IsObsoletePropertyName = "IsObsolete";
        /// <summary>
        /// A row counts as obsolete whenever a date has been set; the in-memory form is the same
        /// text and is passed alongside it in RegisterEntity.
        /// </summary>
        public const string IsObsoleteAliasExpression = "DateMarkedAsObsolete IS NOT NULL";
        public const string IsObsoleteAliasExpressionInMemory = "DateMarkedAsObsolete IS NOT NULL";

        [DevExpress.Xpo.Size(AssemblyNamePropertySize)]
        public string AssemblyName
        {
            get
            {
                return assemblyName;
            }
            set
            {
                // The value is passed through StringUtils.TrimToEmptyString before it is stored,
                // and SystemTypeInfo later joins it with FullName, e.g. FullName "A.B" and
                // AssemblyName "Asm" give "A.B, Asm" for Type.GetType.
                SetPropertyValue(AssemblyNamePropertyName, ref assemblyName, StringUtils.TrimToEmptyString(value));
            }
        }

        [ModelDefault("DisplayFormat","G")]
        [ModelDefault("EditMask","G")]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        public System.Nullable<System.DateTime> DateMarkedAsObsolete
        {
            get
            {
                return dateMarkedAsObsolete;
            }
            set
            {
                // Setting any date makes IsObsolete true, which hides the row from the FullName
                // lookup and from GetAllTypes unless obsolete types are requested.
                SetPropertyValue(DateMarkedAsObsoletePropertyName, ref dateMarkedAsObsolete, value);
            }
        }

        /// <summary>
        /// Presence and uniqueness of FullName are checked by validation rules in the Save context;
        /// the database index on it is non-unique, so the column itself does not reject duplicates.
        /// </summary>
        [DevExpress.Persistent.Validation.RuleRequiredField("VR_TypeObject_FullName_RequiredField", DefaultContexts.Save)]
        [DevExpress.Persistent.Validation.RuleUniqueValue("VR_TypeObject_FullName_Unique", DefaultContexts.Save)]
        [DevExpress.Xpo.Indexed(Unique = false)]
        [DevExpress.Xpo.Size(FullNamePropertySize)]
        public string FullName
        {
            get
            {
                return fullName;
            }
            set
            {
                // Changing FullName reaches OnChangedCore, which marks the cached SystemTypeInfo
                // and Caption for recalculation.
                SetPropertyValue(FullNamePropertyName, ref fullName, StringUtils.TrimToEmptyString(value));
            }
        }

        [DevExpress.Xpo.Key(true)]
        [ModelDefault("DisplayFormat","#,0.##")]
        [ModelDefault("EditMask","")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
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

        /// <summary>
        /// ImmediatePostData makes the UI post edits of this flag to the object at once instead of
        /// when the editor is left.
        /// </summary>
        [DevExpress.Persistent.Base.ImmediatePostData]
        public bool IsPersistent
        {
            get
            {
                return isPersistent;
            }
            set
            {
                SetPropertyValue(IsPersistentPropertyName, ref isPersistent, value);
            }
        }

        public System.Guid TypeId
        {
            get
            {
                return typeId;
            }
            set
            {
                SetPropertyValue(TypeIdPropertyName, ref typeId, value);
            }
        }

        /// <summary>
        /// Read-only: the getter evaluates the alias expression against this instance, and the same
        /// expression lets queries filter on IsObsolete in the database.
        /// </summary>
        [DevExpress.Xpo.PersistentAlias(IsObsoleteAliasExpression)]
        public bool IsObsolete
        {
            get
            {
                return (bool)(Evaluate(IsObsoleteAliasExpression));
            }
        }

        /// <summary>
        /// These hooks only forward to the base class, except OnLoaded and OnChangedInternal.
        /// </summary>
        protected override void AfterConstructionInternal()
        {
            base.AfterConstructionInternal();
        }

        protected override void OnLoading()
        {
            base.OnLoading();
        }

        protected override void OnLoaded()
        {
            base.OnLoaded();
            // Runs after the base has finished loading, so the cached type info and caption are
            // marked stale and rebuilt from the loaded FullName and AssemblyName.
            OnLoadedCore();
        }

        protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
        {
            base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
            // Base handling runs first; OnChangedCore then resets the caches only when the changed
            // property is FullName or AssemblyName.
            OnChangedCore(memberInfo, propertyName, oldValue, newValue);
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

        /// <summary>
        /// Registers TypeObject with its own table, no deferred deletion or optimistic locking,
        /// auditing and notification off, and a fixed type identifier.
        /// </summary>
        public static void RegisterEntity(ModelBuilder modelBuilder)
        {
            EntityBuilder<TypeObject> entity = modelBuilder.Entity<TypeObject>()
                .MapInheritance(MapInheritanceType.OwnTable)
                .DeferredDeletion(false)
                .OptimisticLocking(false)
                .IsAuditable(false)
                .IsNotifiable(false)
                .TypeId(new Guid("0db6c7e5-3c7b-43b3-9e82-ddd853f9faa8"));

            // The builder hands over an Elrivio session wrapper, whose Session is unwrapped for
            // the constructor.
            entity.Constructor(session => new TypeObject(session.Session));
            entity.ModelSource(XpoModelSource.Generated);

            entity.Property<string>(AssemblyNamePropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.AssemblyName)
                .Setter((obj, value) => obj.AssemblyName = value)
                .Size(AssemblyNamePropertySize)
                .IsAuditable(false)
                .IsNotifiable(false);

            entity.Property<DateTime?>(DateMarkedAsObsoletePropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.DateMarkedAsObsolete)
                .Setter((obj, value) => obj.DateMarkedAsObsolete = value)
                .ValueConverter(typeof(GeneralDateTimeConverter))
                .IsAuditable(false)
                .IsNotifiable(false);

            entity.Property<string>(FullNamePropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.FullName)
                .Setter((obj, value) => obj.FullName = value)
                .Size(FullNamePropertySize)
                .IsAuditable(false)
                .IsNotifiable(false);

            entity.Property<int>(IdPropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.Id)
                .Setter((obj, value) => obj.Id = value)
                .Key(true)
                .IsAuditable(false)
                .IsNotifiable(false);

            // IsObsolete is registered as a persistent alias with a getter only, so the model
            // offers no way to set it directly.
            entity.Property<bool>(IsObsoletePropertyName)
                .MemberType(ElrivioMemberType.PersistentAlias)
                .Getter(x => x.IsObsolete)
                .PersistentAlias(IsObsoleteAliasExpression, IsObsoleteAliasExpressionInMemory)
                .IsAuditable(false)
                .IsNotifiable(false);

            entity.Property<bool>(IsPersistentPropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.IsPersistent)
                .Setter((obj, value) => obj.IsPersistent = value)
                .IsAuditable(false)
                .IsNotifiable(false);

            entity.Property<Guid>(TypeIdPropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.TypeId)
                .Setter((obj, value) => obj.TypeId = value)
                .IsAuditable(false)
                .IsNotifiable(false);
        }
    }
}
