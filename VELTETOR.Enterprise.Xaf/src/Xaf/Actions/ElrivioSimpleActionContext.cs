/*
 * Two contexts for the canceled and completed stages of a plain SimpleAction, each holding only
 * the action, the custom metadata and the event arguments it was built with.
 */
using DevExpress.ExpressApp.Actions;
using VELTETOR.Utils.Metadata;

namespace VELTETOR.Enterprise.Xaf.Actions;

public class SimpleExecuteCanceledContext : ActionContext<SimpleAction>
{
	public ActionBaseEventArgs Args { get; }

	public SimpleExecuteCanceledContext(SimpleAction action, ActionBaseEventArgs e, CustomMetadata customMetadata)
		: base(action, customMetadata)
	{
		this.Args = e;
	}
}

public class SimpleExecuteCompletedContext : ActionContext<SimpleAction>
{
	public ActionBaseEventArgs Args { get; }

	public SimpleExecuteCompletedContext(SimpleAction action, ActionBaseEventArgs e, CustomMetadata customMetadata)
		: base(action, customMetadata)
	{
		this.Args = e;
	}
}
