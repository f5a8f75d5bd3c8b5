/*
 * Persists a schema of custom properties for one business model type, owns its CustomProperty
 * children through an aggregated association, and can be linked to a single owner object by type
 * and Guid. Two save rules use the computed flags at the top of the class to stop a schema that
 * turns JSON support off while holding non-Expression properties, or that turns it on for a type
 * lacking ICustomPropertiesSupported. New objects get identity and owner data in
 * AfterConstructionInternal; every save stamps audit fields and fills a blank Code and Name in
 * OnSavingCore; deletion detaches the schema from its owner through SetOwner. DataTemplateJson is
 * a stored calculated value rebuilt by CalculateDataJson from the Standard properties' default
 * values. RegisterEntity declares the same members and flags to the model builder that the
 * attributes declare to XPO.
 */
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Utils;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.CustomProperties;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.BusinessModelling.Tags;
using VELTETOR.Enterprise.Persistent.Impl.Localization;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Enterprise.Xpo.ValueConverters;
using VELTETOR.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace VELTETOR.Enterprise.BusinessModelling
{
    [RuleCriteria("VR_CustomPropertySchema_RuleCriteria_EnableJsonColumns_False_Has_JSON_CustomProperties", DefaultContexts.Save, "HasValidJsonCustomProperties = True", CustomMessageTemplate = "{TargetObject.HasValidJsonCustomPropertiesMessage}", UsedProperties = JsonPropertiesEnabledPropertyName)]
    [RuleCriteria("VR_CustomPropertySchema_RuleCriteria_EnableJsonColumns_True_SupportedObjectType_Combination", DefaultContexts.Save, "IsJsonPropertiesEnabledSupportedObjectTypeValid = True", CustomMessageTemplate = "{TargetObject.IsJsonPropertiesEnabledSupportedObjectTypeValidMessage}", UsedProperties = $"{JsonPropertiesEnabledPropertyName}, {nameof(SupportedObjectType)}")]
    [AppearanceRule("CA_Scope_Editable", AppearanceItemType.ViewItem, TargetItems = "Scope", Context = "Any", Criteria = "IsNewObject = False", Enabled = DevExpress.Utils.DefaultBoolean.True)]
    [ModelDefault("IsVisibleInDashboards", "True")]
    [DeferredDeletion(true)]
    public sealed partial class CustomPropertySchema : ElrivioBaseObject, IElrivioLinkedObject, ICodeIdentifiedEditableObject, ICodeIdentifiedObject, ICustomPropertiesModule, IInt32ApplicationObject, IElrivioApplicationObject, IElrivioRootObject, IAuditingSupported, IGuidIdentifiedObject, IDateInsertUpdate, IDateInsert, IDateUpdate, IGuidIdentifiedEditableObject, IIdOriginalSupported, INotificationSupported, IObjectOwnerAndLastAuthor, IObjectLastUpdateAuthor, IObjectOwner, INamingSupported, INamedObject, IInt32IdentifiedObject, IIntIdentifiedObject, ITaggingSupported
    {
        // Evaluated by the second RuleCriteria on save. It is true when JSON support is off, when
        // no type is picked (the required-field rule reports that case), or when the picked type
        // is valid and implements ICustomPropertiesSupported. Example: JsonPropertiesEnabled true
        // with a valid type that lacks the interface gives false, so the save is rejected with the
        // message below.
        [Browsable(false)]
        public bool IsJsonPropertiesEnabledSupportedObjectTypeValid
        {
            get
            {
                return !JsonPropertiesEnabled || SupportedObjectType is null || (SupportedObjectType.IsValid && SupportedObjectType.SystemTypeInfo.Implements<ICustomPropertiesSupported>());
            }
        }

        // Read only when the rule above fails, and a null type never fails it, so the first branch
        // means a valid type without the interface and the else branch means a type that is not
        // valid. The else text names the SupportedObjectType member through its translated caption
        // rather than the type itself.
        [Browsable(false)]
        public string IsJsonPropertiesEnabledSupportedObjectTypeValidMessage
        {
            get
            {
                if (SupportedObjectType is not null && SupportedObjectType.IsValid)
                {
                    return string.Format(LocalizationResource.Type0DoesNotSupportCustomJSONColumns, XpoCache.FindTranslation(SupportedObjectType.SystemType));
                }
                else
                {
                    return string.Format(LocalizationResource._0IsNotValid, XpoCache.FindTranslation(ClassInfo.ClassType, nameof(SupportedObjectType)));
                }
            }
        }

        // With JSON support off, only Expression properties are allowed, so one Standard property
        // makes this false and the first rule blocks the save. All returns true on an empty
        // collection, so a schema without properties passes. With JSON support on, it returns true
        // without checking the properties.
        [Browsable(false)]
        public bool HasValidJsonCustomProperties
        {
            get
            {
                if (!JsonPropertiesEnabled)
                {
                    return CustomProperties.All(x => x.PropertyType == CustomPropertyType.Expression);
                }

                return true;
            }
        }

        // The first RuleCriteria shows this fixed localized text whenever
        // HasValidJsonCustomProperties is false.
        [Browsable(false)]
        public string HasValidJsonCustomPropertiesMessage
        {
            get
            {
                return LocalizationResource.TheCustomPropertySchemaContainsJSONPropertiesButJSONSupportIsNotEnabled;
            }
        }

        // Feeds the SupportedObjectType lookup through DataSourceProperty and is rebuilt on each
        // read from the current JsonPropertiesEnabled. Both branches keep persistent types that
        // have type info and XPClassInfo and are visible in lookups. The JSON branch also requires
        // ICustomPropertiesSupported, so the editor offers only types that pass
        // IsJsonPropertiesEnabledSupportedObjectTypeValid.
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal List<BusinessModelType> SupportedObjectTypeDataSource
        {
            get
            {
                return (JsonPropertiesEnabled ? XpoCache.GetAllModelTypes().Where(x => x.IsPersistent && x.SystemTypeInfo is not null && x.SystemTypeInfo.XPClassInfo is not null && x.SystemTypeInfo.ShouldBeVisibleInEsentLookup() && x.SystemTypeInfo.Implements<ICustomPropertiesSupported>()) : XpoCache.GetAllModelTypes().Where(x => x.IsPersistent && x.SystemTypeInfo is not null && x.SystemTypeInfo.XPClassInfo is not null && x.SystemTypeInfo.ShouldBeVisibleInEsentLookup())).ToList();
            }
        }

        #region Persistent fields

        // Matches the value that AfterConstructionInternal assigns to JsonPropertiesEnabled on new
        // schemas.
        public const bool JsonPropertiesEnabledDefaultValue = true;
        public const string CodePropertyName = "Code";
        public const int CodePropertySize = 255;

        // Mapped to the DateInsert column and exposed through the read-only DateInsert alias. It
        // is written only in OnSavingInternal, and only on the first save.
        [PersistentAttribute("DateInsert")]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        DateTime dateInsert;
        public const string DateInsertPropertyName = "DateInsert";

        // Mapped to the DateUpdate column and rewritten on every save with the same timestamp that
        // a first save gives dateInsert.
        [PersistentAttribute("DateUpdate")]
        [ValueConverter(typeof(GeneralDateTimeConverter))]
        DateTime dateUpdate;
        public const string DateUpdatePropertyName = "DateUpdate";
        public const string DescriptionPropertyName = "Description";
        public const int DescriptionPropertySize = 2000;
        // Together with exclusiveOwnerType, this identifies the owner object. HasExclusiveOwner is
        // true only when both are non-null, and RemoveReferenceFromExclusiveOwner looks the owner
        // up by this Guid.
        Guid? exclusiveOwnerGuid;
        public const string ExclusiveOwnerGuidPropertyName = "ExclusiveOwnerGuid";
        BusinessModelType exclusiveOwnerType;
        public const string ExclusiveOwnerTypePropertyName = "ExclusiveOwnerType";
        Guid guid;
        public const string GuidPropertyName = "Guid";
        int id;
        public const string IdPropertyName = "Id";
        public const string IdOriginalPropertyName = "IdOriginal";
        public const int IdOriginalPropertySize = 255;
        bool jsonPropertiesEnabled;
        public const string JsonPropertiesEnabledPropertyName = "JsonPropertiesEnabled";
        public const string NamePropertyName = "Name";
        public const int NamePropertySize = 255;
        public const string ObjectLastUpdateAuthorNamePropertyName = "ObjectLastUpdateAuthorName";
        public const int ObjectLastUpdateAuthorNamePropertySize = 100;
        int? objectOwnerId;
        public const string ObjectOwnerIdPropertyName = "ObjectOwnerId";
        public const string ObjectOwnerNamePropertyName = "ObjectOwnerName";
        public const int ObjectOwnerNamePropertySize = 100;
        // Linked lets SetOwner and deletion clear the owner's references to this schema. Shared
        // makes every save drop the owner fields.
        CustomPropertySchemaScope scope;
        public const string ScopePropertyName = "Scope";
        BusinessModelType supportedObjectType;
        public const string SupportedObjectTypePropertyName = "SupportedObjectType";

        #endregion

        #region Persistent properties

        // In XPO a size of -1 means unlimited, so the stored template JSON has no length cap.
        public const string DataTemplateJsonPropertyName = "DataTemplateJson";
        public const int DataTemplateJsonPropertySize = -1;
        public const string ExclusiveOwnerTypeFullNamePropertyName = "ExclusiveOwnerTypeFullName";
        // Finds the TypeObject row whose Id equals the stored ExclusiveOwnerType value and takes
        // its FullName. The query and in-memory variants are the same string; both are handed to
        // PersistentAlias in RegisterEntity.
        public const string ExclusiveOwnerTypeFullNameAliasExpression = "[<TypeObject>][Id = [^.ExclusiveOwnerType]].Single([FullName])";
        public const string ExclusiveOwnerTypeFullNameAliasExpressionInMemory = "[<TypeObject>][Id = [^.ExclusiveOwnerType]].Single([FullName])";
        public const string HasExclusiveOwnerPropertyName = "HasExclusiveOwner";
        // The same condition backs the HasExclusiveOwner getter, which evaluates it against this
        // object.
        public const string HasExclusiveOwnerAliasExpression = "ExclusiveOwnerGuid IS NOT NULL AND ExclusiveOwnerType IS NOT NULL";
        public const string HasExclusiveOwnerAliasExpressionInMemory = "ExclusiveOwnerGuid IS NOT NULL AND ExclusiveOwnerType IS NOT NULL";
        public const string SupportedObjectTypeFullNamePropertyName = "SupportedObjectTypeFullName";
        // Resolves SupportedObjectType to its FullName in the same way ExclusiveOwnerType is
        // resolved above.
        public const string SupportedObjectTypeFullNameAliasExpression = "[<TypeObject>][Id = [^.SupportedObjectType]].Single([FullName])";
        public const string SupportedObjectTypeFullNameAliasExpressionInMemory = "[<TypeObject>][Id = [^.SupportedObjectType]].Single([FullName])";

        #endregion

        #region Non-persistent properties

        // Holds the serializer options that CreateOptions builds on first use and then reuses for
        // this instance. It is not stored in the database.
        [Browsable(false)]
        [NonPersistent]
        private JsonSerializerOptions Options { get; set; }

        #endregion

        #region Collections

        public const string CustomPropertiesPropertyName = "CustomProperties";

        #endregion

        // Starting at empty strings means these getters return empty rather than null before any
        // value is assigned.
        private string code = string.Empty;
        private string description = string.Empty;
        private string idOriginal = string.Empty;
        private string name = string.Empty;
        private string objectLastUpdateAuthorName = string.Empty;
        private string objectOwnerName = string.Empty;
        // Backs DataTemplateJson, which has no setter. The value reaches this field only through
        // GetCalculatedPropertyValue and the UpdateAction set in InitializePropertyCalculation.
        [PersistentAttribute("DataTemplateJson")]
        [Size(DataTemplateJsonPropertySize)]
        private string dataTemplateJson = string.Empty;
        private string tags = string.Empty;
        // Created on first access by the TagCollection property and kept for the life of the
        // instance.
        private TagCollection tagCollection;

        public CustomPropertySchema(Session session) : base(session) { }

        // RemoveReferenceFromExclusiveOwner must run before the assignments, because it reads the
        // current owner fields to find the object to detach from. Assigning first would search for
        // the new owner instead. OnDeletingCore passes two nulls, which detaches the schema and
        // then clears both fields.
        public void SetOwner(BusinessModelType ownerType, Guid? ownerGuid)
        {
            RemoveReferenceFromExclusiveOwner();

            ExclusiveOwnerGuid = ownerGuid;
            ExclusiveOwnerType = ownerType;
        }

        #region Private protected methods
        // Does nothing unless Scope is Linked, an owner Guid is set, and the owner type resolves
        // to a system type. It then loads the owner and sets to null every
        // CustomPropertySchema-typed member that currently points at this schema. Members pointing
        // at other schemas keep their values. Example: an owner with two such members, one
        // pointing here, loses only that one reference.
        private void RemoveReferenceFromExclusiveOwner()
        {
            if (Scope == CustomPropertySchemaScope.Linked)
            {
                if (ExclusiveOwnerGuid != null)
                {
                    if (ExclusiveOwnerType?.SystemType != null)
                    {
                        // Matches the owner by its Guid member equal to the stored
                        // ExclusiveOwnerGuid.
                        var exclusiveOwnerGuidCriteria = new BinaryOperator(GuidPropertyName, ExclusiveOwnerGuid);

                        // Tries the in-memory lookup first and queries with FindObject only when
                        // that returns null. If neither finds an object, or the object is not an
                        // ElrivioBaseObject, nothing is changed.
                        var ownerObject = ElrivioSession.FindObjectInMemory(ExclusiveOwnerType.SystemType, exclusiveOwnerGuidCriteria, false) ?? ElrivioSession.FindObject(ExclusiveOwnerType.SystemType, exclusiveOwnerGuidCriteria, false);

                        if (ownerObject is ElrivioBaseObject ownerObjectTyped)
                        {
                            // Collects every member of the owner type whose declared type is
                            // CustomPropertySchema, so an owner can hold several such references.
                            var properties = ownerObjectTyped.TypeInfo.GetMembers().Where(x => x.MemberTypeInfo != null && x.MemberTypeInfo.Type == typeof(CustomPropertySchema)).ToArray();
                            if (properties.Length > 0)
                            {
                                foreach (var property in properties)
                                {
                                    // Compares each stored value with this schema before clearing
                                    // it, so only references to this instance are removed.
                                    if (property.GetValue(ownerObject) is CustomPropertySchema propertyValue && propertyValue == this)
                                    {
                                        property.SetValue(ownerObject, null);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region Public(internal) methods

        // Wraps the single source in a one-element array and returns that overload's result.
        public LoadCustomPropertySchemaResult LoadSchema(CustomPropertySchema sourceSchema)
        {
            return LoadSchema(new CustomPropertySchema[] { sourceSchema });
        }

        // Copies the custom properties of the source schemas, with their predefined items, into
        // this schema. A property is skipped when its schema supports a type this schema's type
        // does not derive from (its expressions name members this type may lack), or when this
        // schema already has a property with its code.
        public LoadCustomPropertySchemaResult LoadSchema(CustomPropertySchema[] sourceSchemas)
        {
            // Lists the skipped source properties. Copies are only added to the Session; nothing
            // is committed here, so the caller must save.
            var result = new LoadCustomPropertySchemaResult();
            // When this schema has no supported type, every property whose source schema has one
            // is skipped. Properties from sources with no type still pass the type test.
            var targetType = SupportedObjectType?.SystemType;
            foreach (var sourceSchema in sourceSchemas)
            {
                var sourceType = sourceSchema.SupportedObjectType?.SystemType;
                // Iterates a snapshot, so the loop never walks a live collection that new copies
                // may join when a source is this schema itself.
                foreach (var source in sourceSchema.CustomProperties.ToArray())
                {
                    // Example: this schema supports Customer, which derives from Partner. A source
                    // for Partner passes because Partner is assignable from Customer; a source for
                    // Customer is skipped when this schema supports Partner.
                    if ((sourceType != null && (targetType == null || !sourceType.IsAssignableFrom(targetType)))
                        || CustomProperties.Any(x => x.Code == source.Code))
                    {
                        result.SkippedProperties.Add(source);
                        continue;
                    }

                    // Only the members listed here are carried over to the new property.
                    var copy = new CustomProperty(Session)
                    {
                        AllowOnlyPredefinedItems = source.AllowOnlyPredefinedItems,
                        Code = source.Code,
                        CronExpression = source.CronExpression,
                        CustomPropertyCategory = source.CustomPropertyCategory,
                        DataType = source.DataType,
                        DefaultValue = source.DefaultValue,
                        Description = source.Description,
                        DisplayFormat = source.DisplayFormat,
                        EditMask = source.EditMask,
                        Expression = source.Expression,
                        Name = source.Name,
                        PropertyType = source.PropertyType,
                        ReadOnly = source.ReadOnly,
                        TargetCriteria = source.TargetCriteria,
                        WriteLastCalculationDate = source.WriteLastCalculationDate,
                        CustomPropertySchema = this
                    };
                    // Each predefined item is recreated and bound to the copy through its
                    // CustomProperty reference. The association holds the new item, so the
                    // reference is discarded.
                    foreach (var item in source.CustomPropertyItems)
                    {
                        _ = new CustomPropertyItem(Session)
                        {
                            Name = item.Name,
                            Description = item.Description,
                            CustomProperty = copy
                        };
                    }
                }
            }

            return result;
        }

        #endregion

        #region Private methods

        // Builds a JSON object that maps each Standard property's Code to its default JSON value,
        // but only when IsDefaultValueValid is true. Expression properties and invalid defaults
        // are left out, so a schema with none gives an empty object. Example: Standard "A" with a
        // valid default and Expression "B" yields an object with key "A" only. A repeated code
        // keeps the later property's value, because the indexer overwrites.
        private string CalculateDataJson()
        {
            var output = new JsonObject();
            if (CustomProperties.Count > 0)
            {
                foreach (var customProperty in CustomProperties)
                {
                    if (customProperty.PropertyType == CustomPropertyType.Standard)
                    {
                        if (customProperty.IsDefaultValueValid)
                        {
                            output[customProperty.Code] = customProperty.GetDefaultJsonValue();
                        }
                    }
                }
            }
            // Serialized with indented output using the shared options.
            return output.ToJsonString(CreateOptions());
        }

        // Creates the options once per instance and freezes them with MakeReadOnly. Passing true
        // fills in the default reflection-based type resolver, which the frozen options need to
        // serialize. Any later change to a frozen instance throws, so options are never changed
        // after this point.
        private JsonSerializerOptions CreateOptions()
        {
            if (Options is null)
            {
                Options = new JsonSerializerOptions()
                {
                    WriteIndented = true
                };

                Options.MakeReadOnly(true);
            }

            return Options;
        }

        #endregion

        // Matches the exact BusinessModelType of targetType, so a schema for a base type is not
        // found. It returns null when none exists; when several match, the one returned depends on
        // the query's order.
        public static CustomPropertySchema Find(IElrivioDataAccessor accessor, Type targetType)
        {
            return accessor.Query<CustomPropertySchema>().FirstOrDefault(i => i.SupportedObjectType == BusinessModelType.Get(targetType));
        }

        // Exposes the exclusive owner as the linked object. Both members are null when no owner is
        // set.
        Type IElrivioLinkedObject.LinkedObjectType => ExclusiveOwnerType?.SystemType;
        object IElrivioLinkedObject.LinkedObjectId => ExclusiveOwnerGuid;

        #region Persistent

        // The unique index spans Code and GCRecord, so a deferred-deleted schema, which has
        // GCRecord set, does not block a live schema from reusing its code. A blank Code that
        // reaches saving is replaced by a short form of Guid in OnSavingCore.
        [Indexed("GCRecord", Unique = true)]
        [Size(CodePropertySize)]
        [RuleRequiredField("VR_CustomPropertySchema_Code_RequiredField", DefaultContexts.Save)]
        [RuleUniqueValue("VR_CustomPropertySchema_Code_unique", DefaultContexts.Save)]
        [LocalizableData(false)]
        [NonCloneable]
        public string Code
        {
            get
            {
                return code;
            }
            set
            {
                SetPropertyValue(CodePropertyName, ref code, StringUtils.TrimToEmptyString(value));
            }
        }
        // Read-only alias of dateInsert; there is no setter, and OnSavingInternal writes the field
        // directly.
        [PersistentAlias("dateInsert")]
        [ModelDefault("DisplayFormat", "G")]
        [ElrivioVisibleInLookupListView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInDetailView(false)]
        [ModelDefault("EditMask", "G")]
        [ReadOnlyPersistentProperty]
        [NonCloneable]
        public DateTime DateInsert => dateInsert;
        // Excluded from locking and system validation, and changes on every save through
        // OnSavingInternal.
        [PersistentAlias("dateUpdate")]
        [ModelDefault("DisplayFormat", "G")]
        [ElrivioVisibleInLookupListView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInDetailView(false)]
        [ModelDefault("EditMask", "G")]
        [ReadOnlyPersistentProperty]
        [LockingDisabled]
        [IgnoreSystemObjectValidation]
        [NonCloneable]
        public DateTime DateUpdate => dateUpdate;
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
        // Normally set through SetOwner, so that the previous owner is detached first. Setting it
        // directly skips that step.
        [ElrivioVisibleInLookupListView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInDetailView(false)]
        public Guid? ExclusiveOwnerGuid
        {
            get
            {
                return exclusiveOwnerGuid;
            }
            set
            {
                SetPropertyValue(ExclusiveOwnerGuidPropertyName, ref exclusiveOwnerGuid, value);
            }
        }
        [ElrivioVisibleInLookupListView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInDetailView(false)]
        [ValueConverter(typeof(BusinessModelTypeValueConverter))]
        public BusinessModelType ExclusiveOwnerType
        {
            get
            {
                return exclusiveOwnerType;
            }
            set
            {
                SetPropertyValue(ExclusiveOwnerTypePropertyName, ref exclusiveOwnerType, value);
            }
        }
        // A new object gets its value from ElrivioObjectMetadata.SessionIdentificator in
        // AfterConstructionInternal. IdOriginal and the default Code are derived from it.
        [Indexed("GCRecord", Unique = true)]
        [ElrivioVisibleInLookupListView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInDetailView(false)]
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
        [Key(true)]
        [ModelDefault("DisplayFormat", "#,0.##")]
        [ElrivioVisibleInLookupListView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInDetailView(false)]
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
        // Starts as the Guid text and is reset to it on save whenever it is blank.
        [Indexed("GCRecord", Unique = true)]
        [Size(IdOriginalPropertySize)]
        [ElrivioVisibleInLookupListView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInDetailView(false)]
        [ModelDefault("AllowEdit", "False")]
        [LocalizableData(false)]
        [NonCloneable]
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
        // ImmediatePostData posts each toggle at once. The value decides which rule applies and
        // which types SupportedObjectTypeDataSource lists.
        [ImmediatePostData]
        public bool JsonPropertiesEnabled
        {
            get
            {
                return jsonPropertiesEnabled;
            }
            set
            {
                SetPropertyValue(JsonPropertiesEnabledPropertyName, ref jsonPropertiesEnabled, value);
            }
        }
        // Required on save. OnSavingCore fills a blank value as "translated type name (Code)" when
        // a type is set.
        [RuleRequiredField("VR_CustomPropertySchema_Name_RequiredField", DefaultContexts.Save)]
        [Size(NamePropertySize)]
        [NonCloneable]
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
        [ElrivioVisibleInLookupListView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInDetailView(false)]
        [ModelDefault("AllowEdit", "False")]
        [Size(ObjectLastUpdateAuthorNamePropertySize)]
        [LockingDisabled]
        [IgnoreSystemObjectValidation]
        [NonCloneable]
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
        [ElrivioVisibleInLookupListView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInDetailView(false)]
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
        [ElrivioVisibleInLookupListView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInDetailView(false)]
        [ModelDefault("AllowEdit", "False")]
        [Size(ObjectOwnerNamePropertySize)]
        [NonCloneable]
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
        // Read by RemoveReferenceFromExclusiveOwner and OnSavingCore. The CA_Scope_Editable
        // appearance rule targets this item once the object is no longer new.
        [ImmediatePostData]
        public CustomPropertySchemaScope Scope
        {
            get
            {
                return scope;
            }
            set
            {
                SetPropertyValue(ScopePropertyName, ref scope, value);
            }
        }
        // Must be filled on save. The lookup offers only the types in
        // SupportedObjectTypeDataSource, and the JSON rule checks the chosen type.
        [RuleRequiredField("VR_CustomPropertySchema_SupportedObjectType_RequiredField", DefaultContexts.Save)]
        [ValueConverter(typeof(BusinessModelTypeValueConverter))]
        [DataSourceProperty(nameof(SupportedObjectTypeDataSource))]
        public BusinessModelType SupportedObjectType
        {
            get
            {
                return supportedObjectType;
            }
            set
            {
                SetPropertyValue(SupportedObjectTypePropertyName, ref supportedObjectType, value);
            }
        }

        #endregion

        #region Persistent properties
        // A persistent calculated value: GetCalculatedPropertyValue works with the
        // dataTemplateJson field, which the UpdateAction from InitializePropertyCalculation
        // refills with CalculateDataJson.
        [ElrivioVisibleInLookupListView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInDetailView(false)]
        [PersistentAlias("dataTemplateJson")]
        public string DataTemplateJson => this.GetCalculatedPropertyValue(DataTemplateJsonPropertyName, ref dataTemplateJson);
        // The getter resolves the name from the in-memory type, while queries use the alias
        // expression over TypeObject.
        [Browsable(false)]
        [PersistentAlias("[<TypeObject>][Id = [^.ExclusiveOwnerType]].Single([FullName])")]
        public string ExclusiveOwnerTypeFullName { get { return ExclusiveOwnerType?.GetFullName(); } }
        // Evaluates the alias expression against this object. The cast assumes the expression
        // yields a bool.
        [PersistentAlias("ExclusiveOwnerGuid IS NOT NULL AND ExclusiveOwnerType IS NOT NULL")]
        public bool HasExclusiveOwner { get { return (bool)Evaluate(HasExclusiveOwnerAliasExpression); } }
        [Browsable(false)]
        [PersistentAlias("[<TypeObject>][Id = [^.SupportedObjectType]].Single([FullName])")]
        public string SupportedObjectTypeFullName { get { return SupportedObjectType?.GetFullName(); } }

        #endregion

        #region Collections
        // Aggregated makes the properties parts of the schema, so XPO deletes them along with it.
        [DevExpress.Xpo.Association("CustomProperties-CustomPropertySchema")]
        [DevExpress.Xpo.Aggregated()]
        public XPCollection<CustomProperty> CustomProperties { get { return GetCollection<CustomProperty>(CustomPropertiesPropertyName); } }
        #endregion

        // Runs for newly created objects. It sets Guid before IdOriginal, because IdOriginal
        // copies the Guid text. Owner data comes from the current auditable user; without one, the
        // owner id is reset to its default and the name to empty.
        protected override void AfterConstructionInternal()
        {
            base.AfterConstructionInternal();

            Guid = ElrivioObjectMetadata.SessionIdentificator;
            IdOriginal = Guid.ToString();

            var currentUser = ElrivioSession.GetAuditableCurrentUserFromSecurity();
            if (currentUser != null)
            {
                ObjectOwnerId = currentUser.Id;
                ObjectOwnerName = currentUser.Name;
            }
            else
            {
                ObjectOwnerId = default;
                ObjectOwnerName = string.Empty;
            }

            // New schemas start with JSON support on, matching JsonPropertiesEnabledDefaultValue.
            JsonPropertiesEnabled = true;

            // Registers DataTemplateJson for an update, so that the calculation in
            // InitializePropertyCalculation gives a new schema a template value.
            RegisterPropertyUpdateRequest(DataTemplateJsonPropertyName);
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

        // Runs on every save in a fixed order: restore IdOriginal, record the last author, stamp
        // dates, register tag handling, then apply defaults and scope rules in OnSavingCore.
        protected override void OnSavingInternal()
        {
            base.OnSavingInternal();

            if (string.IsNullOrWhiteSpace(IdOriginal))
            {
                IdOriginal = Guid.ToString();
            }

            // Gets null when no auditable user is available.
            ObjectLastUpdateAuthorName = ElrivioSession.GetAuditableCurrentUserFromSecurity()?.Name;

            // One timestamp is read and used for both dates, so a first save stores equal
            // DateInsert and DateUpdate.
            var currentDate = DateTimeProvider.Now;
            if (IsNewObject)
            {
                SetPropertyValue(DateInsertPropertyName, ref dateInsert, currentDate);
            }

            SetPropertyValue(DateUpdatePropertyName, ref dateUpdate, currentDate);

            this.RegisterTagHandling();

            OnSavingCore();
        }

        // Code is filled before Name because the default Name embeds the code. Example: a type
        // translated as "Order" and the generated code "x1" give the Name "Order (x1)". A blank
        // Name stays blank when no type is set.
        private void OnSavingCore()
        {
            if (string.IsNullOrWhiteSpace(Code))
            {
                Code = Guid.ToShortGuid();
            }
            if (string.IsNullOrWhiteSpace(Name) && SupportedObjectType is not null)
            {
                var typeName = XpoCache.FindTranslation(SupportedObjectType.SystemType);
                Name = typeName + " (" + Code + ")";
            }

            // Shared schemas drop their owner by assigning the fields directly rather than through
            // SetOwner, so no owner object is modified here.
            if (Scope == CustomPropertySchemaScope.Shared)
            {
                ExclusiveOwnerGuid = null;
                ExclusiveOwnerType = null;
            }
        }

        protected override void OnSavedInternal()
        {
            base.OnSavedInternal();

            this.HandleOnSavedEvent();
        }

        // Deletion detaches the schema before the base class finishes the delete.
        protected override void OnDeletingInternal()
        {
            base.OnDeletingInternal();

            OnDeletingCore();
        }

        // Clears the references a Linked owner holds to this schema, then empties both owner
        // fields.
        private void OnDeletingCore()
        {
            SetOwner(null, null);
        }

        protected override void OnDeletedInternal()
        {
            base.OnDeletedInternal();
        }

        // Calls the base setup first, then adds this class's calculation for the property being
        // initialized.
        public override void InitializePersistentPropertyCalculations(CalculatedProperty property)
        {
            base.InitializePersistentPropertyCalculations(property);

            InitializePropertyCalculation(property);
        }

        // Only DataTemplateJson gets an UpdateAction; any other property is left as the base class
        // configured it.
        private void InitializePropertyCalculation(CalculatedProperty property)
        {
            if (property.PropertyName == DataTemplateJsonPropertyName)
            {
                property.UpdateAction = () =>
                {
                    return CalculateDataJson();
                };
            }
        }

        protected override void CheckModel()
        {
            base.CheckModel();
        }

        // Wraps the Tags string and writes changes back through the Tags setter, so the collection
        // and the stored string stay in step. The wrapper is built once and reused.
        [PersistentAlias("Tags")]
        [ModelDefault("IsVisibleInDashboards", "False")]
        [PersistentAliasEvaluationVary]
        public TagCollection TagCollection => tagCollection ??= new TagCollection(Tags, value => Tags = value);

        // The raw tag text, limited to 2000 characters and hidden from views, dashboards and
        // reports. The TagCollection above edits it.
        [VisibleInDashboards(false)]
        [VisibleInReports(false)]
        [ElrivioVisibleInLookupListView(false)]
        [ElrivioVisibleInListView(false)]
        [ElrivioVisibleInDetailView(false)]
        [Size(2000)]
        public string Tags
        {
            get
            {
                return tags;
            }
            set
            {
                SetPropertyValue("Tags", ref tags, value);
            }
        }

        // Satisfies ITaggingSupported by returning the same cached TagCollection.
        TagCollection ITaggingSupported.Tags => TagCollection;

        // Describes the entity to the model builder: its own table, deferred deletion, optimistic
        // locking, auditing, notifications, and a TypeId built from the same constant Guid on
        // every call. Regular members get both a getter and a setter. The dates and
        // DataTemplateJson get only getters, and the alias members also get their two expressions.
        public static void RegisterEntity(ModelBuilder modelBuilder)
        {
            var entityBuilder = modelBuilder.Entity<CustomPropertySchema>();
            {
                entityBuilder.MapInheritance(MapInheritanceType.OwnTable);
                entityBuilder.DeferredDeletion(true);
                entityBuilder.OptimisticLocking(true);
                entityBuilder.IsAuditable(true);
                entityBuilder.IsNotifiable(true);
                entityBuilder.TypeId(new Guid("bb247bba-308d-4b56-ad05-0139584b6cb5"));
            }
            entityBuilder.Constructor((x) => new CustomPropertySchema(x.Session));
            entityBuilder.ModelSource(XpoModelSource.XpoModel);
            #region Properties
            {
                var propertyBuilder = entityBuilder.Property<string>(CodePropertyName);
                propertyBuilder.MemberType(ElrivioMemberType.Regular);
                propertyBuilder.Getter((x) => x.Code);
                propertyBuilder.Setter((obj, value) => obj.Code = value);
                propertyBuilder.Size(CodePropertySize);
                propertyBuilder.NonCloneable(true);
                propertyBuilder.IsAuditable(true);
                propertyBuilder.IsNotifiable(true);
            }
            {
                // PersistentCalculated with no setter, so the only way to change the value is the
                // calculation hooked in InitializePropertyCalculation.
                var propertyBuilder = entityBuilder.Property<string>(DataTemplateJsonPropertyName);
                propertyBuilder.MemberType(ElrivioMemberType.PersistentCalculated);
                propertyBuilder.Getter((x) => x.DataTemplateJson);
                propertyBuilder.Size(DataTemplateJsonPropertySize);
                propertyBuilder.IsAuditable(true);
                propertyBuilder.IsNotifiable(true);
            }
            {
                // There is no setter, because the value is written only during saving. The
                // converter matches the ValueConverter attribute on the field.
                var propertyBuilder = entityBuilder.Property<DateTime>(DateInsertPropertyName);
                propertyBuilder.MemberType(ElrivioMemberType.Persistent);
                propertyBuilder.Getter((x) => x.DateInsert);
                propertyBuilder.ValueConverter(typeof(GeneralDateTimeConverter));
                propertyBuilder.NonCloneable(true);
                propertyBuilder.IsAuditable(false);
                propertyBuilder.IsNotifiable(false);
            }
            {
                var propertyBuilder = entityBuilder.Property<DateTime>(DateUpdatePropertyName);
                propertyBuilder.MemberType(ElrivioMemberType.Persistent);
                propertyBuilder.Getter((x) => x.DateUpdate);
                propertyBuilder.ValueConverter(typeof(GeneralDateTimeConverter));
                propertyBuilder.NonCloneable(true);
                propertyBuilder.IsAuditable(false);
                propertyBuilder.IsNotifiable(false);
            }
            {
                var propertyBuilder = entityBuilder.Property<string>(DescriptionPropertyName);
                propertyBuilder.MemberType(ElrivioMemberType.Regular);
                propertyBuilder.Getter((x) => x.Description);
                propertyBuilder.Setter((obj, value) => obj.Description = value);
                propertyBuilder.Size(DescriptionPropertySize);
                propertyBuilder.IsAuditable(true);
                propertyBuilder.IsNotifiable(true);
            }
            {
                var propertyBuilder = entityBuilder.Property<Guid?>(ExclusiveOwnerGuidPropertyName);
                propertyBuilder.MemberType(ElrivioMemberType.Regular);
                propertyBuilder.Getter((x) => x.ExclusiveOwnerGuid);
                propertyBuilder.Setter((obj, value) => obj.ExclusiveOwnerGuid = value);
                propertyBuilder.IsAuditable(true);
                propertyBuilder.IsNotifiable(true);
            }
            {
                var propertyBuilder = entityBuilder.Property<BusinessModelType>(ExclusiveOwnerTypePropertyName);
                propertyBuilder.MemberType(ElrivioMemberType.Regular);
                propertyBuilder.Getter((x) => x.ExclusiveOwnerType);
                propertyBuilder.Setter((obj, value) => obj.ExclusiveOwnerType = value);
                propertyBuilder.ValueConverter(typeof(BusinessModelTypeValueConverter));
                propertyBuilder.IsAuditable(true);
                propertyBuilder.IsNotifiable(true);
            }
            {
                // Calculated from the two alias expressions, one for database queries and one for
                // in-memory evaluation. It is neither audited nor notified.
                var propertyBuilder = entityBuilder.Property<string>(ExclusiveOwnerTypeFullNamePropertyName);
                propertyBuilder.MemberType(ElrivioMemberType.Calculated);
                propertyBuilder.Getter((x) => x.ExclusiveOwnerTypeFullName);
                propertyBuilder.PersistentAlias(ExclusiveOwnerTypeFullNameAliasExpression, ExclusiveOwnerTypeFullNameAliasExpressionInMemory);
                propertyBuilder.IsAuditable(false);
                propertyBuilder.IsNotifiable(false);
            }
            {
                var propertyBuilder = entityBuilder.Property<Guid>(GuidPropertyName);
                propertyBuilder.MemberType(ElrivioMemberType.Regular);
                propertyBuilder.Getter((x) => x.Guid);
                propertyBuilder.Setter((obj, value) => obj.Guid = value);
                propertyBuilder.NonCloneable(true);
                propertyBuilder.IsAuditable(true);
                propertyBuilder.IsNotifiable(false);
            }
            {
                // Registered as a calculated member from the HasExclusiveOwner expression pair, so
                // queries can filter on it.
                var propertyBuilder = entityBuilder.Property<bool>(HasExclusiveOwnerPropertyName);
                propertyBuilder.MemberType(ElrivioMemberType.Calculated);
                propertyBuilder.Getter((x) => x.HasExclusiveOwner);
                propertyBuilder.PersistentAlias(HasExclusiveOwnerAliasExpression, HasExclusiveOwnerAliasExpressionInMemory);
                propertyBuilder.IsAuditable(false);
                propertyBuilder.IsNotifiable(false);
            }
            {
                // Marks Id as the key, as Key(true) does on the property. Changes to it are
                // neither audited nor notified.
                var propertyBuilder = entityBuilder.Property<int>(IdPropertyName);
                propertyBuilder.MemberType(ElrivioMemberType.Regular);
                propertyBuilder.Getter((x) => x.Id);
                propertyBuilder.Setter((obj, value) => obj.Id = value);
                propertyBuilder.Key(true);
                propertyBuilder.IsAuditable(false);
                propertyBuilder.IsNotifiable(false);
            }
            {
                var propertyBuilder = entityBuilder.Property<string>(IdOriginalPropertyName);
                propertyBuilder.MemberType(ElrivioMemberType.Regular);
                propertyBuilder.Getter((x) => x.IdOriginal);
                propertyBuilder.Setter((obj, value) => obj.IdOriginal = value);
                propertyBuilder.Size(IdOriginalPropertySize);
                propertyBuilder.NonCloneable(true);
                propertyBuilder.IsAuditable(true);
                propertyBuilder.IsNotifiable(false);
            }
            {
                var propertyBuilder = entityBuilder.Property<bool>(JsonPropertiesEnabledPropertyName);
                propertyBuilder.MemberType(ElrivioMemberType.Regular);
                propertyBuilder.Getter((x) => x.JsonPropertiesEnabled);
                propertyBuilder.Setter((obj, value) => obj.JsonPropertiesEnabled = value);
                propertyBuilder.IsAuditable(true);
                propertyBuilder.IsNotifiable(true);
            }
            {
                var propertyBuilder = entityBuilder.Property<string>(NamePropertyName);
                propertyBuilder.MemberType(ElrivioMemberType.Regular);
                propertyBuilder.Getter((x) => x.Name);
                propertyBuilder.Setter((obj, value) => obj.Name = value);
                propertyBuilder.Size(NamePropertySize);
                propertyBuilder.NonCloneable(true);
                propertyBuilder.IsAuditable(true);
                propertyBuilder.IsNotifiable(true);
            }
            {
                var propertyBuilder = entityBuilder.Property<string>(ObjectLastUpdateAuthorNamePropertyName);
                propertyBuilder.MemberType(ElrivioMemberType.Regular);
                propertyBuilder.Getter((x) => x.ObjectLastUpdateAuthorName);
                propertyBuilder.Setter((obj, value) => obj.ObjectLastUpdateAuthorName = value);
                propertyBuilder.Size(ObjectLastUpdateAuthorNamePropertySize);
                propertyBuilder.NonCloneable(true);
                propertyBuilder.IsAuditable(false);
                propertyBuilder.IsNotifiable(false);
            }
            {
                var propertyBuilder = entityBuilder.Property<int?>(ObjectOwnerIdPropertyName);
                propertyBuilder.MemberType(ElrivioMemberType.Regular);
                propertyBuilder.Getter((x) => x.ObjectOwnerId);
                propertyBuilder.Setter((obj, value) => obj.ObjectOwnerId = value);
                propertyBuilder.NonCloneable(true);
                propertyBuilder.IsAuditable(false);
                propertyBuilder.IsNotifiable(false);
            }
            {
                var propertyBuilder = entityBuilder.Property<string>(ObjectOwnerNamePropertyName);
                propertyBuilder.MemberType(ElrivioMemberType.Regular);
                propertyBuilder.Getter((x) => x.ObjectOwnerName);
                propertyBuilder.Setter((obj, value) => obj.ObjectOwnerName = value);
                propertyBuilder.Size(ObjectOwnerNamePropertySize);
                propertyBuilder.NonCloneable(true);
                propertyBuilder.IsAuditable(false);
                propertyBuilder.IsNotifiable(false);
            }
            {
                var propertyBuilder = entityBuilder.Property<BusinessModelType>(SupportedObjectTypePropertyName);
                propertyBuilder.MemberType(ElrivioMemberType.Regular);
                propertyBuilder.Getter((x) => x.SupportedObjectType);
                propertyBuilder.Setter((obj, value) => obj.SupportedObjectType = value);
                propertyBuilder.ValueConverter(typeof(BusinessModelTypeValueConverter));
                propertyBuilder.IsAuditable(true);
                propertyBuilder.IsNotifiable(true);
            }
            {
                var propertyBuilder = entityBuilder.Property<string>(SupportedObjectTypeFullNamePropertyName);
                propertyBuilder.MemberType(ElrivioMemberType.Calculated);
                propertyBuilder.Getter((x) => x.SupportedObjectTypeFullName);
                propertyBuilder.PersistentAlias(SupportedObjectTypeFullNameAliasExpression, SupportedObjectTypeFullNameAliasExpressionInMemory);
                propertyBuilder.IsAuditable(false);
                propertyBuilder.IsNotifiable(false);
            }
            #endregion Properties
            #region Collections
            {
                // Declares a composite association that is also aggregated, matching the
                // Association and Aggregated attributes on CustomProperties. Only a getter is
                // given, because the collection is never replaced.
                var propertyBuilder = entityBuilder.Property<XPCollection<CustomProperty>>(CustomPropertiesPropertyName);
                propertyBuilder.Association("CustomProperties-CustomPropertySchema", AssociationType.Composite);
                propertyBuilder.Aggregated(true);
                propertyBuilder.Getter((x) => x.CustomProperties);
            }
            #endregion Collections
            #region Component properties
            {
                // Scope is registered like the other regular members, with a getter, a setter,
                // auditing and notification.
                var propertyBuilder = entityBuilder.Property<CustomPropertySchemaScope>(ScopePropertyName);
                propertyBuilder.MemberType(ElrivioMemberType.Regular);
                propertyBuilder.Getter((x) => x.Scope);
                propertyBuilder.Setter((obj, value) => obj.Scope = value);
                propertyBuilder.IsAuditable(true);
                propertyBuilder.IsNotifiable(true);
            }
            #endregion Component properties
        }
    }
}
