namespace VELTETOR.Enterprise.BusinessModelling {
    /// <summary>
    /// Application model values shared by the business objects.
    /// </summary>
    public static class ADConstants {
        /// <summary>
        /// Edit mask of whole-number keys, shown with the "#,0.##" display format.
        /// </summary>
        public const string ElrivioNumericEditMask = "";
    }
}
