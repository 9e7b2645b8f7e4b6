/*
 * Builds the kernel-level "unmapped" bit sets for a peripheral controller (standard keyboard,
 * mouse, system or consumer keys) for every layer, and computes per-layer virtual stick and gyro
 * deflection values. PreparePeripheralHardwareProfileMap validates its input and fills one row of
 * the remap grid with a blank remap for each layer. It then passes the base bindings to
 * PreparePeripheralKernelRemap, copies the result into every layer when any bit is set, and lets
 * PreparePeripheralShiftKernelRemap edit each shift layer's copy.
 * IsPeripheralHardwareMappingPresent decides when a computed remap is written back.
 * PeriferalGenerateMaxDeflections is independent: it merges base and shift virtual-device settings
 * for one scan code into per-layer arrays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalraLia.NET.Common.Utils;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Utils;
using XBEliteWPF.DataModels.ControllerProfileInfo;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.KeyBindingsModel.ControllerBindings;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XB;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils.Extensions;
using BelsaZo;

#pragma warning disable 618


namespace reWASDCommon.MacroCompilers
{
    public static partial class MacroCompiler
    {
        /// <summary>
        /// Applies one shift layer's bindings to a remap that already holds that layer's inherited
        /// state, either blank or a copy of the base. Unmapped bindings, and licensed radial-menu
        /// bindings in a radial-menu collection, set bits. Bindings with a virtual mapping clear
        /// bits that were inherited. The ref flags are only ever set to true here, never reset, so
        /// they collect results across every call that shares them.
        /// </summary>
        private static void PreparePeripheralShiftKernelRemap(
            byte controllerIndex,
            byte modeIndex,
            ref JALRALIA_KERNEL_REMAP newKernelRemap,
            BaseXBBindingCollection bindings,
            ControllerProfileInfo controllerProfileInfo,
            LicenseData licenseData,
            ref bool unmappingShiftPresent,
            ref bool hardwareShiftPresent,
            ref bool skippedAdvancedMapping,
            ref uint featureFlags,
            string traceWriteTag)
        {
            // Radial-menu bindings count as unmaps only in a radial-menu collection and only with
            // the radial menu feature unlocked; elsewhere they fall through to the virtual-mapping
            // branch or are ignored.
            var isRadialMenuMode = bindings.IsRadialMenuCollection;

            foreach (var controllerBinding in bindings.ControllerBindings)
            {
                // Only keyboard-family and digital mouse scan codes reach the bit logic. Analog
                // and other categories are skipped without a trace.
                if (KeyScanCodeV2.IsValid(controllerBinding.XBBinding.KeyScanCode) &&
                    controllerBinding.XBBinding.KeyScanCode.IsCategoryAllKeyboardTypesOrMouseDigital)
                {
                    var scanCodeIndex = KeyScanCodeV2.GetIndex(controllerBinding.XBBinding.KeyScanCode);

                    // The bit position is scanCodeIndex - 1, so byte = (index - 1) / 8 and bit =
                    // (index - 1) % 8. Index 10 gives byte 1 with mask 0x02, index 1 gives byte 0
                    // with mask 0x01, and index 0xFF gives byte 31 with mask 0x40.
                    var baseOffset = (byte)((scanCodeIndex - 1) / 8);
                    var bitMask = (byte)(1 << ((scanCodeIndex - 1) % 8));

                    // This is the "block the key in the driver" branch. It runs for true unmaps
                    // and for licensed radial-menu activators in radial-menu collections.
                    if (Equals(controllerBinding.XBBinding.RemapedTo, GamepadButtonDescription.Unmapped) ||
                        (isRadialMenuMode && controllerBinding.XBBinding.IsAnyActivatorRadialMenuPresent &&
                         licenseData.IsRadialMenuFeatureUnlocked))
                    {
                        // Every category block below checks the device type and the key category
                        // together. A key sets a bit only when it belongs to the device being
                        // compiled, apart from the PS/2 case further down.
                        if (controllerProfileInfo.ControllerType.IsKeyboardStandart())
                        {
                            if (controllerBinding.XBBinding.KeyScanCode.IsCategoryKeyboardStandart)
                            {
                                // Bounding the index to 0xFF keeps the byte offset at 31 or lower.
                                // IsKeyboardUnmapValid filters out indexes that must not be
                                // blocked; rejected keys are traced and left unset.
                                if (scanCodeIndex <= 0xFF && UtilsCommon.IsKeyboardUnmapValid(scanCodeIndex))
                                {
                                    if (!string.IsNullOrEmpty(traceWriteTag))
                                    {
                                        Tracer.TraceWriteTag(traceWriteTag,
                                            $"    Unmap                             [Shift {modeIndex}]  " +
                                            "Unmap     -> Peripheral [" +
                                            $"{controllerProfileInfo.ControllerType.GetLetter()} {controllerIndex}: 0x{scanCodeIndex:X2} - " +
                                            $"{controllerBinding.XBBinding.KeyScanCode.Description}]");
                                    }

                                    // OR-ing makes duplicate bindings for the same key harmless
                                    // and keeps bits set by the base remap.
                                    newKernelRemap.Keyboard.UnmappedKeys[baseOffset] |= bitMask;
                                    unmappingShiftPresent = true;
                                }
                                else
                                {
                                    Tracer.TraceWrite(
                                        $"PreparePeripheralShiftKernelRemap: invalid scan code 0x{scanCodeIndex:X} for keyboard unmapping!\n");
                                }
                            }
                        }

                        if (controllerProfileInfo.ControllerType.IsMouse() &&
                            controllerBinding.XBBinding.KeyScanCode.IsCategoryMouseDigital)
                        {
                            var buttonIndex = KeyScanCodeV2.FindMouseServiceButtonIndexByKeyScanCode(
                                controllerBinding.XBBinding.KeyScanCode);

                            // Mouse buttons use bits 0 to 4 of UnmappedButtons. Bits 5 to 8 hold
                            // the axes and bits 9 to 12 the wheel directions, set later in this
                            // method, so any index outside 0 to 4 is refused.
                            if ((int)buttonIndex >= 0 && (int)buttonIndex <= 4)
                            {
                                if (!string.IsNullOrEmpty(traceWriteTag))
                                {
                                    Tracer.TraceWriteTag(traceWriteTag,
                                        $"    Unmap                             [Shift {modeIndex}]  " +
                                        "Unmap     -> Peripheral [" +
                                        $"{controllerProfileInfo.ControllerType.GetLetter()} {controllerIndex}: 0x{scanCodeIndex:X2} - " +
                                        $"{controllerBinding.XBBinding.KeyScanCode.Description}]");
                                }

                                newKernelRemap.Mouse.UnmappedButtons |= (ushort)(1 << (byte)buttonIndex);
                                unmappingShiftPresent = true;
                            }
                            else
                            {
                                Tracer.TraceWrite(
                                    $"PreparePeripheralShiftKernelRemap: invalid scan code 0x{scanCodeIndex:X} for mouse unmapping!\n");
                            }
                        }

                        // System keys share Keyboard.UnmappedKeys with standard keys. The only
                        // difference is the device type and key category required.
                        if (controllerProfileInfo.ControllerType.IsSystem() &&
                            controllerBinding.XBBinding.KeyScanCode.IsCategoryKeyboardSystem)
                        {
                            if (scanCodeIndex <= 0xFF && UtilsCommon.IsKeyboardUnmapValid(scanCodeIndex))
                            {
                                if (!string.IsNullOrEmpty(traceWriteTag))
                                {
                                    Tracer.TraceWriteTag(traceWriteTag,
                                        $"    Unmap                             [Shift {modeIndex}]  " +
                                        "Unmap     -> Peripheral [" +
                                        $"{controllerProfileInfo.ControllerType.GetLetter()} {controllerIndex}: 0x{scanCodeIndex:X2} - " +
                                        $"{controllerBinding.XBBinding.KeyScanCode.Description}]");
                                }

                                newKernelRemap.Keyboard.UnmappedKeys[baseOffset] |= bitMask;
                                unmappingShiftPresent = true;
                            }
                            else
                            {
                                Tracer.TraceWrite(
                                    $"PreparePeripheralShiftKernelRemap: invalid scan code 0x{scanCodeIndex:X} for system unmapping!\n");
                            }
                        }

                        // Consumer keys go to a separate Consumer.UnmappedButtons array. Only the
                        // 0xFF range is checked; IsKeyboardUnmapValid is not applied.
                        if (controllerProfileInfo.ControllerType.IsConsumer() &&
                            controllerBinding.XBBinding.KeyScanCode.IsCategoryKeyboardConsumer)
                        {
                            if (scanCodeIndex <= 0xFF)
                            {
                                if (!string.IsNullOrEmpty(traceWriteTag))
                                {
                                    Tracer.TraceWriteTag(traceWriteTag,
                                        $"    Unmap                             [Shift {modeIndex}]  " +
                                        "Unmap     -> Peripheral [" +
                                        $"{controllerProfileInfo.ControllerType.GetLetter()} {controllerIndex}: 0x{scanCodeIndex:X2} - " +
                                        $"{controllerBinding.XBBinding.KeyScanCode.Description}]");
                                }

                                newKernelRemap.Consumer.UnmappedButtons[baseOffset] |= bitMask;
                                unmappingShiftPresent = true;
                            }
                            else
                            {
                                Tracer.TraceWrite(
                                    $"PreparePeripheralShiftKernelRemap: invalid scan code 0x{scanCodeIndex:X} for consumer unmapping!\n");
                            }
                        }

                        // On a PS/2 standard keyboard, system and consumer keys arrive through the
                        // keyboard itself, so their bits go into Keyboard.UnmappedKeys instead of
                        // a system or consumer device.
                        if ((controllerProfileInfo.IsPS2 && controllerProfileInfo.ControllerType.IsKeyboardStandart() &&
                             controllerBinding.XBBinding.KeyScanCode.IsCategoryKeyboardSystem) ||
                            (controllerProfileInfo.IsPS2 && controllerProfileInfo.ControllerType.IsKeyboardStandart() &&
                             controllerBinding.XBBinding.KeyScanCode.IsCategoryKeyboardConsumer))
                        {
                            if (scanCodeIndex <= 0xFF && UtilsCommon.IsKeyboardUnmapValid(scanCodeIndex))
                            {
                                if (!string.IsNullOrEmpty(traceWriteTag))
                                {
                                    Tracer.TraceWriteTag(traceWriteTag,
                                        $"    Unmap                             [Shift {modeIndex}]  " +
                                        "Unmap     -> Peripheral [" +
                                        $"{controllerProfileInfo.ControllerType.GetLetter()} {controllerIndex}: 0x{scanCodeIndex:X2} - " +
                                        $"{controllerBinding.XBBinding.KeyScanCode.Description}]");
                                }

                                newKernelRemap.Keyboard.UnmappedKeys[baseOffset] |= bitMask;
                                unmappingShiftPresent = true;
                            }
                            else
                            {
                                Tracer.TraceWrite(
                                    $"PreparePeripheralShiftKernelRemap: invalid scan code 0x{scanCodeIndex:X} for PS/2 system or consumer unmapping!\n");
                            }
                        }
                    }
                    else if (controllerBinding.XBBinding.IsAnyActivatorVirtualMappingPresent &&
                             !Equals(controllerBinding.XBBinding.RemapedTo, GamepadButtonDescription.Unmapped))
                    {
                        if (controllerProfileInfo.ControllerType.IsKeyboardStandart())
                        {
                            if (controllerBinding.XBBinding.KeyScanCode.IsCategoryKeyboardStandart)
                            {
                                if (scanCodeIndex <= 0xFF && UtilsCommon.IsKeyboardUnmapValid(scanCodeIndex) &&
                                    Convert.ToBoolean(newKernelRemap.Keyboard.UnmappedKeys[baseOffset] & bitMask))
                                {
                                    // Clears one bit and keeps the rest. For example, byte 0x06
                                    // with mask 0x02 becomes 0x04.
                                    newKernelRemap.Keyboard.UnmappedKeys[baseOffset] &= (byte)~bitMask;
                                    hardwareShiftPresent = true;
                                }
                            }
                        }

                        if (controllerProfileInfo.ControllerType.IsMouse() &&
                            controllerBinding.XBBinding.KeyScanCode.IsCategoryMouseDigital)
                        {
                            var buttonIndex = KeyScanCodeV2.FindMouseServiceButtonIndexByKeyScanCode(
                                controllerBinding.XBBinding.KeyScanCode);

                            // The same range as in the unmap branch. Out-of-range indexes are
                            // ignored silently here, with no trace.
                            if ((int)buttonIndex >= 0 && (int)buttonIndex <= 4)
                            {
                                var offsetMask = (ushort)(1 << (byte)buttonIndex);

                                if (Convert.ToBoolean(newKernelRemap.Mouse.UnmappedButtons & offsetMask))
                                {
                                    newKernelRemap.Mouse.UnmappedButtons &= (ushort)~offsetMask;
                                    hardwareShiftPresent = true;
                                }
                            }
                        }

                        if (controllerProfileInfo.ControllerType.IsSystem() &&
                            controllerBinding.XBBinding.KeyScanCode.IsCategoryKeyboardSystem &&
                            scanCodeIndex <= 0xFF && Convert.ToBoolean(newKernelRemap.Keyboard.UnmappedKeys[baseOffset] & bitMask))
                        {
                            newKernelRemap.Keyboard.UnmappedKeys[baseOffset] &= (byte)~bitMask;
                            hardwareShiftPresent = true;
                        }

                        if (controllerProfileInfo.ControllerType.IsConsumer() &&
                            controllerBinding.XBBinding.KeyScanCode.IsCategoryKeyboardConsumer &&
                            scanCodeIndex <= 0xFF &&
                            Convert.ToBoolean(newKernelRemap.Consumer.UnmappedButtons[baseOffset] & bitMask))
                        {
                            newKernelRemap.Consumer.UnmappedButtons[baseOffset] &= (byte)~bitMask;
                            hardwareShiftPresent = true;
                        }

                        if ((controllerProfileInfo.IsPS2 && controllerProfileInfo.ControllerType.IsKeyboardStandart() &&
                             controllerBinding.XBBinding.KeyScanCode.IsCategoryKeyboardSystem) ||
                            (controllerProfileInfo.IsPS2 && controllerProfileInfo.ControllerType.IsKeyboardStandart() &&
                             controllerBinding.XBBinding.KeyScanCode.IsCategoryKeyboardConsumer))
                        {
                            if (scanCodeIndex <= 0xFF && UtilsCommon.IsKeyboardUnmapValid(scanCodeIndex) &&
                                Convert.ToBoolean(newKernelRemap.Keyboard.UnmappedKeys[baseOffset] & bitMask))
                            {
                                newKernelRemap.Keyboard.UnmappedKeys[baseOffset] &= (byte)~bitMask;
                                hardwareShiftPresent = true;
                            }
                        }
                    }
                }
            }

            // Mouse axis and wheel handling runs once per collection, after every per-key binding
            // has been processed, and only for mouse devices.
            if (controllerProfileInfo.ControllerType.IsMouse())
            {
                if (bindings.MouseDirectionalGroup.IsUnmapped ||
                    (isRadialMenuMode && bindings.MouseDirectionalGroup.IsAnyDirectionRadialMenuMappingPresent &&
                     licenseData.IsRadialMenuFeatureUnlocked))
                {
                    // The inner test is stricter than the outer one. A plain axis unmap also needs
                    // the advanced mapping license. Without it the unmap is dropped and
                    // skippedAdvancedMapping reports that to the caller.
                    if ((bindings.MouseDirectionalGroup.IsUnmapped && licenseData.IsAdvancedMappingFeatureUnlocked) ||
                        (isRadialMenuMode && bindings.MouseDirectionalGroup.IsAnyDirectionRadialMenuMappingPresent &&
                         licenseData.IsRadialMenuFeatureUnlocked))
                    {
                        // The 4u bit of featureFlags is set together with the axis unmap bits. The
                        // flags are shared by reference with the rest of the profile.
                        featureFlags |= 4u;

                        if (!string.IsNullOrEmpty(traceWriteTag))
                        {
                            Tracer.TraceWriteTag(traceWriteTag,
                                $"    Unmap                             [Shift {modeIndex}]  " +
                                "Unmap     -> Peripheral [" +
                                $"{controllerProfileInfo.ControllerType.GetLetter()} {controllerIndex}]" +
                                " MouseX axis unmapped");

                            Tracer.TraceWriteTag(traceWriteTag,
                                $"    Unmap                             [Shift {modeIndex}]  " +
                                "Unmap     -> Peripheral [" +
                                $"{controllerProfileInfo.ControllerType.GetLetter()} {controllerIndex}]" +
                                " MouseY axis unmapped");
                        }

                        // Sets bits 5 through 8, four bits with combined mask 0x01E0, so both
                        // mouse axes are blocked together as one group.
                        for (byte offset = 5; offset <= 8; offset++)
                        {
                            newKernelRemap.Mouse.UnmappedButtons |= (ushort)(1 << offset);
                        }

                        unmappingShiftPresent = true;
                    }
                    else
                    {
                        skippedAdvancedMapping = true;
                    }
                }
                else
                {
                    // When this layer maps the directional group, the axis bits inherited from the
                    // base are cleared one by one. Each cleared bit marks a hardware difference
                    // for the layer.
                    for (byte offset = 5; offset <= 8; offset++)
                    {
                        var offsetMask = (ushort)(1 << offset);

                        if (Convert.ToBoolean(newKernelRemap.Mouse.UnmappedButtons & offsetMask))
                        {
                            newKernelRemap.Mouse.UnmappedButtons &= (ushort)~offsetMask;
                            hardwareShiftPresent = true;
                        }
                    }
                }

                // The four wheel directions are looked up as separate bindings. Each maps to its
                // own bit in the switch below.
                var directionalGamepadButtons = new List<GamepadButton>
                {
                    GamepadButton.BTN_MOUSE_SCROLL_DOWN,
                    GamepadButton.BTN_MOUSE_SCROLL_UP,
                    GamepadButton.BTN_MOUSE_SCROLL_LEFT,
                    GamepadButton.BTN_MOUSE_SCROLL_RIGHT
                };

                foreach (var directionalGamepadButton in directionalGamepadButtons)
                {
                    // A direction with no binding in this collection is skipped and keeps whatever
                    // bit it inherited.
                    var mouseScrollDirBinding = bindings.TryGetValue(directionalGamepadButton);

                    if (mouseScrollDirBinding != null)
                    {
                        byte offset = 0;
                        var description = "";

                        // Offsets 9 to 12 follow the axis bits: left 9, right 10, up 11, down 12.
                        // The description text is used only for tracing.
                        switch (directionalGamepadButton)
                        {
                            case GamepadButton.BTN_MOUSE_SCROLL_DOWN:
                                offset = 12;
                                description = "MouseWheelDown";
                                break;
                            case GamepadButton.BTN_MOUSE_SCROLL_UP:
                                offset = 11;
                                description = "MouseWheelUp";
                                break;
                            case GamepadButton.BTN_MOUSE_SCROLL_LEFT:
                                offset = 9;
                                description = "MouseWheelLeft";
                                break;
                            case GamepadButton.BTN_MOUSE_SCROLL_RIGHT:
                                offset = 10;
                                description = "MouseWheelRight";
                                break;
                        }

                        // Offset 0 would mean an unmatched enum value. It is guarded so that mouse
                        // button bit 0 is never touched by mistake.
                        if (offset != 0)
                        {
                            // The same unmap-or-radial-menu rule as the per-key branch, applied to
                            // a single wheel direction. It does not depend on the advanced mapping
                            // license.
                            if (mouseScrollDirBinding.IsUnmapped ||
                                (isRadialMenuMode && mouseScrollDirBinding.IsAnyActivatorRadialMenuPresent &&
                                 licenseData.IsRadialMenuFeatureUnlocked))
                            {
                                if (!string.IsNullOrEmpty(traceWriteTag))
                                {
                                    Tracer.TraceWriteTag(traceWriteTag,
                                        $"    Unmap                             [Shift {modeIndex}]  " +
                                        "Unmap     -> Peripheral [" +
                                        $"{controllerProfileInfo.ControllerType.GetLetter()} {controllerIndex}: {description}]");
                                }

                                newKernelRemap.Mouse.UnmappedButtons |= (ushort)(1 << offset);
                                unmappingShiftPresent = true;
                            }
                            else if (mouseScrollDirBinding.IsAnyActivatorVirtualMappingPresent &&
                                     !mouseScrollDirBinding.IsUnmapped)
                            {
                                var offsetMask = (ushort)(1 << offset);

                                if (Convert.ToBoolean(newKernelRemap.Mouse.UnmappedButtons & offsetMask))
                                {
                                    newKernelRemap.Mouse.UnmappedButtons &= (ushort)~offsetMask;
                                    hardwareShiftPresent = true;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills remap[controllerIndex, layer] for layers 0 to layerTotal - 1. Layer 0 holds the
        /// base bindings and layer i + 1 holds ShiftXBBindingCollections[i]. On invalid input or a
        /// slot-manager profile it returns without writing the row.
        /// </summary>
        private static void PreparePeripheralHardwareProfileMap(
            int layerTotal,
            MainXBBindingCollection bindingCollection,
            ref JALRALIA_KERNEL_REMAP[,] remap,
            ref REWASD_CONTROLLER_PROFILE controllerProfile,
            ControllerProfileInfo controllerProfileInfo,
            LicenseData licenseData,
            byte controllerIndex,
            ref bool unmappingPresent,
            ref bool skippedAdvancedMapping,
            string traceWriteTag)
        {
            var type = controllerProfileInfo.ControllerType;

            // Rejects a null collection, an unset device type, controller indexes of 15 or higher,
            // and any device that is neither a keyboard type nor a mouse. Both the tagged trace
            // and the general trace record the rejection.
            if (bindingCollection == null ||
                type == ControllerTypeEnum.DefaultNone ||
                controllerIndex >= 15 ||
                !type.IsAnyKeyboardTypesOrMouse())
            {
                if (!string.IsNullOrEmpty(traceWriteTag))
                {
                    Tracer.TraceWriteTag(traceWriteTag,
                        "PreparePeripheralHardwareProfileMap: invalid parameters");
                }

                Tracer.TraceWrite("PreparePeripheralHardwareProfileMap: invalid parameters");
                return;
            }

            // Slot-manager profiles return before the row is touched, so it keeps whatever values
            // it held before.
            if (controllerProfile.IsSlotManagerProfile())
                return;

            // Every layer first gets its own clone of a blank remap. Layers left unchanged below
            // still end up with a defined, empty remap.
            var newKernelRemap = JALRALIA_KERNEL_REMAP.CreateBlankInstance();
            remap[controllerIndex, 0] = newKernelRemap.DeepClone(type);

            for (var layerIndex = 1; layerIndex < layerTotal; layerIndex++)
            {
                remap[controllerIndex, layerIndex] = newKernelRemap.DeepClone(type);
            }

            // The base bindings fill newKernelRemap. Feature bits go straight into
            // controllerProfile.FeatureFlags by reference, and the advanced-mapping license is
            // passed as a plain bool.
            PreparePeripheralKernelRemap(controllerIndex, ref newKernelRemap, bindingCollection,
                controllerProfileInfo,
                ref unmappingPresent,
                ref skippedAdvancedMapping,
                ref controllerProfile.FeatureFlags,
                licenseData.IsAdvancedMappingFeatureUnlocked,
                traceWriteTag);

            // Base unmaps are copied into every layer only when at least one bit is set. Shift
            // layers then inherit base blocking unless they clear it.
            if (IsPeripheralHardwareMappingPresent(ref newKernelRemap))
            {
                remap[controllerIndex, 0] = newKernelRemap.DeepClone(type);

                for (var layerIndex = 1; layerIndex < layerTotal; layerIndex++)
                {
                    remap[controllerIndex, layerIndex] = newKernelRemap.DeepClone(type);
                }
            }

            // Both flags are declared once, outside the loop. After any layer sets
            // hardwareShiftPresent, every later layer also passes the write-back test below.
            var shiftUnmappingPresent = false;
            var hardwareShiftPresent = false;

            for (var i = 0; i < bindingCollection.ShiftXBBindingCollections.Count; i++)
            {
                // At most 19 shift layers are processed, which are layers 1 to 19. The remap grid
                // must also have a column for every processed i + 1, or the indexing throws.
                if (i >= 19)
                    break;

                // Each shift layer starts from a clone of its current row entry: the base copy
                // when the base had bits, or otherwise the blank remap.
                var newKernelRemapShift = remap[controllerIndex, i + 1].DeepClone(type);

                PreparePeripheralShiftKernelRemap(
                    controllerIndex,
                    (byte)(i + 1),
                    ref newKernelRemapShift,
                    bindingCollection.ShiftXBBindingCollections[i],
                    controllerProfileInfo,
                    licenseData,
                    ref shiftUnmappingPresent,
                    ref hardwareShiftPresent,
                    ref skippedAdvancedMapping,
                    ref controllerProfile.FeatureFlags,
                    traceWriteTag);

                // The shift result is written back when it has any bit set, when any layer so far
                // cleared an inherited bit, or when its presence differs from the base. For
                // example, a base with one bit and a shift that clears it gives false, then true,
                // so the now-empty remap is stored.
                if (IsPeripheralHardwareMappingPresent(ref newKernelRemapShift) ||
                    hardwareShiftPresent || IsPeripheralHardwareMappingPresent(ref newKernelRemapShift) !=
                    IsPeripheralHardwareMappingPresent(ref newKernelRemap))
                {
                    remap[controllerIndex, i + 1] = newKernelRemapShift.DeepClone(type);
                }
            }

            // Shift unmaps are folded into the caller's flag only after every layer has been
            // processed.
            unmappingPresent |= shiftUnmappingPresent;
        }

        /// <summary>
        /// Returns true when any unmapped bit is set in the keyboard bytes, the mouse word or the
        /// consumer bytes. The base and shift results are compared with this test.
        /// </summary>
        private static bool IsPeripheralHardwareMappingPresent(ref JALRALIA_KERNEL_REMAP newKernelRemap)
        {
            if (newKernelRemap.Keyboard.UnmappedKeys.Any(x => x != 0) ||
                newKernelRemap.Mouse.UnmappedButtons != 0 ||
                newKernelRemap.Consumer.UnmappedButtons.Any(x => x != 0))
            {
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Returns per-layer virtual left stick, right stick and gyro settings for one scan code.
        /// Slot 0 is the base and slot n is shift layer n. currentShift only decides whether slot 0
        /// can be overwritten by shift values.
        /// </summary>
        private static MaxDeflectionData PeriferalGenerateMaxDeflections(
            int layerTotal,
            MainXBBindingCollection bindingCollection,
            KeyScanCodeV2 keyScanCode, byte currentShift = 0)
        {
            var result = new MaxDeflectionData();
            // The initial values 32768, 50, 1 and 300 are the same numbers the per-layer patterns
            // below treat as "not customized". Changing one side without the other alters which
            // shift settings override.
            result.InitMaxDeflectionData(layerTotal, 32768, 50, 1, 300);

            // With no collection, the defaults from InitMaxDeflectionData are returned for every
            // layer.
            if (bindingCollection == null)
            {
                return result;
            }

            ControllerBinding controllerBindingBase = null;

            // Only the first base binding with this scan code counts. Its settings replace the
            // slot 0 defaults only when it has a virtual mapping and settings exist.
            if (bindingCollection.ControllerBindings.Any(x => x.XBBinding.KeyScanCode == keyScanCode))
            {
                controllerBindingBase =
                    bindingCollection.ControllerBindings.First(x => x.XBBinding.KeyScanCode == keyScanCode);

                if (controllerBindingBase.XBBinding.IsAnyActivatorVirtualMappingPresent &&
                    bindingCollection.VirtualDeviceSettings != null)
                {
                    result.VirtualLeftStickMaxDeflection[0] =
                        (ushort)bindingCollection.VirtualDeviceSettings.VirtualLeftStick.MaxDeflection;
                    result.VirtualRightStickMaxDeflection[0] =
                        (ushort)bindingCollection.VirtualDeviceSettings.VirtualRightStick.MaxDeflection;
                    result.VirtualGyroMaxDeflection[0] =
                        (ushort)bindingCollection.VirtualDeviceSettings.VirtualGyro.MaxDeflection;
                    result.VirtualGyroInitialDeflection[0] =
                        (ushort)bindingCollection.VirtualDeviceSettings.VirtualGyro.InitialDeflection;
                    result.VirtualGyroMultiplierX[0] =
                        (ushort)bindingCollection.VirtualDeviceSettings.VirtualGyro.MultiplierX;
                }
            }

            // Layer n reads ShiftXBBindingCollections[n - 1]. The collection list must therefore
            // hold at least layerTotal - 1 entries.
            for (var layerIndex = 1; layerIndex < layerTotal; layerIndex++)
            {
                ControllerBinding controllerBinding = null;

                if (bindingCollection.ShiftXBBindingCollections[layerIndex - 1].ControllerBindings.Any(x =>
                        x.XBBinding.KeyScanCode == keyScanCode))
                {
                    controllerBinding =
                        bindingCollection.ShiftXBBindingCollections[layerIndex - 1].ControllerBindings.First(x =>
                            x.XBBinding.KeyScanCode == keyScanCode);
                }

                // Every layer starts from slot 0. Because slot 0 can be overwritten further down,
                // later layers may start from values taken from an earlier shift layer.
                var maxDeflectionLeft = result.VirtualLeftStickMaxDeflection[0];
                var maxDeflectionRight = result.VirtualRightStickMaxDeflection[0];
                var maxDeflectionGyro = result.VirtualGyroMaxDeflection[0];
                var initDeflectionGyro = result.VirtualGyroInitialDeflection[0];
                var multPerMSecondX = result.VirtualGyroMultiplierX[0];

                // When the base binding exists but the shift layer does not map this key
                // virtually, only shift settings that differ from the defaults override. For
                // example, a shift left stick of 20000 replaces the base value, while 32768 keeps
                // it.
                if (controllerBindingBase != null)
                {
                    if (controllerBinding == null || !controllerBinding.XBBinding.IsAnyActivatorVirtualMappingPresent)
                    {
                        // The property pattern also fails when VirtualDeviceSettings is null, so a
                        // null settings object keeps the inherited value.
                        if (bindingCollection.ShiftXBBindingCollections[layerIndex - 1].VirtualDeviceSettings is
                            {VirtualLeftStick.MaxDeflection: not 32768})
                        {
                            maxDeflectionLeft =
                                (ushort)bindingCollection.ShiftXBBindingCollections[layerIndex - 1]
                                    .VirtualDeviceSettings
                                    .VirtualLeftStick.MaxDeflection;
                        }

                        if (bindingCollection.ShiftXBBindingCollections[layerIndex - 1]
                                .VirtualDeviceSettings is {VirtualRightStick.MaxDeflection: not 32768})
                        {
                            maxDeflectionRight =
                                (ushort)bindingCollection.ShiftXBBindingCollections[layerIndex - 1]
                                    .VirtualDeviceSettings
                                    .VirtualRightStick.MaxDeflection;
                        }

                        if (bindingCollection.ShiftXBBindingCollections[layerIndex - 1]
                                .VirtualDeviceSettings is {VirtualGyro.MaxDeflection: not 50})
                        {
                            maxDeflectionGyro =
                                (ushort)bindingCollection.ShiftXBBindingCollections[layerIndex - 1]
                                    .VirtualDeviceSettings
                                    .VirtualGyro.MaxDeflection;
                        }

                        if (bindingCollection.ShiftXBBindingCollections[layerIndex - 1]
                                .VirtualDeviceSettings is {VirtualGyro.InitialDeflection: not 1})
                        {
                            initDeflectionGyro =
                                (ushort)bindingCollection.ShiftXBBindingCollections[layerIndex - 1]
                                    .VirtualDeviceSettings
                                    .VirtualGyro.InitialDeflection;
                        }

                        if (bindingCollection.ShiftXBBindingCollections[layerIndex - 1]
                                .VirtualDeviceSettings is {VirtualGyro.MultiplierX: not 300})
                        {
                            multPerMSecondX =
                                (ushort)bindingCollection.ShiftXBBindingCollections[layerIndex - 1]
                                    .VirtualDeviceSettings
                                    .VirtualGyro.MultiplierX;
                        }
                    }
                }

                // A shift binding with a virtual mapping takes all five values from its layer's
                // settings, including values equal to the defaults.
                if (controllerBinding is {XBBinding.IsAnyActivatorVirtualMappingPresent: true})
                {
                    maxDeflectionLeft =
                        (ushort)bindingCollection.ShiftXBBindingCollections[layerIndex - 1].VirtualDeviceSettings
                            .VirtualLeftStick.MaxDeflection;
                    maxDeflectionRight =
                        (ushort)bindingCollection.ShiftXBBindingCollections[layerIndex - 1].VirtualDeviceSettings
                            .VirtualRightStick.MaxDeflection;
                    maxDeflectionGyro =
                        (ushort)bindingCollection.ShiftXBBindingCollections[layerIndex - 1].VirtualDeviceSettings
                            .VirtualGyro.MaxDeflection;
                    initDeflectionGyro =
                        (ushort)bindingCollection.ShiftXBBindingCollections[layerIndex - 1].VirtualDeviceSettings
                            .VirtualGyro.InitialDeflection;
                    multPerMSecondX =
                        (ushort)bindingCollection.ShiftXBBindingCollections[layerIndex - 1].VirtualDeviceSettings
                            .VirtualGyro.MultiplierX;

                    // When a shift is active and the base binding has no virtual mapping, this
                    // shift's values also replace slot 0. Later layers then start from them at the
                    // top of the loop.
                    if (currentShift > 0)
                    {
                        if (controllerBindingBase is not {XBBinding.IsAnyActivatorVirtualMappingPresent: true})
                        {
                            result.VirtualLeftStickMaxDeflection[0] = maxDeflectionLeft;
                            result.VirtualRightStickMaxDeflection[0] = maxDeflectionRight;
                            result.VirtualGyroMaxDeflection[0] = maxDeflectionGyro;
                            result.VirtualGyroInitialDeflection[0] = initDeflectionGyro;
                            result.VirtualGyroMultiplierX[0] = multPerMSecondX;
                        }
                    }
                }

                // Each layer's final values are stored at its own index. Slot 0 is written only by
                // the base step and the currentShift case above.
                result.VirtualLeftStickMaxDeflection[layerIndex] = maxDeflectionLeft;
                result.VirtualRightStickMaxDeflection[layerIndex] = maxDeflectionRight;
                result.VirtualGyroMaxDeflection[layerIndex] = maxDeflectionGyro;
                result.VirtualGyroInitialDeflection[layerIndex] = initDeflectionGyro;
                result.VirtualGyroMultiplierX[layerIndex] = multPerMSecondX;
            }

            return result;
        }
    }
}
