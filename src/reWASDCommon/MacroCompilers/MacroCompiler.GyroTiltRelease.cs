/*
 * Emits byte-code sequences for tilt and gyro bindings that drive a virtual stick axis or trigger
 * through relative direction: the press methods build a looping block and the release methods
 * build a short block that undoes it. Each method collects byte arrays in a List<byte[]> and
 * flattens the list with SelectMany. Once later pieces exist, their sizes are patched as two-byte
 * little-endian values into the last two bytes of earlier arrays. The press methods record the
 * byte offset where the loop body begins and end with a three-byte jump computed back to that
 * offset. Each press and its matching release derive the same locked-axis variable pair and emit
 * the same closing axis sequence, so an edit to one must be mirrored in the other.
 */
using JalraLia.NET.Common.Utils;
using BelsaZo;
using reWASDCommon.Infrastructure.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtilModel;

namespace reWASDCommon.MacroCompilers
{
    public static partial class MacroCompiler
    {
        #region Tilt
        #region VirtualStickRelative
        /// <summary>
        /// Builds the release sequence for a binding that drives two axes at once. It resets both
        /// virtual stick directions, then emits one 22-byte closing sequence built from the X
        /// command and X variables and another built from the Y command and Y variables.
        /// </summary>
        private static byte[] TiltVirtualStickRelativeRelease(byte dstStickX, byte dstStickY, byte varGlobalX, byte varLocalX, byte varGlobalY, byte varLocalY)
        {
            // Absolute-axis variable pairs are looked up for each destination command and placed
            // into the per-axis sequences below, next to the caller's relative variables.
            byte varGlobalVirtualStickX = GetVarGlobalVirtualStickAbsoluteAxisByCommand((REWASD_MACRO_COMMAND)dstStickX);
            byte varLocalVirtualStickX = GetVarLocalVirtualStickAbsoluteAxisByCommand((REWASD_MACRO_COMMAND)dstStickX);
            byte varGlobalVirtualStickY = GetVarGlobalVirtualStickAbsoluteAxisByCommand((REWASD_MACRO_COMMAND)dstStickY);
            byte varLocalVirtualStickY = GetVarLocalVirtualStickAbsoluteAxisByCommand((REWASD_MACRO_COMMAND)dstStickY);

            // Locked-axis variables are derived from the caller's global X and Y variables. The
            // clear below runs only if all four looked-up values are nonzero, so if either axis
            // lacks a locked pair, neither axis is cleared.
            bool needNullLockedDeltaAxis = false;
            byte varGlobalLockedVirtualRelativeDstX = GetVarGlobalLockedVirtualRelativeAxis(varGlobalX);
            byte varGlobalLockedVirtualRelativeDstY = GetVarGlobalLockedVirtualRelativeAxis(varGlobalY);
            byte varLocalLockedVirtualRelativeDstX = GetVarLocalLockedVirtualRelativeAxis(varGlobalLockedVirtualRelativeDstX);
            byte varLocalLockedVirtualRelativeDstY = GetVarLocalLockedVirtualRelativeAxis(varGlobalLockedVirtualRelativeDstY);
            if ((varGlobalLockedVirtualRelativeDstX != 0) && (varLocalLockedVirtualRelativeDstX != 0) && (varGlobalLockedVirtualRelativeDstY != 0) && (varLocalLockedVirtualRelativeDstY != 0))
            {
                needNullLockedDeltaAxis = true;
            }

            // отжатие
            byte[] disableLeftStick = new byte[]{ 0x96, 0x07, 0x00, 0x00, 0xc8,
                varGlobalVirtualStickX, varLocalVirtualStickX, 0x08,
                0xb7, 0x07, varLocalVirtualStickX, 0xc8, varGlobalX, varLocalX, 0x08, 0xb7, 0x07, varLocalX,
                dstStickX, 0x00, 0x80, 0x07
            };

            // Has the same 22-byte layout as the X sequence above, filled with dstStickY and the Y
            // variable pairs.
            byte[] disableRightStick = new byte[]{ 0x96, 0x07, 0x00, 0x00, 0xc8,
                varGlobalVirtualStickY, varLocalVirtualStickY, 0x08,
                0xb7, 0x07, varLocalVirtualStickY, 0xc8, varGlobalY, varLocalY, 0x08, 0xb7, 0x07, varLocalY,
                dstStickY, 0x00, 0x80, 0x07
            };

            // The same three-byte 0x14, 0x01, 0x00 tail also ends the relative-direction release
            // sequences further down.
            byte[] disableTimer = new byte[] { 0x14, 0x01, 0x00 };
            
            byte[] unloclLbl = new byte[] {0x02};

            // Emission order: the 0x02 byte, the optional locked-axis clear, the direction reset
            // for both sticks, the X and Y sequences, the timer, and the 0x01 byte. The two single
            // bytes bracket everything else.
            List<byte[]> cd = new List<byte[]>();
            cd.Add(unloclLbl);
            if (needNullLockedDeltaAxis)
            {
                cd.Add(MacroCompiler.SetVarGlobalFalse(varGlobalLockedVirtualRelativeDstX, varLocalLockedVirtualRelativeDstX));
                cd.Add(MacroCompiler.SetVarGlobalFalse(varGlobalLockedVirtualRelativeDstY, varLocalLockedVirtualRelativeDstY));
            }
            cd.Add(MacroCompiler.ResetVirtualGamepadStickRelativeDirection(MacroCompiler.VirtualGlobalStickDirectionEnum.VirtualBoth));
            cd.Add(disableLeftStick);
            cd.Add(disableRightStick);

            cd.Add(disableTimer);
            cd.Add(new byte[] { 0x01 });

            return cd.SelectMany(x => x).ToArray();
        }
        #endregion
        #region VirtualDirectionRelative
        /// <summary>
        /// Builds the looping press sequence for a gyro direction mapped onto one virtual axis or
        /// trigger. It returns null for a trigger target with index 0, or when dstAxis is not one
        /// of the five absolute virtual commands handled below. deflectionPoints is passed on by
        /// ref to InitDeflection. modeIndex 0 (the default) omits the profile-mode block, and
        /// scaleFactor defaults to 100.
        /// </summary>
        private static byte[] GyroVirtualDirectionRelativePress
        (
            GamepadButton gamepadButton, ushort controllerIndexBitmask, byte dstAxis, int dstTriggerIndex, byte varGlobal, byte varLocal, ref List<JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT> deflectionPoints,
            bool dstDirectionNegavite, Performance performance, byte modeIndex = 0, ushort scaleFactor = 100
        )
        {
            // Trigger targets need a one-based index. Zero is rejected before any bytes are built.
            if (IsTriggerCommand(dstAxis) && (dstTriggerIndex == 0))
            {
                Tracer.TraceWrite("GyroVirtualDirectionRelativePress: invalid TriggerIndex!", false);
                return null;
            }
            else
            {
                // The decrement runs for every axis, so a non-trigger caller passing 0 ends up
                // with -1. Only the trigger paths use the zero-based value, and the lookups below
                // pass dstTriggerIndex + 1, which is the caller's original value.
                dstTriggerIndex--;
            }

            List<byte[]> cd = new List<byte[]>();
            // Count and first point are read here, before InitDeflection receives the list. The
            // count is written later as a single byte, so it is taken modulo 256.
            byte deflCount = (byte)deflectionPoints.Count;

            bool needInvert = false;
            byte invertDstAxisOp = 0xc4;
            // Tilt-left, lean-left and tilt-down select inversion: opcode 0xc3 for invertLbl and
            // the 0xc0, 0x07 pair at the start of reEnLbl. Every other button keeps 0xc4 and has
            // that pair replaced by 0xff bytes.
            switch (gamepadButton)
            {
                case GamepadButton.BTN_GYRO_TILT_LEFT:
                case GamepadButton.BTN_GYRO_TILT_LEAN_LEFT:
                case GamepadButton.BTN_GYRO_TILT_DOWN:
                    needInvert = true;
                    invertDstAxisOp = 0xc3;
                    break;

                default:
                    break;
            }

            byte varGlobalVirtualStickAbsolute = GetVarGlobalVirtualStickAbsoluteAxisByCommand((REWASD_MACRO_COMMAND)dstAxis, dstTriggerIndex + 1);
            byte varLocalVirtualStickAbsolute = GetVarLocalVirtualStickAbsoluteAxisByCommand((REWASD_MACRO_COMMAND)dstAxis, dstTriggerIndex + 1);
            bool needNullLockedDeltaAxis = false;
            byte varGlobalLockedVirtualRelativeDst = GetVarGlobalLockedVirtualRelativeAxis(varGlobal);
            byte varLocalLockedVirtualRelativeDst = GetVarLocalLockedVirtualRelativeAxis(varGlobalLockedVirtualRelativeDst);
            // Clearing and setting the locked variable happen only when both looked-up values are
            // nonzero.
            if ((varGlobalLockedVirtualRelativeDst != 0) && (varLocalLockedVirtualRelativeDst != 0))
            {
                needNullLockedDeltaAxis = true;
            }

            byte invDstAxisPrefx_00 = 0xc0;
            byte invDstAxisPrefx_07 = 0x07;
            byte invDstAxisSgn_00 = 0xc0;
            byte invDstAxisSgn_51 = 0x51;
            // The invert pair and the sign pair are chosen independently, giving four possible
            // byte combinations inside reEnLbl.
            if (!needInvert)
            {
                invDstAxisPrefx_00 = 0xff;
                invDstAxisPrefx_07 = 0xff;
            }
            if (!dstDirectionNegavite)
            {
                invDstAxisSgn_00 = 0xff;
                invDstAxisSgn_51 = 0xff;
            }

            // Defaults to 4000 and is raised only by a first point whose NewValue is 0 and whose
            // TravelDistance exceeds 4000. For example, (0, 6000) gives 6000, written as 0x70,
            // 0x17. An empty list or a first point with NewValue 5 keeps 4000.
            UInt16 halfLockRange = 4000;
            if (deflectionPoints.Count > 0)
            {
                if ((deflectionPoints[0].NewValue == 0) && (deflectionPoints[0].TravelDistance > 4000))
                {
                    halfLockRange = deflectionPoints[0].TravelDistance;
                }
            }

            // Inserted into reEnLbl right after its first fragment.
            byte[] onAll = new byte[]
            {
                0xB6, 0x5A, 0xAB, 0xBF, 0x5A
            };

            // The last two bytes carry scaleFactor as little-endian: 100 gives 0x64, 0x00 and 300
            // gives 0x2C, 0x01. The list is flattened and appended to the loop body after the
            // optional Y/Z block.
            List<byte[]> cond = new List<byte[]>
            {
                GyroDirectionSource(controllerIndexBitmask, gamepadButton, 0xA5),
                new byte[]
                {
                    0xB6, 0xAB, 0xA5,
                    0xB8, 0xAB, 0xA8,
                    0xB6, 0xA8, 0xA5,
                    0xE9, 0x00,
                    0xAB, 0xAB, 0x9E,
                    0xAB, 0x00,
                    0x80,
                    0xB5, 0xAB, 0xFF,
                    0xFF, 0xFF, 0xFF,
                    0x03, 0x00, 0x06,
                    0x04, 0x00,
                    0x96, 0xAB, 0x00,
                    0x00,
                    0x9C, 0xAB, (byte)(scaleFactor % 0x100), (byte)(scaleFactor / 0x100),
                }
            }; // gyroscope_directions

            // Emitted once before the loop. The deactivate array at the end repeats these bytes
            // and adds one more four-byte group.
            byte[] visDeactivate = new byte[]
            {
                0xE8, 0x00, 0x0A, 0x00,
                0x96, 0x56, 0x00, 0x00,
                0x96, 0x55, 0x00, 0x00,
            };

            // Built once and used twice: in the setup before the loop, and again inside testMax
            // for Y/Z directions.
            byte[] cond1 = GyroDirectionSource(controllerIndexBitmask, gamepadButton, 0xA8);

            // Setup section that runs before the loop: deflection initialisation, visDeactivate,
            // two per-controller bit copies, a fixed copy and cond1. The controller bit comes from
            // GetFirstNonZeroBit of the bitmask.
            cd.Add(InitDeflection(ref deflectionPoints));
            cd.Add(visDeactivate);
            cd.Add(SetVarGlobalBitToLocal(0x23, 0x9E, GetFirstNonZeroBit(controllerIndexBitmask)));
            cd.Add(new byte[] { 0xB6, 0x9D, 0x9E });
            cd.Add(cond1);
            cd.Add(SetVarGlobalBitToLocal(0x24, 0xA0, GetFirstNonZeroBit(controllerIndexBitmask)));

            // Size of the setup bytes. The closing jump at the end returns to this offset, so
            // everything added from here on lies inside the loop.
            int lblSwitchPos = cd.SelectMany(x => x).ToArray().Length;

            // The locked variable is set true at the top of each pass and set false after the reEn
            // block.
            if (needNullLockedDeltaAxis)
            {
                cd.Add(SetVarGlobalTrue(varGlobalLockedVirtualRelativeDst, varLocalLockedVirtualRelativeDst));
            }
            cd.Add(SetVarGlobalBitToLocal(0x24, 0x9F, GetFirstNonZeroBit(controllerIndexBitmask)));

            // Y/Z directions only. testMin's last two bytes receive testMax's length, which is 7
            // bytes plus cond1's length. For a 12-byte cond1, that gives 19, written as 0x13,
            // 0x00.
            if (gamepadButton.IsGyroYZDirection())
            {
                cd.Add(SetVarGlobalBitToLocal(0x23, 0x9D, GetFirstNonZeroBit(controllerIndexBitmask)));

                byte[] testMin = new byte[]
                {
                    0xBD, 0x9D, 0x9E, 0x00, 0x00
                }; // testMin
                List<byte[]> testMax1 = new List<byte[]>();
                testMax1.Add(new byte[]
                {
                    0xB6, 0x9E, 0x9D, 0xE8, 0x00, 0x0A, 0x00
                }); // testMax
                testMax1.Add(cond1);
                byte[] testMax = testMax1.SelectMany(x => x).ToArray();
                testMin[testMin.Length - 2] = (byte)(testMax.Length % 0x100);
                testMin[testMin.Length - 1] = (byte)(testMax.Length / 0x100);
                cd.Add(testMin);
                cd.Add(testMax);
            }

            // The cast picks the IEnumerable<byte[]> overload, so cond's pieces are joined into
            // one array.
            cd.Add(((IEnumerable<byte[]>)cond).SelectMany(x => x).ToArray());
            VirtualGlobalAnalogButtonEnum deflPos;
            // X axes map to the stick's right direction, Y axes to up, and triggers to left or
            // right by the zero-based index. A caller index of 1 becomes 0 (left) and 2 becomes 1
            // (right). Any other dstAxis returns null, and the bytes already built are discarded.
            switch ((REWASD_MACRO_COMMAND)dstAxis)
            {
                case REWASD_MACRO_COMMAND.m_virtual_left_stick_x_abs:
                    deflPos = GetVirtualGlobalAnalogEnum(GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT);
                    break;

                case REWASD_MACRO_COMMAND.m_virtual_right_stick_x_abs:
                    deflPos = GetVirtualGlobalAnalogEnum(GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT);
                    break;

                case REWASD_MACRO_COMMAND.m_virtual_left_stick_y_abs:
                    deflPos = GetVirtualGlobalAnalogEnum(GamepadButton.BTN_LEFT_THUMBSTICK_UP);
                    break;

                case REWASD_MACRO_COMMAND.m_virtual_right_stick_y_abs:
                    deflPos = GetVirtualGlobalAnalogEnum(GamepadButton.BTN_RIGHT_THUMBSTICK_UP);
                    break;
                case REWASD_MACRO_COMMAND.m_virtual_trigger_abs:
                    deflPos = (dstTriggerIndex == 0) ? GetVirtualGlobalAnalogEnum(GamepadButton.BTN_LEFT_TRIGGER_ANALOG) : GetVirtualGlobalAnalogEnum(GamepadButton.BTN_RIGHT_TRIGGER_ANALOG);
                    break;
                default:
                    return null;
            }
            
            // The true flag distinguishes this call from the tilt press, which passes false with
            // the same 0x51 operand. The result's length is stored in commandStart.
            byte[] deflCommand = GyroTiltCompileVirtualGamepadStickRelativeDirection(deflPos, 0x51, true);

            // Twenty bytes long. The last two bytes hold deflCommand's length, so commandStart
            // must follow deflCommand's construction.
            byte[] commandStart = new byte[]
            {
                0xB6, 0x56, 0x51,
                0xB8, 0x51, 0x55,
                0xB6, 0x55, 0x56,
                0xB6, 0x59, 0x51,
                0xBF, 0x59, 0xAC, 0x59, 0x64, 0x00, (byte)(deflCommand.Length % 0x100), (byte)(deflCommand.Length / 0x100)
            };

            // Bytes 2–3 hold halfLockRange. The last two are overwritten below with
            // reEnLblLenght's length, which is always 14, giving 0x0E, 0x00.
            byte[] reEnTimer = new byte[]
            {
                0xAA, 0x5A, (byte)(halfLockRange % 0x100), (byte)(halfLockRange / 0x100), 0x00, 0x00
            };
            // Fourteen bytes long. Its last two bytes get commandStart.Length +
            // deflCommand.Length. For a 30-byte deflCommand that is 20 + 30 = 50, written as 0x32,
            // 0x00.
            byte[] reEnLblLenght = new byte[]
            {
                0xB6, 0x59, 0x53,
                0xB8, 0x59, 0x56,
                0xBF, 0x59, 0xAC, 0x59, 0xE8, 0x03, 0x00, 0x00
            };
            reEnTimer[reEnTimer.Length - 2] = (byte)(reEnLblLenght.Length % 0x100);
            reEnTimer[reEnTimer.Length - 1] = (byte)(reEnLblLenght.Length / 0x100);

            reEnLblLenght[reEnLblLenght.Length - 2] = (byte)((commandStart.Length + deflCommand.Length) % 0x100);
            reEnLblLenght[reEnLblLenght.Length - 1] = (byte)((commandStart.Length + deflCommand.Length) / 0x100);

            //Lbl
            List<byte[]> reEnLbl = new List<byte[]>();
            // First fragment of the re-enable block. It carries the invert pair chosen above.
            reEnLbl.Add(new byte[]{ 0xb6, 0x07, 0xab, invDstAxisPrefx_00, invDstAxisPrefx_07, 0xb6, 0x51, 0x07, 0xc3, 0x07, 0x02, 0x00, 0xbf, 0x51 });
            reEnLbl.Add(onAll);
            reEnLbl.Add(new byte[] { 0xb6, 0x52, 0x5a, 0xe0, 0x52 });
            // The deflection point count sits between the fixed fragments as one byte.
            reEnLbl.Add(new byte[] { deflCount });
            // Carries the sign pair chosen from dstDirectionNegavite.
            reEnLbl.Add(new byte[] { 0x32, 0xae, 0x5a, 0x00, 0x00, 0x09, 0x00, 0xb9, 0x51, 0x52, 0xba, 0x51, 0x5a, 0x06, 0x04, 0x00, 0x96, 0x51, 0x00, 0x00, 0xc3, 0x07, 0x02, 0x00, 0xc0, 0x51, invDstAxisSgn_00, invDstAxisSgn_51, 0xb6, 0x53, 0x51 }); 
            reEnLbl.Add(reEnTimer);
            reEnLbl.Add(reEnLblLenght);
            reEnLbl.Add(commandStart);
            reEnLbl.Add(deflCommand);

            // invertLbl pairs the chosen 0xc3 or 0xc4 opcode with reEn's total length.
            byte[] reEn = reEnLbl.SelectMany(x => x).ToArray();
            byte[] invertLbl = new byte[]
            {
                invertDstAxisOp, 0xab, (byte)(reEn.Length % 0x100), (byte)(reEn.Length / 0x100)
            };
            // The last two bytes hold invertLbl.Length (always 4) plus reEn.Length, so this length
            // field spans both arrays that follow it.
            byte[] jump = new byte[]
            {
                0xae, 0x9f, 0x00, 0x00, 0x03, 0x00, 0x06, (byte)((invertLbl.Length + reEn.Length) % 0x100), (byte)((invertLbl.Length + reEn.Length) / 0x100)
            };

            cd.Add(jump);
            cd.Add(invertLbl);
            cd.Add(reEn);

            // Second half of the locked-variable pair set at the top of the loop.
            if (needNullLockedDeltaAxis)
            {
                cd.Add(MacroCompiler.SetVarGlobalFalse(varGlobalLockedVirtualRelativeDst, varLocalLockedVirtualRelativeDst));
            }

            // The single period byte comes from the performance setting.
            byte[] timer = new byte[]
            {
                0x14, GetGyroTiltVirtualTimerPeriod(performance), 0x00
            };
            cd.Add(timer);

            // Closing axis sequence. For triggers it adds the zero-based index as a fifth byte.
            // GyroVirtualDirectionRelativeRelease emits these same bytes.
            List<byte[]> enableCommands = new List<byte[]>();
            enableCommands.Add(new byte[]
            {
                0x96, 0x07, 0x00, 0x00, 0xc8,
                varGlobalVirtualStickAbsolute, varLocalVirtualStickAbsolute,
                0x08, 0xb7, 0x07, varLocalVirtualStickAbsolute,
                0xc8, varGlobal, varLocal,
                0x08, 0xb7, 0x07, varLocal
            });
            if(IsTriggerCommand(dstAxis))
            {
                enableCommands.Add(new byte[] { 
                    dstAxis,
                    0x00, 0x80,
                    0x07, (byte)dstTriggerIndex
                });
                
            }
            else
            {
                enableCommands.Add(new byte[] {
                    dstAxis,
                    0x00, 0x80,
                    0x07
                });
            }
            enableCommands.Add(
                new byte[]
                {
                    0x14, 0x01, 0x00
                });

            byte[] enable = enableCommands.SelectMany(x => x).ToArray();
            byte[] disable = MacroCompiler.ResetVirtualGamepadStickRelativeDirection(MacroCompiler.VirtualGlobalStickDirectionEnum.VirtualBoth);

            // Only mode indexes 1 to 19 inclusive add this block. The 0 default and values above
            // 19 skip it. The last two bytes of profileCheck receive profileStart's length.
            if (modeIndex >= 1 && modeIndex <= 19)
            {
                byte[] profileCheck = MacroCompiler.CompileProfileModeCheck(modeIndex);

                List<byte[]> ec = new List<byte[]>();
                // profileStart is bracketed by 0x05 and 0x00 around the optional clear, the
                // direction reset and the enable bytes.
                ec.Add(new byte[] { 0x05 });
                if (needNullLockedDeltaAxis)
                {
                    ec.Add(MacroCompiler.SetVarGlobalFalse(varGlobalLockedVirtualRelativeDst, varLocalLockedVirtualRelativeDst));
                }
                ec.Add(disable);
                ec.Add(enable);
                ec.Add(new byte[] { 0x00 });
                byte[] profileStart = ec.SelectMany(x => x).ToArray();

                profileCheck[profileCheck.Length - 2] = (byte)(profileStart.Length % 0x100);
                profileCheck[profileCheck.Length - 1] = (byte)(profileStart.Length / 0x100);

                cd.Add(profileCheck);
                cd.Add(profileStart);
            }

            // The last two bytes get disable.Length + enable.Length + deactivate.Length, and those
            // three arrays are appended immediately after it in that order.
            byte[] compareEnableLabel = new byte[]
            {
                0xBD, 0x9F, 0xA0, 0x0C, 0x00,
                0xB6, 0xA0, 0x9F,
                0xAE, 0x9F, 0x00, 0x00, 0x03, 0x00, 0x06,
                0x03, 0x00,
                0x06, 0x00, 0x00
            };
            // Extends visDeactivate's groups with one more group for 0xA8, the variable filled by
            // cond1.
            byte[] deactivate = new byte[]
            {
                0xe8, 0x00, 0x0A, 0x00,
                0x96, 0xA8, 0x00, 0x00,
                0x96, 0x56, 0x00, 0x00,
                0x96, 0x55, 0x00, 0x00
            };

            int len = disable.Length + enable.Length + deactivate.Length;
            compareEnableLabel[compareEnableLabel.Length - 2] = (byte)(len % 0x100);
            compareEnableLabel[compareEnableLabel.Length - 1] = (byte)(len / 0x100);

            cd.Add(compareEnableLabel);
            cd.Add(disable);
            cd.Add(enable);
            cd.Add(deactivate);

            // elm is the byte size the helper reports for all of cd, taken after everything except
            // the closing jump has been added.
            int elm = XBUtils.GetListRangeElementsTotalSize(ref cd, 0, cd.Count);
            // The + 3 counts the jump's own three bytes, so val is the distance from the end of
            // the jump back to lblSwitchPos. For example, lblSwitchPos 40 and elm 500 give -463,
            // stored as 0x31, 0xFE in two's complement.
            int val = lblSwitchPos - (elm + 3);
            byte jumpTo_0 = (byte)(val & 0xff);
            byte jumpTo_1 = (byte)((val >> 8) & 0xff);
            byte[] jumpLabel = new byte[] { 0x06, jumpTo_0, jumpTo_1 }; //Close main label

            cd.Add(jumpLabel);

            return cd.SelectMany(x => x).ToArray();
        }
        /// <summary>
        /// Builds the release for GyroVirtualDirectionRelativePress. It optionally clears the
        /// locked variable, resets both stick directions and emits the press's 18-byte-plus-axis
        /// enable sequence, all between 0x02 and 0x01. It returns null for a trigger with index 0.
        /// </summary>
        private static byte[] GyroVirtualDirectionRelativeRelease(byte dstAxis, int dstTriggerIndex, byte varGlobal, byte varLocal)
        {
            if (IsTriggerCommand(dstAxis) && (dstTriggerIndex == 0))
            {
                Tracer.TraceWrite("GyroVirtualDirectionRelativeRelease: invalid TriggerIndex!", false);
                return null;
            }
            else
            {
                dstTriggerIndex--;
            }

            // Passing dstTriggerIndex + 1 restores the caller's one-based index, matching the
            // lookups done by the press.
            byte varGlobalVirtualStickAbsolute = GetVarGlobalVirtualStickAbsoluteAxisByCommand((REWASD_MACRO_COMMAND)dstAxis, dstTriggerIndex + 1);
            byte varLocalVirtualStickAbsolute = GetVarLocalVirtualStickAbsoluteAxisByCommand((REWASD_MACRO_COMMAND)dstAxis, dstTriggerIndex + 1);
            bool needNullLockedDeltaAxis = false;
            byte varGlobalLockedVirtualRelativeDst = GetVarGlobalLockedVirtualRelativeAxis(varGlobal);
            byte varLocalLockedVirtualRelativeDst = GetVarLocalLockedVirtualRelativeAxis(varGlobalLockedVirtualRelativeDst);
            // The same both-nonzero rule as the press decides whether the locked variable is
            // cleared.
            if ((varGlobalLockedVirtualRelativeDst != 0) && (varLocalLockedVirtualRelativeDst != 0))
            {
                needNullLockedDeltaAxis = true;
            }

            // отжатие
            List<byte[]> enterLblCommandsLoc1 = new List<byte[]>();
            enterLblCommandsLoc1.Add(new byte[]{ 
                0x96, 0x07, 0x00, 0x00, 0xc8,
                varGlobalVirtualStickAbsolute, varLocalVirtualStickAbsolute,
                0x08, 0xb7, 0x07, varLocalVirtualStickAbsolute,
                0xc8, varGlobal, varLocal,
                0x08, 0xb7, 0x07, varLocal
            });
            if(IsTriggerCommand(dstAxis))
            {
                enterLblCommandsLoc1.Add(new byte[] {
                    dstAxis, 0x00, 0x80,
                    0x07, (byte)dstTriggerIndex
                });
            }
            else
            {
                enterLblCommandsLoc1.Add(new byte[] {
                    dstAxis, 0x00, 0x80,
                    0x07
                });
            }
                
            enterLblCommandsLoc1.Add(
                new byte[]
                {
                    0x14, 0x01, 0x00
                });
            byte[] enterLblCommands = enterLblCommandsLoc1.SelectMany(x => x).ToArray();

            List<byte[]> c = new List<byte[]>();
            c.Add(new byte[] { 0x02 });
            if (needNullLockedDeltaAxis)
            {
                c.Add(MacroCompiler.SetVarGlobalFalse(varGlobalLockedVirtualRelativeDst, varLocalLockedVirtualRelativeDst));
            }
            c.Add(MacroCompiler.ResetVirtualGamepadStickRelativeDirection(MacroCompiler.VirtualGlobalStickDirectionEnum.VirtualBoth));
            c.Add(enterLblCommands);
            c.Add(new byte[] { 0x01 });

            return c.SelectMany(x => x).ToArray();
        }
        /// <summary>
        /// Tilt variant of the relative-direction press. It returns null for lean buttons, for a
        /// trigger with index 0, and for unsupported dstAxis values. It has no Y/Z range test, no
        /// half-lock timer and no scale factor. Its loop body and closing sequence are shorter than
        /// in the gyro version.
        /// </summary>
        private static byte[] TiltVirtualDirectionRelativePress
        (
            GamepadButton gamepadButton, ushort controllerIndexBitmask, byte dstAxis, int dstTriggerIndex, byte varGlobal, byte varLocal, ref List<JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT> deflectionPoints,
            bool dstDirectionNegavite, Performance performance, byte modeIndex
        )
        {
            if (IsTriggerCommand(dstAxis) && (dstTriggerIndex == 0))
            {
                Tracer.TraceWrite("TiltVirtualDirectionRelativePress: invalid TriggerIndex!", false);
                return null;
            }
            else
            {
                dstTriggerIndex--;
            }
            List<byte[]> cd = new List<byte[]>();
            // Count is taken before InitDeflection and emitted as one byte, modulo 256.
            byte deflCount = (byte)deflectionPoints.Count;

            //отрабатывает только для GamepadButton.BTN_GYRO_TILT_LEFT, BTN_GYRO_TILT_RIGHT, BTN_GYRO_TILT_DOWN, BTN_GYRO_TILT_UP
            //остальные варианты игнорируются
            if (gamepadButton.IsGyroLean())
            {
                return null;
            }

            byte[] cond0 = new byte[]
            {
                0xb6, 0x5a, 0xa5,
                0xbf, 0x5a
            };

            byte[] cond;
            // The controller bitmask is split little-endian; for example, 0x0102 becomes 0x02,
            // 0x01. Left and right get the five-byte form, while up and down get a seven-byte form
            // with an extra 0xc0, 0xa5.
            if ((gamepadButton == GamepadButton.BTN_GYRO_TILT_LEFT) || (gamepadButton == GamepadButton.BTN_GYRO_TILT_RIGHT))
            {
                 cond = new byte[]
                {
                    0x2c, (byte)(controllerIndexBitmask % 0x100), (byte)(controllerIndexBitmask / 0x100), 0xa5, 0x20
                };
            }
            else
            {
                cond = new byte[]
                {
                    0x2c, (byte)(controllerIndexBitmask % 0x100), (byte)(controllerIndexBitmask / 0x100), 0x20, 0xa5, 0xc0, 0xa5
                };
            }
            
            bool needInvert = false;
            // After the lean early return, only tilt-left and tilt-down select the 0xc0, 0x07
            // invert pair.
            if ((gamepadButton == GamepadButton.BTN_GYRO_TILT_LEFT) || (gamepadButton == GamepadButton.BTN_GYRO_TILT_DOWN))
            {
                needInvert = true;
            }

            byte invDstAxisPrefx_00 = 0xc0;
            byte invDstAxisPrefx_07 = 0x07;
            byte invDstAxisSgn_00 = 0xc0;
            byte invDstAxisSgn_51 = 0x51;
            if (!needInvert)
            {
                invDstAxisPrefx_00 = 0xff;
                invDstAxisPrefx_07 = 0xff;
            }
            if (!dstDirectionNegavite)
            {
                invDstAxisSgn_00 = 0xff;
                invDstAxisSgn_51 = 0xff;
            }

            bool needNullLockedDeltaAxis = false;
            byte varGlobalLockedVirtualRelativeDst = GetVarGlobalLockedVirtualRelativeAxis(varGlobal);
            byte varLocalLockedVirtualRelativeDst = GetVarLocalLockedVirtualRelativeAxis(varGlobalLockedVirtualRelativeDst);
            if ((varGlobalLockedVirtualRelativeDst != 0) && (varLocalLockedVirtualRelativeDst != 0))
            {
                needNullLockedDeltaAxis = true;
            }

            // Eight bytes, without the four leading bytes used in the gyro press.
            byte[] visDeactivate = new byte[]
            {
                0x96, 0x56, 0x00, 0x00,
                0x96, 0x55, 0x00, 0x00,
            };

            cd.Add(InitDeflection(ref deflectionPoints));
            cd.Add(visDeactivate);
            cd.Add(SetVarGlobalBitToLocal(0x24, 0xA0, GetFirstNonZeroBit(controllerIndexBitmask)));

            // Size of the setup bytes. The closing jump returns here, so the locked-variable set,
            // the bit copy and cond are repeated each pass.
            int lblSwitchPos = cd.SelectMany(x => x).ToArray().Length;

            if (needNullLockedDeltaAxis)
            {
                cd.Add(SetVarGlobalTrue(varGlobalLockedVirtualRelativeDst, varLocalLockedVirtualRelativeDst));
            }
            cd.Add(SetVarGlobalBitToLocal(0x24, 0x9F, GetFirstNonZeroBit(controllerIndexBitmask)));

            cd.Add(cond);

            VirtualGlobalAnalogButtonEnum deflPos;
            switch ((REWASD_MACRO_COMMAND)dstAxis)
            {
                case REWASD_MACRO_COMMAND.m_virtual_left_stick_x_abs:
                    deflPos = GetVirtualGlobalAnalogEnum(GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT);
                    break;

                case REWASD_MACRO_COMMAND.m_virtual_right_stick_x_abs:
                    deflPos = GetVirtualGlobalAnalogEnum(GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT);
                    break;

                case REWASD_MACRO_COMMAND.m_virtual_left_stick_y_abs:
                    deflPos = GetVirtualGlobalAnalogEnum(GamepadButton.BTN_LEFT_THUMBSTICK_UP);
                    break;

                case REWASD_MACRO_COMMAND.m_virtual_right_stick_y_abs:
                    deflPos = GetVirtualGlobalAnalogEnum(GamepadButton.BTN_RIGHT_THUMBSTICK_UP);
                    break;
                case REWASD_MACRO_COMMAND.m_virtual_trigger_abs:
                    deflPos = (dstTriggerIndex == 0) ? GetVirtualGlobalAnalogEnum(GamepadButton.BTN_LEFT_TRIGGER_ANALOG) : GetVirtualGlobalAnalogEnum(GamepadButton.BTN_RIGHT_TRIGGER_ANALOG);
                    break;
                default:
                    return null;

            }

            // Passes false where the gyro press passes true, with the same 0x51 operand.
            byte[] deflCommand = GyroTiltCompileVirtualGamepadStickRelativeDirection(deflPos, 0x51, false);

            // Fourteen bytes with no length field. Its size instead feeds the two offsets in the
            // next fragment.
            byte[] commandStart = new byte[]
            {
                0xB6, 0x56, 0x51,
                0xB8, 0x51, 0x55,
                0xB6, 0x55, 0x56,
                0xB6, 0x59, 0x51,
                0xBF, 0x59
            };
            //Lbl
            List<byte[]> enterLblCommandsLoc1 = new List<byte[]>();
            enterLblCommandsLoc1.Add(new byte[] { 
                0xb6, 0x07, 0xa5, invDstAxisPrefx_00, invDstAxisPrefx_07, 
                0xb6, 0x51, 0x07, 0xc3, 0x07, 0x02, 0x00, 
                0xbf, 0x51
            });
            enterLblCommandsLoc1.Add(cond0);
            enterLblCommandsLoc1.Add(new byte[]
            {
                0xb6, 0x52, 0x5a, 0xe0, 0x52
            });
            enterLblCommandsLoc1.Add(new byte[] { deflCount });
            // The two embedded offsets are 20 + commandStart.Length and 8 + commandStart.Length,
            // which currently give 34 (0x22, 0x00) and 22 (0x16, 0x00).
            enterLblCommandsLoc1.Add(new byte[]
            {
                0x32, 0xAE, 0x52, 0x00, 0x00,
                (byte)((20 + commandStart.Length) % 0x100), (byte)((20 + commandStart.Length) / 0x100),
                0xB9, 0x51, 0x52,
                0xBA, 0x51, 0x5a,
                0xAE, 0x51, 0x00, 0x00,
                (byte)((8 + commandStart.Length) % 0x100), (byte)((8 + commandStart.Length) / 0x100),
                0xC3, 0x07, 0x02, 0x00,
                    0xC0, 0x51, invDstAxisSgn_00, invDstAxisSgn_51
            });
            enterLblCommandsLoc1.Add(commandStart);
            enterLblCommandsLoc1.Add(deflCommand);
            byte[] enterLblCommands = enterLblCommandsLoc1.SelectMany(x => x).ToArray();

            // The last two bytes hold enterLblCommands' length, which is the array appended right
            // after.
            byte[] compareDisableLabel = new byte[]
            {
                0xAE, 0x9F, 0x00, 0x00, 0x03, 0x00, 0x06, (byte)(enterLblCommands.Length % 0x100), (byte)(enterLblCommands.Length / 0x100)
            };
            cd.Add(compareDisableLabel);
            cd.Add(enterLblCommands);

            if (needNullLockedDeltaAxis)
            {
                cd.Add(MacroCompiler.SetVarGlobalFalse(varGlobalLockedVirtualRelativeDst, varLocalLockedVirtualRelativeDst));
            }

            byte[] enableTimer = new byte[]
            {
                0x14, GetGyroTiltVirtualTimerPeriod(performance), 0x00
            };
            cd.Add(enableTimer);

            //Loop
            List<byte[]> clickLblCommandsLoc = new List<byte[]>();
            // Eleven bytes instead of the gyro's 18: only the caller's variable pair is used, with
            // no absolute-axis pair. TiltVirtualDirectionRelativeRelease emits the same bytes.
            clickLblCommandsLoc.Add(new byte[]
            {
                0x96, 0x07, 0x00, 0x00, 0xc8, varGlobal, varLocal,
                0x08, 0xb7, 0x07, varLocal
            });
            if(IsTriggerCommand(dstAxis))
            {
                clickLblCommandsLoc.Add(new byte[] { 
                    dstAxis, 0x00, 0x80,
                    0x07, (byte)dstTriggerIndex
                });
            }
            else
            {
                clickLblCommandsLoc.Add(new byte[] {
                    dstAxis, 0x00, 0x80,
                    0x07
                });
            }

            clickLblCommandsLoc.Add(
                new byte[]
                {
                    0x14, 0x01, 0x00
                });
            byte[] clickLblCommands = clickLblCommandsLoc.SelectMany(x => x).ToArray();

            byte[] disable = MacroCompiler.ResetVirtualGamepadStickRelativeDirection(MacroCompiler.VirtualGlobalStickDirectionEnum.VirtualBoth);
            // Same 1-to-19 rule and length patching as the gyro press. There is no default here,
            // so callers always pass a mode index.
            if (modeIndex >= 1 && modeIndex <= 19)
            {
                byte[] profileCheck = MacroCompiler.CompileProfileModeCheck(modeIndex);
                List<byte[]> clickLabelCommanMode = new List<byte[]>();
                clickLabelCommanMode.Add(new byte[] { 0x05 });
                if (needNullLockedDeltaAxis)
                {
                    clickLabelCommanMode.Add(MacroCompiler.SetVarGlobalFalse(varGlobalLockedVirtualRelativeDst, varLocalLockedVirtualRelativeDst));
                }
                clickLabelCommanMode.Add(disable);
                clickLabelCommanMode.Add(clickLblCommands);
                clickLabelCommanMode.Add(new byte[] { 0x00 });

                byte[] profileStart = clickLabelCommanMode.SelectMany(x => x).ToArray();


                profileCheck[profileCheck.Length - 2] = (byte)(profileStart.Length % 0x100);
                profileCheck[profileCheck.Length - 1] = (byte)(profileStart.Length / 0x100);

                cd.Add(profileCheck);
                cd.Add(profileStart);

            }

            // The last two bytes get disable.Length + clickLblCommands.Length +
            // deactivateLabel.Length, the three arrays appended right after it.
            byte[] compareEnableLabel = new byte[]
            {
                0xBD, 0x9F, 0xA0, 0x06, 0x00,
                0xB6, 0xA0, 0x9F,
                0x06, 0x03, 0x00,
                0x06, 0x00, 0x00
            };
            byte[] deactivateLabel = new byte[]
            {
                0x96, 0x56, 0x00, 0x00,
                0x96, 0x55, 0x00, 0x00
            };

            int len = disable.Length + clickLblCommands.Length + deactivateLabel.Length;
            compareEnableLabel[compareEnableLabel.Length - 2] = (byte)(len % 0x100);
            compareEnableLabel[compareEnableLabel.Length - 1] = (byte)(len / 0x100);

            cd.Add(compareEnableLabel);
            cd.Add(disable);
            cd.Add(clickLblCommands);
            cd.Add(deactivateLabel);

            // Same backward-jump computation as the gyro press: the distance from the end of the
            // three-byte jump back to lblSwitchPos, stored as 16-bit two's complement.
            int elm = XBUtils.GetListRangeElementsTotalSize(ref cd, 0, cd.Count);
            int val = lblSwitchPos - (elm + 3);
            byte jumpTo_0 = (byte)(val & 0xff);
            byte jumpTo_1 = (byte)((val >> 8) & 0xff);
            byte[] jumpLabel = new byte[] { 0x06, jumpTo_0, jumpTo_1 }; //Close main label

            cd.Add(jumpLabel);

            return cd.SelectMany(x => x).ToArray();
        }
        /// <summary>
        /// Release for TiltVirtualDirectionRelativePress. Between 0x02 and 0x01 it optionally
        /// clears the locked variable, resets both stick directions and emits the same
        /// 11-byte-plus-axis sequence as the press's clickLblCommands. It returns null for a
        /// trigger with index 0.
        /// </summary>
        private static byte[] TiltVirtualDirectionRelativeRelease(byte dstAxis, int dstTriggerIndex, byte varGlobal, byte varLocal)
        {
            if (IsTriggerCommand(dstAxis) && (dstTriggerIndex == 0))
            {
                Tracer.TraceWrite("TiltVirtualDirectionRelativeRelease: invalid TriggerIndex!", false);
                return null;
            }
            else
            {
                // The decrement makes the trailing trigger byte zero-based, matching what the
                // press writes.
                dstTriggerIndex--;
            }
            bool needNullLockedDeltaAxis = false;
            byte varGlobalLockedVirtualRelativeDst = GetVarGlobalLockedVirtualRelativeAxis(varGlobal);
            byte varLocalLockedVirtualRelativeDst = GetVarLocalLockedVirtualRelativeAxis(varGlobalLockedVirtualRelativeDst);
            // The same both-nonzero rule as the press decides whether the clear is emitted.
            if ((varGlobalLockedVirtualRelativeDst != 0) && (varLocalLockedVirtualRelativeDst != 0))
            {
                needNullLockedDeltaAxis = true;
            }

            List<byte[]> enterLblCommandsLoc = new List<byte[]>();
            enterLblCommandsLoc.Add(new byte[]
            {
                0x96, 0x07, 0x00, 0x00, 0xc8, varGlobal, varLocal,
                0x08, 0xb7, 0x07, varLocal
            });
            if(IsTriggerCommand(dstAxis))
            {
                enterLblCommandsLoc.Add(new byte[] { 
                    dstAxis, 0x00, 0x80,
                    0x07, (byte)dstTriggerIndex
                });
            }
            else
            {
                enterLblCommandsLoc.Add(new byte[] {
                    dstAxis, 0x00, 0x80,
                    0x07
                });
            }

            enterLblCommandsLoc.Add(
                new byte[]
                {
                    0x14, 0x01, 0x00
                });
            byte[] enterLblCommands = enterLblCommandsLoc.SelectMany(x => x).ToArray();

            List<byte[]> cd = new List<byte[]>();
            // The emission order matches GyroVirtualDirectionRelativeRelease; only the closing
            // sequence differs.
            cd.Add(new byte[] { 0x02 });
            if (needNullLockedDeltaAxis)
            {
                cd.Add(MacroCompiler.SetVarGlobalFalse(varGlobalLockedVirtualRelativeDst, varLocalLockedVirtualRelativeDst));
            }
            cd.Add(MacroCompiler.ResetVirtualGamepadStickRelativeDirection(MacroCompiler.VirtualGlobalStickDirectionEnum.VirtualBoth));
            cd.Add(enterLblCommands);
            cd.Add(new byte[] { 0x01 });

            return cd.SelectMany(x => x).ToArray();
        }
        #endregion
        #endregion
    }
}
