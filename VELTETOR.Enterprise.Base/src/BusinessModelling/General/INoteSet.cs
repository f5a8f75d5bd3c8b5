/*
 * Read-only sequence of notes that callers can only enumerate through this interface.
 */
using System.Collections.Generic;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling.General
{
    public interface INoteSet
    {
        IEnumerable<INote> Notes { get; }
    }
}
