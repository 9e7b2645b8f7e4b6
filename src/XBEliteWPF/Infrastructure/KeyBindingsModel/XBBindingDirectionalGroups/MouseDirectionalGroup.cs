/*
 * Fits the mouse movement buttons into an analog directional group with four directions and three
 * zones, with fixed default zone values. It adds two checks of whether any zone button has a
 * virtual mapping. Both checks read HostCollection from the base class at call time, so they
 * reflect the bindings as they stand when asked, not when the group was built.
 */
using System.Linq;
using Newtonsoft.Json;
using reWASDCommon.Infrastructure.Enums;

namespace XBEliteWPF.Infrastructure.KeyBindingsModel.XBBindingDirectionalGroups
{
    /// <summary>
    /// The mouse movement seen as a stick.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class MouseDirectionalGroup : BaseDirectionalAnalogGroup
    {
        public MouseDirectionalGroup(BaseXBBindingCollection baseHostCollection)
            : base(baseHostCollection)
        {
        }

        public override string GroupLabel => "Mouse";

        public override GamepadButton LeftDirection => GamepadButton.BTN_MOUSE_LEFT;
        public override GamepadButton UpDirection => GamepadButton.BTN_MOUSE_UP;
        public override GamepadButton RightDirection => GamepadButton.BTN_MOUSE_RIGHT;
        public override GamepadButton DownDirection => GamepadButton.BTN_MOUSE_DOWN;

        public override GamepadButton LowZone => GamepadButton.BTN_MOUSE_LOW;
        public override GamepadButton MedZone => GamepadButton.BTN_MOUSE_MED;
        public override GamepadButton HighZone => GamepadButton.BTN_MOUSE_HIGH;
        public override GamepadButton LowZoneUp => GamepadButton.BTN_MOUSE_LOW_UP;
        public override GamepadButton LowZoneDown => GamepadButton.BTN_MOUSE_LOW_DOWN;
        public override GamepadButton LowZoneLeft => GamepadButton.BTN_MOUSE_LOW_LEFT;
        public override GamepadButton LowZoneRight => GamepadButton.BTN_MOUSE_LOW_RIGHT;
        public override GamepadButton MedZoneUp => GamepadButton.BTN_MOUSE_MED_UP;
        public override GamepadButton MedZoneDown => GamepadButton.BTN_MOUSE_MED_DOWN;
        public override GamepadButton MedZoneLeft => GamepadButton.BTN_MOUSE_MED_LEFT;
        public override GamepadButton MedZoneRight => GamepadButton.BTN_MOUSE_MED_RIGHT;
        public override GamepadButton HighZoneUp => GamepadButton.BTN_MOUSE_HIGH_UP;
        public override GamepadButton HighZoneDown => GamepadButton.BTN_MOUSE_HIGH_DOWN;
        public override GamepadButton HighZoneLeft => GamepadButton.BTN_MOUSE_HIGH_LEFT;
        public override GamepadButton HighZoneRight => GamepadButton.BTN_MOUSE_HIGH_RIGHT;

        /// <summary>
        /// Low and medium defaults are both 100 on each axis, and only the high zone differs. X and
        /// Y match at every level.
        /// </summary>
        public override ushort DefaultXLow => 100;
        public override ushort DefaultYLow => 100;
        public override ushort DefaultXMed => 100;
        public override ushort DefaultYMed => 100;
        public override ushort DefaultXHigh => 16000;
        public override ushort DefaultYHigh => 16000;

        /// <summary>
        /// Contains is tested before the indexer, so only buttons the host collection holds are
        /// read. Any returns true at the first button whose binding has a virtual mapping on some
        /// activator, and false when none has.
        /// </summary>
        private bool IsAnyVirtualMappingPresent(params GamepadButton[] buttons) =>
            buttons.Any(b => HostCollection.Contains(b) && HostCollection[b].IsAnyActivatorVirtualMappingPresent);

        /// <summary>
        /// Looks only at the three whole-zone buttons, not at the plain directions or the per-zone
        /// direction buttons.
        /// </summary>
        public bool IsAnyZoneAllowedVirtualMappingPresent => IsAnyVirtualMappingPresent(LowZone, MedZone, HighZone);

        /// <summary>
        /// Covers the twelve zone-and-direction buttons, from LowZoneUp through HighZoneRight. The
        /// three whole-zone buttons are left to the check above.
        /// </summary>
        public bool IsAnyZoneDirectionalVirtualMappingPresent => IsAnyVirtualMappingPresent(LowZoneUp, LowZoneDown, LowZoneLeft, LowZoneRight,
            MedZoneUp, MedZoneDown, MedZoneLeft, MedZoneRight, HighZoneUp, HighZoneDown, HighZoneLeft, HighZoneRight);
    }
}
