/*
 * Writes the rows described by OptimizedExportSettings to an Xls or Xlsx stream through the
 * DevExpress XL export API. When grouping is set, Export first asks the IExportDataLoader for the
 * root group tree. It then checks a row estimate against the format's limit, writes a styled
 * header and streams rows, writing a title row and opening an outline group whenever a row enters
 * a group not yet written. RootExportGroups is state shared by Export and
 * ParseGroupsFromActualRow, so exports on one instance must not overlap.
 */
namespace VELTETOR.Enterprise.Xpo.Export;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DevExpress.Export.Xl;
using DevExpress.XtraPrinting;
using VELTETOR.Utils;

public class OptimizedExportManager
{
	private XlCellFormatting _valueCellFormat;

	public event EventHandler<ProgressEventArgs> ProgressChanged;

	#region Properties
	public OptimizedExportSettings ExportSettings { get; }

	public IExportDataLoader DataLoader { get; }

	private Dictionary<string, ExportDataGroupRow> RootExportGroups { get; }

	/// <summary>
	/// Built once on first use and shared by every column: left, vertically centered alignment with
	/// thin light-gray inside borders.
	/// </summary>
	private XlCellFormatting ValueCellFormat
	{
		get
		{
			if (_valueCellFormat == null)
			{
				_valueCellFormat = XlCellAlignment.FromHV(XlHorizontalAlignment.Left, XlVerticalAlignment.Center);
				_valueCellFormat.MergeWith(XlBorder.InsideBorders(XlColor.FromArgb(System.Drawing.Color.LightGray.ToArgb()), XlBorderLineStyle.Thin));
			}

			return _valueCellFormat;
		}
	}

	#endregion

	#region Constructors

	public OptimizedExportManager(OptimizedExportSettings exportSettings, IExportDataLoader exportDataLoader)
	{
		ElrivioArgumentException.ThrowIfNull(exportSettings, nameof(exportSettings));
		ElrivioArgumentException.ThrowIfNull(exportDataLoader, nameof(exportDataLoader));

		ExportSettings = exportSettings;
		DataLoader = exportDataLoader;
		RootExportGroups = new Dictionary<string, ExportDataGroupRow>();
	}

	#endregion

	#region Public methods

	public void ExportToXlsx(Stream stream)
	{
		Export(XlDocumentFormat.Xlsx, stream);
	}

	public void ExportToXls(Stream stream)
	{
		Export(XlDocumentFormat.Xls, stream);
	}

	#endregion

	#region Methods

