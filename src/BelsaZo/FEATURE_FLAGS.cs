using System;

namespace BelsaZo
{
    /// <summary>
    /// Feature bits of a macro entry (REWASD_BUTTON_MACRO.FeatureFlags). 32, the compiler's default for
    /// a binding with no flags, is FEATURE_BASIC_CONFIG; the others follow in the order GetFeatureFlags
    /// lists them.
    /// </summary>
    [Flags]
    public enum FEATURE_FLAGS : uint
    {
        FEATURE_FORCE_VIRTUAL_GAMEPAD = 1 << 0,
        FEATURE_FORCE_VIRTUAL_BTGAMEPAD = 1 << 1,
        FEATURE_ADVANCED_MAPPING = 1 << 2,
        FEATURE_COMBO = 1 << 3,
        FEATURE_RAPID_FIRE = 1 << 4,
        FEATURE_BASIC_CONFIG = 1 << 5,
        FEATURE_SLOTS_CHANGER = 1 << 6,
        FEATURE_MOBILE_CONTROLLER = 1 << 7,
    }
}
