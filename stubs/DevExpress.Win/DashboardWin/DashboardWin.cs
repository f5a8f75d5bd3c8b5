// Stands in for DevExpress.DashboardWin (the dashboard viewer and designer controls and their events, the custom item
// control providers, the designer's ribbon pages), written from this project's callers: the viewer and designer keep
// their settings and raise their events, a viewer shows the controls of a loaded dashboard's custom items; no dashboard
// rendering. Members that carry dashboard model types wait for those types in the non-UI stand-in (DevExpress.DashboardCommon).
using System.ComponentModel.Design;
using DevExpress.DashboardCommon;
using DevExpress.DashboardCommon.ViewerData;
using System;
using System.Linq;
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
        public event EventHandler<DashboardConfigureDataConnectionEventArgs> ConfigureDataConnection;
        public event EventHandler<DashboardLoadedEventArgs> DashboardLoaded;

        /// <summary>Asks for the objects of a data source an item shows.</summary>
        public event EventHandler<DataLoadingEventArgs> DataLoading;

        private Dashboard dashboard;

        /// <summary>The dashboard shown; setting it raises <see cref="DashboardLoaded"/>, then shows its custom items.</summary>
        public Dashboard Dashboard
        {
            get => dashboard;
            set
            {
                dashboard = value;
                Controls.Clear();
                if (value != null) DashboardLoaded?.Invoke(this, new DashboardLoadedEventArgs(value));
                if (value != null) ShowCustomItems(value);
            }
        }

        /// <summary>Asks for the control provider of each custom item (CustomDashboardItemControlCreating), shows its control
        /// and hands it the rows of the item's data source (DataLoading).</summary>
        private void ShowCustomItems(Dashboard dashboard)
        {
            foreach (var item in dashboard.Items.OfType<DataDashboardItem>().Where(i => i.GetType().IsGenericType && i.GetType().GetGenericTypeDefinition() == typeof(CustomDashboardItem<>)))
            {
                var creating = new CustomDashboardItemControlCreatingEventArgs(item.ComponentName, item.GetType().GetGenericArguments()[0]);
                CustomDashboardItemControlCreating?.Invoke(this, creating);
                if (creating.CustomControlProvider == null)
                    continue;
                var loading = new DataLoadingEventArgs(item.DataSource?.Name);
                DataLoading?.Invoke(this, loading);
                var control = creating.CustomControlProvider.GetControl();
                control.Dock = DockStyle.Fill;
                Controls.Add(control);
                creating.CustomControlProvider.Update(new CustomItemData(item, loading.Data as System.Collections.IEnumerable));
            }
        }

        /// <summary>Lets handlers adjust the connection parameters of a data source before it connects.</summary>
        protected internal void OnConfigureDataConnection(DashboardConfigureDataConnectionEventArgs e) => ConfigureDataConnection?.Invoke(this, e);
    }

    public class DashboardDesigner : DashboardViewer
    {
        public bool AllowInspectAggregatedData { get; set; }
        public bool AllowInspectRawData { get; set; }
        public object MenuManager { get; set; }
        public DataSourceWizardSettings DataSourceWizard { get; } = new DataSourceWizardSettings();
        public void CreateCustomItemBars() { }

        /// <summary>The designer's services (the connection storage of the data source wizard).</summary>
        public IServiceContainer ServiceContainer { get; } = new ServiceContainer();

        public DashboardItem SelectedDashboardItem { get; set; }

        /// <summary>Undo history of the designer; an added item is applied at once.</summary>
        public System.Collections.Generic.List<CustomPropertyHistoryItem> History { get; } = new System.Collections.Generic.List<CustomPropertyHistoryItem>();

        public void AddToHistory(CustomPropertyHistoryItem item)
        {
            item.Redo();
            History.Add(item);
        }
    }

    /// <summary>A change of one custom property of a dashboard item, kept for undo.</summary>
    public class CustomPropertyHistoryItem
    {
        private readonly DashboardItem item;
        private readonly string propertyName;
        private readonly string newValue;
        private string oldValue;

        public CustomPropertyHistoryItem(DashboardItem item, string propertyName, string newValue, string caption)
        {
            this.item = item;
            this.propertyName = propertyName;
            this.newValue = newValue;
            Caption = caption;
        }

        public string Caption { get; }

        public void Redo()
        {
            oldValue = item.CustomProperties.GetValue(propertyName);
            item.CustomProperties.SetValue(propertyName, newValue);
        }

        public void Undo() => item.CustomProperties.SetValue(propertyName, oldValue);
    }

    /// <summary>The designer's connection storage: hands on to the storage service given.</summary>
    public class DashboardConnectionStorageService : DevExpress.DataAccess.Wizard.Services.IConnectionStorageService
    {
        private readonly DevExpress.DataAccess.Wizard.Services.IConnectionStorageService storage;

        public DashboardConnectionStorageService(DashboardDesigner designer, DevExpress.DataAccess.Wizard.Services.IConnectionStorageService storage)
        {
            Designer = designer;
            this.storage = storage;
        }

        public DashboardDesigner Designer { get; }
        public bool CanSaveConnection => storage.CanSaveConnection;
        public bool Contains(string connectionName) => storage.Contains(connectionName);
        public System.Collections.Generic.IEnumerable<DevExpress.DataAccess.Sql.SqlDataConnection> GetConnections() => storage.GetConnections();
        public void SaveConnection(string connectionName, DevExpress.DataAccess.Sql.IDataConnection connection, bool saveCredentials) => storage.SaveConnection(connectionName, connection, saveCredentials);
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
        public DevExpress.DataAccess.Wizard.SensitiveInfoSavingBehavior DatabaseCredentialsSavingBehavior { get; set; }
    }

    /// <summary>Supplies the WinForms control of a custom dashboard item.</summary>
    public abstract class CustomControlProviderBase
    {
        protected abstract Control Control { get; }

        /// <summary>Called with the item's data whenever it changes.</summary>
        protected virtual void UpdateControl(CustomItemData customItemData) { }

        public Control GetControl() => Control;

        public void Update(CustomItemData customItemData) => UpdateControl(customItemData);
    }

    public class DashboardItemControlEventArgs : EventArgs
    {
        public string DashboardItemName { get; set; }
        public DevExpress.XtraGrid.GridControl GridControl { get; set; }
        public DevExpress.XtraGauges.Win.GaugeControl GaugeControl { get; set; }
        public DevExpress.XtraRichEdit.RichEditControl RichEditControl { get; set; }
        public DevExpress.XtraCharts.ChartControl ChartControl { get; set; }
    }

    /// <summary>A click on an item: the item's data and the axis point clicked (null off the data).</summary>
    public class DashboardItemMouseActionEventArgs : EventArgs
    {
        private readonly AxisPoint axisPoint;

        public DashboardItemMouseActionEventArgs(string dashboardItemName, MultiDimensionalData data, AxisPoint axisPoint)
        {
            DashboardItemName = dashboardItemName;
            Data = data;
            this.axisPoint = axisPoint;
        }

        public string DashboardItemName { get; }
        public MultiDimensionalData Data { get; }
        public AxisPoint GetAxisPoint() => axisPoint;
    }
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
    /// <summary>The grid view of a grid dashboard item.</summary>
    public class GridDashboardView : DevExpress.XtraGrid.Views.Grid.GridView { }

    public class DashboardItemViewer : Control
    {
        public DevExpress.DashboardCommon.ViewerData.MultiDimensionalData MultiDimensionalData { get; set; }
    }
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