	private void Export(XlDocumentFormat format, Stream stream)
	{

        IXlExporter exporter = XlExport.CreateExporter(format);

        // Clearing first drops groups left behind by an earlier export that an exception stopped
        // before its final Clear.
        RootExportGroups.Clear();

		using (IXlDocument document = exporter.CreateDocument(stream))
		{
			string sheetName = "Export";
			if (!string.IsNullOrWhiteSpace(ExportSettings.SheetName) && ExportSettings.SheetName.Length > 0)
			{
				sheetName = ExportSettings.SheetName.Truncate(30, "...");
			}

			document.Properties.Title = sheetName;
			document.Options.Culture = ExportSettings.CultureInfo;


            int rowsCount = 0;

            // Root groups, each with its child tree and RowCount, are loaded only when group
            // columns exist; otherwise the rows below are written flat.
            if (ExportSettings.GroupColumns.Any())
            {
                foreach (var groupRow in DataLoader.LoadRootGroups(ExportSettings))
                {
                    RootExportGroups[groupRow.IdentificationValue] = groupRow;
                }
            }

            rowsCount = 0;

            if (RootExportGroups.Count == 0)
            {
                rowsCount = DataLoader.LoadRowCount(ExportSettings);
            }
            else
            {
                // The estimate adds one title row per root and per direct child to the roots' row
                // counts. For example, two roots, each with RowCount 10 and 3 children, give 2 +
                // (10 + 3) * 2 = 28.
                rowsCount = RootExportGroups.Count + RootExportGroups.Values.Sum(x => x.RowCount + x.Childrens.Count);
            }


            // Going over the format's row limit throws a user-facing validation error before any
            // sheet is created; the message lists the estimate and the limit.
            if (rowsCount > document.Options.MaxRowCount)
			{
				string errorMessage = VELTETOR.Enterprise.Xpo.Localization.LocalizationResource.VELTETOR_ELRIVIO_DX_Xpo_Export_OptimizedExportManager_Export_FormatLimitExceeded;
				string numberRowsToExpMessage = VELTETOR.Enterprise.Xpo.Localization.LocalizationResource.VELTETOR_ELRIVIO_DX_Xpo_Export_OptimizedExportManager_Export_NumberOfRowsToExport;
				string maxNumberOfRowsMssage = VELTETOR.Enterprise.Xpo.Localization.LocalizationResource.VELTETOR_ELRIVIO_DX_Xpo_Export_OptimizedExportManager_Export_MaximumNumberOfRows;

				StringBuilder sb = new StringBuilder();

				sb.AppendLine(errorMessage);
				sb.AppendLine();
				sb.AppendLine($"{numberRowsToExpMessage}: {rowsCount}");
				sb.AppendLine($"{maxNumberOfRowsMssage}: {document.Options.MaxRowCount}");

				throw VELTETOR.Utils.Exceptions.ModelValidationException.User(sb.ToString());
			}

			using (IXlSheet sheet = document.CreateSheet())
			{
				// Summary rows above the detail put each group's title row before its outline
				// group.
				sheet.OutlineProperties.SummaryBelow = false;
				sheet.Name = sheetName;
				CreateHeaderFromExportSettings(sheet);

				bool grouping = false;

				int rowIndex = 0;

				ShowProgress(rowIndex, rowsCount);

				foreach (var row in DataLoader.LoadRows(ExportSettings))
				{
					if (RootExportGroups.Count > 0)
					{
						bool closed = false;
						// Each row yields its group at every level, outermost first. The first
						// unwritten level closes the outline left from the previous group, once
						// per row through closed. Every unwritten level then gets a title row and
						// a new outline group. Grouping stays false until the first row, so
						// nothing is closed before any group has opened.
						var actualGroups = ParseGroupsFromActualRow(row);
						foreach (var exportGroup in actualGroups)
						{
							if (!exportGroup.IsWritten)
							{
								if (!closed && grouping)
								{
									CloseGroupingIfNeeded(sheet, exportGroup);
									closed = true;
								}

								WriteGroupValue(sheet, exportGroup);
								exportGroup.IsWritten = true;
								sheet.BeginGroup(false);
							}
						}

						grouping = true;
					}

					using (IXlRow exportRow = sheet.CreateRow())
					{
						// Cells follow Columns by position, so RowValues must line up with that
						// list. A column's DisplayFormat is handed to Excel as a .NET format, with
						// the date flag set for DateTime columns.
						for (int cellIndex = 0; cellIndex < row.RowValues.Length; cellIndex++)
						{
							using (IXlCell cell = exportRow.CreateCell())
							{
								var column = ExportSettings.Columns[cellIndex];

								cell.Value = XlVariantValue.FromObject(row.RowValues[cellIndex]);

								if (!string.IsNullOrWhiteSpace(column.DisplayFormat))
                                    cell.ApplyFormatting(XlCellFormatting.FromNetFormat(column.DisplayFormat,
                                        column.ColumnType == typeof(DateTime) || column.ColumnType == typeof(DateTime?)));
                            }
						}
					}

					rowIndex++;
					ShowProgress(rowIndex, rowsCount);
				}

				// After the last row the open grouping is ended, and the autofilter covers the
				// sheet's data range.
				if (grouping)
					CloseGroupingIfNeeded(sheet, null);

				sheet.AutoFilterRange = sheet.DataRange;
			}
		}

		RootExportGroups.Clear();
	}

	/// <summary>
	/// Raises ProgressChanged only when there are 25 or more rows, once every pondCount rows. With
	/// 100 rows, ponderation is 10 and the multiplier 10, so pondCount = 10 and indexes 0, 10, …,
	/// 100 report 0, 10, …, 100 percent. With 20000 rows, the values are 25 and 4, so every 800
	/// rows add 4 percent.
	/// </summary>
	private void ShowProgress(int actualRowIndex, int actualRowsToBeWrittenCount)
	{
		if (ProgressChanged != null)
		{
			if (actualRowsToBeWrittenCount >= 25)
			{
				double ponderation = 10;
				int multiplier = 10;

				if (actualRowsToBeWrittenCount >= 60000)
				{
					ponderation = 100;
					multiplier = 1;
				}
				else if (actualRowsToBeWrittenCount >= 30000)
				{
					ponderation = 50;
					multiplier = 2;
				}
				else if (actualRowsToBeWrittenCount >= 15000)
				{
					ponderation = 25;
					multiplier = 4;
				}
				else if (actualRowsToBeWrittenCount >= 7500)
				{
					ponderation = 17;
					multiplier = 6;
				}

				int pondCount = (int)Math.Ceiling(actualRowsToBeWrittenCount / ponderation);

				if (actualRowIndex % pondCount == 0)
				{
					ProgressChanged(this, new ProgressEventArgs(((actualRowIndex / pondCount) * multiplier), 100));
				}
			}
		}
	}

