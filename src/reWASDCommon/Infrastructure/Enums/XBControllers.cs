using System;

namespace reWASDCommon.Infrastructure.Enums
{
    /// <summary>
    /// Bitmask; available values are None, XBElite, XBOne and XB360; they can be combined, for example, XBControllers.XBElite | XBControllers.XBOne.
    /// </summary>
    [Flags]
    public enum XBControllers
    {
        /// <summary>
        /// Each value is its own bit, so XBElite | XB360 equals 5.
        /// </summary>
        None = 0,
        XBElite = 0x1,
        XBOne = 0x2,
        XB360 = 0x4
    }
}
