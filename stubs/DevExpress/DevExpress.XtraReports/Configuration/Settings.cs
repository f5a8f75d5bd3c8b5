// Stands in for DevExpress.XtraReports.Configuration (process-wide report designer settings), written from this
// project's callers.
namespace DevExpress.XtraReports.Configuration
{
    /// <summary>What the report design analyzer shows.</summary>
    public class DesignAnalyzerOptions
    {
        public bool EnableErrorCodeLinks { get; set; }
        public bool EnableReportCreationErrorSource { get; set; }
        public bool EnableReportExportErrorSource { get; set; }
        public bool EnableReportLayoutErrorSource { get; set; }
        public bool EnableReportScriptsErrorSource { get; set; }
        public bool ShowErrors { get; set; }
        public bool ShowWarnings { get; set; }
        public bool ShowMessages { get; set; }
        public bool ShowNotificationPopup { get; set; }
    }

    public class UserDesignerOptions
    {
        public bool ShowDesignAnalyzerNotificationPopup { get; set; }

        /// <summary>How deep the designer's field list expands members when searching (0: not at all).</summary>
        public int FieldListMaxExpandLevelOnSearch { get; set; }
    }

    public class Settings
    {
        public static Settings Default { get; } = new Settings();

        public DesignAnalyzerOptions DesignAnalyzerOptions { get; } = new DesignAnalyzerOptions();

        public UserDesignerOptions UserDesignerOptions { get; } = new UserDesignerOptions();
    }
}
