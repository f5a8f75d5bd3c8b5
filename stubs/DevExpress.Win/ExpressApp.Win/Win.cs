// Stands in for DevExpress.ExpressApp.Win (XAF's WinForms application: the application, its windows and the
// strategies that show views as forms or MDI documents), written from this project's callers. The main window is a
// plain WinForms form; there is no rendering engine.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.ExpressApp.Templates;
using DevExpress.ExpressApp.Win.Templates;

namespace DevExpress.ExpressApp.Win
{
    /// <summary>The splash form shown while the application starts.</summary>
    public interface ISplash
    {
        void Start();
        void Stop();
        bool IsStarted { get; }
    }

    /// <summary>The WinForms XAF application: shows its windows through a show-view strategy and reports unhandled
    /// exceptions through CustomHandleException.</summary>
    public abstract class WinApplication : XafApplication, ISupportSplashScreen
    {
        protected WinApplication() { ShowViewStrategy = new MdiShowViewStrategy(this); }

        protected override DevExpress.ExpressApp.Layout.LayoutManager CreateLayoutManager(bool simple) => simple ? new DevExpress.ExpressApp.Win.Layout.WinSimpleLayoutManager() : new DevExpress.ExpressApp.Win.Layout.WinLayoutManager();

        public ISplash SplashScreen { get; set; }
        public new WinShowViewStrategyBase ShowViewStrategy { get => base.ShowViewStrategy as WinShowViewStrategyBase; set => base.ShowViewStrategy = value; }
        public bool LinkNewObjectToParentImmediately { get; set; }

        /// <summary>Creates the templates (forms and controls) the windows and frames are shown in.</summary>
        public IFrameTemplateFactory FrameTemplateFactory { get; set; } = new DevExpress.ExpressApp.Win.Templates.DefaultLightStyleFrameTemplateFactory();

        protected override IFrameTemplate CreateFrameTemplate(TemplateContext context) => FrameTemplateFactory?.CreateTemplate(context);

        /// <summary>The splash shown while the application starts: a plain form with the application's name.</summary>
        public virtual ISplash CreateSplashScreenCore() => new DevExpress.ExpressApp.Win.Utils.DXSplashScreen(typeof(DevExpress.ExpressApp.Win.Utils.SplashForm));

        public void StartSplash() { if (SplashScreen != null && !SplashScreen.IsStarted) SplashScreen.Start(); }

        public void StopSplash() { if (SplashScreen != null && SplashScreen.IsStarted) SplashScreen.Stop(); }

        void ISupportSplashScreen.RemoveSplash() => StopSplash();

        /// <summary>The stand-in draws with GDI+ only: there is no DirectX renderer to switch on.</summary>
        public void EnableDirectXAcceleration() { }

