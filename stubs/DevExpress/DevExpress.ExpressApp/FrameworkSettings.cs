// Stands in for DevExpress.ExpressApp.FrameworkSettings, written from this project's callers (027's WinForms settings
// ask for the latest default behaviour of the framework).
namespace DevExpress.ExpressApp
{
    /// <summary>Which version's default behaviour the framework follows.</summary>
    public enum FrameworkSettingsCompatibilityMode
    {
        Latest
    }

    public static class FrameworkSettings
    {
        public static FrameworkSettingsCompatibilityMode DefaultSettingsCompatibilityMode { get; set; } = FrameworkSettingsCompatibilityMode.Latest;
    }
}
