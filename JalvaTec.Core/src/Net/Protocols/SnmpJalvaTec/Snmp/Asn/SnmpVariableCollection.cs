/*
 * Converts a PDU's variable bindings between SnmpVariable objects and an ASN sequence of
 * name/value pairs, in both directions. The Tags table links the two: Encode looks up a variable's
 * tag by its type value, and Decode gets the type back from the tag's position in the table, so
 * the table order must match SnmpVariableType.
 */
using System;
using System.Collections.ObjectModel;
using System.Net;

namespace JalvaTec.Core.Net.Protocols.SnmpJalvaTec.Snmp.Asn
{
	/// <summary>
	/// The variable bindings of a PDU, in order.
	/// </summary>
	public class SnmpVariableCollection : Collection<SnmpVariable>
	{
		/// <summary>
		/// BER tag of each SnmpVariableType, indexed by its value.
		/// </summary>
		private static readonly byte[] Tags = { 0x05, 0x02, 0x04, 0x06, 0x40, 0x41, 0x42, 0x43, 0x44, 0x45, 0x46, 0x47, 0x80, 0x81, 0x82 };

		/// <summary>
		/// A sequence holding, for each variable, the sequence of its name and value.
		/// </summary>
		public AsnSequence Encode()
		{
			AsnSequence list = new AsnSequence();
			foreach (SnmpVariable variable in this)
			{
				// Tags is indexed by the enum value, so a type value past its 15 entries throws
				// IndexOutOfRangeException.
				byte tag = Tags[(int) variable.Type];
				AsnObjectBase value;
				// Each case unboxes Value to the type listed on SnmpVariable, so a mismatch throws
				// InvalidCastException; for example, Counter32 needs a boxed uint, and a boxed int
				// fails.
				switch (variable.Type)
				{
					case SnmpVariableType.Integer: value = new AsnInteger((int) variable.Value); break;
					case SnmpVariableType.OctetString:
					case SnmpVariableType.Opaque:
					case SnmpVariableType.NSAP: value = new AsnOctetString(tag, (byte[]) variable.Value); break;
					case SnmpVariableType.ObjectIdentifier: value = new AsnObjectIdentifier((string) variable.Value); break;
					case SnmpVariableType.IPAddress: value = new SnmpAsnIPAddress((IPAddress) variable.Value); break;
					case SnmpVariableType.Counter64: value = new AsnUnsigned(tag, (ulong) variable.Value); break;
					case SnmpVariableType.Counter32:
					case SnmpVariableType.Gauge32:
					case SnmpVariableType.TimerTicks:
					case SnmpVariableType.UnsignedInteger: value = new AsnUnsigned(tag, (uint) variable.Value); break;
					// Null and the three exception types land here, giving empty contents under
					// their own tag, such as 0x81 for noSuchInstance.
					default: value = new AsnNull(tag); break;
				}
				AsnSequence binding = new AsnSequence();
				binding.AsnObjects.Add(new AsnObjectIdentifier(variable.Name));
				binding.AsnObjects.Add(value);
				list.AsnObjects.Add(binding);
			}
			return list;
		}

		/// <summary>
		/// Replaces the variables with those of the sequence.
		/// </summary>
		public void Decode(AsnSequence sequence)
		{
			Clear();
			for (int i = 0; i < sequence.AsnObjects.Count; i++)
			{
				AsnSequence binding = (AsnSequence) sequence.AsnObjects[i];
				AsnObjectBase asnvalue = binding.AsnObjects[1];
				// The tag's position is the type: 0x43 sits at index 7, so it decodes as the type
				// with value 7.
				int type = Array.IndexOf(Tags, asnvalue.Type);
				if (type < 0)
				{
					throw new InvalidCastException();
				}
				object value = null;
				// 0x46 is tested before the general unsigned case so that Counter64 keeps all 64
				// bits, while the other unsigned tags, TimeTicks included, are cut to uint.
				// Null-tagged values stay null.
				if (asnvalue is AsnInteger) value = ((AsnInteger) asnvalue).Value;
				else if (asnvalue is AsnOctetString) value = ((AsnOctetString) asnvalue).Value;
				else if (asnvalue is AsnObjectIdentifier) value = ((AsnObjectIdentifier) asnvalue).Value;
				else if (asnvalue is SnmpAsnIPAddress) value = ((SnmpAsnIPAddress) asnvalue).Value;
				else if (asnvalue.Type == 0x46) value = ((AsnUnsigned) asnvalue).Value;
				else if (asnvalue is AsnUnsigned) value = (uint) ((AsnUnsigned) asnvalue).Value;
				Add(new SnmpVariable(((AsnObjectIdentifier) binding.AsnObjects[0]).Value, (SnmpVariableType) type, value));
			}
		}
	}
}
