/*
 * Describes one gamepad model to the rest of the program through constant overrides: its enum
 * type, a numeric service type, icon and image resource names, and the table of buttons it exposes
 * with display labels and icon keys. Only the button table is assembled at run time, by merging a
 * literal table with the shared left-stick and right-stick groups.
 */
using JalraLia.NET.Common.Localization;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Infrastructure.SupportedControllers.Base;
using reWASDCommon.Infrastructure.SupportedControllers.Buttons;
using reWASDCommon.Infrastructure.SupportedControllers.Groups;
using System.Collections.Generic;
using System.Linq;

namespace reWASDCommon.Infrastructure.SupportedControllers
{
    /// <summary>
    /// The class has no fields; every member is an override that returns a constant or a freshly
    /// built value.
    /// </summary>
    class RazerWolverine2 : SupportedGamepad
    {
        public override ControllerTypeEnum ControllerType => ControllerTypeEnum.RazerWolverine2;
        /// <summary>
        /// A fixed number that is not computed from ControllerType, so changing one leaves the
        /// other as it was.
        /// </summary>
        public override uint ServiceControllerType => 5;
        public override string Icon => "MiniGamepadRazerWolverineV2";
        /// <summary>
        /// The Bluetooth icon name is an empty string here, whereas Sensor returns null for the
        /// same property.
        /// </summary>
        public override string IconBT => "";
        public override string Image => "GamepadRazerWolverineV2";

        /// <summary>
        /// The table is rebuilt on every read. Each caller gets its own dictionary and button
        /// objects, and labels are fetched from DTLocalization again each time.
        /// </summary>
        public override Dictionary<GamepadButton, SupportedGamepadButton> Buttons
        {
            get
            {
                // The literal covers face, shoulder, view, menu, stick-click, guide, share, d-pad
                // and trigger entries, and has no BUTTON_12. Trigger zone entries pass a second
                // icon key naming the trigger side; for example, the left low zone uses UriZoneLow
                // plus UriZoneLowLT. Union then appends the stick groups' pairs and drops only
                // pairs that are equal as whole key/value pairs. ToDictionary throws
                // ArgumentException if a key still appears twice, so the stick groups must not
                // reuse keys listed here.
                return new Dictionary<GamepadButton, SupportedGamepadButton>
                {
                    { GamepadButton.BUTTON_1, new SupportedGamepadButton("A", "IcoXbBtnA") },
                    { GamepadButton.BUTTON_2, new SupportedGamepadButton("B", "IcoXbBtnB") },
                    { GamepadButton.BUTTON_3, new SupportedGamepadButton("X", "IcoXbBtnX") },
                    { GamepadButton.BUTTON_4, new SupportedGamepadButton("Y", "IcoXbBtnY") },
                    { GamepadButton.BUTTON_5, new SupportedGamepadButton(DTLocalization.GetString(11816), "IcoXbBtnLB") },
                    { GamepadButton.BUTTON_6, new SupportedGamepadButton(DTLocalization.GetString(11818), "IcoXbBtnRB") },
                    { GamepadButton.BUTTON_7, new SupportedGamepadButton(DTLocalization.GetString(11046), "IcoXbBtnView") },
                    { GamepadButton.BUTTON_8, new SupportedGamepadButton(DTLocalization.GetString(11680), "IcoXbBtnMenu") },
                    { GamepadButton.BUTTON_9, new SupportedGamepadButton(DTLocalization.GetString(11683), "IcoXBLThumb") },
                    { GamepadButton.BUTTON_10, new SupportedGamepadButton(DTLocalization.GetString(11683), "IcoXBRThumb") },

                    { GamepadButton.BUTTON_11, new SupportedGamepadButton("Xbox", "IcoXbButton") },

                    { GamepadButton.BUTTON_13, new SupportedGamepadButton(DTLocalization.GetString(11677), "IcoSSBtnShare") },

                    { GamepadButton.BTN_DPAD_UP, new SupportedGamepadButton(DTLocalization.GetString(11047), "IcoXBDPADUp") },
                    { GamepadButton.BTN_DPAD_DOWN, new SupportedGamepadButton(DTLocalization.GetString(11048), "IcoXBDPADDown") },
                    { GamepadButton.BTN_DPAD_LEFT, new SupportedGamepadButton(DTLocalization.GetString(11049), "IcoXBDPADLeft") },
                    { GamepadButton.BTN_DPAD_RIGHT, new SupportedGamepadButton(DTLocalization.GetString(11050), "IcoXBDPADRight") },

                    { GamepadButton.BTN_LEFT_TRIGGER, new SupportedGamepadButton(DTLocalization.GetString(11817), "IcoXbBtnLT") },
                    { GamepadButton.BTN_LEFT_TRIGGER_LOW, new SupportedGamepadButton(DTLocalization.GetString(11697), "UriZoneLow","UriZoneLowLT")},
                    { GamepadButton.BTN_LEFT_TRIGGER_MED, new SupportedGamepadButton(DTLocalization.GetString(11704), "UriZoneMed","UriZoneMedLT")},
                    { GamepadButton.BTN_LEFT_TRIGGER_HIGH, new SupportedGamepadButton(DTLocalization.GetString(11711), "UriZoneHigh","UriZoneHighLT")},

                    { GamepadButton.BTN_RIGHT_TRIGGER, new SupportedGamepadButton(DTLocalization.GetString(11819), "IcoXbBtnRT") },
                    { GamepadButton.BTN_RIGHT_TRIGGER_LOW, new SupportedGamepadButton(DTLocalization.GetString(11699), "UriZoneLow","UriZoneLowRT") },
                    { GamepadButton.BTN_RIGHT_TRIGGER_MED, new SupportedGamepadButton(DTLocalization.GetString(11706), "UriZoneMed","UriZoneMedRT") },
                    { GamepadButton.BTN_RIGHT_TRIGGER_HIGH, new SupportedGamepadButton(DTLocalization.GetString(11713), "UriZoneHigh","UriZoneHighRT") },
                }
                    .Union(new LeftStick().Buttons)
                    .Union(new RightStick().Buttons)
                    .ToDictionary(k => k.Key, v => v.Value);
            }
        }

    }
}
