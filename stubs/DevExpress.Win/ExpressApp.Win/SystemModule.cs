// Stands in for DevExpress.ExpressApp.Win.SystemModule (XAF's WinForms system module and its controllers: saving,
// new objects, export, printing, skins, model editing, diagnostics, window templates) and its model options, written
// from this project's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.XtraBars.Docking;

namespace DevExpress.ExpressApp.Win.Core
{
    /// <summary>The saved state (position, size, maximized) of a form in the model.</summary>
    public interface IModelFormState : IModelNode
    {
        System.Windows.Forms.FormWindowState State { get; set; }
        int X { get; set; }
        int Y { get; set; }
        int Width { get; set; }
        int Height { get; set; }
    }
}

namespace DevExpress.ExpressApp.Win.SystemModule
{
    public sealed class SystemWindowsFormsModule : ModuleBase
    {
        /// <summary>Gives the model's options their WinForms settings, and list views their preview column.</summary>
        public override void ExtendModelInterfaces(ModelInterfaceExtenders extenders)
        {
            extenders.Add<IModelOptions, IModelOptionsWin>();
            extenders.Add<IModelOptions, IModelOptionsSkin>();
            extenders.Add<IModelLayoutGroup, Layout.IModelWinLayoutGroup>();
            extenders.Add<IModelLayoutViewItem, Layout.IModelWinLayoutItem>();
            extenders.Add<IModelListView, IModelListViewPreviewColumn>();
        }
    }

    /// <summary>The property editor types and whether the model's mask settings apply to them.</summary>
    public static class MaskSettingsHelper
    {
        static readonly System.Collections.Concurrent.ConcurrentDictionary<Type, bool> editors = new System.Collections.Concurrent.ConcurrentDictionary<Type, bool>();

        public static void RegisterEditor(Type editorType, bool supportsMask) => editors[editorType] = supportsMask;
    }

    public interface IDockManagerHolder
    {
        DockManager DockManager { get; }
    }


    public interface IModelOptionsWin : IModelOptions
    {
        UIType UIType { get; set; }
        IModelOptionsRibbon RibbonOptions { get; }
    }

    public interface IModelOptionsRibbon : IModelNode { }

    /// <summary>The settings a WinForms window template keeps in the model: its form state and its navigation panel.</summary>
    public interface IModelTemplateWin : IModelTemplate, DevExpress.ExpressApp.Win.Core.IModelFormState
    {
        IModelNavBarCustomization NavBarCustomization { get; }
    }

    /// <summary>The navigation panel's settings; a width of 0 is not set yet.</summary>
    public interface IModelNavBarCustomization : IModelNode
    {
        int Width { get; set; }
    }

    public class WinModificationsController : ModificationsController { }

    public class WinNewObjectViewController : NewObjectViewController
    {
        protected bool IsLookupPopupFrame => Frame?.Template is DevExpress.ExpressApp.Editors.ILookupPopupFrameTemplate;
    }

    public class WinExportController : ExportController { }

    /// <summary>Prints the current view; the actions are created here and executed by the application's printing.</summary>
    public class PrintingController : ViewController
    {
        public PrintingController()
        {
            PrintAction = new SimpleAction(this, "Print", PredefinedCategory.Print);
            PrintPreviewAction = new SimpleAction(this, "PrintPreview", PredefinedCategory.Print);
            PageSetupAction = new SimpleAction(this, "PageSetup", PredefinedCategory.Print);
        }
        public SimpleAction PrintAction { get; }
        public SimpleAction PrintPreviewAction { get; }
        public SimpleAction PageSetupAction { get; }
    }

    public class LockController : ViewController
    {
        public event EventHandler<CustomProcessSimultaneousModificationsExceptionEventArgs> CustomProcessSimultaneousModificationsException;
    }

    public class CustomProcessSimultaneousModificationsExceptionEventArgs : System.ComponentModel.HandledEventArgs
    {
        public CustomProcessSimultaneousModificationsExceptionEventArgs(SimultaneousModificationsException exception) { Exception = exception; }
        public SimultaneousModificationsException Exception { get; }
    }

