/*
 * A non-persisted settings object for desktop options: prompt on exit, diagnostic info, the
 * notification alerter, and automatic refresh with its interval in minutes.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.Persistent.Base;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.Persistent.Impl.UI;

namespace VELTETOR.Enterprise.BusinessModelling.DomainComponents;

[DomainComponent]
[TypeId("f77b8a27-fecb-436a-8633-13169623ae04")]
[RemoveXafView(RemoveViewType.ShowInDashboard)]
public class DesktopApplicationSettings : BaseNonPersistentClass, IDisabledRefreshAction
{
    public DesktopApplicationSettings(Session session)
        : base(session)
    {
    }

    public bool IsPromptOnExitEnabled { get; set; }

    public bool IsDiagnosticInfoEnabled { get; set; }

    public bool IsNotificationAlerterEnabled { get; set; }
    
    private bool automaticRefreshEnabled;
    
    /// <summary>
    /// Only this property raises a change notification, through SetPropertyValue, and
    /// ImmediatePostData posts edits at once so dependent UI can update; the other properties are
    /// plain auto-properties.
    /// </summary>
    [ImmediatePostData]
    public bool AutomaticRefreshEnabled
    {
        get { return automaticRefreshEnabled; }
        set { SetPropertyValue(nameof(AutomaticRefreshEnabled), ref automaticRefreshEnabled, value); }
    }

    /// <summary>
    /// ModelDefault sets the editor's MinValue to 0 in the application model; the property itself
    /// accepts any int.
    /// </summary>
    [ModelDefault("MinValue", "0")]
    public int AutomaticRefreshIntervalInMinutes { get; set; }
}
