// Stands in for DevExpress.ExpressApp.Actions (an action and the arguments its Execute event gets), written from this
// project's callers.
using System;
using System.Collections;

namespace DevExpress.ExpressApp.Actions
{
    /// <summary>A command the user runs on a view.</summary>
    public abstract class ActionBase
    {
        protected ActionBase(string id)
        {
            Id = id;
        }

        public string Id { get; }
    }

    public class ActionBaseEventArgs : EventArgs
    {
        public ActionBaseEventArgs(ActionBase action)
        {
            Action = action;
        }

        public ActionBase Action { get; }
    }

    /// <summary>What a simple action works on: the objects selected in the view.</summary>
    public class SimpleActionExecuteEventArgs : ActionBaseEventArgs
    {
        public SimpleActionExecuteEventArgs(ActionBase action, IList selectedObjects)
            : base(action)
        {
            SelectedObjects = selectedObjects ?? new object[0];
        }

        public IList SelectedObjects { get; }
    }

    /// <summary>The view the popup window of an action showed.</summary>
    public class PopupWindowShowActionExecuteEventArgs : ActionBaseEventArgs
    {
        public PopupWindowShowActionExecuteEventArgs(ActionBase action, View popupWindowView)
            : base(action)
        {
            PopupWindowView = popupWindowView;
        }

        public View PopupWindowView { get; }
    }
}
