using DevExpress.Xpo.Metadata;
using VELTETOR.Enterprise.Xpo.Localization;
using VELTETOR.Utils.Security.Connection;

namespace VELTETOR.Enterprise.Xpo.ValueConverters;

/// <summary>
/// Keeps secret texts (keys, passwords) encrypted in the database; the object holds the plain
/// text. Members with this converter are masked in the audit and not published.
/// </summary>
public class SecurityValueConverter : ValueConverter
{
    private static readonly AesConnectionStringEncryption _encryption = new AesConnectionStringEncryption();

    public override Type StorageType => typeof(string);

    public override object ConvertFromStorageType(object value)
    {
        // Null and empty values are stored as they are.
        if (value is not string text || text.Length == 0)
        {
            return value;
        }

        try
        {
            return _encryption.Decrypt(text);
        }
        catch (Exception ex)
        {
            throw new InvalidOperationException(LocalizationResource.VELTETOR_ELRIVIO_DX_Xpo_ValueConverters_SecurityValueConverter_ConvertFromStorageType_UnableToDecrypt, ex);
        }
    }

    public override object ConvertToStorageType(object value)
    {
        if (value is not string text || text.Length == 0)
        {
            return value;
        }

        return _encryption.Encrypt(text);
    }
}
