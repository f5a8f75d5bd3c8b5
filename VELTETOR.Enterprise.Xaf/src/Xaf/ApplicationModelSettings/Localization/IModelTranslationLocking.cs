/*
 * Model node holding a translation lock as a localizable string that defaults to "0". The model
 * editor shows it only where IModelTranslationLockingVisibility allows it.
 */
using System.ComponentModel;
using DevExpress.ExpressApp.Model;

namespace VELTETOR.Enterprise.Xaf.ApplicationModelSettings.Localization
{
    public interface IModelTranslationLocking : IModelNode
    {
        /// <summary>
        /// Specifies whether the translation is locked/approved.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue("0")]
        [ModelBrowsable(typeof(IModelTranslationLockingVisibility))]
        [Description("Specifies whether the traslation is locked/approved.")]
        [Localizable(true)]
        string LockTranslation { get; set; }
    }
}
