/*
 * Validation result for a stored view and its stored data. It holds one child result per header
 * column, and its status is the worst of its own errors and those columns. The text output appends
 * failing columns under their own heading. IsPreviewColumnNameValid checks whether a
 * property-not-found error names the list view's preview column.
 */
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Persistent.Impl.BusinessModelling.UI;
using VELTETOR.Enterprise.Persistent.Impl.UI.StoredObjectsInMemory;
using VELTETOR.Enterprise.Validation.Errors;
using VELTETOR.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace VELTETOR.Enterprise.Validation.Results
{
    public class StoredViewValidationResult : ApplicationValidationResult
    {
        protected override string ObjectCaption => StoredViewObjectHelper.STORED_VIEW_CAPTION;
        protected override string ObjectName => this.StoredView.Name;
        protected override string TargetType => this.StoredView.TargetType?.GetFullName();
        public StoredView StoredView { get; }
        public StoredViewData Data { get; }

        public override System.Nullable<bool> IsSystemObject => this.StoredView.IsSystemObject;
        /// <summary>
        /// The capacity of 15 is only an initial allocation; SetColumnResults replaces the
        /// contents.
        /// </summary>
        public List<StoredHeaderColumnValidationResult> ColumnResults { get; } = new List<StoredHeaderColumnValidationResult>(15);

        internal StoredViewValidationResult(StoredView storedView, StoredViewData data)
            : base(storedView?.Id.ToString())
        {
            ElrivioArgumentException.ThrowIfNull(storedView, nameof(storedView));
            this.StoredView = storedView;
            this.Data = data;
        }

        /// <summary>
        /// When columns exist, this returns the worse of the view's own result and the worst
        /// column result.
        /// </summary>
        protected override ValidationResult CalculateValidationResult()
        {
            var result = base.CalculateValidationResult();
            if (this.ColumnResults.Count > 0)
            {
                // For example, own errors giving Faulted with columns [Valid, Invalid] give a
                // column maximum of Invalid, which replaces Faulted.
                var columnResult = this.ColumnResults.Max(x => x.Result);
                if (columnResult > result)
                {
                    result = columnResult;
                }
            }
            return result;
        }

        /// <summary>
        /// Reports false when the result is Faulted or Invalid and the preview column was not found.
        /// </summary>
        public bool IsPreviewColumnNameValid()
        {
            // Reading Result may first recalculate the status, including column results. The error
            // search covers only this view's own errors, not those of its columns.
            if (this.Result == ValidationResult.Faulted || this.Result == ValidationResult.Invalid)
            {
                // When Data or its ListView is null, the comparison is against null, so only
                // errors with a null PropertyName match.
                return !this.Errors.Any(x => x is PropertyNotFoundError && x.PropertyName == this.Data?.ListView?.PreviewColumnName);
            }
            return true;
        }

        protected override void WriteErrorText(StringBuilder builder)
        {
            base.WriteErrorText(builder);
            if (this.ColumnResults.Count > 0)
            {
                this.WriteAdditionalResults(StoredViewObjectHelper.STORED_HEADER_COLUMNS_CAPTION, this.ColumnResults, builder);
            }
        }

        /// <summary>
        /// Replaces any earlier column results instead of appending, then marks the cached Result
        /// for recalculation so the column statuses are included.
        /// </summary>
        internal void SetColumnResults(IEnumerable<StoredHeaderColumnValidationResult> columnResults)
        {
            this.ColumnResults.Clear();
            this.ColumnResults.AddRange(columnResults);
            this.IsResultUpdateRequested = true;
        }
    }
}
