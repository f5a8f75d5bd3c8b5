/*
 * Gives the shared recreate-database command this tool's DataBuilder, after the database server
 * version has been checked.
 */
using VELTETOR.Enterprise.Persistent;
using VELTETOR.Enterprise.UniversalConsole.Commands.Database;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.DatabaseBuilder.Impl;
using VELTETOR.BOMES.Tools.DatabaseBuilder;

namespace VELTETOR.BOMES.Tools.ConsoleApp.Commands.Database
{
    public class RecreateDatabaseCommand : BaseRecreateDatabaseCommand
    {

        protected override ElrivioDataBuilder GetDataBuilder()
        {
            DataBuilder dataBuilder = new DataBuilder(UnitOfWorkFactory, Application);
            // The version check runs before the builder is handed to the base command.
            dataBuilder.CheckDatabaseServerVersionValid();
            return dataBuilder;
        }
    }
}
