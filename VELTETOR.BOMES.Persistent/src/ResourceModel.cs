using System;

using VELTETOR.Utils;
using DevExpress.Xpo;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;

using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Enterprise.BusinessModelling.Attributes;


namespace VELTETOR.BOMES.Persistent 
{ 
	/// <summary>
	/// Stored business record for a resource model, with change tracking and ownership filled in on
	/// construction and on save. Deletion is deferred, so a deleted row stays in the table until it
	/// is purged, which is why the unique indexes below include GCRecord.
	/// </summary>
	[DevExpress.ExpressApp.Model.ModelDefault("IsVisibleInDashboards", "True")]
	[DevExpress.Xpo.DeferredDeletion(true)]
    public sealed class ResourceModel : ElrivioBaseObject, IInt32ApplicationObject
    { 
		#region Attribute names
		#region Property "DateInsert" (alias "dateInsert")
		/// <summary>
		/// DateInsert has no setter; the only place it is written is OnSavingInternal, through
		/// SetPropertyValue on the backing field, and only while the object is new.
		/// </summary>
		public const string DateInsertPropertyName = "DateInsert";

		#region "Generator comments"
		/// <summary>
		/// Defines the name of the non persistent property that represents the date and time when the object was inserted.
		/// </summary>
		/// <remarks><para>The property is not defined as a matter of the documentation comment ('doc' option), which is added below this comment block.
		/// <example>public <see cref="System.DateTime"/> DateInsert</example>
		/// </para></remarks>
		#endregion
		[DevExpress.Xpo.Persistent("DateInsert")]
		[DevExpress.Xpo.ValueConverter(typeof(GeneralDateTimeConverter))]
		private DateTime dateInsert;

		/// <summary>
		/// The property maps through PersistentAlias to the dateInsert field, so queries and
		/// sorting use the stored column and never a computed value.
		/// </summary>
		[ModelDefault("DisplayFormat", "G")]
		[ModelDefault("EditMask", "G")]
		[ElrivioVisibleInDetailView(false)]
		[ElrivioVisibleInListView(false)]
		[ElrivioVisibleInLookupListView(false)]
		[NonCloneable]
		[DevExpress.Xpo.PersistentAlias("dateInsert")]
		[ReadOnlyPersistentProperty]
		public DateTime DateInsert 
		{
			get { return dateInsert; }
		}

		#endregion // Property DateInsert

		#region Property "DateUpdate" (alias "dateUpdate")
		/// <summary>
		/// DateUpdate is rewritten on every save with the same timestamp that DateInsert receives
		/// on the first save, so a fresh record has both values equal.
		/// </summary>
		public const string DateUpdatePropertyName = "DateUpdate";

		#region "Generator comments"
		/// <summary>
		/// Defines the name of the non persistent property that represents the date and time when the object was last updated. 
		/// </summary>
		/// <remarks><para>The property is not defined as a matter of the documentation comment ('doc' option), which is added below this comment block.
		/// <example>public <see cref="System.DateTime"/> DateUpdate</example>
		/// </para></remarks>
		#endregion
		[DevExpress.Xpo.Persistent("DateUpdate")]
		[DevExpress.Xpo.ValueConverter(typeof(GeneralDateTimeConverter))]
		private DateTime dateUpdate;

		/// <summary>
		/// Locking is disabled and system validation is ignored for this member, so rewriting it on
		/// each save does not count as a concurrent edit.
		/// </summary>
		[ModelDefault("DisplayFormat", "G")]
		[ModelDefault("EditMask", "G")]
		[ElrivioVisibleInDetailView(false)]
		[ElrivioVisibleInListView(false)]
		[ElrivioVisibleInLookupListView(false)]
		[IgnoreSystemObjectValidation]
		[LockingDisabled]
		[NonCloneable]
		[DevExpress.Xpo.PersistentAlias("dateUpdate")]
		[ReadOnlyPersistentProperty]
		public DateTime DateUpdate 
		{
			get { return dateUpdate; }
		}

		#endregion // Property DateUpdate

		#region Property "Description" ("description")
		public const string DescriptionPropertyName = "Description";

