namespace VELTETOR.Enterprise.BusinessModelling;

/// <summary>
/// Declares a member as a persistent value kept up to date by the owner's
/// <see cref="PersistentPropertyCalculator"/>.
/// </summary>
[AttributeUsage(AttributeTargets.Property, Inherited = true)]
public sealed class PersistentPropertyCalculatorAttribute : Attribute
{
    public PersistentPropertyCalculatorAttribute(PersistentPropertyType propertyType, PersistentObjectLoadingType loadingType)
    {
        PropertyType = propertyType;
        LoadingType = loadingType;
    }

    public PersistentPropertyType PropertyType { get; }

    public PersistentObjectLoadingType LoadingType { get; }

    /// <summary>
    /// The value is assigned even when the owner was not loaded from the database.
    /// </summary>
    public bool AssignEvenIfNotLoaded { get; set; }

    /// <summary>
    /// The value is calculated when all objects of the transaction are being saved.
    /// </summary>
    public bool CalculationWhenAllBeingSaved { get; set; }

    /// <summary>
    /// Name of the metadata field (see <see cref="PersistentPropertyCalculatorAliases"/>) the value is evaluated with.
    /// </summary>
    public string? EvaluateWithMetadataField { get; set; }

    /// <summary>
    /// The value is calculated only in the top-level session of the root object.
    /// </summary>
    public bool ProcessInRootObjectTopLevelSessionOnly { get; set; }
}
