/*
 * Gives the shared upgrade-database command this tool's DataBuilder, with the server version
 * checked first.
 */
using VELTETOR.Enterprise.UniversalConsole.Commands.Database;
using VELTETOR.Enterprise.DatabaseBuilder.Impl;
using VELTETOR.BOMES.Tools.DatabaseBuilder;

namespace VELTETOR.BOMES.Tools.ConsoleApp.Commands.Database
{
    public class UpgradeDatabaseCommand : BaseUpgradeDatabaseCommand
    {
        protected override ElrivioDataBuilder GetDataBuilder()
        {
            DataBuilder dataBuilder = new DataBuilder(UnitOfWorkFactory, Application);
            dataBuilder.CheckDatabaseServerVersionValid();
            return dataBuilder;
        }
    }
}
