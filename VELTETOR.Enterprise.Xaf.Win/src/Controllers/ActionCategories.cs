namespace VELTETOR.Enterprise.Xaf.Win.Controllers
{
    /// <summary>
    /// The categories (action container ids) the list view actions are placed in.
    /// </summary>
    public static class ActionCategories
    {
        public const string View = "View";
        public const string ViewOperations = "ViewOperations";
        public const string Filters = "Filters";
        public const string ObjectsManipulation = "ObjectsManipulation";
    }
}
