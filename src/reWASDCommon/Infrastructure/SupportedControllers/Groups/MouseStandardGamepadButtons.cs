/*
 * Defines the mouse button group, mapping mouse GamepadButton values to SupportedGamepadButton
 * entries with a localized label and one or two icon names. Its layout follows the stick groups:
 * three zones, four directions and twelve zone-direction pairs, then two scroll entries, 21 in
 * all, rebuilt on every read. Unlike the sticks, only the HIGH zone and its four directions get a
 * second icon name.
 */
using System.Collections.Generic;
using System.Text;
using JalraLia.NET.Common.Localization;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Infrastructure.SupportedControllers.Buttons;

namespace reWASDCommon.Infrastructure.SupportedControllers.Groups
{
    class MouseStandardGamepadButtons : BaseGamepadGroup
    {
        public override Dictionary<GamepadButton, SupportedGamepadButton> Buttons
        {
            get
            {
                Dictionary<GamepadButton, SupportedGamepadButton> dictionary = new Dictionary<GamepadButton, SupportedGamepadButton>();

                // LOW and MED pass only a label and one icon, while HIGH also passes
                // UriZoneHighAllMouse, so these three entries use both constructor forms.
                dictionary.Add(GamepadButton.BTN_MOUSE_LOW, new SupportedGamepadButton(DTLocalization.GetString(11718), "UriZoneLow"));
                dictionary.Add(GamepadButton.BTN_MOUSE_MED, new SupportedGamepadButton(DTLocalization.GetString(11719), "UriZoneMed"));
                dictionary.Add(GamepadButton.BTN_MOUSE_HIGH, new SupportedGamepadButton(DTLocalization.GetString(11720), "UriZoneHigh", "UriZoneHighAllMouse"));
                // Direction labels reuse IDs 11047 to 11050 from the stick groups but take
                // mouse-specific icon names.
                dictionary.Add(GamepadButton.BTN_MOUSE_UP, new SupportedGamepadButton(DTLocalization.GetString(11047), "UriKeyScanCodeMouseUp"));
                dictionary.Add(GamepadButton.BTN_MOUSE_DOWN, new SupportedGamepadButton(DTLocalization.GetString(11048), "UriKeyScanCodeMouseDown"));
                dictionary.Add(GamepadButton.BTN_MOUSE_LEFT, new SupportedGamepadButton(DTLocalization.GetString(11049), "UriKeyScanCodeMouseLeft"));
                dictionary.Add(GamepadButton.BTN_MOUSE_RIGHT, new SupportedGamepadButton(DTLocalization.GetString(11050), "UriKeyScanCodeMouseRight"));
                // The four LOW and four MED direction entries are identical to their whole-zone
                // entry in label and icon, so nothing in the entry itself tells BTN_MOUSE_LOW_UP
                // from BTN_MOUSE_LOW_LEFT; only the dictionary key does.
                dictionary.Add(GamepadButton.BTN_MOUSE_LOW_UP, new SupportedGamepadButton(DTLocalization.GetString(11718), "UriZoneLow"));
                dictionary.Add(GamepadButton.BTN_MOUSE_LOW_DOWN, new SupportedGamepadButton(DTLocalization.GetString(11718), "UriZoneLow"));
                dictionary.Add(GamepadButton.BTN_MOUSE_LOW_LEFT, new SupportedGamepadButton(DTLocalization.GetString(11718), "UriZoneLow"));
                dictionary.Add(GamepadButton.BTN_MOUSE_LOW_RIGHT, new SupportedGamepadButton(DTLocalization.GetString(11718), "UriZoneLow"));
                dictionary.Add(GamepadButton.BTN_MOUSE_MED_UP, new SupportedGamepadButton(DTLocalization.GetString(11719), "UriZoneMed"));
                dictionary.Add(GamepadButton.BTN_MOUSE_MED_DOWN, new SupportedGamepadButton(DTLocalization.GetString(11719), "UriZoneMed"));
                dictionary.Add(GamepadButton.BTN_MOUSE_MED_LEFT, new SupportedGamepadButton(DTLocalization.GetString(11719), "UriZoneMed"));
                dictionary.Add(GamepadButton.BTN_MOUSE_MED_RIGHT, new SupportedGamepadButton(DTLocalization.GetString(11719), "UriZoneMed"));
                // HIGH directions add a direction-specific second name, matching the stick groups'
                // pattern.
                dictionary.Add(GamepadButton.BTN_MOUSE_HIGH_UP, new SupportedGamepadButton(DTLocalization.GetString(11720), "UriZoneHigh", "UriZoneHighUpMouse"));
                dictionary.Add(GamepadButton.BTN_MOUSE_HIGH_DOWN, new SupportedGamepadButton(DTLocalization.GetString(11720), "UriZoneHigh", "UriZoneHighDownMouse"));
                dictionary.Add(GamepadButton.BTN_MOUSE_HIGH_LEFT, new SupportedGamepadButton(DTLocalization.GetString(11720), "UriZoneHigh", "UriZoneHighLeftMouse"));
                dictionary.Add(GamepadButton.BTN_MOUSE_HIGH_RIGHT, new SupportedGamepadButton(DTLocalization.GetString(11720), "UriZoneHigh", "UriZoneHighRightMouse"));
                // Scroll entries come last; SCROLL_UP takes label 11754 and SCROLL_DOWN 11753, the
                // reverse of their order here.
                dictionary.Add(GamepadButton.BTN_MOUSE_SCROLL_UP, new SupportedGamepadButton(DTLocalization.GetString(11754), "UriMouseScrollUp"));
                dictionary.Add(GamepadButton.BTN_MOUSE_SCROLL_DOWN, new SupportedGamepadButton(DTLocalization.GetString(11753), "UriMouseScrollDown"));

                return dictionary;
            }
        }
    }
}
