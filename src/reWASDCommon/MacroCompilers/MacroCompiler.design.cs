/*
 * Compiles mouse input into byte programs that drive a gamepad stick: a flick-stick press program,
 * a spring-mode stick press program with its release counterpart, and the per-axis smoothing block
 * the spring press embeds. Each builder collects byte blocks in a list and joins them with
 * SelectMany. Many records end in a two-byte, low-then-high count of the block placed right after
 * them. So inner blocks are built before the outer blocks that carry their counts. Both press
 * programs close with a three-byte record whose signed two-byte value is the preamble length minus
 * the position just past that record, a negative distance back to the first byte after the
 * preamble.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelsaZo;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XBBindingDirectionalGroups;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtilModel;

namespace reWASDCommon.MacroCompilers
{
    public static partial class MacroCompiler
    {
        /// <summary>
        /// Builds a flick-stick program for one analog group. The preamble comes first: smoothing,
        /// resets, duration and threshold, then the deflection table. The body follows in this
        /// order: reading the axes for the command (optionally rotated), writing the virtual X and
        /// Y axes, the nested flick state machine, and a timer record. The closing record points
        /// back to the end of the preamble. Returns null for any command other than trigger, finger
        /// or stick reads.
        /// </summary>
        private static byte[] MouseFlickStickPress(ControllerTypeEnum controllerType, BaseDirectionalAnalogGroup analogGroup, ushort controllerIndexBitmask, REWASD_MACRO_COMMAND command, bool invertX, byte varVirtualStickDeflection,
            Performance performance, short rotation = 0, bool additionalStick = false, bool additionalStickNativeMode = false)
        {
            // Blocks are appended in emission order; the finisher's offset depends on the total
            // size of everything added before it.
            var vars = new List<byte[]>();
            // The blank curve is filled with the trackpad or stick defaults, not with user
            // settings, so the flick table only varies by FlickStickThreshold.
            var mouseCurve = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();

            if (analogGroup.IsAnyTrackPadGroup)
            {
                XBUtils.SetPhysicalTrackPadCurveDeflectionDefault(ref mouseCurve);
            }
            else
            {
                XBUtils.SetStickCurveDeflectionDefault(ref mouseCurve);
            }

            // The curve is turned into the point list emitted by InitDeflection; its count, cast
            // to byte, becomes the table length operand used by the angle blocks below.
            var deflectionPoints = PrepareDeflectionPointsForCompiler(ref mouseCurve, false, analogGroup.FlickStickThreshold);
            var deflectionLength = (byte)deflectionPoints.Count;

            // Rotation is applied only for nonzero values in -90..90; for example 120 or 0 leaves
            // angleEnabled false and no rotation bytes are emitted.
            var angleEnabled = rotation != 0 && rotation >= -90 && rotation <= 90;

            // These are variable indices inside the emitted program, not data values; every block
            // below refers to them, so changing one must be matched everywhere it is embedded.
            byte VAR_STICK_ORIGIN_X = 0x51,
                 VAR_STICK_ORIGIN_Y = 0x52,
                 VAR_STICK_ANGLE = 0x5A,
                 VAR_DELTA_X = 0x53,
                 VAR_FLICK_DELTA_X = 0x56,
                 VAR_DELTA_Y = 0x54,
                 VAR_FLICK_DELTA_Y = 0x58,
                 VAR_THRESHOLD = 0x59;

            // When the deflection variable passed in equals 0x06, a second set of indices is used
            // that shares no slot with the first set.
            if (varVirtualStickDeflection == 0x06)
            {
                VAR_STICK_ORIGIN_X = 0x5C;
                VAR_STICK_ORIGIN_Y = 0x5D;
                VAR_STICK_ANGLE = 0x65;
                VAR_DELTA_X = 0x5E;
                VAR_FLICK_DELTA_X = 0x61;
                VAR_DELTA_Y = 0x5F;
                VAR_FLICK_DELTA_Y = 0x63;
                VAR_THRESHOLD = 0x64;
            }

            // Stays 0 when the group matches none of the five checks, and that 0 is still embedded
            // in every state record below.
            var VAR_GLOBAL_FLICK_STICK = 0;
            if (analogGroup.IsLeftStickGroup)
            {
                VAR_GLOBAL_FLICK_STICK = GetVarGlobalFlickStick(VirtualGlobalAnalogButtonEnum.LeftStick);
            }
            else if (analogGroup.IsRightStickGroup)
            {
                VAR_GLOBAL_FLICK_STICK = GetVarGlobalFlickStick(VirtualGlobalAnalogButtonEnum.RightStick);
            }
            else if (analogGroup.IsAdditionalStickGroup)
            {
                VAR_GLOBAL_FLICK_STICK = GetVarGlobalFlickStick(VirtualGlobalAnalogButtonEnum.AdditionalStick);
            }
            else if (analogGroup.IsTrackPad1Group)
            {
                VAR_GLOBAL_FLICK_STICK = GetVarGlobalFlickStick(VirtualGlobalAnalogButtonEnum.TrackPad1);
            }
            else if (analogGroup.IsTrackPad2Group)
            {
                VAR_GLOBAL_FLICK_STICK = GetVarGlobalFlickStick(VirtualGlobalAnalogButtonEnum.TrackPad2);
            }

            // With invertX false, both the factor and the deflection operand of the X write become
            // 0xFF. With invertX true, they are 0xC0 and the real deflection variable. The Y write
            // always uses 0xFF, 0xFF.
            byte invertXFactor = 0xC0;
            byte virtualStickDeflection = varVirtualStickDeflection;

            if (!invertX)
            {
                invertXFactor = 0xFF;
                virtualStickDeflection = 0xFF;
            }

            // Correction applies to Steam trackpad groups and to every group on Sony-touchpad and
            // Switch controllers. Steam trackpads get coefficient 40 and the others get 10; the
            // coefficient is only emitted when isMouseCorrection is true.
            var isMouseCorrection = (controllerType.IsAnySteam() && analogGroup.IsAnyTrackPadGroup) ||
                                    controllerType.IsGamepadWithSonyTouchpad() ||
                                    controllerType.IsNintendoSwitch();
            var mouseCorrectionCoef = (controllerType.IsAnySteam() && analogGroup.IsAnyTrackPadGroup) ? 40 : 10;

            // Default reset speed is 10 for sticks and 24 for trackpads, before the
            // controller-specific overrides below.
            byte flickStickResetSpeed = (analogGroup.IsAnyTrackPadGroup == false) ? (byte)10 : (byte)24;

            // On Sony-touchpad and Switch controllers, MouseFlickSmoothing in 1..32 replaces the
            // speed, and anything else falls back to 10 even for a trackpad group. For example, 16
            // gives 16, while 0 or 40 gives 10.
            if (controllerType.IsGamepadWithSonyTouchpad() || controllerType.IsNintendoSwitch())
            {
                if (analogGroup.MouseFlickSmoothing > 0 && analogGroup.MouseFlickSmoothing <= 32)
                {
                    flickStickResetSpeed = (byte)analogGroup.MouseFlickSmoothing;
                }
                else
                {
                    // fallback to default smoothness value
                    flickStickResetSpeed = 10;
                }
            }

            // Steam trackpad groups use the same 1..32 override but fall back to 24; this check
            // runs after the Sony/Switch one, so it wins for a controller matching both.
            if (controllerType.IsAnySteam() && analogGroup.IsAnyTrackPadGroup)
            {
                if (analogGroup.MouseFlickSmoothing > 0 && analogGroup.MouseFlickSmoothing <= 32)
                {
                    flickStickResetSpeed = (byte)analogGroup.MouseFlickSmoothing;
                }
                else
                {
                    // fallback to default smoothness value
                    flickStickResetSpeed = 24;
                }
            }

            if (flickStickResetSpeed > 32)
            {
                flickStickResetSpeed = 32;
            }

            // Preamble emitted once before the loop body. FlickStickDuration and
            // FlickStickThreshold are split low byte then high byte; for example, a duration of
            // 300 becomes 44, 1. Values above 65535 lose their upper bits.
            var preMacroBytes = new byte[]
            {
                //smooth
                232, 0, flickStickResetSpeed, 0,
                150, 111, 0, 0,
                150, VAR_FLICK_DELTA_X, 0, 0,
                150, VAR_FLICK_DELTA_Y, 0, 0,
                150, 80, 0, 0,
                150, 109, (byte)(analogGroup.FlickStickDuration % 256u), (byte)(analogGroup.FlickStickDuration / 256u),
                150, 114, (byte)(analogGroup.FlickStickThreshold % 256), (byte)(analogGroup.FlickStickThreshold / 256),
                237, 109, 114, 209, (byte)VAR_GLOBAL_FLICK_STICK, GetFirstNonZeroBit(controllerIndexBitmask),
                14, 0, 150, 32, 0, 0, 150, 33, 255, 127, 238, 32, 33, 32, 33, 79
            };
            vars.Add(preMacroBytes);
            // The deflection table sits after the setup bytes and is still part of the preamble.
            vars.Add(InitDeflection(ref deflectionPoints));

            // Captured before any body block is added; the finisher below uses this preamble size
            // as the target of its backward offset.
            var length = vars.SelectMany(x => x).ToArray().Length;

            // vars2 holds the axis-read stage only; it is flattened into one block before the
            // virtual-pad writes.
            var vars2 = new List<byte[]>();
            switch (command)
            {
                case REWASD_MACRO_COMMAND.m_get_trigger:
                {
                    // The trigger command emits bytes only for an additional stick outside native
                    // mode; otherwise vars2 stays empty and the program carries no axis read.
                    if (additionalStick && additionalStickNativeMode == false)
                    {
                        // Reads the two axes into VAR_DELTA_X and VAR_DELTA_Y through the 0 and 1
                        // selectors.
                        vars2.Add(GetSpecialStickAxis(controllerIndexBitmask, VAR_DELTA_X, VAR_DELTA_Y, 0, 1));
                        if (angleEnabled)
                        {
                            // Rotation operand is the absolute angle as two bytes; for example,
                            // -45 becomes 45, 0, and the sign is supplied by the separate two-byte
                            // record added next.
                            vars2.Add(new byte[]
                            {
                                150, 33, (byte)(Math.Abs(rotation) % 256), (byte)(Math.Abs(rotation) / 256),
                                156, 33, 108, 1
                            });
                            if (rotation < 0)
                            {
                                vars2.Add(new byte[]
                                {
                                    190, 33
                                }); // negative
                            }
                            vars2.Add(new byte[]
                            {
                                227, VAR_DELTA_X, VAR_DELTA_Y, 33,
                            });
                        }

                        // Same tail as the other cases: it feeds the delta pair into
                        // VAR_STICK_ANGLE and VAR_STICK_ORIGIN_Y and embeds deflectionLength.
                        vars2.Add(new byte[]
                        {
                            222, VAR_DELTA_X, VAR_DELTA_Y, VAR_STICK_ANGLE,
                            182, VAR_STICK_ORIGIN_Y, VAR_STICK_ANGLE, 224,
                            VAR_STICK_ORIGIN_Y, deflectionLength, 50
                        });
                    }

                    break;
                }
                case REWASD_MACRO_COMMAND.m_get_left_finger:
                case REWASD_MACRO_COMMAND.m_get_right_finger:
                {
                    // Steam Deck trackpads go through ConvertSteamDeckTrackpadToSteamTrackpad with
                    // selector pair 0x02/0x03 for the left finger and 0x05/0x06 for the right.
                    // Other controllers emit the command byte itself with the bitmask split into
                    // two bytes and three target variables.
                    vars2.Add(controllerType.IsSteamDeck()
                        ? ConvertSteamDeckTrackpadToSteamTrackpad(controllerIndexBitmask, VAR_DELTA_X, VAR_DELTA_Y,
                            command == REWASD_MACRO_COMMAND.m_get_left_finger ? (byte)0x02 : (byte)0x05,
                            command == REWASD_MACRO_COMMAND.m_get_left_finger ? (byte)0x03 : (byte)0x06)
                        : new byte[]
                        {
                            (byte)command, 
                            (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256),
                            VAR_DELTA_X, VAR_DELTA_Y, VAR_THRESHOLD
                        });

                    // Uses VAR_THRESHOLD as a counter, adding 1 for each axis compared against
                    // zero. Then compares the counter with 2 and works on both deltas with 0x7FFF
                    // (255, 127) before the final Y record.
                    vars2.Add(new byte[]
                    {
                        150, VAR_THRESHOLD, 0, 0,
                        174, VAR_DELTA_X, 0, 0, 3, 0, 6, 4, 0,
                        152, VAR_THRESHOLD, 1, 0, 174, VAR_DELTA_Y, 0, 0, 3, 0, 6, 4, 0,
                        152, VAR_THRESHOLD, 1, 0,
                        174, VAR_THRESHOLD, 0x02, 0, 10, 0,
                        164, VAR_DELTA_X, 255, 127,
                        164, VAR_DELTA_Y, 255, 127,
                        190, VAR_DELTA_Y
                    });

                    // Same rotation sequence as the trigger case, emitted after the finger
                    // post-processing so it rotates the adjusted deltas.
                    if (angleEnabled)
                    {
                        vars2.Add(new byte[]
                        {
                            150, 33, (byte)(Math.Abs(rotation) % 256), (byte)(Math.Abs(rotation) / 256),
                            156, 33, 108, 1
                        });
                        if (rotation < 0)
                        {
                            vars2.Add(new byte[]
                            {
                                190, 33
                            }); // negative
                        }
                        vars2.Add(new byte[]
                        {
                            227, VAR_DELTA_X, VAR_DELTA_Y, 33
                        });
                    }

                    vars2.Add(new byte[]
                    {
                        222, VAR_DELTA_X, VAR_DELTA_Y, VAR_STICK_ANGLE,
                        182, VAR_STICK_ORIGIN_Y, VAR_STICK_ANGLE, 224, VAR_STICK_ORIGIN_Y, deflectionLength, 50
                    });

                    break;
                }
                case REWASD_MACRO_COMMAND.m_get_left_stick:
                case REWASD_MACRO_COMMAND.m_get_right_stick:
                {
                    // Stick reads emit the command byte directly, followed by the bitmask as low
                    // and high bytes and the two delta variables.
                    vars2.Add(new byte[]
                    {
                        //command
                        (byte)command,
                        (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256),
                        VAR_DELTA_X, VAR_DELTA_Y
                    });
                    
                    // Only the right-stick read in native mode also folds the additional stick's
                    // axes into the same delta variables.
                    if (command == REWASD_MACRO_COMMAND.m_get_right_stick & additionalStickNativeMode)
                    {
                        vars2.Add(ApplyAdditionalStickAxisToAnotherStick(controllerIndexBitmask, VAR_DELTA_X,
                            VAR_DELTA_Y));
                    }

                    if (angleEnabled)
                    {
                        vars2.Add(new byte[]
                        {
                            150, 33, (byte)(Math.Abs(rotation) % 256), (byte)(Math.Abs(rotation) / 256),
                            156, 33, 108, 1
                        });
                        if (rotation < 0)
                        {
                            vars2.Add(new byte[]
                            {
                                190, 33
                            }); // negative
                        }
                        vars2.Add(new byte[]
                        {
                            227, VAR_DELTA_X, VAR_DELTA_Y, 33
                        });
                    }

                    vars2.Add(new byte[]
                    {
                        222, VAR_DELTA_X, VAR_DELTA_Y, VAR_STICK_ANGLE,
                        182, VAR_STICK_ORIGIN_Y, VAR_STICK_ANGLE, 224, VAR_STICK_ORIGIN_Y, deflectionLength, 50
                    });

                    break;
                }
                default:
                {
                    // Unsupported commands return before anything else is built, so callers must
                    // handle a null program.
                    return null;
                }
            }

            var varsWrapperFlick = vars2.SelectMany(x => x).ToArray();

            // X write block: the first record takes VAR_DELTA_X with the invert operands chosen
            // above. The second record works on the angle, origin and deflection variables and
            // ends by storing the result back into VAR_DELTA_X.
            var varsVirtPad = new List<byte[]>
            {
                new byte[]
                {
                    0xB6, varVirtualStickDeflection, VAR_DELTA_X, invertXFactor, virtualStickDeflection,
                    0xB6, VAR_STICK_ORIGIN_X, varVirtualStickDeflection, 0xC3, varVirtualStickDeflection, 0x02, 0x00,
                    0xBF, VAR_STICK_ORIGIN_X
                }
            };
            varsVirtPad.Add(new byte[] {
                0xAE, VAR_STICK_ANGLE, 0x00, 0x00, 0x09, 0x00, 0xB9, VAR_STICK_ORIGIN_X, VAR_STICK_ORIGIN_Y,
                0xBA, VAR_STICK_ORIGIN_X, VAR_STICK_ANGLE, 0x06, 0x04, 0x00,
                0x96, VAR_STICK_ORIGIN_X, 0x00, 0x00,
                0xC3, varVirtualStickDeflection, 0x02, 0x00,
                0xC0, VAR_STICK_ORIGIN_X,
                0xB6, VAR_DELTA_X, VAR_STICK_ORIGIN_X
            });
            var varsVirtPadWrapperX = varsVirtPad.SelectMany(x => x).ToArray();
            
            
            // The list is reused for Y. The Y block has the same layout as X except that its
            // invert operands are fixed at 0xFF, 0xFF and it reads and stores VAR_DELTA_Y.
            varsVirtPad = new List<byte[]>
            {
                new byte[]
                {
                    0xB6, varVirtualStickDeflection, VAR_DELTA_Y, 0xFF, 0xFF,
                    0xB6, VAR_STICK_ORIGIN_X, varVirtualStickDeflection, 0xC3, varVirtualStickDeflection, 0x02, 0x00,
                    0xBF, VAR_STICK_ORIGIN_X
                }
            };
            varsVirtPad.Add(new byte[] {
                0xAE, VAR_STICK_ANGLE, 0x00, 0x00, 0x09, 0x00, 0xB9, VAR_STICK_ORIGIN_X, VAR_STICK_ORIGIN_Y,
                0xBA, VAR_STICK_ORIGIN_X, VAR_STICK_ANGLE, 0x06, 0x04, 0x00,
                0x96, VAR_STICK_ORIGIN_X, 0x00, 0x00,
                0xC3, varVirtualStickDeflection, 0x02, 0x00,
                0xC0, VAR_STICK_ORIGIN_X,
                0xB6, VAR_DELTA_Y, VAR_STICK_ORIGIN_X
            });
            var varsVirtPadWrapperY = varsVirtPad.SelectMany(x => x).ToArray();

            // Order matters: read/rotate first, then the X and Y writes, then the flick state
            // machine added further down.
            vars.Add(varsWrapperFlick);
            vars.Add(varsVirtPadWrapperX);
            vars.Add(varsVirtPadWrapperY);

            // Starts with a state record keyed by the global flick variable and the bitmask's
            // first nonzero bit. It ends with 0x42, 0x4F. The length is 5 bytes without correction
            // and 27 bytes with the 22-byte correction record; the enclosing blocks pick up
            // whichever length results.
            var varsSetMouseCoreX = new List<byte[]>
            {
                new byte[]
                {
                    206, (byte)VAR_GLOBAL_FLICK_STICK, GetFirstNonZeroBit(controllerIndexBitmask)
                }
            };
            if (isMouseCorrection)
            {
                // Embeds mouseCorrectionCoef and flickStickResetSpeed as 16-bit values; for
                // example, Steam trackpad defaults give 40, 0 and 24, 0.
                varsSetMouseCoreX.Add(new byte[]
                {
                    0xB6, 0x22, 0x4F, 0xBF, 0x22, 0xAA, 0x22, (byte)(mouseCorrectionCoef % 256),
                    (byte)(mouseCorrectionCoef / 256), 0x07, 0x00, 0xE9, 0x00, 0x4F, 0x4F, 0x06, 0x04, 0x00, 0xe8, 0x00,
                    (byte)(flickStickResetSpeed % 256),
                    (byte)(flickStickResetSpeed / 256),
                });
            }
            varsSetMouseCoreX.Add(new byte[]
            {
                0x42, 0x4F
            });
            var deflectionCompensatorCaller = varsSetMouseCoreX.SelectMany(x => x).ToArray();

            // Shared arithmetic block, embedded unchanged in both the X and Y decompensation
            // wrappers; its length is what the preceding record's last two bytes hold.
            var correctionBytes = new byte[]
            {
                182, 32, 80, 182, 33, 80, 158, 33, 232, 3, 183, 79, 33, 156, 33, 232, 3, 184, 32, 33, 182, 80, 32
            };

            // X wrapper: FlickStickSensitivity is split into two bytes, and correctionBytes and
            // deflectionCompensatorCaller follow records that end in their lengths. Both inner
            // arrays must exist before this is built.
            var decompensateEmulatorMouseX = new List<byte[]>
            {
                new byte[]
                {
                    238, VAR_DELTA_X, VAR_DELTA_Y, VAR_FLICK_DELTA_X, VAR_FLICK_DELTA_Y, 79,
                    156, 79, (byte)(analogGroup.FlickStickSensitivity % 256), (byte)(analogGroup.FlickStickSensitivity / 256),
                    182, 32, 79, 158, 79, 232, 3, 182, 33, 79, 156, 33, 232, 3, 184, 32, 33, 183, 80, 32,
                    182, 32, 80, 191, 32, 172, 32, 232, 3,
                    (byte)(correctionBytes.Length % 256), (byte)(correctionBytes.Length / 256)
                },
                correctionBytes,
                new byte[]
                {
                    174, 79, 0, 0,
                    (byte)(deflectionCompensatorCaller.Length % 256), (byte)(deflectionCompensatorCaller.Length / 256)
                },
                deflectionCompensatorCaller
            }.SelectMany(x => x).ToArray();

            // Counts how many flick deltas are nonzero and compares the count with 2. The two copy
            // records move the current deltas into the flick deltas. The trailing 0, 0 are patched
            // next.
            var speedSetter = new byte[]
            {
                150, 33, 0, 0,
                174, VAR_FLICK_DELTA_X, 0, 0, 3, 0, 6, 4, 0,
                152, 33, 1, 0,
                174, VAR_FLICK_DELTA_Y, 0, 0, 3, 0, 6, 4, 0,
                152, 33, 1, 0,
                174, 33, 2, 0, 3, 0, 6, 9, 0,
                182, VAR_FLICK_DELTA_X, VAR_DELTA_X,
                182, VAR_FLICK_DELTA_Y, VAR_DELTA_Y,
                6, 0, 0
            };
            // The trailing two bytes take the X wrapper's length, which sits immediately after
            // speedSetter in varsSubBuild.
            speedSetter[speedSetter.Length - 2] = (byte)(decompensateEmulatorMouseX.Length % 256);
            speedSetter[speedSetter.Length - 1] = (byte)(decompensateEmulatorMouseX.Length / 256);

            // The last two bytes hold speedSetter's length, and speedSetter follows it directly in
            // varsSubBuild.
            var flickStateCheck = new byte[]
            {
                209, (byte)VAR_GLOBAL_FLICK_STICK, GetFirstNonZeroBit(controllerIndexBitmask),
                (byte)(speedSetter.Length % 256), (byte)(speedSetter.Length / 256)
            };

            // Copies the current deltas into the flick delta variables; in varsSubBuild it runs
            // after the X wrapper.
            var flickDeltaCopy = new byte[]
            {
                182, VAR_FLICK_DELTA_X, VAR_DELTA_X,
                182, VAR_FLICK_DELTA_Y, VAR_DELTA_Y
            };

            // Reset record: it clears the same variables the preamble clears and re-emits the
            // smoothing speed and the 109/114 pair. It appears twice in the output: inside
            // varsSubBuild and at the end of flickStarter.
            var flickReset = new byte[]
            {
                207, (byte)VAR_GLOBAL_FLICK_STICK, GetFirstNonZeroBit(controllerIndexBitmask),
                150, 111, 0, 0,
                150, VAR_FLICK_DELTA_X, 0, 0,
                150, VAR_FLICK_DELTA_Y, 0, 0,
                150, 80, 0, 0,
                232, 0, flickStickResetSpeed, 0,
                237, 109, 114
            };

            // Y wrapper: it differs from the X wrapper by a leading zero check with three clearing
            // records, and by ending with a record that carries flickReset's length, since
            // flickReset follows it in flickStarter.
            var decompensateEmulatorMouseY = new List<byte[]>
            {
                new byte[]
                {
                    238, VAR_FLICK_DELTA_X, VAR_FLICK_DELTA_Y, VAR_FLICK_DELTA_X, VAR_FLICK_DELTA_Y, 79,
                    174, 79, 0, 0, 3, 0, 6, 12, 0,
                    150, 111, 0, 0,
                    150, VAR_FLICK_DELTA_X, 0, 0,
                    150, VAR_FLICK_DELTA_Y, 0, 0,
                    156, 79, (byte)(analogGroup.FlickStickSensitivity % 256), (byte)(analogGroup.FlickStickSensitivity / 256),
                    182, 32, 79, 158, 79, 232, 3, 182, 33, 79, 156, 33, 232, 3, 184, 32, 33, 183, 80, 32,
                    182, 32, 80, 191, 32, 172, 32, 232, 3,
                    (byte)(correctionBytes.Length % 256), (byte)(correctionBytes.Length / 256)
                },
                correctionBytes,
                new byte[]
                {
                    174, 79, 0, 0,
                    (byte)(deflectionCompensatorCaller.Length % 256), (byte)(deflectionCompensatorCaller.Length / 256)
                },
                deflectionCompensatorCaller,
                new byte[]
                {
                    6, (byte)(flickReset.Length % 256), (byte)(flickReset.Length / 256)
                }
            }.SelectMany(x => x).ToArray();

            // Mirrors speedSetter's nonzero count on the flick deltas, then sets variable 111. Its
            // last two bytes carry the Y wrapper's length, and the Y wrapper follows.
            var flickStarter = new List<byte[]>
            {
                new byte[]
                {
                    150, 33, 0, 0,
                    174, VAR_FLICK_DELTA_X, 0, 0, 3, 0, 6, 4, 0,
                    152, 33, 1, 0,
                    174, VAR_FLICK_DELTA_Y, 0, 0, 3, 0, 6, 4, 0,
                    152, 33, 1, 0,
                    174, 33, 2, 0, 7, 0,
                    150, 111, 1, 0, 6, 4, 0,
                    150, 111, 0, 0,
                    174, 111, 0, 0,
                    (byte)(decompensateEmulatorMouseY.Length % 256), (byte)(decompensateEmulatorMouseY.Length / 256)
                },
                decompensateEmulatorMouseY,
                flickReset
            }.SelectMany(x => x).ToArray();

            // Sequence: a check on variable 111 carrying flickReset's length, then flickReset, the
            // state check, the speed setter, the X wrapper and the delta copy. It ends with a
            // record carrying flickStarter's length, because firstSub places flickStarter right
            // after this block.
            var varsSubBuild = new List<byte[]>
            {
                new byte[]
                {
                    174, 111, 0, 0,
                    (byte)(flickReset.Length % 256), (byte)(flickReset.Length / 256)
                },
                flickReset,
                flickStateCheck,
                speedSetter,
                decompensateEmulatorMouseX,
                flickDeltaCopy,
                new byte[]
                {
                    6, (byte)(flickStarter.Length % 256), (byte)(flickStarter.Length / 256)
                }
            }.SelectMany(x => x).ToArray();

            // Outer header compares VAR_STICK_ANGLE with FlickStickThreshold. Its count bytes
            // start as 0, 0 and are filled with varsSubBuild's length just below, before the
            // header is flattened.
            var firstSub = new List<byte[]>
            {
                new byte[]
                {
                    0xAC, VAR_STICK_ANGLE, (byte)(analogGroup.FlickStickThreshold % 256), (byte)(analogGroup.FlickStickThreshold / 256)
                },
                new byte[] {
                    0, 0
                }
            };
            // Patched through the list's element, so the array that gets flattened already carries
            // the real length.
            firstSub[1][0] = (byte)(varsSubBuild.Length % 256);
            firstSub[1][1] = (byte)(varsSubBuild.Length / 256);
            firstSub.Add(varsSubBuild);
            firstSub.Add(flickStarter);
            var varsGetMaxXFirstSub = firstSub.SelectMany(x => x).ToArray();
            vars.Add(varsGetMaxXFirstSub);
            // Timer record placed last in the body; its middle byte comes from the selected
            // performance level.
            var timer1 = new byte[]
            {
                20, GetVirtualTimerPeriod(performance), 0x00
            };
            vars.Add(timer1);

            // Size of preamble plus body. For example, with a 100-byte preamble and a 400-byte
            // total, the delta is 100 - 403 = -303.
            var deflectionFinisherLength = XBUtils.GetListRangeElementsTotalSize(ref vars, 0, vars.Count);
            var deflectionFinisherDelta = length - (deflectionFinisherLength + 3);

            // -303 is written as 0xD1, 0xFE, its 16-bit two's-complement low and high bytes; a
            // program larger than 16 bits of offset would not fit.
            byte deflectionFinisherDelta1 = (byte)(deflectionFinisherDelta & 0xFF);
            byte deflectionFinisherDelta2 = (byte)((deflectionFinisherDelta >> 8) & 0xFF);

            var deflectionFinisher = new byte[]
            {
                0x06, deflectionFinisherDelta1, deflectionFinisherDelta2
            }; // end

            vars.Add(deflectionFinisher);

            var finalResult = vars.SelectMany(x => x).ToArray();

            return finalResult;
        }

        /// <summary>
        /// Builds a spring-mode stick program from mouse motion. The preamble is the deflection
        /// table and per-axis setup. Per-axis blocks follow for motion, deflection switching,
        /// smoothing and limiting, then writes into physical stick variables, a timer, and an
        /// optional profile-mode reset. The same backward finisher as the flick program closes it.
        /// Returns null when Smoothing is outside 1..32.
        /// </summary>
        private static byte[] MouseStickSpringModePress(BaseDirectionalAnalogGroup directionalGroup,
            ref VirtualStickSettings virtualStickSettings,
            byte dstStickX, byte dstStickY, byte varGlobalX, byte varLocalX, byte varGlobalY,
            byte varLocalY, ref List<JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT> deflectionPoints, bool invertX, bool invertY,
            ushort mouseControllerBitmask, Performance performance, byte modeIndex = 0)
        {
            var deflectionLength = (byte)deflectionPoints.Count;
            var vars = new List<byte[]>();

            // Takes the smaller of InitialDeflection and MaxDeflection; for example, Max 20000
            // with Initial 5000 gives 5000, and equal values give the same number either way.
            var dstDeflectionX = virtualStickSettings.MaxDeflection > virtualStickSettings.InitialDeflection
                ? virtualStickSettings.InitialDeflection
                : virtualStickSettings.MaxDeflection;
            var dstDeflectionY = virtualStickSettings.MaxDeflection > virtualStickSettings.InitialDeflectionY
                ? virtualStickSettings.InitialDeflectionY
                : virtualStickSettings.MaxDeflection;

            // Program variable indices for the combined deflection; groups bound to the virtual
            // right stick use a separate pair.
            byte VAR_FLICK_DELTA_X = 0x52,
                VAR_FLICK_DELTA_Y = 0x5a;

            if (directionalGroup.IsBoundToVirtualRightStick)
            {
                VAR_FLICK_DELTA_X = 0x5d;
                VAR_FLICK_DELTA_Y = 0x65;
            }

            // The check is done on the byte-cast value; a null return here means no block was
            // built and nothing was added to vars.
            if ((byte)directionalGroup.Smoothing == 0 || (byte)directionalGroup.Smoothing > 32)
            {
                return null;
            }

            // Setup emitted after the deflection table. It holds two smoothing records with slot
            // operands 0 and 1, two bitmask-keyed reads, and six records on the per-axis
            // variables. X uses 0x9F, 0xA3, 0xA4, 0xA5 and 0xAC, and Y uses 0xA2, 0xA6, 0xA7, 0xA8
            // and 0xAD.
            var preMacroBytes = new byte[]
            {
                //smooth
                232, 0, (byte)directionalGroup.Smoothing, 0,
                232, 1, (byte)directionalGroup.Smoothing, 0,
                32, (byte)(mouseControllerBitmask % 256), (byte)(mouseControllerBitmask / 256), 158,
                33, (byte)(mouseControllerBitmask % 256), (byte)(mouseControllerBitmask / 256), 161,

                150, 0x9F, 0x00, 0x00,
                150, 0xA5, 0x00, 0x00,
                150, 0xA2, 0x00, 0x00,
                150, 0xA8, 0x00, 0x00,
                150, 0xAC, 0x00, 0x00,
                150, 0xAD, 0x00, 0x00,
            };
            vars.Add(InitDeflection(ref deflectionPoints));
            vars.Add(preMacroBytes);
            // The preamble size here is the table plus the setup bytes, in that order; the
            // finisher points back to the first byte after them.
            var length = vars.SelectMany(x => x).ToArray().Length;

            // X motion block: it reads through the bitmask into 0x9D and combines it with the
            // 0x9F/0x9E values. It applies ScaleFactorX as a two-byte ratio and uses NoiseFilter +
            // 1 (a filter of 0 gives 1, 0) against the 0xAC counter.
            var flickSetterX = new byte[]
            {
                0x20, (byte)(mouseControllerBitmask % 256), (byte)(mouseControllerBitmask / 256),
                0x9D,
                0xB6, 0x9F, 0x9D,
                0xB8, 0x9F, 0x9E,
                0xB6, 0x9E, 0x9D,
                0xC2, 0x9F, 0x9C, 0x9F,
                (byte)(directionalGroup.ScaleFactorX % 256), (byte)(directionalGroup.ScaleFactorX / 256), //ratio

                0xAE, 0x9F, 0x00, 0x00,
                0x07, 0x00,
                0x96, 0xAC, 0x00, 0x00,
                0x06, 10, 0x00,
                0xAA, 0xAC,
                (byte)((directionalGroup.NoiseFilter + 1) % 256), (byte)((directionalGroup.NoiseFilter + 1) / 256),
                0x04, 0x00,
                0x98, 0xAC, 0x01, 0x00
            };
            vars.Add(flickSetterX);

            // Y counterpart built on 0xA0, 0xA1 and 0xA2 with ScaleFactorY and the 0xAD counter.
            var flickSetterY = new byte[]
            {
                0x21, (byte)(mouseControllerBitmask % 256), (byte)(mouseControllerBitmask / 256),
                0xA0,
                0xB6, 0xA2, 0xA0,
                0xB8, 0xA1, 0xA2,
                0xB6, 0xA2, 0xA1,

                0xB6, 0xA1, 0xA0,

                0xB6, 0xAF, 0xA2,
                0xC2, 0xA2, 0x9C, 0xA2,
                (byte)(directionalGroup.ScaleFactorY % 256), (byte)(directionalGroup.ScaleFactorY / 256), //ratio

                0xAE, 0xA2, 0x00, 0x00,
                0x07, 0x00,
                0x96, 0xAD, 0x00, 0x00,
                0x06, 10, 0x00,
                0xAA, 0xAD,
                (byte)((directionalGroup.NoiseFilter + 1) % 256), (byte)((directionalGroup.NoiseFilter + 1) / 256),
                0x04, 0x00,
                0x98, 0xAD, 0x01, 0x00
            };
            vars.Add(flickSetterY);

            // Combines the 0x9F/0xA2 pair into the deflection variables and embeds
            // deflectionLength. Its last two bytes are patched with switchDeflFuncEnd's length,
            // which follows it directly.
            var switchDeflFunc = new byte[]
            {
                //changes deflection
                0xDE, 0x9F, 0xA2, VAR_FLICK_DELTA_Y, 0xC1, VAR_FLICK_DELTA_Y,
                0xB6, VAR_FLICK_DELTA_X, VAR_FLICK_DELTA_Y,
                0xE0, VAR_FLICK_DELTA_X, deflectionLength, 0x32,

                0xAA, VAR_FLICK_DELTA_X, 1, 0, 11, 0,
                0x96, 0x9F, 0, 0,
                0x96, 0xA2, 0, 0,
                0x06, 0, 0
            };
            // Per axis, this works the combined delta against dstDeflectionX or dstDeflectionY and
            // stores the outcome back into 0x9F or 0xA2.
            var switchDeflFuncEnd = new byte[]
            {
                0xB9, 0x9F, VAR_FLICK_DELTA_X, 0xBA, 0x9F, VAR_FLICK_DELTA_Y, 0xB6, 0xA3, VAR_FLICK_DELTA_X,
                0x98, 0xA3, (byte)(dstDeflectionX % 256), (byte)(dstDeflectionX / 256), //safe deadzone for sticky case
                0xB9, 0xA3, 0x9F, 0xBA, 0xA3, VAR_FLICK_DELTA_X,
                0x9C, 0xA3, 0x01, 0x00,
                0xB6, 0x9F, 0xA3,

                0xB9, 0xA2, VAR_FLICK_DELTA_X, 0xBA, 0xA2, VAR_FLICK_DELTA_Y, 0xB6, 0xA6, VAR_FLICK_DELTA_X,
                0x98, 0xA6, (byte)(dstDeflectionY % 256), (byte)(dstDeflectionY / 256), //safe deadzone for sticky case
                0xB9, 0xA6, 0xA2, 0xBA, 0xA6, VAR_FLICK_DELTA_X,
                0x9C, 0xA6, 0x01, 0x00,
                0xB6, 0xA2, 0xA6
            };

            // Patch must follow the construction of switchDeflFuncEnd; editing that array
            // automatically keeps this count right.
            switchDeflFunc[switchDeflFunc.Length - 2] = (byte)(switchDeflFuncEnd.Length % 256);
            switchDeflFunc[switchDeflFunc.Length - 1] = (byte)(switchDeflFuncEnd.Length / 256);

            vars.Add(switchDeflFunc);
            vars.Add(switchDeflFuncEnd);

            // SmoothingDelta returns null when Smoothing is 0 or above 32 as a uint, so only a
            // valid block is added.
            var smoothX = SmoothingDelta(false, directionalGroup.Smoothing, directionalGroup.NoiseFilter);
            if (smoothX != null && smoothX.Length != 0)
                vars.Add(smoothX);

            // Copies the smoothed X result 0xA3 into 0xA4, then adjusts with the operand 2, 0.
            var copierDeltaX = new byte[]
            {
                0xB6, 0xA4, 0xA3,
                0xC3, 0xA3, 2, 0, 0xBF,
                0xA4
            };
            vars.Add(copierDeltaX);
            var smoothY = SmoothingDelta(true, directionalGroup.Smoothing, directionalGroup.NoiseFilter);
            if (smoothY != null && smoothY.Length != 0)
                vars.Add(smoothY);

            var copierDeltaY = new byte[]
            {
                0xB6, 0xa7, 0xa6,
                0xC3, 0xa6, 2, 0, 0xBF,
                0xa7
            };
            vars.Add(copierDeltaY);

            // Compares the combined deflection with MaxDeflection + 1 and ends in the body's
            // length, filled in just below.
            var deflectionLimiter = new byte[]
            {
                0xDE, 0xA4, 0xA7, VAR_FLICK_DELTA_Y,
                0xAA, VAR_FLICK_DELTA_Y,
                (byte)((virtualStickSettings.MaxDeflection + 1) % 256), (byte)((virtualStickSettings.MaxDeflection + 1) / 256),
                0x03, 0x00, 0x06, 0x00, 0x00
            };
            // Limiter body: it uses MaxDeflection as an operand and rescales 0xA4 and 0xA7 through
            // 0xAE and 0xAF against the combined deflection, then stores them back.
            var deflectionLimiterBody = new byte[]
            {
                0xB6, 0xA9, VAR_FLICK_DELTA_Y,
                0x9A, 0xA9, (byte)(virtualStickSettings.MaxDeflection % 256), (byte)(virtualStickSettings.MaxDeflection / 256),
                0xB6, 0xAE, 0xA4, 0xB9, 0xAE, 0xA9, 0xBA, 0xAE, VAR_FLICK_DELTA_Y, 0xB8, 0xA4, 0xAE,
                0xB6, 0xAF, 0xA7, 0xB9, 0xAF, 0xA9, 0xBA, 0xAF, VAR_FLICK_DELTA_Y, 0xB8, 0xA7, 0xAF
            };
            deflectionLimiter[deflectionLimiter.Length - 2] = (byte)(deflectionLimiterBody.Length % 256);
            deflectionLimiter[deflectionLimiter.Length - 1] = (byte)(deflectionLimiterBody.Length / 256);
            vars.Add(deflectionLimiter);
            vars.Add(deflectionLimiterBody);

            // Two zero comparisons on 0xA5 and 0xA4. The final two zero bytes are later
            // overwritten with castToPhysX's length.
            var castToPhysXCheck = new byte[]
            {
                0xAE, 0xA5, 0x00, 0x00, 0x03, 0x00, 0x06, 0x06, 0x00,
                0xAE, 0xA4, 0x00, 0x00, 0x00, 0x00
            };

            // Writes the X result into dstStickX via varGlobalX and varLocalX.
            var castToPhysX = new byte[]
            {
                0xB6, 0xA5, 0xA4,
                0xC3, 0xA3, 2, 0, 0xC0, 0xA4,
                0xC8, varGlobalX, varLocalX, 8,
                0xB6, 0x22, 0xA4,
                0xB7, 0xA4, varLocalX
            };

            // Inverting adds two bytes, which is why the length patch below is done only after
            // both Concat calls.
            if (invertX)
                castToPhysX = castToPhysX.Concat(new byte[] { 0xC0, 0x22 }).ToArray();

            castToPhysX = castToPhysX.Concat(new byte[]
            {
                0xB7, 0x22, varLocalX, dstStickX, 0x00, 0x80, 0x22
            }).ToArray();

            var castToPhysYCheck = new byte[]
            {
                0xAE, 0xA8, 0x00, 0x00, 0x03, 0x00, 0x06, 0x06, 0x00,
                0xAE, 0xA7, 0x00, 0x00, 0x00, 0x00
            };

            var castToPhysY = new byte[]
            {
                0xB6, 0xA8, 0xA7,
                0xC3, 0xA6, 2, 0, 0xC0, 0xA7,
                0xC8, varGlobalY, varLocalY, 8,
                0xB6, 0x22, 0xA7,
                0xB7, 0xA7, varLocalY
            };

            if (invertY)
                castToPhysY = castToPhysY.Concat(new byte[] { 0xC0, 0x22 }).ToArray();

            castToPhysY = castToPhysY.Concat(new byte[]
            {
                0xB7, 0x22, varLocalY, dstStickY, 0x00, 0x80, 0x22
            }).ToArray();

            // Uses the final castToPhysX length including the optional inversion bytes; patching
            // earlier would leave a count two bytes short.
            castToPhysXCheck[castToPhysXCheck.Length - 2] = (byte)(castToPhysX.Length % 256);
            castToPhysXCheck[castToPhysXCheck.Length - 1] = (byte)(castToPhysX.Length / 256);

            vars.Add(castToPhysXCheck);
            vars.Add(castToPhysX);

            castToPhysYCheck[castToPhysYCheck.Length - 2] = (byte)(castToPhysY.Length % 256);
            castToPhysYCheck[castToPhysYCheck.Length - 1] = (byte)(castToPhysY.Length / 256);

            vars.Add(castToPhysYCheck);
            vars.Add(castToPhysY);

            // Timer record precedes the optional mode block, so it is reached on every pass.
            var timer1 = new byte[] { 20, GetVirtualTimerPeriod(performance), 0x00 };
            vars.Add(timer1);

            // Only mode indices 1..19 add the reset block; the default 0 and anything above 19
            // skip it.
            if (modeIndex >= 1 && modeIndex <= 19)
            {
                var profileModeCheck = CompileProfileModeCheck(modeIndex);
                // Opens with 0x05 and ends with a 0x14 record. Between them it writes 0 through
                // variable 0x05 into both dstStickX and dstStickY via the same global/local pairs
                // as the cast blocks.
                var compiledSetCommads = new byte[]
                {
                    0x05,
                    0x96, 0x05, 0x00, 0x00, 
                    0xC8, varGlobalX, varLocalX, 8,
                    0xB7, 0x05, varLocalX, dstStickX, 0x00, 0x80, 0x05,
                    0x96, 0x05, 0x00, 0x00, 
                    0xC8, varGlobalY, varLocalY, 8,
                    0xB7, 0x05, varLocalY, dstStickY, 0x00, 0x80, 0x05,
                    0x14, 0x01, 0x00, 0x00
                };
                // The last two bytes of the compiled mode check are overwritten with this block's
                // length, and the block follows it directly.
                profileModeCheck[profileModeCheck.Length - 2] = (byte)(compiledSetCommads.Length % 256);
                profileModeCheck[profileModeCheck.Length - 1] = (byte)(compiledSetCommads.Length / 256);
                vars.Add(profileModeCheck);
                vars.Add(compiledSetCommads);   
            }

            // Same backward offset as in the flick program, here relative to the deflection table
            // plus setup bytes.
            var deflectionFinisherLength = XBUtils.GetListRangeElementsTotalSize(ref vars, 0, vars.Count);
            var deflectionFinisherDelta = length - (deflectionFinisherLength + 3);

            byte deflectionFinisherDelta1 = (byte)(deflectionFinisherDelta & 0xFF);
            byte deflectionFinisherDelta2 = (byte)((deflectionFinisherDelta >> 8) & 0xFF);

            var deflectionFinisher = new byte[] { 0x06, deflectionFinisherDelta1, deflectionFinisherDelta2 }; // end

            vars.Add(deflectionFinisher);

            return vars.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Builds the release program. It opens with 0x02, writes 0 through varVirtual into
        /// dstStickX and then dstStickY using the given global and local variables, and closes with
        /// 0x01. It has no length or offset fields, so the block can be edited without any
        /// patching.
        /// </summary>
        private static byte[] MouseStickSpringModeRelease(
            byte dstStickX, byte dstStickY, byte varGlobalX, byte varLocalX, byte varGlobalY,
            byte varLocalY, byte varVirtual)
        {
            var vars = new List<byte[]>();
            // Despite its name, this single block holds both the X and the Y write records.
            var casterX = new byte[]
            {
                0x02, 0x96, varVirtual, 0x00, 0x00,
                0xC8, varGlobalX, varLocalX, 8,
                0xB7, varVirtual, varLocalX, dstStickX, 0x00, 0x80, varVirtual,
                0x96, varVirtual, 0x00, 0x00,
                0xC8, varGlobalY, varLocalY, 8,
                0xB7, varVirtual, varLocalY, dstStickY, 0x00, 0x80, varVirtual
            };
            vars.Add(casterX);
            vars.Add(new byte[] { 0x01 });
            return vars.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Builds the 19-byte smoothing block for one axis of the spring program. It returns null
        /// when smoothing is 0 or above 32. The template's placeholder bytes are filled with the
        /// axis variables and NoiseFilter + 1.
        /// </summary>
        private static byte[] SmoothingDelta(bool isYDelta, uint smoothing, uint noiseFilter)
        {
            if (smoothing == 0u || smoothing > 32u)
                return null;

            var vars = new List<byte[]>();
            // val is the axis accumulator (0x9F for X, 0xA2 for Y) and res is the result variable
            // that the copier blocks read (0xA3 for X, 0xA6 for Y).
            var val = isYDelta ? (byte)0xa2 : (byte)0x9f;
            var res = isYDelta ? (byte)0xa6 : (byte)0xa3;

            // Template positions 1, 10, 11, 12, 16, 17 and 18 are placeholders overwritten below;
            // changing its layout shifts those indices.
            var m0 = new byte[]
            {
                0xAE, 0x00, 0x00, 0x00,
                0x03, 0x00,
                0x06, 0x06, 0x00,
                0xAC, 0x00, 0x00, 0x00,
                0x04, 0x00,
                0xE9, 0x00, 0x00, 0x00
            };
            // For Y with noiseFilter 4, the writes give m0[1] = 0xA2, m0[10] = 0xAD, m0[11] = 5,
            // m0[12] = 0, m0[16] = 1, m0[17] = 0xA2 and m0[18] = 0xA6.
            m0[1] = val;
            m0[10] = isYDelta ? (byte)0xad : (byte)0xac;
            m0[11] = (byte)((noiseFilter + 1) % 256);
            m0[12] = (byte)((noiseFilter + 1) / 256);
            // Slot operand 0 for X and 1 for Y, the same pair given to the two 232 records in the
            // spring preamble.
            m0[16] = isYDelta ? (byte)0x01 : (byte)0x00;
            m0[17] = val;
            m0[18] = res;
            vars.Add(m0);

            return vars.SelectMany(x => x).ToArray();
        }
    }
}
