using System.Net;
using JalvaTec.Core.Net.Protocols.SnmpJalvaTec.Snmp.Asn;

namespace JalvaTec.Core.Net.Protocols.SnmpJalvaTec
{
	/// <summary>
	/// Version 1 Trap PDU.
	/// </summary>
	public class TrapVersion1Pdu : PDUBase
	{
		private string _enterprise;
		private IPAddress _agentaddress;
		private GenericTrapType _generictrap;
		private int _specifictrap;
		private uint _timestamp;

		/// <summary>
		/// Gets or sets the object identifier of the object that sent the trap.
		/// </summary>
		public string Enterprise
		{
			get { return _enterprise; }
			set { _enterprise = value; }
		}

		/// <summary>
		/// Gets or sets the address of the agent that sent the trap.
		/// </summary>
		public IPAddress AgentAddress
		{
			get { return _agentaddress; }
			set { _agentaddress = value; }
		}

		/// <summary>
		/// Gets or sets the generic trap code.
		/// </summary>
		public GenericTrapType GenericTrap
		{
			get { return _generictrap; }
			set { _generictrap = value; }
		}

		/// <summary>
		/// Gets or sets the specific trap code, used with GenericTrapType.EnterpriseSpecific.
		/// </summary>
		public int SpecificTrap
		{
			get { return _specifictrap; }
			set { _specifictrap = value; }
		}

		/// <summary>
		/// Gets or sets the agent's sysUpTime when the trap was sent, in hundredths of a second.
		/// </summary>
		public uint TimeStamp
		{
			get { return _timestamp; }
			set { _timestamp = value; }
		}
	}

	/// <summary>
	/// Version 2 Trap PDU.
	/// </summary>
	public class TrapVersion2Pdu : CommonPDUBase
	{
	}
}
