/*
 * Binds the right thumbstick's buttons to the slots of a stick directional group: four directions,
 * four diagonals, three zones with four directions each, and a press. Unlike the left stick group,
 * it overrides the default zone values with fixed numbers that are the same on both axes. The
 * constructor only forwards the host binding collection. Opt-in serialization means only members
 * tagged for JSON are written.
 */
using Newtonsoft.Json;
using reWASDCommon.Infrastructure.Enums;

namespace XBEliteWPF.Infrastructure.KeyBindingsModel.XBBindingDirectionalGroups
{
    [JsonObject(MemberSerialization.OptIn)]
    public class RightStickDirectionalGroup : BaseStickDirectionalGroup
    {
        public RightStickDirectionalGroup(BaseXBBindingCollection baseHostCollection)
            : base(baseHostCollection)
        {
        }

        public override string GroupLabel => "Right Stick";

        public override GamepadButton LeftDirection => GamepadButton.BTN_RIGHT_THUMBSTICK_LEFT;
        public override GamepadButton UpDirection => GamepadButton.BTN_RIGHT_THUMBSTICK_UP;
        public override GamepadButton RightDirection => GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT;
        public override GamepadButton DownDirection => GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN;
        /// <summary>
        /// The diagonals are their own buttons, so each can be bound apart from the two directions
        /// it lies between.
        /// </summary>
        public override GamepadButton UpLeft => GamepadButton.BTN_RIGHT_THUMBSTICK_UP_LEFT;
        public override GamepadButton UpRight => GamepadButton.BTN_RIGHT_THUMBSTICK_UP_RIGHT;
        public override GamepadButton DownLeft => GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN_LEFT;
        public override GamepadButton DownRight => GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN_RIGHT;

        /// <summary>
        /// The whole-zone buttons come first, then the four direction buttons for each of the low,
        /// medium and high zones.
        /// </summary>
        public override GamepadButton LowZone => GamepadButton.BTN_RIGHT_THUMBSTICK_LOW;
        public override GamepadButton MedZone => GamepadButton.BTN_RIGHT_THUMBSTICK_MED;
        public override GamepadButton HighZone => GamepadButton.BTN_RIGHT_THUMBSTICK_HIGH;
        public override GamepadButton LowZoneUp => GamepadButton.BTN_RIGHT_THUMBSTICK_LOW_UP;
        public override GamepadButton LowZoneDown => GamepadButton.BTN_RIGHT_THUMBSTICK_LOW_DOWN;
        public override GamepadButton LowZoneLeft => GamepadButton.BTN_RIGHT_THUMBSTICK_LOW_LEFT;
        public override GamepadButton LowZoneRight => GamepadButton.BTN_RIGHT_THUMBSTICK_LOW_RIGHT;
        public override GamepadButton MedZoneUp => GamepadButton.BTN_RIGHT_THUMBSTICK_MED_UP;
        public override GamepadButton MedZoneDown => GamepadButton.BTN_RIGHT_THUMBSTICK_MED_DOWN;
        public override GamepadButton MedZoneLeft => GamepadButton.BTN_RIGHT_THUMBSTICK_MED_LEFT;
        public override GamepadButton MedZoneRight => GamepadButton.BTN_RIGHT_THUMBSTICK_MED_RIGHT;
        public override GamepadButton HighZoneUp => GamepadButton.BTN_RIGHT_THUMBSTICK_HIGH_UP;
        public override GamepadButton HighZoneDown => GamepadButton.BTN_RIGHT_THUMBSTICK_HIGH_DOWN;
        public override GamepadButton HighZoneLeft => GamepadButton.BTN_RIGHT_THUMBSTICK_HIGH_LEFT;
        public override GamepadButton HighZoneRight => GamepadButton.BTN_RIGHT_THUMBSTICK_HIGH_RIGHT;

        /// <summary>
        /// The stick press is the numbered BUTTON_10, while the left stick group uses BUTTON_9 for
        /// the same slot.
        /// </summary>
        public override GamepadButton Click => GamepadButton.BUTTON_10;

        /// <summary>
        /// Each zone uses one value for both X and Y. The three levels rise in equal steps of 8026:
        /// 8689, then 16715, then 24741.
        /// </summary>
        public override ushort DefaultXLow => 8689;
        public override ushort DefaultYLow => 8689;
        public override ushort DefaultXMed => 16715;
        public override ushort DefaultYMed => 16715;
        public override ushort DefaultXHigh => 24741;
        public override ushort DefaultYHigh => 24741;
    }
}
