/*
 * Abstracts how an action reaches its controller, application and object space, so actions can run
 * the same way under view and window controllers. Subclasses decide which object space to use and
 * whether it is disposed afterwards. The static CommitObjectSpace applies the configured commit
 * mode and relies on a modification flag that the caller captures before the action runs.
 */
using VELTETOR.Enterprise.Xaf.Actions.Options;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Xaf.Actions.Helpers;

public abstract class ActionAdapter
{
    public abstract IElrivioObjectSpace GetObjectSpace(ActionOptionsObjectSpace options);
    public abstract IElrivioObjectSpace? GetObjectSpaceFromTheCurrentView();

    public abstract bool IsObjectSpaceModified();
    public abstract DevExpress.ExpressApp.XafApplication GetApplication();
    public abstract DevExpress.ExpressApp.Controller GetController();

    public abstract bool ShouldDisposeObjectSpace(ActionOptionsObjectSpace options);

    /// <summary>
    /// When the object space was modified before execution and CommitModeWhenObjectSpaceWasModified
    /// has a value, that mode overrides CommitMode. Otherwise CommitMode is used. Example:
    /// CommitMode is CommitOnlyCurrentObjectSpace, the override is None, and the flag is true, so
    /// nothing is committed.
    /// </summary>
    public static void CommitObjectSpace(
        IElrivioObjectSpace objectSpace,
        ActionOptionsObjectSpace options,
        bool objectSpaceWasModifiedBeforeExecution)
    {
        if (objectSpaceWasModifiedBeforeExecution && options.CommitModeWhenObjectSpaceWasModified.HasValue)
        {
            CommitObjectSpaceCore(objectSpace, options.CommitModeWhenObjectSpaceWasModified.Value, objectSpaceWasModifiedBeforeExecution);
        }
        else
        {
            CommitObjectSpaceCore(objectSpace, options.CommitMode, objectSpaceWasModifiedBeforeExecution);
        }
    }

    private static void CommitObjectSpaceCore(IElrivioObjectSpace objectSpace, ObjectSpaceCommitMode commitMode, bool objectSpaceWasModifiedBeforeExecution)
    {
        // Any mode that is not listed throws, so a new enum member must be added here before it
        // can be used.
        switch (commitMode)
        {
            // These four modes all commit only the given object space.
            case ObjectSpaceCommitMode.CommitOnlyCurrentObjectSpace:
            case ObjectSpaceCommitMode.OnPopupOk:
            case ObjectSpaceCommitMode.WhenCreatingWindow:
            case ObjectSpaceCommitMode.ApplyModifiedObjects:
                objectSpace.CommitChanges();

                break;

            case ObjectSpaceCommitMode.CommitIncludingParentObjectSpace:
                objectSpace.CommitChangesIncludingOneParentObjectSpace(true);

                break;

            case ObjectSpaceCommitMode.CommitIncludingAllParentObjectSpaces:
                objectSpace.CommitChangesIncludingAllParentObjectSpaces(true);

                break;


            case ObjectSpaceCommitMode.None:
                // nothing to commit
                break;

            // Under this mode a commit depends on the flag passed in, so the flag must be read
            // before the handler changes anything.
            case ObjectSpaceCommitMode.IfSourceHasUncommittedChanges:
                // Commits only when the workspace held unsaved changes before the action ran.
                if (objectSpaceWasModifiedBeforeExecution)
                {
                    objectSpace.CommitChanges();
                }

                break;


            default:
                throw ElrivioNotSupportedException.Create(commitMode);
        }
    }
}
