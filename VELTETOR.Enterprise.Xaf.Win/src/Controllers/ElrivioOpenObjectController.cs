using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Win.SystemModule;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.Xaf.Win.Controllers;

public class ElrivioOpenObjectController : OpenObjectController, IElrivioController
{
    public bool ShowActionsInPermissionLookup => false;


    protected override void OnActivated()
    {
        base.OnActivated();

        // Only for views whose type implements IDocumentProvider. Open is allowed by default when
        // the user has Write on Document.
        if (View is not null && typeof(IDocumentProvider).IsAssignableFrom(View.ObjectTypeInfo.Type))
        {
            Type openDocumentsOfType = typeof(Document); // some base Document type - not a generic Elrivio or MasterDetailElrivio

            IDocumentsSupported? master = FindDocumentsSupportingMasterObject();

            // In a nested frame, the master object's class is checked for Write instead, when the
            // master is an ElrivioBaseObject.
            if (this.IsNestedFrame())
            {
                // when Document is opened from MasterDetailObject reference used for permission is a OpenAction of that MasterDetailObject
                if (master is ElrivioBaseObject masterBase)
                {
                    openDocumentsOfType = masterBase.ClassInfo.ClassType;
                }
            }

            PermissionHelper.SetActiveBySecurity(this.OpenObjectAction, openDocumentsOfType, "Write");
        }
    }


    protected override void OpenObject(Object objectToOpen, SimpleActionExecuteEventArgs e)
    {
        // Framework objects open through the Win application in their own related view. Other
        // objects fall back to the base.
        if (objectToOpen is IElrivioObject && Application is BaseWinApplication app)
        {
            app.OpenRelatedObject(ObjectSpace.ToElrivioObjectSpace(), objectToOpen, false, Frame);
            return;
        }

        base.OpenObject(objectToOpen, e);
    }


    protected override void OnCustomOpenObject(CustomOpenObjectEventArgs e)
    {
        base.OnCustomOpenObject(e);
    }


    private IDocumentsSupported? FindDocumentsSupportingMasterObject()
    {
        return this.FindMasterObject() as IDocumentsSupported;
    }
}
