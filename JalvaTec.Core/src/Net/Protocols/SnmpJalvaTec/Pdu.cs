using System;
using JalvaTec.Core.Net.Protocols.SnmpJalvaTec.Encoding.Asn;
using JalvaTec.Core.Net.Protocols.SnmpJalvaTec.Snmp.Asn;

namespace JalvaTec.Core.Net.Protocols.SnmpJalvaTec
{

	/// <summary>
	/// Snmp exception
	/// </summary>
	public class SnmpException : ApplicationException
	{
		///<summary>
		/// Constructor.
		/// Constructs an SnmpException object with the given message.
		///</summary>
		///<param name="message">A <see cref="System.String"/> indicating the error message.</param>
		public SnmpException(string message): base(message)
		{
		}
	}

	/// <summary>
	/// Defines the base pdu.
	/// </summary>
	public abstract class PDUBase
	{
		/// <summary>
		/// Every PDU owns its variable collection from construction. Variables has no setter, so
		/// callers add to the collection rather than replace it.
		/// </summary>
		private SnmpVariableCollection _variablebinding = new SnmpVariableCollection();

		/// <summary>
		/// Constructor.
		/// Creates an instance of PDUBase class.
		/// </summary>
		protected PDUBase()
		{

		}

		/// <summary>
		/// Reads fields by position from the decoded sequence. Common PDUs carry request id, error
		/// status, error index and variables. Bulk PDUs carry request id, non-repeaters,
		/// max-repetitions and variables. A version 1 trap carries six fields. A field of the wrong
		/// ASN type becomes "Unexpected SNMP format", and a short sequence becomes "SNMP message
		/// incomplete".
		/// </summary>
		internal void  Decode(AsnObjectBase asnobject)
		{
			SnmpAsnPDUBase asnPdubase = (SnmpAsnPDUBase) asnobject;
			System.Type pType = this.GetType();
			try
			{
				// The match is on the exact type, so a subclass of these PDU types falls through
				// and decodes nothing.
				if (pType == typeof(GetNextPdu) || pType == typeof(GetPdu) || pType == typeof(InformPdu) ||
					pType == typeof(ReportPdu) || pType == typeof(ResponsePdu) || pType == typeof(SetPdu) ||
					pType == typeof(TrapVersion2Pdu))
				{
					CommonPDUBase e = (CommonPDUBase) this;
					e.RequestID = ((AsnInteger) asnPdubase.AsnObjects[0]).Value;
					e.ErrorStatus = (SnmpErrorStatus) ((AsnInteger) asnPdubase.AsnObjects[1]).Value;
					e.ErrorIndex = ((AsnInteger) asnPdubase.AsnObjects[2]).Value;
					e.Variables.Decode((AsnSequence) asnPdubase.AsnObjects[3]);
				}
				else if (pType == typeof(GetBulkPdu))
				{
					BulkPduBase e = (BulkPduBase) this;
					e.RequestID = ((AsnInteger) asnPdubase.AsnObjects[0]).Value;
					e.NonRepeaters = ((AsnInteger) asnPdubase.AsnObjects[1]).Value;
					e.MaxRepetitions = ((AsnInteger) asnPdubase.AsnObjects[2]).Value;
					e.Variables.Decode((AsnSequence) asnPdubase.AsnObjects[3]);
				}
				else if (pType == typeof(TrapVersion1Pdu))
				{
					TrapVersion1Pdu e = (TrapVersion1Pdu) this;
					e.Enterprise = ((AsnObjectIdentifier) asnPdubase.AsnObjects[0]).Value;
					e.AgentAddress = ((SnmpAsnIPAddress) asnPdubase.AsnObjects[1]).Value;
					e.GenericTrap = (GenericTrapType) ((AsnInteger) asnPdubase.AsnObjects[2]).Value;
					e.SpecificTrap = ((AsnInteger) asnPdubase.AsnObjects[3]).Value;
					e.TimeStamp = ((SnmpAsnTimerTicks) asnPdubase.AsnObjects[4]).Value;
					e.Variables.Decode((AsnSequence) asnPdubase.AsnObjects[5]);
				}
			}
			catch (InvalidCastException)
			{
				throw new SnmpException("Unexpected SNMP format.");
			}
			catch (IndexOutOfRangeException)
			{
				throw new SnmpException("SNMP message incomplete.");
			}
		}

