/*
 * Tests of the data builder's importers, each run against a fresh in-memory store that
 * RecreateDatabase empties before anything is imported. Each test writes its input into the
 * database's Files directory: xlsx workbooks through a helper, or CSV, roles XML or JSON files. It
 * then calls one import method and opens a new unit of work to check what was stored. Failures are
 * checked by the text of the thrown message. The exporter test fills in the generated template and
 * reads it back with ImportDataFromFile.
 */
using DevExpress.Spreadsheet;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.DatabaseBuilder.Impl.DataImport;
using VELTETOR.Enterprise.Persistent.Impl.Security.ModelSerializer;
using VELTETOR.Enterprise.Persistent.Impl.UI.Serializers;
using VELTETOR.Enterprise.Persistent.Impl.UI.StoredObjectsInMemory;
using VELTETOR.Enterprise.Xpo;
using Xunit;

namespace VELTETOR.Enterprise.DatabaseBuilder.Tests;

public class ImportTests
{
    /// <summary>
    /// Builds an xlsx file from (sheet name, rows) pairs and returns its path. Cell [r, c] gets
    /// Rows[r][c], so the first row of each sheet is its header row.
    /// </summary>
    private static string WriteWorkbook(string directory, string name, params (string Sheet, string[][] Rows)[] sheets)
    {
        using var workbook = new Workbook();
        for (var i = 0; i < sheets.Length; i++)
        {
            // A new Workbook already holds one worksheet, so the first pair renames it and each
            // later pair adds a sheet. Two pairs therefore give exactly two sheets, with no empty
            // default sheet left over for the importer to read.
            var sheet = i == 0 ? workbook.Worksheets[0] : workbook.Worksheets.Add();
            sheet.Name = sheets[i].Sheet;
            for (var r = 0; r < sheets[i].Rows.Length; r++)
                for (var c = 0; c < sheets[i].Rows[r].Length; c++)
                    sheet[r, c].Value = sheets[i].Rows[r][c];
        }
        var path = Path.Combine(directory, name);
        // The importers take a file path, so the workbook is saved to disk rather than handed over
        // as an object.
        workbook.SaveDocument(path, DocumentFormat.Xlsx);
        return path;
    }

    /// <summary>
    /// ImportDataFromFile imports one sheet per type, decoding "[Base64]" cells into binary members; a file
    /// with a sheet of an unknown type, or a sheet without the IdOriginal column, fails with the importer's
    /// error and imports none of its rows.
    /// </summary>
    [Fact]
    public void ImportDataFromFileImportsSheetsAndRejectsBadFiles()
    {
        // Each test gets its own store and Files directory, both removed when the database is
        // disposed.
        using var database = new TestDatabase(inMemory: true);
        var builder = new AppDataBuilder(database.Factory);
        builder.RecreateDatabase(RecreateDatabaseMode.DropDatabase);
        var directory = database.Files;

        // The Content cell carries the "[Base64]" prefix followed by the encoded bytes 1, 2, 3;
        // the last assertion expects those same bytes back in AppReport.Content.
        builder.ImportDataFromFile(WriteWorkbook(directory, "data.xlsx",
            ("DocumentType", new[] { new[] { "IdOriginal", "Code", "Name" }, new[] { "dt1", "INV", "Invoice" } }),
            ("AppReport", new[] { new[] { "IdOriginal", "Code", "Name", "Content" }, new[] { "r1", "R1", "Report", "[Base64]" + Convert.ToBase64String(new byte[] { 1, 2, 3 }) } })));

        // The DocumentType sheet in this file is valid, so the later Single query also shows that
        // its row dt2 was not kept when the NoSuchType sheet failed.
        var unknownType = Assert.Throws<InvalidOperationException>(() => builder.ImportDataFromFile(WriteWorkbook(directory, "unknown.xlsx",
            ("DocumentType", new[] { new[] { "IdOriginal", "Code", "Name" }, new[] { "dt2", "ORD", "Order" } }),
            ("NoSuchType", new[] { new[] { "IdOriginal" }, new[] { "x" } }))));
        Assert.Contains("Object type was not found! Worksheet name: 'NoSuchType'", unknownType.Message);

        var missingColumn = Assert.Throws<InvalidOperationException>(() => builder.ImportDataFromFile(WriteWorkbook(directory, "column.xlsx",
            ("DocumentType", new[] { new[] { "Code", "Name" }, new[] { "DEL", "Delivery" } }))));
        // For this error the importer's text sits on the inner exception, not on the thrown
        // exception as it does for the unknown type.
        Assert.Contains("Data table doesn't have 'IdOriginal' column", missingColumn.InnerException!.Message);

        using var unitOfWork = database.Factory.CreateUnitOfWork();
        // Only dt1 survives: neither dt2 nor the DEL row from the failed files was stored.
        var documentType = Assert.Single(unitOfWork.Query<DocumentType>());
        Assert.Equal(("dt1", "INV", "Invoice"), (documentType.IdOriginal, documentType.Code, documentType.Name));
        Assert.Equal(new byte[] { 1, 2, 3 }, Assert.Single(unitOfWork.Query<AppReport>()).Content);
    }

