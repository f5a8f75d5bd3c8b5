/*
 * Defines the base that a generated script class overrides, and the argument passed to it: the
 * node being run, its inputs keyed by code, diagnostics and a fallback date. ScriptClassBuilder
 * emits the subclass that copies these into script locals.
 */
using System.Collections.Concurrent;

namespace VELTETOR.BOMES.Persistent.FactoryData.Scripting;
public abstract class FunctionNodeScripting
{
   public abstract Task<object?> ExecuteAsync(FunctionNodeScriptParameter parameter, CancellationToken cancellationToken = default);
}

public class FunctionNodeScriptParameter(FunctionNode executableNode, IBoardDiagnostics diagnostics, DateTime dateIfNotSetByUser)
{
   public FunctionNodeInputParameter? MainInput { get; set; }
   public ConcurrentDictionary<string, FunctionNodeInputParameter> Input { get; } = [];
   public FunctionNode FunctionNode { get; } = executableNode;
   public IBoardDiagnostics Diagnostics { get; } = diagnostics;
   public DateTime DateIfNotSetByUser { get; } = dateIfNotSetByUser;

}
