// Stands in for DevExpress.LookAndFeel (the skin choice of a control or of the whole application), written from this
// project's callers: it keeps the chosen style and skin name and tells when they change.
using System;
using System.Drawing;

namespace DevExpress.LookAndFeel
{
    public enum LookAndFeelStyle { Flat, Skin }

    public class UserLookAndFeel
    {
        public static UserLookAndFeel Default { get; } = new UserLookAndFeel();

        LookAndFeelStyle style = LookAndFeelStyle.Skin;
        string skinName = "Basic";

        public LookAndFeelStyle Style { get => style; set { style = value; OnStyleChanged(); } }
        public bool UseDefaultLookAndFeel { get; set; } = true;
        public bool UseWindowsXPTheme { get; set; }
        public bool CompactUIModeForced { get; set; }
        public string ActiveSkinName => UseDefaultLookAndFeel && this != Default ? Default.ActiveSkinName : skinName;
        public UserLookAndFeel ActiveLookAndFeel => UseDefaultLookAndFeel && this != Default ? Default : this;

        /// <summary>The skins there are to choose from.</summary>
        public static string[] SkinNames { get; } = { "Basic", "WXI" };

        /// <summary>Uses the skin of the given name (this look and feel's own from now on).</summary>
        public void SetSkinStyle(string skinName)
        {
            this.skinName = skinName; style = LookAndFeelStyle.Skin; UseDefaultLookAndFeel = false;
            OnStyleChanged();
        }

        public void Assign(UserLookAndFeel source)
        {
            style = source.style; skinName = source.skinName; UseDefaultLookAndFeel = source.UseDefaultLookAndFeel;
            OnStyleChanged();
        }

        void OnStyleChanged() => StyleChanged?.Invoke(this, EventArgs.Empty);

        public event EventHandler StyleChanged;
    }

    public static class LookAndFeelHelper
    {
        /// <summary>The colour the skin gives a system colour; with no skin engine, the colour itself.</summary>
        public static Color GetSystemColor(UserLookAndFeel lookAndFeel, Color color) => color;
    }
}
