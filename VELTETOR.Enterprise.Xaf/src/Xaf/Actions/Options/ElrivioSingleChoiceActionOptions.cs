/*
 * Bundles the adapter, general options and handlers of a single-choice action. It adds two
 * drop-down display settings that can still change after construction.
 */
using VELTETOR.Enterprise.Xaf.Actions.Events;
using VELTETOR.Enterprise.Xaf.Actions.Helpers;

namespace VELTETOR.Enterprise.Xaf.Actions.Options;

public class ElrivioSingleChoiceActionOptions
{
    /// <summary>
    /// Null leaves the row limit unset.
    /// </summary>
    public int? DropDownRowsMaxCount { get; set; }

    public bool ShowImageOnlyForSelectedItem { get; set; }

    public ElrivioSingleChoiceActionEvents Events { get; }
    public ActionOptionsGeneral GeneralOptions { get; }

    public ActionAdapter Adapter { get; }

    public ElrivioSingleChoiceActionOptions(
        ActionAdapter adapter,
        ActionOptionsGeneral generalOptions,
        ElrivioSingleChoiceActionEvents events)
    {
        Adapter = adapter;
        GeneralOptions = generalOptions;
        Events = events;
    }
}
