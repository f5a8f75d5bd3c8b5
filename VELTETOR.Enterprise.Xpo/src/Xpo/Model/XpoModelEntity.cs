using System.Collections.Frozen;
using System.ComponentModel;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Xpo.Model;

/// <summary>
/// Represents a model entity in Xpo.
/// </summary>
public abstract class XpoModelEntity
{
    #region Properties

    /// <summary>
    /// The .NET type of this entity.
    /// </summary>
    public Type Type { get; }

    /// <summary>
    /// The full name of this entity.
    /// </summary>
    public string FullName => Type.FullName!;

    /// <summary>
    /// The name of this entity.
    /// </summary>
    public string Name => Type.Name;

    /// <summary>
    /// Determines if this is an abstract class.
    /// </summary>
    public bool IsAbstract { get; internal set; }

    /// <summary>
    /// Determines if this entitiy is auditable.
    /// </summary>
    public bool IsAuditable { get; internal set; }

    /// <summary>
    /// Determines if this entitiy has the notification mark.
    /// </summary>
    public bool IsNotifiable { get; internal set; }

    /// <summary>
    /// Determines if this entity is an info extender.
    /// </summary>
    public bool IsInfoExtender { get; internal set; }

    /// <summary>
    /// Determines if this entity is an info extender owner.
    /// </summary>
    public bool IsInfoExtenderOwner { get; internal set; }

    /// <summary>
    /// Specifies the algorithm this entity is using to set values to DB fields in respect to persistence inheritance.
    /// </summary>
    public DevExpress.Xpo.MapInheritanceType MapInheritance { get; internal set; }

    /// <summary>
    /// Determines if the instance's deletion should be logged before its actual deletion from the database.
    /// </summary>
    public bool DeferredDeletion { get; internal set; }

    /// <summary>
    /// Determines if the entity should use optimistic locking.
    /// </summary>
    public bool OptimisticLocking { get; internal set; }

    /// <summary>
    /// Source from where the entity was loaded.
    /// </summary>
    public XpoModelSource Source { get; internal set; }

    /// <summary>
    /// Type guid.
    /// </summary>
    public Guid TypeId { get; internal set; }

    /// <summary>
    /// Gets the parent of this entity.
    /// </summary>
    public XpoModelEntity? Parent
    {
        // Setting the parent also moves this entity from the old parent's Children to the new
        // one's, so both sides stay in step.
        get => _parent;
        internal set
        {
            if (_parent != value)
            {
                _parent?.Children.Remove(this);
                _parent = value;
                // Assigning null here throws NullReferenceException after the entity has already
                // been removed from its old parent.
                _parent!.Children.Add(this);
            }
        }
    }

    // Unfortunately synchronized version of FrozenDictionary does not support accessing collection while it is populated.
    /// <summary>
    /// Gets the dictionary of properties in this entity.
    /// </summary>
    public FrozenDictionary<string, XpoModelProperty> Properties { get; internal set; } = null!;

    /// <summary>
    /// The field name that will be used as the default information field in XAF.
    /// </summary>
    public string? XafDefaultPropertyName { get; internal set; }

    /// <summary>
    /// Gets the list of child entities.
    /// </summary>
    public List<XpoModelEntity> Children { get; } = new(3);

    /// <summary>
    /// Gets the Xpo class info associated with this entity.
    /// </summary>
    public XPClassInfo XPClassInfo { get; private set; } = null!;

    /// <summary>
    /// Gets the Elrivio type info associated with this entity.
    /// </summary>
    public ElrivioTypeInfo TypeInfo { get; private set; } = null!;

    /// <summary>
    /// Gets the Xpo flags associated with this entity.
    /// </summary>
    public XpoFlags Flags { get; private set; }

    /// <summary>
    /// Gets the value indicating whether this entity instance is NonCloneable or not.
    /// </summary>
    public bool IsNonCloneable => HasFlag(XpoFlags.NonCloneable);

    /// <summary>
    /// Gets the value indicating whether this entity instance is Delayed or not.
    /// </summary>
    public bool IsDelayed => HasFlag(XpoFlags.Delayed);

    #endregion

    private XpoModelEntity? _parent;

    protected XpoModelEntity(Type type)
    {
        Type = type;
    }

    #region Methodss

