namespace VELTETOR.Enterprise.UI.XafTemplates
{
    /// <summary>
    /// Brief: Provies a WaitForm for UI threadblocking operations
    /// </summary>
    public interface IWaitFormSupported
    {
        /// <summary>
        /// Brief: Surfaces the wait form
        /// </summary>
        void ShowWaitForm();

        /// <summary>
        /// Brief: Surfaces the wait form
        /// </summary>
        void ShowWaitForm(int delay);

        /// <summary>
        /// Brief: Surfaces the wait form
        /// </summary>
        void ShowWaitForm(string caption, string description);

        /// <summary>
        /// Brief: Surfaces the wait form
        /// </summary>
        void ShowWaitForm(string caption, string description, int delay);

        /// <summary>
        /// Brief: Updates a wait form
        /// </summary>
        void UpdateWaitForm(string caption, string description);

        /// <summary>
        /// Brief: Closes the wait form regarless of whether its visible or not
        /// </summary>
        void HideWaitForm();
    }
}
