using VELTETOR.Utils;
using System;

namespace VELTETOR.Enterprise.BusinessModelling.General
{
    /// <summary>
    /// Makes the linked type and id write-only here; reading them goes through IElrivioLinkedObject.
    /// </summary>
    public interface IElrivioLinkableObject : IElrivioLinkedObject
    {
        new Type LinkedObjectType { set; }

        new object LinkedObjectId { set; }
    }
}
