/*
 * Wraps equality tests against KeyScanCodeCategory values as extension methods, so callers can ask
 * about a category by name instead of comparing enums.
 */
using reWASDCommon.Infrastructure.Enums;

namespace XBEliteWPF.Utils.Extensions;

public static class KeyScanCodeCategoryExtensions
{
    public static bool IsKeyboardStandart(this KeyScanCodeCategory kscc) => kscc == KeyScanCodeCategory.KeyboardStandart;
    public static bool IsKeyboardSystem(this KeyScanCodeCategory kscc) => kscc == KeyScanCodeCategory.KeyboardSystem;
    public static bool IsKeyboardConsumer(this KeyScanCodeCategory kscc) => kscc == KeyScanCodeCategory.KeyboardConsumer;
    public static bool IsMouseAnalog(this KeyScanCodeCategory kscc) => kscc == KeyScanCodeCategory.MouseAnalog;
    public static bool IsMouseDigital(this KeyScanCodeCategory kscc) => kscc == KeyScanCodeCategory.MouseDigital;
    /// <summary>
    /// True for the three keyboard categories and MouseDigital; MouseAnalog is not among them, so
    /// analog mouse categories give false.
    /// </summary>
    public static bool IsAllKeyboardTypesOrMouse(this KeyScanCodeCategory kscc) => kscc.IsKeyboardStandart()
        || kscc.IsKeyboardSystem() || kscc.IsKeyboardConsumer() || kscc.IsMouseDigital();
}
