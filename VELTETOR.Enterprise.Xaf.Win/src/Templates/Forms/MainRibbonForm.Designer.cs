namespace VELTETOR.Enterprise.Xaf.Win.Templates.Forms {
  partial class MainRibbonForm {
    protected override void Dispose(bool disposing) {
      if(disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainRibbonForm));
      this.viewSitePanel = new DevExpress.XtraEditors.PanelControl();
      this.sidePanelActionControlContainer = new DevExpress.ExpressApp.Win.Templates.Navigation.SidePanelActionControlContainer();
      this.ribbonControl = new VELTETOR.Enterprise.Xaf.Win.Controls.ElrivioXafRibbonControl();
      this.applicationMenu = new DevExpress.XtraBars.Ribbon.ApplicationMenu(this.components);
      this.mainBarAndDockingController = new DevExpress.XtraBars.BarAndDockingController(this.components);
      this.ribbonStatusBar = new DevExpress.XtraBars.Ribbon.RibbonStatusBar();
      this.sidePanel = new DevExpress.XtraEditors.SidePanel();
      this.dockManager = new DevExpress.XtraBars.Docking.DockManager(this.components);
      this.documentManager = new DevExpress.XtraBars.Docking2010.DocumentManager(this.components);
      this.noDocumentsView = new DevExpress.XtraBars.Docking2010.Views.NoDocuments.NoDocumentsView(this.components);
      this.tabbedView = new DevExpress.XtraBars.Docking2010.Views.Tabbed.TabbedView(this.components);
      this.nativeMdiView = new DevExpress.XtraBars.Docking2010.Views.NativeMdi.NativeMdiView(this.components);
      this.viewSiteManager = new DevExpress.ExpressApp.Win.Templates.ViewSiteManager(this.components);
      this.modelSynchronizationManager = new DevExpress.ExpressApp.Win.Templates.ModelSynchronizationManager(this.components);
      this.formStateModelSynchronizer = new VELTETOR.Enterprise.Xaf.Win.Templates.StateManagement.ElrivioFormStateModelSynchronizer(this.components);
      this.contextMenu = new DevExpress.XtraBars.PopupMenu(this.components);
      this.AlertControl = new DevExpress.XtraBars.Alerter.AlertControl(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.viewSitePanel)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.sidePanelActionControlContainer)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.ribbonControl)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.applicationMenu)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.mainBarAndDockingController)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.dockManager)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.documentManager)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.noDocumentsView)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.tabbedView)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.nativeMdiView)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.contextMenu)).BeginInit();
      this.SuspendLayout();
      // 
      // viewSitePanel
      // 
      this.viewSitePanel.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
      resources.ApplyResources(this.viewSitePanel, "viewSitePanel");
      this.viewSitePanel.Name = "viewSitePanel";
      // 
      // sidePanelActionControlContainer
      // 
      this.sidePanelActionControlContainer.ActionCategory = "ViewsNavigation";
      this.sidePanelActionControlContainer.BarSubItemNavigationPane = null;
      this.sidePanelActionControlContainer.MenuManager = this.ribbonControl.Manager;
      this.sidePanelActionControlContainer.NavigationStyle = DevExpress.ExpressApp.Templates.ActionContainers.NavigationStyle.NavBar;
      this.sidePanelActionControlContainer.SidePanel = this.sidePanel;
      // 
      // ribbonControl
      // 
      this.ribbonControl.ApplicationButtonDropDownControl = this.applicationMenu;
      this.ribbonControl.AutoHideEmptyItems = true;
      this.ribbonControl.Controller = this.mainBarAndDockingController;
      this.ribbonControl.ExpandCollapseItem.Id = 0;
      this.ribbonControl.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.ribbonControl.ExpandCollapseItem,
            this.ribbonControl.SearchEditItem});
      resources.ApplyResources(this.ribbonControl, "ribbonControl");
      this.ribbonControl.MaxItemId = 46;
      this.ribbonControl.Name = "ribbonControl";
      this.ribbonControl.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonControlStyle.Office2022;
      this.ribbonControl.StatusBar = this.ribbonStatusBar;
      // 
      // applicationMenu
      // 
      this.applicationMenu.MenuDrawMode = DevExpress.XtraBars.MenuDrawMode.LargeImagesText;
      this.applicationMenu.Name = "applicationMenu";
      this.applicationMenu.Ribbon = this.ribbonControl;
      // 
      // mainBarAndDockingController
      // 
      this.mainBarAndDockingController.PropertiesBar.AllowLinkLighting = false;
      // 
      // ribbonStatusBar
      // 
      resources.ApplyResources(this.ribbonStatusBar, "ribbonStatusBar");
      this.ribbonStatusBar.Name = "ribbonStatusBar";
      this.ribbonStatusBar.Ribbon = this.ribbonControl;
      // 
      // sidePanel
      // 
      resources.ApplyResources(this.sidePanel, "sidePanel");
      this.sidePanel.Name = "sidePanel";
      // 
      // dockManager
      // 
      this.dockManager.Controller = this.mainBarAndDockingController;
      this.dockManager.Form = this;
      this.dockManager.TopZIndexControls.AddRange(new string[] {
            "DevExpress.ExpressApp.Win.Templates.Ribbon.XafRibbonControlV2",
            "DevExpress.XtraBars.Ribbon.RibbonStatusBar"});
      // 
      // documentManager
      // 
      this.documentManager.BarAndDockingController = this.mainBarAndDockingController;
      this.documentManager.ClientControl = this.viewSitePanel;
      this.documentManager.MenuManager = this.ribbonControl.Manager;
      this.documentManager.ShowThumbnailsInTaskBar = DevExpress.Utils.DefaultBoolean.False;
      this.documentManager.View = this.noDocumentsView;
      this.documentManager.ViewCollection.AddRange(new DevExpress.XtraBars.Docking2010.Views.BaseView[] {
            this.noDocumentsView,
            this.tabbedView,
            this.nativeMdiView});
      // 
      // tabbedView
      // 
      this.tabbedView.AppearancePage.Header.Options.UseTextOptions = true;
      this.tabbedView.AppearancePage.Header.TextOptions.Trimming = DevExpress.Utils.Trimming.EllipsisCharacter;
      this.tabbedView.AppearancePage.HeaderHotTracked.Options.UseTextOptions = true;
      this.tabbedView.AppearancePage.HeaderHotTracked.TextOptions.Trimming = DevExpress.Utils.Trimming.EllipsisCharacter;
      this.tabbedView.DocumentProperties.MaxTabWidth = 165;
      this.tabbedView.FloatingDocumentContainer = DevExpress.XtraBars.Docking2010.Views.FloatingDocumentContainer.DocumentsHost;
      this.tabbedView.OptionsLayout.PropertiesRestoreMode = DevExpress.XtraBars.Docking2010.Views.PropertiesRestoreMode.ControlsOnly;
      // 
      // nativeMdiView
      // 
      this.nativeMdiView.FloatingDocumentContainer = DevExpress.XtraBars.Docking2010.Views.FloatingDocumentContainer.DocumentsHost;
      // 
      // viewSiteManager
      // 
      this.viewSiteManager.ViewSiteControl = this.viewSitePanel;
      // 
      // modelSynchronizationManager
      // 
      this.modelSynchronizationManager.ModelSynchronizableComponents.Add(this.formStateModelSynchronizer);
      this.modelSynchronizationManager.ModelSynchronizableComponents.Add(this.sidePanelActionControlContainer);
      // 
      // formStateModelSynchronizer
      // 
      this.formStateModelSynchronizer.Form = this;
      // 
      // contextMenu
      // 
      this.contextMenu.Name = "contextMenu";
      this.contextMenu.Ribbon = this.ribbonControl;
      // 
      // MainRibbonForm
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.sidePanel);
      this.Controls.Add(this.ribbonStatusBar);
      this.Controls.Add(this.viewSitePanel);
      this.Controls.Add(this.ribbonControl);
      this.Name = "MainRibbonFormV3";
      this.Ribbon = this.ribbonControl;
      this.StatusBar = this.ribbonStatusBar;
      ((System.ComponentModel.ISupportInitialize)(this.viewSitePanel)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.sidePanelActionControlContainer)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.ribbonControl)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.applicationMenu)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.mainBarAndDockingController)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.dockManager)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.documentManager)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.noDocumentsView)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.tabbedView)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.nativeMdiView)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.contextMenu)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion
  }
}
