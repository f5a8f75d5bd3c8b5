namespace VELTETOR.Enterprise.Xpo;

/// <summary>
/// Business object with workflow, move and selection state shown in views.
/// </summary>
public abstract class BusinessObject
{
    /// <summary>
    /// The workflow status the object is in.
    /// </summary>
    public abstract IXpoPersistentObject CurrentWorkflowStatus { get; set; }

    /// <summary>
    /// When the last workflow transition happened.
    /// </summary>
    public abstract DateTime LastTransitionDate { get; set; }

    /// <summary>
    /// Duration of the last workflow transition.
    /// </summary>
    public abstract double LastTransitionDuration { get; }

    /// <summary>
    /// Whether the record may be moved to another parent.
    /// </summary>
    public abstract bool CanBeMoved { get; set; }

    /// <summary>
    /// Number of records selected with this object.
    /// </summary>
    public abstract int SelectedRecordCount { get; }
}
