/*
 * SNMP PDU tag bytes as used in BER encoding, from 0xA0 (Get) to 0xA8 (Report).
 */
namespace JalvaTec.Core.Net.Protocols.SnmpJalvaTec.SnmpV3
{
	public enum PduType : byte
	{
		Get = 0xA0,
        GetNext = 0xA1,
        Response = 0xA2,
        Set = 0xA3,
        Trap = 0xA4,
        GetBulk = 0xA5,
        Inform = 0xA6,
        V2Trap = 0xA7,
        Report = 0xA8
	}
}
