using System;
using System.Net;

namespace JalvaTec.Core.Net.Protocols.SnmpJalvaTec
{
	/// <summary>
	/// Snmp agent transport end point.
	/// </summary>
	public class Agent
	{
		/// <summary>
		/// Holds connection settings only; nothing in this class opens a socket.
		/// </summary>
		private IPEndPoint _agentAddress;
		private string _community;
		private int _timeOut;
		private int _retries;

		/// <summary>
		/// Gets or sets the address of the SNMP peer.
		/// </summary>
		/// <value>Peer IP address.</value>
		public IPEndPoint AgentAddress
		{
			get { return _agentAddress; }
			set { _agentAddress = value; }
		}

		/// <summary>
		/// Gets or sets the community name. This is used for the SNMP V1 and "SNMP V2c" communities.
		/// </summary>
		/// <value>Community name.</value>
		public string Community
		{
			get { return _community; }
			set { _community = value; }
		}

		/// <summary>
		/// Gets or sets the Snmp time out. The default is 1000 milliseconds (1 second).
		/// Time-out intervals should be long enough to allow a response to be successfully returned before the time interval expires. The guideline
		/// described in internal documentation for Windows NT SNMP suggests in International Data Link (IDL) application environments an approach
		/// of initially setting the time-out value to 3 seconds and then lengthening the time-out value by 2 additional seconds for every hop to the remote data link.
		/// </summary>
		/// <value>Time until the next retry.</value>
		public int TimeOut
		{
			// The unit is milliseconds, matching the 1000 default set by the constructors.
			get { return _timeOut; }
			set { _timeOut = value; }
		}

		/// <summary>
		/// Gets or sets the number of retries. The default is 2.
		/// </summary>
		/// <value>The number of Snmp retries.</value>
		public int Retries
		{
			get { return _retries; }
			set { _retries = value; }
		}

		/// <summary>
		/// Constructor.
		/// Constructs the class with the given the agent address and the community.
		/// </summary>
		/// <param name="agentAddress">A <see cref="System.String"/></param>
		/// <param name="community">A <see cref="System.String"/></param>
		public Agent(string agentAddress, string community)
		{
			// Defaults are 2 retries and a 1000 ms timeout. Constructors that take a string
			// address use UDP port 161, the standard SNMP agent port.
			this._community = community;
			this._retries = 2; 
			this._timeOut = 1000; 
			// IPAddress.Parse throws FormatException for text that is not a literal IPv4 or IPv6
			// address. Host names are not resolved.
			this._agentAddress = new IPEndPoint(IPAddress.Parse(agentAddress), 161);
		}

		/// <summary>
		/// Constructor.
		/// Constructs the class using the given end point and community.
		/// </summary>
		/// <param name="agentAddress">A <see cref="System.Net.IPEndPoint"/> to use for communication with the Snmp agent.</param>
		/// <param name="community">A <see cref="System.String"/></param>
		public Agent(IPEndPoint agentAddress, string community)
		{
			this._community = community;
			this._retries = 2; 
			this._timeOut = 1000; 
			this._agentAddress = agentAddress;
		}

		/// <summary>
		/// Constructor.
		/// Constructs the class using the given end point and community.
		/// </summary>
		/// <param name="agentAddress">A <see cref="System.Net.IPEndPoint"/> to use for communication with the Snmp agent.</param>
		/// <param name="community">A <see cref="System.String"/></param>
		/// <param name="timeOut">Timeout to wait before retrying.</param>
		/// <param name="retries">Number of retries of query</param>
		public Agent(IPEndPoint agentAddress, string community, int timeOut, int retries)
		{
			// Timeout and retries are stored as given, with no range check, so zero or negative
			// values pass through.
			this._community = community;
			this._retries = retries; 
			this._timeOut = timeOut; 
			this._agentAddress = agentAddress;
		}

		/// <summary>
		/// Constructor.
		/// Constructor with user setting the timeout and retries of snmp queries.
		/// </summary>
		/// <param name="agentAddress">Ip Address of the SNMP agent.</param>
		/// <param name="community">A <see cref="System.String"/></param>
		/// <param name="timeOut">Timeout to wait before retrying.</param>
		/// <param name="retries">Number of retries of query</param>
		public Agent(string agentAddress, string community, int timeOut, int retries)
		{
			this._community = community;
			this._retries = retries; 
			this._timeOut = timeOut; 
			this._agentAddress = new IPEndPoint(IPAddress.Parse(agentAddress), 161);
		}

		/// <summary>
		/// Constructor.
		/// Constructor with user setting the timeout and retries of snmp queries.
		/// </summary>
		/// <param name="agentAddress">Ip Address of the SNMP agent.</param>
		/// <param name="community">A <see cref="System.String"/></param>
		/// <param name="timeOut">Timeout to wait before retrying.</param>
		/// <param name="retries">Number of retries of query</param>
		/// <param name="port">Port</param>
		public Agent(string agentAddress, string community, int timeOut, int retries, int port)
		{
			this._community = community;
			this._retries = retries; 
			this._timeOut = timeOut; 
			// The port is not checked here. IPEndPoint throws ArgumentOutOfRangeException for
			// values outside 0 to 65535.
			this._agentAddress = new IPEndPoint(IPAddress.Parse(agentAddress), port);
		}
	}
}
