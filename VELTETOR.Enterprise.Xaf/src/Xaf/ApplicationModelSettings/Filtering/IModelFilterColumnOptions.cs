/*
 * List-view column filtering settings with two switches, Excel-like column filtering and the auto
 * filter row. Both are BooleanList values whose default is BooleanList.Null rather than a fixed on
 * or off.
 */
using System.ComponentModel;
using DevExpress.ExpressApp.Model;

namespace VELTETOR.Enterprise.Xaf.ApplicationModelSettings.Filtering
{
    [Description("Settings for filtering columns in list view")]
    public interface IModelFilterColumnOptions : IModelNode
    {
        [DefaultValue(BooleanList.Null)]
        [Category("Behavior")]
        [Description("Excel like filtering in column")]
        BooleanList IsExcelFilterEnabled { get; set; }


        [DefaultValue(BooleanList.Null)]
        [Category("Behavior")]
        [Description("Filtering with auto filter row in column")]
        BooleanList IsAutoFilterRowEnabled { get; set; }
    }
}
