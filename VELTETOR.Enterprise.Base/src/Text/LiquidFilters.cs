/*
 * Formats input through a composite "{0:format}" string; null input returns null, and a blank
 * format returns ToString().
 */
namespace VELTETOR.Enterprise.Text;

public static class LiquidFilters
{
    public static string Format(object input, string format)
    {
        if (input == null) return null;

        return string.IsNullOrWhiteSpace(format)
            ? input.ToString()
            : string.Format($"{{0:{format}}}", input);
    }
}
