/*
 * Turns C# source text into a loaded Assembly with Roslyn. CompileAssembly validates its inputs,
 * CreateCompilation parses the code and gathers metadata references, and LoadAssembly emits the
 * image to memory and loads it. References come either from a caller-supplied list or from the
 * assemblies reachable from an entry assembly, minus those whose names match an unsupported
 * prefix. CacheReferencedAssemblies can build and store that reference set for each entry assembly
 * in a static cache shared by all instances. Without it, each compilation rebuilds the set.
 */
using VELTETOR.Enterprise.Logging;
using VELTETOR.Utils;
using VELTETOR.Utils.Assemblies;
using VELTETOR.Utils.Logging;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Emit;
using Microsoft.CodeAnalysis.Scripting;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Text;

namespace VELTETOR.Enterprise.Scripting.Compiler
{
    public class ScriptingCompiler : IScriptingCompiler
    {
        /// <summary>
        /// Serializes cache construction in CacheReferencedAssemblies so the reference scan for one
        /// entry assembly runs once even under concurrent calls; reads in CreateCompilation go
        /// through the ConcurrentDictionary without it.
        /// </summary>
        private static readonly object _lock = new object();
        /// <summary>
        /// Keyed by entry assembly and shared across all ScriptingCompiler instances; each
        /// AssemblyCache is fully filled before it is stored here, so readers do not see a partly
        /// built References dictionary.
        /// </summary>
        private static ConcurrentDictionary<Assembly, AssemblyCache> Cache { get; } = new ConcurrentDictionary<Assembly, AssemblyCache>();

        /// <summary>
        /// Tries the configured scripting entry assembly first, then AssemblyUtils.EntryAssembly,
        /// then AssemblyLoader.Instance.GetAssembly(); it throws only when all three are null.
        /// </summary>
        private static Assembly GetScriptingEntryAssembly()
        {
            var entryAssembly = ScriptingConfiguration.ScriptingEntryAssembly ?? AssemblyUtils.EntryAssembly ?? AssemblyLoader.Instance.GetAssembly();
            if(entryAssembly == null)
            {
                throw new InvalidOperationException($"EntryAssembly is null. In case of this exception please set assembly via {nameof(AssemblyLoader)}.{nameof(AssemblyLoader.Instance)}.{nameof(AssemblyLoader.Instance.GetAssembly)}().");
            }
            return entryAssembly;
        }

        /// <summary>
        /// Caches the referenced assemblies of the provided <see cref="Assembly"/>
        /// </summary>
        /// <remarks>
        /// If the provided assembly is null the configured scripting entry assembly, the entry assembly or AssemblyLoader.Instance.GetAssembly() is used.
        /// If that is also null an exception is thrown.
        /// </remarks>
        /// <exception cref="InvalidOperationException"/>
        public void CacheReferencedAssemblies(Assembly entryAssembly = null)
        {
            if(entryAssembly == null)
            {
                entryAssembly = GetScriptingEntryAssembly();
            }

            // Double-checked: the unlocked check skips the lock once an entry exists, and the
            // second check inside the lock stops a thread that waited on the lock from rebuilding
            // an entry another thread just stored.
            if(!Cache.ContainsKey(entryAssembly))
            {
                lock(_lock)
                {
                    if(!Cache.ContainsKey(entryAssembly))
                    {
                        var cache = new AssemblyCache
                        {
                            Main = new AssemblyReferenceCache
                            {
                                Assembly = entryAssembly,
                                Metadata = MetadataReference.CreateFromFile(entryAssembly.Location),
                                FullName = entryAssembly.GetName().FullName
                            }
                        };
                        // Walks the whole transitive reference graph first, then adds each found
                        // assembly's metadata one by one.
                        var assemblyIDs = GetReferencedAssemblies(entryAssembly);
                        foreach(var assemblyID in assemblyIDs)
                        {
                            AddAllReferencesToDictionary(cache, assemblyID.GetName());
                        }

                        // Stored only after every reference was added; if Assembly.Load or
                        // MetadataReference.CreateFromFile throws during the loop, nothing is
                        // stored and a later call starts over.
                        Cache[entryAssembly] = cache;
                    }
                }
            }
        }

