/*
 * Collects user scripts grouped by StoredFunctionType and turns each group into C# source text for
 * one class deriving from FunctionNodeScripting, MqttListenerScripting or MqttPublisherScripting.
 * Scripts enter through AddIfScriptIsNotEmpty. Each Build method then emits an ExecuteAsync that
 * switches on the running object's Id, or on its Guid in "N" form when UseGuids is set, and awaits
 * a private method holding that script. Each private method copies the parameter's properties into
 * locals so that script text can name them directly, and then appends the script as shaped by
 * NormalizeScript. FindNode looks up a script object by the same key text the switch uses.
 */
using System.Text;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Utils;

namespace VELTETOR.BOMES.Persistent.FactoryData.Scripting;
public class ScriptClassBuilder(bool useGuids = false)
{
   /// <summary>
   /// Fixed at construction, so the generated switch, the method names and FindNode always use the
   /// same key form.
   /// </summary>
   public bool UseGuids { get; } = useGuids;
   /// <summary>
   /// Holds one list per function type in insertion order. A type gets an entry only once a
   /// non-blank script of that type is added, which lets the Build methods return null for types
   /// that have none.
   /// </summary>
   private Dictionary<StoredFunctionType, List<IScriptObject>> ScriptObjects { get; } = new();

   public IEnumerable<IScriptObject> GetScriptObjects()
   {
      return ScriptObjects.SelectMany(x => x.Value);
   }

   /// <summary>
   /// Blank or whitespace-only scripts are dropped, so they never produce a method. Nothing checks
   /// for repeats, so each object of a type needs its own Id, or Guid in Guid mode, because that
   /// key names its method and switch arm.
   /// </summary>
   public void AddIfScriptIsNotEmpty(IScriptObject scriptObject)
   {
      if (!string.IsNullOrWhiteSpace(scriptObject.Script))
      {
         if (!ScriptObjects.TryGetValue(scriptObject.StoredFunctionType, out var list))
         {
            list = [];
            ScriptObjects[scriptObject.StoredFunctionType] = list;
         }

         list.Add(scriptObject);
      }
   }

   /// <summary>
   /// Returns null when no function node script was added. Otherwise it emits a switch expression
   /// that maps each key to its method's awaited result, with a discard arm that throws
   /// NotSupportedException, followed by one private method per script.
   /// </summary>
   public string? BuildFunctionNodeClass()
   {
      if (!ScriptObjects.TryGetValue(StoredFunctionType.FunctionNode, out var scriptObjects))
      {
         return null;
      }

      var builder = new StringBuilder();
      builder.AppendLine($$"""public class FunctionNodeScriptingCore : FunctionNodeScripting""");
      builder.AppendLine($$"""{""");
      builder.AppendLine($$"""    """);
      builder.AppendLine($$"""    public override async Task<object> ExecuteAsync(FunctionNodeScriptParameter parameter, CancellationToken cancellationToken = default)""");
      builder.AppendLine($$"""    {""");
      if (!UseGuids)
      {
         // Id is written without quotes, so each arm's literal must suit Id's type; with an Id of
         // 7 the arm reads "7 => await Script_FunctionNode_7(parameter, cancellationToken)".
         builder.AppendLine($$"""           return parameter.FunctionNode.Id switch""");
      }
      else
      {
         // The running node's Guid is formatted to "N" text so that it compares against string
         // arms quoted in the same format.
         builder.AppendLine($$"""           return $"{parameter.FunctionNode.Guid:N}" switch""");
      }
      builder.AppendLine($$"""           {""");
      // Sorting by Id makes the generated text the same for the same scripts whatever order they
      // were added in.
      foreach (var item in scriptObjects.OrderBy(x => x.Id))
      {
         if (!UseGuids)
         {
            builder.AppendLine($$"""               {{item.Id}} => await Script_FunctionNode_{{item.Id}}(parameter, cancellationToken),""");
         }
         else
         {
            builder.AppendLine($$"""               "{{item.Guid:N}}" => await Script_FunctionNode_{{item.Guid:N}}(parameter, cancellationToken),""");
         }
      }
      builder.AppendLine($$"""               _ => throw new NotSupportedException($"FunctionNode '{parameter.FunctionNode}' does not heave compiled script!"),""");
      builder.AppendLine($$"""           };""");
      builder.AppendLine($$"""    }""");


      if (scriptObjects is not null)
      {
         foreach (var item in scriptObjects.OrderBy(x => x.Id))
         {
            builder.AppendLine();
            if (!UseGuids)
            {
               builder.AppendLine($$"""    private async Task<object> Script_FunctionNode_{{item.Id}}(FunctionNodeScriptParameter parameter, CancellationToken cancellationToken = default)""");
            }
            else
            {
               builder.AppendLine($$"""    private async Task<object> Script_FunctionNode_{{item.Guid:N}}(FunctionNodeScriptParameter parameter, CancellationToken cancellationToken = default)""");
            }
            builder.AppendLine($$"""    {""");
            // Gives every generated async method at least one await, even when the script itself
            // has none.
            builder.AppendLine($$"""        await Task.CompletedTask;""");
            // These local names are the names script text uses, so renaming one changes what
            // existing scripts must write; parameter itself also stays in scope.
            builder.AppendLine($$"""        var FunctionNode = parameter.FunctionNode;""");
            builder.AppendLine($$"""        var Diagnostics = parameter.Diagnostics;""");
            builder.AppendLine($$"""        var MainInput = parameter.MainInput;""");
            builder.AppendLine($$"""        var Input = parameter.Input;""");
            builder.AppendLine($$"""        var DateIfNotSetByUser = parameter.DateIfNotSetByUser;""");

            builder.AppendLine();
            // Script cannot be null here, because AddIfScriptIsNotEmpty keeps only non-blank
            // scripts.
            var normalizedScript = NormalizeScript(item.Script!);
            builder.AppendLine(normalizedScript);

            builder.AppendLine($$"""    }""");
         }
      }

      builder.AppendLine($$"""}""");

      return builder.ToString();
   }

