/*
 * When a list view opens, blocks new, edit, delete, link and unlink if its object space is nested
 * and its data access mode is not Client; otherwise it sets all five back to allowed under the
 * same reason key.
 */
namespace VELTETOR.Enterprise;

using VELTETOR.Enterprise.Xaf.Win.Logic;

public class NestedListViewDataModeBlockingLogic : ElrivioWinViewLogic
{
    private const string DISABLED_REASON = "Root ObjectSpace or client mode";

    protected override void OnActivated()
    {
        base.OnActivated();

        if (this.IsListView(out var listView))
        {
            // Example: a nested object space in Server mode gives false, so all five actions are
            // blocked.
            var isAllowed = !this.ObjectSpace.IsNested ||
                            listView.Model.DataAccessMode == DevExpress.ExpressApp.CollectionSourceDataAccessMode.Client;
            listView.AllowNew[DISABLED_REASON] = isAllowed;
            listView.AllowEdit[DISABLED_REASON] = isAllowed;
            listView.AllowDelete[DISABLED_REASON] = isAllowed;
            listView.AllowLink[DISABLED_REASON] = isAllowed;
            listView.AllowUnlink[DISABLED_REASON] = isAllowed;
        }
    }
}
