/*
 * Holds one exported record: the value of each group column and each detail column, fetched by
 * field name through the given delegates and passed through that column's GetTranslation, in the
 * order of the settings' column lists.
 */
namespace VELTETOR.Enterprise.Xpo.Export;

using System;

public class ExportDataRow
{
	#region Properties

	public object[] GroupValues { get; }

	public object[] RowValues { get; }

	#endregion

	#region Constructor

	public ExportDataRow(OptimizedExportSettings settings, Func<string, object> getGroupValueDelegate, Func<string, object> getRowValueDelegate = null)
	{
		int i = 0;
		if (getGroupValueDelegate != null)
		{
			GroupValues = new object[settings.GroupColumns.Count];
			foreach (var groupColumn in settings.GroupColumns)
			{
				GroupValues[i] = groupColumn.GetTranslation(getGroupValueDelegate(groupColumn.FieldName));
				i++;
			}
		}
		else
			GroupValues = Array.Empty<object>();

		// Without a row delegate, RowValues stays null.
		if (getRowValueDelegate != null)
		{
			i = 0;
			RowValues = new object[settings.Columns.Count];
			foreach (var column in settings.Columns)
			{
				RowValues[i] = column.GetTranslation(getRowValueDelegate(column.FieldName));
				i++;
			}
		}
	}
	#endregion
}
