/*
 * Links a form to its XAF form-state model node. The designer component holds Form and Model, and
 * each ApplyModel or SynchronizeModel call builds a short-lived core synchronizer that passes
 * SettingsStorageOnModel to ElrivioFormStateAndBoundsManager's Load or Save. Both calls do nothing
 * unless both properties are set.
 */
using System.Windows.Forms;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Utils;
using DevExpress.ExpressApp.Win.Core;
using System.ComponentModel;

namespace VELTETOR.Enterprise.Xaf.Win.Templates.StateManagement
{
	[
		System.ComponentModel.ToolboxItem(false),
		System.ComponentModel.Browsable(true),
		System.ComponentModel.EditorBrowsable(EditorBrowsableState.Always),
		System.ComponentModel.DesignerCategory("Component")
	]
	public class ElrivioFormStateModelSynchronizer : System.ComponentModel.Component, IModelSynchronizable
	{
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Form? Form
		{
			get;
			set;
		}

		[Browsable(false), DefaultValue(null)]
		public IModelFormState? Model { get; set; }

		public ElrivioFormStateModelSynchronizer() { }

		public ElrivioFormStateModelSynchronizer(IContainer container)
		{
			// Joining the container lets its disposal also dispose this component, which clears
			// Form and Model.
			container.Add(this);
		}

		public void ApplyModel()
		{
			if (Form != null && Model != null)
			{
				using (var formBoundsModelSynchronizer = new ElrivioFormStateModelSynchronizerCore(Form, Model))
				{
					formBoundsModelSynchronizer.ApplyModel();
				}
			}
		}

		public void SynchronizeModel()
		{
			if (Form != null && Model != null)
			{
				using (var formBoundsModelSynchronizer = new ElrivioFormStateModelSynchronizerCore(Form, Model))
				{
					formBoundsModelSynchronizer.SynchronizeModel();
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.Form = null;
				this.Model = null;
			}
			base.Dispose(disposing);
		}
	}

	class ElrivioFormStateModelSynchronizerCore : ModelSynchronizer<Form, IModelFormState>
	{
		public ElrivioFormStateModelSynchronizerCore(Form control, IModelFormState model) : base(control, model)
		{
		}
		protected override void ApplyModelCore()
		{
			// Load may defer sizing until the form's handle exists, so the stored size can be
			// applied after this call returns.
			new ElrivioFormStateAndBoundsManager().Load(this.Control, new SettingsStorageOnModel(Model));
		}
		public override void SynchronizeModel()
		{
			// Save writes only in normal window state, so a maximised form keeps the previously
			// stored size.
			new ElrivioFormStateAndBoundsManager().Save(this.Control, new SettingsStorageOnModel(Model));
		}
	}
}
