/*
 * The three XAF view kinds: detail view, list view and dashboard view.
 */
namespace VELTETOR.Enterprise.Xaf.Code
{
    public enum XafViewType
    {
        DetailView = 0,
        ListView = 1,
        DashboardView = 2
    }
}
