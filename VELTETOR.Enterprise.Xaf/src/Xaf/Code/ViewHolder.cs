/*
 * Wraps an XAF view with a tag obtained from it and with the view's object space cast to
 * IElrivioObjectSpace. The tag drives TypeInfo, ViewType and the detail/list checks. The current
 * and selected objects are re-fetched into whatever object space the caller passes. Dispose
 * releases the tag once and clears the view. After that the members that read the tag cannot be
 * used, and a metadata request throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.ExpressApp;
using VELTETOR.Enterprise.Persistent.Impl;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xaf.Code.Tags;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils.Metadata;

namespace VELTETOR.Enterprise.Xaf.Code;

public class ViewHolder : IDisposable, ICustomMetadataProvider
{
	public bool IsDisposed { get; private set; }
	public View View { get; private set; }
	public ElrivioTypeInfo TypeInfo => Tag.TypeInfo;

	public IViewTag Tag => ViewTagInternal;
	private IViewTag ViewTagInternal { get; set; }
	internal GeneralViewController GeneralController { get; set; }

	public IElrivioObjectSpace ObjectSpace { get; }

	public XafViewType ViewType => ViewTagInternal.ViewType;

	public ViewHolder(View view)
	{
		View = view;
		// CreateViewTag is virtual and is called from the constructor, so an override runs before
		// any derived constructor body has run.
		ViewTagInternal = CreateViewTag(view);
			
		// The holder requires the view's object space to implement IElrivioObjectSpace; otherwise
		// construction throws.
		if (view.ObjectSpace is not IElrivioObjectSpace elrivioObjectSpace)
		{
			throw new InvalidOperationException("ObjectSpace does not implement IElrivioObjectSpace interface. For more information contact PN.");
		}
		ObjectSpace = elrivioObjectSpace;
	}

	public void Dispose()
	{
		// The flag makes a second Dispose call a no-op, so the tag is disposed at most once.
		if (!IsDisposed)
		{
			DisposeInternal();
			GC.SuppressFinalize(this);
			IsDisposed = true;
		}
	}

	protected virtual IViewTag CreateViewTag(View view)
	{
		return view.GetViewTag();
	}

	protected virtual void DisposeInternal()
	{
		if (ViewTagInternal != null)
		{
			ViewTagInternal.Dispose();
			ViewTagInternal = null;
		}
		View = null;
	}

	public bool IsDetailView()
	{
		return Tag.IsDetailView();
	}

	public bool IsListView()
	{
		return Tag.IsListView();
	}

	public bool IsDetailView(out DetailView detailView)
	{
		return Tag.IsDetailView(out detailView);
	}

	public bool IsListView(out ListView listView)
	{
		return Tag.IsListView(out listView);
	}

	public object GetCurrentObject(IObjectSpace objectSpace)
	{
		object currentObject = null;

		if (View != null)
		{
			if (View.CurrentObject != null)
			{
				// The current object is re-fetched through GetObject, so the caller gets the
				// instance belonging to its own object space rather than the view's.
				currentObject = objectSpace.GetObject(View.GetCurrentObject());
			}
		}

		return currentObject;
	}

	/// <summary>
	/// A detail view yields its current object or an empty sequence. A list view yields the
	/// selected items that are of type T. Anything else yields an empty sequence.
	/// </summary>
	public IEnumerable<T> GetSelectedObjects<T>(IObjectSpace objectSpace)
	{
		IEnumerable<T> result = null;

		if (IsDetailView(out DetailView detailView))
		{
			T currentObject = objectSpace.GetObject<T>((T)detailView.GetCurrentObject());

			if (currentObject != null)
			{
				result = new[] { currentObject };
			}
			else
			{
				result = [];
			}
		}
		else if (IsListView(out ListView listView))
		{
			// OfType and the Select below are deferred. Filtering and re-fetching happen only when
			// the caller enumerates the result.
			result = listView.GetSelectedObjects().OfType<T>();
			// Mapping is skipped when the caller's space is the list view's own space, because its
			// objects already belong there.
			if (!ReferenceEquals(objectSpace, listView.ObjectSpace))
			{
				result = result.Select(x => objectSpace.GetObject<T>(x));
			}
		}
		else
		{
			result = [];
		}

		return result;
	}

	/// <summary>
	/// Explicit interface implementation. The null tag left by DisposeInternal turns a late request
	/// into an exception.
	/// </summary>
	CustomMetadata ICustomMetadataProvider.GetCustomMetadata(CustomMetadataRequest request)
	{
		if (ViewTagInternal == null)
		{
			throw new InvalidOperationException("View or this tag is already disposed!");
		}
		return ViewTagInternal.GetCustomMetadata(request);
	}
}
