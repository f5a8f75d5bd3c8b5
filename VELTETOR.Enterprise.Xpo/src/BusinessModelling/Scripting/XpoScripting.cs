/*
 * Turns scripting on and off and builds the compiled scripting context that is stored in
 * ScriptingOptions. Enabling compiles the static scripts and components, loaded through a new
 * session, only when no context exists or a rebuild is requested; otherwise it just sets the flag.
 * ValidateScripts compiles given definitions into a short-lived context without touching the
 * stored one. Clone shares the same options, so the clone and the original see one context.
 */
using System.ComponentModel;

using VELTETOR.Enterprise.Logging;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.BusinessModelling.Scripting;
using VELTETOR.Utils;
using VELTETOR.Utils.Exceptions;
using VELTETOR.Utils.Logging;

using Microsoft.Extensions.Logging;

namespace VELTETOR.Enterprise.BusinessModelling.Scripting;

public class XpoScripting
{
    public XpoScripting(IUnitOfWorkFactory uowFactory, ScriptingOptions options)
    {
        _unitOfWorkFactory = uowFactory;
        Options = options;
    }

    public bool IsEnabled { get; private set; }

    public ScriptingOptions Options { get; }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public XpoScripting Clone()
    {
        return new XpoScripting(_unitOfWorkFactory, Options) {
            IsEnabled = IsEnabled
        };
    }

    /// <summary>
    /// Checks once outside the lock to skip locking in the common case, and again inside it because
    /// another caller may have compiled meanwhile. Example: already enabled with a context and
    /// recreateCache false does nothing; not enabled but with a context only sets IsEnabled.
    /// </summary>
    public void Enable(bool throwExpcetionOnCompilationError = false, bool recreateCache = false)
    {
        if (!IsEnabled || !Options.HasContext || recreateCache)
        {
            lock (_lock)
            {
                if (!IsEnabled || !Options.HasContext || recreateCache)
                {
                    if (recreateCache || !Options.HasContext)
                    {
                        CompileScriptingContext(throwExpcetionOnCompilationError);
                    }

                    IsEnabled = true;
                }
            }
        }
    }

    /// <summary>
    /// Clears the context only on request; without that, a later Enable reuses the compiled
    /// context.
    /// </summary>
    public void Disable(bool clearCache = false)
    {
        IsEnabled = false;
        if (clearCache)
        {
            Options.ClearContext();
        }
    }

    private void ClearScriptingCacheCore()
    {
        if (Options.HasContext)
        {
            Options.ClearContext();
        }
    }

    private void CompileScriptingContext(bool throwExpcetionOnCompilationError)
    {
        // Throws before any session is opened when the options have not been set up.
        if (Options.IsEmpty)
        {
            throw new InvalidOperationException(
                "ScriptingOptions is not initialized! Override the CreateScriptingOptions method in the DataLayerFactory.");
        }

        Options.Compiler.CacheReferencedAssemblies(Options.EntryAssembly);

        using var session = _unitOfWorkFactory.CreateSession();
        // The existing context is dropped before the new one is compiled, so no earlier context
        // remains after a rebuild.
        ClearScriptingCacheCore();

        // The flag decides whether invalid scripts throw or are logged, both while loading and
        // while compiling.
        var invalidScriptMode = throwExpcetionOnCompilationError
                                        ? InvalidScriptMode.ThrowException
                                        : InvalidScriptMode.Log;
        var scriptDefinitions = Options.Loader.LoadScripts(session, invalidScriptMode, ScriptFilter.Static).ToArray();
        var componentDefinitions = Options.Loader.LoadScriptComponents(session, ScriptFilter.Static).ToArray();

        var scriptingContext = CompileScriptingContext(scriptDefinitions, componentDefinitions, invalidScriptMode);

        Options.SetContext(scriptingContext);
    }

    private ScriptingContext CompileScriptingContext(
        ScriptDefinition[]          scripts,
        ScriptComponentDefinition[] components,
        InvalidScriptMode           mode)
    {
        // On failure the partly built context is disposed. With ThrowException the error is
        // rethrown; with Log it is logged and null is returned.
        ScriptingContext context = new ScriptingContext(Options);
        try
        {
            context.Compile(scripts, components, Options.EntryAssembly);
        }
        catch (Exception ex)
        {
            context.Dispose();
            context = null;

            if (mode == InvalidScriptMode.ThrowException)
            {
                throw;
            }
            else if (mode == InvalidScriptMode.Log)
            {
                ElrivioLogger.Get(typeof(ScriptingManager))
                      .LogError(ElrivioLogSections.SCRIPTING, ex.InnerException ?? ex, "Error while creating scripting cache.");
            }
        }

        return context;
    }

    public bool ValidateScripts(
        ScriptDefinition[]          scripts,
        ScriptComponentDefinition[] components,
        bool                        throwModelValidationException = true)
    {
        try
        {
            using var ctx = CompileScriptingContext(scripts, components, InvalidScriptMode.ThrowException);

            return true;
        }
        catch (Exception ex)
        {
            if (throwModelValidationException)
            {
                throw ModelValidationException.User(ex.Message, ex);
            }

            return false;
        }
    }

    /// <summary>
    /// Static, so every instance, clones included, shares this lock.
    /// </summary>
    private static readonly object _lock = new object();
    private readonly        IUnitOfWorkFactory _unitOfWorkFactory;
}
