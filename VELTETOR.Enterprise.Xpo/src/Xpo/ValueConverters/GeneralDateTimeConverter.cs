using DevExpress.Xpo.Metadata;

namespace VELTETOR.Enterprise.Xpo.ValueConverters;

/// <summary>
/// Stores date and time values in UTC and gives them back in local time, so values written from
/// different time zones stay comparable in the database.
/// </summary>
public class GeneralDateTimeConverter : ValueConverter
{
    public override Type StorageType => typeof(DateTime);

    public override object ConvertFromStorageType(object value)
    {
        // The store keeps no kind, so a read value is marked as UTC before it is turned to local
        // time.
        if (value is DateTime dateTime)
        {
            return DateTime.SpecifyKind(dateTime, DateTimeKind.Utc).ToLocalTime();
        }

        return value;
    }

    public override object ConvertToStorageType(object value)
    {
        // Local and unspecified values are taken as local time; UTC values are stored as they are.
        if (value is DateTime dateTime)
        {
            return dateTime.ToUniversalTime();
        }

        return value;
    }
}
