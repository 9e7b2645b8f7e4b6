/*
 * Decides whether a main-layer virtual mapping on a gamepad button, trackpad or stick carries into
 * a shift layer, and compiles the mouse's virtual global buttons into byte macros.
 * CompileMouseVirtualGlobalButtonManager drives the mouse path. The three Init helpers first
 * register buttons through one running index passed by ref. Then one stick macro covering all
 * layers, a zone macro for each qualifying layer and a scroll macro for each layer are built.
 * Stick and zone macros are byte blocks whose trailing length fields are patched to the next
 * block's size, closed by two three-byte jump blocks and handed to AddCustomMacrosToList; any
 * failure is traced and returns false, skipping later steps.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using JalraLia.NET.Common.Utils;
using BelsaZo;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XB;
using XBEliteWPF.Utils;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtilModel;
using DSEnums = reWASDCommon.Infrastructure.Enums;
using XBBindingDirectionalGroups = XBEliteWPF.Infrastructure.KeyBindingsModel.XBBindingDirectionalGroups;

namespace reWASDCommon.MacroCompilers
{
    public static partial class MacroCompiler
    {
        /// <summary>
        /// Returns false when the button has a virtual mapping or is unmapped on this layer or, for
        /// a shift layer, picks one up from the main layer; otherwise true. A modeIndex below 1 is
        /// read as the main layer, and larger values index ShiftXBBindingCollections[modeIndex -
        /// 1], so modeIndex must not exceed that list's count. Trace: the main binding has a
        /// virtual mapping and the shift layer has no binding for the button, so the shift-layer
        /// result is false.
        /// </summary>
        private static bool TrackPadCheckConvertToVirtual(MainXBBindingCollection bindingCollection, DSEnums.GamepadButton gamepadButton, int modeIndex)
        {
            // Starts as true, so a button with no binding on any layer consulted yields true.
            bool result = true;
            bool isAnyActivatorVirtualMappingPresent = false;
            // The main-layer binding is read for every modeIndex; on a shift layer this flag
            // stands for what the main layer would pass down.
            var gamepadButtonXBBinding = bindingCollection.TryGetValue(gamepadButton);
            if (gamepadButtonXBBinding != null)
            {
                if (gamepadButtonXBBinding.IsAnyActivatorVirtualMappingPresent || gamepadButtonXBBinding.IsUnmapped)
                {
                    isAnyActivatorVirtualMappingPresent = true;
                }
            }

            // On the main layer only the main binding counts: any virtual activator or an unmapped
            // binding gives false.
            if (modeIndex < 1)
            {
                if (isAnyActivatorVirtualMappingPresent)
                {
                    result = false;
                }
            }
            else
            {
                // Trackpad 1 directions use the Touchpad1 groups on both layers; every other
                // physical trackpad direction uses the Touchpad2 groups.
                if (gamepadButton.IsAnyPhysicalTrackPadDirection())
                {
                    // TouchPad in Shift mode
                    XBBindingDirectionalGroups.BaseTouchpadDirectionalGroup touchpadMainGroup =
                        gamepadButton.IsPhysicalTrackPad1Direction()
                            ? bindingCollection.Touchpad1DirectionalGroup
                            : bindingCollection.Touchpad2DirectionalGroup;
                    XBBindingDirectionalGroups.BaseTouchpadDirectionalGroup touchpadDirectionalGroup =
                        gamepadButton.IsPhysicalTrackPad1Direction()
                            ? bindingCollection.ShiftXBBindingCollections[modeIndex - 1].Touchpad1DirectionalGroup
                            : bindingCollection.ShiftXBBindingCollections[modeIndex - 1].Touchpad2DirectionalGroup;
                    // When main and shift groups disagree on TouchpadAnalogMode, the main-layer
                    // flag is dropped, so a main mapping alone no longer forces false on this
                    // shift layer.
                    if (touchpadMainGroup.TouchpadAnalogMode != touchpadDirectionalGroup.TouchpadAnalogMode)
                    {
                        isAnyActivatorVirtualMappingPresent = false;
                    }
                }

                // Both flags stay false when the shift layer has no binding for the button.
                bool shiftModeDoNotInherit = false;
                bool shiftGamepadButtonXBBinding = false;
                XBBinding buttonXbBinding = bindingCollection.ShiftXBBindingCollections[modeIndex - 1].TryGetValue(gamepadButton);
                if (buttonXbBinding != null)
                {
                    // DoNotInherit is seen only through the single activator, and only when it is
                    // a one-key virtual mapping with a non-null MappedKey; mappings on other
                    // activators cannot set it.
                    shiftModeDoNotInherit =
                        buttonXbBinding.SingleActivator.IsOneKeyVirtualMappingPresent &&
                        buttonXbBinding.SingleActivator.MappedKey != null &&
                        buttonXbBinding.SingleActivator.MappedKey.IsDoNotInherit;

                    // A DoNotInherit virtual mapping does not count as a shift-layer mapping here,
                    // while an unmapped shift binding still does.
                    if ((buttonXbBinding.IsAnyActivatorVirtualMappingPresent && !shiftModeDoNotInherit) || buttonXbBinding.IsUnmapped)
                    {
                        shiftGamepadButtonXBBinding = true;
                    }
                }

                // DoNotInherit overrides both sources: with it set the result stays true even when
                // the main flag is set or the shift binding is unmapped. Example: main flag true,
                // shift flag false, DoNotInherit false gives false.
                if (!shiftModeDoNotInherit && (shiftGamepadButtonXBBinding || isAnyActivatorVirtualMappingPresent))
                {
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Check if this steam trackpad inherit virtual stick from main to shift on any of layers
        /// </summary>
        /// <param name="modeIndex">0-main, n-shift</param>
        /// <param name="mainStickGroup">See main directional group</param>
        /// <param name="shiftStickGroup">Required if modeIndex bigger then 0</param>
        private static bool IsSteamTrackpadInheritVirtualStickFromMainToShift(
            int modeIndex,
            XBBindingDirectionalGroups.BaseTouchpadDirectionalGroup mainStickGroup,
            XBBindingDirectionalGroups.BaseTouchpadDirectionalGroup shiftStickGroup = null)
        {
            bool checkResult = false;
            // On the main layer the group qualifies when it is in analog mode, not in spring mode,
            // and bound to a virtual left, right or flick stick. A negative modeIndex matches
            // neither branch and returns false.
            if (modeIndex == 0)
            {
                checkResult = mainStickGroup.TouchpadAnalogMode && !mainStickGroup.SpringMode && 
                              (mainStickGroup.IsBoundToVirtualLeftStick || mainStickGroup.IsBoundToVirtualRightStick || mainStickGroup.IsBoundToFlickStick);
            }

            // On a shift layer a null shiftStickGroup returns false. A left or right virtual stick
            // carries over only when the shift group is analog, maps no direction virtually and is
            // not unmapped; the shift group's spring mode is not checked.
            if (modeIndex > 0 && shiftStickGroup != null)
            {
                if (mainStickGroup.TouchpadAnalogMode && !mainStickGroup.SpringMode)
                {
                    if (mainStickGroup.IsBoundToVirtualLeftStick || mainStickGroup.IsBoundToVirtualRightStick)
                    {
                        if (shiftStickGroup.TouchpadAnalogMode && !shiftStickGroup.IsAnyDirectionVirtualMappingPresent && !shiftStickGroup.IsUnmapped)
                        {
                            checkResult = true;
                        }
                    }
                }
                
                // A flick stick carries over under a looser test: only the shift group's X
                // direction must be free of virtual mappings, so Y-direction mappings do not block
                // it. Both branches can only set true, so either one passing is enough.
                if (mainStickGroup.TouchpadAnalogMode && !mainStickGroup.SpringMode && mainStickGroup.IsBoundToFlickStick && shiftStickGroup.TouchpadAnalogMode && !shiftStickGroup.IsXDirectionVirtualMappingPresent && !shiftStickGroup.IsUnmapped)
                {
                    checkResult = true;
                }
            }

            return checkResult;
        }

        /// <summary>
        /// Check if this steam trackpad inherit flick stick from main to shift on any of layers
        /// </summary>
        /// <param name="modeIndex">0-main, n-shift</param>
        /// <param name="mainStickGroup">See main directional group</param>
        /// <param name="shiftStickGroup">Required if modeIndex bigger than 0</param>
        private static bool IsSteamTrackpadInheritFlickStickFromMainToShift(
            int modeIndex,
            XBBindingDirectionalGroups.BaseTouchpadDirectionalGroup mainStickGroup,
            XBBindingDirectionalGroups.BaseTouchpadDirectionalGroup shiftStickGroup = null)
        {
            // Same rules as the flick branch of IsSteamTrackpadInheritVirtualStickFromMainToShift:
            // main analog, not spring, bound to a flick stick; on a shift layer the shift group
            // must also be analog, free of X-direction virtual mappings and not unmapped. A null
            // shift group or a negative modeIndex gives false.
            bool checkResult = false;
            if (modeIndex == 0)
            {
                checkResult = mainStickGroup.TouchpadAnalogMode && !mainStickGroup.SpringMode && mainStickGroup.IsBoundToFlickStick;

            }

            if (modeIndex > 0 && shiftStickGroup != null)
            {
                if (mainStickGroup.TouchpadAnalogMode && !mainStickGroup.SpringMode && mainStickGroup.IsBoundToFlickStick && shiftStickGroup.TouchpadAnalogMode && !shiftStickGroup.IsXDirectionVirtualMappingPresent && !shiftStickGroup.IsUnmapped)
                {
                    checkResult = true;
                }
            }

            return checkResult;
        }

        /// <summary>
        /// Check if this steam trackpad is virtual stick (solo or combined) or inherit virtual stick from main to shift on any of layers
        /// </summary>
        /// <param name="modeIndex">0-main, n-shift</param>
        /// <param name="mainStickGroup">See main directional group</param>
        /// <param name="shiftStickGroup">Required if modeIndex bigger then 0</param>
        private static bool IsSteamTrackpadVirtualStickOrInheritVirtualStickFromMain(
            int modeIndex,
            XBBindingDirectionalGroups.BaseTouchpadDirectionalGroup mainStickGroup,
            XBBindingDirectionalGroups.BaseTouchpadDirectionalGroup shiftStickGroup = null)
        {
            // Inheritance is checked first and also covers the main layer, which has no other way
            // to return true.
            if (IsSteamTrackpadInheritVirtualStickFromMainToShift(modeIndex, mainStickGroup, shiftStickGroup))
            {
                return true;
            }

            // Otherwise the shift layer's own group counts when it is analog, not spring and bound
            // to a virtual left or right stick; a flick stick on the shift layer alone does not
            // qualify here.
            if (modeIndex > 0 && shiftStickGroup != null)
            {
                if ((shiftStickGroup.TouchpadAnalogMode && !shiftStickGroup.SpringMode) && (shiftStickGroup.IsBoundToVirtualLeftStick || shiftStickGroup.IsBoundToVirtualRightStick))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        ///     Init all global buttons before compile
        /// </summary>
        private static bool InitMouseStickVirtualGlobalButtons(
            ref uint currentVirtualGlobalButtonIndex, ref VirtualGlobalButtons virtualGlobalButtons,
            ushort controllerIndexBitmask)
        {
            // Registers the single Mouse global button for the controller bits. The running index
            // is passed by ref and shared with the later Init helpers, and the Get calls in the
            // compile steps ask for this same kind per layer.
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask,
                VirtualGlobalAnalogButtonEnum.Mouse)) return false;
            return true;
        }

        /// <summary>
        ///     Init all global buttons before compile
        /// </summary>
        private static bool InitMouseStickZonesVirtualGlobalButtons(
            ref uint currentVirtualGlobalButtonIndex, ref VirtualGlobalButtons virtualGlobalButtons,
            ushort controllerIndexBitmask)
        {
            // The five zone kinds are registered in a fixed order, High, Up, Down, Left, Right;
            // the first failure returns false at once and the later kinds are not attempted.
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask,
                VirtualGlobalAnalogButtonEnum.MouseHigh)) return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask,
                VirtualGlobalAnalogButtonEnum.MouseHighUp)) return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask,
                VirtualGlobalAnalogButtonEnum.MouseHighDown)) return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask,
                VirtualGlobalAnalogButtonEnum.MouseHighLeft)) return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask,
                VirtualGlobalAnalogButtonEnum.MouseHighRight)) return false;
            return true;
        }

        /// <summary>
        ///     Init all global buttons before compile
        /// </summary>
        private static bool InitMouseScrollsVirtualGlobalButtons(
            ref uint currentVirtualGlobalButtonIndex, ref VirtualGlobalButtons virtualGlobalButtons,
            ushort controllerIndexBitmask)
        {
            // Same pattern for the four scroll directions, in the order Up, Down, Left, Right; a
            // failure stops at that direction.
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask,
                VirtualGlobalAnalogButtonEnum.MouseScrollUp)) return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask,
                VirtualGlobalAnalogButtonEnum.MouseScrollDown)) return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask,
                VirtualGlobalAnalogButtonEnum.MouseScrollLeft)) return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask,
                VirtualGlobalAnalogButtonEnum.MouseScrollRight)) return false;
            return true;
        }

        /// <summary>
        ///     Patch all elements virtual controls that supposed to be replaced with global buttons for mouse
        /// </summary>
        private static bool CompileMouseVirtualGlobalButtonManager(
            int layerTotal,
            MainXBBindingCollection bindingCollection,
            ref uint currentVirtualGlobalButtonIndex,
            ref VirtualGlobalButtons virtualGlobalButtons,
            DSEnums.ControllerTypeEnum controllerType, byte controllerIndex,
            ref REWASD_CONTROLLER_PROFILE controllerProfile, ref uint macroCounter, ref uint totalMacroSizeError,
            ref List<byte[]> slotMacroList, ref uint currentMacroIndex)
        {
            // Mouse stick global button detect
            if (!controllerType.IsMouse()) return false;

            // One bit per controller slot: controllerIndex 3 gives 1 << 3 = 0x0008. The ushort
            // cast keeps bits 0 to 15, so the bit survives only for indices below 16. Callers get
            // false both for a non-mouse controller and for any failure below.
            ushort controllerIndexBitmask = (ushort)(1 << controllerIndex);

            // Init all global buttons
            if (!InitMouseStickVirtualGlobalButtons(ref currentVirtualGlobalButtonIndex,
                ref virtualGlobalButtons, controllerIndexBitmask))
            {
                // Every Init step must finish before any compile step, because the compile steps
                // fetch buttons of these same kinds per layer; a failure here skips all
                // compilation.
                Tracer.TraceWrite("CompileMouseStickVirtualGlobalButtonManager: InitMouseStickVirtualGlobalButtons failed", false);
                return false;
            }

            // Init all global buttons
            if (!InitMouseStickZonesVirtualGlobalButtons(ref currentVirtualGlobalButtonIndex,
                ref virtualGlobalButtons, controllerIndexBitmask))
            {
                Tracer.TraceWrite("CompileMouseStickVirtualGlobalButtonManager: InitMouseStickZonesVirtualGlobalButtons failed", false);
                return false;
            }

            // Init all global buttons
            if (!InitMouseScrollsVirtualGlobalButtons(ref currentVirtualGlobalButtonIndex,
                ref virtualGlobalButtons, controllerIndexBitmask))
            {
                Tracer.TraceWrite("CompileMouseStickVirtualGlobalButtonManager: InitMouseScrollsVirtualGlobalButtons failed", false);
                return false;
            }

            // Mouse stick
            if (!CompileMouseStickVirtualGlobalButtonManager(layerTotal, ref currentVirtualGlobalButtonIndex,
                ref virtualGlobalButtons, controllerIndexBitmask,
                ref controllerProfile, ref macroCounter, ref totalMacroSizeError, 
                ref slotMacroList, ref currentMacroIndex))
            {
                // The stick macro is built before the per-layer loops and fetches a Mouse button
                // for every layer from 0 to layerTotal - 1.
                Tracer.TraceWrite("CompilePeripheral: CompileMouseStickVirtualGlobalButtonManager failed", false);
                return false;
            }

            // Mouse stick zones
            for (int modeIndex = 0; modeIndex < layerTotal; modeIndex++)
            {
                XBBindingDirectionalGroups.MouseDirectionalGroup mouseGroup;
                // Layer 0 reads the main collection's MouseDirectionalGroup and layer n reads
                // ShiftXBBindingCollections[n - 1], so layerTotal - 1 must not exceed that list's
                // count.
                mouseGroup = modeIndex == 0
                    ? bindingCollection.MouseDirectionalGroup
                    : bindingCollection.ShiftXBBindingCollections[modeIndex - 1].MouseDirectionalGroup;

                // Only spring-mode layers with at least one zone virtual mapping get a zone macro;
                // other layers are skipped without error, and the first failing layer stops the
                // whole method.
                if (mouseGroup.SpringMode && (mouseGroup.IsAnyZoneAllowedVirtualMappingPresent || mouseGroup.IsAnyZoneDirectionalVirtualMappingPresent))
                {
                    if (!CompileMouseStickZonesVirtualGlobalButtonManager(ref currentVirtualGlobalButtonIndex,
                        ref mouseGroup, ref virtualGlobalButtons, 
                        controllerType, controllerIndexBitmask,
                        ref controllerProfile, ref macroCounter, modeIndex, ref totalMacroSizeError,
                        ref slotMacroList, ref currentMacroIndex))
                    {
                        Tracer.TraceWrite("CompilePeripheral: CompileMouseStickZonesVirtualGlobalButtonManager failed", false);
                        return false;
                    }
                }
            }

            // Mouse scroll
            for (int modeIndex = 0; modeIndex < layerTotal; modeIndex++)
            {
                // The deltas are reset on every layer and replaced only by a MouseScrollDelta from
                // 1 to 10. Example: up delta 5 and down delta 12 give 5 and 2; a delta of 0 also
                // keeps 2.
                int scrollUpDelta = 2; // Default delta
                int scrollDownDelta = 2; // Default delta

                // Both bindings are read from bindingCollection itself on every iteration,
                // whatever the modeIndex.
                XBBinding upBinding = bindingCollection.TryGetValue(DSEnums.GamepadButton.BTN_MOUSE_SCROLL_UP);
                XBBinding downBinding = bindingCollection.TryGetValue(DSEnums.GamepadButton.BTN_MOUSE_SCROLL_DOWN);

                if (upBinding != null && upBinding.MouseScrollDelta > 0 && upBinding.MouseScrollDelta <= 10)
                {
                    scrollUpDelta = upBinding.MouseScrollDelta;
                }
                if (downBinding != null && downBinding.MouseScrollDelta > 0 && downBinding.MouseScrollDelta <= 10)
                {
                    scrollDownDelta = downBinding.MouseScrollDelta;
                }

                // The 1 to 10 range check keeps both byte casts lossless. Each layer compiles its
                // scroll macro under its own modeIndex, and one failure ends the method with
                // false.
                if (!CompileMouseScrollsVirtualGlobalButtonManager(ref currentVirtualGlobalButtonIndex,
                    ref virtualGlobalButtons,
                    controllerType, controllerIndexBitmask,
                    ref controllerProfile, ref macroCounter, modeIndex, ref totalMacroSizeError,
                    ref slotMacroList, ref currentMacroIndex,
                    (byte)scrollUpDelta, (byte)scrollDownDelta))
                {
                    Tracer.TraceWrite("CompilePeripheral: CompileMouseScrollsVirtualGlobalButtonManager failed", false);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        ///     Patch all elements virtual controls that supposed to be replaced with global buttons for mouse stick only
        /// </summary>
        private static bool CompileMouseStickVirtualGlobalButtonManager(
            int layerTotal,
            ref uint currentVirtualGlobalButtonIndex,
            ref VirtualGlobalButtons virtualGlobalButtons, ushort controllerIndexBitmask,
            ref REWASD_CONTROLLER_PROFILE controllerProfile, ref uint macroCounter, ref uint totalMacroSizeError, 
            ref List<byte[]> slotMacroList, ref uint currentMacroIndex)
        {
            // Add macro to custom bindings
            List<byte[]> customDataBytesList = new List<byte[]>();
            // Holds only the current layer's button; it is cleared at the top of each iteration so
            // the reset bytes cover just that button.
            List<VirtualGlobalAnalogButton> virtualGlobalAnalogButtonList = new List<VirtualGlobalAnalogButton>();
            for (int modeIndex = 0; modeIndex < layerTotal; modeIndex++)
            {
                virtualGlobalAnalogButtonList.Clear();
                // Fetches this layer's Mouse button, which InitMouseStickVirtualGlobalButtons must
                // have registered; a null or invalid result aborts before AddCustomMacrosToList is
                // called, so no part of the stick macro reaches the profile.
                VirtualGlobalAnalogButton virtualGlobalButton = virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask,
                    VirtualGlobalAnalogButtonEnum.Mouse, (byte)modeIndex, true);
                if (virtualGlobalButton == null || !virtualGlobalButton.IsValid())
                {
                    Tracer.TraceWrite("CompileMouseStickVirtualGlobalButtonManager: GetVirtualGlobalAnalogButton failed", false);
                    return false;
                }
                virtualGlobalAnalogButtonList.Add(virtualGlobalButton);

                // Each layer contributes four blocks: a 5-byte divider, a 5-byte divider carrying
                // the layer index in its third byte, alwaysTrigger and the trigger block. The last
                // two bytes of the first three are placeholders filled below. Layer indices above
                // 255 wrap in the byte cast.
                byte[] customBindingDivider = { 0xD0, 0x0A, 0x00, 0x00, 0x00 };
                byte[] customBindingImmediateDivider = { 0xD0, 0x01, (byte)modeIndex, 0x00, 0x00 };

                byte[] alwaysTrigger;
                // The reset bytes for this layer's button plus a 3-byte tail whose last two bytes
                // later hold the trigger block's length; with R reset bytes it is R + 3 long.
                alwaysTrigger = (new List<byte[]>
                    {
                        CompileVirtualGlobalAnalogButtonReset(ref virtualGlobalAnalogButtonList),
                        new byte[] { 0x06, 0x00, 0x00 }
                    }).SelectMany(x => x).ToArray();

                // Immediate trigger logic
                byte[] immediateTriggerButtonLogicDataBytes;
                // Five bytes ending in the button's index, low byte first: index 300 is written
                // 0x2C, 0x01.
                immediateTriggerButtonLogicDataBytes = (new List<byte[]>
                    {
                        new byte[] { 0x5A, 0x00, 0x00, (byte) (virtualGlobalButton.VirtualGlobalButtonIndex % 256), (byte) (virtualGlobalButton.VirtualGlobalButtonIndex / 256)}
                    }).SelectMany(x => x).ToArray();

                // Each length field is little-endian and holds the size of the block right after
                // it; here the divider gets 5, written 0x05, 0x00, for the layer divider.
                customBindingDivider[customBindingDivider.Length - 2] = (byte)(customBindingImmediateDivider.Length % 256);
                customBindingDivider[customBindingDivider.Length - 1] = (byte)(customBindingImmediateDivider.Length / 256);

                // The layer divider gets R + 3, the length of alwaysTrigger.
                customBindingImmediateDivider[customBindingImmediateDivider.Length - 2] = (byte)(alwaysTrigger.Length % 256);
                customBindingImmediateDivider[customBindingImmediateDivider.Length - 1] = (byte)(alwaysTrigger.Length / 256);
                // alwaysTrigger's tail gets 5 for the trigger block, so one layer totals 5 + 5 +
                // (R + 3) + 5 = R + 18 bytes.
                alwaysTrigger[alwaysTrigger.Length - 2] = (byte)(immediateTriggerButtonLogicDataBytes.Length % 256);
                alwaysTrigger[alwaysTrigger.Length - 1] = (byte)(immediateTriggerButtonLogicDataBytes.Length / 256);

                customDataBytesList.Add(customBindingDivider);
                customDataBytesList.Add(customBindingImmediateDivider);
                customDataBytesList.Add(alwaysTrigger);
                customDataBytesList.Add(immediateTriggerButtonLogicDataBytes);
            }

            // Single jump to end (separate to detect macro size exactly) don't care of virtualGlobalAnalogButtonList
            byte[] jumpToEnd = { 0x14, 0x02, 0x00 };
            // Kept as its own 3-byte entry so the size measured next includes it; it is added once
            // after all layers, not per layer.
            customDataBytesList.Add(jumpToEnd);

            // CALCULATE OFFSET TO THE END OF MACRO
            int macroSize = XBUtils.GetListRangeElementsTotalSize(ref customDataBytesList, 0, customDataBytesList.Count);
            // The offset is negative, and its magnitude is the whole macro plus the three bytes of
            // the block that will hold it. Example: two layers with R = 10 give 2 × 28 + 3 = 59
            // bytes, so the offset is -(59 + 3) = -62.
            int currentOffsetSize = 0 - (macroSize + 3);

            // Two's-complement split into little-endian bytes: -62 masks to 0xFFC2, giving low
            // 0xC2 and high 0xFF. The split is exact only while the offset stays within the signed
            // 16-bit range.
            byte jumpLowByte = (byte)(currentOffsetSize & 0x00FF);
            byte jumpHighByte = (byte)((currentOffsetSize & 0xFF00) >> 8);

            // Appended after the size was measured, so that measurement covers everything except
            // this block, which the + 3 accounts for.
            byte[] jumpToBeginning = { 0x06, jumpLowByte, jumpHighByte };
            customDataBytesList.Add(jumpToBeginning);

            byte[] customData = (customDataBytesList).SelectMany(x => x).ToArray();

            // Add macro
            if (customData.Length > 0)
            {
                byte[] _virtualMoveMacroData = new byte[1];
                // All layers go in as one macro with fixed arguments. A false return is traced as
                // a total macro size error and returned, with macroCounter, slotMacroList and
                // currentMacroIndex as that call left them.
                if (!AddCustomMacrosToList(ref controllerProfile, ref macroCounter, 0, 
                    ref customData, ref _virtualMoveMacroData, 
                    ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError, 
                    0, 0, 0, 0, 0, 0, 0, 0, 
                    0xCA, 0, 0, 
                    0, true, "skip"))
                {
                    Tracer.TraceWrite("CompileMouseStickVirtualGlobalButtonManager: TotalMacroSizeError!", false);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        ///     Patch all elements virtual controls that supposed to be replaced with global buttons for mouse stick zones only
        /// </summary>
        private static bool CompileMouseStickZonesVirtualGlobalButtonManager(
            ref uint currentVirtualGlobalButtonIndex,
            ref XBBindingDirectionalGroups.MouseDirectionalGroup mouseGroup,
            ref VirtualGlobalButtons virtualGlobalButtons,
            DSEnums.ControllerTypeEnum controllerType, ushort controllerIndexBitmask,
            ref REWASD_CONTROLLER_PROFILE controllerProfile, ref uint macroCounter, int modeIndex, ref uint totalMacroSizeError,
            ref List<byte[]> slotMacroList, ref uint currentMacroIndex)
        {
            // Run only for mouse
            if (!controllerType.IsMouse()) return false;

            // Skip default mouse deadzone!
            if (mouseGroup.XHigh == 0) return true;

            // Convert values to integer
            uint noiseFilter = mouseGroup.NoiseFilter;
            // Only the low 16 bits of each uint reach the macro through the % 256 and / 256 byte
            // casts: a scale factor of 300 is written 0x2C, 0x01.
            uint scaleFactorX = mouseGroup.ScaleFactorX;
            uint scaleFactorY = mouseGroup.ScaleFactorY;
            // zoneHigh is written three times below as a 16-bit little-endian value; XHigh 1000
            // becomes 0xE8, 0x03.
            ushort zoneHigh = mouseGroup.XHigh;

            // Compile virtual button data
            List<byte[]> customDataBytesList = new List<byte[]>();

            // WTF #1
            byte[] wtf = { 0xE8, 0x00, 0x0A, 0x00, 0xE8, 0x01, 0x0A, 0x00, 0x20, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), 0x9E, 0x21, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), 0xA1, 0x96, 0x9F, 0x00, 0x00, 0x96, 0xA5, 0x00, 0x00, 0x96, 0xA2, 0x00, 0x00, 0x96, 0xA8, 0x00, 0x00, 0x96, 0xAC, 0x00, 0x00, 0x96, 0xAD, 0x00, 0x00 };
            // The first block, 40 bytes, with the controller bitmask written low byte first in two
            // places.
            customDataBytesList.Add(wtf);
            // Flattening the one-element list just yields wtf.Length, 40; this value shortens the
            // final jump offset.
            int skipSize = (new List<byte[]>
                {
                    wtf
                }).SelectMany(x => x).ToArray().Length;

            // Zone move logic
            byte[] zoneMoveLogic = { 0x20, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), 0x9D, 0x21, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), 0xA0, 0xB6, 0x9F, 0x9D, 0xB8, 0x9F, 0x9E, 0xAE, 0x9F, 0x00, 0x00, 0x07, 0x00, 0x96, 0xAC, 0x00, 0x00, 0x06, 0x0A, 0x00, 0xAA, 0xAC, (byte)((noiseFilter + 1) % 256), (byte)((noiseFilter + 1) / 256), 0x04, 0x00, 0x98, 0xAC, 0x01, 0x00, 0xB6, 0xA2, 0xA1, 0xB8, 0xA2, 0xA0, 0xAE, 0xA2, 0x00, 0x00, 0x07, 0x00, 0x96, 0xAD, 0x00, 0x00, 0x06, 0x0A, 0x00, 0xAA, 0xAD, (byte)((noiseFilter + 1) % 256), (byte)((noiseFilter + 1) / 256), 0x04, 0x00, 0x98, 0xAD, 0x01, 0x00 };
            // Embeds noiseFilter + 1 twice and the bitmask twice, each as 16-bit little-endian
            // values; noiseFilter 4 is written 0x05, 0x00.
            customDataBytesList.Add(zoneMoveLogic);

            // Extra noise filter logic + smoothing
            customDataBytesList.Add(SmoothingDelta(false, 10, noiseFilter));
            // The two SmoothingDelta blocks, false before true, both built with 10 and the same
            // noiseFilter, come right after the move block.
            customDataBytesList.Add(SmoothingDelta(true, 10, noiseFilter));

            // Compile scale factor logic
            byte[] scaleFactorXLogic = { 0xB6, 0xA4, 0xA3, 0xC3, 0xA3, 0x02, 0x00, 0xBF, 0xA4, 0x9C, 0xA4,
                (byte)(scaleFactorX % 256), (byte)(scaleFactorX / 256) };
            // Each scale block is 13 bytes ending in its 16-bit scale factor; X is added before Y.
            customDataBytesList.Add(scaleFactorXLogic);
            byte[] scaleFactorYLogic = { 0xB6, 0xA7, 0xA6, 0xC3, 0xA6, 0x02, 0x00, 0xBF, 0xA7, 0x9C, 0xA7,
                (byte)(scaleFactorY % 256), (byte)(scaleFactorY / 256) };
            customDataBytesList.Add(scaleFactorYLogic);

            // All five zone buttons for this layer are fetched before any is checked; the kinds
            // must match those InitMouseStickZonesVirtualGlobalButtons registered.
            VirtualGlobalAnalogButton virtualGlobalButtonMouse = virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask,
                VirtualGlobalAnalogButtonEnum.MouseHigh, (byte)modeIndex, true);
            VirtualGlobalAnalogButton virtualGlobalButtonUp = virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask,
                VirtualGlobalAnalogButtonEnum.MouseHighUp, (byte)modeIndex, true);
            VirtualGlobalAnalogButton virtualGlobalButtonDown = virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask,
                VirtualGlobalAnalogButtonEnum.MouseHighDown, (byte)modeIndex, true);
            VirtualGlobalAnalogButton virtualGlobalButtonLeft = virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask,
                VirtualGlobalAnalogButtonEnum.MouseHighLeft, (byte)modeIndex, true);
            VirtualGlobalAnalogButton virtualGlobalButtonRight = virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask,
                VirtualGlobalAnalogButtonEnum.MouseHighRight, (byte)modeIndex, true);
            // One null or invalid button abandons this layer's macro with false before
            // AddCustomMacrosToList runs, and the caller then stops compiling.
            if (!(virtualGlobalButtonMouse != null && virtualGlobalButtonMouse.IsValid() &&
                  virtualGlobalButtonUp != null && virtualGlobalButtonUp.IsValid() &&
                  virtualGlobalButtonDown != null && virtualGlobalButtonDown.IsValid() &&
                  virtualGlobalButtonLeft != null && virtualGlobalButtonLeft.IsValid() &&
                  virtualGlobalButtonRight != null && virtualGlobalButtonRight.IsValid()))
            {
                Tracer.TraceWrite("CompileMouseStickZonesVirtualGlobalButtonManager: GetVirtualGlobalAnalogButton failed", false);
                return false;
            }

            // The reset bytes built into alwaysTrigger cover all five buttons, in this order.
            List<VirtualGlobalAnalogButton> virtualGlobalAnalogButtonList = new List<VirtualGlobalAnalogButton>
            {
                virtualGlobalButtonMouse, virtualGlobalButtonUp, virtualGlobalButtonDown,
                virtualGlobalButtonLeft, virtualGlobalButtonRight
            };

            // Same header pair as the stick macro: a divider whose length field becomes 5, and a
            // divider carrying the layer index in its third byte.
            byte[] customBindingDivider = { 0xD0, 0x0A, 0x00, 0x00, 0x00 };
            byte[] customBindingImmediateDivider = { 0xD0, 0x01, (byte)modeIndex, 0x00, 0x00 };

            byte[] alwaysTrigger;
            alwaysTrigger = (new List<byte[]>
            {
                CompileVirtualGlobalAnalogButtonReset(ref virtualGlobalAnalogButtonList),
                new byte[] { 0x06, 0x00, 0x00 }
            }).SelectMany(x => x).ToArray();

            // Immediate trigger logic
            List<byte[]> finalInOutBytesList = new List<byte[]>();
            // Each of the three blocks without PrimaryKey in its name ends in a 3-byte tail whose
            // last two bytes are patched with the length of the block after it. This one is 40
            // bytes, holds zoneHigh twice and all five button indexes, low byte first.
            byte[] movePositiveLogic = (new List<byte[]>
                    {
                        new byte[]
                        {
                            0xAA, 0xA4,(byte) (zoneHigh % 256), (byte) (zoneHigh / 256),
                            0x22, 0x00, 
                            0xAA, 0xA7, (byte) (zoneHigh % 256), (byte) (zoneHigh / 256),
                            0x1C, 0x00, 
                            0x5B, 0x00, 0x00, 
                            (byte) (virtualGlobalButtonMouse.VirtualGlobalButtonIndex % 256), (byte) (virtualGlobalButtonMouse.VirtualGlobalButtonIndex / 256),
                            0x5B, 0x00, 0x00, 
                            (byte) (virtualGlobalButtonUp.VirtualGlobalButtonIndex % 256), (byte) (virtualGlobalButtonUp.VirtualGlobalButtonIndex / 256),
                            0x5B, 0x00, 0x00, 
                            (byte) (virtualGlobalButtonDown.VirtualGlobalButtonIndex % 256), (byte) (virtualGlobalButtonDown.VirtualGlobalButtonIndex / 256),
                            0x5B, 0x00, 0x00, 
                            (byte) (virtualGlobalButtonLeft.VirtualGlobalButtonIndex % 256), (byte) (virtualGlobalButtonLeft.VirtualGlobalButtonIndex / 256),
                            0x5B, 0x00, 0x00, 
                            (byte) (virtualGlobalButtonRight.VirtualGlobalButtonIndex % 256), (byte) (virtualGlobalButtonRight.VirtualGlobalButtonIndex / 256),
                            0x06, 0x00, 0x00
                        }
                    })
                .SelectMany(x => x).ToArray();

            // Five bytes carrying the Mouse button index; its length, 5, goes into
            // movePositiveLogic's tail.
            byte[] movePositivePrimaryKeyLogic = (new List<byte[]>
                    {
                        new byte[]
                        {
                            0x5A, 0x00, 0x00, 
                            (byte) (virtualGlobalButtonMouse.VirtualGlobalButtonIndex % 256), (byte) (virtualGlobalButtonMouse.VirtualGlobalButtonIndex / 256)
                        }
                    })
                .SelectMany(x => x).ToArray();

            // 19 bytes: zoneHigh after 0xA4, then the Left and Right indexes, then the 3-byte
            // tail.
            byte[] moveNegativePositiveLogic = (new List<byte[]>
                    {
                        new byte[]
                        {
                            0xAA, 0xA4,(byte) (zoneHigh % 256), (byte) (zoneHigh / 256),
                            0x0D, 0x00, 
                            0x5B, 0x00, 0x00, 
                            (byte) (virtualGlobalButtonLeft.VirtualGlobalButtonIndex % 256), (byte) (virtualGlobalButtonLeft.VirtualGlobalButtonIndex / 256),
                            0x5B, 0x00, 0x00, 
                            (byte) (virtualGlobalButtonRight.VirtualGlobalButtonIndex % 256), (byte) (virtualGlobalButtonRight.VirtualGlobalButtonIndex / 256),
                            0x06, 0x00, 0x00
                        }
                    })
                .SelectMany(x => x).ToArray();

            // 27 bytes; its length is patched into moveNegativePositiveLogic's tail as 0x1B, 0x00.
            // Left and Right swap places between its two halves.
            byte[] moveNegativePositivePrimaryKeyLogic = (new List<byte[]>
                    {
                        new byte[]
                        {
                            0xC3, 0xA3, 0x0D, 0x00, 0x5A, 0x00, 0x00, 
                            (byte) (virtualGlobalButtonLeft.VirtualGlobalButtonIndex % 256), (byte) (virtualGlobalButtonLeft.VirtualGlobalButtonIndex / 256),
                            0x5B, 0x00, 0x00, 
                            (byte) (virtualGlobalButtonRight.VirtualGlobalButtonIndex % 256), (byte) (virtualGlobalButtonRight.VirtualGlobalButtonIndex / 256),
                            0x06, 0x0A, 0x00, 
                            0x5B, 0x00, 0x00, 
                            (byte) (virtualGlobalButtonLeft.VirtualGlobalButtonIndex % 256), (byte) (virtualGlobalButtonLeft.VirtualGlobalButtonIndex / 256),
                            0x5A, 0x00, 0x00, 
                            (byte) (virtualGlobalButtonRight.VirtualGlobalButtonIndex % 256), (byte) (virtualGlobalButtonRight.VirtualGlobalButtonIndex / 256)
                        }
                    })
                .SelectMany(x => x).ToArray();

            // Same 19-byte layout as moveNegativePositiveLogic, with 0xA7 in place of 0xA4 and the
            // Up and Down indexes.
            byte[] moveNegativeLogic = (new List<byte[]>
                    {
                        new byte[]
                        {
                            0xAA, 0xA7, (byte) (zoneHigh % 256), (byte) (zoneHigh / 256),
                            0x0D, 0x00, 
                            0x5B, 0x00, 0x00, 
                            (byte) (virtualGlobalButtonUp.VirtualGlobalButtonIndex % 256), (byte) (virtualGlobalButtonUp.VirtualGlobalButtonIndex / 256),
                            0x5B, 0x00, 0x00, 
                            (byte) (virtualGlobalButtonDown.VirtualGlobalButtonIndex % 256), (byte) (virtualGlobalButtonDown.VirtualGlobalButtonIndex / 256),
                            0x06, 0x00, 0x00
                        }
                    })
                .SelectMany(x => x).ToArray();

            // Mirrors moveNegativePositivePrimaryKeyLogic with Down and Up in place of Left and
            // Right, also 27 bytes.
            byte[] moveNegativePrimaryKeyLogic = (new List<byte[]>
                    {
                        new byte[]
                        {
                            0xC3, 0xA6, 0x0D, 0x00, 0x5A, 0x00, 0x00,
                            (byte) (virtualGlobalButtonDown.VirtualGlobalButtonIndex % 256), (byte) (virtualGlobalButtonDown.VirtualGlobalButtonIndex / 256),
                            0x5B, 0x00, 0x00, 
                            (byte) (virtualGlobalButtonUp.VirtualGlobalButtonIndex % 256), (byte) (virtualGlobalButtonUp.VirtualGlobalButtonIndex / 256),
                            0x06, 0x0A, 0x00, 
                            0x5B, 0x00, 0x00, 
                            (byte) (virtualGlobalButtonDown.VirtualGlobalButtonIndex % 256), (byte) (virtualGlobalButtonDown.VirtualGlobalButtonIndex / 256),
                            0x5A, 0x00, 0x00, 
                            (byte) (virtualGlobalButtonUp.VirtualGlobalButtonIndex % 256), (byte) (virtualGlobalButtonUp.VirtualGlobalButtonIndex / 256)
                        }
                    })
                .SelectMany(x => x).ToArray();

            // Patch high/low length
            movePositiveLogic[movePositiveLogic.Length - 2] = (byte)(movePositivePrimaryKeyLogic.Length % 256);
            // Lengths come from the arrays themselves, so bytes added to a primary block are
            // picked up automatically; the patched field must stay the last two bytes of each
            // logic block.
            movePositiveLogic[movePositiveLogic.Length - 1] = (byte)(movePositivePrimaryKeyLogic.Length / 256);
            moveNegativePositiveLogic[moveNegativePositiveLogic.Length - 2] = (byte)(moveNegativePositivePrimaryKeyLogic.Length % 256);
            moveNegativePositiveLogic[moveNegativePositiveLogic.Length - 1] = (byte)(moveNegativePositivePrimaryKeyLogic.Length / 256);
            moveNegativeLogic[moveNegativeLogic.Length - 2] = (byte)(moveNegativePrimaryKeyLogic.Length % 256);
            moveNegativeLogic[moveNegativeLogic.Length - 1] = (byte)(moveNegativePrimaryKeyLogic.Length / 256);

            // The six blocks are flattened in fixed order into one array of 40 + 5 + 19 + 27 + 19
            // + 27 = 137 bytes, the only entry of finalInOutBytesList.
            finalInOutBytesList.Add((new List<byte[]>
                {
                    movePositiveLogic,
                    movePositivePrimaryKeyLogic,
                    moveNegativePositiveLogic,
                    moveNegativePositivePrimaryKeyLogic,
                    moveNegativeLogic,
                    moveNegativePrimaryKeyLogic
                })
                .SelectMany(x => x).ToArray());
            // The same 137-byte sequence, flattened once more into its own array.
            byte[] moveNegativeUpDownLogic = (new List<byte[]>
                    {
                        finalInOutBytesList[0]
                    })
                .SelectMany(x => x).ToArray();

            // Header lengths are set as in the stick macro: the divider gets 5 and the layer
            // divider gets alwaysTrigger's length.
            customBindingDivider[customBindingDivider.Length - 2] = (byte)(customBindingImmediateDivider.Length % 256);
            customBindingDivider[customBindingDivider.Length - 1] = (byte)(customBindingImmediateDivider.Length / 256);
            customBindingImmediateDivider[customBindingImmediateDivider.Length - 2] = (byte)(alwaysTrigger.Length % 256);
            customBindingImmediateDivider[customBindingImmediateDivider.Length - 1] = (byte)(alwaysTrigger.Length / 256);
            // alwaysTrigger's tail gets 137, written 0x89, 0x00.
            alwaysTrigger[alwaysTrigger.Length - 2] = (byte)(moveNegativeUpDownLogic.Length % 256);
            alwaysTrigger[alwaysTrigger.Length - 1] = (byte)(moveNegativeUpDownLogic.Length / 256);

            customDataBytesList.Add(customBindingDivider);
            customDataBytesList.Add(customBindingImmediateDivider);
            customDataBytesList.Add(alwaysTrigger);
            customDataBytesList.Add(moveNegativeUpDownLogic);

            // Remove WTF
            byte[] removeWTF = { 0xB6, 0x9E, 0x9D, 0xB6, 0xA1, 0xA0 };
            // Six bytes placed after the zone logic and before both jump blocks, so they count
            // toward macroSize.
            customDataBytesList.Add(removeWTF);

            // Solo jump to end (separate to detect macro size exactly)
            byte[] jumpToEnd = { 0x14, 0x02, 0x00 };
            customDataBytesList.Add(jumpToEnd);

            // CALCULATE OFFSET TO THE END OF MACRO
            int macroSize = XBUtils.GetListRangeElementsTotalSize(ref customDataBytesList, 0, customDataBytesList.Count);
            // Unlike the stick macro, skipSize shortens the offset, so its magnitude stops 40
            // bytes short of the macro start, at the end of the wtf block. Example: macroSize 400
            // gives 40 - 403 = -363, split from 0xFE95 into low 0x95 and high 0xFE.
            int currentOffsetSize = skipSize - (macroSize + 3);

            byte jumpLowByte = (byte)(currentOffsetSize & 0x00FF);
            byte jumpHighByte = (byte)((currentOffsetSize & 0xFF00) >> 8);

            byte[] jumpToBeginning = { 0x06, jumpLowByte, jumpHighByte };
            customDataBytesList.Add(jumpToBeginning);

            byte[] customData = (customDataBytesList).SelectMany(x => x).ToArray();

            // Add macro
            if (customData.Length > 0)
            {
                byte[] _virtualMoveMacroData = new byte[1];

                // Same AddCustomMacrosToList arguments as the stick macro; the caller makes one
                // call per qualifying layer, each adding its own macro.
                if (!AddCustomMacrosToList(ref controllerProfile, ref macroCounter, 0, 
                    ref customData, ref _virtualMoveMacroData, 
                    ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError,
                    0, 0, 0, 0, 0, 0, 0, 0, 
                    0xCA, 0, 0, 
                    0, true, "skip"))
                {
                    Tracer.TraceWrite("CompileMouseStickZonesVirtualGlobalButtonManager: TotalMacroSizeError!", false);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The stick counterpart of IsSteamTrackpadInheritVirtualStickFromMainToShift: on the main
        /// layer whether the stick is a virtual stick or a flick stick; on a shift layer whether
        /// the shift layer keeps the main layer's virtual stick because it maps none of the
        /// stick's directions and does not unmap it.
        /// </summary>
        private static bool IsVirtualStickInheritFromMainToShift(DSEnums.ControllerTypeEnum controllerType, int modeIndex,
            XBBindingDirectionalGroups.BaseDirectionalAnalogGroup mainStickGroup, XBBindingDirectionalGroups.BaseDirectionalAnalogGroup shiftStickGroup = null)
        {
            // Only gamepad controllers qualify; unlike the trackpad checks, analog and spring mode
            // are not consulted.
            if (!controllerType.IsGamepad())
                return false;

            bool isMainVirtualStick = mainStickGroup.IsBoundToVirtualLeftStick || mainStickGroup.IsBoundToVirtualRightStick ||
                                      mainStickGroup.IsBoundToFlickStick;
            if (modeIndex == 0)
                return isMainVirtualStick;

            // Any nonzero modeIndex, negative included, is treated as a shift layer, and a null
            // shiftStickGroup yields false through IsStickShiftGroupFree.
            return isMainVirtualStick && IsStickShiftGroupFree(shiftStickGroup);
        }

        /// <summary>
        /// Like IsVirtualStickInheritFromMainToShift, limited to a flick stick.
        /// </summary>
        private static bool IsFlickStickInheritFromMainToShift(DSEnums.ControllerTypeEnum controllerType, int modeIndex,
            XBBindingDirectionalGroups.BaseDirectionalAnalogGroup mainStickGroup, XBBindingDirectionalGroups.BaseDirectionalAnalogGroup shiftStickGroup = null)
        {
            // A main stick not bound to a flick stick returns false on every layer, even if it is
            // a virtual left or right stick.
            if (!controllerType.IsGamepad() || !mainStickGroup.IsBoundToFlickStick)
                return false;

            // On shift layers the flick stick carries over only when the shift group is free, so a
            // shift group with its own flick stick returns false.
            return modeIndex == 0 || IsStickShiftGroupFree(shiftStickGroup);
        }

        /// <summary>
        /// True only for a non-null shift group with no direction virtual mapping, not unmapped and
        /// bound to no virtual left, right or flick stick; any one of these on the shift layer
        /// stops inheritance in both callers.
        /// </summary>
        private static bool IsStickShiftGroupFree(XBBindingDirectionalGroups.BaseDirectionalAnalogGroup shiftStickGroup)
        {
            return shiftStickGroup != null && !shiftStickGroup.IsAnyDirectionVirtualMappingPresent && !shiftStickGroup.IsUnmapped &&
                   !shiftStickGroup.IsBoundToVirtualLeftStick && !shiftStickGroup.IsBoundToVirtualRightStick && !shiftStickGroup.IsBoundToFlickStick;
        }
    }
}
