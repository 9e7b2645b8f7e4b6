/*
 * Part of the static MacroCompiler class, holding helpers the compiler uses to build controller
 * profiles and trace what it produced. One group edits a uint remap bitmask passed by ref: a
 * single checked set/reset/test core accepts only seven known flags, and per-flag wrappers call
 * into it, while the raw-sticks flag is ORed in directly. Other helpers copy stick or touchpad
 * deflection points into lists or into a flat per-gamepad array, decide which gamepad buttons to
 * skip for a given controller type, map buttons to trigger slots, and set per-controller bits in
 * the hidden or exclusive masks. The remaining methods build readable strings from button
 * descriptions and from device or feature bitmasks for trace output.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using BelsaZo;
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.Utils.ExtensionMethods;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Utils;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.ExternalDeviceRelations;
using XBEliteWPF.Utils;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtilModel;
using XBEliteWPF.Utils.Wrappers;

namespace reWASDCommon.MacroCompilers
{
    static public partial class MacroCompiler
    {
        /// <summary>
        /// Builds a new list from the first four horizontal points and only reads deflectionPoints.
        /// HorizontalPoint must hold at least four entries, or indexing throws. With a dead zone
        /// the list gets five points: a leading flat point, then the four originals with travel
        /// distances squeezed into the range from deadZone up to the full deflection. Without one,
        /// the list holds four verbatim copies.
        /// </summary>
        public static List<JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT> PrepareDeflectionPointsForCompiler(ref JALRALIA_GAMEPAD_STICK_DEFLECTION deflectionPoints, bool applyDeadzone = false, ushort deadZone = 0)
        {
            var localDeflectionPoints = new List<JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT>();
            JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT deflectionPoint;
            const int touchPadSidesCount = 4;
            const int maxDeflection = 32768;
            // All three conditions must hold for rescaling. Only the first point's NewValue is
            // tested, so a curve that already outputs 0 at its first point is copied unchanged
            // even when a dead zone is requested.
            if (applyDeadzone && deadZone > 0 && deflectionPoints.HorizontalPoint[0].NewValue != 0)
            {
                deflectionPoint = new JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT();
                deflectionPoint.NewValue = 0;
                // The leading point keeps the output at 0 until travel reaches deadZone, so the
                // dead zone is part of the curve itself.
                deflectionPoint.TravelDistance = deadZone;
                localDeflectionPoints.Add(deflectionPoint);
                
                for (var i = 0; i < touchPadSidesCount; i++)
                {
                    deflectionPoint = new JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT();
                    deflectionPoint.NewValue = deflectionPoints.HorizontalPoint[i].NewValue;
                    // Linear rescale of the original travel into the span past the dead zone, in
                    // integer arithmetic. Example: deadZone 4096 and travel 16384 give 4096 +
                    // 16384 * 28672 / 32768 = 4096 + 14336 = 18432. A travel of 0 maps to 4096.
                    deflectionPoint.TravelDistance = (ushort)(deadZone + deflectionPoints.HorizontalPoint[i].TravelDistance * (maxDeflection - deadZone) / maxDeflection);
                    localDeflectionPoints.Add(deflectionPoint);
                }
            }
            else
            {
                // No dead zone is applied here: travel distances and values pass through
                // unchanged.
                for (var i = 0; i < touchPadSidesCount; i++)
                {
                    deflectionPoint = new JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT();
                    deflectionPoint.NewValue = deflectionPoints.HorizontalPoint[i].NewValue;
                    deflectionPoint.TravelDistance = deflectionPoints.HorizontalPoint[i].TravelDistance;
                    localDeflectionPoints.Add(deflectionPoint);
                }
            }

            return localDeflectionPoints;
        }

        /// <summary>
        /// ORs the flag in only when it equals exactly one of the seven listed remap flags. A
        /// combined mask or any other value, STICKS_RAW included, leaves destination untouched
        /// without any error.
        /// </summary>
        private static void SetRemapFlag(ref uint destination, uint flag)
        {
            if (flag != (uint) REWASD_REMAP_FLAG.REWASD_REMAP_FLAG_BUTTONS
                && flag != (uint) REWASD_REMAP_FLAG.REWASD_REMAP_FLAG_TRIGGERS
                && flag != (uint) REWASD_REMAP_FLAG.REWASD_REMAP_FLAG_STICKS
                && flag != (uint) REWASD_REMAP_FLAG.REWASD_REMAP_FLAG_MOTORS
                && flag != (uint) REWASD_REMAP_FLAG.REWASD_REMAP_FLAG_LEDS
                && flag != (uint) REWASD_REMAP_FLAG.REWASD_REMAP_FLAG_LOCK_PADDLES
                && flag != (uint) REWASD_REMAP_FLAG.REWASD_REMAP_FLAG_TOUCHPAD)
                return;

            destination |= flag;
        }

        /// <summary>
        /// Clears the flag with the same seven-flag check as SetRemapFlag. Bits outside the flag
        /// are kept, and an unlisted flag value changes nothing.
        /// </summary>
        private static void ResetRemapFlag(ref uint destination, uint flag)
        {
            if (flag != (uint) REWASD_REMAP_FLAG.REWASD_REMAP_FLAG_BUTTONS
                && flag != (uint) REWASD_REMAP_FLAG.REWASD_REMAP_FLAG_TRIGGERS
                && flag != (uint) REWASD_REMAP_FLAG.REWASD_REMAP_FLAG_STICKS
                && flag != (uint) REWASD_REMAP_FLAG.REWASD_REMAP_FLAG_MOTORS
                && flag != (uint) REWASD_REMAP_FLAG.REWASD_REMAP_FLAG_LEDS
                && flag != (uint) REWASD_REMAP_FLAG.REWASD_REMAP_FLAG_LOCK_PADDLES
                && flag != (uint) REWASD_REMAP_FLAG.REWASD_REMAP_FLAG_TOUCHPAD)
                return;

            // Clearing goes through IsRemapFlagPresent, so the bit is only cleared when it is
            // currently set.
            if (IsRemapFlagPresent(ref destination, flag))
                destination &= ~flag;
        }

        /// <summary>
        /// An unlisted flag reports false even when its bits are set in destination. For a listed
        /// flag, Convert.ToBoolean turns any non-zero AND result into true.
        /// </summary>
        private static bool IsRemapFlagPresent(ref uint destination, uint flag)
        {
            if (flag != (uint) REWASD_REMAP_FLAG.REWASD_REMAP_FLAG_BUTTONS
                && flag != (uint) REWASD_REMAP_FLAG.REWASD_REMAP_FLAG_TRIGGERS
                && flag != (uint) REWASD_REMAP_FLAG.REWASD_REMAP_FLAG_STICKS
                && flag != (uint) REWASD_REMAP_FLAG.REWASD_REMAP_FLAG_MOTORS
                && flag != (uint) REWASD_REMAP_FLAG.REWASD_REMAP_FLAG_LEDS
                && flag != (uint) REWASD_REMAP_FLAG.REWASD_REMAP_FLAG_LOCK_PADDLES
                && flag != (uint) REWASD_REMAP_FLAG.REWASD_REMAP_FLAG_TOUCHPAD)
                return false;

            return Convert.ToBoolean(destination & flag);
        }

        /// <summary>
        /// Tests each of the seven listed flags in turn and stops at the first one found. A mask
        /// that holds only STICKS_RAW or other unlisted bits returns false.
        /// </summary>
        private static bool IsAnyRemapFlagPresent(ref uint destination)
        {
            return IsRemapFlagPresent(ref destination, (uint)REWASD_REMAP_FLAG.REWASD_REMAP_FLAG_BUTTONS) ||
                   IsRemapFlagPresent(ref destination, (uint)REWASD_REMAP_FLAG.REWASD_REMAP_FLAG_TRIGGERS) ||
                   IsRemapFlagPresent(ref destination, (uint)REWASD_REMAP_FLAG.REWASD_REMAP_FLAG_STICKS) ||
                   IsRemapFlagPresent(ref destination, (uint)REWASD_REMAP_FLAG.REWASD_REMAP_FLAG_MOTORS) ||
                   IsRemapFlagPresent(ref destination, (uint)REWASD_REMAP_FLAG.REWASD_REMAP_FLAG_LEDS) ||
                   IsRemapFlagPresent(ref destination, (uint)REWASD_REMAP_FLAG.REWASD_REMAP_FLAG_LOCK_PADDLES) ||
                   IsRemapFlagPresent(ref destination, (uint)REWASD_REMAP_FLAG.REWASD_REMAP_FLAG_TOUCHPAD);
        }

        /// <summary>
        /// The single-flag testers below only fix the flag argument; each passes destination by ref
        /// to IsRemapFlagPresent, which reads it without changing it.
        /// </summary>
        private static bool IsRemapFlagButtonsPresent(ref uint destination)
        {
            return IsRemapFlagPresent(ref destination, (uint) REWASD_REMAP_FLAG.REWASD_REMAP_FLAG_BUTTONS);
        }

        private static bool IsRemapFlagTriggersPresent(ref uint destination)
        {
            return IsRemapFlagPresent(ref destination, (uint) REWASD_REMAP_FLAG.REWASD_REMAP_FLAG_TRIGGERS);
        }

        private static bool IsRemapFlagSticksPresent(ref uint destination)
        {
            return IsRemapFlagPresent(ref destination, (uint) REWASD_REMAP_FLAG.REWASD_REMAP_FLAG_STICKS);
        }

        private static bool IsRemapFlagMotorsPresent(ref uint destination)
        {
            return IsRemapFlagPresent(ref destination, (uint) REWASD_REMAP_FLAG.REWASD_REMAP_FLAG_MOTORS);
        }

        public static bool IsRemapFlagLedsPresent(ref uint destination)
        {
            return IsRemapFlagPresent(ref destination, (uint) REWASD_REMAP_FLAG.REWASD_REMAP_FLAG_LEDS);
        }

        private static bool IsRemapFlagTouchpadPresent(ref uint destination)
        {
            return IsRemapFlagPresent(ref destination, (uint) REWASD_REMAP_FLAG.REWASD_REMAP_FLAG_TOUCHPAD);
        }

        /// <summary>
        /// The Change* helpers choose SetRemapFlag or ResetRemapFlag by value, so a true/false
        /// setting can be applied in one call.
        /// </summary>
        private static void ChangeRemapFlagButtons(ref uint destination, bool value)
        {
            if (value)
                SetRemapFlag(ref destination, (uint) REWASD_REMAP_FLAG.REWASD_REMAP_FLAG_BUTTONS);
            else
                ResetRemapFlag(ref destination, (uint) REWASD_REMAP_FLAG.REWASD_REMAP_FLAG_BUTTONS);
        }

        private static void ChangeRemapFlagTriggers(ref uint destination, bool value)
        {
            if (value)
                SetRemapFlag(ref destination, (uint) REWASD_REMAP_FLAG.REWASD_REMAP_FLAG_TRIGGERS);
            else
                ResetRemapFlag(ref destination, (uint) REWASD_REMAP_FLAG.REWASD_REMAP_FLAG_TRIGGERS);
        }

        private static void ChangeRemapFlagSticks(ref uint destination, bool value)
        {
            if (value)
                SetRemapFlag(ref destination, (uint) REWASD_REMAP_FLAG.REWASD_REMAP_FLAG_STICKS);
            else
                ResetRemapFlag(ref destination, (uint) REWASD_REMAP_FLAG.REWASD_REMAP_FLAG_STICKS);
        }

        private static void ChangeRemapFlagMotors(ref uint destination, bool value)
        {
            if (value)
                SetRemapFlag(ref destination, (uint) REWASD_REMAP_FLAG.REWASD_REMAP_FLAG_MOTORS);
            else
                ResetRemapFlag(ref destination, (uint) REWASD_REMAP_FLAG.REWASD_REMAP_FLAG_MOTORS);
        }

        private static void ChangeRemapFlagLeds(ref uint destination, bool value)
        {
            if (value)
                SetRemapFlag(ref destination, (uint) REWASD_REMAP_FLAG.REWASD_REMAP_FLAG_LEDS);
            else
                ResetRemapFlag(ref destination, (uint) REWASD_REMAP_FLAG.REWASD_REMAP_FLAG_LEDS);
        }
        
        private static void ChangeRemapFlagLockPaddles(ref uint destination, bool value)
        {
            if (value)
                SetRemapFlag(ref destination, (uint) REWASD_REMAP_FLAG.REWASD_REMAP_FLAG_LOCK_PADDLES);
            else
                ResetRemapFlag(ref destination, (uint) REWASD_REMAP_FLAG.REWASD_REMAP_FLAG_LOCK_PADDLES);
        }
        
        private static void ChangeRemapFlagTouchpad(ref uint destination, bool value)
        {
            if (value)
                SetRemapFlag(ref destination, (uint) REWASD_REMAP_FLAG.REWASD_REMAP_FLAG_TOUCHPAD);
            else
                ResetRemapFlag(ref destination, (uint) REWASD_REMAP_FLAG.REWASD_REMAP_FLAG_TOUCHPAD);
        }

        public static void SetRemapFlagButtons(ref uint destination)
        {
            ChangeRemapFlagButtons(ref destination, true);
        }

        private static void ResetRemapFlagButtons(ref uint destination)
        {
            ChangeRemapFlagButtons(ref destination, false);
        }

        public static void SetRemapFlagTriggers(ref uint destination)
        {
            ChangeRemapFlagTriggers(ref destination, true);
        }

        private static void ResetRemapFlagTriggers(ref uint destination)
        {
            ChangeRemapFlagTriggers(ref destination, false);
        }

        public static void SetRemapFlagSticks(ref uint destination)
        {
            ChangeRemapFlagSticks(ref destination, true);
        }

        /// <summary>
        /// Writes the raw-sticks bit directly, because SetRemapFlag would drop it as an unlisted
        /// flag. The regular STICKS bit is not changed.
        /// </summary>
        public static void SetRemapFlagSticksRaw(ref uint destination)
        {
            destination |= (uint) REWASD_REMAP_FLAG.REWASD_REMAP_FLAG_STICKS_RAW;
        }

        private static void ResetRemapFlagSticks(ref uint destination)
        {
            ChangeRemapFlagSticks(ref destination, false);
        }

        public static void SetRemapFlagMotors(ref uint destination)
        {
            ChangeRemapFlagMotors(ref destination, true);
        }

        public static void ResetRemapFlagMotors(ref uint destination)
        {
            ChangeRemapFlagMotors(ref destination, false);
        }

        public static void SetRemapFlagLeds(ref uint destination)
        {
            ChangeRemapFlagLeds(ref destination, true);
        }

        public static void ResetRemapFlagLeds(ref uint destination)
        {
            ChangeRemapFlagLeds(ref destination, false);
        }
        
        private static void SetRemapFlagLockPaddles(ref uint destination)
        {
            ChangeRemapFlagLockPaddles(ref destination, true);
        }

        public static void ResetRemapFlagLockPaddles(ref uint destination)
        {
            ChangeRemapFlagLockPaddles(ref destination, false);
        }

        private static void SetRemapFlagTouchpad(ref uint destination)
        {
            ChangeRemapFlagTouchpad(ref destination, true);
        }

        private static void ResetRemapFlagTouchpad(ref uint destination)
        {
            ChangeRemapFlagTouchpad(ref destination, false);
        }

        /// <summary>
        /// Takes the shared button description and strips a leading "button " prefix. On
        /// controllers with a Sony-style touchpad or an engine touchpad, buttons 13 to 16 are
        /// renamed to the four touchpad quadrants. Here 13 and 14 are the upper halves and 15 and
        /// 16 the lower halves, left and right.
        /// </summary>
        private static string GetGamepadButtonDescriptionForTrace(JALRALIA_GAMEPAD_BUTTON button, ControllerTypeEnum controllerType)
        {
            var result = XBUtils.GetGamepadButtonDescription(button, controllerType);
            if (result.StartsWith("button "))
                result = result.Remove(0, "button ".Length);
            
            if (controllerType.IsGamepadWithSonyTouchpad() || controllerType.IsEngineControllerWithTouchpad())
            {
                if (button == JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadButton13)
                    result = "Left upper touchpad";

                if (button == JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadButton15)
                    result = "Left lower touchpad";

                if (button == JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadButton14)
                    result = "Right upper touchpad";

                if (button == JALRALIA_GAMEPAD_BUTTON.JalraLiaGamepadButton16)
                    result = "Right lower touchpad";
            }

            return result;
        }

        /// <summary>
        /// INVALID yields an empty string, so trace lines show nothing for it. Any other value uses
        /// its enum description.
        /// </summary>
        private static string GetGamepadButtonDescriptionForTrace(VirtualGlobalAnalogButtonEnum analogButton)
        {
            if (analogButton == VirtualGlobalAnalogButtonEnum.INVALID)
                return "";
            
            return EnumExtensions.TryGetDescription(analogButton);
        }

        // Without a controller type the button's own description is used.
        private static string GetGamepadButtonDescriptionForTrace(GamepadButton button)
        {
            return XBUtils.GetGamepadButtonDescription(button);
        }

        /// <summary>
        /// Tries the virtual global analog mapping first and the controller-specific button index
        /// second, with isTiltMode passed to both checks. If neither is valid, it returns an empty
        /// string. The index is cast to JALRALIA_GAMEPAD_BUTTON so the touchpad renaming overload
        /// applies.
        /// </summary>
        private static string GetGamepadButtonDescriptionForTrace(GamepadButton button, ControllerTypeEnum controllerType, bool isTiltMode = false)
        {
            if (IsVirtualGlobalAnalogEnumValid(button, isTiltMode))
                return GetGamepadButtonDescriptionForTrace(GetVirtualGlobalAnalogEnum(button, isTiltMode));
            if (IsGamepadButtonIndexValid(button, controllerType, isTiltMode, false))
                return GetGamepadButtonDescriptionForTrace((JALRALIA_GAMEPAD_BUTTON)GetGamepadButtonIndex(button, controllerType, isTiltMode, false, false), controllerType);

            return "";
        }

        /// <summary>
        /// Appends a name, each with a leading space, for every detected-device bit that is set.
        /// The order is fixed by these checks, not by bit position. Example: a mask with the DS4
        /// and Keyboard bits gives " DS4 Keyboard". A mask with none of these bits gives an empty
        /// string.
        /// </summary>
        private static string GetDeviceStatFlags(ulong deviceStatFlags)
        {
            var result = "";
            if (Convert.ToBoolean(deviceStatFlags & (ulong)DEVICE_STAT_FLAG.DETECTED_XBOX360)) result += " Xbox360";
            if (Convert.ToBoolean(deviceStatFlags & (ulong)DEVICE_STAT_FLAG.DETECTED_XBOXONE)) result += " XboxOne";
            if (Convert.ToBoolean(deviceStatFlags & (ulong)DEVICE_STAT_FLAG.DETECTED_XBOXELITE)) result += " XboxElite";
            if (Convert.ToBoolean(deviceStatFlags & (ulong)DEVICE_STAT_FLAG.DETECTED_DS4)) result += " DS4";
            if (Convert.ToBoolean(deviceStatFlags & (ulong)DEVICE_STAT_FLAG.DETECTED_DUALSENSE)) result += " DualSense";
            if (Convert.ToBoolean(deviceStatFlags & (ulong)DEVICE_STAT_FLAG.DETECTED_DS3)) result += " DS3";
            if (Convert.ToBoolean(deviceStatFlags & (ulong)DEVICE_STAT_FLAG.DETECTED_NAV)) result += " Nav";
            if (Convert.ToBoolean(deviceStatFlags & (ulong)DEVICE_STAT_FLAG.DETECTED_SWITCHPRO)) result += " SwitchPro";
            if (Convert.ToBoolean(deviceStatFlags & (ulong)DEVICE_STAT_FLAG.DETECTED_JOYCON)) result += " JoyCon";
            if (Convert.ToBoolean(deviceStatFlags & (ulong)DEVICE_STAT_FLAG.DETECTED_STADIA)) result += " Stadia";
            if (Convert.ToBoolean(deviceStatFlags & (ulong)DEVICE_STAT_FLAG.DETECTED_LOGITECH)) result += " Logitech";
            if (Convert.ToBoolean(deviceStatFlags & (ulong)DEVICE_STAT_FLAG.DETECTED_STEAM)) result += " Steam";
            if (Convert.ToBoolean(deviceStatFlags & (ulong)DEVICE_STAT_FLAG.DETECTED_GAMECUBE)) result += " GameCube";
            if (Convert.ToBoolean(deviceStatFlags & (ulong)DEVICE_STAT_FLAG.DETECTED_AZERON)) result += " Azeron";
            if (Convert.ToBoolean(deviceStatFlags & (ulong)DEVICE_STAT_FLAG.DETECTED_NVIDIASHIELD)) result += " NvidiaShield";
            if (Convert.ToBoolean(deviceStatFlags & (ulong)DEVICE_STAT_FLAG.DETECTED_ANDROID)) result += " Android";
            if (Convert.ToBoolean(deviceStatFlags & (ulong)DEVICE_STAT_FLAG.DETECTED_SNES)) result += " Snes";
            if (Convert.ToBoolean(deviceStatFlags & (ulong)DEVICE_STAT_FLAG.DETECTED_GENERIC)) result += " Generic";
            if (Convert.ToBoolean(deviceStatFlags & (ulong)DEVICE_STAT_FLAG.DETECTED_DUALANALOG)) result += " DualAnalog";
            if (Convert.ToBoolean(deviceStatFlags & (ulong)DEVICE_STAT_FLAG.DETECTED_WII)) result += " Wii";
            if (Convert.ToBoolean(deviceStatFlags & (ulong)DEVICE_STAT_FLAG.DETECTED_FLYDIGI)) result += " Flydigi";
            if (Convert.ToBoolean(deviceStatFlags & (ulong)DEVICE_STAT_FLAG.DETECTED_NSO)) result += " NSO";
            if (Convert.ToBoolean(deviceStatFlags & (ulong)DEVICE_STAT_FLAG.DETECTED_HAPTICENGINE)) result += " Engine";
            if (Convert.ToBoolean(deviceStatFlags & (ulong)DEVICE_STAT_FLAG.DETECTED_RAZERWOLVERINE2)) result += " RazerWolverine2";
            if (Convert.ToBoolean(deviceStatFlags & (ulong)DEVICE_STAT_FLAG.DETECTED_GAMESIR)) result += " GameSir";
            if (Convert.ToBoolean(deviceStatFlags & (ulong)DEVICE_STAT_FLAG.DETECTED_HORI)) result += " Hori";
            if (Convert.ToBoolean(deviceStatFlags & (ulong)DEVICE_STAT_FLAG.DETECTED_KEYBOARD)) result += " Keyboard";
            if (Convert.ToBoolean(deviceStatFlags & (ulong)DEVICE_STAT_FLAG.DETECTED_MOUSE)) result += " Mouse";
            
            return result;
        }

        public static void PrintDeviceStatFlagsStatistics(ulong deviceStatFlags)
        {
        }

        /// <summary>
        /// Same pattern as GetDeviceStatFlags. Every name carries a leading space, which
        /// PrintStatistics relies on when it writes "features" directly before this result.
        /// </summary>
        private static string GetFeatureFlags(uint featureFlags)
        {
            var result = "";
            if (Convert.ToBoolean(featureFlags & (uint)FEATURE_FLAGS.FEATURE_FORCE_VIRTUAL_GAMEPAD)) result += " VirtualGamepadOnly";
            if (Convert.ToBoolean(featureFlags & (uint)FEATURE_FLAGS.FEATURE_FORCE_VIRTUAL_BTGAMEPAD)) result += " VirtualBTGamepadOnly";
            if (Convert.ToBoolean(featureFlags & (uint)FEATURE_FLAGS.FEATURE_ADVANCED_MAPPING)) result += " AdvancedMapping";
            if (Convert.ToBoolean(featureFlags & (uint)FEATURE_FLAGS.FEATURE_COMBO)) result += " Combo";
            if (Convert.ToBoolean(featureFlags & (uint)FEATURE_FLAGS.FEATURE_RAPID_FIRE)) result += " RapidFire";
            if (Convert.ToBoolean(featureFlags & (uint)FEATURE_FLAGS.FEATURE_SLOTS_CHANGER)) result += " Slots";
            if (Convert.ToBoolean(featureFlags & (uint)FEATURE_FLAGS.FEATURE_BASIC_CONFIG)) result += " Basic";
            if (Convert.ToBoolean(featureFlags & (uint)FEATURE_FLAGS.FEATURE_MOBILE_CONTROLLER)) result += " MobileController";

            return result;
        }

        /// <summary>
        /// Writes one trace line per compiled macro. Each button shows as
        /// ButtonAndFlags/ControllerMask in four-digit hex, so 0x12 and 0x1 print as
        /// "0x0012/0x0001". Flags print as two-digit hex. Feature names follow "features" with
        /// their own leading space.
        /// </summary>
        private static void PrintStatistics(REWASD_BUTTON_MACRO buttonMacro, uint macroCounter, int modeIndex, string sourceResult)
        {
            string buttons = string.Join(" ", buttonMacro.Buttons.Select(x => $"0x{x.ButtonAndFlags:X4}/0x{x.ControllerMask:X4}"));
            Tracer.TraceWrite($"Macro {macroCounter} [Layer {modeIndex}] {sourceResult}: press {buttonMacro.PressMacro}, " +
                              $"release {buttonMacro.ReleaseMacro}, buttons {buttons}, flags 0x{buttonMacro.Flags:X2}, " +
                              $"vars {buttonMacro.MaxVarNumber}, delay {buttonMacro.MacroDelay}, features{GetFeatureFlags(buttonMacro.FeatureFlags)}", false);
        }

        /// <summary>
        /// When featureFlags is exactly BASIC_CONFIG or exactly FORCE_VIRTUAL_GAMEPAD, the new flag
        /// replaces it; otherwise the new flag is ORed in. Example: BASIC_CONFIG plus COMBO gives
        /// COMBO alone, while COMBO plus RAPID_FIRE gives both. If either of those two flags is
        /// already combined with another bit, it is kept.
        /// </summary>
        private static void SetFeatureFlags(ref uint featureFlags, uint newFlag)
        {
            if (featureFlags == (uint) FEATURE_FLAGS.FEATURE_BASIC_CONFIG ||
                featureFlags == (uint) FEATURE_FLAGS.FEATURE_FORCE_VIRTUAL_GAMEPAD)
                featureFlags = newFlag;
            else
                featureFlags |= newFlag;
        }

        /// <summary>
        /// True when either physical trackpad may be used on this controller type. Trackpad 2 is
        /// only allowed on Steam types, so for other types this reduces to the trackpad 1 check.
        /// </summary>
        private static bool IsAnyTrackPadAllowed(ControllerTypeEnum controllerType)
        {
            return IsTrackPad1Allowed(controllerType) || IsTrackPad2Allowed(controllerType);
        }

        /// <summary>
        /// Trackpad 1 covers Steam controllers, Sony-style touchpads, the Hori mini DualShock 4,
        /// the 2015 NVIDIA Shield controller and engine controllers with a touchpad.
        /// </summary>
        private static bool IsTrackPad1Allowed(ControllerTypeEnum controllerType)
        {
            return controllerType.IsAnySteam() || controllerType.IsGamepadWithSonyTouchpad() || controllerType.IsHoriMiniDualshock4() || controllerType.IsNVidiaShield2015() || controllerType.IsEngineControllerWithTouchpad();
        }

        private static bool IsTrackPad2Allowed(ControllerTypeEnum controllerType)
        {
            return controllerType.IsAnySteam();
        }

        /// <summary>
        /// Controllers that Steam's extended controller support takes over: Xbox, PlayStation and
        /// Switch Pro pads.
        /// </summary>
        private static bool IsProfileCareAboutSteam(ControllerTypeEnum controllerType)
        {
            return controllerType.IsXBOX() || controllerType.IsSony() || controllerType.IsNintendoSwitchPro();
        }

        /// <summary>
        /// Finds the first relation, in collection order, whose game name and config name match
        /// exactly and whose controller IDs form the same set as the non-zero entries of
        /// controllerIds. A null argument, an empty array or an array of all zeros returns null.
        /// </summary>
        private static ExternalDeviceRelation GetExternalDeviceRelation(
            ObservableCollection<ExternalDeviceRelation> externalDeviceRelationsCollection, string gameName, string configName, ulong[] controllerIds)
        {
            if (controllerIds == null || externalDeviceRelationsCollection == null)
                return null;

            if (controllerIds.Length == 0 || controllerIds.All(x => x == 0))
                return null;

            // Zeros are dropped before comparing, so [5, 0, 7] matches a stored [7, 5], because
            // order is ignored. A stored [5, 5] does not match, since 7 is missing from it even
            // though the lengths are equal.
            ulong[] compareIdsArray = controllerIds.Where(x => x != 0).ToArray();
            return externalDeviceRelationsCollection.FirstOrDefault(item => item.GameName == gameName
                                                                            && item.ConfigName == configName
                                                                            && item.ControllerIds != null
                                                                            && item.ControllerIds.Length == compareIdsArray.Length
                                                                            && !item.ControllerIds.Except(compareIdsArray).Any()
                                                                            && !compareIdsArray.Except(item.ControllerIds).Any()
                );
        }

        /// <summary>
        /// Returns true when the button should be left out of analysis for this controller. The
        /// rules run in order and the first match wins; false means the button is analysed. Tilt
        /// directions, mouse-stick and mouse-scroll entries are always skipped.
        /// </summary>
        private static bool SkipAnalyzeGamepadButton(GamepadButton gamepadButton, byte controllerIndex, ControllerTypeEnum controllerType, bool controllerAnalogTriggersPresent, bool controllerGyroPresent, bool isTiltMode, bool joyconPair, bool isClone)
        {
            if (gamepadButton.IsTiltDirection()) return true;
            if (gamepadButton.IsMouseStick()) return true;
            if (gamepadButton.IsMouseScroll()) return true;
            if (!controllerGyroPresent && gamepadButton.IsAnyGyroTiltDirection()) return true;
            if (isTiltMode && (gamepadButton.IsGyroLean() || gamepadButton.IsGyroLeanZone())) return true;
            // Evaluates as (gyro tilt direction & joyconPair) && isClone && controllerIndex > 0.
            // In a cloned Joy-Con pair, only the first controller keeps gyro tilt directions.
            if (gamepadButton.IsAnyGyroTiltDirection() & joyconPair && isClone && controllerIndex > 0) return true;
            // A single Joy-Con keeps only the buttons present on its own side.
            if (controllerType.IsNintendoSwitchJoyConL() && !gamepadButton.IsJoyConLeftContainsButton()) return true;
            if (controllerType.IsNintendoSwitchJoyConR() && !gamepadButton.IsJoyConRightContainsButton()) return true;
            if (controllerType.IsSteam() && gamepadButton.IsRightStick()) return true;
            // Trackpad pressure zones are analysed only on the Steam Deck. Touchpad diagonals are
            // dropped for Sony-style and engine touchpads.
            if (gamepadButton.IsAnyPhysicalTrackPadPressureZone() && !controllerType.IsSteamDeck()) return true;
            if (controllerType.IsGamepadWithSonyTouchpad() || controllerType.IsEngineControllerWithTouchpad())
                if (gamepadButton.IsPhysicalTrack1DiagonalDirection()) return true;
            if (!IsTrackPad1Allowed(controllerType) && gamepadButton.IsPhysicalTrackPad1()) return true;
            if (!IsTrackPad2Allowed(controllerType) && gamepadButton.IsPhysicalTrackPad2()) return true;
            if (controllerType.IsIpega() && gamepadButton == GamepadButton.BUTTON_11) return true;
            // Full-pull trigger presses are analysed only on Steam and GameCube controllers.
            // Trigger zones also need analog triggers to be present.
            if (gamepadButton.IsAnyTriggerFullPullPress() && !controllerType.IsAnySteam() && !controllerType.IsGameCube()) return true;
            if (!controllerAnalogTriggersPresent && gamepadButton.IsAnyTriggerZone()) return true;
            if (gamepadButton.IsDS3AnalogZone() && !controllerType.IsSonyDS3()) return true;
            if (controllerType.IsSNES() && gamepadButton.IsAnyStickZone()) return true;
            // Additional-stick buttons are analysed only on the Flydigi Apex 2. Flydigi gyro tilt
            // is skipped while tilt mode is on.
            if (gamepadButton.IsAdditionalStick() && !controllerType.IsFlydigiApex2()) return true;
            if (controllerType.IsFlydigi() && gamepadButton.IsGyroTilt() && isTiltMode) return true;
            return false;
        }

        /// <summary>
        /// Exactly four macro commands count as trigger commands: get, mask, unmask and absolute
        /// virtual trigger.
        /// </summary>
        public static bool IsTriggerCommand(REWASD_MACRO_COMMAND command)
        {
            if (command == REWASD_MACRO_COMMAND.m_get_trigger) return true;
            if (command == REWASD_MACRO_COMMAND.m_unmask_trigger) return true;
            if (command == REWASD_MACRO_COMMAND.m_mask_trigger) return true;
            if (command == REWASD_MACRO_COMMAND.m_virtual_trigger_abs) return true;

            return false;
        }
        
        /// <summary>
        /// Overload for a raw command byte. It casts the byte to the enum without range checking,
        /// and any unlisted value returns false.
        /// </summary>
        public static bool IsTriggerCommand(byte command)
        {
            return IsTriggerCommand((REWASD_MACRO_COMMAND) command);
        }

        /// <summary>
        /// Maps the trigger buttons to slots 0 and 1. BUTTON_1 to BUTTON_6 map to upper and lower
        /// button slots on the left and right sides, and the four D-pad directions map to the Z
        /// slots. Any other button returns 0.
        /// </summary>
        public static int GetTriggerIndex(GamepadButton gamepadButton)
        {
            if (gamepadButton.IsLeftTrigger()) return (int)GAMEPAD_TRIGGER.GAMEPAD_TRIGGER_0;
            if (gamepadButton.IsRightTrigger()) return (int)GAMEPAD_TRIGGER.GAMEPAD_TRIGGER_1;
            if (gamepadButton == GamepadButton.BUTTON_1) return (int)GAMEPAD_TRIGGER.GAMEPAD_TRIGGER_RIGHT_FIRST_UPPER_BUTTON;
            if (gamepadButton == GamepadButton.BUTTON_2) return (int)GAMEPAD_TRIGGER.GAMEPAD_TRIGGER_RIGHT_FIRST_LOWER_BUTTON;
            if (gamepadButton == GamepadButton.BUTTON_3) return (int)GAMEPAD_TRIGGER.GAMEPAD_TRIGGER_LEFT_FIRST_UPPER_BUTTON;
            if (gamepadButton == GamepadButton.BUTTON_4) return (int)GAMEPAD_TRIGGER.GAMEPAD_TRIGGER_LEFT_FIRST_LOWER_BUTTON;
            if (gamepadButton == GamepadButton.BUTTON_5) return (int)GAMEPAD_TRIGGER.GAMEPAD_TRIGGER_RIGHT_SECOND_UPPER_BUTTON;
            if (gamepadButton == GamepadButton.BUTTON_6) return (int)GAMEPAD_TRIGGER.GAMEPAD_TRIGGER_RIGHT_SECOND_LOWER_BUTTON;
            if (gamepadButton == GamepadButton.BTN_DPAD_DOWN) return (int)GAMEPAD_TRIGGER.GAMEPAD_TRIGGER_Z_DOWN;
            if (gamepadButton == GamepadButton.BTN_DPAD_UP) return (int)GAMEPAD_TRIGGER.GAMEPAD_TRIGGER_Z_UP;
            if (gamepadButton == GamepadButton.BTN_DPAD_LEFT) return (int)GAMEPAD_TRIGGER.GAMEPAD_TRIGGER_Z_LEFT;
            if (gamepadButton == GamepadButton.BTN_DPAD_RIGHT) return (int)GAMEPAD_TRIGGER.GAMEPAD_TRIGGER_Z_RIGHT;

            return 0;
        }

        public static int GetLeftTriggerIndex()
        {
            return GetTriggerIndex(GamepadButton.BTN_LEFT_TRIGGER);
        }

        public static int GetRightTriggerIndex()
        {
            return GetTriggerIndex(GamepadButton.BTN_RIGHT_TRIGGER);
        }

        /// <summary>
        /// The High performance setting gives period 0x02 and every other setting gives 0x04. The
        /// units are decided by whatever consumes the value.
        /// </summary>
        public static byte GetVirtualTimerPeriod(Performance performance)
        {
            byte result = 0x04;
            if (performance == Performance.High) result = 0x02;
            return result;
        }

        /// <summary>
        /// Currently returns the same values as GetVirtualTimerPeriod, but it is a separate method,
        /// so gyro tilt timing can differ without touching the general timer.
        /// </summary>
        public static byte GetGyroTiltVirtualTimerPeriod(Performance performance)
        {
            byte result = 0x04;
            if (performance == Performance.High) result = 0x02;
            return result;
        }

        /// <summary>
        /// Sets exactly one bit, 1 &lt;&lt; controllerIndex, in either ExclusiveControllersMask or
        /// HiddenControllersMask, and never both. Non-gamepad types leave the profile untouched.
        /// Example: controllerIndex 3 sets 0x0008. Both masks are 16-bit, so only indices 0 to 15
        /// land inside them.
        /// </summary>
        public static void FillHiddenControllersMask(
            ref REWASD_CONTROLLER_PROFILE controllerProfile, 
            ulong id,
            byte controllerIndex, 
            ControllerTypeEnum controllerType, 
            bool exclusiveHideXboxOrEliteGamepad, 
            List<Tuple<ulong, SimpleDeviceInfo>> simpleDeviceInfoList = null, 
            ulong authControllerId = 0
        ) {
            if ( !controllerType.IsGamepad())
                return;

            var exclusiveController = false;
            if (simpleDeviceInfoList != null)
            {
                // Exclusive mode requires four things: the device list is supplied, and either
                // exclusive hiding is requested or this id is the auth controller. The type must
                // also be Xbox Elite or One, and Windows must be 10 or higher. Finally, this id
                // must appear in the device list. Otherwise the controller is hidden instead.
                if ((exclusiveHideXboxOrEliteGamepad || authControllerId == id)
                    && controllerType.IsXboxEliteOrOne()
                    && UtilsNative.IsWindows10OrHigher())
                    if (simpleDeviceInfoList.Exists(x => x.Item1 == id))
                        exclusiveController = true;
            }

            if (exclusiveController)
                controllerProfile.ExclusiveControllersMask |= (ushort)(1 << controllerIndex);
            else
                controllerProfile.HiddenControllersMask |= (ushort)(1 << controllerIndex);
        }

        /// <summary>
        /// Writes the four points into one flat array at offset gamepadIndex * 4. Example:
        /// gamepadIndex 2 fills entries 8 to 11, and the default of 15 fills 60 to 63, so the array
        /// needs at least 64 entries. It returns false if the count is not four, or if an entry
        /// would fall past the array end. In the second case, the points before that entry are
        /// already written.
        /// </summary>
        private static bool FillStickSquarenessPoints(ref JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT[] stickSquarenessPoints, IReadOnlyCollection<JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT_Wrapper> horizontalPoints, string traceWriteTag, byte gamepadIndex = 15)
        {
            const int touchPadSidesCount = 4;
            var index = 0;
            if (horizontalPoints.Count != touchPadSidesCount)
                return false;

            var offset = gamepadIndex * touchPadSidesCount;
            foreach (var point in horizontalPoints)
            {
                if ((offset + index) >= stickSquarenessPoints.Length)
                    return false;
                if ((offset + index) < stickSquarenessPoints.Length)
                {
                    // A point that is all zeros is stored with TravelDistance 1 instead of 0,
                    // while its NewValue stays 0.
                    if (point.TravelDistance == 0 && point.NewValue == 0)
                    {
                        stickSquarenessPoints[offset + index].TravelDistance = 1;
                        stickSquarenessPoints[offset + index].NewValue = 0;
                    }
                    else
                    {
                        stickSquarenessPoints[offset + index].TravelDistance = point.TravelDistance;
                        stickSquarenessPoints[offset + index].NewValue = point.NewValue;
                    }
                }

                // The trace shows the incoming point values, not the substituted ones, and is only
                // written when file tracing is on and a tag is given.
                if (Tracer.IsTextFileTraceEnabled && !string.IsNullOrEmpty(traceWriteTag))
                    Tracer.TraceWriteTag(traceWriteTag, $"    [{index}] TravelDistance / NewValue = {point.TravelDistance} / {point.NewValue}", false);
                index++;
            }
            return true;
        }
    }
}
