/*
 * Carries everything ElrivioSimpleActionWithObjectSpaceBuilder passes to its action: the adapter,
 * general options, object-space options and handlers. The object-space options are the builder's
 * own instance, not a copy.
 */
using VELTETOR.Enterprise.Xaf.Actions.Events;
using VELTETOR.Enterprise.Xaf.Actions.Helpers;

namespace VELTETOR.Enterprise.Xaf.Actions.Options;

public class ElrivioSimpleActionWithObjectSpaceOptions
{
    public ActionOptionsGeneral GeneralOptions { get; }

    public ActionOptionsObjectSpace ObjectSpaceOptions { get; }

    /// <summary>
    /// Internal, like the Events of the plain simple action.
    /// </summary>
    internal SimpleActionWithObjectSpaceEvents Events { get; }

    public ActionAdapter Adapter { get; }

    public ElrivioSimpleActionWithObjectSpaceOptions(
        ActionAdapter adapter,
        ActionOptionsGeneral general,
        ActionOptionsObjectSpace objectSpace,
        SimpleActionWithObjectSpaceEvents events)
    {
        Adapter = adapter;
        GeneralOptions = general;
        Events = events;
        ObjectSpaceOptions = objectSpace;
    }
}
