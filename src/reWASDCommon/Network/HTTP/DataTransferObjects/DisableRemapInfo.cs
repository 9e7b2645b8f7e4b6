/*
 * Carries a single ID string for a disable-remap request.
 */
namespace reWASDCommon.Network.HTTP.DataTransferObjects;

using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptOut)]
public class DisableRemapInfo
{
    public string ID { get; set; }
}
