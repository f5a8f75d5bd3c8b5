/*
 * Member-level minimum and maximum values, stored as strings that default to null.
 * IModelViewMemberRangeSettings uses them as defaults for views.
 */
using System.ComponentModel;
using DevExpress.ExpressApp.Model;

namespace VELTETOR.Enterprise.Xaf.ApplicationModelSettings.MemberSettings
{
    public interface IModelMemberRangeSettings : IModelNode
    {
        [Category("Data")]
        [Description("Minimální hodnota.")]
        [DefaultValue(null)]
        string MinValue { get; set; }


        [Category("Data")]
        [Description("Maximální hodnota.")]
        [DefaultValue(null)]
        string MaxValue { get; set; }
    }
}