    public object CreateNewObject(IElrivioSession session)
    {
        return CreateNewObjectCore(session);
    }

    protected abstract object CreateNewObjectCore(IElrivioSession session);

    /// <summary>
    /// Reads the ValidateExtraOnCommit flag, so the name and the flag it tests have to be changed
    /// together.
    /// </summary>
    public bool IsAggregationValidationDisabled() => HasFlag(XpoFlags.ValidateExtraOnCommit);

    public void AddFlag(XpoFlags flag)
    {
        // With no flags set, the given value is stored as is, even if it combines several bits.
        if (Flags == 0)
        {
            Flags = flag;
            return;
        }

        // The HasFlag check makes repeated adds a no-op; OR-ing alone would be idempotent too.
        if (!Flags.HasFlag(flag))
            Flags |= flag;
    }

    public bool HasFlag(XpoFlags flag)
    {
        // A zero flag argument would otherwise count as present, since HasFlag(0) is always true;
        // the Flags != 0 test makes it false on an empty set.
        return Flags != 0 && Flags.HasFlag(flag);
    }

    public void RemoveFlag(XpoFlags flag)
    {
        // Subtraction is correct only when every bit of the argument is set, which HasFlag
        // guarantees; for example, with Flags holding bits 1 and 4, removing 4 leaves 1.
        if (Flags.HasFlag(flag))
            Flags -= flag;
    }

    public XpoModelProperty? FindProperty(string name)
    {
        return FindPropertyCore(name, false);
    }

    public XpoModelProperty GetProperty(string name)
    {
        // Never returns null, because FindPropertyCore throws when throwException is true.
        return FindPropertyCore(name, true)!;
    }

    private XpoModelProperty? FindPropertyCore(string name, bool throwException)
    {
        // Properties is null until Build runs, so any lookup before that throws
        // NullReferenceException.
        if (Properties.TryGetValue(name, out var member))
        {
            return member;
        }

        if (throwException)
            throw new InvalidOperationException($"Xpo model property '{name}' for entity '{FullName}' was not found!");

        return null;
    }

    #endregion

    // USAGE ONLY FOR GENRATED CODE
    #region

    [EditorBrowsable(EditorBrowsableState.Never)]
    /// <summary>
    /// Sets the Xpo class info.
    /// </summary>
    /// <remarks>This method should only be used for generated code.</remarks>
    public void SetXPClassInfo(XPClassInfo classInfo)
    {
        ElrivioArgumentException.ThrowIfNull(classInfo);
        XPClassInfo = classInfo;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    /// <summary>
    /// Sets the ELRIVIO type info.
    /// </summary>
    /// <remarks>This method should only be used for generated code.</remarks>
    public void SetElrivioTypeInfo(ElrivioTypeInfo typeInfo)
    {
        ElrivioArgumentException.ThrowIfNull(typeInfo);
        TypeInfo = typeInfo;
        // The type info is updated from this entity right after assignment, so the entity's flags
        // and settings should be complete before this call.
        typeInfo.UpdateByModelEntity(this);
    }

    #endregion

}

/// <summary>
/// Represents a model entity of type <typeparamref name="T"/>.
/// </summary>
/// <typeparam name="T">The type of the model entity.</typeparam>
public class XpoModelEntity<T> : XpoModelEntity where T : class
{
    internal Func<IElrivioSession, T> _createFunction = null!;

    public XpoModelEntity() : base(typeof(T))
    { }

    /// <summary>
    /// Creates a new instance of the model entity.
    /// </summary>
    /// <param name="session">The session associated with the Xpo model.</param>
    /// <returns>The new instance of the model entity.</returns>
    /// <exception cref="InvalidOperationException">Instantiating a constructor is null.</exception>
    public T CreateNewObject(IElrivioSession session)
    {
        // Only a debug break is raised when no constructor was set, so the following Invoke then
        // throws NullReferenceException.
        GuardCreateFuction();
        return _createFunction.Invoke(session);
    }

    protected override object CreateNewObjectCore(IElrivioSession session)
    {
        GuardCreateFuction();
        return _createFunction.Invoke(session);
    }

    private void GuardCreateFuction()
    {
        // Break debug to GuardCreateFuction
        if (_createFunction == null)
            DebugPosition.Break("");
    }
}
