/*
 * Describes Tag to the ModelBuilder: table mapping, the locking, deletion and auditing switches,
 * the factory, and one entry for each stored member with its getter, setter, converter and size.
 * These settings repeat the attributes on the class and its properties, so a change to one side
 * should be mirrored on the other to keep them in step.
 */
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using System;

namespace VELTETOR.Enterprise.BusinessModelling;

public sealed partial class Tag
{
    #region Register

    public static void RegisterEntity(ModelBuilder modelBuilder)
    {
        // Each Tag gets its own table, and the fixed TypeId identifies the entity type to the
        // model.
        EntityBuilder<Tag> entityBuilder = modelBuilder.Entity<Tag>()
            .MapInheritance(DevExpress.Xpo.MapInheritanceType.OwnTable)
            .DeferredDeletion(false)
            .OptimisticLocking(false)
            .IsAuditable(false)
            .IsNotifiable(false)
            .TypeId(new Guid("a34141ec-2297-4b2a-8463-041f9570121b"));

        // Factory the model uses to create instances through the session constructor.
        entityBuilder.Constructor(x => new Tag(x.Session));

        entityBuilder.ModelSource(XpoModelSource.EntityBuilder);

        // The timestamps register only getters, matching their read-only properties, and their
        // values come from the save hook writing the fields.
        entityBuilder
            .Property<DateTime>(DateInsertPropertyName)
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.DateInsert)
                .ValueConverter(typeof(VELTETOR.Enterprise.Xpo.ValueConverters.GeneralDateTimeConverter))
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);
        entityBuilder
            .Property<DateTime>(DateUpdatePropertyName)
            .MemberType(ElrivioMemberType.Persistent)
            .Getter(x => x.DateUpdate)
                .ValueConverter(typeof(VELTETOR.Enterprise.Xpo.ValueConverters.GeneralDateTimeConverter))
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);
        // Setters go through the public properties, so Group and Name values set through the model
        // get the same lowercasing as direct assignments.
        entityBuilder
            .Property<string>(GroupPropertyName)
            .MemberType(ElrivioMemberType.Normal)
            .Setter((obj, value) => obj.Group = value)
            .Getter(x => x.Group)
                .Size(GroupPropertySize)
                .IsAuditable(false)
                .IsNotifiable(false);
        entityBuilder
            .Property<Guid>(GuidPropertyName)
            .MemberType(ElrivioMemberType.Normal)
            .Setter((obj, value) => obj.Guid = value)
            .Getter(x => x.Guid)
                .NonCloneable(true)
                .IsAuditable(false)
                .IsNotifiable(false);
        // Marks Id as the key, matching its Key attribute.
        entityBuilder
            .Property<int>(IdPropertyName)
            .MemberType(ElrivioMemberType.Normal)
            .Setter((obj, value) => obj.Id = value)
            .Getter(x => x.Id)
                .Key(true)
                .IsAuditable(false)
                .IsNotifiable(false);
        entityBuilder
            .Property<string>(NamePropertyName)
            .MemberType(ElrivioMemberType.Normal)
            .Setter((obj, value) => obj.Name = value)
            .Getter(x => x.Name)
                .Size(NamePropertySize)
                .IsAuditable(false)
                .IsNotifiable(false);
    }

    #endregion
}
