using System.ComponentModel;
using DevExpress.ExpressApp.Model;

namespace VELTETOR.Enterprise.Xaf.ApplicationModelSettings
{
    /// <summary>
    ///     Provides additional information about which nodes can be used for specifying lock layout.
    /// </summary>
    public interface IModelLayoutLocking : IModelNode
    {
        /// <summary>
        /// There is no default attribute, so a layout reads as unlocked (false) until set.
        /// </summary>
        [Category("Behavior")]
        [Description("Specifies whether the layout is locked/approved.")]
        bool LockLayout { get; set; }
    }
}
