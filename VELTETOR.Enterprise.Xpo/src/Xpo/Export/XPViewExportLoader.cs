using DevExpress.Xpo;
using System.Collections.Generic;
using VELTETOR.Enterprise.BusinessModelling;
using System.Linq;

namespace VELTETOR.Enterprise.Xpo.Export
{
    /// <summary>
    /// Provides export data loading capabilities using the application's session model.
    /// This loader retrieves data from a database using XPView and prepares it for export.
    /// </summary>
    public class XPViewExportLoader : IExportDataLoader
    {
        public IElrivioSession ElrivioSession { get; }

        /// <summary>
        /// Gets a value indicating whether the loader operates in server mode.
        /// Returns true as this implementation is designed for server-side processing.
        /// </summary>
        public bool IsServerMode => true;

        /// <summary>
        /// Initializes a new instance of the XPViewExportLoader class with the specified session.
        /// </summary>
        /// <param name="session">The database session used for data retrieval.</param>
        public XPViewExportLoader(IElrivioSession session)
        {
            this.ElrivioSession = session;
        }

        /// <summary>
        /// Loads the root level group rows from the database based on the provided export settings.
        /// Creates an XPView with grouping criteria, executes it in batches, and constructs a hierarchical group structure.
        /// </summary>
        /// <param name="settings">The export settings containing group columns, sorting options, and batch size.</param>
        /// <returns>An enumerable collection of root level group rows with their row counts.</returns>
        public IEnumerable<ExportDataGroupRow> LoadRootGroups(OptimizedExportSettings settings)
        {
            var groups = new Dictionary<string, ExportDataGroupRow>();

            // The row accessor reads this variable, not the loop variable. It is reassigned before
            // each row is built, so the lambda sees the record being processed in that pass.
            ViewRecord recordArgument = null;
            // Groups are keyed by string in this dictionary. CreateGroupsIfNotExists gets the
            // dictionary so it can add entries or reuse existing ones across records.
            foreach(ViewRecord record in XPViewExtension.GetRecordsInBatches(settings.BatchSize, () => CreateXPViewForGroupsFromDatabase(settings)))
            {
                recordArgument = record;
                ExportDataRow rowObject = new ExportDataRow(settings, (fieldName => recordArgument[fieldName]));
                var group = ExportDataGroupRow.CreateGroupsIfNotExists(groups, settings, rowObject);
                // GroupCount is the Sum(1) aggregate added by CreateXPViewForGroupsFromDatabase.
                // Unboxing with (int) throws unless the stored value is exactly an Int32.
                group.SetRowCount((int)record["GroupCount"]);
            }
            // An empty result gives an empty sequence, not null.
            return groups.Values;
        }

        /// <summary>
        /// Loads the actual data rows from the database based on the provided export settings.
        /// Creates an XPView with all requested columns and groups, executes it in batches, and yields each row.
        /// </summary>
        /// <param name="settings">The export settings containing columns, grouping criteria, and batch size.</param>
        /// <returns>An enumerable collection of data rows containing the requested column values.</returns>
        public IEnumerable<ExportDataRow> LoadRows(OptimizedExportSettings settings)
        {
            // Deferred: no query runs until the caller enumerates. Both accessors read from the
            // same record.
            foreach(ViewRecord record in XPViewExtension.GetRecordsInBatches(settings.BatchSize, () => CreateXPViewForRowsFromDatabase(settings)))
                yield return new ExportDataRow(settings, (fieldName => record[fieldName]), (fieldName => record[fieldName]));
        }

        /// <summary>
        /// Loads the total count of rows in the database that match the specified export settings.
        /// Uses a lightweight XPView query to efficiently return only the count without retrieving all data.
        /// </summary>
        /// <param name="settings">The export settings containing criteria to filter the count query.</param>
        /// <returns>The total number of rows matching the specified criteria, or 0 if the count is invalid.</returns>
        public int LoadRowCount(OptimizedExportSettings settings)
        {
            using(var view = new XPView(ElrivioSession.Session, settings.TargetType))
            {
                // Sum(1) as an aggregate yields one row that holds the number of matching rows.
                view.AddProperty("Count", "Sum(1)", false, true, SortDirection.None);
                if(!string.IsNullOrWhiteSpace(settings.Criteria))
                    view.Criteria = XpoObjectInCriteriaProcessingHelper.ParseCriteria(ElrivioSession.Session, settings.Criteria);
                // If there is no row, or Sum gives null (for example when nothing matches), the
                // method returns 0.
                if(view.Count == 1 && view[0]["Count"] != null)
                    return (int)view[0]["Count"];
            }
            return 0;
        }

