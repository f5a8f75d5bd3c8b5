/*
 * Constants for model setting names and the text values they take, so callers share one spelling
 * instead of repeating literals; each name constant's text equals its member name.
 */
namespace VELTETOR.Enterprise
{
    public static class ModelDefaultProperty
    {
        public const string AllowNew = "AllowNew";
        public const string AllowEdit = "AllowEdit";
        public const string AllowDelete = "AllowDelete";
        public const string MinValue = "MinValue";
        public const string MaxValue = "MaxValue";
        public const string DisplayFormat = "DisplayFormat";
        public const string EditMask = "EditMask";
        public const string EditMaskType = "EditMaskType";
        public const string IsCloneable = "IsCloneable";
        public const string NullText = "NullText";
        public const string PropertyEditorType = "PropertyEditorType";
        public const string ItemTextVisibility = "ItemTextVisibility";
        public const string IsVisibleInDashboards = "IsVisibleInDashboards";
    }
    /// <summary>
    /// True and False match what bool.ToString returns, so a setting written from a bool compares
    /// equal to them.
    /// </summary>
    public static class ModelDefaultValue
    {
        public const string True = "True";
        public const string False = "False";

        /// <summary>
        /// Edit mask of nullable numeric members: none, so the editor accepts an empty value.
        /// </summary>
        public const string NullableNumericInputEditMask = "";
    }
}
