/*
 * Registers BaseReport's persistence metadata with a fluent ModelBuilder, repeating in code what
 * the property attributes declare. The entity-level settings come first. Then there is one
 * Property call per member, giving its getter, its setter where one exists, member kind, size,
 * cloning, auditing and notification flags. The two one-to-many ReportDelivery associations come
 * last. Names and sizes come from the class's constants, so a renamed property or changed size
 * carries through. Aliased and calculated members get only a getter, because their values are
 * written by the save path or derived.
 */
using System;
using DevExpress.Xpo;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.ValueConverters;

namespace VELTETOR.Enterprise.BusinessModelling
{
    partial class BaseReport
    {
        /// <summary>
        /// Static, so it needs only the builder and no report instance. Each getter and setter
        /// lambda forwards to the matching property, so normalization such as trimming still
        /// happens in the property setters.
        /// </summary>
        public static void RegisterEntity(ModelBuilder modelBuilder)
        {
            // The type is abstract, with its own table and soft deletion. Optimistic locking
            // applies, which is why the timestamp and author fields opt out of locking.
            var entityBuilder = modelBuilder.Entity<BaseReport>()
                .MapInheritance(MapInheritanceType.OwnTable)
                .DeferredDeletion(true)
                .OptimisticLocking(true)
                .IsAuditable(true)
                .IsNotifiable(true)
                .TypeId(new Guid("86dd85be-7e57-4476-8d7a-7fd08d61f162"));
            // Only the inline attributes feed the model, so the registrations here must stay in
            // step with the property attributes.
            entityBuilder.IsAbstract(true);
            entityBuilder.ModelSource(XpoModelSource.InlineAttributesOnly);

            // CodePropertySize is 255, the same as the Size attribute on Code. Because Code is
            // NonCloneable, a copy does not take the source's code, and CustomizeAfterCloning
            // builds a numbered one instead.
            entityBuilder.Property<string>(CodePropertyName)
                .Getter(x => x.Code)
                .Setter((obj, value) => obj.Code = value)
                .MemberType(ElrivioMemberType.Persistent)
                .Size(CodePropertySize)
                .NonCloneable(true)
                .IsAuditable(true)
                .IsNotifiable(true);

            // Content is audited but raises no notifications, so layout saves do not notify
            // subscribers.
            entityBuilder.Property<byte[]>(ContentPropertyName)
                .Getter(x => x.Content)
                .Setter((obj, value) => obj.Content = value)
                .MemberType(ElrivioMemberType.Persistent)
                .Delayed(true)
                .IsNotifiable(false)
                .IsAuditable(true);

            // CriteriaPropertySize holds -1, the same value the Criteria property's Size attribute
            // uses.
            entityBuilder.Property<string>(CriteriaPropertyName)
                .Getter(x => x.Criteria)
                .Setter((obj, value) => obj.Criteria = value)
                .MemberType(ElrivioMemberType.Persistent)
                .Size(CriteriaPropertySize)
                .IsNotifiable(true)
                .IsAuditable(true);

            // The dates are aliased and are neither audited nor notified, so saving alone does not
            // produce audit entries for them.
            entityBuilder.Property<DateTime>(DateInsertPropertyName)
                .Getter(x => x.DateInsert)
                .MemberType(ElrivioMemberType.Aliased)
                .ValueConverter(typeof(GeneralDateTimeConverter))
                .NonCloneable(true)
                .IsNotifiable(false)
                .IsAuditable(false);

            // DateUpdate has no setter here. OnSavingInternal writes the dateUpdate field through
            // SetPropertyValue on every save, and the converter matches the one on that field.
            entityBuilder.Property<DateTime>(DateUpdatePropertyName)
                .Getter(x => x.DateUpdate)
                .MemberType(ElrivioMemberType.Aliased)
                .ValueConverter(typeof(GeneralDateTimeConverter))
                .NonCloneable(true)
                .IsNotifiable(false)
                .IsAuditable(false);

            // DescriptionPropertySize is 2000, and the property's Size attribute uses this same
            // constant.
            entityBuilder.Property<string>(DescriptionPropertyName)
                .Getter(x => x.Description)
                .Setter((obj, value) => obj.Description = value)
                .MemberType(ElrivioMemberType.Persistent)
                .Size(DescriptionPropertySize)
                .IsNotifiable(true)
                .IsAuditable(true);

            // Guid is filled at construction from the session identifier. NonCloneable keeps a
            // copy from taking the source's value, which the unique Guid and GCRecord index would
            // reject. Guid is audited but not notified.
            entityBuilder.Property<Guid>(GuidPropertyName)
                .Getter(x => x.Guid)
                .Setter((obj, value) => obj.Guid = value)
                .MemberType(ElrivioMemberType.Persistent)
                .NonCloneable(true)
                .IsNotifiable(false)
                .IsAuditable(true);

            // Id is the key, and it is generated from the Key(true) attribute on the property.
            entityBuilder.Property<int>(IdPropertyName)
                .Getter(x => x.Id)
                .Setter((obj, value) => obj.Id = value)
                .MemberType(ElrivioMemberType.Persistent)
                .Key(true)
                .IsNotifiable(false)
                .IsAuditable(false);

            // IdOriginal is NonCloneable and limited to 255 characters. CustomizeAfterCloning
            // gives a copy a new Guid string here, and OnSavingCore replaces it with Code for
            // system objects.
            entityBuilder.Property<string>(IdOriginalPropertyName)
                .Getter(x => x.IdOriginal)
                .Setter((obj, value) => obj.IdOriginal = value)
                .MemberType(ElrivioMemberType.Persistent)
                .Size(IdOriginalPropertySize)
                .NonCloneable(true)
                .IsNotifiable(false)
                .IsAuditable(true);

            // IsInplaceReport and IsSubReport are plain flags, both audited and notified. Neither
            // is NonCloneable, so both carry over to a copy.
            entityBuilder.Property<bool>(IsInplaceReportPropertyName)
                .Getter(x => x.IsInplaceReport)
                .Setter((obj, value) => obj.IsInplaceReport = value)
                .MemberType(ElrivioMemberType.Persistent)
                .IsNotifiable(true)
                .IsAuditable(true);

            entityBuilder.Property<bool>(IsSubReportPropertyName)
                .Getter(x => x.IsSubReport)
                .Setter((obj, value) => obj.IsSubReport = value)
                .MemberType(ElrivioMemberType.Persistent)
                .IsNotifiable(true)
                .IsAuditable(true);

            // Unlike the other two flags, IsSystemObject is NonCloneable, so a copy does not
            // inherit system status. While it is true, each save sets IdOriginal to Code.
            entityBuilder.Property<bool>(IsSystemObjectPropertyName)
                .Getter(x => x.IsSystemObject)
                .Setter((obj, value) => obj.IsSystemObject = value)
                .MemberType(ElrivioMemberType.Persistent)
                .NonCloneable(true)
                .IsNotifiable(true)
                .IsAuditable(true);

            // CustomizeAfterCloning sets the copy's name through SetDisplayName, adding a numbered
            // clone suffix.
            entityBuilder.Property<string>(NamePropertyName)
                .Getter(x => x.Name)
                .Setter((obj, value) => obj.Name = value)
                .MemberType(ElrivioMemberType.Persistent)
                .Size(NamePropertySize)
                .NonCloneable(true)
                .IsNotifiable(true)
                .IsAuditable(true);

            // OrderIndex is an int, so it has no size. It has no NonCloneable call, so a copy
            // keeps the source's position.
            entityBuilder.Property<int>(OrderIndexPropertyName).MemberType(ElrivioMemberType.Persistent).Getter(x => x.OrderIndex).Setter((obj, value) => obj.OrderIndex = value).IsAuditable(true).IsNotifiable(true);

            // The last author is rewritten on every save from the current security user. It is
            // excluded from audit and notification, so that write adds no entry of its own.
            entityBuilder.Property<string>(ObjectLastUpdateAuthorNamePropertyName)
                .Getter(x => x.ObjectLastUpdateAuthorName)
                .Setter((obj, value) => obj.ObjectLastUpdateAuthorName = value)
                .MemberType(ElrivioMemberType.Persistent)
                .Size(ObjectLastUpdateAuthorNamePropertySize)
                .NonCloneable(true)
                .IsNotifiable(false)
                .IsAuditable(false);

            // ObjectOwnerId is nullable because AfterConstructionInternal assigns default when
            // there is no current user, and for int? that is null rather than 0.
            entityBuilder.Property<int?>(ObjectOwnerIdPropertyName)
                .Getter(x => x.ObjectOwnerId)
                .Setter((obj, value) => obj.ObjectOwnerId = value)
                .MemberType(ElrivioMemberType.Persistent)
                .NonCloneable(true)
                .IsNotifiable(false)
                .IsAuditable(false);

            entityBuilder.Property<string>(ObjectOwnerNamePropertyName)
                .Getter(x => x.ObjectOwnerName)
                .Setter((obj, value) => obj.ObjectOwnerName = value)
                .MemberType(ElrivioMemberType.Persistent)
                .Size(ObjectOwnerNamePropertySize)
                .NonCloneable(true)
                .IsNotifiable(false)
                .IsAuditable(false);

            // Holds the full name of the type passed to SetParametersObjectType, up to 512
            // characters. ParametersObjectType itself is NonPersistent and is not registered,
            // since it is resolved from this name.
            entityBuilder.Property<string>(ParametersObjectTypeNamePropertyName)
                .Getter(x => x.ParametersObjectTypeName)
                .Setter((obj, value) => obj.ParametersObjectTypeName = value)
                .MemberType(ElrivioMemberType.Persistent)
                .Size(ParametersObjectTypeNamePropertySize)
                .IsNotifiable(false)
                .IsAuditable(true);

            // ReportObjectType is stored through BusinessModelTypeValueConverter, the same
            // converter named on the property's ValueConverter attribute.
            entityBuilder.Property<BusinessModelType>(ReportObjectTypePropertyName)
                .Getter(x => x.ReportObjectType)
                .Setter((obj, value) => obj.ReportObjectType = value)
                .MemberType(ElrivioMemberType.Persistent)
                .ValueConverter(typeof(BusinessModelTypeValueConverter))
                .IsNotifiable(true)
                .IsAuditable(true);

            // Both alias expressions are the same text, so database and in-memory evaluation
            // agree.
            entityBuilder.Property<string>(ReportObjectTypeFullNamePropertyName)
                .Getter(x => x.ReportObjectTypeFullName)
                .MemberType(ElrivioMemberType.Calculated)
                .PersistentAlias(ReportObjectTypeFullNameAliasExpression, ReportObjectTypeFullNameAliasExpressionInMemory)
                .IsNotifiable(false)
                .IsAuditable(false);

            // These are two separate one-to-many links. ReportDelivery refers to a report either
            // as its mail body template or as the report it delivers, and the association names
            // must match ReportDelivery's side.
            entityBuilder.Property<XPCollection<ReportDelivery>>(EmailBodyTemplateReportDeliveriesPropertyName)
                .Getter(x => x.EmailBodyTemplateReportDeliveries)
                .Association("EmailBodyTemplateReportDeliveries-MailBodyTemplate", AssociationType.OneToMany);

            // This association name must equal the one in the ReportDeliveries property's
            // Association attribute.
            entityBuilder.Property<XPCollection<ReportDelivery>>(ReportDeliveriesPropertyName)
                .Getter(x => x.ReportDeliveries)
                .Association("ReportDeliveries-XtraReport", AssociationType.OneToMany);
        }
    }
}
