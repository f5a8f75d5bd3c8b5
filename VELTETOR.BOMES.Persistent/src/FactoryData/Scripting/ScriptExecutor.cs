/*
 * Turns the scripts of a board's processing nodes into one generated C# source and compiles it
 * into a collectible load context named after Id. It keeps an instance of each generated core
 * class for later calls. ScriptClassBuilder supplies the script objects and the text of up to
 * three classes, and the source adds a fixed set of usings and the _Scripting namespace. Each
 * non-empty class is compiled and then instantiated by its fixed type name, and the Execute
 * methods forward parameters to those instances. Compilation errors are mapped back to the node
 * whose generated method contains them, and Dispose drops every reference before unloading the
 * context.
 */
using System.Runtime.Loader;
using System.Reflection;
using System.Text;

using VELTETOR.Enterprise.Scripting;
using VELTETOR.Enterprise.Scripting.Compiler;

using Microsoft.CodeAnalysis.Scripting;

using VELTETOR.Enterprise;
using VELTETOR.Utils.Exceptions;
using VELTETOR.BOMES.Persistent.UserInterface.Diagrams;


namespace VELTETOR.BOMES.Persistent.FactoryData.Scripting;

public class ScriptExecutor : IDisposable
{
    /// <summary>
    /// Instances of the generated core classes. Each stays null when the builder produced no class
    /// for that kind, which makes the matching Execute method throw.
    /// </summary>
    private FunctionNodeScripting? functionNodeScripting;
    private MqttListenerScripting? mqttListenerScripting;
    private MqttPublisherScripting? mqttPublisherScripting;

    /// <summary>
    /// True when no object had a script, since InitScripts then returns before compiling, and also
    /// after Dispose.
    /// </summary>
    public bool IsEmpty => GeneratedAssembly == null;
    private AssemblyLoadContext? AssemblyLoadContext { get; set; }
    public string Id { get; }
    private string? Code { get; set; }
    private Assembly? GeneratedAssembly { get; set; }


    /// <summary>
    /// Objects used for validation / other stuff
    /// </summary>
    public List<IScriptObject> Objects { get; }


    /// <summary>
    /// Private, so instances come only from Create or ValidateScripts, which run InitScripts right
    /// after construction.
    /// </summary>
    private ScriptExecutor(string managerId)
    {
        Id = managerId;
        Objects = [];
    }

    private void InitScripts(IEnumerable<IScriptObject> objects, bool useGuids)
    {
        var classBuilder = new ScriptClassBuilder(useGuids);
        foreach (var node in objects)
        {
            classBuilder.AddIfScriptIsNotEmpty(node);
        }

        // Only objects the builder accepted are kept, so Objects is empty when every script was
        // blank.
        Objects.AddRange(classBuilder.GetScriptObjects());

        // With no scripts, nothing is generated, compiled or loaded, and the executor stays empty.
        if (Objects.Count == 0)
            return;

        #region Generate code

        var sb = new StringBuilder();
        sb.AppendLine("using System;");
        sb.AppendLine("using System.IO;");
        sb.AppendLine("using System.Collections.Concurrent;");
        sb.AppendLine("using System.Collections.Generic;");
        sb.AppendLine("using System.Diagnostics;");
        sb.AppendLine("using System.Dynamic;");
        sb.AppendLine("using System.Linq;");
        sb.AppendLine("using System.Linq.Expressions;");
        sb.AppendLine("using System.Text;");
        sb.AppendLine("using System.Text.Json;");
        sb.AppendLine("using System.Threading;");
        sb.AppendLine("using System.Threading.Tasks;");
        sb.AppendLine("using VELTETOR.Enterprise;");
        sb.AppendLine("using VELTETOR.Enterprise.Xpo;");
        sb.AppendLine("using VELTETOR.Utils;");
        sb.AppendLine("using VELTETOR.BOMES.Persistent.FactoryData;");
        sb.AppendLine("using VELTETOR.BOMES.Persistent.FactoryData.Scripting;");
        sb.AppendLine("using VELTETOR.BOMES.Persistent.FactoryData.Interactions;");
        sb.AppendLine();

        sb.AppendLine("namespace _Scripting;");

        // Each class text is appended only when it is not blank. The same check below decides
        // whether its type is looked up, so the source and the instantiation stay in step.
        var functionNodeScriptClass = classBuilder.BuildFunctionNodeClass();
        if (!string.IsNullOrWhiteSpace(functionNodeScriptClass))
        {
            sb.AppendLine();
            sb.AppendLine(functionNodeScriptClass);
        }

        var mqttListener = classBuilder.BuildMqttListenerClass();
        if (!string.IsNullOrWhiteSpace(mqttListener))
        {
            sb.AppendLine();
            sb.AppendLine(mqttListener);
        }

        var mqttPublisher = classBuilder.BuildMqttPublisherClass();
        if (!string.IsNullOrWhiteSpace(mqttPublisher))
        {
            sb.AppendLine();
            sb.AppendLine(mqttPublisher);
        }

        Code = sb.ToString();

        #endregion

        // Compile & Create
        var compiler = new ScriptingCompiler();
        // The second argument makes the context collectible, so Dispose can unload the generated
        // assembly.
        AssemblyLoadContext = new AssemblyLoadContext(Id, true);

        try
        {
            GeneratedAssembly = compiler.CompileAssembly(Code,
                                                         Id,
                                                         AssemblyLoadContext,
                                                         typeof(ScriptExecutor).Assembly,
                                                         null,
                                                         ElrivioPlatform.API);
        }
        catch (CompilationErrorException exception)
        {
            // Raw compiler diagnostics are replaced by one message grouped per script object.
            throw TransformException(exception, classBuilder);
        }

        if (!string.IsNullOrWhiteSpace(functionNodeScriptClass))
        {
            // The throwOnError flag makes a missing type fail here. The 'as' cast leaves the field
            // null if the created instance does not derive from the expected base class.
            Type functionNodeType = GeneratedAssembly.GetType("_Scripting.FunctionNodeScriptingCore", true)!;
            functionNodeScripting = Activator.CreateInstance(functionNodeType) as FunctionNodeScripting;
        }

        if (!string.IsNullOrWhiteSpace(mqttListener))
        {
            Type mqttListenerType = GeneratedAssembly.GetType("_Scripting.MqttListenerScriptingCore", true)!;
            mqttListenerScripting = Activator.CreateInstance(mqttListenerType) as MqttListenerScripting;
        }

        if (!string.IsNullOrWhiteSpace(mqttPublisher))
        {
            Type mqttPublisherType = GeneratedAssembly.GetType("_Scripting.MqttPublisherScriptingCore", true)!;
            mqttPublisherScripting = Activator.CreateInstance(mqttPublisherType) as MqttPublisherScripting;
        }
    }

