// Stands in for DevExpress.ExpressApp.SystemModule.ActionControlsSiteController (fills a window template's action
// containers with the frame's actions by category), written from this project's callers (027
// ElrivioActionControlsSiteController, WinActionManager): for each container of an IActionControlsSite template it
// lets handlers change the category's actions, then adds a control per action unless a handler added it.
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

    public class ActionControlsSiteController : WindowController
    {
        public event EventHandler<CustomizeContainerActionsEventArgs> CustomizeContainerActions;
        public event EventHandler<CustomAddActionControlEventArgs> CustomAddActionControlToContainer;
        public event EventHandler<CustomBindEventArgs> CustomBindActionControlToAction;

        protected override void OnActivated()
        {
            base.OnActivated();
            if (Frame?.Template is IActionControlsSite site) FillContainers(site);
        }

        /// <summary>Puts the frame's actions of each container's category in that container.</summary>
        public void FillContainers(IActionControlsSite site)
        {
            var allActions = new ActionBaseCollection(Frame.Controllers.SelectMany(c => c.Actions));
            foreach (var container in site.ActionContainers)
            {
                var actions = allActions.Where(a => a.Category == container.ActionCategory).ToList();
                CustomizeContainerActions?.Invoke(this, new CustomizeContainerActionsEventArgs(container.ActionCategory, actions, allActions, Frame.Template));
                foreach (var action in actions)
                {
                    var add = new CustomAddActionControlEventArgs(action, container);
                    CustomAddActionControlToContainer?.Invoke(this, add);
                    var control = container.FindActionControl(action.Id);
                    if (control != null) CustomBindActionControlToAction?.Invoke(this, new CustomBindEventArgs(action, control));
                }
            }
        }
    }
}
