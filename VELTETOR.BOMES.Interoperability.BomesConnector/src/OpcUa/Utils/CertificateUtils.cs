using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using VELTETOR.Utils;
using LibUA;
using LibUA.Core;

namespace VELTETOR.BOMES.Interoperability.BomesConnector.OpcUa.Utils
{
    /// <summary>
    /// Makes self-signed RSA 2048 certificates valid from one day ago for 3650 days, with the
    /// application URN as subject alternative name.
    /// </summary>
    public static class CertificateUtils
    {
		/// <summary>
        /// Creates a self-signed client certificate with its private key:
        /// 1. The certificate is saved as PEM to the certificate file
        /// 2. The private key is saved to the private key file
        /// </summary>
        /// <exception cref="System.Security.Cryptography.CryptographicException"></exception>
		public static void CreateClientCertificateAndPrivateKey(string cnDistinguishedName, string ouDistinguishedName, string urnApplication, string certificateFilePath, string privateKeyFilePath, string password = "")
        {
            ElrivioArgumentException.ThrowIfNullOrWhiteSpace(certificateFilePath, nameof(certificateFilePath));
            ElrivioArgumentException.ThrowIfNullOrWhiteSpace(privateKeyFilePath, nameof(privateKeyFilePath));

            // With UseSemicolons the name is split on ';', so a CN or OU value that contains a
            // semicolon yields extra name parts.
            X500DistinguishedName x500Dn = new X500DistinguishedName("CN=" + cnDistinguishedName + ";OU=" + ouDistinguishedName, X500DistinguishedNameFlags.UseSemicolons);

            SubjectAlternativeNameBuilder subAltName = new SubjectAlternativeNameBuilder();
            // The URI becomes "urn:" plus urnApplication; Uri throws UriFormatException if the
            // result is not a valid URI.
            subAltName.AddUri(new Uri("urn:" + urnApplication));

            using (RSA rsaPrivateKey = RSA.Create(2048))
            {
                // The client certificate is signed with PKCS#1 padding, while the server
                // certificate below uses PSS.
                var request = new CertificateRequest(x500Dn, rsaPrivateKey, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);

                // The SAN must be added before CreateSelfSigned, which only signs the extensions
                // present at that moment.
                request.CertificateExtensions.Add(subAltName.Build());

                // Create self-signed certificate
                var certificate = new X509Certificate2(
                    request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(3650)).Export(X509ContentType.Pfx, password), 
                    password, 
                    X509KeyStorageFlags.DefaultKeySet
                    );

                // Export and save the certificate and private key to the given files
                RSAParameters rsaParams = rsaPrivateKey.ExportParameters(true);

                // Both files are overwritten if they exist, and the private key file is written as
                // plain PEM with no password.
                File.WriteAllText(certificateFilePath, UASecurity.ExportPEM(certificate));
                File.WriteAllText(privateKeyFilePath, UASecurity.ExportRSAPrivateKey(rsaParams));

                RSACng userpKey = new RSACng();
                userpKey.ImportParameters(rsaParams);
            }
        }

        /// <summary>
        /// Creates a self-signed server certificate with its private key:
        /// 1. The certificate is saved as PEM to the certificate file
        /// 2. The private key is saved to the private key file
        /// </summary>
        /// <exception cref="System.Security.Cryptography.CryptographicException"></exception>
		public static void CreateServerCertificateAndPrivateKey(string cnDistinguishedName, string ouDistinguishedName, string urnApplication,string certificateFilePath, string privateKeyFilePath, string password = "")
        {
            ElrivioArgumentException.ThrowIfNullOrWhiteSpace(certificateFilePath, nameof(certificateFilePath));
            ElrivioArgumentException.ThrowIfNullOrWhiteSpace(privateKeyFilePath, nameof(privateKeyFilePath));

            // Same name rules as for the client certificate: a semicolon inside a value splits it
            // into extra parts.
            X500DistinguishedName x500Dn = new X500DistinguishedName("CN=" + cnDistinguishedName + ";OU=" + ouDistinguishedName, X500DistinguishedNameFlags.UseSemicolons);

            SubjectAlternativeNameBuilder subAltName = new SubjectAlternativeNameBuilder();
            subAltName.AddUri(new Uri("urn:" + urnApplication));


            // The RSA key is disposed at the end of the block, so every export has to happen
            // inside it.
            using (RSA rsaPrivateKey = RSA.Create(2048))
            {
                // Create a certificate request
                // The padding parameter sets the padding algorithm for the RSA signatures of the certificate
                // A padding the peer does not support leads to a 0x802E4028 invalid signature error (BadSecurityChecksFailed)
                // Check https://docs.microsoft.com/de-de/dotnet/api/system.security.cryptography.rsasignaturepadding?view=net-6.0 for more info

                var request = new CertificateRequest(x500Dn, rsaPrivateKey, HashAlgorithmName.SHA256, RSASignaturePadding.Pss);

                request.CertificateExtensions.Add(subAltName.Build());

                // Create self-signed certificate
                X509Certificate2 certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(3650)); 
                X509Certificate2 usableCertificate =
                    new X509Certificate2(
                    certificate.Export(X509ContentType.Pfx, password), 
                    password, 
                    X509KeyStorageFlags.DefaultKeySet
                    );
                
                // Export and save the certificate and private key to the given files
                RSAParameters rsaParams = rsaPrivateKey.ExportParameters(true);

                // The PEM is taken from the certificate returned by CreateSelfSigned, not from the
                // PFX round-trip copy.
                File.WriteAllText(certificateFilePath, UASecurity.ExportPEM(certificate));
                File.WriteAllText(privateKeyFilePath, UASecurity.ExportRSAPrivateKey(rsaParams));

                RSACng userpKey = new RSACng();
                userpKey.ImportParameters(rsaParams);
            }
        }
    }
}
