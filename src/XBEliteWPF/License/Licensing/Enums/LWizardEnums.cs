/*
 * Numbers license-check outcomes and license wizard steps with int backing. The int backing
 * matters because LicenseCheckResult.Result carries these outcome values across the native
 * boundary.
 */
namespace XBEliteWPF.License.Licensing.Enums
{
    public enum LicenseCheckingResultEnum : int
    {
        lcrSuccess,
        lcrFailed,
        lcrInvalidLicense,
        lcrRequestEmail,
        /// <summary>
        /// The explicit values leave gaps: 4 is skipped here, 11 to 13 before lcrTrialWarning, and
        /// 25 before lcrEmailNotConfirmed. Later members count on from each set value, so
        /// lcrNoHWKey is 31.
        /// </summary>
        lcrTrialExpired = 5,
        lcrConnectionError,
        lcrUncheckedWarning,
        lcrUncheckedTimeout,
        lcrSystemIdChanged,
        lcrOnAnotherSystemId,
        lcrTrialWarning = 14,
        lcrNotActivated,
        lcrUpdatePeriodRanOut,
        lcrDataFileSavingError,
        lcrSerialIsOld,
        lcrEmptyMultilicenseInstances,
        lcrSubscriptionAuthError,
        lcrUserAlreadyExists,
        lcrSubscriptionExpired,
        lcrSubscriptionDifferentOwner,
        lcrBlockedUser,
        lcrEmailNotConfirmed = 26,
        lcrPasswordChanged,
        lcrNeedLogin,
        lcrBlockedLicense,
        lcrWrongRegion,
        lcrNoHWKey
    }

    /// <summary>
    /// Every member is numbered explicitly, 0 through 14, with no gaps.
    /// </summary>
    public enum LicenseWizardActions : int
    {
        Info = 0,
        LicensePaidUnchecked = 1,
        LicenseTrialUnchecked = 2,
        LicenseErrorWithOffer = 3,
        LicenseTrialWarning = 4,
        LicenseTrialExpired = 5,
        LicenseTryExpired = 6,
        WelcomeNotActivatedPage = 7,
        WelcomeTrialPage = 8,
        EnterSerial = 9,
        Finish = 10,
        UpdateAvailable = 11,
        EnterEmail = 12,
        Close = 13,
        Back = 14
    }
}
