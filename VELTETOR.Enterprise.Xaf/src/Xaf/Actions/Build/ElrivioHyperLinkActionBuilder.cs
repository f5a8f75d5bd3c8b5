/*
 * Builds an ElrivioHyperlinkAction. Callers set the URL through the explicit
 * IBuildXafHyperLinkAction properties. Build wraps the inherited Adapter and GeneralOptions in an
 * options object, creates the action, applies the shared base settings, and then copies both URL
 * settings onto the action.
 */
using VELTETOR.Enterprise.Xaf.Actions.Options;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Xaf.Actions.Build;

public class ElrivioHyperLinkActionBuilder : XafActionBuilder, IBuildXafHyperLinkAction
{
    private string? StaticUrl { get; set; }

    private Func<string>? GetUrlFunction { get; set; }

    public ElrivioHyperLinkActionBuilder(XafActionFactory factory, string rawId, SecurityMode securityMode) : base(factory, rawId, securityMode)
    {
    }

    public ElrivioHyperlinkAction Build()
    {
        var options = new ElrivioHyperLinkActionOptions(Adapter, GeneralOptions);

        var action = new ElrivioHyperlinkAction(options, ActionId, Category);

        this.FillActionBase(action);

        action.StaticUrl = StaticUrl;
        action.GetUrlFunction = GetUrlFunction;

        return action;
    }

    #region IBuildXafHyperLinkAction implementation

    /// <summary>
    /// The interface members are explicit, so the URL settings can only be set through
    /// IBuildXafHyperLinkAction and not through the builder type itself.
    /// </summary>
    string? IBuildXafHyperLinkAction.StaticUrl
    {
        get => StaticUrl;
        set => StaticUrl = value;
    }

    Func<string>? IBuildXafHyperLinkAction.GetUrlFunction
    {
        get => GetUrlFunction;
        set => GetUrlFunction = value;
    }
    #endregion
}
