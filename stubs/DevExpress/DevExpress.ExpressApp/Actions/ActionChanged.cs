// Stands in for DevExpress.ExpressApp.Actions' Changed notification of actions (ActionBase.Changed,
// ActionChangedEventArgs, ActionChangedType), written from this project's callers: they follow an action's Active and
// Enabled state, which change when a reason is set or removed.
using System;

namespace DevExpress.ExpressApp.Actions
{
    /// <summary>The property of an action that changed.</summary>
    public enum ActionChangedType
    {
        Active,
        Enabled
    }

    public class ActionChangedEventArgs : EventArgs
    {
        public ActionChangedEventArgs(ActionChangedType changedPropertyType)
        {
            ChangedPropertyType = changedPropertyType;
        }

        public ActionChangedType ChangedPropertyType { get; }
    }

    public abstract partial class ActionBase
    {
        private EventHandler<ActionChangedEventArgs> changed;
        private bool isStateObserved;

        /// <summary>Raised when the action's Active or Enabled state changes.</summary>
        public event EventHandler<ActionChangedEventArgs> Changed
        {
            add
            {
                if (!isStateObserved)
                {
                    isStateObserved = true;
                    Active.Changed += (sender, e) => changed?.Invoke(this, new ActionChangedEventArgs(ActionChangedType.Active));
                    Enabled.Changed += (sender, e) => changed?.Invoke(this, new ActionChangedEventArgs(ActionChangedType.Enabled));
                }

                changed += value;
            }

            remove => changed -= value;
        }
    }
}
