/*
 * Builds an OData EDM model from an XPO metadata dictionary. The constructor scans the dictionary
 * once and picks the published classes. For each class it maps the public members declared there
 * to their CLR properties, skipping members already recorded on a base class. That map drives
 * every later step. On its first call, GetEdmModel registers fixed complex and enum types, then
 * adds each published class as an entity type with its base type, keys, properties, navigation
 * properties and entity set, and caches the result. The configuration can veto classes and
 * members, and the pluralization service names the entity sets.
 */
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Interoperability;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.WebAPI.OData.Abstractions;
using VELTETOR.Utils;
using Microsoft.AspNet.OData.Builder;
using Microsoft.AspNet.OData.Routing.Conventions;
using Microsoft.OData.Edm;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;

namespace VELTETOR.Enterprise.WebAPI.OData.Builders
{
    public class XpoODataModelBuilder : ODataModelBuilder
    {
        private XPDictionary Dictionary { get; set; }
        /// <summary>
        /// Built by the first GetEdmModel call and returned on every later call, so later changes
        /// to the builder do not reach it.
        /// </summary>
        private IEdmModel EdmModel { get; set; }

        /// <summary>
        /// Maps each published class to its own published members and their CLR properties.
        /// </summary>
        protected Dictionary<XPClassInfo, Dictionary<XPMemberInfo, PropertyInfo>> PublishedModelMetadata { get; }

        protected IEnumerable<XPClassInfo> PublishedClasses => PublishedModelMetadata.Keys;

        /// <summary>
        /// Enum configurations already added, keyed by the type that TypeUtils.GetSimpleType
        /// returns.
        /// </summary>
        protected Dictionary<Type, EnumTypeConfiguration> PublishedEnums { get; } = new Dictionary<Type, EnumTypeConfiguration>();
        /// <summary>
        /// Filled in InitializeProperties for each property configuration it creates. Complex
        /// Type-valued properties are not recorded here.
        /// </summary>
        protected Dictionary<PropertyConfiguration, XPMemberInfo> PublishedProperties { get; } = new Dictionary<PropertyConfiguration, XPMemberInfo>();
        /// <summary>
        /// Lets InitializeClassInfo return an existing configuration instead of adding a class
        /// twice.
        /// </summary>
        protected Dictionary<XPClassInfo, EntityTypeConfiguration> PublishedEntityTypes { get; } = new Dictionary<XPClassInfo, EntityTypeConfiguration>();

        public IElrivioODataConfiguration ODataConfiguration { get; init; }

        private IODataPluralizationService PluralizationService { get; }

        /// <summary>Krerira instancu <see cref="XpoODataModelBuilder" />.</summary>
        public XpoODataModelBuilder(XPDictionary dictionary, IODataPluralizationService pluralizationService, IElrivioODataConfiguration odataConfiguration)
        {
            // The configuration is needed at once, because the metadata scan on the next lines
            // calls it.
            ElrivioArgumentException.ThrowIfNull(odataConfiguration, nameof(odataConfiguration));
            this.Dictionary = dictionary;
            this.PluralizationService = pluralizationService;
            this.ODataConfiguration = odataConfiguration;
            // This is a virtual call in the constructor, so an override runs before any derived
            // constructor body and must not depend on fields set there.
            this.PublishedModelMetadata = this.GetXpoModelMetadata();
        }

        /// <summary>
        /// Orders classes by how many persistent classes their hierarchy has, so shorter chains
        /// (base classes) come first. This lets the ownership check find members already stored
        /// under an ancestor. Example: with published B and A : B, B is handled first, and a member
        /// already stored under B is left out of A.
        /// </summary>
        protected virtual Dictionary<XPClassInfo, Dictionary<XPMemberInfo, PropertyInfo>> GetXpoModelMetadata()
        {
            var membersByClass = new Dictionary<XPClassInfo, Dictionary<XPMemberInfo, PropertyInfo>>();
            var typesInfo = this.Dictionary.Classes.OfType<XPClassInfo>()
                                .Where(i => this.IsClassPublished(i))
                                .OrderBy(i => XPClassInfoExtension.GetAllPersistentClassesInHierarchy(i).Count())
                                .ToArray();
            foreach (var i in typesInfo)
            {
                var ownMembers = new Dictionary<XPMemberInfo, PropertyInfo>();
                var members = ((IEnumerable)i.Members).OfType<XPMemberInfo>();
                foreach (var member in members)
                {
                    // Non-public members and those failing IsMemberPublished are skipped before
                    // the configuration is asked.
                    if (!member.IsPublic || !this.IsMemberPublished(member, typesInfo)) continue;
                    var canBePublished = this.ODataConfiguration.MemberCanBePublished(member);
                    // A null answer from the configuration counts as a refusal, just like false.
                    if (canBePublished == true)
                    {
                        var baseClass = i.BaseClass;
                        var memberIsOwned = true;
                        // Walks the whole base chain, including unpublished ancestors, which
                        // simply have no entry. On the first match the loop ends by setting
                        // baseClass to null.
                        while (baseClass != null)
                        {
                            if (membersByClass.TryGetValue(baseClass, out var baseMembers) && baseMembers.ContainsKey(member))
                            {
                                memberIsOwned = false;
                                baseClass = null;
                                continue;
                            }
                            baseClass = baseClass.BaseClass;
                        }
                        if (memberIsOwned)
                        {
                            // GetProperty with only a name looks at public properties. Members
                            // with no matching property, and indexers, are dropped.
                            var property = i.ClassType.GetProperty(member.Name);
                            if (property != null && property.GetIndexParameters().Length <= 0)
                            {
                                ownMembers[member] = property;
                            }
                        }
                    }
                }
                // Every published class gets an entry, even an empty one, so ContainsKey on this
                // map later means the class is published.
                membersByClass[i] = ownMembers;
            }
            return membersByClass;
        }

