using System.Collections.Generic;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Infrastructure.SupportedControllers.Buttons;

namespace reWASDCommon.Infrastructure.SupportedControllers.Groups
{
    /// <summary>
    /// A set of gamepad buttons that several controllers share; a controller unions its Buttons
    /// into its own table.
    /// </summary>
    abstract class BaseGamepadGroup
    {
        public abstract Dictionary<GamepadButton, SupportedGamepadButton> Buttons { get; }
    }
}
