/*
 * Focused-row styling choices; Description attributes supply display text, and the values are
 * fixed at 0 and 1.
 */
using System.ComponentModel;

namespace VELTETOR.Enterprise.Xaf.Win.ApplicationModelSettings
{
    public enum FocusedRowAppearanceStyle
    {
        [Description("Ignore Color")]
        IgnoreColor = 0,
        [Description("Modify Color")]
        ModifyColor = 1
    }
}
