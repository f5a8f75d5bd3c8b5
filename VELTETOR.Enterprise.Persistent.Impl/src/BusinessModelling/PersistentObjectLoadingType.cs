namespace VELTETOR.Enterprise.BusinessModelling;

/// <summary>
/// When a calculated persistent property gets its value.
/// </summary>
public enum PersistentObjectLoadingType
{
    /// <summary>
    /// When the property is read after the object was loaded.
    /// </summary>
    OnPropertyLoading
}
