namespace XBEliteWPF.Services
{
    /// <summary>
    /// The handler type of ILicensingCommunicator's LicensingCommunicatorInited event. The
    /// communicator itself talks to the remap service and belongs to the desktop app, which hands
    /// it in; this library only names its event.
    /// </summary>
    public static class LicensingCommunicator
    {
        public delegate void LicensingCommunicatorInitedDelegate();
    }
}
