/*
 * Sorts a supported controller into gamepad, peripheral or both. JSON stores the member name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace reWASDCommon.Infrastructure.SupportedControllers;

[JsonConverter(typeof(StringEnumConverter))]
public enum SupportedControllerType
{
    Gamepad,
    Peripheral,
    GamepadAndPeripheral,
}
