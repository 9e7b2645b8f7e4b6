/*
 * Describes one gamepad model for the mapping layer: its controller type, numeric service code,
 * icon and image names, and a table from each GamepadButton slot to a display label and icon name.
 * Each read of Buttons builds the table anew from a literal dictionary of this pad's buttons plus
 * the entries of the LeftStick group. Slots left out of the literal, such as BUTTON_7, BUTTON_9,
 * BUTTON_10 and BUTTON_13, have no entry, and no right-stick group is merged.
 */
using System.Collections.Generic;
using System.Linq;
using JalraLia.NET.Common.Localization;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Infrastructure.SupportedControllers.Base;
using reWASDCommon.Infrastructure.SupportedControllers.Buttons;
using reWASDCommon.Infrastructure.SupportedControllers.Groups;

namespace reWASDCommon.Infrastructure.SupportedControllers
{
    internal class SwitchOnlineN64 : SupportedGamepad
    {
        public override ControllerTypeEnum ControllerType => ControllerTypeEnum.SwitchOnlineN64;
        public override uint ServiceControllerType => 56; // WAIR_CONTROLLER_NINTENDO_SWITCH_ONLINE_N64

        public override string Icon => "MiniGamepadSwitchOnlineN64";
        /// <summary>
        /// Derived from Icon, so the Bluetooth variant resolves to
        /// "MiniGamepadSwitchOnlineN64Bluetooth", and renaming Icon renames both.
        /// </summary>
        public override string IconBT => Icon + "Bluetooth";
        public override string Image => "GamepadSwitchOnlineN64";

        /// <summary>
        /// Expression-bodied, so every read builds a new dictionary and calls
        /// DTLocalization.GetString again, and caller edits to the result are not kept. BUTTON_1 to
        /// BUTTON_4 use the same string ids as the D-pad down, right, left and up entries (11048,
        /// 11050, 11049, 11047), matching their icon names. ToDictionary throws on a repeated key,
        /// so LeftStick must not yield a slot already listed here, because Union only drops pairs
        /// whose key and value both compare equal.
        /// </summary>
        public override Dictionary<GamepadButton, SupportedGamepadButton> Buttons =>
            new Dictionary<GamepadButton, SupportedGamepadButton>
                {
                    {GamepadButton.BUTTON_1, new SupportedGamepadButton(DTLocalization.GetString(11048), "IcoGSON64BtnDown")},
                    {GamepadButton.BUTTON_2, new SupportedGamepadButton(DTLocalization.GetString(11050), "IcoGSON64BtnRight")},
                    {GamepadButton.BUTTON_3, new SupportedGamepadButton(DTLocalization.GetString(11049), "IcoGSON64BtnLeft")},
                    {GamepadButton.BUTTON_4, new SupportedGamepadButton(DTLocalization.GetString(11047), "IcoGSON64BtnUp")},
                    {GamepadButton.BUTTON_5, new SupportedGamepadButton("L", "IcoGSON64BtnL")},
                    {GamepadButton.BUTTON_6, new SupportedGamepadButton("R", "IcoGSON64BtnR")},
                    {GamepadButton.BUTTON_8, new SupportedGamepadButton(DTLocalization.GetString(11681), "IcoGSON64BtnStart")}, // Start, Game
                    {GamepadButton.BUTTON_11, new SupportedGamepadButton(DTLocalization.GetString(11684), "IcoNSBtnHome")}, // Home
                    {GamepadButton.BUTTON_12, new SupportedGamepadButton(DTLocalization.GetString(11687), "IcoNSBtnCapture")}, // Capture
                    {GamepadButton.BUTTON_14, new SupportedGamepadButton("B", "IcoNSBtnB")},
                    {GamepadButton.BUTTON_15, new SupportedGamepadButton("A", "IcoNSBtnA")},
                    {GamepadButton.BTN_LEFT_TRIGGER, new SupportedGamepadButton("Z", "IcoGSON64BtnZ")},
                    {GamepadButton.BTN_RIGHT_TRIGGER, new SupportedGamepadButton("ZR", "IcoGSON64BtnZR")},
                    {GamepadButton.BTN_DPAD_UP, new SupportedGamepadButton(DTLocalization.GetString(11047), "IcoXBDPADUp")},
                    {GamepadButton.BTN_DPAD_DOWN, new SupportedGamepadButton(DTLocalization.GetString(11048), "IcoXBDPADDown")},
                    {GamepadButton.BTN_DPAD_LEFT, new SupportedGamepadButton(DTLocalization.GetString(11049), "IcoXBDPADLeft")},
                    {GamepadButton.BTN_DPAD_RIGHT, new SupportedGamepadButton(DTLocalization.GetString(11050), "IcoXBDPADRight")}
                }
                .Union(new LeftStick().Buttons)
                .ToDictionary(k => k.Key, v => v.Value);
    }
}
