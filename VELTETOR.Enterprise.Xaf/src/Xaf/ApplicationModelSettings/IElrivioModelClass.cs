/*
 * Extension of a class node that adds a read-only child node of validation rules and a flag saying
 * whether objects of the class can be cloned.
 */
using System.ComponentModel;
using DevExpress.ExpressApp.Model;
using VELTETOR.Enterprise.Xaf.ApplicationModelSettings.Validation;

namespace VELTETOR.Enterprise.Xaf.ApplicationModelSettings
{
    /// <summary>
    ///     Provides additional information about the IModelClass extension node.
    /// </summary>
    public interface IElrivioModelClass : IModelNode
    {
        [Description("Provides access to the validation rules.")]
        IModelValidationRules ValidationRules { get; }

        /// <summary>
        /// The value is calculated from IsCloneable on the base class's node, so a class inherits
        /// its parent's setting until it sets its own.
        /// </summary>
        [ModelValueCalculator("((IElrivioModelClass)BaseClass)", "IsCloneable")]
        [Category("Behavior")]
        [Description("Indicates whether objects of the current class can be cloned.")]
        bool IsCloneable { get; set; }
    }
}
