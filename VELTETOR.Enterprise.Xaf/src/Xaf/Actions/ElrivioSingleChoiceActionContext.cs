/*
 * Gives a SingleChoiceAction a typed context for each stage of its run: executing, execute,
 * execute with object space, executed, completed and canceled. The two execute contexts offer the
 * same helpers for the chosen item, all of which read Args.SelectedChoiceActionItem. They expose
 * the raw selection and current object only through IElrivioActionContextWithSelection. The
 * object-space variant passes itself and its object space to ActionContextExtension, which
 * resolves the current and selected objects. The executing context lets a handler set Cancel on
 * the wrapped CancelEventArgs.
 */
using DevExpress.ExpressApp.Actions;
using VELTETOR.Enterprise.Xaf.Actions.Context;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils.Metadata;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace VELTETOR.Enterprise.Xaf.Actions;

#region Executing, ExecuteCompleted, Executed, ExecuteCanceled

public class SingleChoiceExecuteCanceledContext : ActionContext<SingleChoiceAction>
{
	public ActionBaseEventArgs Args { get; }

	public SingleChoiceExecuteCanceledContext(SingleChoiceAction action, ActionBaseEventArgs e, CustomMetadata customMetadata)
		: base(action, customMetadata)
	{
		this.Args = e;
	}
}

public class SingleChoiceExecuteCompletedContext : ActionContext<SingleChoiceAction>
{
	public ActionBaseEventArgs Args { get; }

	public SingleChoiceExecuteCompletedContext(SingleChoiceAction action, ActionBaseEventArgs e, CustomMetadata customMetadata)
		: base(action, customMetadata)
	{
		this.Args = e;
	}
}

public class SingleChoiceExecuteContext : ActionContext<SingleChoiceAction>, IElrivioActionContextWithSelection
{
	public SingleChoiceActionExecuteEventArgs Args { get; }

	public SingleChoiceExecuteContext(SingleChoiceAction action, SingleChoiceActionExecuteEventArgs e, CustomMetadata customMetadata)
		: base(action, customMetadata)
	{
		this.Args = e;
	}

	/// <summary>
	/// Returns false when nothing is selected and when the selected item's Id differs; the string
	/// comparison is ordinal and case-sensitive.
	/// </summary>
	public bool IsSelected(string itemId)
	{
		return this.Args.SelectedChoiceActionItem is not null && this.Args.SelectedChoiceActionItem.Id == itemId;
	}

	/// <summary>
	/// Throws InvalidCastException when no item is selected; FindSelectedItem and HasSelectedItem
	/// check without throwing.
	/// </summary>
	public ChoiceActionItem GetSelectedItem()
	{
		if (this.Args.SelectedChoiceActionItem is null)
		{
			throw new InvalidCastException($"{nameof(SingleChoiceAction)} '{this.Args.SelectedChoiceActionItem}' does not have selected choice item!");
		}
		return this.Args.SelectedChoiceActionItem;
	}

	public object? GetSelectedItemData()
	{
		// Throws through GetSelectedItem when nothing is selected; otherwise returns the item's
		// Data, which may be null.
		return this.GetSelectedItem().Data;
	}

	/// <summary>
	/// Casts Data directly to T, so Data of another type throws InvalidCastException; a missing
	/// selection throws before the cast is reached.
	/// </summary>
	public T? GetSelectedItemData<T>()
	{
		return (T?)GetSelectedItem().Data;
	}

	public ChoiceActionItem? FindSelectedItem()
	{
		return this.Args.SelectedChoiceActionItem;
	}

	public bool HasSelectedItem()
	{
		return this.Args.SelectedChoiceActionItem is not null;
	}

	/// <summary>
	/// Implemented explicitly, so the raw selection and current object can be reached only through
	/// the interface and are not public members of this class.
	/// </summary>
	System.Collections.IList IElrivioActionContextWithSelection.SelectedObjects { get { return this.Args.SelectedObjects; } }
	object IElrivioActionContextWithSelection.CurrentObject { get { return this.Args.CurrentObject; } }
}

