/*
 * Outcomes of an asynchronous request: 0 is success, 1 means still in progress, and 2 to 10 name
 * distinct failures.
 */
namespace JalvaTec.Core.Net.Protocols.SnmpJalvaTec.SnmpV3
{
    public enum AsyncRequestResult
    {
        NoError = 0,
        RequestInProgress = 1,
        Timeout = 2,
        SocketSendError = 3,
        SocketReceiveError = 4,
        Terminated = 5,
        NoDataReceived = 6,
        AuthenticationError = 7,
        PrivacyError = 8,
        EncodeError = 9,
        DecodeError = 10
    }
}
