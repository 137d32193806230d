/*
 * Authentication hash choices for version 3 messages; None is 0.
 */
namespace JalvaTec.Core.Net.Protocols.SnmpJalvaTec.SnmpV3
{
    public enum AuthenticationDigests
    {
        None = 0,
        MD5 = 1,
        SHA1 = 2
    }
}
