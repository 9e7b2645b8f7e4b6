/*
 * Defines the right-stick button group, the counterpart of LeftStick, as a map from each
 * right-thumbstick GamepadButton value to a SupportedGamepadButton with a localized label and one
 * or two icon names. The 23 entries follow the same order and grouping as LeftStick: three whole
 * zones, four directions, twelve zone-direction pairs and four diagonals. The map is rebuilt with
 * fresh GetString calls on every read.
 */
using System.Collections.Generic;
using System.Text;
using JalraLia.NET.Common.Localization;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Infrastructure.SupportedControllers.Buttons;

namespace reWASDCommon.Infrastructure.SupportedControllers.Groups
{
    class RightStick : BaseGamepadGroup
    {
        /// <summary>
        /// The two getters are written line for line in parallel, so an entry added or removed here
        /// has no counterpart in LeftStick unless it is added there too.
        /// </summary>
        public override Dictionary<GamepadButton, SupportedGamepadButton> Buttons
        {
            get
            {
                Dictionary<GamepadButton, SupportedGamepadButton> dictionary = new Dictionary<GamepadButton, SupportedGamepadButton>();

                // Zone labels use IDs 11702, 11709 and 11716, each one above LeftStick's 11701,
                // 11708 and 11715, and second names end in RS instead of LS.
                dictionary.Add(GamepadButton.BTN_RIGHT_THUMBSTICK_LOW, new SupportedGamepadButton(DTLocalization.GetString(11702), "UriZoneLow", "UriZoneLowAllRS"));
                dictionary.Add(GamepadButton.BTN_RIGHT_THUMBSTICK_MED, new SupportedGamepadButton(DTLocalization.GetString(11709), "UriZoneMed", "UriZoneMedAllRS"));
                dictionary.Add(GamepadButton.BTN_RIGHT_THUMBSTICK_HIGH, new SupportedGamepadButton(DTLocalization.GetString(11716), "UriZoneHigh", "UriZoneHighAllRS"));
                // Direction labels share IDs 11047 to 11050 with LeftStick; only the icon names
                // differ, IcoXBRStick instead of IcoXBLStick.
                dictionary.Add(GamepadButton.BTN_RIGHT_THUMBSTICK_UP, new SupportedGamepadButton(DTLocalization.GetString(11047), "IcoXBRStickUp"));
                dictionary.Add(GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN, new SupportedGamepadButton(DTLocalization.GetString(11048), "IcoXBRStickDown"));
                dictionary.Add(GamepadButton.BTN_RIGHT_THUMBSTICK_LEFT, new SupportedGamepadButton(DTLocalization.GetString(11049), "IcoXBRStickLeft"));
                dictionary.Add(GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT, new SupportedGamepadButton(DTLocalization.GetString(11050), "IcoXBRStickRight"));
                // Zone-direction entries repeat the zone's label and first icon and differ only in
                // the second name; a repeated GamepadButton key would make Add throw
                // ArgumentException.
                dictionary.Add(GamepadButton.BTN_RIGHT_THUMBSTICK_LOW_UP, new SupportedGamepadButton(DTLocalization.GetString(11702), "UriZoneLow", "UriZoneLowUpRS"));
                dictionary.Add(GamepadButton.BTN_RIGHT_THUMBSTICK_LOW_DOWN, new SupportedGamepadButton(DTLocalization.GetString(11702), "UriZoneLow", "UriZoneLowDownRS"));
                dictionary.Add(GamepadButton.BTN_RIGHT_THUMBSTICK_LOW_LEFT, new SupportedGamepadButton(DTLocalization.GetString(11702), "UriZoneLow", "UriZoneLowLeftRS"));
                dictionary.Add(GamepadButton.BTN_RIGHT_THUMBSTICK_LOW_RIGHT, new SupportedGamepadButton(DTLocalization.GetString(11702), "UriZoneLow", "UriZoneLowRightRS"));
                dictionary.Add(GamepadButton.BTN_RIGHT_THUMBSTICK_MED_UP, new SupportedGamepadButton(DTLocalization.GetString(11709), "UriZoneMed", "UriZoneMedUpRS"));
                dictionary.Add(GamepadButton.BTN_RIGHT_THUMBSTICK_MED_DOWN, new SupportedGamepadButton(DTLocalization.GetString(11709), "UriZoneMed", "UriZoneMedDownRS"));
                dictionary.Add(GamepadButton.BTN_RIGHT_THUMBSTICK_MED_LEFT, new SupportedGamepadButton(DTLocalization.GetString(11709), "UriZoneMed", "UriZoneMedLeftRS"));
                dictionary.Add(GamepadButton.BTN_RIGHT_THUMBSTICK_MED_RIGHT, new SupportedGamepadButton(DTLocalization.GetString(11709), "UriZoneMed", "UriZoneMedRightRS"));
                dictionary.Add(GamepadButton.BTN_RIGHT_THUMBSTICK_HIGH_UP, new SupportedGamepadButton(DTLocalization.GetString(11716), "UriZoneHigh", "UriZoneHighUpRS"));
                dictionary.Add(GamepadButton.BTN_RIGHT_THUMBSTICK_HIGH_DOWN, new SupportedGamepadButton(DTLocalization.GetString(11716), "UriZoneHigh", "UriZoneHighDownRS"));
                dictionary.Add(GamepadButton.BTN_RIGHT_THUMBSTICK_HIGH_LEFT, new SupportedGamepadButton(DTLocalization.GetString(11716), "UriZoneHigh", "UriZoneHighLeftRS"));
                dictionary.Add(GamepadButton.BTN_RIGHT_THUMBSTICK_HIGH_RIGHT, new SupportedGamepadButton(DTLocalization.GetString(11716), "UriZoneHigh", "UriZoneHighRightRS"));
                // The diagonals use exactly LeftStick's label IDs, including the swap of 11889 and
                // 11890 between UP_RIGHT and UP_LEFT; only the final letter of the icon name marks
                // the right stick.
                dictionary.Add(GamepadButton.BTN_RIGHT_THUMBSTICK_UP_LEFT, new SupportedGamepadButton(DTLocalization.GetString(11890), "IcoSStickUp-LeftR"));
                dictionary.Add(GamepadButton.BTN_RIGHT_THUMBSTICK_UP_RIGHT, new SupportedGamepadButton(DTLocalization.GetString(11889), "IcoSStickUp-RightR"));
                dictionary.Add(GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN_LEFT, new SupportedGamepadButton(DTLocalization.GetString(11892), "IcoSStickDown-LeftR")); 
                dictionary.Add(GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN_RIGHT, new SupportedGamepadButton(DTLocalization.GetString(11891), "IcoSStickDown-RightR"));

                return dictionary; 
            }
        }
    }
}
