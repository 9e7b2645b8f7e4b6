/*
 * Kinds of system event, written to JSON by member name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace reWASDCommon.Network.HTTP.DataTransferObjects.Events.System;

[JsonConverter(typeof(StringEnumConverter))]
public enum SystemEventType
{
    Heartbeat,
    InputLanguage,
    LockedKeys,
}
