/*
 * Bundles a path, a gamepad id, a slot and raw amiibo bytes into one JSON body, with every public
 * property serialized.
 */
using reWASDCommon.Infrastructure.Enums;

namespace reWASDCommon.Network.HTTP.DataTransferObjects;

using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptOut)]
public class ApplyAmiiboInfo
{
    #region Properties

    public string Path { get; set; }
    public string GamepadId { get; set; }
    public Slot Slot { get; set; }
    public byte[] AmiiboData { get; set; }

    #endregion
}
