/*
 * Pairs a controller id with a friendly name string as a JSON body.
 */
namespace reWASDCommon.Network.HTTP.DataTransferObjects;

using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptOut)]
public class ControllerFriendlyNameInfo
{
    public string ControllerId { get; set; }
    public string FriendlyName { get; set; }
}
