using System.ComponentModel;
using DevExpress.ExpressApp.Model;

namespace VELTETOR.Enterprise.Xaf.ApplicationModelSettings.ModelOptions
{
    /// <summary>
    ///     Provides additional information about the IModelOptions extension node.
    /// </summary>
    public interface IModelPromptOnExit : IModelNode
    {
        /// <summary>
        /// True by default, so the exit confirmation is on. Setting it to false turns the
        /// confirmation off.
        /// </summary>
        [DefaultValue(true)]
        [Description("Vypne zobrazovani dotazu potvrzeni o vypnuti aplikace.")]
        bool IsPromptOnExitEnabled { get; set; }
    }
}
