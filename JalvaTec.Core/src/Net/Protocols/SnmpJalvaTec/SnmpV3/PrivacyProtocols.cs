/*
 * Encryption choices for version 3 privacy; None is 0.
 */
namespace JalvaTec.Core.Net.Protocols.SnmpJalvaTec.SnmpV3
{
    public enum PrivacyProtocols
    {
        None = 0,
        DES = 1,
        AES128 = 2,
        AES192 = 3,
        AES256 = 4,
        TripleDES = 5
    }
}
