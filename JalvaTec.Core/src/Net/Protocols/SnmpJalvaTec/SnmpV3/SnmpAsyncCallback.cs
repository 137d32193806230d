/*
 * The internal callback passes the raw received bytes and their length, while the public one
 * passes a parsed packet.
 */
using System.Net;

namespace JalvaTec.Core.Net.Protocols.SnmpJalvaTec.SnmpV3
{
	internal delegate void SnmpAsyncCallback(AsyncRequestResult status, IPEndPoint peer, byte[] buffer, int length);

	public delegate void SnmpAsyncResponse(AsyncRequestResult result, SnmpPacket packet);
}