        /// <summary>Starts recording the JIT profile under the given name in the application's local data folder, so later starts compile in the background.</summary>
        public void EnableMulticoreJit(string profileName)
        {
            var root = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), ApplicationName ?? "XafApplication");
            System.IO.Directory.CreateDirectory(root);
            System.Runtime.ProfileOptimization.SetProfileRoot(root);
            System.Runtime.ProfileOptimization.StartProfile(profileName);
        }

        bool startAgain;

        /// <summary>Raises LoggingOff; a handler that cancels (where cancelling is allowed) keeps the user logged on.
        /// Else the main window closes (its closing can be cancelled too), the user is logged off, and when its message
        /// loop has ended Start runs again: the logon (without the window where no parameters are asked), a new main window.</summary>
        public override void LogOff()
        {
            var args = new LoggingOffEventArgs(Security?.Authentication?.LogonParameters, true);
            LoggingOff?.Invoke(this, args);
            if (args.Cancel) return;
            if (MainWindow is WinWindow main && main.Form != null)
            {
                foreach (var window in ShowViewStrategy.Windows.OfType<WinWindow>().Where(w => w != main).ToList()) window.Close();
                if (!main.Close()) return;
                MainWindow = null;
                startAgain = true;
            }
            base.LogOff();
        }

        /// <summary>Raises ViewShowing before a view is shown in a window.</summary>
        protected internal void OnViewShowing(Frame targetFrame, View view, Frame sourceFrame) => ViewShowing?.Invoke(this, new ViewShowingEventArgs(targetFrame, view, sourceFrame));

        public event EventHandler<LoggingOffEventArgs> LoggingOff;
        public event EventHandler<ViewShowingEventArgs> ViewShowing;

        /// <summary>Logs the user on where the security needs it (Cancel in the logon window ends Start), creates the
        /// main window (the modules' controllers, the navigation items of the model, the application window template of
        /// the FrameTemplateFactory as its form) unless there is one, and runs the message loop on its form.</summary>
        public virtual void Start()
        {
            if (Security?.Authentication != null && !Security.IsAuthenticated && (!Logon() || !ChangePasswordOnLogon()))
            {
                StopSplash();
                return;
            }

            if (MainWindow == null)
            {
                var main = new WinWindow(this, TemplateContext.ApplicationWindow, CreateFrameControllers(null, true), true);
                MainWindow = main;
                FillNavigationItems(main.GetController<DevExpress.ExpressApp.SystemModule.ShowNavigationItemController>()?.ShowNavigationItemAction);
                var template = FrameTemplateFactory?.CreateTemplate(TemplateContext.ApplicationWindow);
                main.Template = template;
                main.Form = template as Form;
                // The MDI strategy's main form hosts the views as tabbed documents.
                if (ShowViewStrategy is MdiShowViewStrategy && template is IXafDocumentsHostWindow host) host.UIType = UIType.TabbedMDI;
                (template as IWindowTemplate)?.SetCaption(ApplicationName);
                // The window's controllers are activated for the template; the navigation containers show the navigation.
                main.SetView(null);
                var actions = main.Controllers.SelectMany(c => c.Actions).OfType<DevExpress.ExpressApp.Actions.SingleChoiceAction>().ToList();
                foreach (var container in (template as IActionControlsSite)?.ActionContainers.OfType<DevExpress.ExpressApp.Win.Templates.Navigation.SidePanelActionControlContainer>() ?? Enumerable.Empty<DevExpress.ExpressApp.Win.Templates.Navigation.SidePanelActionControlContainer>())
                    foreach (var action in actions.Where(a => a.Category == container.ActionCategory)) container.SetupAction(action, main);
            }

            StopSplash();
            if (MainWindow is WinWindow window && window.Form != null) Application.Run(window.Form);
            if (startAgain) { startAgain = false; Start(); }
        }

        /// <summary>Logs the user on through the security: at once where the authentication asks for no logon
        /// parameters, else in the logon window (a detail view of the logon parameters with Log On and Cancel; a failed
        /// logon shows its message there and the user may try again). Raises LoggedOn; false when the user cancelled.</summary>
        protected virtual bool Logon()
        {
            var parameters = Security.Authentication.LogonParameters;
            if (!Security.Authentication.AskLogonParametersViaUI)
            {
                LogonCore(parameters);
                return true;
            }

            StopSplash();
            var controllers = new CreateCustomLogonWindowControllersEventArgs();
            CreateCustomLogonWindowControllers?.Invoke(this, controllers);
            // The window goes with its form (closing the form disposes the window, its controllers and view).
            using (var objectSpace = CreateObjectSpace(parameters?.GetType()))
            {
                var window = new WinWindow(this, TemplateContext.LogonWindow, controllers.Controllers, false);
                var view = CreateDetailView(objectSpace, parameters == null ? null : FindDetailViewId(parameters.GetType()), true, parameters);
                window.SetView(view);
                var form = FrameTemplateFactory?.CreateTemplate(TemplateContext.LogonWindow) as LogonPopupForm ?? new LogonPopupForm();
                form.SetCaption(ApplicationName);
                window.Template = form;
                view.CreateControls();
                form.SetView(view);
                form.LogonButton.Click += (sender, e) =>
                {
                    try
                    {
                        form.ErrorMessage = null;
                        LogonCore(parameters);
                        form.DialogResult = DialogResult.OK;
                    }
                    catch (Exception exception)
                    {
                        form.ErrorMessage = exception.Message;
                    }
                };
                window.Form = form;
                using (form) return form.ShowDialog() == DialogResult.OK;
            }
        }

        /// <summary>A user who must change the password (ChangePasswordOnFirstLogon) gives a new one in the popup of the
        /// security module's action (its handlers build the view and save the password); false when the popup asked the
        /// application to exit.</summary>
        bool ChangePasswordOnLogon()
        {
            var action = (Modules.FindModule(typeof(DevExpress.ExpressApp.Security.SecurityModule)) as DevExpress.ExpressApp.Security.SecurityModule)?.ChangePasswordOnLogonAction;
            if (action == null || (Security.User as DevExpress.Persistent.Base.Security.IAuthenticationStandardUser)?.ChangePasswordOnFirstLogon != true) return true;
            var exiting = false;
            void OnExiting(object sender, EventArgs e) => exiting = true;
            Exiting += OnExiting;
            var args = action.GetPopupWindowParams();
            if (args.View != null)
            {
                var parameters = new ShowViewParameters(args.View) { Context = TemplateContext.PopupWindow, TargetWindow = TargetWindow.NewModalWindow };
                parameters.Controllers.Add(args.DialogController);
                ShowViewStrategy.ShowView(parameters, new ShowViewSource(null, action));
            }

            Exiting -= OnExiting;
            return !exiting;
        }

        /// <summary>Authenticates the logon parameters against the users of a new object space (kept as the security's
        /// logon object space) and raises LoggedOn; throws when the logon fails.</summary>
        void LogonCore(object logonParameters)
        {
            var objectSpace = CreateObjectSpace();
            try
            {
                Security.Logon(objectSpace);
            }
            catch
            {
                objectSpace.Dispose();
                throw;
            }

            OnLoggedOn(logonParameters);
        }

        /// <summary>Puts the model's navigation items (with their child items) into the navigation action, unless it has items.</summary>
        void FillNavigationItems(DevExpress.ExpressApp.Actions.SingleChoiceAction action)
        {
            if (action == null || action.Items.Count > 0) return;
            void Add(DevExpress.ExpressApp.Actions.ChoiceActionItemCollection items, IEnumerable<DevExpress.ExpressApp.SystemModule.IModelNavigationItem> nodes)
            {
                foreach (var node in nodes.Where(n => n.Visible))
                {
                    var item = new DevExpress.ExpressApp.Actions.ChoiceActionItem(node.Id, node.Caption ?? node.Id, node.View == null ? null : new DevExpress.ExpressApp.ViewShortcut((node.View as DevExpress.ExpressApp.Model.IModelObjectView)?.ModelClass?.TypeInfo?.Type, node.ObjectKey, node.View.Id)) { ImageName = node.ImageName };
                    items.Add(item);
                    if (node.Items != null) Add(item.Items, node.Items);
                }
            }

            var root = (Model as DevExpress.ExpressApp.SystemModule.IModelApplicationNavigationItems)?.NavigationItems?.Items;
            if (root != null) Add(action.Items, root);
        }

        /// <summary>Passes an exception to CustomHandleException; an unhandled one is shown in a message box.</summary>
        public virtual void HandleException(Exception e)
        {
            var args = new CustomHandleExceptionEventArgs(e);
            CustomHandleException?.Invoke(this, args);
            if (!args.Handled) MessageBox.Show(e.Message, ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        System.Windows.Forms.Form waitForm;

        /// <summary>Shows a small wait form with a message until HideWaitForm.</summary>
        public void ShowWaitForm(string caption = null)
        {
            HideWaitForm();
            waitForm = new System.Windows.Forms.Form { Text = caption ?? ApplicationName, FormBorderStyle = FormBorderStyle.FixedToolWindow, StartPosition = FormStartPosition.CenterScreen, Size = new System.Drawing.Size(300, 80), ShowInTaskbar = false };
            waitForm.Show();
        }

        public void HideWaitForm() { waitForm?.Close(); waitForm = null; }

        public event EventHandler<CustomHandleExceptionEventArgs> CustomHandleException;
        public event EventHandler<CreateCustomLogonWindowControllersEventArgs> CreateCustomLogonWindowControllers;
    }

    public class CreateCustomLogonWindowControllersEventArgs : EventArgs
    {
        public List<Controller> Controllers { get; } = new List<Controller>();
    }

    public class CustomHandleExceptionEventArgs : HandledEventArgs
    {
        public CustomHandleExceptionEventArgs(Exception exception) { Exception = exception; }
        public Exception Exception { get; }
    }

    /// <summary>A window shown as a WinForms form.</summary>
    public class WinWindow : Window
    {
        Form form;
        public WinWindow(XafApplication application, TemplateContext context, IEnumerable<Controller> controllers, bool isMain)
            : base(application, context, controllers, isMain) { }

        public bool IsClosing { get; private set; }

        public Form Form
        {
            get => form;
            set
            {
                if (form != null) { form.FormClosing -= OnFormClosing; form.FormClosed -= OnFormClosed; }
                form = value;
                if (form != null) { form.FormClosing += OnFormClosing; form.FormClosed += OnFormClosed; }
                if (value is IFrameTemplate template) Template = template;
            }
        }

        void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            // The handlers get the form's closing arguments (they read its CloseReason).
            Closing?.Invoke(this, e);
            IsClosing = !e.Cancel;
        }

        /// <summary>The form is gone: the window raises Closed and disposes its controllers and view.</summary>
        void OnFormClosed(object sender, FormClosedEventArgs e) => base.Close();

        /// <summary>Closes the form (its closing can be cancelled); a window without a form closes at once.</summary>
        public new bool Close()
        {
            if (form == null) return base.Close();
            form.Close();
            return form.IsDisposed || !form.Visible;
        }

        public event CancelEventHandler Closing;
    }

    /// <summary>Decides how views are shown as windows: each shown view gets a window whose template (from the
    /// application's FrameTemplateFactory) is a form holding the view's controls.</summary>
    public abstract class WinShowViewStrategyBase : ShowViewStrategyBase
    {
        protected WinShowViewStrategyBase(XafApplication application) : base(application) { }

        public override void ShowView(ShowViewParameters parameters, ShowViewSource showViewSource)
        {
            var view = parameters?.CreatedView;
            if (view == null) return;
            var context = parameters.Context == default(TemplateContext) ? TemplateContext.View : parameters.Context;
            var controllers = Application.CreateFrameControllers(parameters.Controllers, parameters.CreateAllControllers);
            var window = new WinWindow(Application, context, controllers, false);
            (Application as WinApplication)?.OnViewShowing(window, view, showViewSource?.SourceFrame);
            AddWindow(window);
            foreach (var dialog in window.Controllers.OfType<DevExpress.ExpressApp.SystemModule.DialogController>())
            {
                // A dialog closes its window once its accept or cancel action has run (and asked to close).
                var closing = false;
                dialog.ViewClosed += (sender, e) => closing = true;
                void Close(object sender, DevExpress.ExpressApp.Actions.ActionBaseEventArgs e) { if (closing && base.Windows.Contains(window)) window.Close(); }
                dialog.AcceptAction.ExecuteCompleted += Close;
                dialog.CancelAction.ExecuteCompleted += Close;
            }

            // The view first, so that the window's controllers are active when its template arrives.
            window.SetView(view, showViewSource?.SourceFrame);
            var template = (Application as WinApplication)?.FrameTemplateFactory?.CreateTemplate(context);
            // The view's controls exist when the template arrives (its controllers' ViewControlsCreated works on them).
            view.CreateControls();
            window.Template = template;
            template?.SetView(view);
            if (!(template is Form form)) return;
            window.Form = form;
            (template as IWindowTemplate)?.SetCaption(view.Caption);
            var mainForm = (Application.MainWindow as WinWindow)?.Form;
            if (parameters.TargetWindow == TargetWindow.NewModalWindow || (parameters.TargetWindow == TargetWindow.Current && showViewSource?.SourceFrame == null && controllers.OfType<DevExpress.ExpressApp.SystemModule.DialogController>().Any())) form.ShowDialog(mainForm);
            else
            {
                // The MDI strategy shows the view as a document (MDI child) of the main form when it hosts documents.
                if (this is MdiShowViewStrategy && mainForm != null && mainForm.IsMdiContainer && form != mainForm) form.MdiParent = mainForm;
                form.Show();
            }
        }

        /// <summary>The shown windows that are not closed.</summary>
        public new IList<WinWindow> Windows => base.Windows.OfType<WinWindow>().ToList();

        /// <summary>The windows that explore data: the main window and the shown windows holding a list view.</summary>
        public IList<WinWindow> Explorers => Windows.Where(w => w.View is ListView).Prepend(Application.MainWindow as WinWindow).Where(w => w != null).Distinct().ToList();

        /// <summary>Keeps the window among the shown ones until it is closed.</summary>
        protected internal void AddWindow(WinWindow window) { base.Windows.Add(window); window.Closed += (s, e) => base.Windows.Remove(window); }
    }

    public class ShowInMultipleWindowsStrategy : WinShowViewStrategyBase
    {
        public ShowInMultipleWindowsStrategy(XafApplication application) : base(application) { }
    }

    /// <summary>Shows views as documents (MDI children) of the main form, modal ones in forms of their own; the active one is the inspector.</summary>
    public class MdiShowViewStrategy : WinShowViewStrategyBase
    {
        public MdiShowViewStrategy(XafApplication application) : base(application) { }

        /// <summary>The window of the active MDI child form.</summary>
        public WinWindow GetActiveInspector()
        {
            var active = (Application.MainWindow as WinWindow)?.Form?.ActiveMdiChild ?? Form.ActiveForm;
            return Windows.OfType<WinWindow>().FirstOrDefault(w => w.Form == active);
        }

        /// <summary>A view shown in a window (not modal) is a document of the main form's document manager.</summary>
        public override void ShowView(ShowViewParameters parameters, ShowViewSource showViewSource)
        {
            base.ShowView(parameters, showViewSource);
            if (parameters?.TargetWindow != TargetWindow.NewModalWindow && Windows.LastOrDefault() is { Form: { } form } window && window.View == parameters?.CreatedView
                && ((Application.MainWindow as WinWindow)?.Form as DevExpress.XtraBars.Docking2010.IDocumentsHostWindow)?.DocumentManager?.View is DevExpress.XtraBars.Docking2010.Views.Tabbed.TabbedView tabs)
                tabs.AddDocument(form);
        }
    }

    public static class ShortcutHelper
    {
        /// <summary>Parses a shortcut such as "Control+Shift+S" into a bar shortcut; null when it is empty or unknown.</summary>
        public static DevExpress.XtraBars.BarShortcut ParseBarShortcut(string shortcut)
        {
            if (string.IsNullOrWhiteSpace(shortcut)) return null;
            Keys keys = Keys.None;
            foreach (var part in shortcut.Split('+'))
            {
                var name = part.Trim();
                if (name.Equals("Ctrl", StringComparison.OrdinalIgnoreCase)) name = "Control";
                if (!Enum.TryParse(name, true, out Keys key)) return null;
                keys |= key;
            }
            return new DevExpress.XtraBars.BarShortcut(keys);
        }
    }
}