    /// <summary>
    /// ImportDataFromCsvFile takes the type from the file name ("[NNN_]Type.csv"), the members from the
    /// ";"-separated header, and imports or updates the rows by IdOriginal.
    /// </summary>
    [Fact]
    public void ImportDataFromCsvFileImportsRowsOfTheNamedType()
    {
        using var database = new TestDatabase(inMemory: true);
        var builder = new AppDataBuilder(database.Factory);
        builder.RecreateDatabase(RecreateDatabaseMode.DropDatabase);
        // The "010_" prefix is dropped to find the type, so this file imports DocumentType
        // objects.
        var path = Path.Combine(database.Files, "010_DocumentType.csv");

        File.WriteAllText(path, "IdOriginal;Code;Name\ndt1;INV;Invoice\ndt2;ORD;Order\n");
        builder.ImportDataFromCsvFile(path);
        // The second file lists only dt2, with a new name. The expected result is two objects,
        // dt1:Invoice and dt2:Purchase order, so rows absent from a later file are left in place
        // and a repeated IdOriginal updates rather than adds.
        File.WriteAllText(path, "IdOriginal;Code;Name\ndt2;ORD;Purchase order\n");
        builder.ImportDataFromCsvFile(path);

        using var unitOfWork = database.Factory.CreateUnitOfWork();
        Assert.Equal(new[] { "dt1:Invoice", "dt2:Purchase order" },
            unitOfWork.Query<DocumentType>().Select(x => x.IdOriginal + ":" + x.Name).OrderBy(x => x));
    }

    /// <summary>
    /// Column headers name members in any letter case.
    /// </summary>
    [Fact]
    public void ImportDataFromCsvFileMatchesHeadersIgnoringCase()
    {
        using var database = new TestDatabase(inMemory: true);
        var builder = new AppDataBuilder(database.Factory);
        builder.RecreateDatabase(RecreateDatabaseMode.DropDatabase);
        // No numeric prefix here: the bare type name is enough.
        var path = Path.Combine(database.Files, "DocumentType.csv");

        // "CODE" and "name" differ in case from the members Code and Name, yet both are filled.
        File.WriteAllText(path, "IdOriginal;CODE;name\ndt1;INV;Invoice\n");
        builder.ImportDataFromCsvFile(path);

        using var unitOfWork = database.Factory.CreateUnitOfWork();
        var documentType = Assert.Single(unitOfWork.Query<DocumentType>());
        Assert.Equal(("dt1", "INV", "Invoice"), (documentType.IdOriginal, documentType.Code, documentType.Name));
    }

    /// <summary>
    /// The caller's options reach the CSV import: with forceSystemObjects the rows become system objects.
    /// </summary>
    [Fact]
    public void ImportDataFromCsvFilePassesTheOptionsOn()
    {
        using var database = new TestDatabase(inMemory: true);
        var builder = new AppDataBuilder(database.Factory);
        builder.RecreateDatabase(RecreateDatabaseMode.DropDatabase);
        var path = Path.Combine(database.Files, "AppReport.csv");

        File.WriteAllText(path, "IdOriginal;Code;Name\nr1;R1;Report\n");
        builder.ImportDataFromCsvFile(path, forceSystemObjects: true);

        using var unitOfWork = database.Factory.CreateUnitOfWork();
        Assert.True(Assert.Single(unitOfWork.Query<AppReport>()).IsSystemObject);
    }

    /// <summary>
    /// ImportRolesFromFile reads a roles XML (as PermissionPolicySerializer writes it) and, by default,
    /// creates or updates only the system roles with their type permissions.
    /// </summary>
    [Fact]
    public void ImportRolesFromFileCreatesSystemRolesWithPermissions()
    {
        using var database = new TestDatabase(inMemory: true);
        var builder = new AppDataBuilder(database.Factory);
        builder.RecreateDatabase(RecreateDatabaseMode.DropDatabase);
        var path = Path.Combine(database.Files, "Roles.xml");
        // Only VIEWER is marked as a system object; LOCAL keeps the default, so the default import
        // skips it.
        var viewer = new SerializableRole { Code = "VIEWER", Name = "Viewer", IdOriginal = "viewer", IsSystemObject = true };
        // The permission names its target by the type's full name, with read allowed.
        viewer.PermissionTypes.Add(new SerializablePermissionType { TargetType = typeof(DocumentType).FullName, ReadState = ElrivioPermissionState.Allow });
        new PermissionPolicySerializer().Serialize(new[] { viewer, new SerializableRole { Code = "LOCAL", Name = "Local" } }, path);

        builder.ImportRolesFromFile(path);

        using var unitOfWork = database.Factory.CreateUnitOfWork();
        // Single shows that LOCAL was not created. RecreateDatabase alone created no roles here,
        // because ImportInitialData is not called.
        var role = Assert.Single(unitOfWork.Query<AppRole>());
        Assert.Equal(("VIEWER", "Viewer", true), (role.Code, role.Name, role.IsSystemObject));
        var permission = Assert.Single(role.TypePermissions);
        // The stored target type resolves back to the CLR type. The cast makes the expected
        // tuple's second item nullable, so both tuples share one type for Assert.Equal.
        Assert.Equal((typeof(DocumentType), (ElrivioPermissionState?)ElrivioPermissionState.Allow), (permission.TargetType.SystemType, permission.ReadState));
    }

