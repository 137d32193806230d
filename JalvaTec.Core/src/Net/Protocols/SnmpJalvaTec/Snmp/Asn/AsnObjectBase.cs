using System;
using JalvaTec.Core.Net.Protocols.SnmpJalvaTec.Encoding.Asn;
using JalvaTec.Core.Net.Protocols.SnmpJalvaTec.SnmpV3;

namespace JalvaTec.Core.Net.Protocols.SnmpJalvaTec.Snmp.Asn
{
	/// <summary>
	/// An ASN.1 object in BER form: type tag, length, contents.
	/// </summary>
	public abstract class AsnObjectBase
	{
		private byte _type;

		protected AsnObjectBase(byte type)
		{
			_type = type;
		}

		/// <summary>
		/// Gets the BER type tag.
		/// </summary>
		public byte Type
		{
			get { return _type; }
		}

		/// <summary>
		/// The contents octets.
		/// </summary>
		protected abstract byte[] EncodeValue();

		/// <summary>
		/// Writes tag, length (short or long form) and contents at the buffer position.
		/// </summary>
		public void Encode(ByteBuffer buffer)
		{
			byte[] value = EncodeValue();
			buffer.Write(_type);
			if (value.Length < 0x80)
			{
				buffer.Write((byte) value.Length);
			}
			else
			{
				byte[] length = BitConverter.GetBytes(value.Length);
				Array.Reverse(length);
				int skip = 0;
				while (length[skip] == 0)
				{
					skip++;
				}
				buffer.Write((byte) (0x80 | (4 - skip)));
				buffer.Write(length, skip, 4 - skip);
			}
			buffer.Write(value);
		}

		/// <summary>
		/// Reads one object from the buffer position. Data ending early gives "SNMP message
		/// incomplete" and an unknown tag "Unexpected SNMP format".
		/// </summary>
		public static AsnObjectBase Decode(ByteBuffer buffer)
		{
			if (buffer.Position >= buffer.Length)
			{
				throw new SnmpException("SNMP message incomplete.");
			}
			byte type = buffer.Read();
			int length = buffer.Read();
			if ((length & 0x80) != 0)
			{
				int count = length & 0x7F;
				length = 0;
				for (int i = 0; i < count; i++)
				{
					length = (length << 8) | buffer.Read();
				}
			}
			if (length < 0 || length > buffer.Length - buffer.Position)
			{
				throw new SnmpException("SNMP message incomplete.");
			}
			byte[] value = new byte[length];
			buffer.Read(value);

			AsnObjectBase asnobject;
			switch (type)
			{
				case 0x02: asnobject = new AsnInteger(0); break;
				case 0x04: case 0x44: case 0x45: asnobject = new AsnOctetString(type, value); break;
				case 0x05: case 0x80: case 0x81: case 0x82: asnobject = new AsnNull(type); break;
				case 0x06: asnobject = new AsnObjectIdentifier(""); break;
				case 0x40: asnobject = new SnmpAsnIPAddress(System.Net.IPAddress.Any); break;
				case 0x41: case 0x42: case 0x46: case 0x47: asnobject = new AsnUnsigned(type, 0); break;
				case 0x43: asnobject = new SnmpAsnTimerTicks(0); break;
				case 0x30: asnobject = new AsnSequence(); break;
				case (byte) PduType.Get: asnobject = new SnmpAsnGetPDU(); break;
				case (byte) PduType.GetNext: asnobject = new SnmpAsnGetNextPDU(); break;
				case (byte) PduType.Response: asnobject = new SnmpAsnResponsePDU(); break;
				case (byte) PduType.Set: asnobject = new SnmpAsnSetPDU(); break;
				case (byte) PduType.Trap: asnobject = new SnmpAsnTrapVersion1PDU(); break;
				case (byte) PduType.GetBulk: asnobject = new SnmpAsnGetBulkPDU(); break;
				case (byte) PduType.Inform: asnobject = new SnmpAsnInformPDU(); break;
				case (byte) PduType.V2Trap: asnobject = new SnmpAsnTrapVersion2PDU(); break;
				case (byte) PduType.Report: asnobject = new SnmpAsnReportPDU(); break;
				default: throw new SnmpException("Unexpected SNMP format.");
			}
			asnobject.DecodeValue(value);
			return asnobject;
		}

		/// <summary>
		/// Takes the value from the contents octets.
		/// </summary>
		protected abstract void DecodeValue(byte[] value);
	}

	/// <summary>
	/// The ordered objects of a sequence. Reading past the end throws IndexOutOfRangeException.
	/// </summary>
	public class AsnObjectCollection
	{
		private AsnObjectBase[] _items = new AsnObjectBase[0];

		public int Count
		{
			get { return _items.Length; }
		}

		public AsnObjectBase this[int index]
		{
			get { return _items[index]; }
		}

		public void Add(AsnObjectBase asnobject)
		{
			Array.Resize(ref _items, _items.Length + 1);
			_items[_items.Length - 1] = asnobject;
		}
	}
}
