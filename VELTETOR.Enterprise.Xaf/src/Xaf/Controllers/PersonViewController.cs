/*
 * Provides the person-specific actions for any view whose objects are IPerson. EditNameAction
 * works in detail views: it opens a popup that edits a PersonFullNameBuilder in a nested object
 * space, then writes the result back onto the current person. SelectCurrentPersonAction works in
 * nested lookup list views, and it is shown only when the logged-in user's linked person satisfies
 * that list's criteria. The constructor must call InitializeComponent before RegisterActions, so
 * that the designer container already holds both actions.
 */
using System.ComponentModel;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.Persistent.Base;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.BusinessModelling.Organization;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Xaf.Controllers;
using IElrivioNestedObjectSpace = VELTETOR.Enterprise.Xpo.IElrivioNestedObjectSpace;
using ViewType = DevExpress.ExpressApp.ViewType;

namespace VELTETOR.Enterprise.Xaf.Controllers;

// For more typical usage scenarios, be sure to check out https://docs.devexpress.com/eXpressAppFramework/DevExpress.ExpressApp.ViewController2.
public class PersonViewController : ElrivioViewController
{
    private System.ComponentModel.IContainer components;

    private PopupWindowShowAction EditNameAction;

    public SimpleAction SelectCurrentPersonAction;


    public override bool ShowActionsInPermissionLookup => false;

    public PersonViewController()
    {
        InitializeComponent();
        RegisterActions(components);
    }

    protected override void OnActivated()
    {
        base.OnActivated();

        // Perform various tasks depending on the target View.
        EditNameAction.SetEnabledBySecurity(View.ObjectTypeInfo.Type);
    }

    protected override void OnViewControlsCreated()
    {
        base.OnViewControlsCreated();

        // The visibility check reads the frame's template and the list's criteria, so it runs once
        // the base class has built the view's controls.
        SetCurrentPersonActionVisibility();
    }

    protected override void OnDeactivated()
    {
        base.OnDeactivated();
    }

    /// <summary>
    /// The builder lives in a nested object space, so name edits stay isolated until the popup is
    /// accepted; it is prefilled from the current person.
    /// </summary>
    private void EditNameAction_CustomizePopupWindowParams(object sender, CustomizePopupWindowParamsEventArgs e)
    {
        var currentPerson = (IPerson)View.CurrentObject;
        var nestedObjectSpace = ObjectSpace.CreateNestedObjectSpace();
        var nameToEdit = nestedObjectSpace.CreateObject<PersonFullNameBuilder>();
        nameToEdit.SetProperties(currentPerson);

        var detailView = Application.CreateDetailView(nestedObjectSpace, nameToEdit);
        detailView.ViewEditMode = ViewEditMode.Edit;

        e.View = detailView;
    }

    /// <summary>
    /// The cast to DetailView relies on TargetViewType being DetailView. The builder writes the
    /// name onto the person passed by ref. Committing the popup's nested space pushes the change
    /// into the view's object space, which is committed only in View mode; in Edit mode the user
    /// saves it.
    /// </summary>
    private void EditNameAction_Execute(object sender, PopupWindowShowActionExecuteEventArgs e)
    {
        var detailView = (DetailView)View;
        var currentPerson = (IPerson)View.CurrentObject;
        var builder = (PersonFullNameBuilder)e.PopupWindow.View.CurrentObject;
        builder.UpdatePerson(ref currentPerson);
        e.PopupWindow.View.ObjectSpace.CommitChanges();

        if (detailView.ViewEditMode == ViewEditMode.View)
        {
            ObjectSpace.CommitChanges();
        }
    }

