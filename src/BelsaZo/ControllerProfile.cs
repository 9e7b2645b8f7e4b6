using System;

namespace BelsaZo
{
    /// <summary>
    /// Names that belong to the driver profile.
    /// </summary>
    public static class ControllerProfile
    {
        /// <summary>
        /// Flags byte of a macro entry. The code gives no number; they take bits in the order the
        /// compiler first sets them.
        /// </summary>
        [Flags]
        public enum MacroInfoFlags : byte
        {
            IsCustomScript = 1,
            DontUseInterpolation = 2,
        }
    }
}