    /// <summary>Saving failed because objects were changed elsewhere meanwhile: the changed objects, each with the views that hold it.</summary>
    public class SimultaneousModificationsException : Exception
    {
        public SimultaneousModificationsException(string message, IEnumerable<SimultaneousChange> simultaneousChanges, Exception innerException = null)
            : base(message, innerException) { SimultaneousChanges = simultaneousChanges.ToList(); }
        public IList<SimultaneousChange> SimultaneousChanges { get; }
    }

    /// <summary>An object changed elsewhere, with the entries of the views where it is changed.</summary>
    public class SimultaneousChange
    {
        public SimultaneousChange(object modifiedObject, IEnumerable<SimultaneousChangeEntry> entries) { ModifiedObject = modifiedObject; Entries = entries.ToList(); }
        public object ModifiedObject { get; }
        public IList<SimultaneousChangeEntry> Entries { get; }
    }

    /// <summary>The changed object as one view holds it.</summary>
    public class SimultaneousChangeEntry
    {
        public SimultaneousChangeEntry(View view, object modifiedObject) { View = view; ModifiedObject = modifiedObject; }
        public View View { get; }
        public object ModifiedObject { get; }
    }
    /// <summary>The skin the user chose, kept in the model's options (with the user's model differences).</summary>
    public interface IModelOptionsSkin : IModelOptions
    {
        string Skin { get; set; }
    }

    /// <summary>Chooses the application's skin in the main window: the chosen skin is stored in the model's options
    /// and applied to the default look and feel; the stored one is applied when the main window opens.</summary>
    public class ChooseSkinController : WindowController
    {
        public ChooseSkinController() : this("ChooseSkin") { }

        protected ChooseSkinController(string id)
        {
            TargetWindowType = WindowType.Main;
            SkinAction = new SingleChoiceAction(this, id, id);
            foreach (var skin in DevExpress.LookAndFeel.UserLookAndFeel.SkinNames) SkinAction.Items.Add(new ChoiceActionItem(skin, skin, skin));
            SkinAction.Execute += (sender, e) => ApplySkin(((IModelOptionsSkin)Application.Model.Options).Skin = (string)e.SelectedChoiceActionItem.Data);
        }

        protected SingleChoiceAction SkinAction { get; }
        public SingleChoiceAction ChooseSkinAction => SkinAction;

        protected override void OnActivated()
        {
            base.OnActivated();
            ApplySkin((Application.Model.Options as IModelOptionsSkin)?.Skin ?? DevExpress.LookAndFeel.UserLookAndFeel.Default.ActiveSkinName);
        }

        void ApplySkin(string skin)
        {
            DevExpress.LookAndFeel.UserLookAndFeel.Default.SetSkinStyle(skin);
            SkinAction.SelectedItem = SkinAction.Items.FirstOrDefault(i => (string)i.Data == skin);
        }
    }

    /// <summary>The skin drop-down of the ribbon (its palette gallery beside it): chooses the skin as ChooseSkinController does.</summary>
    public class ConfigureSkinController : ChooseSkinController
    {
        public ConfigureSkinController() : base("ConfigureSkin") { }
        public SingleChoiceAction ConfigureSkinAction => SkinAction;
    }
    public class ToolbarVisibilityController : ViewController { }

    public class EditModelController : WindowController
    {
        public EditModelController() { EditModelAction = new SimpleAction(this, "EditModel", PredefinedCategory.Tools); }
        public SimpleAction EditModelAction { get; }
        protected virtual void EditModel() { }
    }

    public class ViewInModelController : ViewController
    {
        public ViewInModelController() { ViewInModelAction = new SimpleAction(this, "ViewInModel", PredefinedCategory.Tools); }
        public SimpleAction ViewInModelAction { get; }
    }

    public class NestedViewInModelController : ViewInModelController { }
    public class ListViewFocusedElementToClipboardController : ViewController { }
    public class GridEditorColumnChooserController : ViewController<ListView>
    {
        protected virtual DevExpress.ExpressApp.Win.Editors.GridListEditorColumnChooserExtender CreateColumnChooserExtenderCore() => null;
    }
    public class ActionsInfoController : WindowController { }
    public class ViewInfoController : WindowController { }
}

