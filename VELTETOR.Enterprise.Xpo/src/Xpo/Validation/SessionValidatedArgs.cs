namespace VELTETOR.Enterprise.Xpo.Validation
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using DevExpress.Persistent.Validation;

    /// <summary>
    /// Raised after the rules of a unit of work were validated. A handler that sets
    /// <see cref="Handled"/> suppresses the validation exception; actions registered by handlers
    /// run once all handlers were called.
    /// </summary>
    public class SessionValidatedArgs : EventArgs, IDisposable
    {
        private readonly List<ValidatedAction> _registeredActions = new List<ValidatedAction>();

        public SessionValidatedArgs(RuleSetValidationResult result, ValidationRequestTrigger trigger)
        {
            Result = result;
            Trigger = trigger;
        }

        public RuleSetValidationResult Result { get; }

        public ValidationRequestTrigger Trigger { get; }

        /// <summary>
        /// Set by a handler that has dealt with the result; no validation exception is thrown then.
        /// </summary>
        public bool Handled { get; set; }

        /// <summary>
        /// Set by the first view that has shown the failed rules to the user, so other views don't
        /// show them again.
        /// </summary>
        public bool VisibleRulesHandled { get; set; }

        /// <summary>
        /// Defers an action until every handler of the event was called.
        /// </summary>
        public void RegisterAction(ValidatedAction action)
        {
            _registeredActions.Add(action);
        }

        /// <summary>
        /// Runs the registered actions by their order index, each once.
        /// </summary>
        public void ExecuteRegisteredActions()
        {
            var actions = _registeredActions.OrderBy(x => x.OrderIndex).ToArray();
            _registeredActions.Clear();
            foreach (var action in actions)
            {
                action.Execute(this);
            }
        }

        public void Dispose()
        {
            _registeredActions.Clear();
        }
    }
}
