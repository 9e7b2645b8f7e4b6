/*
 * Stores vibration options. With opt-in serialization, only the fields marked JsonProperty reach
 * the JSON, under names equal to the field names.
 */
using XBEliteWPF.Utils.Extensions;
using Newtonsoft.Json;

namespace reWASDCommon.Infrastructure.KeyBindingsModel;

[JsonObject(MemberSerialization.OptIn)]
public class VibrationSettings
{      
    [JsonProperty("Intensivity")]
    public ushort Intensivity = 100;

    [JsonProperty("InsteadOfMainLeft")]
    public bool InsteadOfMainLeft = false;

    [JsonProperty("InsteadOfMainRight")]
    public bool InsteadOfMainRight = false;

    [JsonProperty("InsteadOfTriggerLeft")]
    public bool InsteadOfTriggerLeft = false;

    [JsonProperty("InsteadOfTriggerRight")]
    public bool InsteadOfTriggerRight = false;

    [JsonProperty("TurnedOn")]
    public bool TurnedOn = true;

    /// <summary>
    /// True only when every field still holds its initializer: Intensivity 100, TurnedOn true, and
    /// all four InsteadOf flags false.
    /// </summary>
    public bool IsDefault()
    {
        return Intensivity == 100
            && TurnedOn
            && InsteadOfMainLeft == false
            && InsteadOfMainRight == false
            && InsteadOfTriggerLeft == false
            && InsteadOfTriggerRight == false;
    }
}
