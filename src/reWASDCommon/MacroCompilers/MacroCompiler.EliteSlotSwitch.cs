/*
 * Builds byte-coded macros that track which physical slot or profile an Xbox Elite or Elite 2
 * controller is on and emit profile-switch commands for that slot.
 * CompileEliteControllerSlotSwitch registers, in order: a looping macro that copies the hardware
 * slot or profile buttons into reserved virtual global buttons, an init macro that stores the
 * current slot in the global variable varGlobal, and the main switch macro(s) keyed to those
 * virtual buttons. GetPhysSlotStateFromController builds the bytes that read the slot number into
 * a local variable. SetGlobalPhysSlotStateFromController and InitGlobalPhysSlotState build on
 * those bytes to fill varGlobal. Each step stops at the first failure and returns false, so macros
 * already added to slotMacroList stay there. The remaining methods map gamepad buttons to virtual
 * digital-button indices, with -1 meaning unsupported.
 */
using System.Collections.Generic;
using System.Linq;
using JalraLia.NET.Common.Utils;
using BelsaZo;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.Utils.XBUtilModel;

namespace reWASDCommon.MacroCompilers
{
    public static partial class MacroCompiler
    {

        /// <summary>
        /// Adds every macro through the shared ref counters (macroCounter, currentMacroIndex,
        /// totalMacroSizeError) and slotMacroList, so the caller's state moves forward with each
        /// AddCustomMacrosToList call. Returns true only after all macros for the controller type
        /// were added.
        /// </summary>
        private static bool CompileEliteControllerSlotSwitch(ref REWASD_CONTROLLER_PROFILE controllerProfile, ControllerTypeEnum controllerType, ushort controllerIndexBitmask, ushort[] profileIds, byte varGlobal, ref uint currentVirtualGlobalButtonIndex, ref VirtualGlobalButtons virtualGlobalButtons, ref uint macroCounter, ref uint totalMacroSizeError, ref List<byte[]> slotMacroList, ref uint currentMacroIndex)
        {
            // Only XboxElite and XboxElite2 enter the body. Any other type falls through to the
            // trace below and returns false.
            switch (controllerType)
            {
                case ControllerTypeEnum.XboxElite:
                case ControllerTypeEnum.XboxElite2:
                    {
                        if (profileIds == null)
                        {
                            Tracer.TraceWrite("CompileEliteControllerSlotSwitch: ProfileIds is null");
                            return false;
                        }
                        // Indices 0 to 3 of profileIds are read below when building the per-slot
                        // blocks, so fewer than four entries is rejected. Extra entries are
                        // ignored.
                        if (profileIds.Length < 4)
                        {
                            Tracer.TraceWrite("CompileEliteControllerSlotSwitch: invalid ProfileIds length");
                            return false;
                        }
                        // All three virtual buttons are requested for both controller types, but
                        // only the ones matching the type are checked and used. 16 is the slot
                        // source for XboxElite; 18 and 19 are the two profile sources for
                        // XboxElite2. The same source numbers appear in
                        // GetPhysSlotStateFromController.
                        VirtualGlobalAnalogButton vSlot = virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.XboxButtonSlot, 0xAA, true);
                        VirtualGlobalAnalogButton vProfile0 = virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.XboxButtonProfile0, 0xAA, true);
                        VirtualGlobalAnalogButton vProfile1 = virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.XboxButtonProfile1, 0xAA, true);
                        if (controllerType == ControllerTypeEnum.XboxElite)
                        {
                            if (vSlot == null || !vSlot.IsValid())
                            {
                                Tracer.TraceWrite("CompileEliteControllerSlotSwitch: GetVirtualGlobalButton XboxButtonSlot SlotManager failed.");
                                return false;
                            }
                            // The loop macro for XboxElite copies source 16 into the vSlot virtual
                            // button and then holds the {20, 4, 0} command. A closing 0x06 command
                            // is appended after the size is known.
                            List<byte[]> compiledMacroList = new List<byte[]>
                            {
                                ProcessSourceButtonStateToDestination(16, vSlot.VirtualGlobalButtonIndex, controllerIndexBitmask, 0),
                                new byte[] { 20, 4, 0 },
                            };
                            // v is the byte count of everything added so far. It excludes the
                            // 3-byte 0x06 command that is appended next.
                            int v = XBUtils.GetListRangeElementsTotalSize(ref compiledMacroList, 0, compiledMacroList.Count);
                            // The offset is the negative length of the whole macro including its
                            // own 3 bytes, stored low byte first. For v = 10, x = -13 = 0xFFF3, so
                            // x1 = 0xF3 and x2 = 0xFF. The 0x06 command therefore refers back to
                            // the first byte of the macro.
                            int x = -(v + 3);
                            byte x1 = (byte)(x & 0xFF);
                            byte x2 = (byte)((x >> 8) & 0xFF);
                            compiledMacroList.Add(new byte[] { 0x06, x1, x2 });
                            var command = compiledMacroList.SelectMany(bytes => bytes).ToArray();
                            if (command.Length != 0)
                            {
                                byte[] commandLength = new byte[1];
                                // The loop macro is added with preset 0, name "skip" and a 1-byte
                                // commandLength buffer as the second array. This differs from the
                                // main switch macros further down.
                                if (!MacroCompiler.AddCustomMacrosToList(ref controllerProfile, ref macroCounter, 0, ref command, ref commandLength, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError,
                                    0, 0, 0, 0, 0, 0, 0, 0, 0xCA, 0, 0, 0, true, "skip"))
                                {
                                    Tracer.TraceWrite("CompileEliteControllerSlotSwitch: TotalMacroSizeError!");
                                    return false;
                                }
                            }
                        }
                        // XboxElite2 needs both profile virtual buttons. Either one being null or
                        // invalid aborts before anything is added for this type.
                        if (controllerType == ControllerTypeEnum.XboxElite2)
                        {
                            if (vProfile0 == null || !vProfile0.IsValid())
                            {
                                Tracer.TraceWrite("CompileEliteControllerSlotSwitch: GetVirtualGlobalButton XboxButtonProfile0 SlotManager failed.");
                                return false;
                            }
                            if (vProfile1 == null || !vProfile1.IsValid())
                            {
                                Tracer.TraceWrite("CompileEliteControllerSlotSwitch: GetVirtualGlobalButton XboxButtonProfile1 SlotManager failed.");
                                return false;
                            }
                            // Same loop layout as the XboxElite branch, but sources 18 and 19 are
                            // copied into two virtual buttons before the {20, 4, 0} hold and the
                            // back-offset command.
                            List<byte[]> compiledMacroList = new List<byte[]>
                            {
                                ProcessSourceButtonStateToDestination(18, vProfile0.VirtualGlobalButtonIndex, controllerIndexBitmask, 0),
                                ProcessSourceButtonStateToDestination(19, vProfile1.VirtualGlobalButtonIndex, controllerIndexBitmask, 0),
                                new byte[] { 20, 4, 0 },
                            };
                            int v = XBUtils.GetListRangeElementsTotalSize(ref compiledMacroList, 0, compiledMacroList.Count);
                            int x = -(v + 3);
                            byte x1 = (byte)(x & 0xFF);
                            byte x2 = (byte)((x >> 8) & 0xFF);
                            compiledMacroList.Add(new byte[] { 0x06, x1, x2 });
                            var command = compiledMacroList.SelectMany(bytes => bytes).ToArray();
                            if (command.Length != 0)
                            {
                                byte[] commandLength = new byte[1];
                                if (!MacroCompiler.AddCustomMacrosToList(ref controllerProfile, ref macroCounter, 0, ref command, ref commandLength, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError,
                                    0, 0, 0, 0, 0, 0, 0, 0, 0xCA, 0, 0, 0, true, "skip"))
                                {
                                    Tracer.TraceWrite("CompileEliteControllerSlotSwitch: TotalMacroSizeError!");
                                    return false;
                                }
                            }
                        }

