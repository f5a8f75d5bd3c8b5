/*
 * Connects a string property on an owner object to a bindable list, with the ids stored in one
 * pipe-delimited string such as "|a|b|". The generic base reads the owner's member through
 * ElrivioMemberInfo to get the ids. UpdateSourceProperty writes the ids that the subclass reports
 * back as that string. The static helper does the parsing and formatting for both directions.
 */
using System.ComponentModel;

using VELTETOR.Enterprise.BusinessModelling.DomainComponents;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Persistent.Impl.BusinessModelling.UI;

public abstract class ObjectInStringCollection<T> : BindingList<T>
{
    protected abstract IEnumerable<string> GetCurrentObjectIds();

    public ElrivioMemberInfo SourceMember { get; }
    public object Owner { get; }

    public ObjectInStringCollection(object owner, ElrivioMemberInfo sourceMember)
    {
        ElrivioArgumentException.ThrowIfNull(owner, nameof(owner));
        ElrivioArgumentException.ThrowIfNull(sourceMember, nameof(sourceMember));
        Owner = owner;
        SourceMember = sourceMember;
    }

    public string[] GetObjectIdsFromOwner()
    {
        // A member value that is not a string becomes null here and parses to an empty array.
        var list = SourceMember.GetValue(Owner) as string;
        return ObjectInStringCollection.ParseObjetIdsFromStorageValue(list);
    }

    public void UpdateSourceProperty()
    {
        string newValue = ObjectInStringCollection.ToStorageValue(GetCurrentObjectIds());
        SourceMember.SetValue(Owner, newValue);
    }
}

public static class ObjectInStringCollection
{
    public static string[] ParseObjetIdsFromStorageValue(string value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return Array.Empty<string>();
        }

        // RemoveEmptyEntries drops the empty pieces left by leading, trailing or doubled
        // separators; for example, "|a||b|" gives a and b.
        return value.Split('|', StringSplitOptions.RemoveEmptyEntries) ?? Array.Empty<string>();
    }

    public static string ToStorageValue(IEnumerable<string> actionIds)
    {
        if (actionIds is null)
        {
            return string.Empty;
        }

        // Duplicate ids are written once, and ids a, b become "|a|b|"; a sequence that is empty or
        // holds only empty strings yields an empty string, not "||".
        string concatenated = String.Join(separator: '|', actionIds.Distinct());
        if (string.IsNullOrWhiteSpace(concatenated))
        {
            return string.Empty;
        }

        return $"|{concatenated}|";
    }
}
