/*
 * Builds one SQL Server statement that inserts a batch of tags and skips any whose name and group
 * already exist in [Tag]. Begin opens an INSERT ... SELECT over a VALUES table, and AddTag appends
 * one escaped row per tag with a new Guid and the shared timestamp. End closes the derived table
 * and adds the anti-join, and Execute runs the result. The calls must come in that order.
 */
using System.Text;

using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.Persistent.Impl.BusinessModelling.Tags;

internal sealed class TagPersistenceMssql : TagPersistence
{
    private StringBuilder StringBuilder { get; } = new StringBuilder();

    private int TagCount { get; set; }

    public override void Begin(IElrivioUnitOfWork uow)
    {
        StringBuilder.Clear();
        TagCount = 0;

        StringBuilder.AppendLine("INSERT INTO [Tag] ([Name], [Group], [DateInsert], [DateUpdate], [Guid])");
        StringBuilder.AppendLine("SELECT NewTempTags.[Name], NewTempTags.[Group], NewTempTags.[DateInsert], NewTempTags.[DateUpdate], NewTempTags.[Guid]");
        StringBuilder.AppendLine("FROM ");
        StringBuilder.AppendLine("(");
        StringBuilder.AppendLine("    VALUES");
    }

    public override void AddTag(IElrivioUnitOfWork uow, string tag, string group)
    {
        // A comma goes before every row except the first, so the list never starts or ends with
        // one.
        if (TagCount > 0)
        {
            StringBuilder.AppendLine(",");
        }

        var guid = Guid.NewGuid().ToString();
        StringBuilder.Append($"    ('{EscapeSqlString(tag)}', '{EscapeSqlString(group)}', '{DateString}', '{DateString}', '{guid}')");
        TagCount++;
    }

    public override void End(IElrivioUnitOfWork uow)
    {
        // With no rows the half-built statement is discarded, leaving an empty builder that
        // Execute skips.
        if (TagCount == 0)
        {
            StringBuilder.Clear();
            return;
        }

        StringBuilder.AppendLine();
        StringBuilder.AppendLine(") AS NewTempTags ([Name], [Group], [DateInsert], [DateUpdate], [Guid])");
        // The LEFT JOIN with [Tag].[Name] IS NULL keeps only those rows that have no existing tag
        // with the same name and group.
        StringBuilder.AppendLine("LEFT JOIN [Tag] ON NewTempTags.[Name] = [Tag].[Name] AND NewTempTags.[Group] = [Tag].[Group]");
        StringBuilder.AppendLine("WHERE [Tag].[Name] IS NULL");
    }

    public override void Execute(IElrivioUnitOfWork uow)
    {
        if (StringBuilder.Length > 0)
        {
            uow.ExecuteNonQuery(StringBuilder.ToString());
        }
    }
}
