using DevExpress.ExpressApp.DC;
using VELTETOR.Enterprise.Persistent;
using VELTETOR.Enterprise.UniversalConsole.Commands;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.UniversalConsole;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.ConditionalAppearance;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Xpo;
using System;
using VELTETOR.BOMES.Tools.ConsoleApp.Commands.Database;
#if NETFRAMEWORK
using VELTETOR.BOMES.Tools.ConsoleApp.Commands.Xaf;
#endif

namespace VELTETOR.BOMES.Tools.ConsoleApp
{
    /// <summary>
    /// Chooses the data store per command before the command runs.
    /// </summary>
    class ConsoleDataLayerInitializer : ElrivioConsoleDataLayerInitializer
    {
        protected override IElrivioDataLayerFactory CreateDataLayerFactory(ConsoleApplication application, ConsoleCommand command)
        {
            // Schema-changing commands use the XPO data layer; every other command uses Entity
            // Framework.
            return ElrivioDataLayerFactory.Create<Persitent.DataLayerFactory>(new ElrivioDataLayerFactoryOptions()
            {
                MainDataStore = CommandsWithSchemaChangesByXpoDataLayer.Contains(command.GetType())
                    ? MainDataStore.XpoDataLayer
                    : MainDataStore.EntityFramework
            });
        }

        /// <summary>
        /// Matched by exact type, so a subclass of one of these commands falls back to Entity
        /// Framework unless it is added here.
        /// </summary>
        private readonly Type[] CommandsWithSchemaChangesByXpoDataLayer =
        [
#if NETFRAMEWORK
            typeof(FinalizeXafWinApplicationCommand),
            typeof(UpdateModuleInfoWinCommand),
#endif
            typeof(RecreateDatabaseCommand),
            typeof(UpgradeDatabaseCommand)
        ];
    }
}
