/*
 * Model-node flag that turns diagnostic information on; it is off by default.
 */
using System.ComponentModel;
using DevExpress.ExpressApp.Model;

namespace VELTETOR.Enterprise.Xaf.ApplicationModelSettings.ModelOptions
{
    public interface IModelDiagnosticInfo : IModelNode
    {
        [DefaultValue(false)]
        bool IsDiagnosticInfoEnabled { get; set; }
    }
}
