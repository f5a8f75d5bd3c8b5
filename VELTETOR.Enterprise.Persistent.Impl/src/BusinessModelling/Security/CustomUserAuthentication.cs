/*
 * A non-persistent login parameter object holding a user name and job title, both shown in lookup
 * list views. Each assigned value passes through TrimToEmptyString and is stored via
 * SetPropertyValue.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.Persistent.Impl.UI;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.BusinessModelling.Security;

/// <summary>
/// Biznis objekat - korisnicki nalog - parametar za logovanje na system
/// </summary>
[DomainComponent]
[TypeId("37a5431d-2587-49d1-b8f4-3af6bd9794a9")]
[XafDefaultProperty(nameof(UserName))]
public class CustomUserAuthentication : BaseNonPersistentClass, IDisabledRefreshAction
{
    /// <summary>
    /// Both fields start as empty strings, so reading a property before any assignment gives empty
    /// text.
    /// </summary>
    private string userName = string.Empty;
    private string jobTitle = string.Empty;

    public CustomUserAuthentication(Session session) : base(session) { }

    [VisibleInLookupListView(true)]
    public string UserName
    {
        get => userName; 
        set => SetPropertyValue(nameof(UserName), ref userName, value.TrimToEmptyString());
    }

    [VisibleInLookupListView(true)]
    public string JobTitle
    {
        get => jobTitle;
        set => SetPropertyValue(nameof(JobTitle), ref jobTitle, value.TrimToEmptyString());
    }
}
