/*
 * Reports two flags: whether exclusive-capture controllers are present, and whether an
 * exclusive-capture profile is present.
 */
namespace reWASDCommon.Network.HTTP.DataTransferObjects;

using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptOut)]
public class ExclusiveCaptureControllersInfo
{
    public bool IsExclusiveCaptureControllersPresent { get; set; }
    public bool IsExclusiveCaptureProfilePresent { get; set; }
}
