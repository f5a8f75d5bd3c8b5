/*
 * Model node extension holding one ribbon setting, the style of the ribbon's item panel, which
 * stays Flat unless the model sets another style.
 */
using DevExpress.ExpressApp.Model;
using DevExpress.XtraBars.Ribbon;
using System.ComponentModel;

namespace VELTETOR.Enterprise.Xaf.Win.ApplicationModelSettings
{
	public interface IElrivioIModelOptionsRibbonWin : IModelNode
	{
		[Description(@" Gets or sets whether the panel for RibbonControl items occupies the entire form width (the Classic style), or is drawn according to the current application Skin."), Category("Appearance"), DefaultValue(RibbonItemPanelStyle.Flat)]
		RibbonItemPanelStyle ItemPanelStyle { get; set; }
	}
}
