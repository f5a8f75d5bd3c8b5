namespace VELTETOR.Enterprise.BusinessModelling;

/// <summary>
/// Helpers for recording workflow transitions.
/// </summary>
public static class ElrivioTransitionsHelper
{
    /// <summary>
    /// The change of the property a transition is recorded for, made in this session or in a
    /// nested one saved into it; null when the property did not change.
    /// </summary>
    public static IPropertyChange? GetRelevantChange<T>(T obj, string propertyName)
        where T : ElrivioBaseObject
    {
        return obj.Changes.IsPropertyChangedIncludingNestedSessions(propertyName, out var change) ? change : null;
    }
}
