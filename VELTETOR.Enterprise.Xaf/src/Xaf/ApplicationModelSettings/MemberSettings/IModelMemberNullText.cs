/*
 * Member-node extension holding a localizable NullText string under Behavior. No default value is
 * declared.
 */
using System.ComponentModel;
using DevExpress.ExpressApp.Model;

namespace VELTETOR.Enterprise.Xaf.ApplicationModelSettings.MemberSettings
{
    public interface IModelMemberNullText : IModelNode
    {
        [Category("Behavior")]
        [Localizable(true)]
        string NullText { get; set; }
    }
}
