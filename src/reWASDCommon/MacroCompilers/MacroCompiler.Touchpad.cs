using System;
using System.Collections.Generic;
using System.Linq;
using BelsaZo;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtilModel;

namespace reWASDCommon.MacroCompilers
{
    public static partial class MacroCompiler
    {
        // Virtual touchpad coordinates run from 0 to 1920 on X and from 0 to 942 on Y (0 is the
        // top); a finger at 0, 0 is lifted.
        private const ushort TouchpadCenterY = 471;

        /// <summary>
        /// A timed swipe with two fingers side by side, built like the one-finger swipe: both
        /// fingers are placed, then moved a step every 4 ms until the duration is used up, and
        /// lifted at the end. Returns null for a button that is not a two-finger swipe.
        /// </summary>
        static byte[] CompileVirtualGamepadTouchpadSwipeTwoFingers(
            bool breakOnMaskRelease,
            ref List<MaskItemConditionCompiler> maskItemConditions,
            ref List<ControllerTypeEnum> controllerTypeList,
            ref List<Int32> controllerBitmaskList,
            GamepadButton gamepadButton,
            UInt64 swipeDurationInMs = 250,
            Boolean addReturn = false)
        {
            // Vertical swipes keep the fingers at two X positions, horizontal ones at two Y
            // positions; the moving axis travels the same distance as the one-finger swipe.
            switch (gamepadButton)
            {
                case GamepadButton.BTN_TOUCHPAD_SWIPE_TWO_FINGERS_UP:
                    return CompileVirtualGamepadTouchpadTwoFingersMove(breakOnMaskRelease, ref maskItemConditions, ref controllerTypeList, ref controllerBitmaskList,
                        swipeDurationInMs, 640, 754, 1280, 754, 0, -566, 0, -566, addReturn);
                case GamepadButton.BTN_TOUCHPAD_SWIPE_TWO_FINGERS_DOWN:
                    return CompileVirtualGamepadTouchpadTwoFingersMove(breakOnMaskRelease, ref maskItemConditions, ref controllerTypeList, ref controllerBitmaskList,
                        swipeDurationInMs, 640, 188, 1280, 188, 0, 566, 0, 566, addReturn);
                case GamepadButton.BTN_TOUCHPAD_SWIPE_TWO_FINGERS_LEFT:
                    return CompileVirtualGamepadTouchpadTwoFingersMove(breakOnMaskRelease, ref maskItemConditions, ref controllerTypeList, ref controllerBitmaskList,
                        swipeDurationInMs, 1536, 320, 1536, 640, -1152, 0, -1152, 0, addReturn);
                case GamepadButton.BTN_TOUCHPAD_SWIPE_TWO_FINGERS_RIGHT:
                    return CompileVirtualGamepadTouchpadTwoFingersMove(breakOnMaskRelease, ref maskItemConditions, ref controllerTypeList, ref controllerBitmaskList,
                        swipeDurationInMs, 384, 320, 384, 640, 1152, 0, 1152, 0, addReturn);
                default:
                    return null;
            }
        }

