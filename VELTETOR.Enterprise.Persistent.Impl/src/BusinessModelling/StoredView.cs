/*
 * Defines a persisted saved-view record that keeps its view and data-set content as one JSON
 * string in Data, plus owner, visibility and tag data. Imported or edited content arrives as a
 * StoredViewData through UpdateProperties, directly or via UpdateByJsonObject; that method sets
 * flags and shared-visibility links, merges the content into the JSON and derives Type and
 * DataSetCanBeAppliedAsFilter from it. ToStoredDataObject and ToJsonObject go the other way,
 * rebuilding a StoredViewData from the fields and from Data. Saving fills IdOriginal when it is
 * blank and sets the insert and update timestamps. RegisterEntity repeats the member metadata for
 * the model builder.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Text.Json;
using System.Text.Json.Nodes;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Utils;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.BusinessModelling.Tags;
using VELTETOR.Enterprise.Persistent.Impl.UI.Serializers;
using VELTETOR.Enterprise.Persistent.Impl.UI.StoredObjectsInMemory;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.BusinessModelling.Attributes;
using VELTETOR.Enterprise.Xpo.BusinessModelling.UI;
using VELTETOR.Enterprise.Xpo.Data.Filtering;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Utils;


namespace VELTETOR.Enterprise.BusinessModelling;

/// <summary>
/// The first rule names its target items but has no criteria, so it applies in every context. The
/// rules with criteria apply only when IsCurrentUserAdministrative() is false, and the priority 0
/// rule for the save dialog is kept apart from the priority 1 DetailView/ListView rule by Context.
/// SharedVisibility is shown only when the stored VisibilityMode value is not 2.
/// </summary>
[AppearanceRule("StoredView - disable edit", Enabled = DefaultBoolean.True, TargetItems = "*, VisibilityLinks, VisibilityMode, Type, TargetType, Data, IdOriginal, Name, TagCollection, IsSystemObject, IsExcludedFromInheritedTypes, Description, OrderIndex")]
[AppearanceRule("StoredView - disable edit for non administrative users", Criteria = "IsCurrentUserAdministrative() = False", Context = "DetailView, ListView", Enabled = DefaultBoolean.True, Priority = 1, TargetItems = "Data, TargetType")]
[AppearanceRule("StoredView - enable Type in save dialog", Criteria = "IsCurrentUserAdministrative() = False", Context = "Any; StoredView_DetailView_Dialog", Enabled = DefaultBoolean.True, Priority = 0, TargetItems = "Type")]
[AppearanceRule("StoredView_SharedTab_Visibility", AppearanceItemType.LayoutItem, Visibility = ViewItemVisibility.Show, Criteria = $"{VisibilityModePropertyName} != 2", TargetItems = "SharedVisibility")]
[JsonImportAddtionalUniqePropertiesAttribute(nameof(TargetType))]
[ModelDefault("IsVisibleInDashboards", "True")]
[DeferredDeletion(true)]
public sealed class StoredView : ElrivioBaseObject, IAuditingSupported, IGuidIdentifiedObject, IDateInsertUpdate, IFavoriteObject, IIdOriginalSupported, IIntIdentifiedObject, INamedObject, ISystemObject,
  ITaggingSupported, IUserJsonSerializable, IVisibilitySupported, IObjectUserOwner, IObjectOwner
{
  #region Fields
  /// <summary>
  /// Content JSON for the view and data set; it is rewritten as a whole at the end of
  /// UpdateProperties and read back through GetDataJsonObject.
  /// </summary>
  public const string DataPropertyName = $"{nameof( Data )}";
  /// <summary>
  /// In XPO a size of -1 means an unlimited text column, because the JSON can be of any length.
  /// </summary>
  public const int DataPropertySize = -1;
  string data = string.Empty;
  [SizeAttribute( DataPropertySize )]
  public string Data
  {
    get => data;
    set => SetPropertyValue( nameof( Data ), ref data, value.TrimToEmptyString() );
  }
  /// <summary>
  /// The data set held in Data; validation reports the data set's errors under this name.
  /// </summary>
  [Browsable( false ), NonPersistent]
  public VELTETOR.Enterprise.Persistent.Impl.UI.StoredObjectsInMemory.StoredDataSetData? DataSet => ToStoredDataObject().DataSet;
  /// <summary>
  /// Derived in UpdateProperties from the data-set filter and not editable in the UI; true only
  /// when there is a filter that has no free join and no reference to an XPO object.
  /// </summary>
  bool dataSetCanBeAppliedAsFilter;
  public const string DataSetCanBeAppliedAsFilterPropertyName = $"{nameof( DataSetCanBeAppliedAsFilter )}";
  [Browsable( false ),
  DevExpress.Persistent.Base.ImmediatePostData,
  ModelDefault( "AllowEdit", "False" )]
  public bool DataSetCanBeAppliedAsFilter
  {
    get => dataSetCanBeAppliedAsFilter;
    set => SetPropertyValue( nameof( DataSetCanBeAppliedAsFilter ), ref dataSetCanBeAppliedAsFilter, value );
  }
  /// <summary>
  /// The private field carries the column mapping, and the public DateInsert is a read-only alias
  /// of it. The value is written only in OnSavingInternal.
  /// </summary>
  [Persistent( "DateInsert" ),
  ValueConverter( typeof( GeneralDateTimeConverter ) )]
  private DateTime dateInsert;
  public const string DateInsertPropertyName = $"{nameof( DateInsert )}";
  [PersistentAlias( "dateInsert" ),
  ElrivioVisibleInDetailView( false ),
  ElrivioVisibleInListView( false ),
  ElrivioVisibleInLookupListView( false ),
  ModelDefault( "DisplayFormat", "G" ),
  ModelDefault( "EditMask", "G" ),
  NonCloneable,
  ReadOnlyPersistentProperty]
  public DateTime DateInsert { get => dateInsert; }
  /// <summary>
  /// Like dateInsert, except that it is overwritten on every save and not only the first.
  /// </summary>
  [Persistent( "DateUpdate" ),
  ValueConverter( typeof( GeneralDateTimeConverter ) )]
  private DateTime dateUpdate;
  public const string DateUpdatePropertyName = $"{nameof( DateUpdate )}";
  [PersistentAlias( "dateUpdate" ),
  ElrivioVisibleInDetailView( false ),
  ElrivioVisibleInListView( false ),
  ElrivioVisibleInLookupListView( false ),
  IgnoreSystemObjectValidation,
  ModelDefault( "DisplayFormat", "G" ),
  ModelDefault( "EditMask", "G" ),
  NonCloneable,
  ReadOnlyPersistentProperty,
  LockingDisabled]
  public DateTime DateUpdate { get => dateUpdate; }
  string description = string.Empty;
  public const string DescriptionPropertyName = $"{nameof( Description )}";
  public const int DescriptionPropertySize = 2000;
  [SizeAttribute( DescriptionPropertySize )]
  public string Description
  {
    get => description;
    set => SetPropertyValue( nameof( Description ), ref description, value.TrimToEmptyString() );
  }
  Guid guid;
  public const string GuidPropertyName = $"{nameof( Guid )}";
  /// <summary>
  /// The unique index includes GCRecord, so a deferred-deleted row, whose GCRecord is set, does not
  /// block a live row that has the same Guid.
  /// </summary>
  [Indexed( "GCRecord", Unique = true ),
  ElrivioVisibleInDetailView( false ),
  ElrivioVisibleInListView( false ),
  ElrivioVisibleInLookupListView( false ),
  NonCloneable]
  public Guid Guid
  {
    get => guid;
    set => SetPropertyValue( nameof( Guid ), ref guid, value );
  }
  int id;
  public const string IdPropertyName = $"{nameof( Id )}";
  /// <summary>
  /// The key is generated by the store. The setter writes the field directly and so raises no
  /// change notification.
  /// </summary>
  [Key( true ),
  ElrivioVisibleInDetailView( false ),
  ElrivioVisibleInListView( false ),
  ElrivioVisibleInLookupListView( false ),
  ModelDefault( "DisplayFormat", "#,0.##" ),
  ModelDefault( "EditMask", "" )]
  public int Id
  {
    get => id;
    // Used by XPO loading and by the Setter registered in RegisterEntity.
    set => id = value;
  }
  string idOriginal = string.Empty;
  public const string IdOriginalPropertyName = $"{nameof( IdOriginal )}";
  public const int IdOriginalPropertySize = 255;
  /// <summary>
  /// Not editable in the UI. It is filled from Guid on construction and again on save when blank,
  /// and UpdateProperties overwrites it only for system objects.
  /// </summary>
  [ElrivioVisibleInDetailView( false ),
  ElrivioVisibleInListView( false ),
  ElrivioVisibleInLookupListView( false ),
  SizeAttribute( IdOriginalPropertySize ),
  ModelDefault( "AllowEdit", "False" ),
  Indexed( "GCRecord", Unique = true ),
  LocalizableData( false ),
  NonCloneable]
  public string IdOriginal
  {
    get => idOriginal;
    set => SetPropertyValue( nameof( IdOriginal ), ref idOriginal, value.TrimToEmptyString() );
  }
  bool isExcludedFromInheritedTypes;
  public const string IsExcludedFromInheritedTypesPropertyName = $"{nameof( IsExcludedFromInheritedTypes )}";
  [ImmediatePostData,
  NonCloneable]
  public bool IsExcludedFromInheritedTypes
  {
    get => isExcludedFromInheritedTypes;
    set => SetPropertyValue( nameof( IsExcludedFromInheritedTypes ), ref isExcludedFromInheritedTypes, value );
  }
  bool isSystemObject;
  public const string IsSystemObjectPropertyName = $"{nameof( IsSystemObject )}";
  [ImmediatePostData,
  NonCloneable]
  public bool IsSystemObject
  {
    get => isSystemObject;
    set => SetPropertyValue( nameof( IsSystemObject ), ref isSystemObject, value );
  }
  string name = string.Empty;
  public const string NamePropertyName = $"{nameof( Name )}";
  public const int NamePropertySize = 255;
  /// <summary>
  /// Checked in the Save context, and with SkipNullOrEmptyValues false an empty name fails it.
  /// </summary>
  [RuleRequiredField( "VR_StoredView_Name_RequiredField", "Save", ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField", CustomMessageTemplate = "" ),
  SizeAttribute( NamePropertySize ),
  NonCloneable]
  public string Name
  {
    get => name;
    set => SetPropertyValue( nameof( Name ), ref name, value.TrimToEmptyString() );
  }
  int orderIndex;
  public const string OrderIndexPropertyName = $"{nameof( OrderIndex )}";
  [ModelDefault( "DisplayFormat", "#,0.##" ),
  ModelDefault( "EditMask", "" )]
  public int OrderIndex
  {
    get => orderIndex;
    set => SetPropertyValue( nameof( OrderIndex ), ref orderIndex, value );
  }
  BusinessModelType targetType;
  public const string TargetTypePropertyName = $"{nameof( TargetType )}";
  [RuleRequiredField( "VR_StoredView_TargetType_RequiredField", "Save", ResultType = ValidationResultType.Error, InvertResult = false, SkipNullOrEmptyValues = false, Name = "RequiredField", CustomMessageTemplate = "" ),
  ValueConverter( typeof( BusinessModelTypeValueConverter ) )]
  public BusinessModelType TargetType
  {
    get => targetType;
    set => SetPropertyValue<BusinessModelType>( nameof( TargetType ), ref targetType, value );
  }
  [Browsable( false )]
  public List<StoredViewType> StoredViewTypeDataSource { get; } = [];
  StoredViewType type;
  public const string TypePropertyName = $"{nameof( Type )}";
  [EnumPropertyEditorOptions( DataSourceMethod = nameof( GetStoredViewTypes ) ),
  ImmediatePostData]
  public StoredViewType Type
  {
    get => type;
    set => SetPropertyValue<StoredViewType>( nameof( Type ), ref type, value );
  }
  ElrivioVisibilityMode visibilityMode;
  public const string VisibilityModePropertyName = $"{nameof( VisibilityMode )}";
  [ImmediatePostData,
  IgnoreSystemObjectValidation]
  public ElrivioVisibilityMode VisibilityMode
  {
    get => visibilityMode;
    set => SetPropertyValue<ElrivioVisibilityMode>( nameof( VisibilityMode ), ref visibilityMode, value );
  }
  /// <summary>
  /// Applies imported or edited data to this record. The steps run in this order: system flag,
  /// IdOriginal, plain fields, shared-visibility links, then the content JSON, with Type and the
  /// filter flag derived from that content.
  /// </summary>
  public void UpdateProperties( [DisallowNull] StoredViewData data )
  {
    // May be null, in which case the system flag is left as it is and ObjectOwner is cleared
    // further down.
    PermissionPolicyUser? currentUser = ElrivioSecuritySystemImpl.GetCurrentUserFromDatabase( ElrivioSession!, false );
    // Only non system objects can be converted to system objects
    if ( IsSystemObject is false && currentUser != null )
      IsSystemObject = data.IsSystemObject && currentUser.AccountType == SecurityAccountType.SystemUser;
    if ( IsNewObject )
      VisibilityMode = ElrivioVisibilityMode.Public;
    // Runs after the system-flag step, so a record that has just become a system object can take
    // the imported IdOriginal. Blank values keep the current one.
    if ( IsSystemObject && !string.IsNullOrWhiteSpace( data.IdOriginal ) )
      IdOriginal = data.IdOriginal;
    Description = data.Description;
    ObjectOwner = currentUser;
    Name = data.Name;
    TargetType = data.TargetType;
    IsExcludedFromInheritedTypes = data.IsExcludedFromInheritedTypes;
    // Assigned after the IsNewObject default above, so a new object ends up with the mode carried
    // by data.
    VisibilityMode = data.VisibilityMode;
    //Visibilty by users
    if ( VisibilityMode == ElrivioVisibilityMode.Shared )
    {
      if ( !string.IsNullOrWhiteSpace( data.SharedVisibilityUsers ) )
      {
        // Names are joined with "|_|", the same separator ToStoredDataObject writes. For example
        // "u1|_|u2" becomes ["u1", "u2"], and empty segments from doubled separators are dropped.
        var userNames = data.SharedVisibilityUsers.Split( "|_|", StringSplitOptions.RemoveEmptyEntries );
        if ( userNames.Length > 0 )
        {
          foreach ( PermissionPolicyUser user in ElrivioSession!.FindObjectsInTransaction<PermissionPolicyUser>( x => userNames.Contains( x.UserName ),
            data.SharedVisibilityUsers ) )
          {
            // AddVisibility reuses a live link for the same user. This loop only adds links; links
            // to users that are not listed stay in place.
            AddVisibility( user );
          }
        }
      }
      if ( !string.IsNullOrWhiteSpace( data.SharedVisibilityRoles ) )
      {
        var roleCodes = data.SharedVisibilityRoles.Split( "|_|", StringSplitOptions.RemoveEmptyEntries );
        if ( roleCodes.Length > 0 )
        {
          // Roles are matched by Code, the same value ToStoredDataObject writes; existing links
          // are reused by AddVisibility and links to unlisted roles are kept.
          foreach ( PermissionPolicyRole role in ElrivioSession!.FindObjectsInTransaction<PermissionPolicyRole>( x => roleCodes.Contains( x.Code ), data.SharedVisibilityRoles ) )
          {
            AddVisibility( role );
          }
        }
      }
    }
    // Handle Content properties
    JsonObject jsonObject = GetDataJsonObject();
    // The serializer writes into the JSON parsed from the current Data rather than into a new
    // empty object.
    StoredObjectSerializer.FillJsonFromData( data, jsonObject );
    bool hasView = data.Header != null || data.ListView != null;
    bool hasDataSet = !string.IsNullOrWhiteSpace( data.DataSet?.Filter );
    // Trace: Header set and Filter blank gives View; ListView set and Filter non-blank gives
    // ViewAndDataSet; neither view part nor filter still gives DataSet.
    Type = hasView && hasDataSet ? StoredViewType.ViewAndDataSet : hasView ? StoredViewType.View : StoredViewType.DataSet;
    // The && chain stops at hasDataSet, so ParseCriteria and both visitor checks run only when the
    // filter is non-blank; that guarantee is also why data.DataSet is dereferenced without a null
    // check.
    DataSetCanBeAppliedAsFilter = hasDataSet && !ElrivioCriteriaVisitor.HasFreeJoin( ElrivioSession.ParseCriteria( data.DataSet.Filter ) ) && !ElrivioCriteriaVisitor.HasReferenceToXpoObject( data.DataSet.Filter );
    // Written last, once every content change has been merged into jsonObject.
    Data = jsonObject.ToJsonString( StoredObjectSerializer.Options );
  }
  /// <summary>
  /// This method should only be used for exporting purpose
  /// </summary>
  public StoredViewData ToStoredDataObject( bool includeContentProperties = true )
  {
    // Copies the plain fields. OrderIndex is exported here, although UpdateProperties does not
    // read it back.
    StoredViewData result = new()
    {
      Name = Name,
      IdOriginal = IdOriginal,
      IsSystemObject = IsSystemObject,
      // Handle header
      Description = Description,
      // Handle common options
      TargetType = TargetType,
      IsExcludedFromInheritedTypes = IsExcludedFromInheritedTypes,
      VisibilityMode = VisibilityMode,
      OrderIndex = OrderIndex
    };
    // Handle shared visibility
    if ( result.VisibilityMode == ElrivioVisibilityMode.Shared )
    {
      // Links whose User or Role is null are skipped. The "|_|" joins match the split in
      // UpdateProperties, so users "u1" and "u2" export as "u1|_|u2".
      result.SharedVisibilityUsers = string.Join( "|_|", VisibilityLinks.Where( x => x.VisibilityLinkType == VisibilityLinkType.User && x.User != null ).Select( x => x.User.UserName ) );
      result.SharedVisibilityRoles = string.Join( "|_|", VisibilityLinks.Where( x => x.VisibilityLinkType == VisibilityLinkType.Role && x.Role != null ).Select( x => x.Role.Code ) );
    }
    // Passing false skips parsing Data, which leaves the content properties unset and avoids the
    // JSON work.
    if ( includeContentProperties )
    {
      JsonObject jsonObject = GetDataJsonObject();
      StoredObjectSerializer.FillStoredViewDataFromJson( result, jsonObject );
    }
    return result;
  }
  /// <summary>
  /// Returns the parsed content of Data, or an empty object when Data is blank or its root is not a
  /// JSON object, such as an array. Malformed JSON is not caught here, so the exception from
  /// JsonNode.Parse reaches the caller.
  /// </summary>
  JsonObject GetDataJsonObject()
  {
    if ( string.IsNullOrWhiteSpace( Data ) )
      return new JsonObject();
    return ( JsonNode.Parse( StoredObjectSerializer.NormalizeJsonString( Data ) ) as JsonObject ) ?? new JsonObject();
  }
  public void UpdateByJsonObject( JsonObject jsonObject )
  {
    // The JSON is first turned into StoredViewData using the unit of work's factory, so an import
    // goes through the same rules in UpdateProperties as any other edit.
    StoredViewData data = StoredObjectSerializer.ToStoredView( ( ( IElrivioSession )ElrivioUnitOfWork ).UnitOfWorkFactory, jsonObject );
    UpdateProperties( data );
  }
  public JsonObject ToJsonObject()
  {
    // Includes the content properties, because ToStoredDataObject is called with its default
    // argument.
    return StoredObjectSerializer.ToJsonObject( ToStoredDataObject() );
  }
  /// <summary>
  /// Data source for the Type editor. It makes sure the current value is always among the choices;
  /// for example, Type View then DataSet yields [View, DataSet].
  /// </summary>
  public IEnumerable<StoredViewType> GetStoredViewTypes()
  {
    if ( StoredViewTypeDataSource.Contains( Type ) is false )
      StoredViewTypeDataSource.Add( Type );
    return StoredViewTypeDataSource;
  }
  #endregion Fields
  #region Constructors / Configuration / Default Values / Initialization
  public StoredView( Session session )
     : base( session )
  { }
  /// <summary>
  /// Runs when a new object is created in code and not when one is loaded. It gives the object its
  /// Guid, sets IdOriginal to that Guid's text, and makes the auditable current user the owner.
  /// </summary>
  protected override void AfterConstructionInternal()
  {
    base.AfterConstructionInternal();
    Guid = ElrivioObjectMetadata.SessionIdentificator;
    IdOriginal = Guid.ToString();
    IsSystemObject = false;
    ObjectOwner = ElrivioSecuritySystemImpl.GetAuditableCurrentUserFromDatabase<PermissionPolicyUser>( ElrivioSession! );
  }
  [Browsable( false ),
  DevExpress.Persistent.Base.NonCloneable,
  DevExpress.Xpo.PersistentAlias( $"{nameof( ObjectOwner )}.{nameof( ObjectOwner.Id )}" ),
  RefId]
  public int? ObjectOwnerRefId
  {
    get => ObjectOwner?.Id;
    // Does nothing while the object is loading. Null clears the owner; any other value must match
    // an existing user key, or an InvalidOperationException naming the key is thrown.
    set
    {
      if ( IsLoading )
        return;
      if ( value == null )
      {
        ObjectOwner = null;
        return;
      }
      ObjectOwner = ElrivioSession!.GetObjectByKey<PermissionPolicyUser>( value.Value )
          ?? throw new InvalidOperationException( $"The record of type '{nameof( PermissionPolicyUser )}' with the key '{value}' was not found!" );
    }
  }
  [DevExpress.Xpo.PersistentAlias( ObjectOwnerIdAliasExpression ),
  ElrivioVisibleInDetailView( false ),
  ElrivioVisibleInListView( false ),
  ElrivioVisibleInLookupListView( false ),
  ModelDefault( "AllowEdit", "False" ),
  ModelDefault( "DisplayFormat", "#,0.##" ),
  ModelDefault( "EditMask", "" ),
  ]
  public int? ObjectOwnerId => ( int? )Evaluate( ObjectOwnerIdAliasExpression );
  public const string ObjectOwnerIdPropertyName = $"{nameof( ObjectOwnerId )}";
  public const string ObjectOwnerIdAliasExpression = $"{nameof( ObjectOwner )}.{nameof( ObjectOwner.Id )}";
  public const string ObjectOwnerIdAliasExpressionInMemory = $"{nameof( ObjectOwner )}.{nameof( ObjectOwner.Id )}";
  [DevExpress.Xpo.PersistentAlias( ObjectOwnerNameAliasExpression ),
  ElrivioVisibleInDetailView( false ),
  ElrivioVisibleInListView( false ),
  ElrivioVisibleInLookupListView( false ),
  ModelDefault( "AllowEdit", "False" ),
  SizeAttribute( ObjectOwnerNamePropertySize ),
  ]
  public string? ObjectOwnerName =>
      ( string? )Evaluate( ObjectOwnerNameAliasExpression );
  public const string ObjectOwnerNamePropertyName = $"{nameof( ObjectOwnerName )}";
  public const string ObjectOwnerNameAliasExpression = $"{nameof( ObjectOwner )}.{nameof( ObjectOwner.Name )}";
  public const string ObjectOwnerNameAliasExpressionInMemory = $"{nameof( ObjectOwner )}.{nameof( ObjectOwner.Name )}";
  public const int ObjectOwnerNamePropertySize = 100;

  [DevExpress.Xpo.PersistentAlias( TargetTypeFullNameAliasExpression ),
    Browsable( false )
  ]
  public string? TargetTypeFullName =>
      TargetType?.GetFullName();
  public const string TargetTypeFullNamePropertyName = $"{nameof( TargetTypeFullName )}";
  public const string TargetTypeFullNameAliasExpression = "[<TypeObject>][Id = [^.TargetType]].Single([FullName])";
  public const string TargetTypeFullNameAliasExpressionInMemory = "[<TypeObject>][Id = [^.TargetType]].Single([FullName])";
  XPCollection<PermissionPolicyUser>? favoriteForUsers;
  public const string FavoriteForUsersPropertyName = $"{nameof( FavoriteForUsers )}";
  public const string FavoriteForUsersCollectionCriteriaTemplate = "[<UserToFavoriteObjectLink>][UserId = ^.Id AND ObjectGuid = {Guid} AND ObjectType = {ClassType}]";
  [XPServerCollectionSourceCriteria( FavoriteForUsersCollectionCriteriaTemplate ),
  ModelDefault( "DataAccessMode", "Server" )]
  public XPCollection<PermissionPolicyUser> FavoriteForUsers
  {
    // Created on first access and cached afterwards. Its criteria are composed from the template
    // using this object's Guid and type at that moment, which selects users through the
    // favorite-link table.
    get
    {
      if ( favoriteForUsers == null )
      {
        favoriteForUsers = new XPCollection<PermissionPolicyUser>( Session );
        favoriteForUsers.CriteriaString = XPServerCollectionSourceCriteriaAttribute.ComposeCriteria( FavoriteForUsersCollectionCriteriaTemplate, this );
      }
      return favoriteForUsers;
    }
  }
  PermissionPolicyUser? objectOwner;
  public const string ObjectOwnerPropertyName = $"{nameof( ObjectOwner )}";
  /// <summary>
  /// One end of the association between users and the stored views they own; UpdateProperties and
  /// AfterConstructionInternal set it to the current user.
  /// </summary>
  [Association( "OwnedStoredViews-ObjectOwner" ),
    ImmediatePostData,
    ModelDefault( "AllowEdit", "False" ),
    NonCloneable]
  public PermissionPolicyUser? ObjectOwner
  {
    get => objectOwner;
    set => SetPropertyValue
     ( nameof( ObjectOwner ), ref objectOwner, value );
  }
  public const string VisibilityLinksPropertyName = $"{nameof( VisibilityLinks )}";
  /// <summary>
  /// Aggregated, so the links belong to this view and are deleted with it; IVisibilitySupported
  /// exposes the same collection.
  /// </summary>
  [Aggregated,
  Association( "StoredView-VisibilityLinks" ),
  IgnoreSystemObjectValidation]
  public XPCollection<StoredViewToVisibilityLink> VisibilityLinks
  {
    get => GetCollection<StoredViewToVisibilityLink>( nameof( VisibilityLinks ) );
  }
  #endregion  Constructors / Configuration / Default Values / Initialization
  #region Event Handlers
  protected override void OnLoading()
  {
    base.OnLoading();
  }
  protected override void OnLoaded()
  {
    base.OnLoaded();
  }
  protected override void OnChangedInternal( ElrivioMemberInfo memberInfo, string propertyName, object? oldValue, object? newValue )
  {
    base.OnChangedInternal( memberInfo, propertyName, oldValue, newValue );
  }
  /// <summary>
  /// Runs before each save. It backfills IdOriginal from Guid when blank, then stamps the dates;
  /// both take the same now value, so a new object's insert and update times are equal. Tag
  /// handling is registered last.
  /// </summary>
  protected override void OnSavingInternal()
  {
    base.OnSavingInternal();
    if ( string.IsNullOrWhiteSpace( IdOriginal ) )
      IdOriginal = Guid.ToString();
    DateTime now = DateTimeProvider.Now;
    // The timestamp fields are set with SetPropertyValue on their backing fields because the
    // public properties have no setters.
    if ( IsNewObject ) SetPropertyValue( nameof( DateInsert ), ref dateInsert, now );
    SetPropertyValue( nameof( DateUpdate ), ref dateUpdate, now );
    this.RegisterTagHandling();
  }
  protected override void OnSavedInternal()
  {
    base.OnSavedInternal();
    // Called only after base.OnSavedInternal has finished.
    this.HandleOnSavedEvent();
  }
  protected override void OnDeletingInternal()
  {
    base.OnDeletingInternal();
  }
  protected override void OnDeletedInternal()
  {
    base.OnDeletedInternal();
  }
  #endregion Event Handlers
  #region Methods
  #region Public
  public override void InitializePersistentPropertyCalculations( CalculatedProperty property )
  {
    base.InitializePersistentPropertyCalculations( property );
  }
  protected override void CheckModel()
  {
    base.CheckModel();
  }
  #endregion Public
  #endregion Methods
  #region ITagging implementation
  TagCollection? tagCollection;

  /// <summary>
  /// Built once per instance around the current Tags text. Its callback writes changes back through
  /// the Tags setter, so the persisted string stays the stored form.
  /// </summary>
  [PersistentAlias( nameof( Tags ) ), ModelDefault( "IsVisibleInDashboards", "False" ),
    PersistentAliasEvaluationVary]
  public TagCollection TagCollection =>
      tagCollection ??= new TagCollection( Tags, ( value ) => Tags = value );

  const string TagsPropertyName = $"{nameof( Tags )}";
  string tags = string.Empty;
  [Size( 2000 ),
    ElrivioVisibleInDetailView( false ),
    ElrivioVisibleInListView( false ),
    ElrivioVisibleInLookupListView( false ),
    VisibleInDashboards( false ),
    VisibleInReports( false )
  ]
  public string Tags
  {
    get => tags;
    set => SetPropertyValue( TagsPropertyName, ref tags, value );
  }
  #endregion
  /// <summary>
  /// The explicit interface members map the interfaces onto this class's collection and tag
  /// wrapper.
  /// </summary>
  IEnumerable<VisibilityLink> IVisibilitySupported.VisibilityLinks => VisibilityLinks;
  TagCollection ITaggingSupported.Tags => TagCollection;
  #region Visibility
  /// <summary>
  /// Returns the existing live link for this user if there is one, so repeated calls create no
  /// duplicates; otherwise it creates a link stamped with this view's Guid and business type. Null
  /// throws.
  /// </summary>
  public VisibilityLink AddVisibility( PermissionPolicyUser user )
  {
    ElrivioArgumentException.ThrowIfNull( user, nameof( user ) );
    var result = VisibilityLinks.FirstOrDefault( x => x.VisibilityLinkType == VisibilityLinkType.User && x.User == user );
    if ( result.IsNullOrDeleted() )
    {
      result = new StoredViewToVisibilityLink( Session );
      result.SetVisibilityLinkType( VisibilityLinkType.User );
      result.User = user;
      // Setting StoredView places the new link in this view's VisibilityLinks through the
      // association.
      result.StoredView = this;
      result.SourceObjectGuid = Guid;
      result.SourceObjectType = this.ToBusinessModelType();
    }
    return result;
  }
  public VisibilityLink AddVisibility( PermissionPolicyRole role )
  {
    ElrivioArgumentException.ThrowIfNull( role, nameof( role ) );
    // Works like the user overload, matching on role links.
    var result = VisibilityLinks.FirstOrDefault( x => x.VisibilityLinkType == VisibilityLinkType.Role && x.Role == role );
    if ( result.IsNullOrDeleted() )
    {
      result = new StoredViewToVisibilityLink( Session );
      result.SetVisibilityLinkType( VisibilityLinkType.Role );
      result.Role = role;
      result.StoredView = this;
      result.SourceObjectGuid = Guid;
      result.SourceObjectType = this.ToBusinessModelType();
    }
    return result;
  }
  public void RemoveVisibility( PermissionPolicyUser user )
  {
    //Remove deleted user links, also!
    foreach ( StoredViewToVisibilityLink visibilityLink in VisibilityLinks.Where( x => x.VisibilityLinkType == VisibilityLinkType.User &&
      ( x.User == user || x.User.IsNullOrDeleted() ) ).ToArray() )
    {
      visibilityLink.Delete();
    }
  }
  public void RemoveVisibility( PermissionPolicyRole role )
  {
    // Same snapshot-then-delete pattern as the user overload, matching role links to this role or
    // to a null or deleted role.
    foreach ( StoredViewToVisibilityLink visibilityLink in VisibilityLinks.Where( x => x.VisibilityLinkType == VisibilityLinkType.Role &&
    (x.Role == role || x.Role.IsNullOrDeleted()) ).ToArray() )
    {
      visibilityLink.Delete();
    }
  }
  #endregion Visibility
  #region Entity Definition / Model Building
  /// <summary>
  /// Registers the same mapping the attributes describe: own table, deferred deletion and
  /// optimistic locking, with one entry per member. TypeId fixes the type's identity to a constant
  /// Guid.
  /// </summary>
  public static void RegisterEntity( ModelBuilder modelBuilder )
  {
   var entity = modelBuilder.Entity<StoredView>()
      .MapInheritance( MapInheritanceType.OwnTable )
      .DeferredDeletion( true )
      .OptimisticLocking( true )
      .IsAuditable( true )
      .IsNotifiable( false )
      .TypeId( new Guid("9e3e91b8-60d9-420a-ae24-2b40f373b972") );
   entity.Constructor( x => new StoredView(x.Session) );
   entity.ModelSource( XpoModelSource.Attributes );
   entity.Property<string>( DataPropertyName ).MemberType(ElrivioMemberType.Persistent).Getter( x => x.Data ).Setter((obj, value) => obj.Data = value).Size(DataPropertySize).IsAuditable( true ).IsNotifiable( false );
   entity.Property<bool>( DataSetCanBeAppliedAsFilterPropertyName ).MemberType(ElrivioMemberType.Persistent).Getter( x => x.DataSetCanBeAppliedAsFilter ).Setter((obj, value) => obj.DataSetCanBeAppliedAsFilter = value).IsAuditable( true ).IsNotifiable( false );
   // Both date entries are registered with a getter only and are not audited, since
   // OnSavingInternal writes them on the backing fields.
   entity.Property<DateTime>( DateInsertPropertyName ).MemberType(ElrivioMemberType.PersistentAliasNonCached).Getter( x => x.DateInsert ).ValueConverter( typeof(GeneralDateTimeConverter) ).NonCloneable(true).IsAuditable( false ).IsNotifiable( false );
   entity.Property<DateTime>( DateUpdatePropertyName ).MemberType(ElrivioMemberType.PersistentAliasNonCached).Getter( x => x.DateUpdate ).ValueConverter( typeof(GeneralDateTimeConverter) ).NonCloneable(true).IsAuditable( false ).IsNotifiable( false );
   entity.Property<string>( DescriptionPropertyName ).MemberType(ElrivioMemberType.Persistent).Getter( x => x.Description ).Setter((obj, value) => obj.Description = value).Size( DescriptionPropertySize ).IsAuditable( true ).IsNotifiable( false );
   entity.Property<Guid>( GuidPropertyName ).MemberType(ElrivioMemberType.Persistent).Getter( x => x.Guid ).Setter((obj, value) => obj.Guid = value).NonCloneable(true).IsAuditable( true ).IsNotifiable( false );
   entity.Property<int>( IdPropertyName ).MemberType(ElrivioMemberType.Persistent).Getter( x => x.Id ).Setter((obj, value) => obj.Id = value).Key(true).IsAuditable( false ).IsNotifiable( false );
   entity.Property<string>( IdOriginalPropertyName ).MemberType(ElrivioMemberType.Persistent).Getter( x => x.IdOriginal ).Setter((obj, value) => obj.IdOriginal = value).Size( IdOriginalPropertySize ).NonCloneable(true).IsAuditable( true ).IsNotifiable( false );
   entity.Property<bool>( IsExcludedFromInheritedTypesPropertyName ).MemberType(ElrivioMemberType.Persistent).Getter( x => x.IsExcludedFromInheritedTypes ).Setter((obj, value) => obj.IsExcludedFromInheritedTypes = value).NonCloneable(true).IsAuditable( true ).IsNotifiable( false );
   entity.Property<bool>( IsSystemObjectPropertyName ).MemberType(ElrivioMemberType.Persistent).Getter( x => x.IsSystemObject ).Setter((obj, value) => obj.IsSystemObject = value).NonCloneable(true).IsAuditable( true ).IsNotifiable( false );
   entity.Property<string>( NamePropertyName ).MemberType(ElrivioMemberType.Persistent).Getter( x => x.Name ).Setter((obj, value) => obj.Name = value).Size( NamePropertySize ).NonCloneable(true).IsAuditable( true ).IsNotifiable( false );
   // The alias entries take their expressions as literal strings, which have to stay equal to the
   // matching AliasExpression constants above.
   entity.Property<int?>( ObjectOwnerIdPropertyName ).MemberType(ElrivioMemberType.PersistentAlias).Getter( x => x.ObjectOwnerId ).PersistentAlias("ObjectOwner.Id", "ObjectOwner.Id").NonCloneable(true).IsAuditable( false ).IsNotifiable( false );
   entity.Property<string?>( ObjectOwnerNamePropertyName ).MemberType(ElrivioMemberType.PersistentAlias).Getter( x => x.ObjectOwnerName ).Size( ObjectOwnerNamePropertySize ).PersistentAlias("ObjectOwner.Name", "ObjectOwner.Name").NonCloneable(true).IsAuditable( false ).IsNotifiable( false );
   entity.Property<int>( OrderIndexPropertyName ).MemberType(ElrivioMemberType.Persistent).Getter( x => x.OrderIndex ).Setter((obj, value) => obj.OrderIndex = value).IsAuditable( true ).IsNotifiable( false );
   entity.Property<BusinessModelType>( TargetTypePropertyName ).MemberType(ElrivioMemberType.Persistent).Getter( x => x.TargetType ).Setter((obj, value) => obj.TargetType = value).ValueConverter( typeof(BusinessModelTypeValueConverter) ).IsAuditable( true ).IsNotifiable( false );
   entity.Property<string?>( TargetTypeFullNamePropertyName ).MemberType(ElrivioMemberType.PersistentAlias).Getter( x => x.TargetTypeFullName ).PersistentAlias("[<TypeObject>][Id = [^.TargetType]].Single([FullName])", "[<TypeObject>][Id = [^.TargetType]].Single([FullName])").IsAuditable( false ).IsNotifiable( false );
   entity.Property<XPCollection<PermissionPolicyUser>>( FavoriteForUsersPropertyName ).Getter(x => x.FavoriteForUsers);
   entity.Property<PermissionPolicyUser?>( ObjectOwnerPropertyName ).MemberType(ElrivioMemberType.Persistent).Association("OwnedStoredViews-ObjectOwner", AssociationType.Reference).Getter(x => x.ObjectOwner).Setter((obj, value) => obj.ObjectOwner = value).IsAuditable( true ).IsNotifiable( false );
   entity.Property<StoredViewType>( TypePropertyName ).MemberType(ElrivioMemberType.Persistent).Getter( x => x.Type ).Setter((obj, value) => obj.Type = value).IsAuditable( true ).IsNotifiable( false );
   // Registered as an aggregated collection association to match the attribute on VisibilityLinks.
   entity.Property<XPCollection<StoredViewToVisibilityLink>>( VisibilityLinksPropertyName ).Association("StoredView-VisibilityLinks", AssociationType.Collection).Aggregated(true).Getter( x => x.VisibilityLinks );
   entity.Property<ElrivioVisibilityMode>( VisibilityModePropertyName ).MemberType(ElrivioMemberType.Persistent).Getter( x => x.VisibilityMode ).Setter((obj, value) => obj.VisibilityMode = value).IsAuditable( true ).IsNotifiable( false );
  }
  #endregion Entity Definition / Model Building
}
