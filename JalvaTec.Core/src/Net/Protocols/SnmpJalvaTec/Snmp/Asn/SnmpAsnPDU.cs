using JalvaTec.Core.Net.Protocols.SnmpJalvaTec.SnmpV3;

namespace JalvaTec.Core.Net.Protocols.SnmpJalvaTec.Snmp.Asn
{
	/// <summary>
	/// A PDU in ASN form: a sequence whose tag is the PDU type, holding the PDU fields in order.
	/// </summary>
	public abstract class SnmpAsnPDUBase : AsnSequence
	{
		protected SnmpAsnPDUBase(PduType type) : base((byte) type)
		{
		}
	}

	/// <summary>
	/// GetRequest PDU.
	/// </summary>
	public class SnmpAsnGetPDU : SnmpAsnPDUBase
	{
		public SnmpAsnGetPDU() : base(PduType.Get)
		{
		}
	}

	/// <summary>
	/// GetNextRequest PDU.
	/// </summary>
	public class SnmpAsnGetNextPDU : SnmpAsnPDUBase
	{
		public SnmpAsnGetNextPDU() : base(PduType.GetNext)
		{
		}
	}

	/// <summary>
	/// Response PDU.
	/// </summary>
	public class SnmpAsnResponsePDU : SnmpAsnPDUBase
	{
		public SnmpAsnResponsePDU() : base(PduType.Response)
		{
		}
	}

	/// <summary>
	/// SetRequest PDU.
	/// </summary>
	public class SnmpAsnSetPDU : SnmpAsnPDUBase
	{
		public SnmpAsnSetPDU() : base(PduType.Set)
		{
		}
	}

	/// <summary>
	/// version 1 Trap PDU.
	/// </summary>
	public class SnmpAsnTrapVersion1PDU : SnmpAsnPDUBase
	{
		public SnmpAsnTrapVersion1PDU() : base(PduType.Trap)
		{
		}
	}

	/// <summary>
	/// GetBulkRequest PDU.
	/// </summary>
	public class SnmpAsnGetBulkPDU : SnmpAsnPDUBase
	{
		public SnmpAsnGetBulkPDU() : base(PduType.GetBulk)
		{
		}
	}

	/// <summary>
	/// InformRequest PDU.
	/// </summary>
	public class SnmpAsnInformPDU : SnmpAsnPDUBase
	{
		public SnmpAsnInformPDU() : base(PduType.Inform)
		{
		}
	}

	/// <summary>
	/// version 2 Trap PDU.
	/// </summary>
	public class SnmpAsnTrapVersion2PDU : SnmpAsnPDUBase
	{
		public SnmpAsnTrapVersion2PDU() : base(PduType.V2Trap)
		{
		}
	}

	/// <summary>
	/// Report PDU.
	/// </summary>
	public class SnmpAsnReportPDU : SnmpAsnPDUBase
	{
		public SnmpAsnReportPDU() : base(PduType.Report)
		{
		}
	}
}
