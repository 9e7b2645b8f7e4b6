/*
 * Describes a config to apply: its file path, the remap bundle, the target gamepad id and the
 * slot, all serialized as JSON properties.
 */
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.Infrastructure;

namespace reWASDCommon.Network.HTTP.DataTransferObjects;

using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptOut)]
public class ConfigApplyInfo
{
    #region Properties

    public string Path { get; set; }
    public EnableRemapBundle Bundle { get; set; }
    public string GamepadId { get; set; }
    public Slot Slot { get; set; }

    #endregion
}
