#if NETFRAMEWORK
using VELTETOR.Utils.Configuration;

namespace VELTETOR.Enterprise.Xpo;

// .NET Framework has no default interface members: the sessions carry the defaults of IElrivioSession.

internal sealed partial class ElrivioSession
{
    ConnectionString IElrivioSession.ConnectionString => ((IElrivioSession)this).UnitOfWorkFactory.ConnectionString;

    ICriteriaOperatorPatcher IElrivioSession.CreateCriteriaPatcher() => ((IElrivioSession)this).UnitOfWorkFactory.CreateCriteriaPatcher(this.GetCurrentUserFromSecurity());

    void IElrivioSession.EnableScripting(bool throwExpcetionOnCompilationError, bool recreateCache) => ((IElrivioSession)this).Scripting.Enable(throwExpcetionOnCompilationError, recreateCache);

    void IElrivioSession.DisableScripting(bool clearCache) => ((IElrivioSession)this).Scripting.Disable(clearCache);
}

sealed partial class ElrivioUnitOfWork
{
    ConnectionString IElrivioSession.ConnectionString => ((IElrivioSession)this).UnitOfWorkFactory.ConnectionString;

    ICriteriaOperatorPatcher IElrivioSession.CreateCriteriaPatcher() => ((IElrivioSession)this).UnitOfWorkFactory.CreateCriteriaPatcher(this.GetCurrentUserFromSecurity());

    void IElrivioSession.EnableScripting(bool throwExpcetionOnCompilationError, bool recreateCache) => ((IElrivioSession)this).Scripting.Enable(throwExpcetionOnCompilationError, recreateCache);

    void IElrivioSession.DisableScripting(bool clearCache) => ((IElrivioSession)this).Scripting.Disable(clearCache);
}

internal sealed partial class ElrivioNestedUnitOfWork
{
    ConnectionString IElrivioSession.ConnectionString => ((IElrivioSession)this).UnitOfWorkFactory.ConnectionString;

    ICriteriaOperatorPatcher IElrivioSession.CreateCriteriaPatcher() => ((IElrivioSession)this).UnitOfWorkFactory.CreateCriteriaPatcher(this.GetCurrentUserFromSecurity());

    void IElrivioSession.EnableScripting(bool throwExpcetionOnCompilationError, bool recreateCache) => ((IElrivioSession)this).Scripting.Enable(throwExpcetionOnCompilationError, recreateCache);

    void IElrivioSession.DisableScripting(bool clearCache) => ((IElrivioSession)this).Scripting.Disable(clearCache);
}
#endif
