/*
 * Shows Yes, No and Cancel buttons on detail views of IndependentMessageBox objects. Pressing a
 * button runs the matching delegate held by the object, then closes the view. On activation each
 * button is hidden when there is no such current object, when IsYeNoCancelVariant is false, or
 * when the button's own delegate is null.
 */
using System.ComponentModel;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.Xaf.Localization;

namespace VELTETOR.Enterprise.Xaf.Controllers;

public class IndependentMessageBoxViewController : ElrivioViewController
{
    #region Constants

    /// <summary>
    /// Keys into each action's Active list. XAF shows an action only while every entry in that list
    /// is true, so each key records a separate reason for hiding it.
    /// </summary>
    private const string IS_NOT_CUSTOM_VARIANT = "Is not YES,NO,CANCEL variant";
    private const string BUTTON_ACTION_IS_NULL = "Action for button is null";
    private const string CURRENT_OBJECT_IS_NULL = "Action for button is null";

    #endregion

    #region Fields

    private IContainer components;
    private SimpleAction YesIndependentBoxAction;
    private SimpleAction NoIndependentBoxAction;
    private SimpleAction CancelIndependetBoxAction;

    #endregion

    public IndependentMessageBoxViewController()
    {
        InitializeComponent();
        TargetObjectType= typeof(IndependentMessageBox);
    }

    #region Overrides

    public override bool ShowActionsInPermissionLookup
    {
        get { return false; }
    }

    #endregion

    #region Protected Members Virtual

    protected override void OnActivated()
    {
        base.OnActivated();

        IndependentMessageBox currentObject = View.CurrentObject as IndependentMessageBox;
        if (currentObject == null)
        {
            // With no IndependentMessageBox as the current object, all three actions are hidden
            // and the variant check is skipped, because that check reads the object.
            YesIndependentBoxAction.Active[CURRENT_OBJECT_IS_NULL] = false;
            NoIndependentBoxAction.Active[CURRENT_OBJECT_IS_NULL] = false;
            CancelIndependetBoxAction.Active[CURRENT_OBJECT_IS_NULL] = false;
        }
        else
        {
            YesIndependentBoxAction.Active[IS_NOT_CUSTOM_VARIANT] = currentObject.IsYeNoCancelVariant;
            NoIndependentBoxAction.Active[IS_NOT_CUSTOM_VARIANT] = currentObject.IsYeNoCancelVariant;
            CancelIndependetBoxAction.Active[IS_NOT_CUSTOM_VARIANT] = currentObject.IsYeNoCancelVariant;
        }

        // This runs after both branches. With no current object the null-conditional makes every
        // entry false. Otherwise only the buttons whose delegate is null are hidden, so a box with
        // just YesButtonAction set shows only Yes.
        YesIndependentBoxAction.Active[BUTTON_ACTION_IS_NULL] = currentObject?.YesButtonAction != null;
        NoIndependentBoxAction.Active[BUTTON_ACTION_IS_NULL] = currentObject?.NoButtonAction != null;
        CancelIndependetBoxAction.Active[BUTTON_ACTION_IS_NULL] = currentObject?.CancelButtonAction != null;

        // These localized captions replace the designer captions each time the controller
        // activates.
        YesIndependentBoxAction.Caption = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_ExtenderSupportedViewController_ExtendObjectActionExecute_Yes;
        NoIndependentBoxAction.Caption = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_ExtenderSupportedViewController_ExtendObjectActionExecute_No;
        CancelIndependetBoxAction.Caption = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_IndependentMessageBoxViewController_OnActivated_Cancel;
    }

    protected override void OnViewControlsCreated()
    {
        base.OnViewControlsCreated();
    }

    protected override void OnDeactivated()
    {
        base.OnDeactivated();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #endregion

    #region Events

    /// <summary>
    /// The object's delegate runs before the view closes, so it still sees the open view and its
    /// object.
    /// </summary>
    private void YesIndependentBoxAction_Execute(object sender, SimpleActionExecuteEventArgs e)
    {
        (e.CurrentObject as IndependentMessageBox).YesButtonAction();
        View.Close();
    }

    private void NoIndependentBoxAction_Execute(object sender, SimpleActionExecuteEventArgs e)
    {
        (e.CurrentObject as IndependentMessageBox).NoButtonAction();
        View.Close();
    }
       
    private void CancelIndependetBoxAction_Execute(object sender, SimpleActionExecuteEventArgs e)
    {
        (e.CurrentObject as IndependentMessageBox).CancelButtonAction();
        View.Close();
    }

    #endregion

    #region Component Designer

    /// <summary>
    /// All three actions share one container, so Dispose releases them together.
    /// </summary>
    private void InitializeComponent()
    {
        components = new Container();
        YesIndependentBoxAction = new SimpleAction(components);
        NoIndependentBoxAction = new SimpleAction(components);
        CancelIndependetBoxAction = new SimpleAction(components);
        //
        // YesIndependentBoxAction
        //
        YesIndependentBoxAction.Caption = "Yes";
        YesIndependentBoxAction.Category = "PopupActions";
        YesIndependentBoxAction.ConfirmationMessage = null;
        YesIndependentBoxAction.Id = "YesIndependentBoxAction";
        YesIndependentBoxAction.ToolTip = null;
        YesIndependentBoxAction.TypeOfView = typeof(View);
        YesIndependentBoxAction.Execute += YesIndependentBoxAction_Execute;
        //
        // NoIndependentBoxAction
        //
        NoIndependentBoxAction.Caption = "No";
        NoIndependentBoxAction.Category = "PopupActions";
        NoIndependentBoxAction.ConfirmationMessage = null;
        NoIndependentBoxAction.Id = "NoIndependentBoxAction";
        NoIndependentBoxAction.ToolTip = null;
        NoIndependentBoxAction.Execute += NoIndependentBoxAction_Execute;
        //
        // CancelIndependetBoxAction
        //
        CancelIndependetBoxAction.Caption = "Cancel";
        CancelIndependetBoxAction.Category = "PopupActions";
        CancelIndependetBoxAction.ConfirmationMessage = null;
        CancelIndependetBoxAction.Id = "CancelIndependetBoxAction";
        CancelIndependetBoxAction.ToolTip = null;
        CancelIndependetBoxAction.Execute += CancelIndependetBoxAction_Execute;
        //
        // IndependentMessageBoxViewController
        //
        Actions.Add(YesIndependentBoxAction);
        Actions.Add(NoIndependentBoxAction);
        Actions.Add(CancelIndependetBoxAction);
        TargetViewType = ViewType.DetailView;
        TypeOfView = typeof(DetailView);
    }

    #endregion
}
