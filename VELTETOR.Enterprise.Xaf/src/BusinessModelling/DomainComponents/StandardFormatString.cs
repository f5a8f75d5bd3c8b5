using DevExpress.ExpressApp.DC;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.UI.Formatting;

namespace VELTETOR.Enterprise.BusinessModelling.DomainComponents;

/// <summary>
/// Represents a standard format string.
/// </summary>
[DomainComponent]
[TypeId("1f9faa3e-7df8-4af5-b596-aabbda080135")]
[RemoveXafView(RemoveViewType.DetailView | RemoveViewType.ListView)]
public class StandardFormatString
{
    /// <summary>
    /// Gets the name of format string.
    /// </summary>
    public string Name => Format.Caption;

    /// <summary>
    /// Gets the display format string.
    /// </summary>
    public string DisplayFormat => Format.DisplayFormat;

    /// <summary>
    /// Gets the format description string.
    /// </summary>
    public string Description => Format.Example;

    /// <summary>
    /// Every public property reads from this value, so it cannot be null when those properties are
    /// read.
    /// </summary>
    private StringFormat Format { get; }

    /// <summary>
    /// Initializes a new instance of the <see cref="StandardFormatString"/>.
    /// </summary>
    /// <param name="format">The standard format.</param>
    public StandardFormatString(StringFormat format)
    {
        Format = format;
    }
}
