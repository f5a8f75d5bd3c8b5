// Stands in for DevExpress.Skins (the element colours, palettes and options of the active skin), written from this
// project's callers. There is no skin engine: every skin is empty, so callers fall back to their given colours.
using System.Collections.Generic;
using System.Drawing;
using DevExpress.LookAndFeel;
using DevExpress.Utils.Svg;

namespace DevExpress.Skins
{
    public class SkinColor
    {
        public Color BackColor { get; set; }
        public Color GetBackColor() => BackColor;
    }

    public class SkinElement
    {
        public SkinColor Color { get; } = new SkinColor();
    }

    /// <summary>A skin's named colours; a name the skin lacks gives Color.Empty.</summary>
    public class SkinColors : Dictionary<string, Color>
    {
        public new Color this[string name] { get => TryGetValue(name, out var color) ? color : Color.Empty; set => base[name] = value; }
    }

    public class SkinSvgPalettes
    {
        readonly Dictionary<string, SvgPalette> palettes = new Dictionary<string, SvgPalette> { [Skin.DefaultSkinPaletteName] = DefaultPalette() };

        /// <summary>The skin's default palette: its basic named colours.</summary>
        static SvgPalette DefaultPalette()
        {
            var palette = new SvgPalette();
            palette.Colors.Add(new SvgColor("Blue", Color.RoyalBlue));
            palette.Colors.Add(new SvgColor("Red", Color.Firebrick));
            palette.Colors.Add(new SvgColor("Green", Color.ForestGreen));
            palette.Colors.Add(new SvgColor("Yellow", Color.Gold));
            palette.Colors.Add(new SvgColor("Black", Color.Black));
            palette.Colors.Add(new SvgColor("White", Color.White));
            return palette;
        }
        public int Count => palettes.Count;
        public SvgPalette this[string name] => palettes.TryGetValue(name, out var p) ? p : null;
    }

    public class Skin
    {
        public const string DefaultSkinPaletteName = "DefaultSkinPalette";
        readonly Dictionary<string, SkinElement> elements = new Dictionary<string, SkinElement>();

        /// <summary>
        /// The elements table is never filled, so this indexer always gives null in this stub,
        /// unlike DevExpress, where a skin holds the elements its skin defines.
        /// </summary>
        public SkinElement this[string name] => elements.TryGetValue(name, out var e) ? e : null;
        public Dictionary<string, object> Properties { get; } = new Dictionary<string, object>();
        public SkinColors Colors { get; } = new SkinColors();
        public SkinSvgPalettes SvgPalettes { get; } = new SkinSvgPalettes();

        /// <summary>
        /// Both return the colour unchanged in this stub, where DevExpress maps a colour to the
        /// active skin's.
        /// </summary>
        public Color GetSystemColor(Color color) => color;
        public Color TranslateColor(Color color) => color;

        static readonly Dictionary<string, Skin> skins = new Dictionary<string, Skin>();

        internal static Skin Get(string product, UserLookAndFeel lookAndFeel)
        {
            var key = product + "/" + (lookAndFeel ?? UserLookAndFeel.Default).ActiveSkinName;
            lock (skins)
            {
                if (!skins.TryGetValue(key, out var skin)) skins[key] = skin = new Skin();
                return skin;
            }
        }
    }

    public static class CommonSkins
    {
        public static Skin GetSkin(UserLookAndFeel lookAndFeel) => Skin.Get(nameof(CommonSkins), lookAndFeel);
    }

    public static class CommonColors
    {
        public const string MenuText = "MenuText";
    }

    public static class GridSkins
    {
        public const string SkinViewCaption = "ViewCaption";
        public const string SkinGridEmptyArea = "GridEmptyArea";
        public static Skin GetSkin(UserLookAndFeel lookAndFeel) => Skin.Get(nameof(GridSkins), lookAndFeel);
    }

    public static class RibbonSkins
    {
        public const string OptIndentBetweenRows = "IndentBetweenRows";
        public const string OptIndentBetweenColumns = "IndentBetweenColumns";
        public const string OptIndentBetweenPageGroups = "IndentBetweenPageGroups";
        public const string OptIndentBetweenCategoryPages = "IndentBetweenCategoryPages";
        public const string OptPageHeaderTopIndent = "PageHeaderTopIndent";
        public const string OptPageHeaderItemsIndent = "PageHeaderItemsIndent";
        public const string OptPageGroupCaptionVerticalIndent = "PageGroupCaptionVerticalIndent";
        public const string OptPageGroupCaptionHorizontalIndent = "PageGroupCaptionHorizontalIndent";
        public const string OptPageGroupCaptionSeparatorHorizontalIndent = "PageGroupCaptionSeparatorHorizontalIndent";
        public static Skin GetSkin(UserLookAndFeel lookAndFeel) => Skin.Get(nameof(RibbonSkins), lookAndFeel);
    }

    public class SkinManager
    {
        public static SkinManager Default { get; } = new SkinManager();
        readonly List<string> patches = new List<string>();

        /// <summary>Records a skin patch file; with no skin engine nothing is drawn from it.</summary>
        public void RegisterSkinPatch(string path, bool throwOnError)
        {
            // The patch is only recorded in this stub; DevExpress reads it and applies it to the
            // skins.
            if (throwOnError && !System.IO.File.Exists(path)) throw new System.IO.FileNotFoundException(path);
            patches.Add(path);
        }
    }
}
