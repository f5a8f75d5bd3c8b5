/*
 * Hooks one-shot script validation into a session commit and turns Script query rows into
 * ScriptDefinition objects. RegisterScriptValidation marks the session with a metadata flag and
 * subscribes the commit handler. The handler undoes both before validating the enabled scripts and
 * components touched in the transaction.
 */
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Scripting;
using VELTETOR.Enterprise.Logging;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.BusinessModelling.Scripting;
using VELTETOR.Utils;
using VELTETOR.Utils.Logging;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VELTETOR.Enterprise;

public static class ScriptingExtensionsImpl
{
    /// <summary>
    /// The metadata key acts as a per-session flag, so repeated calls before a commit subscribe the
    /// handler only once. Its value is not read and is set to null.
    /// </summary>
    internal static void RegisterScriptValidation(this IElrivioSession session)
    {
        if (session.HasMetadataValue("ScriptingValidationRequested") == false)
        {
            session.SetMetadataValue("ScriptingValidationRequested", null);
            session.BeforeCommitTransaction += Session_BeforeCommitTransaction;
        }
    }

    private static void Session_BeforeCommitTransaction(object sender, SessionManipulationEventArgs e)
    {
        var session = (IElrivioSession)sender;
        // Unsubscribing and clearing the flag first makes the hook one-shot, so a later
        // RegisterScriptValidation call on the same session arms it again.
        session.BeforeCommitTransaction -= Session_BeforeCommitTransaction;
        session.RemoveMetadataValue("ScriptingValidationRequested");
        // Only enabled objects found in the current transaction are collected, and both arrays are
        // materialised before they are handed to the scripting validator.
        var scriptDefs = session.FindObjectsInTransaction<Script>(x => x.IsEnabled).Select(x => x.ToDefinition()).ToArray();
        var componentDefs = session.FindObjectsInTransaction<ScriptComponent>(x => x.IsEnabled).Select(x => x.ToDefinition()).ToArray();
        session.Scripting.ValidateScripts(scriptDefs, componentDefs, true);
    }

    /// <summary>
    /// This runs lazily as an iterator, so the query executes, and any exception is thrown, only
    /// when the result is enumerated.
    /// </summary>
    public static IEnumerable<ScriptDefinition> SelectScriptDefinition(
        this IQueryable<Script> query,
        InvalidScriptMode mode)
    {
        foreach (var def in query.Select(x => new ScriptDefinition()
        {
            Guid = x.Guid,
            SourceCode = x.SourceCode,
            Name = x.Name,
            Code = x.Code,
            ScriptEvent = x.ScriptEvent,
            ObjectType = x.ObjectType,
            References = x.References,
            OrderIndex = x.OrderIndex
        }))
        {
            // A null ObjectType counts as valid, and only a set key whose IsValid is false goes
            // through the mode check.
            if (def.ObjectType != null && def.ObjectType.IsValid == false)
            {
                var msg = $"Script has invalid ObjectType. Script Name: {def.Name}, Guid: {def.Guid}, ObjectType key: {def.ObjectType}.";
                if (mode == InvalidScriptMode.DiscardAndLogError)
                {
                    ElrivioLogger.Get(typeof(ScriptLoader)).LogError(ElrivioLogSections.SCRIPTING, msg);
                    continue;
                }
                else if (mode == InvalidScriptMode.ThrowException)
                {
                    throw new InvalidOperationException(msg);
                }
            }
            // In any other mode, the invalid definition is still yielded.
            yield return def;
        }
    }
}
