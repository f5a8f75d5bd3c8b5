/*
 * Abstract command that imports reports from an Excel file and a directory of .repx files, both
 * given as required options. ExecuteAsync builds an ElrivioDataBuilder on the shared unit-of-work
 * factory and passes both paths and both flags to ImportReportsFromFile. Derived classes must
 * implement GetResourceAssembly. The system user login stays on by default.
 */
using System.Reflection;

namespace VELTETOR.Enterprise.UniversalConsole.Commands.Import;

public abstract class ImportReportsFromFileCommand : DataLayerCommand
{
    #region Public Properties

    public override string Description => "Import reports from directory and excel file.";
    public string PathToExcel { get; private set; }
    public string PathToRepxDirectory { get; private set; }
    public bool ForceSystemObject { get; private set; }
    public bool DeleteLegacySystemObjects { get; private set; }

    #endregion Public Properties

    #region Public Constructors

    public ImportReportsFromFileCommand()
    {
        ForceSystemObject = false;
        // Starts true here, whereas ImportDataFromFileCommand leaves the same flag at false.
        DeleteLegacySystemObjects = true;

        // Neither required option has a short alias, so both must be given by their full names.
        AddRequiredOption("PathToExcel", "Path to excel file", x => PathToExcel = x);
        AddRequiredOption("PathToRepxDirectory", "Path to directory that contains .repx files", x => PathToRepxDirectory = x);
        AddFlag("fso|ForceSystemObject", "All object implementing ISystemObject interface will be imported as system objects (Obj.IsSystemObject=True). Default is False.", nameof(ForceSystemObject));
        AddFlag("dlso|DeleteLegacySystemObjects", "Delete legacy system objects that are not in the import directory.", nameof(DeleteLegacySystemObjects));
    }

    #endregion Public Constructors

    #region Protected Methods

    protected abstract Assembly GetResourceAssembly();


    protected override Task ExecuteAsync(CancellationToken cancellationToken = default)
    {
        DatabaseBuilder.Impl.ElrivioDataBuilder dataBuilder = new(UnitOfWorkFactory, Application);
        dataBuilder.ImportReportsFromFile(PathToExcel, PathToRepxDirectory, DeleteLegacySystemObjects, ForceSystemObject);

        return Task.CompletedTask;
    }

    #endregion Protected Methods
}
