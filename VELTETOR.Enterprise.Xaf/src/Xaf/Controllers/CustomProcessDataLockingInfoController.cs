/*
 * Computes locking info from the unit of work only when the object space is an IElrivioObjectSpace
 * whose data locking manager reports IsActive as not false. In every other case it returns empty
 * info.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.SystemModule;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.Xaf.Controllers;

public class CustomProcessDataLockingInfoController : ProcessDataLockingInfoController
{
	protected override DataLockingInfo GetDataLockingInfo()
	{
		if (base.ObjectSpace is IElrivioObjectSpace elrivioObjectSpace && base.ObjectSpace is IDataLockingManager { IsActive: not false })
		{
			return XafOptimisticLockingHelper.GetDataLockingInfo(elrivioObjectSpace.ElrivioUnitOfWork);
		}
		return DataLockingInfo.Empty;
	}
}
