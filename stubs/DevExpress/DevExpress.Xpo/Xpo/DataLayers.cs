// Stands in for DevExpress.Xpo (IDataLayer, SimpleDataLayer, ThreadSafeDataLayer of DevExpress XPO), written from this project's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.Helpers;
using DevExpress.Xpo.Metadata;

namespace DevExpress.Xpo
{
    /// <summary>Connects sessions to a data store: maps class metadata to tables and passes statements on.</summary>
    public interface IDataLayer : IDisposable, IDataLayerProvider
    {
        AutoCreateOption AutoCreateOption { get; }
        UpdateSchemaResult UpdateSchema(bool dontCreateIfFirstTableNotExist, params XPClassInfo[] types);
        SelectedData SelectData(params SelectStatement[] selects);
        ModificationResult ModifyData(params ModificationStatement[] dmlStatements);
    }

    public interface IDataLayerAsync : IDataLayer
    {
        Task<ModificationResult> ModifyDataAsync(CancellationToken cancellationToken, params ModificationStatement[] dmlStatements);
    }

    /// <summary>Common part of the data layers: the dictionary, the store and the tables already made sure of.</summary>
    public abstract class BaseDataLayer : IDataLayerAsync, ICommandChannel
    {
        private readonly HashSet<XPClassInfo> ensured = new HashSet<XPClassInfo>();
        private int ensuredVersion = -1;
        private IDataStore provider;

        protected BaseDataLayer(XPDictionary dictionary, IDataStore provider)
        {
            Dictionary = dictionary ?? XpoDefault.Dictionary;
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public XPDictionary Dictionary { get; }

        IDataLayer IDataLayerProvider.DataLayer => this;

        /// <summary>The data store behind the layer.</summary>
        public IDataStore ConnectionProvider => provider ?? throw new ObjectDisposedException(GetType().Name);

        public AutoCreateOption AutoCreateOption => ConnectionProvider.AutoCreateOption;

        protected abstract T Run<T>(Func<T> action);

        public virtual UpdateSchemaResult UpdateSchema(bool dontCreateIfFirstTableNotExist, params XPClassInfo[] types)
        {
            var tables = TablesOf(types);
            return Run(() => ConnectionProvider.UpdateSchema(dontCreateIfFirstTableNotExist, tables));
        }

        /// <summary>The tables of the classes and of the classes they refer to, each once.</summary>
        private DBTable[] TablesOf(IEnumerable<XPClassInfo> types)
        {
            var result = new List<DBTable>();
            var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var classInfo in types ?? Enumerable.Empty<XPClassInfo>())
            {
                if (classInfo == null || !classInfo.IsPersistent)
                {
                    continue;
                }

                foreach (var c in classInfo.PersistentChain)
                {
                    var table = c.Table;
                    if (table != null && names.Add(table.Name))
                    {
                        result.Add(table);
                    }
                }
            }

            return result.ToArray();
        }

        /// <summary>Creates the missing tables and columns of the classes once (again when the metadata grows).</summary>
        internal void EnsureSchema(IEnumerable<XPClassInfo> classInfos)
        {
            List<XPClassInfo> missing;
            lock (ensured)
            {
                if (ensuredVersion != Dictionary.Version)
                {
                    ensured.Clear();
                    ensuredVersion = Dictionary.Version;
                }

                missing = classInfos.Where(c => c != null && c.IsPersistent && !ensured.Contains(c)).Distinct().ToList();
            }

            if (missing.Count == 0)
            {
                return;
            }

            var withTypes = missing.ToList();
            withTypes.Add(Dictionary.GetClassInfo(typeof(XPObjectType)));
            UpdateSchema(false, withTypes.ToArray());
            lock (ensured)
            {
                foreach (var c in missing)
                {
                    ensured.Add(c);
                }
            }
        }

        public virtual SelectedData SelectData(params SelectStatement[] selects) => Run(() => ConnectionProvider.SelectData(selects));

        public virtual ModificationResult ModifyData(params ModificationStatement[] dmlStatements) => Run(() => ConnectionProvider.ModifyData(dmlStatements));

        public Task<ModificationResult> ModifyDataAsync(CancellationToken cancellationToken, params ModificationStatement[] dmlStatements)
        {
            cancellationToken.ThrowIfCancellationRequested();
            // In this stub the whole modification runs synchronously on the calling thread, and
            // the returned task has already completed; the token is checked once, before the call,
            // and not during the modification. In XPO, the task returned by this method can still
            // be running when the method returns.
            return Task.FromResult(ModifyData(dmlStatements));
        }

        /// <summary>Passes direct SQL to the store when it takes it; the in-memory store does not.</summary>
        public object Do(string command, object args)
        {
            if (ConnectionProvider is ICommandChannel channel)
            {
                return Run(() => channel.Do(command, args));
            }

            throw new NotSupportedException($"The data store {ConnectionProvider.GetType().Name} does not run direct SQL ({command}).");
        }

        public virtual void Dispose()
        {
            provider = null;
        }
    }

    /// <summary>A data layer for one thread at a time.</summary>
    public class SimpleDataLayer : BaseDataLayer
    {
        public SimpleDataLayer(IDataStore provider) : this(null, provider)
        {
        }

        public SimpleDataLayer(XPDictionary dictionary, IDataStore provider) : base(dictionary, provider)
        {
        }

        protected override T Run<T>(Func<T> action) => action();
    }

    /// <summary>A data layer many sessions on many threads share: calls to the store run one at a time.</summary>
    public class ThreadSafeDataLayer : BaseDataLayer
    {
        private readonly object sync = new object();

        public ThreadSafeDataLayer(IDataStore provider) : this(null, provider)
        {
        }

        public ThreadSafeDataLayer(XPDictionary dictionary, IDataStore provider) : base(dictionary, provider)
        {
        }

        public ThreadSafeDataLayer(XPDictionary dictionary, IDataStore provider, params Assembly[] persistentObjectsAssemblies) : base(dictionary, provider)
        {
            dictionary?.CollectClassInfos(persistentObjectsAssemblies);
        }

        public ThreadSafeDataLayer(XPDictionary dictionary, IDataStore provider, params Type[] persistentTypes) : base(dictionary, provider)
        {
            dictionary?.CollectClassInfos(persistentTypes);
        }

        protected override T Run<T>(Func<T> action)
        {
            lock (sync)
            {
                return action();
            }
        }
    }
}
