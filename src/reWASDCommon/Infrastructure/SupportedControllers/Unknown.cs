/*
 * Fallback controller description with service code 0, no Bluetooth icon, an image name shared
 * with another pad and an empty button table.
 */
using System.Collections.Generic;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Infrastructure.SupportedControllers.Base;
using reWASDCommon.Infrastructure.SupportedControllers.Buttons;

namespace reWASDCommon.Infrastructure.SupportedControllers
{
    internal class Unknown : SupportedGamepad
    {
        public override ControllerTypeEnum ControllerType => ControllerTypeEnum.Unknown;
        public override uint ServiceControllerType => 0x0;

        public override string Icon => "MiniGamepadUnknown";
        public override string IconBT => null;
        public override string Image => "GamepadXBElite";

        /// <summary>
        /// A new empty dictionary per read, so lookups find no slot and caller additions are not
        /// kept.
        /// </summary>
        public override Dictionary<GamepadButton, SupportedGamepadButton> Buttons => new Dictionary<GamepadButton, SupportedGamepadButton>();
    }
}
