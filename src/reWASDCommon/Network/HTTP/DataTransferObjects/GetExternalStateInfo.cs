/*
 * Reports external state for a config and a controller: the game, the config name and its virtual
 * gamepad type, the controller id, the slot, the external device, the client and the gamepad auth.
 */
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.ExternalDevices;

namespace reWASDCommon.Network.HTTP.DataTransferObjects;

using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptOut)]
public class GetExternalStateInfo
{
    public string? GameName { get; set; }
    /// <summary>
    /// IsConfigExternal is the only member that is not nullable, so every other part can stay null
    /// when it is absent.
    /// </summary>
    public bool IsConfigExternal { get; set; }
    public VirtualGamepadType? ConfigVirtualGamepadType { get; set; }
    public string? ConfigName { get; set; }
    public string? ControllerId { get; set; }
    public Slot? Slot { get; set; }
    public ExternalDevice? ExternalDevice { get; set; }
    public ExternalClient? ExternalClient { get; set; }
    public GamepadAuth? GamepadAuth { get; set; }
}
