/*
 * Windows Forms module that declares the modules it depends on and supplies view logic. Its
 * constructor fills the module list and registers a custom dashboard item metadata type.
 * GetViewLogicDelegates returns factories, and each factory creates a new logic object on every
 * call. The localizer type list is empty.
 */
using DevExpress.DashboardCommon;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Win.SystemModule;
using DevExpress.ExpressApp.PivotGrid;
using DevExpress.ExpressApp.PivotGrid.Win;
using DevExpress.ExpressApp.Win;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.Xaf.Logic;
using VELTETOR.Enterprise.Xaf.Win;
using VELTETOR.Enterprise.Xaf.Win.Controls.Dashboards;
using XAF.Module.Win;
using XAF.Module.Win.Logic;
using XAF.Module.Win.MonitoringDesigner;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.ComponentModel;

namespace XAF.Module.Win
{
	[ToolboxItemFilter("Xaf.Platform.Win")]
	public sealed class XAFWindowsFormsModule : ModuleBase, IViewLogicProvider
	{
		private System.ComponentModel.IContainer components;

		public XAFWindowsFormsModule()
		{
			InitializeComponent();

			Dashboard.CustomItemMetadataTypes.Register<TimeLineMetadataItem>();
		}

		public override ICollection<System.Type> GetXafResourceLocalizerTypes()
		{
			return new List<System.Type>();
		}

		/// <summary>
		/// Delegates are yielded lazily. A caller that keeps a delegate gets a fresh instance on
		/// each call, rather than a shared one.
		/// </summary>
		public IEnumerable<Func<ElrivioViewLogic>> GetViewLogicDelegates()
		{
			yield return () => new NestedListViewDataModeBlockingLogic();
			yield return () => new CustomDashboardWinViewLogic();
			yield return () => new IAggregationAutoRefreshViewLogic();
			yield return () => new StoredFunctionViewLogic();
			yield return () => new MetricValueViewLogic();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// XAF reads RequiredModuleTypes to load these modules along with this one. The constructor
		/// calls this method first, so the list is complete before registration.
		/// </summary>
		private void InitializeComponent()
		{
			this.RequiredModuleTypes.Add(typeof(XAF.Module.XAFModule));
			this.RequiredModuleTypes.Add(typeof(DevExpress.ExpressApp.Win.SystemModule.SystemWindowsFormsModule));
			this.RequiredModuleTypes.Add(typeof(VELTETOR.Enterprise.Xaf.Win.GeneralWindowsFormsModule));
			this.RequiredModuleTypes.Add(typeof(DevExpress.ExpressApp.PivotGrid.PivotGridModule));
			this.RequiredModuleTypes.Add(typeof(DevExpress.ExpressApp.PivotGrid.Win.PivotGridWindowsFormsModule));
		}
	}
}
