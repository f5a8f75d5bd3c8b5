using System;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraRichEdit;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;

#if EXL
namespace VELTETOR.Enterprise.Xaf.Win.Editors
{

    [PropertyEditor(typeof(string), "ELRIVIO RtfEditor", false)]
	public class RichEditPropertyEditor : WinPropertyEditor, IInplaceEditSupport
	{
		public RichEditPropertyEditor(Type objectType, IModelMemberViewItem model) : base(objectType, model)
		{
			ControlBindingProperty = "RtfText";
		}

		public new RichTextEditorControl Control
		{
			get { return (RichTextEditorControl)base.Control; }
		}

		protected override object CreateControlCore()
		{
			return new RichTextEditorControl();
		}

		protected override void OnControlCreated()
		{
			base.OnControlCreated();
			Control.UpdateReadOnly((bool)AllowEdit);
			Control.RtfTextChanged += Editor_EditValueChanged;
		}

		protected override void OnAllowEditChanged()
		{
			base.OnAllowEditChanged();
			if (Control != null)
			{
				Control.UpdateReadOnly((bool)AllowEdit);
			}
		}

		private void Editor_EditValueChanged(object sender, EventArgs e)
		{
			if (!IsValueReading)
			{
				OnControlValueChanged();
			}
		}

		public RepositoryItem CreateRepositoryItem()
		{
			return new RepositoryItemRtfEditEx()
			{
				ReadOnly = !AllowEdit
			};
		}
	}
}
#endif
