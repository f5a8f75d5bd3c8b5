/*
 * Registers how ReportGroup is stored and tracked by building its entry in the model builder. The
 * entity-level settings come first: its own table, deferred deletion, optimistic locking,
 * auditing, notification and a fixed type id. Then come the construction factory and one mapping
 * per property, giving each its getter, setter where it has one, size and clone, audit and notify
 * flags, plus the one-to-many link to ApplicationReport.
 */
namespace VELTETOR.BOMES.Persistent
{
	using System;
	using DevExpress.Xpo;
	using DevExpress.Data.Filtering;
	using DevExpress.Xpo.Metadata;
	using DevExpress.Data.Linq;
	using DevExpress.Xpo.DB;
	using VELTETOR.Utils;
	using VELTETOR.Utils.Metadata;
	using VELTETOR.Enterprise.BusinessModelling;
	using VELTETOR.Enterprise.BusinessModelling.Security;
	using VELTETOR.Enterprise.Xpo;
	using VELTETOR.Enterprise.Xpo.Model;

	public partial class ReportGroup
	{
		public static void RegisterEntity(VELTETOR.Enterprise.Xpo.Model.Core.ModelBuilder modelBuilder)
		{
			var entity = modelBuilder.Entity<ReportGroup>()
				.MapInheritance(MapInheritanceType.OwnTable)
				.DeferredDeletion(true)
				.OptimisticLocking(true)
				.IsAuditable(true)
				.IsNotifiable(true)
				.TypeId(new Guid("102bc574-cd9d-462e-aa93-d1626548c362"));
			// The factory uses the session-taking constructor, so each built instance is bound to
			// the session passed in.
			entity.Constructor(x => new ReportGroup(x.Session));
			// DateInsert and DateUpdate map getters only. OnSavingInternal writes their backing
			// fields through SetPropertyValue, and it sets DateInsert only while IsNewObject is
			// true.
			entity.Property<DateTime>(DateInsertPropertyName)
				.MemberType(ElrivioMemberType.ReadOnlyPersistent)
				.Getter(x => x.DateInsert)
				.ValueConverter(typeof(VELTETOR.Enterprise.Xpo.ValueConverters.GeneralDateTimeConverter))
				.NonCloneable(true)
				.IsAuditable(false)
				.IsNotifiable(false);
			entity.Property<DateTime>(DateUpdatePropertyName)
				.MemberType(ElrivioMemberType.ReadOnlyPersistent)
				.Getter(x => x.DateUpdate)
				.ValueConverter(typeof(VELTETOR.Enterprise.Xpo.ValueConverters.GeneralDateTimeConverter))
				.NonCloneable(true)
				.IsAuditable(false)
				.IsNotifiable(false);
			// The setters call the public properties, so mapped writes are trimmed by
			// TrimToEmptyString like any other write. Sizes reuse the constants behind the Size
			// attributes, for example 2000 for Description.
			entity.Property<string>(DescriptionPropertyName)
				.MemberType(ElrivioMemberType.Persistent)
				.Getter(x => x.Description)
				.Setter((obj, value) => obj.Description = value)
				.Size(DescriptionPropertySize)
				.IsAuditable(true)
				.IsNotifiable(true);
			entity.Property<Guid>(GuidPropertyName)
				.MemberType(ElrivioMemberType.Persistent)
				.Getter(x => x.Guid)
				.Setter((obj, value) => obj.Guid = value)
				.NonCloneable(true)
				.IsAuditable(true)
				.IsNotifiable(false);
			// Id is int in code but mapped to a smallint column, so stored keys must lie within
			// -32768 to 32767.
			entity.Property<int>(IdPropertyName)
				.MemberType(ElrivioMemberType.Persistent)
				.Getter(x => x.Id)
				.Setter((obj, value) => obj.Id = value)
				.Key(true)
				.IsAuditable(false)
				.IsNotifiable(false)
				.DbType("smallint");
			entity.Property<string>(IdOriginalPropertyName)
				.MemberType(ElrivioMemberType.Persistent)
				.Getter(x => x.IdOriginal)
				.Setter((obj, value) => obj.IdOriginal = value)
				.Size(IdOriginalPropertySize)
				.NonCloneable(true)
				.IsAuditable(true)
				.IsNotifiable(false);
			entity.Property<string>(NamePropertyName)
				.MemberType(ElrivioMemberType.Persistent)
				.Getter(x => x.Name)
				.Setter((obj, value) => obj.Name = value)
				.Size(NamePropertySize)
				.NonCloneable(true)
				.IsAuditable(true)
				.IsNotifiable(true);
			entity.Property<string>(ObjectLastUpdateAuthorNamePropertyName)
				.MemberType(ElrivioMemberType.Persistent)
				.Getter(x => x.ObjectLastUpdateAuthorName)
				.Setter((obj, value) => obj.ObjectLastUpdateAuthorName = value)
				.Size(ObjectLastUpdateAuthorNamePropertySize)
				.NonCloneable(true)
				.IsAuditable(false)
				.IsNotifiable(false);
			// Nullable because AfterConstructionInternal sets it to null when there is no
			// auditable current user.
			entity.Property<int?>(ObjectOwnerIdPropertyName)
				.MemberType(ElrivioMemberType.Persistent)
				.Getter(x => x.ObjectOwnerId)
				.Setter((obj, value) => obj.ObjectOwnerId = value)
				.NonCloneable(true)
				.IsAuditable(false)
				.IsNotifiable(false);
			entity.Property<string>(ObjectOwnerNamePropertyName)
				.MemberType(ElrivioMemberType.Persistent)
				.Getter(x => x.ObjectOwnerName)
				.Setter((obj, value) => obj.ObjectOwnerName = value)
				.Size(ObjectOwnerNamePropertySize)
				.NonCloneable(true)
				.IsAuditable(false)
				.IsNotifiable(false);
			// The association name must equal the Association attribute on ApplicationReports in
			// ReportGroup.cs so both sides describe one relation.
			entity.Property<XPCollection<ApplicationReport>>(ApplicationReportsPropertyName)
				.Association("ApplicationReports-ReportGroup", VELTETOR.Enterprise.Xpo.Model.Core.AssociationType.OneToMany)
				.Getter(x => x.ApplicationReports);
		}
	}
}
