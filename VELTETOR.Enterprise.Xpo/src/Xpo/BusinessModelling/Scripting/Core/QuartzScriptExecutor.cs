/*
 * Abstract contract for running script code asynchronously, given a unit-of-work factory and a
 * cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace VELTETOR.Enterprise.Xpo.BusinessModelling.Scripting.Core
{
	public abstract class QuartzScriptExecutor
	{
		public abstract Task ExecuteAsync(IUnitOfWorkFactory factory, CancellationToken cancellationToken, string scriptCode, string scriptIdentifier);
	}
}
