/*
 * Handler signatures for call events; a disconnect carries only the caller id.
 */
namespace TaldeFen.Communication.RIL
{
    public delegate void IncomingCallEventHandler(object sender, CallEventArgs e);
    public delegate void DisconnectedCallEventHandler(object sender, string callerId);
}
