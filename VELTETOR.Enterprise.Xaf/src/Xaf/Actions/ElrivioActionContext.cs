/*
 * Wraps the event arguments of each stage of a popup-window action in a typed context: creating
 * the popup, executing, execute, executed and completed. Each context shares the action and custom
 * metadata held by ActionContext. Several properties read and write straight through to the
 * wrapped args, so a value a handler sets lands in those event arguments. The execute context adds
 * helpers that read the current and selected objects of the popup's view, and returns null or
 * empty results when there is no view. Object spaces are attached after construction through
 * internal setters.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.SystemModule;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using VELTETOR.Utils.Metadata;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace VELTETOR.Enterprise.Xaf.Actions;

public class PopupWindowCreateContext : ActionContext<ElrivioPopupWindowAction>
{
	public object? ObjectToShow { get; set; }
	/// <summary>
	/// Unset until SetupObjectSpace assigns it, so code that reads it must run after that call.
	/// </summary>
	public IElrivioObjectSpace ObjectSpace { get; private set; }
	public CustomizePopupWindowParamsEventArgs Args { get; }
	public DialogController DialogController
	{
		get { return this.Args.DialogController; }
		set { this.Args.DialogController = value; }
	}
	public TemplateContext Context
	{
		get { return this.Args.Context; }
		set { this.Args.Context = value; }
	}

	public PopupWindowCreateContext(ElrivioPopupWindowAction action, CustomizePopupWindowParamsEventArgs e, CustomMetadata customMetadata)
		: base(action, customMetadata)
	{
		this.Args = e;
	}

	internal void SetupObjectSpace(IElrivioObjectSpace objectSpace)
	{
		this.ObjectSpace = objectSpace;
	}
}

public class PopupWindowExecuteCompletedContext : ActionContext<ElrivioPopupWindowAction>
{
	public ActionBaseEventArgs Args { get; }

	public PopupWindowExecuteCompletedContext(ElrivioPopupWindowAction action, ActionBaseEventArgs e, CustomMetadata customMetadata)
		: base(action, customMetadata)
	{
		this.Args = e;
	}
}

public class PopupWindowExecutedContext : ActionContext<ElrivioPopupWindowAction>
{
	public ActionBaseEventArgs Args { get; }

	public PopupWindowExecutedContext(ElrivioPopupWindowAction action, ActionBaseEventArgs e, CustomMetadata customMetadata)
		: base(action, customMetadata)
	{
		this.Args = e;
	}
}

public class PopupWindowExecutingContext : ActionContext<ElrivioPopupWindowAction>
{
	public CancelEventArgs Args { get; }
	/// <summary>
	/// Writes through to the wrapped CancelEventArgs.Cancel.
	/// </summary>
	public bool Cancel
	{
		get { return this.Args.Cancel; }
		set { this.Args.Cancel = value; }
	}

	public PopupWindowExecutingContext(ElrivioPopupWindowAction action, CancelEventArgs e, CustomMetadata customMetadata)
		: base(action, customMetadata)
	{
		this.Args = e;
	}
}

public class PopupWindowExecuteContext : ActionContext<ElrivioPopupWindowAction>
{
	public PopupWindowShowActionExecuteEventArgs Args { get; }
	public Window? PopupWindow { get { return this.Args.PopupWindow; } }
	public View? PopupWindowView { get { return this.Args.PopupWindowView; } }
	/// <summary>
	/// True once SetObjectSpace has supplied a value; check it before reading ObjectSpace, which
	/// throws InvalidOperationException while the field is null.
	/// </summary>
	public bool HasObjectSpace { get { return objectSpace is not null; } }

	private IElrivioObjectSpace? objectSpace;

	public IElrivioObjectSpace ObjectSpace
	{
		get
		{
			if (this.objectSpace is null)
			{
				throw new InvalidOperationException($"ObjectSpace is empty! Call 'UseExecuteWithObjectSpace' method on the {nameof(ElrivioSimpleAction)} object!");
			}
			return this.objectSpace;
		}
	}

	public PopupWindowExecuteContext(ElrivioPopupWindowAction action, PopupWindowShowActionExecuteEventArgs e, CustomMetadata customMetadata)
		: base(action, customMetadata)
	{
		this.Args = e;
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	internal void SetObjectSpace(IElrivioObjectSpace providedElrivioObjectSpace)
	{
		this.objectSpace = providedElrivioObjectSpace;
	}

	public object? GetPopupWindowCurrentObject()
	{
		return Args.PopupWindowView?.GetCurrentObject();
	}

	/// <summary>
	/// Returns null when there is no popup view or it has no current object; a non-null object is
	/// checked by ThrowIfNotType&lt;T&gt;, and that call's result is returned.
	/// </summary>
	public T? GetPopupWindowCurrentObject<T>() where T : class
	{
		object? currentObject = Args.PopupWindowView?.GetCurrentObject();
		if (currentObject is not null)
		{
			return ElrivioInvalidOperationException.ThrowIfNotType<T>(currentObject);
		}
		return null;
	}

	public IReadOnlyList<object> GetPopupWindowSelectedObjects()
	{
		if (Args.PopupWindowView == null)
		{
			return [];
		}
		return Args.PopupWindowView!.GetSelectedObjects();
	}

	/// <summary>
	/// OfType drops selected objects that are not T, and ToList copies the rest, so the result is a
	/// snapshot; with no popup view the result is empty.
	/// </summary>
	public IReadOnlyCollection<T> GetPopupWindowSelectedObjects<T>()
	{
		if (Args.PopupWindowView == null)
		{
			return [];
		}
		return Args.PopupWindowView.GetSelectedObjects().OfType<T>().ToList();
	}
}
