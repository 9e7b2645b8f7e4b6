/*
 * Carries a single controller ID string as a JSON body.
 */
namespace reWASDCommon.Network.HTTP.DataTransferObjects;

using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptOut)]
public class ControllerIDInfo
{
    #region Properties

    public string ID { get; set; }

    #endregion
}