    /// <summary>
    /// ImportStoredViewsFromDirectory and ImportDashboardsFromDirectory each take their own documents from
    /// the files of a directory (as StoredObjectSerializer writes them); importing again updates the
    /// object of the same name instead of adding one.
    /// </summary>
    [Fact]
    public void ImportStoredViewsAndDashboardsFromDirectory()
    {
        using var database = new TestDatabase(inMemory: true);
        var builder = new AppDataBuilder(database.Factory);
        builder.RecreateDatabase(RecreateDatabaseMode.DropDatabase);
        var directory = database.Files;
        // Both documents go into one directory, so each importer has to pick out only its own kind
        // of file.
        File.WriteAllText(Path.Combine(directory, "view.json"), StoredObjectSerializer.ToJsonObject(new StoredViewData
        {
            Name = "Invoices", IsSystemObject = true, TargetType = BusinessModelType.Get(typeof(DocumentType)),
            DataSet = new StoredDataSetData { Filter = "IsNull([Code])" },
        }).ToJsonString());
        File.WriteAllText(Path.Combine(directory, "board.json"), StoredObjectSerializer.ToJsonObject(new StoredDashboardData
        {
            Name = "Overview", IsSystemObject = true, Content = "<Dashboard />",
        }).ToJsonString());

        // The second pass must update the objects named Invoices and Overview; the Single queries
        // below fail if it added copies.
        for (var i = 0; i < 2; i++)
        {
            builder.ImportStoredViewsFromDirectory(directory);
            builder.ImportDashboardsFromDirectory(directory);
        }

        using var unitOfWork = database.Factory.CreateUnitOfWork();
        var view = Assert.Single(unitOfWork.Query<StoredView>());
        Assert.Equal(("Invoices", typeof(DocumentType), true), (view.Name, view.TargetType.SystemType, view.IsSystemObject));
        // The filter is kept inside the view's serialized Data, not in a column of its own.
        Assert.Contains("IsNull([Code])", view.Data);
        var dashboard = Assert.Single(unitOfWork.Query<DashboardData>());
        Assert.Equal(("Overview", "<Dashboard />"), (dashboard.Name, dashboard.Content));
    }

    /// <summary>
    /// WorkbookExporter writes the import template of the model: one sheet per class, the classes it
    /// references first, headed by the writable persistent members; filled in, ImportDataFromFile reads it.
    /// </summary>
    [Fact]
    public void WorkbookExporterWritesTheImportTemplate()
    {
        using var database = new TestDatabase(inMemory: true);
        var builder = new AppDataBuilder(database.Factory);
        builder.RecreateDatabase(RecreateDatabaseMode.DropDatabase);
        var exporter = new WorkbookExporter(database.Factory.GetDataLayer().Dictionary);
        exporter.ExportedNamespaces.Add(typeof(Document).FullName!);

        using var workbook = exporter.Export();

        var sheets = workbook.Worksheets.Select(x => x.Name).ToList();
        // The bounds run from 0 to one before the Document sheet's position. The check fails if
        // DocumentType is missing (IndexOf gives -1) or if it comes after Document; with
        // DocumentType at 2 and Document at 5, the range 0..4 passes.
        Assert.InRange(sheets.IndexOf("DocumentType"), 0, sheets.IndexOf("Document") - 1);
        var sheet = workbook.Worksheets.Single(x => x.Name == "DocumentType");
        // The header is row 0, read across as many columns as the sheet's data range has.
        var header = Enumerable.Range(0, sheet.GetDataRange().ColumnCount).Select(i => sheet[0, i].Value.ToString()).ToList();
        Assert.Subset(header.ToHashSet(), new HashSet<string> { "IdOriginal", "Code", "Name" });
        // The key Id and the XPO deletion column GCRecord are not among the writable members, so
        // they are not in the template.
        Assert.DoesNotContain("Id", header);
        Assert.DoesNotContain("GCRecord", header);
        // Values go into row 1 under the column found by header name, so the test does not depend
        // on the order in which the exporter writes columns.
        foreach (var (column, value) in new[] { ("IdOriginal", "dt1"), ("Code", "INV"), ("Name", "Invoice") })
            sheet[1, header.IndexOf(column)].Value = value;
        var path = Path.Combine(database.Files, "template.xlsx");
        workbook.SaveDocument(path, DocumentFormat.Xlsx);
        // The filled template must import as it stands, giving the one DocumentType that is
        // checked below.
        builder.ImportDataFromFile(path);

        using var unitOfWork = database.Factory.CreateUnitOfWork();
        Assert.Equal("Invoice", Assert.Single(unitOfWork.Query<DocumentType>()).Name);
    }
}
