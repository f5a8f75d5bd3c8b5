/*
 * Hooks script validation into a session's commit and provides checks for objects that hold
 * scripts. Registration subscribes a BeforeCommitTransaction handler at most once per session,
 * using a metadata key as the marker. The handler compiles the changed script objects that require
 * checking through ScriptExecutor.ValidateScripts, then removes both the marker and itself. The
 * IScriptHolder helpers report missing scripts as broken rules, decide whether a holder's changes
 * need a check, pick the script its computation mode uses, and collect the input codes a script
 * reads.
 */
using System.Text.RegularExpressions;

using DevExpress.Xpo;

using VELTETOR.Enterprise;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.Utils;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using VELTETOR.BOMES.Persistent.UserInterface.Diagrams;

namespace VELTETOR.BOMES.Persistent.FactoryData.Scripting;

public static class ScriptingExtensions
{
    private const string SCRIPTING_CHECK_ID = "SCRIPTING_VALIDATION";


    /// <summary>
    /// Register script validation on SessionCommit, so at the moment when SessionCommit button is pressed 
    /// we do a custom validation. 
    /// </summary>
    /// <remarks>
    /// IValidationProvider doesnt give us a possibility to do this kind validation, since we dont know which objects
    /// are changed in this validation context.
    /// </remarks>
    /// <param name="session"></param>
    public static void RegisterScriptValidationOnSesssionCommit(this IElrivioSession session)
    {
        // The key's presence, not its value, marks that the handler is already attached, so
        // repeated calls add no second subscription.
        if (!session.HasMetadataValue(SCRIPTING_CHECK_ID))
        {
            session.SetMetadataValue(SCRIPTING_CHECK_ID, null);
            session.BeforeCommitTransaction += Session_BeforeCommitTransaction;
        }
    }

    private static void Session_BeforeCommitTransaction(object sender, SessionManipulationEventArgs e)
    {
        var session = (IElrivioSession)sender;

        var monitoringBoardInstances = new List<IScriptObject>();
        foreach (var changedObj in session.GetChangedObjects<IScriptObject>().Where(x => x.IsValidationCheckRequired()))
        {
            monitoringBoardInstances.Add(changedObj);
        }

        if (monitoringBoardInstances.Count > 0)
        {
            // A compile error propagates out of the event from here. The two removals below are
            // then skipped, so the marker and the handler stay in place for the next commit
            // attempt.
            ScriptExecutor.ValidateScripts(monitoringBoardInstances);
        }

        // Unsubscribing after one run means every commit needs a fresh registration.
        session.RemoveMetadataValue(SCRIPTING_CHECK_ID);
        session.BeforeCommitTransaction -= Session_BeforeCommitTransaction;
    }

    public static void CheckScriptHolderBrokenRules(this IScriptHolder scriptHolder, HashSet<BrokenBoardRule> brokenRules)
    {
        ElrivioArgumentException.ThrowIfNull(scriptHolder, nameof(scriptHolder));
        ElrivioArgumentException.ThrowIfNull(brokenRules, nameof(brokenRules));

        if (scriptHolder is not IDiagramPersistentObject diagramRuleObject)
        {
            throw new NotSupportedException($"Provided instance of {nameof(IScriptHolder)} does not implement {nameof(IDiagramPersistentObject)} interface.");
        }

        // Modes other than CustomScript and StoredFunction add no rule.
        switch (scriptHolder.ComputationMode)
        {
            case ComputationMode.CustomScript:
                if (string.IsNullOrWhiteSpace(scriptHolder.CustomScript))
                {
                    brokenRules.Add(new BrokenBoardRule(diagramRuleObject, "There is no custom script defined."));
                }

                break;
            case ComputationMode.StoredFunction:
                if (scriptHolder.StoredFunction.IsNullOrDeleted())
                {
                    brokenRules.Add(new BrokenBoardRule(diagramRuleObject, $"Stored Function is not selected."));
                }
                else if (string.IsNullOrWhiteSpace(scriptHolder.StoredFunction.Script))
                {
                    brokenRules.Add(new BrokenBoardRule(diagramRuleObject, $"Stored Function {scriptHolder.StoredFunction.Name} is not correctly defined."));
                }
                break;
        }
    }

    public static bool IsScriptHolderCheckRequired(this IScriptHolder scriptHolder)
    {
        // A holder that IsNullOrDeleted reports as missing or deleted needs no check.
        if (scriptHolder.IsNullOrDeleted())
            return false;

        // A new holder, or a change of mode or of stored function, always requires a check;
        // otherwise only an edit to the selected stored function's Script does.
        if (scriptHolder.IsNewObject || scriptHolder.Changes.IsPropertyChanged(nameof(scriptHolder.ComputationMode)) || scriptHolder.Changes.IsPropertyChanged(nameof(scriptHolder.StoredFunction)))
            return true;

        if (scriptHolder.StoredFunction != null && scriptHolder.StoredFunction.IsPropertyChanged(nameof(scriptHolder.StoredFunction.Script)))
            return true;

        return false;
    }

    public static string? GetUsedScript(this IScriptHolder scriptHolder)
    {
        ElrivioArgumentException.ThrowIfNull(scriptHolder, nameof(scriptHolder));

        // Any mode other than CustomScript, including StoredFunction, reads the stored function's
        // script, giving null when none is selected.
        return scriptHolder.ComputationMode switch
        {
            ComputationMode.CustomScript => scriptHolder.CustomScript,
            _ => scriptHolder.StoredFunction?.Script
        };
    }

    public static IEnumerable<string> ParseCodes(this string script)
    {
        // Matches Input["code"] where the code contains only letters, digits, underscores or
        // hyphens.
        Regex regex = new Regex(@"Input\[""[A-Za-z0-9_-]+""\]");
        var matchs = regex.Matches(script);

        var codes = new HashSet<string>();
        foreach (var match in matchs)
        {
            // Splitting on quotes gives 'Input[', the code and ']', so index 1 is the code:
            // Input["T-1"] yields T-1. The set drops repeats, and a script with no match yields an
            // empty set.
            var values = match.ToString().Split('"');
            var code = values[1];
            codes.Add(code);
        }

        return codes;
    }
}
