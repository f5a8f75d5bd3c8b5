/*
 * Builds one PostgreSQL statement that inserts a batch of tags and skips any whose name and group
 * already exist in "Tag". Begin, AddTag, End and Execute must run in that order: open an INSERT
 * ... SELECT over VALUES, append one row per tag, close with an anti-join, then run. Identifiers
 * are double-quoted, and the statement ends with a semicolon.
 */
using System.Text;

using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.Persistent.Impl.BusinessModelling.Tags;

internal sealed class TagPersistencePostgres : TagPersistence
{
    private StringBuilder StringBuilder { get; } = new StringBuilder();

    private int TagCount { get; set; }

    public override void Begin(IElrivioUnitOfWork uow)
    {
        StringBuilder.Clear();
        TagCount = 0;

        StringBuilder.AppendLine("INSERT INTO \"Tag\" (\"Name\", \"Group\", \"DateInsert\", \"DateUpdate\", \"Guid\")");
        StringBuilder.AppendLine("SELECT NewTempTags.\"Name\", NewTempTags.\"Group\", NewTempTags.\"DateInsert\", NewTempTags.\"DateUpdate\", NewTempTags.\"Guid\"");
        StringBuilder.AppendLine("FROM ");
        StringBuilder.AppendLine("(");
        StringBuilder.AppendLine("    VALUES");
    }

    public override void AddTag(IElrivioUnitOfWork uow, string tag, string group)
    {
        // A comma goes before every row except the first, so the VALUES list is well formed for
        // any count.
        if (TagCount > 0)
        {
            StringBuilder.AppendLine(",");
        }

        var guid = Guid.NewGuid().ToString();
        // The quoted date and Guid literals are cast explicitly to timestamp and UUID so that the
        // VALUES columns carry those types into the insert.
        StringBuilder.Append($"    ('{EscapeSqlString(tag)}', '{EscapeSqlString(group)}', '{DateString}'::timestamp, '{DateString}'::timestamp, '{guid}'::UUID)");
        TagCount++;
    }

    public override void End(IElrivioUnitOfWork uow)
    {
        // With no rows the builder is emptied, so Execute sends nothing instead of an unfinished
        // INSERT.
        if (TagCount == 0)
        {
            StringBuilder.Clear();
            return;
        }

        StringBuilder.AppendLine();
        StringBuilder.AppendLine(") AS NewTempTags (\"Name\", \"Group\", \"DateInsert\", \"DateUpdate\", \"Guid\")");
        // Only rows with no matching name and group in "Tag" survive the IS NULL filter and are
        // inserted.
        StringBuilder.AppendLine("LEFT JOIN \"Tag\" ON NewTempTags.\"Name\" = \"Tag\".\"Name\" AND NewTempTags.\"Group\" = \"Tag\".\"Group\"");
        StringBuilder.AppendLine("WHERE \"Tag\".\"Name\" IS NULL;");
    }

    public override void Execute(IElrivioUnitOfWork uow)
    {
        if (StringBuilder.Length > 0)
        {
            uow.ExecuteNonQuery(StringBuilder.ToString());
        }
    }
}
