/*
 * Abstract contract for running script code against an object, given the changed property's name
 * and its old and new values.
 */
using VELTETOR.Enterprise.BusinessModelling;

namespace VELTETOR.Enterprise.Xpo.BusinessModelling.Scripting.Core
{
	public abstract class ObjectOnChangedExecutor
	{
		public abstract void Execute(ElrivioBaseObject obj, string propertyName, object oldValue, object newValue, string scriptCode,
			string scriptIdentifier);
	}
}
