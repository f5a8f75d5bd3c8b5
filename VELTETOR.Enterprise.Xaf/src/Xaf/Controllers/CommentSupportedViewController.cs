/*
 * Adds a popup action for views of objects implementing ICommentsSupported. When the popup opens,
 * the action asks the current object to create a new empty comment and shows it. On confirm, the
 * comment is committed and the outer object space may also be saved. Ctrl+K opens it, and it needs
 * a single selected object.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.Xaf.Controllers;

public class CommentSupportedViewController : ElrivioViewController
{
    public CommentSupportedViewController()
    {
        TargetObjectType = typeof(ICommentsSupported);
    }

    public ElrivioPopupWindowAction AddCommentAction { get; private set; }

    protected override void CreateActionsCore(XafActionFactory factory)
    {
        base.CreateActionsCore(factory);

        AddCommentAction = factory
            .CreatePopupWindowAction(nameof(AddCommentAction), SecurityMode.SecuritySystem)
            .SetCategory("Comment")
            .SetSingleSelectionDependency()
            .SetShortcut("Control+K")
            .WithoutSavedObjectSpaceCriteria()
            .SetObjectSpaceCommitMode(ObjectSpaceCommitMode.None)
            .SetObjectSpaceCommitModeIfAlreadyModified(ObjectSpaceCommitMode.None)
            .OnCreatePopupWindow(context =>
            {
                // The current object is fetched in the popup's object space, so the comment
                // created next belongs to that space and not to the view's.
                ICommentsSupported supported = this.GetCurrentObject<ICommentsSupported>(context.ObjectSpace);
                context.ObjectToShow = supported.AddComment(string.Empty);
            })
            .OnExecute(context =>
            {
                // The flag is read before the popup commit so the check below sees only edits the
                // user made before opening the popup.
                bool wasModified = ObjectSpace.IsModified;
                context.ObjectSpace.CommitChanges();
                // The outer space is saved only when it had no pending edits, so confirming a
                // comment never saves unrelated unsaved changes; otherwise the user saves them
                // later.
                if (!wasModified)
                {
                    ObjectSpace.CommitChanges();
                    // Only a root object space is refreshed after its commit.
                    if (!ObjectSpace.IsNested)
                    {
                        ObjectSpace.Refresh();
                    }
                }
            })
            .Build();
    }
}
