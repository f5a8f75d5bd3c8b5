/*
 * View-level MinValue and MaxValue, calculated from the matching properties on the member's
 * IModelMemberRangeSettings node, which is reached through ModelMember. A view uses the member's
 * range until it overrides it, and both values stay null strings when neither level sets them.
 */
using System.ComponentModel;
using DevExpress.ExpressApp.Model;

namespace VELTETOR.Enterprise.Xaf.ApplicationModelSettings.MemberSettings
{
    public interface IModelViewMemberRangeSettings : IModelNode
    {
        [Category("Data")]
        [Description("Minimální hodnota.")]
        [DefaultValue(null)]
        [ModelValueCalculator("ModelMember", typeof(IModelMemberRangeSettings), "MinValue")]
        string MinValue { get; set; }


        [Category("Data")]
        [Description("Maximální hodnota.")]
        [DefaultValue(null)]
        [ModelValueCalculator("ModelMember", typeof(IModelMemberRangeSettings), "MaxValue")]
        string MaxValue { get; set; }
    }
}
