/*
 * Declares sequential, Unicode structures exchanged with unmanaged licensing code. Fixed-length
 * strings are marshaled inline as UTF-16 character arrays, and feature lists are marshaled as
 * fixed 50-element arrays. Enum fields use the int-backed licensing enums, so each one takes four
 * bytes, and flags are plain ints. Because the layout is sequential, field order, field types and
 * every SizeConst must match the native side. ActivationLicenseInfo is passed to Activate.
 * LicenseCheckResult and LicenseInfo are returned by the licensing service methods.
 */
using System.Runtime.InteropServices;

namespace XBEliteWPF.License.Licensing.ComStructures
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct ActivationLicenseInfo
    {
        public Licensing.Enums.LicenseType licenseType;
        /// <summary>
        /// With ByValTStr, SizeConst counts characters including the terminating null, so serial
        /// holds at most 32 characters. Longer strings are truncated when marshaled.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
        public string serial;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public string email;
    }

    /// <summary>
    /// Each FeatureState takes 136 bytes: 64 UTF-16 characters (128 bytes) plus two four-byte ints.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct FeatureState
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string pszFeatureId;
        public Licensing.Enums.FeatureLicenseStatus licenseStatus;
        public int TrialDaysLeft;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct HtmlOffer
    {
        /// <summary>
        /// OfferText reserves 8192 characters, which is 16384 bytes inline. Every SizeConst adds
        /// its full width to the struct size, whatever length the string actually has.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8192)]
        public string OfferText;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public string OfferLink;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public string OfferButtonText;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public string OfferFeature;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public string AdditionalURL;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public string AdditionalURLText;
        public int OfferType;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct LicenseCheckResult
    {
        public Licensing.Enums.LicenseCheckingResultEnum Result;
        public int IsSuccessResult;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 2048)]
        public string Message;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public string URL;
        public int NewVersionAvailable;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public string UpdateURL;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8192)]
        public string UpdateNotes;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
        public string PaidSerial;
        public int PaidMajorVersion;
        public int TrialDaysLeft;
        public Licensing.Enums.ServerMessageType MessageType;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string MessageOpenLinkBtnText;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string MessageCloseBtnText;
        public int MessageHideCloseBtn;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8192)]
        public string OfferText;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public string OfferLink;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public string OfferButtonText;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public string AdditionalURL;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public string AdditionalURLText;
        public int ConfigurationInstances;
        public int IsInstanceActivated;
        public int IsInstanceMajorUpgraded;
        public int IsProlonged;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public string Email;
        /// <summary>
        /// Expires has room for 10 characters plus the terminating null.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
        public string Expires;
        public Licensing.Enums.SubscriptionType Subscription;
        /// <summary>
        /// SubscriptionDaysLeft and IsEmailConfirmed are private, but they still occupy their slots
        /// in the sequential layout. Removing them would shift FeaturesCount and FeaturesStates out
        /// of line with the native struct.
        /// </summary>
        private int SubscriptionDaysLeft;
        private int IsEmailConfirmed;
        public int FeaturesCount;
        /// <summary>
        /// ByValArray marshals exactly 50 FeatureState entries inline, 50 × 136 = 6800 bytes.
        /// FeaturesCount is a separate field, so the array length stays fixed whatever its value.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
        public FeatureState[] FeaturesStates;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct LicenseInfo
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
        public string Serial;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 129)]
        public string InstallationName;
        public Licensing.Enums.LicenseType License;
        public Licensing.Enums.LicenseType InitialLicense;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 65)]
        public string HardwareId;
        public int TrialDaysLeft;
        public int VerifiedLicense;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public string Email;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
        public string Expires;
        public Licensing.Enums.SubscriptionType Subscription;
        public int SubscriptionDaysLeft;
        public int IsEmailConfirmed;
        public int IsLifetime;
        public int FeaturesCount;
        /// <summary>
        /// This is the same fixed 50-slot inline array as in LicenseCheckResult. Here
        /// SubscriptionDaysLeft and IsEmailConfirmed are public.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
        public FeatureState[] FeaturesStates;
    }
}
