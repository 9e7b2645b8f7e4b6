/*
 * Base for timed macro steps: it holds a duration with its step, minimum and maximum, all
 * serialized under fixed JSON names. The constructor stores the values as passed, defaulting to
 * step 10, minimum 10 and maximum UInt32.MaxValue.
 */
using System;
using Newtonsoft.Json;

namespace XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding;

[JsonObject(MemberSerialization.OptIn)]
public abstract class BaseDurationMacro : BaseMacro
{
    public BaseDurationMacro() { }

    public BaseDurationMacro(uint duration, uint step = 10, uint minDuration = 10, uint maxDuration = UInt32.MaxValue) 
    {
        Duration = duration;
        MinDuration = minDuration;
        MaxDuration = maxDuration;
        Step = step;
    }

    [JsonProperty("Duration")]
    public uint Duration { get; set; }

    [JsonProperty("MinDuration")]
    public uint MinDuration { get; set; }

    [JsonProperty("MaxDuration")]
    public uint MaxDuration { get; set; }

    [JsonProperty("Step")]
    public uint Step { get; set; }
}
