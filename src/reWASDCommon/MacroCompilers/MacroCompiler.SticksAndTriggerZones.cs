/*
 * Compiles controller remap settings into byte-array macros for three cases: sticks with optional
 * gyro or tilt across all layers, the two analog trigger zones, and the ten DualShock3
 * pressure-sensitive buttons. Each method builds a list of byte arrays and closes it with a fixed
 * three-byte entry and a backward jump whose offset reaches the first byte. It then flattens the
 * list and passes it to AddCustomMacrosToList. The ref counters (button index, macro counter,
 * macro index, size error) and slotMacroList are shared, so call order across methods affects the
 * values each one sees. Any failed lookup or failed add traces a message and returns false.
 */
using JalraLia.NET.Common.Utils;
using reWASDCommon.Infrastructure.Enums;
using BelsaZo;
using System;
using System.Collections.Generic;
using System.Linq;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtilModel;

namespace reWASDCommon.MacroCompilers
{
    public static partial class MacroCompiler
    {
        #region Gamepads

        #region Thumbsticks And Gyro

        /// <summary>
        /// Builds one macro that, for every layer, emits a reset block plus a shift block for that
        /// layer's virtual left, right, optional additional and optional gyro or tilt stick. While
        /// walking the layers it sorts layer indexes into lists of convert, inherit and flick
        /// cases. After the loop, each list is compiled into a special-mode entry. Returns false if
        /// a virtual button lookup fails or the finished macro can't be added. Nothing reaches
        /// controllerProfile before the final add.
        /// </summary>
        private static bool CompileGamepadSticksAndGyroVirtualGlobalButtonManager(int layerTotal, ref uint currentVirtualGlobalButtonIndex, MainXBBindingCollection bindingCollection, ref VirtualGlobalButtons virtualGlobalButtons, ControllerTypeEnum controllerType, byte controllerIndex, 
            ref JALRALIA_KERNEL_REMAP[,] remap, ref REWASD_CONTROLLER_PROFILE controllerProfile, ref uint macroCounter, ref uint totalMacroSizeError, ref List<byte[]> slotMacroList, ref uint currentMacroIndex) {
            // One bit per controller slot. For example, controllerIndex 2 gives 0x0004, which is
            // later written as the bytes 4, 0.
            ushort controllerIndexBitmask = (ushort)(1 << controllerIndex);
            var macroList = new List<byte[]>();
            // These lists collect layer indexes (0 = main, n = shift n) for each special mode.
            // They are only consumed after the loop, so every layer is classified before any
            // special-mode entry is compiled.
            var convertVirtualLeftStickShifts = new List<int>();
            var convertVirtualRightStickShifts = new List<int>();
            var convertVirtualLeftStickUpDownLeftRightShifts = new List<int>();
            var convertVirtualRightStickUpDownLeftRightShifts = new List<int>();
            // The additional-stick inherit list is filled for any controller type, but it is
            // compiled only when isFlydigiApex2 is true.
            var inheritVirtualLeftStickShifts = new List<int>();
            var inheritVirtualRightStickShifts = new List<int>();
            var inheritVirtualAdditionalStickShifts = new List<int>();
            var flickLeftStickShifts = new List<int>();
            var flickLeftStickBoundShifts = new List<int>();
            var flickRightStickBoundShifts = new List<int>();
            var flickAdditionalStickBoundShifts = new List<int>();

            // Tilt mode and the gyro-or-tilt flag are read once, from the main collection and all
            // shift collections together. Every layer therefore gets the same gyro or tilt button
            // kind, even a layer whose own group has no virtual mapping.
            bool isTiltMode = bindingCollection.GyroTiltDirectionalGroup.IsTiltMode;
            var virtualGlobalAnalogButtonsInParallelProcess = new List<VirtualGlobalAnalogButton>();
            bool isGyroOrTilt = bindingCollection.GyroTiltDirectionalGroup.IsAnyDirectionVirtualMappingPresent || bindingCollection.ShiftXBBindingCollections.Any(col => col.GyroTiltDirectionalGroup.IsAnyDirectionVirtualMappingPresent);

            // On this controller type a third, additional stick gets its own virtual button and
            // shift entry in every layer.
            bool isFlydigiApex2 = controllerType.IsFlydigiApex2();

            // layerTotal is supplied by the caller and isn't checked against remap's second
            // dimension or against ShiftXBBindingCollections. Shift lookups below guard the list
            // bound themselves and fall back to null or to main when it is exceeded.
            for (int layerIndex = 0; layerIndex < layerTotal; layerIndex++) {
                // The list is reused across layers, so it must be cleared first. Otherwise the
                // reset macro for layer n would also cover the buttons of earlier layers.
                virtualGlobalAnalogButtonsInParallelProcess.Clear();
                // currentVirtualGlobalButtonIndex is passed by ref to every request. Changing the
                // order of these requests (left, right, additional, gyro or tilt) can change the
                // counter value each request sees.
                var virtualGlobalLeftStick = virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.LeftStick, (byte)layerIndex, true);
                var virtualGlobalRightStick = virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.RightStick, (byte)layerIndex, true);
                // A null or invalid button aborts the whole method before anything is added to the
                // profile. The bytes already collected in macroList are discarded.
                if (virtualGlobalLeftStick is null || !virtualGlobalLeftStick.IsValid() || virtualGlobalRightStick is null || !virtualGlobalRightStick.IsValid()) {
                    Tracer.TraceWrite("CompileGamepadVirtualGlobalButtonManager: GetVirtualGlobalButton failed", false);
                    return false;
                }
                virtualGlobalAnalogButtonsInParallelProcess.Add(virtualGlobalLeftStick);
                virtualGlobalAnalogButtonsInParallelProcess.Add(virtualGlobalRightStick);

