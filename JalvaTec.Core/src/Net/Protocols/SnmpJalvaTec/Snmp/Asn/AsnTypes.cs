using System;
using System.Net;
using JalvaTec.Core.Net.Protocols.SnmpJalvaTec.Encoding.Asn;

namespace JalvaTec.Core.Net.Protocols.SnmpJalvaTec.Snmp.Asn
{
	/// <summary>
	/// INTEGER (0x02): a signed 32-bit number in the fewest two's complement octets.
	/// </summary>
	public class AsnInteger : AsnObjectBase
	{
		private int _value;

		public AsnInteger(int value) : base(0x02)
		{
			_value = value;
		}

		public int Value
		{
			get { return _value; }
		}

		protected override byte[] EncodeValue()
		{
			return AsnUnsigned.EncodeNumber((ulong) (long) _value, _value < 0);
		}

		protected override void DecodeValue(byte[] value)
		{
			_value = (int) AsnUnsigned.DecodeNumber(value, true);
		}
	}

	/// <summary>
	/// The unsigned application types: Counter32 (0x41), Gauge32 (0x42), TimeTicks (0x43),
	/// Counter64 (0x46) and UInteger32 (0x47), encoded as non-negative integers.
	/// </summary>
	public class AsnUnsigned : AsnObjectBase
	{
		private ulong _value;

		public AsnUnsigned(byte type, ulong value) : base(type)
		{
			_value = value;
		}

		public ulong Value
		{
			get { return _value; }
		}

		protected override byte[] EncodeValue()
		{
			return EncodeNumber(_value, false);
		}

		protected override void DecodeValue(byte[] value)
		{
			_value = DecodeNumber(value, false);
		}

		/// <summary>
		/// Big-endian octets of the number, without the leading octets that only repeat the sign.
		/// </summary>
		internal static byte[] EncodeNumber(ulong bits, bool negative)
		{
			byte sign = negative ? (byte) 0xFF : (byte) 0;
			byte[] bytes = new byte[9];
			bytes[0] = sign;
			for (int i = 0; i < 8; i++)
			{
				bytes[8 - i] = (byte) (bits >> (8 * i));
			}
			int skip = 0;
			while (skip < 8 && bytes[skip] == sign && ((bytes[skip + 1] & 0x80) != 0) == negative)
			{
				skip++;
			}
			byte[] result = new byte[9 - skip];
			Array.Copy(bytes, skip, result, 0, result.Length);
			return result;
		}

		internal static ulong DecodeNumber(byte[] value, bool signed)
		{
			ulong number = (signed && value.Length > 0 && (value[0] & 0x80) != 0) ? ulong.MaxValue : 0;
			foreach (byte b in value)
			{
				number = (number << 8) | b;
			}
			return number;
		}
	}

	/// <summary>
	/// TimeTicks (0x43): hundredths of a second.
	/// </summary>
	public class SnmpAsnTimerTicks : AsnUnsigned
	{
		public SnmpAsnTimerTicks(uint value) : base(0x43, value)
		{
		}

		public new uint Value
		{
			get { return (uint) base.Value; }
		}
	}

	/// <summary>
	/// OCTET STRING (0x04) and the types carried the same way: Opaque (0x44) and NsapAddress (0x45).
	/// </summary>
	public class AsnOctetString : AsnObjectBase
	{
		private byte[] _value;

		public AsnOctetString(byte type, byte[] value) : base(type)
		{
			_value = value;
		}

		public byte[] Value
		{
			get { return _value; }
		}

		protected override byte[] EncodeValue()
		{
			return _value;
		}

		protected override void DecodeValue(byte[] value)
		{
			_value = value;
		}
	}

	/// <summary>
	/// NULL (0x05) and the empty exception values noSuchObject (0x80), noSuchInstance (0x81) and
	/// endOfMibView (0x82).
	/// </summary>
	public class AsnNull : AsnObjectBase
	{
		public AsnNull(byte type) : base(type)
		{
		}

		protected override byte[] EncodeValue()
		{
			return new byte[0];
		}

		protected override void DecodeValue(byte[] value)
		{
		}
	}

	/// <summary>
	/// OBJECT IDENTIFIER (0x06) in dotted form, such as "1.3.6.1.2.1.1.1.0".
	/// </summary>
	public class AsnObjectIdentifier : AsnObjectBase
	{
		private string _value;

		public AsnObjectIdentifier(string value) : base(0x06)
		{
			_value = value;
		}

		public string Value
		{
			get { return _value; }
		}

		/// <summary>
		/// The first two arcs share one sub-identifier (40 * first + second); each sub-identifier
		/// is written in base 128, high bit set on all octets but the last.
		/// </summary>
		protected override byte[] EncodeValue()
		{
			string[] arcs = _value.Trim('.').Split('.');
			ByteBuffer buffer = new ByteBuffer();
			for (int i = 1; i < arcs.Length; i++)
			{
				ulong subid = ulong.Parse(arcs[i]);
				if (i == 1)
				{
					subid += 40 * ulong.Parse(arcs[0]);
				}
				int shift = 63;
				while (shift > 0 && (subid >> shift) == 0)
				{
					shift -= 7;
				}
				for (; shift > 0; shift -= 7)
				{
					buffer.Write((byte) (0x80 | ((subid >> shift) & 0x7F)));
				}
				buffer.Write((byte) (subid & 0x7F));
			}
			return buffer.Copy(0, buffer.Length);
		}

		protected override void DecodeValue(byte[] value)
		{
			System.Text.StringBuilder text = new System.Text.StringBuilder();
			ulong subid = 0;
			foreach (byte b in value)
			{
				subid = (subid << 7) | (uint) (b & 0x7F);
				if ((b & 0x80) == 0)
				{
					if (text.Length == 0)
					{
						ulong first = Math.Min(subid / 40, 2);
						text.Append(first).Append('.').Append(subid - 40 * first);
					}
					else
					{
						text.Append('.').Append(subid);
					}
					subid = 0;
				}
			}
			_value = text.ToString();
		}
	}

	/// <summary>
	/// IpAddress (0x40): the four octets of an IPv4 address.
	/// </summary>
	public class SnmpAsnIPAddress : AsnObjectBase
	{
		private IPAddress _value;

		public SnmpAsnIPAddress(IPAddress value) : base(0x40)
		{
			_value = value;
		}

		public IPAddress Value
		{
			get { return _value; }
		}

		protected override byte[] EncodeValue()
		{
			return _value.GetAddressBytes();
		}

		protected override void DecodeValue(byte[] value)
		{
			_value = new IPAddress(value);
		}
	}

	/// <summary>
	/// SEQUENCE (0x30): the ordered objects, encoded one after the other.
	/// </summary>
	public class AsnSequence : AsnObjectBase
	{
		private AsnObjectCollection _asnobjects = new AsnObjectCollection();

		public AsnSequence() : base(0x30)
		{
		}

		protected AsnSequence(byte type) : base(type)
		{
		}

		public AsnObjectCollection AsnObjects
		{
			get { return _asnobjects; }
		}

		protected override byte[] EncodeValue()
		{
			ByteBuffer buffer = new ByteBuffer();
			for (int i = 0; i < _asnobjects.Count; i++)
			{
				_asnobjects[i].Encode(buffer);
			}
			byte[] value = new byte[buffer.Length];
			buffer.Reset();
			buffer.Read(value);
			return value;
		}

		protected override void DecodeValue(byte[] value)
		{
			ByteBuffer buffer = new ByteBuffer(value, false);
			while (buffer.Position < buffer.Length)
			{
				_asnobjects.Add(Decode(buffer));
			}
		}
	}
}
