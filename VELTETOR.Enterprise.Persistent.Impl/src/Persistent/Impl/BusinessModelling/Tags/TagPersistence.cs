/*
 * Defines the order for saving tags: Begin, AddTag for each tag, End, then Execute. Each instance
 * takes one creation timestamp in UTC and keeps it preformatted for use in SQL text.
 */
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;

#pragma warning disable 1591 // Missing XML comment for publicly visible type or member

namespace VELTETOR.Enterprise.Persistent.Impl.BusinessModelling.Tags;

public abstract class TagPersistence
{
    protected DateTime Date { get; }

    protected string DateString { get; }

    public TagPersistence()
    {
        Date = DateTimeProvider.UtcNow;
        DateString = GetSqlDate(Date);
    }

    public abstract void Begin(IElrivioUnitOfWork uow);

    public abstract void End(IElrivioUnitOfWork uow);

    protected string GetSqlDate(DateTime dateTime)
    {
        // Local and Unspecified values pass through ToUniversalTime, so the text is always UTC;
        // for example, 14:30 local at UTC+2 is written as 12:30:00.000.
        if (dateTime.Kind != DateTimeKind.Utc)
        {
            return $"{dateTime.ToUniversalTime():yyyy-MM-dd HH:mm:ss.fff}";
        }
        return $"{dateTime:yyyy-MM-dd HH:mm:ss.fff}";
    }

    protected static string EscapeSqlString(string value)
    {
        // Doubling single quotes keeps the value inside a quoted SQL literal; for example, O'Neil
        // becomes O''Neil, and null stays null.
        return value?.Replace("'", "''");
    }

    public abstract void AddTag(IElrivioUnitOfWork uow, string tag, string group);

    public abstract void Execute(IElrivioUnitOfWork uow);
}