   /// <summary>
   /// Same layout as BuildFunctionNodeClass, keyed by the listener's Id or Guid, and it exposes
   /// Topic, MessageBody, Diagnostics and MqttListener to the script.
   /// </summary>
   public string? BuildMqttListenerClass()
   {
      if (!ScriptObjects.TryGetValue(StoredFunctionType.MqttListener, out var scriptObjects))
      {
         return null;
      }

      var builder = new StringBuilder();
      builder.AppendLine($$"""public class MqttListenerScriptingCore : MqttListenerScripting""");
      builder.AppendLine($$"""{""");
      builder.AppendLine($$"""    """);
      builder.AppendLine($$"""    public override async Task<object> ExecuteAsync(MqttListenerScriptParameter parameter, CancellationToken cancellationToken = default)""");
      builder.AppendLine($$"""    {""");
      if (!UseGuids)
      {
         builder.AppendLine($$"""           return parameter.MqttListener.Id switch""");
      }
      else
      {
         builder.AppendLine($$"""           return $"{parameter.MqttListener.Guid:N}" switch""");
      }
      builder.AppendLine($$"""           {""");
      foreach (var item in scriptObjects.OrderBy(x => x.Id))
      {
         if (!UseGuids)
         {
            builder.AppendLine($$"""               {{item.Id}} => await Script_MqttListener_{{item.Id}}(parameter, cancellationToken),""");
         }
         else
         {
            builder.AppendLine($$"""               "{{item.Guid:N}}" => await Script_MqttListener_{{item.Guid:N}}(parameter, cancellationToken),""");
         }
      }
      builder.AppendLine($$"""               _ => throw new NotSupportedException($"MqttListener '{parameter.MqttListener}' does not heave compiled script!"),""");
      builder.AppendLine($$"""           };""");
      builder.AppendLine($$"""    }""");


      if (scriptObjects is not null)
      {
         foreach (var item in scriptObjects.OrderBy(x => x.Id))
         {
            builder.AppendLine();
            if (!UseGuids)
            {
               builder.AppendLine($$"""    private async Task<object> Script_MqttListener_{{item.Id}}(MqttListenerScriptParameter parameter, CancellationToken cancellationToken = default)""");
            }
            else
            {
               builder.AppendLine($$"""    private async Task<object> Script_MqttListener_{{item.Guid:N}}(MqttListenerScriptParameter parameter, CancellationToken cancellationToken = default)""");
            }
            builder.AppendLine($$"""    {""");
            builder.AppendLine($$"""        await Task.CompletedTask;""");
            builder.AppendLine($$"""        """);
            builder.AppendLine($$"""        var Topic = parameter.Topic;""");
            builder.AppendLine($$"""        var MessageBody = parameter.MessageBody;""");
            builder.AppendLine($$"""        var Diagnostics = parameter.Diagnostics;""");
            builder.AppendLine($$"""        var MqttListener = parameter.MqttListener;""");

            builder.AppendLine();
            var normalizedScript = NormalizeScript(item.Script!);
            builder.AppendLine(normalizedScript);

            builder.AppendLine($$"""    }""");
         }
      }

      builder.AppendLine($$"""}""");

      return builder.ToString();
   }

