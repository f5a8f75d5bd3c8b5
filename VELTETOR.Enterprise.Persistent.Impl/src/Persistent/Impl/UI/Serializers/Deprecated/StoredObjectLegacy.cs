/*
 * Reads legacy XML exports of stored dashboards, list views, headers and filters into in-memory
 * stored-object data. Each public reader first checks element names and throws a user-facing
 * ResponsibleActorException with code 1001 on a mismatch. It then fills the common fields through
 * FillBasePropertiesFromXml and the type-specific fields through the Get*FromXmlNode helpers.
 * Those helpers fall back to defaults when an element is missing or cannot be parsed.
 * GetStoredListViewFromXml reuses the filter and header readers when those elements appear
 * anywhere in the document. Dashboard and view results always get public visibility.
 */
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Utils;
using VELTETOR.Utils.Exceptions;
using System;
using System.Collections.Generic;
using System.Xml;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Model;
using DevExpress.Data;

namespace VELTETOR.Enterprise.Persistent.Impl.UI.Serializers.Deprecated;

using VELTETOR.Enterprise.Persistent.Impl.UI;

public static class StoredObjectLegacy
{
	/// <summary>
	/// Requires a DashboardData root with Title, SynchronizeTitle and Content children.
	/// SynchronizeTitle goes through bool.Parse, so any value other than a boolean literal throws
	/// FormatException. Content keeps its inner XML markup rather than plain text.
	/// </summary>
	public static StoredObjectsInMemory.StoredDashboardData GetStoredDashboardFromXml(XmlDocument document)
	{
		XmlElement xmlTitle = document.DocumentElement["Title"];
		XmlElement xmlSynchronizeTitle = document.DocumentElement["SynchronizeTitle"];
		XmlElement xmlContent = document.DocumentElement["Content"];
		if (document.DocumentElement.Name != "DashboardData" || xmlTitle == null || xmlSynchronizeTitle == null || xmlContent == null)
			throw ResponsibleActorException.User("This xml is not valid for dashboard import.", null, 1001);

		StoredObjectsInMemory.StoredDashboardData newData = new StoredObjectsInMemory.StoredDashboardData();
		// Runs before Title is read, so the Title text overrides any Name element.
		FillBasePropertiesFromXml(document.DocumentElement, newData);
		newData.Name = xmlTitle.InnerText;
		newData.SynchronizeTitle = bool.Parse(xmlSynchronizeTitle.InnerText);
		newData.Content = xmlContent.InnerXml;
		newData.VisibilityMode = ElrivioVisibilityMode.Public;

		return newData;
	}

