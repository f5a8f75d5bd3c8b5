using System.ComponentModel;
using System.Reflection;
using DevExpress.Xpo.Metadata;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Xpo.Model;

/// <summary>
/// Abstract base class representing a model property in Xpo.
/// </summary>
public abstract class XpoModelProperty : IFieldAccessor
{
    /// <summary>
    /// The reflected field lookup is cached across all properties; a missing field is searched for
    /// once and then skipped.
    /// </summary>
    private static FieldInfo? _fieldAccessor;
    private static bool _fieldAccessorSearched;

    #region Properties

    /// <summary>
    /// The entity associated with this property.
    /// </summary>
    public XpoModelEntity Entity { get; }

    /// <summary>
    /// The name of this property.
    /// </summary>
    public string Name { get; }

    /// <summary>
    /// Determines if this field should be included to the audit.
    /// </summary>
    public bool IsAuditable { get; internal set; }

    /// <summary>
    /// Determines if this field should be marked as notifiable.
    /// </summary>
    public bool IsNotifiable { get; internal set; }

    /// <summary>
    /// Determines if this field is used for extending entity information.
    /// </summary>
    public bool IsInfoExtender { get; internal set; }

    /// <summary>
    /// Determines if this field is an info extender owner.
    /// </summary>
    public bool IsInfoExtenderOwner { get; internal set; }

    /// <summary>
    /// Gets the size of this field.
    /// </summary>
    public int? Size { get; internal set; }

    /// <summary>
    /// Gets the association information for this field.
    /// </summary>
    public Association? Association { get; internal set; }

    /// <summary>
    /// Gets the peristent alias information for this field.
    /// </summary>
    public PersistentAlias? PersistentAlias { get; internal set; }

    /// <summary>
    /// Gets the key information for this field.
    /// </summary>
    public Key? Key { get; internal set; }

    /// <summary>
    /// Gets the Xpo member info for this field.
    /// </summary>
    public XPMemberInfo? XPMemberInfo { get; private set; }

    /// <summary>
    /// Elrivio member info for this field.
    /// </summary>
    public ElrivioMemberInfo MemberInfo { get; private set; } = null!;

    /// <summary>
    /// The type of the member.
    /// </summary>
    public ElrivioMemberType MemberType { get; internal set; }

    /// <summary>
    /// Determines if this field contains a value that is computed by a CalculatedSummarySources.
    /// </summary>
    public bool IsCalculatedSum { get; internal set; }

    /// <summary>
    /// The calculated summary information for this field.
    /// </summary>
    public CalculatedSummarySource[]? CalculationSummarySources { get; internal set; }

    /// <summary>
    /// The many-to-many alias information for this field.
    /// </summary>
    public ManyToManyAlias? ManyToManyAlias { get; internal set; }

    /// <summary>
    /// A filter expression that will be applied to the generated UI control for this field.
    /// </summary>
    /// <remarks>
    /// Supports symbols that DotLiquid does: https://github.com/Shopify/liquid/wiki/Liquid-for-Designers
    /// </remarks>
    public string? DataSourceCriteria { get; internal set; }

    /// <summary>
    /// The custom value converter for this field.
    /// </summary>
    public Type? ValueConverter { get; internal set; }

    /// <summary>
    /// The Xpo flags, specific to Xpo model. Most of the flags are mapped directly to <see cref="XPMemberInfo"/> bind alt.
    /// </summary>
    public XpoFlags Flags { get; private set; }

    /// <summary>
    /// Determines if this field is explicitly loaded.
    /// </summary>
    public int ExplicitLoading { get; internal set; }

    /// <summary>
    /// The custom DB type.
    /// </summary>
    public string? DbType { get; internal set; }


    #endregion

    #region Constructor

    public XpoModelProperty(XpoModelEntity entity, string name)
    {
        Entity = entity;
        Name = name;
    }

    #endregion

    #region Methods

    public void SetValue(object theObject, object? value)
    {
        SetValueCore(theObject, value);
    }

    public object GetValue(object theObject)
    {
        return GetValueCore(theObject);
    }

    public void SetFlag(XpoFlags flag, bool value = true)
    {
        if (value)
            AddFlag(flag);
        else
            RemoveFlag(flag);
    }

    public void AddFlag(XpoFlags flag)
    {
        // This mirrors XpoModelEntity flag handling: adds are idempotent, and removing requires
        // all bits of the argument to be present.
        if (Flags == 0)
        {
            Flags = flag;
            return;
        }

        if (!Flags.HasFlag(flag))
            Flags |= flag;
    }

    public bool HasFlag(XpoFlags flag)
    {
        return Flags != 0 && Flags.HasFlag(flag);
    }

    public void RemoveFlag(XpoFlags flag)
    {
        if (Flags.HasFlag(flag))
            Flags -= flag;
    }

    public bool IsAggregated()
    {
        return HasFlag(XpoFlags.Aggregated);
    }

    public bool IsExtraValidationOnCommit()
    {
        return HasFlag(XpoFlags.ValidateExtraOnCommit);
    }

    public bool IsNonCloneable()
    {
        return HasFlag(XpoFlags.NonCloneable);
    }

    public bool IsDelayed()
    {
        return HasFlag(XpoFlags.Delayed);
    }

    protected abstract void SetValueCore(object obj, object? value);
    protected abstract object GetValueCore(object obj);

