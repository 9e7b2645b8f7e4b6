/*
 * Fits the gyro tilt buttons into an analog directional group: four plain directions, three
 * whole-zone buttons and four direction buttons per zone. It also supplies default zone values
 * that are chosen by IsTiltMode on every read. The same BTN_GYRO_TILT_* buttons serve in both
 * modes, and only the defaults change with the flag. Because the class is marked opt-in for
 * Newtonsoft.Json, only members tagged for serialization are written. IsTiltMode carries no such
 * tag here, so it is not saved with the group.
 */
using Newtonsoft.Json;
using reWASDCommon.Infrastructure.Enums;

namespace XBEliteWPF.Infrastructure.KeyBindingsModel.XBBindingDirectionalGroups
{
    /// <summary>
    /// Gyro directions. In tilt mode the same buttons follow the controller's tilt, with their own
    /// zone defaults.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class GyroTiltDirectionalGroup : BaseDirectionalAnalogGroup
    {
        public GyroTiltDirectionalGroup(BaseXBBindingCollection baseHostCollection)
            : base(baseHostCollection)
        {
        }

        public override string GroupLabel => "Gyro";

        /// <summary>
        /// A plain auto-property with no change notification. Each default getter below reads it at
        /// call time, so flipping it changes every default returned from then on.
        /// </summary>
        public bool IsTiltMode { get; set; }

        public override GamepadButton LeftDirection => GamepadButton.BTN_GYRO_TILT_LEFT;
        public override GamepadButton UpDirection => GamepadButton.BTN_GYRO_TILT_UP;
        public override GamepadButton RightDirection => GamepadButton.BTN_GYRO_TILT_RIGHT;
        public override GamepadButton DownDirection => GamepadButton.BTN_GYRO_TILT_DOWN;

        /// <summary>
        /// Twelve zone-and-direction buttons follow the three whole-zone buttons, one for each
        /// pairing of low, medium or high with up, down, left or right.
        /// </summary>
        public override GamepadButton LowZone => GamepadButton.BTN_GYRO_TILT_LOW;
        public override GamepadButton MedZone => GamepadButton.BTN_GYRO_TILT_MED;
        public override GamepadButton HighZone => GamepadButton.BTN_GYRO_TILT_HIGH;
        public override GamepadButton LowZoneUp => GamepadButton.BTN_GYRO_TILT_LOW_UP;
        public override GamepadButton LowZoneDown => GamepadButton.BTN_GYRO_TILT_LOW_DOWN;
        public override GamepadButton LowZoneLeft => GamepadButton.BTN_GYRO_TILT_LOW_LEFT;
        public override GamepadButton LowZoneRight => GamepadButton.BTN_GYRO_TILT_LOW_RIGHT;
        public override GamepadButton MedZoneUp => GamepadButton.BTN_GYRO_TILT_MED_UP;
        public override GamepadButton MedZoneDown => GamepadButton.BTN_GYRO_TILT_MED_DOWN;
        public override GamepadButton MedZoneLeft => GamepadButton.BTN_GYRO_TILT_MED_LEFT;
        public override GamepadButton MedZoneRight => GamepadButton.BTN_GYRO_TILT_MED_RIGHT;
        public override GamepadButton HighZoneUp => GamepadButton.BTN_GYRO_TILT_HIGH_UP;
        public override GamepadButton HighZoneDown => GamepadButton.BTN_GYRO_TILT_HIGH_DOWN;
        public override GamepadButton HighZoneLeft => GamepadButton.BTN_GYRO_TILT_HIGH_LEFT;
        public override GamepadButton HighZoneRight => GamepadButton.BTN_GYRO_TILT_HIGH_RIGHT;

        /// <summary>
        /// Gyro zones are 50, 4000 and 9000; tilt zones are 500, 16155 and 24461.
        /// </summary>
        public override ushort DefaultXLow => (ushort)(IsTiltMode ? 500 : 50);
        /// <summary>
        /// Each Y default returns its X getter, so both axes always share one value and follow
        /// IsTiltMode together.
        /// </summary>
        public override ushort DefaultYLow => DefaultXLow;
        /// <summary>
        /// The (ushort) cast is needed because a conditional between two int literals has type int.
        /// Every value used fits in ushort's range of 0 to 65535.
        /// </summary>
        public override ushort DefaultXMed => (ushort)(IsTiltMode ? 16155 : 4000);
        public override ushort DefaultYMed => DefaultXMed;
        public override ushort DefaultXHigh => (ushort)(IsTiltMode ? 24461 : 9000);
        public override ushort DefaultYHigh => DefaultXHigh;
    }
}
