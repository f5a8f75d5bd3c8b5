/*
 * Runs the PostgreSQL provider against a live server. Each test gets a new database with a random
 * name, registers the provider, obtains it from XPO through the connection string and runs its
 * body. It then disposes what XPO created and drops the database, even if the body fails. Rows are
 * written with raw parameterised insert SQL, and reads go through SelectStatement, so the
 * provider's criteria and order formatting runs against real data.
 */
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.DB.Exceptions;
using NetTopologySuite.Geometries;
using VELTETOR.Data;
using VELTETOR.Data.Db;
using VELTETOR.Utils;
using VELTETOR.Utils.Configuration;
using VELTETOR.Xpo.Postgres;
using Xunit;

namespace VELTETOR.Xpo.Tests;

/// <summary>
/// Against the PostgreSQL of the tests (127.0.0.1:5432, postgres/postgres), in a database of its
/// own that the product's PostgreSQL ADO wrapper creates with normalize_ci_ai and the "cs"
/// collation, as the database builder does.
/// </summary>
public class PostgresDatabaseTests
{
    /// <summary>
    /// These column definitions are shared by both tests. The third argument gives Shape the
    /// database type geometry while its XPO type is Unknown.
    /// </summary>
    private static readonly DBColumn Oid = new("Oid", true, null, 0, DBColumnType.Int32);
    private static readonly DBColumn Name = new("Name", false, null, 100, DBColumnType.String);
    private static readonly DBColumn TypeKey = new("TypeKey", false, null, 0, DBColumnType.Int32);
    private static readonly DBColumn Shape = new("Shape", false, "geometry", 0, DBColumnType.Unknown);

    private static void WithDatabase(string xpoProvider, bool usePostgis, Action<ElrivioPostgresConnectionProvider> test)
    {
        // The GUID in the database name stops repeated or parallel runs from sharing one database.
        var connectionString = $"XpoProvider={xpoProvider};Server=127.0.0.1;Port=5432;User Id=postgres;Password=postgres;Database=vt_xpo_{Guid.NewGuid():N}";
        using var ado = AdoWrapperRepository.Create(ConnectionString.Get(connectionString));
        // The usePostgis flag is passed on so that the geometry test gets a database prepared for
        // PostGIS.
        ado.EnsureDatabase(new CreateDatabaseOptions { UsePostgis = usePostgis });
        try
        {
            // Registration must come before GetConnectionProvider, which looks up the XpoProvider
            // key named in the connection string.
            ElrivioPostgresConnectionProvider.TryRegisterConnectionProvider(DatabaseProviderType.Postgres);
            var provider = (ElrivioPostgresConnectionProvider)XpoDefault.GetConnectionProvider(connectionString, AutoCreateOption.SchemaAlreadyExists, out var disposables);
            try
            {
                test(provider);
            }
            finally
            {
                // The disposables are released inside the outer try, so the provider's connection
                // is closed before DropDatabase runs.
                foreach (var disposable in disposables)
                    disposable.Dispose();
            }
        }
        finally
        {
            ado.DropDatabase();
        }
    }

    private static void Insert(ConnectionProviderSql provider, string table, params object[] values)
    {
        // Parameters are positional: three values give "@p0, @p1, @p2". Because there is no column
        // list, the values must follow the table's column order.
        var names = values.Select((_, i) => "@p" + i).ToArray();
        var sql = $"insert into \"{table}\" values ({string.Join(", ", names)})";
        provider.Do(CommandChannelHelper.Command_ExecuteNonQuerySQL, CommandChannelHelper.PrepareQuery(sql, names, CommandChannelHelper.PrepareParameters(values)));
    }

    private static object[] Select(ConnectionProviderSql provider, DBTable table, DBColumn column, CriteriaOperator condition, bool sortByName = false)
    {
        var select = new SelectStatement(table, "N0") { Condition = condition };
        select.Operands.Add(new QueryOperand(column, "N0"));
        if (sortByName)
            select.SortProperties.Add(new SortingColumn(new QueryOperand(Name, "N0"), SortingDirection.Ascending));
        // Returns the first value of every row in the first result set.
        return provider.SelectData(select).ResultSet[0].Rows.Select(row => row.Values[0]).ToArray();
    }

    /// <summary>
    /// The values are cast to int, so this only works for the Int32 Oid column.
    /// </summary>
    private static int[] Ids(ConnectionProviderSql provider, DBTable table, CriteriaOperator condition, bool sortByName = false)
        => Select(provider, table, Oid, condition, sortByName).Cast<int>().ToArray();

    private static QueryOperand Column(DBColumn column) => new(column, "N0");

