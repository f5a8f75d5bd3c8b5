/*
 * Changes how a list view opens its current object when that object is an IElrivioObject. It picks
 * the object space and the target window itself, then builds the detail view through the base
 * class's private static ShowObjectCore. A nested space in a modal window is used for
 * non-persistent, new or unsaved objects, for lists inside a popup detail view, and when the model
 * asks for a popup. Any other case gets a fresh Elrivio object space.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.SystemModule;
using VELTETOR.Enterprise.Utils;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xaf.Win.ApplicationModelSettings;
using VELTETOR.Enterprise.Xpo;
using System.Reflection;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Xaf.Win.Controllers;

public class ElrivioListViewProcessCurrentObjectController : ListViewProcessCurrentObjectController, IElrivioController
{
    public bool ShowActionsInPermissionLookup => false;


    private static MethodInfo? ShowObjectCoreMethodInfo { get; set; }


    /// <summary>
    /// The MethodInfo is looked up once per process and cached in a static property. If the base
    /// type has no such non-public static method, this throws instead of returning null.
    /// </summary>
    private static MethodInfo GetShowObjectCoreMethod()
    {
        if (ShowObjectCoreMethodInfo == null)
        {
            ShowObjectCoreMethodInfo = typeof(ListViewProcessCurrentObjectController)
                .GetMethod("ShowObjectCore", BindingFlags.NonPublic | BindingFlags.Static);

            if (ShowObjectCoreMethodInfo == null)
            {
                throw new InvalidOperationException("Static method 'ShowObjectCore' was not found by the reflection!");
            }
        }

        return ShowObjectCoreMethodInfo;
    }


    protected override void ProcessCurrentObject(SimpleActionExecuteEventArgs e)
    {
        // Objects that are not IElrivioObject, and views that are not list views, keep the base
        // behaviour.
        if (e.CurrentObject is not IElrivioObject || View is not ListView)
        {
            base.ProcessCurrentObject(e);
            return;
        }

        ElrivioArgumentException.ThrowIfNull(e.CurrentObject, nameof(e.CurrentObject));
        ListView listView = (ListView)View;

        IObjectSpace objectSpace = null;

        // A nested space lets the popup see the parent's unsaved state, and its changes flow back
        // to the list's object space.
        if (e.CurrentObject is not IXpoPersistentObject obj ||
            IsNewOrModified(obj) ||
            IsListViewInPopupDetailView(listView) ||
            IsSetByApplicationModel(listView))
        {
            objectSpace = View.ObjectSpace.CreateNestedObjectSpace();
            e.ShowViewParameters.TargetWindow = TargetWindow.NewModalWindow;
        }
        else
        {
            // An unchanged persistent object opens in its own independent object space in the
            // default window.
            objectSpace = Application.CreateElrivioObjectSpace();
        }

        // Subscribers to the prefetch hook can add objects to load into the chosen object space
        // before the detail view is built.
        ObjectsToPrefetchEventArgs prefetchArgs = new ObjectsToPrefetchEventArgs(objectSpace, e.CurrentObject);

        OnGetObjectsToPrefetch(prefetchArgs);

        // The argument order must match ShowObjectCore's signature: object, application, source
        // view, object space, prefetch objects. The target is null because the method is static.
        MethodInfo methodInfo = GetShowObjectCoreMethod();
        e.ShowViewParameters.CreatedView =
            (DetailView)methodInfo.Invoke(null, [e.CurrentObject, Application, View, objectSpace, prefetchArgs.Objects]);
    }


    private Boolean IsNewOrModified(IXpoPersistentObject obj)
    {
        return obj.IsNewObject ||
               View.ObjectSpace?.IsObjectToSave(obj) == true;
    }


    private Boolean IsListViewInPopupDetailView(ListView listView)
    {
        // A list whose object space is owned by a detail view on a nested space is taken to be
        // inside a popup, so anything it opens is also shown modally.
        return listView.ObjectSpace.Owner is DetailView owner &&
               owner.ObjectSpace is INestedObjectSpace;
    }

    private Boolean IsSetByApplicationModel(ListView listView)
    {
        return listView.Model is IElrivioModelListViewWin modelWin &&
               modelWin.OpenObjectStyle == OpenObjectStyle.PopupView;
    }
}