                        //Get Global Phys Slot State
                        if (!InitGlobalPhysSlotState(ref controllerProfile, controllerType, controllerIndexBitmask, varGlobal, ref macroCounter, ref totalMacroSizeError, ref slotMacroList, ref currentMacroIndex))
                        {
                            // Reached when SetGlobalPhysSlotStateFromController yields no bytes or
                            // the init macro does not fit. The init macro fills varGlobal once
                            // before the main switch macro compares against it.
                            Tracer.TraceWrite("CompileSlotManagerProfile: InitGlobalPhysSlotState failed");
                            return false;
                        }

                        //single
                        string macroName = "";
                        // compiledMacroList2 is the main switch macro. It loads the stored global
                        // slot into local 157, refills the global if local 157 holds 0, reads the
                        // current slot into local 158, compares 157 with 158, copies 158 to the
                        // global, and ends with the per-slot profile blocks.
                        List<byte[]> compiledMacroList2 = new List<byte[]>();
                        // The 174 command on local 157 with value 0 is followed by a 6 group. That
                        // group's two trailing bytes are patched below with the length of the
                        // block that follows it, cmdSetGlobalPhysSlotState.
                        byte[] cmdCheckGlobalSingle = {
                                174, (byte)157, 0, 0,
                                (byte)3, 0, (byte)6, 0, 0
                            };

