/*
 * Carries the compiler, script loader and entry assembly, or an empty instance with all three
 * null, and owns the current ScriptingContext. Replacing or clearing the context disposes the
 * previous one, which unloads its compiled assembly.
 */
using VELTETOR.Enterprise.Scripting;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using VELTETOR.Utils.Exceptions;
using System;
using System.ComponentModel;
using System.Reflection;

namespace VELTETOR.Enterprise.BusinessModelling.Scripting
{
    public class ScriptingOptions : IDisposable
    {

        public bool IsEmpty
        {
            get;
        }

        public bool HasContext
        {
            get; private set;
        }

        public IScriptingCompiler Compiler
        {
            get;
        }

        public IScriptLoader Loader
        {
            get;
        }

        public Assembly EntryAssembly
        {
            get;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public ScriptingContext Context
        {
            get; private set;
        }

        /// <summary>
        /// Empty
        /// </summary>
        public ScriptingOptions()
        {
            // Only this constructor sets IsEmpty; Compiler, Loader and EntryAssembly stay null.
            IsEmpty = true;
        }

        /// <summary>
        /// Disposes the previous context first, so nothing should keep using it after a new one is
        /// set.
        /// </summary>
        public void SetContext(ScriptingContext context)
        {
            Context?.Dispose();
            Context = context;
            HasContext = context != null;
        }

        public void ClearContext()
        {
            this.SetContext(null);
        }

        public ScriptingOptions(IScriptingCompiler compiler, IScriptLoader loader, Assembly entryAssembly)
        {
            ElrivioArgumentException.ThrowIfNull(compiler, nameof(compiler));
            ElrivioArgumentException.ThrowIfNull(loader, nameof(loader));
            ElrivioArgumentException.ThrowIfNull(entryAssembly, nameof(entryAssembly));

            Compiler = compiler;
            Loader = loader;
            EntryAssembly = entryAssembly;
        }

        /// <summary>
        /// Explicit implementation: callers need an IDisposable reference or a using statement, and
        /// disposing also disposes the context.
        /// </summary>
        void IDisposable.Dispose()
        {
            Context?.Dispose();
            Context = null;
            GC.SuppressFinalize(this);
        }
    }
}
