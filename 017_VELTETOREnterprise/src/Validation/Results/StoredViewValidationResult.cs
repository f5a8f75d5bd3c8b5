using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Persistent.Impl.BusinessModelling.UI;
using VELTETOR.Enterprise.Persistent.Impl.UI.StoredObjectsInMemory;
using VELTETOR.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace VELTETOR.Enterprise.Validation.Results
{
    /// <summary>
    /// Result for a stored view and its columns. Column results are written under their own
    /// section.
    /// </summary>
    public class StoredViewValidationResult : ApplicationValidationResult
    {
        protected override string ObjectCaption => StoredViewObjectHelper.STORED_VIEW_CAPTION;
        protected override string ObjectName => this.StoredView.Name;
        protected override string TargetType => this.StoredView.TargetType?.GetFullName();
        public StoredView StoredView { get; }
        public StoredViewData Data { get; }

        public override System.Nullable<bool> IsSystemObject => this.StoredView.IsSystemObject;
        public List<StoredHeaderColumnValidationResult> ColumnResults { get; } = new List<StoredHeaderColumnValidationResult>(15);

        internal StoredViewValidationResult(StoredView storedView, StoredViewData data)
            : base(storedView?.Id.ToString())
        {
            ElrivioArgumentException.ThrowIfNull(storedView, nameof(storedView));
            this.StoredView = storedView;
            this.Data = data;
        }

        /// <summary>
        /// When columns exist, this returns only the worst column result and discards the value
        /// computed from the view's own errors, so its own errors do not raise the result.
        /// </summary>
        protected override ValidationResult CalculateValidationResult()
        {
            var result = base.CalculateValidationResult();
            if (this.ColumnResults.Count > 0)
            {
                result = this.ColumnResults.Max(x => x.Result);
            }
            return result;
        }

        /// <summary>
        /// Reports false only when the result is Faulted and an error refers to PreviewColumnName;
        /// an Invalid result still returns true.
        /// </summary>
        public bool IsPreviewColumnNameValid()
        {
            if (this.Result == ValidationResult.Faulted)
            {
                return !this.Errors.Any(x => x.PropertyName == "PreviewColumnName");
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
        /// Replaces, rather than appends to, the column results and flags Result for recalculation.
        /// </summary>
        internal void SetColumnResults(IEnumerable<StoredHeaderColumnValidationResult> columnResults)
        {
            this.ColumnResults.Clear();
            this.ColumnResults.AddRange(columnResults);
            this.IsResultUpdateRequested = true;
        }
    }
}
