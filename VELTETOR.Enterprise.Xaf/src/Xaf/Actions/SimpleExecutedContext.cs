/*
 * Wraps the executed-stage event arguments of a SimpleAction together with the action and its
 * custom metadata.
 */
using DevExpress.ExpressApp.Actions;
using VELTETOR.Utils.Metadata;

namespace VELTETOR.Enterprise.Xaf.Actions;

public class SimpleExecutedContext : ActionContext<SimpleAction>
{
	public ActionBaseEventArgs Args { get; }

	public SimpleExecutedContext(SimpleAction action, ActionBaseEventArgs e, CustomMetadata customMetadata)
		: base(action, customMetadata)
	{
		this.Args = e;
	}
}
