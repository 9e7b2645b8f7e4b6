/*
 * Holds one rumble step of a sequence: the duration kept by the base class plus four motor speeds.
 */
using Newtonsoft.Json;
using reWASDCommon.Infrastructure.Enums;

namespace XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding;

/// <summary>
/// Runs the motors for Duration ms, each at a speed of 0 to 100 percent.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class MacroRumble : BaseDurationMacro
{
    public override MacroItemType MacroItemType => MacroItemType.Rumble;

    /// <summary>
    /// Newtonsoft needs this constructor to deserialize; the speeds stay 0.
    /// </summary>
    public MacroRumble() { }

    public MacroRumble(uint duration, byte motorLeft, byte motorRight, byte triggerLeft, byte triggerRight)
        : base(duration)
    {
        MotorLeft = motorLeft;
        MotorRight = motorRight;
        TriggerLeft = triggerLeft;
        TriggerRight = triggerRight;
    }

    [JsonProperty("MotorLeft")]
    public byte MotorLeft { get; set; }

    [JsonProperty("MotorRight")]
    public byte MotorRight { get; set; }

    [JsonProperty("TriggerLeft")]
    public byte TriggerLeft { get; set; }

    [JsonProperty("TriggerRight")]
    public byte TriggerRight { get; set; }

    /// <summary>
    /// Builds the copy through the full constructor, so Duration and all four speeds carry over.
    /// </summary>
    public override BaseMacro Clone() => new MacroRumble(Duration, MotorLeft, MotorRight, TriggerLeft, TriggerRight);
}
