/*
 * Edits a recurrence value through a button editor whose text box cannot be typed into; an added
 * Open button launches a modal detail view over a dialog object held in a nested object space.
 * When the dialog is accepted, the dialog object is validated and converted back into a recurrence
 * value, which is assigned to the property, written and redisplayed. If the dialog is cancelled or
 * closed, the captured result stays null and the property is left untouched.
 */
using System;
using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.BusinessModelling.Scheduling;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xaf.Win.Controllers;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Xaf.Win.Editors
{
  /// <summary>
  /// Registered as the default editor for ElrivioRecurrenceInfo members; the value is edited only
  /// through a modal dialog, never by typing.
  /// </summary>
  [PropertyEditor(typeof(ElrivioRecurrenceInfo), nameof(ElrivioRecurrenceInfoPropertyEditor), true)]
  public class ElrivioRecurrenceInfoPropertyEditor : BaseButtonPropertyEditor
  {
    /// <summary>
    /// The button's Tag and the click dispatch in ProcessEditorButtonClick both use this same
    /// value, and dispatch is by tag string.
    /// </summary>
    public const string OPEN_BUTTON_ID = "Recurrence_Open";
    /// <summary>
    /// Set in CreateEditorButtons and null before that, which is why
    /// UpdateEditorButtonsAvailability checks it first.
    /// </summary>
    public EditorButton OpenButton
    {
      get;
      private set;
    }

    public ElrivioRecurrenceInfoPropertyEditor(System.Type objectType, IModelMemberViewItem model)
      : base(objectType, model)
    {
    }

    protected override void OnControlCreated()
    {
      base.OnControlCreated();
      if (this.Control is ButtonEdit control)
      {
        control.Properties.ContextImageOptions.AssignSmallImage("Editor_ElrivioRecurrenceInfo");
        // With text editing disabled, the value can change only through the dialog.
        control.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
      }
    }

    protected override void CreateEditorButtons()
    {
      base.CreateEditorButtons();
      this.OpenButton = new EditorButton(ButtonPredefines.Combo)
      {
        Caption = "Open",
        ToolTip = null,
        Tag = "Recurrence_Open"
      };
      this.ButtonEdit.Properties.Buttons.Add(this.OpenButton);
    }

    protected override void UpdateEditorButtonsAvailability()
    {
      base.UpdateEditorButtonsAvailability();
      if (this.OpenButton == null)
        return;
      // The button needs editing to be allowed, an existing button edit, an object space to nest
      // the dialog's space in, and a control that is not read-only; visibility follows Enabled, so
      // an unusable button is hidden rather than greyed out.
      this.OpenButton.Enabled = this.AllowEdit && this.ButtonEdit != null && this.ObjectSpace != null && !this.ButtonEdit.ReadOnly;
      this.OpenButton.Visible = this.OpenButton.Enabled;
    }

    protected override void ProcessEditorButtonClick(EditorButton button, string buttonTag)
    {
      // Clicks on buttons with any other tag go to the base handling.
      if (buttonTag == "Recurrence_Open")
        this.ExecuteOpenButton();
      else
        base.ProcessEditorButtonClick(button, buttonTag);
    }

    private void ExecuteOpenButton()
    {
      // A missing value, or one of another type, makes the dialog start from the default weekly
      // recurrence.
      if (!(this.PropertyValue is ElrivioRecurrenceInfo recurrenceInfo))
        recurrenceInfo = ElrivioWeeklyRecurrenceInfo.GetDefaultWeeklyRecurrenceInfo();
      ElrivioRecurrenceInfo elrivioRecurrenceInfo = this.AskForRecurrence(this.ObjectSpace, this.Application, recurrenceInfo);
      // Null means the dialog was not accepted, so nothing is written.
      if (elrivioRecurrenceInfo == null)
        return;
      this.PropertyValue = elrivioRecurrenceInfo;
      this.WriteValue();
      this.ButtonEdit.Refresh();
    }

    private ElrivioRecurrenceInfo AskForRecurrence(
      IElrivioObjectSpace objectSpace,
      BaseWinApplication application,
      ElrivioRecurrenceInfo recurrenceInfo)
    {
      // Captured by the Accepting handler and stays null unless the dialog is accepted.
      ElrivioRecurrenceInfo elrivioRecurrenceInfo = null;
      // The dialog's edits live in a nested space that is disposed at the end of this block, and
      // the result is read only after ShowView returns from the modal window.
      using (IElrivioNestedObjectSpace nestedObjectSpace = objectSpace.CreateNestedObjectSpace())
      {
        nestedObjectSpace.AddNonPersistentObjectSpace();
        // With SaveOnAccept, accepting the dialog also commits the nested object space.
        DialogController dialogController = new DialogController()
        {
          SaveOnAccept = true
        };
        ElrivioRecurrenceInfoDialog dialog = new ElrivioRecurrenceInfoDialog(recurrenceInfo, nestedObjectSpace.ElrivioSession);
        // Gives the application a chance to adjust the dialog for the edited object and member
        // before its view is built.
        application.CustomizeRecurrenceInfoDialog(dialog, this.CurrentObject, this.ElrivioMemberInfo);
        View view = application.CreateDetailView(nestedObjectSpace, dialog);
        // Captions are refreshed once the controls exist; this is skipped when the frame has no
        // GeneralViewController or no matching view logic.
        view.ControlsCreated += (sender, e) =>
        {
          GeneralViewController controller = dialogController.Frame.GetController<GeneralViewController>();
          if (controller == null)
            return;
          controller.GetViewLogic<ElrivioRecurrenceInfoDialogViewLogic>()?.UpdateCaptions();
        };
        ShowViewParameters showViewParameters = new ShowViewParameters(view)
        {
          CreateAllControllers = true,
          TargetWindow = TargetWindow.NewModalWindow
        };
        showViewParameters.Controllers.Add(dialogController);
        dialogController.Accepting += (sender, e) =>
        {
          // Validation in the "Save" context runs before conversion, so the result is only taken
          // after the dialog object has passed that step.
          nestedObjectSpace.ElrivioUnitOfWork.ValidateTargetObjects(dialog.ToEnumerable<ElrivioRecurrenceInfoDialog>().AsEnumerable<object>(), "Save");
          elrivioRecurrenceInfo = dialog.ToElrivioRecurrenceInfo();
        };
        // The modal view is shown with no source frame and no source action.
        application.ShowViewStrategy.ShowView(showViewParameters, new ShowViewSource(null, null));
      }
      return elrivioRecurrenceInfo;
    }
  }
}