		#region "Generator comments"
		/// <summary>
		/// Defines the name of the persistent field that represents the value of the object's Description property.
		/// </summary>
		#endregion
		private string description = String.Empty;

		#region "Generator comments"
		/// <summary>
		/// Defines the max allowed number of characters in the Description property.
		/// </summary>
		#endregion
		public const int DescriptionPropertySize = 2000;

		#region "Generator comments"
		/// <summary>
		/// Gets or sets the value of the Description persistent property.
		/// </summary>
		/// <remarks><para>The property is not defined as a matter of the documentation comment ('doc' option), which is added below this comment block.
		/// <example>public <see cref="System.String"/> Description 
		///	{
		///		get;
		///		set;
		///	}</example>
		/// </para></remarks>
		#endregion
		[DevExpress.Xpo.Size(DescriptionPropertySize)]
		public string Description 
		{
			get { return description; }
			
			set 
			{ 
				// TrimToEmptyString is applied to every incoming value, so the stored text carries
				// no surrounding whitespace.
				SetPropertyValue(DescriptionPropertyName, ref description, value.TrimToEmptyString());
			}
		}
		#endregion // Property Description

		#region Property "Guid" ("guid")
		public const string GuidPropertyName = "Guid";

		#region "Generator comments"
		/// <summary>
		/// Defines the name of the persistent field that represents the value of the object's Guid property.
		/// </summary>
		#endregion
		private Guid guid;

		#region "Generator comments"
		/// <summary>
		/// Gets or sets the value of the Guid persistent property.
		/// </summary>
		/// <remarks><para>The property is not defined as a matter of the documentation comment ('doc' option), which is added below this comment block.
		/// <example>public <see cref="Guid"/> Guid 
		///	{
		///		get;
		///		set;
		///	}</example>
		/// </para></remarks>
		#endregion
		[ElrivioVisibleInDetailView(false)]
		[ElrivioVisibleInListView(false)]
		[ElrivioVisibleInLookupListView(false)]
		[NonCloneable]
		[DevExpress.Xpo.Indexed("GCRecord", Unique = true)]
		public Guid Guid
		{
			get { return guid; }
			
			set 
			{ 
				// Assigned from the session identificator in AfterConstructionInternal; a later
				// assignment must keep it unique among live rows, or the save fails on the index.
				SetPropertyValue(GuidPropertyName, ref guid, value);
			}
		}
		#endregion // Property Guid

		#region Property "Id" ("id")
		public const string IdPropertyName = "Id";

		#region "Generator comments"
		/// <summary>
		/// Defines the name of the persistent field that represents the value of the object's Id property.
		/// </summary>
		#endregion
		private int id;

		#region "Generator comments"
		/// <summary>
		/// Gets or sets the value of the Id persistent property.
		/// </summary>
		/// <remarks><para>The property is not defined as a matter of the documentation comment ('doc' option), which is added below this comment block.
		/// <example>public <see cref="System.Int32"/> Id 
		///	{
		///		get;
		///		set;
		///	}</example>
		/// </para></remarks>
		#endregion
		[ModelDefault("DisplayFormat", "#,0.##")]
		[ModelDefault("EditMask", "")]
		[ElrivioVisibleInDetailView(false)]
		[ElrivioVisibleInListView(false)]
		[ElrivioVisibleInLookupListView(false)]
		[DevExpress.Xpo.Key(true)]
		public int Id
		{
			get { return id; }
			
			set 
			{ 
				id = value;
			}
		}
		#endregion // Property Id

		#region Property "IdOriginal" ("idOriginal")
		public const string IdOriginalPropertyName = "IdOriginal";

		#region "Generator comments"
		/// <summary>
		/// Defines the name of the persistent field that represents the value of the object's IdOriginal property.
		/// </summary>
		#endregion
		private string idOriginal = String.Empty;

		#region "Generator comments"
		/// <summary>
		/// Defines the max allowed number of characters in the IdOriginal property.
		/// </summary>
		#endregion
		public const int IdOriginalPropertySize = 255;

