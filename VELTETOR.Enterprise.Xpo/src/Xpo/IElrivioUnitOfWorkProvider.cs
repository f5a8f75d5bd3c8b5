/*
 * Single read-only property giving access to an IElrivioUnitOfWork.
 */
namespace VELTETOR.Enterprise.Xpo
{
    public interface IElrivioUnitOfWorkProvider
    {
        IElrivioUnitOfWork ElrivioUnitOfWork { get; }
    }
}
