#if EXL
using System;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
namespace VELTETOR.Enterprise.Xaf.Win.Editors {
    [PropertyEditor(typeof(Double), false)]
    public class ProgressBarPropertyEditor : DXPropertyEditor {
        private ProgressBarControl Control
		{
			get;
			set;
		}
		private RepositoryItem RepositoryItem
		{
			get;
			set;
		}

        public ProgressBarPropertyEditor(Type objectType, IModelMemberViewItem model) : base(objectType, model) {

        }

        protected override object CreateControlCore() {
			Control = new ProgressBarControl();
			return Control;
		}

        protected override RepositoryItem CreateRepositoryItem() {
			RepositoryItem = new RepositoryItemProgressBar();
			return RepositoryItem;
		}
		protected override void SetupRepositoryItem(RepositoryItem item)
		{
			base.SetupRepositoryItem(item);
			if (item is RepositoryItemProgressBar progressBarItem)
			{
				progressBarItem.Minimum = 0;
				progressBarItem.Maximum = 100;
                progressBarItem.ShowTitle = true;
				progressBarItem.PercentView = true;
				progressBarItem.LookAndFeel.UseDefaultLookAndFeel = true;
				progressBarItem.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
				progressBarItem.ProgressViewStyle = DevExpress.XtraEditors.Controls.ProgressViewStyle.Solid;
			}
		}
    }
}
#endif
