/*
 * Supplies the third thumbstick's concrete button identifiers and default zone thresholds to the
 * shared stick directional group logic in BaseStickDirectionalGroup. Each override returns a fixed
 * value, so the base class can build the eight directions, the three zones and their per-direction
 * variants without knowing which stick it serves. The only state of its own is a serialized
 * native-mode flag.
 */
using Newtonsoft.Json;
using reWASDCommon.Infrastructure.Enums;

namespace XBEliteWPF.Infrastructure.KeyBindingsModel.XBBindingDirectionalGroups
{
    /// <summary>
    /// With opt-in serialization, Json.NET writes only members carrying JsonProperty; in this class
    /// that is IsNativeMode alone.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class AdditionalStickDirectionalGroup : BaseStickDirectionalGroup
    {
        /// <summary>
        /// The host collection goes straight to the base constructor; nothing else is set up here.
        /// </summary>
        public AdditionalStickDirectionalGroup(BaseXBBindingCollection baseHostCollection)
        : base(baseHostCollection)
        {
        }

        public override string GroupLabel => "Additional Stick";

        public override GamepadButton LeftDirection =>
            GamepadButton.BTN_THUMBSTICK_3_LEFT;
        public override GamepadButton UpDirection =>
            GamepadButton.BTN_THUMBSTICK_3_UP;
        public override GamepadButton RightDirection =>
            GamepadButton.BTN_THUMBSTICK_3_RIGHT;
        public override GamepadButton DownDirection =>
            GamepadButton.BTN_THUMBSTICK_3_DOWN;
        public override GamepadButton UpLeft =>
            GamepadButton.BTN_THUMBSTICK_3_UP_LEFT;
        public override GamepadButton UpRight =>
            GamepadButton.BTN_THUMBSTICK_3_UP_RIGHT;
        public override GamepadButton DownLeft =>
            GamepadButton.BTN_THUMBSTICK_3_DOWN_LEFT;
        public override GamepadButton DownRight =>
            GamepadButton.BTN_THUMBSTICK_3_DOWN_RIGHT;

        public override GamepadButton LowZone =>
            GamepadButton.BTN_THUMBSTICK_3_LOW;
        public override GamepadButton MedZone =>
            GamepadButton.BTN_THUMBSTICK_3_MED;
        public override GamepadButton HighZone =>
            GamepadButton.BTN_THUMBSTICK_3_HIGH;
        public override GamepadButton LowZoneUp =>
            GamepadButton.BTN_THUMBSTICK_3_LOW_UP;
        public override GamepadButton LowZoneDown =>
            GamepadButton.BTN_THUMBSTICK_3_LOW_DOWN;

        public override GamepadButton LowZoneLeft =>
            GamepadButton.BTN_THUMBSTICK_3_LOW_LEFT;
        public override GamepadButton LowZoneRight =>
            GamepadButton.BTN_THUMBSTICK_3_LOW_RIGHT;
        public override GamepadButton MedZoneUp =>
            GamepadButton.BTN_THUMBSTICK_3_MED_UP;
        public override GamepadButton MedZoneDown =>
            GamepadButton.BTN_THUMBSTICK_3_MED_DOWN;

        public override GamepadButton MedZoneLeft =>
            GamepadButton.BTN_THUMBSTICK_3_MED_LEFT;
        public override GamepadButton MedZoneRight =>
        GamepadButton.BTN_THUMBSTICK_3_MED_RIGHT;
        public override GamepadButton HighZoneUp =>
        GamepadButton.BTN_THUMBSTICK_3_HIGH_UP;
        public override GamepadButton HighZoneDown =>
        GamepadButton.BTN_THUMBSTICK_3_HIGH_DOWN;
        public override GamepadButton HighZoneLeft =>
        GamepadButton.BTN_THUMBSTICK_3_HIGH_LEFT;
        public override GamepadButton HighZoneRight =>
        GamepadButton.BTN_THUMBSTICK_3_HIGH_RIGHT;

        /// <summary>
        /// This stick has no press button, so Click yields the empty button value instead of a
        /// thumbstick-press identifier.
        /// </summary>
        public override GamepadButton Click =>
            GamepadButton.BTN_EMPTY;

        /// <summary>
        /// Each zone's X and Y defaults are equal, giving a symmetric threshold, and they rise from
        /// low to medium to high (0x1EA9 &lt; 0x3F1B &lt; 0x5F8D).
        /// </summary>
        public override ushort DefaultXLow =>
            0x1EA9;
        public override ushort DefaultYLow =>
            0x1EA9;
        public override ushort DefaultXMed =>
            0x3F1B;
        public override ushort DefaultYMed =>
            0x3F1B;
        public override ushort DefaultXHigh =>
            0x5F8D;
        public override ushort DefaultYHigh =>
            0x5F8D;

        /// <summary>
        /// Stored under the key "IsNativeMode" and only set or read from outside this class, since
        /// no code here uses it.
        /// </summary>
        [JsonProperty("IsNativeMode")]
        public bool IsNativeMode { get; set; }
    }
}
