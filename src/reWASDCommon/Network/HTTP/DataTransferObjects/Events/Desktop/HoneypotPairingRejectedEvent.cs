/*
 * Event tagged HoneypotPairingRejected that carries a single 64-bit unsigned MacAddress, which
 * Newtonsoft writes to JSON as a plain number.
 */
using Newtonsoft.Json;

namespace reWASDCommon.Network.HTTP.DataTransferObjects.Events.Desktop;

[JsonObject(MemberSerialization.OptOut)]
public class HoneypotPairingRejectedEvent : BaseEvent
{
    public ulong MacAddress { get; set; }

    public HoneypotPairingRejectedEvent(ulong macAddress) : base(EventType.HoneypotPairingRejected)
    {
        MacAddress = macAddress;
    }

    #region TEST_INSTANCE

    /// <summary>
    /// The sample value lies above long.MaxValue, so it exercises the full unsigned range.
    /// </summary>
    internal static BaseEvent GetTestInstance()
    {
        return new HoneypotPairingRejectedEvent(ulong.MaxValue);
    }

    #endregion
}
