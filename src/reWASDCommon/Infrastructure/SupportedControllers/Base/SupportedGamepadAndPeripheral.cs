/*
 * Base for devices that expose both gamepad buttons and keys, so it implements both the gamepad
 * and the peripheral interfaces and tags itself GamepadAndPeripheral. Subclasses supply both
 * collections, and both are serialized along with the base members.
 */
using Newtonsoft.Json;
using reWASDCommon.Infrastructure.SupportedControllers.Buttons;
using reWASDCommon.Infrastructure.SupportedControllers.Controllers;
using reWASDCommon.Infrastructure.SupportedControllers.Controllers.Interfaces;
using reWASDCommon.Infrastructure.SupportedControllers.interfaces;
using reWASDCommon.Infrastructure.Enums;
using System.Collections.Generic;

namespace reWASDCommon.Infrastructure.SupportedControllers.Base
{
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class SupportedGamepadAndPeripheral : SupportedControllerInfo, ISupportedGamepad, ISupportedPeripheral
    {
        [JsonProperty("Keys")]
        public abstract List<SupportedKey> Keys { get; }

        [JsonProperty("Buttons")]
        public abstract Dictionary<GamepadButton, SupportedGamepadButton> Buttons { get; }

        public SupportedGamepadAndPeripheral() : base(SupportedControllerType.GamepadAndPeripheral)
        {

        }
    }
}