	public static (StoredHeaderData header, BusinessModelType tagetObjectType) GetStoredHeaderFromXml(XmlDocument document)
	{
		// Uses the first StoredHeader found anywhere in the document. With none found, both tuple
		// parts are null.
		XmlNodeList nodes = document.GetElementsByTagName("StoredHeader");
		if (nodes != null && nodes.Count > 0)
		{
			XmlNode xmlHeader = nodes[0];
			if (xmlHeader != null)
			{
				BusinessModelType targetType = null;
				string targetTypeString = GetStringFromXmlNode(xmlHeader, "TargetType");
				if (!string.IsNullOrWhiteSpace(targetTypeString))
				{
					// The string is tried first as a CLR type name. If it does not resolve, it is
					// passed to BusinessModelType.Get as a name.
					Type systemType = Type.GetType(targetTypeString, false);
					if (systemType == null)
						targetType = BusinessModelType.Get(targetTypeString);
					else
						targetType = BusinessModelType.Get(systemType);
				}


				StoredHeaderData newStoredHeader = new StoredHeaderData();

				XmlElement xmlColumns = xmlHeader["Columns"];
				if (xmlColumns != null)
				{
					foreach (XmlNode xmlColumn in xmlColumns.ChildNodes)
					{
						string id = GetStringFromXmlNode(xmlColumn, "ColumnId");
						int index = GetIntFromXmlNode(xmlColumn, "Index");

						// Columns with a negative Index are skipped. A missing or non-numeric
						// Index reads as 0, so such a column is kept.
						if (index >= 0)
						{
							StoredObjectsInMemory.StoredColumnData newStoredColumn =
								new StoredObjectsInMemory.StoredColumnData();
							newStoredColumn.Id = id;
							newStoredColumn.Index = index;

							newStoredColumn.PropertyName = GetStringFromXmlNode(xmlColumn, "PropertyName");
							newStoredColumn.SortIndex = GetIntFromXmlNode(xmlColumn, "SortIndex");
							newStoredColumn.AllowEdit = GetBoolFromXmlNode(xmlColumn, "AllowEdit");
							newStoredColumn.SortOrder =
								GetEnumFromNode<ColumnSortOrder>(xmlColumn, "SortOrder");
							newStoredColumn.GroupInterval =
								GetEnumFromNode<GroupInterval>(xmlColumn, "GroupInterval");
							newStoredColumn.PropertyEditorType =
								GetStringFromXmlNode(xmlColumn, "PropertyEditorType");
							newStoredColumn.ColumnHeaderContentVisibility =
								GetEnumFromNode<ColumnHeaderContentVisibility>(xmlColumn, "ColumnHeaderContentVisibility");
							newStoredColumn.ColumnHeaderImageVariant =
								GetEnumFromNode<ColumnHeaderImageVariant>(xmlColumn, "ColumnHeaderImageVariant");

							newStoredColumn.CustomColumnHeaderImageName = GetStringFromXmlNode(xmlColumn, "CustomColumnHeaderImageName");
							newStoredColumn.ColumnAnchor = GetEnumFromNode<UnifiedFixedStyle>(xmlColumn, "ColumnAnchor");

							newStoredColumn.GroupIndex = GetIntFromXmlNode(xmlColumn, "GroupIndex");
							newStoredColumn.LookupPropertyName =
								GetStringFromXmlNode(xmlColumn, "LookupPropertyName");
							newStoredColumn.EmptyDataText = GetStringFromXmlNode(xmlColumn, "EmptyDataText");
							// Width stays null when missing or non-numeric, unlike the other
							// integers, which default to 0.
							newStoredColumn.Width = GetNullableIntFromNode(xmlColumn, "Width");
							newStoredColumn.Summaries = GetStringFromXmlNode(xmlColumn, "Summaries");

							newStoredHeader.Columns.Add(newStoredColumn);
						}
					}
				}
				return (newStoredHeader, targetType);
			}
		}

		return (null, null);
	}

	/// <summary>
	/// A StoredFilter yields a view whose DataSet holds only the CriteriaExpression filter.
	/// Otherwise the method always throws, with a message picked by checking for a header before a
	/// list view.
	/// </summary>
	public static StoredObjectsInMemory.StoredViewData GetStoredFilterFromXml(XmlDocument document)
	{
		XmlNodeList nodes = document.GetElementsByTagName("StoredFilter");
		if (nodes != null && nodes.Count > 0)
		{
			XmlNode xmlFilter = nodes[0];
			if (xmlFilter != null)
			{
				StoredObjectsInMemory.StoredViewData filterView = new StoredObjectsInMemory.StoredViewData();
				FillBasePropertiesFromXml(xmlFilter, filterView);
				filterView.DataSet = new StoredObjectsInMemory.StoredDataSetData
				{
					Filter = GetStringFromXmlNode(xmlFilter, "CriteriaExpression")
				};

				return filterView;
			}
		}

		XmlNodeList headerNodes = document.GetElementsByTagName("StoredHeader");
		if (headerNodes != null && headerNodes.Count > 0)
			throw ResponsibleActorException.User(
				"Xml file used for loading Stored Filter defines Stored Header", null, 1001);

		XmlNodeList listViewNodes = document.GetElementsByTagName("StoredListView");
		if (listViewNodes != null && listViewNodes.Count > 0)
			throw ResponsibleActorException.User(
				"Xml file used for loading Stored Filter defines Stored ListView", null, 1001);

		throw ResponsibleActorException.User(
			"Xml file used for loading Stored Filter is not for Stored List/Header/Filter", null, 1001);
	}