		#region "Generator comments"
		/// <summary>
		/// Gets or sets the value of the IdOriginal persistent property.
		/// </summary>
		/// <remarks><para>The property is not defined as a matter of the documentation comment ('doc' option), which is added below this comment block.
		/// <example>public <see cref="System.String"/> IdOriginal 
		///	{
		///		get;
		///		set;
		///	}</example>
		/// </para></remarks>
		#endregion
		[ModelDefault("AllowEdit", "False")]
		[ElrivioVisibleInDetailView(false)]
		[ElrivioVisibleInListView(false)]
		[ElrivioVisibleInLookupListView(false)]
		[NonCloneable]
		[DevExpress.Xpo.Indexed("GCRecord", Unique = true)]
		[DevExpress.Xpo.Size(IdOriginalPropertySize)]
		[LocalizableData(false)]
		public string IdOriginal
		{
			get { return idOriginal; }
			
			set 
			{ 
				// Because of the trim, a value made only of whitespace is stored as empty and then
				// replaced by the Guid text when the object is saved.
				SetPropertyValue(IdOriginalPropertyName, ref idOriginal, value.TrimToEmptyString());
			}
		}
		#endregion // Property IdOriginal

		#region Property "Name" ("name")
		public const string NamePropertyName = "Name";

		#region "Generator comments"
		/// <summary>
		/// Defines the name of the persistent field that represents the value of the object's Name property.
		/// </summary>
		#endregion
		private string name = String.Empty;

		#region "Generator comments"
		/// <summary>
		/// Defines the max allowed number of characters in the Name property.
		/// </summary>
		#endregion
		public const int NamePropertySize = 255;

		#region "Generator comments"
		/// <summary>
		/// Gets or sets the value of the Name persistent property.
		/// </summary>
		/// <remarks><para>The property is not defined as a matter of the documentation comment ('doc' option), which is added below this comment block.
		/// <example>public <see cref="System.String"/> Name 
		///	{
		///		get;
		///		set;
		///	}</example>
		/// </para></remarks>
		#endregion
		[RuleRequiredField(
			 id: "VR_ResourceModel_Name_RequiredField"
			, targetContextIDs: "Save"
		)]
		[NonCloneable]
		[DevExpress.Xpo.Size(NamePropertySize)]
		public string Name 
		{
			get { return name; }
			
			set 
			{ 
				SetPropertyValue(NamePropertyName, ref name, value.TrimToEmptyString());
			}
		}
		#endregion // Property Name

		#region Property "ObjectLastUpdateAuthorName" ("objectLastUpdateAuthorName")
		public const string ObjectLastUpdateAuthorNamePropertyName = "ObjectLastUpdateAuthorName";
		public const int ObjectLastUpdateAuthorNamePropertySize = 100;

		private string objectLastUpdateAuthorName = String.Empty;

		[ModelDefault("AllowEdit", "False")]
		[ElrivioVisibleInDetailView(false)]
		[ElrivioVisibleInListView(false)]
		[ElrivioVisibleInLookupListView(false)]
		[IgnoreSystemObjectValidation]
		[LockingDisabled]
		[NonCloneable]
		[DevExpress.Xpo.Size(ObjectLastUpdateAuthorNamePropertySize)]
		public string ObjectLastUpdateAuthorName
		{
			get { return objectLastUpdateAuthorName; }
			
			set 
			{
				// OnSavingInternal passes null here when no auditable user exists, so this setter
				// gets null on that path; the trim call must accept it.
				SetPropertyValue(ObjectLastUpdateAuthorNamePropertyName, ref objectLastUpdateAuthorName, value.TrimToEmptyString());
			}
		}
		#endregion // Property ObjectLastUpdateAuthorName

		#region Property "ObjectOwnerId" ("objectOwnerId")
		public const string ObjectOwnerIdPropertyName = "ObjectOwnerId";

		#region "Generator comments"
		/// <summary>
		/// Defines the name of the persistent field that represents the value of the object's ObjectOwnerId property.
		/// </summary>
		#endregion
		private int? objectOwnerId;

