namespace Draridex.Mobile.Activation
{
    /// <summary>
    /// Why an activation did not succeed.
    /// </summary>
    public enum ErrorCode
    {
        None,
        ConnectionFailed,
        LicenseRefused
    }
}
