/*
 * Names a device to initialize by its ID and a device type string.
 */
namespace reWASDCommon.Network.HTTP.DataTransferObjects;

using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptOut)]
public class InitializeDeviceInfo
{
    public string ID { get; set; }
    public string DeviceType { get; set; }
}
