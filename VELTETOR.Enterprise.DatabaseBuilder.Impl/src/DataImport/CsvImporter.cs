using System;
using System.Diagnostics;
using System.Data;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

using VELTETOR.Utils;
using VELTETOR.Utils.IO;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport.Parameters;
using System.IO;
using System.Text;

using CsvHelper;
using CsvHelper.Configuration;

namespace VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport
{
    /// <summary>
    /// Represents a high-performance, memory-efficient CSV data importer.
    /// This class utilizes a streaming approach to process large files without loading them entirely into memory,
    /// making it suitable for handling very large CSV files (e.g., several gigabytes) on the fly.
    /// Based on the CSV Header, it constructs a DataTable for each batch of rows, mirroring the XLSX importer pattern.
    /// </summary>
    public class CsvImporter
    {
        private const int DefaultBatchSize = 10000;
        private const string DefaultDelimiter = ";";

        private readonly IStandardOutput _output;

        /// <summary>
        /// Gets or sets the character used to separate columns in the CSV file.
        /// </summary>
        public string Delimeter { get; set; }
        
        /// <summary>
        /// Gets or sets the batch size.
        /// </summary>
        /// <value>
        /// The batch size.
        /// </value>
        public int BatchSize { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the first row of the file contains column headers.
        /// </summary>
        public bool HasHeaderRecord { get; set; }

        /// <summary>
        /// Gets or sets the collection of import options that define behavior and constraints for the data import.
        /// </summary>
        public ImportOptions Options { get; set; }

        /// <summary>
        /// The header row is always read as a header by ImportFileAsync, whatever HasHeaderRecord
        /// says; the default batch size is 10000 rows and the default delimiter is ';'.
        /// </summary>
        public CsvImporter(string delimeter = DefaultDelimiter,
                           int batchSize = DefaultBatchSize,
                           bool hasHeaderRecord = false,
                           IStandardOutput output = null)
        {
            Delimeter = delimeter;
            BatchSize = batchSize;
            HasHeaderRecord = hasHeaderRecord;
            _output = output;
        }

        public void ImportFile(IUnitOfWorkFactory uowFactory, string filePath)
        {
            TaskUtils.ToSynchronousTask(() => ImportFileAsync(uowFactory, filePath)).Wait();
        }

        /// <summary>
        /// Streams the file and commits every BatchSize rows in its own unit of work, so earlier
        /// batches stay committed if a later batch or a cancellation fails. With 25000 rows and
        /// BatchSize 10000 this gives batches of 10000, 10000 and 5000.
        /// </summary>
        public async Task ImportFileAsync(IUnitOfWorkFactory uowFactory, string filePath, CancellationToken cancellationToken = default)
        {
            var fileInfo = ElrivioArgumentException.ThrowIfFileDoesNotExist(filePath, nameof(filePath));
            _output?.WriteInfoLine($"Importing data from CSV file");
            _output?.WriteInfoLine($" - file: {fileInfo.FullName}");

            // The entity type is resolved from the file name before the file is opened, so a bad
            // name fails without reading any data.
            var typeInfo = GetTypeInfo(uowFactory, fileInfo);
            var config = new CsvConfiguration(CultureInfo.InvariantCulture)
            {
                Delimiter = Delimeter,
                HasHeaderRecord = true,
                IgnoreBlankLines = true,
                TrimOptions = TrimOptions.Trim
            };

            // 1MB buffer for large I/O
            using var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read, 1024 * 1024, FileOptions.SequentialScan);
            using var reader = new StreamReader(fs, Encoding.UTF8, true, 1024 * 1024);
            using var csv = new CsvReader(reader, config);

            // Read the header
            if (!await csv.ReadAsync() || !csv.ReadHeader())
            {
                throw new InvalidOperationException("The CSV file does not contain a valid header.");
            }

            string[] headers = csv.HeaderRecord;

            // Each header becomes a string column; a header with no columns would produce rows
            // with nothing to import.
            if (headers.Length == 0)
                throw new InvalidOperationException("The CSV header is empty.");

            // Initialize the first batch DataTable
            DataTable batchTable = CreateDataTable(fileInfo, headers);

            int rowsInBatch = 0;
            int batchCount = 1;
            Stopwatch stopwatch = new Stopwatch();

            // Process the data rows
            while (await csv.ReadAsync())
            {
                // Cancellation is checked once per row; rows already committed in earlier batches
                // are not rolled back.
                cancellationToken.ThrowIfCancellationRequested();

                var row = batchTable.NewRow();

                for (int i = 0; i < batchTable.Columns.Count; i++)
                {
                    // If the row has fewer columns than the header, TryGetField might throw or return false depending on config.
                    // Here we assume standard behavior.
                    if (csv.TryGetField(i, out string value))
                    {
                        row[i] = value;
                    }
                    else
                    {
                        // Fields missing from a short row are stored as null in that column.
                        row[i] = null;
                    }
                }

                batchTable.Rows.Add(row);
                rowsInBatch++;

                // Flush batch if limit reached
                if (rowsInBatch >= BatchSize)
                {
                    _output?.WriteInfo($" - batch {batchCount} - rows: {rowsInBatch}");

                    stopwatch.Restart();
                    Import(uowFactory, typeInfo, batchTable);
                    stopwatch.Stop();

                    _output?.WriteInfoLine($" - OK ({stopwatch.Elapsed.ToTimeSpanExpression()})");

                    // Cleanup and prepare for next batch
                    batchTable = CreateDataTable(fileInfo, headers);
                    rowsInBatch = 0;
                    batchCount++;
                }
            }

            // Process remaining items
            if (rowsInBatch > 0)
            {
                _output?.WriteInfo($" - batch {batchCount} - rows: {rowsInBatch}");

                stopwatch.Restart();
                Import(uowFactory, typeInfo, batchTable);
                stopwatch.Stop();
                
                _output?.WriteInfoLine($" - OK ({stopwatch.Elapsed.ToTimeSpanExpression()})");
            }
        }

