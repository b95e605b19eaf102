/*
 * Call directions valued from the RIL codes: incoming 1, outgoing 2.
 */
namespace TaldeFen.Communication.RIL
{
    public enum CallDirection
    {
        Incoming = (int)RILNative.RIL_CALLDIR_INCOMING,
        Outgoing = (int)RILNative.RIL_CALLDIR_OUTGOING,
    }
}
