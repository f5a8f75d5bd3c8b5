/*
 * Declares the columns of a link that records an object, by its Guid and business-model type, for
 * a user id, and registers the same members with the model builder. A composite unique index on
 * UserId, ObjectGuid and ObjectType allows one link per combination. ObjectTypeFullName is a
 * read-only alias: queries resolve it through TypeObject rows, while the getter asks the in-memory
 * ObjectType. None of the hooks adds behaviour beyond the base class.
 */
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using System;
using System.Linq.Expressions;

namespace VELTETOR.Enterprise.BusinessModelling
{
    public sealed partial class UserToFavoriteObjectLink
    {
        private long id;
        public const string IdPropertyName = "Id";
        private System.Guid objectGuid;
        public const string ObjectGuidPropertyName = "ObjectGuid";
        private VELTETOR.Enterprise.Xpo.BusinessModelType objectType;
        public const string ObjectTypePropertyName = "ObjectType";
        private int userId;
        public const string UserIdPropertyName = "UserId";
        public const string ObjectTypeFullNamePropertyName = "ObjectTypeFullName";
        /// <summary>
        /// In criteria this finds the TypeObject whose Id equals this link's ObjectType column and
        /// yields its FullName, so it depends on the converted ObjectType value matching a
        /// TypeObject Id.
        /// </summary>
        public const string ObjectTypeFullNameAliasExpression = "[<TypeObject>][Id = [^.ObjectType]].Single([FullName])";
        public const string ObjectTypeFullNameAliasExpressionInMemory = "[<TypeObject>][Id = [^.ObjectType]].Single([FullName])";

        [DevExpress.Xpo.Key(true)]
        [ModelDefault("DisplayFormat","#,0.##")]
        [ModelDefault("EditMask","")]
        [ElrivioVisibleInDetailView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInLookupListView(false)]
        public long Id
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
        /// Holds the linked object's Guid; together with ObjectType and UserId it forms the unique
        /// index key.
        /// </summary>
        public System.Guid ObjectGuid
        {
            get
            {
                return objectGuid;
            }
            set
            {
                SetPropertyValue(ObjectGuidPropertyName, ref objectGuid, value);
            }
        }

        /// <summary>
        /// ObjectType must be set before saving; BusinessModelTypeValueConverter converts it to and
        /// from its stored column form.
        /// </summary>
        [DevExpress.Persistent.Validation.RuleRequiredField("VR_UserToFavoriteObjectLink_ObjectType_RequiredField", DefaultContexts.Save)]
        [ValueConverter(typeof(BusinessModelTypeValueConverter))]
        public VELTETOR.Enterprise.Xpo.BusinessModelType ObjectType
        {
            get
            {
                return objectType;
            }
            set
            {
                SetPropertyValue<VELTETOR.Enterprise.Xpo.BusinessModelType>(ObjectTypePropertyName, ref objectType, value);
            }
        }

        /// <summary>
        /// Indexed on UserId with the extra fields ObjectGuid and ObjectType builds one unique
        /// composite index, so saving a second row with the same three values fails in the
        /// database.
        /// </summary>
        [ModelDefault("DisplayFormat","#,0.##")]
        [ModelDefault("EditMask","")]
        [DevExpress.Xpo.Indexed("ObjectGuid", "ObjectType", Unique = true)]
        public int UserId
        {
            get
            {
                return userId;
            }
            set
            {
                SetPropertyValue(UserIdPropertyName, ref userId, value);
            }
        }

        [System.ComponentModel.Browsable(false)]
        [DevExpress.Xpo.PersistentAlias(ObjectTypeFullNameAliasExpression)]
        public string ObjectTypeFullName
        {
            get
            {
                // The getter does not evaluate the alias; it returns null when ObjectType is null
                // and otherwise whatever GetFullName reports.
                return ObjectType?.GetFullName();
            }
        }

        /// <summary>
        /// These hooks only forward to the base class.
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

        /// <summary>
        /// Registers the entity with the same table, locking, deletion, audit and notification
        /// settings as TypeObject, under its own fixed type identifier.
        /// </summary>
        public static void RegisterEntity(ModelBuilder modelBuilder)
        {
            EntityBuilder<UserToFavoriteObjectLink> entity = modelBuilder.Entity<UserToFavoriteObjectLink>()
                .MapInheritance(MapInheritanceType.OwnTable)
                .DeferredDeletion(false)
                .OptimisticLocking(false)
                .IsAuditable(false)
                .IsNotifiable(false)
                .TypeId(new Guid("50199228-32f0-46bb-a999-4e0f1eb010ab"));

            entity.Constructor(session => new UserToFavoriteObjectLink(session.Session));
            entity.ModelSource(XpoModelSource.Generated);

            entity.Property<long>(IdPropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.Id)
                .Setter((obj, value) => obj.Id = value)
                .Key(true)
                .IsAuditable(false)
                .IsNotifiable(false);

            entity.Property<Guid>(ObjectGuidPropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.ObjectGuid)
                .Setter((obj, value) => obj.ObjectGuid = value)
                .IsAuditable(false)
                .IsNotifiable(false);

            // The converter is named again here so the builder metadata stores ObjectType the same
            // way as the attribute does.
            entity.Property<VELTETOR.Enterprise.Xpo.BusinessModelType>(ObjectTypePropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.ObjectType)
                .Setter((obj, value) => obj.ObjectType = value)
                .ValueConverter(typeof(BusinessModelTypeValueConverter))
                .IsAuditable(false)
                .IsNotifiable(false);

            // Registered as an alias without a setter; the database and in-memory forms use the
            // same TypeObject lookup expression.
            entity.Property<string>(ObjectTypeFullNamePropertyName)
                .MemberType(ElrivioMemberType.PersistentAlias)
                .Getter(x => x.ObjectTypeFullName)
                .PersistentAlias(ObjectTypeFullNameAliasExpression, ObjectTypeFullNameAliasExpressionInMemory)
                .IsAuditable(false)
                .IsNotifiable(false);

            entity.Property<int>(UserIdPropertyName)
                .MemberType(ElrivioMemberType.Persistent)
                .Getter(x => x.UserId)
                .Setter((obj, value) => obj.UserId = value)
                .IsAuditable(false)
                .IsNotifiable(false);
        }
    }
}
