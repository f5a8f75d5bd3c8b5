/*
 * Model-node flag, on by default, that lets the user manage master-detail mode.
 */
using System.ComponentModel;
using DevExpress.ExpressApp.Model;

namespace VELTETOR.Enterprise.Xaf.ApplicationModelSettings.MasterDetailMode
{
    public interface IMasterDetailModeCanBeManagedByUser : IModelNode
    {
        [DefaultValue(true)]
        bool MasterDetailModeCanBeManagedByUser { get; set; }
    }
}
