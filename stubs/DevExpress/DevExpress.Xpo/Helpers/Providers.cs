// Stands in for DevExpress.Xpo.Helpers (provider interfaces of DevExpress XPO), written from this project's callers.
using DevExpress.Xpo.Metadata;

namespace DevExpress.Xpo.Helpers
{
    /// <summary>Gives access to a metadata dictionary.</summary>
    public interface IXPDictionaryProvider
    {
        XPDictionary Dictionary { get; }
    }

    /// <summary>Gives access to the metadata of an object's class.</summary>
    public interface IXPClassInfoProvider : IXPDictionaryProvider
    {
        XPClassInfo ClassInfo { get; }
    }

    /// <summary>Gives access to the session an object or component works in.</summary>
    public interface ISessionProvider
    {
        Session Session { get; }
    }

    /// <summary>Gives access to the data layer an object or session works over.</summary>
    public interface IDataLayerProvider : IXPDictionaryProvider
    {
        IDataLayer DataLayer { get; }
    }

    /// <summary>Gives access to the object layer a session reads through (the parent session of a nested unit of work, else the data layer).</summary>
    public interface IObjectLayerProvider : IXPDictionaryProvider
    {
        object ObjectLayer { get; }
    }
}
