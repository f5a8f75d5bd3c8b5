/*
 * Declares one operation that refreshes tree references inside a given unit of work.
 */
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.BusinessModelling.Hierarchy
{
    public interface ITreeReferenceManager
    {
        void UpdateTreeReferences(IElrivioUnitOfWork uow);
    }
}
