using VELTETOR.Enterprise.Xaf.Actions.Events;
using VELTETOR.Enterprise.Xaf.Actions.Helpers;

namespace VELTETOR.Enterprise.Xaf.Actions.Options;

/// <summary>
/// Bundles everything a popup window action needs: adapter, general and workspace settings,
/// validation settings and event hooks.
/// </summary>
public class ElrivioPopupWindowActionOptions
{
    public ActionOptionsGeneral GeneralOptions { get; }

    public ActionOptionsObjectSpace ObjectSpaceOptions { get; }

    public PopupWindowActionEvents Events { get; }

    /// <summary>
    ///     Gets or sets a string that represents the validation group. Run-time object members are validated in accordance
    ///     with the rules specified in the IModelModule.RuleSet
    ///     node. This option is in effect only if the IModelModule.RuleSet
    ///     node's HasRuleSet attribute is set to true.
    /// </summary>
    public string ValidationContext { get; set; } = "Save";

    /// <summary>
    ///     Gets or sets a value indicating whether aggregated objects should be validated. This option is in effect only if
    ///     the
    ///     IModelModule.RuleSet node's HasRuleSet attribute is set to true.
    /// </summary>
    public bool ValidationIncludesAggregatedObjects { get; set; } = true;

    public ActionAdapter Adapter { get; }

    public ElrivioPopupWindowActionOptions(
        ActionAdapter adapter,
        ActionOptionsGeneral general,
        ActionOptionsObjectSpace objectSpaceOptions,
        PopupWindowActionEvents events)
    {
        Adapter = adapter;
        GeneralOptions = general;
        Events = events;
        ObjectSpaceOptions = objectSpaceOptions;
    }
}
