/*
 * Returns extender descriptors in a dictionary keyed by string.
 */
using System.Collections.Generic;

namespace VELTETOR.Enterprise.BusinessModelling.General
{
    public interface IExtenderSupported
    {
        Dictionary<string, IExtenderDescriptor> GetExtenderProperties();
    }
}
