/*
 * Type tag bytes for encoded values. AppString and IPAddress both have the value 64, and Gauge32
 * and Unsigned32 both have 66, so turning either number back into a name yields only one of each
 * pair.
 */
using System.Net;

namespace JalvaTec.Core.Net.Protocols.SnmpJalvaTec.SnmpV3
{
    public enum SMIDataTypeCode : byte
    {
		Integer = 2,
		OctetString = 4,
		ObjectId = 6,
		Null = 5,

		AppString = 64,
		IPAddress = 64,
		Counter32 = 65,
		Gauge32 = 66,
		Unsigned32 = 66,
		TimeTicks = 67,
		Opaque = 68,
		Counter64 = 70,

		NoSuchObject = 192,
		NoSuchInstance = 193,
		EndOfMibView = 194,

		Sequence = 0x30,
		PartyClock = 71
    }
}