        private bool IsClassPublished(XPClassInfo classInfo)
        {
            // A class is published only when every test passes: it derives from ElrivioBaseObject, its
            // key resolves to a CLR property, it is persistent, it passes the internal filter, and
            // the configuration returns true.
            if (!classInfo.ClassType.IsAssignableTo(typeof(ElrivioBaseObject)))
                return false;
            if (classInfo.KeyProperty != null)
            {
                // The key lookup ignores case and matches any visibility, static or instance. A
                // missing key property rejects the class, as does a class with no key at all.
                var propertyInfo = classInfo.ClassType.GetProperty(classInfo.KeyProperty.Name, BindingFlags.IgnoreCase | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.InvokeMethod);
                if (propertyInfo == null) return false;
            }
            else return false;
            if (!classInfo.IsPersistent || !ElrivioODataInternalConfiguration.ClassCanBePublished(classInfo))
                return false;
            // A null answer rejects the class.
            return this.ODataConfiguration.ClassCanBePublished(classInfo) == true;
        }

        /// <summary>
        /// Accepts a member as soon as one rule matches, in the order below, after the internal
        /// filter. Relation rules need the target class to be among the classes being published, so
        /// links to unpublished classes are left out.
        /// </summary>
        private bool IsMemberPublished(XPMemberInfo member, XPClassInfo[] publishedClasses)
        {
            if (!ElrivioODataInternalConfiguration.MemberCanBePublished(member))
                return false;
            //Persistent i jednostavni tipovi se mogu uvezati
            if (member.IsPersistent && (member.IsSimpleType() || member.MemberType == typeof(Type)))
                return true;
            //Aliased simple tipovi se uvezuju
            if (member.IsAliased && (member.IsSimpleType() || member.MemberType == typeof(Type)))
                return true;
            //Aliased EF objekti se uvezuju
            if (member.IsAliased && typeof(ElrivioBaseObject).IsAssignableFrom(member.MemberType))
                return true;
            //Webapi member kolekcije se mogu uvezati
            if (member.IsCollection && publishedClasses.Contains(member.CollectionElementType!))
                return true;
            //EF asocijacija se moze uvezati
            if (member.IsAssociation || member.HasAttribute(typeof(OneToOneAssociationAttribute)))
            {
                //Provjeravamo da je EF klasa publikovana
                if (publishedClasses.Contains(member.ReferenceType))
                    return true;
            }
            //EF liste nisu asocijacije, pa ih je potrebno kasnije uvezati
            if (member.IsNonAssociationList && publishedClasses.Contains(member.CollectionElementType))
                return true;
            //EF asocijacija koja se razvija u objekat se moze uvezati
            if (member.IsPersistent && !member.IsSimpleType() && member.IsExpandableToPersistent &&
                publishedClasses.Contains(member.ReferenceType!))
            {
                return true;
            }

            // Calculated properties that expand to a published persistent class are accepted like
            // persistent references.
            if (member.IsCalculatedProperty() && !member.IsSimpleType() && member.IsExpandableToPersistent &&
                publishedClasses.Contains(member.ReferenceType!))
            {
                return true;
            }
            // Collection-change properties are accepted without any target-class check.
            if (member.IsCollectionChangeProperty())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// On the first call only, registers the complex and enum types, then the entity types, and
        /// then calls base.GetEdmModel once.
        /// </summary>
        public override IEdmModel GetEdmModel()
        {
            if (this.EdmModel == null)
            {
                this.InitializeComplexTypes();
                this.InitializeEntityTypes();
                this.EdmModel = base.GetEdmModel();
            }
            return this.EdmModel;
        }

        /// <summary>
        /// Registers the CollectionChangeType enum with only its Add and Remove members. Also
        /// registers the CollectionChange complex type and a Type complex type that exposes only
        /// FullName, which InitializeProperties uses for Type-valued members.
        /// </summary>
        protected virtual void InitializeComplexTypes()
        {
            var collectionChangeType = this.EnumType<CollectionChangeType>();
            collectionChangeType.Member(CollectionChangeType.Add);
            collectionChangeType.Member(CollectionChangeType.Remove);
            var collectionChange = this.ComplexType<CollectionChange>();
            collectionChange.Property(c => c.ObjectKey);
            collectionChange.Property(c => c.PropertyName);
            collectionChange.Property(c => c.OrderIndex);
            collectionChange.EnumProperty(c => c.ChangeType);
            var typeType = this.ComplexType<Type>();
            typeType.Property(c => c.FullName);
        }

        protected virtual void InitializeEntityTypes()
        {
            foreach (var i in this.PublishedClasses)
            {
                this.InitializeClassInfo(i);
            }
        }

        /// <summary>
        /// Stores the new configuration in PublishedEntityTypes before recursing into the base
        /// class or related classes. Cycles such as A referencing B and B referencing A therefore
        /// end at the cached entry instead of looping.
        /// </summary>
        protected virtual EntityTypeConfiguration InitializeClassInfo(XPClassInfo? classInfo)
        {
            if (classInfo == null)
                throw new ArgumentNullException(nameof(classInfo), $"Argument '{nameof(classInfo)}' of the 'XpoODataModelBuilder.{nameof(this.InitializeClassInfo)}' method can not be NULL.");
            if (this.PublishedEntityTypes.TryGetValue(classInfo, out var r))
                return r;
            var clrType = classInfo.ClassType;
            var @case = this.AddEntityType(clrType);
            this.PublishedEntityTypes[classInfo] = @case;
            //Nasledjivanje
            if (classInfo.BaseClass != null && this.PublishedClasses.Contains(classInfo.BaseClass))
            {
                // The base class is set up first, or taken from the cache, so DerivesFrom gets its
                // configuration. An unpublished base class is skipped, and the type then has no
                // base type in the model.
                var entityType = this.InitializeClassInfo(classInfo.BaseClass);
                @case.DerivesFrom(entityType);
            }
            this.InitializeProperties(classInfo, @case);
            // The entity set name is whatever the pluralization service returns for the CLR type
            // name, for example Customers for Customer.
            var entitySetName = this.PluralizationService.Pluralize(clrType.Name);
            var entitySet = this.AddEntitySet(entitySetName, @case);
            // The edit-link builder ignores its argument and returns the same fixed Uri for every
            // entity.
            var selfLinkBuilder = new SelfLinkBuilder<Uri>(_ => new Uri("http://localhost"), followsConventions: true);
            entitySet.HasEditLink(selfLinkBuilder);
            return @case;
        }

        /// <summary>
        /// Adds members in name order. Branch order matters: keys, collections, references,
        /// non-association lists, enums, the CollectionChanges member, Type-valued members, and
        /// plain properties as the fallback.
        /// </summary>
        protected virtual void InitializeProperties(XPClassInfo classInfo, EntityTypeConfiguration entityType)
        {
            var publishedMembersDictionary = this.GetPublishedMembersDictionary(classInfo);
            foreach (var i in publishedMembersDictionary.OrderBy(i => i.Key.Name))
            {
                PropertyConfiguration? property = null;
                var xpMemberInfo = i.Key;
                var propertyInfo = i.Value;
                // A non-key member whose name matches the XPO key property, ignoring case, also
                // becomes an EDM key, and the branches below still add it.
                if (!xpMemberInfo.IsKey && classInfo.KeyProperty != null && classInfo.KeyProperty.Name.Equals(propertyInfo.Name, StringComparison.InvariantCultureIgnoreCase))
                {
                    entityType.HasKey(propertyInfo);
                }
                if (xpMemberInfo.IsKey)
                {
                    entityType.HasKey(propertyInfo);
                }
                else if (xpMemberInfo.IsCollection)
                {
                    if (!this.PublishedModelMetadata.ContainsKey(xpMemberInfo.CollectionElementType!))
                        this.InitializeClassInfo(xpMemberInfo.CollectionElementType);
                    // The many-valued navigation is added only when the element class is
                    // published.
                    if (this.PublishedModelMetadata.ContainsKey(xpMemberInfo.CollectionElementType!))
                        property = entityType.AddNavigationProperty(propertyInfo, EdmMultiplicity.Many);
                }
                else if (xpMemberInfo.IsAssociation || (xpMemberInfo.IsAliased && typeof(Enterprise.BusinessModelling.ElrivioBaseObject).IsAssignableFrom(xpMemberInfo.MemberType) && xpMemberInfo.ReferenceType != null) ||
                         (xpMemberInfo.IsPersistent && xpMemberInfo.ReferenceType != null) ||
                         (!xpMemberInfo.IsSimpleType() && xpMemberInfo.IsCalculatedProperty()))
                {
                    if (this.PublishedModelMetadata.ContainsKey(xpMemberInfo.ReferenceType!))
                        this.InitializeClassInfo(xpMemberInfo.ReferenceType);
                    // A single-valued navigation is added only for references to published
                    // classes. Other references get no model property.
                    if (PublishedModelMetadata.ContainsKey(xpMemberInfo.ReferenceType!))
                        property = entityType.AddNavigationProperty(propertyInfo, EdmMultiplicity.One);
                }
                else if (xpMemberInfo.IsNonAssociationList)
                {
                    // This is not a one-to-many or many-to-many relationship, so it can be treated as a regular collection navigation property
                    // Check if it's already in the model builder's metadata
                    if (!this.PublishedModelMetadata.ContainsKey(xpMemberInfo.CollectionElementType!))
                        this.InitializeClassInfo(xpMemberInfo.CollectionElementType);
                    if (PublishedModelMetadata.ContainsKey(xpMemberInfo.CollectionElementType!))
                        property = entityType.AddNavigationProperty(propertyInfo, EdmMultiplicity.Many);
                }
                else if (TypeUtils.GetSimpleType(xpMemberInfo.MemberType!).IsEnum)
                {
                    // Reuses an existing enum configuration, or registers one through
                    // InitializeEnum first.
                    if (this.PublishedEnums.ContainsKey(TypeUtils.GetSimpleType(xpMemberInfo.MemberType!)))
                    {
                        property = entityType.AddEnumProperty(propertyInfo);
                    }
                    else
                    {
                        this.InitializeEnum(xpMemberInfo.MemberType);
                        if (this.PublishedEnums.ContainsKey(TypeUtils.GetSimpleType(xpMemberInfo.MemberType!)))
                            property = entityType.AddEnumProperty(propertyInfo);
                    }
                }
                else if (xpMemberInfo.Owner.ClassType.IsAssignableTo(typeof(ICollectionChangesProvider)) && xpMemberInfo.Name == "CollectionChanges")
                {
                    // The CollectionChanges member of an ICollectionChangesProvider type becomes a
                    // collection property, not a navigation property.
                    property = entityType.AddCollectionProperty(propertyInfo);
                }
                else if (xpMemberInfo.MemberType == typeof(Type))
                {
                    // Type-valued members map to the complex Type registered in
                    // InitializeComplexTypes.
                    entityType.AddComplexProperty(propertyInfo);
                }
                else property = entityType.AddProperty(propertyInfo);
                if (property != null)
                {
                    this.PublishedProperties[property] = xpMemberInfo;
                }
            }
        }

        /// <summary>
        /// First looks for a published class whose IdClass has the same full name as classInfo,
        /// then for classInfo itself. If neither matches it returns an empty dictionary, so the
        /// class gets no properties.
        /// </summary>
        public virtual Dictionary<XPMemberInfo, PropertyInfo> GetPublishedMembersDictionary(XPClassInfo classInfo)
        {
            foreach (var i in PublishedModelMetadata.Keys)
            {
                if (i.IdClass.FullName == classInfo.FullName)
                {
                    return PublishedModelMetadata[i];
                }
            }
            if (PublishedModelMetadata.TryGetValue(classInfo, out var value))
                return value;
            return new Dictionary<XPMemberInfo, PropertyInfo>();
        }

        /// <summary>
        /// Runs the type through TypeUtils.GetSimpleType before the cache check, so an enum reached
        /// through different member types is registered once. Each value from Enum.GetValues
        /// becomes a member.
        /// </summary>
        protected virtual EnumTypeConfiguration InitializeEnum(Type type)
        {
            type = TypeUtils.GetSimpleType(type);
            if (this.PublishedEnums.TryGetValue(type, out var value))
                return value;
            var result = this.AddEnumType(type);
            foreach (var i in Enum.GetValues(type))
            {
                result.AddMember((Enum)Enum.ToObject(type, i));
            }
            this.PublishedEnums[type] = result;
            return result;
        }
    }
}
