using System;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.Formatters
{
    /// <summary>
    /// Formats DateTime values for display, treating values without a Local kind as UTC.
    /// </summary>
    public class ServerModeDateTimeFormatProvider : IFormatProvider, ICustomFormatter
    {
        public object GetFormat(Type formatType)
        {
            if (formatType != typeof(ICustomFormatter))
                return null;
            else
                return this;
        }

        public string Format(string format, object arg, IFormatProvider formatProvider)
        {
            DateTime dt;
            if (arg is DateTime)
                dt = (DateTime)arg;
            else
                dt = DateTime.Parse(arg.ToString(), formatProvider);

            // Values without local Kind are treated as UTC
            if (dt.Kind != DateTimeKind.Local)
                dt = DateTime.SpecifyKind(dt, DateTimeKind.Utc).ToLocalTime();

            return dt.ToString(format, formatProvider);
        }
    }
}
