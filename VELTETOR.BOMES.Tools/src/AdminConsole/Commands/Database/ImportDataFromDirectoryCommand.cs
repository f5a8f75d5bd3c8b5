/*
 * Supplies the inherited directory-import command with this application's DataBuilder, created
 * from the command's unit-of-work factory and application each time GetDataBuilder is called.
 */
using VELTETOR.BOMES.Tools.DatabaseBuilder;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.DatabaseBuilder.Impl;
using VELTETOR.Enterprise.UniversalConsole.Commands.Database;

namespace VELTETOR.BOMES.Tools.AdminConsole.Commands.Database;

public class ImportDataFromDirectoryCommand : BaseImportDataFromDirectoryCommand
{
    public ImportDataFromDirectoryCommand() { }
    protected override ElrivioDataBuilder GetDataBuilder()
    {
        return new DataBuilder(UnitOfWorkFactory, Application);
    }
}
