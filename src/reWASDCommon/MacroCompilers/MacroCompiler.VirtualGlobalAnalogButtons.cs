/*
 * Emits bytes for the macro compiler's virtual-controller command stream: Steam trackpad
 * two-finger press and release sequences, and combined or per-mode virtual global analog buttons.
 * Each builder collects small byte arrays in a list, fills in any length or offset fields once the
 * pieces they measure exist, and flattens the list with SelectMany into one array. Two-byte fields
 * are written low byte first, as value % 256 then value / 256. The global-button builders share a
 * VirtualGlobalButtons store and a running index, both passed by ref into every lookup, and they
 * return null with a trace message on the first invalid type or failed lookup. The GamepadButton
 * mapping at the end decides which buttons go through this analog path.
 */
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
        /// <summary>
        /// Builds a setup prefix followed by a repeating body that reads both trackpad fingers,
        /// runs a two-way conditional block for each finger and ends with a backward offset to the
        /// start of the body. Every length and offset is computed from the arrays actually built,
        /// so the literals can change length without manual recounting, except for the literal 7
        /// inside each group.
        /// </summary>
        private static byte[] SteamTrackPadToVirtualTwoFingersPress(ControllerTypeEnum controllerType, ushort controllerIndexBitmask, Performance performance)
        {
            // The prefix holds a fixed 16-byte literal, a read of the left finger into values
            // 163/165 and the right finger into 167/169, and four InitSmoothingBufferWithValue
            // calls (first arguments 0 to 3, values 163, 165, 167, 169), each followed by the same
            // three-byte {20, 1, 0} command.
            var result = new List<byte[]>()
            {
                new byte[] { 150, 162, 0, 0, 150, 164, 0, 0, 150, 166, 0, 0, 150, 168, 0, 0 },

                ConvertSteamTrackPadFingerToVirtualDS4Finger(controllerType, REWASD_MACRO_COMMAND.m_get_left_finger, controllerIndexBitmask, 163, 165, 170),

                ConvertSteamTrackPadFingerToVirtualDS4Finger(controllerType, REWASD_MACRO_COMMAND.m_get_right_finger, controllerIndexBitmask, 167, 169, 171),

                //Init. smoothing
                InitSmoothingBufferWithValue(0, 32, 163, 0),
                new byte[] { 20, 1, 0 },
                InitSmoothingBufferWithValue(1, 32, 165, 0),
                new byte[] { 20, 1, 0 },

                InitSmoothingBufferWithValue(2, 32, 167, 0),
                new byte[] { 20, 1, 0 },
                InitSmoothingBufferWithValue(3, 32, 169, 0),
                new byte[] { 20, 1, 0 },
            };

            // commands1ByteSize is the byte length of the prefix alone, measured before anything
            // else is appended; the closing offset below is aimed at this position.
            byte[] result1 = result.SelectMany(x => x).ToArray();
            int commands1ByteSize = result1.Length;

            // The finger reads are emitted again at offset commands1ByteSize, the first bytes of
            // the repeating body and so the target of the closing offset.
            result.Add(ConvertSteamTrackPadFingerToVirtualDS4Finger(controllerType, REWASD_MACRO_COMMAND.m_get_left_finger, controllerIndexBitmask, 163, 165, 170));

            result.Add(ConvertSteamTrackPadFingerToVirtualDS4Finger(controllerType, REWASD_MACRO_COMMAND.m_get_right_finger, controllerIndexBitmask, 167, 169, 171));

            // Pairs smoothing buffer 0 with value 163 and buffer 1 with value 165, the values the
            // left finger read above writes.
            byte[] condition1_0_1 = new byte[] { 233, 0, 163, 163, 233, 1, 165, 165 };
            // The two trailing zeros are placeholders, patched below with the length of
            // condition1_0_3.
            byte[] condition1_0_2 = new byte[] { 208, 37, GetFirstNonZeroBit(controllerIndexBitmask), 0, 0 };
            // Two 12-byte groups, one for 162/163 and one for 164/165, then the tail {6, 0, 0}. In
            // each group the 7 after 189 equals the 7 bytes that follow it (182 up to 128, value),
            // so that literal must change if the group does. Total length is 12 + 12 + 3 = 27.
            byte[] condition1_0_3 = new byte[]
            {
                189, 163, 162, 7, 0, 182, 162, 163, 137, 0, 128, 163,
                189, 165, 164, 7, 0, 182, 164, 165, 138, 0, 128, 165,
                6, 0, 0,
            };
            // Same two groups as condition1_0_3 but with 139 and 140 in place of 137 and 138, and
            // no tail; 24 bytes long.
            byte[] condition1_0_5 = new byte[]
            {
                189, 163, 162, 7, 0, 182, 162, 163, 139, 0, 128, 163,
                189, 165, 164, 7, 0, 182, 164, 165, 140, 0, 128, 165,
            };
            // Each header records the length of the array after it: condition1_0_2 ends 27, 0 and
            // the tail of condition1_0_3 becomes 6, 24, 0. The patching has to happen before the
            // arrays are flattened, because flattening copies their current bytes.
            condition1_0_2[condition1_0_2.Length - 2] = (byte)(condition1_0_3.Length % 256); //write condition length
            condition1_0_2[condition1_0_2.Length - 1] = (byte)(condition1_0_3.Length / 256);
            // Writes into the last two bytes of condition1_0_3, the zeros of its {6, 0, 0} tail.
            condition1_0_3[condition1_0_3.Length - 2] = (byte)(condition1_0_5.Length % 256); //write condition length
            condition1_0_3[condition1_0_3.Length - 1] = (byte)(condition1_0_5.Length / 256);

            // Order matters: each patched length counts the bytes of the array that comes directly
            // after it in the output.
            result.Add(condition1_0_1);
            result.Add(condition1_0_2);
            result.Add(condition1_0_3);
            result.Add(condition1_0_5);

            // The right-finger block mirrors the left one with buffers 2 and 3 and values 166 to
            // 169, but its two branches are swapped: 139/140 come first and 137/138 second.
            byte[] condition2_0_1 = new byte[] { 233, 2, 167, 167, 233, 3, 169, 169 };
            byte[] condition2_0_2 = new byte[] { 208, 37, GetFirstNonZeroBit(controllerIndexBitmask), 0, 0 };
            byte[] condition2_0_3 = new byte[]
            {
                189, 167, 166, 7, 0, 182, 166, 167, 139, 0, 128, 167,
                189, 169, 168, 7, 0, 182, 168, 169, 140, 0, 128, 169,
                6, 0, 0,
            };
            byte[] condition2_0_5 = new byte[]
            {
                189, 167, 166, 7, 0, 182, 166, 167, 137, 0, 128, 167,
                189, 169, 168, 7, 0, 182, 168, 169, 138, 0, 128, 169,
            };
            // Same patching as the left-finger block; the lengths again come out as 27 and 24.
            condition2_0_2[condition2_0_2.Length - 2] = (byte)(condition2_0_3.Length % 256); //write condition length
            condition2_0_2[condition2_0_2.Length - 1] = (byte)(condition2_0_3.Length / 256);
            condition2_0_3[condition2_0_3.Length - 2] = (byte)(condition2_0_5.Length % 256); //write condition length
            condition2_0_3[condition2_0_3.Length - 1] = (byte)(condition2_0_5.Length / 256);

            result.Add(condition2_0_1);
            result.Add(condition2_0_2);
            result.Add(condition2_0_3);
            result.Add(condition2_0_5);

            // A three-byte command whose middle byte comes from the performance setting through
            // GetVirtualTimerPeriod; it is the last piece before the closing offset.
            result.Add(new byte[] { 20, GetVirtualTimerPeriod(performance), 0x00 });

            // commandsSize is the total byte count of everything in the list so far, prefix and
            // body together, taken just before the closing command is added.
            int commandsSize = XBUtils.GetListRangeElementsTotalSize(ref result, 0x00, result.Count);

            // The offset runs from the end of the three-byte closing command back to the start of
            // the body, so it is negative. Example: prefix 100 bytes, total 250, gives 100 - 253 =
            // -153.
            int elseOffsetInt = commands1ByteSize - (commandsSize + 3);
            // The masks keep the 16-bit two's-complement form of the offset: -153 becomes 0xFF67,
            // so the low byte is 0x67 and the high byte is 0xFF.
            byte elseOffsetLow = (byte)(elseOffsetInt & 0xFF);
            byte elseOffsetHigh = (byte)((elseOffsetInt >> 8) & 0xFF);

            byte[] elseCommand = { 6, elseOffsetLow, elseOffsetHigh };
            result.Add(elseCommand);

            // The flattened output is the prefix, then the body, then the closing command, in the
            // order they were added.
            return result.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Builds the release sequence: a leading {2}, fresh reads of both fingers, then a patched
        /// conditional with two branches that emit different literal blocks. It finishes with a
        /// shared tail: condition1, the physical release check for modeIndex, and {1}. The left
        /// finger is read into 172 here, where the press sequence uses 170.
        /// </summary>
        private static byte[] SteamTrackPadToVirtualTwoFingersRelease(ControllerTypeEnum controllerType, ushort controllerIndexBitmask, int modeIndex)
        {
            List<byte[]> result = new List<byte[]>();

            result.Add(new byte[] { 2 });

            // The left finger writes values 163/165 and the right finger 167/169, the same layout
            // the press sequence uses.
            result.Add(ConvertSteamTrackPadFingerToVirtualDS4Finger(controllerType, REWASD_MACRO_COMMAND.m_get_left_finger, controllerIndexBitmask, 163, 165, 172));

            result.Add(ConvertSteamTrackPadFingerToVirtualDS4Finger(controllerType, REWASD_MACRO_COMMAND.m_get_right_finger, controllerIndexBitmask, 167, 169, 171));

            // A 25-byte block (16 + 6 + 3) that uses GetFirstNonZeroBit of the mask twice. The
            // same array instance is added to both branches and to the final tail; it is never
            // patched, so every copy in the output is identical.
            byte[] condition1 = new byte[]
            {
                150, 33, 0, 0, 183, 33, 167, 183, 33, 169, 174, 33, 0, 0, 6, 0,
                206, 37, GetFirstNonZeroBit(controllerIndexBitmask), 6, 3, 0,
                207, 37, GetFirstNonZeroBit(controllerIndexBitmask),
            };

            // Five bytes with a two-byte placeholder, later patched with the length of the first
            // branch.
            byte[] condition2 = new byte[] { 209, 37, GetFirstNonZeroBit(controllerIndexBitmask), 0, 0 };

            // 20 is the byte count after the {6, lo, hi} command in each branch's head literal, so
            // jumpLength equals those 20 bytes plus condition1, the release check and the {1}
            // byte. Example: with modeIndex 0 the check is 1 byte, giving 20 + 25 + 1 + 1 = 47.
            // With a non-Steam-Deck controller and another mode the check is 37 bytes, giving 83.
            int jumpLength = 20 + condition1.Length + PhysicalTrackPadsCheckReleasedFingers(controllerType, controllerIndexBitmask, modeIndex).Length + 1;

            List<byte[]> firstBranch = new List<byte[]>();
            // The head tests values 167/169 (the right finger), then holds the jumpLength command
            // and the 20 bytes it counts.
            firstBranch.Add(new byte[]
            {
                150, 33, 0, 0, 183, 33, 167, 183, 33, 169, 174, 33, 0, 0, 3, 0,
                6, (byte)(jumpLength % 256), (byte)(jumpLength / 256),
                137, 0, 128, 167, 137, 0, 128, 163, 138, 0, 128, 165, 139, 0, 128, 167, 140, 0, 128, 167,
            });
            firstBranch.Add(condition1);
            firstBranch.Add(PhysicalTrackPadsCheckReleasedFingers(controllerType, controllerIndexBitmask, modeIndex));
            // The {1} byte closes the range that jumpLength covers; the 16-byte literal after it
            // is where that range ends.
            firstBranch.Add(new byte[] { 1 });
            firstBranch.Add(new byte[] { 137, 0, 128, 167, 138, 0, 128, 169, 139, 0, 128, 163, 140, 0, 128, 165 });
            // The {6, 0, 0} tail is patched after flattening with the length of the second branch.
            firstBranch.Add(new byte[] { 6, 0, 0 });

            // result2 is flattened before the patch below, so the patch is written into this copy
            // and not into the list's arrays.
            byte[] result2 = firstBranch.SelectMany(x => x).ToArray();

            List<byte[]> secondBranch = new List<byte[]>();
            // Mirrors the first branch but tests values 163/165 (the left finger), with the 163
            // and 167 roles exchanged in the following literal. The same jumpLength applies
            // because both heads are 20 bytes after their jump command.
            secondBranch.Add(new byte[]
            {
                150, 33, 0, 0, 183, 33, 163, 183, 33, 165, 174, 33, 0, 0, 3, 0,
                6, (byte)(jumpLength % 256), (byte)(jumpLength / 256),
                137, 0, 128, 163, 137, 0, 128, 167, 138, 0, 128, 169, 139, 0, 128, 163, 140, 0, 128, 163,
            });
            secondBranch.Add(condition1);
            secondBranch.Add(PhysicalTrackPadsCheckReleasedFingers(controllerType, controllerIndexBitmask, modeIndex));
            secondBranch.Add(new byte[] { 1 });
            // The second branch has no trailing {6, 0, 0}; nothing is patched into it, and it runs
            // straight into the shared tail.
            secondBranch.Add(new byte[] { 137, 0, 128, 163, 138, 0, 128, 165, 139, 0, 128, 167, 140, 0, 128, 169 });

            byte[] result3 = secondBranch.SelectMany(x => x).ToArray();

            // Little-endian length of the whole first branch, including its patched tail.
            condition2[condition2.Length - 2] = (byte)(result2.Length % 256);
            condition2[condition2.Length - 1] = (byte)(result2.Length / 256);
            // The first branch's tail records the length of the second branch, so the layout is
            // condition2, first branch, second branch, as appended below.
            result2[result2.Length - 2] = (byte)(result3.Length % 256);
            result2[result2.Length - 1] = (byte)(result3.Length / 256);

            result.Add(condition2);
            result.Add(result2);
            result.Add(result3);
            // The shared tail repeats condition1, the release check and {1} after both branches.
            result.Add(condition1);
            result.Add(PhysicalTrackPadsCheckReleasedFingers(controllerType, controllerIndexBitmask, modeIndex));
            result.Add(new byte[] { 1 });
            return result.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Emits the check for physically released fingers that the release sequence splices in
        /// three times. In mode 0 it is the single byte 0xFF. Otherwise it reads both trackpads
        /// into the pairs 0x55/0x57 and 0x60/0x62, then adds a block that tests all four values and
        /// uses GetFirstNonZeroBit of the mask.
        /// </summary>
        private static byte[] PhysicalTrackPadsCheckReleasedFingers(
            ControllerTypeEnum controllerType,
            ushort controllerIndexBitmask,
            int modeIndex)
        {
            // Release callers size their jumps from this result, so the 1-byte output here changes
            // jumpLength as well.
            if (modeIndex == 0)
            {
                //mode0 doesn't track physical touch and press
                return new byte[] { 0xFF };
            }

            List<byte[]> result = new List<byte[]>();

            // On a Steam Deck the read comes from ConvertSteamDeckTrackpadToSteamTrackpad with
            // extra arguments 0x02/0x03. Other controllers get a 6-byte literal starting with 52,
            // the mask written low byte first, the pair, and 0x20. The second read uses 53 and the
            // arguments 0x05/0x06. Only the literal form has a fixed length of 6, so the Steam
            // Deck output length depends on that helper.
            result.Add(
                ControllerTypeExtensions.IsSteamDeck(controllerType)
                ? ConvertSteamDeckTrackpadToSteamTrackpad(controllerIndexBitmask, 0x55, 0x57, 0x02, 0x03)
                : new byte[]
                {
                    52, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), 0x55, 0x57, 0x20
                }
            );
            //
            result.Add(
                ControllerTypeExtensions.IsSteamDeck(controllerType)
                ? ConvertSteamDeckTrackpadToSteamTrackpad(controllerIndexBitmask, 0x60, 0x62, 0x05, 0x06)
                : new byte[]
                {
                    53, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), 0x60, 0x62, 0x20
                }
            );

            //
            result.Add(new byte[]{
                150, 33, 0x00, 0x00,
                183, 33, 0x55,
                183, 33, 0x57,
                183, 33, 0x60,
                183, 33, 0x62,
                174, 33, 0x00, 0x00, 3, 0x00,
                206, 38, GetFirstNonZeroBit(controllerIndexBitmask) });

            // For non-Steam-Deck controllers the result is 6 + 6 + 25 = 37 bytes.
            return result.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Emits one 5-byte command per button in the list, each carrying the button's
        /// VirtualGlobalButtonIndex low byte first. Example: index 300 gives 91, 0, 0, 44, 1.
        /// </summary>
        private static byte[] CompileVirtualGlobalAnalogButtonReset(
            ref List<VirtualGlobalAnalogButton> resetVirtualGlobalButtonList)
        {
            // A single invalid entry rejects the whole list with null, so no partial reset is ever
            // emitted; an empty list passes and yields an empty array.
            if (resetVirtualGlobalButtonList.Any(x => x.IsValid() == false))
            {
                return null;
            }

            return resetVirtualGlobalButtonList.Select(x => new byte[]
            {
                91, 0x00, 0x00, (byte)(x.VirtualGlobalButtonIndex % 256), (byte)(x.VirtualGlobalButtonIndex / 256)
            }).ToList().SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Compiles a result virtual global button driven by any of several source buttons. Output
        /// is a 4-byte header, an 11-byte block per source and a 19-byte closing block, so two
        /// sources give 4 + 22 + 19 = 45 bytes. The button store may create buttons on demand
        /// during lookup.
        /// </summary>
        private static byte[] CompileOrVirtualGlobalAnalogButtons(
            ref uint currentVirtualGlobalButtonIndex,
            List<VirtualGlobalAnalogButtonEnum> sourceGlobalButtonTypesList,
            VirtualGlobalAnalogButtonEnum resultGlobalAnalogButtonType,
            ref VirtualGlobalButtons virtualGlobalButtons,
            ushort controllerIndexBitmask,
            int modeIndex)
        {
            // Validation runs before any lookup, so an Invalid type leaves the store and the index
            // counter untouched.
            if (sourceGlobalButtonTypesList.Any(x => x == VirtualGlobalAnalogButtonEnum.Invalid) || resultGlobalAnalogButtonType == VirtualGlobalAnalogButtonEnum.Invalid)
            {
                JalraLia.NET.Common.Utils.Tracer.TraceWrite("CompileOrVirtualGlobalAnalogButtons: invalid GlobalButtonType. ", false);
                return null;
            }

            // The result button is looked up before the sources, so the shared ref counter sees
            // the result first and then the sources in list order. The mode index is cast to byte,
            // so values above 255 wrap.
            var resultVirtualGlobalButton = virtualGlobalButtons.GetVirtualGlobalButton(
                ref currentVirtualGlobalButtonIndex,
                controllerIndexBitmask,
                resultGlobalAnalogButtonType,
                (byte)modeIndex,
                createVirtualGlobalButtonOnDemand: true);

            // A failure here or in the loop returns null and discards what was built so far.
            // Buttons already created by earlier lookups stay in the store.
            if (resultVirtualGlobalButton == null || resultVirtualGlobalButton.IsValid() == false)
            {
                JalraLia.NET.Common.Utils.Tracer.TraceWrite($"CompileOrVirtualGlobalAnalogButtons: GetVirtualGlobalAnalogButton failed. {GetGamepadButtonDescriptionForTrace(resultGlobalAnalogButtonType)}", false);
                return null;
            }

            var result = new List<byte[]>
            {
                new byte[]{ 150, 32, 0x00, 00 }
            };

            // The same sequence of lookups runs for every source, one block per list entry;
            // duplicate types in the list produce duplicate blocks.
            foreach (var sourceGlobalButtonType in sourceGlobalButtonTypesList)
            {
                var sourceVirtualGlobalButton = virtualGlobalButtons.GetVirtualGlobalButton(
                    ref currentVirtualGlobalButtonIndex,
                    controllerIndexBitmask,
                    sourceGlobalButtonType,
                    (byte)modeIndex,
                    createVirtualGlobalButtonOnDemand: true);

                if (sourceVirtualGlobalButton == null || sourceVirtualGlobalButton.IsValid() == false)
                {
                    JalraLia.NET.Common.Utils.Tracer.TraceWrite($"CompileOrVirtualGlobalAnalogButtons: GetVirtualGlobalAnalogButton failed. {GetGamepadButtonDescriptionForTrace(sourceGlobalButtonType)}", false);
                    return null;
                }

                // Each block holds the source's index, low byte first. The 0x04 field equals the
                // four bytes that follow it (152, 32, 1, 0).
                result.Add(new byte[]
                {
                    31, 0x00, 0x00, (byte)(sourceVirtualGlobalButton.VirtualGlobalButtonIndex % 256), (byte)(sourceVirtualGlobalButton.VirtualGlobalButtonIndex / 256), 0x04, 00,
                        152, 32, 0x01, 00
                });
            }

            // The 0x08 field equals the five-byte 91 command plus the three-byte 6 command after
            // it. The 0x05 in that 6 command equals the final five-byte 90 command. Both 91 and 90
            // carry the result button's index, low byte first. If any of these commands changes
            // length, those literals must change with it.
            result.Add(new byte[]
            {
                170, 32, 0x01, 0x00, 0x08, 0x00,
                    91, 0x00, 0x00, (byte)(resultVirtualGlobalButton.VirtualGlobalButtonIndex % 256), (byte)(resultVirtualGlobalButton.VirtualGlobalButtonIndex / 256),
                    6, 0x05, 00,
                90, 0x00, 0x00, (byte)(resultVirtualGlobalButton.VirtualGlobalButtonIndex % 256), (byte)(resultVirtualGlobalButton.VirtualGlobalButtonIndex / 256),
            });

            return result.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Same layout and lookup order as CompileOrVirtualGlobalAnalogButtons. The only byte
        /// difference is the operand of the closing block's first command: the number of sources
        /// instead of 1.
        /// </summary>
        private static byte[] CompileAndVirtualGlobalAnalogButtons(
            ref uint currentVirtualGlobalButtonIndex,
            List<VirtualGlobalAnalogButtonEnum> sourceGlobalButtonTypesList,
            VirtualGlobalAnalogButtonEnum resultGlobalAnalogButtonType,
            ref VirtualGlobalButtons virtualGlobalButtons,
            ushort controllerIndexBitmask,
            int modeIndex)
        {
            if (sourceGlobalButtonTypesList.Any(x => x == VirtualGlobalAnalogButtonEnum.Invalid) || resultGlobalAnalogButtonType == VirtualGlobalAnalogButtonEnum.Invalid)
            {
                JalraLia.NET.Common.Utils.Tracer.TraceWrite("CompileOrVirtualGlobalAnalogButtons: invalid GlobalButtonType. ", false);
                return null;
            }

            var resultVirtualGlobalButton = virtualGlobalButtons.GetVirtualGlobalButton(
                ref currentVirtualGlobalButtonIndex,
                controllerIndexBitmask,
                resultGlobalAnalogButtonType,
                (byte)modeIndex,
                createVirtualGlobalButtonOnDemand: true);

            if (resultVirtualGlobalButton == null || resultVirtualGlobalButton.IsValid() == false)
            {
                JalraLia.NET.Common.Utils.Tracer.TraceWrite($"CompileOrVirtualGlobalAnalogButtons: GetVirtualGlobalAnalogButton failed. {GetGamepadButtonDescriptionForTrace(resultGlobalAnalogButtonType)}", false);
                return null;
            }

            var result = new List<byte[]>
            {
                new byte[]{ 150, 32, 0x00, 00 }
            };

            foreach (var sourceGlobalButtonType in sourceGlobalButtonTypesList)
            {
                var sourceVirtualGlobalButton = virtualGlobalButtons.GetVirtualGlobalButton(
                    ref currentVirtualGlobalButtonIndex,
                    controllerIndexBitmask,
                    sourceGlobalButtonType,
                    (byte)modeIndex,
                    createVirtualGlobalButtonOnDemand: true);

                if (sourceVirtualGlobalButton == null || sourceVirtualGlobalButton.IsValid() == false)
                {
                    JalraLia.NET.Common.Utils.Tracer.TraceWrite($"CompileOrVirtualGlobalAnalogButtons: GetVirtualGlobalAnalogButton failed. {GetGamepadButtonDescriptionForTrace(sourceGlobalButtonType)}", false);
                    return null;
                }

                result.Add(new byte[]
                {
                    31, 0x00, 0x00, (byte)(sourceVirtualGlobalButton.VirtualGlobalButtonIndex % 256), (byte)(sourceVirtualGlobalButton.VirtualGlobalButtonIndex / 256), 0x04, 00,
                        152, 32, 0x01, 00
                });
            }

            // Here the operand is sourceGlobalButtonTypesList.Count, low byte first; three sources
            // give 3, 0, where the OR form always writes 1, 0.
            result.Add(new byte[]
            {
                174, 32, (byte)(sourceGlobalButtonTypesList.Count % 256), (byte)(sourceGlobalButtonTypesList.Count / 256), 0x08, 0x00,
                    91, 0x00, 0x00, (byte)(resultVirtualGlobalButton.VirtualGlobalButtonIndex % 256), (byte)(resultVirtualGlobalButton.VirtualGlobalButtonIndex / 256),
                    6, 0x05, 00,
                90, 0x00, 0x00, (byte)(resultVirtualGlobalButton.VirtualGlobalButtonIndex % 256), (byte)(resultVirtualGlobalButton.VirtualGlobalButtonIndex / 256),
            });

            return result.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Compiles one virtual global button under specialMode that draws on the same analog type
        /// in each mode of modeIndexList. The byte layout is identical to the OR form, with one
        /// 11-byte block per listed mode.
        /// </summary>
        private static byte[] CompileSpecialModeVirtualGlobalAnalogButton(
            ref uint currentVirtualGlobalButtonIndex,
            VirtualGlobalAnalogButtonEnum sourceGlobalAnalogButtonType,
            ref VirtualGlobalButtons virtualGlobalButtons,
            ushort controllerIndexBitmask,
            ref List<int> modeIndexList,
            int specialMode)
        {
            // Validation runs before any lookup, so an Invalid type leaves the store and the index
            // counter untouched.
            if (sourceGlobalAnalogButtonType == VirtualGlobalAnalogButtonEnum.Invalid)
            {
                JalraLia.NET.Common.Utils.Tracer.TraceWrite("CompileSpecialModeVirtualGlobalAnalogButton: invalid GlobalButtonType. ", false);
                return null;
            }

            // The result button is keyed by specialMode, cast to byte, and is looked up before any
            // per-mode source.
            var resultVirtualGlobalButton = virtualGlobalButtons.GetVirtualGlobalButton(
                ref currentVirtualGlobalButtonIndex,
                controllerIndexBitmask,
                sourceGlobalAnalogButtonType,
                (byte)specialMode,
                createVirtualGlobalButtonOnDemand: true);

            if (resultVirtualGlobalButton == null || resultVirtualGlobalButton.IsValid() == false)
            {
                JalraLia.NET.Common.Utils.Tracer.TraceWrite($"CompileSpecialModeVirtualGlobalAnalogButton: GetCustomVirtualGlobalButton failed. {GetGamepadButtonDescriptionForTrace(sourceGlobalAnalogButtonType)}", false);
                return null;
            }

            var result = new List<byte[]>
            {
                new byte[]{ 150, 32, 0x00, 00 }
            };

            // The loop walks modeIndexList in order, and each mode is cast to byte; an empty list
            // yields only the header and the closing block.
            foreach (var modeIndex in modeIndexList)
            {
                var sourceVirtualGlobalButton = virtualGlobalButtons.GetVirtualGlobalButton(
                    ref currentVirtualGlobalButtonIndex,
                    controllerIndexBitmask,
                    sourceGlobalAnalogButtonType,
                    (byte)modeIndex,
                    createVirtualGlobalButtonOnDemand: true);

                if (sourceVirtualGlobalButton == null || sourceVirtualGlobalButton.IsValid() == false)
                {
                    JalraLia.NET.Common.Utils.Tracer.TraceWrite($"CompileSpecialModeVirtualGlobalAnalogButton: GetVirtualGlobalAnalogButton failed. {GetGamepadButtonDescriptionForTrace(sourceGlobalAnalogButtonType)}", false);
                    return null;
                }

                result.Add(new byte[]
                {
                    31, 0x00, 0x00, (byte)(sourceVirtualGlobalButton.VirtualGlobalButtonIndex % 256), (byte)(sourceVirtualGlobalButton.VirtualGlobalButtonIndex / 256), 0x04, 00,
                        152, 32, 0x01, 00
                });
            }

            // Same closing block and length literals as the OR form, with 1 as the operand.
            result.Add(new byte[]
            {
                170, 32, 0x01, 0x00, 0x08, 0x00,
                    91, 0x00, 0x00, (byte)(resultVirtualGlobalButton.VirtualGlobalButtonIndex % 256), (byte)(resultVirtualGlobalButton.VirtualGlobalButtonIndex / 256),
                    6, 0x05, 00,
                90, 0x00, 0x00, (byte)(resultVirtualGlobalButton.VirtualGlobalButtonIndex % 256), (byte)(resultVirtualGlobalButton.VirtualGlobalButtonIndex / 256),
            });

            return result.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Validity depends on isTiltMode. BTN_GYRO_TILT_LEAN_LEFT is valid only when it is false,
        /// and BTN_GYRO_TILT_UP only when it is true.
        /// </summary>
        public static bool IsVirtualGlobalAnalogEnumValid(GamepadButton button, bool isTiltMode)
                        => GetVirtualGlobalAnalogEnum(button, isTiltMode) != VirtualGlobalAnalogButtonEnum.Invalid;

        /// <summary>
        /// The virtual global analog button that stands for a gamepad button whose state the
        /// compiler derives from an analog input, or Invalid for a button with no analog source
        /// (it then has a hardware index, see GetGamepadButtonIndex). Gyro buttons resolve to the
        /// tilt buttons in tilt mode and to the gyro axes otherwise.
        /// </summary>
        public static VirtualGlobalAnalogButtonEnum GetVirtualGlobalAnalogEnum(GamepadButton button, bool isTiltMode = false)
        {
            // The gyro entries are not symmetric. Outside tilt mode, GYRO_TILT_UP and
            // GYRO_TILT_DOWN map to Invalid, LEFT and RIGHT map to GyroYMinus and GyroYPlus, and
            // the LOW/MED/HIGH UP and DOWN entries map to X axes. In tilt mode, all eight LEAN
            // entries map to Invalid. Any button not listed falls to the default Invalid.
            return button switch
            {
                GamepadButton.BTN_LEFT_THUMBSTICK_UP => VirtualGlobalAnalogButtonEnum.LeftStickUp,
                GamepadButton.BTN_LEFT_THUMBSTICK_DOWN => VirtualGlobalAnalogButtonEnum.LeftStickDown,
                GamepadButton.BTN_LEFT_THUMBSTICK_LEFT => VirtualGlobalAnalogButtonEnum.LeftStickLeft,
                GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT => VirtualGlobalAnalogButtonEnum.LeftStickRight,
                GamepadButton.BTN_LEFT_THUMBSTICK_UP_LEFT => VirtualGlobalAnalogButtonEnum.LeftStickUpLeft,
                GamepadButton.BTN_LEFT_THUMBSTICK_UP_RIGHT => VirtualGlobalAnalogButtonEnum.LeftStickUpRight,
                GamepadButton.BTN_LEFT_THUMBSTICK_DOWN_LEFT => VirtualGlobalAnalogButtonEnum.LeftStickDownLeft,
                GamepadButton.BTN_LEFT_THUMBSTICK_DOWN_RIGHT => VirtualGlobalAnalogButtonEnum.LeftStickDownRight,
                GamepadButton.BTN_LEFT_THUMBSTICK_LOW => VirtualGlobalAnalogButtonEnum.LeftStickLow,
                GamepadButton.BTN_LEFT_THUMBSTICK_LOW_UP => VirtualGlobalAnalogButtonEnum.LeftStickLowUp,
                GamepadButton.BTN_LEFT_THUMBSTICK_LOW_DOWN => VirtualGlobalAnalogButtonEnum.LeftStickLowDown,
                GamepadButton.BTN_LEFT_THUMBSTICK_LOW_LEFT => VirtualGlobalAnalogButtonEnum.LeftStickLowLeft,
                GamepadButton.BTN_LEFT_THUMBSTICK_LOW_RIGHT => VirtualGlobalAnalogButtonEnum.LeftStickLowRight,
                GamepadButton.BTN_LEFT_THUMBSTICK_MED => VirtualGlobalAnalogButtonEnum.LeftStickMed,
                GamepadButton.BTN_LEFT_THUMBSTICK_MED_UP => VirtualGlobalAnalogButtonEnum.LeftStickMedUp,
                GamepadButton.BTN_LEFT_THUMBSTICK_MED_DOWN => VirtualGlobalAnalogButtonEnum.LeftStickMedDown,
                GamepadButton.BTN_LEFT_THUMBSTICK_MED_LEFT => VirtualGlobalAnalogButtonEnum.LeftStickMedLeft,
                GamepadButton.BTN_LEFT_THUMBSTICK_MED_RIGHT => VirtualGlobalAnalogButtonEnum.LeftStickMedRight,
                GamepadButton.BTN_LEFT_THUMBSTICK_HIGH => VirtualGlobalAnalogButtonEnum.LeftStickHigh,
                GamepadButton.BTN_LEFT_THUMBSTICK_HIGH_UP => VirtualGlobalAnalogButtonEnum.LeftStickHighUp,
                GamepadButton.BTN_LEFT_THUMBSTICK_HIGH_DOWN => VirtualGlobalAnalogButtonEnum.LeftStickHighDown,
                GamepadButton.BTN_LEFT_THUMBSTICK_HIGH_LEFT => VirtualGlobalAnalogButtonEnum.LeftStickHighLeft,
                GamepadButton.BTN_LEFT_THUMBSTICK_HIGH_RIGHT => VirtualGlobalAnalogButtonEnum.LeftStickHighRight,
                GamepadButton.BTN_RIGHT_THUMBSTICK_UP => VirtualGlobalAnalogButtonEnum.RightStickUp,
                GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN => VirtualGlobalAnalogButtonEnum.RightStickDown,
                GamepadButton.BTN_RIGHT_THUMBSTICK_LEFT => VirtualGlobalAnalogButtonEnum.RightStickLeft,
                GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT => VirtualGlobalAnalogButtonEnum.RightStickRight,
                GamepadButton.BTN_RIGHT_THUMBSTICK_UP_LEFT => VirtualGlobalAnalogButtonEnum.RightStickUpLeft,
                GamepadButton.BTN_RIGHT_THUMBSTICK_UP_RIGHT => VirtualGlobalAnalogButtonEnum.RightStickUpRight,
                GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN_LEFT => VirtualGlobalAnalogButtonEnum.RightStickDownLeft,
                GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN_RIGHT => VirtualGlobalAnalogButtonEnum.RightStickDownRight,
                GamepadButton.BTN_RIGHT_THUMBSTICK_LOW => VirtualGlobalAnalogButtonEnum.RightStickLow,
                GamepadButton.BTN_RIGHT_THUMBSTICK_LOW_UP => VirtualGlobalAnalogButtonEnum.RightStickLowUp,
                GamepadButton.BTN_RIGHT_THUMBSTICK_LOW_DOWN => VirtualGlobalAnalogButtonEnum.RightStickLowDown,
                GamepadButton.BTN_RIGHT_THUMBSTICK_LOW_LEFT => VirtualGlobalAnalogButtonEnum.RightStickLowLeft,
                GamepadButton.BTN_RIGHT_THUMBSTICK_LOW_RIGHT => VirtualGlobalAnalogButtonEnum.RightStickLowRight,
                GamepadButton.BTN_RIGHT_THUMBSTICK_MED => VirtualGlobalAnalogButtonEnum.RightStickMed,
                GamepadButton.BTN_RIGHT_THUMBSTICK_MED_UP => VirtualGlobalAnalogButtonEnum.RightStickMedUp,
                GamepadButton.BTN_RIGHT_THUMBSTICK_MED_DOWN => VirtualGlobalAnalogButtonEnum.RightStickMedDown,
                GamepadButton.BTN_RIGHT_THUMBSTICK_MED_LEFT => VirtualGlobalAnalogButtonEnum.RightStickMedLeft,
                GamepadButton.BTN_RIGHT_THUMBSTICK_MED_RIGHT => VirtualGlobalAnalogButtonEnum.RightStickMedRight,
                GamepadButton.BTN_RIGHT_THUMBSTICK_HIGH => VirtualGlobalAnalogButtonEnum.RightStickHigh,
                GamepadButton.BTN_RIGHT_THUMBSTICK_HIGH_UP => VirtualGlobalAnalogButtonEnum.RightStickHighUp,
                GamepadButton.BTN_RIGHT_THUMBSTICK_HIGH_DOWN => VirtualGlobalAnalogButtonEnum.RightStickHighDown,
                GamepadButton.BTN_RIGHT_THUMBSTICK_HIGH_LEFT => VirtualGlobalAnalogButtonEnum.RightStickHighLeft,
                GamepadButton.BTN_RIGHT_THUMBSTICK_HIGH_RIGHT => VirtualGlobalAnalogButtonEnum.RightStickHighRight,
                GamepadButton.BTN_THUMBSTICK_3_UP => VirtualGlobalAnalogButtonEnum.AdditionalStickUp,
                GamepadButton.BTN_THUMBSTICK_3_DOWN => VirtualGlobalAnalogButtonEnum.AdditionalStickDown,
                GamepadButton.BTN_THUMBSTICK_3_LEFT => VirtualGlobalAnalogButtonEnum.AdditionalStickLeft,
                GamepadButton.BTN_THUMBSTICK_3_RIGHT => VirtualGlobalAnalogButtonEnum.AdditionalStickRight,
                GamepadButton.BTN_THUMBSTICK_3_UP_LEFT => VirtualGlobalAnalogButtonEnum.AdditionalStickUpLeft,
                GamepadButton.BTN_THUMBSTICK_3_UP_RIGHT => VirtualGlobalAnalogButtonEnum.AdditionalStickUpRight,
                GamepadButton.BTN_THUMBSTICK_3_DOWN_LEFT => VirtualGlobalAnalogButtonEnum.AdditionalStickDownLeft,
                GamepadButton.BTN_THUMBSTICK_3_DOWN_RIGHT => VirtualGlobalAnalogButtonEnum.AdditionalStickDownRight,
                GamepadButton.BTN_THUMBSTICK_3_LOW => VirtualGlobalAnalogButtonEnum.AdditionalStickLow,
                GamepadButton.BTN_THUMBSTICK_3_LOW_UP => VirtualGlobalAnalogButtonEnum.AdditionalStickLowUp,
                GamepadButton.BTN_THUMBSTICK_3_LOW_DOWN => VirtualGlobalAnalogButtonEnum.AdditionalStickLowDown,
                GamepadButton.BTN_THUMBSTICK_3_LOW_LEFT => VirtualGlobalAnalogButtonEnum.AdditionalStickLowLeft,
                GamepadButton.BTN_THUMBSTICK_3_LOW_RIGHT => VirtualGlobalAnalogButtonEnum.AdditionalStickLowRight,
                GamepadButton.BTN_THUMBSTICK_3_MED => VirtualGlobalAnalogButtonEnum.AdditionalStickMed,
                GamepadButton.BTN_THUMBSTICK_3_MED_UP => VirtualGlobalAnalogButtonEnum.AdditionalStickMedUp,
                GamepadButton.BTN_THUMBSTICK_3_MED_DOWN => VirtualGlobalAnalogButtonEnum.AdditionalStickMedDown,
                GamepadButton.BTN_THUMBSTICK_3_MED_LEFT => VirtualGlobalAnalogButtonEnum.AdditionalStickMedLeft,
                GamepadButton.BTN_THUMBSTICK_3_MED_RIGHT => VirtualGlobalAnalogButtonEnum.AdditionalStickMedRight,
                GamepadButton.BTN_THUMBSTICK_3_HIGH => VirtualGlobalAnalogButtonEnum.AdditionalStickHigh,
                GamepadButton.BTN_THUMBSTICK_3_HIGH_UP => VirtualGlobalAnalogButtonEnum.AdditionalStickHighUp,
                GamepadButton.BTN_THUMBSTICK_3_HIGH_DOWN => VirtualGlobalAnalogButtonEnum.AdditionalStickHighDown,
                GamepadButton.BTN_THUMBSTICK_3_HIGH_LEFT => VirtualGlobalAnalogButtonEnum.AdditionalStickHighLeft,
                GamepadButton.BTN_THUMBSTICK_3_HIGH_RIGHT => VirtualGlobalAnalogButtonEnum.AdditionalStickHighRight,
                GamepadButton.BTN_LEFT_TRIGGER_ANALOG => VirtualGlobalAnalogButtonEnum.LeftTrigger,
                GamepadButton.BTN_LEFT_TRIGGER_LOW => VirtualGlobalAnalogButtonEnum.LeftTriggerLow,
                GamepadButton.BTN_LEFT_TRIGGER_MED => VirtualGlobalAnalogButtonEnum.LeftTriggerMed,
                GamepadButton.BTN_LEFT_TRIGGER_HIGH => VirtualGlobalAnalogButtonEnum.LeftTriggerHigh,
                GamepadButton.BTN_RIGHT_TRIGGER_ANALOG => VirtualGlobalAnalogButtonEnum.RightTrigger,
                GamepadButton.BTN_RIGHT_TRIGGER_LOW => VirtualGlobalAnalogButtonEnum.RightTriggerLow,
                GamepadButton.BTN_RIGHT_TRIGGER_MED => VirtualGlobalAnalogButtonEnum.RightTriggerMed,
                GamepadButton.BTN_RIGHT_TRIGGER_HIGH => VirtualGlobalAnalogButtonEnum.RightTriggerHigh,
                GamepadButton.BTN_CROSS_LOW => VirtualGlobalAnalogButtonEnum.Button1Low,
                GamepadButton.BTN_CROSS_MED => VirtualGlobalAnalogButtonEnum.Button1Med,
                GamepadButton.BTN_CROSS_HIGH => VirtualGlobalAnalogButtonEnum.Button1High,
                GamepadButton.BTN_CIRCLE_LOW => VirtualGlobalAnalogButtonEnum.Button2Low,
                GamepadButton.BTN_CIRCLE_MED => VirtualGlobalAnalogButtonEnum.Button2Med,
                GamepadButton.BTN_CIRCLE_HIGH => VirtualGlobalAnalogButtonEnum.Button2High,
                GamepadButton.BTN_SQUARE_LOW => VirtualGlobalAnalogButtonEnum.Button3Low,
                GamepadButton.BTN_SQUARE_MED => VirtualGlobalAnalogButtonEnum.Button3Med,
                GamepadButton.BTN_SQUARE_HIGH => VirtualGlobalAnalogButtonEnum.Button3High,
                GamepadButton.BTN_TRIANGLE_LOW => VirtualGlobalAnalogButtonEnum.Button4Low,
                GamepadButton.BTN_TRIANGLE_MED => VirtualGlobalAnalogButtonEnum.Button4Med,
                GamepadButton.BTN_TRIANGLE_HIGH => VirtualGlobalAnalogButtonEnum.Button4High,
                GamepadButton.BTN_LEFT_BUMPER_LOW => VirtualGlobalAnalogButtonEnum.Button5Low,
                GamepadButton.BTN_LEFT_BUMPER_MED => VirtualGlobalAnalogButtonEnum.Button5Med,
                GamepadButton.BTN_LEFT_BUMPER_HIGH => VirtualGlobalAnalogButtonEnum.Button5High,
                GamepadButton.BTN_RIGHT_BUMPER_LOW => VirtualGlobalAnalogButtonEnum.Button6Low,
                GamepadButton.BTN_RIGHT_BUMPER_MED => VirtualGlobalAnalogButtonEnum.Button6Med,
                GamepadButton.BTN_RIGHT_BUMPER_HIGH => VirtualGlobalAnalogButtonEnum.Button6High,
                GamepadButton.BTN_DPAD_UP_LOW => VirtualGlobalAnalogButtonEnum.DpadUpLow,
                GamepadButton.BTN_DPAD_UP_MED => VirtualGlobalAnalogButtonEnum.DpadUpMed,
                GamepadButton.BTN_DPAD_UP_HIGH => VirtualGlobalAnalogButtonEnum.DpadUpHigh,
                GamepadButton.BTN_DPAD_DOWN_LOW => VirtualGlobalAnalogButtonEnum.DpadDownLow,
                GamepadButton.BTN_DPAD_DOWN_MED => VirtualGlobalAnalogButtonEnum.DpadDownMed,
                GamepadButton.BTN_DPAD_DOWN_HIGH => VirtualGlobalAnalogButtonEnum.DpadDownHigh,
                GamepadButton.BTN_DPAD_LEFT_LOW => VirtualGlobalAnalogButtonEnum.DpadLeftLow,
                GamepadButton.BTN_DPAD_LEFT_MED => VirtualGlobalAnalogButtonEnum.DpadLeftMed,
                GamepadButton.BTN_DPAD_LEFT_HIGH => VirtualGlobalAnalogButtonEnum.DpadLeftHigh,
                GamepadButton.BTN_DPAD_RIGHT_LOW => VirtualGlobalAnalogButtonEnum.DpadRightLow,
                GamepadButton.BTN_DPAD_RIGHT_MED => VirtualGlobalAnalogButtonEnum.DpadRightMed,
                GamepadButton.BTN_DPAD_RIGHT_HIGH => VirtualGlobalAnalogButtonEnum.DpadRightHigh,
                GamepadButton.BTN_TILT_UP => VirtualGlobalAnalogButtonEnum.TiltUp,
                GamepadButton.BTN_TILT_DOWN => VirtualGlobalAnalogButtonEnum.TiltDown,
                GamepadButton.BTN_TILT_LEFT => VirtualGlobalAnalogButtonEnum.TiltLeft,
                GamepadButton.BTN_TILT_RIGHT => VirtualGlobalAnalogButtonEnum.TiltRight,
                GamepadButton.BTN_GYRO_TILT_UP => isTiltMode ? VirtualGlobalAnalogButtonEnum.TiltUp : VirtualGlobalAnalogButtonEnum.Invalid,
                GamepadButton.BTN_GYRO_TILT_DOWN => isTiltMode ? VirtualGlobalAnalogButtonEnum.TiltDown : VirtualGlobalAnalogButtonEnum.Invalid,
                GamepadButton.BTN_GYRO_TILT_LEFT => isTiltMode ? VirtualGlobalAnalogButtonEnum.TiltLeft : VirtualGlobalAnalogButtonEnum.GyroYMinus,
                GamepadButton.BTN_GYRO_TILT_RIGHT => isTiltMode ? VirtualGlobalAnalogButtonEnum.TiltRight : VirtualGlobalAnalogButtonEnum.GyroYPlus,
                GamepadButton.BTN_GYRO_TILT_LOW => isTiltMode ? VirtualGlobalAnalogButtonEnum.TiltLow : VirtualGlobalAnalogButtonEnum.GyroLow,
                GamepadButton.BTN_GYRO_TILT_LOW_UP => isTiltMode ? VirtualGlobalAnalogButtonEnum.TiltLowUp : VirtualGlobalAnalogButtonEnum.GyroLowXPlus,
                GamepadButton.BTN_GYRO_TILT_LOW_DOWN => isTiltMode ? VirtualGlobalAnalogButtonEnum.TiltLowDown : VirtualGlobalAnalogButtonEnum.GyroLowXMinus,
                GamepadButton.BTN_GYRO_TILT_LOW_LEFT => isTiltMode ? VirtualGlobalAnalogButtonEnum.TiltLowLeft : VirtualGlobalAnalogButtonEnum.GyroLowYMinus,
                GamepadButton.BTN_GYRO_TILT_LOW_RIGHT => isTiltMode ? VirtualGlobalAnalogButtonEnum.TiltLowRight : VirtualGlobalAnalogButtonEnum.GyroLowYPlus,
                GamepadButton.BTN_GYRO_TILT_MED => isTiltMode ? VirtualGlobalAnalogButtonEnum.TiltMed : VirtualGlobalAnalogButtonEnum.GyroMed,
                GamepadButton.BTN_GYRO_TILT_MED_UP => isTiltMode ? VirtualGlobalAnalogButtonEnum.TiltMedUp : VirtualGlobalAnalogButtonEnum.GyroMedXPlus,
                GamepadButton.BTN_GYRO_TILT_MED_DOWN => isTiltMode ? VirtualGlobalAnalogButtonEnum.TiltMedDown : VirtualGlobalAnalogButtonEnum.GyroMedXMinus,
                GamepadButton.BTN_GYRO_TILT_MED_LEFT => isTiltMode ? VirtualGlobalAnalogButtonEnum.TiltMedLeft : VirtualGlobalAnalogButtonEnum.GyroMedYMinus,
                GamepadButton.BTN_GYRO_TILT_MED_RIGHT => isTiltMode ? VirtualGlobalAnalogButtonEnum.TiltMedRight : VirtualGlobalAnalogButtonEnum.GyroMedYPlus,
                GamepadButton.BTN_GYRO_TILT_HIGH => isTiltMode ? VirtualGlobalAnalogButtonEnum.TiltHigh : VirtualGlobalAnalogButtonEnum.GyroHigh,
                GamepadButton.BTN_GYRO_TILT_HIGH_UP => isTiltMode ? VirtualGlobalAnalogButtonEnum.TiltHighUp : VirtualGlobalAnalogButtonEnum.GyroHighXPlus,
                GamepadButton.BTN_GYRO_TILT_HIGH_DOWN => isTiltMode ? VirtualGlobalAnalogButtonEnum.TiltHighDown : VirtualGlobalAnalogButtonEnum.GyroHighXMinus,
                GamepadButton.BTN_GYRO_TILT_HIGH_LEFT => isTiltMode ? VirtualGlobalAnalogButtonEnum.TiltHighLeft : VirtualGlobalAnalogButtonEnum.GyroHighYMinus,
                GamepadButton.BTN_GYRO_TILT_HIGH_RIGHT => isTiltMode ? VirtualGlobalAnalogButtonEnum.TiltHighRight : VirtualGlobalAnalogButtonEnum.GyroHighYPlus,
                GamepadButton.BTN_GYRO_TILT_LEAN_LEFT => isTiltMode ? VirtualGlobalAnalogButtonEnum.Invalid : VirtualGlobalAnalogButtonEnum.GyroZMinus,
                GamepadButton.BTN_GYRO_TILT_LEAN_RIGHT => isTiltMode ? VirtualGlobalAnalogButtonEnum.Invalid : VirtualGlobalAnalogButtonEnum.GyroZPlus,
                GamepadButton.BTN_GYRO_TILT_LEAN_LOW_LEFT => isTiltMode ? VirtualGlobalAnalogButtonEnum.Invalid : VirtualGlobalAnalogButtonEnum.GyroLowZMinus,
                GamepadButton.BTN_GYRO_TILT_LEAN_LOW_RIGHT => isTiltMode ? VirtualGlobalAnalogButtonEnum.Invalid : VirtualGlobalAnalogButtonEnum.GyroLowZPlus,
                GamepadButton.BTN_GYRO_TILT_LEAN_MED_LEFT => isTiltMode ? VirtualGlobalAnalogButtonEnum.Invalid : VirtualGlobalAnalogButtonEnum.GyroMedZMinus,
                GamepadButton.BTN_GYRO_TILT_LEAN_MED_RIGHT => isTiltMode ? VirtualGlobalAnalogButtonEnum.Invalid : VirtualGlobalAnalogButtonEnum.GyroMedZPlus,
                GamepadButton.BTN_GYRO_TILT_LEAN_HIGH_LEFT => isTiltMode ? VirtualGlobalAnalogButtonEnum.Invalid : VirtualGlobalAnalogButtonEnum.GyroHighZMinus,
                GamepadButton.BTN_GYRO_TILT_LEAN_HIGH_RIGHT => isTiltMode ? VirtualGlobalAnalogButtonEnum.Invalid : VirtualGlobalAnalogButtonEnum.GyroHighZPlus,
                GamepadButton.BTN_MOUSE_HIGH => VirtualGlobalAnalogButtonEnum.MouseHigh,
                GamepadButton.BTN_MOUSE_HIGH_UP => VirtualGlobalAnalogButtonEnum.MouseHighUp,
                GamepadButton.BTN_MOUSE_HIGH_DOWN => VirtualGlobalAnalogButtonEnum.MouseHighDown,
                GamepadButton.BTN_MOUSE_HIGH_LEFT => VirtualGlobalAnalogButtonEnum.MouseHighLeft,
                GamepadButton.BTN_MOUSE_HIGH_RIGHT => VirtualGlobalAnalogButtonEnum.MouseHighRight,
                GamepadButton.BTN_MOUSE_SCROLL_UP => VirtualGlobalAnalogButtonEnum.MouseScrollUp,
                GamepadButton.BTN_MOUSE_SCROLL_DOWN => VirtualGlobalAnalogButtonEnum.MouseScrollDown,
                GamepadButton.BTN_MOUSE_SCROLL_LEFT => VirtualGlobalAnalogButtonEnum.MouseScrollLeft,
                GamepadButton.BTN_MOUSE_SCROLL_RIGHT => VirtualGlobalAnalogButtonEnum.MouseScrollRight,
                GamepadButton.BTN_TRACKPAD_1_UP => VirtualGlobalAnalogButtonEnum.TrackPad1Up,
                GamepadButton.BTN_TRACKPAD_1_DOWN => VirtualGlobalAnalogButtonEnum.TrackPad1Down,
                GamepadButton.BTN_TRACKPAD_1_LEFT => VirtualGlobalAnalogButtonEnum.TrackPad1Left,
                GamepadButton.BTN_TRACKPAD_1_RIGHT => VirtualGlobalAnalogButtonEnum.TrackPad1Right,
                GamepadButton.BTN_TRACKPAD_1_UP_LEFT => VirtualGlobalAnalogButtonEnum.TrackPad1UpLeft,
                GamepadButton.BTN_TRACKPAD_1_UP_RIGHT => VirtualGlobalAnalogButtonEnum.TrackPad1UpRight,
                GamepadButton.BTN_TRACKPAD_1_DOWN_LEFT => VirtualGlobalAnalogButtonEnum.TrackPad1DownLeft,
                GamepadButton.BTN_TRACKPAD_1_DOWN_RIGHT => VirtualGlobalAnalogButtonEnum.TrackPad1DownRight,
                GamepadButton.BTN_TRACKPAD_1_TAP => VirtualGlobalAnalogButtonEnum.TrackPad1Tap,
                GamepadButton.BTN_TRACKPAD_1_PRESSURE => VirtualGlobalAnalogButtonEnum.TrackPad1Pressure,
                GamepadButton.BTN_TRACKPAD_1_PRESSURE_LOW => VirtualGlobalAnalogButtonEnum.TrackPad1PressureLow,
                GamepadButton.BTN_TRACKPAD_1_PRESSURE_MED => VirtualGlobalAnalogButtonEnum.TrackPad1PressureMed,
                GamepadButton.BTN_TRACKPAD_1_PRESSURE_HIGH => VirtualGlobalAnalogButtonEnum.TrackPad1PressureHigh,
                GamepadButton.BTN_TRACKPAD_2_UP => VirtualGlobalAnalogButtonEnum.TrackPad2Up,
                GamepadButton.BTN_TRACKPAD_2_DOWN => VirtualGlobalAnalogButtonEnum.TrackPad2Down,
                GamepadButton.BTN_TRACKPAD_2_LEFT => VirtualGlobalAnalogButtonEnum.TrackPad2Left,
                GamepadButton.BTN_TRACKPAD_2_RIGHT => VirtualGlobalAnalogButtonEnum.TrackPad2Right,
                GamepadButton.BTN_TRACKPAD_2_UP_LEFT => VirtualGlobalAnalogButtonEnum.TrackPad2UpLeft,
                GamepadButton.BTN_TRACKPAD_2_UP_RIGHT => VirtualGlobalAnalogButtonEnum.TrackPad2UpRight,
                GamepadButton.BTN_TRACKPAD_2_DOWN_LEFT => VirtualGlobalAnalogButtonEnum.TrackPad2DownLeft,
                GamepadButton.BTN_TRACKPAD_2_DOWN_RIGHT => VirtualGlobalAnalogButtonEnum.TrackPad2DownRight,
                GamepadButton.BTN_TRACKPAD_2_TAP => VirtualGlobalAnalogButtonEnum.TrackPad2Tap,
                GamepadButton.BTN_TRACKPAD_2_PRESSURE => VirtualGlobalAnalogButtonEnum.TrackPad2Pressure,
                GamepadButton.BTN_TRACKPAD_2_PRESSURE_LOW => VirtualGlobalAnalogButtonEnum.TrackPad2PressureLow,
                GamepadButton.BTN_TRACKPAD_2_PRESSURE_MED => VirtualGlobalAnalogButtonEnum.TrackPad2PressureMed,
                GamepadButton.BTN_TRACKPAD_2_PRESSURE_HIGH => VirtualGlobalAnalogButtonEnum.TrackPad2PressureHigh,
                GamepadButton.BTN_TRACKPAD_2_CLICK => VirtualGlobalAnalogButtonEnum.TrackPad2Click,
                _ => VirtualGlobalAnalogButtonEnum.Invalid,
            };
        }
    }
}
