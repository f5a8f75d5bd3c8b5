/*
 * Extension helpers for diagram items and for the list views that draw processing nodes as a
 * diagram filtered to one monitoring board. Diagram items keep extra values in a string-keyed
 * dictionary stored in their Tag. A board's filter key travels as a criteria entry whose key
 * starts with CriteriaKey. CreateFilteredView writes that entry into a new list view and makes its
 * shortcut carry the same key. FindFilterKey reads the entry back from the view or the shortcut,
 * and GetBoardObjectFromFilter turns it into the board object. The controller helpers reach the
 * diagram editor and its control, and return null or do nothing when the view has no diagram.
 */
using DevExpress.Diagram.Core;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Utils;
using VELTETOR.BOMES.Persistent;
using VELTETOR.BOMES.Persistent.FactoryData;
using VELTETOR.Enterprise;
using VELTETOR.Enterprise.Xaf;
using VELTETOR.Enterprise.Xaf.Controllers;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using VELTETOR.Utils.Exceptions;
using XAF.Module.Win.Controllers;
using XAF.Module.Win.Controllers.MonitoringDesigner;
using XAF.Module.Win.Localization;
using XAF.Module.Win.MonitoringDesigner;
using XAF.Module.Win.MonitoringDesigner.DiagramItems;
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.ExpressApp.Editors;
using DevExpress.ExpressApp.Win.Editors;
using DevExpress.Xpo;

namespace XAF.Module
{
	public static class DiagramExtensions
	{
		public const string CriteriaKey = "DiagramCriteria";

		public static IPersistentDiagramItem FindPersistentDiagramItem(this IDiagramItem diagramItem)
		{
			if (diagramItem is null)
			{
				return null;
			}
			return diagramItem as IPersistentDiagramItem ?? null;
		}

		/// <summary>
		/// Replaces any Tag that is not a Dictionary&lt;string, object&gt;, so earlier Tag content
		/// is lost. Dictionary.Add throws ArgumentException when the key is already set, so each
		/// key can be written only once per item.
		/// </summary>
		public static void SetTagValue<T>(this IDiagramItem diagramItem, string key, T value)
		{
			if (!(diagramItem.Tag is Dictionary<string, object>))
			{
				diagramItem.Tag = new Dictionary<string, object>();
			}
			(diagramItem.Tag as Dictionary<string, object>).Add(key, value);
		}

		/// <summary>
		/// A missing key or a stored null gives default(T), so a missing int reads as 0. A stored
		/// value of another type throws; for example, a stored 5 read as string fails.
		/// </summary>
		public static T GetTagValue<T>(this IDiagramItem diagramItem, string key)
		{
			T result = default;
			if (diagramItem.Tag is Dictionary<string, object> dictionary
				&& dictionary.TryGetValue(key, out var value)
				&& value is not null)
			{
				if (value is T convertedValue)
				{
					result = convertedValue;
				}
				else
				{
					throw new InvalidOperationException($"Tag value {value} can not be converted to " +
						$"required type {typeof(T).FullName}. (DiagramItem: {diagramItem})");
				}
			}
			return result;
		}

		public static ShapeDescription GetShape(this ProcessingNodeDetail processingNodeDetail)
		{
			return GetShape(processingNodeDetail.Shape);
		}

		/// <summary>
		/// A blank path falls back to the chevron shape. The path must have exactly one dot:
		/// "BasicShapes.Rectangle" gives stencil "BasicShapes" and shape "Rectangle", while "A.B.C"
		/// or "A" throws.
		/// </summary>
		public static ShapeDescription GetShape(string path)
		{
			string effectivePath = string.IsNullOrWhiteSpace(path) ? "BasicShapes.Chevron" : path;
			string[] parts = effectivePath.Split('.');
			if (parts.Length != 2)
			{
				throw new InvalidOperationException($"Invalid shape path: {effectivePath}");
			}
			return DiagramToolboxRegistrator.GetStencil(parts[0]).GetShape(parts[1]);
		}

		public static bool IsPrimarySelection(this IPersistentDiagramItem persistentDiagramItem)
		{
			// Compares by reference against the PrimarySelection of the item's root diagram.
			return persistentDiagramItem.GetRootDiagram().PrimarySelection == persistentDiagramItem;
		}

		public static ViewFilterKey FindFilterKey(ViewShortcut shortcut)
		{
			// Works because ListView_CustomizeViewShortcut copies the criteria key into the
			// shortcut's keys.
			return FindFilterKey(shortcut.Keys);
		}

		public static ViewFilterKey FindFilterKey(this ListView listView)
		{
			// Only the two diagram list view ids are searched; any other view gives null without
			// its criteria being read.
			if (IsDiagramViewId(listView.Id))
			{
				return FindFilterKey(listView.CollectionSource.Criteria.Keys);
			}
			return null;
		}

		public static bool IsDiagramViewId(this string viewId)
		{
			return viewId == "ProcessingNode_ListView_Diagram_Board"
				|| viewId == "ProcessingNode_ListView_Diagram_Instance";
		}

