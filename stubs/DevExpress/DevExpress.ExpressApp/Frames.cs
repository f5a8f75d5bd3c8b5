// Stands in for DevExpress.ExpressApp's frames and controllers (Frame, Window, NestedFrame, Controller, ViewController,
// WindowController, ShowViewParameters, TemplateContext), written from this project's callers. A frame holds a view and
// its controllers; setting a view deactivates the controllers, then activates those whose targets fit the new view.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Templates;

namespace DevExpress.ExpressApp
{
    /// <summary>The kinds of views a controller or an action targets (flags: Any is all).</summary>
    [Flags]
    public enum ViewType
    {
        Any = 0,
        ListView = 1,
        DetailView = 2,
        DashboardView = 4
    }

    /// <summary>Whether a controller targets root views, nested views or both.</summary>
    public enum Nesting
    {
        Any,
        Root,
        Nested
    }

    public enum NewWindowTarget
    {
        Default,
        Separate,
        MdiChild
    }

    /// <summary>What a frame is used for (an application window, a popup, a lookup...).</summary>
    public readonly struct TemplateContext : IEquatable<TemplateContext>
    {
        private readonly string name;

        public TemplateContext(string name)
        {
            this.name = name;
        }

        public static readonly TemplateContext Undefined = new TemplateContext(null);
        public static readonly TemplateContext ApplicationWindow = new TemplateContext("ApplicationWindow");
        public static readonly TemplateContext View = new TemplateContext("View");
        public static readonly TemplateContext PopupWindow = new TemplateContext("PopupWindow");
        public static readonly TemplateContext LookupWindow = new TemplateContext("LookupWindow");
        public static readonly TemplateContext LookupControl = new TemplateContext("LookupControl");
        public static readonly TemplateContext NestedFrame = new TemplateContext("NestedFrame");
        public static readonly TemplateContext LogonWindow = new TemplateContext("LogonWindow");

        public string Name => name;

        public static bool operator ==(TemplateContext a, TemplateContext b) => a.name == b.name;

        public static bool operator !=(TemplateContext a, TemplateContext b) => a.name != b.name;

        public static implicit operator string(TemplateContext context) => context.name;

        public static implicit operator TemplateContext(string name) => new TemplateContext(name);

        public bool Equals(TemplateContext other) => other.name == name;

        public override bool Equals(object obj) => obj is TemplateContext c && c.name == name;

        public override int GetHashCode() => name?.GetHashCode() ?? 0;

        public override string ToString() => name;
    }

    /// <summary>How a view is shown by ShowViewStrategy: the view, where, and the controllers it gets.</summary>
    public class ShowViewParameters
    {
        public ShowViewParameters()
        {
        }

        public ShowViewParameters(View view)
        {
            CreatedView = view;
        }

        public View CreatedView { get; set; }

        public TargetWindow TargetWindow { get; set; }

        public NewWindowTarget NewWindowTarget { get; set; }

        public TemplateContext Context { get; set; }

        public List<Controller> Controllers { get; } = new List<Controller>();

        public bool CreateAllControllers { get; set; } = true;
    }

    public class ViewChangedEventArgs : EventArgs
    {
        public ViewChangedEventArgs(View view, Frame sourceFrame = null)
        {
            View = view;
            SourceFrame = sourceFrame;
        }

        public View View { get; }

        public Frame SourceFrame { get; }
    }

    public class ViewChangingEventArgs : EventArgs
    {
        public ViewChangingEventArgs(View view)
        {
            View = view;
        }

        public View View { get; }
    }

    /// <summary>Where a view is shown: the view and the controllers that work on it.</summary>
    public class Frame : IDisposable
    {
        private readonly List<Controller> controllers = new List<Controller>();

        public Frame(XafApplication application, IEnumerable<Controller> controllers = null)
            : this(application, TemplateContext.View, controllers)
        {
        }

        public Frame(XafApplication application, TemplateContext context, IEnumerable<Controller> controllers = null)
        {
            Application = application;
            Context = context;
            foreach (var controller in controllers ?? Enumerable.Empty<Controller>())
            {
                RegisterController(controller);
            }
        }

        public XafApplication Application { get; }

        public TemplateContext Context { get; set; }

        public View View { get; private set; }

        private IFrameTemplate template;