        /// <summary>
        /// Creates an XPView for retrieving grouped data from the database based on the provided export settings.
        /// Adds group columns with sorting and a count aggregation, and applies filtering criteria if specified.
        /// </summary>
        /// <param name="settings">The export settings containing group columns, sorting criteria, and filter criteria.</param>
        /// <returns>An XPView configured for grouped data retrieval from the database.</returns>
        private XPView CreateXPViewForGroupsFromDatabase(OptimizedExportSettings settings)
        {
            var xpView = new XPView(ElrivioSession.Session, settings.TargetType);
            foreach(var item in settings.GroupColumns)
            {
                string propertyName = item.GetProprtyPathCriteria();
                // Group columns are added as grouped (third argument true), so the view returns
                // one record per distinct combination of group values.
                xpView.AddProperty(item.FieldName, propertyName, true, true, item.SortOrder);
            }
            // Number of rows in each group, read back under this name by LoadRootGroups.
            xpView.AddProperty("GroupCount", "Sum(1)", false, true, SortDirection.None);
            if(!string.IsNullOrWhiteSpace(settings.Criteria))
                xpView.Criteria = XpoObjectInCriteriaProcessingHelper.ParseCriteria(ElrivioSession.Session, settings.Criteria);

            return xpView;
        }

        /// <summary>
        /// Creates an XPView for retrieving detailed row data from the database based on the provided export settings.
        /// Adds all group columns and export columns (with valid indices) with their respective sorting orders,
        /// and applies filtering criteria if specified. Ensures a key property is included for identification.
        /// </summary>
        /// <param name="settings">The export settings containing columns to retrieve, group columns, sorting criteria, and filter criteria.</param>
        /// <returns>An XPView configured for detailed row data retrieval from the database.</returns>
        private XPView CreateXPViewForRowsFromDatabase(OptimizedExportSettings settings)
        {
            var xpView = new XPView(ElrivioSession.Session, settings.TargetType);

            // Remembers the first column that is the key property. It stays null if none of the
            // requested columns is the key.
            ViewProperty idViewProperty = null;

            foreach(var column in settings.GroupColumns)
                idViewProperty = CreateColumnForView(xpView, column, idViewProperty);

            // Columns with a negative Index are left out of the query.
            foreach(var column in settings.Columns.Where(column => column.Index >= 0))
                idViewProperty = CreateColumnForView(xpView, column, idViewProperty);

            // When no requested column is the key, the key is added anyway, sorted ascending.
            if(idViewProperty == null)
                idViewProperty = xpView.AddProperty(xpView.ObjectClassInfo.KeyProperty.Name, xpView.ObjectClassInfo.KeyProperty.Name, false, true, SortDirection.Ascending);

            if(!string.IsNullOrWhiteSpace(settings.Criteria))
                xpView.Criteria = XpoObjectInCriteriaProcessingHelper.ParseCriteria(ElrivioSession.Session, settings.Criteria);
            return xpView;
        }

        private ViewProperty CreateColumnForView(XPView xpView, BaseExportColumn column, ViewProperty idViewProperty)
        {
            string propertyName = column.GetProprtyPathCriteria();
            if(idViewProperty == null && column.FieldName == xpView.ObjectClassInfo.KeyProperty.Name)
            {
                // A key column requested with no sort order is sorted descending rather than left
                // unsorted.
                SortDirection sortDirection = column.SortOrder == SortDirection.None ? SortDirection.Descending : column.SortOrder;
                idViewProperty = xpView.AddProperty(column.FieldName, propertyName, false, true, sortDirection);
            }
            else
            {
                xpView.AddProperty(column.FieldName, propertyName, false, true, column.SortOrder);
            }
            return idViewProperty;
        }
    }
}
