// Stands in for DevExpress.Xpo.Helpers (provider interfaces of DevExpress XPO, IObjectLayer and the IXPOServiceClass
// marker), written from this project's callers.
using DevExpress.Xpo.Metadata;
using DevExpress.Xpo.Metadata.Helpers;

namespace DevExpress.Xpo.Helpers
{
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
        IObjectLayer ObjectLayer { get; }
    }

    /// <summary>Gives the class of the objects and the session they live in.</summary>
    public interface IXPClassInfoAndSessionProvider : IXPClassInfoProvider, ISessionProvider
    {
    }

    /// <summary>What a session reads and writes objects through: a parent session, or a layer over the data layer.</summary>
    public interface IObjectLayer
    {
    }

    /// <summary>Marks the classes XPO keeps for itself (object types, say).</summary>
    public interface IXPOServiceClass
    {
    }
}