	private void CloseGroupingIfNeeded(IXlSheet sheet, ExportDataGroupRow actualGroup)
	{
		if (ExportSettings.GroupColumns.Count > 0)
		{
			if (actualGroup == null)
			{
				sheet.EndGroup();
				var parent = actualGroup?.Parent;
				while (parent != null)
				{
					sheet.EndGroup();
					parent = parent.Parent;
				}

				return;
			}

			// Ends one outline per level, from the new group's level down, assuming GroupIndex
			// values run 0, 1, 2 in GroupColumns order. With three group columns, a new level-1
			// group ends 3 - 1 = 2 outlines and keeps level 0 open.
			int start = ExportSettings.GroupColumns.Count - actualGroup.GroupLevel;

			for (int i = start; i > 0; i--)
				sheet.EndGroup();
		}
	}
	/// <summary>
	/// Writes a merged, indented title row such as "Country: France", followed by the localized
	/// count label and the RowCount in parentheses.
	/// </summary>
	private void WriteGroupValue(IXlSheet sheet, ExportDataGroupRow exportGroupV2)
	{
		using (IXlRow titleRow = sheet.CreateRow())
		{
			using (IXlCell cell = titleRow.CreateCell())
			{
				ApplyGroupValueStyle(cell, (byte)exportGroupV2.GroupLevel);
				string rowCount = VELTETOR.Enterprise.Xpo.Localization.LocalizationResource.VELTETOR_ELRIVIO_DX_Xpo_Export_OptimizedExportManager_WriteGroupValue_Count;
				cell.Value = string.Format("{0}: {1} ({3}={2})", exportGroupV2.Name, exportGroupV2.Value, exportGroupV2.RowCount, rowCount);
			}

			sheet.MergedCells.Add(XlCellRange.RowInterval(titleRow.RowIndex, titleRow.RowIndex));
		}
	}

	private void ApplyGroupValueStyle(IXlCell cell, byte level)
	{
		XlCellAlignment alignment = XlCellAlignment.FromHV(XlHorizontalAlignment.Left, XlVerticalAlignment.Center);
		alignment.Indent = level;
		cell.ApplyFormatting(alignment);
		cell.ApplyFormatting(new XlFont() { Bold = true });
		cell.ApplyFormatting(XlFill.SolidFill(XlColor.FromArgb(245, 245, 245)));
		cell.ApplyFormatting(XlBorder.OutlineBorders(XlColor.FromArgb(System.Drawing.Color.LightGray.ToArgb()), XlBorderLineStyle.Thin));
	}

	private void ApplyHeaderStyle(IXlCell cell)
	{
		cell.ApplyFormatting(new XlFont() { Bold = true });
		cell.ApplyFormatting(XlFill.SolidFill(XlColor.FromArgb(180, 180, 180)));
		cell.ApplyFormatting(XlBorder.OutlineBorders(XlColor.FromArgb(System.Drawing.Color.LightGray.ToArgb())));
	}

	private void CreateHeaderFromExportSettings(IXlSheet sheet)
	{
		foreach (ExportColumn exportColumn in ExportSettings.Columns)
		{
			using (IXlColumn column = sheet.CreateColumn())
			{
				column.ApplyFormatting(ValueCellFormat);
				column.WidthInCharacters = exportColumn.WidthInCharacters;
			}
		}

		using (IXlRow headerRow = sheet.CreateRow())
		{
			foreach (ExportColumn exportColumn in ExportSettings.Columns)
			{
				using (IXlCell cell = headerRow.CreateCell())
				{
					ApplyHeaderStyle(cell);
					cell.Value = exportColumn.Caption;
				}
			}
		}
	}

	/// <summary>
	/// Yields the existing group at each level by following RootExportGroups and Childrens with the
	/// same lowercased-key rule as CreateGroupsIfNotExists. A key missing from the loaded tree
	/// throws KeyNotFoundException.
	/// </summary>
	private IEnumerable<ExportDataGroupRow> ParseGroupsFromActualRow(ExportDataRow row)
	{
		ExportDataGroupRow actualExportGroup = null;

		for (int i = 0; i < ExportSettings.GroupColumns.Count; i++)
		{
			string value = row.GroupValues[i]?.ToString();
			string rootKey = value == null ? "NULL" : value.ToLowerInvariant();

			if (actualExportGroup == null)
			{
				actualExportGroup = RootExportGroups[rootKey];
			}
			else
			{
				actualExportGroup = actualExportGroup.Childrens[rootKey];
			}

			yield return actualExportGroup;
		}
	}

	#endregion
}
