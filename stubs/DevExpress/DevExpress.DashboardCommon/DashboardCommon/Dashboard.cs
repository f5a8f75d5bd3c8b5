// Stands in for DevExpress.DashboardCommon (a dashboard's data sources and parameters), written from this project's
// callers. Nothing is drawn: a dashboard holds its data sources and its parameters with their look-up settings.
using System.Collections.Generic;

namespace DevExpress.DashboardCommon
{
    /// <summary>Where the values a dashboard parameter offers come from.</summary>
    public abstract class LookUpSettings
    {
    }

    /// <summary>The values a parameter offers come from a data source.</summary>
    public class DynamicListLookUpSettings : LookUpSettings
    {
        public object DataSource { get; set; }
    }

    public class DashboardParameter
    {
        public LookUpSettings LookUpSettings { get; set; }
    }

    public partial class Dashboard
    {
        public List<object> DataSources { get; } = new List<object>();

        public List<DashboardParameter> Parameters { get; } = new List<DashboardParameter>();
    }
}
