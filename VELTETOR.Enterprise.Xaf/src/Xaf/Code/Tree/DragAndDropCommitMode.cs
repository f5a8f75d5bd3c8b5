/*
 * Choices for what follows a drop: nothing, refresh, commit, or commit and refresh.
 */
namespace VELTETOR.Enterprise.Xaf.Code.Tree
{
    public enum DragAndDropCommitMode
    {
        None,
        RefreshListView,
        CommitObjectSpace,
        CommitAndRefreshObjectSpace
    }
}
