namespace VELTETOR.Enterprise.Xaf.Win.Logic
{
    /// <summary>
    /// Texts of the wait form shown while a form loads parts of itself on activation.
    /// </summary>
    public static class AsynchronousOperationsOnFormActivationMessage
    {
        /// <summary>
        /// Shown while the page of a tabbed layout group that was selected is being created.
        /// </summary>
        public const string OnTabbedGroupItemChanging = "Loading the tab page...";
    }
}
