/*
 * Exception implementing IBomesManagedException whose three factories all build their text through
 * GetMessage, which writes "<name> is unavailable!" and then one " - " line per setting. Create
 * uses the fixed name "Data source", CreateWithName takes the name from the caller, and the Create
 * overload with an exception keeps it as the inner exception.
 */
namespace VELTETOR.BOMES;

using System;
using System.Text;

public class UnavailableDataSourceException : Exception, IBomesManagedException
{
    public UnavailableDataSourceException(string message) : base(message)
    {
    }

    public UnavailableDataSourceException(string message, Exception innerException) : base(message, innerException)
    {
    }
    
    public static UnavailableDataSourceException Create(params string[] settings)
    {
        return new UnavailableDataSourceException(GetMessage("Data source", settings));
    }

    public static UnavailableDataSourceException CreateWithName(string dataSourceName, params string[] settings)
    {
        return new UnavailableDataSourceException(GetMessage(dataSourceName, settings));
    }

    public static UnavailableDataSourceException Create(Exception innerException, params string[] settings)
    {
        return new UnavailableDataSourceException(GetMessage("Data source", settings), innerException);
    }

    private static string GetMessage(string dataSourceName, params string[] settings)
    {
        StringBuilder builder = new StringBuilder(100);
        builder.AppendLine($"{dataSourceName} is unavailable!");
        // A null settings array, which a caller can pass explicitly, leaves just the header line;
        // an empty array gives the same result.
        if (settings is not null)
        {
            foreach (string setting in settings)
            {
                builder.AppendLine($" - {setting}");
            }
        }

        return builder.ToString();
    }
}
