using System;
using System.Collections.Generic;
using System.ComponentModel;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Xpo.Model.Core;

/// <summary>
/// Fluent builder for one property. Each setter returns the same builder so calls can be chained,
/// and Build hands over the underlying model property.
/// </summary>
public class PropertyBuilder<T, G> : IPropertyBuilder, ICalculatedSumBuilder
	where T : class, INotifyPropertyChanged
{
	private readonly XpoModelProperty<T, G> _property;
	private readonly List<Attribute> _attributes = new List<Attribute>(5);
	private readonly EntityBuilder<T>? _parent;
    
	public PropertyBuilder(XpoModelEntity<T> entity, string name, EntityBuilder<T>? parent = null)
	{
		_property = new XpoModelProperty<T, G>(entity, name);
		_parent = parent;
	}

	/// <summary>
	/// The entity builder this property belongs to, so a chain can go on with the entity.
	/// </summary>
	public EntityBuilder<T> DefParent()
	{
		return _parent ?? throw new InvalidOperationException("The property builder was not created by an entity builder.");
	}

	/// <summary>
	/// Starts the next property of the same entity, so registrations can be chained.
	/// </summary>
	public PropertyBuilder<T, G2> Property<G2>(string name)
	{
		return DefParent().Property<G2>(name);
	}

	public PropertyBuilder<T, G> AddAttribute(Attribute attribute)
	{
		_attributes.Add(attribute);
		return this;
	}

	public PropertyBuilder<T, G> IsAuditable(bool value = true)
	{
		_property.IsAuditable = value;
		return this;
	}

	public PropertyBuilder<T, G> IsNotifiable(bool value = true)
	{
		_property.IsNotifiable = value;
		return this;
	}

	public PropertyBuilder<T, G> IsInfoExtender(bool value = true)
	{
		_property.IsInfoExtender = value;
		return this;
	}

	public PropertyBuilder<T, G> NonCloneable(bool value = true)
	{
		_property.SetFlag(XpoFlags.NonCloneable, value);
		return this;
	}

	public PropertyBuilder<T, G> Delayed(bool value = true)
	{
		_property.SetFlag(XpoFlags.Delayed, value);
		return this;
	}

	public PropertyBuilder<T, G> ExplicitLoading(int value)
	{
		_property.ExplicitLoading = value;
		return this;
	}

	public PropertyBuilder<T, G> ManyToManyAlias(string propertyName, string targetPropertyName)
	{
		_property.ManyToManyAlias = new ManyToManyAlias(propertyName, targetPropertyName);
		return this;
	}

	public PropertyBuilder<T, G> ValueConverter(Type type)
	{
		_property.ValueConverter = type;
		return this;
	}

	public PropertyBuilder<T, G> DataSourceCriteria(string criteria)
	{
		_property.DataSourceCriteria = criteria;
		return this;
	}

	public PropertyBuilder<T, G> IsInfoExtenderOwner(bool value = true)
	{
		_property.IsInfoExtenderOwner = value;
		return this;
	}

	public PropertyBuilder<T, G> Size(int size)
	{
		_property.Size = size;
		return this;
	}

	public PropertyBuilder<T, G> Association(string name, AssociationType associationType = AssociationType.One)
	{
		_property.Association = new Association(name, associationType);
		return this;
	}

	public PropertyBuilder<T, G> DbType(string dbType)
	{
		_property.DbType = dbType;
		return this;
	}

	/// <summary>
	/// Marks the property as a calculated sum before the callback runs. The callback adds its
	/// sources through ICalculatedSumBuilder, and they are kept until Build.
	/// </summary>
	public PropertyBuilder<T, G> ConfigureCalculatedSum(Action<ICalculatedSumBuilder> options)
	{
		ElrivioArgumentException.ThrowIfNull(options);
		_property.IsCalculatedSum = true;
		options(this);
		return this;
	}

	private readonly List<CalculatedSummarySource> _summarySources = new List<CalculatedSummarySource>(5);

	private void AddSummarySource(string path, string? ownerCriteria = null)
	{
		_summarySources.Add(new CalculatedSummarySource(path)
		{
			OwnerCriteria = ownerCriteria
		});
	}

	/// <summary>
	/// Each call replaces the previous Key setting.
	/// </summary>
	public PropertyBuilder<T, G> Key(bool autoGenerate = true)
	{
		_property.Key = new Key()
		{
			AutoGenerate = autoGenerate
		};
		return this;
	}

	public PropertyBuilder<T, G> MemberType(ElrivioMemberType propertyType)
	{
		_property.MemberType = propertyType;
		return this;
	}

	public PropertyBuilder<T, G> Setter(Action<T, G> action)
	{
		_property._setFunction = action;
		return this;
	}
    
	public PropertyBuilder<T, G> Getter(Func<T, G> function)
	{
		_property._getFunction = function;
		return this;
	}
    
	public PropertyBuilder<T, G> AddFlag(XpoFlags flag)
	{
		_property.AddFlag(flag);
		return this;
	}
	
	/// <summary>
	/// DevExpress xpo has a bug, that causes xpcollection with NonPersistentAlias to not unsubscribe child object from parent propertyChanged,
	/// so the parent objects will be kept indefinetly (well until session exists)
	/// setting this flag will cause the xpo property to be unsubscribed either via 'UpdateProxyObject' (when it is called by loading progress), or via manually unsubscribing during NonPersistentAlias setter
	/// this fixes the problem for single objects and for server collections, but SubCollections (probably from CloneCreator) are still affected and will need to set this flag until a better solution is found
	/// </summary>
	/// <param name="value"></param>
	/// <returns></returns>
	public PropertyBuilder<T, G> Aggregated(bool value = true)
	{
		_property.SetFlag(XpoFlags.Aggregated, value);
		return this;
	}

	public PropertyBuilder<T, G> RemoveFlag(XpoFlags flag)
	{
		_property.RemoveFlag(flag);
		return this;
	}
    
	public PropertyBuilder<T, G> PersistentAlias(string databaseAlias, string inMemoryAlias)
	{
		_property.PersistentAlias = new PersistentAlias(databaseAlias, inMemoryAlias);
		return this;
	}

	public PropertyBuilder<T, G> ValidateOnCommit()
	{
		_property.AddFlag(XpoFlags.ValidateExtraOnCommit);
		return this;
	}
	
	/// <summary>
	/// Copies the summary sources into an array. Sources added after Build do not reach the
	/// property unless Build is called again.
	/// </summary>
	public XpoModelProperty Build()
	{
		_property.CalculationSummarySources = _summarySources.ToArray();
		return _property;
	}

	void ICalculatedSumBuilder.AddSource(string path, string? ownerCriteria)
	{
		AddSummarySource(path, ownerCriteria);
	}
}
