using System.Collections.Frozen;
using DevExpress.Xpo.Metadata;

namespace VELTETOR.Enterprise.Xpo.Model;

/// <summary>
/// Represents a model dictionary for Xpo objects.
/// </summary>
public class XpoModelDictionary
{
    /// <summary>
    /// Frozen copies are built once at construction; changes to the source dictionaries after that
    /// are not seen by lookups.
    /// </summary>
    private readonly FrozenDictionary<string, XpoModelEntity> _entitiesByName;
    private readonly FrozenDictionary<string, XpoModelEntity> _entitiesByFullName;
    private readonly FrozenDictionary<RuntimeTypeHandle, XpoModelEntity> _entitiesByTypeHandle;
    private readonly XpoModelEntity[] _persistentEntities;
    /// <summary>
    /// Unlike the frozen lookups, this set is kept by reference and is also handed out by
    /// GetDomainComponents, so callers can change it.
    /// </summary>
    private readonly HashSet<ElrivioTypeInfo> _domainComponents;

    /// <summary>
    /// Gets the count of entities.
    /// </summary>
    public int Count => _entitiesByFullName.Count;

    /// <summary>
    /// Gets the count of persistent entities.
    /// </summary>
    public int PersistentEntityCount => _persistentEntities.Length;

    /// <summary>
    /// Gets the count of domain components.
    /// </summary>
    public int DomainComponentCount => _domainComponents.Count;

    public XPDictionary XPDictionary { get; }

    /// <summary>
    /// Initializes a new instance of the <see cref="XpoModelDictionary"/> class.
    /// </summary>
    /// <param name="entitiesByType">A dictionary containing entities by their type.</param>
    /// <param name="entitiesByName">A dictionary containing entities by their name.</param>
    /// <param name="entitiesByFullName">A dictionary containing entities by their full name.</param>
    internal XpoModelDictionary(
        XPDictionary dictionary,
        Dictionary<RuntimeTypeHandle, XpoModelEntity> entitiesByType,
        Dictionary<string, XpoModelEntity> entitiesByName,
        Dictionary<string, XpoModelEntity> entitiesByFullName,
        HashSet<ElrivioTypeInfo> domainComponents
    )
    {
        // Lookup by type handle avoids comparing Type objects or names.
        _entitiesByTypeHandle = entitiesByType.ToFrozenDictionary();
        _entitiesByFullName = entitiesByFullName.ToFrozenDictionary();
        _entitiesByName = entitiesByName.ToFrozenDictionary();

        _domainComponents = domainComponents;
        // The persistent list comes from the by-type map, so PersistentEntityCount equals the
        // number of type-keyed entries and can differ from Count.
        _persistentEntities = [.. entitiesByType.Values];
        XPDictionary = dictionary;
    }

    /// <summary>
    /// Gets the persistent entities as a read-only span.
    /// </summary>
    /// <returns>A read-only span of persistent entities.</returns>
    public ReadOnlySpan<XpoModelEntity> GetPersistentEntities()
    {
        // The span wraps the internal array without copying, and its read-only view keeps callers
        // from replacing elements.
        return _persistentEntities;
    }

    /// <summary>
    /// Gets the domain components.
    /// </summary>
    /// <returns>The domain components.</returns>
    public HashSet<ElrivioTypeInfo> GetDomainComponents()
    {
        return _domainComponents;
    }

    /// <summary>
    /// Finds the entity associated with the specified type.
    /// </summary>
    /// <typeparam name="T">The type of the entity.</typeparam>
    /// <returns>The entity associated with the specified type, or <c>null</c> if the entity is not found.</returns>
    public XpoModelEntity? FindEntityByType<T>()
    {
        return FindEntityByType(typeof(T));
    }

    /// <summary>
    /// Finds the entity associated with the specified type.
    /// </summary>
    /// <param name="type">The type of the entity to find.</param>
    /// <returns>The entity associated with the specified type, or <c>null</c> if the entity is not found.</returns>
    public XpoModelEntity? FindEntityByType(Type type)
    {
        // A missing type leaves entity at its default null, which is returned as "not found".
        _entitiesByTypeHandle.TryGetValue(type.TypeHandle, out var entity);
        return entity;
    }

    /// <summary>
    /// Finds the entity with the specified full name.
    /// </summary>
    /// <param name="fullName">The full name of the entity to find.</param>
    /// <returns>The entity with the specified full name, or <c>null</c> if the entity is not found.</returns>
    public XpoModelEntity? FindEntityByFullName(string fullName)
    {
        // Null, empty or whitespace names return null before the lookup, so a null key never
        // reaches the frozen dictionary.
        if (string.IsNullOrWhiteSpace(fullName))
            return null;

        _entitiesByFullName.TryGetValue(fullName, out var entity);
        return entity;
    }

    /// <summary>
    /// Finds an entity by its name.
    /// </summary>
    /// <param name="name">The name of the entity to find.</param>
    /// <returns>The entity with the specified name, or <c>null</c> if the entity is not found.</returns>
    public XpoModelEntity? FindEntityByName(string name)
    {
        if (string.IsNullOrWhiteSpace(name))
            return null;

        _entitiesByName.TryGetValue(name, out var entity);
        return entity;
    }
}
