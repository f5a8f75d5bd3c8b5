using System.ComponentModel;
using DevExpress.ExpressApp.Model;

namespace VELTETOR.Enterprise.Xaf.ApplicationModelSettings
{
    /// <summary>
    ///     Provides additional information about the IModelApplication extension node.
    /// </summary>
    public interface IElrivioModelOptions : IModelNode
    {
        /// <summary>
        ///     Context help options
        /// </summary>
        [Category("Context help settings")]
        [DefaultValue(null)]
        [Description("Documentation url")]
        [Localizable(true)]
        string ConfluenceUrl { get; set; }
    }
}
