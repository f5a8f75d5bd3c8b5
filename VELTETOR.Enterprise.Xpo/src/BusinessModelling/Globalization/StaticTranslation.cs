/*
 * Fixed caption that ignores language and culture, used for types and members with no resource
 * key. Display format and tooltip are always null.
 */
using System.ComponentModel;
using System.Globalization;

namespace VELTETOR.Enterprise.BusinessModelling.Globalization;

[EditorBrowsable(EditorBrowsableState.Never)]
public class StaticTranslation : ITypeTranslation, IMemberTranslation
{
    public StaticTranslation(string caption)
    {
        _caption = caption;
    }

    public string? GetCaption(string? language = null) => _caption;

    public string? GetCaption(CultureInfo? culture) => _caption;

    public string? GetDisplayFormat(string? language = null) => null;

    public string? GetTooltip(string? language = null) => null;

    public string? GetTooltip(CultureInfo? culture) => null;

    private readonly string _caption;
}
