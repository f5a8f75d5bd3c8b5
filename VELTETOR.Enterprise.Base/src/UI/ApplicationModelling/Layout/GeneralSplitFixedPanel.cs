namespace VELTETOR.Enterprise.UI.ApplicationModelling.Layout
{
    /// <summary>
    /// Specifies the panel to be anchored to the edges of the SplitContainer control when the SplitContainer layout changes.
    /// </summary>
    /// <see cref="https://docs.microsoft.com/en-us/dotnet/api/system.windows.forms.splitfixedpanel"/> 
    public enum GeneralSplitFixedPanel
    {
        /// <summary>
        /// None means neither panel keeps a fixed size when the container resizes.
        /// </summary>
        None = 0,
        Panel1 = 1,
        Panel2 = 2,
        BothPanels = 3
    }
}
