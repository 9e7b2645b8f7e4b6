/*
 * Abstract base giving each serialized event a Type, which derived classes set through the
 * constructor.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace reWASDCommon.Network.HTTP.DataTransferObjects.Events;

[JsonObject(MemberSerialization.OptOut)]
public abstract class BaseEvent
{
    /// <summary>
    /// Type is written as the enum member's name, not its number.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public EventType Type { get; set; }

    public BaseEvent(EventType type)
    {
        Type = type;
    }
}
