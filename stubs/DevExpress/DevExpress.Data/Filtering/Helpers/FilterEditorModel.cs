// Stands in for the filter editor's model of DevExpress.Data.Filtering (IBoundProperty: a property offered in the
// filter editor) and DevExpress.Data.Filtering.Helpers (ClauseType: the comparison of a clause), written from this
// project's callers: 027's filter tree model names the properties by their grid captions and its grid view turns some
// clause types off for business-model-type columns.
using System;

namespace DevExpress.Data.Filtering
{
    /// <summary>A property of the filtered objects as the filter editor offers it.</summary>
    public interface IBoundProperty
    {
        string Name { get; }
        string DisplayName { get; }
        Type Type { get; }
    }
}

namespace DevExpress.Data.Filtering.Helpers
{
    /// <summary>The comparison a clause of the filter editor makes.</summary>
    public enum ClauseType
    {
        Between,
        Like,
        NotLike,
        StartsWith,
        EndsWith
    }
}
