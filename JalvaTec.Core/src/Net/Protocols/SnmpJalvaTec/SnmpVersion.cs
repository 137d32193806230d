/*
 * Version3 is 2 here, whereas the SnmpV3 SnmpVersion enum gives version 3 the value 3.
 */
namespace JalvaTec.Core.Net.Protocols.SnmpJalvaTec
{
    public enum SnmpVersion
    {
        Version1 = 0,
        Version2C = 1,
        Version3 = 2
    }
}
