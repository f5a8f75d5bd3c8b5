using System.Globalization;

namespace VELTETOR.Enterprise.BusinessModelling.Globalization
{
    /// <summary>
    /// Rozhraní pro vícejayzyčné popisy (<see cref="string"/>) čísleníků (<see cref="System.Enum"/>)
    /// </summary>
    public interface IMemberTranslation : ICaptionTranslation
    {
        /// <summary>
        /// Tooltip counterpart of GetCaption; when no language is given, null is passed.
        /// </summary>
        string GetTooltip(string language = null);
        string GetTooltip(CultureInfo culture);
    }
}
