/*
 * Declares the template of nested frames. On top of the XAF frame template it exposes a toolbar, a
 * context popup menu, a bar manager and a settable default action container.
 */
using System.Data.Common;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Templates;
using DevExpress.ExpressApp.Templates.ActionControls;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.ExpressApp.Win.Templates.Bars;
using DevExpress.ExpressApp.Win.Templates.Utils;

namespace VELTETOR.Enterprise.Xaf.Win.Templates
{
	public interface INestedFrameTemplate:IFrameTemplate
	{
		Bar ToolBar { get; }
		PopupMenu ContextMenu { get; }
		XafBarManagerV2 BarManager { get; }
		IActionControlContainer DefaultActionContainer { get; set; }
	}
}
