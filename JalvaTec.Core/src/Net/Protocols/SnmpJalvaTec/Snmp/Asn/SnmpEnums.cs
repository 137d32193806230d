namespace JalvaTec.Core.Net.Protocols.SnmpJalvaTec.Snmp.Asn
{
	/// <summary>
	/// The error-status field of a PDU (RFC 1157 and RFC 3416). Zero is no error.
	/// </summary>
	public enum SnmpErrorStatus
	{
		NoError = 0,
		TooBig = 1,
		NoSuchName = 2,
		BadValue = 3,
		ReadOnly = 4,
		GenErr = 5,
		NoAccess = 6,
		WrongType = 7,
		WrongLength = 8,
		WrongEncoding = 9,
		WrongValue = 10,
		NoCreation = 11,
		InconsistentValue = 12,
		ResourceUnavailable = 13,
		CommitFailed = 14,
		UndoFailed = 15,
		AuthorizationError = 16,
		NotWritable = 17,
		InconsistentName = 18
	}

	/// <summary>
	/// The generic-trap field of a version 1 trap (RFC 1157).
	/// </summary>
	public enum GenericTrapType
	{
		ColdStart = 0,
		WarmStart = 1,
		LinkDown = 2,
		LinkUp = 3,
		AuthenticationFailure = 4,
		EgpNeighborLoss = 5,
		EnterpriseSpecific = 6
	}
}
