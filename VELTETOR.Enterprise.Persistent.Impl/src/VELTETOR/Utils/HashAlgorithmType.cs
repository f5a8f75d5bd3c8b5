namespace VELTETOR.Utils;

/// <summary>
/// Hash algorithms <see cref="FileUtils.GetBase64EncodedHash"/> offers.
/// </summary>
public enum HashAlgorithmType
{
    SHA256
}
