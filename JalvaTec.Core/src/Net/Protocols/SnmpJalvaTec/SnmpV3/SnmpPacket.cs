using System;
using JalvaTec.Core.Net.Protocols.SnmpJalvaTec.Encoding.Asn;
using JalvaTec.Core.Net.Protocols.SnmpJalvaTec.Snmp.Asn;

namespace JalvaTec.Core.Net.Protocols.SnmpJalvaTec.SnmpV3
{
	/// <summary>
	/// A community message (SNMP version 1 and 2c): a sequence of version, community and PDU.
	/// </summary>
	public class SnmpPacket
	{
		private static readonly Type[] PduTypes = { typeof(GetPdu), typeof(GetNextPdu), typeof(ResponsePdu), typeof(SetPdu),
			typeof(TrapVersion1Pdu), typeof(GetBulkPdu), typeof(InformPdu), typeof(TrapVersion2Pdu), typeof(ReportPdu) };

		private SnmpVersion _version;
		private string _community = "";
		private PDUBase _pdu;

		public SnmpVersion Version
		{
			get { return _version; }
			set { _version = value; }
		}

		public string Community
		{
			get { return _community; }
			set { _community = value; }
		}

		public PDUBase Pdu
		{
			get { return _pdu; }
			set { _pdu = value; }
		}

		/// <summary>
		/// The message in BER form, as sent in a datagram.
		/// </summary>
		public byte[] Encode()
		{
			AsnSequence message = new AsnSequence();
			message.AsnObjects.Add(new AsnInteger((int) _version));
			message.AsnObjects.Add(new AsnOctetString(0x04, System.Text.Encoding.ASCII.GetBytes(_community)));
			message.AsnObjects.Add(_pdu.Encode());
			ByteBuffer buffer = new ByteBuffer();
			message.Encode(buffer);
			return buffer.Copy(0, buffer.Length);
		}

		/// <summary>
		/// Reads a received message: version, community and the PDU of the type its tag names.
		/// </summary>
		public void Decode(byte[] buffer, int length)
		{
			AsnObjectBase message = AsnObjectBase.Decode(new ByteBuffer(buffer, 0, length));
			AsnObjectBase asnpdu;
			try
			{
				AsnObjectCollection fields = ((AsnSequence) message).AsnObjects;
				_version = (SnmpVersion) ((AsnInteger) fields[0]).Value;
				_community = System.Text.Encoding.ASCII.GetString(((AsnOctetString) fields[1]).Value);
				asnpdu = (SnmpAsnPDUBase) fields[2];
			}
			catch (InvalidCastException)
			{
				throw new SnmpException("Unexpected SNMP format.");
			}
			catch (IndexOutOfRangeException)
			{
				throw new SnmpException("SNMP message incomplete.");
			}
			_pdu = (PDUBase) Activator.CreateInstance(PduTypes[asnpdu.Type - (byte) PduType.Get]);
			_pdu.Decode(asnpdu);
		}
	}
}
