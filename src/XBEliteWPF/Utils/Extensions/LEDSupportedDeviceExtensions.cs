/*
 * Describes LED capabilities for each LEDSupportedDevice: which devices count as gamepads, which
 * allow exclusive access, player, battery and microphone indication, which are monochrome, and
 * which color modes and player LED bit patterns each offers. Every method is a pure lookup on the
 * device value with no shared state, so they can be called in any order. Some build on others, as
 * GetSupportedLEDColorModesColor consults IsMonochromeColor. A device not named in a method takes
 * that method's default branch, which in IsChangeColorOnSlotAndShiftChangeAllowed is true rather
 * than false.
 */
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Infrastructure.LED;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace XBEliteWPF.Utils.Extensions
{
    public static class LEDSupportedDeviceExtensions
    {
        public static bool IsGamepad(this LEDSupportedDevice d)
        {
            return d == LEDSupportedDevice.EngineController || d == LEDSupportedDevice.DualShock4 || d == LEDSupportedDevice.DualSense
                || d == LEDSupportedDevice.DualShock3 || d == LEDSupportedDevice.PS3Navigation || d == LEDSupportedDevice.Steam 
                || d == LEDSupportedDevice.XBoxElite2 || d == LEDSupportedDevice.XBoxOneSX || d == LEDSupportedDevice.Nintendo
                || d == LEDSupportedDevice.NintendoOnline || d == LEDSupportedDevice.Flydigi;
        }

        /// <summary>
        /// Same set as IsGamepad except EngineController, which counts as a gamepad there but gets
        /// false here.
        /// </summary>
        public static bool IsExclusiveLEDAccessAllowed(this LEDSupportedDevice d)
        {
            return d switch
            {
                LEDSupportedDevice.DualShock4 => true,
                LEDSupportedDevice.DualSense => true,
                LEDSupportedDevice.DualShock3 => true,
                LEDSupportedDevice.PS3Navigation => true,
                LEDSupportedDevice.Steam => true,
                LEDSupportedDevice.XBoxElite2 => true,
                LEDSupportedDevice.XBoxOneSX => true,
                LEDSupportedDevice.Nintendo => true,
                LEDSupportedDevice.NintendoOnline => true,
                LEDSupportedDevice.Flydigi => true,
                _ => false,
            };
        }

        public static bool IsPlayerLEDIndicationAllowed(this LEDSupportedDevice d)
        {
            return d switch
            {
                LEDSupportedDevice.DualShock3 => true,
                LEDSupportedDevice.DualSense => true,
                LEDSupportedDevice.NintendoOnline => true,
                LEDSupportedDevice.Nintendo => true,
                _ => false,
            };
        }

        /// <summary>
        /// Only PS3Navigation allows custom player LED indication, and it is not in
        /// IsPlayerLEDIndicationAllowed.
        /// </summary>
        public static bool IsPlayerLEDCustomIndicationAllowed(this LEDSupportedDevice d) => d == LEDSupportedDevice.PS3Navigation;

        public static bool IsBatteryLowIndicationAllowed(this LEDSupportedDevice d)
        {
            return d == LEDSupportedDevice.EngineController || d == LEDSupportedDevice.DualShock4 || d == LEDSupportedDevice.DualShock3 || d == LEDSupportedDevice.DualSense
                || d == LEDSupportedDevice.PS3Navigation || d == LEDSupportedDevice.XBoxElite2 || d == LEDSupportedDevice.XBoxOneSX || d == LEDSupportedDevice.Nintendo
                || d == LEDSupportedDevice.Flydigi;
        }

        /// <summary>
        /// A subset of the low-battery devices: EngineController, DualShock4, DualSense and
        /// Flydigi.
        /// </summary>
        public static bool IsBatteryCriticalIndicationAllowed(this LEDSupportedDevice d)
        {
            return d == LEDSupportedDevice.EngineController || d == LEDSupportedDevice.DualShock4 || d == LEDSupportedDevice.DualSense || d == LEDSupportedDevice.Flydigi;
        }

        public static bool IsBatteryColorIndicationAllowed(this LEDSupportedDevice d)
        {
            return d == LEDSupportedDevice.EngineController || d == LEDSupportedDevice.DualShock4 || d == LEDSupportedDevice.DualSense || d == LEDSupportedDevice.XBoxElite2
                || d == LEDSupportedDevice.XBoxOneSX || d == LEDSupportedDevice.Nintendo || d == LEDSupportedDevice.Flydigi;
        }

        public static bool IsAllowedOnDeviceConnected(this LEDSupportedDevice d) => d == LEDSupportedDevice.Nintendo || d == LEDSupportedDevice.DualShock4 || d == LEDSupportedDevice.DualSense
            || d == LEDSupportedDevice.XBoxOneSX || d == LEDSupportedDevice.XBoxElite2;

        /// <summary>
        /// Works as an opt-out list: every device except DualShock3, PS3Navigation and
        /// NintendoOnline returns true, including enum values not named anywhere in this class.
        /// </summary>
        public static bool IsChangeColorOnSlotAndShiftChangeAllowed(this LEDSupportedDevice d) => d switch
        {
            LEDSupportedDevice.DualShock3 => false,
            LEDSupportedDevice.PS3Navigation => false,
            LEDSupportedDevice.NintendoOnline => false,
            _ => true
        };

        public static bool IsMonochromeColor(this LEDSupportedDevice d)
        {
            return d == LEDSupportedDevice.DualShock3 || d == LEDSupportedDevice.PS3Navigation || d == LEDSupportedDevice.Nintendo || d == LEDSupportedDevice.XBoxOneSX
                || d == LEDSupportedDevice.Steam;
        }

        public static bool HasMicrophoneLed (this LEDSupportedDevice d) => d switch
        {
            LEDSupportedDevice.DualSense => true,
            _ => false
        };

        /// <summary>
        /// Does not check IsMonochromeColor; any device other than Nintendo, whether monochrome or
        /// not, gets White.
        /// </summary>
        public static System.Windows.Media.Color GetMonoChromeBaseColor(this LEDSupportedDevice d) => d switch
        {
            LEDSupportedDevice.Nintendo => Colors.Blue,
            _ => Colors.White
        };

        public static LEDBlinkMode GetBlinkMode(this LEDSupportedDevice d) => d switch
        {
            LEDSupportedDevice.DualShock3 => LEDBlinkMode.Сonsistently,
            _ => LEDBlinkMode.Together
        };

        /// <summary>
        /// Builds the color modes a device's LED offers. Microphone LEDs get the fixed list None,
        /// Solid and Breath, whatever the device. Otherwise the list holds every LEDColorMode value
        /// in the order Enum.GetValues returns them, sorted by underlying value, with Rainbow
        /// removed for monochrome devices. A new list is built on each call, so a caller may change
        /// it without affecting other callers.
        /// </summary>
        public static List<LEDColorMode> GetSupportedLEDColorModesColor(this LEDSupportedDevice d, bool isMicrophone)
        {
            if (isMicrophone)
            {
                return new List<LEDColorMode>() { LEDColorMode.None, LEDColorMode.Solid, LEDColorMode.Breath };
            }
            List<LEDColorMode> ledColorModes = new List<LEDColorMode>(Enum.GetValues(typeof(LEDColorMode)).Cast<LEDColorMode>());
            if (d.IsMonochromeColor())
            {
                ledColorModes.Remove(LEDColorMode.Rainbow);
            }
            return ledColorModes;
        }

        /// <summary>
        /// Maps a zero-based player number to the PlayerLedBits to light, and falls back to None
        /// when the device has no pattern for that number.
        /// </summary>
        public static PlayerLedBits GetPlayerLedIndicators(this LEDSupportedDevice d, int ledNumber)
        {
            PlayerLedBits result = PlayerLedBits.None;
            if(d == LEDSupportedDevice.DualSense)
            {
                // For DualSense the number of lit LEDs is ledNumber + 1: 0 gives Led3 alone, and 3
                // gives four LEDs with Led3 off. Numbers outside 0 to 3 leave None.
                switch(ledNumber)
                {
                    case 0:
                        result = PlayerLedBits.Led3;
                        break;
                    case 1:
                        result = PlayerLedBits.Led2 | PlayerLedBits.Led4;
                        break;
                    case 2:
                        result = PlayerLedBits.Led1 | PlayerLedBits.Led3 | PlayerLedBits.Led5;
                        break;
                    case 3:
                        result = PlayerLedBits.Led1 | PlayerLedBits.Led2 | PlayerLedBits.Led4 | PlayerLedBits.Led5;
                        break;
                }
            }
            else if(d == LEDSupportedDevice.PS3Navigation)
            {
                // PS3Navigation has one player LED pattern: only player 0 lights Led1, and any
                // other number gives None.
                if(ledNumber == 0)
                {
                    result = PlayerLedBits.Led1;
                }
            }
            else
            {
                // Other devices set one bit per player: ledNumber 2 gives 1 << 2 = 4, the
                // PlayerLedBits value with bit 2 set. Numbers of 4 and above give None.
                if(ledNumber < 4)
                {
                    result = (PlayerLedBits)(byte)(1 << ledNumber);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the mask of every player LED a listed device has; devices not listed, such as
        /// DualShock4 and the Xbox models, get None.
        /// </summary>
        public static PlayerLedBits AllPlayerLeds(this LEDSupportedDevice d)
        {
            PlayerLedBits result = PlayerLedBits.None;
            switch(d)
            {
                case LEDSupportedDevice.PS3Navigation:
                    result = PlayerLedBits.Led1;
                    break;
                case LEDSupportedDevice.DualShock3:
                case LEDSupportedDevice.Nintendo:
                case LEDSupportedDevice.NintendoOnline:
                    result = PlayerLedBits.Led1 | PlayerLedBits.Led2 | PlayerLedBits.Led3 | PlayerLedBits.Led4;
                    break;
                case LEDSupportedDevice.DualSense:
                    result = PlayerLedBits.Led1 | PlayerLedBits.Led2 | PlayerLedBits.Led3 | PlayerLedBits.Led4 | PlayerLedBits.Led5;
                    break;
            }
            return result;
        }
    }
}
