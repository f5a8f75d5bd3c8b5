using System.Reflection;
using VELTETOR.BOMES.Tools.DatabaseBuilder;

namespace VELTETOR.BOMES.Tools.AdminConsole.Commands.Database;

public class ImportReportsFromFileCommand : VELTETOR.Enterprise.UniversalConsole.Commands.Import.ImportReportsFromFileCommand
{
    public ImportReportsFromFileCommand() { }

    /// <summary>
    /// The report resources are embedded in the DatabaseBuilder assembly, beside the DataBuilder.
    /// </summary>
    protected override Assembly GetResourceAssembly()
    {
        return typeof(DataBuilder).Assembly;
    }
}
