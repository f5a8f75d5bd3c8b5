// Stand-in for LibUA's UASecurity helpers (not served). Written from this project's callers only
// (004 CertificateUtils writes a certificate and an RSA private key as PEM; OpcClient reads the key
// back): the PEM work is handed on to .NET's own cryptography.
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace LibUA;

public static class UASecurity
{
    /// <summary>The parameters of an RSA private key given as PEM.</summary>
    public static RSAParameters ImportRSAPrivateKey(string pem)
    {
        using var rsa = RSA.Create();
        rsa.ImportFromPem(pem);
        return rsa.ExportParameters(includePrivateParameters: true);
    }

    /// <summary>The certificate as PEM ("BEGIN CERTIFICATE").</summary>
    public static string ExportPEM(X509Certificate2 certificate) => certificate.ExportCertificatePem();

    /// <summary>The RSA private key as PEM ("BEGIN RSA PRIVATE KEY").</summary>
    public static string ExportRSAPrivateKey(RSAParameters parameters)
    {
        using var rsa = RSA.Create();
        rsa.ImportParameters(parameters);
        return rsa.ExportRSAPrivateKeyPem();
    }
}
