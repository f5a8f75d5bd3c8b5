/*
 * Provides an F2 "Rename Record" action for objects implementing INamingSupported. Availability is
 * recomputed for a single selection: a locked object disables it, and otherwise the user's write
 * permission on the Name member decides. If the type has no Name member, write permission on the
 * whole object decides instead. Before running, the action is cancelled with a warning if the
 * object is locked. When it runs, it prompts for a new name and applies it in a nested object
 * space. In a root view it then commits the parent object space and refreshes.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.XtraEditors;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.ObjectLocking;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xaf.Logic;
using VELTETOR.Enterprise.Xaf.Win.Localization;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.Xaf.Win.Controllers
{
    /// <summary>
    /// View controller that provides actions for <see cref="VELTETOR.Enterprise.BusinessModelling.INamingSupported"/> implementations
    /// </summary>
    public class NamingSupportedController : ElrivioWinViewController
    {
        public NamingSupportedController()
        {
            TargetObjectType = typeof(INamingSupported);
        }

        protected override void OnActivated()
        {
            base.OnActivated();

            // Recomputed on each activation; it decides whether the permission checks below are
            // made for the Name member or for the whole object.
            HasNameMember = View.ObjectTypeInfo?.FindMember(nameof(INamingSupported.Name)) != null;
        }

        private bool HasNameMember { get; set; } = default;

        protected override void CreateActionsCore(XafActionFactory factory)
        {
            base.CreateActionsCore(factory);

            // RequireSingleObject together with the executing check below keeps renaming to
            // exactly one record.
            RenameObjectAction = factory.CreateSimpleAction(nameof(RenameObjectAction), SecurityMode.Secured)
                                        .SetCaption("Rename Record")
                                        .SetCategory("ObjectsManipulation")
                                        .SetShortcut("F2")
                                        .SetTooltip("Rename selected record")
                                        .WithoutWaitForm()
                                        .SetSelectionDependency(SelectionDependencyType.RequireSingleObject)
                                        .OnExecuting(RenameObjectOnExecuting)
                                        .OnExecute(RenameObjectOnExecute)
                                        .Build();
        }

        protected override void UpdateActionAvailability(ChangeActionAvailabilityInvoker changeInvoker)
        {
            base.UpdateActionAvailability(changeInvoker);

            string renameObjectMessage = LocalizationResource.YouDoNotHavePermissionToRenameTheSelectedRecord;

            // Both keys are reset to true first so that a lock or missing permission from a
            // previous selection does not stay in effect; with zero or several selected objects
            // they remain true.
            RenameObjectAction.BeginUpdate();
            RenameObjectAction.Enabled[ObjectLockingViewLogic.OBJET_LOCKED_MESSAGE] = true;
            RenameObjectAction.Enabled[renameObjectMessage] = true;

            object[] selectedObjects = GetSelectedObjects().ToArray();

            if (selectedObjects.Length == 1)
            {
                object selectedObject = selectedObjects[0];
                // The lock check comes first, so the write permission of a locked object is never
                // checked.
                if (selectedObject is IBaseObjectLocking lockedObject && lockedObject.IsLocked)
                {
                    RenameObjectAction.Enabled[ObjectLockingViewLogic.OBJET_LOCKED_MESSAGE] = false;
                }
                else if (selectedObject is IElrivioObject selectedXpoObject)
                {
                    if (HasNameMember)
                    {
                        RenameObjectAction.Enabled[renameObjectMessage] = PermissionHelper.HasWritePermission(ObjectSpace, selectedXpoObject, nameof(INamingSupported.Name));
                    }
                    else
                    {
                        RenameObjectAction.Enabled[renameObjectMessage] = PermissionHelper.HasWritePermission(ObjectSpace, selectedXpoObject);
                    }
                }
                else if (HasNameMember)
                {
                    RenameObjectAction.Enabled[renameObjectMessage] = PermissionHelper.HasWritePermission(ObjectSpace, selectedObject, nameof(INamingSupported.Name));
                }
                else
                {
                    RenameObjectAction.Enabled[renameObjectMessage] = PermissionHelper.HasWritePermission(ObjectSpace, selectedObject);
                }
            }
            RenameObjectAction.EndUpdate();
        }

        private void RenameObjectOnExecuting(SimpleExecutingContext obj)
        {
            INamingSupported[] selectedObjects = GetSelectedObjects<INamingSupported>().ToArray();
            // A selected object that does not implement INamingSupported is filtered out here,
            // giving a count of 0 and this exception.
            if (selectedObjects.Length != 1)
            {
                throw new InvalidOperationException($"Action {nameof(RenameObjectAction)} can work only in single selection mode! Selected objects: {selectedObjects.Length}");
            }

            if (selectedObjects[0] is IBaseObjectLocking lockedObject)
            {
                if (lockedObject.IsLocked)
                {
                    // Cancelling here stops RenameObjectOnExecute from running for a locked
                    // object.
                    obj.Args.Cancel = true;
                    string message = LocalizationResource.VELTETOR_ELRIVIO_Xaf_Modules_General_Win_Controllers_NamingSupportedController_RenameObjectAction_Executing_RenameLockedObject;
                    Application.ShowWarning(message);
                }
            }
        }

        private void RenameObjectOnExecute(SimpleExecuteContext obj)
        {
            try
            {
                string caption = View.FindModelPropertyCaption(nameof(INamingSupported.Name));
                string title = RenameObjectAction.Caption;
                object currentObject = View.GetCurrentObject();
                INamingSupported namingSupportedObj = (INamingSupported)currentObject;

                string newName = XtraInputBox.Show(caption, title, namingSupportedObj.Name, System.Windows.Forms.MessageBoxButtons.OKCancel);
                // A blank or whitespace-only result, including an empty entry, leaves the name
                // untouched and commits nothing.
                if (!String.IsNullOrWhiteSpace(newName))
                {
                    Application.ShowWaitForm();

                    // The name is changed on the nested space's copy of the object, and
                    // CommitChanges passes it on to the parent ObjectSpace; disposing the nested
                    // space discards nothing further.
                    using (IElrivioNestedObjectSpace nestedObjectSpace = ObjectSpace.CreateNestedObjectSpace())
                    {
                        INamingSupported objectToRename = nestedObjectSpace.GetObject(namingSupportedObj);

                        objectToRename.Name = newName;

                        nestedObjectSpace.CommitChanges();
                    }

                    // Only a root view saves the parent object space and refreshes; in a nested
                    // view the change stays pending in the parent object space.
                    if (View.IsRoot)
                    {
                        ObjectSpace.CommitChanges();
                        View.Refresh();
                    }
                }
            }
            finally
            {
                // Runs on every path, including when the input was cancelled or a commit threw.
                Application.HideWaitForm();
            }
        }

        public ElrivioSimpleAction RenameObjectAction { get; private set; }
    }
}
