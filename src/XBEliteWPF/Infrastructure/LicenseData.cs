/*
 * Records which of seven features are unlocked, one flag each, all false unless set.
 */
using JetBrains.Annotations;

namespace XBEliteWPF.Infrastructure
{

    [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
    public struct LicenseData
    {
        public bool IsMacroFeatureUnlocked;
        public bool IsAdvancedMappingFeatureUnlocked;
        public bool IsTurboFeatureUnlocked;
        public bool IsToggleFeatureUnlocked;
        public bool IsSlotFeatureUnlocked;
        public bool IsMobileControllerFeatureUnlocked;
        public bool IsRadialMenuFeatureUnlocked;

        /// <summary>
        /// Parameter order differs from field order: advanced mapping is the fourth argument, after
        /// toggle, so positional calls must follow this signature. new LicenseData() with no
        /// arguments also leaves every flag false.
        /// </summary>
        public LicenseData(bool isMacroFeatureUnlocked = false, bool isTurboFeatureUnlocked = false, bool isToggleFeatureUnlocked = false, bool isAdvancedMappingFeatureUnlocked = false, bool isSlotFeatureUnlocked = false, bool isMobileControllerFeatureUnlocked = false, bool isRadialMenuFeatureUnlocked = false)
        {
            IsMacroFeatureUnlocked = isMacroFeatureUnlocked;
            IsTurboFeatureUnlocked = isTurboFeatureUnlocked;
            IsToggleFeatureUnlocked = isToggleFeatureUnlocked;
            IsAdvancedMappingFeatureUnlocked = isAdvancedMappingFeatureUnlocked;
            IsMobileControllerFeatureUnlocked = isMobileControllerFeatureUnlocked;
            IsRadialMenuFeatureUnlocked = isRadialMenuFeatureUnlocked;
            this.IsSlotFeatureUnlocked = isSlotFeatureUnlocked;
        }
    }
}
