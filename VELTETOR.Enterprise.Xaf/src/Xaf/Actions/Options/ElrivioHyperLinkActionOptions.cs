/*
 * Bundles the adapter and the general options that ElrivioHyperLinkActionBuilder passes to a new
 * hyperlink action.
 */
using VELTETOR.Enterprise.Xaf.Actions.Helpers;

namespace VELTETOR.Enterprise.Xaf.Actions.Options;

internal sealed class ElrivioHyperLinkActionOptions
{
    public ActionOptionsGeneral General { get; }
    public ActionAdapter Adapter { get; }

    public ElrivioHyperLinkActionOptions(ActionAdapter adapter, ActionOptionsGeneral general)
    {
        Adapter = adapter;
        General = general;
    }
}
