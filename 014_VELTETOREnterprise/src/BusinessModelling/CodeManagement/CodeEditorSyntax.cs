namespace VELTETOR.Enterprise.BusinessModelling.CodeManagement
{
    /// <summary>
    /// Implicit values 0–4 follow declaration order; inserting a member renumbers the ones after
    /// it.
    /// </summary>
    public enum CodeEditorSyntax
    {
        PlainText,
        Html,
        CSharp,
        NotificationSystem,
        JavaScript
    }
}
