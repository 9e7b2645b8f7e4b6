/*
 * Three request shapes. SelectSlotInfo names one slot for an ID, and ClearSlotInfo lists several
 * slots for an ID. SpecialProfileInfo gives a device type, a virtual gamepad type, a COM port and
 * a baud rate.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

using reWASDCommon.Infrastructure.Enums;

namespace reWASDCommon.Network.HTTP.DataTransferObjects
{
    [JsonObject]
    public class SelectSlotInfo
    {
        public string ID { get; set; }
        public Slot Slot { get; set; }
    }

    [JsonObject]
    public class ClearSlotInfo
    {
        public string ID { get; set; }
        public List<Slot> Slots { get; set; }
    }

    [JsonObject]
    public class SpecialProfileInfo
    {
        /// <summary>
        /// Each JsonProperty uses nameof, so renaming a C# property also renames it in the JSON.
        /// </summary>
        [JsonProperty(nameof(ExternalDeviceType))]
        public ExternalDeviceType ExternalDeviceType { get; set; }

        [JsonProperty(nameof(VirtualGamepadType))]
        public VirtualGamepadType VirtualGamepadType { get; set; }

        [JsonProperty(nameof(ComPort))]
        public string ComPort { get; set; }

        [JsonProperty(nameof(BaudRate))]
        public uint BaudRate { get; set; }
    }
}
