// Stands in for DevExpress.DashboardWin (the dashboard viewer and designer controls and their events, the custom item
// control providers, the designer's ribbon pages), written from this project's callers: the viewer and designer keep
// their settings and raise their events; no dashboard rendering. Members that carry dashboard model types wait for
// those types in the non-UI stand-in (DevExpress.DashboardCommon).
using System;
using System.Windows.Forms;
using DevExpress.XtraBars.Ribbon;

namespace DevExpress.DashboardWin
{
    public class DashboardViewer : Control
    {
        public bool UseNeutralFilterMode { get; set; }
        public event EventHandler<DashboardItemControlEventArgs> DashboardItemControlCreated;
        public event EventHandler<DashboardItemControlEventArgs> DashboardItemControlUpdated;
        public event EventHandler<DashboardItemMouseActionEventArgs> DashboardItemDoubleClick;
        public event EventHandler<CustomDashboardItemControlCreatingEventArgs> CustomDashboardItemControlCreating;
    }

    public class DashboardDesigner : DashboardViewer
    {
        public bool AllowInspectAggregatedData { get; set; }
        public bool AllowInspectRawData { get; set; }
        public object MenuManager { get; set; }
        public DataSourceWizardSettings DataSourceWizard { get; } = new DataSourceWizardSettings();
        public void CreateCustomItemBars() { }
    }

    public class DataSourceWizardSettings
    {
        public DashboardDesignerDataSourceType AvailableDataSourceTypes { get; set; }
        public bool ShowConnectionsFromAppConfig { get; set; }
        public SqlWizardSettings SqlWizardSettings { get; } = new SqlWizardSettings();
    }

    public class SqlWizardSettings
    {
        public bool DisableNewConnections { get; set; }
        public bool EnableCustomSql { get; set; }
        public bool QueryBuilderDiagramView { get; set; }
    }

    /// <summary>Supplies the WinForms control of a custom dashboard item.</summary>
    public abstract class CustomControlProviderBase
    {
        protected abstract Control Control { get; }
    }

    public class DashboardItemControlEventArgs : EventArgs
    {
        public string DashboardItemName { get; set; }
        public DevExpress.XtraGrid.GridControl GridControl { get; set; }
        public DevExpress.XtraGauges.Win.GaugeControl GaugeControl { get; set; }
        public DevExpress.XtraRichEdit.RichEditControl RichEditControl { get; set; }
        public DevExpress.XtraCharts.ChartControl ChartControl { get; set; }
    }

    public class DashboardItemMouseActionEventArgs : EventArgs { }
    public class DashboardDesignerShownEventArgs : EventArgs
    {
        public DashboardDesignerShownEventArgs(DashboardDesigner dashboardDesigner) { DashboardDesigner = dashboardDesigner; }
        public DashboardDesigner DashboardDesigner { get; }
    }

    public class CustomDashboardItemControlCreatingEventArgs : EventArgs
    {
        public CustomDashboardItemControlCreatingEventArgs(string dashboardItemName, Type metadataType) { DashboardItemName = dashboardItemName; MetadataType = metadataType; }
        public string DashboardItemName { get; }
        public Type MetadataType { get; }
        public CustomControlProviderBase CustomControlProvider { get; set; }
    }

    [Flags]
    public enum DashboardDesignerDataSourceType { None = 0, Sql = 1, Object = 2, Olap = 4, Excel = 8, EF = 16, Extract = 32, XPObject = 64, Federation = 128, Json = 256, MongoDB = 512 }

    public enum DashboardBarItemCategory { None, GaugesTools }
    public enum DashboardRibbonPage { Home, Design }

    public static class DashboardRibbonControlExtensions
    {
        /// <summary>The ribbon page of a designer category, created on first use.</summary>
        public static RibbonPage GetDashboardRibbonPage(this RibbonControl ribbon, DashboardBarItemCategory category, DashboardRibbonPage page)
        {
            var name = category + "." + page;
            foreach (var existing in ribbon.Pages) if (existing.Name == name) return existing;
            var created = new RibbonPage(page.ToString()) { Name = name };
            ribbon.Pages.Add(created);
            return created;
        }
    }
}

namespace DevExpress.DashboardWin.Native
{
    public class DashboardItemViewer : Control { }
}

namespace DevExpress.DashboardWin.Localization
{
    public enum DashboardWinStringId { GaugeToolsDesignText }

    public static class DashboardWinLocalizer
    {
        public static string GetString(DashboardWinStringId id) => id == DashboardWinStringId.GaugeToolsDesignText ? "Design" : id.ToString();
    }
}

namespace DevExpress.XtraCharts
{
    public class ChartControl : Control
    {
        public ChartAnimationMode AnimationStartMode { get; set; }
    }
    public enum ChartAnimationMode { OnLoad, OnDataChanged }
}
