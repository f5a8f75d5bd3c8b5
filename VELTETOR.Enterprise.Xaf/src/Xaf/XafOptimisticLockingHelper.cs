using DevExpress.ExpressApp.SystemModule;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.Xaf;

/// <summary>
/// Finds the objects of a unit of work that someone else changed or deleted since they were loaded, so that
/// saving them would fail the optimistic lock check of the commit.
/// </summary>
public static class XafOptimisticLockingHelper
{
	/// <summary>
	/// Compares the lock field each changed object was loaded with against the value stored now; new objects and
	/// classes without optimistic locking are never reported.
	/// </summary>
	public static DataLockingInfo GetDataLockingInfo(IElrivioUnitOfWork unitOfWork)
	{
		var session = unitOfWork.Session;
		using var storedState = unitOfWork.UnitOfWorkFactory.CreateSession();
		var lockedObjects = new List<object>();
		foreach (object obj in unitOfWork.GetObjectsToSave())
		{
			var classInfo = session.GetClassInfo(obj);
			var lockField = classInfo.OptimisticLockField;
			if (lockField == null || session.IsNewObject(obj))
			{
				continue;
			}
			var stored = storedState.Session.GetObjectByKey(classInfo, classInfo.GetId(obj));
			if (stored == null || !Equals(lockField.GetValue(stored), lockField.GetValue(obj)))
			{
				lockedObjects.Add(obj);
			}
		}
		return lockedObjects.Count == 0 ? DataLockingInfo.Empty : new DataLockingInfo(true, lockedObjects);
	}
}
