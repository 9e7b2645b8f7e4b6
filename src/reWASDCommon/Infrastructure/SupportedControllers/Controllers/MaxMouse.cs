/*
 * Describes the full mouse as a combined device. Its buttons come from the standard mouse button
 * set, and its keys are the standard mouse keys followed by everything MaxKeyboard lists. Keys
 * builds a new list on every read, so changing a returned list does not affect the next one.
 */
using reWASDCommon.Infrastructure.SupportedControllers.Base;
using reWASDCommon.Infrastructure.SupportedControllers.Buttons;
using reWASDCommon.Infrastructure.SupportedControllers.Groups;
using reWASDCommon.Infrastructure.Enums;
using System.Collections.Generic;
using System.Linq;

namespace reWASDCommon.Infrastructure.SupportedControllers.Controllers
{
    internal class MaxMouse : SupportedGamepadAndPeripheral
    {
        public override ControllerTypeEnum ControllerType => ControllerTypeEnum.MaxMouse;

        public override string Icon => "MiniGamepadMouse5btn";
        public override string IconBT => null;

        public override Dictionary<GamepadButton, SupportedGamepadButton> Buttons => new MouseStandardGamepadButtons().Buttons;
        public override List<SupportedKey> Keys => new MouseStandardKeys().Keys.
            Union(new MaxKeyboard().Keys).ToList();
    }
}
