/*
 * Enum choosing a visual or text editor for new data sets; each member is tied to an image by
 * name.
 */
using DevExpress.Persistent.Base;

namespace VELTETOR.Enterprise.BusinessModelling.DomainComponents
{
    public enum NewDataSetEditorType
    {
        [ImageName("Enum_NewDataSetEditorType_Visual")]
        Visual = 0,
        [ImageName("Enum_NewDataSetEditorType_Text")]
        Text = 1
    }
}