	public static StoredObjectsInMemory.StoredViewData GetStoredListViewFromXml(XmlDocument document)
	{
		XmlElement xmlListView = document.DocumentElement;
		// Any root other than these three names throws, with a message chosen by which nested
		// section is present.
		if (xmlListView.Name != "StoredListView" &&
			xmlListView.Name != "StoredFilter" &&
			xmlListView.Name != "StoredHeader")
		{
			XmlNodeList filterNodes = document.GetElementsByTagName("StoredFilter");
			if (filterNodes != null && filterNodes.Count > 0)
				throw ResponsibleActorException.User(
					"Xml file used for loading Stored ListView defines Stored Filter", null, 1001);

			XmlNodeList headerNodes = document.GetElementsByTagName("StoredHeader");
			if (headerNodes != null && headerNodes.Count > 0)
				throw ResponsibleActorException.User(
					"Xml file used for loading Stored ListView defines Stored Header", null, 1001);

			throw ResponsibleActorException.User(
				"Xml file used for loading Stored ListView is not for Stored ListView/Header/Filter", null,
				1001);
		}

		StoredObjectsInMemory.StoredViewData listView = new StoredObjectsInMemory.StoredViewData();
		FillBasePropertiesFromXml(xmlListView, listView);

		// List-view settings are read only for a StoredListView root. A StoredFilter or
		// StoredHeader root gets only base fields plus the sections merged below.
		if (xmlListView.Name == "StoredListView")
		{
			listView.ListView = new StoredListViewData();
			listView.ListView.AllowEdit = GetBoolFromXmlNode(xmlListView, "AllowEdit");
			listView.ListView.IsFooterVisible = GetBoolFromXmlNode(xmlListView, "IsFooterVisible");
			listView.ListView.IsGroupPanelVisible = GetBoolFromXmlNode(xmlListView, "IsGroupPanelVisible");
			listView.ListView.AutoExpandAllGroups = GetBoolFromXmlNode(xmlListView, "AutoExpandAllGroups");
			listView.ListView.TopReturnedObjects = GetIntFromXmlNode(xmlListView, "TopReturnedObjects");
			listView.ListView.GroupSummary = GetStringFromXmlNode(xmlListView, "GroupSummary");
			listView.ListView.MasterDetailMode = GetEnumFromNode<MasterDetailMode>(xmlListView, "MasterDetailMode");
			listView.ListView.SafeDeletedObjectVisibility = GetEnumFromNode<VELTETOR.Enterprise.BusinessModelling.General.SafeDeleteObjectVisibility>(xmlListView, "SafeDeletedObjectVisibility");
			listView.ListView.IsColumnAutoWidthEnabled = GetBoolFromXmlNode(xmlListView, "IsColumnAutoWidthEnabled");
			listView.ListView.EmptyDataText = GetStringFromXmlNode(xmlListView, "EmptyDataText");
			listView.ListView.HideToolbar = GetBoolFromXmlNode(xmlListView, "HideToolbar");
			listView.ListView.ShowAutoFilterRow = bool.Parse(xmlListView["ShowAutoFilterRow"].InnerText);
			listView.ListView.ShowAutoFilterRow = GetBoolFromXmlNode(xmlListView, "ShowAutoFilterRow");
			listView.ListView.PreviewColumnName = GetStringFromXmlNode(xmlListView, "PreviewColumnName");

			listView.ListView.IsSortingEnabled = GetBoolFromXmlNode(xmlListView, "IsSortingEnabled");
			listView.ListView.EditorType = GetStringFromXmlNode(xmlListView, "EditorType");

			listView.ListView.DataAccessMode = GetEnumFromNode<CollectionSourceDataAccessMode>(xmlListView, "DataAccessMode");
			listView.ListView.PivotSettingsShowChart = GetBoolFromXmlNode(xmlListView, "PivotSettingsShowChart");
			// Set regardless of the XML.
			listView.ListView.ShowFavoriteColumn = true;

			// The PivotSettings and ChartSettings elements must exist or the indexer returns null
			// and InnerText throws. Each is decoded only when its text is not blank or "NULL" and
			// EditorType contains "Pivot" or "Chart" respectively. Example: EditorType
			// "GridListEditor" leaves both null.
			string pivotSettings = xmlListView["PivotSettings"].InnerText;
			if (string.IsNullOrWhiteSpace(pivotSettings) || pivotSettings == "NULL" || listView.ListView.EditorType?.Contains("Pivot") != true)
				listView.ListView.PivotSettings = null;
			else
				listView.ListView.PivotSettings = VELTETOR.Utils.StringUtils.DecodeFromBase64(pivotSettings);

			string chart = xmlListView["ChartSettings"].InnerText;
			if (string.IsNullOrWhiteSpace(chart) || chart == "NULL" || listView.ListView.EditorType?.Contains("Chart") != true)
				listView.ListView.ChartSettings = null;
			else
			{
#pragma warning disable CA1416
				listView.ListView.ChartSettings = VELTETOR.Utils.StringUtils.DecodeFromBase64(chart);
#pragma warning restore CA1416
			}

			// Reads the first StoredRangeControl anywhere in the document. Offsets, flags,
			// PropertyName and SchedulerViewType are parsed strictly, so a missing or malformed
			// value throws. The two CanUserSelect flags default to false, and
			// AvailableSchedulerViewTypes defaults to "*".
			XmlNodeList rangeControlXmlNodes = document.GetElementsByTagName("StoredRangeControl");
			if (rangeControlXmlNodes is not null && rangeControlXmlNodes.Count > 0)
			{
				var rangeControlSettings = listView.ListView.RangeControlSettings =
					new StoredObjectsInMemory.StoredRangeControlData();
				var rangeControlXmlNode = rangeControlXmlNodes[0];
				rangeControlSettings.EndRangeOffsetInDays =
					int.Parse(rangeControlXmlNode["EndRangeOffsetInDays"].InnerText);
				rangeControlSettings.IsRangeControlModuleEnabled =
					bool.Parse(rangeControlXmlNode["IsRangeControlModuleEnabled"].InnerText);
				rangeControlSettings.PropertyName =
					StringUtils.DecodeXmlEscapeChars(rangeControlXmlNode["PropertyName"].InnerText);
				rangeControlSettings.SetRangeControlToTodayAfterStart =
					bool.Parse(rangeControlXmlNode["SetRangeControlToTodayAfterStart"].InnerText);
				rangeControlSettings.StartRangeOffsetInDays =
					int.Parse(rangeControlXmlNode["StartRangeOffsetInDays"].InnerText);
				int schedulerViewType = int.Parse(rangeControlXmlNode["SchedulerViewType"].InnerText);
				// Maps the number to a view name by upper bound. Examples: 15 gives "Daily", 0 or
				// less gives "Disabled", and anything above 60 gives "Monthly".
				rangeControlSettings.SchedulerViewType = schedulerViewType switch
				{
					<= 0 => "Disabled",
					<= 10 => "Hourly",
					<= 20 => "Daily",
					<= 30 => "Weekly",
					<= 40 => "Monthly",
					<= 50 => "Quartely",
					<= 60 => "Yearly",
					_ => "Monthly",
				};
				rangeControlSettings.CanUserSelectViewType = GetBoolFromXmlNode(rangeControlXmlNode, "CanUserSelectViewType");
				rangeControlSettings.CanUserSelectDate = GetBoolFromXmlNode(rangeControlXmlNode, "CanUserSelectDate");
				rangeControlSettings.AvailableSchedulerViewTypes = GetStringFromXmlNode(rangeControlXmlNode, "AvailableSchedulerViewTypes", "*");
			}
		}

		// GetStoredFilterFromXml either returns a view or throws. Only its DataSet is taken,
		// replacing the one on this view.
		if (document.GetElementsByTagName("StoredFilter").Count > 0)
		{
			var storedFilter = GetStoredFilterFromXml(document);
			listView.DataSet = storedFilter?.DataSet;
		}

		if (document.GetElementsByTagName("StoredHeader").Count > 0)
		{
			var resultStoredHeader = GetStoredHeaderFromXml(document);
			// A target type read from the root is kept. The header's type is used only when the
			// root had none.
			listView.TargetType ??= resultStoredHeader.tagetObjectType;
			listView.Header = resultStoredHeader.header;
		}


		return listView;
	}

