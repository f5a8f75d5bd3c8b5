// Stands in for DevExpress.ExpressApp.SystemModule's ViewInfoController and ActionsInfoController, written from this
// project's callers: 027's exception reporter adds to a report what the window shows (its view and the view's object)
// and the state of its actions.
using System.Linq;
using System.Text;

namespace DevExpress.ExpressApp.SystemModule
{
    /// <summary>Describes the view of its frame.</summary>
    public class ViewInfoController : ViewController
    {
        public string GetDiagnosticInfoObjectString()
        {
            var view = Frame?.View;
            if (view == null)
                return string.Empty;
            var text = new StringBuilder();
            text.AppendLine($"View: {view.Id} ({view.GetType().Name})");
            text.AppendLine($"Caption: {view.Caption}");
            text.AppendLine($"Object type: {view.ObjectTypeInfo?.FullName}");
            text.AppendLine($"Current object: {view.CurrentObject}");
            return text.ToString();
        }
    }

    /// <summary>Lists the actions of its frame's controllers with their state.</summary>
    public class ActionsInfoController : ViewController
    {
        public string GetDiagnosticInfoObjectString()
        {
            var text = new StringBuilder();
            foreach (var action in (Frame?.Controllers ?? Enumerable.Empty<Controller>()).SelectMany(c => c.Actions))
            {
                text.AppendLine($"{action.Id}: active={(bool)action.Active}, enabled={(bool)action.Enabled}");
            }
            return text.ToString();
        }
    }
}
