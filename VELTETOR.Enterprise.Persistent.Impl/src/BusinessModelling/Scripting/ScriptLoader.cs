/*
 * Loads scripts and script components from a session as projected definitions, narrowing the
 * queries with ScriptFilter flags before the projection runs.
 */
using DevExpress.Xpo;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.BusinessModelling.Scripting;
using System.Collections.Generic;
using System.Linq;

namespace VELTETOR.Enterprise.BusinessModelling.Scripting;

public class ScriptLoader : IScriptLoader
{
    public IEnumerable<ScriptDefinition> LoadScripts(IElrivioSession session, InvalidScriptMode mode = InvalidScriptMode.None, ScriptFilter? filter = null)
    {
        IQueryable<Script> query = new XPQuery<Script>(session.Session);
        // With a null filter every script is returned. When both flags are set, both Where clauses
        // are chained.
        if (filter != null)
        {
            if (filter.Value.HasFlag(ScriptFilter.ExcludePageEvents))
            {
                query = query.Where(x => x.ScriptEvent != ScriptEvent.PageEvent);
            }

            if (filter.Value.HasFlag(ScriptFilter.OnlyEnabled))
            {
                query = query.Where(x => x.IsEnabled);
            }
        }

        return query.SelectScriptDefinition(mode);
    }

    public IQueryable<ScriptComponentDefinition> LoadScriptComponents(IElrivioSession session, ScriptFilter? filter = null)
    {
        IQueryable<ScriptComponent> query = session.Query<ScriptComponent>();
        // Only OnlyEnabled affects components. ExcludePageEvents has no effect here.
        if (filter != null && filter.Value.HasFlag(ScriptFilter.OnlyEnabled))
        {
            query = query.Where(x => x.IsEnabled);
        }

        // The stored SourceCode is passed on as Content, together with References.
        return query.Select(x => new ScriptComponentDefinition { References=x.References, Content=x.SourceCode });
    }
}
