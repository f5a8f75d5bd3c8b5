/*
 * Acts as the main window of a WinForms XAF application built on a ribbon, and serves the
 * framework's template interfaces from the ribbon, status bar, side panel, view site and document
 * manager. The UI type picks between a single view panel and a tabbed or native MDI document host.
 * Settings flow in through SetSettings and out through the model synchronization manager. On top
 * of that the form adds a wait form, alert popups with buttons and click actions, a test-mode
 * status bar item, a lazily found import menu item and window activation through WM_COPYDATA. Any
 * helper that can be called from another thread goes through SendToUIContext, which needs the
 * SynchronizationContext captured in OnLoad, so those helpers only work after the form has loaded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DevExpress.ExpressApp.Templates;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraBars.Ribbon;
using DevExpress.ExpressApp.Win.Templates.Ribbon;
using DevExpress.ExpressApp.Win.Templates;
using DevExpress.ExpressApp.Templates.ActionControls;
using DevExpress.ExpressApp.Win.SystemModule;
using DevExpress.ExpressApp.Win.Controls;
using DevExpress.ExpressApp.Win;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Model;
using VELTETOR.Enterprise.Xaf.Win.Controls;
using VELTETOR.Enterprise.UI.Alert;
using VELTETOR.Enterprise.Xaf.Win.Templates.StateManagement;
using DevExpress.XtraNavBar;
using DevExpress.Utils;
using DevExpress.XtraSplashScreen;
using DevExpress.XtraEditors;
using DevExpress.XtraBars.Alerter;
using DevExpress.ExpressApp.Win.Templates.Navigation;
using VELTETOR.Enterprise.UI.XafTemplates;
using System.Diagnostics;
using DevExpress.ExpressApp.Utils;
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using VELTETOR.Utils;
using View = DevExpress.ExpressApp.View;

namespace VELTETOR.Enterprise.Xaf.Win.Templates.Forms {
  public partial class MainRibbonForm : RibbonForm, IActionControlsSite, IContextMenuHolder, IWindowTemplate, IFrameTemplate, IDockManagerHolder, IBarManagerHolder, ISupportViewChanged,
    IXafDocumentsHostWindow, DevExpress.XtraBars.Docking2010.IDocumentsHostWindow, ISupportUpdate, IViewSiteTemplate, ISupportStoreSettings, IViewHolder, ISidePanelHolder, IImportFrameTemplate,
    IMainRibbonFormTemplate, IDocumentTransferTemplate, IAlertControlSupported {
    #region Variable

    /// <summary>
    /// Backing field for IXafDocumentsHostWindow.UIType; its setter runs OnUITypeChanged only when
    /// the value actually changes.
    /// </summary>
    UIType uiType;
    /// <summary>
    /// Keys into the Component.Events list for the ViewChanged and SettingsReloaded events, so
    /// handlers are stored there rather than in delegate fields.
    /// </summary>
    private static readonly object viewChanged = new object();
    private static readonly object settingsReloaded = new object();
    /// <summary>
    /// Keyed by the generated button name given to each AlertButton, so a click on a DevExpress
    /// button can be mapped back to its ElrivioAlertButton.
    /// </summary>
    private readonly Dictionary<string, ElrivioAlertButton> alertButtons = new();
    /// <summary>
    /// Keyed by alert form id (the AlertInfo.Tag); holds the action to run when the alert body is
    /// clicked.
    /// </summary>
    private readonly Dictionary<string, Action> alertActions = new();
    /// <summary>
    /// Keyed by alert form id; lets a new alert with the same id close the one already on screen.
    /// </summary>
    private readonly Dictionary<string, AlertFormCore> shownForms = new();

    private BarStaticItem _releaseModeItem;
    private BarItemLink _releaseModeItemLink;
    /// <summary>
    /// Static, so the visible flag and its lock are shared by every instance of this form, matching
    /// the single wait form that SplashScreenManager shows.
    /// </summary>
    private static bool IsWaitFormVisible = false;
    private static readonly object waitFormLock = new object();

    /// <summary>
    /// Win32 ShowWindow, used with SW_RESTORE to bring the window back from the minimized state.
    /// </summary>
    [DllImport("user32.dll")]
    private static extern int ShowWindow(IntPtr hWnd, uint Msg);
    private const uint SW_RESTORE = 0x09;



    #endregion

    #region design

    /// <summary>
    /// Designer container that owns the non-visual components; it is disposed in Dispose(bool).
    /// </summary>
    private IContainer components;
    private BarAndDockingController mainBarAndDockingController;
    private DockManager dockManager;
    private XafRibbonControlV2 ribbonControl;
    private RibbonStatusBar ribbonStatusBar;
    private PanelControl viewSitePanel;
    private ApplicationMenu applicationMenu;
    private DevExpress.XtraBars.Docking2010.DocumentManager documentManager;
    private DevExpress.XtraBars.Docking2010.Views.NoDocuments.NoDocumentsView noDocumentsView;
    private DevExpress.XtraBars.Docking2010.Views.Tabbed.TabbedView tabbedView;
    private DevExpress.XtraBars.Docking2010.Views.NativeMdi.NativeMdiView nativeMdiView;
    private DevExpress.ExpressApp.Win.Templates.ViewSiteManager viewSiteManager;
    private DevExpress.ExpressApp.Win.Templates.ModelSynchronizationManager modelSynchronizationManager;
    private ElrivioFormStateModelSynchronizer formStateModelSynchronizer;
    private PopupMenu contextMenu;
    private SidePanel sidePanel;
    private SidePanelActionControlContainer sidePanelActionControlContainer;
    private AlertControl AlertControl;


    protected virtual void InitializeImages() {
    }
    protected virtual void SynchronizeBarAndDockingControllerWithDefault() {
      // Editor scaling follows the application-wide default controller, so this form scales like
      // other bar managers; the default glyph sizes are fixed at 16 and 32 pixels.
      mainBarAndDockingController.PropertiesBar.ScaleEditors = BarAndDockingController.Default.PropertiesBar.ScaleEditors;
      mainBarAndDockingController.PropertiesRibbon.ScaleEditors = BarAndDockingController.Default.PropertiesRibbon.ScaleEditors;
      mainBarAndDockingController.PropertiesRibbon.DefaultGlyphSize = 16;
      mainBarAndDockingController.PropertiesRibbon.DefaultLargeGlyphSize = 32;
      // All ribbon skin indents are set to zero to compact the ribbon layout for this form's look
      // and feel.
      Skin s = RibbonSkins.GetSkin(this.LookAndFeel);
      s.Properties[RibbonSkins.OptIndentBetweenRows] = 0;
      s.Properties[RibbonSkins.OptIndentBetweenColumns] = 0;
      s.Properties[RibbonSkins.OptIndentBetweenPageGroups] = 0;
      s.Properties[RibbonSkins.OptIndentBetweenCategoryPages] = 0;
      s.Properties[RibbonSkins.OptPageHeaderTopIndent] = 0;
      s.Properties[RibbonSkins.OptPageHeaderItemsIndent] = 0;
      s.Properties[RibbonSkins.OptPageGroupCaptionVerticalIndent] = 0;
      s.Properties[RibbonSkins.OptPageGroupCaptionHorizontalIndent] = 0;
      s.Properties[RibbonSkins.OptPageGroupCaptionSeparatorHorizontalIndent] = 0;
      Ribbon.HeaderAreaImageOptions.SvgImageSize = new Size(16, 16);
    }
    /// <summary>
    /// Maps the UI type to one of three layouts: TabbedMDI and StandardMDI get a document view and
    /// MDI parenting, and any other value falls back to SDI.
    /// </summary>
    protected virtual void OnUITypeChanged() {
      UIType uiType = ((IXafDocumentsHostWindow)this).UIType;
      if(uiType == UIType.TabbedMDI) {
        SetupTabbedMdi();
      }
      else if(uiType == UIType.StandardMDI) {
        SetupStandardMdi();
      }
      else {
        SetupSdi();
      }
    }
    /// <summary>
    /// SDI keeps the view site panel as the document manager's client and shows views in it
    /// directly; ribbons of MDI children merge only when the child is maximized.
    /// </summary>
    protected void SetupSdi() {
      ribbonControl.MdiMergeStyle = RibbonMdiMergeStyle.OnlyWhenMaximized;
      documentManager.View = noDocumentsView;
      documentManager.ViewCollection.Remove(nativeMdiView);
      documentManager.ViewCollection.Remove(tabbedView);
      viewSitePanel.Visible = true;
      documentManager.ClientControl = viewSitePanel;
    }
    /// <summary>
    /// Native MDI merges the child ribbon into the main ribbon always.
    /// </summary>
    protected void SetupStandardMdi() {
      ribbonControl.MdiMergeStyle = RibbonMdiMergeStyle.Always;
      documentManager.View = nativeMdiView;
      documentManager.ViewCollection.Remove(noDocumentsView);
      documentManager.ViewCollection.Remove(tabbedView);
      SetupMdiCommon();
    }
    /// <summary>
    /// Tabbed MDI never merges child ribbons.
    /// </summary>
    protected void SetupTabbedMdi() {
      ribbonControl.MdiMergeStyle = RibbonMdiMergeStyle.Never;
      documentManager.View = tabbedView;
      documentManager.ViewCollection.Remove(noDocumentsView);
      documentManager.ViewCollection.Remove(nativeMdiView);
      SetupMdiCommon();
    }
    /// <summary>
    /// In both MDI modes the view site panel is hidden and the form becomes the document manager's
    /// MDI parent, so views open as documents.
    /// </summary>
    void SetupMdiCommon() {
      viewSitePanel.Visible = false;
      documentManager.MdiParent = this;
    }
    protected virtual void RaiseViewChanged(View view) {
      // The handler list is read from Events with the key used by the ViewChanged accessors; with
      // no subscribers nothing is raised.
      EventHandler<TemplateViewChangedEventArgs> viewChangedHandler = (EventHandler<TemplateViewChangedEventArgs>)Events[viewChanged];
      if(viewChangedHandler != null) {
        viewChangedHandler(this, new TemplateViewChangedEventArgs(view));
      }
    }
    protected virtual void RaiseSettingsReloaded() {
      EventHandler settingsReloadedHandler = (EventHandler)Events[settingsReloaded];
      if(settingsReloadedHandler != null) {
        settingsReloadedHandler(this, EventArgs.Empty);
      }
    }
    protected override DevExpress.XtraEditors.FormShowMode ShowMode {
      get { return DevExpress.XtraEditors.FormShowMode.AfterInitialization; }
    }
    #endregion

    /// <summary>
    /// The order matters: designer controls must exist before images, controller sync and link
    /// creation touch them. OnUITypeChanged then applies the initial UI type, and
    /// ConstructorCompleted runs last because it needs Ribbon and StatusBar.
    /// </summary>
    internal MainRibbonForm(WinApplication application) {
      InitializeComponent();
      InitializeImages();
      SynchronizeBarAndDockingControllerWithDefault();

      ribbonControl.Manager.ForceLinkCreate();
      OnUITypeChanged();
      ConstructorCompleted(application);
    }
    IEnumerable<IActionControlContainer> IActionControlsSite.ActionContainers {
      // Builds a new list on each call: the ribbon's containers plus the side panel navigation
      // container.
      get { return new List<IActionControlContainer>(ribbonControl.ActionContainers) { sidePanelActionControlContainer }; }
    }
    IEnumerable<IActionControl> IActionControlsSite.ActionControls {
      get { return new List<IActionControl>(ribbonControl.ActionControls); }
    }
    IActionControlContainer IActionControlsSite.DefaultContainer {
      get { return DefaultActionContainer; }
    }
    void IFrameTemplate.SetView(View view) {
      // The view is placed in the view site first, so ViewChanged subscribers already see the new
      // view through IViewHolder.View.
      viewSiteManager.SetView(view);
      RaiseViewChanged(view);
    }
    ICollection<IActionContainer> IFrameTemplate.GetContainers() {
      // Workaround for the T847698 bug
      return Array.Empty<IActionContainer>();
    }
    /// <summary>
    /// Always null, so the frame template exposes no default container of its own.
    /// </summary>
    IActionContainer IFrameTemplate.DefaultContainer {
      get { return null; }
    }
    void IWindowTemplate.SetCaption(string caption) {
      // The application part of the title is a single space, so the caption passed in is the only
      // title text shown.
      ribbonControl.ApplicationCaption = " ";
      ribbonControl.ApplicationDocumentCaption = caption;
    }
    void IWindowTemplate.SetStatus(ICollection<string> statusMessages) {
      // Status messages are dropped when no helper has been assigned.
      if(StatusMessagesHelper != null) {
        StatusMessagesHelper.SetMessages(statusMessages);
      }
    }
    bool IWindowTemplate.IsSizeable {
      // Only Sizable counts as sizeable; setting false switches to FixedSingle.
      get { return FormBorderStyle == System.Windows.Forms.FormBorderStyle.Sizable; }
      set { FormBorderStyle = value ? System.Windows.Forms.FormBorderStyle.Sizable : System.Windows.Forms.FormBorderStyle.FixedSingle; }
    }
    BarManager IBarManagerHolder.BarManager {
      get { return ribbonControl.Manager; }
    }
    /// <summary>
    /// Empty accessors: subscribers are accepted but never notified, since the bar manager comes
    /// from the ribbon.
    /// </summary>
    event EventHandler IBarManagerHolder.BarManagerChanged { add { } remove { } }
    DockManager IDockManagerHolder.DockManager {
      get { return dockManager; }
    }
    PopupMenu IContextMenuHolder.ContextMenu {
      get { return contextMenu; }
    }
    event EventHandler<TemplateViewChangedEventArgs> ISupportViewChanged.ViewChanged {
      add { Events.AddHandler(viewChanged, value); }
      remove { Events.RemoveHandler(viewChanged, value); }
    }
    bool DevExpress.XtraBars.Docking2010.IDocumentsHostWindow.DestroyOnRemovingChildren {
      get { return true; }
    }
    void DevExpress.XtraBars.Docking2010.IDocumentsHostWindow.Show() {
      base.Show();
    }
    void DevExpress.XtraBars.Docking2010.IDocumentsHostWindow.Hide() {
      base.Hide();
    }
    void DevExpress.XtraBars.Docking2010.IDocumentsHostWindow.Close() {
      base.Close();
    }
    DevExpress.XtraBars.Docking2010.DocumentManager DevExpress.XtraBars.Docking2010.IDocumentsHostWindow.DocumentManager {
      get { return documentManager; }
    }
    /// <summary>
    /// Setting the same value again does nothing; a different value rebuilds the document manager
    /// layout.
    /// </summary>
    UIType IXafDocumentsHostWindow.UIType {
      get { return uiType; }
      set {
        if(uiType != value) {
          uiType = value;
          OnUITypeChanged();
        }
      }
    }
    event CancelEventHandler DevExpress.XtraBars.Docking2010.IDocumentsHostWindow.Closing {
      add { base.Closing += value; }
      remove { base.Closing -= value; }
    }
    event EventHandler DevExpress.XtraBars.Docking2010.IDocumentsHostWindow.Closed {
      add { base.Closed += value; }
      remove { base.Closed -= value; }
    }
    void ISupportUpdate.BeginUpdate() {
      // Null-checked so update batching is skipped when the ribbon has no manager.
      if(ribbonControl.Manager != null) {
        ribbonControl.Manager.BeginUpdate();
      }
    }
    void ISupportUpdate.EndUpdate() {
      if(ribbonControl.Manager != null) {
        ribbonControl.Manager.EndUpdate();
      }
    }
    object IViewSiteTemplate.ViewSiteControl {
      get { return viewSiteManager.ViewSiteControl; }
    }
    void ISupportStoreSettings.SetSettings(IModelTemplate settings) {
      // Throws InvalidCastException if the settings node is not an IModelTemplateWin. A stored
      // navigation width of 0 is replaced by a calculated width, or 0 again when no
      // XafNavBarControl is present.
      IModelTemplateWin winTemplateInfo = (IModelTemplateWin)settings;
      if(winTemplateInfo.NavBarCustomization != null && winTemplateInfo.NavBarCustomization.Width == 0) {
        winTemplateInfo.NavBarCustomization.Width = CalculateNavigationControlWidth().GetValueOrDefault();
      }

      TemplatesHelper helper = new TemplatesHelper(winTemplateInfo);

      // Each synchronizer gets its own model node before ReloadSettings applies the model through
      // the synchronization manager.
      formStateModelSynchronizer.Model = helper.GetFormStateNode();

      sidePanelActionControlContainer.Model = helper.GetNavBarCustomizationNode();
      helper.SetRibbonSettings(ribbonControl);
    }
    void ISupportStoreSettings.ReloadSettings() {
      // Applies the model to every registered component (the form state synchronizer and the side
      // panel container) before subscribers hear about the reload.
      modelSynchronizationManager.ApplyModel();
      RaiseSettingsReloaded();
    }
    void ISupportStoreSettings.SaveSettings() {
      // Suspend layout logic to prevent the MainForm flickering when Close() is executed in the popup window (e.g. when creating elements).
      SuspendLayout();
      try {
        modelSynchronizationManager.SynchronizeModel();
      }
      finally {
        ResumeLayout();
      }
    }
    event EventHandler ISupportStoreSettings.SettingsReloaded {
      add { Events.AddHandler(settingsReloaded, value); }
      remove { Events.RemoveHandler(settingsReloaded, value); }
    }
    View IViewHolder.View {
      get { return viewSiteManager.View; }
    }
    SidePanel ISidePanelHolder.SidePanel {
      get { return sidePanel; }
    }

    public DevExpress.ExpressApp.Win.Templates.Utils.StatusMessagesHelper StatusMessagesHelper { get; set; }
    public IActionControlContainer DefaultActionContainer { get; set; }
    public WinApplication Application { get; private set; }
    private SynchronizationContext UIContext { get; set; }
    /// <summary>
    /// True only while OnLoad runs, including base.OnLoad and its Load handlers.
    /// </summary>
    public bool IsLoading { get; private set; }



    protected override void OnLoad(EventArgs e) {
      try {
        // The finally block clears IsLoading even if loading throws.
        IsLoading = true;
        // Captured here so SendToUIContext can marshal to the UI thread; it stays null until the
        // form has loaded.
        UIContext = SynchronizationContext.Current;

        ImageInfo imageInfo = ImageLoader.Instance.GetImageInfo("Menu_Application");
        Ribbon.ApplicationButtonImageOptions.AssignImage(imageInfo, 14);

        base.OnLoad(e);
      }
      finally {
        IsLoading = false;
      }
    }

    /// <summary>
    /// Send is synchronous: the caller blocks until the action has run on the UI thread. A null
    /// UIContext (before OnLoad) makes this call fail.
    /// </summary>
    public void SendToUIContext(Action action) {
      ArgumentNullException.ThrowIfNull(action);
      UIContext.Send(state => action(), null);
    }

    private void ConstructorCompleted(WinApplication application) {
      // Application is set here so WndProc can hand copy-data strings to it; alert handlers and
      // the test-mode item are set up after it.
      Application = application;

      InitializeAlertControl();
      InitializeReleaseModeMessage();
    }
    /// <summary>
    /// Returns the widest of the side panel width and each group caption width plus padding, both
    /// scaled for DPI. Example at 100%: a panel 200 wide and a caption measuring 170 give 170 + 60
    /// = 230. The NavigationControl getter throws NotSupportedException unless the side panel holds
    /// exactly one control.
    /// </summary>
    private int? CalculateNavigationControlWidth() {
      IMainRibbonFormTemplate thisForm = this;
      if(thisForm is {NavigationControl: XafNavBarControl xafNavBarControl}) {
        int width = xafNavBarControl.Parent is SidePanel sidePanel ? sidePanel.Width : 0;
        foreach(NavBarGroup group in xafNavBarControl.Groups.OfType<NavBarGroup>()) {
          int padding = ScaleDPI.ScaleHorizontal(60);
          int newWidth = ScaleDPI.ScaleHorizontal(TextRenderer.MeasureText(group.Caption, group.Appearance.Font).Width) + padding;
          if(newWidth > width) {
            width = newWidth;
          }
        }
        return width;
      }
      return null;
    }

    /// <summary>
    /// Double-checked: the cheap test outside skips the call to the UI thread in the common case, and
    /// the test inside stops two threads from both showing the form. The lock is taken on the UI
    /// thread, so no thread holds it while it waits for the UI thread. The flag is set only after
    /// ShowForm returns without throwing.
    /// </summary>
    public void ShowWaitForm() {
      if(!IsWaitFormVisible && !this.IsDisposed == true) {
        SendToUIContext(() => {
          lock(waitFormLock) {
            if(!IsWaitFormVisible && !this.IsDisposed == true) {
              try {

                _ = SplashScreenManager.ShowForm(this, typeof(WaitForm), true, true, false);
                IsWaitFormVisible = true;
              }
              catch(ObjectDisposedException) { }
            }
          }
        });

      }
    }
    /// <summary>
    /// Same double-checked pattern as the parameterless overload; the delay is passed to
    /// SplashScreenManager.ShowForm.
    /// </summary>
    public void ShowWaitForm(int delay) {
      if(!IsWaitFormVisible && !this.IsDisposed == true) {
        SendToUIContext(() => {
          lock(waitFormLock) {
            if(!IsWaitFormVisible && !this.IsDisposed == true) {
              try {

                _ = SplashScreenManager.ShowForm(this, typeof(WaitForm), true, true, false, delay);
                IsWaitFormVisible = true;
              }
              catch(ObjectDisposedException) { }
            }
          }
        });
      }
    }
    /// <summary>
    /// Shows the form if needed and then sets its texts. Because Send blocks, the flag is already
    /// set when UpdateWaitForm checks it. The outer catch covers both steps.
    /// </summary>
    public void ShowWaitForm(string caption, string description) {

      try {
        if(!IsWaitFormVisible && !this.IsDisposed == true) {
          SendToUIContext(() => {
            lock(waitFormLock) {
              if(!IsWaitFormVisible && !this.IsDisposed == true) {
                _ = SplashScreenManager.ShowForm(this, typeof(WaitForm), true, true, false);
                IsWaitFormVisible = true;
              }
            }
          });
        }
        UpdateWaitForm(caption, description);
      }
      catch(ObjectDisposedException) { }
    }
    /// <summary>
    /// Delayed variant of the caption overload; texts are set right after the show request returns.
    /// </summary>
    public void ShowWaitForm(string caption, string description, int delay) {
      try {
        if(!IsWaitFormVisible && !this.IsDisposed == true) {
          SendToUIContext(() => {
            lock(waitFormLock) {
              if(!IsWaitFormVisible && !this.IsDisposed == true) {
                _ = SplashScreenManager.ShowForm(this, typeof(WaitForm), true, true, false, delay);
                IsWaitFormVisible = true;
              }
            }
          });
        }
        UpdateWaitForm(caption, description);
      }
      catch(ObjectDisposedException) { }
    }
    /// <summary>
    /// A null or whitespace caption or description leaves that text unchanged, so either can be
    /// updated alone.
    /// </summary>
    public void UpdateWaitForm(string caption, string description) {
      if(IsWaitFormVisible && !IsDisposed) {
        SendToUIContext(() => {
          lock(waitFormLock) {
            if(!string.IsNullOrWhiteSpace(caption)) {
              SplashScreenManager.Default.SetWaitFormCaption(caption);
            }
            if(!string.IsNullOrWhiteSpace(description)) {
              SplashScreenManager.Default.SetWaitFormDescription(description);
            }
          }
        });
      }
    }

    /// <summary>
    /// Closes the form only if this form marked it visible. Any exception is written to the debug
    /// output and swallowed, so hiding never throws to the caller.
    /// </summary>
    public void HideWaitForm() {
      try {
        if(IsWaitFormVisible && !IsDisposed) {
          SendToUIContext(() => {
            lock(waitFormLock) {
              if(IsWaitFormVisible && !IsDisposed) {
                SplashScreenManager.CloseForm(false);
                IsWaitFormVisible = false;
              }
            }
          });
        }
      }
      catch(Exception ex) {
        Debug.WriteLine(ex);
      }
    }

    #region ReleaseModeMessage

    /// <summary>
    /// Creates the test-mode status item once; it starts hidden (Visibility Never) until
    /// SetTestModeVisibility shows it. Spring size with right alignment lets it fill the free
    /// status bar space.
    /// </summary>
    private void InitializeReleaseModeMessage() {
      if(_releaseModeItem == null) {
        _releaseModeItem = new BarStaticItem();
        _releaseModeItem.Name = "ReleaseModeStaticText";
        _releaseModeItem.AllowHtmlText = DefaultBoolean.True;
        _releaseModeItem.Caption = "<b>Test version of the application.</b>";
        _releaseModeItem.Alignment = BarItemLinkAlignment.Right;
        _releaseModeItem.AutoSize = BarStaticItemSize.Spring;
        _releaseModeItem.Visibility = BarItemVisibility.Never;
        _releaseModeItem.ItemAppearance.Normal.BackColor = Color.Green;
        _releaseModeItem.ItemAppearance.Normal.TextOptions.HAlignment = HorzAlignment.Center;
        Ribbon.Items.Add(_releaseModeItem);
        // The true argument starts a new group in the status bar; the link is kept so visibility
        // and caption can be set on it directly.
        _releaseModeItemLink = StatusBar.ItemLinks.Add(_releaseModeItem, true);
      }
    }

    #endregion

    #region AlertControl

    /// <summary>
    /// The four handlers keep the three dictionaries in step with the alert forms: register on
    /// show, run actions on click, and clean up on close.
    /// </summary>
    private void InitializeAlertControl() {
      AlertControl.ButtonClick += AlertControl_ButtonClick;
      AlertControl.FormClosing += AlertControl_FormClosing;
      AlertControl.AlertClick += AlertControl_AlertClick;
      AlertControl.BeforeFormShow += AlertControl_BeforeFormShow;
      AlertControl.AppearanceCaption.Font = new Font("SegoeUI", 11F, FontStyle.Bold);
      AlertControl.AppearanceText.Font = new Font("SegoeUI", 9.5F);
    }
    /// <summary>
    /// Message and caption are trimmed and then checked only when throwExceptionWhenTextExceed is
    /// true; for example a 313-character message throws ArgumentException and no alert is shown. An
    /// alert already on screen under the same formID is closed first, so the new one replaces it.
    /// </summary>
    public void ShowAlert(string message, string caption = "", ElrivioAlertLevel level = ElrivioAlertLevel.Information, bool throwExceptionWhenTextExceed = true, string formID = null) {
      message = message.TrimToEmptyString();
      caption = caption.TrimToEmptyString();
      if(throwExceptionWhenTextExceed) {
        if(message.Length > 312) {
          throw new ArgumentException("Text is too long.");
        }

        if(caption.Length > 37) {
          throw new ArgumentException("Caption is too long.");
        }
      }

      if(!string.IsNullOrWhiteSpace(formID)) {
        if(shownForms.TryGetValue(formID, out AlertFormCore form)) {
          form.Close();
          _ = shownForms.Remove(formID);
        }

      }

      SendToUIContext(() => {
        // This overload never registers a click action, so hot tracking is turned off on the
        // shared control.
        AlertControl.AllowHotTrack = false;
        ImageInfo imageInfo = ImageLoader.Instance.GetImageInfo(level.GetImageName());

        // The Tag carries the formID so BeforeFormShow can register the form; with no formID the
        // Tag is null and the form is not tracked.
        AlertInfo ai = new AlertInfo(caption, message) {
          Tag = formID,
        };
        AssignMainAlertImage(ai, imageInfo);

        AlertControl.Show(this, ai);
      });
    }
    public void ShowAlert(ElrivioAlertInfo alertInfo, bool throwExceptionWhenTextExceed = true) {
      ShowAlert(alertInfo, null, throwExceptionWhenTextExceed);
    }

    /// <summary>
    /// Without a formID a GUID is generated, so every alert from this overload is tracked and can
    /// own a click action.
    /// </summary>
    public void ShowAlert(ElrivioAlertInfo alertInfo, string formID, bool throwExceptionWhenTextExceed = true) {
      string alertFormId = null;
      if(string.IsNullOrWhiteSpace(formID)) {
        alertFormId = Guid.NewGuid().ToString();
      }
      else {
        if(shownForms.TryGetValue(formID, out AlertFormCore form)) {
          form.Close();
          _ = shownForms.Remove(formID);
        }
        alertFormId = formID;
      }

      AlertInfo dxAlertInfo = new(alertInfo.Caption.TrimToEmptyString(), alertInfo.Text ?? string.Empty, alertInfo.HotTrackedText, null, null,
        alertInfo.AutoCloseFormOnClick);
      ImageInfo imageInfo;
      if(!string.IsNullOrWhiteSpace(alertInfo.ImageName)) {
        imageInfo = ImageLoader.Instance.GetImageInfo(alertInfo.ImageName);
      }
      else {
        imageInfo = ImageLoader.Instance.GetImageInfo(alertInfo.Level.GetImageName());
      }

      AssignMainAlertImage(dxAlertInfo, imageInfo);
      // Limits come from the alert info and are checked before anything is sent to the UI thread,
      // so a too-long text leaves the screen unchanged.
      if(throwExceptionWhenTextExceed) {

        if(dxAlertInfo.Text.Length > alertInfo.MaxTextLength) {
          throw new ArgumentException("Text is too long.");
        }

        if(dxAlertInfo.Caption.Length > alertInfo.MaxCaptionLength) {
          throw new ArgumentException("Caption is too long.");
        }
      }

      SendToUIContext(() => {
        dxAlertInfo.Tag = alertFormId;
        // The click action is stored under the form id, and hot tracking is enabled only when an
        // action exists, because AlertControl settings are shared by all alerts.
        if(alertInfo.Action != null) {
          alertActions[alertFormId] = alertInfo.Action;
          AlertControl.AllowHotTrack = true;
        }
        else {
          AlertControl.AllowHotTrack = false;
        }

        // Buttons get GUID names so a click can be mapped back to its ElrivioAlertButton. They are
        // added to the shared AlertControl only for this Show call and cleared straight after, so
        // they never appear on later alerts.
        foreach(ElrivioAlertButton alertButton in alertInfo.Buttons) {
          string buttonName = Guid.NewGuid().ToString();
          AlertButton dxAlertButton = new AlertButton {
            Hint = alertButton.Hint,
            Name = buttonName
          };

          if(alertButton.ImageName != null) {
            ImageInfo buttonImageInfo = ImageLoader.Instance.GetImageInfo(alertButton.ImageName);
            AssignButtonAlertImage(dxAlertButton, buttonImageInfo);
          }

          alertButtons[buttonName] = alertButton;
          AlertControl.Buttons.Add(dxAlertButton);
        }

        // A delay of zero or less falls back to 7000 ms; for example 3000 keeps alerts up for 3000
        // ms.
        if(alertInfo.AutoFormDelay <= 0) {
          AlertControl.AutoFormDelay = 7000;
        }
        else {
          AlertControl.AutoFormDelay = alertInfo.AutoFormDelay;
        }
        AlertControl.AllowHtmlText = alertInfo.IsHtml;
        AlertControl.Show(this, dxAlertInfo);
        AlertControl.Buttons.Clear();
      });
    }
    /// <summary>
    /// TryAdd keeps the first form registered under an id; the form is then given a fixed size of
    /// 340 by 150 scaled for DPI.
    /// </summary>
    private void AlertControl_BeforeFormShow(object sender, AlertFormEventArgs e) {

      if(e.AlertForm?.Info?.Tag != null) {
        string tagAsString = e.AlertForm.Info.Tag.ToString();
        _ = shownForms.TryAdd(tagAsString, e.AlertForm);
      }

      int alertLength = ScaleDPI.ScaleHorizontal(340);
      int alertHeight = ScaleDPI.ScaleVertical(150);
      e.AlertForm.Size = new Size(alertLength, alertHeight);
    }


    /// <summary>
    /// The action is looked up by the form's tag and run through SendToUIContext; alerts without a
    /// stored action ignore clicks.
    /// </summary>
    private void AlertControl_AlertClick(object sender, AlertClickEventArgs e) {
      if(e.Info.Tag != null && alertActions.TryGetValue(e.Info.Tag.ToString(), out Action action)) {
        SendToUIContext(action);
      }
    }
    /// <summary>
    /// Removes the closing form's entries from the dictionaries, both by button name and by form
    /// tag, so they only hold entries for alerts still open.
    /// </summary>
    private void AlertControl_FormClosing(object sender, AlertFormClosingEventArgs e) {
      foreach(AlertButton button in e.AlertForm.Buttons) {
        _ = alertButtons.Remove(button.Name);
        _ = alertActions.Remove(button.Name);
      }
      if(e.AlertForm.Info != null && e.AlertForm.Info.Tag != null) {
        string tagAsString = e.AlertForm.Info.Tag.ToString();
        _ = shownForms.Remove(tagAsString);
        _ = alertActions.Remove(tagAsString);
      }
    }
    /// <summary>
    /// Unknown button names are ignored. The button's action runs first; only then, if requested,
    /// is the form dropped from shownForms and closed.
    /// </summary>
    private void AlertControl_ButtonClick(object sender, AlertButtonClickEventArgs e) {
      if(alertButtons.TryGetValue(e.Button.Name, out ElrivioAlertButton alertButton)) {
        SendToUIContext(() => {
          alertButton.Action();
          if(alertButton.CloseFormOnClick) {
            Form form = e.Button.Owner.FindForm();

            if(form != null) {
              if(e.Button.Owner is AlertForm af) {
                if(af.Info?.Tag != null) {
                  string tagAsString = af.Info.Tag.ToString();
                  _ = shownForms.Remove(tagAsString);
                }
              }

              form?.Close();
            }
          }
        });
      }
    }

    /// <summary>
    /// Alert and button images share a 23 by 23 size scaled for DPI; the alert image sits to the
    /// left of the text.
    /// </summary>
    private void AssignMainAlertImage(AlertInfo alertInfo, ImageInfo imageInfo) {
      alertInfo.ImageOptions.AssignImage(imageInfo, ScaleDPI.ScaleSize(new Size(23, 23)));
      alertInfo.ImageOptions.ImagePosition = AlertFormImagePosition.Left;
    }
    private void AssignButtonAlertImage(AlertButton alertButton, ImageInfo imageInfo) {
      alertButton.ImageOptions.AssignImage(imageInfo, ScaleDPI.ScaleSize(new Size(23, 23)));
    }

    #endregion
    /// <summary>
    /// Stored on the container; OnShown later gives this pane its image if it has been set by then.
    /// </summary>
    public void SetNavigationPane(BarSubItem navigationPane) {
      sidePanelActionControlContainer.BarSubItemNavigationPane = navigationPane;
    }
    protected override void OnShown(EventArgs e) {
      base.OnShown(e);
      // Uses the SVG image when the image info holds one, otherwise its raster image as the large
      // glyph.
      if(sidePanelActionControlContainer != null && sidePanelActionControlContainer.BarSubItemNavigationPane != null) {
        ImageInfo imageInfo = ImageLoader.Instance.GetImageInfo("Action_NavigationBarVisibility");
        if(imageInfo.IsSvgImage) {
          sidePanelActionControlContainer.BarSubItemNavigationPane.ImageOptions.SvgImage = imageInfo.CreateSvgImage();
        }
        else {
          sidePanelActionControlContainer.BarSubItemNavigationPane.LargeGlyph = imageInfo.Image;
        }
      }
    }
    
    #region IMainRibbonFormTemplate
    RibbonControl IRibbonFormTemplate.Ribbon {
      get { return Ribbon; }
    }
    PopupMenu IRibbonFormTemplate.ContextMenu {
      get { return contextMenu; }
    }
    ApplicationMenu IRibbonFormTemplate.ApplicationMenu {
      get { return applicationMenu; }
    }
    RibbonStatusBar IRibbonFormTemplate.StatusBar {
      get { return ribbonStatusBar; }
    }
    /// <summary>
    /// Throws NotSupportedException unless the side panel holds exactly one control, which is then
    /// taken as the navigation control.
    /// </summary>
    Control IMainRibbonFormTemplate.NavigationControl {
      get {
        if(sidePanel == null) {
          throw new NotSupportedException();
        }
        if(sidePanel.Controls.Count != 1) {
          throw new NotSupportedException();
        }
        return sidePanel.Controls[0];
      }
    }
    bool IRibbonFormTemplate.IsMainForm {
      get { return true; }
    }

    /// <summary>
    /// Both the item and its link are switched, and the link is re-added if it has lost its item,
    /// so the status bar reflects the new state.
    /// </summary>
    public void SetTestModeVisibility(bool isVisible) {
      if(_releaseModeItem != null) {
        _releaseModeItem.Visibility = isVisible ? BarItemVisibility.Always : BarItemVisibility.Never;
        _releaseModeItemLink.Visible = isVisible;
        _releaseModeItem.Refresh();

        if(_releaseModeItemLink?.Item == null) {
          _releaseModeItemLink = StatusBar.ItemLinks.Add(_releaseModeItem, true);
        }
        _releaseModeItemLink.Refresh();
      }
    }

    /// <summary>
    /// The text is wrapped in bold white markup, which renders because the item has AllowHtmlText
    /// on; the link caption is copied from the item.
    /// </summary>
    public void SetTestModeText(string testModeText) {
      if(_releaseModeItem != null) {
        _releaseModeItem.Caption = "<b><color=white>" + testModeText + "</color></b>";
        if(_releaseModeItemLink?.Item == null) {
          _releaseModeItemLink = StatusBar.ItemLinks.Add(_releaseModeItem, true);
        }
        _releaseModeItemLink.Caption = _releaseModeItem.Caption;
        _releaseModeItemLink.Refresh();
      }
    }

    BarSubItemLink importBarItemLink;
    private bool ImportBarItemLinkSearched {

      get;
      set;
    }
    /// <summary>
    /// Searches the application menu once, by the caption "Import". If found, it gets an SVG image
    /// or else the large image and starts hidden. The searched flag is set even when nothing is
    /// found, so later calls return the cached result, null included.
    /// </summary>
    private BarSubItemLink ImportBarItemLink {
      get {
        if(!ImportBarItemLinkSearched) {
          importBarItemLink = applicationMenu.ItemLinks.OfType<BarSubItemLink>().FirstOrDefault(i => i.Caption == "Import");
          if(importBarItemLink != null && importBarItemLink.Item != null) {

            ImageInfo imageInfo = ImageLoader.Instance.GetImageInfo("Action_Import");
            if(imageInfo.IsEmpty || !imageInfo.IsSvgImage) {
              imageInfo = ImageLoader.Instance.GetLargeImageInfo("Action_Import");
            }

            importBarItemLink.Item.ImageOptions.AssignLargeImage(imageInfo);

            importBarItemLink.Visible = false;
          }
          ImportBarItemLinkSearched = true;
        }
        return importBarItemLink;
      }
    }

    /// <summary>
    /// Has no effect when the application menu has no Import sub-item.
    /// </summary>
    public void SetImportBarItemLinkVisibleState(bool isVisible) {
      if(ImportBarItemLink != null) {
        ImportBarItemLink.Visible = isVisible;
      }
    }

    #region WndProc

    protected override void WndProc(ref Message msg) {
      int num = 0;
      // Only WM_COPYDATA messages whose dwData equals 2 are handled here; the checked cast throws
      // OverflowException when dwData does not fit in an int.
      if(msg.Msg == (long)NativeFormMethods.WM_COPYDATA) {
        var copyDataMessageStruct = Marshal.PtrToStructure<NativeFormMethods.COPYDATASTRUCT>(msg.LParam);
        if(checked((int)copyDataMessageStruct.dwData) == 2) {
          // The payload is read as a null-terminated ANSI string from the sender's data pointer.
          string copyData = Marshal.PtrToStringAnsi(copyDataMessageStruct.lpData);

          bool doRefresh = false;
          // The window is activated and restored from minimized before the string is handled, and
          // repainted only when one of these steps ran.
          if(!IsActive) {
            Activate();
            doRefresh = true;
          }

          if(WindowState == FormWindowState.Minimized) {
            _ = ShowWindow(Handle, SW_RESTORE);
            doRefresh = true;
          }

          if(doRefresh) {
            Refresh();
          }


          // The copied string is handed to the application as a URI, on the UI thread that runs
          // WndProc.
          XafApplicationExtensionCore.HandleApplicationUri(Application.ToElrivioXafApplication(), copyData);


        }
      }
      if(num == 0) {
        base.WndProc(ref msg);
      }
    }
    #endregion

    #region IDocumentTransferTemplate
    public bool IsUploading { get; set; }
    public bool IsDownloading { get; set; }

    bool IRibbonFormTemplate.IsActive => IsActive;
    bool IRibbonFormTemplate.IsHandleCreated => IsHandleCreated;

    public event EventHandler<EventArgs> OnTransferIconsClicked;
    DevExpress.Utils.DPI.ScaleHelper DevExpress.Utils.DPI.Internal.IScaleDpiProvider.ScaleDPI => ScaleDPI;
    #endregion IDocumentTransferTemplate
    public void CreateTransferButton() {

    }
    void MainRibbonForm_Shown(object sender, EventArgs e) {
      // Prevent duplicated event calls;
      ((MainRibbonForm)sender).Shown -= MainRibbonForm_Shown;
    }
    public void SetTransferButtonVisibility(BarItemVisibility visibility) {
    }
    public void RenewTransferIconState() {
    }
    public virtual void TransferIconsClicked(EventArgs e) {
    }
    void DocumentTransferStatusButton_ItemClick(object sender, ItemClickEventArgs e) {
    }

    #endregion
  }
}
