/*
 * Executing-stage context for a SimpleAction; Cancel reads and writes the wrapped CancelEventArgs,
 * so a value a handler sets lands in those event arguments.
 */
using DevExpress.ExpressApp.Actions;
using VELTETOR.Utils.Metadata;
using System.ComponentModel;

namespace VELTETOR.Enterprise.Xaf.Actions;

public class SimpleExecutingContext : ActionContext<SimpleAction>
{
	public CancelEventArgs Args { get; }
	public bool Cancel
	{
		get { return this.Args.Cancel; }
		set { this.Args.Cancel = value; }
	}

	public SimpleExecutingContext(SimpleAction action, CancelEventArgs e, CustomMetadata customMetadata)
		: base(action, customMetadata)
	{
		this.Args = e;
	}
}
