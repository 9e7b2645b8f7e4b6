/*
 * Exposes license state and per-feature unlock flags, and runs license checks, activation and
 * feature activation. It reports outcomes through the license changed, failed and activated
 * events. Results come back as the LicenseCheckResult and LicenseInfo structs, which are value
 * types, so callers receive copies.
 */
using Microsoft.Win32.SafeHandles;
using System.Threading.Tasks;
using BelsaZo;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.XBEliteService;
using XBEliteWPF.License.Licensing.ComStructures;

namespace XBEliteWPF.Services.Interfaces;

public interface ILicensingService
{
    event LicenseServiceDelegates.LicenseChangedDelegate OnLicenseChangedCompleted;
    event LicenseServiceDelegates.LicenseFailedDelegate OnLicenseFailed;
    event LicenseServiceDelegates.LicenseActivatedDelegate OnLicenseActivated;
    bool IsValidLicense { get; }
    bool IsSlotFeatureUnlocked { get; }
    bool IsMacroFeatureUnlocked { get; }
    bool IsAdvancedMappingFeatureUnlocked { get; }
    bool IsTurboFeatureUnlocked { get; }
    bool IsToggleFeatureUnlocked { get; }
    bool IsRadialMenuFeatureUnlocked { get; }
    bool IsMobileControllerFeatureUnlocked { get; }
    bool NewVersionAvailable { get; set; }
    bool IsPaidUser { get; }
    string Serial { get; }
    void ShowLicenseDialog();
    Task<LicenseCheckResult> CheckForUpdate();
    Task<LicenseCheckResult> CheckLicenseAsync(bool force = false);
    Task<LicenseCheckResult> ActivateFeatureAsync(string featureGuid);
    Task<LicenseCheckResult> Activate(ActivationLicenseInfo licenseInfo);
    Task WaitForLicenseChecked();
    Task<LicenseInfo> GetLicenseInfo();
    Task OnLicenseChanged(LicenseCheckResult result, bool onlineActivation = true);
    /// <summary>
    /// Takes one flag for each feature a configuration needs, plus whether to show GUI messages.
    /// The remap bundle and response default to null, so callers may omit them.
    /// </summary>
    Task<bool> TryActivateFeatureOnApplyConfig(bool needMacroFeature,
        bool needAdvancedMappingFeature,
        bool needRapidFireFeature,
        bool needMobileControllerFeature,
        bool needRadialMenuFeature,
        string needFeatureAdditionalInfo,
        bool showGuiMessages,
        EnableRemapBundle enableRemapBundle = null,
        EnableRemapResponse enableRemapResponse = null);
}
