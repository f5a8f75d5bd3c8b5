namespace VELTETOR.BOMES.Persistent.FactoryData;
/// <summary>
/// Marks a class whose members are extended in other files of the same partial class.
/// </summary>
public interface IClassExtender
{
}