public class SingleChoiceExecutedContext : ActionContext<SingleChoiceAction>
{
	public ActionBaseEventArgs Args { get; }

	public SingleChoiceExecutedContext(SingleChoiceAction action, ActionBaseEventArgs e, CustomMetadata customMetadata)
		: base(action, customMetadata)
	{
		this.Args = e;
	}
}

public class SingleChoiceExecuteWithObjectSpaceContext : ActionContext<SingleChoiceAction>, IElrivioActionContextWithSelection
{
	public SingleChoiceActionExecuteEventArgs Args { get; }
	public IElrivioObjectSpace ObjectSpace { get; }

	public SingleChoiceExecuteWithObjectSpaceContext(SingleChoiceAction action, IElrivioObjectSpace objectSpace,
		SingleChoiceActionExecuteEventArgs e, CustomMetadata customMetadata)
		: base(action, customMetadata)
	{
		this.ObjectSpace = objectSpace;
		this.Args = e;
	}

	public object? GetCurrentObject()
	{
		// Delegates to ActionContextExtension with this context and its ObjectSpace, and that
		// method decides how the current object is obtained.
		return ActionContextExtension.GetCurrentObject(this, this.ObjectSpace);
	}

	public T? GetCurrentObject<T>()
		where T : class, IElrivioObject
	{
		return ActionContextExtension.GetCurrentObject<T>(this, this.ObjectSpace);
	}

	public IReadOnlyCollection<object> GetSelectedObjects()
	{
		return ActionContextExtension.GetSelectedObjects(this, this.ObjectSpace);
	}

	public IReadOnlyCollection<T> GetSelectedObjects<T>()
	{
		return ActionContextExtension.GetSelectedObjects<T>(this, this.ObjectSpace);
	}

	/// <summary>
	/// Mirrors SingleChoiceExecuteContext: these selection helpers read the same
	/// Args.SelectedChoiceActionItem with the same null handling.
	/// </summary>
	public bool IsSelected(string itemId)
	{
		return this.Args.SelectedChoiceActionItem is not null && this.Args.SelectedChoiceActionItem.Id == itemId;
	}

	public ChoiceActionItem GetSelectedItem()
	{
		if (this.Args.SelectedChoiceActionItem is null)
		{
			throw new InvalidCastException($"{nameof(SingleChoiceAction)} '{this.Args.SelectedChoiceActionItem}' does not have selected choice item!");
		}
		return this.Args.SelectedChoiceActionItem;
	}

	public object? GetSelectedItemData()
	{
		return this.GetSelectedItem().Data;
	}

	public T? GetSelectedItemData<T>()
	{
		return (T?)GetSelectedItem().Data;
	}

	public ChoiceActionItem? FindSelectedItem()
	{
		return this.Args.SelectedChoiceActionItem;
	}

	public bool HasSelectedItem()
	{
		return this.Args.SelectedChoiceActionItem is not null;
	}

	System.Collections.IList IElrivioActionContextWithSelection.SelectedObjects { get { return this.Args.SelectedObjects; } }
	object IElrivioActionContextWithSelection.CurrentObject { get { return this.Args.CurrentObject; } }
}

public class SingleChoiceExecutingContext : ActionContext<SingleChoiceAction>
{
	/// <summary>
	/// Reads and writes the wrapped CancelEventArgs.Cancel, so the value set here is what the
	/// caller that raised the executing event sees.
	/// </summary>
	public bool Cancel
	{
		get { return this.Args.Cancel; }
		set { this.Args.Cancel = value; }
	}

	public CancelEventArgs Args { get; }

	public SingleChoiceExecutingContext(SingleChoiceAction action, CancelEventArgs e, CustomMetadata customMetadata)
		: base(action, customMetadata)
	{
		this.Args = e;
	}
}

#endregion Executing, ExecuteCompleted, Executed, ExecuteCanceled