        /// <summary>
        /// Compiles a <see cref="Assembly"/> out of the provided code
        /// </summary>
        /// <remarks>
        /// The assemblyname uniquely identifies the assembly in an <see cref="AssemblyLoadContext"/>.
        /// </remarks>
        /// <param name="assemblyCode">The code to create the <see cref="Compilation"/> from</param>
        /// <param name="assemblyName">The name which uniquely identifies the assembly in an <see cref="AssemblyLoadContext"/></param>
        /// <param name="context"><see cref="AssemblyLoadContext"/> to compile the scripts in.</param>
        /// <param name="entryAssembly">The <see cref="Assembly"/> whose referenced assemblies are used for the compilation</param>
        /// <exception cref="InvalidOperationException"/>
        public Assembly CompileAssembly(string assemblyCode, string assemblyName = "ScriptingCompilation", AssemblyLoadContext context = null, Assembly entryAssembly = null, ElrivioPlatform platform = ElrivioPlatform.x64)
        {
            try
            {
                // The explicit null in fifth position can only bind to the other overload's
                // IEnumerable<MetadataReference> parameter, not to this overload's
                // ElrivioPlatform, so this call does not recurse.
                return CompileAssembly(assemblyCode, assemblyName, context, entryAssembly, null, platform);
            }
            catch(Exception ex)
            {
                // Any exception, argument validation failures included, comes back as an
                // InvalidOperationException with the original as its inner exception.
                var sb = new StringBuilder();

                sb.AppendLine("Error while compiling c# scripts");
                // Only compilation failures get the extra listing, and it keeps error-severity
                // diagnostics only.
                if(ex is CompilationErrorException e)
                {
                    sb.AppendLine();
                    sb.AppendLine("Diagnostics:");
                    foreach(var diagnostic in e.Diagnostics.Where(x => x.Severity == DiagnosticSeverity.Error))
                    {
                        sb.AppendLine(diagnostic.ToString());
                    }
                }
                throw new InvalidOperationException(sb.ToString(), ex);
            }
        }

        /// <summary>
        /// Compiles a <see cref="Assembly"/> out of the provided code
        /// </summary>
        /// <remarks>
        /// The assemblyname uniquely identifies the assembly in an <see cref="AssemblyLoadContext"/>.
        /// If the provided manual references are not null all other references will be ignored.
        /// </remarks>
        /// <param name="assemblyCode">The code to create the <see cref="Compilation"/> from</param>
        /// <param name="assemblyName">The name which uniquely identifies the assembly in an <see cref="AssemblyLoadContext"/></param>
        /// <param name="context"><see cref="AssemblyLoadContext"/> to compile the scripts in.</param>
        /// <param name="entryAssembly">The <see cref="Assembly"/> whose referenced assemblies are used for the compilation</param>
        /// <param name="manualReferences">If manual references are set no other references are generated and its up to the caller to provide all needed assemblies</param>
        /// <exception cref="ElrivioArgumentException"/>
        /// <exception cref="InvalidOperationException"/>
        /// <exception cref="CompilationErrorException"/>
        public Assembly CompileAssembly(string assemblyCode, string assemblyName = "ScriptingCompilation", AssemblyLoadContext context = null, Assembly entryAssembly = null, IEnumerable<MetadataReference> manualReferences = null, ElrivioPlatform platform = ElrivioPlatform.x64)
        {
            // Validation runs before the entry assembly is resolved, so empty code fails with
            // ElrivioArgumentException rather than with the entry-assembly
            // InvalidOperationException.
            ElrivioArgumentException.ThrowIfNullOrWhiteSpace(assemblyCode, nameof(assemblyCode));
            ElrivioArgumentException.ThrowIfNullOrWhiteSpace(assemblyName, nameof(assemblyName));

            var compilation = CreateCompilation(assemblyCode, assemblyName, entryAssembly, manualReferences, platform);

            return LoadAssembly(compilation, context);
        }