   /// <summary>
   /// ExecuteAsync here returns a plain Task, so dispatch is a switch statement whose case blocks
   /// await the script; an unmatched publisher reaches default and throws NotSupportedException.
   /// </summary>
   public string? BuildMqttPublisherClass()
   {
      if (!ScriptObjects.TryGetValue(StoredFunctionType.MqttPublisher, out var scriptObjects))
      {
         return null;
      }

      var builder = new StringBuilder();
      builder.AppendLine($$"""public class MqttPublisherScriptingCore : MqttPublisherScripting""");
      builder.AppendLine($$"""{""");
      builder.AppendLine($$"""    """);
      builder.AppendLine($$"""    public override async Task ExecuteAsync(MqttPublisherScriptParameter parameter, CancellationToken cancellationToken = default)""");
      builder.AppendLine($$"""    {""");
      if (!UseGuids)
      {
         builder.AppendLine($$"""           switch(parameter.MqttPublisher.Id)""");
      }
      else
      {
         builder.AppendLine($$"""           switch($"{parameter.MqttPublisher.Guid:N}")""");
      }
      builder.AppendLine($$"""           {""");
      foreach (var item in scriptObjects.OrderBy(x => x.Id))
      {
         if (!UseGuids)
         {
            builder.AppendLine($$"""               case {{item.Id}}:""");
            builder.AppendLine($$"""               {""");
            builder.AppendLine($$"""                   await Script_MqttPublisher_{{item.Id}}(parameter, cancellationToken);""");
         }
         else
         {
            builder.AppendLine($$"""               case "{{item.Guid:N}}":""");
            builder.AppendLine($$"""               {""");
            builder.AppendLine($$"""                   await Script_MqttPublisher_{{item.Guid:N}}(parameter, cancellationToken);""");
         }
         // The break is emitted in both key modes, because C# forbids falling through from one
         // case block into the next.
         builder.AppendLine($$"""                   break;""");
         builder.AppendLine($$"""               }""");
      }
      builder.AppendLine($$"""               default:""");
      builder.AppendLine($$"""               {""");
      builder.AppendLine($$"""                   throw new NotSupportedException($"MqttPublisher '{parameter.MqttPublisher}' does not heave compiled script!");""");
      builder.AppendLine($$"""               }""");
      builder.AppendLine($$"""           };""");
      builder.AppendLine($$"""    }""");


      if (scriptObjects is not null)
      {
         foreach (var item in scriptObjects.OrderBy(x => x.Id))
         {
            builder.AppendLine();
            if (!UseGuids)
            {
               builder.AppendLine($$"""    private async Task Script_MqttPublisher_{{item.Id}}(MqttPublisherScriptParameter parameter, CancellationToken cancellationToken = default)""");
            }
            else
            {
               builder.AppendLine($$"""    private async Task Script_MqttPublisher_{{item.Guid:N}}(MqttPublisherScriptParameter parameter, CancellationToken cancellationToken = default)""");
            }
            builder.AppendLine($$"""    {""");
            builder.AppendLine($$"""        await Task.CompletedTask;""");
            builder.AppendLine($$"""        """);
            builder.AppendLine($$"""        var MqttConnector = parameter.MqttConnector;""");
            builder.AppendLine($$"""        var Diagnostics = parameter.Diagnostics;""");
            builder.AppendLine($$"""        var MqttPublisher = parameter.MqttPublisher;""");

            builder.AppendLine();
            var normalizedScript = NormalizeScript(item.Script!);
            builder.AppendLine(normalizedScript);

            builder.AppendLine($$"""    }""");
         }
      }

      builder.AppendLine($$"""}""");

      return builder.ToString();
   }

   /// <summary>
   /// Matches the key text used by the switch: Id.ToString() in Id mode and Guid "N" text
   /// otherwise, so an identifier of "7" finds the object with Id 7. Returns the first match, or
   /// null when the type has no scripts or nothing matches.
   /// </summary>
   internal IScriptObject? FindNode(string identifier, StoredFunctionType storedFunctionType)
   {
      if (ScriptObjects.TryGetValue(storedFunctionType, out var scriptObjects))
      {
         if (!UseGuids)
         {
            return scriptObjects.FirstOrDefault(x => x.Id.ToString() == identifier);
         }
         else
         {
            return scriptObjects.FirstOrDefault(x => x.Guid.ToString("N") == identifier);
         }
      }

      return null;
   }

   /// <summary>
   /// Lets a one-line script be a bare expression, so "x * 2" becomes "return x * 2;". A line that
   /// already starts with "return " or ends in ";" keeps that part. Trimming comes first, so a
   /// trailing line break does not make a script count as multi-line. Scripts that contain a
   /// newline stay as written and must supply their own return statements.
   /// </summary>
   private static string NormalizeScript(string script)
   {
      script = script.TrimEnd(Environment.NewLine).Trim();
      if (!script.Contains(Environment.NewLine))
      {
         if (!script.StartsWith("return "))
         {
            script = "return " + script;
         }

         if (!script.EndsWith(';'))
         {
            script += ";";
         }
      }

      return script;
   }
}
