/*
 * Turns user-written script bodies into one C# source text, compiles it into a collectible load
 * context, and runs the resulting executors when XPO objects and sessions raise events. Compile
 * groups ScriptDefinition records by ScriptEvent and writes one executor subclass per group. That
 * subclass's Execute or ExecuteAsync switches on the script Guid, and Compile adds each script to
 * that event's ScriptExecutorCache. After compilation, every cache receives the assembly through
 * FillExecutor. The internal Execute methods read the cache for an event and call its executor
 * once per script, passing failures to HandleExecuteError. Compile can succeed once per instance,
 * and Dispose unloads the load context.
 */
using VELTETOR.Enterprise.Logging;
using VELTETOR.Enterprise.Scripting;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.BusinessModelling.Scripting.Core;
using VELTETOR.Utils;
using VELTETOR.Utils.Exceptions;
using VELTETOR.Utils.Logging;
using global::DevExpress.Xpo;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace VELTETOR.Enterprise.BusinessModelling.Scripting
{
    public class ScriptingContext : IDisposable
    {

        /// <summary>
        /// Splits References text into one namespace per line; only the current platform's line
        /// ending counts as a break.
        /// </summary>
        private static readonly string[] separator = new string[] { Environment.NewLine };

        private readonly ScriptingOptions _options;

        /// <summary>
        /// Becomes true only once CompileAssembly returns an assembly. When Compile returns early
        /// because there is nothing to compile, it stays false and Compile may be called again.
        /// </summary>
        public bool IsCompiled
        {
            get
            {
                return CompiledAssembly != null;
            }
        }

        /// <summary>
        /// Collectible and owned by this instance, so Dispose can release the compiled script
        /// assembly with it.
        /// </summary>
        private AssemblyLoadContext AssemblyLoadContext { get; set; }

        public ScriptingOptions Options
        { get { return _options; } }

        private Assembly CompiledAssembly { get; set; }

        /// <summary>
        /// The full generated source passed to the compiler; null until Compile reaches
        /// compilation.
        /// </summary>
        public string CompiledAssemblyCode { get; private set; }

        /// <summary>
        /// A fresh Guid in N format for each compile, so each generated assembly gets its own name.
        /// </summary>
        public string CompiledAssemblyName { get; private set; }

        public string CompiledAssemblyNameSpace { get; private set; }

        /// <summary>
        /// One cache per ScriptEvent. Compile appends to its Scripts list and later fills its
        /// executor, and the matching Execute method reads both. Only the QuartzJob cache is used
        /// through an asynchronous executor.
        /// </summary>
        private ScriptExecutorCache<ObjectOnSavingExecutor> OnSavingCache { get; set; } = new ScriptExecutorCache<ObjectOnSavingExecutor>();
        private ScriptExecutorCache<SessionAfterCommitScriptExecutor> AfterCommitCache { get; set; } = new ScriptExecutorCache<SessionAfterCommitScriptExecutor>();
        private ScriptExecutorCache<SessionBeforeCommitScriptExecutor> BeforeCommitCache { get; set; } = new ScriptExecutorCache<SessionBeforeCommitScriptExecutor>();
        private ScriptExecutorCache<ObjectOnSavedExecutor> OnSavedCache { get; set; } = new ScriptExecutorCache<ObjectOnSavedExecutor>();
        private ScriptExecutorCache<ObjectOnDeletingExecutor> OnDeletingCache { get; set; } = new ScriptExecutorCache<ObjectOnDeletingExecutor>();
        private ScriptExecutorCache<ObjectOnChangedExecutor> OnChangedCache { get; set; } = new ScriptExecutorCache<ObjectOnChangedExecutor>();
        private ScriptExecutorCache<ObjectAfterConstructionExecutor> AfterConstructionCache { get; set; } = new ScriptExecutorCache<ObjectAfterConstructionExecutor>();
        private ScriptExecutorCache<ObjectValidationExecutor> ValidationCache { get; set; } = new ScriptExecutorCache<ObjectValidationExecutor>();
        private ScriptExecutorCache<QuartzScriptExecutor> QuartzCache { get; set; } = new ScriptExecutorCache<QuartzScriptExecutor>();

        /// <param name="options">Can be empty</param>
        public ScriptingContext(ScriptingOptions options)
        {
            // Options may be the empty instance, but never null.
            ElrivioArgumentException.ThrowIfNull(options, nameof(options));

            _options = options;
            // Named with a new Guid, so each context gets a distinct load context that Dispose can
            // unload on its own.
            AssemblyLoadContext = new AssemblyLoadContext(Guid.NewGuid().ToString(), isCollectible: true);
        }

        public void Compile(ScriptDefinition[] scripts, ScriptComponentDefinition[] components, Assembly entryAssembly = null)
        {
            // A context compiles once; new or changed scripts need a new ScriptingContext, for
            // example one passed to ScriptingOptions.SetContext.
            if (IsCompiled)
                throw new InvalidOperationException("Context was already compiled!");

            // With no scripts and no components, nothing is generated and IsCompiled stays false.
            // With components only, the source still compiles and holds just those components.
            if (scripts.Length == 0 && (components == null || components.Length == 0))
                return;

            StringBuilder builder = new StringBuilder(2000);
            HashSet<string> usings = GetUsings(scripts, components);
            // Every generated executor class and every component lives in this namespace, which is
            // also passed to FillExecutor.
            string nameSpace = "_ESENT.Scripting.Core";

            #region USING
            // Using directives must precede the file-scoped namespace line, so they are written
            // first, in sorted order.
            foreach (string @using in usings.Order())
            {
                builder.AppendLine($"using {@using};");
            }

            builder.AppendLine();

            #endregion //USING

            #region NAMESPACE
            // Everything appended after this file-scoped declaration, component Content included,
            // belongs to this namespace; imports belong in References, which GetUsings gathers
            // into the header.
            builder.AppendLine($"namespace {nameSpace};");
            #endregion //NAMESPACE

            #region CUSTOM COMPONENTS
            FillCustomComponents(builder, components);
            #endregion //CUSTOM COMPONENTS

            // One executor class per ScriptEvent present in scripts; events without scripts get no
            // generated class.
            foreach (var scriptGroup in scripts.GroupBy(x => x.ScriptEvent))
            {
                string className = null;
                string classImplementation = null;
                string eventType = null;
                string eventExecute = null;

                List<ScriptDefinition> scriptCollection = null;

                // Each case sets four things: the base class, the parameter list of the generated
                // methods (eventType), the argument list used to call them (eventExecute), and the
                // cache that receives the group's scripts. These parameter names are the
                // identifiers a script body can use.
                switch (scriptGroup.Key)
                {
                    case ScriptEvent.SessionBeforeCommitTransaction:
                        {
                            className = nameof(SessionBeforeCommitScriptExecutor);
                            eventType = $"{nameof(IElrivioSession)} session, {nameof(SessionManipulationEventArgs)} e";
                            eventExecute = "session, e";
                            scriptCollection = BeforeCommitCache.Scripts;
                            break;
                        }
                    case ScriptEvent.SessionAfterCommitTransaction:
                        {
                            className = nameof(SessionAfterCommitScriptExecutor);
                            eventType = $"{nameof(IElrivioSession)} session, {nameof(SessionManipulationEventArgs)} e";
                            eventExecute = "session, e";
                            scriptCollection = AfterCommitCache.Scripts;
                            break;
                        }
                    case ScriptEvent.ObjectAfterConstruction:
                        {
                            className = nameof(ObjectAfterConstructionExecutor);
                            eventType = $"{nameof(ElrivioBaseObject)} targetObject";
                            eventExecute = "targetObject";
                            scriptCollection = AfterConstructionCache.Scripts;
                            break;
                        }
                    case ScriptEvent.ObjectOnChanged:
                        {
                            className = nameof(ObjectOnChangedExecutor);
                            eventType = $"{nameof(ElrivioBaseObject)} targetObject, string propertyName, object oldValue, object newValue";
                            eventExecute = "targetObject, propertyName, oldValue, newValue";
                            scriptCollection = OnChangedCache.Scripts;
                            break;
                        }
                    case ScriptEvent.ObjectOnSaving:
                        {
                            className = nameof(ObjectOnSavingExecutor);
                            eventType = $"{nameof(ElrivioBaseObject)} targetObject";
                            eventExecute = "targetObject";
                            scriptCollection = OnSavingCache.Scripts;
                            break;
                        }
                    case ScriptEvent.ObjectOnSaved:
                        {
                            className = nameof(ObjectOnSavedExecutor);
                            eventType = $"{nameof(ElrivioBaseObject)} targetObject";
                            eventExecute = "targetObject";
                            scriptCollection = OnSavedCache.Scripts;
                            break;
                        }
                    case ScriptEvent.ObjectOnDeleting:
                        {
                            className = nameof(ObjectOnDeletingExecutor);
                            eventType = $"{nameof(ElrivioBaseObject)} targetObject";
                            eventExecute = "targetObject";
                            scriptCollection = OnDeletingCache.Scripts;
                            break;
                        }
                    case ScriptEvent.ObjectOnCodeExtendedValidation:
                        {
                            className = nameof(ObjectValidationExecutor);
                            eventType = $"{nameof(ElrivioBaseObject)} targetObject";
                            eventExecute = "targetObject";
                            scriptCollection = ValidationCache.Scripts;
                            break;
                        }
                    case ScriptEvent.QuartzJob:
                        {
                            className = nameof(QuartzScriptExecutor);
                            eventType = $"{nameof(IUnitOfWorkFactory)} factory, System.Threading.CancellationToken cancellationToken";
                            eventExecute = "factory, cancellationToken";
                            scriptCollection = QuartzCache.Scripts;
                            break;
                        }
                }

                builder.AppendLine();
                // Example: an ObjectOnSaving group yields ObjectOnSavingExecutorCore :
                // ObjectOnSavingExecutor, which overrides Execute(ElrivioBaseObject targetObject,
                // string scriptCode, string scriptIdentifier).
                builder.AppendLine($"public class {className}Core : {className}");
                builder.AppendLine("{");

                // Only QuartzJob scripts are generated as async methods awaited in turn; every
                // other event gets a synchronous Execute.
                bool async = scriptGroup.Key == ScriptEvent.QuartzJob;

                if (async)
                    builder.AppendLine($"    public override async System.Threading.Tasks.Task ExecuteAsync({eventType}, string scriptCode, string scriptIdentifier)");
                else
                    builder.AppendLine($"    public override void Execute({eventType}, string scriptCode, string scriptIdentifier)");

                builder.AppendLine("    {");
                // Callers pass scriptIdentifier as script.Guid.ToString("N"), and the case labels
                // use the same N format (32 hex digits, no hyphens), so both sides must keep it. A
                // Guid repeated within one event would give duplicate case labels and method names
                // and fail compilation.
                builder.AppendLine("        switch(scriptIdentifier)");
                builder.AppendLine("        {");

                foreach (var script in scriptGroup)
                {
                    builder.AppendLine($"            case \"{script.Guid:N}\": ");
                    builder.AppendLine("                {");

                    if (async)
                        builder.AppendLine($"                    await Execute_{script.Guid:N}_Async({eventExecute}).ConfigureAwait(false);");
                    else
                        builder.AppendLine($"                    Execute_{script.Guid:N}({eventExecute});");
                    builder.AppendLine("                    break;");
                    builder.AppendLine("                }");
                }

                // An identifier with no case throws inside the generated class; scriptCode is used
                // only in this message.
                builder.AppendLine($"            default: ");
                builder.AppendLine("                {");
                // The doubled braces emit {scriptCode}, so the generated code interpolates the
                // runtime value, not this method's.
                builder.AppendLine($"                    throw new System.InvalidOperationException($\"Script with code {{scriptCode}} was not compiled!\");");
                builder.AppendLine("                }");

                builder.AppendLine("        }");
                builder.AppendLine("    }");

                // Each body becomes a private static method named after its Guid with the event's
                // parameters, so SourceCode must be statements valid inside a method, or inside an
                // async method for QuartzJob.
                foreach (var script in scriptGroup)
                {
                    builder.AppendLine();

                    if (async)
                        builder.AppendLine($"    private static async System.Threading.Tasks.Task Execute_{script.Guid:N}_Async({eventType})");
                    else
                        builder.AppendLine($"    private static void Execute_{script.Guid:N}({eventType})");

                    builder.AppendLine("    {");
                    // All scripts share one source text, so a compile error in any body makes
                    // CompileAssembly fail for every script.
                    builder.AppendLine(script.SourceCode);
                    builder.AppendLine("    }");

                    // GroupBy keeps input order within a group, so the Scripts list holds scripts
                    // in input order; the commit methods run them in that order.
                    scriptCollection.Add(script);
                }
                builder.AppendLine("}");
            }

            CompiledAssemblyCode = builder.ToString();
            CompiledAssemblyName = Guid.NewGuid().ToString("N");
            CompiledAssemblyNameSpace = nameSpace;

            // IsCompiled turns true only when this returns an assembly; if it throws, the caches
            // already hold the scripts added above.
            CompiledAssembly = Options.Compiler.CompileAssembly(CompiledAssemblyCode, CompiledAssemblyName, AssemblyLoadContext, entryAssembly);

            // Every cache gets the assembly and namespace, including caches whose event had no
            // scripts in this compile.
            OnSavingCache.FillExecutor(CompiledAssembly, nameSpace);
            OnSavedCache.FillExecutor(CompiledAssembly, nameSpace);
            OnDeletingCache.FillExecutor(CompiledAssembly, nameSpace);
            OnChangedCache.FillExecutor(CompiledAssembly, nameSpace);
            AfterConstructionCache.FillExecutor(CompiledAssembly, nameSpace);
            BeforeCommitCache.FillExecutor(CompiledAssembly, nameSpace);
            AfterCommitCache.FillExecutor(CompiledAssembly, nameSpace);
            ValidationCache.FillExecutor(CompiledAssembly, nameSpace);
            QuartzCache.FillExecutor(CompiledAssembly, nameSpace);
        }

        /// <summary>
        /// Null components add nothing; an empty array still writes the region markers with nothing
        /// between them.
        /// </summary>
        private void FillCustomComponents(StringBuilder builder, ScriptComponentDefinition[] components)
        {
            if (components != null)
            {
                builder.AppendLine();
                builder.AppendLine("#region CUSTOM COMPONENTS");

                foreach (var component in components)
                {
                    builder.AppendLine();
                    builder.AppendLine(component.Content);
                }

                builder.AppendLine("#endregion // CUSTOM COMPONENTS");
            }
        }

        /// <summary>
        /// Returns a fixed base set plus every non-blank line of the scripts' and components'
        /// References; the HashSet keeps a namespace named by several scripts once. For example,
        /// the two lines "using System.Text;" and "System.Linq" add System.Text and System.Linq.
        /// The generated wrapper writes its System types fully qualified, and scripts add the
        /// System namespaces they need through References.
        /// </summary>
        public HashSet<string> GetUsings(ScriptDefinition[] scripts, ScriptComponentDefinition[] components)
        {
            HashSet<string> usings = new HashSet<string>(20)
            {
                "VELTETOR.Enterprise",
                // The generated executors name ElrivioBaseObject and SessionManipulationEventArgs
                // without a namespace.
                "VELTETOR.Enterprise.BusinessModelling",
                "DevExpress.Xpo",
                "VELTETOR.Enterprise.Xpo",
                "System.Reflection",
                "VELTETOR.Utils",
                "VELTETOR.Enterprise.Xpo.BusinessModelling.Scripting.Core"
            };

            // Scripts with null or whitespace References are skipped; the scripts array itself
            // must not be null.
            foreach (var script in scripts.Where(x => !String.IsNullOrWhiteSpace(x.References)))
            {
                foreach (var use in script.References.Split(ScriptingContext.separator, StringSplitOptions.RemoveEmptyEntries))
                {
                    // A line such as "using System.Text" becomes "System.Text". Blank lines become
                    // null and are skipped. A trailing semicolon is removed.
                    var targetUsing = use.TrimStart("using ").TrimToNull()?.TrimEnd(';').TrimToNull();

                    if (targetUsing is not null)
                        usings.Add(targetUsing);
                }
            }

            // Components may be null or empty here, unlike scripts.
            if (components is not null && components.Length > 0)
            {
                foreach (var component in components.Where(x => !string.IsNullOrWhiteSpace(x.References)))
                {
                    foreach (var use in component.References.Split(ScriptingContext.separator, StringSplitOptions.RemoveEmptyEntries))
                    {
                        var targetUsing = use.TrimStart("using ").TrimToNull()?.TrimEnd(';').TrimToNull();

                        if (targetUsing is not null)
                            usings.Add(targetUsing);
                    }
                }
            }

            return usings;
        }

        /// <summary>
        /// Clears the assembly reference and disposes the caches before unloading, because a
        /// collectible load context is only released once nothing refers to its assembly. The
        /// null-conditional call means a second Dispose does not unload again.
        /// </summary>
        public void Dispose()
        {
            CompiledAssembly = null;
            OnSavingCache.Dispose();
            OnSavedCache.Dispose();
            OnDeletingCache.Dispose();
            OnChangedCache.Dispose();
            AfterConstructionCache.Dispose();
            BeforeCommitCache.Dispose();
            AfterCommitCache.Dispose();
            ValidationCache.Dispose();
            QuartzCache.Dispose();

            AssemblyLoadContext?.Unload();
            AssemblyLoadContext = null;
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs every before-commit script in list order, with no per-type filter, because session
        /// events have no target object. A failure goes to HandleExecuteError, and the loop goes on
        /// unless that rethrows.
        /// </summary>
        internal void ExecuteSessionBeforeCommit(IElrivioSession session, SessionManipulationEventArgs e)
        {
            if (BeforeCommitCache != null && BeforeCommitCache.Scripts.Count > 0)
                foreach (var script in BeforeCommitCache.Scripts)

                    try
                    {
                        BeforeCommitCache.Executor.Execute(session, e, script.Code, script.Guid.ToString("N"));
                    }
                    catch (Exception ex)
                    {
                        HandleExecuteError(script, ex);
                    }
        }

        /// <summary>
        /// Same pattern as the before-commit path, for after-commit scripts.
        /// </summary>
        internal void ExecuteSessionAfterCommit(IElrivioSession session, SessionManipulationEventArgs e)
        {
            if (AfterCommitCache.Scripts.Count > 0)
                foreach (var script in AfterCommitCache.Scripts)

                    try
                    {
                        AfterCommitCache.Executor.Execute(session, e, script.Code, script.Guid.ToString("N"));
                    }
                    catch (Exception ex)
                    {
                        HandleExecuteError(script, ex);
                    }
        }

        /// <summary>
        /// Per-object events pass their own cache to ExecuteObjectScripts; OnChanged has its own
        /// method because its executor takes extra arguments.
        /// </summary>
        internal void ExecuteOnDeleting(ElrivioBaseObject obj)
        {
            ExecuteObjectScripts(OnDeletingCache, obj);
        }

        internal void ExecuteOnSaving(ElrivioBaseObject obj)
        {
            ExecuteObjectScripts(OnSavingCache, obj);
        }

        internal void ExecuteOnSaved(ElrivioBaseObject obj)
        {
            ExecuteObjectScripts(OnSavedCache, obj);
        }

        internal void ExecuteAfterConstruction(ElrivioBaseObject obj)
        {
            ExecuteObjectScripts(AfterConstructionCache, obj);
        }

        internal void ExecuteCodeValidation(ElrivioBaseObject obj)
        {
            ExecuteObjectScripts(ValidationCache, obj);
        }

        /// <summary>
        /// Returns at once when the event has no scripts. Otherwise it runs only the scripts the
        /// cache returns for the object's runtime class, obj.ClassInfo.ClassType. Each script runs
        /// in its own try, so a logged failure does not stop later ones.
        /// </summary>
        private void ExecuteObjectScripts<T>(ScriptExecutorCache<T> cache, ElrivioBaseObject obj)
            where T : class, IObjectScriptExecutor
        {
            if (cache.Scripts.Count <= 0)
                return;

            ScriptDefinition[] matchingScripts = cache.GetScriptsForType(obj.ClassInfo.ClassType);

            if (matchingScripts.Length == 0)
                return;

            foreach (var script in matchingScripts)
                try
                {
                    cache.Executor.Execute(obj, script.Code, script.Guid.ToString("N"));
                }
                catch (Exception ex)
                {
                    HandleExecuteError(script, ex);
                }
        }

        /// <summary>
        /// Same flow as ExecuteObjectScripts, but it also forwards the property name and its old
        /// and new values to the executor.
        /// </summary>
        internal void ExecuteOnChanged(ElrivioBaseObject obj, string propertyName, object oldValue, object newValue)
        {
            if (OnChangedCache.Scripts.Count <= 0)
                return;

            ScriptDefinition[] matchingScripts = OnChangedCache.GetScriptsForType(obj.ClassInfo.ClassType);

            if (matchingScripts.Length == 0)
                return;

            foreach (var script in matchingScripts)
                try
                {
                    OnChangedCache.Executor.Execute(obj, propertyName, oldValue, newValue, script.Code, script.Guid.ToString("N"));
                }
                catch (Exception ex)
                {
                    HandleExecuteError(script, ex);
                }
        }

        /// <summary>
        /// Unlike the event paths, this runs one script chosen by Guid and never swallows errors. A
        /// missing script, a wrong event or any failure while running, cancellation included,
        /// surfaces as InvalidOperationException; the last case wraps the original exception.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public async Task ExecuteQuartzJob(IUnitOfWorkFactory factory, Guid scriptCode, string scriptName, CancellationToken cancellationToken = default)
        {
            // Searches only the QuartzJob cache filled by Compile; before Compile, or for a Guid
            // that was not compiled, the script is not found.
            var script = QuartzCache.Scripts.FirstOrDefault(x => x.Guid == scriptCode);

            if (script is null)
                throw new InvalidOperationException($"Script '{scriptName}' with Guid {scriptCode} was not found.");

            if (script.ScriptEvent != ScriptEvent.QuartzJob)
                throw new InvalidOperationException($"Script must have event of type '{nameof(ScriptEvent.QuartzJob)}' (Script Guid: {scriptCode} Name: {script.Name})");

            try
            {
                await QuartzCache.Executor.ExecuteAsync(factory, cancellationToken, script.Code, script.Guid.ToString("N")).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException($"Error while executing script {script.Name} (Code: {scriptCode}).", ex);
            }
        }

        /// <summary>
        /// Exceptions marked ResponsibleActor.User, either directly or as the immediate inner
        /// exception, are rethrown to the caller; anything else is logged at Debug level and
        /// swallowed. When the outer exception carries a non-User actor, the inner one is not
        /// examined.
        /// </summary>
        private static void HandleExecuteError(ScriptDefinition script, Exception ex)
        {
            if (ex is IResponsibleActorException responsibleActorException)
            {
                if (responsibleActorException.Actor == ResponsibleActor.User)
                    throw ex;
            }
            else if (ex.InnerException is IResponsibleActorException innerException && innerException.Actor == ResponsibleActor.User)
            {
                // The inner exception itself is thrown, so the caller sees the user-facing error
                // without its wrapper.
                throw ex.InnerException;
            }

            // Puts the event, name and Code on separate lines and attaches the exception to the
            // log entry.
            ElrivioLogger.Get(typeof(ScriptingContext)).LogDebug(ElrivioLogSections.SCRIPTING, ex, string.Format("Executing script - ERROR.{0}Script Event: {1}{0}Script Name: {2}{0}Script Code: {3}",
                                                                                    Environment.NewLine,
                                                                                    script.ScriptEvent,
                                                                                    script.Name,
                                                                                    script.Code));
        }
    }
}
