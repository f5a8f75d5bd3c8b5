/*
 * Defines a persistent resource record stored through XPO. It holds identifiers, descriptive
 * fields, audit stamps, references to a location, category, model and supplier, and collections of
 * metrics, monitoring boards and processing nodes. Values arrive through property setters, which
 * mostly trim strings and report changes through SetPropertyValue, and through LoadFromJsonNode;
 * ToJsonObject writes a subset back out as JSON. AfterConstructionInternal seeds identity, owner
 * and defaults for a new object, and OnSavingInternal fills IdOriginal, the author and the
 * timestamps before every save, copies a missing description from the model and calls EnsureCode.
 * RegisterEntity describes the same properties a second time to a ModelBuilder, so the attributes
 * on the class and the builder entries are two parallel lists that have to stay in step.
 */
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.BOMES.Persistent.FactoryData.Json;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.Tags;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq; 
using System.Text.Json.Nodes;

// ReSharper disable once CheckNamespace
namespace VELTETOR.BOMES.Persistent;

/// <summary>
///     The technical resource on which something works, normally a technical installation.<br />
/// </summary>
[ModelDefault("IsVisibleInDashboards", "True")]
[DeferredDeletion(true)]
public sealed class Resource : ElrivioBaseObject, IDeriveSignalProvider, IBomesCodeIdentifiedObject, ITransformationSignalProvider, IMetricsProvider, ISerializableToJson, IInt32ApplicationObject, IAuditingSupported, IDateInsertUpdate, IGuidIdentifiedEditableObject, IIdOriginalSupported, INotificationSupported, IObjectOwnerAndLastAuthor, INamingSupported, IInt32IdentifiedObject, ISystemObject, ITaggingSupported
{
    /// <summary>
    /// Starts from the object returned by MonitoringBoardJsonHelper.CreateJsonObject and then sets
    /// eight keys named by the *PropertyName constants. A null ResourceCategory writes a null
    /// category entry instead of throwing, because of the ?. on the reference.
    /// </summary>
    public JsonObject ToJsonObject()
    {
        // The indexer assignments below replace any value the helper already placed under the same
        // key names.
        var theJsonNode =MonitoringBoardJsonHelper.CreateJsonObject(this);

        theJsonNode[CodePropertyName] = Code;
        theJsonNode[NamePropertyName] = Name;
        theJsonNode[DescriptionPropertyName] = Description;
        // DateManufactured is nullable, so an unset date becomes a JSON null.
        theJsonNode[DateManufacturedPropertyName] = DateManufactured;
        theJsonNode[InventoryNumberPropertyName] = InventoryNumber;
        theJsonNode[IsVirtualPropertyName] = IsVirtual;
        theJsonNode[SerialNumberPropertyName] = SerialNumber;
        // Only the category's name is written, not its key; LoadFromJsonNode resolves the category
        // again by that name.
        theJsonNode[ResourceCategoryPropertyName] = ResourceCategory?.Name;

        return theJsonNode;
    }

    /// <summary>
    /// Reads the keys that ToJsonObject writes, except Code, which keeps its current value. A
    /// missing key or a JSON null gives null through the ?. chain, so the string properties receive
    /// null. A value of the wrong JSON type makes GetValue throw. Every assignment goes through the
    /// property setter, so trimming and change notification apply just as for an edit in the UI.
    /// </summary>
    public void LoadFromJsonNode(JsonNode jsonNode)
    {
        Name = jsonNode[NamePropertyName]?.GetValue<string>();
        Description = jsonNode[DescriptionPropertyName]?.GetValue<string>();
        // A missing date sets DateManufactured to null. A present date passes through the setter's
        // FloorToSecond call.
        DateManufactured = jsonNode[DateManufacturedPropertyName]?.GetValue<DateTime>();
        InventoryNumber = jsonNode[InventoryNumberPropertyName]?.GetValue<string>();
        // Example: {"IsVirtual": true} gives true, and an absent key or a JSON null gives false,
        // the same value as IsVirtualDefaultValue.
        IsVirtual = jsonNode[IsVirtualPropertyName]?.GetValue<bool>()??false;
        SerialNumber = jsonNode[SerialNumberPropertyName]?.GetValue<string>();

        // The category name is read as a string here and matched to a ResourceCategory object
        // below, because only the name travels in the JSON.
        var categoryName = jsonNode[ResourceCategoryPropertyName]?.GetValue<string>();

        // The category is resolved only when the JSON names one and IsNullOrDeleted reports the
        // current category as absent. An existing live category is kept, even if the JSON names a
        // different one.
        if (categoryName is not null && ResourceCategory.IsNullOrDeleted())
        {
            // Looks up an existing ResourceCategory whose Name equals the name from the JSON, so
            // repeated imports of the same name reuse one category.
            ResourceCategory = ElrivioSession.FindObjectInTransaction<ResourceCategory>(i =>
                i.Name == categoryName, categoryName);

            // When the lookup finds nothing usable, a new category carrying that name is created
            // in the Session behind ElrivioSession and attached to this resource.
            if (ResourceCategory.IsNullOrDeleted())
            {
                ResourceCategory = new ResourceCategory(ElrivioSession.Session);
                ResourceCategory.Name = categoryName;
            }
        }
    }

    /// <summary>
    /// Called from OnSavingCore. It copies the linked ResourceModel's Description when this
    /// resource's own Description is empty or whitespace. Text that is already present is never
    /// overwritten, and nothing happens when no live model is set.
    /// </summary>
    private void TryEnsureDescription()
    {
        if (string.IsNullOrWhiteSpace(Description) && !ResourceModel.IsNullOrDeleted())
        {
            Description = ResourceModel.Description;
        }
    }

    /// <summary>
    /// The IdOriginal value that marks the placeholder resource returned by GetUndefinedResource.
    /// </summary>
    public const string UndefinedResourceIdOriginal = "undefined";

