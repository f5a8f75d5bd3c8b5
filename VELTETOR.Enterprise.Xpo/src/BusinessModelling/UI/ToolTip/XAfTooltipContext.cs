/*
 * Holds the XAF view and an optional master object; only this assembly can construct it.
 */
using DevExpress.ExpressApp;

namespace VELTETOR.Enterprise.BusinessModelling.UI.ToolTip;

public class XafTooltipContext
{
    public View View { get; }
    public object MasterObject { get; }

    internal XafTooltipContext(View view, object masterObject)
    {
        View = view;
        MasterObject = masterObject;
    }
}
