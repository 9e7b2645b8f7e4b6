/*
 * Describes one controller for debugging: a numeric type code, a name, feature and connection
 * flags, USB vendor and product ids, and an optional container description.
 */
using reWASDCommon.Infrastructure.Enums;

namespace reWASDCommon.Network.HTTP.DataTransferObjects;

using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptOut)]
public class DebugController
{
    #region Properties

    public uint ControllerType { get; set; }
    public string Name { get; set; }
    public bool IsAnalogTriggers { get; set; }
    public bool IsRumbleTriggers { get; set; }
    public bool IsGyro { get; set; }
    public bool IsBluetooth { get; set; }
    public bool IsInitialized { get; set; }
    public ushort VendorID { get; set; }
    public ushort ProductID { get; set; }
    public string? ContainerDescription { get; set; }
    /// <summary>
    /// The battery fields are nullable, so a controller can be sent with no battery data at all.
    /// </summary>
    public BatteryLevel? BatteryLevel { get; set; }
    public BatteryKind? BatteryKind { get; set; }

    #endregion
}
