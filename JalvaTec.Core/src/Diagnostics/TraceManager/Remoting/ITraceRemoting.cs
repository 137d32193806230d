/*
 * Internal contract with two operations: sending a trace record as a string and testing the
 * connection.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;

namespace JalvaTec.Core.Diagnostics.TraceManager.Remoting
{
	#region Interfaces and Classes
	
	internal interface ITraceRemoting
	{
        void SendTraceRecord(String recordString);

		bool TestConnection();
	}
	#endregion
}
