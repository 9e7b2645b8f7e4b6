/*
 * Describes one supported gamepad model to the controller catalogue by overriding SupportedGamepad
 * members: its controller type, a fixed service type number, icon and image resource names, and
 * the table of inputs it exposes. The Buttons table is rebuilt on every read by merging three
 * sources in order: eighteen numbered buttons and four d-pad directions listed here, the LeftStick
 * group's buttons with their real-button link replaced, and the MouseStandardGamepadButtons group.
 * Every entry listed here carries a RealButton built from null, and the d-pad labels come from
 * DTLocalization each time the table is built.
 */
using System.Collections.Generic;
using System.Linq;
using JalraLia.NET.Common.Localization;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Infrastructure.SupportedControllers.Base;
using reWASDCommon.Infrastructure.SupportedControllers.Buttons;
using reWASDCommon.Infrastructure.SupportedControllers.Buttons.VirtualToReal;
using reWASDCommon.Infrastructure.SupportedControllers.Groups;

// ReSharper disable once CheckNamespace
namespace reWASDCommon.Infrastructure.SupportedControllers
{
    /// <summary>
    /// Holds no state of its own; every member is a read-only override, so an instance can be
    /// created freely and asked for its description.
    /// </summary>
    internal class AzeronCyro : SupportedGamepad
    {
        /// <summary>
        /// This enum value links the class to its controller type, so it should not be shared with
        /// another supported controller class.
        /// </summary>
        public override ControllerTypeEnum ControllerType => ControllerTypeEnum.AzeronCyro;

        /// <summary>
        /// A fixed value reported as the service-side controller type; it is returned as is and not
        /// computed from anything else in this class.
        /// </summary>
        public override uint ServiceControllerType => 102;

        public override string Icon => "MiniGamepadAzeronCyro";
        /// <summary>
        /// Returns null rather than an icon name, so code that reads IconBT for this controller has
        /// to cope with a null string.
        /// </summary>
        public override string IconBT => null;
        /// <summary>
        /// Resource key for the large controller picture, kept apart from the small icon named by
        /// Icon.
        /// </summary>
        public override string Image => "GamepadAzeronCyro";

