/*
 * Exposes a read-only Name; INamingSupported adds the setter.
 */
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling
{
    public interface INamedObject
    {
        string Name { get; }
    }
}