        /// <summary>What shows the frame; setting another raises TemplateChanged.</summary>
        public IFrameTemplate Template
        {
            get => template;
            set
            {
                if (ReferenceEquals(template, value))
                    return;
                template = value;
                TemplateChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler TemplateChanged;

        /// <summary>Any data the caller keeps with the frame.</summary>
        public object Tag { get; set; }

        public bool IsViewControllersActivation { get; private set; }

        public FrameControllers Controllers => new FrameControllers(controllers);

        public event EventHandler<ViewChangingEventArgs> ViewChanging;

        public event EventHandler<ViewChangedEventArgs> ViewChanged;

        public event EventHandler Disposing;

        public void RegisterController(Controller controller)
        {
            if (controllers.Contains(controller))
            {
                return;
            }

            controllers.Add(controller);
            controller.SetFrame(this);
        }

        public void RegisterController(IEnumerable<Controller> list)
        {
            foreach (var controller in list)
            {
                RegisterController(controller);
            }
        }

        /// <summary>The first controller of the type; null when the frame has none.</summary>
        public T GetController<T>() where T : Controller => controllers.OfType<T>().FirstOrDefault();

        public Controller GetController(Type type) => controllers.FirstOrDefault(type.IsInstanceOfType);

        /// <summary>Shows the view in the frame: the controllers are deactivated, the old view disposed, the fitting controllers activated.</summary>
        /// <summary>Shows the view; with <paramref name="requireConfirmation"/> only when the view shown now agrees to close.</summary>
        public bool SetView(View view, Frame sourceFrame = null, bool requireConfirmation = false) =>
            (!requireConfirmation || View == null || View.CanClose()) && SetView(view, true, sourceFrame);

        public bool SetView(View view, bool updateControllers, Frame sourceFrame)
        {
            var oldView = View;
            ViewChanging?.Invoke(this, new ViewChangingEventArgs(view));
            foreach (var controller in controllers)
            {
                controller.OnViewChangingCore(view);
            }

            View = view;
            // a view only taken out of the frame (SetView(null)) is kept: the caller may set it again once its model changed
            if (oldView != null && view != null && !ReferenceEquals(oldView, view))
            {
                oldView.Dispose();
            }

            if (view != null)
            {
                view.Frame = this;
                // a list view's editor exists before its controllers are activated (they look at it)
                if (view is ListView listView) { listView.Editor ??= listView.CreateEditor(); listView.UpdateEditView(Application); }
            }

            foreach (var controller in controllers)
            {
                controller.OnViewChangedCore(view);
            }

            // a frame shown already shows its new view (its controls created) once its controllers are active
            if (view != null && Template != null)
            {
                view.CreateControls();
                Template.SetView(view);
            }

            // the view's controls are created once all its controllers are active (they read what the others set up)
            controllers.OfType<ViewController>().ToList().ForEach(c => c.RaiseViewControlsCreated(view));
            if (view != null)
            {
                ViewControllersActivated?.Invoke(this, EventArgs.Empty);
            }

            ViewChanged?.Invoke(this, new ViewChangedEventArgs(view, sourceFrame));
            return true;
        }

        /// <summary>Raised when the controllers have been activated for a new view of the frame.</summary>
        public event EventHandler ViewControllersActivated;

        /// <summary>Sets the frame's view again, so that its controllers are activated anew.</summary>
        public void RecreateFrameView()
        {
            var view = View;
            foreach (var controller in controllers)
            {
                controller.OnViewChangingCore(null);
            }

            // a list switched into or out of list and detail mode shows (or drops) the detail view beside it
            if ((view as ListView)?.UpdateEditView(Application) == true && view.IsControlCreated)
            {
                view.RecreateControls();
                Template?.SetView(view);
            }

            foreach (var controller in controllers)
            {
                controller.OnViewChangedCore(view);
            }

            controllers.OfType<ViewController>().ToList().ForEach(c => c.RaiseViewControlsCreated(view));
        }

        public virtual void Dispose()
        {
            Disposing?.Invoke(this, EventArgs.Empty);
            foreach (var controller in controllers.ToList())
            {
                controller.OnViewChangingCore(null);
                controller.Dispose();
            }

            View?.Dispose();
        }
    }

    /// <summary>A top-level frame, shown with a template.</summary>
    /// <summary>The controllers of a frame (enumerated directly or as Values).</summary>
    public sealed class FrameControllers : IEnumerable<Controller>
    {
        private readonly List<Controller> controllers;

        internal FrameControllers(List<Controller> controllers) => this.controllers = controllers;

        public IEnumerable<Controller> Values => controllers;

        public IEnumerator<Controller> GetEnumerator() => controllers.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Window : Frame
    {
        public Window(XafApplication application, IEnumerable<Controller> controllers = null)
            : base(application, TemplateContext.ApplicationWindow, controllers)
        {
        }

        public Window(XafApplication application, IEnumerable<Controller> controllers, View view)
            : base(application, TemplateContext.PopupWindow, controllers)
        {
            if (view != null)
            {
                SetView(view);
            }
        }

        public Window(XafApplication application, TemplateContext context, IEnumerable<Controller> controllers, bool isMain)
            : base(application, context)
        {
            // the controllers get the window once it knows whether it is the main one (OnWindowChanging asks)
            IsMain = isMain;
            RegisterController(controllers ?? Enumerable.Empty<Controller>());
        }

        public bool IsMain { get; }

        public event EventHandler Closed;

        public bool Close()
        {
            Closed?.Invoke(this, EventArgs.Empty);
            Dispose();
            return true;
        }
    }

    /// <summary>A frame inside a view item (a nested list view, say).</summary>
    public class NestedFrame : Frame
    {
        public NestedFrame(XafApplication application, ViewItem viewItem, IEnumerable<Controller> controllers = null)
            : base(application, TemplateContext.NestedFrame, controllers)
        {
            ViewItem = viewItem;
        }

        public ViewItem ViewItem { get; }
    }

    public class ActivatedEventArgs : EventArgs
    {
    }

    /// <summary>Works on a frame while it is active; owns its actions.</summary>
    public abstract class Controller : Component
    {
        private bool active;

        protected Controller()
        {
            Name = GetType().FullName;
            Actions = new ActionList(this);
        }

        public string Name { get; set; }

        public BoolList Active { get; } = new BoolList();

        public Frame Frame { get; private set; }

        public XafApplication Application => Frame?.Application;

        public ActionList Actions { get; }

        /// <summary>The type of the objects the controller works on (null: all).</summary>
        public Type TargetObjectType { get; set; }

        public event EventHandler Activated;

        public event EventHandler Deactivated;

        public event EventHandler FrameAssigned;

        public event EventHandler<EventArgs> AfterConstruction;

        /// <summary>Adds the actions of the container (created by InitializeComponent) to the controller.</summary>
        protected void RegisterActions(IContainer container)
        {
            if (container == null)
            {
                return;
            }

            foreach (var action in container.Components.OfType<ActionBase>())
            {
                Actions.Add(action);
            }
        }

        protected void RegisterActions(params ActionBase[] actions)
        {
            foreach (var action in actions)
            {
                Actions.Add(action);
            }
        }

        internal void SetFrame(Frame frame)
        {
            Frame = frame;
            OnFrameAssigned();
            FrameAssigned?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnFrameAssigned()
        {
        }

        /// <summary>Whether the controller fits the frame's new view.</summary>
        protected virtual bool FitsView(View view) => true;

        internal virtual void OnViewChangingCore(View view)
        {
            if (active)
            {
                active = false;
                OnDeactivated();
                Deactivated?.Invoke(this, EventArgs.Empty);
            }
        }

        internal virtual void OnViewChangedCore(View view)
        {
            if (Active && FitsView(view))
            {
                active = true;
                OnActivated();
                Activated?.Invoke(this, EventArgs.Empty);
                foreach (var action in Actions)
                {
                    UpdateActionActivity(action);
                }
            }
        }

        /// <summary>Updates the action's state from the view (its selection and criteria).</summary>
        protected virtual void UpdateActionActivity(ActionBase action) => action.UpdateState();

        /// <summary>A new controller of the same type for another frame (made with its parameterless constructor).</summary>
        public virtual Controller Clone(IModelApplication modelApplication, IServiceProvider serviceProvider)
        {
            var clone = (Controller)Activator.CreateInstance(GetType());
            clone.Name = Name;
            return clone;
        }

        /// <summary>Whether the controller is active on its frame's current view.</summary>
        public bool IsActive => active;

        /// <summary>Suspends the change notifications of the controller's actions until EndUpdate.</summary>
        public void BeginUpdate()
        {
            foreach (ActionBase action in Actions)
            {
                action.BeginUpdate();
            }
        }

        public void EndUpdate()
        {
            foreach (ActionBase action in Actions)
            {
                action.EndUpdate();
            }
        }

        protected virtual void OnActivated()
        {
        }

        protected virtual void OnDeactivated()
        {
        }

        protected void OnAfterConstruction() => AfterConstruction?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>A controller that works on the view of its frame when the view fits its targets.</summary>
    public abstract class ViewController : Controller
    {
        public View View => Frame?.View;

        public IObjectSpace ObjectSpace => View?.ObjectSpace;

        public ViewType TargetViewType { get; set; }

        public Nesting TargetViewNesting { get; set; }

        public string TargetViewId { get; set; }

        /// <summary>The class of the views the controller works in (null: any).</summary>
        public Type TypeOfView { get; set; }

        public event EventHandler ViewControlsCreated;

        protected override bool FitsView(View view)
        {
            if (view == null)
            {
                return false;
            }

            if (TargetViewType == ViewType.ListView && view is not ListView
                || TargetViewType == ViewType.DetailView && view is not DetailView
                || TargetViewType == ViewType.DashboardView && view is not DashboardView)
            {
                return false;
            }

            if (TypeOfView != null && !TypeOfView.IsInstanceOfType(view))
            {
                return false;
            }

            if (TargetViewNesting == Nesting.Root && !view.IsRoot || TargetViewNesting == Nesting.Nested && view.IsRoot)
            {
                return false;
            }

            if (!string.IsNullOrEmpty(TargetViewId) && !TargetViewId.Split(';').Contains(view.Id))
            {
                return false;
            }

            if (TargetObjectType != null)
            {
                var type = (view as ObjectView)?.ObjectTypeInfo?.Type;
                return type != null && TargetObjectType.IsAssignableFrom(type);
            }

            return true;
        }

        internal override void OnViewChangingCore(View view)
        {
            if (View != null)
            {
                View.SelectionChanged -= View_SelectionChanged;
                View.ControlsCreated -= View_ControlsCreated;
                Frame.TemplateChanged -= Frame_TemplateChanged;
            }

            base.OnViewChangingCore(view);
            OnViewChanging(view);
        }

        /// <summary>The actions follow the selection of the view (their selection dependency and criteria).</summary>
        private void View_SelectionChanged(object sender, EventArgs e)
        {
            foreach (var action in Actions)
            {
                UpdateActionActivity(action);
            }
        }

        internal override void OnViewChangedCore(View view)
        {
            // A frame without a view (the main window) has nothing for view controllers.
            if (view == null)
            {
                return;
            }

            OnViewChanged();
            base.OnViewChangedCore(view);
            if (IsActive)
            {
                view.SelectionChanged += View_SelectionChanged;
            }
        }

        internal void RaiseViewControlsCreated(View view)
        {
            if (view != null && IsActive)
            {
                // A window being shown gets its template after its view: the view's controls are created in it.
                if (Frame is Window && Frame.Template == null) Frame.TemplateChanged += Frame_TemplateChanged;
                // A view in another frame (a nested list) gets its controls from its editor after it is set.
                else if (Frame is NestedFrame && !view.IsControlCreated) view.ControlsCreated += View_ControlsCreated;
                else Frame_TemplateChanged(Frame, EventArgs.Empty);
            }
        }

        private void View_ControlsCreated(object sender, EventArgs e)
        {
            ((View)sender).ControlsCreated -= View_ControlsCreated;
            if (ReferenceEquals(sender, View)) Frame_TemplateChanged(Frame, EventArgs.Empty);
        }

        private void Frame_TemplateChanged(object sender, EventArgs e)
        {
            ((Frame)sender).TemplateChanged -= Frame_TemplateChanged;
            OnViewControlsCreated();
            ViewControlsCreated?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnViewControlsCreated()
        {
        }

        /// <summary>Called before the frame's view changes to the given view.</summary>
        protected virtual void OnViewChanging(View view)
        {
        }

        /// <summary>Called after the frame's view changed, before the controller is activated for it.</summary>
        protected virtual void OnViewChanged()
        {
        }

        protected virtual void OnViewControllersActivated()
        {
        }
    }

    /// <summary>A view controller for views of one kind.</summary>
    public abstract class ViewController<TView> : ViewController where TView : View
    {
        protected ViewController()
        {
            TargetViewType = typeof(ListView).IsAssignableFrom(typeof(TView)) ? ViewType.ListView
                : typeof(DetailView).IsAssignableFrom(typeof(TView)) ? ViewType.DetailView
                : typeof(DashboardView).IsAssignableFrom(typeof(TView)) ? ViewType.DashboardView
                : ViewType.Any;
        }

        public new TView View => base.View as TView;
    }

    public enum WindowType
    {
        Any,
        Main,
        Child
    }

    /// <summary>A controller that works on a window, whatever view it shows.</summary>
    public abstract class WindowController : Controller
    {
        public Window Window => Frame as Window;

        public WindowType TargetWindowType { get; set; }

        protected override bool FitsView(View view) =>
            Window != null && (TargetWindowType == WindowType.Any || (TargetWindowType == WindowType.Main) == Window.IsMain);

        protected override void OnFrameAssigned()
        {
            base.OnFrameAssigned();
            if (Window != null)
            {
                OnWindowChanging(Window);
            }
        }

        /// <summary>Called when the controller is given its window.</summary>
        protected virtual void OnWindowChanging(Window window)
        {
        }
    }
}

namespace DevExpress.ExpressApp.Templates
{
    public enum ActionItemPaintStyle
    {
        Default,
        Caption,
        Image,
        CaptionAndImage
    }

    /// <summary>What shows a window; the project's templates add their own services to it.</summary>
    public partial interface IFrameTemplate
    {
    }
}