        /// <summary>
        /// Each read builds new LeftStick and MouseStandardGamepadButtons instances and runs new
        /// localization lookups, so callers that need the table often should keep the result. Union
        /// drops an entry only when the whole key/value pair equals one already yielded, so a key
        /// repeated with a different value reaches ToDictionary, which then throws
        /// ArgumentException. The numbered keys jump from BUTTON_10 to BUTTON_13, so BUTTON_11 and
        /// BUTTON_12 are keys only if one of the added groups supplies them. The ToDictionary
        /// result is copied once more into the dictionary that is returned.
        /// </summary>
        public override Dictionary<GamepadButton, SupportedGamepadButton> Buttons => new Dictionary<GamepadButton, SupportedGamepadButton>(
            new Dictionary<GamepadButton, SupportedGamepadButton>
            {
                    {
                        GamepadButton.BUTTON_1,
                        new SupportedGamepadButton(
                            "Button 1", "IcoACBtnButton1", null, false, new RealButton(null)
                        )
                    },
                    {
                        GamepadButton.BUTTON_2,
                        new SupportedGamepadButton(
                            "Button 2", "IcoACBtnButton2", null, false, new RealButton(null)
                        )
                    },
                    {
                        GamepadButton.BUTTON_3,
                        new SupportedGamepadButton(
                            "Button 3", "IcoACBtnButton3", null, false, new RealButton(null)
                        )
                    },
                    {
                        GamepadButton.BUTTON_4,
                        new SupportedGamepadButton(
                            "Button 4", "IcoACBtnButton4", null, false, new RealButton(null)
                        )
                    },
                    {
                        GamepadButton.BUTTON_5,
                        new SupportedGamepadButton(
                            "Button 5", "IcoACBtnButton5", null, false, new RealButton(null)
                        )
                    },
                    {
                        GamepadButton.BUTTON_6,
                        new SupportedGamepadButton(
                            "Button 6", "IcoACBtnButton6", null, false, new RealButton(null)
                        )
                    },
                    {
                        GamepadButton.BUTTON_7,
                        new SupportedGamepadButton(
                            "Button 7", "IcoACBtnButton7", null, false, new RealButton(null)
                        ) 
                    },
                    {
                        GamepadButton.BUTTON_8,
                        new SupportedGamepadButton(
                            "Button 8", "IcoACBtnButton8", null, false, new RealButton(null)
                        )
                    },
                    {
                        GamepadButton.BUTTON_9,
                        new SupportedGamepadButton(
                            "Button 9", "IcoXBLThumb", null, false, new RealButton(null)
                        )
                    },
                    {
                        GamepadButton.BUTTON_10,
                        new SupportedGamepadButton(
                            "Button 10", "IcoABtnButton10", null, false, new RealButton(null)
                        ) 
                    },
                    {
                        GamepadButton.BUTTON_13,
                        new SupportedGamepadButton(
                            "Button 13", "IcoACBtnButton13", null, false, new RealButton(null)
                        )
                    },
                    {
                        GamepadButton.BUTTON_14,
                        new SupportedGamepadButton(
                            "Button 14", "IcoACBtnButton14", null, false, new RealButton(null)
                        )
                    },
                    {
                        GamepadButton.BUTTON_15,
                        new SupportedGamepadButton(
                            "Button 15", "IcoACBtnButton15", null, false, new RealButton(null)
                        )
                    },
                    {
                        GamepadButton.BUTTON_16,
                        new SupportedGamepadButton(
                            "Button 16", "IcoACBtnButton16", null, false, new RealButton(null)
                        )
                    },
                    {
                        GamepadButton.BUTTON_17,
                        new SupportedGamepadButton(
                            "Button 17", "IcoACBtnButton17", null, false, new RealButton(null)
                        )
                    },
                    {
                        GamepadButton.BUTTON_18,
                        new SupportedGamepadButton(
                            "Button 18", "IcoACBtnButton18", null, false, new RealButton(null)
                        )
                    },
                    {
                        GamepadButton.BUTTON_19,
                        new SupportedGamepadButton(
                            "Button 19", "IcoACBtnButton19", null, false, new RealButton(null)
                        )
                    },
                    {
                        GamepadButton.BUTTON_20,
                        new SupportedGamepadButton(
                            "Button 20", "IcoACBtnButton20", null, false, new RealButton(null)
                        )
                    },
                    {
                        GamepadButton.BTN_DPAD_UP,
                        new SupportedGamepadButton(
                            DTLocalization.GetString(11047 /* UP */), "IcoXBDPADUp", null, false, new RealButton(null)
                        )
                    },
                    {
                        GamepadButton.BTN_DPAD_DOWN,
                        new SupportedGamepadButton(
                            DTLocalization.GetString(11048 /* Down */), "IcoXBDPADDown", null, false, new RealButton(null)
                        )
                    },
                    {
                        GamepadButton.BTN_DPAD_LEFT,
                        new SupportedGamepadButton(
                            DTLocalization.GetString(11049 /* Left */), "IcoXBDPADLeft", null, false, new RealButton(null)
                        )
                    },
                    {
                        GamepadButton.BTN_DPAD_RIGHT,
                        new SupportedGamepadButton(
                            DTLocalization.GetString(11050 /* Right */), "IcoXBDPADRight", null, false, new RealButton(null)
                        )
                    }
            }
            .Union(
                new LeftStick()
                    .Buttons
                    .Select(b =>
                        {
                            // Select is deferred, so this assignment runs only when ToDictionary
                            // enumerates the merged sequence. It changes the
                            // SupportedGamepadButton object held by the pair, giving each
                            // left-stick entry the same null-based RealButton as the buttons
                            // listed above.
                            b.Value.RealButton = new RealButton(
                                null
                            );
                            // Returns the same pair it was given, so the key and the button object
                            // pass through unchanged apart from the RealButton replaced above.
                            return b;
                        }
                    )
            )
            .Union(
                new MouseStandardGamepadButtons()
                    .Buttons
            )
            .ToDictionary(k => k.Key, v => v.Value)
        );
    }
}
