/*
 * Validation result for a model list view, named and identified by the view's Id, with the
 * assembly-qualified type of its model class as target.
 */
using DevExpress.ExpressApp.Model;
using VELTETOR.Enterprise.Validation.Errors;

namespace VELTETOR.Enterprise.Validation.Results
{
    public class ModelViewValidationResult : ApplicationValidationResult
    {
        protected override string ObjectCaption => "Model List View";

        protected override string ObjectName => this.ModelListView.Id;

        protected override string TargetType {  get; }

        public IModelListView ModelListView { get; }

        /// <summary>
        /// The target type is captured once here, so later changes to the view's model class are
        /// not reflected.
        /// </summary>
        internal ModelViewValidationResult(IModelListView modelListView)
            : base(modelListView.Id)
        
        {
            this.ModelListView = modelListView;
            this.TargetType = ModelListView.ModelClass?.TypeInfo?.Type?.AssemblyQualifiedName;
        }
    }
}