    /// <summary>
    /// Builds one readable error from all compiler diagnostics. Each located message goes to the
    /// script object whose generated method encloses the error line, and the rest are listed as
    /// general.
    /// </summary>
    private BoardScriptingException TransformException(CompilationErrorException ex, ScriptClassBuilder classBuilder)
    {
        HashSet<string> generalMessages = [];
        Dictionary<IScriptObject, HashSet<string>> specificMessages = [];

        var storedFunctionTypes = Enum.GetValues<StoredFunctionType>();
        // Prefix of the generated method headers. The stored function type and the object's code
        // follow it, e.g. Script_X_ABC( for type X and code ABC.
        string methodFirstPart = "private async Task<object> Script_";

        foreach (var item in ex.Diagnostics)
        {
            bool found = false;
            var message = item.GetMessage();
            var loc = item.Location;

            // Diagnostics without a source location or message text cannot be placed and fall
            // through to the general list.
            if (loc != null && loc.IsInSource && !string.IsNullOrWhiteSpace(message))
            {
                var lineSpan = loc.GetLineSpan();
                // find out which node is concerned and show only text from script
                int lineNumber = lineSpan.StartLinePosition.Line;
                var lines = loc.SourceTree?.GetText().Lines;
                if (lines != null && lines.Count > lineNumber)
                {
                    // Walks upward from the error line to the nearest method header, since the
                    // error sits inside the body that header opens.
                    for (int i = lineNumber; i >= 0; i--)
                    {
                        var line = lines[i].ToString();
                        int methodFirstIndex = line.IndexOf(methodFirstPart);

                        if (methodFirstIndex > 0)
                        {
                            int bracketIndex = line.IndexOf('(');

                            IScriptObject? foundObject = null;
                            foreach (var type in storedFunctionTypes)
                            {
                                string methodTypeSecondPart = $"_{type}_";
                                if (line.Contains(methodTypeSecondPart))
                                {
                                    // The start index skips the prefix plus '_X_' minus one,
                                    // because the prefix already ends with the shared underscore;
                                    // the length runs up to the first '('. For 'Script_X_ABC('
                                    // this yields 'ABC'.
                                    string codeStored = line.Substring(methodFirstIndex + methodFirstPart.Length + methodTypeSecondPart.Length - 1, bracketIndex - (methodFirstIndex + methodFirstPart.Length + methodTypeSecondPart.Length - 1));
                                    foundObject = classBuilder.FindNode(codeStored, type);
                                    // Setting i to -1 also ends the upward walk, so only the
                                    // nearest header with a known type is examined; if FindNode
                                    // returns null, the message goes to the general list.
                                    i = -1;
                                    break;
                                }
                            }

                            if (foundObject != null)
                            {
                                // Messages are grouped per object in a set, so a diagnostic
                                // repeated for one object appears only once.
                                if (!specificMessages.TryGetValue(foundObject, out var messages))
                                {
                                    messages = [];
                                    specificMessages[foundObject] = messages;
                                }
                                messages.Add(message);
                                found = true;
                            }
                        }
                    }
                }
            }

            if (!found)
            {
                generalMessages.Add(message);
            }
        }

        var sb = new StringBuilder();
        sb.AppendLine("Scripts contains some compilation errors!");
        sb.AppendLine();
        if (generalMessages.Count > 0)
        {
            sb.AppendLine("General:");
            foreach (var message in generalMessages)
            {
                sb.AppendLine($" - {message}");
            }
            sb.AppendLine();
        }
        // Specific sections are ordered by object Code, and each is headed by the object's runtime
        // type name.
        foreach (var item in specificMessages.OrderBy(x => x.Key.Code))
        {
            sb.AppendLine();
            sb.AppendLine($"[{item.Key.GetType().Name}] {item.Key.Code}:");
            foreach (var message in item.Value)
            {
                sb.AppendLine($" - {message}");
            }
        }

        return new BoardScriptingException(sb.ToString());
    }

