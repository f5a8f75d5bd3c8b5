/*
 * Serves as the base data layer factory that connects this library's parts to the data access
 * setup: its unit of work factory, model setup, criteria patcher for the current user, security
 * type registration and custom function operators. Subclasses can fill the DMS runtime options
 * through the InitDmsRuntimeOptions hook, which runs after the data layer is initialized.
 */
using System;
using DevExpress.ExpressApp.Security;
using DevExpress.Xpo.DB;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Impl.BusinessModelling.Types;
using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.BusinessModelling.DMS;
using VELTETOR.Enterprise.BusinessModelling.Model;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Persistent.Impl.Security.Patcher;
using VELTETOR.Enterprise.Xpo.Model.Core;
using DevExpress.ExpressApp;
using VELTETOR.Enterprise.Persistent.Impl.FunctionOperators;

namespace VELTETOR.Enterprise.Persistent.Impl;

/// <summary>
/// This class is used to configure the data access infrastructure.
/// </summary>
public abstract class ElrivioDataLayerFactoryImpl : ElrivioDataLayerFactory {
    public DmsRuntimeOptions DmsRuntimeOptions { get; } = new DmsRuntimeOptions();

    #region Overrides
    protected override void DataLayerInitialized() {
        base.DataLayerInitialized();
        // Runs after base initialization and puts a repository, built on a new unit of work
        // factory, into the shared XpoCache. Security type registration and the DMS options
        // follow.
        XpoCache.BusinessModelTypeRepository = new BusinessModelTypeRepository(CreateUnitOfWorkFactory());
        RegisterAdditionalSecurityTypes();
        InitDmsRuntimeOptions(DmsRuntimeOptions);
    }

    protected virtual void InitDmsRuntimeOptions(DmsRuntimeOptions options) { }

    public override IUnitOfWorkFactory CreateUnitOfWorkFactoryCore() {
        return new ElrivioUnitOfWorkFactoryImpl(this);
    }
    protected override void SetupModelBuilder(ModelBuilder builder) {
        ModelInitializer.SetupModel(builder);
    }

    protected override ICriteriaOperatorPatcher CreateCriteriaPatcherCore(IElrivioSecurityUser currentUser) => new ElrivioCriteriaOperatorPatcher(currentUser);

    protected virtual void RegisterAdditionalSecurityTypes() {
        // The check keeps the type from being added to the shared list twice.
        if (!SecurityStrategy.AdditionalSecuredTypes.Contains(typeof(TypePermissionMatrixItem))) {
            SecurityStrategy.AdditionalSecuredTypes.Add(typeof(TypePermissionMatrixItem));
        }
    }

    protected override void RegisterFunctionOperators() {
        // Base operators register first, then this library's operators, then the role check
        // operator, and then the operators registered by FunctionOperatorManagerImpl.
        base.RegisterFunctionOperators();
        this.RegisterEsentPersistentImplFunctionOperators();
        IsCurrentUserInRoleOperator.Register();
        FunctionOperatorManagerImpl.RegisterAll();
    }
    #endregion
}
