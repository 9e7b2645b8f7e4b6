/*
 * Event tagged ExternalDeviceFirmwareOutdated that carries the ExternalDevice being reported;
 * under OptOut, the whole device object is serialized as a nested value.
 */
using Newtonsoft.Json;
using XBEliteWPF.Infrastructure.ExternalDevices;

namespace reWASDCommon.Network.HTTP.DataTransferObjects.Events.Desktop;

[JsonObject(MemberSerialization.OptOut)]
public class ExternalDeviceOutdatedEvent : BaseEvent
{
    public ExternalDevice ExternalDevice { get; set; }

    public ExternalDeviceOutdatedEvent(ExternalDevice externalDevice) : base(EventType.ExternalDeviceFirmwareOutdated)
    {
        ExternalDevice = externalDevice;
    }

    /// <summary>
    /// Sample built around a default-constructed ExternalDevice.
    /// </summary>
    internal static BaseEvent GetTestInstance()
    {
        return new ExternalDeviceOutdatedEvent(new ExternalDevice());
    }
}