        /// <summary>
        /// Each call commits its own unit of work; ImportOptions.Default is used when Options is
        /// null.
        /// </summary>
        private void Import(IUnitOfWorkFactory uowfactory, ElrivioTypeInfo typeInfo, DataTable dataTable)
        {
            using (var uow = uowfactory.CreateUnitOfWork())
            {
                var importer = new DataTableImporter(uow, typeInfo.XPClassInfo, dataTable);
                var options = Options ?? ImportOptions.Default;
                importer.Import(options);
                uow.CommitChanges();
            }
        }

        /// <summary>
        /// Resolves the entity type from the file name, which is split on '_' or '-' into a prefix
        /// and a type name; parsing stops at the second separator. For "010_WebServer_extra.csv"
        /// the prefix is "010" and the type name "WebServer"; for "WebServer.csv" the whole name is
        /// tried as the type. A prefix that matches a type is used directly; a prefix that is not
        /// all digits and matches no type throws. Whitespace anywhere in the name throws.
        /// </summary>
        public static ElrivioTypeInfo GetTypeInfo(IUnitOfWorkFactory uowFactory, FileInfo fileInfo)
        {
            ElrivioTypeInfo result = null;

            ReadOnlySpan<char> chars = Path.GetFileNameWithoutExtension(fileInfo.Name).AsSpan();
            var typeNameBuilder = new StringBuilder(chars.Length);
            bool prefixIsNumber = true;
            string prefix = null;
            string typeName = null;
            for (int i = 0; i < chars.Length; ++i)
            {
                char c = chars[i];
                switch (c)
                {
                    // prefix or type name separator
                    case '_':
                    case '-':
                        {
                            // Leading or repeated separators are skipped because the builder is
                            // still empty.
                            if (typeNameBuilder.Length > 0)
                            {
                                if (prefix is null)
                                {
                                    prefix = typeNameBuilder.ToString();
                                    typeNameBuilder.Clear();
                                }
                                else
                                {
                                    typeName = typeNameBuilder.ToString();
                                    // Setting i past the end stops the loop after the type name
                                    // has been read.
                                    i = chars.Length;
                                }
                            }
                            break;
                        }
                    // characters
                    default:
                        {
                            if (char.IsWhiteSpace(c))
                                throw new InvalidOperationException($"White spaces are not allowed in the file name! File: {fileInfo.FullName}");
                            if (prefix is null)
                                prefixIsNumber = prefixIsNumber && char.IsNumber(c);
                            typeNameBuilder.Append(c);
                            break;
                        }
                }
            }

            // if there was no separator and the type name was not set, then it can be simple 'WebServer.csv' -> type name is 'WebServer'.
            if (typeNameBuilder.Length > 0)
            {
                if (string.IsNullOrWhiteSpace(prefix))
                {
                    prefix = typeNameBuilder.ToString();
                }
                else if (string.IsNullOrWhiteSpace(typeName))
                {
                    typeName = typeNameBuilder.ToString();
                }
            }
            
            if (!string.IsNullOrWhiteSpace(prefix))
            {
                result = XpoCache.FindTypeByName(prefix, uowFactory);
                if (result != null)
                {
                    return result;
                }
                else if (!prefixIsNumber)
                {
                    throw new InvalidOperationException($"Type with name '{prefix}' was not found! If this part is prefix, then it can have only numbers! File: {fileInfo.FullName}");
                }
            }

            // An all-digit prefix with no following type name cannot be resolved.
            if (string.IsNullOrWhiteSpace(typeName))
                throw new InvalidOperationException($"Type with name '{prefix}' was not found! File: {fileInfo.FullName}");

            result = XpoCache.FindTypeByName(typeName, uowFactory);

            return result ?? throw new InvalidOperationException($"Type with name '{typeName}' was not found! File: {fileInfo.FullName}");
        }

        private static DataTable CreateDataTable(FileInfo fileInfo, string[] headers)
        {
            DataTable dataTable = new DataTable(fileInfo.Name);
            foreach (var header in headers)
                dataTable.Columns.Add(header, typeof(string));
            return dataTable;
        }
    }
}
