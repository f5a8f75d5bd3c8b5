namespace VELTETOR.Enterprise.BusinessModelling.UI.ToolTip;

/// <summary>
/// Context for _getToolTip delegate -> different context per GUI layer
/// E.g. for XAF it is View & object, Images: Attachment etc...
/// </summary>
public class ToolTipContext
{
    public XafTooltipContext Xaf { get; }

    /// <summary>
    /// Instances come only from the factory methods, one for each UI layer.
    /// </summary>
    private ToolTipContext(XafTooltipContext xaf)
    {
        Xaf = xaf;
    }
    
    /// <summary>
    /// masterObject is optional and stays null when the view has no master object.
    /// </summary>
    public static ToolTipContext CreateXafContext(DevExpress.ExpressApp.View view, object masterObject = null)
    {
        var xafContext = new XafTooltipContext(view, masterObject);
        return new ToolTipContext(xafContext);
    }
}
