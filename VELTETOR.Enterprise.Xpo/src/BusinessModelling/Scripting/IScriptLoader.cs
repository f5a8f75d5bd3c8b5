using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.BusinessModelling.Scripting;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VELTETOR.Enterprise.BusinessModelling.Scripting
{
    /// <summary>
    /// Loads script definitions and script components for a session.
    /// </summary>
    public interface IScriptLoader
    {
        /// <summary>
        /// By default invalid scripts are logged, and a null filter applies no ScriptFilter.
        /// </summary>
        IEnumerable<Scripting.ScriptDefinition> LoadScripts(IElrivioSession session,
            InvalidScriptMode mode = InvalidScriptMode.Log, ScriptFilter? filter = null);

        /// <summary>
        /// Returns an IQueryable of component definitions.
        /// </summary>
        IQueryable<ScriptComponentDefinition> LoadScriptComponents(IElrivioSession session, ScriptFilter? filter = null);
    }

    /// <summary>
    /// Můžete filtrovat konkrétní skripty (prozatím <see cref="ExcludeQuartzJobs"/>)
    /// </summary>
    [Flags]
    public enum ScriptFilter : byte
    {
        /// <summary>
        /// Enabled is 0, so in a Flags enum it is the empty set and cannot be tested with HasFlag.
        /// </summary>
        Enabled = 0,
        ExcludeQuartzJobs = 1,
        /// <summary>
        /// Only scripts that are switched on.
        /// </summary>
        OnlyEnabled = 2,
        /// <summary>
        /// Leaves out the scripts run by page events.
        /// </summary>
        ExcludePageEvents = 4,
        /// <summary>
        /// The scripts of the shared (static) scripting context: enabled ones without page events.
        /// </summary>
        Static = OnlyEnabled | ExcludePageEvents,
    }
}
