/*
 * Extends the single-choice option set with object-space options. Its events use the Execute
 * handler that receives an object space.
 */
using VELTETOR.Enterprise.Xaf.Actions.Events;
using VELTETOR.Enterprise.Xaf.Actions.Helpers;

namespace VELTETOR.Enterprise.Xaf.Actions.Options;

public class ElrivioSingleChoiceActionWithObjectSpaceOptions
{
    public int? DropDownRowsMaxCount { get; set; }

    public bool ShowImageOnlyForSelectedItem { get; set; }

    public ElrivioSingleChoiceActionWithObjectSpaceEvents Events { get; }

    public ActionOptionsGeneral GeneralOptions { get; }

    public ActionAdapter Adapter { get; }

    /// <summary>
    /// The adapter's GetObjectSpace and CommitObjectSpace read these settings to choose and commit
    /// the object space.
    /// </summary>
    public ActionOptionsObjectSpace ObjectSpaceOptions { get; }

    public ElrivioSingleChoiceActionWithObjectSpaceOptions(
        ActionAdapter adapter,
        ActionOptionsGeneral generalOptions,
        ActionOptionsObjectSpace objectSpaceOptions,
        ElrivioSingleChoiceActionWithObjectSpaceEvents events)
    {
        Adapter = adapter;
        GeneralOptions = generalOptions;
        Events = events;
        ObjectSpaceOptions = objectSpaceOptions;
    }
}
