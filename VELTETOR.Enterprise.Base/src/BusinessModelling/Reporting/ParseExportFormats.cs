/*
 * Splits an ExportFormat value into its named component values, returned as a new list.
 */
using System;
using System.Collections.Generic;

namespace VELTETOR.Enterprise.BusinessModelling.Reporting
{
    public static class ParseExportFormats
    {
        /// <summary>
        /// Zparsuje flagy zvoleneho ExportFormat do jeho komponent
        /// </summary>
        public static IEnumerable<ExportFormat> GetExportFormats(ExportFormat exportFormat)
        {
            var list = new List<ExportFormat>();
            // Formats with the "F" flags format and parses each comma-separated name back. For
            // example, Pdf | Csv (257) gives "Pdf, Csv", which yields Pdf and Csv; a value of 0
            // gives one element, 0.
            foreach (var item in Enum.Format(typeof(ExportFormat), exportFormat, "F").Split(','))
            {
                var trim = item.Trim();
                var parse = (ExportFormat)Enum.Parse(typeof(ExportFormat), trim);
                list.Add(parse);
            }
            return list;

        }
    }
}
