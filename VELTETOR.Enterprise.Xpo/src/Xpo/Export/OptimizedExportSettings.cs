/*
 * Collects what one export needs: target type, culture, criteria, sheet name, batch size and two
 * ordered column lists. AddColumn keeps detail columns sorted by Index and group columns by
 * GroupIndex. Columns it cannot use go into InvalidColumns instead of being rejected.
 */
namespace VELTETOR.Enterprise.Xpo.Export;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DevExpress.Xpo;
using VELTETOR.Utils;

public class OptimizedExportSettings
{
	#region Public properties
	public static CultureInfo DefaultCulture { get; set; }

	public static bool UseOptimizedExport { get; set; } = true;

	public int BatchSize { get; }

	public Type TargetType { get; }

	public string Criteria { get; set; }

	public string SheetName { get; set; }

	public CultureInfo CultureInfo { get; }

	public IReadOnlyList<ExportColumn> Columns => ColumnsInternal;

	public IReadOnlyList<ExportGroupColumn> GroupColumns => GroupColumnsInternal;

	public IReadOnlyList<BaseExportColumn> InvalidColumns => InvalidColumnsInternal;

	#endregion

	#region Private properties

	private List<ExportGroupColumn> GroupColumnsInternal { get; }

	private List<ExportColumn> ColumnsInternal { get; }

	private List<BaseExportColumn> InvalidColumnsInternal { get; }

	#endregion

	#region Constructor

	public OptimizedExportSettings(Type targetType, CultureInfo cultureInfo, int batchSize = 50000)
	{
		ElrivioArgumentException.ThrowIfNull(targetType, nameof(targetType));
		ElrivioArgumentException.ThrowIfNull(cultureInfo, nameof(cultureInfo));

		ColumnsInternal = new List<ExportColumn>();
		GroupColumnsInternal = new List<ExportGroupColumn>();
		InvalidColumnsInternal = new List<BaseExportColumn>();

		TargetType = targetType;
		BatchSize = batchSize;
		CultureInfo = cultureInfo;
	}

	#endregion

	#region Public methods
	/// <summary>
	/// Inserts in sorted order: the new column goes before the first one with a greater index, so
	/// equal indexes keep the order they were added in. For example, with indexes 0 and 2 present,
	/// adding 1 lands between them, and adding another 2 goes after the existing 2.
	/// </summary>
	public void AddColumn(BaseExportColumn baseColumn)
	{
		if (baseColumn is ExportColumn detailColumn)
		{
			if (detailColumn.Index < 0)
			{
				InvalidColumnsInternal.Add(detailColumn);
			}
			else
			{
				int detailIndex = ColumnsInternal.FindIndex(x => x.Index > detailColumn.Index);
				if (detailIndex >= 0)
					ColumnsInternal.Insert(detailIndex, detailColumn);
				else
					ColumnsInternal.Add(detailColumn);
			}
		}
		else if (baseColumn is ExportGroupColumn groupColumn)
		{
			// A group column is invalid when its GroupIndex is negative, its sort order was set to
			// None, or it cannot load data; any other column type throws NotSupportedException.
			if (groupColumn.GroupIndex < 0 || groupColumn.SortOrder == SortDirection.None || !groupColumn.CanLoadData)
			{
				InvalidColumnsInternal.Add(groupColumn);
			}
			else
			{
				int groupIndex = GroupColumnsInternal.FindIndex(x => x.GroupIndex > groupColumn.GroupIndex);
				if (groupIndex >= 0)
					GroupColumnsInternal.Insert(groupIndex, groupColumn);
				else
					GroupColumnsInternal.Add(groupColumn);
			}
		}
		else
			throw new NotSupportedException("Only supported types are ExportColumn and ExportGroupColumn!!");
	}
	#endregion
}
