/*
 * Guards byte arrays against a size limit in megabytes, either throwing a user-facing model
 * validation exception or returning false. The image variant only supplies a localized message
 * formatted with the limit and passes it to the general check.
 */
using VELTETOR.Utils.Exceptions;
using VELTETOR.Enterprise.Localization;

namespace VELTETOR.Enterprise;

public static class ByteUtils
{
    public static bool CheckImageByteArrayMaxSize(this byte[] bytes, int maxSizeInMB, bool throwModelValidationException = true)
    {
        string exceptionMessage = string.Format(LocalizationResource.VELTETOR_ELRIVIO_ByteUtils_CheckImageByteArrayMaxSize_Image_bugger_than, maxSizeInMB);
        return CheckByteArrayMaxSize(bytes, maxSizeInMB, throwModelValidationException, exceptionMessage);
    }

    public static bool CheckByteArrayMaxSize(this byte[] bytes, int maxSizeInMB, bool throwModelValidationException = true, string? exceptionMessage = null)
    {
        // Size is measured in binary megabytes, so with maxSizeInMB = 1 an array of 1,048,577
        // bytes fails (about 1.000001 MB). A null array or a negative limit always passes.
        if (bytes != null && maxSizeInMB >= 0 && bytes.Length / 1024f / 1024f > maxSizeInMB)
        {
            if (throwModelValidationException)
            {
                string loacalExceptionMessage = exceptionMessage;
                if (string.IsNullOrWhiteSpace(loacalExceptionMessage))
                {
                    loacalExceptionMessage = $"Byte array cannot be bigger than {maxSizeInMB}MB";
                }

                throw ModelValidationException.User(loacalExceptionMessage);
            }
            else
            {
                return false;
            }
        }

        return true;
    }
}
