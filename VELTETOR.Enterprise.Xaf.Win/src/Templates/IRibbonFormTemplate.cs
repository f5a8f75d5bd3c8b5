/*
 * Describes a ribbon form template: its ribbon, context and application menus, status bar and
 * default action container, plus state flags for main form, loading, created handle and active
 * window that callers can check before touching the form.
 */
using System;
using System.Windows.Forms;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Templates;
using DevExpress.ExpressApp.Templates.ActionControls;
using DevExpress.XtraBars;
using DevExpress.Utils;
using DevExpress.Utils.DPI.Internal;
using DevExpress.XtraBars.Ribbon;
using DevExpress.ExpressApp.Win.Templates.Bars;
using DevExpress.ExpressApp.Win.Templates.Utils;

namespace VELTETOR.Enterprise.Xaf.Win.Templates
{
	public interface IRibbonFormTemplate:IFrameTemplate, ISupportStoreSettings, IScaleDpiProvider, IWindowTemplate
	{
		RibbonControl Ribbon { get; }

		PopupMenu ContextMenu { get; }

		ApplicationMenu ApplicationMenu { get; }

		RibbonStatusBar StatusBar { get; }

		StatusMessagesHelper StatusMessagesHelper { get; set; }

		IActionControlContainer DefaultActionContainer { get; set; }

		bool IsMainForm { get; }

		void Refresh();

		/// <inheritdoc cref="Control.BeginInvoke(Delegate, Object[])" />
		void SendToUIContext(Action action);
		bool IsLoading { get; }
		/// <summary>
		/// SendToUIContext is documented as Control.BeginInvoke, which needs a window handle, so
		/// callers can check this first.
		/// </summary>
		bool IsHandleCreated { get; }

		bool IsActive { get; }
	}
}
