namespace VELTETOR.Enterprise.Xaf.Win.Controllers
{
	partial class SysAdminWinViewController
	{
		/// <summary>
		/// 	Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// 	Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// 	Required method for Designer support - do not modify
		/// 	the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.ChangeViewSettingAction = new DevExpress.ExpressApp.Actions.PopupWindowShowAction(this.components);
			this.ExecuteRefreshPerformanceTestAction = new DevExpress.ExpressApp.Actions.SimpleAction(this.components);
			this.ShowErrorReportAction = new DevExpress.ExpressApp.Actions.PopupWindowShowAction(this.components);
			this.ShowStartupWizardAction = new DevExpress.ExpressApp.Actions.PopupWindowShowAction(this.components);
			this.RemoveHiddenItems = new DevExpress.ExpressApp.Actions.SimpleAction(this.components);
			this.SetTabImagesOfCurrentDetailViewAction = new DevExpress.ExpressApp.Actions.SimpleAction(this.components);
			this.SetTabImagesOfAllDetailViewsAction = new DevExpress.ExpressApp.Actions.SimpleAction(this.components);
			this.BatchHideColumnAction = new DevExpress.ExpressApp.Actions.ParametrizedAction(this.components);
			// 
			// ChangeViewSettingAction
			// 
			this.ChangeViewSettingAction.AcceptButtonCaption = null;
			this.ChangeViewSettingAction.CancelButtonCaption = null;
			this.ChangeViewSettingAction.Caption = "Change View Setting";
			this.ChangeViewSettingAction.Category = "ViewDesign";
			this.ChangeViewSettingAction.ConfirmationMessage = null;
			this.ChangeViewSettingAction.Id = "ChangeViewSettingAction";
			this.ChangeViewSettingAction.ImageName = "Action_ChangeViewSetting";
			this.ChangeViewSettingAction.Shortcut = "Control+Shift+F2";
			this.ChangeViewSettingAction.ToolTip = null;
			this.ChangeViewSettingAction.CustomizePopupWindowParams += new DevExpress.ExpressApp.Actions.CustomizePopupWindowParamsEventHandler(this.ChangeViewSettingAction_CustomizePopupWindowParams);
			this.ChangeViewSettingAction.Execute += new DevExpress.ExpressApp.Actions.PopupWindowShowActionExecuteEventHandler(this.ChangeViewSettingAction_Execute);
			// 
			// ExecuteRefreshPerformanceTestAction
			// 
			this.ExecuteRefreshPerformanceTestAction.Caption = "Execute Refresh Performance Test";
			this.ExecuteRefreshPerformanceTestAction.Category = "PerformanceTesting";
			this.ExecuteRefreshPerformanceTestAction.ConfirmationMessage = null;
			this.ExecuteRefreshPerformanceTestAction.Id = "ExecuteRefreshPerformanceTestAction";
			this.ExecuteRefreshPerformanceTestAction.ImageName = "Action_ExecuteRefreshPerformanceTest";
			this.ExecuteRefreshPerformanceTestAction.ToolTip = null;
			this.ExecuteRefreshPerformanceTestAction.Execute += new DevExpress.ExpressApp.Actions.SimpleActionExecuteEventHandler(this.ExecuteRefreshPerformanceTestAction_Execute);
			// 
			// ShowErrorReportAction
			// 
			this.ShowErrorReportAction.AcceptButtonCaption = null;
			this.ShowErrorReportAction.CancelButtonCaption = null;
			this.ShowErrorReportAction.Caption = "Show Error Report";
			this.ShowErrorReportAction.Category = "ComponentTesting";
			this.ShowErrorReportAction.ConfirmationMessage = null;
			this.ShowErrorReportAction.Id = "ShowErrorReportAction";
			this.ShowErrorReportAction.ImageName = "Action_ShowErrorReport";
			this.ShowErrorReportAction.ToolTip = null;
			this.ShowErrorReportAction.CustomizePopupWindowParams += new DevExpress.ExpressApp.Actions.CustomizePopupWindowParamsEventHandler(this.ShowErrorReportAction_CustomizePopupWindowParams);
			// 
			// ShowStartupWizardAction
			// 
			this.ShowStartupWizardAction.AcceptButtonCaption = null;
			this.ShowStartupWizardAction.CancelButtonCaption = null;
			this.ShowStartupWizardAction.Caption = "Startup wizard";
			this.ShowStartupWizardAction.Category = "ComponentTesting";
			this.ShowStartupWizardAction.ConfirmationMessage = null;
			this.ShowStartupWizardAction.Id = "ShowStartupWizardAction";
			this.ShowStartupWizardAction.ImageName = "Action_ShowStartupWizard";
			this.ShowStartupWizardAction.Tag = "e";
			this.ShowStartupWizardAction.ToolTip = null;
			this.ShowStartupWizardAction.CustomizePopupWindowParams += new DevExpress.ExpressApp.Actions.CustomizePopupWindowParamsEventHandler(this.ShowStartupWizardAction_CustomizePopupWindowParams);
			// 
			// RemoveHiddenItems
			// 
			this.RemoveHiddenItems.Caption = "Remove Hidden Items";
			this.RemoveHiddenItems.Category = "ViewLayout";
			this.RemoveHiddenItems.ConfirmationMessage = null;
			this.RemoveHiddenItems.Id = "RemoveHiddenItems";
			this.RemoveHiddenItems.TargetViewType = DevExpress.ExpressApp.ViewType.DetailView;
			this.RemoveHiddenItems.ToolTip = null;
			this.RemoveHiddenItems.TypeOfView = typeof(DevExpress.ExpressApp.DetailView);
			this.RemoveHiddenItems.Execute += new DevExpress.ExpressApp.Actions.SimpleActionExecuteEventHandler(this.RemoveItemsNotInLayout_Execute);
			// 
			// SetTabImagesOfCurrentDetailViewAction
			// 
			this.SetTabImagesOfCurrentDetailViewAction.Caption = "Set Tab Images";
			this.SetTabImagesOfCurrentDetailViewAction.Category = "ViewLayout";
			this.SetTabImagesOfCurrentDetailViewAction.ConfirmationMessage = null;
			this.SetTabImagesOfCurrentDetailViewAction.Id = "SetTabImagesOfCurrentDetailViewAction";
			this.SetTabImagesOfCurrentDetailViewAction.TargetViewType = DevExpress.ExpressApp.ViewType.DetailView;
			this.SetTabImagesOfCurrentDetailViewAction.ToolTip = null;
			this.SetTabImagesOfCurrentDetailViewAction.TypeOfView = typeof(DevExpress.ExpressApp.DetailView);
			this.SetTabImagesOfCurrentDetailViewAction.Execute += new DevExpress.ExpressApp.Actions.SimpleActionExecuteEventHandler(this.SetTabImagesOfCurrentDetailViewAction_Execute);
			// 
			// SetTabImagesOfAllDetailViewsAction
			// 
			this.SetTabImagesOfAllDetailViewsAction.Caption = "Set Tab Images (Global)";
			this.SetTabImagesOfAllDetailViewsAction.Category = "GlobalLayout";
			this.SetTabImagesOfAllDetailViewsAction.ConfirmationMessage = null;
			this.SetTabImagesOfAllDetailViewsAction.Id = "SetTabImagesOfAllDetailViewsAction";
			this.SetTabImagesOfAllDetailViewsAction.ToolTip = null;
			this.SetTabImagesOfAllDetailViewsAction.Execute += new DevExpress.ExpressApp.Actions.SimpleActionExecuteEventHandler(this.SetTabImagesOfAllDetailViewsAction_Execute);
			// 
			// BatchHideColumnAction
			// 
			this.BatchHideColumnAction.ActionMeaning = DevExpress.ExpressApp.Actions.ActionMeaning.Accept;
			this.BatchHideColumnAction.Caption = "Batch Hide Column";
			this.BatchHideColumnAction.Category = "ViewDesign";
			this.BatchHideColumnAction.ConfirmationMessage = null;
			this.BatchHideColumnAction.Id = "GridBatchHideColumnAction";
			this.BatchHideColumnAction.ImageName = "Action_BatchHideColumn";
			this.BatchHideColumnAction.NullValuePrompt = "3";
			this.BatchHideColumnAction.ShortCaption = null;
			this.BatchHideColumnAction.TargetViewType = DevExpress.ExpressApp.ViewType.ListView;
			this.BatchHideColumnAction.ToolTip = "Show Columns";
			this.BatchHideColumnAction.TypeOfView = typeof(DevExpress.ExpressApp.ListView);
			this.BatchHideColumnAction.ValueType = typeof(int);
			this.BatchHideColumnAction.Execute += new DevExpress.ExpressApp.Actions.ParametrizedActionExecuteEventHandler(this.BatchHideColumnAction_Execute);
			// 
			// SysAdminWinViewController
			// 
			this.Actions.Add(this.ChangeViewSettingAction);
			this.Actions.Add(this.ExecuteRefreshPerformanceTestAction);
			this.Actions.Add(this.ShowErrorReportAction);
			this.Actions.Add(this.ShowStartupWizardAction);
			this.Actions.Add(this.RemoveHiddenItems);
			this.Actions.Add(this.SetTabImagesOfCurrentDetailViewAction);
			this.Actions.Add(this.SetTabImagesOfAllDetailViewsAction);
			this.Actions.Add(this.BatchHideColumnAction);
		}

		#endregion

		private DevExpress.ExpressApp.Actions.PopupWindowShowAction ChangeViewSettingAction;
		private DevExpress.ExpressApp.Actions.SimpleAction ExecuteRefreshPerformanceTestAction;
		private DevExpress.ExpressApp.Actions.PopupWindowShowAction ShowErrorReportAction;
		private DevExpress.ExpressApp.Actions.PopupWindowShowAction ShowStartupWizardAction;
		private DevExpress.ExpressApp.Actions.SimpleAction RemoveHiddenItems;
		private DevExpress.ExpressApp.Actions.SimpleAction SetTabImagesOfCurrentDetailViewAction;
		private DevExpress.ExpressApp.Actions.SimpleAction SetTabImagesOfAllDetailViewsAction;
		private DevExpress.ExpressApp.Actions.ParametrizedAction BatchHideColumnAction;
	}
}
