using XBEliteWPF.License.Licensing.ComStructures;

namespace XBEliteWPF.Services
{
    /// <summary>
    /// The handlers of ILicensingService's events; each gets the license check that raised it.
    /// </summary>
    public static class LicenseServiceDelegates
    {
        public delegate void LicenseChangedDelegate(LicenseCheckResult result, bool onlineActivation);

        public delegate void LicenseFailedDelegate(LicenseCheckResult result);

        public delegate void LicenseActivatedDelegate(LicenseCheckResult result);
    }
}
