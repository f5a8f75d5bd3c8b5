/*
 * Member-node extension with a localizable text for an empty lookup. No default value is declared.
 */
using System.ComponentModel;
using DevExpress.ExpressApp.Model;


namespace VELTETOR.Enterprise.Xaf.ApplicationModelSettings.MemberSettings
{
    public interface IModelMemberEmptyDataText : IModelNode
    {
        [Category("Behavior")]
        [Description("Text for empty lookup.")]
        [Localizable(true)]
        string EmptyDataText { get; set; }
    }
}
