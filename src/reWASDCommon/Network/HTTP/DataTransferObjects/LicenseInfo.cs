/*
 * Takes a snapshot of which licensed features are unlocked and stores it as plain boolean flags
 * for JSON.
 */
using XBEliteWPF.Services.Interfaces;

namespace reWASDCommon.Network.HTTP.DataTransferObjects;

using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptOut)]
public class LicenseInfo
{
    public bool IsSlotFeatureUnlocked { get; set; }
    public bool IsMacroFeatureUnlocked { get; set; }
    public bool IsAdvancedMappingFeatureUnlocked { get; set; }
    public bool IsTurboFeatureUnlocked { get; set; }
    public bool IsToggleFeatureUnlocked { get; set; }

    public bool IsMobileControllerFeatureUnlocked { get; set; }
    public bool IsRadialMenuFeatureUnlocked { get; set; }

    /// <summary>
    /// Copies all seven flags from the service once, at construction, so later changes in the
    /// service do not reach this object. A null service throws NullReferenceException on the first
    /// read. There is no parameterless constructor.
    /// </summary>
    public LicenseInfo(ILicensingService service)
    {
        IsMacroFeatureUnlocked = service.IsMacroFeatureUnlocked;
        IsAdvancedMappingFeatureUnlocked = service.IsAdvancedMappingFeatureUnlocked;
        IsTurboFeatureUnlocked = service.IsTurboFeatureUnlocked;
        IsToggleFeatureUnlocked = service.IsToggleFeatureUnlocked;
        IsMobileControllerFeatureUnlocked = service.IsMobileControllerFeatureUnlocked;
        IsRadialMenuFeatureUnlocked = service.IsRadialMenuFeatureUnlocked;
        IsSlotFeatureUnlocked = service.IsSlotFeatureUnlocked;
    }
}
