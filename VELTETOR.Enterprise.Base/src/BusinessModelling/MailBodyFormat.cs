namespace VELTETOR.Enterprise.BusinessModelling
{
    public enum MailBodyFormat
    {
        /// <summary>
        /// Numbering starts at 1, so 0 is not a defined format.
        /// </summary>
        Text = 1,
        Html = 2,
        /// <summary>
        /// Other names: plain text, HTML, and the automatic choice, which is HTML.
        /// </summary>
        PlainText = Text,
        TextPlain = Text,
        HTML = Html,
        Auto = Html
    }
}
