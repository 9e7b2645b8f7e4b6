/*
 * Holds the virtual keyboard repeat type and repeat interval, defaulting to Native and 10 ms.
 */
using JetBrains.Annotations;
using reWASDCommon.Infrastructure.Enums;

namespace XBEliteWPF.Infrastructure
{

    [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
    public struct KeyboardData
    {
        public KeyboardRepeatType VirtualKeyboardRepeatRate;
        public ushort VirtualKeyboardRepeatValueInMs;

        /// <summary>
        /// new KeyboardData() with no arguments bypasses these defaults and zeroes both fields,
        /// since a struct keeps its built-in parameterless constructor.
        /// </summary>
        public KeyboardData(KeyboardRepeatType virtualKeyboardRepeatRate = KeyboardRepeatType.Native, ushort virtualKeyboardRepeatValueInMs = 0x0A)
        {
            VirtualKeyboardRepeatRate = virtualKeyboardRepeatRate;
            VirtualKeyboardRepeatValueInMs = virtualKeyboardRepeatValueInMs;
        }
    }
}
