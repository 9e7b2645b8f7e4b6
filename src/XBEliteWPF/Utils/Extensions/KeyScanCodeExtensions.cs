/*
 * Adds extension methods on KeyScanCodeV2 that convert a code to a virtual key or classify it as a
 * mouse button, a mouse wheel direction or a shift-modifiable code.
 */
using JalraLia.NET.Common.Utils;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;

namespace XBEliteWPF.Utils.Extensions;

public static class KeyScanCodeExtensions
{
    public static uint ConvertToVirtualKey(this KeyScanCodeV2 ksc)
    {
        // Passes the index from KeyScanCodeV2.GetIndex as the scan code, together with the
        // scan-code-to-virtual-key map type.
        return DSUtils.MapVirtualKey((uint)KeyScanCodeV2.GetIndex(ksc), DSUtils.MapType.MAPVK_VSC_TO_VK);
    }

    /// <summary>
    /// False for analog mouse codes and mouse flick directions; every other code gives true.
    /// </summary>
    public static bool IsShiftModifierable(this KeyScanCodeV2 ksc) => !ksc.IsCategoryMouseAnalog && !ksc.IsMouseFlickDirection;

    public static bool IsMouseDigitalButtons(this KeyScanCodeV2 ksc) => ksc == KeyScanCodeV2.MouseButtonLeft || ksc == KeyScanCodeV2.MouseButtonRight || ksc == KeyScanCodeV2.MouseButtonMiddle || ksc == KeyScanCodeV2.MouseButtonX1
        || ksc == KeyScanCodeV2.MouseButtonX2;


    public static bool IsMouseWheel(this KeyScanCodeV2 ksc) => ksc == KeyScanCodeV2.MouseWheelDown || ksc == KeyScanCodeV2.MouseWheelUp || ksc == KeyScanCodeV2.MouseWheelLeft || ksc == KeyScanCodeV2.MouseWheelRight;
}
