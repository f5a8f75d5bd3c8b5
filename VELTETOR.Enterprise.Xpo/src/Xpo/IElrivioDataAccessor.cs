using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using VELTETOR.Data;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Xpo.Cache;
using VELTETOR.Utils;
using VELTETOR.Utils.Configuration;
using VELTETOR.Utils.Metadata;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ModelNS = VELTETOR.Enterprise.Xpo.Model;

namespace VELTETOR.Enterprise.Xpo
{
    /// <summary>
    /// Common data access for object spaces and sessions: loading objects, queries, criteria
    /// parsing and sequences.
    /// </summary>
    public interface IElrivioDataAccessor : ICustomMetadataProvider, ICurrentUserProvider, IDisposable
    {
        /// <summary>
        /// Raised when the accessor is disposed; check IsDisposed before using it.
        /// </summary>
        public event EventHandler Disposed;

        public bool IsDisposed { get; }

        /// <summary>
        /// alwaysGetFromDataStore set to true asks for the object to be read from the store instead
        /// of a loaded instance.
        /// </summary>
        ClassType GetObjectByKey<ClassType>(object id, bool alwaysGetFromDataStore = false);

        object GetObjectByKey(Type type, object id, bool alwaysGetFromDataStore = false);

        /// <summary>
        /// Async variant of GetObjectByKey; it can be cancelled through the token.
        /// </summary>
        Task<ClassType> GetObjectByKeyAsync<ClassType>(object id, bool alwaysGetFromDataStore = false,
            CancellationToken cancellationToken = default);

        Task<object> GetObjectByKeyAsync(Type classType, object id, bool alwaysGetFromDataStore = false,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Query reads data without the pending changes.
        /// </summary>
        IQueryable<T> Query<T>() where T : class;

        /// <summary>
        /// QueryInTransaction also includes the changes pending in the current transaction.
        /// </summary>
        IQueryable<T> QueryInTransaction<T>() where T : class;

        DatabaseProviderType DatabaseProvider { get; }

        DB.ISequenceGenerator SequenceGenerator { get; }

        /// <summary>
        /// Parses criteria text; this overload returns the parameter list through an out argument.
        /// </summary>
        CriteriaOperator ParseCriteria(string stringCriteria, out OperandValue[] criteriaParametersList);

        CriteriaOperator ParseCriteria(string stringCriteria, params object[] parameters);

        /// <summary>
        /// Internal member of the interface, reachable only inside the assembly.
        /// </summary>
        internal ObjectCache GetObjectCache(CustomMetadataRequest request);

        /// <summary>
        /// Returns the value of the ChangesCount property (see for more details) for the current <see cref="IElrivioSession"/> or <see cref="IElrivioUnitOfWork"/>.
        /// </summary>
        /// <remarks>
        /// Use this property to establish whether a session contains any modified records. For example, 
        /// you can use this information to check whether the session contains any records that are not saved (in the case of a <see cref="UnitOfWork"/>).
        /// </remarks>
        long ChangesCounter { get; internal set; }

    }
}
