/*
 * Maps business model types to integer keys for storage and back. Reading looks the key up in the
 * cached repository. Writing accepts a key, a BusinessModelType or a CLR Type, and stores the key.
 */
using DevExpress.Xpo.Metadata;
using VELTETOR.Enterprise.BusinessModelling;

namespace VELTETOR.Enterprise.Xpo.ValueConverters;

public class BusinessModelTypeValueConverter : ValueConverter
{
    public const string CRITERIA_TAG = "VELTETOR_ModelType";

    public override Type StorageType => typeof(int);

    public override object ConvertFromStorageType(object value)
    {
        if (value == null)
            return null;
        // Only an int is accepted from storage, and any other non-null value throws.
        if (value is int value1)
            return XpoCache.BusinessModelTypeRepository.GetType(value1);
        throw new NotSupportedException($"Value '{value}' of type '{value.GetType().FullName}' is not supported!");
    }

    public override object ConvertToStorageType(object value)
    {
        return value switch
        {
            int or null => value,
            BusinessModelType businessModelType => businessModelType.Key,
            Type => BusinessModelTypeExtension.ToBusinessModelType((Type)value).Key,
            _ => throw new NotSupportedException($"Value '{value}' of type '{value.GetType().FullName}' is not supported!")
        };
    }    
}
