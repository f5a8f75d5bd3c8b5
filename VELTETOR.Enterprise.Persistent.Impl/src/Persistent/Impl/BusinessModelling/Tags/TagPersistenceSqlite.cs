/*
 * Builds one SQLite statement that inserts a batch of tags and skips any whose name and group
 * already exist in [Tag]. SQLite gets a UNION ALL of single-row SELECTs instead of a VALUES list.
 * Begin, AddTag, End and Execute must run in that order, and an empty batch leaves nothing to
 * execute.
 */
using System.Text;

using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.Persistent.Impl.BusinessModelling.Tags;

internal sealed class TagPersistenceSqlite : TagPersistence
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
    }

    public override void AddTag(IElrivioUnitOfWork uow, string tag, string group)
    {
        if (TagCount > 0)
        {
            // UNION ALL joins the rows; the aliases on each SELECT name the columns of
            // NewTempTags, so End gives no column list.
            StringBuilder.AppendLine("UNION ALL");
        }

        var guid = Guid.NewGuid().ToString();
        // The dates and the Guid are inserted as plain quoted text, each escaped or generated per
        // row.
        StringBuilder.Append($"SELECT '{EscapeSqlString(tag)}' as [Name], '{EscapeSqlString(group)}' as [Group], '{DateString}' as [DateInsert], '{DateString}' as [DateUpdate], '{guid}' as [Guid]");
        TagCount++;
    }

    public override void End(IElrivioUnitOfWork uow)
    {
        // No rows means the opened statement is discarded and Execute does nothing.
        if (TagCount == 0)
        {
            StringBuilder.Clear();
            return;
        }

        StringBuilder.AppendLine();
        StringBuilder.AppendLine(") AS NewTempTags");
        // The LEFT JOIN with IS NULL keeps only those tags whose name and group are not yet in
        // [Tag].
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
