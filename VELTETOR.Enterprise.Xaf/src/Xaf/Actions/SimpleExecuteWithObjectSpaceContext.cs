/*
 * Context for a simple action that runs with an object space; ActionContextExtension resolves
 * current and selected objects from this context and its ObjectSpace.
 */
using DevExpress.ExpressApp.Actions;
using VELTETOR.Enterprise.Xaf.Actions.Context;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using VELTETOR.Utils.Metadata;
using System.Collections.Generic;

namespace VELTETOR.Enterprise.Xaf.Actions;

public class SimpleExecuteWithObjectSpaceContext : ActionContext<SimpleAction>, IElrivioActionContextWithSelection
{
	public SimpleActionExecuteEventArgs Args { get; }
	public IElrivioObjectSpace ObjectSpace { get; }

	public SimpleExecuteWithObjectSpaceContext(SimpleAction action, IElrivioObjectSpace objectSpace, SimpleActionExecuteEventArgs e,
		CustomMetadata customMetadata)
		: base(action, customMetadata)
	{
		// The object space is required here, so the helpers below never receive null; Args is
		// stored unchecked.
		ElrivioArgumentException.ThrowIfNull(objectSpace);
		this.Args = e;
		this.ObjectSpace = objectSpace;
	}

	public object? GetCurrentObject()
	{
		return ActionContextExtension.GetCurrentObject(this, this.ObjectSpace);
	}

	public T? GetCurrentObject<T>()
		where T : class, IElrivioObject
	{
		return ActionContextExtension.GetCurrentObject<T>(this, this.ObjectSpace);
	}

	/// <summary>
	/// Returns whatever collection ActionContextExtension builds from the args' selection and this
	/// ObjectSpace.
	/// </summary>
	public IReadOnlyCollection<object> GetSelectedObjects()
	{
		return ActionContextExtension.GetSelectedObjects(this, this.ObjectSpace);
	}

	public IReadOnlyCollection<T> GetSelectedObjects<T>()
	{
		return ActionContextExtension.GetSelectedObjects<T>(this, this.ObjectSpace);
	}

	/// <summary>
	/// Explicit members hand the raw args' selection and current object to interface readers
	/// without exposing them as public members.
	/// </summary>
	System.Collections.IList IElrivioActionContextWithSelection.SelectedObjects { get { return this.Args.SelectedObjects; } }
	object IElrivioActionContextWithSelection.CurrentObject { get { return this.Args.CurrentObject; } }
}
