// Stands in for DevExpress.ExpressApp.ConditionalAppearance's appearance items and ApplyAppearanceEventArgs, written
// from this project's callers: before an appearance is applied, a handler may change the colors it sets.
using System.Collections.Generic;
using System.Drawing;

namespace DevExpress.ExpressApp.ConditionalAppearance
{
    /// <summary>One part of an appearance (a color, a font style, visibility...).</summary>
    public interface IAppearanceItem
    {
    }

    public class AppearanceItemBackColor : IAppearanceItem
    {
        public AppearanceItemBackColor(Color? backColor) { BackColor = backColor; }

        public Color? BackColor { get; set; }
    }

    public class AppearanceItemFontColor : IAppearanceItem
    {
        public AppearanceItemFontColor(Color? fontColor) { FontColor = fontColor; }

        public Color? FontColor { get; set; }
    }

    /// <summary>The appearance about to be applied to an item for some objects.</summary>
    public class ApplyAppearanceEventArgs : System.EventArgs
    {
        public ApplyAppearanceEventArgs(string itemType, string itemName, object item, object[] contextObjects, List<IAppearanceItem> appearanceItems)
        {
            ItemType = itemType;
            ItemName = itemName;
            Item = item;
            ContextObjects = contextObjects ?? new object[0];
            AppearanceItems = appearanceItems ?? new List<IAppearanceItem>();
        }

        public string ItemType { get; }
        public string ItemName { get; }
        public object Item { get; }
        public object[] ContextObjects { get; }
        public List<IAppearanceItem> AppearanceItems { get; }
    }
}