    #region Constants
    /// <summary>
    ///     The DefaultValue of the IsVirtual property.
    /// </summary>
    public const bool IsVirtualDefaultValue = false;
    #endregion Constants

    #region Properties
    #region Code
    /// <summary>
    ///     The Name of the Code property.
    /// </summary>
    public const string CodePropertyName = "Code";
    /// <summary>
    ///     The Size of the Code property.
    /// </summary>
    public const int CodePropertySize = 255;
    /// <summary>
    /// Backing field for Code. Save-time validation requires a value and rejects duplicates. The
    /// index makes Code unique in combination with GCRecord, and NonCloneable keeps the value from
    /// being copied into a clone.
    /// </summary>
    private string code = string.Empty;
    /// <summary>
    ///     Gets or sets the visible identifier of the object.
    /// </summary>
    [RuleUniqueValue("VR_Resource_Code_Code_must_be_unique", DefaultContexts.Save, Name = "Code must be unique")]
    [RuleRequiredField("VR_Resource_Code_RequiredField", DefaultContexts.Save, Name = "RequiredField")]
    [Indexed("GCRecord", Unique = true)]
    [NonCloneable]
    [Size(CodePropertySize)]
    public string Code
    {
        get
        {
            return code;
        }
        set
        {
            // The value is passed through StringUtils.TrimToEmptyString before SetPropertyValue
            // stores it and raises the change notification.
            SetPropertyValue(CodePropertyName, ref code, StringUtils.TrimToEmptyString(value));
        }
    }
    #endregion Code

    #region DateInsert
    /// <summary>
    ///     The Name of the DateInsert property.
    /// </summary>
    public const string DateInsertPropertyName = "DateInsert";
    /// <summary>
    /// Persistent("DateInsert") maps this private field to its own column. The public property is a
    /// read-only alias, so the only writer is OnSavingInternal, through SetPropertyValue on this
    /// field.
    /// </summary>
    [Persistent("DateInsert")]
    [ValueConverter(typeof(GeneralDateTimeConverter))]
    private DateTime dateInsert;
    /// <summary>
    /// Hidden in detail, list and lookup views and not cloned; callers can read the insert time but
    /// cannot set it.
    /// </summary>
    [ModelDefault("DisplayFormat", "G")]
    [ModelDefault("EditMask", "G")]
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [NonCloneable]
    [PersistentAlias("dateInsert")]
    [ReadOnlyPersistentProperty]
    public DateTime DateInsert
    {
        get
        {
            return dateInsert;
        }
    }
    #endregion DateInsert

    #region DateManufactured
    /// <summary>
    ///     The Name of the DateManufactured property.
    /// </summary>
    public const string DateManufacturedPropertyName = "DateManufactured";
    /// <summary>
    /// Nullable, so "no manufacture date" can be stored, although AfterConstructionCore gives every
    /// new object a date.
    /// </summary>
    private DateTime? dateManufactured;

    [ModelDefault("DisplayFormat", "G")]
    [ModelDefault("EditMask", "G")]
    [ValueConverter(typeof(GeneralDateTimeConverter))]
    public DateTime? DateManufactured
    {
        get
        {
            return dateManufactured;
        }
        set
        {
            // A null value is stored as null. Any other value is passed through FloorToSecond
            // before SetPropertyValue stores it.
            SetPropertyValue(DateManufacturedPropertyName, ref dateManufactured, value == null?null: value.Value.FloorToSecond());
        }
    }
    #endregion DateManufactured

    #region DateUpdate
    /// <summary>
    ///     The Name of the DateUpdate property.
    /// </summary>
    public const string DateUpdatePropertyName = "DateUpdate";
    /// <summary>
    /// Mapped to the DateUpdate column like dateInsert. OnSavingInternal rewrites it on every save,
    /// not only on the first one.
    /// </summary>
    [Persistent("DateUpdate")]
    [ValueConverter(typeof(GeneralDateTimeConverter))]
    private DateTime dateUpdate;
    [ModelDefault("DisplayFormat", "G")]
    [ModelDefault("EditMask", "G")]
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [IgnoreSystemObjectValidation]
    [LockingDisabled]
    [NonCloneable]
    [PersistentAlias("dateUpdate")]
    [ReadOnlyPersistentProperty]
    public DateTime DateUpdate
    {
        get
        {
            return dateUpdate;
        }
    }
    #endregion DateUpdate

    #region Description
    /// <summary>
    ///     The Name of the Description property.
    /// </summary>
    public const string DescriptionPropertyName = "Description";
    /// <summary>
    ///     The Size of the Description property.
    /// </summary>
    public const int DescriptionPropertySize = 2000;
    /// <summary>
    /// Backing field for Description, limited to 2000 characters. TryEnsureDescription may fill it
    /// from the resource model during saving.
    /// </summary>
    private string description = string.Empty;
    /// <summary>
    ///     Gets or sets the visible short description of the object.
    /// </summary>
    [Size(DescriptionPropertySize)]
    public string Description
    {
        get
        {
            return description;
        }
        set
        {
            SetPropertyValue(DescriptionPropertyName, ref description, StringUtils.TrimToEmptyString(value));
        }
    }
    #endregion Description

    #region Guid
    /// <summary>
    ///     The Name of the Guid property.
    /// </summary>
    public const string GuidPropertyName = "Guid";
    /// <summary>
    /// Assigned once in AfterConstructionInternal. It is also the source of IdOriginal at
    /// construction and whenever IdOriginal is blank at save time.
    /// </summary>
    private Guid guid;
    /// <summary>
    ///     Gets or sets the Unique GUID.
    /// </summary>
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [Indexed("GCRecord", Unique = true)]
    [NonCloneable]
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
    #endregion Guid

