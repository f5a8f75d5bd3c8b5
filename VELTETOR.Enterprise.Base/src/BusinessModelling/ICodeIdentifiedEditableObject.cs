/*
 * Re-declares Code from ICodeIdentifiedObject with a setter added.
 */
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling
{
    public interface ICodeIdentifiedEditableObject : ICodeIdentifiedObject
    {
        new string Code { get; set; }
    }
}
