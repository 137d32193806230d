namespace JalvaTec.Core.Net.Protocols.SnmpJalvaTec
{
	/// <summary>
	/// One variable binding: the object identifier (Name), its type and its value. Value holds an
	/// int (Integer), byte[] (OctetString, Opaque, NSAP), string (ObjectIdentifier), IPAddress,
	/// uint (Counter32, Gauge32, TimerTicks, UnsignedInteger), ulong (Counter64) or null (Null and
	/// the exception types).
	/// </summary>
	public class SnmpVariable
	{
		private string _name;
		private SnmpVariableType _type;
		private object _value;

		/// <summary>
		/// A request variable: type Null, no value.
		/// </summary>
		public SnmpVariable(string name) : this(name, SnmpVariableType.Null, null)
		{
		}

		public SnmpVariable(string name, SnmpVariableType type, object value)
		{
			_name = name;
			_type = type;
			_value = value;
		}

		public string Name
		{
			get { return _name; }
		}

		public SnmpVariableType Type
		{
			get { return _type; }
		}

		public object Value
		{
			get { return _value; }
		}
	}
}