        /// <summary>
        /// Builds a release-mode library compilation from one syntax tree. With manualReferences,
        /// those are the only references. Otherwise it uses the stored cache for the entry
        /// assembly, or on a miss builds an equivalent set for this call alone.
        /// </summary>
        private CSharpCompilation CreateCompilation(string code, string assemblyName, Assembly entryAssembly, IEnumerable<MetadataReference> manualReferences = null, ElrivioPlatform platform = ElrivioPlatform.x64)
        {
            var syntaxTree = CSharpSyntaxTree.ParseText(code);
            // The platform cast maps by underlying integer value, so ElrivioPlatform members have
            // to keep the numbering of Microsoft.CodeAnalysis.Platform. With overflow checks off,
            // script arithmetic wraps unless written in a checked context, and code that uses
            // unsafe fails to compile.
            var options = new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary)
                          .WithOptimizationLevel(OptimizationLevel.Release)
                          .WithAllowUnsafe(false)
                          .WithOverflowChecks(false)
                          .WithPlatform((Microsoft.CodeAnalysis.Platform)platform);

            // Resolved before the manual-reference branch, so a missing entry assembly throws even
            // when manualReferences is supplied.
            if(entryAssembly == null)
            {
                entryAssembly = GetScriptingEntryAssembly();
            }

            AssemblyCache cache = null;

            if(manualReferences != null)
            {
                return CSharpCompilation.Create(assemblyName)
                                        .WithOptions(options)
                                        .AddSyntaxTrees(syntaxTree)
                                        .AddReferences(manualReferences);
            }

            // A miss repeats the CacheReferencedAssemblies build without the lock and without
            // storing the result, so every call for an uncached entry assembly rescans the whole
            // reference graph.
            if(!Cache.TryGetValue(entryAssembly, out cache))
            {
                cache = new AssemblyCache
                {
                    Main = new AssemblyReferenceCache
                    {
                        Assembly = entryAssembly,
                        FullName = entryAssembly.GetName().FullName,
                        Metadata = MetadataReference.CreateFromFile(entryAssembly.Location)
                    }
                };

                var assemblyIDs = GetReferencedAssemblies(entryAssembly);

                foreach(var assemblyID in assemblyIDs)
                {
                    AddAllReferencesToDictionary(cache, assemblyID.GetName());
                }
            }

            // Main is added on its own because References holds only assemblies reached through
            // the reference scan.
            return CSharpCompilation.Create(assemblyName)
                                    .WithOptions(options)
                                    .AddSyntaxTrees(syntaxTree)
                                    .AddReferences(cache.Main.Metadata)
                                    .AddReferences(cache.References.Values.Select(x => x.Metadata));
        }

        /// <summary>
        /// Breadth-first walk from entryAssembly: each newly loaded assembly is queued so its own
        /// references are visited too, and assemblyNames keeps a full name from being loaded twice.
        /// For example, if the entry references A and B and both reference C, C is loaded once and
        /// the result is A, B, C. The entry assembly itself is added only if something references
        /// it.
        /// </summary>
        public List<Assembly> GetReferencedAssemblies(Assembly entryAssembly)
        {
            var assemblies = new List<Assembly>();
            var assemblyNames = new HashSet<string>();
            var queue = new Queue<Assembly>();

            var failed = false;
            var sb = new StringBuilder();

            queue.Enqueue(entryAssembly);

            while(queue.Count > 0)
            {
                var assembly = queue.Dequeue();
                foreach(var name in assembly.GetReferencedAssemblies())
                {
                    // Unsupported names are skipped before any load attempt, so their own
                    // references are not walked either.
                    if(!assemblyNames.Contains(name.FullName) && name.IsSupportedAssemblyNameForScripting())
                    {
                        try
                        {
                            var loadedAssembly = Assembly.Load(name);
                            queue.Enqueue(loadedAssembly);
                            // Recorded only after Assembly.Load succeeds; a name that fails stays
                            // unrecorded and is tried and listed again if another assembly also
                            // references it.
                            assemblyNames.Add(name.FullName);
                            assemblies.Add(loadedAssembly);
                        }
                        catch
                        {
                            // Load failures are gathered into one warning instead of stopping the
                            // scan; the result then lacks those assemblies and anything reachable
                            // only through them.
                            failed = true;
                            sb.AppendLine(name.FullName);
                        }                        
                    }
                }
            }

            if(failed)
            {
                ElrivioLogger.Get(this).LogWarning(ElrivioLogSections.SCRIPTING, $"ScriptingCompiler failed to load following assemblies: {Environment.NewLine}{sb}");
            }

            return assemblies;
        }

