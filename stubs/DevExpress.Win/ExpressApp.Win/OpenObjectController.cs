// Stands in for DevExpress.ExpressApp.Win.SystemModule.OpenObjectController (opens the object a list's current object
// refers to), written from this project's callers (027 ElrivioOpenObjectController).
using System;
using System.ComponentModel;
using DevExpress.ExpressApp.Actions;

namespace DevExpress.ExpressApp.Win.SystemModule
{
    /// <summary>Opens the object a list's current object refers to in its own detail view.</summary>
    public class OpenObjectController : ViewController
    {
        public OpenObjectController()
        {
            OpenObjectAction = new SimpleAction(this, "OpenObject", "OpenObject");
            OpenObjectAction.Execute += (sender, e) =>
            {
                if (e.CurrentObject != null) OpenObject(e.CurrentObject, e);
            };
        }

        public SimpleAction OpenObjectAction { get; }

        public event EventHandler<CustomOpenObjectEventArgs> CustomOpenObject;

        /// <summary>Shows the object in a detail view of a new object space, unless a CustomOpenObject handler did it.</summary>
        protected virtual void OpenObject(object objectToOpen, SimpleActionExecuteEventArgs e)
        {
            var args = new CustomOpenObjectEventArgs(objectToOpen, e.ShowViewParameters);
            OnCustomOpenObject(args);
            if (args.Handled || Application == null) return;
            var objectSpace = Application.CreateObjectSpace(objectToOpen.GetType());
            e.ShowViewParameters.CreatedView = Application.CreateDetailView(objectSpace, objectSpace.GetObject(objectToOpen), true);
        }

        protected virtual void OnCustomOpenObject(CustomOpenObjectEventArgs e) => CustomOpenObject?.Invoke(this, e);
    }

    public class CustomOpenObjectEventArgs : HandledEventArgs
    {
        public CustomOpenObjectEventArgs(object objectToOpen, ShowViewParameters showViewParameters)
        {
            ObjectToOpen = objectToOpen;
            ShowViewParameters = showViewParameters;
        }

        public object ObjectToOpen { get; }
        public ShowViewParameters ShowViewParameters { get; }
    }
}