		#region "Generator comments"
		/// <summary>
		/// Gets or sets the value of the ObjectOwnerId persistent property.
		/// </summary>
		/// <remarks><para>The property is not defined as a matter of the documentation comment ('doc' option), which is added below this comment block.
		/// <example>public <see cref="System.Int32"/> ObjectOwnerId 
		///	{
		///		get;
		///		set;
		///	}</example>
		/// </para></remarks>
		#endregion
		[ModelDefault("AllowEdit", "False")]
		[ModelDefault("DisplayFormat", "#,0.##")]
		[ModelDefault("EditMask", "")]
		[ElrivioVisibleInDetailView(false)]
		[ElrivioVisibleInListView(false)]
		[ElrivioVisibleInLookupListView(false)]
		[NonCloneable]
		public int? ObjectOwnerId
		{
			// Null means the object was created with no auditable current user; see
			// AfterConstructionInternal.
			get { return objectOwnerId; }
			
			set 
			{ 
				SetPropertyValue(ObjectOwnerIdPropertyName, ref objectOwnerId, value);
			}
		}
		#endregion // Property ObjectOwnerId

		#region Property "ObjectOwnerName" ("objectOwnerName")
		public const string ObjectOwnerNamePropertyName = "ObjectOwnerName";
		public const int ObjectOwnerNamePropertySize = 100;

		private string objectOwnerName = String.Empty;

		[ModelDefault("AllowEdit", "False")]
		[ElrivioVisibleInDetailView(false)]
		[ElrivioVisibleInListView(false)]
		[ElrivioVisibleInLookupListView(false)]
		[NonCloneable]
		[DevExpress.Xpo.Size(ObjectOwnerNamePropertySize)]
		public string ObjectOwnerName
		{
			get { return objectOwnerName; }
			
			set 
			{
				SetPropertyValue(ObjectOwnerNamePropertyName, ref objectOwnerName, value.TrimToEmptyString());
			}
		}
		#endregion // Property ObjectOwnerName

		#region Property "Manufacturer" ("manufacturer")
        public const string ManufacturerPropertyName = "Manufacturer";

        #region "Generator comments"
        /// <summary>
        /// Defines the name of the persistent field that represents the value of the object's Manufacturer property.
        /// </summary>
        #endregion
    private OrganizationUnit manufacturer;


        #region "Generator comments"
        /// <summary>
        /// Gets or sets the value of the Manufacturer persistent association.
        /// </summary>
        /// <remarks><para>The property is not defined as a matter of the documentation comment ('doc' option), which is added below this comment block.
        /// <example>public <see cref="OrganizationUnit"/> Manufacturer
        ///	{
        ///		get;
        ///		set;
        ///	}</example>
        /// </para></remarks>
        #endregion
		[DevExpress.Xpo.Association("ResourceModels-Manufacturer")]
        [DevExpress.Persistent.Base.ImmediatePostData]
        public OrganizationUnit Manufacturer
        {
            get 
            { 
                return manufacturer; 
            }
            
            set
            {
				SetPropertyValue<OrganizationUnit>(ManufacturerPropertyName, ref manufacturer, value);
            }
        }

		/// <summary>
		/// Id-only view of Manufacturer, hidden from the UI. As a PersistentAlias of
		/// Manufacturer.Id it can be used in criteria without loading the referenced object.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		[NonCloneable]
		[DevExpress.Xpo.PersistentAlias("Manufacturer.Id")]
		[RefId]
		public int? ManufacturerRefId
		{
			get { return Manufacturer?.Id; }

			set
			{
				// While the object is being loaded the value is ignored, so loading never triggers
				// a lookup or replaces the association.
				if (IsLoading)
					return;

                // A null id clears the association instead of being looked up.
                if (!value.HasValue)
                {
                	Manufacturer = null;
                	return;
                }

				// An id that matches no OrganizationUnit throws instead of silently leaving the
				// association empty or unchanged.
				Manufacturer = ElrivioSession.GetObjectByKey<OrganizationUnit>(
					value.Value,
					false
				) ?? throw new InvalidOperationException($"The record of type 'OrganizationUnit' with the key '{value}' was not found!");
			}
		}

		#endregion // Property Manufacturer

		#region Property "Resources" ("resources")
		public const string ResourcesPropertyName = "Resources";

