/*
 * Bundles the adapter, general options and handlers of a simple action. Events is internal, so it
 * cannot be read from outside the assembly.
 */
using VELTETOR.Enterprise.Xaf.Actions.Events;
using VELTETOR.Enterprise.Xaf.Actions.Helpers;

namespace VELTETOR.Enterprise.Xaf.Actions.Options;

public class ElrivioSimpleActionOptions
{
    public ActionOptionsGeneral General { get; }

    internal SimpleActionEvents Events { get; }

    public ActionAdapter Adapter { get; }

    public ElrivioSimpleActionOptions(ActionAdapter adapter, ActionOptionsGeneral general, SimpleActionEvents events)
    {
        Adapter = adapter;
        General = general;
        Events = events;
    }
}