                        // Uses local 157 as scratch while reading the slot. The result is built
                        // here a second time, separately from the init macro, because its length
                        // is needed for the patch.
                        byte[] cmdSetGlobalPhysSlotState = SetGlobalPhysSlotStateFromController(controllerType, controllerIndexBitmask, varGlobal, 157);
                        if (cmdSetGlobalPhysSlotState.Length == 0)
                        {
                            Tracer.TraceWrite("CompileSlotManagerProfile: SetGlobalPhysSlotStateFromController failed");
                            return false;
                        }
                        // The length is written low byte first into the last two bytes. A 30-byte
                        // block gives 30, 0; a 300-byte block gives 44, 1. The length includes the
                        // trailing zero byte that SetGlobalPhysSlotStateFromController appends.
                        cmdCheckGlobalSingle[cmdCheckGlobalSingle.Length - 2] = (byte)((cmdSetGlobalPhysSlotState.Length) % 256);
                        cmdCheckGlobalSingle[cmdCheckGlobalSingle.Length - 1] = (byte)((cmdSetGlobalPhysSlotState.Length) / 256);

                        // SetVarGlobalToLocal must come before the check, since
                        // cmdCheckGlobalSingle tests local 157.
                        compiledMacroList2.Add(SetVarGlobalToLocal(varGlobal, 157, 8));
                        compiledMacroList2.Add(cmdCheckGlobalSingle);
                        compiledMacroList2.Add(cmdSetGlobalPhysSlotState);

                        //local
                        byte[] cmdGetLocalPhysSlotState = GetPhysSlotStateFromController(controllerType, controllerIndexBitmask, 158);
                        // Reads the live slot into local 158, separately from 157, so the two can
                        // be compared by cmdCheckLocalSingle. The same bytes are reused in
                        // compiledMacroList3.
                        if (cmdGetLocalPhysSlotState.Length == 0)
                        {
                            Tracer.TraceWrite("CompileSlotManagerProfile: GetPhysSlotStateFromController failed");
                            return false;
                        }
                        compiledMacroList2.Add(cmdGetLocalPhysSlotState);

                        // A 189 command on locals 157 and 158, then a 6 group whose count 1 covers
                        // the single zero byte after it, then a 182 command on 157 and 158.
                        byte[] cmdCheckLocalSingle = {
                            189, (byte)157, (byte)158, (byte)3,
                            0, (byte)6, (byte)1, (byte)0,
                            0, (byte)182, (byte)157, (byte)158
                        };
                        compiledMacroList2.Add(cmdCheckLocalSingle);

                        //SetPhysSlotFromLocal
                        compiledMacroList2.Add(SetVarLocalToGlobal(varGlobal, 158));

