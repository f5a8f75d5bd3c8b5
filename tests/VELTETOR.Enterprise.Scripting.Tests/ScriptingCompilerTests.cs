/*
 * Tests the scripting compiler: compiling C# source into an assembly that can use the host
 * assembly, loading it into a collectible context, reporting compile errors and bad arguments, and
 * gathering references. CompileAssembly wraps its failures in InvalidOperationException, except
 * when references are passed by hand, where the compilation error escapes unwrapped.
 */
using System.Reflection;
using System.Runtime.Loader;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Scripting;
using VELTETOR.Enterprise.Scripting;
using VELTETOR.Enterprise.Scripting.Compiler;
using VELTETOR.Utils;
using Xunit;

// Mono (net48) can crash when test classes load assemblies at the same time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace VELTETOR.Enterprise.Scripting.Tests;

/// <summary>
/// A type of the host assembly that scripts may use.
/// </summary>
public static class ScriptHost
{
    /// <summary>
    /// Scripts read this through its full name, which proves the host assembly is referenced.
    /// </summary>
    public static int Factor => 3;
}

public class ScriptingCompilerTests
{
    private static readonly Assembly Host = typeof(ScriptingCompilerTests).Assembly;

    [Fact]
    public void Compiled_script_method_runs()
    {
        IScriptingCompiler compiler = new ScriptingCompiler();
        // Caches the host's referenced assemblies before the compile that names the same host.
        compiler.CacheReferencedAssemblies(Host);
        // Collectible so the compiled script assembly can be unloaded at the end.
        var context = new AssemblyLoadContext("script-test", isCollectible: true);
        const string code = """
            using System.Linq;
            namespace Scripts
            {
                public static class Calculator
                {
                    public static int Run(int[] values) => values.Sum() * VELTETOR.Enterprise.Scripting.Tests.ScriptHost.Factor;
                }
            }
            """;

        // A fresh Guid suffix keeps each compiled assembly name unique.
        var assembly = compiler.CompileAssembly(code, "Scripts_" + Guid.NewGuid().ToString("N"), context, Host);
        var result = assembly.GetType("Scripts.Calculator")!.GetMethod("Run")!.Invoke(null, new object[] { new[] { 1, 2, 3 } });

        // The values sum to 1+2+3=6, and 6 times Factor 3 gives 18.
        Assert.Equal(18, result);
        context.Unload();
    }

    [Fact]
    public void Compile_error_is_reported_with_its_diagnostics()
    {
        IScriptingCompiler compiler = new ScriptingCompiler();
        const string code = "public class Broken { public int Get() => missingValue; }";

        // A null load context is accepted; the failure comes from the undeclared missingValue.
        var ex = Assert.Throws<InvalidOperationException>(() => compiler.CompileAssembly(code, "Broken_" + Guid.NewGuid().ToString("N"), null, Host));

        Assert.StartsWith("Error while compiling c# scripts", ex.Message);
        Assert.Contains("CS0103", ex.Message);
        // The wrapped inner exception keeps Roslyn's diagnostics, with CS0103 as an error.
        var compilationError = Assert.IsType<CompilationErrorException>(ex.InnerException);
        Assert.Contains(compilationError.Diagnostics, d => d.Id == "CS0103" && d.Severity == DiagnosticSeverity.Error);
    }

    /// <summary>
    /// Empty code, or a name of whitespace only, fails before compiling with an ArgumentException
    /// wrapped in InvalidOperationException.
    /// </summary>
    [Theory]
    [InlineData("", "Name")]
    [InlineData("public class A { }", " ")]
    public void Blank_code_or_name_is_rejected(string code, string name)
    {
        IScriptingCompiler compiler = new ScriptingCompiler();
        var ex = Assert.Throws<InvalidOperationException>(() => compiler.CompileAssembly(code, name, null, Host));

        Assert.IsAssignableFrom<ArgumentException>(ex.InnerException);
    }

    [Fact]
    public void Manual_references_replace_the_gathered_ones()
    {
        const string code = "public class UsesHost { public int Get() => VELTETOR.Enterprise.Scripting.Tests.ScriptHost.Factor; }";
        // Only the core library is referenced, so the host namespace cannot be resolved.
        var coreOnly = new[] { MetadataReference.CreateFromFile(typeof(object).Assembly.Location) };

        var ex = Assert.Throws<CompilationErrorException>(() => new ScriptingCompiler().CompileAssembly(code, "Manual_" + Guid.NewGuid().ToString("N"), null, Host, coreOnly, ElrivioPlatform.AnyCpu));

        Assert.Contains(ex.Diagnostics, d => d.Severity == DiagnosticSeverity.Error && d.GetMessage().Contains("VELTETOR"));
    }

    [Fact]
    public void Gathered_references_skip_excluded_assemblies()
    {
        var references = new ScriptingCompiler().GetReferencedAssemblies(Host);

        Assert.Contains(references, a => a.GetName().Name == "VELTETOR.Enterprise.Scripting");
        // The Roslyn compiler assemblies are left out of the gathered set.
        Assert.DoesNotContain(references, a => a.GetName().Name!.StartsWith("Microsoft.CodeAnalysis"));
    }
}
