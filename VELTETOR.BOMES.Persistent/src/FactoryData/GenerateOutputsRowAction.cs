using DevExpress.Persistent.Base;

namespace VELTETOR.BOMES.Persistent.FactoryData;
public enum GenerateOutputsRowAction
{
    [ImageName("General_Plus_Green")]
    Add = 0,
    [ImageName("General_X_Red")]
    Delete = 1,
    /// <summary>Generate outputs: an output the source gives that the node lacks.</summary>
    AddNewOutput = Add,
    /// <summary>Generate outputs: an output the node has that the source no longer gives.</summary>
    RemoveExistingOutput = Delete,
}