    #region Id
    /// <summary>
    ///     The Name of the Id property.
    /// </summary>
    public const string IdPropertyName = "Id";
    /// <summary>
    /// Key(true) lets XPO generate the value on the first save, so a new unsaved object still has
    /// its default. The setter writes the field directly, bypassing SetPropertyValue, so changing
    /// Id raises no change notification.
    /// </summary>
    private int id;
    /// <summary>
    ///     This is the unique identifier of the object.
    /// </summary>
    [Key(true)]
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [ModelDefault("DisplayFormat", "#,0.##")]
    [ModelDefault("EditMask", "")]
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
    #endregion Id

    #region IdOriginal
    /// <summary>
    ///     The Name of the IdOriginal property.
    /// </summary>
    public const string IdOriginalPropertyName = "IdOriginal";
    /// <summary>
    ///     The Size of the IdOriginal property.
    /// </summary>
    public const int IdOriginalPropertySize = 255;
    /// <summary>
    /// Starts as the Guid's string form and is restored from the Guid on save if it has become
    /// blank. The index makes it unique together with GCRecord, editing is disabled in the UI, and
    /// the value "undefined" marks the placeholder resource.
    /// </summary>
    private string idOriginal = string.Empty;
    /// <summary>
    ///     The unique identifier of the Object (Serial Number of the devices)
    /// </summary>
    [Indexed("GCRecord", Unique = true)]
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]

    [LocalizableData(false)]
    [ModelDefault("AllowEdit", "False")]
    [NonCloneable]
    [Size(IdOriginalPropertySize)]
    public string IdOriginal
    {
        get
        {
            return idOriginal;
        }
        set
        {
            SetPropertyValue(IdOriginalPropertyName, ref idOriginal, StringUtils.TrimToEmptyString(value));
        }
    }
    #endregion IdOriginal

    #region InventoryNumber
    /// <summary>
    ///     The Name of the InventoryNumber property.
    /// </summary>
    public const string InventoryNumberPropertyName = "InventoryNumber";
    /// <summary>
    ///     The Size of the InventoryNumber property.
    /// </summary>
    public const int InventoryNumberPropertySize = 255;
    /// <summary>
    /// Backing field for InventoryNumber; the setter trims values like the other string properties.
    /// </summary>
    private string inventoryNumber = string.Empty;
    /// <summary>
    ///     Gets or sets the inventory number of the object.
    /// </summary>
    [Size(InventoryNumberPropertySize)]
    public string InventoryNumber
    {
        get
        {
            return inventoryNumber;
        }
        set
        {
            SetPropertyValue(InventoryNumberPropertyName, ref inventoryNumber, StringUtils.TrimToEmptyString(value));
        }
    }
    #endregion InventoryNumber

    #region IsSystemObject
    /// <summary>
    ///     The Name of the IsSystemObject property.
    /// </summary>
    public const string IsSystemObjectPropertyName = "IsSystemObject";
    /// <summary>
    /// Set to false on construction. ImmediatePostData on the property sends UI changes to the
    /// object right away.
    /// </summary>
    private bool isSystemObject;
    /// <summary>
    ///     Gets or sets a value indicating whether this instance is a system object.
    /// </summary>
    [ImmediatePostData]
    [NonCloneable]
    public bool IsSystemObject
    {
        get
        {
            return isSystemObject;
        }
        set
        {
            SetPropertyValue(IsSystemObjectPropertyName, ref isSystemObject, value);
        }
    }
    #endregion IsSystemObject

    #region IsVirtual
    /// <summary>
    ///     The Name of the IsVirtual property.
    /// </summary>
    public const string IsVirtualPropertyName = "IsVirtual";
    /// <summary>
    /// Initialised from IsVirtualDefaultValue in AfterConstructionInternal and defaulted to false
    /// by LoadFromJsonNode when the key is missing.
    /// </summary>
    private bool isVirtual;
    /// <summary>
    ///     Defines if an object is a virtual one, represents a place (e.g. production line) or technical resource (e.g. mobile
    ///     phone).
    /// </summary>
    [ImmediatePostData]
    public bool IsVirtual
    {
        get
        {
            return isVirtual;
        }
        set
        {
            SetPropertyValue(IsVirtualPropertyName, ref isVirtual, value);
        }
    }
    #endregion IsVirtual

    #region Name
    /// <summary>
    ///     The Name of the Name property.
    /// </summary>
    public const string NamePropertyName = "Name";
    /// <summary>
    ///     The Size of the Name property.
    /// </summary>
    public const int NamePropertySize = 255;
    /// <summary>
    /// Name is required on save and is not copied when the object is cloned.
    /// </summary>
    private string name = string.Empty;
    
    /// <summary>
    ///     Gets or sets the visible name of the object.<br />
    ///     It is the main text for the Person or Device.<br />
    /// </summary>
    [RuleRequiredField("VR_Resource_Name_RequiredField", DefaultContexts.Save, Name = "RequiredField")]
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
            SetPropertyValue(NamePropertyName, ref name, StringUtils.TrimToEmptyString(value));
        }
    }
    #endregion Name

    #region ObjectLastUpdateAuthorName
    /// <summary>
    ///     The Name of the ObjectLastUpdateAuthorName property.
    /// </summary>
    public const string ObjectLastUpdateAuthorNamePropertyName = "ObjectLastUpdateAuthorName";
    /// <summary>
    ///     The Size of the ObjectLastUpdateAuthorName property.
    /// </summary>
    public const int ObjectLastUpdateAuthorNamePropertySize = 100;
    /// <summary>
    /// Overwritten on every save with the current auditable user's name. When no user is found,
    /// null is handed to the setter, which passes it through TrimToEmptyString.
    /// </summary>
    private string objectLastUpdateAuthorName = string.Empty;
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [IgnoreSystemObjectValidation]
    [LockingDisabled]
    [ModelDefault("AllowEdit", "False")]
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
            SetPropertyValue(ObjectLastUpdateAuthorNamePropertyName, ref objectLastUpdateAuthorName, StringUtils.TrimToEmptyString(value));
        }
    }
    #endregion ObjectLastUpdateAuthorName

    #region ObjectOwnerId
    /// <summary>
    ///     The Name of the ObjectOwnerId property.
    /// </summary>
    public const string ObjectOwnerIdPropertyName = "ObjectOwnerId";
    /// <summary>
    /// Set only at construction, from the user present when the object is created. Later saves
    /// change the last-author name but leave the owner unchanged.
    /// </summary>
    private int? objectOwnerId;
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [ModelDefault("AllowEdit", "False")]
    [ModelDefault("DisplayFormat", "#,0.##")]
    [ModelDefault("EditMask", "")]
    [NonCloneable]
    public int? ObjectOwnerId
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
    #endregion ObjectOwnerId

    #region ObjectOwnerName
    /// <summary>
    ///     The Name of the ObjectOwnerName property.
    /// </summary>
    public const string ObjectOwnerNamePropertyName = "ObjectOwnerName";
    /// <summary>
    ///     The Size of the ObjectOwnerName property.
    /// </summary>
    public const int ObjectOwnerNamePropertySize = 100;
    /// <summary>
    /// Set together with ObjectOwnerId at construction and not changed by the save logic.
    /// </summary>
    private string objectOwnerName = string.Empty;
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [ModelDefault("AllowEdit", "False")]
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
            SetPropertyValue(ObjectOwnerNamePropertyName, ref objectOwnerName, StringUtils.TrimToEmptyString(value));
        }
    }
    #endregion ObjectOwnerName

    #region Picture
    /// <summary>
    ///     The Name of the Picture property.
    /// </summary>
    public const string PicturePropertyName = "Picture";
    /// <summary>
    ///     Gets or sets the picture for the object.
    /// </summary>
    [Delayed(true)]
    [ElrivioImageEditor]
    public byte[] Picture
    {
        // Delayed(true) has no backing field. XPO fetches the bytes from storage only when this
        // getter first runs, so loading lists of resources does not pull every picture.
        get
        {
            return GetDelayedPropertyValue<byte[]>(PicturePropertyName);
        }
        set
        {
            // SetDelayedPropertyValue stores the new bytes in XPO's delayed-value holder, which
            // writes them on the next save.
            SetDelayedPropertyValue<byte[]>(PicturePropertyName, value);
        }
    }
    #endregion Picture

    #region SerialNumber
    /// <summary>
    ///     The Name of the SerialNumber property.
    /// </summary>
    public const string SerialNumberPropertyName = "SerialNumber";
    /// <summary>
    ///     The Size of the SerialNumber property.
    /// </summary>
    public const int SerialNumberPropertySize = 255;
    /// <summary>
    /// The index is explicitly non-unique, so several resources may share a serial number.
    /// </summary>
    private string serialNumber = string.Empty;
    /// <summary>
    ///     Gets or sets the serial number of the object.
    /// </summary>
    [Indexed(Unique = false)]
    [Size(SerialNumberPropertySize)]
    public string SerialNumber
    {
        get
        {
            return serialNumber;
        }
        set
        {
            SetPropertyValue(SerialNumberPropertyName, ref serialNumber, StringUtils.TrimToEmptyString(value));
        }
    }
    #endregion SerialNumber

    #region Location
    /// <summary>
    /// The Name of the Location property.
    /// </summary>
    public const string LocationPropertyName = "Location";

    /// <summary>
    /// Backing field for the Location reference. The "Resources-Location" association keeps the
    /// Location side's resource collection in sync.
    /// </summary>
    private Location location;
    /// <summary>
    /// The geographic place or space where the resource is located or provided. Ensures identifiers and language-appropriate names for organizational handling.
    /// </summary>
    [ImmediatePostData]
    [Association("Resources-Location")]
    public Location Location
    {
        get
        {
            return location;
        }
        set
        {
            SetPropertyValue(LocationPropertyName, ref location, value);
        }
    }

    /// <summary>
    /// An integer view of Location for callers that work with keys. The PersistentAlias lets
    /// queries filter on Location.Id, and Browsable(false) hides it from the UI.
    /// </summary>
    [Browsable(false)]
    [PersistentAlias("Location.Id")]
    [NonCloneable]
    [RefId]
    public int? LocationRefId
    {
        get
        {
            return this.Location?.Id;
        }
        set
        {
            // While the object is loading, the setter does nothing. The reference is restored
            // through Location itself, so no lookups run during a load.
            if (this.IsLoading)
                return;

            // default for int? is null, so only null clears the reference. Zero is not a clear
            // signal and goes to the key lookup below.
            if (value == default)
            {
                this.Location = default;
            }
            else
            {
                // Example: LocationRefId = 42 fetches the Location with key 42 from the session.
                // If no such record exists, an InvalidOperationException naming the type and the
                // key is thrown, and Location keeps its previous value.
                this.Location = (this.ElrivioSession.GetObjectByKey<Location>(value) ??
                    throw new InvalidOperationException($"The record of type 'Location' with the key '{value}' was not found!"));
            }
        }
    }
    #endregion Location

    #region Metrics
    /// <summary>
    /// The Name of the Metrics property.
    /// </summary>
    public const string MetricsPropertyName = "Metrics";
    /// <summary>
    /// The measurements collected from the field device. E.g. oil change. These are defined from the configuration.
    /// </summary>
    [Association("Metrics-Resource")]
    public XPCollection<Metric> Metrics => GetCollection<Metric>(MetricsPropertyName);

    /// <summary>
    /// Explicit interface implementation that exposes the same XPCollection, typed as
    /// IEnumerable&lt;Metric&gt;, to IMetricsProvider consumers.
    /// </summary>
    IEnumerable<Metric> IMetricsProvider.Metrics => Metrics;

    #endregion Metrics

    #region MonitoringBoards
    /// <summary>
    /// The Name of the MonitoringBoards property.
    /// </summary>
    public const string MonitoringBoardsPropertyName = "MonitoringBoards";
    /// <summary>
    /// A digital display based on graphical HTML controls, which visualizes metric values and alarm list
    /// </summary>
    [Association("MonitoringBoards-DefaultResource")]
    public XPCollection<MonitoringBoard> MonitoringBoards => GetCollection<MonitoringBoard>(MonitoringBoardsPropertyName);
    #endregion MonitoringBoards

    #region ProcessingNodes
    /// <summary>
    /// The Name of the ProcessingNodes property.
    /// </summary>
    public const string ProcessingNodesPropertyName = "ProcessingNodes";
    /// <summary>
    /// A processing node is a building block for the Automation system. It is based on C# programming code, reads and processes metric values from the field device, writes processing results as signals values. The processing node is horizontally scalable.<br />
    ///  
    /// </summary>
    [Association("ProcessingNodes-Resource")]
    public XPCollection<ProcessingNode> ProcessingNodes => GetCollection<ProcessingNode>(ProcessingNodesPropertyName);
    #endregion ProcessingNodes

    #region ResourceCategory
    /// <summary>
    /// The Name of the ResourceCategory property.
    /// </summary>
    public const string ResourceCategoryPropertyName = "ResourceCategory";

    /// <summary>
    /// Backing field for the category reference. LoadFromJsonNode may also fill it by looking up or
    /// creating a category by name.
    /// </summary>
    private ResourceCategory resourceCategory;
    /// <summary>
    /// Technical category of a resource
    /// </summary>
    [ImmediatePostData]
    [Association("Resources-ResourceCategory")]
    public ResourceCategory ResourceCategory
    {
        get
        {
            return resourceCategory;
        }
        set
        {
            SetPropertyValue(ResourceCategoryPropertyName, ref resourceCategory, value);
        }
    }

    /// <summary>
    /// Same key-based access pattern as LocationRefId, applied to ResourceCategory.
    /// </summary>
    [Browsable(false)]
    [PersistentAlias("ResourceCategory.Id")]
    [NonCloneable]
    [RefId]
    public int? ResourceCategoryRefId
    {
        get
        {
            return this.ResourceCategory?.Id;
        }
        set
        {
            // Ignored during loading, so stored keys never trigger a session lookup while the
            // object is materialised.
            if (this.IsLoading)
                return;

            // Null clears the category; zero still goes through the lookup.
            if (value == default)
            {
                this.ResourceCategory = default;
            }
            else
            {
                // An unknown key throws InvalidOperationException and leaves the current category
                // in place.
                this.ResourceCategory = (this.ElrivioSession.GetObjectByKey<ResourceCategory>(value) ??
                    throw new InvalidOperationException($"The record of type 'ResourceCategory' with the key '{value}' was not found!"));
            }
        }
    }
    #endregion ResourceCategory

    #region ResourceModel
    /// <summary>
    /// The Name of the ResourceModel property.
    /// </summary>
    public const string ResourceModelPropertyName = "ResourceModel";

    /// <summary>
    /// Backing field for the model reference. TryEnsureDescription reads the model's Description
    /// during saving.
    /// </summary>
    private ResourceModel resourceModel;
    /// <summary>
    /// The resource model, to which the resource belongs
    /// </summary>
    [ImmediatePostData]
    [Association("Resources-ResourceModel")]
    public ResourceModel ResourceModel
    {
        get
        {
            return resourceModel;
        }
        set
        {
            SetPropertyValue(ResourceModelPropertyName, ref resourceModel, value);
        }
    }

    /// <summary>
    /// Integer key access to ResourceModel, following the same rules as the other *RefId
    /// properties.
    /// </summary>
    [Browsable(false)]
    [PersistentAlias("ResourceModel.Id")]
    [NonCloneable]
    [RefId]
    public int? ResourceModelRefId
    {
        get
        {
            return this.ResourceModel?.Id;
        }
        set
        {
            // Skipped while loading, for the same reason as in the other RefId setters.
            if (this.IsLoading)
                return;

            // Null clears the model. After that, TryEnsureDescription can no longer supply a
            // description.
            if (value == default)
            {
                this.ResourceModel = default;
            }
            else
            {
                // A key that does not resolve throws instead of silently setting the model to
                // null.
                this.ResourceModel = (this.ElrivioSession.GetObjectByKey<ResourceModel>(value) ??
                    throw new InvalidOperationException($"The record of type 'ResourceModel' with the key '{value}' was not found!"));
            }
        }
    }
    #endregion ResourceModel

    #region Supplier
    /// <summary>
    /// The Name of the Supplier property.
    /// </summary>
    public const string SupplierPropertyName = "Supplier";

    /// <summary>
    /// The supplier is stored as an OrganizationUnit through the "SuppliedResources-Supplier"
    /// association.
    /// </summary>
    private OrganizationUnit supplier;
    /// <summary>
    /// The organization responsible for the maintenance of a resource.
    /// </summary>
    [ImmediatePostData]
    [Association("SuppliedResources-Supplier")]
    public OrganizationUnit Supplier
    {
        get
        {
            return supplier;
        }
        set
        {
            SetPropertyValue(SupplierPropertyName, ref supplier, value);
        }
    }

    /// <summary>
    /// Integer key access to Supplier. The getter returns null when no supplier is set.
    /// </summary>
    [Browsable(false)]
    [PersistentAlias("Supplier.Id")]
    [NonCloneable]
    [RefId]
    public int? SupplierRefId
    {
        get
        {
            return Supplier?.Id;
        }
        set
        {
            // Skipped while loading, like the other RefId setters.
            if (this.IsLoading)
                return;

            // Null clears the supplier; any non-null key, zero included, is looked up.
            if (value == default)
            {
                Supplier = default;
            }
            else
            {
                // Example: SupplierRefId = 5 loads OrganizationUnit 5. A missing record throws and
                // Supplier stays unchanged.
                Supplier = (this.ElrivioSession.GetObjectByKey<OrganizationUnit>(value) ??
                    throw new InvalidOperationException($"The record of type 'OrganizationUnit' with the key '{value}' was not found!"));
            }
        }
    }
    #endregion Supplier
    #endregion Properties
    #region Constructors
    /// <summary>
    ///     Initializes a new instance of the Resource class.
    /// </summary>
    /// <param name="session">The XPO session.</param>
    public Resource(Session session)
        : base(session)
    {
    }
    /// <summary>
    ///     Is called after the persistent object has been constructed and its default values are applied.<br />
    ///     You can override this method to perform any additional initialization required at this stage.<br />
    /// </summary>
    protected override void AfterConstructionInternal()
    {
        // The base initialisation runs first, so the assignments below override whatever defaults
        // it applied.
        base.AfterConstructionInternal();
        // The Guid must be set before the next line, which derives IdOriginal from it.
        Guid = ElrivioObjectMetadata.SessionIdentificator;
        IdOriginal = Guid.ToString();
        // The current user may be missing; the ?. chains then leave both owner fields null.
        var currentUser = ((ElrivioSession as IElrivioSession)).GetAuditableCurrentUserFromSecurity();
        ObjectOwnerId = currentUser?.Id;
        ObjectOwnerName = currentUser?.Name;
        IsSystemObject = false;
        // Uses the named constant so the construction default and the documented default cannot
        // drift apart.
        IsVirtual = IsVirtualDefaultValue;
        // Runs last, after the identity and owner fields are set.
        AfterConstructionCore();
    }

    private void AfterConstructionCore()
    {
        // Every new resource starts with 1 January 2000 at midnight as its manufacture date
        // instead of null.
        DateManufactured = new DateTime(2000, 1, 1);
        // EnsureCode runs here at construction and again in OnSavingCore before every save.
        this.EnsureCode();
    }

    /// <summary>
    /// Adds nothing beyond the base call.
    /// </summary>
    protected override void OnLoading()
    {
        base.OnLoading();
        
    }

    /// <summary>
    /// Adds nothing beyond the base call.
    /// </summary>
    protected override void OnLoaded()
    {
        base.OnLoaded();
    }

    /// <summary>
    /// Adds no reaction to property changes beyond the base implementation.
    /// </summary>
    protected override void OnChangedInternal(ElrivioMemberInfo memberInfo, string propertyName, object oldValue, object newValue)
    {
        base.OnChangedInternal(memberInfo, propertyName, oldValue, newValue);
    }

    protected override void OnSavingInternal()
    {
        // The base save logic runs before the resource-specific stamping below.
        base.OnSavingInternal();
        // The setter trims, so a whitespace IdOriginal arrives here as blank and is replaced by
        // the Guid string.
        if (string.IsNullOrWhiteSpace(IdOriginal))
        {
            IdOriginal = Guid.ToString();
        }
        // The author name is refreshed on every save. With no current user it is set from null.
        ObjectLastUpdateAuthorName = this.ElrivioSession.GetAuditableCurrentUserFromSecurity()?.Name;
        // The time is read once, so a new object's DateInsert and DateUpdate carry exactly the
        // same value.
        DateTime now = DateTimeProvider.Now;

        // IsNewObject is true only until the object has been saved once, so DateInsert is stamped
        // a single time.
        if (IsNewObject)
        {
            // The property has no setter, so the field is written through SetPropertyValue to keep
            // change tracking.
            SetPropertyValue(DateInsertPropertyName, ref dateInsert, now);
        }
        // DateUpdate is stamped on every save, including the first.
        SetPropertyValue(DateUpdatePropertyName, ref dateUpdate, now);
        // Registers the tag handling for this Resource before the core save steps run.
        this.RegisterTagHandling<Resource>();
        // Runs after the timestamps, so the description and code adjustments are part of the same
        // save.
        OnSavingCore();
    }

    private void OnSavingCore()
    {
        // The description is filled before EnsureCode runs.
        TryEnsureDescription();

        this.EnsureCode();
    }

    protected override void OnSavedInternal()
    {
        base.OnSavedInternal();
        // Runs after the base saved logic has completed.
        this.HandleOnSavedEvent();
    }

    protected override void OnDeletingInternal()
    {
        // Adds nothing beyond the base call.
        base.OnDeletingInternal();
    }

    protected override void OnDeletedInternal()
    {
        // Adds nothing beyond the base call.
        base.OnDeletedInternal();
    }


    /// <summary>
    /// Adds no calculated properties beyond those set up by the base class.
    /// </summary>
    public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
    {
        base.InitializePersistentPropertyCalculations(property); 
    }
    #endregion Constructors
    #region Validation
    protected override void CheckModel()
    {
        // The base model checks run first, then the code-specific check.
        base.CheckModel();
        CheckModelCore();
    }
    private void CheckModelCore()
    {
        // Applies the shared code-identified-object validation to this resource.
        this.ValidateCodeIdentifiedObject();
    }

    /// <summary>
    /// Looks up the resource whose IdOriginal equals UndefinedResourceIdOriginal. What is returned
    /// when no such resource exists is left to FindObjectInTransaction.
    /// </summary>
    public static Resource GetUndefinedResource(IElrivioSession elrivioSession)
    {
        return elrivioSession.FindObjectInTransaction<Resource>(i => i.IdOriginal == UndefinedResourceIdOriginal);
    }
    #endregion Validation
    #region Tags
    /// <summary>
    /// Created on first access from the current Tags string, with a callback that writes edits back
    /// to Tags. The same instance is cached and reused afterwards.
    /// </summary>
    [PersistentAlias("Tags")]
    [PersistentAliasEvaluationVary]
    [ModelDefault("IsVisibleInDashboards", "False")]
    public TagCollection TagCollection => this.tagCollection ??= new TagCollection(Tags, value => Tags = value);

    /// <summary>
    /// The raw tag string behind TagCollection. It is limited to 2000 characters and hidden from
    /// views, dashboards and reports.
    /// </summary>
    [Size(2000)]
    [ElrivioVisibleInDetailView(false)]
    [ElrivioVisibleInListView(false)]
    [ElrivioVisibleInLookupListView(false)]
    [VisibleInDashboards(false)]
    [VisibleInReports(false)]
    public string Tags
    {
        get => this.tags;
        // Unlike the other string properties, the value is stored as given, without trimming.
        set => SetPropertyValue(nameof(this.Tags), ref this.tags, value); 
    }

    /// <summary>
    /// Lazily assigned by the TagCollection getter.
    /// </summary>
    private TagCollection tagCollection;
    /// <summary>
    /// Starts empty, so the first TagCollection wraps an empty string rather than null.
    /// </summary>
    private string tags = string.Empty;

    /// <summary>
    /// Satisfies ITaggingSupported with the same cached TagCollection instance.
    /// </summary>
    TagCollection ITaggingSupported.Tags => TagCollection;
    #endregion Tags

    #region RegisterEntity
    /// <summary>
    /// Registers the entity metadata in the Xpo metadata system.
    /// </summary>
    /// <param name="modelBuilder">The model builder used to register the entity.</param>
    public static void RegisterEntity(ModelBuilder modelBuilder)
    {
        // Declares parent-table inheritance mapping, deferred deletion, optimistic locking,
        // auditing, notification and a fixed type identifier for Resource. Deferred deletion
        // matches the DeferredDeletion(true) attribute on the class.
        EntityBuilder<Resource> entityBuilder = modelBuilder.Entity<Resource>()
            .MapInheritance(MapInheritanceType.ParentTable)
            .DeferredDeletion(true)
            .OptimisticLocking(true)
            .IsAuditable(true)
            .IsNotifiable(true)
            .TypeId(Guid.Parse("1110a4ca-bc69-4c48-9e17-6c1d274a70d6"));
        // Tells the builder how to create instances, through the session-taking constructor.
        entityBuilder.Constructor(x => new Resource(x.Session));
        // The setter delegate assigns through the property, so builder-driven writes are trimmed
        // like direct ones.
        entityBuilder
            .Property<string>(CodePropertyName)
            .MemberType(ElrivioMemberType.Regular)
            .Getter(x => x.Code)
            .Setter((obj, value) => obj.Code = value)
            .Size(CodePropertySize)
            .NonCloneable(true)
            .IsAuditable(true)
            .IsNotifiable(true);
        // Registered as a persistent alias with only a getter, matching the read-only property; it
        // is neither audited nor notified.
        entityBuilder
            .Property<DateTime>(DateInsertPropertyName)
            .MemberType(ElrivioMemberType.PersistentAlias)
            .Getter(x => x.DateInsert)
            .ValueConverter(typeof(GeneralDateTimeConverter))
            .NonCloneable(true)
            .IsAuditable(false)
            .IsNotifiable(false);
        // Carries the same GeneralDateTimeConverter as the attribute on DateManufactured.
        entityBuilder
            .Property<DateTime?>(DateManufacturedPropertyName)
            .MemberType(ElrivioMemberType.Regular)
            .Getter(x => x.DateManufactured)
            .Setter((obj, value) => obj.DateManufactured = value)
            .ValueConverter(typeof(GeneralDateTimeConverter))
            .IsAuditable(true)
            .IsNotifiable(true);
        // Like DateInsert: getter only, alias member type, no auditing and no notification.
        entityBuilder
            .Property<DateTime>(DateUpdatePropertyName)
            .MemberType(ElrivioMemberType.PersistentAlias)
            .Getter(x => x.DateUpdate)
            .ValueConverter(typeof(GeneralDateTimeConverter))
            .NonCloneable(true)
            .IsAuditable(false)
            .IsNotifiable(false);
        // Size 2000 mirrors DescriptionPropertySize.
        entityBuilder
            .Property<string>(DescriptionPropertyName)
            .MemberType(ElrivioMemberType.Regular)
            .Getter(x => x.Description)
            .Setter((obj, value) => obj.Description = value)
            .Size(DescriptionPropertySize)
            .IsAuditable(true)
            .IsNotifiable(true);
        // Audited but not notifiable.
        entityBuilder
            .Property<Guid>(GuidPropertyName)
            .MemberType(ElrivioMemberType.Regular)
            .Getter(x => x.Guid)
            .Setter((obj, value) => obj.Guid = value)
            .NonCloneable(true)
            .IsAuditable(true)
            .IsNotifiable(false);
        // Marked as the key here, as on the Id property.
        entityBuilder
            .Property<int>(IdPropertyName)
            .MemberType(ElrivioMemberType.Regular)
            .Getter(x => x.Id)
            .Setter((obj, value) => obj.Id = value)
            .Key(true)
            .IsAuditable(false)
            .IsNotifiable(false);
        // Audited but not notifiable, like Guid.
        entityBuilder
            .Property<string>(IdOriginalPropertyName)
            .MemberType(ElrivioMemberType.Regular)
            .Getter(x => x.IdOriginal)
            .Setter((obj, value) => obj.IdOriginal = value)
            .Size(IdOriginalPropertySize)
            .NonCloneable(true)
            .IsAuditable(true)
            .IsNotifiable(false);
        // Size mirrors InventoryNumberPropertySize.
        entityBuilder
            .Property<string>(InventoryNumberPropertyName)
            .MemberType(ElrivioMemberType.Regular)
            .Getter(x => x.InventoryNumber)
            .Setter((obj, value) => obj.InventoryNumber = value)
            .Size(InventoryNumberPropertySize)
            .IsAuditable(true)
            .IsNotifiable(true);
        // Not cloned, but both audited and notifiable.
        entityBuilder
            .Property<bool>(IsSystemObjectPropertyName)
            .MemberType(ElrivioMemberType.Regular)
            .Getter(x => x.IsSystemObject)
            .Setter((obj, value) => obj.IsSystemObject = value)
            .NonCloneable(true)
            .IsAuditable(true)
            .IsNotifiable(true);
        // Registered without the NonCloneable flag, matching the property, which carries no
        // NonCloneable attribute.
        entityBuilder
            .Property<bool>(IsVirtualPropertyName)
            .MemberType(ElrivioMemberType.Regular)
            .Getter(x => x.IsVirtual)
            .Setter((obj, value) => obj.IsVirtual = value)
            .IsAuditable(true)
            .IsNotifiable(true);
        // Not cloned, as with the Code entry.
        entityBuilder
            .Property<string>(NamePropertyName)
            .MemberType(ElrivioMemberType.Regular)
            .Getter(x => x.Name)
            .Setter((obj, value) => obj.Name = value)
            .Size(NamePropertySize)
            .NonCloneable(true)
            .IsAuditable(true)
            .IsNotifiable(true);
        // Neither audited nor notified.
        entityBuilder
            .Property<string>(ObjectLastUpdateAuthorNamePropertyName)
            .MemberType(ElrivioMemberType.Regular)
            .Getter(x => x.ObjectLastUpdateAuthorName)
            .Setter((obj, value) => obj.ObjectLastUpdateAuthorName = value)
            .Size(ObjectLastUpdateAuthorNamePropertySize)
            .NonCloneable(true)
            .IsAuditable(false)
            .IsNotifiable(false);
        // Neither audited nor notified, matching the other owner fields.
        entityBuilder
            .Property<int?>(ObjectOwnerIdPropertyName)
            .MemberType(ElrivioMemberType.Regular)
            .Getter(x => x.ObjectOwnerId)
            .Setter((obj, value) => obj.ObjectOwnerId = value)
            .NonCloneable(true)
            .IsAuditable(false)
            .IsNotifiable(false);
        // Size mirrors ObjectOwnerNamePropertySize.
        entityBuilder
            .Property<string>(ObjectOwnerNamePropertyName)
            .MemberType(ElrivioMemberType.Regular)
            .Getter(x => x.ObjectOwnerName)
            .Setter((obj, value) => obj.ObjectOwnerName = value)
            .Size(ObjectOwnerNamePropertySize)
            .NonCloneable(true)
            .IsAuditable(false)
            .IsNotifiable(false);
        // Delayed(true) here matches the Delayed attribute on Picture.
        entityBuilder
            .Property<byte[]>(PicturePropertyName)
            .MemberType(ElrivioMemberType.Regular)
            .Getter(x => x.Picture)
            .Setter((obj, value) => obj.Picture = value)
            .IsAuditable(true)
            .IsNotifiable(true)
            .Delayed(true);
        // Size mirrors SerialNumberPropertySize.
        entityBuilder
            .Property<string>(SerialNumberPropertyName)
            .MemberType(ElrivioMemberType.Regular)
            .Getter(x => x.SerialNumber)
            .Setter((obj, value) => obj.SerialNumber = value)
            .Size(SerialNumberPropertySize)
            .IsAuditable(true)
            .IsNotifiable(true);
        // Single references are registered as Link associations, using the same association names
        // as the attributes on the properties.
        entityBuilder
            .Property<Location>(LocationPropertyName)
            .MemberType(ElrivioMemberType.Regular)
            .Association("Resources-Location", AssociationType.Link)
            .Getter(x => x.Location)
            .Setter((obj, value) => obj.Location = value)
            .IsAuditable(true)
            .IsNotifiable(true);
        // The collections are registered as Aggregation associations with getters only, because
        // XPO collections are never replaced.
        entityBuilder
            .Property<XPCollection<Metric>>(MetricsPropertyName)
            .Association("Metrics-Resource", AssociationType.Aggregation)
            .Getter(x => x.Metrics);
        // Uses the "MonitoringBoards-DefaultResource" association name from the property
        // attribute.
        entityBuilder
            .Property<XPCollection<MonitoringBoard>>(MonitoringBoardsPropertyName)
            .Association("MonitoringBoards-DefaultResource", AssociationType.Aggregation)
            .Getter(x => x.MonitoringBoards);
        // Uses the "ProcessingNodes-Resource" association name from the property attribute.
        entityBuilder
            .Property<XPCollection<ProcessingNode>>(ProcessingNodesPropertyName)
            .Association("ProcessingNodes-Resource", AssociationType.Aggregation)
            .Getter(x => x.ProcessingNodes);
        // Link association matching "Resources-ResourceCategory" on the property.
        entityBuilder
            .Property<ResourceCategory>(ResourceCategoryPropertyName)
            .MemberType(ElrivioMemberType.Regular)
            .Association("Resources-ResourceCategory", AssociationType.Link)
            .Getter(x => x.ResourceCategory)
            .Setter((obj, value) => obj.ResourceCategory = value)
            .IsAuditable(true)
            .IsNotifiable(true);
        // Link association matching "Resources-ResourceModel" on the property.
        entityBuilder
            .Property<ResourceModel>(ResourceModelPropertyName)
            .MemberType(ElrivioMemberType.Regular)
            .Association("Resources-ResourceModel", AssociationType.Link)
            .Getter(x => x.ResourceModel)
            .Setter((obj, value) => obj.ResourceModel = value)
            .IsAuditable(true)
            .IsNotifiable(true);
        // Link association matching "SuppliedResources-Supplier" on the property.
        entityBuilder
            .Property<OrganizationUnit>(SupplierPropertyName)
            .MemberType(ElrivioMemberType.Regular)
            .Association("SuppliedResources-Supplier", AssociationType.Link)
            .Getter(x => x.Supplier)
            .Setter((obj, value) => obj.Supplier = value)
            .IsAuditable(true)
            .IsNotifiable(true);
    }
    #endregion RegisterEntity
}
