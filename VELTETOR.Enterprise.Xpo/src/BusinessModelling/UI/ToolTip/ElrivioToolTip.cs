/*
 * A tooltip made of title, content and footer sections, each created once and never replaced; it
 * counts as empty only when none of the three has text or an image.
 */
using System.ComponentModel;

namespace VELTETOR.Enterprise.BusinessModelling.UI.ToolTip;

public class ElrivioToolTip
{
    public ElrivioToolTipItem Title { get; } = new ElrivioToolTipItem();
    public ElrivioToolTipItem Content { get; } = new ElrivioToolTipItem();
    public ElrivioToolTipItem Footer { get; } = new ElrivioToolTipItem();

    [DefaultValue(true)]
    public bool AllowHtml { get; set; } = true;

    [DefaultValue(true)]
    public bool ShowFooterSeparator { get; set; } = true;

    public int? ExplicitMaxWidth { get; set; }
    public bool FixedToolTipWidth { get; set; }

    public bool IsEmpty => Title.IsEmpty && Content.IsEmpty && Footer.IsEmpty;
}
