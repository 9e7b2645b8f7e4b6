using System;

namespace BelsaZo
{
    /// <summary>
    /// Macro entry flags. The gyro bit is set under the same condition and in the same argument as
    /// ControllerProfile.MacroInfoFlags.DontUseInterpolation, so it takes the same bit.
    /// </summary>
    [Flags]
    public enum REWASD_CUSTOM_MACRO_FLAGS
    {
        MACRO_FLAG_DONT_CHECK_IN_NON_GYRO_PROFILES = 2,
    }
}
