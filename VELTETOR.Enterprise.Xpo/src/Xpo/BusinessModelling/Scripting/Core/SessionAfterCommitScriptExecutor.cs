/*
 * Abstract contract for running script code against a session with XPO session manipulation event
 * arguments.
 */
using DevExpress.Xpo;

namespace VELTETOR.Enterprise.Xpo.BusinessModelling.Scripting.Core
{
	public abstract class SessionAfterCommitScriptExecutor
	{
		public abstract void Execute(IElrivioSession session, SessionManipulationEventArgs e, string scriptCode,
			string scriptIdentifier);
	}
}
