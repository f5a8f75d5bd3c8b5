/*
 * Carries the unit of work being replaced and its replacement, both set once in the constructor
 * and read-only afterwards.
 */
namespace VELTETOR.Enterprise.Xpo {
    public class ElrivioUnitOfWorkChangingArgs {
        public IElrivioUnitOfWork OldUnitOfWork { get; }
        public IElrivioUnitOfWork NewUnitOfWork { get; }

        public ElrivioUnitOfWorkChangingArgs(IElrivioUnitOfWork oldUnitOfWork, IElrivioUnitOfWork newUnitOfWork) {
            OldUnitOfWork = oldUnitOfWork;
            NewUnitOfWork = newUnitOfWork;
        }
    }
}
