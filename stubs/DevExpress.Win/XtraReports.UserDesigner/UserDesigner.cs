// Stands in for DevExpress.XtraReports.UserDesigner (the report designer form and its settings), written from this
// project's callers.
using System.ComponentModel.Design;

namespace DevExpress.XtraReports.UserDesigner
{
    public interface IDesignForm
    {
        XRDesignMdiController DesignMdiController { get; }
    }

    /// <summary>The designer's controller; services (the connection storage) are replaced through it.</summary>
    public class XRDesignMdiController : ServiceContainer
    {
        public DataSourceWizardSettings DataSourceWizardSettings { get; } = new DataSourceWizardSettings();
        public DevExpress.DashboardWin.SqlWizardSettings SqlWizardSettings { get; } = new DevExpress.DashboardWin.SqlWizardSettings();
    }

    public class DataSourceWizardSettings
    {
        public bool UseMergedConnectionTypePage { get; set; }
        public DevExpress.DataAccess.UI.Wizard.WizardDataSourceType AvailableDataSourceTypes { get; set; }
    }
}

namespace DevExpress.DataAccess.UI.Wizard
{
    /// <summary>The kinds of data source the data source wizard offers (flags).</summary>
    [System.Flags]
    public enum WizardDataSourceType { None = 0 }
}
