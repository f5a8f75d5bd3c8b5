using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using DevExpress.Xpo.Metadata.Helpers;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo.Cache;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Utils;
using VELTETOR.Utils.Logging;

namespace VELTETOR.Enterprise.Xpo.Model.Core;

/// <summary>
/// Collects entity builders and domain component types, then turns them into an XpoModelDictionary
/// tied to XPO class infos and, on the server role, to ElrivioTypeInfo metadata.
/// </summary>
public class ModelBuilder
{
	/// <summary>
	/// Returns the existing builder for T when one is registered, so repeated calls configure the
	/// same entity. If the stored builder is not an EntityBuilder&lt;T&gt;, a new one replaces it.
	/// </summary>
	public EntityBuilder<T> Entity<T>()
		where T: class, INotifyPropertyChanged
	{
		var type = typeof(T);
		if (_dictionary.TryGetValue(type.TypeHandle, out var builder)
			&& builder is EntityBuilder<T> entity)
		{
			return entity;
		}

		var newEntity = new EntityBuilder<T>();
		_dictionary[type.TypeHandle] = newEntity;
		return newEntity;
	}

	public void DomainComponent<T>()
		where T : ElrivioNotifyPropertyChangedObject
	{
		DomainComponentCore(typeof(T));
	}

	public void DomainComponent(Type type)
	{
		if (!typeof(ElrivioNotifyPropertyChangedObject).IsAssignableFrom(type))
		{
			throw new ArgumentException(
				$"Arguent '{nameof(type)}' must be assignable from {nameof(ElrivioNotifyPropertyChangedObject)}! Value: {type.FullName}");
		}

		DomainComponentCore(type);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	private void DomainComponentCore(Type type)
	{
		_domainComponents.Add(type);
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	internal static bool Building { get; private set; }

	/// <summary>
	/// Builds every registered entity and checks that full names, short names and TypeIds are
	/// unique and that every TypeId is non-empty. Any violation throws before a dictionary is
	/// returned.
	/// </summary>
	public XpoModelDictionary BuildDictionary(
		XPDictionary xpDictionary,
		ElrivioDataLayerFactory factory,
		DataLayerRole role)
	{
		var xpoDictionary = new Dictionary<RuntimeTypeHandle, XpoModelEntity>(_dictionary.Count);
		var dictionaryByFullName = new Dictionary<string, XpoModelEntity>(_dictionary.Count);
		var dictionaryByName = new Dictionary<string, XpoModelEntity>(_dictionary.Count);
		var entityByTypeId = new Dictionary<Guid, ElrivioTypeInfo>(_dictionary.Count);
		var domainComponents = new HashSet<ElrivioTypeInfo>(100);
		var elrivioTypeInfoTypes = new List<ElrivioTypeInfo>(_dictionary.Count);

		try
		{
			// Building stays true for the whole pass and is reset in the finally block, so it also
			// drops back to false when a check throws.
			Building = true;

			foreach (var pair in _dictionary)
			{
				var entity = pair.Value.Build();
				// Full names and short names are checked separately, because two types in
				// different namespaces can share a short Name and only the second check catches
				// that.
				if (!dictionaryByFullName.TryAdd(entity.Type.FullName!, entity))
				{
					throw new InvalidOperationException(
						"Xpo model contains classes with duplicit Type.FullName '" + entity.FullName + "'!");
				}

				if (!dictionaryByName.TryAdd(entity.Type.Name, entity))
				{
					throw new InvalidOperationException(
						"Xpo model contains classes with duplicit Type.Name '" + entity.Name + "'!");
				}

				if (entity.TypeId == Guid.Empty)
				{
					throw new InvalidOperationException("Every persistent or non-persistent object must have TypeId attribute! Current Type: " + entity.FullName);
				}

				if (!entityByTypeId.TryAdd(entity.TypeId, entity.TypeInfo!))
				{
					var duplicateType = entityByTypeId[entity.TypeId];
					throw new InvalidOperationException(
						$"Type with TypeIdAttribute '{entity.TypeId}' already exists in the Business Model! Current Type: {entity.FullName}, Duplicit Type: {duplicateType.FullName}");
				}

				// The XPDictionary must already know the type; the model never creates class infos
				// here, it only links to them.
				var xpInfo = xpDictionary.QueryClassInfo(entity.Type!);
				if (xpInfo is null)
				{
					throw new InvalidOperationException("XPClassInfo for persistent type '" + entity.Type?.FullName +
					                                    "' was not created!");
				}

				entity.SetXPClassInfo(xpInfo);

				ElrivioTypeInfo? entityTypeInfo = null;
				// ElrivioTypeInfo is registered and customized only on the server role, so on other
				// roles TypeInfo-based linking below is skipped.
				if (role == DataLayerRole.Server)
				{
					factory.TypesInfo.RegisterEntity(xpInfo.ClassType);
					entityTypeInfo = XpoCache.FindTypeInfo(entity.Type!);
					entity.SetElrivioTypeInfo(entityTypeInfo);
					factory.CustomizeTypeInfo(entityTypeInfo);
					elrivioTypeInfoTypes.Add(entityTypeInfo);
				}

				// The property loop needs the XP member info set first, because
				// AddAttributes(factory, entity, property) reads it.
				AddAttributes(entity);

				foreach (var property in entity.Properties.Values)
				{
					if (role == DataLayerRole.Server && entity.TypeInfo is not null)
					{
						var memberInfo = entity.TypeInfo.FindMember(property.Name, false);
						if (memberInfo is not null)
						{
							property.SetElrivioMemberInfo(memberInfo);
						}
					}
					
					var xpMemberInfo = xpInfo.FindMember(property.Name);
					if (xpMemberInfo is not null)
					{
						property.SetXPMemberInfo(xpMemberInfo);
					}

					AddAttributes(factory, entity, property);
				}

				// Second pass over XPO members fills XP member info into ElrivioMemberInfos that have
				// no matching model property.
				if (entityTypeInfo is not null)
				{
					XPMemberInfo[] members = xpInfo.Members;
					foreach (XPMemberInfo member in members)
					{
						ElrivioMemberInfo? memberInfo = entityTypeInfo.FindMember(member.Name, false);
						memberInfo?.UpdateXPMemberInfoIfMissing(member);
					}
				}

				xpoDictionary[pair.Key] = entity;
			}

			// XPObjectType support with PersistentTypes (used in lists with mixed data)
			XPClassInfo objectTypeClassInfo = xpDictionary.QueryClassInfo(typeof(XPObjectType));
			XpoCache.FindTypeInfo<XPObjectType>().XPClassInfo = objectTypeClassInfo;

			// Support of feature "Validation" for non-persistent classes, but also on persistent classes is not hurting
			XPClassInfo persistentBaseClassInfo = xpDictionary.QueryClassInfo(typeof(PersistentBase));
			XpoCache.FindTypeInfo<PersistentBase>().XPClassInfo = persistentBaseClassInfo;

			//Domain components were registered in 'XpoModelDictionary' during their "EntityBuilder<T>.Build()" and persistent classinfo should be created by XPO automatically, so we need to handle elrivioTypeInfos separately
			if (role == DataLayerRole.Server)
			{
				// Domain components get no XPClassInfo here. They share the TypeId uniqueness
				// check with entities, so a component cannot reuse an entity's TypeId.
				foreach (Type type in _domainComponents)
				{
					factory.TypesInfo.RegisterEntity(type);
					var elrivioTypeInfo = XpoCache.FindTypeInfo(type);
					elrivioTypeInfo.UpdatePropertiesByAttributesFromReflection(isEdfbaseobject: false);

					if (elrivioTypeInfo.TypeId == Guid.Empty)
					{
						throw new InvalidOperationException(
							"Every persistent and non persistent type registered in model must have TypeIdAttribute! Type: " +
							elrivioTypeInfo.FullName);
					}

					if (!entityByTypeId.TryAdd(elrivioTypeInfo.TypeId, elrivioTypeInfo))
					{
						var duplicateType = entityByTypeId[elrivioTypeInfo.TypeId];
						throw new InvalidOperationException(
							$"Type with TypeIdAttribute '{elrivioTypeInfo.TypeId}' already exists in the Business Model! Current Type: {elrivioTypeInfo.FullName}, Duplicit Type: {duplicateType.FullName}");
					}

					domainComponents.Add(elrivioTypeInfo);
					elrivioTypeInfoTypes.Add(elrivioTypeInfo);
				}
			}

			// Associated-member initialization runs only after all entities and components are
			// registered, so that cross-type lookups can find their targets.
			foreach (ElrivioTypeInfo typeInfo in elrivioTypeInfoTypes)
			{
				foreach (ElrivioMemberInfo memberInfo in typeInfo.GetMembers())
				{
					memberInfo.InitializeAssociatedMemberInfoAndLastMember();
				}
			}
		}
		finally
		{
			Building = false;
		}

		var result = new XpoModelDictionary(xpDictionary, xpoDictionary, dictionaryByName, dictionaryByFullName, domainComponents);
		if (role == DataLayerRole.Server)
		{
			// The object cache schema is rebuilt only after the dictionary is complete and only
			// for the server role.
			ObjectCache.RebuildCacheSchema();
		}
		
		return result;
	}
	
	private static void AddAttributes(XpoModelEntity entity)
	{
	}

	/// <summary>
	/// Writes the attribute straight into the private attribute stores of XPO and XAF info objects
	/// through reflection. An XPO store that is missing is created; a XAF list that is missing
	/// throws.
	/// </summary>
	private static void AddAttribute<T>(XPTypeInfo? xpoInfo, IBaseInfo? xafInfo, T attribute)
		where T : Attribute
	{
		if (xpoInfo is not null)
		{
			var xpoAttributesDictionary = DXReflectionCore.Xpo.AttributesField.GetValue(xpoInfo) as Dictionary<string, Attribute>;
			if (xpoAttributesDictionary is null)
			{
				xpoAttributesDictionary = new Dictionary<string, Attribute>(2);
				DXReflectionCore.Xpo.AttributesField.SetValue(xpoInfo, xpoAttributesDictionary);
			}
			
			var xpoAttributesByTypeDictionary = DXReflectionCore.Xpo.AttributesByTypeField.GetValue(xpoInfo) as Dictionary<Type, Attribute>;
			if (xpoAttributesByTypeDictionary is null)
			{
				xpoAttributesByTypeDictionary = new Dictionary<Type, Attribute>(2);
				DXReflectionCore.Xpo.AttributesByTypeField.SetValue(xpoInfo, xpoAttributesByTypeDictionary);
			}

			var attributeType = typeof(T);
			var attributeTypeName = attributeType.Name;
			
			// The XPO stores are keyed by attribute type, so a later attribute of the same type
			// replaces the earlier one. The XAF lists only append.
			xpoAttributesDictionary[attributeTypeName] = attribute;
			xpoAttributesByTypeDictionary[attributeType] = attribute;
		}
		
		if (xafInfo is not null)
		{
			if (DXReflectionCore.Xaf.AllAttributesField.GetValue(xafInfo) is not List<Attribute> xafAttributes)
			{
				throw new InvalidOperationException(
					$"DevExpress type '{xafInfo.GetType().Name}' has null 'attributes' field!");
			}

			if (DXReflectionCore.Xaf.OwnAttributesField.GetValue(xafInfo) is not List<Attribute> xafAttributesByType)
			{
				throw new InvalidOperationException(
					$"DevExpress type '{xafInfo.GetType().Name}' has null 'attributesByType' field!");
			}

			xafAttributes.Add(attribute);
			xafAttributesByType.Add(attribute);
		}
	}

	private static void AddAttributes(ElrivioDataLayerFactory factory, XpoModelEntity entity, XpoModelProperty property)
	{
		var xpPropInfo = property.XPMemberInfo; // XPObject setter should create attributes by dictionary
		var xafPropInfo = property.MemberInfo; // ElrivioTypeInfo setter should create attributes by property
		
		// A Calculated or ReadOnly property takes its storage from a backing field named as the
		// property with a lower-cased first letter. For example, Total uses total, and Value uses
		// _value instead of value. A Calculated property given a persistent alias is evaluated from it.
		if ((property.MemberType == ElrivioMemberType.Calculated && property.PersistentAlias is null) || property.MemberType == ElrivioMemberType.ReadOnly)
		{
			// Calculated property requires the persistent property to contain a value
			var fieldName = StringUtils.ToFirstCharLowerCased(property.Name);
			if (fieldName == "value")
			{
				fieldName = "_value";
			}

			xpPropInfo = entity.XPClassInfo!.FindMember(fieldName);
			if (xpPropInfo is null)
			{
				throw new InvalidOperationException(
					$"{property.MemberType} property '{entity.Name}.{property.Name}' must have field with name '{fieldName}'");
			}
			
			// The backing field's change notifications are renamed to the public property, so
			// listeners see the property name.
			xafPropInfo = entity.TypeInfo?.FindMember(fieldName, false);
			if (xafPropInfo is not null && property.MemberInfo is not null)
			{
				xafPropInfo.UpdatePropertyChangeName(property.Name);
				property.MemberInfo.FieldMember = xafPropInfo;

				if (property.MemberType == ElrivioMemberType.Calculated)
				{
					property.MemberInfo.CalculatedPropertyInfo = CalculatedPropertyInfo.Create(property);
				}
			}
		}

		if (!string.IsNullOrWhiteSpace(property.DbType))
		{
			DbTypeAttribute? attribute = null;
			if (property.DbType.Equals("json", System.StringComparison.InvariantCultureIgnoreCase))
			{
				// A "json" DbType maps per provider: PostgreSQL gets jsonb, MsSql gets
				// nvarchar(size) with max when Size is -1 or unset, SQLite gets text, MariaDB gets
				// no attribute, and any other provider throws.
				if (factory.ConnectionString.DatabaseProvider is DatabaseProviderType.PostgreSQL)
				{
					attribute = new DbTypeAttribute("jsonb");
				}
				else if (factory.ConnectionString.DatabaseProvider is DatabaseProviderType.MsSql)
				{
					string sizeText = 
						  property.Size == SizeAttribute.Unlimited 
						? "max" 
						: property.Size.HasValue 
							? property.Size.Value.ToString()
							: "max";

					attribute = new DbTypeAttribute($"nvarchar({sizeText})");
				}
				else if (factory.ConnectionString.DatabaseProvider is DatabaseProviderType.SQLite)
				{
					attribute = new DbTypeAttribute("text");
				}
				else if (factory.ConnectionString.DatabaseProvider is DatabaseProviderType.MariaDb)
				{
					//this means this model will not create json columns for maria but will use ElrivioJsonClob<T> object mapped onto 
					//nvarchar -xpo holds all model properties so we can not set DbTypeAttribute for MariaDb because this would change TypeMapping, that requires to know the type of clob data at xpo creation time (it would need to parse ElrivioJsonClob<T>)
				}
				else
				{
					throw new NotSupportedException($"Json columns are not supported for database provider '{factory.ConnectionString.DatabaseProvider}'");
				}
			}
			else
			{
				attribute = new DbTypeAttribute(property.DbType);
			}

			if (attribute is not null)
			{
				// DbType is applied only to the XPO member, never to XAF metadata.
				AddAttribute(xpPropInfo, null, attribute);
			}
		}
		
		if (property.Size.HasValue)
		{
			// Size goes to XPO, and to XAF only when server-role linking found a member.
			AddAttribute(xpPropInfo, xafPropInfo?.Source, new SizeAttribute(property.Size.Value));
		}
	}

	private readonly Dictionary<RuntimeTypeHandle, IEntityBuilder> _dictionary = new Dictionary<RuntimeTypeHandle, IEntityBuilder>(300);
	private readonly HashSet<Type> _domainComponents = new HashSet<Type>(50);
}