        /// <summary>
        /// A timed zoom: for zoom in both fingers start near the centre and move apart, for zoom
        /// out they start apart and move together. Returns null for a button that is not a zoom.
        /// </summary>
        static byte[] CompileVirtualGamepadTouchpadZoom(
            bool breakOnMaskRelease,
            ref List<MaskItemConditionCompiler> maskItemConditions,
            ref List<ControllerTypeEnum> controllerTypeList,
            ref List<Int32> controllerBitmaskList,
            GamepadButton gamepadButton,
            UInt64 zoomDurationInMs = 250,
            Boolean addReturn = false)
        {
            switch (gamepadButton)
            {
                case GamepadButton.BTN_TOUCHPAD_ZOOM_IN:
                    return CompileVirtualGamepadTouchpadTwoFingersMove(breakOnMaskRelease, ref maskItemConditions, ref controllerTypeList, ref controllerBitmaskList,
                        zoomDurationInMs, 800, TouchpadCenterY, 1120, TouchpadCenterY, -416, 0, 416, 0, addReturn);
                case GamepadButton.BTN_TOUCHPAD_ZOOM_OUT:
                    return CompileVirtualGamepadTouchpadTwoFingersMove(breakOnMaskRelease, ref maskItemConditions, ref controllerTypeList, ref controllerBitmaskList,
                        zoomDurationInMs, 384, TouchpadCenterY, 1536, TouchpadCenterY, 416, 0, -416, 0, addReturn);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Places finger one at x1, y1 and finger two at x2, y2, then moves them by the given
        /// distances in duration / 4 steps of 4 ms and lifts them. With breakOnMaskRelease, each
        /// step checks the mask conditions and lifts the fingers and returns once one of them no
        /// longer holds. A duration under 4 ms makes a single step.
        /// </summary>
        private static byte[] CompileVirtualGamepadTouchpadTwoFingersMove(bool breakOnMaskRelease,
            ref List<MaskItemConditionCompiler> maskItemConditions, ref List<ControllerTypeEnum> controllerTypeList,
            ref List<Int32> controllerBitmaskList, UInt64 durationInMs, ushort x1, ushort y1, ushort x2, ushort y2,
            int distanceX1, int distanceY1, int distanceX2, int distanceY2, bool addReturn)
        {
            ushort steps = (ushort)Math.Max(1UL, Math.Min(durationInMs / 4, ushort.MaxValue));
            var fingers = new[]
            {
                (Var: (byte)REWASD_MACRO_VAR.rma_v_touchpad_one_x_gr, Command: REWASD_MACRO_COMMAND.m_virtual_touchpad_one_x_abs, Start: x1, Distance: distanceX1),
                (Var: (byte)REWASD_MACRO_VAR.rma_v_touchpad_one_y_gr, Command: REWASD_MACRO_COMMAND.m_virtual_touchpad_one_y_abs, Start: y1, Distance: distanceY1),
                (Var: (byte)REWASD_MACRO_VAR.rma_v_touchpad_two_x_gr, Command: REWASD_MACRO_COMMAND.m_virtual_touchpad_two_x_abs, Start: x2, Distance: distanceX2),
                (Var: (byte)REWASD_MACRO_VAR.rma_v_touchpad_two_y_gr, Command: REWASD_MACRO_COMMAND.m_virtual_touchpad_two_y_abs, Start: y2, Distance: distanceY2),
            };

            byte[] release = CompileVirtualGamepadTouchpadTwoFingersRelease();
            var rawData = new List<byte[]> { release };
            foreach (var finger in fingers)
            {
                rawData.Add(new byte[]
                {
                    (byte)REWASD_MACRO_COMMAND.m_copy_const_to_var, finger.Var, (byte)(finger.Start % 256), (byte)(finger.Start / 256),
                    (byte)finger.Command, 0x00, 0x80, finger.Var,
                });
            }

            rawData.Add(new byte[]
            {
                (byte)REWASD_MACRO_COMMAND.m_copy_const_to_var, (byte)REWASD_MACRO_VAR.rma_v_touchpad_step_counter_gr, (byte)(steps % 256), (byte)(steps / 256),
            });

            // The backward jump of the step counter lands here.
            int moveStart = rawData.Sum(x => x.Length);
            foreach (var finger in fingers)
            {
                if (finger.Distance != 0)
                {
                    ushort delta = (ushort)Math.Max(1, Math.Abs(finger.Distance) / steps);
                    var command = finger.Distance > 0 ? REWASD_MACRO_COMMAND.m_add_c_var : REWASD_MACRO_COMMAND.m_sub_c_var;
                    rawData.Add(new byte[] { (byte)command, finger.Var, (byte)(delta % 256), (byte)(delta / 256) });
                }

                rawData.Add(new byte[] { (byte)finger.Command, 0x00, 0x80, finger.Var });
            }

            if (breakOnMaskRelease && maskItemConditions.Count > 0 &&
                XBUtils.IsMaskItemConditionsValid(maskItemConditions, controllerTypeList, controllerBitmaskList))
            {
                for (int j = 0; j < maskItemConditions.Count; j++)
                {
                    var condition = maskItemConditions[j];
                    int varIndex = -1;
                    int maskValue = controllerBitmaskList[j];
                    bool isGamepad = condition.ControllerFamily.IsGamepad() && IsGamepadButtonValid(condition.GamepadButton, controllerTypeList[j], condition.IsTiltMode);
                    bool isPeripheral = !isGamepad && condition.ControllerFamily.IsKeyboardOrMouse() && KeyScanCodeV2.IsPeripheralValid(condition.KeyScanCode);
                    if ((isGamepad || isPeripheral) && condition.VirtualGlobalButton.IsGlobal)
                    {
                        // A global virtual button is addressed by its index alone.
                        varIndex = (int)condition.VirtualGlobalButton.GetVirtualGlobalButtonIndex();
                        maskValue = 0;
                    }
                    else if (isGamepad)
                    {
                        varIndex = (byte)GetGamepadButtonIndex(condition.GamepadButton, controllerTypeList[j], condition.IsTiltMode, false, false);
                    }
                    else if (isPeripheral)
                    {
                        varIndex = (byte)((condition.KeyScanCode.IsMouse ? (ushort)KeyScanCodeV2.GetMouseServiceButton(condition.KeyScanCode) : (ushort)KeyScanCodeV2.GetIndex(condition.KeyScanCode)) - 1);
                    }

                    if (varIndex == -1)
                        continue;

                    // While the condition holds, the jump skips the release and the m_return.
                    rawData.Add(new byte[]
                    {
                        (byte)REWASD_MACRO_COMMAND.m_jump_if_mask_not_equal,
                        (byte)(maskValue % 256), (byte)((maskValue >> 8) % 256),
                        (byte)(varIndex % 256), (byte)((varIndex >> 8) % 256),
                        (byte)((release.Length + 1) % 256), (byte)((release.Length + 1) / 256),
                    });
                    rawData.Add(release);
                    rawData.Add(new byte[] { (byte)REWASD_MACRO_COMMAND.m_return });
                }
            }

            rawData.Add(new byte[] { (byte)REWASD_MACRO_COMMAND.m_pause, 0x04, 0x00 });

            // Leave the loop after the move made with counter 1, else count down and jump back to
            // the move, so the fingers move exactly steps times.
            var counter = new byte[]
            {
                (byte)REWASD_MACRO_COMMAND.m_jump_if_var_less_c, (byte)REWASD_MACRO_VAR.rma_v_touchpad_step_counter_gr, 0x02, 0x00, 0x07, 0x00,
                (byte)REWASD_MACRO_COMMAND.m_sub_c_var, (byte)REWASD_MACRO_VAR.rma_v_touchpad_step_counter_gr, 0x01, 0x00,
                (byte)REWASD_MACRO_COMMAND.m_jump, 0x00, 0x00,
            };
            int jumpBack = moveStart - (rawData.Sum(x => x.Length) + counter.Length);
            counter[counter.Length - 2] = (byte)(jumpBack & 0xFF);
            counter[counter.Length - 1] = (byte)((jumpBack >> 8) & 0xFF);
            rawData.Add(counter);
            rawData.Add(release);

            if (addReturn)
                rawData.Add(new byte[] { (byte)REWASD_MACRO_COMMAND.m_return });

            return rawData.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Reads one finger of a Steam trackpad (through the trackpad axes on a Steam Deck) into
        /// varX and varY and turns it into virtual DS4 touchpad coordinates. A finger that is not
        /// on the pad reads 0, 0 and stays 0, 0, which is a lifted virtual finger. varTemp is
        /// scratch.
        /// </summary>
        private static byte[] ConvertSteamTrackPadFingerToVirtualDS4Finger(ControllerTypeEnum controllerType,
            REWASD_MACRO_COMMAND fingerCommand, ushort controllerIndexBitmask, byte varX, byte varY, byte varTemp)
        {
            bool isLeftFinger = fingerCommand == REWASD_MACRO_COMMAND.m_get_left_finger;
            byte[] read = controllerType.IsSteamDeck()
                ? ConvertSteamDeckTrackpadToSteamTrackpad(controllerIndexBitmask, varX, varY, (byte)(isLeftFinger ? 0x02 : 0x05), (byte)(isLeftFinger ? 0x03 : 0x06))
                : new byte[] { (byte)fingerCommand, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), varX, varY, varTemp };

            // X from -32768..32767 to 0..1920: (x + 32768) * 15 / 512. Y from 32767 (top) ..
            // -32768 to 0..942: (32767 - y) * 471 / 32768.
            byte[] convert =
            {
                (byte)REWASD_MACRO_COMMAND.m_var_add_ulong, varX, 0x00, 0x80, 0x00, 0x00,
                (byte)REWASD_MACRO_COMMAND.m_var_mul_ushort, varX, 15, 0x00,
                (byte)REWASD_MACRO_COMMAND.m_var_div_ushort, varX, 0x00, 0x02,
                (byte)REWASD_MACRO_COMMAND.m_var_neg, varY,
                (byte)REWASD_MACRO_COMMAND.m_var_add_ulong, varY, 0xFF, 0x7F, 0x00, 0x00,
                (byte)REWASD_MACRO_COMMAND.m_var_mul_ushort, varY, (byte)(TouchpadCenterY % 256), (byte)(TouchpadCenterY / 256),
                (byte)REWASD_MACRO_COMMAND.m_var_div_ushort, varY, 0x00, 0x80,
            };

            // A lifted finger (both coordinates 0, summed as PhysicalTrackPadsCheckReleasedFingers
            // does) skips the conversion.
            byte[] touchCheck =
            {
                (byte)REWASD_MACRO_COMMAND.m_var_set_ushort, varTemp, 0x00, 0x00,
                (byte)REWASD_MACRO_COMMAND.m_var_add_var, varTemp, varX,
                (byte)REWASD_MACRO_COMMAND.m_var_add_var, varTemp, varY,
                (byte)REWASD_MACRO_COMMAND.m_if_var_equal_ushort, varTemp, 0x00, 0x00, (byte)(convert.Length % 256), (byte)(convert.Length / 256),
            };

            return new[] { read, touchCheck, convert }.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Press macro of a Steam trackpad used as one virtual touchpad finger: the pad's finger is
        /// read, smoothed, and sent to virtual finger one whenever a coordinate changes, in a loop
        /// that the release stops.
        /// </summary>
        private static byte[] SteamTrackPadToVirtualOneFingerPress(ControllerTypeEnum controllerType,
            REWASD_MACRO_COMMAND trackPadCommand, ushort controllerIndexBitmask, Performance performance)
        {
            var result = new List<byte[]>
            {
                new byte[] { 150, 162, 0, 0, 150, 164, 0, 0 },
                ConvertSteamTrackPadFingerToVirtualDS4Finger(controllerType, trackPadCommand, controllerIndexBitmask, 163, 165, 170),
                InitSmoothingBufferWithValue(0, 32, 163, 0),
                new byte[] { 20, 1, 0 },
                InitSmoothingBufferWithValue(1, 32, 165, 0),
                new byte[] { 20, 1, 0 },
            };

            // The backward jump resumes after the setup.
            int setupSize = result.Sum(x => x.Length);
            result.Add(ConvertSteamTrackPadFingerToVirtualDS4Finger(controllerType, trackPadCommand, controllerIndexBitmask, 163, 165, 170));
            result.Add(new byte[]
            {
                233, 0, 163, 163, 233, 1, 165, 165,
                189, 163, 162, 7, 0, 182, 162, 163, 137, 0, 128, 163,
                189, 165, 164, 7, 0, 182, 164, 165, 138, 0, 128, 165,
                20, GetVirtualTimerPeriod(performance), 0,
            });

            int jumpBack = setupSize - (result.Sum(x => x.Length) + 3);
            result.Add(new byte[] { 6, (byte)(jumpBack & 0xFF), (byte)((jumpBack >> 8) & 0xFF) });
            return result.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Release macro of the one-finger trackpad: stops the press loop, lifts virtual finger
        /// one and, on a shift layer, records whether the physical pads are released.
        /// </summary>
        private static byte[] SteamTrackPadToVirtualOneFingerRelease(ControllerTypeEnum controllerType,
            REWASD_MACRO_COMMAND trackPadCommand, ushort controllerIndexBitmask, int modeIndex)
        {
            return new List<byte[]>
            {
                new byte[] { 2, 150, 163, 0, 0, 137, 0, 128, 163, 138, 0, 128, 163 },
                PhysicalTrackPadsCheckReleasedFingers(controllerType, controllerIndexBitmask, modeIndex),
                new byte[] { 1 },
            }.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Press macro that forwards the first finger of a DualShock 4 / DualSense touchpad to
        /// virtual finger one, in a loop. On the layers of unmappedLayers the virtual finger is
        /// sent lifted.
        /// </summary>
        private static byte[] SonyPhysicalTouchpadToVirtualOneFingerPress(int layerTotal, ushort controllerIndexBitmask,
            ICollection<int> unmappedLayers, Performance performance)
        {
            return SonyPhysicalTouchpadToVirtualFingers(layerTotal, controllerIndexBitmask, unmappedLayers, performance, false);
        }

        private static byte[] SonyPhysicalTouchpadToVirtualTwoFingersPress(int layerTotal, ushort controllerIndexBitmask,
            ICollection<int> unmappedLayers, Performance performance)
        {
            return SonyPhysicalTouchpadToVirtualFingers(layerTotal, controllerIndexBitmask, unmappedLayers, performance, true);
        }

        /// <summary>
        /// Release macro: stops the press loop and lifts virtual finger one.
        /// </summary>
        private static byte[] SonyPhysicalTouchpadToVirtualOneFingerRelease(ushort controllerIndexBitmask)
        {
            return new byte[] { 2, 150, 163, 0, 0, 137, 0, 128, 163, 138, 0, 128, 163, 1 };
        }

        private static byte[] SonyPhysicalTouchpadToVirtualTwoFingersRelease(ushort controllerIndexBitmask)
        {
            return new byte[] { 2, 150, 163, 0, 0, 137, 0, 128, 163, 138, 0, 128, 163, 139, 0, 128, 163, 140, 0, 128, 163, 1 };
        }

        private static byte[] SonyPhysicalTouchpadToVirtualFingers(int layerTotal, ushort controllerIndexBitmask,
            ICollection<int> unmappedLayers, Performance performance, bool twoFingers)
        {
            byte maskLow = (byte)(controllerIndexBitmask % 256);
            byte maskHigh = (byte)(controllerIndexBitmask / 256);
            var result = new List<byte[]>
            {
                new byte[] { (byte)REWASD_MACRO_COMMAND.m_get_left_finger, maskLow, maskHigh, 163, 165, 170 },
            };
            if (twoFingers)
                result.Add(new byte[] { (byte)REWASD_MACRO_COMMAND.m_get_right_finger, maskLow, maskHigh, 167, 169, 171 });

            // As in VirtualGyroPress: var 33 counts the active layers that are unmapped, and the
            // fingers are zeroed (lifted) when it is not 0.
            if (unmappedLayers.Count > 0)
            {
                result.Add(new byte[] { 150, 33, 0, 0 });
                for (int i = 0; i < layerTotal; i++)
                {
                    if (unmappedLayers.Contains(i))
                        result.Add(new byte[] { 208, 1, (byte)i, 3, 0, 6, 4, 0, 152, 33, 1, 0 });
                }

                byte[] lift = twoFingers
                    ? new byte[] { 150, 163, 0, 0, 150, 165, 0, 0, 150, 167, 0, 0, 150, 169, 0, 0 }
                    : new byte[] { 150, 163, 0, 0, 150, 165, 0, 0 };
                result.Add(new byte[] { 174, 33, 0, 0, (byte)lift.Length, 0 });
                result.Add(lift);
            }

            result.Add(new byte[] { 137, 0, 128, 163, 138, 0, 128, 165 });
            if (twoFingers)
                result.Add(new byte[] { 139, 0, 128, 167, 140, 0, 128, 169 });
            result.Add(new byte[] { 20, GetVirtualTimerPeriod(performance), 0 });

            int jumpBack = -(result.Sum(x => x.Length) + 3);
            result.Add(new byte[] { 6, (byte)(jumpBack & 0xFF), (byte)((jumpBack >> 8) & 0xFF) });
            return result.SelectMany(x => x).ToArray();
        }
    }
}