    /// <summary>
    /// Job: a unique index on a text column is a unique index on normalize_ci_ai(column) with NULLS
    /// NOT DISTINCT (plus a plain index on the column); selects compare text ignoring case and
    /// accents, StartsWith keeps LIKE wildcards of the prefix literal, model types are stored by key
    /// and text is ordered by the "cs" collation.
    /// </summary>
    [Fact]
    public void IndexesAndQueriesTextIgnoringCaseAndAccents()
    {
        WithDatabase("ElrivioPostgres", usePostgis: false, provider =>
        {
            var table = new DBTable("Item");
            table.AddColumn(Oid);
            table.AddColumn(Name);
            table.AddColumn(TypeKey);
            provider.CreateTable(table);
            // The true argument marks the index unique; the assertions below show what the
            // provider turns that into.
            provider.CreateIndex(table, new DBIndex(new[] { "Name" }, true));

            var indexes = ((SelectedData)provider.Do(CommandChannelHelper.Command_ExecuteQuerySQL,
                    CommandChannelHelper.PrepareQuery("select indexname, indexdef from pg_indexes where tablename = @p0 order by indexname", ["@p0"], CommandChannelHelper.PrepareParameters(["Item"]))))
                .ResultSet[0].Rows.ToDictionary(r => (string)r.Values[0], r => (string)r.Values[1]);
            // One unique index request produces three indexes: the primary key, a plain index
            // named after the column, and a unique one with the _UL suffix. The query orders them
            // by name, so the keys compare in this order.
            Assert.Equal(new[] { "PK_Item", "iName_Item", "iName_Item_UL" }, indexes.Keys);
            Assert.DoesNotContain("UNIQUE", indexes["iName_Item"]);
            Assert.Contains("CREATE UNIQUE INDEX", indexes["iName_Item_UL"]);
            Assert.Contains("normalize_ci_ai", indexes["iName_Item_UL"]);
            Assert.Contains("NULLS NOT DISTINCT", indexes["iName_Item_UL"]);

            // Values are Oid, Name and TypeKey, in column order.
            Insert(provider, "Item", 1, "Žluťoučký kůň", 10);
            Insert(provider, "Item", 2, "Zlatá", 20);
            Insert(provider, "Item", 3, "a_b", 30);
            Insert(provider, "Item", 4, "axb", 40);
            Insert(provider, "Item", 5, null, 50);
            // Rows 8 and 9 check that a backslash in a StartsWith prefix is matched literally. If
            // it worked as an escape, 'C:\X' would also match 'C:xy'.
            Insert(provider, "Item", 8, @"C:\x\y", 80);
            Insert(provider, "Item", 9, "C:xy", 90);
            // This differs from row 1 only in case and accents, so the unique index on the
            // normalised value rejects it.
            Assert.Throws<SqlExecutionErrorException>(() => Insert(provider, "Item", 6, "ZLUTOUCKY KUN", 60));
            // A second null Name is rejected because NULLS NOT DISTINCT treats the two nulls as
            // equal.
            Assert.Throws<SqlExecutionErrorException>(() => Insert(provider, "Item", 7, null, 70));

            Assert.Equal(new[] { 1 }, Ids(provider, table, new BinaryOperator(Column(Name), new OperandValue("zlutoucky KUN"), BinaryOperatorType.Equal)));
            Assert.Equal(new[] { 1 }, Ids(provider, table, new FunctionOperator(FunctionOperatorType.StartsWith, Column(Name), new OperandValue("ZLU"))));
            // The underscore must match literally, so 'axb' (row 4) is not returned.
            Assert.Equal(new[] { 3 }, Ids(provider, table, new FunctionOperator(FunctionOperatorType.StartsWith, Column(Name), new OperandValue("A_B"))));
            Assert.Equal(new[] { 8 }, Ids(provider, table, new FunctionOperator(FunctionOperatorType.StartsWith, Column(Name), new OperandValue(@"C:\X"))));
            // Only 'ZLATA' matches, being equal to 'Zlatá' once case and accents are ignored; 'x'
            // matches nothing.
            Assert.Equal(new[] { 2 }, Ids(provider, table, new InOperator(Column(Name), new OperandValue("x"), new OperandValue("ZLATA"))));
            // The TestModelType operand is compared as 20, so only row 2 is selected.
            Assert.Equal(new[] { 2 }, Ids(provider, table, new BinaryOperator(Column(TypeKey), new OperandValue(new TestModelType(20)), BinaryOperatorType.Equal)));
            // Ids 1 and 2 come back as 2, 1 because 'Zlatá' sorts before 'Žluťoučký kůň' under the
            // collation the provider applies to text.
            Assert.Equal(new[] { 2, 1 }, Ids(provider, table, new InOperator(Column(Oid), new OperandValue(1), new OperandValue(2)), sortByName: true));
        });
    }

    /// <summary>
    /// Job: the PostGIS provider key gives a provider that passes NetTopologySuite geometries to
    /// PostGIS and reads them back as geometries.
    /// </summary>
    [Fact]
    public void PostGisProviderWritesAndReadsGeometries()
    {
        WithDatabase("ElrivioPostGis", usePostgis: true, provider =>
        {
            // The PostGis key gives the same provider class, with UsePostGis turned on.
            Assert.True(provider.UsePostGis);
            var table = new DBTable("Place");
            table.AddColumn(Oid);
            table.AddColumn(Shape);
            provider.CreateTable(table);

            // The point is passed as an ordinary parameter value, carrying its SRID.
            Insert(provider, "Place", 1, new Point(14.42, 50.09) { SRID = 4326 });

            // A null condition selects every row, so the table's single value must come back as a
            // Geometry.
            var shape = Assert.IsAssignableFrom<Geometry>(Assert.Single(Select(provider, table, Shape, null)));
            // Coordinates and SRID are checked in separate assertions.
            Assert.Equal(new Point(14.42, 50.09), shape);
            Assert.Equal(4326, shape.SRID);
        });
    }
}