    #endregion

    // USAGE ONLY FOR GENRATED CODE
    #region

    [EditorBrowsable(EditorBrowsableState.Never)]
    /// <summary>
    /// Sets the Xpo member info.
    /// </summary>
    /// <remarks>This method should only be used for generated code.</remarks>
    public void SetXPMemberInfo(XPMemberInfo memberInfo)
    {
        ElrivioArgumentException.ThrowIfNull(memberInfo);
        XPMemberInfo = memberInfo;
        // MemberInfo may still be unset when this runs, so it is updated only if SetElrivioMemberInfo
        // ran first; otherwise the link depends on that later call.
        if (MemberInfo != null) MemberInfo.XPMemberInfo = memberInfo;

        if (!_fieldAccessorSearched)
        {
            _fieldAccessor = typeof(ReflectionMemberInfo).GetField("fieldAccessor", BindingFlags.Instance | BindingFlags.NonPublic);
            _fieldAccessorSearched = true;
        }

        // Writes this property into the DevExpress member's internal fieldAccessor, so member
        // value access goes through this model property; the step is skipped if the field is
        // missing.
        _fieldAccessor?.SetValue(memberInfo, this);
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    /// <summary>
    /// Sets the ELRIVIO member info.
    /// </summary>
    /// <remarks>This method should only be used for generated code.</remarks>
    public void SetElrivioMemberInfo(ElrivioMemberInfo memberInfo)
    {
        ElrivioArgumentException.ThrowIfNull(memberInfo);
        MemberInfo = memberInfo;
        // Pushes this property's settings into the member info, so flags and attributes should be
        // set before this call.
        memberInfo.UpdateByXpoProperty(this);
    }

    #endregion

}

/// <summary>
/// Represents a model property in Xpo, specific to the generic types <typeparamref name="T"/> and <typeparamref name="G"/>.
/// </summary>
/// <typeparam name="T">The XpoModelEntity type.</typeparam>
/// <typeparam name="G">The type of the property.</typeparam>
public class XpoModelProperty<T, G> : XpoModelProperty where T : class
{
    internal Func<T, G> _getFunction = null!;
    internal Action<T, G> _setFunction = null!;

    private readonly bool _isValueNullable;

    /// <summary>
    /// The entity associated with this property.
    /// </summary>
    public new XpoModelEntity<T> Entity { get; }

    public XpoModelProperty(XpoModelEntity<T> entity, string name) : base(entity, name)
    {
        Entity = entity;
        // Computed once, so the per-call null check in GuardValue costs no reflection.
        _isValueNullable = typeof(G).IsNullable();
    }

    // Setted only on NonPersistent types
    protected override object GetValueCore(object obj)
    {
        // Without a compiled getter, this falls back to the XPO member; if neither exists, it
        // throws.
        if (_getFunction == null)
        {
            if (XPMemberInfo != null)
                return XPMemberInfo.GetValue(obj);

            throw new InvalidOperationException($"XpoModelProperty '{Entity.Name}.{Name}' does not have a getter or get function is not initialized in the ModelInitializer!");
        }

        var classObject = GuardClass(obj);
        return _getFunction.Invoke(classObject);
    }

    private T GuardClass(object obj)
    {
        if (obj is T t)
            return t;

        throw new InvalidOperationException($"Parameter 'obj' must be of type {typeof(T).FullName}. XpoModelProperty: {Entity.Name}.{Name}");
    }

    /// <summary>
    /// Checks that the value is of type <typeparamref name="G"/> and returns it.
    /// </summary>
    /// <param name="obj">The value.</param>
    /// <exception cref="InvalidOperationException">When the value is not of type <typeparamref name="G"/>.</exception>
    private G GuardValue(object? obj)
    {
        // A null is accepted only for nullable G; for a value type such as int, null throws
        // instead of becoming 0.
        if (obj == null)
        {
            if (_isValueNullable)
                // Nothing can be wrong here, reassigning variable could prolongue lifespan
                return (G)obj!;

            throw new InvalidOperationException($"Parameter 'value' cannot be null. XpoModelProperty: {Entity.Name}.{Name} is not nullable");
        }

        if (obj is G g)
            return g;

        // Reports the underlying type, so an int? property reports "Int32" in the error.
        var checkType = _isValueNullable ? typeof(G).GetUnderlyingType() : typeof(G);

        throw new InvalidOperationException($"Parameter 'value' must be of type {checkType.Name}. XpoModelProperty: {Entity.Name}.{Name} | Current value: {obj} | Current value type: {obj.GetType().FullName}");
    }

    // Setted only on NonPersistent types
    protected override void SetValueCore(object obj, object? value)
    {
        // The fallback path passes the value straight to XPO without the GuardClass and GuardValue
        // checks.
        if (_setFunction == null)
        {
            if (XPMemberInfo != null)
            {
                XPMemberInfo.SetValue(obj, value);
                return;
            }

            throw new InvalidOperationException($"XpoModelProperty '{Entity.Name}.{Name}' does not have a setter or set function is not initialized in the ModelInitializer!");
        }

        var classObject = GuardClass(obj);
        // The owner type is checked before the value, so a wrong object type is reported even when
        // the value is also wrong.
        _setFunction.Invoke(classObject, GuardValue(value));
    }
}
