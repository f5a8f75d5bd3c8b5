/*
 * Lets string.Format render values through a TimeSpanConverter. GetFormat returns this object only
 * when asked for ICustomFormatter. Format ignores the format string and provider and converts arg
 * with ConvertToDisplayText.
 */
using VELTETOR.Utils.Converters;

namespace VELTETOR.Utils.Formatters
{
  public class TimeSpanFormatProvider : IFormatProvider , ICustomFormatter
  {
    public VELTETOR.Utils.Converters.TimeSpanConverter ValueConverter { get; }

    public TimeSpanFormatProvider(TimeSpanConverter converter)
    {
      ValueConverter = converter;
    }

    public object? GetFormat(Type? formatType)
    {
      if (formatType != typeof(ICustomFormatter)) return null;

      return this;
    }

    public string Format(string? format, object? arg, IFormatProvider? formatProvider)
    {
      // The ThrowException overflow mode is passed, and a null result becomes an empty string.
      var result = ValueConverter.ConvertToDisplayText(arg, false, false, TimeSpanOverflowMode.ThrowException); 

      return result ?? string.Empty;
    }
  }
}
