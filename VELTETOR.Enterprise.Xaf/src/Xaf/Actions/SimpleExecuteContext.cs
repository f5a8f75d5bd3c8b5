using DevExpress.ExpressApp.Actions;
using VELTETOR.Utils.Metadata;

namespace VELTETOR.Enterprise.Xaf.Actions;

/// <summary>
/// Context for a plain simple-action execute. The raw args' selection is exposed only through
/// IElrivioActionContextWithSelection, which the shared extension helpers read.
/// </summary>
public class SimpleExecuteContext : ActionContext<SimpleAction>, Context.IElrivioActionContextWithSelection
{
	public SimpleActionExecuteEventArgs Args { get; }
	/// <summary>
	/// Explicit implementation keeps SelectedObjects off the public surface, so callers use Args or
	/// the helpers.
	/// </summary>
	System.Collections.IList Context.IElrivioActionContextWithSelection.SelectedObjects { get { return this.Args.SelectedObjects; } }
	object Context.IElrivioActionContextWithSelection.CurrentObject { get { return this.Args.CurrentObject; } }

	public SimpleExecuteContext(SimpleAction action, SimpleActionExecuteEventArgs e, CustomMetadata customMetadata)
		: base(action, customMetadata)
	{
		this.Args = e;
	}
}