namespace DevExpress.ExpressApp.Win.Utils
{
    /// <summary>A splash that shows a form of the given type (with the application's name) until it is stopped.</summary>
    public class DXSplashScreen : ISplash
    {
        System.Windows.Forms.Form form;
        public DXSplashScreen(Type splashFormType) { SplashFormType = splashFormType; }
        public Type SplashFormType { get; }
        public bool IsStarted => form != null;

        public void Start()
        {
            if (form != null) return;
            form = (System.Windows.Forms.Form)Activator.CreateInstance(SplashFormType);
            form.Show();
            form.Update();
        }

        public void Stop() { form?.Close(); form = null; }
    }

    /// <summary>The plain splash form: the product name in the middle of a borderless window.</summary>
    public class SplashForm : System.Windows.Forms.Form
    {
        public SplashForm()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            Size = new System.Drawing.Size(400, 200);
            Controls.Add(new Label { Text = System.Windows.Forms.Application.ProductName, Dock = DockStyle.Fill, TextAlign = System.Drawing.ContentAlignment.MiddleCenter });
        }
    }

    public static class ImageOptionsHelper
    {
        /// <summary>Puts the named image of the application's image loader into the options (an SVG image or a bitmap).</summary>
        public static void AssignImage(DevExpress.Utils.ImageOptions options, string imageName)
        {
            var info = DevExpress.ExpressApp.Utils.ImageLoader.Instance.GetImageInfo(imageName);
            if (info.IsSvgImage) options.SvgImage = info.CreateSvgImage();
            else if (!info.IsEmpty) options.Image = new System.Drawing.Bitmap(new System.IO.MemoryStream(info.ImageBytes));
        }
    }
}
