#nullable enable
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.SystemModule;
using VELTETOR.Enterprise.UI.Dialogs;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xaf.Win.Localization;

namespace VELTETOR.Enterprise.Xaf.Win.Controllers
{
  /// <summary>
  ///   <para>A custom <see cref="LogoffController"/> that asks the user for confirmation before logging off.</para>
  /// </summary>
  public class ElrivioWinLogoffController : LogoffController, IElrivioController
  {
    /// <summary>
    /// Creates a new <see cref="ElrivioWinLogoffController"/>.
    /// </summary>
    public ElrivioWinLogoffController()
    {
      // Runs only in the main window, where the logoff action lives.
      TargetWindowType = WindowType.Main;
    }

    #region Properties

    public bool ShowActionsInPermissionLookup => false;

    /// <summary>
    ///   <para>
    ///   Specifies whether the logoff is currently executed.
    ///   </para>
    /// </summary>
    public bool IsLoggingOff { get; private set; }

    #endregion

    #region Methods

    protected override void OnActivated()
    {
      base.OnActivated();
      // Reset on activation so a flag left from an earlier logoff cannot leak into this window.
      IsLoggingOff = false;
    }

    protected override void Logoff()
    {
      var prompt = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_PromptOnExitWindowController_CanLoggOff_LogOffPrompt;
      var caption = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_PromptOnExitWindowController_CanLoggOff_LogOffCaption;
      // Only an explicit Yes logs off; No and Cancel both leave the session open.
      if (Application.ShowQuestion(prompt, caption, MessageDialogButtons.YesNoCancel) == GeneralDialogResult.Yes)
      {
        // The flag is true only for the duration of the base logoff, so code running inside it can
        // detect the logoff in progress.
        IsLoggingOff = true;
        base.Logoff();
        IsLoggingOff = false;
      }
    }

    #endregion
  }
}
