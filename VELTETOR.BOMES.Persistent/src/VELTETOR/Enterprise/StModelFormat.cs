namespace VELTETOR.Enterprise {
    /// <summary>
    /// Names of the application model properties that ModelDefault attributes set.
    /// </summary>
    public static class StModelFormat {
        public const string AllowEdit = "AllowEdit";
        public const string DisplayFormat = "DisplayFormat";
        public const string EditMask = "EditMask";
        public const string IsVisibleInDashboards = "IsVisibleInDashboards";
    }
}