    public object? GetMqttListenerScript(MqttListener mqttListener)
    {
        return null;
    }

    public object? GetMqttPublisherScript(MqttPublisher mqttPublisher)
    {
        return null;
    }

    public Task<object?> ExecuteFunctionNodeScriptAsync(FunctionNodeScriptParameter parameter, CancellationToken cancellationToken = default)
    {
        // Thrown when no function node script was compiled into this executor, including after
        // Dispose.
        if (functionNodeScripting == null)
            throw new InvalidOperationException($"Script executor was created without {nameof(FunctionNode)}s! Compiled script for {nameof(FunctionNode)} '{parameter.FunctionNode}' was not found!");

        return functionNodeScripting.ExecuteAsync(parameter, cancellationToken);
    }

    public Task<object?> ExecuteMqttListenerScriptAsync(MqttListenerScriptParameter parameter, CancellationToken cancellationToken = default)
    {
        if (mqttListenerScripting == null)
            throw new InvalidOperationException($"Script executor was created without {nameof(MqttListener)}s! Compiled script for {nameof(MqttListener)} '{parameter.MqttListener}' was not found!");

        return mqttListenerScripting.ExecuteAsync(parameter, cancellationToken);
    }

    public Task ExecuteMqttPublisherScriptAsync(MqttPublisherScriptParameter parameter, CancellationToken cancellationToken = default)
    {
        if (mqttPublisherScripting == null)
            throw new InvalidOperationException($"Script executor was created without {nameof(MqttPublisher)}s! Compiled script for {nameof(MqttPublisher)} '{parameter.MqttPublisher}' was not found!");

        return mqttPublisherScripting.ExecuteAsync(parameter, cancellationToken);
    }

    /// <summary>
    /// All references to generated types and to the assembly are cleared first, because a
    /// collectible context can only be collected once nothing refers to its contents. Unload runs
    /// on a local copy after the property is nulled, so a second Dispose finds no context.
    /// </summary>
    public void Dispose()
    {
        Objects.Clear();

        functionNodeScripting = null;
        mqttListenerScripting = null;
        mqttPublisherScripting = null;

        GeneratedAssembly = null;
        var ctx = AssemblyLoadContext;
        AssemblyLoadContext = null;
        ctx?.Unload();

        GC.SuppressFinalize(this);
    }

    public static ScriptExecutor Create(MonitoringBoardInstance instance, bool useGuids = false)
    {
        // The board instance's Guid in 'N' format, 32 hex digits without hyphens, becomes Id and
        // is passed to both the load context and the compiler.
        var manager = new ScriptExecutor(instance.Guid.ToString("N"));

        manager.InitScripts(instance.ProcessingNodes.OfType<IScriptObject>(), useGuids);

        return manager;
    }

    /// <summary>
    /// Try to compile the scripts of the passed instance. If there is any problem with the scripts, will throw an exception
    /// </summary>
    /// <param name="instance"></param>
    public static void ValidateScripts(MonitoringBoardInstance instance)
    {
        var scriptObjects = instance.ProcessingNodes.OfType<IScriptObject>();

        // Unlike Create, validation always builds with useGuids set to true.
        ValidateScripts(scriptObjects);
    }

    /// <summary>
    /// Try to compile the scripts of the passed instance. If there is any problem with the scripts, will throw an exception
    /// </summary>
    /// <param name="nodes"></param>
    public static void ValidateScripts(IEnumerable<IScriptObject> nodes, string? managerId = null)
    {
        try
        {
            // A fresh Guid keeps each validation's load context distinct when no id is given.
            managerId ??= Guid.NewGuid().ToString("N");

            // 'using' disposes the throwaway executor, so its context is unloaded even when
            // compilation fails.
            using var manager = new ScriptExecutor(managerId);
            manager.InitScripts(nodes, true);
        }
        catch (BoardScriptingException ex)
        {
            // Compilation errors reach the caller as a user-facing validation error with code
            // 1000; other exceptions pass through unchanged.
            throw ModelValidationException.User(ex.Message, errorCode: 1000);
        }
    }

}
