/*
 * Kinds of bar item an action container can become: link, sub-menu, ribbon gallery or skin
 * drop-down.
 */
using System.Windows.Forms;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;

namespace VELTETOR.Enterprise.Xaf.Win.Templates.TemplateCreation
{

	public enum ActionContainerType
	{
		LinkItem,
		SubItem,
		RibbonGalleryItem,
		SkinDropDownItem
	}
}
