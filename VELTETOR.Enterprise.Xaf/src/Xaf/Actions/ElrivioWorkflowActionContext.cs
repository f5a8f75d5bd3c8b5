/*
 * Supplies typed contexts for each stage of a workflow action: building the popup, executing,
 * execute, executed, completed and canceled. The execute context does not wrap event arguments,
 * unlike the popup-window contexts. Instead it receives the popup view, object space and dialog
 * controller directly, and carries an ExecutedSuccessfully flag that handlers may set. The
 * popup-building context gets its object space after construction through SetupObjectSpace.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.SystemModule;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using VELTETOR.Utils.Metadata;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VELTETOR.Enterprise.Xaf.Actions;

#region CreatePopupWindow

public class WorkflowCreatePopupWindowContext : ActionContext<ElrivioWorkflowAction>
{
	public object? ObjectToShow { get; set; }
	/// <summary>
	/// Unset until SetupObjectSpace assigns it.
	/// </summary>
	public IElrivioObjectSpace ObjectSpace { get; private set; }
	public DialogController DialogController { get; }

	public WorkflowCreatePopupWindowContext(ElrivioWorkflowAction action, DialogController dialogController, CustomMetadata customMetadata)
		: base(action, customMetadata)
	{
		this.DialogController = dialogController;
	}

	internal void SetupObjectSpace(IElrivioObjectSpace objectSpace)
	{
		this.ObjectSpace = objectSpace;
	}
}

#endregion CreatePopupWindow

#region Executing, ExecuteCompleted, Executed, ExecuteCanceled

public class WorkflowExecuteCanceledContext : ActionContext<ElrivioWorkflowAction>
{
	public ActionBaseEventArgs Args { get; }

	public WorkflowExecuteCanceledContext(ElrivioWorkflowAction action, ActionBaseEventArgs e, CustomMetadata customMetadata)
		: base(action, customMetadata)
	{
		this.Args = e;
	}
}

public class WorkflowExecuteCompletedContext : ActionContext<ElrivioWorkflowAction>
{
	public ActionBaseEventArgs Args { get; }

	public WorkflowExecuteCompletedContext(ElrivioWorkflowAction action, ActionBaseEventArgs e, CustomMetadata customMetadata)
		: base(action, customMetadata)
	{
		this.Args = e;
	}
}

public class WorkflowExecuteContext : ActionContext<ElrivioWorkflowAction>
{
	/// <summary>
	/// Holds a View; null means there is no popup view, and the helpers below turn that into null
	/// or empty results.
	/// </summary>
	public View? PopupWindow { get; }
	public IElrivioObjectSpace ObjectSpace { get; }
	public DialogController DialogController { get; }
	/// <summary>
	/// Starts as null; handlers may set it to true or false.
	/// </summary>
	public bool? ExecutedSuccessfully { get; set; }

	public WorkflowExecuteContext(ElrivioWorkflowAction action, View? popupWindow, IElrivioObjectSpace objectSpace,
		DialogController dialogController, CustomMetadata customMetadata)
		: base(action, customMetadata)
	{
		this.PopupWindow = popupWindow;
		this.ObjectSpace = objectSpace;
		this.DialogController = dialogController;
	}

	public object? GetPopupWindowCurrentObject()
	{
		return PopupWindow?.GetCurrentObject();
	}

	/// <summary>
	/// Returns null when there is no popup view or no current object; otherwise the object goes
	/// through ElrivioInvalidOperationException.ThrowIfNotType&lt;T&gt; and that call's result is
	/// returned.
	/// </summary>
	public T? GetPopupWindowCurrentObject<T>()
		where T : class
	{
		object? currentObject = PopupWindow?.GetCurrentObject();
		if (currentObject is not null)
		{
			return ElrivioInvalidOperationException.ThrowIfNotType<T>(currentObject);
		}
		return null;
	}

	public IReadOnlyList<object> GetPopupWindowSelectedObjects()
	{
		if (PopupWindow == null)
		{
			return [];
		}
		return PopupWindow.GetSelectedObjects();
	}

	/// <summary>
	/// Filters the popup's selection to T with OfType and copies it into a new list; with no popup
	/// view the result is an empty collection.
	/// </summary>
	public IReadOnlyCollection<T> GetPopupWindowSelectedObjects<T>()
	{
		if (PopupWindow == null)
		{
			return [];
		}
		return PopupWindow.GetSelectedObjects().OfType<T>().ToList();
	}
}

public class WorkflowExecutedContext : ActionContext<ElrivioWorkflowAction>
{
	public ActionBaseEventArgs Args { get; }

	public WorkflowExecutedContext(ElrivioWorkflowAction action, ActionBaseEventArgs e, CustomMetadata customMetadata)
		: base(action, customMetadata)
	{
		this.Args = e;
	}
}

public class WorkflowExecutingContext : ActionContext<ElrivioWorkflowAction>
{
	/// <summary>
	/// Writes through to the wrapped CancelEventArgs, so setting it changes the args the executing
	/// event passed in.
	/// </summary>
	public bool Cancel
	{
		get { return this.Args.Cancel; }
		set { this.Args.Cancel = value; }
	}

	public CancelEventArgs Args { get; }

	public WorkflowExecutingContext(ElrivioWorkflowAction action, CancelEventArgs e, CustomMetadata customMetadata)
		: base(action, customMetadata)
	{
		this.Args = e;
	}
}

#endregion Executing, ExecuteCompleted, Executed, ExecuteCanceled
