/*
 * Configures the BOMES data layer on top of ElrivioDataLayerFactoryImpl. It extends each base step
 * in turn: model setup, DotLiquid type registration, database provider selection and the scripting
 * options. It also supplies the concrete user, role and report types. On a server-role data layer,
 * each unit-of-work factory it creates also initializes MonitoringBoardRunner.
 */
using System.Reflection;
using DevExpress.XtraReports.Security;
using DotLiquid;
using VELTETOR.BOMES.Persistent;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.BOMES.Persistent.FactoryData.Interactions;
using VELTETOR.BOMES.Persistent.Model;
using VELTETOR.Enterprise.IO.UriProtocol;
using VELTETOR.Enterprise.BusinessModelling.Scripting;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.Scripting.Compiler;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Model.Core;
using VELTETOR.Xpo.Mssql;
using VELTETOR.Xpo.Postgres;

namespace VELTETOR.BOMES.Persitent;

public class DataLayerFactory : ElrivioDataLayerFactoryImpl
{
    protected override void DataLayerInitialized()
    {
        base.DataLayerInitialized();
        ModelInfo.InitializeModel();
        ApplicationUri.ChangeUrlProtocol("BOMES");
        // After the base setup, scripts are given a permission manager that runs in Deny execution
        // mode.
        ScriptPermissionManager.GlobalInstance = new ScriptPermissionManager(DevExpress.XtraReports.Security.ExecutionMode.Deny);
    }

    public override IUnitOfWorkFactory CreateUnitOfWorkFactoryCore()
    {
        UnitOfWorkFactory uowFactory = new UnitOfWorkFactory(this);

        if(Options.Role == DataLayerRole.Server)
        {
            // Only server-role data layers start the runner, and they start it with process
            // statistics turned off.
            MonitoringBoardRunner.Init(uowFactory, useProcessStat: false);
        }

        return uowFactory;
    }

    protected override void RegisterDotLiquid()
    {
        base.RegisterDotLiquid();

        // Registers every public member name of these signal value types, which lets DotLiquid
        // templates read them.
        Template.RegisterSafeType(typeof(SignalValue), typeof(SignalValue).GetMembers().Select(x => x.Name).ToArray());
        Template.RegisterSafeType(typeof(GeneratedSignalValue), typeof(GeneratedSignalValue).GetMembers().Select(x => x.Name).ToArray());
        Template.RegisterSafeType(typeof(SqlSignalReader.SqlSignalValue), typeof(SqlSignalReader.SqlSignalValue).GetMembers().Select(x => x.Name).ToArray());
    }

    protected override void RegisterConnectionProviders()
    {
        // Short-circuit order: MSSQL is tried first, then Postgres. The base registration runs
        // only if neither accepts DatabaseProvider.
        if (!ElrivioMssqlConnectionProvider.TryRegisterConnectionProvider(DatabaseProvider) &&
            !ElrivioPostgresConnectionProvider.TryRegisterConnectionProvider(DatabaseProvider))
            base.RegisterConnectionProviders();
    }

    protected override void SetupModelBuilder(ModelBuilder builder)
    {
        base.SetupModelBuilder(builder);
        ModelInitializer.SetupModel(builder);
    }

    protected override Type GetUserType() => typeof(User);
    protected override Type GetRoleType() => typeof(Role);
    protected override Type GetReportType() => typeof(ApplicationReport);
    // Stored scripts compile with the Enterprise compiler against the BOMES model.
    protected override ScriptingOptions? CreateScriptingOptions() => new(new ScriptingCompiler(), new ScriptLoader(), typeof(DataLayerFactory).Assembly);
}
