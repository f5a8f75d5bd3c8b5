/*
 * Adds a Go To Linked Object action to views of IElrivioLinkedObject objects. The action opens a
 * detail view of the object that the selected record names by LinkedObjectType and LinkedObjectId.
 * UpdateActionAvailability disables the action unless every selected object has a type and an int,
 * long or Guid id. A subscriber of CustomOpenLinkedObjectExecute can take over execution
 * completely; otherwise OpenLinkedObject looks the target up in a fresh object space and either
 * shows it or warns.
 */
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.Xaf.Localization;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils.Exceptions;
using VELTETOR.Data;

namespace VELTETOR.Enterprise.Xaf.Controllers;

/// <summary>Controller responsible for navigation from a view to another view for a property</summary>
public class LinkedObjectViewController : ElrivioViewController
{
    /// <summary>Constructor</summary>
    public LinkedObjectViewController()
    {
        InitController();
    }

    #region Overrides

    /// <summary>Override ShowActionsInPermissionLookup</summary>
    public override bool ShowActionsInPermissionLookup => false;

    #endregion

    #region Properties

    /// <summary>Action to open a new view focusing on the VELTETOR.ELRIVIO linked object</summary>
    public SimpleAction GoToLinkedObjectAction { get; private set; }

    #endregion

    #region Events

    /// <summary>Event occurs when the action of opening the linked object is executed</summary>
    public event CustomOpenLinkedObjectEventHander CustomOpenLinkedObjectExecute;

    #endregion

    #region Private

    /// <summary>
    /// TargetObjectType limits the controller to views whose objects implement
    /// IElrivioLinkedObject.
    /// </summary>
    private void InitController()
    {
        BeginUpdate();

        // RequireSingleObject keeps the action disabled unless exactly one object is selected, and
        // the Execute handler relies on this.
        GoToLinkedObjectAction = new SimpleAction
        {
            Caption = "Go To Linked Object",
            Category = "Edit",
            ConfirmationMessage = null,
            Id = "GoToLinkedObjectAction",
            ImageName = "Action_GoToLinkedObject",
            SelectionDependencyType = SelectionDependencyType.RequireSingleObject,
            Tag = "",
            ToolTip = null
        };
        GoToLinkedObjectAction.Execute += GoToLinkedObjectAction_Execute;

        Actions.Add(GoToLinkedObjectAction);

        TargetObjectType = typeof(IElrivioLinkedObject);
        EndUpdate();
    }

    #endregion

    /// <summary>Handles the update of actions</summary>
    /// <param name="changeInvoker">Invoker object</param>
    protected override void UpdateActionAvailability(ChangeActionAvailabilityInvoker changeInvoker)
    {
        // Both flags start true, so an empty selection disables nothing through these checks.
        bool canExecuteByType = true;
        bool canExecuteById = true;

        // A flag turns false as soon as any one selected object fails its check, and it never
        // becomes true again.
        foreach (IElrivioLinkedObject selectedObject in this.GetSelectedObjects<IElrivioLinkedObject>())
        {            
            if (canExecuteByType &&  selectedObject.LinkedObjectType == null)
            {
                canExecuteByType = false;
            }

            // Only int, long and Guid ids pass, the same types OpenLinkedObject can search by; a
            // string or short id disables the action.
            if (canExecuteById && (selectedObject.LinkedObjectId == null || (!(selectedObject.LinkedObjectId is int)
                                                                             && !(selectedObject.LinkedObjectId is long)
                                                                             && (!(selectedObject.LinkedObjectId is Guid)))))
            {
                canExecuteById = false;
            }

            // Once both checks have failed, later objects cannot change the result.
            if (!canExecuteById && !canExecuteByType)
            {
                break;
            }
        }

        // The localized messages serve as keys in the Enabled list, so a failed check supplies the
        // reason shown. Both entries must be true for the action to be enabled.
        string messageTypeKey = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Modules_General_Controllers_LinkedObjectViewController_ChangeActionAvailability_MissingTypeMessage;
        string messageIdKey = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Modules_General_Controllers_LinkedObjectViewController_ChangeActionAvailability_MissingIdMessage;

        GoToLinkedObjectAction.Enabled[messageTypeKey] = canExecuteByType;
        GoToLinkedObjectAction.Enabled[messageIdKey] = canExecuteById;
    }

    private void GoToLinkedObjectAction_Execute(object sender, SimpleActionExecuteEventArgs e)
    {
        // An attached handler replaces the default behaviour, and OpenLinkedObject is then not
        // called.
        if (CustomOpenLinkedObjectExecute != null) // allow to customize this action
        {
            CustomOpenLinkedObjectExecute(sender, e);
            return;
        }

        IElrivioLinkedObject selectedObject = this.GetCurrentObject<IElrivioLinkedObject>();
        if (selectedObject != null)
        {
            OpenLinkedObject(selectedObject);
        }
        else
        {
            // The action requires a single selected object, so this throws only when that object
            // is not an IElrivioLinkedObject.
            throw new InvalidOperationException(LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_LinkedObjectViewController_GoToLinkedObjectActionExecute_NoSourceObject);
        }
    }

