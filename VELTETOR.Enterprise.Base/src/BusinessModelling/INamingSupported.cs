/*
 * Re-declares Name from INamedObject with a setter, making it editable.
 */
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling
{
    public interface INamingSupported : INamedObject
    {
        new string Name { get; set; }
    }
}