		#region "Generator comments"
		/// <summary>
		/// Gets the value of the Resources persistent collection.
		/// </summary>
		/// <remarks><para>The property is not defined as a matter of the documentation comment ('doc' option), which is added below this comment block.
		/// <example>public <see cref="DevExpress.Xpo.XPCollection`1[[Resource]]"/> Resources { get; }</example>
		/// </para></remarks>
		#endregion
		[DevExpress.Xpo.Association("Resources-ResourceModel")]
		public DevExpress.Xpo.XPCollection<Resource> Resources
		{
			get { return GetCollection<Resource>(ResourcesPropertyName); }
		}
		#endregion // Property Resources

		#endregion // Attribute names

	#region ctor and event handling (TEMPLATE SECTION)
    public ResourceModel(DevExpress.Xpo.Session session) :
        base(session)
    {
    }

    /// <summary>
    /// Runs only for newly created objects, not for ones loaded from storage, so the identity and
    /// owner are set once at creation.
    /// </summary>
    protected override void AfterConstructionInternal() 
    {
        base.AfterConstructionInternal();
        
        // Guid must be set before IdOriginal, because IdOriginal is derived from it.
        this.Guid      = base.ElrivioObjectMetadata.SessionIdentificator;
        this.IdOriginal  = this.Guid.ToString();
        IElrivioSecurityUser user  = ElrivioSession.GetAuditableCurrentUserFromSecurity();
        
		// With no auditable user the owner is set explicitly to null and an empty name, so the
		// owner id and owner name are always both filled or both empty.
		if(user != null)
		{
			this.ObjectOwnerId  = user.Id;
			this.ObjectOwnerName = user.Name;
		}
		else
		{
			this.ObjectOwnerId  = null;
			this.ObjectOwnerName = String.Empty;
		}
    }

    protected override void OnLoading() 
    {
    	base.OnLoading();
        
    }

    protected override void OnLoaded() 
    {
        base.OnLoaded();
        
    }

    protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, String propertyName, Object oldValue, Object newValue) 
    {
        base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
        
    }
				
