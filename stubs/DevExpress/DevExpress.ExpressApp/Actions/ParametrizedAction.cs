// Stands in for DevExpress.ExpressApp.Actions.ParametrizedAction (an action that takes a value typed in by the user),
// written from this project's callers (027 SysAdminWinViewController's BatchHideColumnAction).
using System;
using System.Collections;
using System.ComponentModel;

namespace DevExpress.ExpressApp.Actions
{
    public class ParametrizedAction : ActionBase
    {
        public ParametrizedAction()
        {
        }

        public ParametrizedAction(IContainer container)
            : base(container)
        {
        }

        public ParametrizedAction(Controller owner, string id, string category, Type valueType)
            : base(owner, id, category)
        {
            ValueType = valueType;
        }

        /// <summary>The type the entered value is converted to.</summary>
        public Type ValueType { get; set; } = typeof(string);

        public string NullValuePrompt { get; set; }

        /// <summary>The short caption shown beside the editor; null shows none.</summary>
        public string ShortCaption { get; set; }

        /// <summary>The value last entered.</summary>
        public object Value { get; set; }

        public event ParametrizedActionExecuteEventHandler Execute;

        /// <summary>Runs the action with the given value, converted to <see cref="ValueType"/> (null stays null).</summary>
        public void DoExecute(object value)
        {
            Value = value == null || value is string s && s.Length == 0 || ValueType.IsInstanceOfType(value)
                ? (value is string t && t.Length == 0 ? null : value)
                : Convert.ChangeType(value, Nullable.GetUnderlyingType(ValueType) ?? ValueType, System.Globalization.CultureInfo.CurrentCulture);
            ExecuteCore(new ParametrizedActionExecuteEventArgs(this, SelectedObjects, CurrentObject, Value));
        }

        protected override void RaiseExecute(ActionBaseEventArgs eventArgs) => Execute?.Invoke(this, (ParametrizedActionExecuteEventArgs)eventArgs);
    }

    public class ParametrizedActionExecuteEventArgs : SimpleActionExecuteEventArgs
    {
        public ParametrizedActionExecuteEventArgs(ActionBase action, IList selectedObjects, object currentObject, object parameterCurrentValue)
            : base(action, selectedObjects, currentObject)
        {
            ParameterCurrentValue = parameterCurrentValue;
        }

        public object ParameterCurrentValue { get; }
    }

    public delegate void ParametrizedActionExecuteEventHandler(object sender, ParametrizedActionExecuteEventArgs e);
}