                        //Physical SwitchSlots Commands
                        byte[] cmdSetSlotProfile = {
                                174, (byte)158, 1, 0,
                                (byte)3, 0, (byte)6, 13, 0, 231, (byte)(profileIds[1]%256), (byte)(profileIds[1]/256), 231, (byte)(profileIds[2]%256), (byte)(profileIds[2]/256), 231, (byte)(profileIds[3]%256), (byte)(profileIds[3]/256), 230, (byte)(profileIds[0]%256), (byte)(profileIds[0]/256), 0,
                                174, (byte)158, 2, 0,
                                (byte)3, 0, (byte)6, 13, 0, 231, (byte)(profileIds[0]%256), (byte)(profileIds[0]/256), 231, (byte)(profileIds[2]%256), (byte)(profileIds[2]/256), 231, (byte)(profileIds[3]%256), (byte)(profileIds[3]/256), 230, (byte)(profileIds[1]%256), (byte)(profileIds[1]/256), 0,
                                174, (byte)158, 3, 0,
                                (byte)3, 0, (byte)6, 13, 0, 231, (byte)(profileIds[0]%256), (byte)(profileIds[0]/256), 231, (byte)(profileIds[1]%256), (byte)(profileIds[1]/256), 231, (byte)(profileIds[3]%256), (byte)(profileIds[3]/256), 230, (byte)(profileIds[2]%256), (byte)(profileIds[2]/256), 0,
                                174, (byte)158, 4, 0,
                                (byte)3, 0, (byte)6, 12, 0, 231, (byte)(profileIds[0]%256), (byte)(profileIds[0]/256), 231, (byte)(profileIds[1]%256), (byte)(profileIds[1]/256), 231, (byte)(profileIds[2]%256), (byte)(profileIds[2]/256), 230, (byte)(profileIds[3]%256), (byte)(profileIds[3]/256), 0
                            };
                        // cmdSetSlotProfile holds four blocks, one per slot value 1 to 4 in local
                        // 158. Each block starts with a 174 test on 158 and a 6 group. It then
                        // lists the other three profile IDs after 231 and that slot's own ID after
                        // 230, ending with a zero byte. For slot 2, 231 carries IDs 0, 2 and 3,
                        // and 230 carries ID 1. Each ID is split low byte then high byte, so ID
                        // 300 becomes 44, 1. In blocks 1 to 3, the count 13 equals the bytes that
                        // follow the 6 group: three 3-byte 231 entries, one 3-byte 230 entry and
                        // the zero.
                        compiledMacroList2.Add(cmdSetSlotProfile);

                        // The flattened array concatenates the pieces in list order. Reordering
                        // the Add calls above would break the lengths patched into the preceding
                        // commands.
                        var compiledMacro2 = compiledMacroList2.SelectMany(x => x).ToArray();

                        List<byte[]> compiledMacroList3 = new List<byte[]>();
                        // compiledMacroList3 is used only as the second array for the XboxElite2
                        // Profile0 macro. It starts with {0x14, 0x1E, 0x00} and then repeats the
                        // global-to-157 load and the slot read into 158.
                        compiledMacroList3.Add(new byte[] { 0x14, 0x1e, 0x00 });
                        compiledMacroList3.Add(SetVarGlobalToLocal(varGlobal, 157, 8));
                        compiledMacroList3.Add(cmdGetLocalPhysSlotState);
                        // Same compare layout as cmdCheckLocalSingle up to its single zero byte,
                        // without the trailing 182 command.
                        compiledMacroList3.Add(new byte[] { 0xBD, 0x9D, 0x9E, 0x03, 0x00, 0x06, 0x01, 0x00, 0x00 });
                        // Local 0x21 (33) is set with value 0 by a 0x96 command. The next three
                        // commands test 157 against 2, test 158 against 1, and test 33 against 2.
                        compiledMacroList3.Add(new byte[] { 0x96, 0x21, 0x00, 0x00 });
                        // The 6 group's count 4 equals the 4-byte 0x98 command on local 33 that
                        // follows. The same layout repeats for local 158 below.
                        compiledMacroList3.Add(new byte[] { 0xAE, 0x9D, 0x02, 0x00, 0x03, 0x00, 
                            0x06, 0x04, 0x00, 0x98, 0x21, 0x01, 0x00 });
                        compiledMacroList3.Add(new byte[] { 0xAE, 0x9E, 0x01, 0x00, 0x03, 0x00, 
                            0x06, 0x04, 0x00, 0x98, 0x21, 0x01, 0x00 });
                        // After this check on local 33, the sequence ends the same way as
                        // compiledMacroList2: copy 158 to the global, then the per-slot profile
                        // blocks.
                        compiledMacroList3.Add(new byte[] { 0xAE, 0x21, 0x02, 0x00, 0x01, 0x00, 0x00 });
                        compiledMacroList3.Add(SetVarLocalToGlobal(varGlobal, 158));
                        compiledMacroList3.Add(cmdSetSlotProfile);