                // The additional stick stays null unless isFlydigiApex2. The same flag guards its
                // only later use, in the shift part.
                VirtualGlobalAnalogButton virtualGlobalAdditionalStick = null;
                if (isFlydigiApex2) {
                    virtualGlobalAdditionalStick = virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.AdditionalStick, (byte)layerIndex, true);
                    if (virtualGlobalAdditionalStick is null || !virtualGlobalAdditionalStick.IsValid()) {
                        Tracer.TraceWrite("CompileGamepadVirtualGlobalButtonManager: GetVirtualGlobalButton failed", false);
                        return false;
                    }
                    virtualGlobalAnalogButtonsInParallelProcess.Add(virtualGlobalAdditionalStick);
                }

                VirtualGlobalAnalogButton virtualGlobalGyroCentered = null;
                if (isGyroOrTilt) {
                    // Tilt and gyro are mutually exclusive per call. isTiltMode picks which enum
                    // is requested, and the result is stored under one variable used by both shift
                    // entries below.
                    virtualGlobalGyroCentered = isTiltMode ? virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.Tilt, (byte)layerIndex, true) : virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.Gyro, (byte)layerIndex, true);
                    if (virtualGlobalGyroCentered is null || !virtualGlobalGyroCentered.IsValid()) {
                        Tracer.TraceWrite("CompileGamepadVirtualGlobalButtonManager: GetVirtualGlobalButton failed", false);
                        return false;
                    }
                    virtualGlobalAnalogButtonsInParallelProcess.Add(virtualGlobalGyroCentered);
                }

                //reset
                byte[] resetRequestStart = new byte[] { 0xD0, 0x0A, 0x00, 0x00, 0x00 };
                // Request header for this layer. Its third byte is the layer index, and its last
                // two bytes are patched below with the length of the reset block.
                byte[] resetRequestMain = new byte[] { 0xD0, 0x01, (byte)layerIndex, 0x00, 0x00 };
                // Produces the reset bytes for exactly the buttons gathered for this layer: two,
                // three or four entries depending on Apex2 and gyro or tilt.
                var resetMacro = CompileVirtualGlobalAnalogButtonReset(ref virtualGlobalAnalogButtonsInParallelProcess);
                // The three-byte tail appended after the reset bytes begins with 6. Its two zero
                // bytes are patched below with the shift part's length, so execution can skip over
                // the shift part.
                byte[] resetMacroStart = new List<byte[]> { resetMacro, new byte[] { 6, 0x00, 0x00 } }.SelectMany(x => x).ToArray();

                //CompileConvertVirtualThumbstick
                if (IsVirtualStickConvertToVirtual(layerIndex, remap[controllerIndex, layerIndex].Gamepad.LeftStickX, remap[controllerIndex, layerIndex].Gamepad.LeftStickY, bindingCollection.LeftStickDirectionalGroup, (layerIndex > 0 && layerIndex - 1 < bindingCollection.ShiftXBBindingCollections.Count) ? bindingCollection.ShiftXBBindingCollections[layerIndex - 1].LeftStickDirectionalGroup : null)) {
                    // The diagonal choice comes from the shift group when one exists, otherwise
                    // from the main group. Diagonal layers are compiled as four separate
                    // per-direction entries after the loop; non-diagonal layers as one whole-stick
                    // entry.
                    var diagonalDirection = (layerIndex > 0 && layerIndex - 1 < bindingCollection.ShiftXBBindingCollections.Count) ? bindingCollection.ShiftXBBindingCollections[layerIndex - 1].LeftStickDirectionalGroup.IsDiagonalDirections : bindingCollection.LeftStickDirectionalGroup.IsDiagonalDirections;
                    // For SNES controllers the diagonal setting is ignored, so every converting
                    // layer goes to the whole-stick list.
                    if (controllerType.IsSNES()) {
                        diagonalDirection = false;
                    }
                    if (!diagonalDirection) {
                        convertVirtualLeftStickShifts.Add(layerIndex);
                    } else {
                        convertVirtualLeftStickUpDownLeftRightShifts.Add(layerIndex);
                    }
                }
                // Steam controllers skip all right-stick classification here, and the right-stick
                // special-mode entries after the loop are skipped for them too.
                if (!controllerType.IsSteam()) {
                    if (IsVirtualStickConvertToVirtual(layerIndex, remap[controllerIndex, layerIndex].Gamepad.RightStickX, remap[controllerIndex, layerIndex].Gamepad.RightStickY, bindingCollection.RightStickDirectionalGroup, (layerIndex > 0 && layerIndex - 1 < bindingCollection.ShiftXBBindingCollections.Count) ? bindingCollection.ShiftXBBindingCollections[layerIndex - 1].RightStickDirectionalGroup : null)) {
                        var diagonalDirection = (layerIndex > 0 && layerIndex - 1 < bindingCollection.ShiftXBBindingCollections.Count) ? bindingCollection.ShiftXBBindingCollections[layerIndex - 1].RightStickDirectionalGroup.IsDiagonalDirections : bindingCollection.RightStickDirectionalGroup.IsDiagonalDirections;
                        if (controllerType.IsSNES()) {
                            diagonalDirection = false;
                        }
                        if (!diagonalDirection) {
                            convertVirtualRightStickShifts.Add(layerIndex);
                        } else {
                            convertVirtualRightStickUpDownLeftRightShifts.Add(layerIndex);
                        }
                    }
                }

                //CompileInheritJoystickMainVirtualBrick
                if (IsVirtualStickInheritFromMainToShift(controllerType, layerIndex, bindingCollection.LeftStickDirectionalGroup, (layerIndex > 0 && layerIndex - 1 < bindingCollection.ShiftXBBindingCollections.Count) ? bindingCollection.ShiftXBBindingCollections[layerIndex - 1].LeftStickDirectionalGroup : null)) {
                    inheritVirtualLeftStickShifts.Add(layerIndex);
                }
                if (!controllerType.IsSteam()) {
                    if (IsVirtualStickInheritFromMainToShift(controllerType, layerIndex, bindingCollection.RightStickDirectionalGroup, (layerIndex > 0 && layerIndex - 1 < bindingCollection.ShiftXBBindingCollections.Count) ? bindingCollection.ShiftXBBindingCollections[layerIndex - 1].RightStickDirectionalGroup : null)) {
                        inheritVirtualRightStickShifts.Add(layerIndex);
                    }
                }
                // This check also runs for controllers without an additional stick. Its result
                // only matters when isFlydigiApex2.
                if (IsVirtualStickInheritFromMainToShift(controllerType, layerIndex, bindingCollection.AdditionalStickDirectionalGroup, (layerIndex > 0 && layerIndex - 1 < bindingCollection.ShiftXBBindingCollections.Count) ? bindingCollection.ShiftXBBindingCollections[layerIndex - 1].AdditionalStickDirectionalGroup : null)) {
                    inheritVirtualAdditionalStickShifts.Add(layerIndex);
                }

                //CompileFlickStickMMYYY
                if (IsFlickStickInheritFromMainToShift(controllerType, layerIndex, bindingCollection.LeftStickDirectionalGroup, (layerIndex > 0 && layerIndex - 1 < bindingCollection.ShiftXBBindingCollections.Count) ? bindingCollection.ShiftXBBindingCollections[layerIndex - 1].LeftStickDirectionalGroup : null)) {
                    if (bindingCollection.LeftStickDirectionalGroup.IsBoundToFlickStick) {
                        flickLeftStickBoundShifts.Add(layerIndex);
                    }
                } else if (layerIndex > 0 && layerIndex - 1 < bindingCollection.ShiftXBBindingCollections.Count && bindingCollection.ShiftXBBindingCollections[layerIndex - 1].LeftStickDirectionalGroup.IsBoundToFlickStick) {
                    flickLeftStickBoundShifts.Add(layerIndex);
                }
                if (!controllerType.IsSteam()) {
                    if (IsFlickStickInheritFromMainToShift(controllerType, layerIndex, bindingCollection.RightStickDirectionalGroup, (layerIndex > 0 && layerIndex - 1 < bindingCollection.ShiftXBBindingCollections.Count) ? bindingCollection.ShiftXBBindingCollections[layerIndex - 1].RightStickDirectionalGroup : null)) {
                        // Unlike the left stick, an inherited right-stick flick also adds the
                        // layer to the right-stick inherit list. A layer that passed the earlier
                        // inherit check is therefore added a second time.
                        inheritVirtualRightStickShifts.Add(layerIndex);
                        if (bindingCollection.RightStickDirectionalGroup.IsBoundToFlickStick) {
                            flickRightStickBoundShifts.Add(layerIndex);
                        }
                    } else if (!controllerType.IsSteam()) {
                        if (layerIndex > 0 && layerIndex - 1 < bindingCollection.ShiftXBBindingCollections.Count && bindingCollection.ShiftXBBindingCollections[layerIndex - 1].RightStickDirectionalGroup.IsBoundToFlickStick) {
                            flickRightStickBoundShifts.Add(layerIndex);
                        }
                    }
                }
                // An inherited additional-stick flick always adds the layer to the additional
                // inherit list. It is recorded as flick-bound only for Apex2 with a main flick
                // binding.
                if (IsFlickStickInheritFromMainToShift(controllerType, layerIndex, bindingCollection.AdditionalStickDirectionalGroup, (layerIndex > 0 && layerIndex - 1 < bindingCollection.ShiftXBBindingCollections.Count) ? bindingCollection.ShiftXBBindingCollections[layerIndex - 1].AdditionalStickDirectionalGroup : null)) {
                    inheritVirtualAdditionalStickShifts.Add(layerIndex);
                    if (isFlydigiApex2 && bindingCollection.AdditionalStickDirectionalGroup.IsBoundToFlickStick) {
                        flickAdditionalStickBoundShifts.Add(layerIndex);
                    }
                } else if (isFlydigiApex2) {
                    if (layerIndex > 0 && layerIndex - 1 < bindingCollection.ShiftXBBindingCollections.Count && bindingCollection.ShiftXBBindingCollections[layerIndex - 1].AdditionalStickDirectionalGroup.IsBoundToFlickStick) {
                        flickAdditionalStickBoundShifts.Add(layerIndex);
                    }
                }

                // Each shift entry is five bytes: a leading 90, two zero bytes, then the button
                // index little-endian. For example, index 300 becomes 44, 1.
                var ShiftVirtualLeftStick = new byte[] { 90, 0x00, 0x00, (byte)(virtualGlobalLeftStick.VirtualGlobalButtonIndex % 256), (byte)(virtualGlobalLeftStick.VirtualGlobalButtonIndex / 256) };
                var ShiftVirtualRightStick = new byte[] { 90, 0x00, 0x00, (byte)(virtualGlobalRightStick.VirtualGlobalButtonIndex % 256), (byte)(virtualGlobalRightStick.VirtualGlobalButtonIndex / 256) };
                // The entry order (left, right, additional, then gyro or tilt) follows the order
                // in which the buttons were requested above.
                var shiftList = new List<byte[]> { ShiftVirtualLeftStick, ShiftVirtualRightStick };
                if (isFlydigiApex2) {
                    var ShiftVirtualAdditionalStick = new byte[] { 90, 0x00, 0x00, (byte)(virtualGlobalAdditionalStick.VirtualGlobalButtonIndex % 256), (byte)(virtualGlobalAdditionalStick.VirtualGlobalButtonIndex / 256) };
                    shiftList.Add(ShiftVirtualAdditionalStick);
                }

                // In tilt mode a 23-byte entry goes first. It carries the controller bitmask, XLow
                // and the tilt button index, each little-endian. A five-byte entry of the same
                // shape as the stick entries comes after it.
                if (isGyroOrTilt) {
                    //CompileSaveGyroCenter
                    if (isTiltMode) {
                        shiftList.Add(new byte[] { 44, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), 83, 84, 222, 83, 84, 82, 170, 82,
                                                     (byte)(bindingCollection.GyroTiltDirectionalGroup.XLow % 256), (byte)(bindingCollection.GyroTiltDirectionalGroup.XLow / 256), 8, 0x00, 91, 0x00, 0x00,
                                                     (byte)(virtualGlobalGyroCentered.VirtualGlobalButtonIndex % 256), (byte)(virtualGlobalGyroCentered.VirtualGlobalButtonIndex / 256), 6, 5, 0x00 });
                    }
                    // The gyro and tilt cases both end with this five-byte entry for the centered
                    // button.
                    shiftList.Add(new byte[] { 90, 0x00, 0x00, (byte)(virtualGlobalGyroCentered.VirtualGlobalButtonIndex % 256), (byte)(virtualGlobalGyroCentered.VirtualGlobalButtonIndex / 256) });
                }

                // The shift part length drives the jump patched below. Two sticks give 10 bytes,
                // Apex2 adds 5, gyro adds 5, and tilt adds 23 + 5.
                var compiledShiftPartVirtualSticks = shiftList.SelectMany(x => x).ToArray();
                // The start header carries the main header's length. That is always 5 here, so
                // these bytes are 5 and 0.
                resetRequestStart[resetRequestStart.Length - 2] = (byte)(resetRequestMain.Length % 256);    //add len of following request, len % 256
                resetRequestStart[resetRequestStart.Length - 1] = (byte)(resetRequestMain.Length / 256);    //add len of following request, len / 256
                // The main header carries the length of the reset block: the reset bytes plus the
                // three-byte tail. With 30 reset bytes, for example, the patched pair is 33, 0.
                resetRequestMain[resetRequestMain.Length - 2] = (byte)(resetMacroStart.Length % 256);    //add len of following request, len % 256
                resetRequestMain[resetRequestMain.Length - 1] = (byte)(resetMacroStart.Length / 256);    //add len of following request, len / 256
                // Patches the two zero bytes of the tail added to the reset block. With an Apex2
                // and gyro shift part of 20 bytes, the tail becomes 6, 20, 0.
                resetMacroStart[resetMacroStart.Length - 2] = (byte)(compiledShiftPartVirtualSticks.Length % 256);    //jump over the shift part, low
                resetMacroStart[resetMacroStart.Length - 1] = (byte)(compiledShiftPartVirtualSticks.Length / 256);    //jump over the shift part, high
                // The four pieces are appended in header, header, reset, shift order. That order
                // matches the chained length fields patched just above.
                macroList.Add(resetRequestStart);
                macroList.Add(resetRequestMain);
                macroList.Add(resetMacroStart);
                macroList.Add(compiledShiftPartVirtualSticks);
            }

            // The whole-stick convert and inherit entries are compiled even when their layer lists
            // are empty. Flick and diagonal entries are added only for non-empty lists.
            macroList.Add(CompileSpecialModeVirtualGlobalAnalogButton(ref currentVirtualGlobalButtonIndex, VirtualGlobalAnalogButtonEnum.LeftStick, ref virtualGlobalButtons, controllerIndexBitmask, ref convertVirtualLeftStickShifts, 30));
            macroList.Add(CompileSpecialModeVirtualGlobalAnalogButton(ref currentVirtualGlobalButtonIndex, VirtualGlobalAnalogButtonEnum.LeftStick, ref virtualGlobalButtons, controllerIndexBitmask, ref inheritVirtualLeftStickShifts, 50));
            // The trailing numbers 30, 50 and 40 select the mode per list and are passed unchanged
            // to CompileSpecialModeVirtualGlobalAnalogButton.
            if (flickLeftStickBoundShifts.Count > 0) {
                macroList.Add(CompileSpecialModeVirtualGlobalAnalogButton(ref currentVirtualGlobalButtonIndex, VirtualGlobalAnalogButtonEnum.LeftStick, ref virtualGlobalButtons, controllerIndexBitmask, ref flickLeftStickBoundShifts, 40));
            }
            // Diagonal layers get four entries, one per direction, all sharing the same layer
            // list.
            if (convertVirtualLeftStickUpDownLeftRightShifts.Count > 0) {
                macroList.Add(CompileSpecialModeVirtualGlobalAnalogButton(ref currentVirtualGlobalButtonIndex, VirtualGlobalAnalogButtonEnum.LeftStickUp, ref virtualGlobalButtons, controllerIndexBitmask, ref convertVirtualLeftStickUpDownLeftRightShifts, 30));
                macroList.Add(CompileSpecialModeVirtualGlobalAnalogButton(ref currentVirtualGlobalButtonIndex, VirtualGlobalAnalogButtonEnum.LeftStickDown, ref virtualGlobalButtons, controllerIndexBitmask, ref convertVirtualLeftStickUpDownLeftRightShifts, 30));
                macroList.Add(CompileSpecialModeVirtualGlobalAnalogButton(ref currentVirtualGlobalButtonIndex, VirtualGlobalAnalogButtonEnum.LeftStickLeft, ref virtualGlobalButtons, controllerIndexBitmask, ref convertVirtualLeftStickUpDownLeftRightShifts, 30));
                macroList.Add(CompileSpecialModeVirtualGlobalAnalogButton(ref currentVirtualGlobalButtonIndex, VirtualGlobalAnalogButtonEnum.LeftStickRight, ref virtualGlobalButtons, controllerIndexBitmask, ref convertVirtualLeftStickUpDownLeftRightShifts, 30));
            }
            // Mirrors the left-stick block, but is skipped entirely for Steam controllers, whose
            // right-stick lists stay empty.
            if (!controllerType.IsSteam()) {
                macroList.Add(CompileSpecialModeVirtualGlobalAnalogButton(ref currentVirtualGlobalButtonIndex, VirtualGlobalAnalogButtonEnum.RightStick, ref virtualGlobalButtons, controllerIndexBitmask, ref convertVirtualRightStickShifts, 30));
                macroList.Add(CompileSpecialModeVirtualGlobalAnalogButton(ref currentVirtualGlobalButtonIndex, VirtualGlobalAnalogButtonEnum.RightStick, ref virtualGlobalButtons, controllerIndexBitmask, ref inheritVirtualRightStickShifts, 50));
                if (flickRightStickBoundShifts.Count > 0) {
                    macroList.Add(CompileSpecialModeVirtualGlobalAnalogButton(ref currentVirtualGlobalButtonIndex, VirtualGlobalAnalogButtonEnum.RightStick, ref virtualGlobalButtons, controllerIndexBitmask, ref flickRightStickBoundShifts, 40));
                }
                if (convertVirtualRightStickUpDownLeftRightShifts.Count > 0) {
                    macroList.Add(CompileSpecialModeVirtualGlobalAnalogButton(ref currentVirtualGlobalButtonIndex, VirtualGlobalAnalogButtonEnum.RightStickUp, ref virtualGlobalButtons, controllerIndexBitmask, ref convertVirtualRightStickUpDownLeftRightShifts, 30));
                    macroList.Add(CompileSpecialModeVirtualGlobalAnalogButton(ref currentVirtualGlobalButtonIndex, VirtualGlobalAnalogButtonEnum.RightStickDown, ref virtualGlobalButtons, controllerIndexBitmask, ref convertVirtualRightStickUpDownLeftRightShifts, 30));
                    macroList.Add(CompileSpecialModeVirtualGlobalAnalogButton(ref currentVirtualGlobalButtonIndex, VirtualGlobalAnalogButtonEnum.RightStickLeft, ref virtualGlobalButtons, controllerIndexBitmask, ref convertVirtualRightStickUpDownLeftRightShifts, 30));
                    macroList.Add(CompileSpecialModeVirtualGlobalAnalogButton(ref currentVirtualGlobalButtonIndex, VirtualGlobalAnalogButtonEnum.RightStickRight, ref virtualGlobalButtons, controllerIndexBitmask, ref convertVirtualRightStickUpDownLeftRightShifts, 30));
                }
            }
            // Only Apex2 emits additional-stick entries. No additional convert list exists, so
            // only inherit and flick are compiled.
            if (isFlydigiApex2) {
                macroList.Add(CompileSpecialModeVirtualGlobalAnalogButton(ref currentVirtualGlobalButtonIndex, VirtualGlobalAnalogButtonEnum.AdditionalStick, ref virtualGlobalButtons, controllerIndexBitmask, ref inheritVirtualAdditionalStickShifts, 50));
                if (flickAdditionalStickBoundShifts.Count > 0) {
                    macroList.Add(CompileSpecialModeVirtualGlobalAnalogButton(ref currentVirtualGlobalButtonIndex, VirtualGlobalAnalogButtonEnum.AdditionalStick, ref virtualGlobalButtons, controllerIndexBitmask, ref flickAdditionalStickBoundShifts, 40));
                }
            }

            // Fixed three-byte entry placed after all per-layer and special-mode parts, just
            // before the loop-back jump.
            byte[] afterWaitForAMonebyte = new byte[] { 20, 4, 0 };
            macroList.Add(afterWaitForAMonebyte);

            //iterate MacroWaitForAMone
            int arrayNeededSize = XBUtils.GetListRangeElementsTotalSize(ref macroList, 0, macroList.Count);
            // The backward offset spans the whole buffer plus the three bytes of the jump entry
            // itself. For example, a 100-byte list gives -103.
            int iterateGoto256 = 0 - (arrayNeededSize + 3);
            // The negative offset is stored as 16-bit two's complement, little-endian. For -103
            // that is 0x99, 0xFF.
            byte iterateGotoLow = (byte)(iterateGoto256 & 0xFF);
            byte iterateGotoHigh = (byte)((iterateGoto256 >> 8) & 0xFF);
            byte[] iterateWaitForAMoneToBeg = new byte[] { 6, iterateGotoLow, iterateGotoHigh };
            // The jump must be the last entry. Adding anything after it would leave those bytes
            // outside the loop, and adding anything before it without recomputing would break the
            // offset.
            macroList.Add(iterateWaitForAMoneToBeg);

            //Listbytes2Byte
            var macroArray = macroList.SelectMany(x => x).ToArray();

            //CreateMacrosInProgram
            if (macroArray.Length > 0) {
                var maxGotoDistanceLocalBuffered = new byte[1];
                // The flat macro goes in as one custom macro with fixed arguments. A false result
                // is reported as a total macro size error, and the method returns false.
                if (!AddCustomMacrosToList(ref controllerProfile, ref macroCounter, (byte)0, ref macroArray, ref maxGotoDistanceLocalBuffered, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError, 0, 0, 0, 0, 0, 0, 0, 0, 202, 0, 0, 0u, true, "skip")) {
                    Tracer.TraceWrite("CompileGamepadVirtualGlobalButtonManager: TotalMacroSizeError!", false);
                    return false;
                }
            }
            return true;
        }
        #endregion Thumbsticks

        #region Analog trigger zones
        /// <summary>
        /// Compiles left and right trigger zones into one looping macro. Each trigger's Low, Med
        /// and High values are passed unscaled to CompileGamepadAnalogSingleAxis. The macro ends
        /// with the same fixed entry and backward jump as the stick macro.
        /// </summary>
        private static bool CompileGamepadAnalogTriggerZonesVirtualGlobalButtonManager(ref uint currentVirtualGlobalButtonIndex, MainXBBindingCollection bindingCollection, ref VirtualGlobalButtons virtualGlobalButtons, ref RadialMenuVirtualGlobalButtons radialMenuVirtualGlobalButtons, ControllerTypeEnum controllerType, ushort
            controllerIndexBitmask, ref REWASD_CONTROLLER_PROFILE controllerProfile, LicenseData licenseData, ref uint macroCounter, int modeIndex, ref uint totalMacroSizeError, ref List<byte[]> slotMacroList, ref uint currentMacroIndex) {
            // Left is compiled before right, so the left trigger sees
            // currentVirtualGlobalButtonIndex first.
            var macroList = new List<byte[]> {
                CompileGamepadAnalogSingleAxis(ref currentVirtualGlobalButtonIndex, bindingCollection, VirtualGlobalAnalogButtonEnum.LeftTrigger, bindingCollection.LeftTrigger.Low, bindingCollection.LeftTrigger.Med, bindingCollection.LeftTrigger.High, ref virtualGlobalButtons, ref radialMenuVirtualGlobalButtons, licenseData, controllerType, controllerIndexBitmask, modeIndex),
                CompileGamepadAnalogSingleAxis(ref currentVirtualGlobalButtonIndex, bindingCollection, VirtualGlobalAnalogButtonEnum.RightTrigger, bindingCollection.RightTrigger.Low, bindingCollection.RightTrigger.Med, bindingCollection.RightTrigger.High, ref virtualGlobalButtons, ref radialMenuVirtualGlobalButtons, licenseData, controllerType, controllerIndexBitmask, modeIndex)
            };

            //iterate MacroWaitForAMone
            byte[] iterateWaitForAMoneToBeg = new byte[] { 20, 4, 0 };
            // Same fixed three-byte entry as in the stick macro. It sits just before the loop-back
            // jump.
            macroList.Add(iterateWaitForAMoneToBeg);

            //GetArrayNeededSizeToInsertIterateWaitForAMoneToBeg
            int arrayNeededSize = XBUtils.GetListRangeElementsTotalSize(ref macroList, 0, macroList.Count);
            // The offset covers both axis entries, the fixed entry and the jump's own three bytes.
            // A 40-byte list, for example, gives -43, stored as 0xD5, 0xFF.
            int iterateGoto256 = 0 - (arrayNeededSize + 3);
            byte iterateGotoLow = (byte)(iterateGoto256 & 0xFF);
            byte iterateGotoHigh = (byte)((iterateGoto256 >> 8) & 0xFF);
            byte[] iterateWaitForAMoneToBeg2 = new byte[] { 6, iterateGotoLow, iterateGotoHigh };
            macroList.Add(iterateWaitForAMoneToBeg2);

            //Listbytes2Byte
            var macroArray = macroList.SelectMany(x => x).ToArray();

            //TransformToDS4AnalogButtonsZones
            if (macroArray.Length > 0) {
                var maxGotoDistanceLocalBuffered = new byte[1];
                // Returns false on failure. Any button and macro counters changed by the axis
                // compiles stay changed.
                if (!AddCustomMacrosToList(ref controllerProfile, ref macroCounter, (byte)0, ref macroArray, ref maxGotoDistanceLocalBuffered, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError, 0, 0, 0, 0, 0, 0, 0, 0, 202, 0, 0, 0u, true, "skip")) {
                    Tracer.TraceWrite("CompileGamepadAnalogTriggerZonesVirtualGlobalButtonManager: TotalMacroSizeError!", false);
                    return false;
                }
            }
            return true;
        }
        #endregion Analog trigger zones

        #endregion Gamepads

        #region DualShock3

        #region DS3 analog buttons zones
        /// <summary>
        /// Compiles zone entries for ten DualShock3 pressure-sensitive inputs into one looping
        /// macro. The layout matches the trigger-zone method, but each threshold is rescaled before
        /// compiling.
        /// </summary>
        private static bool CompileDS3AnalogButtonsZonesVirtualGlobalButtonManager(ref uint currentVirtualGlobalButtonIndex, MainXBBindingCollection bindingCollection, ref VirtualGlobalButtons virtualGlobalButtons, ref RadialMenuVirtualGlobalButtons radialMenuVirtualGlobalButtons, ControllerTypeEnum controllerType, ushort
            controllerIndexBitmask, ref REWASD_CONTROLLER_PROFILE controllerProfile, LicenseData licenseData, ref uint macroCounter, int modeIndex, ref uint totalMacroSizeError, ref List<byte[]> slotMacroList, ref uint currentMacroIndex) {
            // Each Low, Med and High value is cast to int, multiplied by 32678 and divided by 255
            // in integer math. For example, 255 gives 32678 and 128 gives 16403. Button5 and
            // Button6 take their values from LeftBumper and RightBumper, while the other inputs
            // use the DS3 analog settings.
            var macroList = new List<byte[]> {
                CompileGamepadAnalogSingleAxis(ref currentVirtualGlobalButtonIndex, bindingCollection, VirtualGlobalAnalogButtonEnum.Button1, (ushort)((int)bindingCollection.DS3CrossAnalog.Low * 32678 / 255), (ushort)((int)bindingCollection.DS3CrossAnalog.Med * 32678 / 255), (ushort)((int)bindingCollection.DS3CrossAnalog.High * 32678 / 255), ref virtualGlobalButtons, ref radialMenuVirtualGlobalButtons, licenseData, controllerType, controllerIndexBitmask, modeIndex),
                CompileGamepadAnalogSingleAxis(ref currentVirtualGlobalButtonIndex, bindingCollection, VirtualGlobalAnalogButtonEnum.Button2, (ushort)((int)bindingCollection.DS3CircleAnalog.Low * 32678 / 255), (ushort)((int)bindingCollection.DS3CircleAnalog.Med * 32678 / 255), (ushort)((int)bindingCollection.DS3CircleAnalog.High * 32678 / 255), ref virtualGlobalButtons, ref radialMenuVirtualGlobalButtons, licenseData, controllerType, controllerIndexBitmask, modeIndex),
                CompileGamepadAnalogSingleAxis(ref currentVirtualGlobalButtonIndex, bindingCollection, VirtualGlobalAnalogButtonEnum.Button3, (ushort)((int)bindingCollection.DS3SquareAnalog.Low * 32678 / 255), (ushort)((int)bindingCollection.DS3SquareAnalog.Med * 32678 / 255), (ushort)((int)bindingCollection.DS3SquareAnalog.High * 32678 / 255), ref virtualGlobalButtons, ref radialMenuVirtualGlobalButtons, licenseData, controllerType, controllerIndexBitmask, modeIndex),
                CompileGamepadAnalogSingleAxis(ref currentVirtualGlobalButtonIndex, bindingCollection, VirtualGlobalAnalogButtonEnum.Button4, (ushort)((int)bindingCollection.DS3TriangleAnalog.Low * 32678 / 255), (ushort)((int)bindingCollection.DS3TriangleAnalog.Med * 32678 / 255), (ushort)((int)bindingCollection.DS3TriangleAnalog.High * 32678 / 255), ref virtualGlobalButtons, ref radialMenuVirtualGlobalButtons, licenseData, controllerType, controllerIndexBitmask, modeIndex),
                CompileGamepadAnalogSingleAxis(ref currentVirtualGlobalButtonIndex, bindingCollection, VirtualGlobalAnalogButtonEnum.Button5, (ushort)((int)bindingCollection.LeftBumper.Low * 32678 / 255), (ushort)((int)bindingCollection.LeftBumper.Med * 32678 / 255), (ushort)((int)bindingCollection.LeftBumper.High * 32678 / 255), ref virtualGlobalButtons, ref radialMenuVirtualGlobalButtons, licenseData, controllerType, controllerIndexBitmask, modeIndex),
                CompileGamepadAnalogSingleAxis(ref currentVirtualGlobalButtonIndex, bindingCollection, VirtualGlobalAnalogButtonEnum.Button6, (ushort)((int)bindingCollection.RightBumper.Low * 32678 / 255), (ushort)((int)bindingCollection.RightBumper.Med * 32678 / 255), (ushort)((int)bindingCollection.RightBumper.High * 32678 / 255), ref virtualGlobalButtons, ref radialMenuVirtualGlobalButtons, licenseData, controllerType, controllerIndexBitmask, modeIndex),
                CompileGamepadAnalogSingleAxis(ref currentVirtualGlobalButtonIndex, bindingCollection, VirtualGlobalAnalogButtonEnum.DpadUp, (ushort)((int)bindingCollection.DS3DPADUpAnalog.Low * 32678 / 255), (ushort)((int)bindingCollection.DS3DPADUpAnalog.Med * 32678 / 255), (ushort)((int)bindingCollection.DS3DPADUpAnalog.High * 32678 / 255), ref virtualGlobalButtons, ref radialMenuVirtualGlobalButtons, licenseData, controllerType, controllerIndexBitmask, modeIndex),
                CompileGamepadAnalogSingleAxis(ref currentVirtualGlobalButtonIndex, bindingCollection, VirtualGlobalAnalogButtonEnum.DpadDown, (ushort)((int)bindingCollection.DS3DPADDownAnalog.Low * 32678 / 255), (ushort)((int)bindingCollection.DS3DPADDownAnalog.Med * 32678 / 255), (ushort)((int)bindingCollection.DS3DPADDownAnalog.High * 32678 / 255), ref virtualGlobalButtons, ref radialMenuVirtualGlobalButtons, licenseData, controllerType, controllerIndexBitmask, modeIndex),
                CompileGamepadAnalogSingleAxis(ref currentVirtualGlobalButtonIndex, bindingCollection, VirtualGlobalAnalogButtonEnum.DpadLeft, (ushort)((int)bindingCollection.DS3DPADLeftAnalog.Low * 32678 / 255), (ushort)((int)bindingCollection.DS3DPADLeftAnalog.Med * 32678 / 255), (ushort)((int)bindingCollection.DS3DPADLeftAnalog.High * 32678 / 255), ref virtualGlobalButtons, ref radialMenuVirtualGlobalButtons, licenseData, controllerType, controllerIndexBitmask, modeIndex),
                CompileGamepadAnalogSingleAxis(ref currentVirtualGlobalButtonIndex, bindingCollection, VirtualGlobalAnalogButtonEnum.DpadRight, (ushort)((int)bindingCollection.DS3DPADRightAnalog.Low * 32678 / 255), (ushort)((int)bindingCollection.DS3DPADRightAnalog.Med * 32678 / 255), (ushort)((int)bindingCollection.DS3DPADRightAnalog.High * 32678 / 255), ref virtualGlobalButtons, ref radialMenuVirtualGlobalButtons, licenseData, controllerType, controllerIndexBitmask, modeIndex),
            };

            //iterate MacroWaitForAMone
            byte[] iterateWaitForAMoneToBeg = new byte[] { 20, 4, 0 };
            // The fixed entry follows all ten axis entries and precedes the backward jump.
            macroList.Add(iterateWaitForAMoneToBeg);

            //GetArrayNeededSizeToInsertIterateWaitForAMoneToBeg
            int arrayNeededSize = XBUtils.GetListRangeElementsTotalSize(ref macroList, 0, macroList.Count);
            // The offset reaches back over all ten axis entries, the fixed entry and the jump
            // itself. The list size therefore depends on what each CompileGamepadAnalogSingleAxis
            // call returned.
            int iterateGoto256 = 0 - (arrayNeededSize + 3);
            byte iterateGotoLow = (byte)(iterateGoto256 & 0xFF);
            byte iterateGotoHigh = (byte)((iterateGoto256 >> 8) & 0xFF);
            byte[] iterateWaitForAMoneToBeg2 = new byte[] { 6, iterateGotoLow, iterateGotoHigh };
            macroList.Add(iterateWaitForAMoneToBeg2);

            //Listbytes2Byte
            var macroArray = macroList.SelectMany(x => x).ToArray();

            //TransformToDS3AnalogButtonsZones
            if (macroArray.Length > 0) {
                var maxGotoDistanceLocalBuffered = new byte[1];
                // Uses the same fixed arguments as the other two methods. A false result ends the
                // method with a trace and a false return.
                if (!AddCustomMacrosToList(ref controllerProfile, ref macroCounter, (byte)0, ref macroArray, ref maxGotoDistanceLocalBuffered, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError, 0, 0, 0, 0, 0, 0, 0, 0, 202, 0, 0, 0u, true, "skip")) {
                    Tracer.TraceWrite("CompileDS3AnalogButtonsZonesVirtualGlobalButtonManager: TotalMacroSizeError!", false);
                    return false;
                }
            }
            return true;
        }
        #endregion DS3 Additional

        #endregion DualShock3
    }
}