    /// <summary>Open an elrivio object linked to a given ElrivioLinkedObject</summary>
    /// <param name="linkedObject">The given ElrivioLinkedObject</param>
    public bool OpenLinkedObject(IElrivioLinkedObject linkedObject)
    {
        return OpenLinkedObject(linkedObject, null, null); 
    }

    /// <summary>Open an elrivio object linked to a given ElrivioLinkedObject</summary>
    /// <param name="linkedObject">The given ElrivioLinkedObject</param>
    /// <param name="sourceFrame"></param>
    /// <param name="sourceAction"></param>
    public bool OpenLinkedObject(IElrivioLinkedObject linkedObject, Frame sourceFrame, ActionBase sourceAction)
    {
        bool result = true;
        Type linkedObjectType = null;
        int? linkedObjectInteger = null;
        Guid? linkedObjectGuid = null;
        long? linkedObjectLong = null;
        // The key defaults to Guid, and only an int or long id switches it to Id. For example,
        // LinkedObjectId 42 (int) gives the criterion Id = 42, while a Guid id searches the Guid
        // property.
        string criteriaKey = "Guid";
        linkedObjectType = linkedObject.LinkedObjectType;
        object linkedObjectId = linkedObject.LinkedObjectId;
        if (linkedObjectId is int linkedObjectIdInt)
        {
            linkedObjectInteger = linkedObjectIdInt;
            criteriaKey = "Id";
        }
        else if (linkedObjectId is Guid linkedObjectIdGuid)
        {
            linkedObjectGuid = linkedObjectIdGuid;
        }
        else if (linkedObjectId is long linkedObjectIdLong)
        {
            linkedObjectLong = linkedObjectIdLong;
            criteriaKey = "Id";
        }

        // An empty Guid counts as no link, so the check below throws for it just as it does for a
        // missing id.
        if (linkedObjectGuid == Guid.Empty)
        {
            // Resets to a null
            linkedObjectGuid = null;
        }

        // This also throws when the id is none of int, Guid or long, because all three nullable
        // values then stay null.
        if (criteriaKey == null || linkedObjectType == null || (!linkedObjectInteger.HasValue && !linkedObjectGuid.HasValue && !linkedObjectLong.HasValue))
        {
            throw ModelValidationException.User(string.Format(LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_LinkedObjectViewController_OpenLinkedObject_NoLink, linkedObject), null, 1000);
        }

        // This object space is separate from the controller's ObjectSpace. CreateDetailView below
        // receives it with isRoot true, so the new view works in its own object space.
        IObjectSpace objectSpace = Application.CreateObjectSpace();

        // Exactly one of the three nullable ids is set at this point, and the ?? chain picks it. A
        // target that is not found, or is not an ElrivioBaseObject, gives null and leads to the
        // warning branch.
        ElrivioBaseObject linkedDataObject = objectSpace.FindObject(linkedObjectType, new BinaryOperator(criteriaKey, linkedObjectInteger ?? (object)linkedObjectGuid ?? linkedObjectLong)) as ElrivioBaseObject;
        
        if (linkedDataObject != null)
        {
            TargetWindow targetWindow = TargetWindow.NewWindow; // default
            // The target opens in a modal window when this view's object space is nested. The
            // exception is a list view of a property collection whose master object has a
            // non-nested ElrivioSession; it and every other case open a new window.
            if (ObjectSpace.IsNested && !(IsListView(out ListView parentListView) && parentListView.CollectionSource is PropertyCollectionSource parentListPropertySource
                                          && parentListPropertySource.MasterObject is IElrivioObject propertyObject && !propertyObject.ElrivioSession.IsNested))
            {                
                targetWindow = TargetWindow.NewModalWindow; // show objects coming from a nested object space in a popup window
            }

            ShowViewParameters parameters = new()
            {
                CreatedView = Application.CreateDetailView(objectSpace, linkedDataObject, true),
                TargetWindow = targetWindow
            };
            Application.ShowViewStrategy.ShowView(parameters, new ShowViewSource(sourceFrame, sourceAction));
        }
        else
        {
            // A missing target gives a warning and a false result, unlike a missing link, which
            // throws above.
            result = false;
            string message = string.Format(LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_LinkedObjectViewController_OpenLinkedObject_LinkedObjectNotFound, linkedObject);
            string caption = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_LinkedObjectViewController_OpenLinkedObject_CannotOpenLinkedObject;            
            Application.ShowWarning(message, caption);
        }

        return result;
    }

    /// <summary>Represents the method that will handle this kind of event</summary>
    /// <param name="sender">Sender of the event</param>
    /// <param name="e">Execution event arguments</param>
    public delegate void CustomOpenLinkedObjectEventHander(object sender, SimpleActionExecuteEventArgs e);
}