                        var compiledMacro3 = compiledMacroList3.SelectMany(x => x).ToArray();

                        if (controllerType == ControllerTypeEnum.XboxElite)
                        {
                            // The preset is the virtual button index plus one; an index of 5 gives
                            // preset 6. It is non-zero, unlike the 0 passed for the "skip" loop
                            // macros. For XboxElite the main macro is passed as both arrays.
                            ushort macroPreset = (ushort)(vSlot.VirtualGlobalButtonIndex + 1);
                            if (!MacroCompiler.AddCustomMacrosToList(ref controllerProfile, ref macroCounter, 0, ref compiledMacro2, ref compiledMacro2, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError,
                                macroPreset, 0, 0, 0, 0, 0, 0, 0,
                                0xCA, 0, 0, 0, true, macroName))
                            {
                                Tracer.TraceWrite("CompileEliteControllerSlotSwitch: TotalMacroSizeError!");
                                return false;
                            }
                            Tracer.TraceWrite("CompileEliteControllerSlotSwitch: XboxElite compile success");
                        }
                        if (controllerType == ControllerTypeEnum.XboxElite2)
                        {
                            ushort macroPreset = (ushort)(vProfile0.VirtualGlobalButtonIndex + 1);
                            // For XboxElite2 the Profile0 trigger pairs compiledMacro2 with
                            // compiledMacro3. The Profile1 trigger below passes compiledMacro2
                            // twice, so two macros are added for this type.
                            if (!MacroCompiler.AddCustomMacrosToList(ref controllerProfile, ref macroCounter, 0, ref compiledMacro2, ref compiledMacro3, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError,
                                macroPreset, 0, 0, 0, 0, 0, 0, 0,
                                0xCA, 0, 0, 0, true, macroName))
                            {
                                Tracer.TraceWrite("CompileEliteControllerSlotSwitch: TotalMacroSizeError!");
                                return false;
                            }
                            macroPreset = (ushort)(vProfile1.VirtualGlobalButtonIndex + 1);
                            if (!MacroCompiler.AddCustomMacrosToList(ref controllerProfile, ref macroCounter, 0, ref compiledMacro2, ref compiledMacro2, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError,
                                macroPreset, 0, 0, 0, 0, 0, 0, 0,
                                0xCA, 0, 0, 0, true, macroName))
                            {
                                Tracer.TraceWrite("CompileEliteControllerSlotSwitch: TotalMacroSizeError!");
                                return false;
                            }
                            Tracer.TraceWrite("CompileEliteControllerSlotSwitch: XboxElite2 compile success");
                        }
                        return true;
                    }
            }
            // Also reached for any controller type not listed in the switch. In that case nothing
            // is added and the ref state is unchanged.
            Tracer.TraceWrite("CompileEliteControllerSlotSwitch: invalid ControllerType");
            return false;
        }

        /// <summary>
        /// Returns the bytes that read the current slot into varLocal. The controller bitmask is
        /// embedded low byte then high byte. Returns an empty array for types other than XboxElite
        /// and XboxElite2, and callers treat empty as failure.
        /// </summary>
        private static byte[] GetPhysSlotStateFromController(ControllerTypeEnum controllerType, ushort controllerIndexBitmask, byte varLocal)
        {
            List<byte[]> compiledMacroList = new List<byte[]>();
            if (controllerType == ControllerTypeEnum.XboxElite)
            {
                // A 30 command on source 16, then a 0 and a 7-byte count covering the next 150
                // group (4 bytes) and 6 group (3 bytes). It is followed by a 4-byte count covering
                // the last 150 group. The two 150 groups carry varLocal with values 1 and 2.
                byte[] prepareSlot = new byte[] {
                        30,
                        (byte)(controllerIndexBitmask%256),(byte)(controllerIndexBitmask/256),
                        16,
                        0,7,0,
                        150,varLocal,1,0,
                        6,4,0,
                        150,varLocal,2,0
                    };
                compiledMacroList.Add(prepareSlot);
            }
            if (controllerType == ControllerTypeEnum.XboxElite2)
            {
                // The last two bytes of prepareSlot are placeholders, patched below with the
                // length of getElite2Slot.
                byte[] prepareSlot = new byte[] {
                        30,
                        (byte)(controllerIndexBitmask%256),(byte)(controllerIndexBitmask/256),
                        19,
                        0,0,0,
                    };
                // Mirrors the XboxElite layout on source 18 with values 1 and 2. It ends with a 6
                // group whose zero length is patched to skip useElite2Slot.
                byte[] getElite2Slot = new byte[] {
                        30,
                        (byte)(controllerIndexBitmask%256),(byte)(controllerIndexBitmask/256),
                        18,
                        0,7,0,
                        150,varLocal,1,0,
                        6,4,0,
                        150,varLocal,2,0,
                        6,0,0
                    };
                // The same layout as getElite2Slot on source 18, with values 3 and 4 for varLocal.
                byte[] useElite2Slot = new byte[] {
                        30,
                        (byte)(controllerIndexBitmask%256), (byte)(controllerIndexBitmask/256),
                        18,
                        0,7,0,
                        150,varLocal,3,0,
                        6,4,0,
                        150,varLocal,4,0
                    };
                // getElite2Slot is 21 bytes, so prepareSlot ends with 21, 0. Patching
                // getElite2Slot afterwards does not change its length, so the order of these
                // patches does not matter.
                prepareSlot[prepareSlot.Length - 2] = (byte)((getElite2Slot.Length) % 256);
                prepareSlot[prepareSlot.Length - 1] = (byte)((getElite2Slot.Length) / 256);

                // useElite2Slot is 18 bytes, so getElite2Slot ends with 18, 0. The whole
                // XboxElite2 sequence is 7 + 21 + 18 = 46 bytes.
                getElite2Slot[getElite2Slot.Length - 2] = (byte)((useElite2Slot.Length) % 256);
                getElite2Slot[getElite2Slot.Length - 1] = (byte)((useElite2Slot.Length) / 256);

                compiledMacroList.Add(prepareSlot);
                compiledMacroList.Add(getElite2Slot);
                compiledMacroList.Add(useElite2Slot);
            }

            return compiledMacroList.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Registers the global slot read as its own "skip" macro with preset 0, using local 157 as
        /// scratch. Returns false when the controller type yields no bytes (without tracing) or
        /// when AddCustomMacrosToList fails.
        /// </summary>
        private static bool InitGlobalPhysSlotState(ref REWASD_CONTROLLER_PROFILE controllerProfile, ControllerTypeEnum controllerType, ushort controllerIndexBitmask, byte varGlobal, ref uint macroCounter, ref uint totalMacroSizeError, ref List<byte[]> slotMacroList, ref uint currentMacroIndex)
        {
            //global
            byte[] cmdSetGlobalPhysSlotState = SetGlobalPhysSlotStateFromController(controllerType, controllerIndexBitmask, varGlobal, 157);
            if (cmdSetGlobalPhysSlotState.Length != 0)
            {
                byte[] commandLength = new byte[1];
                if (!MacroCompiler.AddCustomMacrosToList(ref controllerProfile, ref macroCounter, 0, ref cmdSetGlobalPhysSlotState, ref commandLength, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError,
                    0, 0, 0, 0, 0, 0, 0, 0, 0xCA, 0, 0, 0, true, "skip"))
                {
                    Tracer.TraceWrite("CompileEliteControllerSlotSwitch: TotalMacroSizeError!");
                    return false;
                }
                return true;
            }
            return false;
        }


        /// <summary>
        /// Appends a copy from varLocal into varGlobal and one zero byte after the slot read. If
        /// the read is empty, nothing is added and an empty array is returned, which callers treat
        /// as failure.
        /// </summary>
        private static byte[] SetGlobalPhysSlotStateFromController(ControllerTypeEnum controllerType, ushort controllerIndexBitmask, byte varGlobal, byte varLocal)
        {
            List<byte[]> compiledMacroList = new List<byte[]>();
            byte[] cmdGetPhysSlotState = GetPhysSlotStateFromController(controllerType, controllerIndexBitmask, varLocal);
            if (cmdGetPhysSlotState.Length != 0)
            {
                compiledMacroList.Add(cmdGetPhysSlotState);
                compiledMacroList.Add(MacroCompiler.SetVarLocalToGlobal(varGlobal, varLocal));
                compiledMacroList.Add(new byte[1]);
            }
            return compiledMacroList.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// A button is valid when it maps to a non-negative index for the given virtual type.
        /// </summary>
        public static bool IsVirtualGamepadDigitalButtonValid(GamepadButton button, uint virtualType = 1)
        {
            return (GetVirtualGamepadDigitalButtonIndex(button, virtualType) != -1);
        }

        /// <summary>
        /// An unsupported button yields 255, since the -1 result is cast to byte. Check
        /// IsVirtualGamepadDigitalButtonValid first when that matters.
        /// </summary>
        public static byte GetVirtualGamepadDigitalButton(GamepadButton button, uint virtualType = 1)
        {
            return (byte)GetVirtualGamepadDigitalButtonIndex(button, virtualType);
        }

        /// <summary>
        /// BUTTON_1 to BUTTON_12 map to 0 to 11, triggers to 26 and 27, and the D-pad to 28 to 31.
        /// Any button not listed here returns -1.
        /// </summary>
        private static int GetVirtualGamepadDigitalButtonIndex(GamepadButton button, uint virtualType = 1)
        {
            bool valid = false;
            int index = -1;
            switch (button)
            {
                case GamepadButton.BUTTON_1:
                    index = 0;
                    valid = true;
                    break;
                case GamepadButton.BUTTON_2:
                    index = 1;
                    valid = true;
                    break;
                case GamepadButton.BUTTON_3:
                    index = 2;
                    valid = true;
                    break;
                case GamepadButton.BUTTON_4:
                    index = 3;
                    valid = true;
                    break;
                case GamepadButton.BUTTON_5:
                    index = 4;
                    valid = true;
                    break;
                case GamepadButton.BUTTON_6:
                    index = 5;
                    valid = true;
                    break;
                case GamepadButton.BUTTON_7:
                    index = 6;
                    valid = true;
                    break;
                case GamepadButton.BUTTON_8:
                    index = 7;
                    valid = true;
                    break;
                case GamepadButton.BUTTON_9:
                    index = 8;
                    valid = true;
                    break;
                case GamepadButton.BUTTON_10:
                    index = 9;
                    valid = true;
                    break;
                case GamepadButton.BUTTON_11:
                    index = 10;
                    valid = true;
                    break;
                case GamepadButton.BUTTON_12:
                    index = 11;
                    valid = true;
                    // Virtual types 23 and 24 reject index 11 for BUTTON_12.
                    if (virtualType == 23 || virtualType == 24)
                        valid = false;//12 button is not supported
                    break;
                case GamepadButton.BTN_DPAD_UP:
                    index = 28;
                    valid = true;
                    break;
                case GamepadButton.BTN_DPAD_DOWN:
                    index = 29;
                    valid = true;
                    break;
                case GamepadButton.BTN_DPAD_LEFT:
                    index = 30;
                    valid = true;
                    break;
                case GamepadButton.BTN_DPAD_RIGHT:
                    index = 31;
                    valid = true;
                    break;
                case GamepadButton.BTN_LEFT_TRIGGER:
                    index = 26;
                    valid = true;
                    break;
                case GamepadButton.BTN_RIGHT_TRIGGER:
                    index = 27;
                    valid = true;
                    break;
                case GamepadButton.BTN_TRACKPAD_1_CLICK:
                    // The trackpad click shares index 11 with BUTTON_12. Virtual type 48 rejects
                    // it, while types 23 and 24 still accept it.
                    index = 11;
                    valid = true;
                    if (virtualType == 48)
                        valid = false;
                    break;

            }

            if (valid)
                return index;

            return -1;
        }

        /// <summary>
        /// Passes false as the fifth argument to GetGamepadButtonIndex and treats -1 as invalid.
        /// </summary>
        public static bool IsGamepadButtonIndexValid(GamepadButton button, ControllerTypeEnum controllerType, bool isTiltMode = false, bool onlyHardware = false)
        {
            return (GetGamepadButtonIndex(button, controllerType, isTiltMode, onlyHardware, false) != -1);
        }
    }
}
