/*
 * Tells whether an LED color mode uses a chosen color: Rainbow and None do not, and every other
 * mode does.
 */
using reWASDCommon.Infrastructure.Enums;

namespace XBEliteWPF.Utils.Extensions;

public static class LEDColorModeExtensions
{
    public static bool IsColorDependant(this LEDColorMode l) => l switch
    {
        LEDColorMode.Rainbow => false,
        LEDColorMode.None => false,
        _ => true
    };
}
