/*
 * Stores a gamepad's chosen player LED number (default 1), its device type and display name.
 * Opt-out Json.NET serialization writes every public member, including the LedNumber field.
 */
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Infrastructure.LED;
using XBEliteWPF.ViewModels.Base;

namespace reWASDCommon.Infrastructure.LED.Settings
{
    [JsonObject(MemberSerialization.OptOut)]
    public class PlayerLedSettings : BaseSerializable
    {
        public const int DefaultLedNuber = 1;
        public LEDSupportedDevice SupportedDeviceType { get; set; }
        public int LedNumber = DefaultLedNuber;
        public string DisplayName { get; set; }
    }
}
