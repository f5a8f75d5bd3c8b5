/*
 * Pairs a required, non-null import source, fixed once constructed, with a settable order index
 * and workbook import options.
 */
using VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Parameters;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.DatabaseBuilder.Impl.Database.Scripts;

public class ImportDataUpdateAction
{
    public int OrderIndex { get; set; }

    public WorkbookImportOptions Options { get; set; }

    public IDataImportSource Source { get; }

    public ImportDataUpdateAction(IDataImportSource source)
    {
        ElrivioArgumentException.ThrowIfNull(source, nameof(source));
        Source = source;
    }

}
