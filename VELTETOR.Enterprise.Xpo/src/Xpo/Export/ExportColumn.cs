/*
 * A plain export column with a position: its Index decides where OptimizedExportSettings places
 * it, and its property path is used unchanged as criteria.
 */
namespace VELTETOR.Enterprise.Xpo.Export;

using System;
using Microsoft.Extensions.Logging;

public class ExportColumn : BaseExportColumn
{
	#region Properties

	public int Index { get; }

	#endregion

	#region Constructor

	public ExportColumn(string caption, string propertyPath, Type columnType,
		int index = 0, bool canLoadData = true) : base(caption, propertyPath, columnType, canLoadData)
	{
		Index = index;
	}
	#endregion

	public override string ToString()
	{
		return $"{Caption} (Index: {Index})";
	}

	protected override string ParsePropertyPathInternal(string propertyPath)
	{
		return propertyPath;
	}
}
