using System;
using System.ComponentModel;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using VELTETOR.Data;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Xpo.DB;
using VELTETOR.Utils;
using VELTETOR.Utils.Configuration;
using VELTETOR.Utils.Logging;
using VELTETOR.Enterprise.Xpo.Model;

namespace VELTETOR.Enterprise.Xpo
{
    /// <summary>
    /// Creates and owns the data layers; disposing it also disposes what it owns.
    /// </summary>
    public interface IElrivioDataLayerFactory : IDisposable
    {
        /// <summary>
        /// Creates a factory that produces new units of work on this factory's data layer.
        /// </summary>
        IUnitOfWorkFactory CreateUnitOfWorkFactory();

        /// <summary>
        /// Data plugin on DataProvider
        /// primary datalayer a jeden secondary datalayer
        /// </summary>
        IDataLayer GetDataLayer();

        /// <summary>
        /// XPO dictionary built from the business model.
        /// </summary>
        XpoModelDictionary XpoDictionary { get; }

        DatabaseProviderType DatabaseProvider { get; }

        /// <summary>
        /// Connection string used to open the data layer.
        /// </summary>
        ConnectionString ConnectionString { get; }

        /// <summary>
        /// Security Authentication default value is typeof(SecurityAccount)
        /// </summary>
        Type UserType { get; }
        /// <summary>
        /// Role and report types used by security and reporting.
        /// </summary>
        Type RoleType { get; }
        Type ReportType { get; }

        /// <summary>
        /// return Sequence Generator that match DatabaseProvider value
        /// </summary>
        ISequenceGenerator SequenceGenerator { get; }

        /// <summary>
        /// Not same in runtime and modeL. In runtime its wrapped with ITypesInfo is only one.
        /// </summary>
        ITypesInfo TypesInfo { get; }

        /// <summary>
        /// Pokud bychom potřebovali option z důvodu set/unset prochází i UnitOfWork ObjectSpace a klasicky Session, v podstatě značí zapisovací datovou vrstvu jinak nic.
        /// </summary>
        ElrivioDataLayerFactoryOptions Options { get; }

        /// <summary>
        /// Creates a wrapper for direct ADO access beside XPO.
        /// </summary>
        IAdoWrapper CreateAdoWrapper();

        /// <summary>
        /// Disposes the data layers while the factory object itself stays alive.
        /// </summary>
        void DisposeDataLayers();

        /// <summary>
        /// Creates a criteria patcher for the given current user.
        /// </summary>
        ICriteriaOperatorPatcher CreateCriteriaPatcher(IElrivioSecurityUser currentUser);

        /// <summary>
        /// Used while the database is being updated; dispose the returned scope to end it.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        IDisposable CreateUpdateDatabaseScope();

        /// <summary>
        /// Returns false when no in-memory data store can be cleared.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        bool TryClearCurrentInMemoryDataStore();

        /// <summary>
        /// Returns a copy, so changes to it do not touch the current store until
        /// UpdateCurrentInMemoryDataStore is called.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        DevExpress.Xpo.DB.InMemoryDataStore GetCopyOfCurrentInMemoryDataStore();

        /// <summary>
        /// Replaces the current in-memory data store with the given one.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        void UpdateCurrentInMemoryDataStore(DevExpress.Xpo.DB.InMemoryDataStore actualInMemoryDataStore);
    }
}
