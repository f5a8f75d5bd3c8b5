// Stands in for DevExpress.ExpressApp.Win (XAF's WinForms application: the application, its windows and the
// strategies that show views as forms or MDI documents), written from this project's callers. The main window is a
// plain WinForms form; there is no rendering engine.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using DevExpress.ExpressApp.Templates;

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
    public abstract class WinApplication : XafApplication
    {
        protected WinApplication() { ShowViewStrategy = new ShowInMultipleWindowsStrategy(this); }

        protected override DevExpress.ExpressApp.Layout.LayoutManager CreateLayoutManager(bool simple) => new DevExpress.ExpressApp.Win.Layout.WinLayoutManager();

        public ISplash SplashScreen { get; set; }
        public WinShowViewStrategyBase ShowViewStrategy { get; set; }
        public bool LinkNewObjectToParentImmediately { get; set; }

        /// <summary>Runs the application's message loop on its main window's form.</summary>
        public virtual void Start()
        {
            SplashScreen?.Stop();
            if (MainWindow is WinWindow window && window.Form != null) Application.Run(window.Form);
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
            : base(application, controllers) { Context = context; IsMain = isMain; }

        public TemplateContext Context { get; }
        public bool IsMain { get; }
        public bool IsClosing { get; private set; }

        public Form Form
        {
            get => form;
            set
            {
                if (form != null) { form.FormClosing -= OnFormClosing; form.FormClosed -= OnFormClosed; }
                form = value;
                if (form != null) { form.FormClosing += OnFormClosing; form.FormClosed += OnFormClosed; }
                TemplateChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            var args = new CancelEventArgs();
            Closing?.Invoke(this, args);
            e.Cancel = args.Cancel;
            IsClosing = !args.Cancel;
        }

        void OnFormClosed(object sender, FormClosedEventArgs e) => Closed?.Invoke(this, EventArgs.Empty);

        public void Close() => form?.Close();

        public event CancelEventHandler Closing;
        public event EventHandler Closed;
        public event EventHandler TemplateChanged;
    }

    /// <summary>Decides how views are shown as windows; keeps the windows it opened.</summary>
    public abstract class WinShowViewStrategyBase
    {
        readonly List<WinWindow> windows = new List<WinWindow>();
        protected WinShowViewStrategyBase(XafApplication application) { Application = application; }
        public XafApplication Application { get; }
        public IList<WinWindow> Windows => windows;
        protected internal void AddWindow(WinWindow window) { windows.Add(window); window.Closed += (s, e) => windows.Remove(window); }
    }

    public class ShowInMultipleWindowsStrategy : WinShowViewStrategyBase
    {
        public ShowInMultipleWindowsStrategy(XafApplication application) : base(application) { }
    }

    /// <summary>Shows views as MDI documents of the main form.</summary>
    public class MdiShowViewStrategy : WinShowViewStrategyBase
    {
        public MdiShowViewStrategy(XafApplication application) : base(application) { }

        /// <summary>The window of the active MDI child form.</summary>
        public WinWindow GetActiveInspector()
        {
            var active = (Application.MainWindow as WinWindow)?.Form?.ActiveMdiChild;
            return Windows.FirstOrDefault(w => w.Form == active);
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
