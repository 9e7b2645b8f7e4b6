/*
 * Specializes controller info in two ways. Gamepads map each GamepadButton to a
 * SupportedGamepadButton, and since dictionary keys are unique, each button has at most one entry.
 * Peripherals list SupportedKey entries. Both interfaces are internal.
 */
using reWASDCommon.Infrastructure.SupportedControllers.Buttons;
using reWASDCommon.Infrastructure.SupportedControllers.Controllers.Interfaces;
using System.Collections.Generic;
using reWASDCommon.Infrastructure.Enums;

namespace reWASDCommon.Infrastructure.SupportedControllers.interfaces;

interface ISupportedGamepad : ISupportedControllerInfo
{
    Dictionary<GamepadButton, SupportedGamepadButton> Buttons { get; }
}

interface ISupportedPeripheral : ISupportedControllerInfo
{
    List<SupportedKey> Keys { get; }
}