	/// <summary>
	/// Like GetStoredDashboardFromXml, but it checks the document for null and treats
	/// SynchronizeTitle as optional: missing or invalid reads as false. Title is assigned after the
	/// base fill, so it wins over Name.
	/// </summary>
	public static StoredObjectsInMemory.StoredDashboardData GetDasbhaordFromXml(XmlDocument document)
	{
		ElrivioArgumentException.ThrowIfNull(document, nameof(document));
		XmlElement xmlTitle = document.DocumentElement["Title"];
		XmlElement xmlContent = document.DocumentElement["Content"];
		if (document.DocumentElement == null || document.DocumentElement.Name != "DashboardData" || xmlTitle == null || xmlContent == null)
			throw ResponsibleActorException.User("This xml is not valid for dashboard import.", null, 1001);

		StoredObjectsInMemory.StoredDashboardData newData = new StoredObjectsInMemory.StoredDashboardData();
		FillBasePropertiesFromXml(document.DocumentElement, newData);
		newData.SynchronizeTitle = GetBoolFromXmlNode(document.DocumentElement, "SynchronizeTitle");
		newData.Name = xmlTitle.InnerText;
		newData.Content = xmlContent.InnerXml;
		newData.VisibilityMode = ElrivioVisibilityMode.Public;

		return newData;
	}


