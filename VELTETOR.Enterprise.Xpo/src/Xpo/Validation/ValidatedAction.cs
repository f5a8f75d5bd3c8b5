namespace VELTETOR.Enterprise.Xpo.Validation
{
    using System;

    /// <summary>
    /// An action that a handler of the validated event registers on <see cref="SessionValidatedArgs"/>;
    /// it runs once every handler was called, in ascending <see cref="OrderIndex"/>, and gets the
    /// event's arguments so it can see what earlier actions did.
    /// </summary>
    public class ValidatedAction
    {
        private readonly Action<SessionValidatedArgs> _action;

        public ValidatedAction(Action<SessionValidatedArgs> action)
        {
            _action = action;
        }

        /// <summary>
        /// Lower indexes run first; actions with the same index run in the order they were registered.
        /// </summary>
        public int OrderIndex { get; set; }

        public void Execute(SessionValidatedArgs args)
        {
            _action(args);
        }
    }
}
