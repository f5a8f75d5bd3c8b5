using DevExpress.ExpressApp;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Win.SystemModule;
using VELTETOR.Enterprise.Xaf.Controllers;

#pragma warning disable DX9101 // Do not use obfuscation attribute
namespace VELTETOR.Enterprise.Xaf.Win.Controllers
{
  /// <summary>
  ///   <para>A custom <see cref="WinModificationsController"/>.</para>
  /// </summary>
  /// <remarks>
  ///   <para>
  ///   If the <see cref="View.CurrentObject"/> of a <see cref="DetailView"/> is new, then the setting
  ///   <see cref="ModificationsController.ModificationsHandlingMode"/> will be set to <see cref="ModificationsHandlingMode.AutoRollback"/> and on
  ///   the first object modified (<see cref="View.ObjectSpace"/>.<see cref="IObjectSpace.ObjectChanged"/>) it will be switched to
  ///   <see cref="ModificationsHandlingMode.Confirmation"/>.
  ///   </para>
  ///   <para>
  ///   Within a nested object space the save actions are disabled.
  ///   </para>
  /// </remarks>
  public class ElrivioWinModificationsController : WinModificationsController, IElrivioController
  {
    #region Fields

    private bool _detailViewObjectChangedRegistered;

    #endregion

    #region Properties

    public bool ShowActionsInPermissionLookup => false;

    #endregion

    #region Methods

    protected override void OnViewControlsCreated()
    {
      base.OnViewControlsCreated();

      if (View is DetailView detailView)
      {
        // Only a new, unsaved current object switches to silent rollback; existing objects keep
        // the configured mode.
        if (detailView.CurrentObject != null && ObjectSpace.IsNewObject(detailView.CurrentObject))
        {
          //
          // Avoid CS.WARNING - Confirmation before switching to other objects - for new (= unsaved) objects!
          //
          ModificationsHandlingMode = ModificationsHandlingMode.AutoRollback;
          // The first change to the object space switches back to confirmation, so real edits are
          // not discarded silently.
          ObjectSpace.ObjectChanged += DetailViewObjectSpace_ObjectChanged;
          _detailViewObjectChangedRegistered = true;
        }

        //
        // Forbid CS.WARNING for "creating object from other source: Cannot modify object outside of the transaction"
        //

        if (ObjectSpace is INestedObjectSpace)
        {
          // Both save actions are hidden for any detail view in a nested object space.
          SaveAction!.Active["Disabled in NestedObjectSpace - (ESENT-1056, ESENT-913)"] = false;
          SaveAndNewAction!.Active["Disabled in NestedObjectSpace - (ESENT-1056, ESENT-913)"] = false;
        }
      }
    }

    protected override void OnDeactivated()
    {
      base.OnDeactivated();

      // ObjectSpace can already be null on deactivation, so it is checked before unsubscribing.
      if (_detailViewObjectChangedRegistered && ObjectSpace != null)
      {
        ObjectSpace.ObjectChanged -= DetailViewObjectSpace_ObjectChanged;
      }
    }

    private void DetailViewObjectSpace_ObjectChanged(object sender, ObjectChangedEventArgs e)
    {
      (sender as IObjectSpace)!.ObjectChanged -= DetailViewObjectSpace_ObjectChanged;
      // The handler unsubscribes itself, so the mode switch happens only once per new object.
      _detailViewObjectChangedRegistered = false;
      ModificationsHandlingMode = ModificationsHandlingMode.Confirmation;
    }

    #endregion
  }
}
#pragma warning restore DX9101 // Do not use obfuscation attribute
