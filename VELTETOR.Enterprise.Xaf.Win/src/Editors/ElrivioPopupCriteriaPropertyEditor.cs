using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Exceptions;
using DevExpress.Data.Filtering.Helpers;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.ExpressApp.Win.Templates;
using DevExpress.Persistent.Base;
using DevExpress.Utils;
using DevExpress.Xpo;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.Filtering;
using System;
using System.Collections.Generic;
#if EXL
using Point = System.Drawing.Point;
using VELTETOR.Utils;
using System.Windows.Forms;
using VELTETOR.Enterprise.Xaf.Win.Localization;
namespace VELTETOR.Enterprise.Xaf.Win.Editors {
	public class ElrivioPopupCriteriaPropertyEditor : DevExpress.ExpressApp.Win.Editors.DXPropertyEditor, DevExpress.ExpressApp.Editors.IComplexViewItem, IDependentPropertyEditor, ISupportViewShowing {
		public static EventHandler<CustomCreateOpNamesSourceEventArgs> CreateCustomOpNamesSource;
		CriteriaPropertyEditorHelper helper;
		CriteriaEditorHelper editorHelper;
		XafApplication application;
		public static ILocalaizableCriteriaToStringProcessorOpNamesSource CreateOpNamesSource() {
			var EventArgs = new CustomCreateOpNamesSourceEventArgs(new LocalaizableCriteriaToStringProcessor.LocalaizableCriteriaToStringProcessorLocalizerWrapper(DevExpress.XtraEditors.Controls.Localizer.Active));
			CreateCustomOpNamesSource?.Invoke(null, EventArgs);
			return EventArgs.OpNamesSource;
		}
		protected override void OnControlCreated() {
			base.OnControlCreated();
			RefreshControlDatasource();
		}
		protected override void OnCurrentObjectChanged() {
			base.OnCurrentObjectChanged();
			RefreshControlDatasource();
		}
		void RefreshControlDatasource() {
			if (Control != null) {
				Control.GridEditingObject = CurrentObject;
			}
		}
		private (string, string)? LastCachedDisplayText { get; set; }
		private void Item_CustomDisplayText(object sender, CustomDisplayTextEventArgs e) {
			var Text = e.Value as string;
			if (LastCachedDisplayText.HasValue && LastCachedDisplayText.Value.Item1 == Text) {
				e.DisplayText = LastCachedDisplayText.Value.Item2;
				return;
			}
			string Prefix = null;
			string TooltipText = null;
			try {
				if (View is DetailView) {
					editorHelper.Owner = CurrentObject;
				}
				else {
					if (sender is PopupCriteriaEdit edit) {
						editorHelper.Owner = edit.GridEditingObject;
					}
				}
				e.DisplayText = editorHelper.GetCriteriaDisplayText(Text, CreateOpNamesSource()).TrimToNull();
				TooltipText = e.DisplayText;
			}
			catch (CriteriaParserException ex) {
				var exMessage = ex.Message;
				var Index = -1;
				Prefix = LocalizationResource.ERROR;
				var Index2 = exMessage.LastIndexOf(')');
				if (Index2 > 0) {
					var depth = 1;
					for (var i = Index2 - 1; i >= 0; i--) {
						var ch = exMessage[i];
						if (ch == '(') {
							depth--;
						}
						else if (ch == ')') {
							depth++;
						}
						if (depth == 0) {
							Index = i + 1;
							i = -1;
						}
					}
					if (Index > 0) {
						var ErrorLine = exMessage[Index..Index2].Trim().TrimStart('"').TrimEnd('"').TrimToNull();
						if (ErrorLine == null) {
							Index = -1;
						}
						else {
							TooltipText = ErrorLine;
							e.DisplayText = Prefix + " " + ErrorLine;
						}
					}
				}
				if (Index < 0) {
					TooltipText = ex.Message;
					e.DisplayText = Prefix + " " + ex.Message;
				}
			}
			LastCachedDisplayText = (Text, e.DisplayText);
			if (Control != null) {
				var Setup = new SuperToolTipSetupArgs();
				Setup.Contents.Text = TooltipText;
				if (Prefix != null) {
					var imageInfo = DevExpress.ExpressApp.Utils.ImageLoader.Instance.GetImageInfo("ErrorReporter_Error");
					Setup.Contents.ImageOptions.AssignSmallImage(imageInfo);
				}
				Control.SuperTip = new DevExpress.Utils.SuperToolTip();
				Control.SuperTip.Setup(Setup);
				var WorkArea = Screen.GetWorkingArea(Control);
				var screenMaxWidth = WorkArea.Width / 2;
				if (screenMaxWidth > Control.SuperTip.MaxWidth) {
					Control.SuperTip.MaxWidth = screenMaxWidth;
				}
			}
		}
		protected override object CreateControlCore() {
			PopupCriteriaEdit edit = new PopupCriteriaEdit();
			edit.ShowPopupWindow += edit_ShowPopupWindow;
			return edit;
		}
		private EventHandler<EventArgs> viewShowingNotification;
		event EventHandler<EventArgs> ISupportViewShowing.ViewShowingNotification {
			add { viewShowingNotification += value; }
			remove { viewShowingNotification -= value; }
		}
		private void OnViewShowingNotification() {
			if (viewShowingNotification != null) {
				viewShowingNotification(this, EventArgs.Empty);
			}
		}
		void edit_ShowPopupWindow(Object sender, EventArgs e) {
			OnViewShowingNotification();
		}
		protected override void SetupRepositoryItem(RepositoryItem item) {
			base.SetupRepositoryItem(item);
			item.CustomDisplayText += Item_CustomDisplayText;
			((RepositoryItemPopupCriteriaEdit)item).Init(helper, application);
		}
		protected override RepositoryItem CreateRepositoryItem() {
			return new RepositoryItemPopupCriteriaEdit();
		}
		public ElrivioPopupCriteriaPropertyEditor(System.Type objectType, IModelMemberViewItem model) : base(objectType, model) {
		}
		public void Setup(IObjectSpace objectSpace, XafApplication application) {
			this.application = application;
			helper = new CriteriaPropertyEditorHelper(MemberInfo);
			if (editorHelper == null) editorHelper = new CriteriaEditorHelper(application, objectSpace, MemberInfo, ObjectTypeInfo);
		}
		public new PopupCriteriaEdit Control { get { return (PopupCriteriaEdit)base.Control; } }
		public IList<string> MasterProperties { get { return helper.MasterProperties; } }
	}
}
#endif
