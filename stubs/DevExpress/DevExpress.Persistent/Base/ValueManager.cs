// Stands in for DevExpress.Persistent.Base.ValueManager and SimpleValueManager<T> (which store XAF keeps values in per
// context: per process in a console or a service), written from this project's callers, which only choose that store.
using System;

namespace DevExpress.Persistent.Base
{
    /// <summary>Chooses the value managers that values kept per context live in.</summary>
    public static class ValueManager
    {
        /// <summary>The generic type definition of the value managers, e.g. <c>SimpleValueManager&lt;&gt;</c>.</summary>
        public static Type ValueManagerType { get; set; }
    }

    /// <summary>A value manager keeping one value per process.</summary>
    public class SimpleValueManager<ValueType>
    {
    }
}
