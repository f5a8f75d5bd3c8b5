/*
 * Holds the general settings every action type receives. ObjectSpaceMustBeSaved and ShowWaitForm
 * default to true, and the other flags default to false.
 */
using DevExpress.Persistent.Base;

namespace VELTETOR.Enterprise.Xaf.Actions.Options;

public class ActionOptionsGeneral
{
    public bool RefreshObjectSpaceAfterExecution { get; set; }

    public bool ObjectSpaceMustBeSaved { get; set; } = true;

    public bool ShowWaitForm { get; set; } = true;

    /// <summary>
    /// The dictionary is created only when Value is first read, and later reads return the same
    /// instance.
    /// </summary>
    public Lazy<Dictionary<string, string>> Criteria { get; } = new();

    /// <summary>
    /// Gets or sets the security mode.
    /// </summary>
    public SecurityMode SecurityMode { get; set; }

    public bool UserMustHavePerson { get; set; }
    public XafActionImageSize ImageSize { get; set; }
}
