/*
 * Abstract contract for running a named script's code against one object, as an
 * IObjectScriptExecutor.
 */
using VELTETOR.Enterprise.BusinessModelling;

namespace VELTETOR.Enterprise.Xpo.BusinessModelling.Scripting.Core
{
	public abstract class ObjectOnDeletingExecutor : IObjectScriptExecutor
	{
		public abstract void Execute(ElrivioBaseObject obj, string scriptCode, string scriptIdentifier);
	}
}