		public static bool IsDiagramÏnstanceViewId(this string viewId)
		{
			return viewId == "MonitoringBoardInstance_ListView"
				|| viewId == "MonitoringBoardInstance_DetailView"
				|| viewId == "ProcessingNode_ListView_Diagram_Instance";
		}

		/// <summary>
		/// Takes the first key with the CriteriaKey prefix and expects three '_' parts. For
		/// example, "DiagramCriteria_BoardA_42" gives type "BoardA" and id "42", which stays a
		/// string. A type name or id that contains '_' gives more parts, and the result is then
		/// null.
		/// </summary>
		private static ViewFilterKey FindFilterKey(IEnumerable<string> keys)
		{
			string key = keys.FirstOrDefault(x => x.StartsWith(CriteriaKey));
			if (!string.IsNullOrWhiteSpace(key))
			{
				string[] split = key.Split('_');
				if (split.Length == 3)
				{
					string typeName = split[1];
					string id = split[2];
					return CreateFilterKey(typeName, id);
				}
			}
			return null;
		}

		public static ViewFilterKey CreateFilterKey(this BaseMonitoringBoard board)
		{
			return CreateFilterKey(board.ClassInfo.ClassType.Name, board.Id);
		}

		public static ViewFilterKey CreateFilterKey(string typeName, object id)
		{
			ElrivioArgumentException.ThrowIfNullOrWhiteSpace(typeName, nameof(typeName));
			ElrivioArgumentException.ThrowIfNull(id, nameof(id));
			return new ViewFilterKey(typeName, id);
		}

		/// <summary>
		/// Each call opens its own object space for the new root view. The criteria go under
		/// filterKey.Id, so FindFilterKey later finds them only if that key has the prefixed
		/// three-part form.
		/// </summary>
		public static ListView CreateFilteredView(this XafApplication application, ViewFilterKey filterKey)
		{
			ElrivioArgumentException.ThrowIfNull(application, nameof(application));
			IElrivioObjectSpace objectSpace = application.CreateElrivioObjectSpace();
			CollectionSourceBase collectionSource = application.CreateCollectionSource(objectSpace, typeof(ProcessingNode), filterKey.ViewId);
			ListView listView = application.CreateListView(filterKey.ViewId, collectionSource, isRoot: true);
			listView.CollectionSource.Criteria[filterKey.Id] = filterKey.Criteria;
			listView.CustomizeViewShortcut += ListView_CustomizeViewShortcut;
			return listView;
		}

		private static void ListView_CustomizeViewShortcut(object sender, CustomizeViewShortcutArgs e)
		{
			if (sender is ListView listView)
			{
				ViewFilterKey filterKey = FindFilterKey(listView);
				if (filterKey is not null)
				{
					// The key is what matters here; the text is only a label. With the key in the
					// shortcut, the filter can be rebuilt when the view is opened from the
					// shortcut.
					e.ViewShortcut[filterKey.Id] = "Processing node criteria";
				}
			}
		}

		/// <summary>
		/// Fails in two ways. If there is no filter key, it throws InvalidOperationException. If
		/// the key's object is missing or is not a BaseMonitoringBoard, it throws a user-facing
		/// validation exception. When throwException is false, both cases return null instead.
		/// </summary>
		public static BaseMonitoringBoard GetBoardObjectFromFilter(this ListView listView, bool throwException = true)
		{
			ViewFilterKey filterKey = FindFilterKey(listView);
			if (filterKey is not null)
			{
				if (listView.ObjectSpace.GetObjectByKey(filterKey.ObjectType, filterKey.ObjectId) is BaseMonitoringBoard board)
				{
					return board;
				}
				else if (throwException)
				{
					throw ModelValidationException.User(
						string.Format(LocalizationResource.DiagramExtensions_GetBoardObjectFromFilter_MonitoringBoardIsObsoleteOrDeletedKey0, filterKey.Id));
				}
			}
			else if (throwException)
			{
				throw new InvalidOperationException(string.Format(LocalizationResource.DiagramExtensions_GetBoardObjectFromFilter_DiagramListViewMustHaveCriteriaWithKeyStarting0, CriteriaKey));
			}
			return null;
		}

		public static DiagramListPropertyEditor GetDiagramEditor(this ElrivioViewController controller)
		{
			// Returns null for detail views and for list views whose editor is of another type.
			// GetDiagramControl and FitToAllDiagramItems pass that null on through '?.'.
			if (controller.IsListView(out ListView listView))
			{
				return listView.Editor as DiagramListPropertyEditor;
			}
			return null;
		}

		public static MonitoringDiagramControl GetDiagramControl(this ElrivioViewController controller)
		{
			return controller.GetDiagramEditor()?.DiagramControl;
		}

		public static void FitToAllDiagramItems(this ElrivioViewController controller)
		{
			controller.GetDiagramControl()?.FitToAllItems();
		}
	}
}
