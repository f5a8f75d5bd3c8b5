// Stands in for DevExpress.ExpressApp.SystemModule.ActionControlsSiteController (fills a window template's action
// containers with the frame's actions by category), written from this project's callers (027
// ElrivioActionControlsSiteController, WinActionManager): when the window gets its template and after its view changed,
// for each container of an IActionControlsSite template it lets handlers change the category's actions, then adds the
// container's own control per action unless a handler added one, and lets handlers bind the new controls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Templates;
using DevExpress.ExpressApp.Templates.ActionControls;

namespace DevExpress.ExpressApp.SystemModule
{
    /// <summary>All actions of a frame, found by id.</summary>
    public class ActionBaseCollection : List<ActionBase>
    {
        public ActionBaseCollection(IEnumerable<ActionBase> actions) : base(actions) { }

        public ActionBase Find(string actionId) => this.FirstOrDefault(a => a.Id == actionId);
    }

    public class CustomizeContainerActionsEventArgs : EventArgs
    {
        public CustomizeContainerActionsEventArgs(string category, List<ActionBase> containerActions, ActionBaseCollection allActions, object template)
        {
            Category = category;
            ContainerActions = containerActions;
            AllActions = allActions;
            Template = template;
        }

        public string Category { get; }
        public List<ActionBase> ContainerActions { get; }
        public ActionBaseCollection AllActions { get; }
        public object Template { get; }
    }

    public class CustomAddActionControlEventArgs : HandledEventArgs
    {
        public CustomAddActionControlEventArgs(ActionBase action, IActionControlContainer container)
        {
            Action = action;
            Container = container;
        }

        public ActionBase Action { get; }
        public IActionControlContainer Container { get; }
    }

    public class CustomBindEventArgs : HandledEventArgs
    {
        public CustomBindEventArgs(ActionBase action, IActionControl actionControl)
        {
            Action = action;
            ActionControl = actionControl;
        }

        public ActionBase Action { get; }
        public IActionControl ActionControl { get; }
    }

    public class ActionControlsSiteController : Controller
    {
        public event EventHandler<CustomizeContainerActionsEventArgs> CustomizeContainerActions;
        public event EventHandler<CustomAddActionControlEventArgs> CustomAddActionControlToContainer;
        public event EventHandler<CustomBindEventArgs> CustomBindActionControlToAction;

        protected override void OnActivated()
        {
            base.OnActivated();
            // The handlers of a derived controller subscribe after this; the containers are filled once the window
            // has its template and the controllers are active for its view.
            Frame.TemplateChanged += Frame_TemplateChanged;
            Frame.ViewChanged += Frame_ViewChanged;
        }

        protected override void OnDeactivated()
        {
            Frame.TemplateChanged -= Frame_TemplateChanged;
            Frame.ViewChanged -= Frame_ViewChanged;
            base.OnDeactivated();
        }

        private void Frame_TemplateChanged(object sender, EventArgs e) => FillContainers();

        private void Frame_ViewChanged(object sender, ViewChangedEventArgs e) => FillContainers();

        private void FillContainers()
        {
            if (IsActive && Frame?.Template is IActionControlsSite site) FillContainers(site);
        }

        /// <summary>Puts the frame's actions of each container's category in that container (as the handlers of
        /// CustomizeContainerActions change them); the site's default container also takes the actions whose category
        /// no container has. An action keeps the control it has.</summary>
        public void FillContainers(IActionControlsSite site)
        {
            var allActions = new ActionBaseCollection(Frame.Controllers.SelectMany(c => c.Actions));
            var containers = site.ActionContainers.ToList();
            var categories = new HashSet<string>(containers.Select(c => c.ActionCategory));
            foreach (var container in containers)
            {
                var categoryActions = allActions.Where(a => a.Category == container.ActionCategory).ToList();
                var actions = categoryActions.ToList();
                CustomizeContainerActions?.Invoke(this, new CustomizeContainerActionsEventArgs(container.ActionCategory, actions, allActions, Frame.Template));
                // An action the model does not list (a popup's own dialog controller's, say) stays in its category's container.
                actions.AddRange(categoryActions.Where(a => a.Model == null && !actions.Contains(a)));
                if (container == site.DefaultContainer)
                    actions.AddRange(allActions.Where(a => !categories.Contains(a.Category) && !actions.Contains(a)));
                foreach (var action in actions)
                {
                    if (container.FindActionControl(action.Id) != null) continue;
                    var add = new CustomAddActionControlEventArgs(action, container);
                    CustomAddActionControlToContainer?.Invoke(this, add);
                    if (!add.Handled && container.FindActionControl(action.Id) == null) container.AddActionControl(action);
                    var control = container.FindActionControl(action.Id);
                    if (control != null) CustomBindActionControlToAction?.Invoke(this, new CustomBindEventArgs(action, control));
                }
            }
        }
    }
}
