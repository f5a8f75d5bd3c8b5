/*
 * Groups exported rows by a property; each group column starts with an ascending sort.
 */
namespace VELTETOR.Enterprise.Xpo.Export
{
	using System;
	using VELTETOR.Utils;

	public class ExportGroupColumn : BaseExportColumn
	{
		#region Properties

		public int GroupIndex { get; }

        public ExportColumnGroupInterval ColumngGroupInterval { get; set; }

        #endregion

        #region Constructor

        public ExportGroupColumn(string caption, string propertyPath, Type columnType, int groupIndex = 0, bool canLoadData = true) : base(caption, propertyPath, columnType, canLoadData)
		{

			GroupIndex = groupIndex;
            SortOrder = DevExpress.Xpo.SortDirection.Ascending;
            ColumngGroupInterval = ExportColumnGroupInterval.Default;
        }
		#endregion

		public override string ToString()
		{
			return $"{Caption} (GroupIndex: {GroupIndex})";
		}

		protected override string ParsePropertyPathInternal(string propertyPath)
		{
			// DateTime columns are wrapped in the criteria function GetDate, which drops the time
			// part, so all rows of one day fall into one group.
			if (ColumnType == typeof(DateTime) || ColumnType == typeof(DateTime?))
				return "GetDate(" + propertyPath + ")";

			return propertyPath;
		}

        public override object GetTranslation(object value)
        {
            // A display format is used as a composite format string and replaces the base
            // translation; for example, "{0:yyyy}" turns a date into its year.
            if (!string.IsNullOrWhiteSpace(DisplayFormat))
                return string.Format(DisplayFormat, value);


            return base.GetTranslation(value);
        }
    }
}
