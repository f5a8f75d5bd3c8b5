/*
 * Validation result for one stored header column, captioned "Column" and named and identified by
 * the column's Id.
 */
using VELTETOR.Enterprise.Persistent.Impl.UI.StoredObjectsInMemory;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Validation.Results
{
    public class StoredHeaderColumnValidationResult : ApplicationValidationResult
    {
        protected override string ObjectCaption => "Column";

        protected override string ObjectName => this.Column.Id;

        public StoredColumnData Column { get; }

        internal StoredHeaderColumnValidationResult(StoredColumnData column)
            : base(column?.Id.ToString())
        {
            ElrivioArgumentException.ThrowIfNull(column, nameof(column));
            this.Column = column;
        }
    }
}