        /// <summary>
        /// Adds one assembly's metadata reference to cache.References under its full name, skipping
        /// empty or unsupported names and assemblies without a file location. Unlike in
        /// GetReferencedAssemblies, a failing Assembly.Load here is not caught and reaches the
        /// caller.
        /// </summary>
        private static void AddAllReferencesToDictionary(AssemblyCache cache, AssemblyName assemblyName)
        {
            if(string.IsNullOrWhiteSpace(assemblyName?.FullName) || !assemblyName.IsSupportedAssemblyNameForScripting())
            {
                return;
            }

            if(!cache.References.TryGetValue(assemblyName.FullName, out var cached))
            {
                cached = new AssemblyReferenceCache();
                cached.Assembly = Assembly.Load(assemblyName);
                cached.FullName = assemblyName.FullName;
                // An assembly without a file location, such as one loaded from a byte array,
                // cannot give a file-based metadata reference. It is left out, and nulling cached
                // also skips the nested step below.
                cached.Metadata = string.IsNullOrWhiteSpace(cached.Assembly.Location) ? null : MetadataReference.CreateFromFile(cached.Assembly.Location);
                if(cached.Metadata == null)
                {
                    cached = null;
                }
                else
                {
                    cache.References[assemblyName.FullName] = cached;
                }
            }

            // Only assemblies under the "VELTETOR.Enterprise.Persistent." prefix also get their
            // direct references added, and only one level deep.
            if(cached != null && assemblyName.FullName.StartsWith("VELTETOR.Enterprise.Persistent."))
            {
                // Also runs when the assembly was already cached. The ContainsKey check keeps
                // existing entries, and the Main comparison keeps the entry assembly out of
                // References because it is already added through Main.
                foreach(var referencedName in cached.Assembly.GetReferencedAssemblies())
                {
                    if(!cache.References.ContainsKey(referencedName.FullName) && cache.Main.FullName != referencedName.FullName && referencedName.IsSupportedAssemblyNameForScripting())
                    {
                        var referencedAssembly = Assembly.Load(referencedName);
                        // Same location rule as above: a referenced assembly without a file is
                        // skipped without notice.
                        if(!string.IsNullOrWhiteSpace(referencedAssembly.Location))
                        {
                            var referencedAssemblyCache = new AssemblyReferenceCache
                            {
                                FullName = referencedName.FullName,
                                Assembly = referencedAssembly,
                                Metadata = MetadataReference.CreateFromFile(referencedAssembly.Location)
                            };
                            cache.References[referencedName.FullName] = referencedAssemblyCache;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Emits the compilation into memory and loads the image into context when one is given,
        /// otherwise through Assembly.Load on a byte copy.
        /// </summary>
        private static Assembly LoadAssembly(Compilation compilation, AssemblyLoadContext context)
        {
            using var stream = new MemoryStream();

            var result = compilation.Emit(stream);
            // The message lists only error-severity diagnostics, while the exception carries every
            // diagnostic, warnings included.
            if(!result.Success)
            {
                var sb = new StringBuilder();
                sb.AppendLine($"Error occured while compiling c# scripts!");
                sb.AppendLine();

                foreach(var diagnostic in result.Diagnostics)
                {
                    if(diagnostic.Severity == DiagnosticSeverity.Error)
                    {
                        sb.AppendLine(diagnostic.ToString());
                    }
                }

                throw new CompilationErrorException(sb.ToString(), result.Diagnostics);
            }

            // Emit leaves the stream positioned at its end, and LoadFromStream reads from the
            // current position, so without rewinding it would read nothing; ToArray below copies
            // the whole buffer regardless of position.
            stream.Seek(0, SeekOrigin.Begin);

            if(context != null)
            {
                return context.LoadFromStream(stream);
            }
            else
            {
                return Assembly.Load(stream.ToArray());
            }
        }
    }
}
