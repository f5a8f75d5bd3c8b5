/*
 * Holds one node of the group tree built for a grouped export: a group's caption, value, level and
 * row count, with children keyed by the lowercased value of the next group column.
 * CreateGroupsIfNotExists builds the path of nodes for a row, and IsWritten records whether the
 * export has already written the node's title row.
 */
namespace VELTETOR.Enterprise.Xpo.Export;

using System.Collections.Generic;

public class ExportDataGroupRow
{
	#region Properties

	public string Name { get; private set; }

	public string Value { get; private set; }

	public int GroupLevel { get; private set; }

	public bool IsWritten { get; internal set; }

	public int RowCount { get; private set; }

	public string IdentificationValue { get; private set; }

	public ExportDataGroupRow Parent { get; }

	public Dictionary<string, ExportDataGroupRow> Childrens { get; }


	#endregion

	#region Constructor

	private ExportDataGroupRow(ExportDataGroupRow parent)
	{
		Parent = parent;
		Childrens = new Dictionary<string, ExportDataGroupRow>();
	}

	#endregion

	#region Publi methods

	/// <summary>
	/// The count is assigned to this node and, when asked, added to every ancestor. Calling it
	/// twice on one node therefore adds twice. For example, a leaf set to 5 under a root at 0
	/// leaves the root at 5.
	/// </summary>
	public void SetRowCount(int rowCount, bool addToParentRowCount = false)
	{
		RowCount = rowCount;

		if (addToParentRowCount)
		{
			ExportDataGroupRow parent = Parent;
			while (parent != null)
			{
				parent.RowCount += RowCount;
				parent = parent.Parent;
			}
		}
	}

	#endregion

	#region Methods

	public static ExportDataGroupRow CreateGroupsIfNotExists(Dictionary<string, ExportDataGroupRow> groupCache,
		OptimizedExportSettings settings, ExportDataRow row)
	{
		ExportDataGroupRow actualGroup = null;
		for (int i = 0; i < settings.GroupColumns.Count; i++)
		{
			var groupColumn = settings.GroupColumns[i];
			string value = row.GroupValues[i]?.ToString();
			// Keys ignore case: "Paris" and "PARIS" share one group, which keeps the Value seen
			// first. A null value uses the key "NULL".
			string rootKey = value == null ? "NULL" : value.ToLowerInvariant();

			if (actualGroup == null)
			{
				if (groupCache.TryGetValue(rootKey, out var detail))
				{
					actualGroup = detail;
				}
				else
				{
					actualGroup = new ExportDataGroupRow(null)
					{
						GroupLevel = groupColumn.GroupIndex,
						Value = value,
						Name = groupColumn.Caption,
						IdentificationValue = rootKey
					};
					groupCache[rootKey] = actualGroup;
				}
			}
			else
			{
				if (actualGroup.Childrens.TryGetValue(rootKey, out var subDetail))
				{
					actualGroup = subDetail;
				}
				else
				{
					var groupDetail = new ExportDataGroupRow(actualGroup)
					{
						GroupLevel = groupColumn.GroupIndex,
						Value = value,
						Name = groupColumn.Caption,
						IdentificationValue = rootKey
					};
					actualGroup.Childrens[rootKey] = groupDetail;
					actualGroup = groupDetail;
				}
			}
		}
		return actualGroup;
	}

	#endregion  Methods
}
