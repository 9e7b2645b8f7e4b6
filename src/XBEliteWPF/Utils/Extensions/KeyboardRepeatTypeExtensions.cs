/*
 * Turns a KeyboardRepeatType value into the English text shown for it.
 */
using reWASDCommon.Infrastructure.Enums;

namespace XBEliteWPF.Utils.Extensions
{
    public static class KeyboardRepeatTypeExtensions
    {
        public static string GetDescription(this KeyboardRepeatType krt)
        {
            switch(krt)
            {
                case KeyboardRepeatType.Disabled:
                    return "Do not repeat";
                case KeyboardRepeatType.Fast:
                    return "Fast";
                case KeyboardRepeatType.Native:
                    return "Keyboard native";
                case KeyboardRepeatType.Slow:
                    return "Slow";
                // Any value other than the four listed gets an empty string instead of an
                // exception.
                default:
                    return "";
            }
        }
    }
}
