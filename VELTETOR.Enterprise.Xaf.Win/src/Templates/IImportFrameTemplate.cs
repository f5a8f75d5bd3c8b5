/*
 * Extends the XAF frame template with one call that shows or hides the import bar item link.
 */
using System.Windows.Forms;
using DevExpress.ExpressApp.Templates;
using DevExpress.Utils;
using DevExpress.ExpressApp.Win.Templates.Bars;
using DevExpress.XtraBars;


namespace VELTETOR.Enterprise.Xaf.Win.Templates
{
	public interface IImportFrameTemplate:IFrameTemplate
	{
		void SetImportBarItemLinkVisibleState(bool isVisible);
	}
}
