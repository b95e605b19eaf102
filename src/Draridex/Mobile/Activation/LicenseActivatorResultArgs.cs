/*
 * Carries the outcome of a license activation: an error code, whether activation succeeded, the
 * server's message, a debug log and a purchase link.
 */
namespace Draridex.Mobile.Activation
{
    public class LicenseActivatorResultArgs
    {
        public ErrorCode LastError;

        public bool Activated;

        public string ServerMessage;

        public string DebugLog;

        public string BuyUrl;

        public LicenseActivatorResultArgs(
            ErrorCode LastError,
            bool Activated,
            string ServerMessage,
            string DebugLog,
            string BuyUrl)
        {
            this.LastError = LastError;
            this.Activated = Activated;
            this.ServerMessage = ServerMessage;
            this.DebugLog = DebugLog;
            this.BuyUrl = BuyUrl;
        }

        /// <summary>
        /// Builds a failed result for the given error, with Activated false and all three strings
        /// empty rather than null, so callers can show or test them without a null check.
        /// </summary>
        public static LicenseActivatorResultArgs Empty(ErrorCode LastError)
        {
            return new LicenseActivatorResultArgs(
                LastError,
                false, "", "", "");
        }
    }
}
