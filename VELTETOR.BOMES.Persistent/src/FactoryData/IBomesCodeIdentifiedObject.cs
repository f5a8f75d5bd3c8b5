using VELTETOR.Enterprise.BusinessModelling;

namespace VELTETOR.BOMES.Persistent.FactoryData;
/// <summary>
/// An object with an editable code and a guid; EnsureCode fills a missing code from both.
/// </summary>
public interface IBomesCodeIdentifiedObject : ICodeIdentifiedEditableObject, IGuidIdentifiedObject
{
}