	/// <summary>
	/// Fills the fields shared by stored views. A blank TargetType is set to null, and otherwise it
	/// is resolved as in GetStoredHeaderFromXml.
	/// </summary>
	static void FillBasePropertiesFromXml(XmlNode node, StoredObjectsInMemory.StoredObjectData storedObjectData)
	{
		storedObjectData.IsSystemObject = GetBoolFromXmlNode(node, "IsSystemObject");
		storedObjectData.Name = GetStringFromXmlNode(node, "Name");
		storedObjectData.OrderIndex = GetIntFromXmlNode(node, "OrderIndex");
		storedObjectData.IsExcludedFromInheritedTypes =
			GetBoolFromXmlNode(node, "IsExcludedFromInheritedTypes");
		storedObjectData.IdOriginal = GetStringFromXmlNode(node, "IdOriginal");
		storedObjectData.Description = GetStringFromXmlNode(node, "Description");
		storedObjectData.VisibilityMode = ElrivioVisibilityMode.Public;

		string targetStringType = GetStringFromXmlNode(node, "TargetType");
		if (!string.IsNullOrWhiteSpace(targetStringType))
		{
			Type systemType = Type.GetType(targetStringType, false);

			if (systemType == null)
				storedObjectData.TargetType = BusinessModelType.Get(targetStringType);
			else
				storedObjectData.TargetType = BusinessModelType.Get(systemType);
		}
		else
		{
			storedObjectData.TargetType = null;
		}
	}
	/// <summary>
	/// Dashboard overload: sets only these four fields, with no target type or order index.
	/// </summary>
	static void FillBasePropertiesFromXml(XmlNode node, StoredObjectsInMemory.StoredDashboardData storedObjectData)
	{
		storedObjectData.IsSystemObject = GetBoolFromXmlNode(node, "IsSystemObject");
		storedObjectData.Name = GetStringFromXmlNode(node, "Name");
		storedObjectData.IdOriginal = GetStringFromXmlNode(node, "IdOriginal");
		storedObjectData.Description = GetStringFromXmlNode(node, "Description");
	}

	/// <summary>
	/// bool.TryParse ignores case, so "True" and "true" both work. A missing or invalid value gives
	/// false.
	/// </summary>
	static bool GetBoolFromXmlNode(XmlNode node, string propertyName)
	{
		bool value;
		string stringValue = GetStringFromXmlNode(node, propertyName);
		bool.TryParse(stringValue, out value);
		return value;
	}
	/// <summary>
	/// Looks up the first child element with that name and returns its text after
	/// DecodeXmlEscapeChars. defaultValue is returned only when the node or element is absent, not
	/// when the element is empty.
	/// </summary>
	static string GetStringFromXmlNode(XmlNode node, string propertyName, string defaultValue = null)
	{
		if (node != null)
		{
			XmlElement element = node[propertyName];
			if (element != null)
			{
				return StringUtils.DecodeXmlEscapeChars(element.InnerText);
			}
		}
		return defaultValue;
	}
	/// <summary>
	/// A missing or non-numeric value gives 0.
	/// </summary>
	static int GetIntFromXmlNode(XmlNode node, string propertyName)
	{
		string stringValue = GetStringFromXmlNode(node, propertyName);
		int.TryParse(stringValue, out int intValue);
		return intValue;
	}
	/// <summary>
	/// Enum.TryParse is case-sensitive here and also accepts numeric text. Failure yields
	/// default(T), the member with value 0.
	/// </summary>
	static T GetEnumFromNode<T>(XmlNode node, string propertyName) where T : struct
	{
		string stringValue = GetStringFromXmlNode(node, propertyName);
		Enum.TryParse(stringValue, out T value);
		return value;
	}

	/// <summary>
	/// Unlike the overload above, a failed parse returns the caller's defaultValue, which may be
	/// null.
	/// </summary>
	static T? GetEnumFromNode<T>(XmlNode node, string propertyName, T? defaultValue) where T : struct
	{
		string stringValue = GetStringFromXmlNode(node, propertyName);
		if (Enum.TryParse(stringValue, out T value))
		{
			return value;
		}
		else
		{
			return defaultValue;
		}
	}
	static int? GetNullableIntFromNode(XmlNode node, string propertyName)
	{
		string stringValue = GetStringFromXmlNode(node, propertyName);
		int? value = null;
		if (int.TryParse(stringValue, out var intValue))
		{
			value = intValue;
		}
		return value;
	}
}
