/*
 * An emulator event tagged EmulatorEventType.LED that carries one zColor value, which the
 * constructor stores in a public field.
 */
using JalraLia.NET.Common.ColorStuff;
using Newtonsoft.Json;

namespace reWASDCommon.Network.HTTP.DataTransferObjects.Events.Emulator
{
    [JsonObject]
    public class LEDStateChangedEvent : EmulatorEvent
    {
        public zColor Color;
        public LEDStateChangedEvent(zColor color) : base(EmulatorEventType.LED)
        {
            Color = color;
        }

    }
}
