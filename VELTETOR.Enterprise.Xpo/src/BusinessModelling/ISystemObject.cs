using DevExpress.Xpo;
using DevExpress.Xpo.Helpers;
using DevExpress.Xpo.Metadata.Helpers;

namespace VELTETOR.Enterprise.BusinessModelling
{
    /// <summary>
    /// Definuje systémový objekt. Systémový objekt je objekt, který je interně spravován a nemůže být modifikován (nelze jej editovat, smazat ani přidat).
    /// </summary>
    public interface ISystemObject : ISessionProvider, IObjectLayerProvider, IXPDictionaryProvider, IDataLayerProvider, IXPClassInfoProvider
    {
        /// <summary>
        /// Příznak systémového objektu
        /// </summary>
        bool IsSystemObject { get; set; }
    }
}
