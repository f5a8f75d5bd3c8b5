using DevExpress.Persistent.Base;

namespace VELTETOR.BOMES.Persistent.FactoryData;
public enum GenerateOutputsRowAction
{
    [ImageName("General_Plus_Green")]
    Add = 0,
    [ImageName("General_X_Red")]
    Delete = 1,
}
