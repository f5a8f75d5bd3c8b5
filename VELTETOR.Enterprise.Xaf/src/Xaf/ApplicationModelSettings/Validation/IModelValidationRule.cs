using System.ComponentModel;
using DevExpress.ExpressApp.Model;

namespace VELTETOR.Enterprise.Xaf.ApplicationModelSettings.Validation
{
    /// <summary>
    ///     Provides the IModelValidationOptions.ImportantRule and IModelValidationOptions.SkippedRule items.
    /// </summary>
    public interface IModelValidationRule : IModelNode
    {
        /// <summary>
        ///     Specifies a type of the rule attribue.
        /// </summary>
        [ReadOnly(true)]
        [Description("Type of the rule attribute")]
        string Type { get; set; }


        /// <summary>
        ///     Specifies a customized validation message.
        /// </summary>
        [Localizable(true)]
        [Category("Appearance")]
        [Description("Message template of the validation rule")]
        string MessageTemplate { get; set; }
    }
}
