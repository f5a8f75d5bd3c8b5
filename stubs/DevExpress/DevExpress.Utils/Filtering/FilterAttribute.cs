// Stands in for DevExpress.Utils.Filtering.FilterAttribute (the base of the attributes that set up the filter editor
// of a property), written from this project's callers.
using System;

namespace DevExpress.Utils.Filtering
{
    public abstract class FilterAttribute : Attribute
    {
    }
}
