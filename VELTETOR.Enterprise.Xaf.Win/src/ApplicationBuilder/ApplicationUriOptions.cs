/*
 * Settings pairing an application URI with a flag to register it at startup.
 */
namespace VELTETOR.Enterprise.Xaf.Win.ApplicationBuilder
{
    public class ApplicationUriOptions
    {
        public string ApplicationUri { get; set; }
        public bool RegisterApplicationUriOnStartup { get; set; }
    }
}
