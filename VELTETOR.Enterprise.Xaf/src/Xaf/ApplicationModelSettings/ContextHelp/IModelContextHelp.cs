using System.ComponentModel;
using DevExpress.ExpressApp.Model;

namespace VELTETOR.Enterprise.Xaf.ApplicationModelSettings.ContextHelp
{
    /// <summary>
    /// Holds only the page name rather than a full address. It is null by default.
    /// </summary>
    public interface IModelContextHelp
    {
        /// <summary>
        ///     Page name (part of url confluence page)
        /// </summary>
        [Category("Context help settings")]
        [DefaultValue(null)]
        string DocumentationPageName { get; set; }
    }
}
