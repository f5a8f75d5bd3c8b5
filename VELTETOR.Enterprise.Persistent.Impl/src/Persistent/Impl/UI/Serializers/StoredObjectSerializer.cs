/*
 * Converts stored list views and dashboards to and from System.Text.Json nodes. Writing a view
 * builds an outer object with identity and visibility fields, and FillJsonFromData nests the
 * Header, DataSet and ListView sections under "Data". Reading reverses this: ToStoredView resolves
 * the target type, then FillStoredViewDataFromJson runs three getters. Each getter accepts either
 * the nested layout or a flat one where the fields sit directly in the given object. Both column
 * kinds share their common fields through CreateColumnJsonObject and CreateColumnData, and enums
 * travel as their names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using DevExpress.Data;
using DevExpress.ExpressApp;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.Persistent.Impl.UI.StoredObjectsInMemory;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using DevExpress.ExpressApp.Model;

namespace VELTETOR.Enterprise.Persistent.Impl.UI.Serializers
{
	public static class StoredObjectSerializer
	{
		/// <summary>
		/// Wraps the view's section data under "Data" with ObjectType "StoredView". ToStoredView
		/// also reads OrderIndex and IdOriginal, which are not written here, so after a round trip
		/// they hold the reader's defaults.
		/// </summary>
		public static JsonObject ToJsonObject(StoredViewData storedListView)
		{
			JsonObject data = new JsonObject();
			// FillJsonFromData always sets the DataSet, ListView and Header keys, each of which
			// may be null.
			FillJsonFromData(storedListView, data);

			// TargetType is written by its short name through GetName. ToStoredView looks up that
			// name in the XPO dictionary first and only then compares it against full names.
			JsonObject header = new JsonObject
			{
				["ObjectType"] = nameof(StoredView),
				["IsSystemObject"] = storedListView.IsSystemObject,
				["Name"] = storedListView.Name,
				["IsExcludedFromInheritedTypes"] = storedListView.IsExcludedFromInheritedTypes,
				["Description"] = storedListView.Description,
				["TargetType"] = storedListView.TargetType?.GetName(),
				["VisibilityMode"] = storedListView.VisibilityMode.ToString(),
				["SharedVisibilityRoles"] = storedListView.SharedVisibilityRoles,
				["SharedVisibilityUsers"] = storedListView.SharedVisibilityUsers,
				["Data"] = data
			};
			return header;
		}

		/// <summary>
		/// Unlike the view writer, this puts every dashboard field, Content and SynchronizeTitle
		/// included, at the top level with ObjectType "DashboardData". ToDashboardData accepts this
		/// flat form as well as a nested "Data" object.
		/// </summary>
		public static JsonObject ToJsonObject(StoredDashboardData dashboard)
		{
			return new JsonObject
			{
				["ObjectType"] = nameof(DashboardData),
				["IsSystemObject"] = dashboard.IsSystemObject,
				["Name"] = dashboard.Name,
				["Description"] = dashboard.Description,
				["SynchronizeTitle"] = dashboard.SynchronizeTitle,
				["VisibilityMode"] = dashboard.VisibilityMode.ToString(),
				["SharedVisibilityRoles"] = dashboard.SharedVisibilityRoles,
				["SharedVisibilityUsers"] = dashboard.SharedVisibilityUsers,
				["Content"] = dashboard.Content
			};
		}

		/// <summary>
		/// Reads identity and visibility fields from the top level, resolves the target type, and
		/// then fills Header, DataSet and ListView from the "Data" object.
		/// </summary>
		public static StoredViewData ToStoredView(IUnitOfWorkFactory uowFactory, JsonObject jsonObject)
		{
			StoredViewData result = new StoredViewData();
			result.IsSystemObject = jsonObject.GetBooleanOrDefault("IsSystemObject", false);
			result.Name = jsonObject.GetStringOrDefault("Name");
			result.OrderIndex = jsonObject.GetIntOrDefault("OrderIndex", 0);
			result.Description = jsonObject.GetStringOrDefault("Description");
			result.IsExcludedFromInheritedTypes = jsonObject.GetBooleanOrDefault("IsExcludedFromInheritedTypes",
			                                      false);
			result.IdOriginal = jsonObject.GetStringOrDefault("IdOriginal");
			result.VisibilityMode = jsonObject.GetEnum<ElrivioVisibilityMode>("VisibilityMode", default);
			result.SharedVisibilityRoles = jsonObject.GetStringOrDefault("SharedVisibilityRoles");
			result.SharedVisibilityUsers = jsonObject.GetStringOrDefault("SharedVisibilityUsers");

			string targetType = jsonObject.GetStringOrDefault("TargetType");

			// Resolution has two steps. An entity found in the XPO dictionary under this name
			// wins. Otherwise the first business model type whose full name equals the string is
			// used, and FirstOrDefault's default is assigned if none matches.
			var entity = uowFactory.XpoDictionary.FindEntityByName(targetType);
			if (entity != null)
			{
				result.TargetType = BusinessModelType.Get(entity.TypeInfo);
			}
			else
			{
				result.TargetType = XpoCache.BusinessModelTypeRepository.GetAll().FirstOrDefault(x => x.GetFullName() == targetType);
			}

			// The section getters look in this object for nested "Header", "DataSet" and
			// "ListView" objects before falling back to reading its keys directly.
			JsonObject data = jsonObject.GetJsonObject("Data");
			FillStoredViewDataFromJson(result, data);
			return result;
		}

		/// <summary>
		/// Builds each section only when its source is present: Header when data.Header is set,
		/// DataSet only when its Filter has non-whitespace text, and ListView when data.ListView is
		/// set. An absent section becomes an explicit null value rather than a missing key.
		/// </summary>
		public static void FillJsonFromData(StoredViewData data, JsonObject obj)
		{
			JsonObject list = null;
			JsonObject dataSet = null;
			JsonObject header = null;

			if (data.Header != null)
			{
				header = new JsonObject();
				// Both arrays are written even when empty. On import, an empty array still creates
				// a StoredHeaderData.
				header["Columns"] = ColumnsToJsonArray(data.Header.Columns);
				header["UnboundColumns"] = ColumnsToJsonArray(data.Header.UnboundColumns); 
			}

			// A DataSet with a blank filter is dropped here, but GetDataSet always returns an
			// object. Import therefore produces a DataSet whose Filter comes from
			// GetStringOrDefault.
			if (data.DataSet != null && !string.IsNullOrWhiteSpace(data.DataSet.Filter))
			{
				dataSet = new JsonObject();
				dataSet["Filter"] = data.DataSet.Filter;
			}

			if (data.ListView != null)
			{
				list = new JsonObject();
				list["AllowEdit"] = data.ListView.AllowEdit;
				list["IsFooterVisible"] = data.ListView.IsFooterVisible;
				list["IsGroupPanelVisible"] = data.ListView.IsGroupPanelVisible;
				list["Filter"] = data.ListView.Filter;
				list["AutoExpandAllGroups"] = data.ListView.AutoExpandAllGroups;
				list["TopReturnedObjects"] = data.ListView.TopReturnedObjects;
				list["GroupSummary"] = data.ListView.GroupSummary; 
				// Enums are stored by name via ToString and parsed back with GetEnum in
				// GetListView, so renaming an enum member affects how existing JSON imports.
				list["MasterDetailMode"] = data.ListView.MasterDetailMode.ToString();
				list["SafeDeletedObjectVisibility"] = data.ListView.SafeDeletedObjectVisibility.ToString();
				list["IsColumnAutoWidthEnabled"] = data.ListView.IsColumnAutoWidthEnabled;
				list["EmptyDataText"] = data.ListView.EmptyDataText;
				list["HideToolbar"] = data.ListView.HideToolbar;
				list["ShowAutoFilterRow"] = data.ListView.ShowAutoFilterRow;
				list["PreviewColumnName"] = data.ListView.PreviewColumnName;
				list["IsSortingEnabled"] = data.ListView.IsSortingEnabled;
				list["EditorType"] = data.ListView.EditorType;
				list["PivotSettingsShowChart"] = data.ListView.PivotSettingsShowChart;
				list["DataAccessMode"] = data.ListView.DataAccessMode.ToString();
				list["ShowFavoriteColumn"] = data.ListView.ShowFavoriteColumn;
				// Pivot and chart layouts are Base64-encoded. A null setting stays null through
				// the conditional call, and GetListView decodes the same way.
				list["PivotSettings"] = data.ListView.PivotSettings?.EncodeToBase64();
				list["ChartSettings"] = data.ListView.ChartSettings?.EncodeToBase64();

				if (data.ListView.RangeControlSettings != null)
				{
					list["RangeControlSettings"] = new JsonObject
					{
						["EndRangeOffsetInDays"] = data.ListView.RangeControlSettings.EndRangeOffsetInDays,
						["IsRangeControlModuleEnabled"] = data.ListView.RangeControlSettings.IsRangeControlModuleEnabled,
						["PropertyName"] = data.ListView.RangeControlSettings.PropertyName,
						["SetRangeControlToTodayAfterStart"] =
							data.ListView.RangeControlSettings.SetRangeControlToTodayAfterStart,
						["StartRangeOffsetInDays"] = data.ListView.RangeControlSettings.StartRangeOffsetInDays,
						["SchedulerViewType"] = data.ListView.RangeControlSettings.SchedulerViewType,
						["CanUserSelectViewType"] = data.ListView.RangeControlSettings.CanUserSelectViewType,
						["CanUserSelectDate"] = data.ListView.RangeControlSettings.CanUserSelectDate,
						["AvailableSchedulerViewTypes"] = data.ListView.RangeControlSettings.AvailableSchedulerViewTypes
					};
				}
				else
				{
					// Written as an explicit null key. GetListView treats anything that is not a
					// JsonObject as no settings.
					list["RangeControlSettings"] = null;
				}
			}

			// JsonObject keeps insertion order, so this order fixes only the key order in the
			// output.
			obj["DataSet"] = dataSet;
			obj["ListView"] = list;
			obj["Header"] = header;
		}

		/// <summary>
		/// Returns null when neither a Columns nor an UnboundColumns array is found, so such a view
		/// imports with Header null. The ??= lets either array on its own create the result.
		/// </summary>
		private static StoredHeaderData GetHeaderData(JsonObject json)
		{
			StoredHeaderData result = null;

			JsonObject obj = json;
			// A nested "Header" object is preferred. Otherwise the arrays are looked for directly
			// in json, which is the flat layout.
			if (json["Header"] is JsonObject headerObj)
			{
				obj = headerObj;
			}
			
			if (obj["Columns"] is JsonArray columnsArray)
			{
				result ??= new StoredHeaderData();
				var columns = ParseColumns(columnsArray);
				// AddRange drives the lazy ParseColumns iterator, so invalid entries are filtered
				// out at this point.
				result.Columns.AddRange(columns);
			}

			if (obj["UnboundColumns"] is JsonArray unboundColumnsArray)
			{
				result ??= new StoredHeaderData();
				var columns = ParseUnboundColumns(unboundColumnsArray);
				result.UnboundColumns.AddRange(columns);
			}

			return result;
		}

		/// <summary>
		/// Never returns null. Without a nested "DataSet" object, Filter is read from json itself,
		/// and the writer's "Data" object has no top-level Filter key.
		/// </summary>
		private static StoredDataSetData GetDataSet(JsonObject json)
		{
			JsonObject obj = json;
			if (json["DataSet"] is JsonObject dataSetObj)
			{
				obj = dataSetObj;
			}

			return new StoredDataSetData { Filter = obj.GetStringOrDefault("Filter") };
		}

		private static StoredListViewData GetListView(JsonObject json)
		{
			JsonObject listViewObj = null;
			// An object whose ObjectType is "StoredListView" is itself the list view in flat form.
			// The writer puts "StoredView" on the outer object and no ObjectType in "Data", so its
			// output takes the nested branch.
			if (json.GetStringOrDefault("ObjectType") == "StoredListView")
			{
				listViewObj = json;
			}
			else
			{
				if (json["ListView"] is JsonObject obj)
				{
					listViewObj = obj;
				}
			}

			// Stays null when no list view object is found, and the caller stores that null.
			StoredListViewData result = null;
			if (listViewObj != null)
			{
				result = new StoredListViewData();
				result.AllowEdit = listViewObj.GetBooleanOrDefault("AllowEdit", false);
				result.IsFooterVisible = listViewObj.GetBooleanOrDefault("IsFooterVisible", false);
				result.IsGroupPanelVisible = listViewObj.GetBooleanOrDefault("IsGroupPanelVisible", false);
				result.Filter = listViewObj.GetStringOrDefault("Filter");
				result.AutoExpandAllGroups = listViewObj.GetBooleanOrDefault("AutoExpandAllGroups", false);
				result.TopReturnedObjects = listViewObj.GetIntOrDefault("TopReturnedObjects", 0);
				result.GroupSummary = listViewObj.GetStringOrDefault("GroupSummary");
				result.MasterDetailMode = listViewObj.GetEnum<MasterDetailMode>("MasterDetailMode");
				result.SafeDeletedObjectVisibility =
					listViewObj.GetEnum<SafeDeleteObjectVisibility>("SafeDeletedObjectVisibility");
				result.IsColumnAutoWidthEnabled = listViewObj.GetBooleanOrDefault("IsColumnAutoWidthEnabled", false);
				result.EmptyDataText = listViewObj.GetStringOrDefault("EmptyDataText");
				result.HideToolbar = listViewObj.GetBooleanOrDefault("HideToolbar", false);
				result.ShowAutoFilterRow = listViewObj.GetBooleanOrDefault("ShowAutoFilterRow", false);
				result.PreviewColumnName = listViewObj.GetStringOrDefault("PreviewColumnName");
				result.IsSortingEnabled = listViewObj.GetBooleanOrDefault("IsSortingEnabled", false);
				result.EditorType = listViewObj.GetStringOrDefault("EditorType");
				result.PivotSettingsShowChart = listViewObj.GetBooleanOrDefault("PivotSettingsShowChart", false);
				result.DataAccessMode = listViewObj.GetEnum<CollectionSourceDataAccessMode>("DataAccessMode");
				result.PivotSettings = listViewObj.GetStringOrDefault("PivotSettings")?.DecodeFromBase64();
				result.ChartSettings = listViewObj.GetStringOrDefault("ChartSettings")?.DecodeFromBase64();

				// ShowFavoriteColumn is true on import unless the JSON carries the key explicitly.
				result.ShowFavoriteColumn = listViewObj.GetBooleanOrDefault("ShowFavoriteColumn", true);
				// Only a real JsonObject yields settings. An explicit null or a missing key leaves
				// RangeControlSettings as StoredListViewData initializes it.
				if (listViewObj["RangeControlSettings"] is JsonObject rangeControlObj)
				{
					// AvailableSchedulerViewTypes falls back to "*" when missing, while the other
					// range fields fall back to false, 0 or GetStringOrDefault's default.
					result.RangeControlSettings = new StoredRangeControlData()
					{
						EndRangeOffsetInDays = rangeControlObj.GetIntOrDefault("EndRangeOffsetInDays", 0),
						IsRangeControlModuleEnabled =
							rangeControlObj.GetBooleanOrDefault("IsRangeControlModuleEnabled", false),
						PropertyName = rangeControlObj.GetStringOrDefault("PropertyName"),
						SetRangeControlToTodayAfterStart =
							rangeControlObj.GetBooleanOrDefault("SetRangeControlToTodayAfterStart", false),
						StartRangeOffsetInDays = rangeControlObj.GetIntOrDefault("StartRangeOffsetInDays", 0),
						SchedulerViewType = rangeControlObj.GetStringOrDefault("SchedulerViewType"),
						CanUserSelectViewType = rangeControlObj.GetBooleanOrDefault("CanUserSelectViewType", false),
						CanUserSelectDate = rangeControlObj.GetBooleanOrDefault("CanUserSelectDate", false),
						AvailableSchedulerViewTypes = rangeControlObj.GetStringOrDefault("AvailableSchedulerViewTypes", "*")
					};
				}
			}

			return result;
		}

		/// <summary>
		/// Each getter reads json on its own and overwrites its section, so existing Header and
		/// ListView values can be replaced with null.
		/// </summary>
		public static void FillStoredViewDataFromJson(StoredViewData data, JsonObject json)
		{
			data.Header = GetHeaderData(json);
			data.DataSet = GetDataSet(json);
			data.ListView = GetListView(json);
		}

		/// <summary>
		/// ObjectType is not checked, so any object is read as a dashboard.
		/// </summary>
		public static StoredDashboardData ToDashboardData(JsonObject jsonObject)
		{
			var result = new StoredDashboardData();
			result.IsSystemObject = jsonObject.GetBooleanOrDefault("IsSystemObject", false);
			result.Name = jsonObject.GetStringOrDefault("Name");
			result.Description = jsonObject.GetStringOrDefault("Description");
			result.IdOriginal = jsonObject.GetStringOrDefault("IdOriginal");
			result.VisibilityMode = jsonObject.GetEnum<ElrivioVisibilityMode>("VisibilityMode", default);
			result.SharedVisibilityRoles = jsonObject.GetStringOrDefault("SharedVisibilityRoles");
			result.SharedVisibilityUsers = jsonObject.GetStringOrDefault("SharedVisibilityUsers");

			// A nested "Data" object takes priority for Content and SynchronizeTitle. The flat
			// output of ToJsonObject(StoredDashboardData) goes to the else branch.
			if (jsonObject["Data"] is JsonObject dataObj)
			{
				result.Content = dataObj.GetStringOrDefault("Content");
				result.SynchronizeTitle = dataObj.GetBooleanOrDefault("SynchronizeTitle", false);
			}
			else
			{
				result.Content = jsonObject.GetStringOrDefault("Content");
				result.SynchronizeTitle = jsonObject.GetBooleanOrDefault("SynchronizeTitle", false);
			}

			return result;
		}

		/// <summary>
		/// Overload for bound columns. It starts from the shared fields in CreateColumnJsonObject
		/// and adds property, editor, header and anchor settings, which ParseColumns reads back key
		/// by key.
		/// </summary>
		private static JsonArray ColumnsToJsonArray(IEnumerable<StoredColumnData> columns)
		{
			JsonArray array = new JsonArray();
			foreach (var column in columns)
			{
				JsonObject obj = CreateColumnJsonObject(column);
				obj["PropertyName"] = column.PropertyName;
				obj["AllowEdit"] = column.AllowEdit;
				obj["GroupInterval"] = column.GroupInterval.ToString();
				obj["PropertyEditorType"] = column.PropertyEditorType;
				obj["ColumnHeaderContentVisibility"] = column.ColumnHeaderContentVisibility.ToString();
				obj["ColumnHeaderImageVariant"] = column.ColumnHeaderImageVariant.ToString();
				obj["CustomColumnHeaderImageName"] = column.CustomColumnHeaderImageName;
				obj["ColumnAnchor"] = column.ColumnAnchor.ToString();
				obj["LookupPropertyName"] = column.LookupPropertyName;
				obj["EmptyDataText"] = column.EmptyDataText;
				obj["Summaries"] = column.Summaries;
				// When unset, ContentVisibility is omitted rather than written as null.
				// ParseColumns reads it back with GetNullableEnum.
				if(column.ContentVisibility.HasValue)
				{
					obj["ContentVisibility"] = column.ContentVisibility.Value.ToString();
				}
				array.Add(obj);
			}

			return array;
		}

		/// <summary>
		/// Overload for unbound columns. It adds the expression and display fields, which
		/// ParseUnboundColumns reads back, with CustomPropertyKey going through GetNullableInt.
		/// </summary>
		private static JsonArray ColumnsToJsonArray(IEnumerable<StoredColumnUnboundData> columns)
		{
			JsonArray array = new JsonArray();
			foreach (var column in columns)
			{
				JsonObject obj = CreateColumnJsonObject(column);
				obj["Expression"] = column.Expression;
				obj["DataType"] = column.DataType;
				obj["Caption"] = column.Caption;
				obj["CustomPropertyKey"] = column.CustomPropertyKey;
				obj["DisplayFormat"] = column.DisplayFormat;
				array.Add(obj);
			}

			return array;
		}

		/// <summary>
		/// Holds the fields shared by both column kinds. CreateColumnData is its reading
		/// counterpart, so a key added here also needs reading there.
		/// </summary>
		private static JsonObject CreateColumnJsonObject(BaseColumnData column)
		{
			return new JsonObject
			{
				["Index"] = column.Index,
				["Id"] = column.Id,
				["SortIndex"] = column.SortIndex,
				["SortOrder"] = column.SortOrder.ToString(),
				["GroupIndex"] = column.GroupIndex,
				["Width"] = column.Width,
			};
		}

		/// <summary>
		/// Lazy iterator. It skips entries that are not objects and entries whose Index is missing
		/// or negative. A missing Index reads as -1, so {"Id":"a"} is dropped while {"Index":0} is
		/// kept.
		/// </summary>
		private static IEnumerable<StoredColumnData> ParseColumns(JsonArray array)
		{
			foreach (var node in array)
			{
				if (node is not JsonObject obj)
				{
					continue;
				}

				var index = obj.GetIntOrDefault("Index", -1);
				if (index < 0)
				{
					continue;
				}

				var columnData = CreateColumnData<StoredColumnData>(obj, index);
				columnData.PropertyName = obj.GetStringOrDefault("PropertyName");
				columnData.AllowEdit = obj.GetBooleanOrDefault("AllowEdit", false);
				columnData.GroupInterval = obj.GetEnum<GroupInterval>("GroupInterval");
				columnData.PropertyEditorType = obj.GetStringOrDefault("PropertyEditorType");
				columnData.ColumnHeaderContentVisibility =
					obj.GetEnum<ColumnHeaderContentVisibility>("ColumnHeaderContentVisibility");
				columnData.ColumnHeaderImageVariant =
					obj.GetEnum<ColumnHeaderImageVariant>("ColumnHeaderImageVariant");
				columnData.CustomColumnHeaderImageName = obj.GetStringOrDefault("CustomColumnHeaderImageName");
				columnData.ColumnAnchor = obj.GetEnum<UnifiedFixedStyle>("ColumnAnchor");
				columnData.LookupPropertyName = obj.GetStringOrDefault("LookupPropertyName");
				columnData.EmptyDataText = obj.GetStringOrDefault("EmptyDataText");
				columnData.Summaries = obj.GetStringOrDefault("Summaries");
				columnData.ContentVisibility = obj.GetNullableEnum<ContentVisibility>("ContentVisibility");

				yield return columnData;
			}
		}

		/// <summary>
		/// Uses the same skipping rules as ParseColumns: non-object nodes and a missing or negative
		/// Index are dropped.
		/// </summary>
		private static IEnumerable<StoredColumnUnboundData> ParseUnboundColumns(JsonArray array)
		{
			foreach (var node in array)
			{
				if (node is not JsonObject obj)
				{
					continue;
				}

				var index = obj.GetIntOrDefault("Index", -1);
				if (index < 0)
				{
					continue;
				}

				var columnData = CreateColumnData<StoredColumnUnboundData>(obj, index);
				columnData.Expression = obj.GetStringOrDefault("Expression");
				columnData.DataType = obj.GetStringOrDefault("DataType");
				columnData.Caption = obj.GetStringOrDefault("Caption");
				columnData.CustomPropertyKey = obj.GetNullableInt("CustomPropertyKey");
				columnData.DisplayFormat = obj.GetStringOrDefault("DisplayFormat");

				yield return columnData;
			}
		}

		/// <summary>
		/// The caller has already checked that Index is non-negative. SortIndex and GroupIndex fall
		/// back to 0, while Width stays nullable.
		/// </summary>
		private static T CreateColumnData<T>(JsonNode obj, int index)
			where T : BaseColumnData, new()
		{
			T columnData = new T();
			columnData.Index = index;
			columnData.Id = obj.GetStringOrDefault("Id");
			columnData.SortIndex = obj.GetIntOrDefault("SortIndex", 0);
			columnData.SortOrder = obj.GetEnum<ColumnSortOrder>("SortOrder");
			columnData.GroupIndex = obj.GetIntOrDefault("GroupIndex", 0);
			columnData.Width = obj.GetNullableInt("Width");
			return columnData;
		}

		/// <summary>
		/// Shared serializer options. WriteIndented makes the output multi-line.
		/// </summary>
		public static JsonSerializerOptions Options { get; } = new JsonSerializerOptions { WriteIndented = true };

		/// <summary>
		/// Only checks the first and last character, after trimming, and adds a missing brace. For example,
		/// "\"a\":1" becomes "{\"a\":1}", and null, empty or whitespace input becomes "{ }". No
		/// other validation is done.
		/// </summary>
		public static string NormalizeJsonString(string json)
		{
			if (string.IsNullOrWhiteSpace(json))
			{
				return "{ }";
			}

			json = json.Trim();
			// After the whitespace check and Trim, the string has at least one character, so
			// indexing at 0 and at Length - 1 stays in range.
			if (json[0] != '{')
			{
				json = "{" + json;
			}

			if (json[json.Length - 1] != '}')
			{
				json += "}";
			}

			return json;
		}
	}
}
