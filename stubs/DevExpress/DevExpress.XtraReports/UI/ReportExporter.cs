// Stands in for the document export of DevExpress.XtraReports, written from this project's callers. The stand-in has
// no layout engine: an export is the report's display name and a table with a row per row of its data source and a
// column per text binding of its detail band's controls (the rows' own members when there are none), written in the
// asked format.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security;
using System.Text;
using ClosedXML.Excel;
using DevExpress.Data.Filtering;
using DevExpress.Data.Filtering.Helpers;

namespace DevExpress.XtraReports.UI
{
    internal enum ReportExportFormat
    {
        Pdf,
        Html,
        Mht,
        Rtf,
        Docx,
        Text,
        Xls,
        Xlsx,
        Csv
    }

    internal static class ReportExporter
    {
        private static readonly Encoding Utf8 = new UTF8Encoding(false);

        public static void Export(XtraReport report, Stream stream, ReportExportFormat format, string separator = null)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }

            var table = Table.Of(report);
            switch (format)
            {
                case ReportExportFormat.Text:
                    WriteText(stream, table.AllRows().Select(r => string.Join(separator ?? "\t", r)));
                    break;
                case ReportExportFormat.Csv:
                    WriteText(stream, table.AllRows().Select(r => string.Join(separator ?? ",", r.Select(Quote))));
                    break;
                case ReportExportFormat.Html:
                    WriteText(stream, new[] { Html(table) });
                    break;
                case ReportExportFormat.Mht:
                    WriteText(stream, new[] { Mht(table) });
                    break;
                case ReportExportFormat.Rtf:
                    WriteText(stream, new[] { Rtf(table) });
                    break;
                case ReportExportFormat.Pdf:
                    WritePdf(stream, table);
                    break;
                case ReportExportFormat.Docx:
                    WriteDocx(stream, table);
                    break;
                case ReportExportFormat.Xlsx:
                    WriteXlsx(stream, table);
                    break;
                case ReportExportFormat.Xls:
                    // The Xls format gets an Excel 2003 XML workbook as text here, unlike
                    // DevExpress, which writes the binary Excel 97-2003 file format.
                    WriteText(stream, new[] { SpreadsheetMl(table) });
                    break;
                default:
                    throw new NotSupportedException($"The export format '{format}' is not supported.");
            }
        }

        private static void WriteText(Stream stream, IEnumerable<string> lines)
        {
            var writer = new StreamWriter(stream, Utf8, 4096, true);
            foreach (var line in lines)
            {
                writer.WriteLine(line);
            }

            writer.Flush();
        }

        private static string Quote(string value) =>
            value.IndexOfAny(new[] { ',', ';', '"', '\n', '\r' }) >= 0 ? "\"" + value.Replace("\"", "\"\"") + "\"" : value;

        private static string Html(Table table)
        {
            var html = new StringBuilder();
            html.Append("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>").Append(WebUtility.HtmlEncode(table.Title)).Append("</title></head><body>");
            html.Append("<h1>").Append(WebUtility.HtmlEncode(table.Title)).Append("</h1><table border=\"1\">");
            html.Append("<tr>").Append(string.Concat(table.Header.Select(h => "<th>" + WebUtility.HtmlEncode(h) + "</th>"))).Append("</tr>");
            foreach (var row in table.Rows)
            {
                html.Append("<tr>").Append(string.Concat(row.Select(v => "<td>" + WebUtility.HtmlEncode(v) + "</td>"))).Append("</tr>");
            }

            return html.Append("</table></body></html>").ToString();
        }

        private static string Mht(Table table)
        {
            const string boundary = "----=_NextPart_Report";
            var body = Convert.ToBase64String(Utf8.GetBytes(Html(table)), Base64FormattingOptions.InsertLineBreaks);
            return "MIME-Version: 1.0\r\nContent-Type: multipart/related; boundary=\"" + boundary + "\"; type=\"text/html\"\r\n\r\n"
                + "--" + boundary + "\r\nContent-Type: text/html; charset=\"utf-8\"\r\nContent-Transfer-Encoding: base64\r\n\r\n"
                + body + "\r\n--" + boundary + "--\r\n";
        }

        private static string Rtf(Table table)
        {
            var rtf = new StringBuilder(@"{\rtf1\ansi\deff0{\fonttbl{\f0 Arial;}}\f0\fs20 ");
            rtf.Append(@"{\b\fs28 ").Append(RtfText(table.Title)).Append(@"}\par ");
            foreach (var row in table.AllRows())
            {
                rtf.Append(RtfText(string.Join("\t", row))).Append(@"\par ");
            }

            return rtf.Append('}').ToString();
        }

        private static string RtfText(string text)
        {
            var result = new StringBuilder();
            foreach (var c in text)
            {
                if (c == '\\' || c == '{' || c == '}')
                {
                    result.Append('\\').Append(c);
                }
                else if (c == '\t')
                {
                    result.Append(@"\tab ");
                }
                else if (c > 127)
                {
                    result.Append(@"\u").Append((int)(short)c).Append('?');
                }
                else
                {
                    result.Append(c);
                }
            }

            return result.ToString();
        }

        /// <summary>A PDF of the lines in Helvetica, 50 lines a page (the standard font's encoding: other characters show as '?').</summary>
        private static void WritePdf(Stream stream, Table table)
        {
            var lines = new[] { table.Title, string.Empty }.Concat(table.AllRows().Select(r => string.Join("   ", r))).ToList();
            // Pages are always A4 (595 by 842 points) with 50 lines each, whatever paper and
            // margins the report sets, unlike DevExpress, which pages a report by its own page
            // settings and the layout of its bands and controls.
            var pages = Enumerable.Range(0, Math.Max(1, (lines.Count + 49) / 50)).Select(p => lines.Skip(p * 50).Take(50).ToList()).ToList();
            var latin1 = Encoding.GetEncoding("ISO-8859-1");
            var objects = new List<string>
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [" + string.Join(" ", pages.Select((p, i) => (4 + 2 * i) + " 0 R")) + "] /Count " + pages.Count + " >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
            };
            foreach (var page in pages)
            {
                var content = new StringBuilder("BT /F1 10 Tf 40 800 Td 14 TL\n");
                foreach (var line in page)
                {
                    var text = new string(line.Select(c => c < 256 ? c : '?').ToArray()).Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
                    content.Append('(').Append(text).Append(") Tj T*\n");
                }

                content.Append("ET");
                int contentNumber = objects.Count + 2;
                objects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents " + contentNumber + " 0 R >>");
                objects.Add("<< /Length " + latin1.GetByteCount(content.ToString()) + " >>\nstream\n" + content + "\nendstream");
            }

            var pdf = new MemoryStream();
            var offsets = new List<long>();
            void Write(string text)
            {
                var bytes = latin1.GetBytes(text);
                pdf.Write(bytes, 0, bytes.Length);
            }

            Write("%PDF-1.4\n");
            for (int i = 0; i < objects.Count; i++)
            {
                offsets.Add(pdf.Position);
                Write((i + 1) + " 0 obj\n" + objects[i] + "\nendobj\n");
            }

            long xref = pdf.Position;
            Write("xref\n0 " + (objects.Count + 1) + "\n0000000000 65535 f \n");
            foreach (var offset in offsets)
            {
                Write(offset.ToString("D10", CultureInfo.InvariantCulture) + " 00000 n \n");
            }

            Write("trailer\n<< /Size " + (objects.Count + 1) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
            pdf.Position = 0;
            pdf.CopyTo(stream);
        }

        /// <summary>A Word document (its three required parts) with the title and a table.</summary>
        private static void WriteDocx(Stream stream, Table table)
        {
            const string w = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
            string Paragraph(string text) => "<w:p><w:r><w:t xml:space=\"preserve\">" + SecurityElement.Escape(text) + "</w:t></w:r></w:p>";
            string Row(IEnumerable<string> cells) => "<w:tr>" + string.Concat(cells.Select(c => "<w:tc>" + Paragraph(c) + "</w:tc>")) + "</w:tr>";
            var document = "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?><w:document xmlns:w=\"" + w + "\"><w:body>"
                + Paragraph(table.Title)
                + "<w:tbl><w:tblPr><w:tblBorders><w:insideH w:val=\"single\"/><w:insideV w:val=\"single\"/></w:tblBorders></w:tblPr>"
                + string.Concat(table.AllRows().Select(Row)) + "</w:tbl>" + Paragraph(string.Empty) + "</w:body></w:document>";
            using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
            {
                void Part(string name, string content)
                {
                    using (var writer = new StreamWriter(zip.CreateEntry(name).Open(), Utf8))
                    {
                        writer.Write(content);
                    }
                }

                Part("[Content_Types].xml", "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?><Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/><Override PartName=\"/word/document.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml\"/></Types>");
                Part("_rels/.rels", "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\" Target=\"word/document.xml\"/></Relationships>");
                Part("word/document.xml", document);
            }
        }

        private static void WriteXlsx(Stream stream, Table table)
        {
            using (var workbook = new XLWorkbook())
            {
                var sheet = workbook.AddWorksheet(SheetName(table.Title));
                int r = 1;
                foreach (var row in table.AllRows())
                {
                    int c = 1;
                    foreach (var value in row)
                    {
                        // Every cell is stored as a string here, so numbers and dates come out as
                        // text, unlike the DevExpress Xlsx export, which by default keeps such
                        // values as typed cells.
                        sheet.Cell(r, c++).Value = value;
                    }

                    r++;
                }

                workbook.SaveAs(stream);
            }
        }

        /// <summary>The table as an Excel 2003 XML workbook.</summary>
        private static string SpreadsheetMl(Table table)
        {
            var xml = new StringBuilder("<?xml version=\"1.0\"?><?mso-application progid=\"Excel.Sheet\"?>");
            xml.Append("<Workbook xmlns=\"urn:schemas-microsoft-com:office:spreadsheet\" xmlns:ss=\"urn:schemas-microsoft-com:office:spreadsheet\">");
            xml.Append("<Worksheet ss:Name=\"").Append(SecurityElement.Escape(SheetName(table.Title))).Append("\"><Table>");
            foreach (var row in table.AllRows())
            {
                xml.Append("<Row>").Append(string.Concat(row.Select(v => "<Cell><Data ss:Type=\"String\">" + SecurityElement.Escape(v) + "</Data></Cell>"))).Append("</Row>");
            }

            return xml.Append("</Table></Worksheet></Workbook>").ToString();
        }

        private static string SheetName(string title)
        {
            var name = new string((string.IsNullOrWhiteSpace(title) ? "Report" : title).Where(c => "[]:*?/\\".IndexOf(c) < 0).ToArray());
            return name.Length > 31 ? name.Substring(0, 31) : name;
        }

        /// <summary>The title, the column headers and the rows of values (as text) of a report.</summary>
        private sealed class Table
        {
            public string Title { get; private set; }

            public List<string> Header { get; } = new List<string>();

            public List<List<string>> Rows { get; } = new List<List<string>>();

            public IEnumerable<List<string>> AllRows() => new[] { Header }.Concat(Rows);

            public static Table Of(XtraReport report)
            {
                var table = new Table { Title = report.DisplayName ?? report.Name ?? string.Empty };
                var rows = ReadRows(report.DataSource);
                var rowType = rows.FirstOrDefault()?.GetType() ?? typeof(object);
                var columns = report.AllControls<DetailBand>()
                    .SelectMany(b => b.AllControls<XRControl>())
                    .Select(c => (c.Name, Expression: c.ExpressionBindings.FirstOrDefault(b => b.PropertyName == "Text")?.Expression
                        ?? c.DataBindings.Where(b => b.PropertyName == "Text").Select(b => "[" + b.DataMember + "]").FirstOrDefault()))
                    .Where(c => !string.IsNullOrWhiteSpace(c.Expression))
                    .ToList();
                if (columns.Count == 0)
                {
                    columns = rows.FirstOrDefault() is IDictionary<string, object> dictionary
                        ? dictionary.Keys.Select(k => (k, "[" + k + "]")).ToList()
                        : rowType.GetProperties().Where(p => p.GetIndexParameters().Length == 0 && IsSimple(p.PropertyType) && p.GetCustomAttributes(typeof(BrowsableAttribute), true).OfType<BrowsableAttribute>().All(a => a.Browsable))
                            .Select(p => (p.Name, "[" + p.Name + "]")).ToList();
                }

                table.Header.AddRange(columns.Select(c => c.Item1 ?? string.Empty));
                var evaluators = columns.Select(c => Evaluator(rowType, c.Item2)).ToList();
                foreach (var row in rows)
                {
                    table.Rows.Add(evaluators.Select(e => Format(e(row))).ToList());
                }

                return table;
            }

            private static List<object> ReadRows(object dataSource)
            {
                switch (dataSource)
                {
                    case null:
                        return new List<object>();
                    case IListSource listSource:
                        return listSource.GetList().Cast<object>().ToList();
                    case IEnumerable enumerable when !(dataSource is string):
                        return enumerable.Cast<object>().ToList();
                    default:
                        return new List<object> { dataSource };
                }
            }

            private static Func<object, object> Evaluator(Type rowType, string expression)
            {
                try
                {
                    var evaluator = new ExpressionEvaluator(new RowDescriptor(rowType), CriteriaOperator.Parse(expression), false);
                    return row =>
                    {
                        try
                        {
                            return evaluator.Evaluate(row);
                        }
                        catch (Exception exception) when (!(exception is OutOfMemoryException))
                        {
                            return null;
                        }
                    };
                }
                catch (Exception exception) when (!(exception is OutOfMemoryException))
                {
                    // An expression the criteria language cannot read (a parameter reference, say) gives empty cells.
                    return row => null;
                }
            }

            private static string Format(object value) => Convert.ToString(value, CultureInfo.CurrentCulture) ?? string.Empty;

            private static bool IsSimple(Type type)
            {
                type = Nullable.GetUnderlyingType(type) ?? type;
                return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime) || type == typeof(Guid) || type == typeof(TimeSpan);
            }
        }

        /// <summary>Reads the members of rows; a row that is a dictionary (of a view data source) by key.</summary>
        private sealed class RowDescriptor : EvaluatorContextDescriptorDefault
        {
            public RowDescriptor(Type type)
                : base(type)
            {
            }

            public override object GetPropertyValue(object source, string propertyPath) =>
                source is IDictionary<string, object> row && row.TryGetValue(propertyPath, out var value)
                    ? value
                    : base.GetPropertyValue(source, propertyPath);
        }
    }
}
