using System;
using System.Data;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.DC.Xpo;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.Persistent.Impl;

/// <summary>
/// <para>The XPObjectSpaceProvider is based on the SimpleDataLayer.
/// The application opens the connection when creating Data Store and
/// closes the connection when disposing application objects.</para>
///
/// <para>The ElrivioObjectSpaceProvider is based on <see cref="IUnitOfWorkFactory"/>.
/// This means that IUnitOfWorkFactory creates new object space for each <see cref="IUnitOfWorkFactory.CreateUnitOfWork()"/> call.
/// This also means that XPObjectSpace from DX is saving changes by default with
/// <see cref="DevExpress.Xpo.UnitOfWork.CommitChanges(object)"/>, but ElrivioObjectSpace saves changes
/// with <see cref="IElrivioUnitOfWork.CommitChanges(CommitParams)"/> where you can specify
/// additional commit parameters.
/// </para>
///
/// <para>
/// It is recommended that you use the <see cref="ElrivioObjectSpaceProvider"/> for all
/// new projects and <see cref="XPObjectSpaceProvider"/> for backward compatibility.
/// </para>
/// </summary>
public class ElrivioObjectSpaceProvider : XPObjectSpaceProvider {

    /// <summary>
    /// Null is passed as the base connection string, because data layers and units of work come
    /// from the factory, not from the base provider.
    /// </summary>
    private ElrivioObjectSpaceProvider(IUnitOfWorkFactory unitOfWorkFactory, IXpoDataStoreProvider dataStoreProvider, ITypesInfo typesInfo, XpoTypeInfoSource typesInfoSource, bool threadSafe, bool separateDataLayers) : base(null, dataStoreProvider, typesInfo, typesInfoSource, threadSafe, separateDataLayers) {
        UnitOfWorkFactory = unitOfWorkFactory;
    }

    public IUnitOfWorkFactory UnitOfWorkFactory { get; }

    protected override Type FindModuleInfoType() {
        return typeof(ModuleInfo);
    }

    protected override IDataLayer CreateDataLayer(IDataStore dataStore) {
        // The supplied data store is ignored. Every object space shares the factory's data layer.
        return UnitOfWorkFactory.GetDataLayer();
    }

    /// <summary>
    /// The supplied data layer is ignored. A new ELRIVIO unit of work is created for each call.
    /// </summary>
    protected override UnitOfWork CreateUnitOfWork(IDataLayer dataLayer) {
        return CreateElrivioUnitOfWork().UnitOfWork;
    }

    protected override IObjectSpace CreateObjectSpaceCore() {
        return CreateElrivioObjectSpace();
    }

    protected override XPObjectSpace CreateUpdatingObjectSpaceCore(bool allowUpdateSchema) {
        // A non-XPObjectSpace result makes this return null.
        return CreateElrivioObjectSpace() as XPObjectSpace;
    }

    public IElrivioUnitOfWork CreateElrivioUnitOfWork() {
        return UnitOfWorkFactory.CreateUnitOfWork();
    }
    public IElrivioObjectSpace CreateElrivioObjectSpace() {
        // Each call creates a new unit of work. The object space shares that unit of work's
        // lifetime.
        return UnitOfWorkFactory.CreateUnitOfWork().ObjectSpace;
    }
    public static ElrivioObjectSpaceProvider Create(IUnitOfWorkFactory unitOfWorkFactory, string connectionString, IDbConnection connection, ITypesInfo typesInfo = null, bool threadSafe = false, bool separateDataLayers = false) {
        var dataStoreProvider = GetDataStoreProvider(connectionString, connection);
        // When no types info is given, the factory's types info is used.
        typesInfo ??= unitOfWorkFactory.TypesInfo;
        return new ElrivioObjectSpaceProvider(unitOfWorkFactory, dataStoreProvider, typesInfo, XpoTypesInfoHelper.GetXpoTypeInfoSource(), threadSafe, separateDataLayers);
    }
}
