#if NETFRAMEWORK
using System;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Xpo.DB;

namespace VELTETOR.Enterprise.Xpo;

// .NET Framework has no default interface members: the factory carries the defaults of IUnitOfWorkFactory,
// each delegating to the data layer factory or to the scripting.
public abstract partial class ElrivioUnitOfWorkFactory
{
	ISequenceGenerator IUnitOfWorkFactory.SequenceGenerator => ((IUnitOfWorkFactory)this).DataLayerFactory.SequenceGenerator;

	Type IUnitOfWorkFactory.UserType => ((IUnitOfWorkFactory)this).DataLayerFactory.UserType;

	Type IUnitOfWorkFactory.RoleType => ((IUnitOfWorkFactory)this).DataLayerFactory.RoleType;

	Type IUnitOfWorkFactory.ReportType => ((IUnitOfWorkFactory)this).DataLayerFactory.ReportType;

	void IUnitOfWorkFactory.EnableScripting(bool throwExpcetionOnCompilationError, bool recreateCache) => ((IUnitOfWorkFactory)this).Scripting.Enable(throwExpcetionOnCompilationError, recreateCache);

	void IUnitOfWorkFactory.DisableScripting(bool clearCache) => ((IUnitOfWorkFactory)this).Scripting.Disable(clearCache);

	ICriteriaOperatorPatcher IUnitOfWorkFactory.CreateCriteriaPatcher(IElrivioSecurityUser currentUser) => ((IUnitOfWorkFactory)this).DataLayerFactory.CreateCriteriaPatcher(currentUser);
}
#endif
