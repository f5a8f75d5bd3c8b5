namespace VELTETOR.Enterprise.BusinessModelling;

using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.ValueConverters;

/// <summary>
/// ReindexTypeSetting
/// </summary>
/// <remarks>
/// @generated with tool <b>ELRIVIO for .NET</b>.
/// </remarks>
partial class ReindexTypeSetting
{
	/// <summary>
	/// Registers entity.
	/// </summary>
	/// <param name="modelBuilder">
	/// Model builder.
	/// </param>
	/// <remarks>
	/// @generated
	/// </remarks>
	public static void RegisterEntity(ModelBuilder modelBuilder)
	{
		EntityBuilder<ReindexTypeSetting> entityBuilder = modelBuilder.Entity<ReindexTypeSetting>();

		entityBuilder.MapInheritance(DevExpress.Xpo.MapInheritanceType.OwnTable);
        entityBuilder.DeferredDeletion(true);
		entityBuilder.OptimisticLocking(true);
		entityBuilder.IsAuditable(true);
		entityBuilder.IsNotifiable(true);
        entityBuilder.TypeId(new System.Guid("68454bc4-80f0-433d-953b-576c2cc9da02"));

		entityBuilder.Constructor(x => new ReindexTypeSetting(x.Session));

		entityBuilder.ModelSource(XpoModelSource.Xpo);

		#region Properties

		entityBuilder.Property<System.DateTime>(DateInsertPropertyName)
			.MemberType(ElrivioMemberType.Normal)
			.Getter(x => x.DateInsert)
			.ValueConverter(typeof(GeneralDateTimeConverter))
			.NonCloneable(true)
			.IsAuditable(false)
			.IsNotifiable(false);

		entityBuilder.Property<System.DateTime>(DateUpdatePropertyName)
			.MemberType(ElrivioMemberType.Normal)
			.Getter(x => x.DateUpdate)
			.ValueConverter(typeof(GeneralDateTimeConverter))
			.NonCloneable(true)
			.IsAuditable(false)
			.IsNotifiable(false);

		entityBuilder.Property<System.Guid>(GuidPropertyName)
			.MemberType(ElrivioMemberType.Persistent)
			.Getter(x => x.Guid)
			.Setter((obj, value) => obj.Guid = value)
			.NonCloneable(true)
			.IsAuditable(true)
			.IsNotifiable(false);

		entityBuilder.Property<int>(IdPropertyName)
			.MemberType(ElrivioMemberType.Persistent)
			.Getter(x => x.Id)
			.Setter((obj, value) => obj.Id = value)
			.Key(true)
			.IsAuditable(false)
			.IsNotifiable(false);

		entityBuilder.Property<string>(IdOriginalPropertyName)
			.MemberType(ElrivioMemberType.Persistent)
			.Getter(x => x.IdOriginal)
			.Setter((obj, value) => obj.IdOriginal = value)
			.Size(IdOriginalPropertySize)
			.NonCloneable(true)
			.IsAuditable(true)
			.IsNotifiable(false);

		entityBuilder.Property<bool>(IsEnabledPropertyName)
			.MemberType(ElrivioMemberType.Persistent)
			.Getter(x => x.IsEnabled)
			.Setter((obj, value) => obj.IsEnabled = value)
			.IsAuditable(true)
			.IsNotifiable(true);

		entityBuilder.Property<string>(ObjectLastUpdateAuthorNamePropertyName)
			.MemberType(ElrivioMemberType.Persistent)
			.Getter(x => x.ObjectLastUpdateAuthorName)
			.Setter((obj, value) => obj.ObjectLastUpdateAuthorName = value)
			.Size(ObjectLastUpdateAuthorNamePropertySize)
			.NonCloneable(true)
			.IsAuditable(false)
			.IsNotifiable(false);

		entityBuilder.Property<System.Int32?>(ObjectOwnerIdPropertyName)
			.MemberType(ElrivioMemberType.Persistent)
			.Getter(x => x.ObjectOwnerId)
			.Setter((obj, value) => obj.ObjectOwnerId = value)
			.NonCloneable(true)
			.IsAuditable(false)
			.IsNotifiable(false);

		entityBuilder.Property<string>(ObjectOwnerNamePropertyName)
			.MemberType(ElrivioMemberType.Persistent)
			.Getter(x => x.ObjectOwnerName)
			.Setter((obj, value) => obj.ObjectOwnerName = value)
			.Size(ObjectOwnerNamePropertySize)
			.NonCloneable(true)
			.IsAuditable(false)
			.IsNotifiable(false);

		entityBuilder.Property<BusinessModelType>(PersistentTypePropertyName)
			.MemberType(ElrivioMemberType.Persistent)
			.Getter(x => x.PersistentType)
			.Setter((obj, value) => obj.PersistentType = value)
			.ValueConverter(typeof(BusinessModelTypeValueConverter))
			.IsAuditable(true)
			.IsNotifiable(true);

		entityBuilder.Property<string>(PersistentTypeFullNamePropertyName)
			.MemberType(ElrivioMemberType.PersistentAlias)
			.Getter(x => x.PersistentTypeFullName)
			.PersistentAlias(PersistentTypeFullNameAliasExpression, PersistentTypeFullNameAliasExpressionInMemory)
			.IsAuditable(false)
			.IsNotifiable(false);

		entityBuilder.Property<System.Double?>(ReindexingTimeoutPropertyName)
			.MemberType(ElrivioMemberType.Persistent)
			.Getter(x => x.ReindexingTimeout)
			.Setter((obj, value) => obj.ReindexingTimeout = value)
			.IsAuditable(true)
			.IsNotifiable(true);

		#endregion
	}
}
