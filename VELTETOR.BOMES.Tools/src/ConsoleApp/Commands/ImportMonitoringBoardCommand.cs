/*
 * Imports a monitoring board from JSON, either from a file on disk or, when the FromAssembly flag
 * is set, from a resource embedded in the DatabaseBuilder assembly. In both cases a DataBuilder
 * over the command's unit-of-work factory performs the import.
 */
using DevExpress.Xpo;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.UniversalConsole.Commands;
using VELTETOR.Enterprise.Xpo;
using System;
using System.Threading;
using System.Threading.Tasks;
using VELTETOR.BOMES.Persistent;
using VELTETOR.BOMES.Persistent.FactoryData;
using System.Linq;
using System.IO;
using VELTETOR.BOMES.Tools.DatabaseBuilder;
using VELTETOR.Utils;

namespace VELTETOR.BOMES.Tools.ConsoleApp.Commands;

public class ImportMonitoringBoardCommand : DataLayerCommand
{
    public string? Path { get; private set; }
    public bool ImportFromDatabaseBuilderAssembly { get; private set; }

    public ImportMonitoringBoardCommand()
    {
        AddRequiredOption("p|Path", "Signal identifier. Id (int), Guid, IdOriginal, Code or Title can be used as identifier.", i => Path = i);
        AddFlag("fa|FromAssembly", $"If applied, JSON file is imported from DatabaseBuilder assembly according to provided Path.", nameof(ImportFromDatabaseBuilderAssembly));
    }

    public override string Description => "Import of monitoring board from JSON format file.";

    protected override Task ExecuteAsync(CancellationToken cancellationToken = default)
    {
        var dataBuilder = new DataBuilder(UnitOfWorkFactory, Application);

        if (ImportFromDatabaseBuilderAssembly)
        {
            var prefixPath = "VELTETOR.BOMES.Tools.DatabaseBuilder.Resources.";
            // A path that already starts with the prefix is used unchanged. Otherwise it is
            // prefixed, so "Boards.Sample.json" becomes
            // "VELTETOR.BOMES.Tools.DatabaseBuilder.Resources.Boards.Sample.json".
            var resourceName = Path!.StartsWith(prefixPath)
                ? Path!
                : prefixPath + Path;

            // typeof(DataBuilder).Assembly selects the assembly that embeds the resources, not
            // this console assembly.
            dataBuilder.ImportMonitoringBoardsFromAssemblyResource(typeof(DataBuilder).Assembly, resourceName);
        }
        else
        {
            // Throws when the file is absent. FullName turns a relative path into an absolute one
            // based on the current directory.
            FileInfo file = ElrivioArgumentException.ThrowIfFileDoesNotExist(Path, nameof(Path));
            dataBuilder.ImportMonitoringBoardFromFile(UnitOfWorkFactory, file.FullName);
        }

        return Task.CompletedTask;
    }
}
