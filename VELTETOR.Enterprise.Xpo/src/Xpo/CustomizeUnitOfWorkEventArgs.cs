/*
 * Event arguments that carry only the unit of work passed to the constructor, exposed read-only.
 */
using System;

namespace VELTETOR.Enterprise.Xpo;

public class CustomizeUnitOfWorkEventArgs : EventArgs
{
    public IElrivioUnitOfWork UnitOfWork { get; }

    public CustomizeUnitOfWorkEventArgs(IElrivioUnitOfWork unitOfWork)
    {
        UnitOfWork = unitOfWork;
    }
}
