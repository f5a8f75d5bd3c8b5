namespace VELTETOR.Enterprise.UI.XafTemplates
{
    /// <summary>
    /// Obsolete; using it raises a compiler warning.
    /// </summary>
    [Obsolete("https://helpdesk.example/browse/ES_ELRIVIO-1258")]
    public interface IResetPanelsSupported
    {
        /// <summary>
        /// Restores the DockManager layout.
        /// </summary>
        void RestoreDockManagerLayout();
    }
}