		/// <summary>
		/// Builds the ASN form in the same field order that Decode reads, so the two must change
		/// together. A type not listed here yields null.
		/// </summary>
		internal AsnObjectBase Encode()
		{
			AsnObjectBase asnobject = null;
			System.Type pType = this.GetType();

			if (pType == typeof(GetBulkPdu))
			{
				GetBulkPdu bulkpdu = (GetBulkPdu) this;
				SnmpAsnGetBulkPDU e = new SnmpAsnGetBulkPDU();
				e.AsnObjects.Add(new AsnInteger(bulkpdu.RequestID));
				e.AsnObjects.Add(new AsnInteger(bulkpdu.NonRepeaters));
				e.AsnObjects.Add(new AsnInteger(bulkpdu.MaxRepetitions));
				e.AsnObjects.Add(bulkpdu.Variables.Encode());
				return e;
			}
			if (pType == typeof(GetNextPdu))
			{
				GetNextPdu nextpdu = (GetNextPdu) this;
				SnmpAsnGetNextPDU e = new SnmpAsnGetNextPDU();
				e.AsnObjects.Add(new AsnInteger(nextpdu.RequestID));
				e.AsnObjects.Add(new AsnInteger((int) nextpdu.ErrorStatus));
				e.AsnObjects.Add(new AsnInteger(nextpdu.ErrorIndex));
				e.AsnObjects.Add(nextpdu.Variables.Encode());
				return e;
			}
			if (pType == typeof(GetPdu))
			{
				GetPdu getpdu = (GetPdu) this;
				SnmpAsnGetPDU e = new SnmpAsnGetPDU();
				e.AsnObjects.Add(new AsnInteger(getpdu.RequestID));
				e.AsnObjects.Add(new AsnInteger((int) getpdu.ErrorStatus));
				e.AsnObjects.Add(new AsnInteger(getpdu.ErrorIndex));
				e.AsnObjects.Add(getpdu.Variables.Encode());
				return e;
			}
			if (pType == typeof(ReportPdu))
			{
				ReportPdu reportpdu = (ReportPdu) this;
				SnmpAsnReportPDU e = new SnmpAsnReportPDU();
				e.AsnObjects.Add(new AsnInteger(reportpdu.RequestID));
				e.AsnObjects.Add(new AsnInteger((int) reportpdu.ErrorStatus));
				e.AsnObjects.Add(new AsnInteger(reportpdu.ErrorIndex));
				e.AsnObjects.Add(reportpdu.Variables.Encode());
				return e;
			}
			if (pType == typeof(ResponsePdu))
			{
				ResponsePdu responsepdu = (ResponsePdu) this;
				SnmpAsnResponsePDU e = new SnmpAsnResponsePDU();
				e.AsnObjects.Add(new AsnInteger(responsepdu.RequestID));
				e.AsnObjects.Add(new AsnInteger((int) responsepdu.ErrorStatus));
				e.AsnObjects.Add(new AsnInteger(responsepdu.ErrorIndex));
				e.AsnObjects.Add(responsepdu.Variables.Encode());
				return e;
			}
			if (pType == typeof(SetPdu))
			{
				SetPdu setpdu = (SetPdu) this;
				SnmpAsnSetPDU e = new SnmpAsnSetPDU();
				e.AsnObjects.Add(new AsnInteger(setpdu.RequestID));
				e.AsnObjects.Add(new AsnInteger((int) setpdu.ErrorStatus));
				e.AsnObjects.Add(new AsnInteger(setpdu.ErrorIndex));
				e.AsnObjects.Add(setpdu.Variables.Encode());
				return e;
			}
			if (pType == typeof(InformPdu))
			{
				InformPdu informpdu = (InformPdu) this;
				SnmpAsnInformPDU e = new SnmpAsnInformPDU();
				e.AsnObjects.Add(new AsnInteger(informpdu.RequestID));
				e.AsnObjects.Add(new AsnInteger((int) informpdu.ErrorStatus));
				e.AsnObjects.Add(new AsnInteger(informpdu.ErrorIndex));
				e.AsnObjects.Add(informpdu.Variables.Encode());
				return e;
			}
			// Version 1 traps have no request id or error fields. They carry the enterprise OID,
			// agent address, generic and specific trap codes, timestamp and variables, in that
			// order.
			if (pType == typeof(TrapVersion1Pdu))
			{
				TrapVersion1Pdu v1trappdu = (TrapVersion1Pdu) this;
				SnmpAsnTrapVersion1PDU e = new SnmpAsnTrapVersion1PDU();
				e.AsnObjects.Add(new AsnObjectIdentifier(v1trappdu.Enterprise));
				e.AsnObjects.Add(new SnmpAsnIPAddress(v1trappdu.AgentAddress));
				e.AsnObjects.Add(new AsnInteger((int) v1trappdu.GenericTrap));
				e.AsnObjects.Add(new AsnInteger(v1trappdu.SpecificTrap));
				e.AsnObjects.Add(new SnmpAsnTimerTicks(v1trappdu.TimeStamp));
				e.AsnObjects.Add(v1trappdu.Variables.Encode());
				return e;
			}
			if (pType == typeof(TrapVersion2Pdu))
			{
				TrapVersion2Pdu v2trappdu = (TrapVersion2Pdu) this;
				SnmpAsnTrapVersion2PDU e = new SnmpAsnTrapVersion2PDU();
				e.AsnObjects.Add(new AsnInteger(v2trappdu.RequestID));
				e.AsnObjects.Add(new AsnInteger((int) v2trappdu.ErrorStatus));
				e.AsnObjects.Add(new AsnInteger(v2trappdu.ErrorIndex));
				e.AsnObjects.Add(v2trappdu.Variables.Encode());
				asnobject = e;
			}
			return asnobject;
		}