    /// <summary>
    /// Called on every save of this object, after the base class save logic.
    /// </summary>
    protected override void OnSavingInternal() 
    {
        base.OnSavingInternal();

		// Restores IdOriginal from the Guid if it was cleared after construction or has never been
		// set.
		if(string.IsNullOrWhiteSpace(this.IdOriginal))
		{
			this.IdOriginal = this.Guid.ToString();
		}

		// The name is overwritten on every save; when no user is found the null-conditional passes
		// null to the setter.
		this.ObjectLastUpdateAuthorName = ElrivioSession.GetAuditableCurrentUserFromSecurity()?.Name;

		// One timestamp is read and used for both fields, so a first save gives identical insert
		// and update times.
		var changeTime = DateTimeProvider.Now;

		// Without this check, every save would overwrite the insert date with the update time.
		if(this.IsNewObject)
			this.SetPropertyValue(DateInsertPropertyName, ref this.dateInsert, changeTime);

		this.SetPropertyValue(DateUpdatePropertyName, ref this.dateUpdate, changeTime);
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
	#endregion

		/// <summary>
		/// Registers the storage layout and the audit and notification flags. Property names and
		/// sizes must match the attributes on the members above.
		/// </summary>
		public static void RegisterEntity(ModelBuilder modelBuilder)
		{
			// Stored in the parent table with deferred deletion and optimistic locking. The TypeId
			// must stay the same once data exists, because it identifies this type.
			EntityBuilder<ResourceModel> entityBuilder = modelBuilder.Entity<ResourceModel>()
					.MapInheritance(MapInheritanceType.ParentTable)
					.DeferredDeletion(true)
					.OptimisticLocking(true)
					.IsAuditable(true)
					.IsNotifiable(true)
					.TypeId(new Guid("d93cdf94-bfdc-4e54-8570-9781a8f4bbf3"));
			entityBuilder.Constructor(x => { return new ResourceModel(x.Session); });
			// Timestamps have only a getter here, matching the read-only properties; they are not
			// audited or notified, so a save does not report them as changes.
			entityBuilder.Property<DateTime>(DateInsertPropertyName)
					.MemberType(ElrivioMemberType.Persistent)
					.Getter(x => { return x.DateInsert; })
					.ValueConverter(typeof(GeneralDateTimeConverter))
					.NonCloneable(true)
					.IsAuditable(false)
					.IsNotifiable(false);
			entityBuilder.Property<DateTime>(DateUpdatePropertyName)
					.MemberType(ElrivioMemberType.Persistent)
					.Getter(x => { return x.DateUpdate; })
					.ValueConverter(typeof(GeneralDateTimeConverter))
					.NonCloneable(true)
					.IsAuditable(false)
					.IsNotifiable(false);
			entityBuilder.Property<string>(DescriptionPropertyName)
					.MemberType(ElrivioMemberType.Normal)
					.Getter(x => { return x.Description; })
					.Setter((obj, value) => { obj.Description = value; })
					.Size(DescriptionPropertySize)
					.IsAuditable(true)
					.IsNotifiable(true);
			entityBuilder.Property<Guid>(GuidPropertyName)
					.MemberType(ElrivioMemberType.Normal)
					.Getter(x => { return x.Guid; })
					.Setter((obj, value) => { obj.Guid = value; })
					.NonCloneable(true)
					.IsAuditable(true)
					.IsNotifiable(false);
			entityBuilder.Property<int>(IdPropertyName)
					.MemberType(ElrivioMemberType.Normal)
					.Getter(x => { return x.Id; })
					.Setter((obj, value) => { obj.Id = value; })
					.Key(true)
					.IsAuditable(false)
					.IsNotifiable(false);
			// The size is written as a literal; it has to be changed together with
			// IdOriginalPropertySize, and Name and the owner sizes below work the same way.
			entityBuilder.Property<string>(IdOriginalPropertyName)
					.MemberType(ElrivioMemberType.Normal)
					.Getter(x => { return x.IdOriginal; })
					.Setter((obj, value) => { obj.IdOriginal = value; })
					.Size(255)
					.NonCloneable(true)
					.IsAuditable(true)
					.IsNotifiable(false);
			entityBuilder.Property<string>(NamePropertyName)
					.MemberType(ElrivioMemberType.Normal)
					.Getter(x => { return x.Name; })
					.Setter((obj, value) => { obj.Name = value; })
					.Size(255)
					.NonCloneable(true)
					.IsAuditable(true)
					.IsNotifiable(true);
			entityBuilder.Property<string>(ObjectLastUpdateAuthorNamePropertyName)
					.MemberType(ElrivioMemberType.Normal)
					.Getter(x => { return x.ObjectLastUpdateAuthorName; })
					.Setter((obj, value) => { obj.ObjectLastUpdateAuthorName = value; })
					.Size(100)
					.NonCloneable(true)
					.IsAuditable(false)
					.IsNotifiable(false);
			entityBuilder.Property<int?>(ObjectOwnerIdPropertyName)
					.MemberType(ElrivioMemberType.Normal)
					.Getter(x => { return x.ObjectOwnerId; })
					.Setter((obj, value) => { obj.ObjectOwnerId = value; })
					.NonCloneable(true)
					.IsAuditable(false)
					.IsNotifiable(false);
			entityBuilder.Property<string>(ObjectOwnerNamePropertyName)
					.MemberType(ElrivioMemberType.Normal)
					.Getter(x => { return x.ObjectOwnerName; })
					.Setter((obj, value) => { obj.ObjectOwnerName = value; })
					.Size(100)
					.NonCloneable(true)
					.IsAuditable(false)
					.IsNotifiable(false);
			entityBuilder.Property<OrganizationUnit>(ManufacturerPropertyName)
					.MemberType(ElrivioMemberType.Normal)
					.Association("ResourceModels-Manufacturer", AssociationType.ManyToOne)
					.Getter(x => { return x.Manufacturer; })
					.Setter((obj, value) => { obj.Manufacturer = value; })
					.IsAuditable(true)
					.IsNotifiable(true);
			// The collection is registered with only a getter, since XPO owns the collection and
			// its contents change through the association.
			entityBuilder.Property<XPCollection<Resource>>(ResourcesPropertyName)
					.Association("Resources-ResourceModel", AssociationType.OneToMany)
					.Getter(x => { return x.Resources; });
		}
	}
}
