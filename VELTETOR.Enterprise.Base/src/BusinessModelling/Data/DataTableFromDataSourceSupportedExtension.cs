using System.Data;
using System.IO;
using System.Text;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling.Data
{
    public static class DataTableFromDataSourceSupportedExtension
    {
        /// <summary>
        /// Encoding.Default on .NET 8 is UTF-8, not the system ANSI code page.
        /// </summary>
        public static readonly Encoding DEFAULT_Encoding = Encoding.Default;

        /// <summary>
        /// Ziskani "datove" tabulky z CSV souboru
        /// zdroj:
        /// https://www.codeproject.com/tips/818203/convert-csv-file-to-a-datatable-csharp
        /// </summary>
        public static DataTable GetDataTableFromCSV(string filePath, char separator = ';', bool isFirstRowHeader = false, Encoding encoding = null)
        {
            // A null encoding falls back to the default above rather than to a detection of the
            // file's encoding.
            if (encoding == null)
            {
                encoding = DEFAULT_Encoding;
            }
                

            var file = ElrivioArgumentException.ThrowIfFileDoesNotExist(filePath, nameof(filePath));
            using (var reader = new StreamReader(file.FullName, encoding))
            {
                string line = reader.ReadLine();
                // A plain split: quoted fields that contain the separator are not handled, and
                // they produce extra values.
                var values = line.Split(separator);//string[]

                //header, zda prvni radek obsahuje/neobsahuje hlavicku, je potreba
                //v aplikacni/prezentacni vrstve zjistit a nastavit
                var dt = new DataTable();
                // The first line always defines the column count. When it is data, the columns get
                // default names; when it is a header, a repeated value makes Columns.Add throw.
                foreach (string val in values)
                {
                    dt.Columns.Add(isFirstRowHeader ? val : string.Empty);
                }
                // Without a header, the first line is added as a data row.
                if (!isFirstRowHeader)
                {
                    dt.Rows.Add(values);
                }
                
                line = reader.ReadLine();
                while (line != null)
                {
                    values = line.Split(separator);

                    // A line with more values than there are columns makes Rows.Add throw. A line
                    // with fewer leaves the remaining cells empty.
                    dt.Rows.Add(values);
                    line = reader.ReadLine();
                }
                return dt;
            }
        }
    }
}
