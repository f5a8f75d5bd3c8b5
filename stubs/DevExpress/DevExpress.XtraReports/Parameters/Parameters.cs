// Stands in for DevExpress.XtraReports.Parameters (report parameters and the lookups of their values), written from
// this project's callers.
using System.Collections.ObjectModel;
using System.Linq;

namespace DevExpress.XtraReports.Parameters
{
    /// <summary>Where the values a parameter offers come from.</summary>
    public abstract class ValueSourceSettings
    {
    }

    /// <summary>The values a parameter offers come from a data source.</summary>
    public class DynamicListLookUpSettings : ValueSourceSettings
    {
        public object DataSource { get; set; }
    }

    public class Parameter
    {
        public string Name { get; set; }

        public object Value { get; set; }

        public ValueSourceSettings ValueSourceSettings { get; set; }
    }

    public class ParameterCollection : Collection<Parameter>
    {
        /// <summary>The parameter of the name; null when the report has none of it.</summary>
        public Parameter this[string name] => this.FirstOrDefault(p => p.Name == name);
    }
}
