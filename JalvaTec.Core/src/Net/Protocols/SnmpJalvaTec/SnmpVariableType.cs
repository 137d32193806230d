/*
 * Variable kinds numbered 0 to 14 in their own sequence, which differs from the tag bytes in
 * SMIDataTypeCode. For example, Integer is 1 here but 2 there, so casting a value from one enum to
 * the other gives the wrong kind.
 */
namespace JalvaTec.Core.Net.Protocols.SnmpJalvaTec
{
    public enum SnmpVariableType
    {
        Null = 0,
        Integer = 1,
        OctetString = 2,
        ObjectIdentifier = 3,
        IPAddress = 4,
        Counter32 = 5,
        Gauge32 = 6,
        TimerTicks = 7,
        Opaque = 8,
        NSAP = 9,
        Counter64 = 10,
        UnsignedInteger = 11,
        NoSuchObjectException = 12,
        NoSuchInstanceException = 13,
        EndOfMibViewException = 14
    }
}