		/// <summary>
		/// Gets SnmpV1 varibles list. Each response variable has three fields. Name contains the object identifer and value contains the value of the object instance specified. Type is set to invalid in the request PDU and ignored by the agent. For SnmpV1 the object identifier encoded in the request must have the scalar object instance identifier SubId (in other words, .0 must be appended to the end of the object name when requesting information about scalar managed objects).
		/// </summary>
		/// <value>List of variables</value>
		public SnmpVariableCollection Variables
		{
			get { return _variablebinding; }
		}

	}

	/// <summary>
	/// Bulk Get PDU.
	/// </summary>
	public class GetBulkPdu : BulkPduBase
	{
		/// <summary>
		/// Contructor.
		/// Creates an instance of GetBulkPdu class.
		/// </summary>
		public GetBulkPdu()
		{
		}
	}

	/// <summary>
	/// Bulk Pdu
	/// </summary>
	public abstract class BulkPduBase : PDUBase
	{
		private int _maxrepetitions;
		private int _nonrepeaters;
		private int _requestid = new Random().Next(1,999999999);

		/// <summary>
		/// Gets or sets Max Repetitions. This value is used to indicate the desired maximum size of the response message.
		/// </summary>
		public int MaxRepetitions
		{
			// Encoded as the third integer of a bulk request, after the request id and
			// NonRepeaters.
			get { return _maxrepetitions; }
			set { _maxrepetitions = value; }
		}

		/// <summary>
		/// Gets or sets Non Repeaters field. This non-negative zero value is used to indicate the number of objects requested only once.
		/// </summary>
		public int NonRepeaters
		{
			get { return _nonrepeaters; }
			set { _nonrepeaters = value; }
		}

		/// <summary>
		/// Gets or sets the Request to be focus. Until set or decoded it holds a random number
		/// from 1 to 999999998.
		/// </summary>
		public int RequestID
		{
			get { return _requestid; }

			set
			{
				_requestid = value;
			}
		}
	}

	/// <summary>
	/// GetNextRequest PDU.
	/// </summary>
	public class GetNextPdu : CommonPDUBase
	{
		/// <summary>
		/// Contructor.
		/// Creates an instance of GetNextPdu class.
		/// </summary>
		public GetNextPdu()
		{

		}
	}

	/// <summary>
	/// GetRequest PDU.
	/// </summary>
	public class GetPdu : CommonPDUBase
	{
		/// <summary>
		/// Contructor.
		/// Creates an instance of GetPdu class.
		/// </summary>
		public GetPdu()
		{

		}
	}

	/// <summary>
	/// InformRequest PDU.
	/// </summary>
	public class InformPdu : CommonPDUBase
	{
		/// <summary>
		/// Contructor.
		/// Creates an instance of InformPdu class.
		/// </summary>
		public InformPdu()
		{
		}
	}

	/// <summary>
	/// Common PDU attributes.
	/// </summary>
	public abstract class CommonPDUBase : PDUBase
	{
		private int _errorindex;
		private SnmpErrorStatus _errorstatus;
		private int _requestid = new Random().Next(1,999999999);

		/// <summary>
		/// Gets or sets the element number of object in error when errorstatus is not 0.
		/// </summary>
		public int ErrorIndex
		{
			// Meaningful only when ErrorStatus is nonzero.
			get { return _errorindex; }
			set { _errorindex = value; }
		}
		/// <summary>
		/// Gets or sets the status of the error.
		/// </summary>
		public SnmpErrorStatus ErrorStatus
		{
			get { return _errorstatus; }
			set { _errorstatus = value; }
		}

		/// <summary>
		/// Gets or sets the Request ID. This value is used to identify a request for Set,
		/// GetRequest, or GetNextRequest operations. Until set or decoded it holds a random
		/// number from 1 to 999999998.
		/// </summary>
		public int RequestID
		{
			get { return _requestid; }

			set
			{
				_requestid = value;
			}
		}
	}

	/// <summary>
	/// Report PDU.
	/// </summary>
	public class ReportPdu : CommonPDUBase
	{
		/// <summary>
		/// Contructor.
		/// Creates an instance of ReportPdu class.
		/// </summary>
		public ReportPdu()
		{

		}
	}

	/// <summary>
	/// Response PDU.
	/// </summary>
	public class ResponsePdu : CommonPDUBase
	{
		/// <summary>
		/// Contructor.
		/// Creates an instance of ResponsePdu class.
		/// </summary>
		public ResponsePdu()
		{
		}
	}

	/// <summary>
	/// Set PDU.
	/// </summary>
	public class SetPdu : CommonPDUBase
	{
		/// <summary>
		/// Contructor.
		/// Creates an instance of SetPdu class.
		/// </summary>
		public SetPdu()
		{

		}
	}
}
