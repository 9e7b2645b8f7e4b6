/*
 * Lists the service commands for gamepad, gyro, tilt and external-target actions. JSON stores the
 * member names, so renaming a member breaks stored text.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace reWASDCommon.Infrastructure.Enums
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum RewasdUserServiceCommand
    {
        TurnWirelessGamepadOff = 0,
        TiltReset = 1,
        GyroSwitch = 2,
        GyroTiltToggleOnOff = 3,
        ReconnectToExternalTarget = 4,
        GyroTiltTurnOn = 5,
        GyroTiltTurnOff = 6,
        VirtualGyroReset = 7
    }
}
