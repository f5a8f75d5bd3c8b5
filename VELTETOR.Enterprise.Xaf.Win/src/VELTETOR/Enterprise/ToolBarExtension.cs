using DevExpress.XtraBars;
using System.Linq;

namespace VELTETOR.Enterprise
{
    public static class ToolBarExtension
    {
        /// <summary>
        /// Panely nema smysl nechavat zobrazene kdyz nemaji zobrazene polozky
        /// </summary>
        /// <param name="bar"></param>
        public static void HideVisibledEmptyBar(this Bar bar)
        {
            // Bar muze byt null a delalo to exception. Mysleno zde, aby to fungovalo i obecně
            if (bar != null && bar.Visible)
            {
                bar.HideEmptyOrShowNonEmptyBar();
            }
        }

        /// <summary>
        /// Metoda schová bar, pokud neobsahuje alespon jednu viditelnou kontrolu nebo pokud obsahuje
        /// specialni konrolu BarLinkContainerExItem, ktera obsahuje viditelnou kontrolu.
        /// Pokud je alespon jedna viditelna kontrola, tak bar zobrazi. 
        /// Metoda pouziva nedokumentovane vlastnosti frameworku DevEx, ale verime, ze by to melo fungovat i pro dalsi verze.
        /// Pokud jsou az budou runtime problemy, tak info o bugu v nedokumentovanych vlastnostech se zasle na support DevEx a jinak budeme muset napsat vlastni nezavisle reseni.
        /// Disclaimer od DevEx: Returns a read-only collection with all items defined in an object designer according to the visible BarItemLinks. 
        /// Note that the level of an IBagItemList object instance is reduced by 1 for every BarLinkContainerExItem object instance preceding it. In the example above, 
        /// if the himServ object is the second item in a collection, its index will be equal to 3.
        /// 
        /// Disclaimer from VELTETOR Project team. If something won't work correctly, try following:
        /// ((DevExpress.XtraBars.BarLinkCollection)((DevExpress.XtraBars.Bar)(bar.BarManager.Bars[0])).LinksPersistInfo)[1]).Item is DevExpress.XtraBars.BarLinkContainerExItem
        /// </summary>
        /// <param name="bar"></param>
        public static void HideEmptyOrShowNonEmptyBar(this Bar bar)
        {
            // Bar muze byt null a delalo to exception. Mysleno zde, aby to fungovalo i obecně
            if (bar != null)
            {
                try
                {
                    // Batches the visibility change; the finally block guarantees EndUpdate runs
                    // even if the scan throws.
                    bar.BeginUpdate();

                    bool existsVisibleLink = false;

                    foreach (BarItemLink itemLink in bar.VisibleLinks)
                    {
                        // Any non-container link counts as visible right away. A container counts
                        // only if one of its inner items is Always or OnlyIcon.
                        if (itemLink.Item is BarLinkContainerExItem && !existsVisibleLink)
                        {
                            BarLinkContainerExItem exItem = (BarLinkContainerExItem)itemLink.Item;

                            if (exItem == null)
                            {
                                continue;
                            }

                            foreach (BarItemLink barCustomContainerItemItemLink in exItem.ItemLinks)
                            {
                                if (barCustomContainerItemItemLink.Item.Visibility == BarItemVisibility.Always || barCustomContainerItemItemLink.Item.Visibility == BarItemVisibility.OnlyIcon)
                                {
                                    existsVisibleLink = true;
                                    break;
                                }
                            }

                            if (existsVisibleLink)
                            {
                                break;
                            }
                        }
                        else
                        {
                            existsVisibleLink = true;
                            break;
                        }
                    }

                    bar.Visible = existsVisibleLink;
                }
                finally
                {
                    bar.EndUpdate();
                }
            }
        }
    }
}
