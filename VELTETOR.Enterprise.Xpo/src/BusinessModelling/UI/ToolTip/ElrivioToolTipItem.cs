namespace VELTETOR.Enterprise.BusinessModelling.UI.ToolTip;

public class ElrivioToolTipItem
{
    /// <summary>
    /// XAF ToolTip is always using string and a string is always present -> empty
    /// In the source - if ToolTip is null or an empty string, the ToolTip is not set (pointer doesn't rotate when is over the component)
    /// ElrivioToolTip is set to new instance -> it has "texts" set to empty strings and it's not null as pointer indicates so
    /// </summary>
    public string Text { get; set; }

    public string ImageName { get; set; }
    public ToolTipAlignment ImageAlign { get; set; }

    /// <summary>
    /// Whitespace-only text counts as empty.
    /// </summary>
    public bool IsEmpty => string.IsNullOrWhiteSpace(Text) && string.IsNullOrWhiteSpace(ImageName);
}
