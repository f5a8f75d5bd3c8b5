/*
 * Marks an object that owns a note set, exposed read-only.
 */
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling.General
{
    public interface INoteSupported
    {
        INoteSet NoteSet { get; }
    }
}
