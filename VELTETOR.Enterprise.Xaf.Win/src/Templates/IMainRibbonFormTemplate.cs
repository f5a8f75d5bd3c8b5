/*
 * Declares the main ribbon form template. It combines the XAF ribbon, frame, settings-storage,
 * DPI-scaling and window template contracts, and adds the navigation control, the test-mode text
 * and visibility, and the navigation pane item.
 */
using System.Windows.Forms;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Templates;
using DevExpress.Utils;
using DevExpress.Utils.DPI.Internal;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.ExpressApp.Win.Templates.Bars;
using DevExpress.ExpressApp.Win.Templates.Utils;

namespace VELTETOR.Enterprise.Xaf.Win.Templates
{
	public interface IMainRibbonFormTemplate:IRibbonFormTemplate, IFrameTemplate, ISupportStoreSettings, IScaleDpiProvider, IWindowTemplate
	{
		Control NavigationControl { get; }

		void SetTestModeText(string testModeText);

		void SetTestModeVisibility(bool isVisible);

		void SetNavigationPane(BarSubItem navigationPane);
	}
}
