/*
 * Defines string constants that act as lookup keys for custom property editors, gathered in one
 * static class so models and editor registrations share the same text. The class holds no state
 * and has no methods. EditorBrowsable(Never) hides it from IntelliSense member lists, but code can
 * still reference it. Because the members are const, the compiler copies each value into every
 * assembly that uses it, so a changed value only takes effect once those assemblies are rebuilt.
 */
using System.ComponentModel;

namespace VELTETOR.Enterprise.BusinessModelling
{
    /// <summary>
    /// Editor alias names used to pick custom property editors. Each value is the member name
    /// prefixed with "ELRIVIO ", and stays stable because models refer to editors by this string.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class ElrivioEditorAliases
    {
        /// <summary>
        /// Renaming a member leaves its string, and so every stored reference, unchanged, while
        /// editing the string changes the key itself; the prefix-plus-name pattern is kept by hand
        /// and nothing in the code enforces it.
        /// </summary>
        public const string ProgressBarPropertyEditor = "ELRIVIO ProgressBarPropertyEditor";
        public const string FileSizePropertyEditor = "ELRIVIO FileSizePropertyEditor";
        public const string OpenFilePropertyEditor = "ELRIVIO OpenFilePropertyEditor";
        public const string RtfEditorWithRibbonToolbar = "ELRIVIO RtfEditorWithRibbonToolbar";
        public const string RtfEditor = "ELRIVIO RtfEditor";               
        public const string DateTimeWithoutActualButtonPropertyEditor = "ELRIVIO DateTimeWithoutActualButtonPropertyEditor";
        public const string FilteredTypePropertyEditor = "ELRIVIO FilteredTypePropertyEditor";
        public const string PercentPropertyEditor = "ELRIVIO PercentPropertyEditor";
        public const string UriPropertyEditor = "ELRIVIO UriPropertyEditor";
        public const string IronPythonEditor = "ELRIVIO IronPythonEditor";
        public const string CodePropertyEditor = "ELRIVIO CodePropertyEditor";
        public const string LabelControlEditor = "ELRIVIO LabelControlEditor";
        public const string ImageBooleanPropertyEditor = "ELRIVIO ImageBooleanPropertyEditor";
        public const string DataTableSpreadsheetControlEditor = "ELRIVIO DataTableSpreadsheetControlEditor";
        public const string TagListPropertyEditor = "ELRIVIO TagListPropertyEditor";
        public const string RecurrenceInfoPropertyEditorWithoutNoEndDateOption = "ELRIVIO RecurrenceInfoPropertyEditorWithoutNoEndDateOption";
        public const string ReportDeliveryRecurrenceInfoPropertyEditor = "ELRIVIO ReportDeliveryRecurrenceInfoPropertyEditor";
        public const string SchedulerFixedIntervalRecurrenceInfoPropertyEditor = "ELRIVIO SchedulerFixedIntervalRecurrenceInfoPropertyEditor";
        public const string SchedulerHourlyRecurrenceInfoPropertyEditor = "ELRIVIO SchedulerHourlyRecurrenceInfoPropertyEditor";
        public const string NonPersistentCheckedListEditor = "ELRIVIO NonPersistentCheckedListEditor";
        /// <summary>
        /// The persistent and non-persistent checked list keys differ only by the "Non" prefix;
        /// they are separate keys and must not be swapped.
        /// </summary>
        public const string PersistentCheckedListEditor = "ELRIVIO PersistentCheckedListEditor";
        public const string DoubleAsJiraTimeSpanPropertyEditor = "ELRIVIO DoubleAsJiraTimeSpanPropertyEditor";
        public const string TimePropertyEditor = "ELRIVIO TimePropertyEditor";        
        public const string HtmlTemplateStringEditor = "ELRIVIO HtmlTemplateStringEditor";
        public const string HtmlContentPropertyEditor = "ELRIVIO HtmlContentPropertyEditor";
        public const string CronExpressionTemplatePropertyEditor = "ELRIVIO CronExpressionTemplatePropertyEditor";
        public const string ImagePropertyEditor = "ELRIVIO ImagePropertyEditor";
        public const string SvgImagePropertyEditor = "ELRIVIO SvgImagePropertyEditor";
        public const string CustomPropertiesEditor = "ELRIVIO CustomPropertiesEditor";
        public const string StringPropertyEditor = "ELRIVIO StringPropertyEditor";
        public const string CriteriaPropertyEditor = "ELRIVIO CriteriaPropertyEditor";
        public const string XafActionPropertyEditor = "ELRIVIO XafActionPropertyEditor";
        /// <summary>
        /// Any member added below should follow the same pattern and must not reuse an existing
        /// value, because two constants with equal text form one key.
        /// </summary>
        public const string ImageNamePropertyEditor = "ELRIVIO ImageNamePropertyEditor";
    }
}
