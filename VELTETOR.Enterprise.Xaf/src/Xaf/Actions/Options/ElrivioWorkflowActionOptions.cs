/*
 * Bundles the adapter, general options and workflow handlers. Events is internal, while the
 * adapter and general options are public.
 */
using VELTETOR.Enterprise.Xaf.Actions.Events;
using VELTETOR.Enterprise.Xaf.Actions.Helpers;

namespace VELTETOR.Enterprise.Xaf.Actions.Options;

public class ElrivioWorkflowActionOptions
{
    public ActionOptionsGeneral General { get; }

    internal ElrivioWorkflowActionEvents Events { get; }

    public ActionAdapter Adapter { get; }

    public ElrivioWorkflowActionOptions(ActionAdapter adapter, ActionOptionsGeneral general, ElrivioWorkflowActionEvents events)
    {
        Adapter = adapter;
        General = general;
        Events = events;
    }
}
