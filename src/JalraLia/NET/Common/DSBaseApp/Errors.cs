namespace JalraLia.NET.Common.DSBaseApp
{
    /// <summary>
    /// Win32 result codes of the admin operations that the application answers in its own way.
    /// </summary>
    public enum Errors
    {
        /// <summary>
        /// The user cancelled the operation (also the answer to a declined UAC prompt).
        /// </summary>
        ERROR_CANCELLED = 1223,
        /// <summary>
        /// The operation succeeded; the changes take effect after a restart.
        /// </summary>
        ERROR_SUCCESS_REBOOT_REQUIRED = 3010
    }
}
