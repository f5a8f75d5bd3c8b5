/*
 * Validation result for the whole application model. It holds child results for views and
 * appearance rules in sets and appends their failures, under their own headings, after the model's
 * own errors. Adding a child marks the cached Result for recalculation.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Model;
using VELTETOR.Enterprise.Validation.Errors;
using System.Collections.Generic;
using System.Text;

namespace VELTETOR.Enterprise.Validation.Results
{
    public class ModelApplicationValidationResult : ApplicationValidationResult
    {
        protected override string ObjectCaption => "Application Model";
        protected override string ObjectName => null;

        public IModelApplication ModelApplication {  get; }

        public IReadOnlyCollection<ModelAppearanceRuleValidationResult> AppearanceRuleResults => this.AppearanceRuleResultsInternal;
        private HashSet<ModelAppearanceRuleValidationResult> AppearanceRuleResultsInternal { get; }

        public IReadOnlyCollection<ModelViewValidationResult> ViewResults => this.ViewResultsInternal;
        private HashSet<ModelViewValidationResult> ViewResultsInternal { get; }

        internal ModelApplicationValidationResult(IModelApplication modelApplication)
            : base("ApplicationModel")
        {
            this.ModelApplication = modelApplication;
            this.AppearanceRuleResultsInternal = new HashSet<ModelAppearanceRuleValidationResult>();
            this.ViewResultsInternal = new HashSet<ModelViewValidationResult>();
        }

        /// <summary>
        /// Only the model's own errors decide this status. Child view and appearance results appear
        /// in the text but are not folded in, unlike StoredViewValidationResult, which merges its
        /// column results.
        /// </summary>
        protected override ValidationResult CalculateValidationResult()
        {
            return base.CalculateValidationResult();
        }

        /// <summary>
        /// The set ignores a result instance that is already present; the flag is set either way.
        /// </summary>
        public void AddViewResult(ModelViewValidationResult result)
        {
            this.ViewResultsInternal.Add(result);
            this.IsResultUpdateRequested = true;
        }

        public void AddAppearanceResult(ModelAppearanceRuleValidationResult result)
        {
            this.AppearanceRuleResultsInternal.Add(result);
            this.IsResultUpdateRequested = true;
        }
        /// <summary>
        /// Writes the model's own errors first, then failing appearance rules, then failing views.
        /// Each section is omitted when none of its children is above Valid.
        /// </summary>
        protected override void WriteErrorText(StringBuilder builder)
        {
            base.WriteErrorText(builder);
            this.WriteAdditionalResults("Conditional Appearance", this.AppearanceRuleResults, builder);
            this.WriteAdditionalResults("Views", this.ViewResults, builder);
        }

    }
}
