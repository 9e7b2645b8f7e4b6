/*
 * Builds the byte programs that drive virtual vibration motors and the virtual gyro, and decides
 * whether sticks and buttons are routed through the virtual gamepad. VirtualMotorPress and
 * VirtualMotorRelease share one source-motor filter and one CheckVibrationSettings selection, and
 * their extra-motor conditions match case for case, so the same settings start and zero the same
 * motors. The press and gyro builders collect byte blocks in a list, fill each length field once
 * the block after it is known, and flatten the list at the end; the order of the Add calls fixes
 * every length and jump value. The other helpers read binding models per layer, with layer 0 taken
 * from the main collection and higher layers from shift collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XBEliteWPF.Utils.Extensions;

namespace reWASDCommon.MacroCompilers
{
    public static partial class MacroCompiler
    {
        // mainLeft, mainRight, triggerLeft, triggerRight should be always passed but sometimes are null
        private static byte[] VirtualMotorPress(Infrastructure.Enums.VirtualGamepadType virtualGamepadType, bool controllerTriggerRumbleMotorPresent, ushort bitmask, byte srcMotor, byte dstMotor, byte varVirtualPrev, byte varVirtualCur, Infrastructure.Enums.Performance performance, Infrastructure.KeyBindingsModel.VibrationSettings mainLeft = null,
        Infrastructure.KeyBindingsModel.VibrationSettings mainRight = null, Infrastructure.KeyBindingsModel.VibrationSettings triggerLeft = null, Infrastructure.KeyBindingsModel.VibrationSettings triggerRight = null)
        {
            // Only source motors 54 through 57 get a program; any other value returns null and
            // emits no bytes.
            bool isPhysicalMotor = (srcMotor == 54) ||
                                   (srcMotor == 55) ||
                                   (srcMotor == 56) ||
                                   (srcMotor == 57);
            
            if (!isPhysicalMotor)
                return null;

            // Missing or all-default settings take a fixed 27-byte program. In the block starting
            // with 189, the 8 equals the count of bytes after it (182, prev, cur, the four
            // destination bytes, cur), the same shape the full path builds by filling skip with
            // the intermediate length.
            if (mainLeft == null || mainRight == null || triggerLeft == null || triggerRight == null || (mainLeft.IsDefault() && mainRight.IsDefault() && triggerLeft.IsDefault() && triggerRight.IsDefault()))
            {
                // The bitmask is written low byte first, here and in every builder below: 515
                // gives 3 then 2.
                return new byte[]{
                    150, varVirtualPrev, 0, 0, srcMotor, 0,
                    128, varVirtualCur,
                    189, varVirtualCur, varVirtualPrev, 8, 0,
                    182, varVirtualPrev, varVirtualCur,
                    dstMotor, (byte)(bitmask % 256), (byte)(bitmask / 256), 1, 
                    varVirtualCur, 
                    20, GetVirtualTimerPeriod(performance), 0,
                    6, 233, 255
                };
            }

            // CheckVibrationSettings picks the settings to apply from the source motor and the
            // four inputs, and sets two flags: instead stops the write to dstMotor, and
            // singleMotorVibration enables the extra-motor branches. A null selection returns
            // null, as for an unknown motor.
            CheckVibrationSettings(srcMotor, mainLeft, mainRight, triggerLeft, triggerRight, out Infrastructure.KeyBindingsModel.VibrationSettings selectedVibrationSettings, out bool instead, out bool singleMotorVibration);
            if (selectedVibrationSettings == null)
                return null;

            // This first block is exactly 8 bytes and is the only content counted in totalSize.
            // The closing backward offset lands right after it, so inserting anything before
            // GetVirtualMotorInternal's block shifts where that offset lands.
            var result =
                new List<byte[]>{
                    new byte[]{ 150, varVirtualCur, 0, 0, 150, varVirtualPrev, 0, 0 }
                };

            int totalSize = result.SelectMany(x => x).ToArray().Length;
            result.Add(GetVirtualMotorInternal(srcMotor, varVirtualCur));
            // skip's last two bytes are placeholders. They are overwritten with the flattened
            // intermediate length, so skip must be added immediately before that block.
            byte[] skip = new byte[]{ 189, varVirtualCur, varVirtualPrev, 0, 0 };

            var intermediateResult =
                new List<byte[]>{
                    new byte[]{ 182, varVirtualPrev, varVirtualCur }
                };

            // With instead set, dstMotor gets no write and only the motors chosen below are
            // driven; if none qualify, the intermediate block is just its 3-byte opening.
            if (!instead)
                intermediateResult.Add(ApplyMotorInternal(bitmask, dstMotor, varVirtualCur, selectedVibrationSettings));

            // At most one srcMotor branch runs, since each tests a distinct value. Each settings
            // object always targets the same motor id (mainLeft 84, mainRight 85, triggerLeft 86,
            // triggerRight 87). It is added only when its Instead flag for this source is set and
            // Intensivity is 1 to 100, so an intensity of 0 or 101 adds nothing.
            if (singleMotorVibration)
            {
                if (srcMotor == 54)
                {
                    if (mainRight.InsteadOfMainLeft && mainRight.Intensivity > 0 && mainRight.Intensivity <= 100)
                        intermediateResult.Add(ApplyMotorInternal(bitmask, 85, varVirtualCur, mainRight));

                    // Trigger motors 86 and 87 are added only when the controller reports a
                    // trigger rumble motor.
                    if (controllerTriggerRumbleMotorPresent)
                    {
                        if (triggerLeft.InsteadOfMainLeft && triggerLeft.Intensivity > 0 && triggerLeft.Intensivity <= 100)
                            intermediateResult.Add(ApplyMotorInternal(bitmask, 86, varVirtualCur, triggerLeft));

                        if (triggerRight.InsteadOfMainLeft && triggerRight.Intensivity > 0 && triggerRight.Intensivity <= 100)
                            intermediateResult.Add(ApplyMotorInternal(bitmask, 87, varVirtualCur, triggerRight));
                    }
                }

                if (srcMotor == 55)
                {
                    if (mainLeft.InsteadOfMainRight && mainLeft.Intensivity > 0 && mainLeft.Intensivity <= 100)
                        intermediateResult.Add(ApplyMotorInternal(bitmask, 84, varVirtualCur, mainLeft));

                    if (controllerTriggerRumbleMotorPresent)
                    {
                        if (triggerLeft.InsteadOfMainRight && triggerLeft.Intensivity > 0 && triggerLeft.Intensivity <= 100)
                            intermediateResult.Add(ApplyMotorInternal(bitmask, 86, varVirtualCur, triggerLeft));

                        if (triggerRight.InsteadOfMainRight && triggerRight.Intensivity > 0 && triggerRight.Intensivity <= 100)
                            intermediateResult.Add(ApplyMotorInternal(bitmask, 87, varVirtualCur, triggerRight));
                    }
                }

                // Trigger sources 56 and 57 redirect only on the XboxOneBT virtual gamepad. On
                // other types they add no extra motor, though dstMotor is still written when
                // instead is false.
                if (srcMotor == 56 && virtualGamepadType == Infrastructure.Enums.VirtualGamepadType.XboxOneBT)
                {
                    if (mainLeft.InsteadOfTriggerLeft && mainLeft.Intensivity > 0 && mainLeft.Intensivity <= 100)
                        intermediateResult.Add(ApplyMotorInternal(bitmask, 84, varVirtualCur, mainLeft));

                    if (mainRight.InsteadOfTriggerLeft && mainRight.Intensivity > 0 && mainRight.Intensivity <= 100)
                        intermediateResult.Add(ApplyMotorInternal(bitmask, 85, varVirtualCur, mainRight));

                    if (controllerTriggerRumbleMotorPresent && triggerRight.InsteadOfTriggerLeft && triggerRight.Intensivity > 0 && triggerRight.Intensivity <= 100)
                        intermediateResult.Add(ApplyMotorInternal(bitmask, 87, varVirtualCur, triggerRight));
                }

                if (srcMotor == 57 && virtualGamepadType == Infrastructure.Enums.VirtualGamepadType.XboxOneBT)
                {
                    if (mainLeft.InsteadOfTriggerRight && mainLeft.Intensivity > 0 && mainLeft.Intensivity <= 100)
                        intermediateResult.Add(ApplyMotorInternal(bitmask, 84, varVirtualCur, mainLeft));

                    if (mainRight.InsteadOfTriggerRight && mainRight.Intensivity > 0 && mainRight.Intensivity <= 100)
                        intermediateResult.Add(ApplyMotorInternal(bitmask, 85, varVirtualCur, mainRight));

                    if (controllerTriggerRumbleMotorPresent && triggerLeft.InsteadOfTriggerRight && triggerLeft.Intensivity > 0 && triggerLeft.Intensivity <= 100)
                        intermediateResult.Add(ApplyMotorInternal(bitmask, 86, varVirtualCur, triggerLeft));
                }
            }

            // Flattened here so its exact length can be written into skip before both are added.
            byte[] intermediateResultByteArray = intermediateResult.SelectMany(x => x).ToArray();

            // The length is stored low byte first: a 300-byte block gives 44 then 1.
            skip[skip.Length - 2] = (byte)((intermediateResultByteArray.Length) % 256);
            skip[skip.Length - 1] = (byte)((intermediateResultByteArray.Length) / 256);
            result.Add(skip);
            result.Add(intermediateResultByteArray);

            byte[] skipCurrentInstruction = new byte[]{ 20, GetVirtualTimerPeriod(performance), 0 };
            result.Add(skipCurrentInstruction);

            // Counts every block added so far, including the 3-byte timer block but not the jump
            // block added next.
            int skipToCodeEndSize = XBEliteWPF.Utils.XBUtilModel.XBUtils.GetListRangeElementsTotalSize(ref result, 0, result.Count);

            // toJump is the distance from the end of the jump block back to offset totalSize, so
            // it is negative. With totalSize 8 and 50 bytes so far it is 8 − 53 = −45.
            int toJump = totalSize -  (skipToCodeEndSize + 3);
            // Masking yields the two's complement bytes low first: −45 becomes 211 then 255.
            byte firstJumpByte = (byte)(toJump & 255);
            byte secondJumpByte = (byte)(toJump >> 8 & 255);
            byte[] skipToCodeEnd = new byte[]{ 6, firstJumpByte, secondJumpByte };
            result.Add(skipToCodeEnd);

            return result.SelectMany(x => x).ToArray();
        }

        // mainLeft, mainRight, triggerLeft, triggerRight should be always passed but sometimes are null
        private static byte[] VirtualMotorRelease(Infrastructure.Enums.VirtualGamepadType virtualGamepadType, bool controllerTriggerRumbleMotorPresent, ushort bitmask, byte srcMotor, byte dstMotor, Infrastructure.KeyBindingsModel.VibrationSettings mainLeft = null,
            Infrastructure.KeyBindingsModel.VibrationSettings mainRight = null, Infrastructure.KeyBindingsModel.VibrationSettings triggerLeft = null, Infrastructure.KeyBindingsModel.VibrationSettings triggerRight = null)
        {
            // Uses the same filter as the press builder, so release accepts exactly the motors
            // press accepts.
            bool isPhysicalMotor = (srcMotor == 54) ||
                                   (srcMotor == 55) ||
                                   (srcMotor == 56) ||
                                   (srcMotor == 57);
            
            if (!isPhysicalMotor)
                return null;

            // The fallback is 7 bytes: the opening 2, one zero write for dstMotor, and the closing
            // 1.
            if (mainLeft == null || mainRight == null || triggerLeft == null || triggerRight == null || (mainLeft.IsDefault() && mainRight.IsDefault() && triggerLeft.IsDefault() && triggerRight.IsDefault()))
            {
                return new byte[] {
                    2,
                    dstMotor, (byte)(bitmask % 256), (byte)(bitmask / 256), 1, 0, 1
                };
            }

            // This is the same call as on the press side, so equal settings yield the same instead
            // and singleMotorVibration flags and the same set of motors is zeroed.
            CheckVibrationSettings(srcMotor, mainLeft, mainRight, triggerLeft, triggerRight, out Infrastructure.KeyBindingsModel.VibrationSettings selectedVibrationSettings, out bool instead, out bool singleMotorVibration);
            if (selectedVibrationSettings == null)
                return null;

            // The program is bracketed by this leading 2 and the trailing 1 added last; everything
            // between is zero writes.
            List<byte[]> result = 
                new List<byte[]>{
                    new byte[]{ 2 }
                };

            // When instead is set, dstMotor is left alone, matching the press side, which never
            // wrote it.
            if (!instead)
                result.Add(ApplyZeroMotorInternal(bitmask, dstMotor));

            // Mirrors the press branches condition for condition but with ids 80 to 83 (mainLeft
            // 80, mainRight 81, triggerLeft 82, triggerRight 83). Changing a condition on only one
            // side would leave a motor started but not zeroed, or the reverse.
            if (singleMotorVibration)
            {
                if (srcMotor == 54)
                {
                    if (mainRight.InsteadOfMainLeft && mainRight.Intensivity > 0 && mainRight.Intensivity <= 100)
                        result.Add(ApplyZeroMotorInternal(bitmask, 81));

                    if (controllerTriggerRumbleMotorPresent)
                    {
                        if (triggerLeft.InsteadOfMainLeft && triggerLeft.Intensivity > 0 && triggerLeft.Intensivity <= 100)
                            result.Add(ApplyZeroMotorInternal(bitmask, 82));

                        if (triggerRight.InsteadOfMainLeft && triggerRight.Intensivity > 0 && triggerRight.Intensivity <= 100)
                            result.Add(ApplyZeroMotorInternal(bitmask, 83));
                    }
                }

                if (srcMotor == 55)
                {
                    if (mainLeft.InsteadOfMainRight && mainLeft.Intensivity > 0 && mainLeft.Intensivity <= 100)
                        result.Add(ApplyZeroMotorInternal(bitmask, 80));

                    if (controllerTriggerRumbleMotorPresent)
                    {
                        if (triggerLeft.InsteadOfMainRight && triggerLeft.Intensivity > 0 && triggerLeft.Intensivity <= 100)
                            result.Add(ApplyZeroMotorInternal(bitmask, 82));

                        if (triggerRight.InsteadOfMainRight && triggerRight.Intensivity > 0 && triggerRight.Intensivity <= 100)
                            result.Add(ApplyZeroMotorInternal(bitmask, 83));
                    }
                }

                // Like the press side, trigger sources are handled only for XboxOneBT, and the
                // trigger-motor entries also need controllerTriggerRumbleMotorPresent.
                if (srcMotor == 56 && virtualGamepadType == Infrastructure.Enums.VirtualGamepadType.XboxOneBT)
                {
                    if (mainLeft.InsteadOfTriggerLeft && mainLeft.Intensivity > 0 && mainLeft.Intensivity <= 100)
                        result.Add(ApplyZeroMotorInternal(bitmask, 80));
                    if (mainRight.InsteadOfTriggerLeft && mainRight.Intensivity > 0 && mainRight.Intensivity <= 100)
                        result.Add(ApplyZeroMotorInternal(bitmask, 81));
                    if (controllerTriggerRumbleMotorPresent && triggerRight.InsteadOfTriggerLeft && triggerRight.Intensivity > 0 && triggerRight.Intensivity <= 100)
                        result.Add(ApplyZeroMotorInternal(bitmask, 83));
                }

                if (srcMotor == 57 && virtualGamepadType == Infrastructure.Enums.VirtualGamepadType.XboxOneBT)
                {
                    if (mainLeft.InsteadOfTriggerRight && mainLeft.Intensivity > 0 && mainLeft.Intensivity <= 100)
                        result.Add(ApplyZeroMotorInternal(bitmask, 80));
                    if (mainRight.InsteadOfTriggerRight && mainRight.Intensivity > 0 && mainRight.Intensivity <= 100)
                        result.Add(ApplyZeroMotorInternal(bitmask, 81));
                    if (controllerTriggerRumbleMotorPresent && triggerLeft.InsteadOfTriggerRight && triggerLeft.Intensivity > 0 && triggerLeft.Intensivity <= 100)
                        result.Add(ApplyZeroMotorInternal(bitmask, 82));
                }
            }

            // Closing byte, added even when no zero write was added, leaving the 2-byte program 2,
            // 1.
            result.Add(new byte[]{ 1 });
            return result.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Builds a looping gyro program: a first block from SetVarGlobalBitToLocal, a header, an
        /// optional per-layer unmapped section, applyUnmapped, apply, a timer block and a backward
        /// jump to offset 0. Each length field describes the block immediately after it, so the
        /// order of the result.Add calls must stay as it is.
        /// </summary>
        private static byte[] VirtualGyroPress(int layerTotal, ushort bitmask, ICollection<int> unmappedGyroList, Infrastructure.Enums.Performance performance)
        {
            // A bit index from GetFirstNonZeroBit(bitmask) is passed with 36 and 159; 159 recurs
            // as the operand of the header block added before the unmapped section.
            var result = new List<byte[]>{ SetVarGlobalBitToLocal(36, 159, GetFirstNonZeroBit(bitmask)) };

            // apply is always 54 bytes, fixed except for the two bitmask bytes. Its length is
            // carried by the last block of applyUnmapped, so applyUnmapped must come directly
            // before apply.
            var apply = new byte[]{
                51, (byte)(bitmask % 256), (byte)(bitmask / 256), 50,
                174, 7, 0, 0, 22, 0,
                150, 7, 0, 0,
                184, 64, 54, 
                184, 65, 55,
                184, 66, 56,
                184, 67, 57,
                184, 68, 58,
                184, 69, 59,
                183, 54, 64, 
                183, 55, 65, 
                183, 56, 66, 
                183, 57, 67, 
                183, 58, 68, 
                183, 59, 69,
                136, 0, 128, 50
            };

            // applyUnmapped is always 59 bytes. Its last block holds apply.Length as 54 then 0,
            // computed from apply so the two stay in step if either array changes.
            var applyUnmapped = new byte[]{
                174, 7, 1, 0, 22, 0,
                150, 7, 1, 0,
                182, 64, 54, 
                182, 65, 55,
                182, 66, 56,
                182, 67, 57,
                182, 68, 58,
                182, 69, 59,
                151, 60, 0, 0, 128, 63,
                151, 61, 0, 0, 0, 0,
                151, 62, 0, 0, 0, 0,
                151, 63, 0, 0, 0, 0,
                136, 0, 128, 60,
                6, (byte)(apply.Length % 256), (byte)(apply.Length / 256)
            };

            // With unmapped layers, a 9-byte header carries the length of the per-layer section,
            // which then ends by carrying applyUnmapped's length. Otherwise a 6-byte header
            // carries applyUnmapped's length and precedes it directly.
            if (unmappedGyroList.Count > 0)
            {
                var assignUnmapped = 
                    new List<byte[]>{
                        new byte[]{ 150, 33, 0, 0 }
                    };

                // Loops over layer indexes rather than the list. Only indexes 0 to layerTotal − 1
                // found in unmappedGyroList add a block, a duplicate entry still adds one block,
                // and out-of-range entries are ignored. If none is in range, the section is just
                // its 4-byte opening plus skipUnmapped.
                for (int i = 0; i < layerTotal; i++)
                {
                    if (!unmappedGyroList.Contains(i))
                        continue;

                    // Each block is 12 bytes and embeds the layer index as one byte, so an index
                    // above 255 would wrap.
                    byte[] instruction = new byte[]{ 208, 1, (byte)i,
                        3, 0, 6, 4, 0, 
                        152, 33, 1, 0 
                    };

                    assignUnmapped.Add(instruction);
                }

                // skipUnmapped ends the section and carries applyUnmapped's length as 59 then 0,
                // so applyUnmapped must be added right after result2.
                var skipUnmapped = new byte[]{ 174, 33, 0, 0, 0, 0 };
                skipUnmapped[skipUnmapped.Length - 2] = (byte)((applyUnmapped.Length) % 256);
                skipUnmapped[skipUnmapped.Length - 1] = (byte)((applyUnmapped.Length) / 256);
                assignUnmapped.Add(skipUnmapped);

                var result2 = assignUnmapped.SelectMany(x => x).ToArray();

                // Worked example: layerTotal 3 and unmappedGyroList {1} give result2 = 4 + 12 + 6
                // = 22 bytes, so this header ends 22, 0.
                result.Add(new byte[]{ 174, 159, 0, 0, 3, 0, 6, 
                    (byte)(result2.Length % 256), (byte)(result2.Length / 256)
                });

                result.Add(result2);
                result.Add(applyUnmapped);
            }
            else
            {
                result.Add(new byte[]{ 174, 159, 0, 0, (byte)(applyUnmapped.Length % 256), (byte)(applyUnmapped.Length / 256) });
                result.Add(applyUnmapped);
            }

            // apply follows applyUnmapped on both paths, which is what the length in
            // applyUnmapped's last block relies on.
            result.Add(apply);

            byte[] skipCurrentInstruction = new byte[]{ 20, GetVirtualTimerPeriod(performance), 0 };
            result.Add(skipCurrentInstruction);

            int skipToCodeEndSize = XBEliteWPF.Utils.XBUtilModel.XBUtils.GetListRangeElementsTotalSize(ref result, 0, result.Count);

            // The target is offset 0, the start of the whole program, unlike the motor builder,
            // which targets totalSize. With 150 bytes so far, toJump is −153, written as 103 then
            // 255.
            int toJump = 0 -  (skipToCodeEndSize + 3);
            byte firstJumpByte = (byte)(toJump & 255);
            byte secondJumpByte = (byte)(toJump >> 8 & 255);
            byte[] skipToCodeEnd = new byte[]{ 6, firstJumpByte, secondJumpByte };
            result.Add(skipToCodeEnd);

            return result.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Returns false when both remap values are zero. Otherwise returns true unless the stick
        /// keeps its default remap pair and a virtual mapping is present for this layer.
        /// </summary>
        private static bool IsVirtualStickConvertToVirtual(int modeIndex, byte remapStickX, byte remapStickY, XBEliteWPF.Infrastructure.KeyBindingsModel.XBBindingDirectionalGroups.BaseDirectionalGroup mainStickGroup, XBEliteWPF.Infrastructure.KeyBindingsModel.XBBindingDirectionalGroups.BaseDirectionalGroup shiftStickGroup = null)
        {
            bool remapIsPresent = false;
            bool result;

            if (remapStickX == 0 && remapStickY == 0)                                   // stick is not mapped in routing wizard
                return false;
            
            // Layer 0 reads only the main group. A negative modeIndex, or a shift layer with a
            // null shiftStickGroup, leaves remapIsPresent false, so any nonzero remap returns
            // true.
            if (modeIndex == 0)
                remapIsPresent = mainStickGroup.IsAnyDirectionVirtualMappingPresent;    // deflection generates the virtual key

            if (modeIndex > 0 && shiftStickGroup != null)
            {
                bool anyMainOrVirtualKeyUp = mainStickGroup.UpDirectionValue.SingleActivator.IsOneKeyVirtualMappingPresent;
                bool anyMainOrVirtualKeyDown = mainStickGroup.DownDirectionValue.SingleActivator.IsOneKeyVirtualMappingPresent;
                bool anyMainOrVirtualKeyLeft = mainStickGroup.LeftDirectionValue.SingleActivator.IsOneKeyVirtualMappingPresent;
                bool anyMainOrVirtualKeyRight = mainStickGroup.RightDirectionValue.SingleActivator.IsOneKeyVirtualMappingPresent;

                // Per direction, the flag ends true when the shift direction has a virtual mapping
                // with a non-null key not marked IsDoNotInherit, or when the main direction has a
                // virtual mapping and the shift direction has none. A shift mapping marked
                // IsDoNotInherit, or one with a null key, leaves it false.
                bool shiftUpDoNotInherit = false;
                bool shiftDownDoNotInherit = false;
                bool shiftLeftDoNotInherit = false;
                bool shiftRightDoNotInherit = false;

                if (shiftStickGroup.UpDirectionValue.SingleActivator.IsOneKeyVirtualMappingPresent && (shiftStickGroup.UpDirectionValue.SingleActivator.MappedKey is not null) &&         // something mapped
                    !shiftStickGroup.UpDirectionValue.SingleActivator.MappedKey.IsDoNotInherit)
                    shiftUpDoNotInherit = true;

                if (anyMainOrVirtualKeyUp)
                {
                    if (shiftStickGroup.UpDirectionValue.SingleActivator.IsOneKeyVirtualMappingPresent)                                                                                 // virtual mapping is present
                    {
                        if ((shiftStickGroup.UpDirectionValue.SingleActivator.MappedKey is not null) && shiftStickGroup.UpDirectionValue.SingleActivator.MappedKey.IsDoNotInherit)
                            shiftUpDoNotInherit = false;
                    }
                    else shiftUpDoNotInherit = true;
                }

                if (shiftStickGroup.DownDirectionValue.SingleActivator.IsOneKeyVirtualMappingPresent && (shiftStickGroup.DownDirectionValue.SingleActivator.MappedKey is not null) &&       // same logic as for an up case
                    !shiftStickGroup.DownDirectionValue.SingleActivator.MappedKey.IsDoNotInherit)
                shiftDownDoNotInherit = true;

                if (anyMainOrVirtualKeyDown)
                {
                    if (shiftStickGroup.DownDirectionValue.SingleActivator.IsOneKeyVirtualMappingPresent)                                                                               
                    {
                        if ((shiftStickGroup.DownDirectionValue.SingleActivator.MappedKey is not null) && shiftStickGroup.DownDirectionValue.SingleActivator.MappedKey.IsDoNotInherit)    
                            shiftDownDoNotInherit = false;
                    }
                    else shiftDownDoNotInherit = true;         
                }

                if (shiftStickGroup.LeftDirectionValue.SingleActivator.IsOneKeyVirtualMappingPresent && (shiftStickGroup.LeftDirectionValue.SingleActivator.MappedKey is not null) &&       // same logic as for an up case
                    !shiftStickGroup.LeftDirectionValue.SingleActivator.MappedKey.IsDoNotInherit)
                    shiftLeftDoNotInherit = true;

                if (anyMainOrVirtualKeyLeft)
                {
                    if (shiftStickGroup.LeftDirectionValue.SingleActivator.IsOneKeyVirtualMappingPresent)                                                                               
                    {
                        if ((shiftStickGroup.LeftDirectionValue.SingleActivator.MappedKey is not null) && shiftStickGroup.LeftDirectionValue.SingleActivator.MappedKey.IsDoNotInherit)    
                            shiftLeftDoNotInherit = false;
                    }
                    else shiftLeftDoNotInherit = true;         
                }

                if (shiftStickGroup.RightDirectionValue.SingleActivator.IsOneKeyVirtualMappingPresent && (shiftStickGroup.RightDirectionValue.SingleActivator.MappedKey is not null) &&     // same logic as for an up case
                    !shiftStickGroup.RightDirectionValue.SingleActivator.MappedKey.IsDoNotInherit)
                    shiftRightDoNotInherit = true;

                if (anyMainOrVirtualKeyRight)
                {
                    if (shiftStickGroup.RightDirectionValue.SingleActivator.IsOneKeyVirtualMappingPresent)                                                                               
                    {
                        if ((shiftStickGroup.RightDirectionValue.SingleActivator.MappedKey is not null) && shiftStickGroup.RightDirectionValue.SingleActivator.MappedKey.IsDoNotInherit)
                            shiftRightDoNotInherit = false;
                    }
                    else shiftRightDoNotInherit = true;         
                }

                // A single qualifying direction is enough to count the remap as present for this
                // layer.
                if (shiftUpDoNotInherit || shiftDownDoNotInherit || shiftLeftDoNotInherit || shiftRightDoNotInherit)
                    remapIsPresent = true;
            }
            bool isDefaultRemap;

            // IsLeftStickGroup chooses the default pair, so a left stick remapped to 37,38 counts
            // as non-default.
            if (mainStickGroup.IsLeftStickGroup)
                isDefaultRemap =  (remapStickX == 35 && remapStickY == 36);   // mapped to 35,36 left stick id by default
            else isDefaultRemap = (remapStickX == 37 && remapStickY == 38);   // mapped to 37,38 right stick id by default

            // This reduces to !isDefaultRemap || !remapIsPresent. A left stick on 35,36 with a
            // mapping present gives false; 35,36 without one, or any other pair, gives true.
            result = !isDefaultRemap || ((isDefaultRemap == false) || (remapIsPresent == false));

            return result;
        }

        /// <summary>
        /// Fills per-layer tables of five values, starting from InitMaxDeflectionData with
        /// layerTotal and the defaults 32768, 50, 1 and 300. The shift loop below uses the same
        /// values: 32768 for both sticks, 50 for gyro max, 1 for initial deflection and 300 for
        /// MultiplierX.
        /// </summary>
        private static XBEliteWPF.Infrastructure.MaxDeflectionData VirtualGamepadGenerateMaxDeflections(int layerTotal, XBEliteWPF.Infrastructure.KeyBindingsModel.MainXBBindingCollection bindingCollection)
        {
            XBEliteWPF.Infrastructure.MaxDeflectionData maxDeflectionData = new();
            maxDeflectionData.InitMaxDeflectionData(layerTotal, 32768, 50, 1, 300);

            // A null collection returns the defaults for every layer.
            if (bindingCollection == null)
                return maxDeflectionData;

            // Layer 0 overrides each value separately, only where it is non-null. Values are cast
            // to ushort, so the stored number is the low 16 bits.
            if (bindingCollection.VirtualDeviceSettings?.VirtualLeftStick.MaxDeflection is not null)
                maxDeflectionData.VirtualLeftStickMaxDeflection[0] = (ushort)bindingCollection.VirtualDeviceSettings.VirtualLeftStick.MaxDeflection;

            if (bindingCollection.VirtualDeviceSettings?.VirtualRightStick.MaxDeflection is not null)
                maxDeflectionData.VirtualRightStickMaxDeflection[0] = (ushort)bindingCollection.VirtualDeviceSettings.VirtualRightStick.MaxDeflection;

            if (bindingCollection.VirtualDeviceSettings?.VirtualGyro.MaxDeflection is not null)
                maxDeflectionData.VirtualGyroMaxDeflection[0] = (ushort)bindingCollection.VirtualDeviceSettings.VirtualGyro.MaxDeflection;

            if (bindingCollection.VirtualDeviceSettings?.VirtualGyro.InitialDeflection is not null)
                maxDeflectionData.VirtualGyroInitialDeflection[0] = (ushort)bindingCollection.VirtualDeviceSettings.VirtualGyro.InitialDeflection;

            if (bindingCollection.VirtualDeviceSettings?.VirtualGyro.MultiplierX is not null)
                maxDeflectionData.VirtualGyroMultiplierX[0] = (ushort)bindingCollection.VirtualDeviceSettings.VirtualGyro.MultiplierX;

            // Layer i reads ShiftXBBindingCollections[i - 1], so the collection needs at least
            // layerTotal − 1 shift entries. If a shift layer has settings, all five values come
            // from it together; if not, it gets the defaults rather than layer 0's values.
            for (int i = 1; i < layerTotal; i++)
            {
                ushort shiftVirtualLeftStickMaxDeflection = 32768;
                ushort shiftVirtualRightStickMaxDeflection = 32768;
                ushort shiftVirtualGyroMaxDeflection = 50;
                ushort shiftVirtualGyroInitialDeflection = 1;
                ushort shiftVirtualGyroMultiplierX = 300;

                var shiftVirtualDeviceSettings = bindingCollection.ShiftXBBindingCollections[i - 1].VirtualDeviceSettings;
                if (shiftVirtualDeviceSettings is not null)
                {
                    shiftVirtualLeftStickMaxDeflection = (ushort)shiftVirtualDeviceSettings.VirtualLeftStick.MaxDeflection;
                    shiftVirtualRightStickMaxDeflection = (ushort)shiftVirtualDeviceSettings.VirtualRightStick.MaxDeflection;
                    shiftVirtualGyroMaxDeflection = (ushort)shiftVirtualDeviceSettings.VirtualGyro.MaxDeflection;
                    shiftVirtualGyroInitialDeflection = (ushort)shiftVirtualDeviceSettings.VirtualGyro.InitialDeflection;
                    shiftVirtualGyroMultiplierX = (ushort)shiftVirtualDeviceSettings.VirtualGyro.MultiplierX;
                }

                maxDeflectionData.VirtualLeftStickMaxDeflection[i] = shiftVirtualLeftStickMaxDeflection;
                maxDeflectionData.VirtualRightStickMaxDeflection[i] = shiftVirtualRightStickMaxDeflection;
                maxDeflectionData.VirtualGyroMaxDeflection[i] = shiftVirtualGyroMaxDeflection;
                maxDeflectionData.VirtualGyroInitialDeflection[i] = shiftVirtualGyroInitialDeflection;
                maxDeflectionData.VirtualGyroMultiplierX[i] = shiftVirtualGyroMultiplierX;
            }

            return maxDeflectionData;
        }

        /// <summary>
        /// Starts at true and applies overrides in a fixed order where later checks win: virtual
        /// mapping and unmapped turn conversion off, remapped turns it back on. Unmapped and
        /// remapped are read only when the controller type allows hardware mapping without the
        /// advanced feature or licenseData unlocks it; otherwise both stay false.
        /// </summary>
        private static bool IsGamepadButtonConvertToVirtual(Infrastructure.Enums.ControllerTypeEnum controllerType, int modeIndex, XBEliteWPF.Infrastructure.LicenseData licenseData, XBEliteWPF.Infrastructure.KeyBindingsModel.XB.XBBinding mainButton, XBEliteWPF.Infrastructure.KeyBindingsModel.XB.XBBinding shiftButton = null)
        {
            bool convertToVirtual = true;
            bool isFirstLayer = (modeIndex <= 0);

            bool layoutMainButtonIsAnyActivatorVirtualMapping = false;
            bool mainButtonUnmapped = false;
            bool mainButtonRemapped = false;

            // main
            if (mainButton is not null)
            {
                if (mainButton.IsAnyActivatorVirtualMappingPresentSkipJumpToLayer)
                    layoutMainButtonIsAnyActivatorVirtualMapping = true;

                // unmapped check
                if (XBEliteWPF.Utils.Extensions.ControllerTypeExtensions.IsAllowedHardwareMappingWithoutAdvancedFeature(controllerType) || licenseData.IsAdvancedMappingFeatureUnlocked)
                {
                    mainButtonUnmapped = mainButton.IsUnmapped;

                    // remapped check
                    mainButtonRemapped = mainButton.IsRemaped;
                }
            }

            // Layer 0 and any negative modeIndex use only the main button. A main button both
            // unmapped and remapped ends true, because the remapped check comes last.
            if (isFirstLayer)
            {
                if (layoutMainButtonIsAnyActivatorVirtualMapping)
                    convertToVirtual = false;

                if (mainButtonUnmapped)
                    convertToVirtual = false;

                if (mainButtonRemapped)
                    convertToVirtual = true;
            }
            else
            {
                bool shiftButtonIsOneKeyVirtualMapping = false;
                bool layoutShiftButtonIsAnyActivatorVirtualMapping = false;
                bool shiftButtonUnmapped = false;
                bool shiftButtonRemapped = false;

                // shift
                if (shiftButton is not null)
                {
                    // A shift single activator with a virtual mapping whose key is non-null and
                    // IsDoNotInherit makes this true. The main button is then ignored, and
                    // layoutShiftButtonIsAnyActivatorVirtualMapping stays false.
                    shiftButtonIsOneKeyVirtualMapping = (shiftButton.SingleActivator.IsOneKeyVirtualMappingPresent && shiftButton.SingleActivator.MappedKey is not null && shiftButton.SingleActivator.MappedKey.IsDoNotInherit);

                    if (shiftButton.IsAnyActivatorVirtualMappingPresentSkipJumpToLayer && !shiftButtonIsOneKeyVirtualMapping)
                        layoutShiftButtonIsAnyActivatorVirtualMapping = true;

                    // unmapped check
                    if (XBEliteWPF.Utils.Extensions.ControllerTypeExtensions.IsAllowedHardwareMappingWithoutAdvancedFeature(controllerType) || licenseData.IsAdvancedMappingFeatureUnlocked)
                    {
                        shiftButtonUnmapped = shiftButton.IsUnmapped;

                        // remapped check
                        shiftButtonRemapped = shiftButton.IsRemaped;
                    }
                }
                // Without that shift mapping, any other shift virtual mapping turns conversion
                // off. Otherwise the main button rules apply exactly as on layer 0.
                if (!shiftButtonIsOneKeyVirtualMapping)
                {
                    if (layoutShiftButtonIsAnyActivatorVirtualMapping)
                        convertToVirtual = false;
                    else
                    {
                        if (layoutMainButtonIsAnyActivatorVirtualMapping)
                            convertToVirtual = false;

                        if (mainButtonUnmapped)
                            convertToVirtual = false;

                        if (mainButtonRemapped)
                            convertToVirtual = true;
                    }
                }

                // The shift unmapped and remapped checks run last and override everything above. A
                // main button that is remapped with a shift button that is unmapped gives false.
                if (shiftButtonUnmapped)
                    convertToVirtual = false;

                if (shiftButtonRemapped)
                    convertToVirtual = true;
            }

            return convertToVirtual;
        }
        
        /// <summary>
        /// Checks run in order, and the first match returns. IsAnyAzeron is true for every button,
        /// IsAnySteam only for source BTN_TRACKPAD_1_CLICK, and IsNintendoSwitch only for BUTTON_12
        /// mapped to itself on SonyDualshock4.
        /// </summary>
        public static bool IsGamepadButtonDoNotConvertToVirtual(Infrastructure.Enums.ControllerTypeEnum controllerType, Infrastructure.Enums.GamepadButton srcGamepadButton, Infrastructure.Enums.GamepadButton dstGamepadButton, Infrastructure.Enums.VirtualGamepadType virtualGamepadType)
        {
            if (controllerType.IsAnyAzeron())
                return true;

            if (controllerType.IsAnySteam() && srcGamepadButton == Infrastructure.Enums.GamepadButton.BTN_TRACKPAD_1_CLICK)
                return true;

            if (controllerType.IsNintendoSwitch() && srcGamepadButton == Infrastructure.Enums.GamepadButton.BUTTON_12 && dstGamepadButton == Infrastructure.Enums.GamepadButton.BUTTON_12 && virtualGamepadType == Infrastructure.Enums.VirtualGamepadType.SonyDualshock4)
                return true;

            // This touchpad family returns its own test without falling through: true only when
            // BTN_TRACKPAD_1_CLICK maps to itself on NintendoSwitchPro, false for every other
            // button.
            if (controllerType.IsGamepadWithSonyTouchpad() || controllerType.IsHoriFightingCommanderOctaAnySonySvg() || controllerType.IsHoriMiniDualshock4() || controllerType.IsEngineControllerWithTouchpad())
                return srcGamepadButton == Infrastructure.Enums.GamepadButton.BTN_TRACKPAD_1_CLICK && dstGamepadButton == Infrastructure.Enums.GamepadButton.BTN_TRACKPAD_1_CLICK && virtualGamepadType == Infrastructure.Enums.VirtualGamepadType.NintendoSwitchPro;

            return false;
        }
    }
}
