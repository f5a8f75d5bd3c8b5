/*
 * Creates WinForms actions and, after base registration, hooks each action's CustomizeControl to
 * set the ribbon item style of its BarItem from the action's image-size option and paint style.
 */
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.Templates;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.Xaf.Controllers.Base;

namespace VELTETOR.Enterprise.Xaf.Win.Actions
{
    public class WinXafActionFactory : XafActionFactory
    {
        public WinXafActionFactory(IActionAdapterProvider? provider) : base(provider)
        {
        }

        /// <summary>
        /// Actions whose image size is Disabled, or whose paint style is Caption, get no handler
        /// and keep the default ribbon style.
        /// </summary>
        protected override void RegisterAction(IElrivioXafAction action)
        {
            base.RegisterAction(action);

            if (action.GeneralOptions.ImageSize != XafActionImageSize.Disabled && action.PaintStyle != ActionItemPaintStyle.Caption)
            {
                // Runs each time a control is created for the action. Controls that are not
                // BarItems are left alone.
                action.Action.CustomizeControl += (object? sender, CustomizeControlEventArgs e) =>
                {
                    if (e.Control is BarItem barItem) 
                    { 
                        // LargeAndSmall always gives the large style, whatever the paint style.
                        // Image sizes other than LargeAndSmall and Small leave the style
                        // unchanged.
                        if (action.GeneralOptions.ImageSize == XafActionImageSize.LargeAndSmall)
                        {
                            barItem.RibbonStyle = RibbonItemStyles.Large;
                        }
                        else if (action.GeneralOptions.ImageSize == XafActionImageSize.Small)
                        {
                            // With small images, image-only commands get the icon alone, while
                            // other paint styles keep their text next to the icon.
                            if (action.PaintStyle == ActionItemPaintStyle.Image)
                            {
                                barItem.RibbonStyle = RibbonItemStyles.SmallWithoutText;
                            }
                            else
                            {
                                barItem.RibbonStyle = RibbonItemStyles.SmallWithText;
                            }
                        }
                    }
                };
            }
        }
    }
}
