/*
 * A case-insensitive key: equality and hashing use the invariant lowercase form, while Key keeps
 * the original spelling.
 */
namespace VELTETOR.BOMES.Persistent.FactoryData;

public class OutputKey
{
    public string Key { get; }
    public string DictionaryKey { get; }

    public OutputKey(string key)
    {
        Key = key;
        DictionaryKey = key.ToLowerInvariant();
    }

    public override int GetHashCode() => DictionaryKey.GetHashCode();

    public override bool Equals(object obj)
    {
        if (obj is OutputKey other)
        {
            return DictionaryKey == other.DictionaryKey;
        }

        // Comparing with a plain string matches only an already-lowercase string. For example,
        // OutputKey("ABC") equals "abc" but not "ABC".
        return DictionaryKey.Equals(obj);
    }

    public override string ToString() => DictionaryKey;
}
