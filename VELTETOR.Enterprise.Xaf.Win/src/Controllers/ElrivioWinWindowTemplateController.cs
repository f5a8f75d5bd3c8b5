/*
 * Keeps the Windows Forms window template's tabbed document area, ribbon messages and status bar
 * in step with the views the user is working in. For the main window it follows template changes
 * to find the document manager. It then follows that manager's view changes to hook the tabbed
 * view's document added, activated, deactivated and removed events. Other windows follow the
 * frame's view changes instead. Both paths keep _activeView current, and the status bar builder
 * and the ribbon message updates read it. Tab header placement and new-tab position come from
 * _userUiSettings, which is seeded from the security user when a tabbed view first appears and
 * changed later through the public setters.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Layout;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Win.SystemModule;
using DevExpress.ExpressApp.Win.Templates;
using DevExpress.ExpressApp.Win.Utils;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking2010.Views;
using DevExpress.XtraBars.Docking2010.Views.Tabbed;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xaf.Win.ApplicationModelSettings;
using VELTETOR.Enterprise.Xaf.Win.Code.Docking;
using VELTETOR.Enterprise.Xaf.Win.Localization;
using VELTETOR.Enterprise.Xaf.Win.Templates;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using DevExpressDXApplication = DevExpress.ExpressApp.XafApplication;

namespace VELTETOR.Enterprise.Xaf.Win.Controllers {
    /// <summary>
    /// Window controller responsible for managing the application's window template and document management 
    /// within the XAF (eXpress Application Framework) environment. This controller handles the configuration 
    /// and control of the document tabbed view, status bar messages, and template-specific settings.
    /// 
    /// Key responsibilities include:
    /// - Managing the tabbed document view and its layout
    /// - Handling view changes and document lifecycle events
    /// - Configuring status bar messages and information display
    /// - Managing user-specific UI settings and preferences
    /// 
    /// This controller is typically used in conjunction with the ELRIVIO framework to provide a complete window 
    /// management solution for XAF applications.
    /// </summary>
    public partial class ElrivioWinWindowTemplateController : WindowTemplateController, IElrivioController {
        /// <summary>
        /// Document manager of the main window template. Its ViewChanged handler is moved over
        /// whenever a template exposing a manager is set.
        /// </summary>
        private DevExpress.XtraBars.Docking2010.DocumentManager _templateDocumentManager;
        /// <summary>
        /// Null until the document manager reports a view, and null again if it switches to a
        /// non-tabbed view. The setters and DocumentAdded check for that.
        /// </summary>
        private DevExpress.XtraBars.Docking2010.Views.Tabbed.TabbedView _templateDocumentManagerTabbedView;
        /// <summary>
        /// View whose ribbon messages and status entries are current. It is set by frame view
        /// changes or document activation, and cleared when its document is removed.
        /// </summary>
        private DevExpress.ExpressApp.View _activeView;
        /// <summary>
        /// Created lazily by a setter or by the first tabbed view. The DocumentAdded handler is
        /// only hooked after this has been ensured non-null, so that handler can read it without a
        /// check.
        /// </summary>
        private UserUiSettings _userUiSettings;
        /// <summary>
        /// Set while DocumentAdded rebuilds the document collection, so any DocumentAdded raised by
        /// those re-adds returns at once instead of reordering again.
        /// </summary>
        private Boolean _reconstructingTabs = false;

        /// <summary>
        /// Ribbon message arguments used by the message helpers below; adds nothing to the base
        /// class.
        /// </summary>
        private class UserInterfaceMessagingRibbonMessage : RibbonMessageArgs {
            public UserInterfaceMessagingRibbonMessage() {
            }
        }

        /// <summary>
        /// Holds the three tab layout choices as enum values; a freshly created instance carries
        /// each enum's default value.
        /// </summary>
        private class UserUiSettings {
            public ElrivioLayoutLocation TabHeaderLocation { get; set; }
            public ElrivioOrientation TabHeaderOrientation { get; set; }
            public ElrivioPosition NewTabPosition { get; set; }

            public UserUiSettings() {
            }
        }

        /// <summary>
        /// Constant false for every instance.
        /// </summary>
        public Boolean ShowActionsInPermissionLookup => false;

        public ElrivioWinWindowTemplateController() : base() {
        }

        /// <summary>
        /// Returns the tabbed view used by the document manager to display multiple documents in a tabbed interface.
        /// The TabbedView provides a layout for working with multiple documents simultaneously in a single window.
        /// 
        /// This view manages:
        /// - Document tabs and their headers
        /// - Navigation between open documents
        /// - Document tab positioning and orientation
        /// - Document activation and lifecycle events
        /// </summary>
        /// <returns>The <see cref="TabbedView"/> instance managing the document tabs in the application.</returns>
        public TabbedView GetTabbedView() {
            // Null until the document manager has reported a tabbed view.
            return _templateDocumentManagerTabbedView;
        }

        protected override void OnActivated() {
            base.OnActivated();
            // The main window hosts the document manager, so it watches for template changes;
            // other windows show one view each and track view changes directly.
            if (Window.IsMain) {
                Frame.TemplateChanged += Window_TemplateChanged;
            }
            else {
                Frame.ViewChanged += Frame_ViewChanged;
            }
            CustomizeWindowStatusMessages += WindowTemplateController_CustomizeWindowStatusMessages;
        }

        protected override void OnDeactivated() {
            base.OnDeactivated();
            if (Window.IsMain) {
                Frame.TemplateChanged -= Window_TemplateChanged;
            }
            else {
                Frame.ViewChanged -= Frame_ViewChanged;
            }
            // The last shown view gets the same remove-only ribbon update that is used whenever a
            // view is left.
            if (_activeView != null) {
#pragma warning disable CS0612 // Type or member is obsolete
                if (Frame is IMainRibbonFormTemplate) {
#pragma warning restore CS0612 // Type or member is obsolete

                    UpdateRibbonMessages((IRibbonFormTemplate)Frame, _activeView, true, false);
                }
            }
            // Handlers are unhooked so the deactivated controller gets no further document events,
            // but the fields keep their references.
            if (_templateDocumentManager != null) {
                _templateDocumentManager.ViewChanged -= TemplateDocumentManager_ViewChanged;
            }
            if (_templateDocumentManagerTabbedView != null) {
                _templateDocumentManagerTabbedView.DocumentRemoved -= TemplateDocumentManagerTabbedView_DocumentRemoved;
                _templateDocumentManagerTabbedView.DocumentActivated -= TemplateDocumentManagerTabbedView_DocumentActivated;
                _templateDocumentManagerTabbedView.DocumentAdded -= TemplateDocumentManagerTabbedView_DocumentAdded;
                _templateDocumentManagerTabbedView.DocumentDeactivated -= TemplateDocumentManagerTabbedView_DocumentDeactivated;
            }
            CustomizeWindowStatusMessages -= WindowTemplateController_CustomizeWindowStatusMessages;
        }

        /// <summary>
        /// Order matters: the old view gets the remove-only update, then _activeView switches and
        /// the status bar is rebuilt, and only then does the new view get its registering update.
        /// </summary>
        private void Frame_ViewChanged(object sender, DevExpress.ExpressApp.ViewChangedEventArgs e) {
            if (Frame != null) {
                if (_activeView != null) {
                    if (Frame.Template is IRibbonFormTemplate template) {
                        UpdateRibbonMessages(template, _activeView, true, false);
                    }
                }
                _activeView = Frame.View;
                UpdateWindowStatusMessage();
                if (Frame.Template is IRibbonFormTemplate formTemplate) {
                    UpdateRibbonMessages(formTemplate, _activeView, false, true);
                }
            }
        }

        private void Window_TemplateChanged(object sender, EventArgs e) {
            // Only document-hosting templates carry a document manager. The handler comes off the
            // previous manager first, so a template swap leaves a single subscription.
            if (Window.Template is DevExpress.XtraBars.Docking2010.IDocumentsHostWindow) {
                if (_templateDocumentManager != null) {
                    _templateDocumentManager.ViewChanged -= TemplateDocumentManager_ViewChanged;
                }
                _templateDocumentManager = ((DevExpress.XtraBars.Docking2010.IDocumentsHostWindow)Window.Template).DocumentManager;
                _templateDocumentManager.ViewChanged += TemplateDocumentManager_ViewChanged;
            }
            if (Window.Template is IRibbonFormTemplate) {
                ((IRibbonFormTemplate)Window.Template).SettingsReloaded += RibbonTemplate_SettingsReloaded;
            }
        }

        /// <summary>
        /// Runs after the ribbon reloads its saved settings, so the item panel style from the
        /// model's ribbon options replaces whatever the reload restored.
        /// </summary>
        private void RibbonTemplate_SettingsReloaded(object sender, EventArgs e) {
            if (sender is IRibbonFormTemplate template) {
                if (Application.Model.Options is IModelOptionsWin winOptions) {
                    if (winOptions.RibbonOptions is IElrivioIModelOptionsRibbonWin elrivioWinOptions) {
                        template.Ribbon.ItemPanelStyle = elrivioWinOptions.ItemPanelStyle;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the location of the tab headers in the document tabbed view and stores it in user settings.
        /// </summary>
        /// <param name="location">The location where tab headers should be displayed</param>
        public void SetTabHeaderLocation(ElrivioLayoutLocation location) {
            // Creating the settings here means that a setter called before any tabbed view exists
            // stops TemplateDocumentManager_ViewChanged from loading the user's stored values. The
            // other two settings then stay at their enum defaults.
            if (_userUiSettings == null) {
                _userUiSettings = new UserUiSettings();
            }
            _userUiSettings.TabHeaderLocation = location;
            // Applied at once only when a tabbed view is hooked; otherwise the stored value is
            // applied when the next tabbed view is hooked.
            if (_templateDocumentManagerTabbedView != null) {
                _templateDocumentManagerTabbedView.DocumentGroupProperties.HeaderLocation = XafWinEnumExtension.ToTabHeaderLocation(location);
            }
        }

        /// <summary>
        /// Sets the orientation of the tab headers in the document tabbed view and stores it in user settings.
        /// </summary>
        /// <param name="orientation">The orientation of tab headers (horizontal or vertical)</param>
        public void SetTabHeaderOrientation(ElrivioOrientation orientation) {
            if (_userUiSettings == null) {
                _userUiSettings = new UserUiSettings();
            }
            _userUiSettings.TabHeaderOrientation = orientation;
            if (_templateDocumentManagerTabbedView != null) {
                _templateDocumentManagerTabbedView.DocumentGroupProperties.HeaderOrientation = XafWinEnumExtension.ToTabOrientation(orientation);
            }
        }

        /// <summary>
        /// Sets the position where new tabs will be inserted in the tab collection.
        /// </summary>
        /// <param name="position">The position for new tabs (beginning or end)</param>
        public void SetNewTabPosition(ElrivioPosition position) {
            if (_userUiSettings == null) {
                _userUiSettings = new UserUiSettings();
            }
            // Not pushed to the view; DocumentAdded reads it for each new document.
            _userUiSettings.NewTabPosition = position;
        }

        /// <summary>
        /// Handlers move from the previous tabbed view to the new one, so a view switch leaves none
        /// on the old view.
        /// </summary>
        private void TemplateDocumentManager_ViewChanged(object sender, DevExpress.XtraBars.Docking2010.ViewEventArgs args) {
            if (_templateDocumentManagerTabbedView != null) {
                _templateDocumentManagerTabbedView.DocumentRemoved -= TemplateDocumentManagerTabbedView_DocumentRemoved;
                _templateDocumentManagerTabbedView.DocumentActivated -= TemplateDocumentManagerTabbedView_DocumentActivated;
                _templateDocumentManagerTabbedView.DocumentAdded -= TemplateDocumentManagerTabbedView_DocumentAdded;
                _templateDocumentManagerTabbedView.DocumentDeactivated -= TemplateDocumentManagerTabbedView_DocumentDeactivated;
            }
            // A non-tabbed view gives null here, and then no document handlers are hooked.
            _templateDocumentManagerTabbedView = args.View as DevExpress.XtraBars.Docking2010.Views.Tabbed.TabbedView;
            if (_templateDocumentManagerTabbedView != null) {
                // User values are loaded only once; later view switches reuse the same instance,
                // including any changes made through the setters.
                if (_userUiSettings == null) {
                    // A current user that is not a PermissionPolicyUser, or no user at all, leaves
                    // every setting at its enum default.
                    if (Application.ToElrivioXafApplication().GetCurrentUserFromSecurity() is PermissionPolicyUser permissionPolicyUser) {
                        _userUiSettings = new UserUiSettings() {
                            NewTabPosition = permissionPolicyUser.NewTabPosition,
                            TabHeaderOrientation = permissionPolicyUser.TabHeaderOrientation,
                            TabHeaderLocation = permissionPolicyUser.TabHeaderLocation
                        };
                    }
                    else {
                        _userUiSettings = new UserUiSettings();
                    }
                }

                _templateDocumentManagerTabbedView.DocumentGroupProperties.HeaderLocation = XafWinEnumExtension.ToTabHeaderLocation(_userUiSettings.TabHeaderLocation);
                _templateDocumentManagerTabbedView.DocumentGroupProperties.HeaderOrientation = XafWinEnumExtension.ToTabOrientation(_userUiSettings.TabHeaderOrientation);
                _templateDocumentManagerTabbedView.Padding = new Padding(0, 0, 15, 0);

                _templateDocumentManagerTabbedView.DocumentRemoved += TemplateDocumentManagerTabbedView_DocumentRemoved;
                _templateDocumentManagerTabbedView.DocumentActivated += TemplateDocumentManagerTabbedView_DocumentActivated;
                _templateDocumentManagerTabbedView.DocumentAdded += TemplateDocumentManagerTabbedView_DocumentAdded;
                _templateDocumentManagerTabbedView.DocumentDeactivated += TemplateDocumentManagerTabbedView_DocumentDeactivated;
            }
        }

        private void TemplateDocumentManagerTabbedView_DocumentDeactivated(object sender, DevExpress.XtraBars.Docking2010.Views.DocumentEventArgs e) {
            // The outgoing document's view gets the remove-only ribbon update before the docking
            // handlers are notified.
            UpdateRibbonMessages(e, true);
            DockingDocumentHandler.TriggerDocumentDeactivated(Application, e);
        }

        private void TemplateDocumentManagerTabbedView_DocumentAdded(object sender, DevExpress.XtraBars.Docking2010.Views.DocumentEventArgs e) {
            // Returns early for nested events raised while the tabs are being rebuilt, and for
            // events that arrive with no tabbed view hooked.
            if (_templateDocumentManagerTabbedView is null || _reconstructingTabs) {
                return;
            }
            // Reordering is allowed only while the window's ribbon template is active and not
            // loading. For non-ribbon templates this stays false, so new documents keep their
            // default place.
            Boolean calibratedForDocumentsPositioning = false;
            // Sanity check as otherwise we might end up in endless loops in applications without
            // ribbon forms
            if (Window?.Template is IRibbonFormTemplate formTemplate) {
                calibratedForDocumentsPositioning = true;
                if (formTemplate.IsLoading) {
                    calibratedForDocumentsPositioning = false;
                }
                if (!formTemplate.IsActive) {
                    calibratedForDocumentsPositioning = false;
                }
            }
            // End is what the tabbed view already does. Any other value moves the new document to
            // the front: with tabs A, B and a new C at the end, the collection becomes C, A, B and
            // C is activated.
            if (_userUiSettings.NewTabPosition == ElrivioPosition.End) {
                _reconstructingTabs = false;
                // nothing to do because default behavior anyways
            }
            else if (calibratedForDocumentsPositioning) {
                try {      
                    _reconstructingTabs = true;
                    // With one document there is nothing to reorder.
                    if (_templateDocumentManagerTabbedView.Documents.Count > 1) {
                        TabbedView itemView = _templateDocumentManagerTabbedView;
                        // The snapshot is taken before Clear, which empties the live collection
                        // the loop must walk.
                        BaseDocument[] orig = itemView.Documents.ToArray();
                        BaseDocument itemDoc = e.Document;
                        // The paired BeginUpdate calls hold back layout updates between Clear and
                        // the last Add. The inner finally ends both even if an Add throws.
                        itemView.BeginUpdate();
                        itemView.Documents.BeginUpdate();
                        try {
                            itemView.Documents.Clear();
                            itemView.Documents.Add(itemDoc);
                            foreach (BaseDocument doc in orig) {
                                // Reference comparison skips the new document, which was already
                                // placed first.
                                if (! ReferenceEquals(doc, itemDoc)) {
                                    itemView.Documents.Add(doc);
                                }
                            }
                            itemView.Controller.Activate(itemDoc);
                        }
                        finally {
                            itemView.Documents.EndUpdate();
                            itemView.EndUpdate();
                        }
                    }
                }
                finally {
                    // Reset even on an exception; otherwise every later DocumentAdded would return
                    // early.
                    _reconstructingTabs = false;
                }
            }
            // Runs for every added document that passed the early return, whether or not it was
            // moved.
            UpdateRibbonMessages(e);
            DockingDocumentHandler.TriggerDocumentAdded(Application, e);
        }

        private void TemplateDocumentManagerTabbedView_DocumentActivated(object sender, DevExpress.XtraBars.Docking2010.Views.DocumentEventArgs e) {
            // A control that is not a view holder gives null, leaving no active view until the
            // next activation.
            _activeView = (e.Document.Control as DevExpress.ExpressApp.Templates.IViewHolder)?.View;
            UpdateWindowStatusMessage();
            UpdateRibbonMessages(e, false, true);
            DockingDocumentHandler.TriggerDocumentActivated(Application, e);
        }

        private void TemplateDocumentManagerTabbedView_DocumentRemoved(object sender, DevExpress.XtraBars.Docking2010.Views.DocumentEventArgs e) {
            DevExpress.ExpressApp.View view = (e.Document.Control as DevExpress.ExpressApp.Templates.IViewHolder)?.View;
            // Matched by view Id rather than by reference, so removing any document whose view
            // shares the active view's Id clears it.
            if ((_activeView != null) && (view != null) && (view.Id == _activeView.Id)) {
                _activeView = null;
            }
            UpdateWindowStatusMessage();
            DockingDocumentHandler.TriggerDocumentRemoved(Application, e);
        }

        private void WindowTemplateController_CustomizeWindowStatusMessages(object sender, CustomizeWindowStatusMessagesEventArgs e) {
            // Window entries come first, then view entries, so the order is server, language, lock
            // state, data access mode, editor.
            InitStatusBarOfWindow(e.StatusMessages);
            InitStatusBarOfView(e.StatusMessages);
        }

        private void InitStatusBarOfWindow(ICollection<String> statusMessages) {
            DevExpressDXApplication application = Frame.Application;

            // The catalog is appended in brackets only when it is non-blank: server SRV with
            // catalog Sales gives "SRV [Sales]", and a blank catalog gives just "SRV".
            String databaseCatalog = string.IsNullOrWhiteSpace(application.GetDatabaseInitialCatalog()) ? "" : $" [{application.GetDatabaseInitialCatalog()}]";
            statusMessages.Add($"{LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_AdminInfoStatusBarWindowController_InitStatusBarOfWindow_StatusBarServer}: {application.GetDatabaseServerName()}{databaseCatalog}");
            string languageName;
            // A missing or blank aspect is treated as "default" and shown as that word.
            string aspect = application.CurrentAspectProvider?.CurrentAspect;
            if( string.IsNullOrWhiteSpace( aspect ) ) {
                aspect = "default";
                languageName = aspect;
            } else {
                // Aspects that parse as a language code show that language's translated name;
                // anything else is shown raw.
                if( ElrivioLanguageExtension.TryParseFromLanguageCode( aspect, out ElrivioLanguage language ) ) {
                    languageName = language.FindTranslation( null );
                } else {
                    languageName = aspect;
                }
            }
            String startStatusBarHighlightedText = null;
            String stopStatusBarHighlightedText = null;
            // The language entry is wrapped in white-on-red status bar markup when the user named
            // sysadmin runs under a non-default aspect.
            if( ( SecuritySystem.CurrentUserName == "sysadmin" ) && ( aspect != "default" ) ) {
                startStatusBarHighlightedText = "<color=white><backcolor=red>";
                stopStatusBarHighlightedText = "</backcolor></color>";
            }
            statusMessages.Add($"{startStatusBarHighlightedText}{LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_AdminInfoStatusBarWindowController_InitStatusBarOfWindow_StatusBarLocalization}: {languageName}{stopStatusBarHighlightedText}");
        }

        private void InitStatusBarOfView(ICollection<String> statusMessages) {
            // Prefers the frame's own view and falls back to the active document's view when the
            // frame has none.
            DevExpress.ExpressApp.View viewFromFrame = Frame.View != null ? Frame.View : _activeView;
            if(( viewFromFrame != null ) && (Application.MainWindow != null)) {
                // Diagnostic entries appear only for users with a system account or when a
                // debugger is attached.
                if( Application.ToElrivioXafApplication().HasCurrentUserSystemAccount() || Debugger.IsAttached ) {
                    String lockViewLayoutState = viewFromFrame.GetLockViewLayoutState();
                    if( !String.IsNullOrEmpty( lockViewLayoutState ) ) {
                        statusMessages.Add( lockViewLayoutState );
                    }

                    if (viewFromFrame is DevExpress.ExpressApp.ListView listView) {
                        // Sanity check, as this value is only existing and relevant with ListViews
                        if(listView.Model != null) {
                            statusMessages.Add($"{LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_AdminInfoStatusBarWindowController_InitStatusBarOfView_StatusBarDAM}: {listView.Model.DataAccessMode.ToString()}");
                        }
                        if( listView.Model.EditorType != null ) {
                            statusMessages.Add( $"{LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_AdminInfoStatusBarWindowController_InitStatusBarOfView_StatusBarEditor}: {listView.Model.EditorType.Name}" );
                        }
                    }
                }
                // SetStatus receives the messages gathered so far. The view Id item is then found
                // by its name and created once per status bar, and later calls only change its
                // caption.
                if (Frame.Template is IRibbonFormTemplate formTemplate) {
                    formTemplate.SetStatus(statusMessages);
                    BarItemLink barItemLink = formTemplate.StatusBar.ItemLinks.FirstOrDefault(x => x.Item != null && x.Item.Name == "ViewIdStaticText");
                    if (barItemLink == null) {
                        BarStaticItem barItem = new BarStaticItem();
                        barItem.Name = "ViewIdStaticText";
                        barItem.AllowHtmlText = DefaultBoolean.True;
                        barItem.Hint = LocalizationResource.CopyTheViewIDToYourClipboard;
                        // The local handler captures barItem and detaches both handlers when the
                        // item is disposed.
                        void BarItem_Disposed(object sender, EventArgs e) {
                            barItem.Disposed -= BarItem_Disposed;
                            barItem.HyperlinkClick -= ViewIdStaticText_HyperlinkClick;
                        }
                        barItem.Disposed += BarItem_Disposed;
                        barItem.HyperlinkClick += ViewIdStaticText_HyperlinkClick;
                        barItemLink = formTemplate.StatusBar.ItemLinks.Add(barItem);
                    }

                    // System-account users get a hyperlink whose target is the view Id; clicking
                    // it copies that Id. Other users see plain text.
                    if (Application.ToElrivioXafApplication().HasCurrentUserSystemAccount()) {
                        barItemLink.Caption = $"{AdminInfoExtension.LOCALIZATION_VIEW}: <a href=\"{viewFromFrame.Id}\">{viewFromFrame.Id}</a>";
                    }
                    else {
                        barItemLink.Caption = AdminInfoExtension.LOCALIZATION_VIEW + ": " + viewFromFrame.Id;
                    }
                    barItemLink.Refresh();
                }
            }
        }

        private void ViewIdStaticText_HyperlinkClick(object sender, HyperlinkClickEventArgs e) {
            // e.Link is the hyperlink target, which is the view Id set in the caption above.
            Clipboard.Clear();
            Clipboard.SetText(e.Link);

            string msg = LocalizationResource.TheViewIDHasBeenSuccessfullyCopiedToTheClipboard;
            // Shows the confirmation through the application's alert helper, passing the
            // identifier string given here.
            Application.ShowAlertInfo(msg, "", true, "DetailView_ID_Copy_Clipboard");
        }

        private void UpdateRibbonMessages(DevExpress.XtraBars.Docking2010.Views.DocumentEventArgs e, Boolean removeOnly = false, Boolean registerCommitted = false) {
            // Nothing happens unless the document's form holds a view and the frame template is a
            // ribbon template. The view is taken from the form here, whereas activation and
            // removal read it from the document's control.
            if (e.Document?.Form is DevExpress.ExpressApp.Templates.IViewHolder formHolder) {
                if (Frame?.Template is IRibbonFormTemplate template) {
                    UpdateRibbonMessages(template, formHolder.View, removeOnly, registerCommitted);
                }
            }
        }

        /// <summary>
        /// A named object contributes its name with a leading space to the formatted text; for
        /// other objects an empty string is inserted. The Showing handler hides the message's close
        /// item.
        /// </summary>
        private static void ShowDeletedObjectMessage(IRibbonFormTemplate template, ElrivioBaseObject obj) {
            UserInterfaceMessagingRibbonMessage messageArgs = new UserInterfaceMessagingRibbonMessage();

            String title = "";
            if (obj is INamedObject namedObj) {
                title = " " + namedObj.Name;
            }
            messageArgs.Text = string.Format(UserVisibleExceptions.TheRecord0YouAreCurrentlyWorkingWithHasBeenDeleted, title);
            messageArgs.Caption = LocalizationResource.DeletedRecord;
            messageArgs.Color = Color.LightYellow;
            messageArgs.Icon = MessageBoxIcon.Warning;
            messageArgs.Showing += (sender, e) => {
                template.Ribbon.Messages[messageArgs].ShowCloseItem = false;
            };
            template.Ribbon.ShowMessage(messageArgs);
        }

        /// <summary>
        /// A non-blank image name takes precedence over the icon. The icon is mapped through its
        /// ToString text, so a value named Warning becomes MessageBoxIcon.Warning, and text that
        /// does not parse leaves the message's default icon.
        /// </summary>
        private static void ShowRibbonMessage(IRibbonFormTemplate template, UserInterfaceMessage interfaceMesage) {
            UserInterfaceMessagingRibbonMessage messageArgs = new UserInterfaceMessagingRibbonMessage();
            messageArgs.Text = interfaceMesage.Text;
            messageArgs.Caption = interfaceMesage.Caption;
            messageArgs.Color = Color.LightYellow;
            if (!String.IsNullOrWhiteSpace(interfaceMesage.ImageName)) {
                messageArgs.ImageOptions.AssignSmallImage(interfaceMesage.ImageName);
            }
            else if (Enum.TryParse<MessageBoxIcon>(interfaceMesage.Icon.ToString(), out var icon)) {
                messageArgs.Icon = icon;
            }
            template.Ribbon.ShowMessage(messageArgs);
        }
    }
}
