// Stands in for DevExpress.ExpressApp.Model's model synchronization (IModelSynchronizable, ModelSynchronizer and
// ModelSynchronizer<TComponent, TModel>) and the template and static text nodes (IModelTemplate, IModelStaticText),
// written from this project's callers (the WinForms templates, grid columns and form state synchronizers): a
// synchronizer applies the model's values to a control and saves the control's state back into the model.
namespace DevExpress.ExpressApp.Model
{
    /// <summary>What applies model values to a control and saves the control's state back.</summary>
    public interface IModelSynchronizable
    {
        void ApplyModel();

        void SynchronizeModel();
    }

    /// <summary>Moves values between a control and its model node.</summary>
    public abstract class ModelSynchronizer : IModelSynchronizable, System.IDisposable
    {
        protected ModelSynchronizer(object control, IModelNode model)
        {
            ControlObject = control;
            ModelNode = model;
        }

        protected object ControlObject { get; }

        protected IModelNode ModelNode { get; }

        /// <summary>Applies the model's values to the control (nothing without a model).</summary>
        public void ApplyModel()
        {
            if (ModelNode != null)
            {
                ApplyModelCore();
            }
        }

        protected abstract void ApplyModelCore();

        /// <summary>Saves the control's state into the model.</summary>
        public abstract void SynchronizeModel();

        /// <summary>Ends the synchronizer's use; it holds nothing of its own, a subclass that hooks its control's events unhooks them here.</summary>
        public virtual void Dispose()
        {
        }
    }

    /// <summary>A synchronizer of a control of one type and a node of one model interface.</summary>
    public abstract class ModelSynchronizer<TComponent, TModel> : ModelSynchronizer
        where TModel : IModelNode
    {
        protected ModelSynchronizer(TComponent control, TModel model)
            : base(control, model)
        {
            Control = control;
            Model = model;
        }

        public TComponent Control { get; }

        public TModel Model { get; }
    }

    /// <summary>A window template's node: the settings its form keeps.</summary>
    public interface IModelTemplate : IModelNode
    {
        string Id { get; set; }
    }

    /// <summary>A static text item of a detail view.</summary>
    public interface IModelStaticText : IModelViewItem, IModelStaticTextAlignment
    {
        string Text { get; set; }
    }
}
