/*
 * Holds default import options plus per-worksheet overrides, and decides which options, if any,
 * apply to a given worksheet. Worksheets are matched by exact, case-sensitive name.
 */
using VELTETOR.Utils;
using System.Collections.Generic;

namespace VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Parameters
{
    public class WorkbookImportOptions
    {

        public ImportOptions DefaultImportOptions { get; private set; }
        private Dictionary<string, ImportOptions> WorksheetImportOptions { get; }
        public bool ImportOnlyRegisteredWorksheets { get; set; }

        public WorkbookImportOptions()
        {
            WorksheetImportOptions = new Dictionary<string, ImportOptions>();
            DefaultImportOptions = new ImportOptions();
        }

        /// <summary>
        /// Sheets registered with null options also follow this change, because they resolve to the
        /// defaults only at lookup time.
        /// </summary>
        public void ChangeDefaultOptions(ImportOptions options)
        {
            ElrivioArgumentException.ThrowIfNull(options, nameof(options));

            DefaultImportOptions = options;
        }

        /// <summary>
        /// Registering a name again replaces the earlier entry, and null options register the sheet
        /// while leaving it on the defaults.
        /// </summary>
        public void AddWorksheetImportOptions(string worksheetName, ImportOptions options = null)
        {
            WorksheetImportOptions[worksheetName] = options;
        }

        public ImportOptions GetWorksheetImportOptions(string worksheetName)
        {
            ElrivioArgumentException.ThrowIfNullOrWhiteSpace(worksheetName, nameof(worksheetName));

            // Lookup order: a sheet registered with options gets those, and one registered with
            // null gets the defaults. An unregistered sheet gets null when
            // ImportOnlyRegisteredWorksheets is set, and otherwise the defaults.
            if (WorksheetImportOptions.TryGetValue(worksheetName, out ImportOptions options))
            {
                return options ?? DefaultImportOptions;
            }
            else
            {
                if (ImportOnlyRegisteredWorksheets)
                {
                    return null;
                }

                return DefaultImportOptions;
            }
        }
    }
}
