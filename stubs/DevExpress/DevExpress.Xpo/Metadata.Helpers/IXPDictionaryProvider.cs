// Stands in for DevExpress.Xpo.Metadata.Helpers.IXPDictionaryProvider (gives access to a metadata dictionary), written
// from this project's callers.
namespace DevExpress.Xpo.Metadata.Helpers
{
    public interface IXPDictionaryProvider
    {
        XPDictionary Dictionary { get; }
    }
}
