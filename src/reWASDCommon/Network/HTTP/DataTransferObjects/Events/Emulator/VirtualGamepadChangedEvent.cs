/*
 * An emulator event tagged EmulatorEventType.VirtualGamepad that carries the new virtual gamepad
 * type. The field is nullable, so it can hold null, which serializes as JSON null.
 */
using Newtonsoft.Json;

using reWASDCommon.Infrastructure.Enums;

namespace reWASDCommon.Network.HTTP.DataTransferObjects.Events.Emulator
{
    [JsonObject]
    public class VirtualGamepadChangedEvent : EmulatorEvent
    {
        public VirtualGamepadType? VirtualGamepadType;

        public VirtualGamepadChangedEvent(VirtualGamepadType? virtualGamepadType) :
            base(EmulatorEventType.VirtualGamepad)
        {
            VirtualGamepadType = virtualGamepadType;
        }
    }
}
