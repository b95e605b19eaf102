/*
 * Kinds of call notification numbered from 1; a default value 0 names none.
 */
namespace TaldeFen.Communication.RIL
{
    public enum CallType
    {
        SuppNotifyCallerID = 1,
        SuppNotifyCallWaiting = 2,
        CallStatIncoming = 3,
        CpiStatNewIncoming = 4,
        CallStatWaiting = 5,
    }
}
