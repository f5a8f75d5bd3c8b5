namespace VELTETOR.BOMES.Persistent;

/// <summary>
/// Algorithm of the OPC UA user identity token.
/// </summary>
public enum OpcUaUserIdentityAlgorithm : byte
{
    None = 0,
    None_URI = 1,
    Rsa15 = 2,
    Rsa_Oaep = 3,
    Rsa_Oaep_Sha2_256 = 4,
    RSASHA256_Sig = 5,
    RSASHA1_Sig = 6,
    RSASHA256_Sig_2 = 7,
}