    private void SetCurrentPersonActionVisibility()
    {
        if (!IsListView(out var listView))
        {
            return;
        }

        // The action applies only inside a lookup popup, that is, a nested frame with a lookup
        // template.
        if (!(Frame is NestedFrame && Frame.Template is ILookupPopupFrameTemplate))
        {
            return;
        }

        var currUser = ObjectSpace.GetCurrentUserFromSecurity();
        var enabled = false;
        if (currUser is IElrivioUserWithPerson userWithPerson && userWithPerson.Person is ElrivioBaseObject currPerson)
        {
            // Null entries are dropped so that And combines only real criteria; for example, with
            // two entries of which one is null, only the other is combined. If none remain, any
            // linked person enables the action.
            var validCriteria = listView.CollectionSource.Criteria.Values.Where(x => !object.Equals(x, null)).ToArray();
            if (validCriteria.Length > 0)
            {
                CriteriaOperator validCriteriaOperator = CriteriaOperator.And(validCriteria);
                // Fit evaluates the combined criteria in memory against the person object itself.
                enabled = currPerson.Fit(validCriteriaOperator);
            }
            else
            {
                enabled = true;
            }
        }

        // A user without a linked person, or whose person is not an ElrivioBaseObject, leaves enabled
        // false and the action hidden.
        SelectCurrentPersonAction.Active.SetItemValue("Akce je aktivni pokud je uzivatel prihlasen a zaroven musi byt obsazen ve vyberu Persons.", enabled);
    }

    /// <summary>
    /// Disposing the container also disposes both actions that were created with it.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        this.EditNameAction = new DevExpress.ExpressApp.Actions.PopupWindowShowAction(this.components);
        this.SelectCurrentPersonAction = new DevExpress.ExpressApp.Actions.SimpleAction(this.components);
        // 
        // EditNameAction
        // 
        this.EditNameAction.AcceptButtonCaption = null;
        this.EditNameAction.CancelButtonCaption = null;
        this.EditNameAction.Caption = "Edit Name";
        this.EditNameAction.Category = "EditNameActionCategory";
        this.EditNameAction.ConfirmationMessage = null;
        this.EditNameAction.Id = "EditNameAction";
        this.EditNameAction.ImageName = "Action_EditName";
        this.EditNameAction.SelectionDependencyType = DevExpress.ExpressApp.Actions.SelectionDependencyType.RequireSingleObject;
        this.EditNameAction.Tag = "p";
        this.EditNameAction.TargetViewType = DevExpress.ExpressApp.ViewType.DetailView;
        this.EditNameAction.ToolTip = null;
        this.EditNameAction.TypeOfView = typeof(DevExpress.ExpressApp.DetailView);
        this.EditNameAction.CustomizePopupWindowParams += new DevExpress.ExpressApp.Actions.CustomizePopupWindowParamsEventHandler(this.EditNameAction_CustomizePopupWindowParams);
        this.EditNameAction.Execute += new DevExpress.ExpressApp.Actions.PopupWindowShowActionExecuteEventHandler(this.EditNameAction_Execute);
        // 
        // SelectCurrentPersonAction
        // 
        this.SelectCurrentPersonAction.Caption = "Select current person";
        this.SelectCurrentPersonAction.Category = "PopupActions";
        this.SelectCurrentPersonAction.ConfirmationMessage = null;
        this.SelectCurrentPersonAction.Id = "SelectCurrentPersonAction";
        this.SelectCurrentPersonAction.ImageName = "Action_SelectCurrentPerson";
        this.SelectCurrentPersonAction.TargetViewNesting = DevExpress.ExpressApp.Nesting.Nested;
        this.SelectCurrentPersonAction.TargetViewType = DevExpress.ExpressApp.ViewType.ListView;
        this.SelectCurrentPersonAction.ToolTip = null;
        this.SelectCurrentPersonAction.TypeOfView = typeof(DevExpress.ExpressApp.ListView);
        // 
        // Actions
        // 
        this.Actions.Add(this.EditNameAction);
        this.Actions.Add(this.SelectCurrentPersonAction);
        this.TargetObjectType = typeof(VELTETOR.Enterprise.BusinessModelling.Organization.IPerson);
    }
}
