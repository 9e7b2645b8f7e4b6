/*
 * Emits byte-coded macro programs for a controller profile: one that turns mouse wheel movement
 * into two virtual global analog buttons, one that bundles special-mode virtual global buttons,
 * and byte sequences that read stick axes or add one stick's axes onto another. Every sequence is
 * built as a list of byte arrays and flattened with SelectMany. Where one block must carry the
 * size of the block after it, the later block is built first and its length is written into the
 * earlier one's last two bytes, low byte first. The two compile methods pass the finished bytes to
 * AddCustomMacrosToList, which shares the profile, macro counter, slot list and size-error state
 * with the caller. The static fields reserve fixed regions at the top of the macro area, working
 * down from its total size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalraLia.NET.Common.Utils;
using BelsaZo;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.XBEliteService;
using XBEliteWPF.Services.Interfaces;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtilModel;

namespace reWASDCommon.MacroCompilers
{
    public static partial class MacroCompiler
    {
        /// <summary>
        /// Static readonly initializers in one file run in textual order, so this size exists
        /// before the offsets below subtract it; moving these fields apart or into another part of
        /// the partial class would break that ordering.
        /// </summary>
        public static readonly ushort MouseDeltaSize = (ushort)MacroCompilerVirtualMouse.CalculateVirtualMouseDelta().Length;

        /// <summary>
        /// Each reserved region takes its length plus one byte. With a macro area size of 1000, a
        /// delta size of 20 and a stick update size of 30, this is 979, the left stick offset 948,
        /// the right stick offset 917 and the initial table limit 916.
        /// </summary>
        public static readonly long CalculateMouseDeltaOffset = ServiceStructSizes.REWASD_CONTROLLER_PROFILE_SIZE_Macros - MouseDeltaSize - 1;

        /// <summary>
        /// The left-stick sequence's length is also used for the right stick, so both sequences
        /// must stay the same size.
        /// </summary>
        public static readonly ushort VirtualGamepadStickUpdateSize = (ushort)VirtualGamepadStickUpdate(Stick.Left).Length;

        public static readonly long VirtualGamepadLeftStickUpdateOffset = CalculateMouseDeltaOffset - VirtualGamepadStickUpdateSize - 1;

        public static readonly long VirtualGamepadRightStickUpdateOffset = VirtualGamepadLeftStickUpdateOffset - VirtualGamepadStickUpdateSize - 1;

        private static readonly long MaxRewasdMacroTableSizeInitial = VirtualGamepadRightStickUpdateOffset - 1;

        /// <summary>
        /// Mutable copy of the computed limit, so it can be changed at run time while the initial
        /// value stays fixed.
        /// </summary>
        public static long MaxRewasdMacroTableSize = MaxRewasdMacroTableSizeInitial;

        #region Virtual Global Buttons Macro

        /// <summary>
        /// Returns false without emitting anything unless the controller type is a mouse. Two
        /// virtual global buttons are requested with the shared running index passed by reference.
        /// If either comes back null or invalid the method traces and returns false. Otherwise one
        /// macro is added through AddCustomMacrosToList, and its failure also returns false.
        /// </summary>
        private static bool CompileMouseScrollsVirtualGlobalButtonManager(ref uint currentVirtualGlobalButtonIndex, ref VirtualGlobalButtons virtualGlobalButtons, ControllerTypeEnum controllerType, ushort controllerIndexBitmask, ref REWASD_CONTROLLER_PROFILE controllerProfile, ref uint macroCounter, int modeIndex, ref uint totalMacroSizeError, ref List<byte[]> slotMacroList, ref uint currentMacroIndex, byte scrollUpSplitter, byte scrollDownSplitter)
        {
            if (!controllerType.IsMouse())
            {
                return false;
            }

            List<byte[]> list = new List<byte[]>();

            // The 16-bit controller mask is split little-endian: a mask of 0x0102 gives the bytes
            // 2 and 1.
            byte[] bytes1 =
            {
                20, 100, 0,
                232, 0, 32, 0,
                232, 1, 32, 0,
                35,
                (byte)(controllerIndexBitmask % 256),
                (byte)(controllerIndexBitmask / 256),
                161,
                150, 162, 0, 0,
                150, 173, 0, 0,
                150, 171, 0, 0,
                150, 175, 0, 0,
                150, 168, 0, 0,
                150, 100, 0, 0,
            };

            list.Add(bytes1);
            // Taken after only the first block has been added, so it equals that block's length,
            // 39 bytes; the closing three-byte block at the end measures back to this point.
            int allMacrosBytesTotalSoFar = list.SelectMany(x => x).ToArray().Length;

            byte[] bytes2 =
            {
                35,
                (byte)(controllerIndexBitmask % 256),
                (byte)(controllerIndexBitmask / 256),
                160,
                174, 100, 0, 0,
                3, 0, 6, 4, 0,
                35,
                (byte)(controllerIndexBitmask % 256),
                (byte)(controllerIndexBitmask / 256),
                161,
                182, 100, 160,
                182, 162, 160,
                184, 162, 161,
            };

            list.Add(bytes2);

            byte[] bytes3 =
            {
                150, 32, 0, 0,
                150, 33, 0, 0,
                174, 162, 0, 0,
                3, 0, 6, 11, 0,
                233, 0, 162, 32,
                233, 1, 162, 33,
                6, 0, 0,
            };

            byte[] bytes4 =
            {
                176, 162, 1, 0,
                3, 0, 6, 18, 0,
                182, 32, 162,
                156, 32, 10, 0,
                233, 0, 162, 32,
                183, 173, 162,
                232, 1, 32, 0,
                172, 162, 0, 0,
                3, 0, 6, 20, 0,
                191, 162,
                182, 33, 162,
                156, 33, 10, 0,
                233, 1, 162, 33,
                183, 175, 162,
                232, 0, 32, 0,
            };

            // Writes bytes4's length into the two placeholder bytes at the end of bytes3, low byte
            // first. bytes4 is already complete, so the value is final.
            bytes3[bytes3.Length - 2] = (byte)(bytes4.Length % 256);
            bytes3[bytes3.Length - 1] = (byte)(bytes4.Length / 256);

            list.Add(bytes3);
            list.Add(bytes4);

            // Requests the up button before the down button, so the indexes they receive depend on
            // this call order.
            VirtualGlobalAnalogButton upAction = virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.MouseScrollUp, (byte)modeIndex);
            VirtualGlobalAnalogButton downAction = virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.MouseScrollDown, (byte)modeIndex);

            if (upAction == null || !upAction.IsValid() ||
                downAction == null || !downAction.IsValid())
            {
                Tracer.TraceWrite("CompileMouseStickVirtualGlobalButtonManager: GetVirtualGlobalAnalogButton failed");
                return false;
            }

            List<VirtualGlobalAnalogButton> analogList = new List<VirtualGlobalAnalogButton>
            {
                upAction,
                downAction,
            };

            // The last two bytes of bytes5 and bytes6 are placeholders, filled below once the
            // lengths of the following blocks are known.
            byte[] bytes5 = { 208, 10, 0, 0, 0 };
            byte[] bytes6 = { 208, 1, (byte)modeIndex, 0, 0 };

            List<byte[]> macroBytesGroups1 = new List<byte[]>();
            // Resets the state of both analog buttons, then appends a three-byte block whose two
            // zero bytes are patched below with macroBytes3's length.
            macroBytesGroups1.Add(CompileVirtualGlobalAnalogButtonReset(ref analogList));
            macroBytesGroups1.Add(new byte[] { 6, 0, 0 });

            // Flattening copies the bytes, so the size patch below must be made on this array and
            // not on the group list.
            byte[] macroBytes2 = macroBytesGroups1.SelectMany(x => x).ToArray();

            List<byte[]> macroBytesGroups2 = new List<byte[]>();

            byte[] releaseAllScrollActions =
            {
                174, 32, 0, 0,
                3, 0, 6, 13, 0,
                91, 0, 0,
                (byte)(upAction.VirtualGlobalButtonIndex % 256u),
                (byte)(upAction.VirtualGlobalButtonIndex / 256u),
                150, 173, 0, 0,
                150, 171, 0, 0,
                174, 33, 0, 0,
                3, 0, 6, 13, 0,
                91, 0, 0,
                (byte)(downAction.VirtualGlobalButtonIndex % 256u),
                (byte)(downAction.VirtualGlobalButtonIndex / 256u),
                150, 175, 0, 0,
                150, 168, 0, 0,
            };

            // Each splitter is multiplied by 120 and stored as a 16-bit little-endian value. A
            // splitter of 3 gives 360, which is the bytes 104 and 1; the largest byte, 255, gives
            // 30600, which still fits in 16 bits.
            byte[] bytes7 =
            {
                170, 173, 120, 0,
                3, 0, 6, 15, 0,
                170, 171, 1, 0,
                9, 0,
                90, 0, 0,
                (byte)(upAction.VirtualGlobalButtonIndex % 256u),
                (byte)(upAction.VirtualGlobalButtonIndex / 256u),
                150, 171, 1, 0,
                170, 173,
                (byte)(scrollUpSplitter * 120 % 256),
                (byte)(scrollUpSplitter * 120 / 256),
                3, 0, 6, 8, 0,
                150, 171, 0, 0,
                154, 173,
                (byte)(scrollUpSplitter * 120 % 256),
                (byte)(scrollUpSplitter * 120 / 256),
                170, 175, 120, 0,
                3, 0, 6, 15, 0,
                170, 168, 1, 0,
                9, 0,
                90, 0, 0,
                (byte)(downAction.VirtualGlobalButtonIndex % 256u),
                (byte)(downAction.VirtualGlobalButtonIndex / 256u),
                150, 168, 1, 0,
                170, 175,
                (byte)(scrollDownSplitter * 120 % 256),
                (byte)(scrollDownSplitter * 120 / 256),
                3, 0, 6, 8, 0,
                150, 168, 0, 0,
                154, 175,
                (byte)(scrollDownSplitter * 120 % 256),
                (byte)(scrollDownSplitter * 120 / 256),
            };

            macroBytesGroups2.Add(releaseAllScrollActions);
            macroBytesGroups2.Add(bytes7);

            // macroBytes3 must be complete before the size patches below, because its length goes
            // into the end of macroBytes2.
            byte[] macroBytes3 = macroBytesGroups2.SelectMany(x => x).ToArray();

            // bytes6 always has five bytes, so bytes5 ends in 5 and 0. bytes6 in turn receives
            // macroBytes2's length.
            bytes5[bytes5.Length - 2] = (byte)(bytes6.Length % 256);
            bytes5[bytes5.Length - 1] = (byte)(bytes6.Length / 256);

            bytes6[bytes6.Length - 2] = (byte)(macroBytes2.Length % 256);
            bytes6[bytes6.Length - 1] = (byte)(macroBytes2.Length / 256);

            macroBytes2[macroBytes2.Length - 2] = (byte)(macroBytes3.Length % 256);
            macroBytes2[macroBytes2.Length - 1] = (byte)(macroBytes3.Length / 256);

            // The patched blocks are added in the same order as their size chain: each one's
            // trailing length refers to the block that comes right after it.
            list.Add(bytes5);
            list.Add(bytes6);
            list.Add(macroBytes2);
            list.Add(macroBytes3);

            list.Add(new byte[] { 182, 161, 160 });

            byte[] defineLocalVarBytes = { 20, 4, 0 };
            // The same array instance is added twice. That is harmless only because nothing writes
            // to it after this point.
            list.Add(defineLocalVarBytes);

            list.Add(new byte[]
            {
                91, 0, 0,
                (byte)(upAction.VirtualGlobalButtonIndex % 256u),
                (byte)(upAction.VirtualGlobalButtonIndex / 256u),
                91, 0, 0,
                (byte)(downAction.VirtualGlobalButtonIndex % 256u),
                (byte)(downAction.VirtualGlobalButtonIndex / 256u),
            });

            list.Add(defineLocalVarBytes);

            // Total size of every block so far, excluding the closing block added below.
            int macrosBytesTotal = XBUtils.GetListRangeElementsTotalSize(ref list, 0, list.Count);
            // The result is negative: it runs from the end of the whole sequence, including the
            // closing block's own three bytes, back to the end of the first block. For a total of
            // 500, the value is 39 − 503 = −464. That is 0xFE30 in 16-bit two's complement, so the
            // bytes are 0x30 and 0xFE.
            int ifMacroSize = allMacrosBytesTotalSoFar - (macrosBytesTotal + 3);
            byte ifMacroSizeByte0 = (byte)(ifMacroSize & 0xFF); // low byte
            byte ifMacroSizeByte1 = (byte)((ifMacroSize >> 8) & 0xFF); // high byte

            byte[] endIfMacroBytes =
            {
                6,
                ifMacroSizeByte0,
                ifMacroSizeByte1,
            };
            list.Add(endIfMacroBytes);

            byte[] macroBytes = list.SelectMany(x => x).ToArray();
            // The list always holds the fixed first block, so this check cannot fail here. The
            // one-byte array is passed only because AddCustomMacrosToList takes a reference to a
            // second buffer.
            if (macroBytes.Length > 0)
            {
                byte[] bytes = new byte[1];
                if (!AddCustomMacrosToList(ref controllerProfile, ref macroCounter, 0, ref macroBytes, ref bytes, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError))
                {
                    Tracer.TraceWrite("CompileMouseStickZonesVirtualGlobalButtonManager: TotalMacroSizeError!");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Emits one block per requested button type, each built with the given mode indexes and
        /// the constant 30. It then adds a three-byte block and a closing block that measures back
        /// to the very start. The result goes to AddCustomMacrosToList; if that fails, the method
        /// traces and returns false.
        /// </summary>
        private static bool CompileConvertToVirtualGlobalButtonManager(ref uint currentVirtualGlobalButtonIndex, List<VirtualGlobalAnalogButtonEnum> virtualGlobalButtonTypesList, List<int> modeIndexList, ref VirtualGlobalButtons virtualGlobalButtons, ushort controllerIndexBitmask, ref REWASD_CONTROLLER_PROFILE controllerProfile, ref uint macroCounter, ref uint totalMacroSizeError, ref List<byte[]> slotMacroList, ref uint currentMacroIndex)
        {
            List<byte[]> list = new List<byte[]>();

            foreach (VirtualGlobalAnalogButtonEnum option in virtualGlobalButtonTypesList)
            {
                // The running virtual global button index is passed by reference through every
                // iteration, so list order decides which index each button type gets.
                list.Add(CompileSpecialModeVirtualGlobalAnalogButton(ref currentVirtualGlobalButtonIndex, option, ref virtualGlobalButtons, controllerIndexBitmask, ref modeIndexList, 30));
            }

            byte[] bytes1 =
            {
                20,
                4,
                0,
            };

            list.Add(bytes1);

            int macrosBytesTotal = XBUtils.GetListRangeElementsTotalSize(ref list, 0, list.Count);
            // Measures from the end of the closing block back to the first byte of the sequence.
            // With an empty type list the total is 3, so the value is −6 and the bytes are 0xFA
            // and 0xFF.
            int ifMacroSize = 0 - (macrosBytesTotal + 3);
            byte ifMacroSizeByte0 = (byte)(ifMacroSize & 0xFF); // low byte
            byte ifMacroSizeByte1 = (byte)((ifMacroSize >> 8) & 0xFF); // high byte

            byte[] endIfMacroBytes = {
                6,
                ifMacroSizeByte0,
                ifMacroSizeByte1,
            };

            list.Add(endIfMacroBytes);

            byte[] macroBytes = list.SelectMany(x => x).ToArray();
            // The trailing fixed blocks keep the array non-empty even when no button types were
            // given.
            if (macroBytes.Length > 0)
            {
                byte[] bytes = new byte[1];
                if (!AddCustomMacrosToList(ref controllerProfile, ref macroCounter, 0, ref macroBytes, ref bytes, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError))
                {
                    Tracer.TraceWrite("CompileConvertToVirtualGlobalButtonManager: TotalMacroSizeError!");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Builds one fixed 26-byte sequence for the given controller mask, using the caller's two
        /// result variable numbers and two trigger indexes. The single group is flattened into a
        /// new array before it is returned.
        /// </summary>
        public static byte[] GetSpecialStickAxis(ushort controllerIndexBitmask, byte varResultStickX, byte varResultStickY, byte xTriggerIndex, byte yTriggerIndex)
        {
            List<byte[]> macroBytesGroups = new List<byte[]>();
            byte[] bytes = {
                36,
                (byte)(controllerIndexBitmask % 256), // mask
                (byte)(controllerIndexBitmask / 256),
                varResultStickX,
                xTriggerIndex,
                36,
                (byte)(controllerIndexBitmask % 256), // mask
                (byte)(controllerIndexBitmask / 256),
                varResultStickY,
                yTriggerIndex,
                0xA6, // 166
                varResultStickX,
                0x02,
                0x00,
                0xA4, // 164
                varResultStickX,
                0xFF,
                0x7F,
                0xA6,
                varResultStickY,
                0x02,
                0x00,
                0xA4,
                varResultStickY,
                0xFF,
                0x7F,
            };

            macroBytesGroups.Add(bytes);

            return macroBytesGroups.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Builds a header and then an event block. The header's last two bytes hold the event
        /// block's length, which is why the event block is built first.
        /// </summary>
        public static byte[] ConvertSteamDeckTrackpadToSteamTrackpad(ushort controllerIndexBitmask, byte varResultStickX, byte varResultStickY, byte xTriggerIndex, byte yTriggerIndex)
        {
            List<byte[]> macroBytesGroups = new List<byte[]>();

            // An xTriggerIndex of 2 selects event 18; any other value selects 19.
            byte checkEventIndex = xTriggerIndex == 2 ? (byte)18 : (byte)19;

            byte[] eventMacroBytes;

            List<byte[]> macroBytesGroups2 = new List<byte[]>();

            // This block is a fixed 52 bytes regardless of the arguments, so the header below ends
            // in 52 and 0.
            byte[] bytes2 =
            {
                36,
                (byte)(controllerIndexBitmask % 256), // mask
                (byte)(controllerIndexBitmask / 256),
                varResultStickX,
                xTriggerIndex,
                36,
                (byte)(controllerIndexBitmask % 256), // mask
                (byte)(controllerIndexBitmask / 256),
                varResultStickY,
                yTriggerIndex,
                0xA6, // 166
                varResultStickX,
                0x02,
                0x00,
                0xA6, // 166
                varResultStickY,
                0x02,
                0x00,
                0xBE, // 190
                varResultStickY,
                0x99,
                varResultStickY,
                0xFF,
                0xFF,
                0x00,
                0x00,
                0xAE, // 174
                varResultStickX,
                0x00,
                0x00,
                0x03,
                0x00,
                0x06,
                0x11,
                0x00,
                0xAE, // 174
                varResultStickY,
                0x00,
                0x00,
                0x03,
                0x00,
                0x06,
                0x08,
                0x00,
                0x96, // 150
                varResultStickX,
                0x01,
                0x00,
                0x96, // 150
                varResultStickY,
                0x01,
                0x00,
            };

            macroBytesGroups2.Add(bytes2);

            eventMacroBytes = macroBytesGroups2.SelectMany(x => x).ToArray();

            // The header sets both result variables before its trailing length field, so they hold
            // those values even when the event block that follows does not change them.
            byte[] bytes1 =
            {
                0x1E, // 30
                (byte)(controllerIndexBitmask % 256), // mask
                (byte)(controllerIndexBitmask / 256),
                checkEventIndex,
                0x00,
                0x0B,
                0x00,
                0x96, // 150
                varResultStickX,
                0x00,
                0x00,
                0x96, // 150
                varResultStickY,
                0x00,
                0x00,
                6,
                (byte)(eventMacroBytes.Length % 256),
                (byte)(eventMacroBytes.Length / 256)
            };

            macroBytesGroups.Add(bytes1);

            macroBytesGroups.Add(eventMacroBytes);

            return macroBytesGroups.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Combines one axis variable with another and uses varTemp as scratch. varTemp is set
        /// first, then each conditional section is emitted behind a header whose last two bytes
        /// give the length of the section after it. The caller must pass a temp variable that
        /// differs from both axis variables, or the scratch value would overwrite one of them.
        /// </summary>
        public static byte[] ApplyAdditionalStickAxisToAnotherStickAxis(byte varResultStickAxis, byte varAdditionalStickAxis, byte varTemp)
        {
            List<byte[]> macroBytesGroups = new List<byte[]>();
            macroBytesGroups.Add(
            new byte[]
            {
                150,
                varTemp,
                0,
                0,
            });

            byte[] macroBytesGroup_1 =
            {
                187,
                varResultStickAxis,
                varAdditionalStickAxis,
                0x03,
                0x00,
                182,
                varResultStickAxis,
                varAdditionalStickAxis,
            };

            byte[] macroBytesGroup_2 =
            {
                188,
                varResultStickAxis,
                varAdditionalStickAxis,
                0x03,
                0x00,
                182,
                varResultStickAxis,
                varAdditionalStickAxis,
            };

            // Every value in this block is fixed except the variable numbers, and the block is
            // always 35 bytes. Its trailing length is macroBytesGroup_1's 8 bytes.
            byte[] bytes1 =
            {
                195,
                varResultStickAxis,
                0x03,
                0x00,
                6,
                0x04,
                0x00,
                152,
                varTemp,
                0x01,
                0x00,
                195,
                varAdditionalStickAxis,
                0x03,
                0x00,
                6,
                0x04,
                0x00,
                162,
                varTemp,
                0x01,
                0x00,
                174,
                varTemp,
                0x02,
                0x00,
                7,
                0x00,
                150,
                varTemp,
                0x00,
                0x00,
                6,
                (byte)(macroBytesGroup_1.Length % 256),
                (byte)(macroBytesGroup_1.Length / 256),
            };

            macroBytesGroups.Add(bytes1);
            macroBytesGroups.Add(macroBytesGroup_1);

            byte[] bytes2 =
            {
                196,
                varResultStickAxis,
                0x03,
                0x00,
                6,
                0x04,
                0x00,
                152,
                varTemp,
                0x01,
                0x00,
                196,
                varAdditionalStickAxis,
                0x03,
                0x00,
                6,
                0x04,
                0x00,
                162,
                varTemp,
                0x01,
                0x00,
                174,
                varTemp,
                0x02,
                0x00,
                7,
                0x00,
                150,
                varTemp,
                0x00,
                0x00,
                6,
                (byte)(macroBytesGroup_2.Length % 256),
                (byte)(macroBytesGroup_2.Length / 256),
            };

            // Its length field spans bytes2 and macroBytesGroup_2 together: 35 + 8 = 43, which is
            // the bytes 43 and 0.
            byte[] bytes2Wrap =
            {
                170,
                varTemp,
                0x02,
                0x00,
                (byte)((bytes2.Length + macroBytesGroup_2.Length) % 256),
                (byte)((bytes2.Length + macroBytesGroup_2.Length) / 256),
            };

            macroBytesGroups.Add(bytes2Wrap);
            macroBytesGroups.Add(bytes2);
            macroBytesGroups.Add(macroBytesGroup_2);

            byte[] bytes3 =
            {
                183,
                varResultStickAxis,
                varAdditionalStickAxis,
            };

            // Its length covers only the three-byte bytes3 block, so it ends in 3 and 0.
            byte[] bytes3Wrap =
            {
                170,
                varTemp,
                0x02,
                0x00,
                (byte)((bytes3.Length) % 256),
                (byte)((bytes3.Length) / 256),
            };

            macroBytesGroups.Add(bytes3Wrap);
            macroBytesGroups.Add(bytes3);
            return macroBytesGroups.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// First reads the controller's two axes into variables 33 and 34. It then combines them
        /// into the caller's X and Y results, with variable 32 as shared scratch for both calls.
        /// Passing 32, 33 or 34 as a result variable would make it overlap the values used here.
        /// </summary>
        public static byte[] ApplyAdditionalStickAxisToAnotherStick(ushort controllerIndexBitmask, byte varResultStickX, byte varResultStickY)
        {
            List<byte[]> macroBytesGroups = new List<byte[]>();

            macroBytesGroups.Add(new byte[]
            {
                36, // Axis X
                (byte)(controllerIndexBitmask % 256), // mask
                (byte)(controllerIndexBitmask / 256),
                33,
                0x00,
                36, // Axis Y
                (byte)(controllerIndexBitmask % 256), // mask
                (byte)(controllerIndexBitmask / 256),
                34,
                0x01,
                0xA6, // 166
                33,
                0x02,
                0x00,
                0xA4, // 164
                33,
                0xFF,
                0x7F,
                0xA6,
                34,
                0x02,
                0x00,
                0xA4,
                34,
                0xFF,
                0x7F,
            });

            macroBytesGroups.Add(ApplyAdditionalStickAxisToAnotherStickAxis(varResultStickX, 33, 32));
            // Reusing 32 for the second call works because each call resets its scratch variable
            // before using it.
            macroBytesGroups.Add(ApplyAdditionalStickAxisToAnotherStickAxis(varResultStickY, 34, 32));

            return macroBytesGroups.SelectMany(x => x).ToArray();
        }

        #region Mode Manager
        /// <summary>
        /// Layer indexes are offset by 70, so layer 5 maps to 75.
        /// </summary>
        private static byte GetMappingsLayerInternal(byte layerIndex)
        {
            return (byte)(70 + layerIndex);
        }

        public static byte GetMappingsLayer(byte layerIndex)
        {
            // Only indexes 0 to 18 are accepted, which gives results 70 to 88; index 19 or higher
            // throws.
            if (layerIndex >= 19)
            {
                throw new ArgumentOutOfRangeException($"GetMappingsLayer: Invalid LayerIndex: {layerIndex}");
            }

            return GetMappingsLayerInternal(layerIndex);
        }

        /// <summary>
        /// Lock layers are offset by 90, so the accepted indexes 0 to 18 give 90 to 108. These stay
        /// clear of the 70 to 88 range used by GetMappingsLayer.
        /// </summary>
        private static byte GetMappingsLockLayerInternal(byte layerIndex)
        {
            return (byte)(90 + layerIndex);
        }

        public static byte GetMappingsLockLayer(byte layerIndex)
        {
            if (layerIndex >= 19)
            {
                throw new ArgumentOutOfRangeException($"GetMappingsLockLayer: Invalid LayerIndex: {layerIndex}");
            }

            return GetMappingsLockLayerInternal(layerIndex);
        }
        #endregion

        /// <summary>
        /// Emits a fixed 20-byte sequence that refers to the source button on the source controller
        /// and the destination button twice. Both masks default to 0 when omitted. The byte casts
        /// keep only the low 16 bits of each index, so an index of 300 becomes the bytes 44 and 1.
        /// </summary>
        private static byte[] ProcessSourceButtonStateToDestination(uint srcButtonIndex, uint dstButtonIndex, ushort srcControllerIndexBitmask = 0, ushort dstControllerIndexBitmask = 0)
        {
            return new byte[]
            {
                31,
                (byte)srcControllerIndexBitmask, // controller index, low byte
                (byte)(srcControllerIndexBitmask >> 8), // controller index, high byte
                (byte)(srcButtonIndex % 256), // event index, low byte
                (byte)(srcButtonIndex / 256), // event index, high byte
                8,
                0,
                90,
                (byte)dstControllerIndexBitmask, // controller index, low byte
                (byte)(dstControllerIndexBitmask >> 8), // controller index, high byte
                (byte)(dstButtonIndex % 256), // event index, low byte
                (byte)(dstButtonIndex / 256), // event index, high byte
                6,
                5,
                0,
                91,
                (byte)dstControllerIndexBitmask, // controller index, low byte
                (byte)(dstControllerIndexBitmask >> 8), // controller index, high byte
                (byte)(dstButtonIndex % 256), // event index, low byte
                (byte)(dstButtonIndex / 256), // event index, high byte
            };
        }
        #endregion
        public partial class ConfigDataAnalyzer
        {
            /// <summary>
            /// These getters return the same list and dictionary instances the analyzer holds, so
            /// any caller that modifies them changes the analyzer's own state.
            /// </summary>
            public List<ControllerInfo> ControllerInfoList => _controllerInfoList;
            public int LayerTotal => _layerTotal;
            public Performance Performance => _performance;
            public IUserSettingsService UserSettingsService => _userSettingsService;
            public bool IsSlotManager => _isSlotManager;
            public SlotsHotkeyCollection HotkeyCollection => _hotkeyCollection;
            public Dictionary<string, List<AssociatedControllerButton>> GamepadOverlayAssociatedButtonCollectionDict => _gamepadOverlayAssociatedButtonCollectionDict;
            public Dictionary<string, List<AssociatedControllerButton>> MappingOverlayAssociatedButtonCollectionDict => _mappingOverlayAssociatedButtonCollectionDict;
            public Dictionary<string, List<AssociatedControllerButton>> MappingDescriptionsOverlayAssociatedButtonCollectionDict => _mappingDescriptionsOverlayAssociatedButtonCollectionDict;

            private List<ControllerInfo> _controllerInfoList;
            private int _layerTotal;
            /// <summary>
            /// These two offsets have no public accessor in this part of the class, so only code
            /// inside the class can read them.
            /// </summary>
            private int _virtualGlobalButtonProcessOffset;
            private int _virtualGlobalButtonReleaseOffset;
            private Performance _performance;
            private IUserSettingsService _userSettingsService;
            private bool _isSlotManager;
            private SlotsHotkeyCollection _hotkeyCollection;
            private Dictionary<string, List<AssociatedControllerButton>> _gamepadOverlayAssociatedButtonCollectionDict;
            private Dictionary<string, List<AssociatedControllerButton>> _mappingOverlayAssociatedButtonCollectionDict;
            private Dictionary<string, List<AssociatedControllerButton>> _mappingDescriptionsOverlayAssociatedButtonCollectionDict;
        }
    }
}
