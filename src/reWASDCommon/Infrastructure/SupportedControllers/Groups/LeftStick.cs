/*
 * Defines the left-stick button group as a map from each left-thumbstick GamepadButton value to a
 * SupportedGamepadButton holding a localized label and one or two icon resource names. The getter
 * rebuilds the whole map, and looks up every label again through DTLocalization, on each read. The
 * 23 entries fall into three whole zones, four plain directions, twelve zone-direction pairs and
 * four diagonals. RightStick mirrors this layout with its own keys and icons.
 */
using System.Collections.Generic;
using System.Text;
using JalraLia.NET.Common.Localization;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Infrastructure.SupportedControllers.Buttons;

namespace reWASDCommon.Infrastructure.SupportedControllers.Groups
{
    class LeftStick : BaseGamepadGroup
    {
        /// <summary>
        /// Each read allocates a new dictionary and makes 23 GetString calls, so a caller that
        /// edits the result changes only its own copy.
        /// </summary>
        public override Dictionary<GamepadButton, SupportedGamepadButton> Buttons
        {
            get
            {
                Dictionary<GamepadButton, SupportedGamepadButton> dictionary = new Dictionary<GamepadButton, SupportedGamepadButton>();

                // Dictionary.Add throws ArgumentException on a repeated key, so each GamepadButton
                // may appear only once here; the three whole-zone entries pass an icon plus a
                // second name ending in AllLS.
                dictionary.Add(GamepadButton.BTN_LEFT_THUMBSTICK_LOW, new SupportedGamepadButton(DTLocalization.GetString(11701), "UriZoneLow", "UriZoneLowAllLS"));
                dictionary.Add(GamepadButton.BTN_LEFT_THUMBSTICK_MED, new SupportedGamepadButton(DTLocalization.GetString(11708), "UriZoneMed", "UriZoneMedAllLS"));
                dictionary.Add(GamepadButton.BTN_LEFT_THUMBSTICK_HIGH, new SupportedGamepadButton(DTLocalization.GetString(11715), "UriZoneHigh", "UriZoneHighAllLS"));
                // The plain directions take only a label and one icon; their label IDs 11047 to
                // 11050 are also used by RightStick and the mouse group.
                dictionary.Add(GamepadButton.BTN_LEFT_THUMBSTICK_UP, new SupportedGamepadButton(DTLocalization.GetString(11047), "IcoXBLStickUp"));
                dictionary.Add(GamepadButton.BTN_LEFT_THUMBSTICK_DOWN, new SupportedGamepadButton(DTLocalization.GetString(11048), "IcoXBLStickDown"));
                dictionary.Add(GamepadButton.BTN_LEFT_THUMBSTICK_LEFT, new SupportedGamepadButton(DTLocalization.GetString(11049), "IcoXBLStickLeft"));
                dictionary.Add(GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT, new SupportedGamepadButton(DTLocalization.GetString(11050), "IcoXBLStickRight"));
                // Each zone-direction entry reuses its zone's label ID and first icon (here 11701
                // and UriZoneLow, as in the whole-zone LOW entry) and differs only in the second
                // name, so the label alone cannot tell LOW_UP from LOW_DOWN.
                dictionary.Add(GamepadButton.BTN_LEFT_THUMBSTICK_LOW_UP, new SupportedGamepadButton(DTLocalization.GetString(11701), "UriZoneLow", "UriZoneLowUpLS"));
                dictionary.Add(GamepadButton.BTN_LEFT_THUMBSTICK_LOW_DOWN, new SupportedGamepadButton(DTLocalization.GetString(11701), "UriZoneLow", "UriZoneLowDownLS"));
                dictionary.Add(GamepadButton.BTN_LEFT_THUMBSTICK_LOW_LEFT, new SupportedGamepadButton(DTLocalization.GetString(11701), "UriZoneLow", "UriZoneLowLeftLS"));
                dictionary.Add(GamepadButton.BTN_LEFT_THUMBSTICK_LOW_RIGHT, new SupportedGamepadButton(DTLocalization.GetString(11701), "UriZoneLow", "UriZoneLowRightLS"));
                dictionary.Add(GamepadButton.BTN_LEFT_THUMBSTICK_MED_UP, new SupportedGamepadButton(DTLocalization.GetString(11708), "UriZoneMed", "UriZoneMedUpLS"));
                dictionary.Add(GamepadButton.BTN_LEFT_THUMBSTICK_MED_DOWN, new SupportedGamepadButton(DTLocalization.GetString(11708), "UriZoneMed", "UriZoneMedDownLS"));
                dictionary.Add(GamepadButton.BTN_LEFT_THUMBSTICK_MED_LEFT, new SupportedGamepadButton(DTLocalization.GetString(11708), "UriZoneMed", "UriZoneMedLeftLS"));
                dictionary.Add(GamepadButton.BTN_LEFT_THUMBSTICK_MED_RIGHT, new SupportedGamepadButton(DTLocalization.GetString(11708), "UriZoneMed", "UriZoneMedRightLS"));
                dictionary.Add(GamepadButton.BTN_LEFT_THUMBSTICK_HIGH_UP, new SupportedGamepadButton(DTLocalization.GetString(11715), "UriZoneHigh", "UriZoneHighUpLS"));
                dictionary.Add(GamepadButton.BTN_LEFT_THUMBSTICK_HIGH_DOWN, new SupportedGamepadButton(DTLocalization.GetString(11715), "UriZoneHigh", "UriZoneHighDownLS"));
                dictionary.Add(GamepadButton.BTN_LEFT_THUMBSTICK_HIGH_LEFT, new SupportedGamepadButton(DTLocalization.GetString(11715), "UriZoneHigh", "UriZoneHighLeftLS"));
                dictionary.Add(GamepadButton.BTN_LEFT_THUMBSTICK_HIGH_RIGHT, new SupportedGamepadButton(DTLocalization.GetString(11715), "UriZoneHigh", "UriZoneHighRightLS"));
                // Diagonal label IDs run 11889 to 11892 but not in key order: UP_LEFT takes 11890
                // and UP_RIGHT 11889; RightStick uses the same four IDs.
                dictionary.Add(GamepadButton.BTN_LEFT_THUMBSTICK_UP_LEFT, new SupportedGamepadButton(DTLocalization.GetString(11890), "IcoSStickUp-LeftL"));
                dictionary.Add(GamepadButton.BTN_LEFT_THUMBSTICK_UP_RIGHT, new SupportedGamepadButton(DTLocalization.GetString(11889), "IcoSStickUp-RightL"));
                dictionary.Add(GamepadButton.BTN_LEFT_THUMBSTICK_DOWN_LEFT, new SupportedGamepadButton(DTLocalization.GetString(11892), "IcoSStickDown-LeftL")); 
                dictionary.Add(GamepadButton.BTN_LEFT_THUMBSTICK_DOWN_RIGHT, new SupportedGamepadButton(DTLocalization.GetString(11891), "IcoSStickDown-RightL"));

                return dictionary;
            }
        }
    }
}
