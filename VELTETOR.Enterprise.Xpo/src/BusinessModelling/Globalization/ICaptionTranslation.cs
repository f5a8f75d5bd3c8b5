/*
 * Caption lookup by language name, which is optional and null by default, or by CultureInfo.
 */
using System.Globalization;

namespace VELTETOR.Enterprise.BusinessModelling.Globalization
{
    public interface ICaptionTranslation
    {
        string GetCaption(string language = null);
        string GetCaption(CultureInfo culture);
    }
}
