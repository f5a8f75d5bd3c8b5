/*
 * Checks the SQL text the PostgreSQL provider produces for comparisons, StartsWith and ordering,
 * without running any query. The provider is built from a connection string, and operands are
 * formatted by the local Format helper, so only the wrapping added by the provider is under test.
 * Each theory row gives a name, the criteria and the exact SQL expected.
 */
using DevExpress.Data.Filtering;
using DevExpress.Xpo.DB;
using Npgsql;
using VELTETOR.Xpo.Db.Core;
using VELTETOR.Xpo.Postgres;
using Xunit;

namespace VELTETOR.Xpo.Tests;

public class PostgresConnectionProviderTests
{
    /// <summary>
    /// Every text equality is wrapped in this function on both sides.
    /// </summary>
    private const string N = "public.normalize_ci_ai";

    /// <summary>
    /// The same alias is used with two column types, because the String type is what decides
    /// whether a comparison is wrapped and collated.
    /// </summary>
    private static readonly QueryOperand NameColumn = new("Name", "N0", DBColumnType.String);
    private static readonly QueryOperand CountColumn = new("Count", "N0", DBColumnType.Int32);

    private static ElrivioPostgresConnectionProvider CreateProvider()
        => new(new NpgsqlConnection("Host=127.0.0.1;Database=bomes"), AutoCreateOption.SchemaAlreadyExists);

    /// <summary>Columns as N0."Name", values as SQL literals, so the expected SQL is readable.</summary>
    private static string Format(object operand) => operand switch
    {
        QueryOperand column => column.NodeAlias + ".\"" + column.ColumnName + "\"",
        OperandValue value => "'" + value.Value + "'",
        FunctionOperator function => "upper(" + Format(function.Operands[0]) + ")",
        _ => operand.ToString(),
    };

    /// <summary>
    /// Worked rows: Name = 'Kůň' wraps both sides, Count = 5 stays plain, and Greater on text stays
    /// plain. StartsWith 'Ků' becomes LIKE with % appended. With 'a_b', the LIKE uses only the text
    /// before the first wildcard ('a%'), and a SubstR over the length of the whole prefix checks it
    /// exactly. With '%b' there is no text before the wildcard, so only the SubstR comparison
    /// remains.
    /// </summary>
    public static TheoryData<string, CriteriaOperator, string> Comparisons => new()
    {
        { "text equal", new BinaryOperator(NameColumn, new OperandValue("Kůň"), BinaryOperatorType.Equal), $"({N}(N0.\"Name\") = {N}('Kůň'))" },
        { "text not equal", new BinaryOperator(NameColumn, new OperandValue("Kůň"), BinaryOperatorType.NotEqual), $"({N}(N0.\"Name\") <> {N}('Kůň'))" },
        { "expression equal", new BinaryOperator(NameColumn, new FunctionOperator(FunctionOperatorType.Upper, NameColumn), BinaryOperatorType.Equal), $"({N}(N0.\"Name\") = {N}(upper(N0.\"Name\")))" },
        { "number equal", new BinaryOperator(CountColumn, new OperandValue(5), BinaryOperatorType.Equal), "(N0.\"Count\" = '5')" },
        { "text ordering", new BinaryOperator(NameColumn, new OperandValue("Kůň"), BinaryOperatorType.Greater), "(N0.\"Name\" > 'Kůň')" },
        { "starts with plain prefix", new FunctionOperator(FunctionOperatorType.StartsWith, NameColumn, new OperandValue("Ků")), $"({N}(N0.\"Name\") likE {N}('Ků%'))" },
        { "starts with wildcard inside", new FunctionOperator(FunctionOperatorType.StartsWith, NameColumn, new OperandValue("a_b")),
            $"(({N}(N0.\"Name\") likE {N}('a%')) And (SubstR({N}(N0.\"Name\"), 1, Length({N}('a_b'))) = ({N}('a_b'))))" },
        { "starts with wildcard first", new FunctionOperator(FunctionOperatorType.StartsWith, NameColumn, new OperandValue("%b")),
            $"(SubstR({N}(N0.\"Name\"), 1, Length({N}('%b'))) = ({N}('%b')))" },
    };

    /// <summary>
    /// Job: equality of text and string searches compare normalize_ci_ai of both sides (column,
    /// value or expression); numbers and ordering comparisons stay as they are; StartsWith becomes
    /// LIKE where the prefix allows it.
    /// </summary>
    [Theory]
    [MemberData(nameof(Comparisons))]
    public void FormatsTextComparisonsCaseAndAccentInsensitive(string kind, CriteriaOperator criteria, string expectedSql)
    {
        // The kind argument only names the row in the test output.
        _ = kind;
        using var provider = CreateProvider();

        // FormatBinary receives operands that are already formatted, while FormatFunction receives
        // the formatter delegate and the raw operands, so it formats them itself.
        var sql = criteria switch
        {
            BinaryOperator binary => provider.FormatBinary(binary, Format(binary.LeftOperand), Format(binary.RightOperand)),
            FunctionOperator function => provider.FormatFunction(Format, function.OperatorType, function.Operands.Cast<object>().ToArray()),
            _ => throw new ArgumentOutOfRangeException(nameof(criteria)),
        };

        Assert.Equal(expectedSql, sql);
    }

    /// <summary>
    /// Text columns are ordered by the "cs" collation, other columns as they are.
    /// </summary>
    [Fact]
    public void OrdersTextByCollation()
    {
        using var provider = CreateProvider();

        // Only the String column gets COLLATE "cs", and the sorting direction is written in lower
        // case after the column.
        Assert.Equal("N0.\"Name\" COLLATE \"cs\" desc", provider.FormatOrder(NameColumn, "N0.\"Name\"", SortingDirection.Descending, ElrivioCommandType.Default));
        Assert.Equal("N0.\"Count\" asc", provider.FormatOrder(CountColumn, "N0.\"Count\"", SortingDirection.Ascending, ElrivioCommandType.Default));
    }
}
