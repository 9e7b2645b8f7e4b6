/*
 * Builds byte-array macro programs that drive a virtual stick axis or trigger from a physical
 * stick, trigger, additional stick, gyro tilt or trackpad input. The two template methods check
 * the gamepad button and the mapped key scan code. They work out the destination axis command, the
 * direction and the trigger index, then call the press or release builder, or the gyro tilt
 * builders for tilt input. Each builder joins a list of small byte arrays in order. Lengths of
 * later blocks are written into earlier ones as little-endian 16-bit values, and the press
 * builders end with a three-byte record holding a negative offset back toward the start. The press
 * builder shares the caller's deflection point list through InitDeflection and writes that list's
 * entry count into the program.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalraLia.NET.Common.Utils;
using BelsaZo;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtilModel;
using XBBindingDirectionalGroups = XBEliteWPF.Infrastructure.KeyBindingsModel.XBBindingDirectionalGroups;

namespace reWASDCommon.MacroCompilers
{
    public static partial class MacroCompiler
    {
        #region Static core

        /// <summary>
        /// Builds the trackball release program from these parts in order: a header carrying a
        /// friction-derived value t, an optional locked-axis preamble, the input command, a test
        /// block, a block that recomputes both destination axes, a second pass keyed on t, and a
        /// closing offset record. varGlobalX/Y and varLocalX/Y are the relative-axis pairs. The
        /// absolute-speed and gyro-relative slots are looked up from the destination stick commands
        /// dstStickX and dstStickY.
        /// </summary>
        private static byte[] VirtualStickReleaseTrackball(ControllerTypeEnum controllerType,
            ushort controllerIndexBitmask, REWASD_MACRO_COMMAND command, XBBindingDirectionalGroups.BaseDirectionalAnalogGroup analogGroup,
            byte dstStickX, byte dstStickY, byte varGlobalX, byte varLocalX, byte varGlobalY, byte varLocalY, byte varVirtual, Performance performance)
        {
            var listArray = new List<byte[]>();

            // Each destination axis gets its own global/local speed pair, looked up by casting
            // dstStickX or dstStickY to a command.
            var varGlobalStickSpeedX = GetVarGlobalVirtualStickAbsoluteAxisByCommand((REWASD_MACRO_COMMAND)dstStickX);
            var varLocalStickSpeedX = GetVarLocalVirtualStickAbsoluteAxisByCommand((REWASD_MACRO_COMMAND)dstStickX);

            var varGlobalStickSpeedY = GetVarGlobalVirtualStickAbsoluteAxisByCommand((REWASD_MACRO_COMMAND)dstStickY);
            var varLocalStickSpeedY = GetVarLocalVirtualStickAbsoluteAxisByCommand((REWASD_MACRO_COMMAND)dstStickY);

            var varGlobalStickX = GetVarGlobalVirtualStickGyroRelativeAxisByCommand((REWASD_MACRO_COMMAND)dstStickX);
            var varGlobalStickY = GetVarGlobalVirtualStickGyroRelativeAxisByCommand((REWASD_MACRO_COMMAND)dstStickY);

            // The locked-axis preamble is emitted only when all four locked lookups are non-zero.
            // A zero from any one of them leaves the preamble out entirely.
            var isVarGlobalLockedAxisEnabled = false;
            var varGlobalLockedAxisX = GetVarGlobalLockedVirtualRelativeAxis(varGlobalX);
            var varGlobalLockedAxisY = GetVarGlobalLockedVirtualRelativeAxis(varGlobalY);
            var varLocalLockedAxisX = GetVarLocalLockedVirtualRelativeAxis(varGlobalLockedAxisX);
            var varLocalLockedAxisY = GetVarLocalLockedVirtualRelativeAxis(varGlobalLockedAxisY);
            if (varGlobalLockedAxisX != 0 && varLocalLockedAxisX != 0 && varGlobalLockedAxisY != 0 && varLocalLockedAxisY != 0)
            {
                isVarGlobalLockedAxisEnabled = true;
            }

            // Friction is clamped to 1..100. Values above 100 become 100, and 0 becomes 1, so the
            // division that computes t never divides by zero.
            var frictionCalculated = analogGroup.TrackballFriction;
            if (frictionCalculated > 100)
            {
                frictionCalculated = 100;
            }

            if (frictionCalculated == 0)
            {
                frictionCalculated = 1;
            }

            // t falls as friction rises. Friction 50 gives (1300 - 650) / 50 = 13, friction 100
            // gives 0, and friction 1 gives (1300 - 13) / 1 = 1287. t is stored low byte first, so
            // 1287 is written as 7, 5.
            var t = ((1300 - (frictionCalculated * 1300 / 100)) / frictionCalculated);
            var axisChange = new byte[]
            {
                2,
                150, 160, 0x00, 0x00,
                150, 159, (byte) (t % 256), (byte) (t / 256),
                222, 103, 104, 162,
                182, 163, 162
            };
            listArray.Add(axisChange);
            // initialSize marks the end of the header. Both offset records in this method are
            // measured back to this point.
            var initialSize = axisChange.Length;

            if (isVarGlobalLockedAxisEnabled)
            {
                listArray.Add(SetVarGlobalToLocal(varGlobalLockedAxisX, varLocalLockedAxisX));
                listArray.Add(SetVarGlobalToLocal(varGlobalLockedAxisY, varLocalLockedAxisY));
                listArray.Add(new byte[]
                {
                    183, varLocalLockedAxisX, varLocalLockedAxisY,
                    174, varLocalLockedAxisX, 0x00, 0x00, 0x06, 0x00,
                    20, 0x01, 0x00
                });
                // The offset is initialSize minus (all bytes emitted so far plus the 3 bytes of
                // this record), so it is negative. With a 16-byte header and 40 bytes so far it is
                // 16 - 43 = -27, written as 0xE5, 0xFF in two's complement.
                var jmpDwordSize = XBUtils.GetListRangeElementsTotalSize(ref listArray, 0, listArray.Count);
                var peJmp = initialSize - (jmpDwordSize + 3);
                var full1bJmp = (byte)(peJmp & 0xFF);
                var frac1bJmp = (byte)((peJmp >> 8) & 0xFF);
                var processLabelJump = new byte[]
                {
                    6, full1bJmp, frac1bJmp
                };
                listArray.Add(processLabelJump);
            }

            // body is created here but appended only after the array that ends with body.Length.
            // Before that array comes the input command: on Steam Deck it comes from
            // ConvertSteamDeckTrackpadToSteamTrackpad with 2 and 3 for m_get_left_finger or 5 and
            // 6 otherwise; on other controllers it is the raw command, the bitmask low and high
            // bytes, and 32, 33, 34.
            var body = new byte[]
            {
                150,
                varVirtual, 0x00, 0x00,

                182,
                varLocalStickSpeedX, varVirtual,
                201, varGlobalStickSpeedX, varLocalStickSpeedX,
                200, varGlobalX, varLocalX, 0x08,

                183,
                varVirtual, varLocalX,

                200,
                varGlobalStickX, 0x20, 0x08,

                183,
                varVirtual, 0x20, dstStickX, 0x00, 0x80, varVirtual,

                150,
                varVirtual, 0x00, 0x00,

                182,
                varLocalStickSpeedY, varVirtual,
                201, varGlobalStickSpeedY, varLocalStickSpeedY,
                200, varGlobalY, varLocalY, 0x08,

                183,
                varVirtual, varLocalY,

                200,
                varGlobalStickY, 0x20, 0x08,

                183,
                varVirtual, 0x20, dstStickY, 0x00, 0x80, varVirtual,

                20, 0x01, 0x00, 1
            };

            // convert steam deck trackpad to steam trackpad
            listArray.Add(controllerType.IsSteamDeck() ? ConvertSteamDeckTrackpadToSteamTrackpad(
                controllerIndexBitmask,
                32, 33, (command == REWASD_MACRO_COMMAND.m_get_left_finger) ? (byte)2 : (byte)5,
                (command == REWASD_MACRO_COMMAND.m_get_left_finger) ? (byte)3 : (byte)6) : new byte[]
            {
                (byte) command, (byte) (controllerIndexBitmask % 256), (byte) (controllerIndexBitmask / 256), 32, 33, 34
            });

            // This block tests 32, 33 and 34, the bytes named in the input command, and ends with
            // body's length as low and high bytes. That length describes the array appended right
            // after it, so nothing may be inserted between the two.
            listArray.Add(new byte[]
            {
                150, 34, 0x00, 0x00,
                174, 32, 0x00, 0x00, 0x03, 0x00, 0x06, 0x04, 0x00,
                152, 34, 1, 0x00,
                174, 33, 0x00, 0x00, 0x03, 0x00, 0x06, 0x04, 0x00,
                152, 34, 1, 0x00,
                174, 34, 2, 0x00, 0x04, 0x00,
                150, 163, 0x00, 0x00,
                174, 162, 0x00, 0x00, 0x09, 0x00,
                174, 163, 0x00, 0x00, 0x03, 0x00, 0x06, (byte) (body.Length % 256), (byte) (body.Length / 256)
            });

            listArray.Add(body);

            // Like body, this block is created first so that its length can be written into the
            // six-byte 172 record added just before it. That record also carries t as low and high
            // bytes.
            var setVarGlobalTwoX = new byte[]
            {
                150,
                160, 0x00, 0x00,

                172,
                163, 0x2c, 0x01, 0x07, 0x00,

                154,
                163, 0x2c, 0x01, 0x06, 0x0a, 0x00,

                172,
                163, 0x01, 0x00, 0x04, 0x00,

                154,
                163, 0x01, 0x00,
                185, 103, 163, 186, 103, 162,
                185, 104, 163, 186, 104, 162
            };

            listArray.Add(new byte[]
            {
                172,
                160, (byte)(t % 256), (byte)(t/256), (byte)(setVarGlobalTwoX.Length % 256), (byte)(setVarGlobalTwoX.Length / 256)
            });
            listArray.Add(setVarGlobalTwoX);

            // bodyx2 repeats body's per-axis computation. Instead of body's 150 prefixes, it
            // starts each axis from 182 with 103 or 104, and it uses the period from
            // GetVirtualTimerPeriod(performance) in place of body's fixed 1.
            var bodyx2 = new byte[]
            {
                182, varVirtual, 103,
                182,
                varLocalStickSpeedX, varVirtual,
                201, varGlobalStickSpeedX, varLocalStickSpeedX,
                200, varGlobalX, varLocalX, 0x08,

                183,
                varVirtual, varLocalX,

                200,
                varGlobalStickX, 0x20, 0x08,

                183,
                varVirtual, 0x20, dstStickX, 0x00, 0x80, varVirtual,

                182, varVirtual, 104,
                182,
                varLocalStickSpeedY, varVirtual,
                201, varGlobalStickSpeedY, varLocalStickSpeedY,
                200, varGlobalY, varLocalY, 0x08,

                183,
                varVirtual, varLocalY,

                200,
                varGlobalStickY, 0x20, 0x08,

                183,
                varVirtual, 0x20, dstStickY, 0x00, 0x80, varVirtual,

                20,
                GetVirtualTimerPeriod(performance), 0x00,

                152, 160,
                1, 0x00,
            };

            listArray.Add(bodyx2);

            // The closing offset is computed as in the locked-axis case, so its target is again
            // the end of the header, initialSize.
            var totalLabelsSize1 = XBUtils.GetListRangeElementsTotalSize(ref listArray, 0, listArray.Count);
            var pe1 = initialSize - (totalLabelsSize1 + 3);
            var full1b = (byte)(pe1 & 0xFF);
            var frac1b = (byte)((pe1 >> 8) & 0xFF);

            var paddingArray = new byte[]
            {
                6, full1b, frac1b
            };

            listArray.Add(paddingArray);

            // Flattens every piece in insertion order. The embedded lengths and offsets are
            // correct only for this exact order.
            return listArray.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Builds the press program that maps a physical stick, trigger or additional-stick
        /// direction onto a virtual stick axis or trigger. Returns null when a trigger is involved
        /// but dstTriggerIndex is 0, or when gamepadButton is none of the three supported source
        /// kinds. deflectionPoints is passed by reference to InitDeflection.
        /// </summary>
        public static byte[] VirtualDirectionPress(GamepadButton gamepadButton, ushort controllerIndexBitmask, bool srcDirectionNegavite,
            byte dstStickAxis, bool dstDirectionNegavite, int dstTriggerIndex, byte varGlobalAxis, byte varLocalAxis,
            ref List<JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT> deflectionPoints, byte varVirtualStickDeflection,
            byte modeIndex, bool additionalStickNativeMode, Performance performance)
        {
            if (gamepadButton.IsLeftTriggerPress() || gamepadButton.IsRightTriggerPress() || IsTriggerCommand(dstStickAxis))
            {
                if (dstTriggerIndex == 0)
                {
                    Tracer.TraceWrite($"VirtualDirectionPress: invalid TriggerIndex!");
                    return null;
                }
            }

            // triggerIndex is emitted only for trigger destinations, where dstTriggerIndex has
            // already been checked to be non-zero. There, 1 and 2 become 0 and 1.
            var triggerIndex = (byte)(dstTriggerIndex - 1);
            var listArray = new List<byte[]>();
            // The count is read before InitDeflection receives the list, so it records the list
            // size at entry. The byte cast keeps only the low 8 bits.
            var deflectionPointsStamp = (byte) deflectionPoints.Count;
            // Five scratch variable numbers used throughout the program. When
            // varVirtualStickDeflection is 0x6, as the template sets it for the right and
            // additional sticks, the set 92 to 101 replaces 81 to 90.
            var negaviteBit = (byte)81;
            var fractionBit1 = (byte)82;
            var fractionBit2 = (byte)90;
            var valVar = (byte)83;
            var valVarToHalf = (byte)84;
            if (varVirtualStickDeflection == 0x6)
            {
                negaviteBit = 92;
                fractionBit1 = 93;
                fractionBit2 = 101;
                valVar = 94;
                valVarToHalf = 95;
            }

            // Each direction flag becomes a two-byte pair in the output. A negative source emits
            // 192 with the deflection variable, and a negative destination emits 192 with
            // negaviteBit. A positive direction emits 0xFF, 0xFF in that place.
            var commandSrcNegavite = (byte)192;
            var varSrcDeflectionState = varVirtualStickDeflection;
            var commandDstNegavite = (byte)192;
            var commandDstDeflectionState = negaviteBit;

            if (!srcDirectionNegavite)
            {
                commandSrcNegavite = 0xff;
                varSrcDeflectionState = 0xff;
            }

            if (!dstDirectionNegavite)
            {
                commandDstNegavite = 0xff;
                commandDstDeflectionState = 0xff;
            }

            // The absolute-axis slots are looked up from the destination command together with the
            // trigger index.
            var varGlobalVirtualStickAbsAxis = GetVarGlobalVirtualStickAbsoluteAxisByCommand((REWASD_MACRO_COMMAND)dstStickAxis, dstTriggerIndex);
            var varLocalVirtualStickAbsAxis = GetVarLocalVirtualStickAbsoluteAxisByCommand((REWASD_MACRO_COMMAND)dstStickAxis, dstTriggerIndex);

            var isVarGlobalLockedAxisEnabled = false;
            var varGlobalLockedAxis = GetVarGlobalLockedVirtualRelativeAxis(varGlobalAxis);
            var varLocalLockedAxis = GetVarLocalLockedVirtualRelativeAxis(varGlobalLockedAxis);

            // The locked-axis prefix is added only when both the given global axis and its locked
            // counterpart are non-zero.
            if (varGlobalAxis != 0 && varGlobalLockedAxis != 0)
            {
                isVarGlobalLockedAxisEnabled = true;
            }

            listArray.Add(InitDeflection(ref deflectionPoints));

            // totalLabelsSize is the size of the InitDeflection output alone. The closing offset
            // at the end is measured back to this point, so the jump target lies after those
            // bytes.
            var totalLabelsSize = listArray.SelectMany(x => x).ToArray().Length;

            byte[] processLabelHeader;
            byte[] processCommand;
            byte[] processLabelFooter;
            // Left stick uses 42 and right stick uses 43, each followed by the bitmask low and
            // high bytes (0x0102 gives 2, 1) and the two value variables. For the right stick in
            // additional-stick native mode, the ApplyAdditionalStickAxisToAnotherStick bytes are
            // appended. The input record then takes valVar for an X-axis button and valVarToHalf
            // otherwise.
            if (gamepadButton.IsLeftStickDirection() || gamepadButton.IsRightStickDirection())
            {
                var controllerCommand = gamepadButton.IsLeftStickDirection() ? (byte)42 : (byte)43;
                var controllerCommandsList = new List<byte[]>();
                var controllerCommandsListOut = new List<byte[]> { new []{ controllerCommand,
                    (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256),
                    valVar, valVarToHalf } };
                if (controllerCommand == 43 && additionalStickNativeMode)
                {
                    controllerCommandsListOut.Add(ApplyAdditionalStickAxisToAnotherStick(controllerIndexBitmask, valVar, valVarToHalf));
                }
                var controllerCommandBytes = controllerCommandsListOut.SelectMany(x => x).ToArray();
                var inputCommand = gamepadButton.IsStickXAxis() ? new byte[]
                    { 182, varVirtualStickDeflection, valVar } :
                    new byte[] { 182, varVirtualStickDeflection, valVarToHalf };

                controllerCommandsList.Add(controllerCommandBytes);
                controllerCommandsList.Add(inputCommand);
                processLabelHeader = controllerCommandsList.SelectMany(x => x).ToArray();
                processLabelFooter = new[]
                {
                    (byte) 222,
                    valVar, valVarToHalf, fractionBit2
                };
            }
            else if (gamepadButton.IsLeftTriggerPress() || gamepadButton.IsRightTriggerPress())
            {
                // For a trigger source, the 36 record uses the source trigger's index from
                // GetTriggerIndex minus one. This is separate from dstTriggerIndex, which
                // describes the destination.
                processLabelHeader = new[]
                {
                    (byte) 36,
                    (byte) (controllerIndexBitmask % 256), (byte) (controllerIndexBitmask / 256), valVar,
                    (byte) (GetTriggerIndex(gamepadButton) - 1),
                    (byte) 182, varVirtualStickDeflection, valVar
                };
                processLabelFooter = new[]
                {
                    (byte) 182,
                    fractionBit2, valVar
                };
            }
            else if (gamepadButton.IsAdditionalStickDirection())
            {
                // For the additional stick, two 36 records use indices 0 and 1 for valVar and
                // valVarToHalf. Each is followed by 166 and 164 records with 0x02, 0x00 and 0xFF,
                // 0x7F, the latter being 0x7FFF little-endian. The X/Y choice then works as in the
                // stick branch.
                var additionalCommandsList = new List<byte[]>();
                var bytesConfigAdditionalCommand = new byte[]
                    { 36, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), valVar, 0x00,
                        36, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), valVarToHalf, 0x01,
                        166, valVar, 0x02, 0x00, 164, valVar, 0xFF, 0x7F,
                        166, valVarToHalf, 0x02, 0x00, 164, valVarToHalf, 0xFF, 0x7F
                    };
                var bytesInputCommand = gamepadButton.IsStickXAxis() ? new byte[]
                    { 182, varVirtualStickDeflection, valVar } :
                    new byte[] { 182, varVirtualStickDeflection, valVarToHalf };
                additionalCommandsList.Add(bytesConfigAdditionalCommand);
                additionalCommandsList.Add(bytesInputCommand);
                processLabelHeader = additionalCommandsList.SelectMany(x => x).ToArray();
                processLabelFooter = new[]
                {
                    (byte) 222,
                    valVar, valVarToHalf, fractionBit2
                };
            }
            else
            {
                // Any other source, gyro tilt included, returns null. The template sends gyro tilt
                // to GyroTiltVirtualDirectionPress before it gets here.
                return null;
            }

            // processLabelPost ends with the relative-axis pair varGlobalAxis and varLocalAxis.
            // processCommand then adds the destination command with 0x00, 0x80 and negaviteBit,
            // plus triggerIndex only when the destination is a trigger command.
            var processLabelPost = new byte[]
            {
                195, varVirtualStickDeflection, 0x02, 0x00,
                192, negaviteBit, commandDstNegavite, commandDstDeflectionState,
                182, varLocalVirtualStickAbsAxis, negaviteBit,
                201, varGlobalVirtualStickAbsAxis, varLocalVirtualStickAbsAxis,
                200, varGlobalAxis, varLocalAxis, 0x08,
                183, negaviteBit, varLocalAxis
            };

            byte[] processCommandWithTriggerIndex =
            {
                dstStickAxis,
                0x00, 0x80,
                negaviteBit, triggerIndex
            };

            byte[] processCommandWoTriggerIndex =
            {
                dstStickAxis,
                0x00, 0x80,
                negaviteBit
            };

            var processCommandList = new List<byte[]> { processLabelPost };
            if (IsTriggerCommand(dstStickAxis))
            {
                processCommandList.Add(processCommandWithTriggerIndex);
            }
            else
            {
                processCommandList.Add(processCommandWoTriggerIndex);
            }
            processCommand = processCommandList.SelectMany(x => x).ToArray();

            var labelFeCommandsList = new List<byte[]>();
            labelFeCommandsList.Add(processLabelHeader);
            labelFeCommandsList.Add(new[]
            {
                commandSrcNegavite, varSrcDeflectionState,
                (byte) 182, negaviteBit, varVirtualStickDeflection,
                (byte) 195, varVirtualStickDeflection, (byte) 0x02, (byte) 0x00,
                (byte) 192, negaviteBit
            });
            labelFeCommandsList.Add(processLabelFooter);

            // labels FE
            var labelFeCommand = new[]
            {
                (byte) 182, fractionBit1, fractionBit2,
                (byte) 224, fractionBit1, deflectionPointsStamp, (byte) 50,
                (byte) 174, fractionBit1, (byte) 0x00, (byte) 0x00,
                (byte) ((processCommand.Length + 12) % 256), (byte) ((processCommand.Length + 12) / 256),
                (byte) 185, negaviteBit, fractionBit1,
                (byte) 186, negaviteBit, fractionBit2,
                (byte) 174, negaviteBit, (byte) 0x00, (byte) 0x00,
                (byte) (processCommand.Length % 256), (byte)(processCommand.Length / 256)
            };
            // labelFeCommand carries the deflection point count with the constant 50, then
            // processCommand.Length + 12 and processCommand.Length. The 12 is the byte count of
            // the 185, 186 and 174 records that follow the first length field, so the first length
            // reaches the end of processCommand.
            labelFeCommandsList.Add(labelFeCommand);

            // processCommand must follow labelFeCommand directly, or both lengths embedded in
            // labelFeCommand become wrong.
            labelFeCommandsList.Add(processCommand);
            var fullLabelFeCommand = labelFeCommandsList.SelectMany(x => x).ToArray();
            // With a locked axis, SetVarGlobalToLocal for the locked pair is emitted first. A
            // six-byte record carrying fullLabelFeCommand's length as low and high bytes follows
            // it.
            if (isVarGlobalLockedAxisEnabled)
            {
                listArray.Add(SetVarGlobalToLocal(varGlobalLockedAxis, varLocalLockedAxis));
                listArray.Add(new[]
                {
                    (byte) 174,
                    varLocalLockedAxis, (byte) 0x01, (byte) 0x00,
                    (byte) (fullLabelFeCommand.Length % 256), (byte)(fullLabelFeCommand.Length / 256)
                });
            }
            listArray.Add(fullLabelFeCommand);

            //timer handling
            var timerHandling = new[]
            {
                (byte) 20,
                GetVirtualTimerPeriod(performance), (byte) 0x00,
            };
            // The timer record's period byte comes from GetVirtualTimerPeriod(performance), and
            // its high byte is fixed at 0.
            listArray.Add(timerHandling);

            // Mode handling is added only for modeIndex 1 through 19. Any other value, including
            // 0, adds nothing.
            if (modeIndex >= 1 && modeIndex <= 19)
            {
                var commandSetModeHandling = new byte[]
                {
                    208, 0x01, modeIndex, 0x00, 0x00
                };

                var commandSetModeResetRelAxis = new byte[]
                {
                    5,
                    150,
                    varVirtualStickDeflection, 0x00, 0x00,

                    182,
                    varLocalVirtualStickAbsAxis, varVirtualStickDeflection,
                    201, varGlobalVirtualStickAbsAxis, varLocalVirtualStickAbsAxis,
                    200, varGlobalAxis, varLocalAxis, 0x08,

                    183,
                    varVirtualStickDeflection, varLocalAxis,
                    dstStickAxis, 0x00, 0x80, varVirtualStickDeflection,

                    20, 0x01, 0x00, 0x00
                };

                // The reset block is a fixed 26 bytes, so the two patched bytes become 26 and 0.
                // Changing the reset block changes these values automatically.
                commandSetModeHandling[commandSetModeHandling.Length - 2] = (byte)(commandSetModeResetRelAxis.Length % 256);
                commandSetModeHandling[commandSetModeHandling.Length - 1] = (byte)(commandSetModeResetRelAxis.Length / 256);

                listArray.Add(commandSetModeHandling);
                listArray.Add(commandSetModeResetRelAxis);
            }

            // The closing offset points back to the end of the InitDeflection output. With 10
            // bytes there and 200 bytes in total, it is 10 - 203 = -193, written as 0x3F, 0xFF.
            // The shift binds tighter than the mask, as in the other offset records.
            var totalLabelsSize1 = XBUtils.GetListRangeElementsTotalSize(ref listArray, 0, listArray.Count);
            var pe1 = totalLabelsSize - (totalLabelsSize1 + 3);
            var full1b = (byte)(pe1 & 0xFF);
            var frac1b = (byte)(pe1 >> 8 & 0xFF);

            var paddingArray = new byte[]
                { 6, full1b, frac1b };
            listArray.Add(paddingArray);

            return listArray.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Builds the release program. It recomputes the destination axis from the relative-axis
        /// pair, writes it using varVirtual, and ends with a single byte 1. Returns null for a
        /// trigger destination when dstTriggerIndex is 0.
        /// </summary>
        public static byte[] VirtualDirectionRelease(byte dstStickAxis, int dstTriggerIndex, byte varGlobalAxis,
            byte varLocalAxis, byte varVirtual)
        {
            if (IsTriggerCommand(dstStickAxis))
            {
                if (dstTriggerIndex == 0)
                {
                    Tracer.TraceWrite($"VirtualDirectionRelease: invalid TriggerIndex!");
                    return null;
                }
            }

            var triggerIndex = (byte)(dstTriggerIndex - 1);
            var listArray = new List<byte[]>();

            var varGlobalVirtualStickAbsAxis = GetVarGlobalVirtualStickAbsoluteAxisByCommand((REWASD_MACRO_COMMAND)dstStickAxis, dstTriggerIndex);

            var varLocalVirtualStickAbsAxis = GetVarLocalVirtualStickAbsoluteAxisByCommand((REWASD_MACRO_COMMAND)dstStickAxis, dstTriggerIndex);

            var isVarGlobalLockedAxisEnabled = false;
            var varGlobalLockedAxis = GetVarGlobalLockedVirtualRelativeAxis(varGlobalAxis);
            var varLocalLockedAxis = GetVarLocalLockedVirtualRelativeAxis(varGlobalLockedAxis);

            // Unlike the press builder, this check requires both locked lookups to be non-zero and
            // does not test varGlobalAxis itself.
            if (varGlobalLockedAxis != 0 && varLocalLockedAxis != 0)
            {
                isVarGlobalLockedAxisEnabled = true;
            }

            // The program starts with the single byte 2, so totalLabelsSize is 1 and the
            // locked-axis offset points back to just after that byte.
            var initialSize = new byte[] { 2 };
            listArray.Add(initialSize);
            var totalLabelsSize = initialSize.Length;

            if (isVarGlobalLockedAxisEnabled)
            {
                listArray.Add(SetVarGlobalToLocal(varGlobalLockedAxis, varLocalLockedAxis));
                listArray.Add(new[]
                {
                    (byte) 174,
                    varLocalLockedAxis, (byte) 0x00, (byte) 0x00, (byte) 0x06, (byte) 0x00,
                    (byte) 20, (byte) 0x01, (byte) 0x00
                });

                // With a 1-byte start and 20 bytes so far, the offset is 1 - 23 = -22, written as
                // 0xEA, 0xFF.
                var totalLabelsSize1 = XBUtils.GetListRangeElementsTotalSize(ref listArray, 0, listArray.Count);
                {
                    var pe1 = totalLabelsSize - (totalLabelsSize1 + 3);
                    var full1b = (byte)(pe1 & 0xFF);
                    var frac1b = (byte)(pe1 >> 8 & 0xFF);

                    var paddingArray = new byte[]
                        { 6, (byte)full1b, (byte)frac1b };
                    listArray.Add(paddingArray);
                }
            }

            // The minor list is flattened into one block. Trigger destinations add triggerIndex
            // (dstTriggerIndex minus one) after varVirtual, while other destinations stop at
            // varVirtual.
            var listArrayMinor = new List<byte[]>();
            listArrayMinor.Add(new[]
            {
                (byte) 150,
                varVirtual, (byte) 0x00, (byte) 0x00,
                (byte) 182,
                varLocalVirtualStickAbsAxis, varVirtual,
                (byte) 201, varGlobalVirtualStickAbsAxis, varLocalVirtualStickAbsAxis,
                (byte) 200, varGlobalAxis, varLocalAxis, (byte) 0x08,
                (byte) 183, varVirtual, varLocalAxis
            });

            if (IsTriggerCommand(dstStickAxis))
            {
                listArrayMinor.Add(new[]
                {
                    dstStickAxis, (byte) 0x00, (byte) 0x80, varVirtual, triggerIndex
                });
            }
            else
            {
                listArrayMinor.Add(new[]
                {
                    dstStickAxis, (byte) 0x00, (byte) 0x80, varVirtual
                });
            }

            listArrayMinor.Add(new byte[]
            {
                20, 0x01, 0x00
            });

            var bodyOfElementsArray = listArrayMinor.SelectMany(x => x).ToArray();
            listArray.Add(bodyOfElementsArray);
            // The final byte 1 ends the program. There is no closing offset record on this path,
            // apart from the one in the locked-axis prefix.
            listArray.Add(new byte[] { 1 });

            return listArray.SelectMany(x => x).ToArray();
        }

        #endregion

        /// <summary>
        /// Checks that the button is a stick or gyro tilt direction and that the key scan code
        /// index is valid and mapped to a virtual gamepad direction. It then derives the source
        /// direction, destination axis command, destination direction and trigger index. Returns
        /// null when a check fails or no destination matches.
        /// </summary>
        private static byte[] DirectionToVirtualDirectionPressTemplate(ushort controllerIndexBitmask,
            bool isTiltMode, ushort keyScanCodeByte, ref List<JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT> deflectionPoints,
            GamepadButton gamepadButton, byte modeIndex, bool additionalStickNativeMode, Performance performance)
        {
            if (!gamepadButton.IsAnyStickOrGyroTiltDirection() || !KeyScanCodeV2.IsValidIndex(keyScanCodeByte) ||
                !KeyScanCodeV2.IsMappedVirtualGamepadDirection(keyScanCodeByte))
            {
                return null;
            }

            var srcDirectionNegavite = false;
            var dstDirectionNegavite = false;
            byte dstStickAxis = 0x00;
            var dstTriggerIndex = 0;
            byte varStickDeflectionHandling = 0x00;
            var keyScanCode = KeyScanCodeV2.GetKeyScanCodeByIndex(keyScanCodeByte);

            // Left and down count as negative source directions. The additional stick shares 0x6
            // with the right stick. For gyro tilt the value stays 0, but only the non-gyro path
            // uses it.
            if (gamepadButton.IsLeftStickDirection())
            {
                varStickDeflectionHandling = 0x5;
                if (gamepadButton == GamepadButton.BTN_LEFT_THUMBSTICK_LEFT ||
                    gamepadButton == GamepadButton.BTN_LEFT_THUMBSTICK_DOWN)
                    srcDirectionNegavite = true;
            }

            if (gamepadButton.IsRightStickDirection())
            {
                varStickDeflectionHandling = 0x6;
                if (gamepadButton == GamepadButton.BTN_RIGHT_THUMBSTICK_LEFT ||
                    gamepadButton == GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN)
                    srcDirectionNegavite = true;
            }

            if (gamepadButton.IsAdditionalStickDirection())
            {
                varStickDeflectionHandling = 0x6;
                if (gamepadButton == GamepadButton.BTN_THUMBSTICK_3_LEFT ||
                    gamepadButton == GamepadButton.BTN_THUMBSTICK_3_DOWN)
                    srcDirectionNegavite = true;
            }

            // Destinations map as follows: left stick vertical 131, horizontal 130; right stick
            // vertical 133, horizontal 132. Left and down are negative. Both triggers use 128 and
            // differ only by dstTriggerIndex, 1 or 2.
            if (Equals(keyScanCode, KeyScanCodeV2.GamepadButtonLeftStickUp) ||
                Equals(keyScanCode, KeyScanCodeV2.GamepadButtonLeftStickDown))
                dstStickAxis = 131;

            if (Equals(keyScanCode, KeyScanCodeV2.GamepadButtonLeftStickLeft) ||
                Equals(keyScanCode, KeyScanCodeV2.GamepadButtonLeftStickRight))
                dstStickAxis = 130;

            if (Equals(keyScanCode, KeyScanCodeV2.GamepadButtonLeftStickLeft) ||
                Equals(keyScanCode, KeyScanCodeV2.GamepadButtonLeftStickDown))
                dstDirectionNegavite = true;

            if (Equals(keyScanCode, KeyScanCodeV2.GamepadButtonRightStickUp) ||
                Equals(keyScanCode, KeyScanCodeV2.GamepadButtonRightStickDown))
                dstStickAxis = 133;

            if (Equals(keyScanCode, KeyScanCodeV2.GamepadButtonRightStickLeft) ||
                Equals(keyScanCode, KeyScanCodeV2.GamepadButtonRightStickRight))
                dstStickAxis = 132;

            if (Equals(keyScanCode, KeyScanCodeV2.GamepadButtonRightStickLeft) ||
                Equals(keyScanCode, KeyScanCodeV2.GamepadButtonRightStickDown))
                dstDirectionNegavite = true;

            // converted to trigger
            if (Equals(keyScanCode, KeyScanCodeV2.GamepadButtonTriggerLeft))
            {
                dstStickAxis = 128;
                dstTriggerIndex = 1;
            }

            if (Equals(keyScanCode, KeyScanCodeV2.GamepadButtonTriggerRight))
            {
                dstStickAxis = 128;
                dstTriggerIndex = 2;
            }

            // dstStickAxis is still 0 when the key scan code matches none of the eight stick
            // directions or the two triggers.
            if (dstStickAxis == 0)
            {
                return null;
            }

            // The relative-axis slots found here are passed on as varGlobalAxis and varLocalAxis.
            // The gyro builder does not receive the source direction or the deflection value.
            var varGlobalVirtualStickRelAxis = GetVarGlobalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)dstStickAxis, dstTriggerIndex);
            var varLocalVirtualStickRelAxis = GetVarLocalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)dstStickAxis, dstTriggerIndex);

            if (gamepadButton.IsAnyGyroTiltDirection())
            {
                return GyroTiltVirtualDirectionPress(isTiltMode, gamepadButton, controllerIndexBitmask, dstStickAxis,
                    dstDirectionNegavite, dstTriggerIndex, varGlobalVirtualStickRelAxis, varLocalVirtualStickRelAxis,
                    ref deflectionPoints, performance, modeIndex);
            }

            return VirtualDirectionPress(gamepadButton, controllerIndexBitmask, srcDirectionNegavite, dstStickAxis,
                dstDirectionNegavite, dstTriggerIndex, varGlobalVirtualStickRelAxis, varLocalVirtualStickRelAxis,
                ref deflectionPoints, varStickDeflectionHandling, modeIndex, additionalStickNativeMode, performance);
        }

        /// <summary>
        /// Uses the same checks and destination mapping as the press template. Here, though, each
        /// destination selects two fixed bytes that are passed as varGlobalAxis and varLocalAxis.
        /// The source kind sets varVirtual: 0x5 for left, 0x6 for right or additional, and 0x7 for
        /// gyro tilt.
        /// </summary>
        private static byte[] DirectionToVirtualDirectionReleaseTemplate(bool isTiltMode, ushort keyScanCodeByte,
            GamepadButton gamepadButton)
        {
            if (!gamepadButton.IsAnyStickOrGyroTiltDirection() || !KeyScanCodeV2.IsValidIndex(keyScanCodeByte) ||
                !KeyScanCodeV2.IsMappedVirtualGamepadDirection(keyScanCodeByte))
            {
                return null;
            }

            byte dstStickAxis = 0x00;
            byte negaviteAxisNegavite = 0x00;
            byte negaviteInvertedAxis = 0x00;
            byte varStickDeflectionHandling = 0x00;
            var keyScanCode = KeyScanCodeV2.GetKeyScanCodeByIndex(keyScanCodeByte);

            // axis handling
            if (gamepadButton.IsLeftStickDirection())
            {
                varStickDeflectionHandling = 0x5;
            }

            if (gamepadButton.IsRightStickDirection())
            {
                varStickDeflectionHandling = 0x6;
            }

            if (gamepadButton.IsAdditionalStickDirection())
            {
                varStickDeflectionHandling = 0x6;
            }

            if (gamepadButton.IsAnyGyroTiltDirection())
            {
                varStickDeflectionHandling = 0x7;
            }

            // 0 means none of the source checks matched, so there is no deflection value to pass
            // and null is returned.
            if (varStickDeflectionHandling == 0)
            {
                return null;
            }

            if (Equals(keyScanCode, KeyScanCodeV2.GamepadButtonLeftStickUp) ||
                Equals(keyScanCode, KeyScanCodeV2.GamepadButtonLeftStickDown))
            {
                dstStickAxis = 131;
                negaviteAxisNegavite = 0x12;
                negaviteInvertedAxis = 0x6e;
            }

            if (Equals(keyScanCode, KeyScanCodeV2.GamepadButtonLeftStickLeft) ||
                Equals(keyScanCode, KeyScanCodeV2.GamepadButtonLeftStickRight))
            {
                dstStickAxis = 130;
                negaviteAxisNegavite = 0x11;
                negaviteInvertedAxis = 0x69;
            }

            if (Equals(keyScanCode, KeyScanCodeV2.GamepadButtonRightStickUp) ||
                Equals(keyScanCode, KeyScanCodeV2.GamepadButtonRightStickDown))
            {
                dstStickAxis = 133;
                negaviteAxisNegavite = 0x14;
                negaviteInvertedAxis = 0x78;
            }

            if (Equals(keyScanCode, KeyScanCodeV2.GamepadButtonRightStickLeft) ||
                Equals(keyScanCode, KeyScanCodeV2.GamepadButtonRightStickRight))
            {
                dstStickAxis = 132;
                negaviteAxisNegavite = 0x13;
                negaviteInvertedAxis = 0x73;
            }

            // Trigger destinations overwrite the axis bytes with their own pair and set
            // dstTriggerIndex to 1 or 2. The release builder needs that index to be non-zero.
            int dstTriggerIndex = 0;
            // converted to trigger
            if (Equals(keyScanCode, KeyScanCodeV2.GamepadButtonTriggerLeft))
            {
                dstStickAxis = 128;
                negaviteAxisNegavite = 0x15;
                negaviteInvertedAxis = 0x7d;
                dstTriggerIndex = 1;
            }

            if (Equals(keyScanCode, KeyScanCodeV2.GamepadButtonTriggerRight))
            {
                dstStickAxis = 128;
                negaviteAxisNegavite = 0x16;
                negaviteInvertedAxis = 0x82;
                dstTriggerIndex = 2;
            }

            if (dstStickAxis == 0)
            {
                return null;
            }

            // Gyro tilt releases go to GyroTiltVirtualDirectionRelease with isTiltMode, and the
            // deflection value is not used on that path.
            if (gamepadButton.IsAnyGyroTiltDirection())
            {
                return GyroTiltVirtualDirectionRelease(isTiltMode, dstStickAxis, dstTriggerIndex,
                    negaviteAxisNegavite, negaviteInvertedAxis);
            }

            return VirtualDirectionRelease(dstStickAxis, dstTriggerIndex, negaviteAxisNegavite,
                negaviteInvertedAxis, varStickDeflectionHandling);
        }
    }
}