namespace DevExpress.ExpressApp.Win.Localization
{
    public class XtraEditorsLocalizer { }
    public class GridControlLocalizer { }
    public class TreeListControlLocalizer { }
    public class PreviewControlLocalizer { }
    public class LayoutControlLocalizer { }
    public class NavBarControlLocalizer { }
    public class BarControlLocalizer { }
    public class DocumentManagerControlLocalizer { }
    public class DockManagerLocalizer { }
    public class RichEditControlLocalizer { }
    public class VerticalGridControlLocalizer { }
    public class LargeStringEditFindFormLocalizer { }
}

namespace DevExpress.ExpressApp.Win.Templates
{
    public class MainFormTemplateLocalizer { }
    public class DetailViewFormTemplateLocalizer { }
    public class MainFormV2TemplateLocalizer { }
    public class DetailFormV2TemplateLocalizer { }
    public class MainRibbonFormV2TemplateLocalizer { }
    public class DetailRibbonFormV2TemplateLocalizer { }
    public class NestedFrameTemplateLocalizer { }
    public class NestedFrameTemplateV2Localizer { }
    public class LookupControlTemplateLocalizer { }
    public class PopupFormTemplateLocalizer { }
}

namespace DevExpress.ExpressApp.ReportsV2.Win
{
    public sealed class ReportsWindowsFormsModuleV2 : ModuleBase { }

    /// <summary>Shows report previews and designers.</summary>
    public class WinReportServiceController : ReportServiceController
    {
        protected virtual void OnCustomizePrintTool(CustomizePrintToolEventArgs e) => CustomizePrintTool?.Invoke(this, e);

        /// <summary>Shows the report of the handle in a print preview form, after CustomizePrintTool.</summary>
        public override void ShowPreview(string reportContainerHandle)
        {
            base.ShowPreview(reportContainerHandle);
            var printTool = new DevExpress.XtraReports.UI.ReportPrintTool(DevExpress.ExpressApp.ReportsV2.ReportDataProvider.ReportsStorage.GetReportContainerByHandle(reportContainerHandle).Report);
            OnCustomizePrintTool(new CustomizePrintToolEventArgs(printTool));
            printTool.ShowRibbonPreview();
        }
        protected virtual void OnDesignFormCreated(DevExpress.XtraReports.UserDesigner.IDesignForm designForm, DevExpress.XtraReports.UI.XtraReport report) { }
        public event EventHandler<CustomizePrintToolEventArgs> CustomizePrintTool;
        /// <summary>Raised before the wizard of a new report is shown, with the wizard's settings.</summary>
        public event EventHandler<NewXafReportWizardShowingEventArgs> NewXafReportWizardShowing;
    }

    public class NewXafReportWizardShowingEventArgs : EventArgs
    {
        public ReportWizardSettings ReportWizardSettings { get; } = new ReportWizardSettings();
    }

    /// <summary>What the wizard of a new report offers.</summary>
    public class ReportWizardSettings
    {
        public bool UseMasterDetailReportWizard { get; set; } = true;
    }

    public class CustomizePrintToolEventArgs : EventArgs
    {
        public CustomizePrintToolEventArgs(DevExpress.XtraReports.UI.ReportPrintTool printTool) { PrintTool = printTool; }
        public DevExpress.XtraReports.UI.ReportPrintTool PrintTool { get; }
    }

    public class WinReportsController : ViewController
    {
        public WinReportsController() { ExecuteReportAction = new DevExpress.ExpressApp.Actions.SingleChoiceAction(this, "ExecuteReport", DevExpress.ExpressApp.SystemModule.PredefinedCategory.Tools); }
        public DevExpress.ExpressApp.Actions.SingleChoiceAction ExecuteReportAction { get; }
    }
}

namespace DevExpress.ExpressApp.Dashboards.Win
{
    public sealed class DashboardsWindowsFormsModule : ModuleBase
    {
        public DevExpress.XtraBars.Ribbon.RibbonControlStyle? DesignerFormStyle { get; set; }

        protected override void RegisterEditorDescriptors(DevExpress.ExpressApp.Editors.EditorDescriptorsFactory editorDescriptorsFactory)
        {
            base.RegisterEditorDescriptors(editorDescriptorsFactory);
            editorDescriptorsFactory.RegisterViewItem(typeof(IModelDashboardViewItem), typeof(WinDashboardViewerViewItem));
        }
    }

