/*
 * Compiles gyro and tilt bindings into flat byte programs that drive a virtual gamepad stick or a
 * single stick or trigger direction, one byte array per press or release. The GyroTilt dispatchers
 * pick the tilt or gyro builder from isTiltMode and pass the result through unchanged. The stick
 * press builders append fixed byte blocks and helper-made blocks to a List<byte[]> in program
 * order, then flatten the list with SelectMany. Many blocks carry a two-byte little-endian length
 * that is patched only after the block it spans is built, so each such block must be appended
 * directly before the block it measures. Both press builders end with a three-byte sequence whose
 * offset points back to a byte position recorded partway through the build.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalraLia.NET.Common.Utils;
using BelsaZo;
using reWASDCommon.Infrastructure;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Utils.XBUtilModel;
using XBBindingDirectionalGroups = XBEliteWPF.Infrastructure.KeyBindingsModel.XBBindingDirectionalGroups;

namespace reWASDCommon.MacroCompilers
{
    public static partial class MacroCompiler
    {
        #region Gyro/Tilt

        /// <summary>
        /// Routes a stick press to the tilt or gyro builder. Only the gyro branch reads
        /// directionalGroup, so it must be non-null there; its ScaleFactorX/Y are cast to ushort.
        /// Only the tilt branch uses varLocalX and varLocalY.
        /// </summary>
        private static byte[] GyroTiltVirtualStickRelativePress(bool isTiltMode, ushort controllerIndexBitmask, 
            XBBindingDirectionalGroups.BaseDirectionalAnalogGroup directionalGroup, byte dstStickX, byte dstStickY, 
            byte varGlobalX, byte varLocalX, byte varGlobalY, byte varLocalY,
            ref List<JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT> deflectionPoints, bool invertX, bool invertY, 
            Performance performance, byte modeIndex = 0)
        {
            if (isTiltMode)
                return TiltVirtualStickRelativePress(controllerIndexBitmask, dstStickX, dstStickY,  varGlobalX, varLocalX, varGlobalY, varLocalY, ref deflectionPoints, invertX, invertY, performance, modeIndex);
            else
            {
                // The gyro builder takes no local variables. It receives the scale factors
                // instead, which end up in the per-axis blocks.
                return GyroVirtualStickRelativePress(controllerIndexBitmask, dstStickX, dstStickY, varGlobalX, varGlobalY, ref deflectionPoints, invertX, invertY,
                    (ushort) directionalGroup.ScaleFactorX, (ushort) directionalGroup.ScaleFactorY, performance, modeIndex);
            }
        }

        /// <summary>
        /// Release counterpart of the stick dispatcher. As on press, the gyro branch drops
        /// varLocalX and varLocalY.
        /// </summary>
        private static byte[] GyroTiltVirtualStickRelativeRelease(bool isTiltMode, byte dstStickX, byte dstStickY, 
            byte varGlobalX, byte varLocalX, byte varGlobalY, byte varLocalY)
        {
            if (isTiltMode)
                return TiltVirtualStickRelativeRelease(dstStickX, dstStickY, varGlobalX, varLocalX, varGlobalY, varLocalY);
            else
            {
                return GyroVirtualStickRelativeRelease(dstStickX, dstStickY, varGlobalX, varGlobalY);
            }
        }

        /// <summary>
        /// Routes a single-direction press to the tilt or gyro builder after checking the trigger
        /// index. The gyro builder gets the extra constant argument 100, which the tilt builder has
        /// no parameter for.
        /// </summary>
        private static byte[] GyroTiltVirtualDirectionPress(bool isTiltMode, GamepadButton gamepadButton, ushort controllerIndexBitmask, byte dstStickAxis, 
            bool dstDirectionNegavite, int dstTriggerIndex, byte varGlobalAxis, byte varLocalAxis, 
            ref List<JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT> deflectionPoints, Performance performance, byte modeIndex)
        {
            // A trigger destination needs a non-zero dstTriggerIndex. With 0 the call is traced
            // and returns null, so callers must handle a null program.
            if (IsTriggerCommand(dstStickAxis))
            {
                if (dstTriggerIndex == 0)
                {
                    Tracer.TraceWrite(@"GyroTiltVirtualDirectionPress: invalid TriggerIndex!", false);
                    return null;
                }
            }
            
            if (isTiltMode)
                return TiltVirtualDirectionRelativePress(gamepadButton, controllerIndexBitmask, dstStickAxis, dstTriggerIndex, varGlobalAxis, varLocalAxis, ref deflectionPoints, dstDirectionNegavite, performance, modeIndex);
            else
            {
                return GyroVirtualDirectionRelativePress(gamepadButton, controllerIndexBitmask, dstStickAxis, dstTriggerIndex, varGlobalAxis, varLocalAxis, ref deflectionPoints, dstDirectionNegavite, performance, modeIndex, 100);
            }
        }

        private static byte[] GyroTiltVirtualDirectionRelease(bool isTiltMode,  byte dstStickAxis, int dstTriggerIndex, byte varGlobalAxis, byte varLocalAxis)
        {
            // Applies the same trigger-index rule as the press path, so press and release reject
            // the same inputs.
            if (IsTriggerCommand(dstStickAxis))
            {
                if (dstTriggerIndex == 0)
                {
                    Tracer.TraceWrite(@"GyroTiltVirtualDirectionRelease: invalid TriggerIndex!", false);
                    return null;
                }
            }

            if (isTiltMode)
                return TiltVirtualDirectionRelativeRelease(dstStickAxis, dstTriggerIndex, varGlobalAxis, varLocalAxis);
            else
            {
                return GyroVirtualDirectionRelativeRelease(dstStickAxis, dstTriggerIndex, varGlobalAxis, varLocalAxis);
            }
        }
        #endregion

        #region GyroVirtualStickRelative
        /// <summary>
        /// Builds the gyro stick program in three stages. A one-time setup stage comes first. A
        /// per-cycle section follows: X and Y frame blocks, deflection math, the stick update, and
        /// a delay of GetGyroTiltVirtualTimerPeriod(performance). The last stage holds an optional
        /// profile-mode exit and a finish block, followed by a backward offset to the recorded
        /// cycle start. The order of the Add calls is the program layout, and several length fields
        /// depend on it.
        /// </summary>
        private static byte[] GyroVirtualStickRelativePress(ushort controllerIndexBitmask, byte dstStickX, byte dstStickY, 
            byte varGlobalX, byte varGlobalY, ref List<JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT> deflectionPoints, bool invertX, bool invertY,
            ushort scaleFactorX, ushort scaleFactorY, Performance performance, byte modeIndex = 0)
        {
            List<byte[]> deflectionPressList = new List<byte[]>();
            // The deflection point count is stored in a single byte and embedded in both axis
            // frame blocks.
            byte frameCount = (byte) deflectionPoints.Count;

            // Any dstStickX other than the left-stick X command selects the right-stick offset.
            // The chosen 32-bit offset is written low byte first wherever it appears.
            var offset = dstStickX == (byte)REWASD_MACRO_COMMAND.m_virtual_left_stick_x_abs
                                        ? VirtualGamepadLeftStickUpdateOffset
                                        : VirtualGamepadRightStickUpdateOffset;
            #region Invert
            // Each inversion pair is 0xC0,0x07 when its axis is inverted and 0xFF,0xFF otherwise.
            // The X pair goes into xAxisFrames and the Y pair into yAxisFrames.
            byte invertByte1 = 0xC0;
            byte invertByte2 = 0x07;
            byte invertByte3 = 0xC0;
            byte invertByte4 = 0x07;
            if (!invertX)
            {
                invertByte1 = 0xFF;
                invertByte2 = 0xFF;
            }

            if (!invertY)
            {
                invertByte3 = 0xFF;
                invertByte4 = 0xFF;
            }
            #endregion

            var virtualStickAbsAxisX = GetVarGlobalVirtualStickGyroRelativeAxisByCommand((REWASD_MACRO_COMMAND)dstStickX);
            var virtualStickAbsAxisY = GetVarGlobalVirtualStickGyroRelativeAxisByCommand((REWASD_MACRO_COMMAND)dstStickY);
            #region Locked axis
            // Locking is enabled only when all four lock variables, global and local for X and Y,
            // come back non-zero. If any is zero, no lock set or clear bytes are emitted anywhere
            // in the program.
            var lockAxis = false;
      
            var lockedVarGlobalAxisValueX = GetVarGlobalLockedVirtualRelativeAxis(varGlobalX);
            var lockedVarGlobalAxisValueY = GetVarGlobalLockedVirtualRelativeAxis(varGlobalY);
            var lockedVarLocalAxisValueX = GetVarLocalLockedVirtualRelativeAxis(lockedVarGlobalAxisValueX);
            var lockedVarLocalAxisValueY = GetVarLocalLockedVirtualRelativeAxis(lockedVarGlobalAxisValueY);
            if (lockedVarGlobalAxisValueX != 0 && lockedVarLocalAxisValueX != 0 && lockedVarGlobalAxisValueY != 0 && lockedVarLocalAxisValueY != 0)
            {
                lockAxis = true;
            }
            #endregion

            // Used as a 16-bit little-endian value in computedDeflectionStickSize.
            ushort longestPath = 4000;
            #region Init dif deflection
            // The default path length of 4000 is replaced only when the first point has NewValue 0
            // and a TravelDistance above 4000. For example, a TravelDistance of 6000 becomes the
            // bytes 0x70,0x17. An empty list keeps 4000.
            var secondDeflection = deflectionPoints.Count > 0 &&
                deflectionPoints[0].NewValue == 0 &&
                deflectionPoints[0].TravelDistance > 4000;
            if (secondDeflection)
                longestPath = deflectionPoints[0].TravelDistance;
            #endregion

            // The controller bitmask is split into a low byte then a high byte (259 gives 3,1).
            // The same split is used in every block below.
            byte[] compiledPath =
            {
                232, 0, 10, 0, 
                232, 1, 10, 0, 
                45, (byte) (controllerIndexBitmask % 256), (byte) (controllerIndexBitmask / 256), 
                169, 150, 86, 0, 0, 150, 85, 0, 0, 150, 88, 0, 0, 150, 87, 0, 0
            };

            // In the first group, 7,0 equals the seven bytes from 47 through 6,4,0. The 6,4,0 is
            // followed by exactly four bytes (46, the two mask bytes, 168). Those counts must be
            // updated if any byte in this group changes. The same array is reused inside
            // disableTime.
            byte[] compiledPath2 =
            {
                174, 157, 0, 0, 7, 0, 
                47, (byte) (controllerIndexBitmask % 256), (byte) (controllerIndexBitmask / 256), 
                168, 6, 4, 0,
                46, (byte) (controllerIndexBitmask % 256), (byte) (controllerIndexBitmask / 256),
                168
            };
            // InitDeflection goes first and gets deflectionPoints by ref, so the later frame
            // blocks are built after it has seen the list.
            deflectionPressList.Add(InitDeflection(ref deflectionPoints));

            deflectionPressList.Add(compiledPath);
            // Both this helper call and the later ones receive the same value from
            // GetFirstNonZeroBit(controllerIndexBitmask).
            deflectionPressList.Add(SetVarGlobalBitToLocal(35, 158, GetFirstNonZeroBit(controllerIndexBitmask)));

            deflectionPressList.Add(new byte[]{182, 157, 158});
            deflectionPressList.Add(compiledPath2);
            
            deflectionPressList.Add(SetVarGlobalBitToLocal(36, 160, GetFirstNonZeroBit(controllerIndexBitmask)));

            // Records the byte length of everything appended so far. The closing three-byte
            // sequence points back to this position, so the blocks above lie before that target
            // and those below it lie inside the span.
            var lenWithDynamicDeflectionData = deflectionPressList.SelectMany(x => x).ToArray().Length;
            // Lock variables are set here and cleared again after the frame blocks and in the
            // mode-exit block. Adding a path that leaves the cycle means clearing them there as
            // well.
            if (lockAxis)
            {
                deflectionPressList.Add(SetVarGlobalTrue(lockedVarGlobalAxisValueX, lockedVarLocalAxisValueX));
                deflectionPressList.Add(SetVarGlobalTrue(lockedVarGlobalAxisValueY, lockedVarLocalAxisValueY));
            }

            deflectionPressList.Add(SetVarGlobalBitToLocal(36, 159, GetFirstNonZeroBit(controllerIndexBitmask)));
            deflectionPressList.Add(SetVarGlobalBitToLocal(35, 157, GetFirstNonZeroBit(controllerIndexBitmask)));
            // The trailing two bytes are patched with the length of compiledDisableTime, which is
            // appended directly after.
            byte[] deflectionNopOrJump =
            {
                189, 157, 158, 0x00, 0x00
            };

            List<byte[]> disableTime = new List<byte[]>()
            {
                new byte[] {182, 158, 157, 232, 0, 10, 0},
                compiledPath2
            };

            // compiledDisableTime is always 24 bytes: 7 in the first array plus 17 in
            // compiledPath2. The length bytes therefore become 24,0.
            var compiledDisableTime = disableTime.SelectMany(x => x).ToArray();
            deflectionNopOrJump[deflectionNopOrJump.Length-2] = (byte)(compiledDisableTime.Length % 256);
            deflectionNopOrJump[deflectionNopOrJump.Length-1] = (byte)(compiledDisableTime.Length / 256);
            deflectionPressList.Add(deflectionNopOrJump);
            deflectionPressList.Add(compiledDisableTime);

            #region X-Axis
            // Appended after both axis blocks.
            var axisSnapshot = new byte[] {222, 171, 172, 90};

            // The trailing two bytes are scaleFactorX, low byte first. In 3,0,6,4,0 the 3 counts
            // the following 6,4,0, and the 4 counts the four bytes 150,171,0,0 after it.
            var xAxisByte = new byte[]
            {
                174, 157, 0, 0, 7, 0, 
                47, (byte) (controllerIndexBitmask % 256), (byte) (controllerIndexBitmask / 256), 165, 6, 4, 0,
                46, (byte) (controllerIndexBitmask % 256), (byte) (controllerIndexBitmask / 256), 165,
                182, 171, 165, 184, 171, 168, 182, 168, 165,
                233, 0, 171, 171, 158, 171, 0, 128, 181, 171,
                255, 255, 255, 255,
                3, 0, 6, 4, 0,
                150, 171, 0, 0, 156, 171, (byte)(scaleFactorX % 256), (byte)(scaleFactorX / 256)
            };  
            
            // Y counterpart of xAxisByte using scaleFactorY. It lacks the leading 174/47 prefix
            // that the X block has.
            var yAxisByte = new byte[]
            {
                45, (byte) (controllerIndexBitmask % 256), (byte) (controllerIndexBitmask / 256),
                166, 182, 172, 166, 184, 172, 169, 182, 169, 166,
                233, 1, 172, 172, 158, 172, 0, 128, 181, 172,
                255, 255, 255, 255,
                3, 0, 6, 4, 0,
                150, 172, 0, 0, 156, 172, (byte)(scaleFactorY % 256), (byte)(scaleFactorY / 256)
            };

            deflectionPressList.Add(xAxisByte);
            deflectionPressList.Add(yAxisByte);
            deflectionPressList.Add(axisSnapshot);

            // Both frame blocks embed frameCount. In 174,90,0,0,9,0 the 9 equals the following
            // bytes 185,81,82,186,81,90,6,4,0. The 6,4,0 in turn spans the four bytes 150,81,0,0.
            var xAxisFrames = new List<byte[]>()
            {
                new byte[] {182, 7, 171, invertByte1, invertByte2, 182, 81, 7, 195, 7, 2, 0, 191, 81},
                new byte[]
                {
                    182, 82, 90, 224, 82, frameCount, 50, 174, 90, 0, 0, 9, 0,
                    185, 81, 82, 186, 81, 90, 6, 4, 0, 150, 81, 0, 0, 195, 7, 2, 0, 192, 81, 182, 83, 81
                }
            }.SelectMany(x => x).ToArray();
            #endregion

            #region Y-Axis
            // Mirrors xAxisFrames with the Y inversion pair and slot 92 in place of 81.
            var yAxisFrames = new List<byte[]>()
            {
                new byte[] {182, 7, 172, invertByte3, invertByte4, 182, 92, 7, 195, 7, 2, 0, 191, 92},
                new byte[]
                {
                    182, 82, 90, 224, 82, frameCount, 50, 174, 90, 0, 0, 9, 0,
                    185, 92, 82, 186, 92, 90, 6, 4, 0, 150, 92, 0, 0, 195, 7, 2, 0, 192, 92, 182, 84, 92
                }
            }.SelectMany(x => x).ToArray();
            #endregion

            // The first 16-bit field is longestPath. The trailing two bytes are patched with
            // computedDeflectionStickPres's length, which is always 52.
            byte[] computedDeflectionStickSize =
            {
               170, 90, (byte)(longestPath % 256), (byte)(longestPath / 256), 0x00, 0x00
            };

            // The trailing two bytes, the last of the 174,89,2,0 sequence, are patched with the
            // dynamicDeflection length. That length is always 44: 9 + 9 + 26.
            byte[] computedDeflectionStickPres =
            {
               182, 89, 83, 184, 89, 86, 191, 89, 182, 96, 89, 
               182, 89, 84, 184, 89, 88, 191, 89, 182, 98, 89,
               150, 89, 0, 0,
               170, 96, 232, 3, 4, 0, 152, 89, 1, 0,
               170, 98, 232, 3, 4, 0, 152, 89, 1, 0,
               174, 89, 2, 0, 0, 0
            };

            byte[] xDeflectionCondition = {182, 86, 81, 184, 81, 85, 182, 85, 86};
            byte[] yDeflectionCondition = {182, 88, 92, 184, 92, 87, 182, 87, 88};

            // Writes the X and Y results to the axes chosen by
            // GetVarGlobalVirtualStickGyroRelativeAxisByCommand. The trailing 91 or 102 and the
            // four offset bytes follow the same left/right choice as offset.
            byte[] dynamicDeflectionFinalize =
            {
                200, virtualStickAbsAxisX, 32, 8, 183, 32, 81, 201, virtualStickAbsAxisX, 32,
                200, virtualStickAbsAxisY, 32, 8, 183, 32, 92, 201, virtualStickAbsAxisY, 32,
                11, dstStickX == (byte)REWASD_MACRO_COMMAND.m_virtual_left_stick_x_abs ? (byte)91 : (byte)102,
                (byte) (offset & 0xFF), (byte) ((offset >> 8) & 0xFF), (byte) ((offset >> 16) & 0xFF), (byte) ((offset >> 24) & 0xFF)
            };

            var dynamicDeflection = new List<byte[]>()
            {
                xDeflectionCondition,
                yDeflectionCondition,
                dynamicDeflectionFinalize
            }.SelectMany(x => x).ToArray();

            // Patching happens after all three arrays are built, because each field holds the
            // length of the next array in dynamicDeflectionPath.
            computedDeflectionStickSize[computedDeflectionStickSize.Length-2] = (byte)(computedDeflectionStickPres.Length % 256);
            computedDeflectionStickSize[computedDeflectionStickSize.Length-1] = (byte)(computedDeflectionStickPres.Length / 256);
            computedDeflectionStickPres[computedDeflectionStickPres.Length-2] = (byte)(dynamicDeflection.Length % 256);
            computedDeflectionStickPres[computedDeflectionStickPres.Length-1] = (byte)(dynamicDeflection.Length / 256);

            var dynamicDeflectionPath = new List<byte[]>()
            {
                computedDeflectionStickSize,
                computedDeflectionStickPres,
                dynamicDeflection
            }.SelectMany(x => x).ToArray();

            // The 9-byte header's last two bytes hold the combined size of the three blocks
            // appended right after it. Its 3,0 counts the following 6,lo,hi. Inserting anything
            // between the header and these blocks breaks the span.
            int gyroMacroBytesSize = xAxisFrames.Length + yAxisFrames.Length + dynamicDeflectionPath.Length;
            deflectionPressList.Add(new byte[]
            {
                174, 159, 0, 0, 3, 0, 6, (byte) (gyroMacroBytesSize % 256), (byte) (gyroMacroBytesSize / 256)
            });
            deflectionPressList.Add(xAxisFrames);
            deflectionPressList.Add(yAxisFrames);
            deflectionPressList.Add(dynamicDeflectionPath);

            // Lock clears follow the frame blocks, so the lock is held only while the frames run.
            if (lockAxis)
            {
                deflectionPressList.Add(SetVarGlobalFalse(lockedVarGlobalAxisValueX, lockedVarLocalAxisValueX));
                deflectionPressList.Add(SetVarGlobalFalse(lockedVarGlobalAxisValueY, lockedVarLocalAxisValueY));
            }
            //Delay

            var writeUpdateDelayByte = new byte[]
            {
                (byte)REWASD_MACRO_COMMAND.m_delay_ms,
                GetGyroTiltVirtualTimerPeriod(performance),
                0x00
            };
            deflectionPressList.Add(writeUpdateDelayByte);
            // Unlike the release program, this path picks its axis bytes directly. Left stick
            // gives 23 and 24, right stick 25 and 26, each decided separately from dstStickX and
            // dstStickY.
            byte[] path4 =
            {
                150, 7, 0, 0, 201, 
                dstStickX == (byte)REWASD_MACRO_COMMAND.m_virtual_left_stick_x_abs ? (byte)23 : (byte)25, 
                7, 201, 
                dstStickY == (byte)REWASD_MACRO_COMMAND.m_virtual_left_stick_y_abs ? (byte)24 : (byte)26, 
                7, 11, 
                dstStickX == (byte)REWASD_MACRO_COMMAND.m_virtual_left_stick_x_abs ? (byte)91 : (byte)102, 
                (byte) (offset & 0xFF), (byte) ((offset >> 8) & 0xFF), (byte) ((offset >> 16) & 0xFF), (byte) ((offset >> 24) & 0xFF)
            };
            // resetDirection is a single array shared by the mode-exit block and the finish block,
            // so both copies are identical.
            var resetDirection = ResetVirtualGamepadStickRelativeDirection(255);

            // Mode exit code is emitted only for modeIndex 1 to 19. For 0, the default, and for 20
            // or more, only the finish block follows.
            if (modeIndex >= 1 && modeIndex <= 19)
            {
                byte[] modeCheckPath = CompileProfileModeCheck(modeIndex);
                // The finalize block is framed by 0x5 and 0x0. It holds the lock clears, the
                // direction reset and path4. Its total length goes into the last two bytes of the
                // mode check.
                var modeFinalizeList = new List<byte[]>()
                {
                    new byte[]{0x5}
                };
                if (lockAxis)
                {
                    modeFinalizeList.Add(SetVarGlobalFalse(lockedVarGlobalAxisValueX, lockedVarLocalAxisValueX));
                    modeFinalizeList.Add(SetVarGlobalFalse(lockedVarGlobalAxisValueY, lockedVarLocalAxisValueY));
                }
                modeFinalizeList.Add(resetDirection);
                modeFinalizeList.Add(path4);
                modeFinalizeList.Add(new byte[]{0x0});
                var deflectionFinalizePress = modeFinalizeList.SelectMany(x => x).ToArray();

                //Write count of byte that we need to jump until
                modeCheckPath[modeCheckPath.Length-2] = (byte)(deflectionFinalizePress.Length % 256);
                modeCheckPath[modeCheckPath.Length-1] = (byte)(deflectionFinalizePress.Length / 256);
                deflectionPressList.Add(modeCheckPath);
                deflectionPressList.Add(deflectionFinalizePress);
            }

            // In 189,159,160,0x0C,0x00 the 12 equals the bytes 182,160,159 (3), 174,159,0,0,3,0
            // (6) and 6,3,0 (3) that follow inside the array. The last two bytes are patched
            // below.
            byte[] finishFrame =
            {
                189, 159, 160, 0x0C, 0x00, 
                182, 160, 159, 
                174, 159, 0, 0, 3, 0, 
                6, 3, 0, 
                6, 0x00, 0x00
            };
            // Returns the values that compiledPath and deflectionCalculation set during setup to
            // their starting values.
            byte[] resetDeflectionResources =
            {
                232, 0, 10, 0, 232, 1, 10, 0,
                150, 168, 0, 0, 150, 169, 0, 0,
                150, 86, 0, 0, 150, 85, 0, 0, 150, 88, 0, 0, 150, 87, 0, 0
            };
            // The three blocks appended right after finishFrame, in this order. path4 is 16 bytes
            // and resetDeflectionResources 32, so the value is resetDirection.Length + 48.
            int finalizePressLength = resetDirection.Length + path4.Length + resetDeflectionResources.Length;
            finishFrame[finishFrame.Length-2] = (byte)(finalizePressLength % 256);
            finishFrame[finishFrame.Length-1] = (byte)(finalizePressLength / 256);
            deflectionPressList.Add(finishFrame);
            deflectionPressList.Add(resetDirection);
            deflectionPressList.Add(path4);
            deflectionPressList.Add(resetDeflectionResources);

            // Takes the total size of every block appended so far, which is where the closing
            // sequence starts.
            int ifDefaultModeCheckPath = XBUtils.GetListRangeElementsTotalSize(ref deflectionPressList, 0,
                deflectionPressList.Count);

            // The offset is relative to the byte after the three-byte sequence, so the result is
            // negative. For example, 40 - (300 + 3) = -263 becomes 0xF9,0xFE in two's complement,
            // low byte first.
            int computedIfDefaultCheck2 = lenWithDynamicDeflectionData - (ifDefaultModeCheckPath + 3);
            
            byte lowBits7BitJumpByte = (byte) ((computedIfDefaultCheck2) & 0xff);
            byte highBits7BitJumpByte = (byte) (((computedIfDefaultCheck2) >> 8) & 0xff);
            
            byte[] ifDefaultModeCheckPath2 =
            {
                6, lowBits7BitJumpByte, highBits7BitJumpByte
            };
            deflectionPressList.Add(ifDefaultModeCheckPath2);

            // Nothing may be appended after the closing sequence, or its offset would no longer
            // match.
            return deflectionPressList.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Builds the gyro release program. It is wrapped in bytes 2 and 1 and contains the lock
        /// clears, a direction reset and an axis reset. Unlike the press path4, the axis bytes here
        /// come from GetVarGlobalVirtualStickGyroRelativeAxisByCommand.
        /// </summary>
        private static byte[] GyroVirtualStickRelativeRelease(byte dstStickX, byte dstStickY, byte varGlobalX, byte varGlobalY)
        {
            var offset = dstStickX == (byte)REWASD_MACRO_COMMAND.m_virtual_left_stick_x_abs
                                        ? VirtualGamepadLeftStickUpdateOffset
                                        : VirtualGamepadRightStickUpdateOffset;
          
            var virtualStickAbsAxisX = GetVarGlobalVirtualStickGyroRelativeAxisByCommand((REWASD_MACRO_COMMAND)dstStickX);
            var virtualStickAbsAxisY = GetVarGlobalVirtualStickGyroRelativeAxisByCommand((REWASD_MACRO_COMMAND)dstStickY);
            #region Locked axis
            // Uses the same four-way non-zero rule as the press, so locks cleared here are exactly
            // the ones the press set.
            var lockAxis = false;

            var lockedVarGlobalAxisValueX = GetVarGlobalLockedVirtualRelativeAxis(varGlobalX);
            var lockedVarGlobalAxisValueY = GetVarGlobalLockedVirtualRelativeAxis(varGlobalY);
            var lockedVarLocalAxisValueX = GetVarLocalLockedVirtualRelativeAxis(lockedVarGlobalAxisValueX);
            var lockedVarLocalAxisValueY = GetVarLocalLockedVirtualRelativeAxis(lockedVarGlobalAxisValueY);
            if (lockedVarGlobalAxisValueX != 0 && lockedVarLocalAxisValueX != 0 && lockedVarGlobalAxisValueY != 0 && lockedVarLocalAxisValueY != 0)
            {
                lockAxis = true;
            }
            #endregion

            byte[] path4 =
            {
                150, 7, 0, 0, 201, 
                virtualStickAbsAxisX,
                7, 201, 
                virtualStickAbsAxisY,
                7, 11,
                dstStickX == (byte)REWASD_MACRO_COMMAND.m_virtual_left_stick_x_abs ? (byte)91 : (byte)102, 
                (byte) (offset & 0xFF), (byte) ((offset >> 8) & 0xFF), (byte) ((offset >> 16) & 0xFF), (byte) ((offset >> 24) & 0xFF)
            };

            List<byte[]> deflectionPressList = new List<byte[]>();
            deflectionPressList.Add(new byte[]{2});

            if (lockAxis)
            {
                deflectionPressList.Add(SetVarGlobalFalse(lockedVarGlobalAxisValueX, lockedVarLocalAxisValueX));
                deflectionPressList.Add(SetVarGlobalFalse(lockedVarGlobalAxisValueY, lockedVarLocalAxisValueY));
            }

            deflectionPressList.Add(ResetVirtualGamepadStickRelativeDirection(255));
            deflectionPressList.Add(path4);
            deflectionPressList.Add(new byte[]{1});
            
            return deflectionPressList.SelectMany(x => x).ToArray();
        }
        #endregion

        #region GyroTiltVirtualRelativeTilt

        /// <summary>
        /// Builds the tilt stick program. The structure matches the gyro press: a one-time setup, a
        /// recorded cycle start, X and Y move blocks under one length header, a delay, an optional
        /// mode exit, a finish block and a backward offset. Here each axis drives the virtual stick
        /// through GyroTiltCompileVirtualGamepadStickRelativeDirection, with no scale factors. It
        /// returns null when dstStickX or dstStickY is not a left or right X or Y absolute command.
        /// </summary>
        private static byte[] TiltVirtualStickRelativePress(ushort controllerIndexBitmask, byte dstStickX, byte dstStickY, 
            byte varGlobalX, byte varLocalX, byte varGlobalY, byte varLocalY,
            ref List<JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT> deflectionPoints, bool invertX, bool invertY, 
            Performance performance, byte modeIndex = 0)
        {
            
            List<byte[]> deflectionPressList = new List<byte[]>();
            byte frameCount = (byte) deflectionPoints.Count;
            
            // Shared by both axis blocks, so X and Y embed the same four bytes.
            byte[] tempDeflectionPath =
            {
                222, 165, 166, 90
            };
            // Appended after the lock set, with the bitmask split low byte then high byte.
            byte[] setTimeDependencyFrameDelayByte =
            {
                44, (byte) (controllerIndexBitmask % 256), (byte) (controllerIndexBitmask / 256), 
                165, 166, 192, 166
            };

            #region Invert
            byte invertByte1 = 0xC0;
            byte invertByte2 = 0x07;
            byte invertByte3 = 0xC0;
            byte invertByte4 = 0x07;
            if (!invertX)
            {
                invertByte1 = 0xFF;
                invertByte2 = 0xFF;
            }

            if (!invertY)
            {
                invertByte3 = 0xFF;
                invertByte4 = 0xFF;
            }
            #endregion
          
            // Global and local absolute-axis slots for each destination. They are used only in
            // reWriteSettings.
            var virtualStickAbsAxisX = GetVarGlobalVirtualStickAbsoluteAxisByCommand((REWASD_MACRO_COMMAND)dstStickX);
            var virtualStickLocalAbsAxisX = GetVarLocalVirtualStickAbsoluteAxisByCommand((REWASD_MACRO_COMMAND)dstStickX);
            var virtualStickAbsAxisY = GetVarGlobalVirtualStickAbsoluteAxisByCommand((REWASD_MACRO_COMMAND)dstStickY);
            var virtualStickLocalAbsAxisY = GetVarLocalVirtualStickAbsoluteAxisByCommand((REWASD_MACRO_COMMAND)dstStickY);
            #region Locked axis
            var lockAxis = false;
           
            var lockedVarGlobalAxisValueX = GetVarGlobalLockedVirtualRelativeAxis(varGlobalX);
            var lockedVarGlobalAxisValueY = GetVarGlobalLockedVirtualRelativeAxis(varGlobalY);
            var lockedVarLocalAxisValueX = GetVarLocalLockedVirtualRelativeAxis(lockedVarGlobalAxisValueX);
            var lockedVarLocalAxisValueY = GetVarLocalLockedVirtualRelativeAxis(lockedVarGlobalAxisValueY);
            if (lockedVarGlobalAxisValueX != 0 && lockedVarLocalAxisValueX != 0 && lockedVarGlobalAxisValueY != 0 && lockedVarLocalAxisValueY != 0)
            {
                lockAxis = true;
            }
            #endregion
            // The same sixteen bytes appear again as resetDeflectionResources, and the finish path
            // restores these four slots.
            byte[] deflectionCalculationPrep =
            {
                150, 86, 0x00, 0x00, 
                150, 85, 0x00, 0x00, 
                150, 88, 0x00, 0x00, 
                150, 87, 0x00, 0x00
            };
            
            deflectionPressList.Add(InitDeflection(ref deflectionPoints));

            deflectionPressList.Add(deflectionCalculationPrep);
            deflectionPressList.Add(SetVarGlobalBitToLocal(36, 160, GetFirstNonZeroBit(controllerIndexBitmask)));

            // Position the closing backward offset returns to. Everything from the lock set onward
            // lies inside the span.
            var lenWithDynamicDeflectionData = deflectionPressList.SelectMany(x => x).ToArray().Length;
            if (lockAxis)
            {
                deflectionPressList.Add(SetVarGlobalTrue(lockedVarGlobalAxisValueX, lockedVarLocalAxisValueX));
                deflectionPressList.Add(SetVarGlobalTrue(lockedVarGlobalAxisValueY, lockedVarLocalAxisValueY));
            }
            
            deflectionPressList.Add(SetVarGlobalBitToLocal(36, 159, GetFirstNonZeroBit(controllerIndexBitmask)));
            deflectionPressList.Add(setTimeDependencyFrameDelayByte);

            #region X-Axis
            VirtualGlobalAnalogButtonEnum analogButton;
            // Left X maps to BTN_LEFT_THUMBSTICK_RIGHT and right X to BTN_RIGHT_THUMBSTICK_RIGHT.
            // Any other command abandons the whole build.
            switch ((REWASD_MACRO_COMMAND)dstStickX)
            {
                case REWASD_MACRO_COMMAND.m_virtual_left_stick_x_abs:
                    analogButton = GetVirtualGlobalAnalogEnum(GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT, false);
                    break;
                case REWASD_MACRO_COMMAND.m_virtual_right_stick_x_abs:
                    analogButton = GetVirtualGlobalAnalogEnum(GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT, false);
                    break;
                default:
                    return null;
            }

            // Both axis moves pass 81 and false,false, so X and Y differ only in the analog button
            // chosen.
            var xAxisVirtualStickMove = GyroTiltCompileVirtualGamepadStickRelativeDirection(analogButton, 81, false, false);
            var xAxisCondition = new byte[] {182, 86, 81, 184, 81, 85, 182, 85, 86, 182, 89, 81, 191, 89};
            // The 18 equals the bytes after the first length field in the middle array: 185,81,82,
            // 186,81,90, the six-byte 174 group, 195,7,2,0 and 192,81. With the 14-byte condition
            // it spans to the end of the axis block.
            var xAxisSkipLength = 18 + xAxisCondition.Length + xAxisVirtualStickMove.Length;
            // The 6 counts 195,7,2,0,192,81, so this length also reaches the end of the condition
            // and the move.
            var xAxisLoopLength = 6 + xAxisCondition.Length + xAxisVirtualStickMove.Length;

            // Order matters. Both lengths assume the condition and the move directly follow the
            // middle array.
            List<byte[]> xAxisMoveQuaternion = new List<byte[]>()
            {
                new byte[]{182, 7, 165, invertByte1, invertByte2, 182, 81, 7, 195, 7, 2, 0, 191, 81},
                tempDeflectionPath,
                new byte[]
                {
                    182, 82, 90, 224, 82, frameCount, 50, 174, 82, 0, 0, (byte)(xAxisSkipLength % 256), (byte)(xAxisSkipLength / 256),
                    185, 81, 82, 186, 81, 90, 174, 81, 0, 0, (byte)(xAxisLoopLength % 256), (byte)(xAxisLoopLength / 256),
                    195, 7, 2, 0, 192, 81
                },
                xAxisCondition,
                xAxisVirtualStickMove
            };
            var xAxisMove = xAxisMoveQuaternion.SelectMany(x => x).ToArray();
            #endregion
            #region Y-Axis
            // Left Y maps to BTN_LEFT_THUMBSTICK_UP and right Y to BTN_RIGHT_THUMBSTICK_UP. Other
            // values return null, after the X block has already been built.
            switch ((REWASD_MACRO_COMMAND)dstStickY)
            {
                case REWASD_MACRO_COMMAND.m_virtual_left_stick_y_abs:
                    analogButton = GetVirtualGlobalAnalogEnum(GamepadButton.BTN_LEFT_THUMBSTICK_UP, false);
                    break;
                case REWASD_MACRO_COMMAND.m_virtual_right_stick_y_abs:
                    analogButton = GetVirtualGlobalAnalogEnum(GamepadButton.BTN_RIGHT_THUMBSTICK_UP, false);
                    break;
                default:
                    return null;
            }

            var yAxisVirtualStickMove = GyroTiltCompileVirtualGamepadStickRelativeDirection(analogButton, 81, false, false);
            var yAxisCondition = new byte[] {182, 88, 81, 184, 81, 87, 182, 87, 88, 182, 89, 81, 191, 89};
            // Same 18 and 6 byte counts as on X, since the middle array is identical apart from
            // the length values.
            var yAxisSkipLength = 18 + yAxisCondition.Length + yAxisVirtualStickMove.Length;
            var yAxisLoopLength = 6 + yAxisCondition.Length + yAxisVirtualStickMove.Length;

            List<byte[]> yAxisMoveQuaternion = new List<byte[]>()
            {
                new byte[]{182, 7, 166, invertByte3, invertByte4, 182, 81, 7, 195, 7, 2, 0, 191, 81},
                tempDeflectionPath,
                new byte[]
                {
                    182, 82, 90, 224, 82, frameCount, 50, 174, 82, 0, 0, (byte)(yAxisSkipLength % 256), (byte)(yAxisSkipLength / 256),
                    185, 81, 82, 186, 81, 90, 174, 81, 0, 0, (byte)(yAxisLoopLength % 256), (byte)(yAxisLoopLength / 256),
                    195, 7, 2, 0, 192, 81
                },
                yAxisCondition,
                yAxisVirtualStickMove
            };
            var yAxisMove = yAxisMoveQuaternion.SelectMany(x => x).ToArray();
            #endregion

            var xyAxisMoveLength = xAxisMove.Length + yAxisMove.Length;
            // Header of nine bytes whose last two give the combined length of the X and Y blocks
            // appended right after it.
            deflectionPressList.Add(new byte[]{174, 159, 0, 0, 3, 0, 6, (byte)(xyAxisMoveLength % 256), (byte)(xyAxisMoveLength / 256)});
            deflectionPressList.Add(xAxisMove);
            deflectionPressList.Add(yAxisMove);
            if (lockAxis)
            {
                deflectionPressList.Add(SetVarGlobalFalse(lockedVarGlobalAxisValueX, lockedVarLocalAxisValueX));
                deflectionPressList.Add(SetVarGlobalFalse(lockedVarGlobalAxisValueY, lockedVarLocalAxisValueY));
            }
            //Delay

            var writeUpdateDelayByte = new byte[]
            {
                (byte)REWASD_MACRO_COMMAND.m_delay_ms,
                GetGyroTiltVirtualTimerPeriod(performance),
                0x00
            };
            deflectionPressList.Add(writeUpdateDelayByte);

            // Always 47 bytes. It restores both axes from their absolute slots and the caller's
            // variables, writes dstStickX and dstStickY into the stream, and ends with a 1 ms
            // delay.
            byte[] reWriteSettings =
            {
                150, 7, 0, 0, 
                200, virtualStickAbsAxisX, virtualStickLocalAbsAxisX, 8, 183, 7, virtualStickLocalAbsAxisX,
                200, varGlobalX, varLocalX, 8, 183, 7, varLocalX, dstStickX, 0, 128, 7,
                150, 7, 0, 0, 
                200, virtualStickAbsAxisY, virtualStickLocalAbsAxisY, 8, 183, 7, virtualStickLocalAbsAxisY,
                200, varGlobalY, varLocalY, 8, 183, 7, varLocalY, dstStickY, 0, 128, 7,
                (byte)REWASD_MACRO_COMMAND.m_delay_ms, 0x01, 0x00
            };
            var resetDirection = ResetVirtualGamepadStickRelativeDirection(255);

            // Mode exit code is emitted only for modeIndex 1 to 19, framed by 0x5 and 0x0 as in
            // the gyro press, with reWriteSettings in place of path4.
            if (modeIndex >= 1 && modeIndex <= 19)
            {
                byte[] compiledPath = CompileProfileModeCheck(modeIndex);
                var modeFinalizeList = new List<byte[]>()
                {
                    new byte[]{0x5}
                };
                if (lockAxis)
                {
                    modeFinalizeList.Add(SetVarGlobalFalse(lockedVarGlobalAxisValueX, lockedVarLocalAxisValueX));
                    modeFinalizeList.Add(SetVarGlobalFalse(lockedVarGlobalAxisValueY, lockedVarLocalAxisValueY));
                }
                modeFinalizeList.Add(resetDirection);
                modeFinalizeList.Add(reWriteSettings);
                modeFinalizeList.Add(new byte[]{0x0});
                var deflectionFinalizePress = modeFinalizeList.SelectMany(x => x).ToArray();
            
                //Write count of byte that we need to jump until
                compiledPath[compiledPath.Length-2] = (byte)(deflectionFinalizePress.Length % 256);
                compiledPath[compiledPath.Length-1] = (byte)(deflectionFinalizePress.Length / 256);
                deflectionPressList.Add(compiledPath);
                deflectionPressList.Add(deflectionFinalizePress);
            
            }

            // In 189,159,160,6,0 the 6 equals 182,160,159 plus 6,3,0. The 3 counts the final
            // 6,lo,hi, whose two bytes are patched below.
            byte[] finishFrame =
            {
                189, 159, 160, 6, 0, 
                182, 160, 159, 
                6, 3, 0, 
                6, 0x00, 0x00
            };
            byte[] resetDeflectionResources =
            {
                150, 86, 0x00, 0x00, 
                150, 85, 0x00, 0x00, 
                150, 88, 0x00, 0x00, 
                150, 87, 0x00, 0x00
            };
            // The sum is resetDirection.Length + 47 + 16. These three blocks must follow
            // finishFrame in this order.
            int finalizePressLength = resetDirection.Length + reWriteSettings.Length + resetDeflectionResources.Length;
            finishFrame[finishFrame.Length-2] = (byte)(finalizePressLength % 256);
            finishFrame[finishFrame.Length-1] = (byte)(finalizePressLength / 256);

            deflectionPressList.Add(finishFrame);
            deflectionPressList.Add(resetDirection);
            deflectionPressList.Add(reWriteSettings);
            deflectionPressList.Add(resetDeflectionResources);
            int ifDefaultModeCheckPath = XBUtils.GetListRangeElementsTotalSize(ref deflectionPressList, 0,
                deflectionPressList.Count);

            // Same backward-offset rule as the gyro press: target minus the end of this three-byte
            // sequence, giving a negative value stored in two's complement, low byte first.
            int computedIfDefaultCheck2 = lenWithDynamicDeflectionData - (ifDefaultModeCheckPath + 3);
            
            byte lowBits7BitJumpByte = (byte) ((computedIfDefaultCheck2) & 0xff);
            byte highBits7BitJumpByte = (byte) (((computedIfDefaultCheck2) >> 8) & 0xff);
            
            byte[] ifDefaultModeCheckPath2 =
            {
                6, lowBits7BitJumpByte, highBits7BitJumpByte
            };
            deflectionPressList.Add(ifDefaultModeCheckPath2);

            return deflectionPressList.SelectMany(x => x).ToArray();
        }
        #endregion
    }
}
