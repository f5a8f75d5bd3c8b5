/*
 * Holds the small pieces that describe an XPO model entity: an association descriptor, reflected
 * handles to private DevExpress fields, a fluent entity builder, a key setting and a many-to-many
 * alias pair. The builder's setters write straight into one draft XpoModelEntity<T>, which exists
 * from the builder's construction on. Property builders are cached by name until Build runs them
 * and freezes their results into the entity's Properties. The reflected field handles are resolved
 * once, when DXReflectionCore is first used, and are then shared through its static fields.
 */
using System.Collections.Frozen;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.Metadata;
using DevExpress.Xpo.Metadata.Helpers;
using VELTETOR.Utils;

// ReSharper disable AssignNullToNotNullAttribute

namespace VELTETOR.Enterprise.Xpo.Model.Core;

#region Association

/// <summary>
/// Explicit singular foreign key based association.
/// </summary>
public class Association
{
    #region Properties

    /// <summary>
    /// Name of this association.
    /// </summary>
    public string Name { get; }

    public AssociationType AssociationType { get; }

    #endregion

    public Association(string name, AssociationType associationType)
    {
        Name = name;
        AssociationType = associationType;
    }
}

#endregion

#region DXReflection

public class DXReflectionCore
{
    /// <summary>
    /// The private constructor keeps instances from being created, so the class is used only
    /// through its static fields.
    /// </summary>
    private DXReflectionCore()
    { }