    /// <summary>The view item showing the dashboard stored in the view's object in a DashboardViewer; the objects of its
    /// object data sources come from the dashboards module's fill service.</summary>
    public class WinDashboardViewerViewItem : DevExpress.ExpressApp.Editors.ViewItem
    {
        public WinDashboardViewerViewItem(DevExpress.ExpressApp.Model.IModelViewItem model, Type objectType) : base(objectType, model?.Id)
        {
            Viewer.DataLoading += Viewer_DataLoading;
        }

        public DevExpress.DashboardWin.DashboardViewer Viewer { get; } = new DevExpress.DashboardWin.DashboardViewer { Height = 400 };
        protected override object CreateControlCore() => Viewer;

        /// <summary>Raised once the viewer is the item's control.</summary>
        public event EventHandler ControlCreated;

        /// <summary>Tells that the viewer exists, then loads the dashboard into it.</summary>
        protected override void OnControlCreated()
        {
            base.OnControlCreated();
            ControlCreated?.Invoke(this, EventArgs.Empty);
            LoadDashboard();
        }

        protected override void OnCurrentObjectChanged()
        {
            base.OnCurrentObjectChanged();
            if (Control != null)
                LoadDashboard();
        }

        private void LoadDashboard()
        {
            var content = (CurrentObject as DevExpress.Persistent.Base.IDashboardData)?.Content;
            DevExpress.DashboardCommon.Dashboard dashboard = null;
            if (!string.IsNullOrEmpty(content))
            {
                dashboard = new DevExpress.DashboardCommon.Dashboard();
                dashboard.LoadFromXDocument(System.Xml.Linq.XDocument.Parse(content));
            }
            Viewer.Dashboard = dashboard;
        }

        private void Viewer_DataLoading(object sender, DevExpress.DashboardCommon.DataLoadingEventArgs e)
        {
            var source = Viewer.Dashboard?.DataSources.OfType<DevExpress.DataAccess.ObjectBinding.ObjectDataSource>().FirstOrDefault(d => d.Name == e.DataSourceName);
            if (source?.DataSource is Type type)
                e.Data = DashboardsModule.DataProvider.GetService((DevExpress.Persistent.Base.IDashboardData)CurrentObject, false).GetData(type, new ObjectDataSourceFillParameters { DataMember = source.DataMember });
        }
    }

    public class WinEditDashboardController : ViewController
    {
        public WinEditDashboardController() { ShowDesignerAction = new DevExpress.ExpressApp.Actions.SimpleAction(this, "ShowDashboardDesigner", DevExpress.ExpressApp.SystemModule.PredefinedCategory.Tools); }
        public DevExpress.ExpressApp.Actions.SimpleAction ShowDesignerAction { get; }
    }
    public class WinShowDashboardDesignerController : ViewController
    {
        public DashboardDesignerManager DashboardDesignerManager { get; } = new DashboardDesignerManager();
    }
}

namespace DevExpress.ExpressApp.PivotGrid.Win
{
    public sealed class PivotGridWindowsFormsModule : ModuleBase { }

    /// <summary>A list editor showing the list in a pivot grid.</summary>
    public class PivotGridListEditor : DevExpress.ExpressApp.Editors.ColumnsListEditor
    {
        public PivotGridListEditor(IModelListView model) : base(model) { }
        public DevExpress.XtraPivotGrid.PivotGridControl PivotGridControl { get; private set; }
        protected override object CreateControlsCore() { PivotGridControl = new DevExpress.XtraPivotGrid.PivotGridControl { DataSource = List }; return PivotGridControl; }
        protected override void AssignDataSourceToControls(System.Collections.IList dataSource)
        {
            if (PivotGridControl != null) PivotGridControl.DataSource = dataSource;
        }
        public override System.Collections.IList GetSelectedObjects() => new object[0];
        public override object FocusedObject { get; set; }
        protected override DevExpress.ExpressApp.Editors.ColumnWrapper AddColumnCore(IModelColumn columnInfo)
        {
            PivotGridControl?.Fields.Add(columnInfo.PropertyName, DevExpress.XtraPivotGrid.PivotArea.FilterArea);
            return null;
        }
    }
}
