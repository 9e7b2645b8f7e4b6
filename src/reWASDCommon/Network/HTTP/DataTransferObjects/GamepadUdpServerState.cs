/*
 * Reports the UDP server's pad list and its status: whether it is running, enabled in preferences,
 * has an exception or is reserved, and its port.
 */
using System.Collections.Generic;
using reWASDCommon.Infrastructure.UDP;

namespace reWASDCommon.Network.HTTP.DataTransferObjects;

using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptOut)]
public class GamepadUdpServerState
{
    public List<PadMeta> PadList { get; set; }
    public bool IsUdpRunning { get; set; }
    public bool IsUdpEnabledInPreferences { get; set; }
    public bool IsUdpServerHasException { get; set; }
    public bool IsUdpReserved { get; set; }
    public int Port { get; set; }

}