    /// <summary>
    /// Reads private DevExpress fields by name; if the library renames them, initialization fails
    /// with InvalidDataException.
    /// </summary>
    private static DXReflectionXpo CreateXpo()
    {
        var xpTypeInfo = typeof(XPTypeInfo);
        // With Instance | NonPublic, GetField returns only private fields declared on XPTypeInfo
        // itself, not private fields inherited from its base types.
        var atributesField = xpTypeInfo.GetField("attributes", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
        var typedAttributesField = xpTypeInfo.GetField("typedAttributes", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

        if (atributesField == null)
            throw new InvalidDataException("DevExpress 'XPTypeInfo' does not have field 'attributes'!");

        if (typedAttributesField == null)
            throw new InvalidDataException("DevExpress 'XPTypeInfo' does not have field 'typedAttributes'!");

        return new DXReflectionXpo()
        {
            AttributesField = atributesField,
            AttributesByTypeField = typedAttributesField
        };
    }

    private static DXReflectionXaf CreateXaf()
    {
        // This follows the same lookup pattern as CreateXpo, against XAF's BaseInfo instead of
        // XPTypeInfo.
        var baseInfo = typeof(DevExpress.ExpressApp.DC.BaseInfo);
        var allAtributesField = baseInfo.GetField("allAttributes", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
        var ownAttributesField = baseInfo.GetField("ownAttributes", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

        if (allAtributesField == null)
            throw new InvalidDataException("DevExpress 'BaseInfo' does not have field 'allAttributes'!");

        if (ownAttributesField == null)
            throw new InvalidDataException("DevExpress 'BaseInfo' does not have field 'ownAttributes'!");

        return new DXReflectionXaf()
        {
            AllAttributesField = allAtributesField,
            OwnAttributesField = ownAttributesField
        };
    }

    /// <summary>
    /// Both are resolved when the class is first touched, so a missing field surfaces as a
    /// TypeInitializationException.
    /// </summary>
    public static readonly DXReflectionXpo Xpo = CreateXpo();
    public static readonly DXReflectionXaf Xaf = CreateXaf();
}

public class DXReflectionXpo
{
    /// <summary>
    /// The required init members force both handles to be supplied in the object initializer, so a
    /// created holder never has an unset field.
    /// </summary>
    public required System.Reflection.FieldInfo AttributesField { get; init; }
    public required System.Reflection.FieldInfo AttributesByTypeField { get; init; }
}

public class DXReflectionXaf
{
    public required System.Reflection.FieldInfo AllAttributesField { get; init; }
    public required System.Reflection.FieldInfo OwnAttributesField { get; init; }
}

#endregion

#region EntityBuilder

public class EntityBuilder<T> : IEntityBuilder where T : class, System.ComponentModel.INotifyPropertyChanged
{
    /// <summary>
    /// The draft entity is created once and shared with every property builder, so GetDraft can
    /// hand it out before Build has filled Properties.
    /// </summary>
    private readonly XpoModelEntity<T> _entity;
    private readonly Dictionary<string, IPropertyBuilder> _properties;

    public EntityBuilder()
    {
        _entity = new XpoModelEntity<T>();
        // Ten is only the starting capacity; the dictionary grows past it as needed.
        _properties = new(10);
    }

    public XpoModelEntity GetDraft()
    {
        return _entity;
    }

    public EntityBuilder<T> Constructor(Func<IElrivioSession, T> createFunction)
    {
        // Rejecting null here means the entity's constructor guard is reached only when
        // Constructor is never called.
        ElrivioArgumentException.ThrowIfNull(createFunction);
        _entity._createFunction = createFunction;
        return this;
    }

    public EntityBuilder<T> Parent(IEntityBuilder parent)
    {
        // This goes through the entity's Parent setter, which also adds the entity to the parent's
        // Children; calling it again with another parent moves the entity.
        _entity.Parent = parent.GetDraft();
        return this;
    }

    public EntityBuilder<T> IsAbstract(bool value = true)
    {
        _entity.IsAbstract = value;
        return this;
    }

    public EntityBuilder<T> IsAuditable(bool value = true)
    {
        _entity.IsAuditable = value;
        return this;
    }

    public EntityBuilder<T> IsNotifiable(bool value = true)
    {
        _entity.IsNotifiable = value;
        return this;
    }

    public EntityBuilder<T> AddFlag(XpoFlags flag)
    {
        // Flags accumulate with bitwise OR, so for example adding Delayed after NonCloneable keeps
        // both.
        _entity.AddFlag(flag);
        return this;
    }

    public EntityBuilder<T> RemoveFlag(XpoFlags flag)
    {
        _entity.RemoveFlag(flag);
        return this;
    }

    public EntityBuilder<T> ModelSource(XpoModelSource source)
    {
        _entity.Source = source;
        return this;
    }

    public EntityBuilder<T> MapInheritance(MapInheritanceType map)
    {
        _entity.MapInheritance = map;
        return this;
    }

    public EntityBuilder<T> DeferredDeletion(bool value = true)
    {
        _entity.DeferredDeletion = value;
        return this;
    }

    public EntityBuilder<T> OptimisticLocking(bool value = true)
    {
        _entity.OptimisticLocking = value;
        return this;
    }

    public EntityBuilder<T> XafDefaultProperty(string propertyName)
    {
        // The name is stored as given and is not checked against the registered properties.
        _entity.XafDefaultPropertyName = propertyName;
        return this;
    }

    public EntityBuilder<T> TypeId(Guid typeId)
    {
        _entity.TypeId = typeId;
        return this;
    }

    public EntityBuilder<T> IsInfoExtender(bool value = true)
    {
        _entity.IsInfoExtender = value;
        return this;
    }

    public EntityBuilder<T> IsInfoExtenderOwner(bool value = true)
    {
        _entity.IsInfoExtenderOwner = value;
        return this;
    }

    public PropertyBuilder<T, G> Property<G>(string name)
    {
        // Repeated calls return the same builder; asking with a different G returns null from the
        // as-cast instead of throwing.
        if (_properties.TryGetValue(name, out var builder))
            return builder as PropertyBuilder<T, G>;

        // Every new builder receives the shared draft entity and this builder.
        var propertyBuilder = new PropertyBuilder<T, G>(_entity, name, this);
        _properties[name] = propertyBuilder;
        return propertyBuilder;
    }

    /// <summary>
    /// The property read by the expression (x => x.Name), registered by its member name.
    /// </summary>
    public PropertyBuilder<T, G> Property<G>(System.Linq.Expressions.Expression<Func<T, G>> property)
    {
        // A body that is not a member access, such as a method call, makes this cast throw
        // InvalidCastException; for x => x.Address.City only the last member, City, is used as the
        // name.
        return Property<G>(((System.Linq.Expressions.MemberExpression)property.Body).Member.Name);
    }

    /// <summary>
    /// Building again re-runs every property builder and replaces Properties; the same entity
    /// instance is returned each time.
    /// </summary>
    public XpoModelEntity Build()
    {
        Dictionary<string, XpoModelProperty> dictionary = new(_properties.Count);

        foreach (var builder in _properties.Values)
        {
            var property = builder.Build();
            // Entries are keyed by the built property's Name, so two builders producing the same
            // name leave only the last one.
            dictionary[property.Name] = property;
        }

        // Freezing gives a read-only lookup, and the assignment replaces any dictionary from an
        // earlier Build.
        _entity.Properties = dictionary.ToFrozenDictionary();
        return _entity;
    }
}

#endregion

#region Key

public class Key
{
    /// <summary>
    /// Without an explicit setting, a key is marked for automatic generation.
    /// </summary>
    public bool AutoGenerate { get; set; } = true;
}

#endregion

#region SubCollection

/// <summary>
/// A default(ManyToManyAlias) has both names null, because the struct has no parameterless
/// constructor that sets them.
/// </summary>
public readonly struct ManyToManyAlias
{
    public string PropertyName { get; }
    public string TargetPropertyName { get; }

    public ManyToManyAlias(string propertyName, string targetPropertyName)
    {
        PropertyName = propertyName;
        TargetPropertyName = targetPropertyName;
    }
}

#endregion
