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
        JavaScript,

        /// <summary>
        /// Other names: Liquid notification templates and custom permission texts use the
        /// notification syntax (with its NotificationLink snippets).
        /// </summary>
        Liquid = NotificationSystem,
        CustomPermissions = NotificationSystem,
        Csharp = CSharp,
        CSharpScript = CSharp,
        Text = PlainText
    }
}
