/*
 * Builds the byte sequences for virtual global buttons. These include fixed-layout press and reset
 * blocks, per-layer check blocks, and a larger per-button manager macro that registers every
 * helper button and stores the result in the profile's macro list. Every helper button is
 * requested from a shared VirtualGlobalButtons pool with a current index passed by reference, so
 * all calls in one compile pass must share the same pool and index. Button indices are written as
 * two bytes, low byte first. Several blocks also carry a two-byte count of the bytes that follow,
 * which is why the size properties compile a dummy block and measure it. The manager registers its
 * helpers, emits per-layer entries and conditional blocks, then appends the process offset, the
 * special-mode block, a return and a backward offset, and finally stores the macro.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using BelsaZo;
using reWASDCommon.Infrastructure.Enums;
using JalraLia.NET.Common.Utils;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XB;
using XBEliteWPF.Utils.XBUtilModel;
using XBEliteWPF.Utils.Extensions;
namespace reWASDCommon.MacroCompilers
{
    public static partial class MacroCompiler
    {
        /// <summary>
        /// Requests one digital helper for the gamepad button (selector 150) and then one analog
        /// helper per layer. It then emits the base-layer entry, one 11-byte block per analog
        /// helper, and a 33-byte tail that resets and then presses the digital helper. For example,
        /// layerTotal 3 gives 4 + 3×11 + 33 = 70 bytes. It traces and returns null when the type is
        /// None or any helper comes back null or invalid.
        /// </summary>
        private static byte[]  CompileVirtualGlobalAnalogButtonToBase(int layerTotal, ref uint currentVirtualGlobalButtonIndex, VirtualGlobalAnalogButtonEnum sourceGlobalAnalogButtonType, GamepadButton gamepadButton, ref VirtualGlobalButtons virtualGlobalButtons, ControllerTypeEnum controllerType, ushort controllerIndexBitmask)
        {
            // None is rejected before any helper is requested, so the pool and the current index
            // are not touched in that case.
            if (sourceGlobalAnalogButtonType == VirtualGlobalAnalogButtonEnum.None)
            {
                Tracer.TraceWrite("CompileVirtualGlobalAnalogButtonToBase: invalid GlobalButtonType. ");
                return null;
            }

            // The digital helper is requested before the per-layer analog helpers, so the
            // allocation order is the digital one first, then layers 0 to layerTotal−1.
            var virtualGlobalDigitalButton = virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask,
                new AssociatedControllerButtonCompiler(gamepadButton), 150);
            if (virtualGlobalDigitalButton is null || !virtualGlobalDigitalButton.IsValid())
            {
                Tracer.TraceWrite("CompileVirtualGlobalAnalogButtonToBase: GetVirtualGlobalButton failed. " +
                    GetGamepadButtonDescriptionForTrace(gamepadButton, controllerType));
                return null;
            }

            // All analog helpers are gathered before any bytes are written, so a failure on any
            // layer returns null and never yields a partial sequence.
            var analogVirtualGlobalButtons = new List<VirtualGlobalAnalogButton>();
            // With layerTotal 0 no analog helper is requested, and the result is only the base
            // entry plus the tail, 37 bytes.
            for (var layerIndex = 0; layerIndex < layerTotal; layerIndex++)
            {
                var virtualGlobalAnalogButton = virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask,
                    sourceGlobalAnalogButtonType, (byte)layerIndex);
                if (virtualGlobalAnalogButton is null || !virtualGlobalAnalogButton.IsValid())
                {
                    Tracer.TraceWrite("CompileVirtualGlobalAnalogButtonToBase: GetVirtualGlobalAnalogButton failed. " +
                        GetGamepadButtonDescriptionForTrace(sourceGlobalAnalogButtonType));
                    return null;
                }
                analogVirtualGlobalButtons.Add(virtualGlobalAnalogButton);
            }
            var result = new List<byte[]>
            {
                new byte[] { 0x96, 0x20, 0x00, 0x00 }, // jumptolayer base
            };

            foreach (var analogVirtualGlobalButton in analogVirtualGlobalButtons)
            {
                // The index goes in low byte first; index 300 gives 0x2C, 0x01. The pair 0x04,
                // 0x00 equals the count of the four bytes that follow it.
                result.Add(new byte[] { 0x1f, 0x00, 0x00, (byte)(analogVirtualGlobalButton.VirtualGlobalButtonIndex % 256), (byte)(analogVirtualGlobalButton.VirtualGlobalButtonIndex / 256), 0x04, 0x00, 0x98, 0x20, 0x01, 0x00 });
            }

            // The 0x0f and 0x0c values here are constants. They match
            // VirtualGlobalDigitalButtonResetMacroSize + 3 (15) and
            // VirtualGlobalDigitalButtonPressMacroSize (12), which the special-mode method
            // computes instead. They stay correct only while the reset and press blocks below keep
            // their 12-byte layout.
            result.Add(new byte[]
            {
                0xaa, 0x20, 0x01, 0x00, 0x0f, 0x00,
                0x1f, 0x00, 0x00, (byte)(virtualGlobalDigitalButton.VirtualGlobalButtonIndex % 256), (byte)(virtualGlobalDigitalButton.VirtualGlobalButtonIndex / 256),
                0x05, 0x00, 0x5b, 0x00, 0x00, (byte)(virtualGlobalDigitalButton.VirtualGlobalButtonIndex % 256), (byte)(virtualGlobalDigitalButton.VirtualGlobalButtonIndex / 256), // reset virtual button
                0x06, 0x0c, 0x00,
                0x1e, 0x00, 0x00, (byte)(virtualGlobalDigitalButton.VirtualGlobalButtonIndex % 256), (byte)(virtualGlobalDigitalButton.VirtualGlobalButtonIndex / 256),
                0x05, 0x00, 0x5a, 0x00, 0x00, (byte)(virtualGlobalDigitalButton.VirtualGlobalButtonIndex % 256), (byte)(virtualGlobalDigitalButton.VirtualGlobalButtonIndex / 256), // press virtual button
            });
            // Concatenates the blocks in list order into one array.
            return result.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Produces a 12-byte block that holds the index twice, low byte first; index 0x0102 gives
        /// 0x02, 0x01. The 0x05, 0x00 pair equals the count of the five bytes after it.
        /// </summary>
        public static byte[] CompileVirtualGlobalDigitalButtonPress(uint virtualGlobalButtonIndex)
        {
            return new byte[] { 0x1e, 0x00, 0x00, (byte)(virtualGlobalButtonIndex % 256), (byte)(virtualGlobalButtonIndex / 256), 0x05, 0x00, 0x5a, 0x00, 0x00, (byte)(virtualGlobalButtonIndex % 256), (byte)(virtualGlobalButtonIndex / 256) };
        }
        /// <summary>
        /// Uses two variable numbers in place of a literal index, so one 8-byte block can serve a
        /// button chosen at run time. The 0x03, 0x00 pair counts the three trailing bytes.
        /// </summary>
        public static byte[] CompileVirtualGlobalDigitalButtonPressByVar(byte varVirtualGlobalButtonIndex, byte varController)
        {
            return new byte[] { 0xf5, varController, varVirtualGlobalButtonIndex, 0x03, 0x00, 0xf7, varController, varVirtualGlobalButtonIndex };
        }

        /// <summary>
        /// Each read compiles a block with index 0 and measures it. The length does not depend on
        /// the index, so this gives 12 and the next property gives 8.
        /// </summary>
        public static uint VirtualGlobalDigitalButtonPressMacroSize => (uint)CompileVirtualGlobalDigitalButtonPress(0).Length;
        public static uint VirtualGlobalDigitalButtonPressByVarMacroSize => (uint)CompileVirtualGlobalDigitalButtonPressByVar(0,0).Length;

        /// <summary>
        /// Returns null for a null or invalid button instead of throwing, so callers must check the
        /// result before appending it.
        /// </summary>
        public static byte[] CompileVirtualGlobalDigitalButtonPress(VirtualGlobalDigitalButton virtualGlobalButton)
        {
            if (virtualGlobalButton == null)
                return null;
            if (!virtualGlobalButton.IsValid())
                return null;
            return CompileVirtualGlobalDigitalButtonPress(virtualGlobalButton.VirtualGlobalButtonIndex);
        }
        /// <summary>
        /// Same 12-byte layout as the press block, with 0x1f and 0x5b in place of 0x1e and 0x5a, so
        /// the press and reset size properties both give 12.
        /// </summary>
        public static byte[] CompileVirtualGlobalDigitalButtonReset(uint virtualGlobalButtonIndex)
        {
            return new byte[] { 0x1f, 0x00, 0x00, (byte)(virtualGlobalButtonIndex % 256), (byte)(virtualGlobalButtonIndex / 256), 0x05, 0x00, 0x5b, 0x00, 0x00, (byte)(virtualGlobalButtonIndex % 256), (byte)(virtualGlobalButtonIndex / 256) };
        }
        public static uint VirtualGlobalDigitalButtonResetByVarMacroSize => (uint)CompileVirtualGlobalDigitalButtonResetByVar(0,0).Length;
        /// <summary>
        /// Same 8-byte layout as the by-variable press block, with 0xf6 and 0xf8 in place of 0xf5
        /// and 0xf7.
        /// </summary>
        public static byte[] CompileVirtualGlobalDigitalButtonResetByVar(byte varVirtualGlobalButtonIndex, byte varController)
        {
            return new byte[] { 0xf6, varController, varVirtualGlobalButtonIndex, 0x03, 0x00, 0xf8, varController, varVirtualGlobalButtonIndex };
        }
        public static uint VirtualGlobalDigitalButtonResetMacroSize => (uint)CompileVirtualGlobalDigitalButtonReset(0).Length;
        /// <summary>
        /// Has no null or validity check, so a null argument throws NullReferenceException when the
        /// property is read. Callers pass a helper they have already validated, as the special-mode
        /// method does.
        /// </summary>
        public static byte[] CompileVirtualGlobalDigitalButtonReset(VirtualGlobalDigitalButton virtualGlobalButton)
        {
            return CompileVirtualGlobalDigitalButtonReset(virtualGlobalButton.VirtualGlobalButtonIndex);
        }
        
        /// <summary>
        /// Requests a digital helper for controllerButton using specialMode as the selector. For
        /// each entry of modeIndexList it then requests another helper with that mode index as the
        /// selector and emits an 11-byte check block for it. It ends with the reset/press tail,
        /// whose lengths come from the size properties. An empty list yields just the base entry
        /// and the tail. The list is passed by reference but only read here. Any failure traces and
        /// returns null.
        /// </summary>
        private static byte[] CompileSpecialModeVirtualGlobalDigitalButton(ref uint currentVirtualGlobalButtonIndex,
            AssociatedControllerButtonCompiler controllerButton, ref VirtualGlobalButtons virtualGlobalButtons, ControllerTypeEnum controllerType, ushort controllerIndexBitmask, ref List<int> modeIndexList, int specialMode)
        {
            // An unset controller button is rejected before any helper is requested.
            if (!controllerButton.IsSet)
            {
                Tracer.TraceWrite("CompileSpecialModeVirtualGlobalDigitalButton: invalid ControllerButton. ");
                return null;
            }

            var virtualGlobalDigitalButton = virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask,
                controllerButton, (byte)specialMode);
            if (virtualGlobalDigitalButton is null || !virtualGlobalDigitalButton.IsValid())
            {
                Tracer.TraceWrite("CompileSpecialModeVirtualGlobalDigitalButton: GetVirtualGlobalButton failed. " +
                    GetGamepadButtonDescriptionForTrace(controllerButton.GamepadButton, controllerType));
                return null;
            }

            var result = new List<byte[]>
            {
                new byte[] { 0x96, 0x20, 0x00, 0x00 }, // jumptolayer base
            };

            foreach (var modeIndex in modeIndexList)
            {
                var virtualModeIndexButton = virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask,
                    controllerButton, (byte)modeIndex);
                if (virtualModeIndexButton is null || !virtualModeIndexButton.IsValid())
                {
                    Tracer.TraceWrite("CompileSpecialModeVirtualGlobalAnalogButton: GetVirtualGlobalAnalogButton failed. " +
                        GetGamepadButtonDescriptionForTrace(controllerButton.GamepadButton, controllerType));
                    return null;
                }

                result.Add(new byte[] { 0x1f, 0x00, 0x00, (byte)(virtualModeIndexButton.VirtualGlobalButtonIndex % 256), (byte)(virtualModeIndexButton.VirtualGlobalButtonIndex / 256), 0x04, 0x00, 0x98, 0x20, 0x01, 0x00 });
            }

            // The value is VirtualGlobalDigitalButtonResetMacroSize + 3 = 12 + 3 = 15 (0x0f,
            // 0x00). That is the byte count of the reset block plus the three-byte 0x06 header
            // emitted after it.
            result.Add(new byte[] { 0xaa, 0x20, 0x01, 0x00, (byte)((VirtualGlobalDigitalButtonResetMacroSize + 3) % 256), (byte)((VirtualGlobalDigitalButtonResetMacroSize + 3) / 256) });
            result.Add(CompileVirtualGlobalDigitalButtonReset(virtualGlobalDigitalButton)); // reset virtual button

            // The value is 12 (0x0c, 0x00), the byte count of the press block that comes right
            // after this header.
            result.Add(new byte[] { 0x06, (byte)(VirtualGlobalDigitalButtonPressMacroSize % 256), (byte)(VirtualGlobalDigitalButtonPressMacroSize / 256) });
            result.Add(CompileVirtualGlobalDigitalButtonPress(virtualGlobalDigitalButton)); // press virtual button
            return result.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// The trace does not say which helper failed, so the manager adds its own trace after a
        /// false result.
        /// </summary>
        private static bool IsVirtualGlobalDigitalButtonValid(VirtualGlobalDigitalButton virtualGlobalDigitalButton)
        {
            if (virtualGlobalDigitalButton is null || !virtualGlobalDigitalButton.IsValid())
            {
                Tracer.TraceWrite($"IsVirtualGlobalDigitalButtonValid: error");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Compiles and stores one macro for the base button. It returns true once the macro is
        /// stored and false, after tracing, on any allocation, validation, layer-count or
        /// macro-size failure. Through its ref parameters it moves the shared button index, fills
        /// the pool, appends radial-menu helpers, and lets AddCustomMacrosToList update the
        /// counters and slot list. Byte order inside the macro: helper entries, base entry,
        /// per-layer conditional blocks, process offset, special-mode block, return, and a backward
        /// offset.
        /// </summary>
        private static bool CompileVirtualGlobalDigitalButtonManager(int layerTotal, ref uint currentVirtualGlobalButtonIndex,
            MainXBBindingCollection bindingCollection, VirtualGlobalDigitalButton baseVirtualGlobalDigitalButton, ref VirtualGlobalButtons virtualGlobalButtons,
            ref RadialMenuVirtualGlobalButtons radialMenuVirtualGlobalButtons, ControllerTypeEnum controllerType, byte controllerIndex,
            ref REWASD_CONTROLLER_PROFILE controllerProfile, LicenseData licenseData, ref uint macroCounter, ref uint totalMacroSizeError,
            ref List<byte[]> slotMacroList, ref uint currentMacroIndex, int virtualGlobalButtonProcessOffset,
            int virtualGlobalButtonReleaseOffset, ConfigDataDigitalButtonInfo configDataDigitalButtonInfo = null)
        {
            var result = new List<byte[]>();
            // One bit per controller index; controllerIndex 3 gives 0x0008. The touchpad block
            // later writes this mask as two bytes, low byte first.
            var controllerIndexBitmask = (ushort)(1 << controllerIndex);

            // Collects the layers on which the button is converted to virtual. It becomes the mode
            // list for the special-mode block compiled after the loop.
            var jumpToLayerInfoTable = new List<int>();

            // True only for a controller with a Sony-style or engine touchpad whose base button is
            // a gamepad trackpad-1 direction. It gates the per-layer touchpad blocks.
            var isAnyXBAVirtualJoystickTouchpad =
                (controllerType.IsGamepadWithSonyTouchpad() || controllerType.IsEngineControllerWithTouchpad())
                && baseVirtualGlobalDigitalButton.ControllerButton.IsGamepad
                && baseVirtualGlobalDigitalButton.ControllerButton.GamepadButton.IsPhysicalTrackPad1Direction();

            // The configDataDigitalButtonInfo null check here also guards the HwUnmapped access in
            // the later loop, which runs only when this flag is true.
            var isAnyXBAMouseToVirtualJoystick =
                configDataDigitalButtonInfo != null
                && controllerType.IsAnyEnginePeripheral()
                && licenseData.IsMobileControllerFeatureUnlocked
                && baseVirtualGlobalDigitalButton.ControllerButton.IsKeyScanCode
                && (baseVirtualGlobalDigitalButton.ControllerButton.KeyScanCode.IsMouseDigital
                || baseVirtualGlobalDigitalButton.ControllerButton.KeyScanCode.IsKeyboard);

            // Five helpers are requested in a fixed order with fixed selectors (160, 110, 111,
            // 112, 30). A failure on any of them returns false before any bytes are built.
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask,
                baseVirtualGlobalDigitalButton.ControllerButton, 160, out var skipCustomVirtualGlobalButton))
            {
                Tracer.TraceWrite($"CompileVirtualGlobalDigitalButtonManager: InitSpecialVirtualGlobalButton failed. BaseCustom");
                return false;
            }
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask,
                baseVirtualGlobalDigitalButton.ControllerButton, 110, out var jumpToLayerVirtualGlobalButton))
            {
                Tracer.TraceWrite($"CompileVirtualGlobalDigitalButtonManager: InitSpecialVirtualGlobalButton failed. JumpToLayerExecuted");
                return false;
            }
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask,
                baseVirtualGlobalDigitalButton.ControllerButton, 111, out var doubleActivatorJumpToLayerCompleteVirtualGlobalButton))
            {
                Tracer.TraceWrite($"CompileVirtualGlobalDigitalButtonManager: InitSpecialVirtualGlobalButton failed. JumpToLayerExecutedDoubleActivator");
                return false;
            }
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask,
                baseVirtualGlobalDigitalButton.ControllerButton, 112, out var tripleActivatorJumpToLayerCompleteVirtualGlobalButton))
            {
                Tracer.TraceWrite($"CompileVirtualGlobalDigitalButtonManager: InitSpecialVirtualGlobalButton failed. JumpToLayerExecutedTripleActivator");
                return false;
            }
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask,
                baseVirtualGlobalDigitalButton.ControllerButton, 30, out var layerConvertStartVirtualGlobalButton))
            {
                Tracer.TraceWrite($"CompileVirtualGlobalDigitalButtonManager: InitSpecialVirtualGlobalButton failed. LayerConvertToVirtual");
                return false;
            }

            // A successful init is not enough on its own; each out helper is also checked for null
            // and validity.
            if (!IsVirtualGlobalDigitalButtonValid(skipCustomVirtualGlobalButton)
                || !IsVirtualGlobalDigitalButtonValid(jumpToLayerVirtualGlobalButton)
                || !IsVirtualGlobalDigitalButtonValid(doubleActivatorJumpToLayerCompleteVirtualGlobalButton)
                || !IsVirtualGlobalDigitalButtonValid(tripleActivatorJumpToLayerCompleteVirtualGlobalButton)
                || !IsVirtualGlobalDigitalButtonValid(layerConvertStartVirtualGlobalButton))
            {
                Tracer.TraceWrite($"CompileVirtualGlobalDigitalButtonManager: IsVirtualGlobalDigitalButtonValid failed");
                return false;
            }

            // Four 4-byte entries, each made of 0x96, a selector byte from 0x9e to 0xa1, and the
            // helper's index written low byte first.
            result.Add(new byte[] {
                0x96, 0x9e, (byte)(jumpToLayerVirtualGlobalButton.VirtualGlobalButtonIndex % 256),
                (byte)(jumpToLayerVirtualGlobalButton.VirtualGlobalButtonIndex / 256),
                0x96, 0x9f, (byte)(doubleActivatorJumpToLayerCompleteVirtualGlobalButton.VirtualGlobalButtonIndex % 256),
                (byte)(doubleActivatorJumpToLayerCompleteVirtualGlobalButton.VirtualGlobalButtonIndex / 256),
                0x96, 0xa0, (byte)(tripleActivatorJumpToLayerCompleteVirtualGlobalButton.VirtualGlobalButtonIndex % 256),
                (byte)(tripleActivatorJumpToLayerCompleteVirtualGlobalButton.VirtualGlobalButtonIndex / 256),
                0x96, 0xa1, (byte)(layerConvertStartVirtualGlobalButton.VirtualGlobalButtonIndex % 256),
                (byte)(layerConvertStartVirtualGlobalButton.VirtualGlobalButtonIndex / 256),
            });

            // The limit keeps the per-layer selector ranges apart. With at most 12 layers, tempA
            // spans 163–174, tempB 176–187 and tempC 189–200, so no two ranges overlap.
            if (layerTotal > 12)
            {
                Tracer.TraceWrite($"CompileVirtualGlobalDigitalButtonManager: invalid Layers number {layerTotal}");
                return false;
            }
            // Each layer gets three helpers, selected by the layer number, GetMappingsLayer(layer)
            // and GetMappingsLockLayer(layer). Each of them must be valid before the layer's
            // entries are written.
            for (var layer = 0; layer < layerTotal; layer++)
            {
                if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask,
                    baseVirtualGlobalDigitalButton.ControllerButton, (byte)layer, out var mappingsVirtualGlobalButton))
                {
                    Tracer.TraceWrite($"CompileVirtualGlobalDigitalButtonManager: InitSpecialVirtualGlobalButton failed. MappingLockLayer");
                    return false;
                }
                if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask,
                    baseVirtualGlobalDigitalButton.ControllerButton, GetMappingsLayer((byte)layer), out var mappingsLayerTextVirtualGlobalButton))
                {
                    Tracer.TraceWrite($"CompileVirtualGlobalDigitalButtonManager: InitSpecialVirtualGlobalButton failed. MappingLockLayer");
                    return false;
                }
                if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, baseVirtualGlobalDigitalButton.ControllerButton,
                    GetMappingsLockLayer((byte)layer), out var mappingsLockLayerVirtualGlobalButton))
                {
                    Tracer.TraceWrite($"CompileVirtualGlobalDigitalButtonManager: InitSpecialVirtualGlobalButton failed. MappingLockLayer");
                    return false;
                }

                if (!IsVirtualGlobalDigitalButtonValid(mappingsVirtualGlobalButton)
                    || !IsVirtualGlobalDigitalButtonValid(mappingsLayerTextVirtualGlobalButton)
                    || !IsVirtualGlobalDigitalButtonValid(mappingsLockLayerVirtualGlobalButton))
                {
                    Tracer.TraceWrite($"CompileVirtualGlobalDigitalButtonManager: IsVirtualGlobalDigitalButtonValid failed");
                    return false;
                }
                // For layer 2 these give 165, 178 and 191.
                byte tempA = (byte)(163 + layer);
                byte tempB = (byte)(176 + layer);
                byte tempC = (byte)(189 + layer);
                result.Add(new byte[] {
                    0x96, tempA, (byte)(mappingsVirtualGlobalButton.VirtualGlobalButtonIndex % 256), (byte)(mappingsVirtualGlobalButton.VirtualGlobalButtonIndex / 256),
                    0x96, tempB, (byte)(mappingsLayerTextVirtualGlobalButton.VirtualGlobalButtonIndex % 256), (byte)(mappingsLayerTextVirtualGlobalButton.VirtualGlobalButtonIndex / 256),
                    0x96, tempC, (byte)(mappingsLockLayerVirtualGlobalButton.VirtualGlobalButtonIndex % 256), (byte)(mappingsLockLayerVirtualGlobalButton.VirtualGlobalButtonIndex / 256),
                });
                // Layer 0 reads the main collection and layer n reads
                // ShiftXBBindingCollections[n−1]. The null-conditional below skips a null
                // collection.
                BaseXBBindingCollection xbBindingCollection = layer == 0 ? bindingCollection : bindingCollection.ShiftXBBindingCollections[layer - 1];
                if (xbBindingCollection?.IsRadialMenuCollection == true && licenseData.IsRadialMenuFeatureUnlocked)
                {
                    var binding = default(XBBinding);
                    // If the button is both a gamepad and a key scan code, the key-scan lookup
                    // runs second and its binding wins.
                    if (baseVirtualGlobalDigitalButton.ControllerButton.IsGamepad)
                        binding = xbBindingCollection.GetXBBindingByGamepadButton(baseVirtualGlobalDigitalButton.ControllerButton.GamepadButton);
                    if (baseVirtualGlobalDigitalButton.ControllerButton.IsKeyScanCode)
                        binding = xbBindingCollection.GetXBBindingByKeyScanCodeButton(baseVirtualGlobalDigitalButton.ControllerButton.KeyScanCode);
                    if (binding?.IsAnyActivatorRadialMenuPresent == true)
                    {
                        // Only the layer's plain mappings helper is recorded for radial menus, and
                        // only when it is valid.
                        if (mappingsVirtualGlobalButton.IsValid())
                            radialMenuVirtualGlobalButtons.Add(mappingsVirtualGlobalButton);
                    }
                }
            }
            // Records the byte offset where the 0x96 0x9d base entry begins. The backward offset
            // computed after the return is measured back to this point.
            var xbaStartLength = result.SelectMany(x => x).ToArray().Length;
            // Registers the base button's index under two selectors, 0x9d and 0xa2, with the same
            // two index bytes.
            result.Add(new byte[] { 0x96, 0x9d, (byte)(baseVirtualGlobalDigitalButton.VirtualGlobalButtonIndex % 256),
                (byte)(baseVirtualGlobalDigitalButton.VirtualGlobalButtonIndex / 256), 0x96, 0xa2, (byte)(baseVirtualGlobalDigitalButton.VirtualGlobalButtonIndex % 256),
                (byte) (baseVirtualGlobalDigitalButton.VirtualGlobalButtonIndex / 256)});

            for (var layer = 0; layer < layerTotal; layer++)
            {
                // The length check keeps the HwUnmapped read in bounds, so layers past the array's
                // end are never added.
                if (isAnyXBAMouseToVirtualJoystick && layer < configDataDigitalButtonInfo.HwUnmapped.Length && !configDataDigitalButtonInfo.HwUnmapped[layer])
                    jumpToLayerInfoTable.Add(layer);

                if (isAnyXBAVirtualJoystickTouchpad)
                {
                    // The ternary's condition is the whole `layer > 0 && layer − 1 < Count`
                    // expression. When it holds, the shifted collection's touchpad group is
                    // tested. Otherwise, for layer 0 or a layer with no shifted collection, the
                    // main collection's group is tested. Either way, a click-required zone in
                    // digital mode is needed.
                    if (layer > 0 && layer - 1 < bindingCollection.ShiftXBBindingCollections.Count
                        ? bindingCollection.ShiftXBBindingCollections[layer - 1].Touchpad1DirectionalGroup.GetTouchpadZoneClickRequired(controllerType)
                          && bindingCollection.ShiftXBBindingCollections[layer - 1].Touchpad1DirectionalGroup.IsDigitalMode
                        : bindingCollection.Touchpad1DirectionalGroup.GetTouchpadZoneClickRequired(controllerType) && bindingCollection.Touchpad1DirectionalGroup.IsDigitalMode)
                    {
                        // Follows the same pattern as the analog tail, but for the skip helper.
                        // The 0x0f, 0x00 after the 0xae header covers the 12-byte reset plus the
                        // 3-byte 0x06 header, and 0x0c, 0x00 covers the 12-byte press. The last
                        // entry re-registers selector 0x9d with the skip helper's index. The whole
                        // block is 63 bytes.
                        var skipIfNoPressForSkipCustomTriggerGamepadButton = new byte[] {
                            0x96, 0x20, 0x00, 0x00, 0x1f, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), //reset all virtual buttons
                            0x0b, 0x00, 0x04, 0x00, 0x98, 0x20, 0x01, 0x00,
                            0x1f, 0x00, 0x00, (byte)(baseVirtualGlobalDigitalButton.VirtualGlobalButtonIndex % 256), (byte)(baseVirtualGlobalDigitalButton.VirtualGlobalButtonIndex / 256),
                            0x04, 0x00, 0x98, 0x20, 0x01, 0x00,
                            0xae, 0x20, 0x02, 0x00, //if press => jump layer completed
                            0x0f, 0x00, 0x1f, 0x00, 0x00, (byte)(skipCustomVirtualGlobalButton.VirtualGlobalButtonIndex % 256), (byte)(skipCustomVirtualGlobalButton.VirtualGlobalButtonIndex / 256),
                            0x05, 0x00, 0x5b, 0x00, 0x00, (byte)(skipCustomVirtualGlobalButton.VirtualGlobalButtonIndex % 256), (byte)(skipCustomVirtualGlobalButton.VirtualGlobalButtonIndex / 256), //reset virtual digital button
                            0x06, 0x0c, 0x00,
                            0x1e, 0x00, 0x00, (byte)(skipCustomVirtualGlobalButton.VirtualGlobalButtonIndex % 256), (byte)(skipCustomVirtualGlobalButton.VirtualGlobalButtonIndex / 256),
                            0x05, 0x00, 0x5a, 0x00, 0x00, (byte)(skipCustomVirtualGlobalButton.VirtualGlobalButtonIndex % 256), (byte)(skipCustomVirtualGlobalButton.VirtualGlobalButtonIndex / 256),
                            0x96, 0x9d, (byte)(skipCustomVirtualGlobalButton.VirtualGlobalButtonIndex % 256), (byte)(skipCustomVirtualGlobalButton.VirtualGlobalButtonIndex / 256),//change custom mapped state for other actions
                        };
                        // The last two bytes carry the skip block's length, low byte first; 63
                        // gives 0x3f, 0x00. The 0x03, 0x00 pair counts the three bytes of the 0x06
                        // header. The header must therefore be added immediately before the block,
                        // as the next two lines do.
                        var jumpToLayerSkipCustomTriggerGamepadButton = new byte[] { 0xD0, 0x01, (byte)layer, 0x03, 0x00, 0x06, (byte)(skipIfNoPressForSkipCustomTriggerGamepadButton.Length % 256), (byte)(skipIfNoPressForSkipCustomTriggerGamepadButton.Length / 256) };

                        result.Add(jumpToLayerSkipCustomTriggerGamepadButton);
                        result.Add(skipIfNoPressForSkipCustomTriggerGamepadButton);
                    }
                }

                // For gamepad buttons, layer 0 is tested against the default binding alone. Higher
                // layers are tested by comparing that default binding with the same button's
                // binding in the layer's shifted collection.
                if (controllerType.IsGamepad() && baseVirtualGlobalDigitalButton.ControllerButton.IsGamepad && !baseVirtualGlobalDigitalButton.ControllerButton.IsMouseButton)
                {
                    var mapDefaultBinding = bindingCollection.TryGetValue(baseVirtualGlobalDigitalButton.ControllerButton.GamepadButton);
                    if (layer == 0 && IsGamepadButtonConvertToVirtual(controllerType, layer, licenseData, mapDefaultBinding, null))
                        jumpToLayerInfoTable.Add(layer);

                    if (layer >= 1 && layer < layerTotal)
                    {
                        var mapLayingBinding = bindingCollection.ShiftXBBindingCollections[layer - 1].TryGetValue(baseVirtualGlobalDigitalButton.ControllerButton.GamepadButton);
                        if (IsGamepadButtonConvertToVirtual(controllerType, layer, licenseData, mapDefaultBinding, mapLayingBinding))
                            jumpToLayerInfoTable.Add(layer);

                    }
                }
            }
            // The process offset is written as four bytes, low byte first; 0x012345 gives 0x45,
            // 0x23, 0x01, 0x00.
            result.Add(new byte[] { 0x0b, 0x5b, (byte)(virtualGlobalButtonProcessOffset & 0xff), (byte)((virtualGlobalButtonProcessOffset >> 8) & 0xff), (byte)((virtualGlobalButtonProcessOffset >> 16) & 0xff), (byte)((virtualGlobalButtonProcessOffset >> 24) & 0xff) }); // need this trigger on btn release
            // This block is compiled only for gamepads or the mouse-to-joystick case. It uses
            // selector 30, the same value used for the layer-convert helper above. An empty layer
            // table still yields the base entry plus the reset/press tail.
            if (controllerType.IsGamepad() || isAnyXBAMouseToVirtualJoystick)
            {
                // A null result means allocation or validation failed, and the manager returns false.
                var specialModeResult = CompileSpecialModeVirtualGlobalDigitalButton(ref currentVirtualGlobalButtonIndex, baseVirtualGlobalDigitalButton.ControllerButton, ref virtualGlobalButtons, controllerType, controllerIndexBitmask, ref jumpToLayerInfoTable, 30);
                if (specialModeResult == null)
                {
                    Tracer.TraceWrite($"CompileVirtualGlobalDigitalButtonManager: CompileSpecialModeVirtualGlobalDigitalButton failed");
                    return false;
                }
                result.Add(specialModeResult);
            }

            result.Add(new byte[] { 0x14, 0x04, 0x00 });//return - end of "virtual button process"

            // Takes the byte size of everything built so far, including the return just added.
            // This size is compared with xbaStartLength below.
            var xba1Size = XBUtils.GetListRangeElementsTotalSize(ref result, 0, result.Count);
            // For example, xbaStartLength 64 and xba1Size 200 give 64 − 203 = −139, whose low two
            // bytes are 0xFF75 (0x75, 0xFF). The +3 is the size of the block appended next, so the
            // value is the distance from that block's end back to the 0x96 0x9d entry.
            var xba2Size = xbaStartLength - (xba1Size + 3);
            byte skipAllCustomOffsetLoByte = (byte)(xba2Size & 0xff);
            byte skipAllCustomOffsetHiByte = (byte)((xba2Size >> 8) & 0xff);
            byte[] additionalResultString = { 0x06, skipAllCustomOffsetLoByte, skipAllCustomOffsetHiByte}; // if !(offset) jump is taken - then we skip all custom processing - and exit
            result.Add(additionalResultString);

            // The release offset is written as four bytes, low byte first, inside a separate
            // 11-byte block. That block is handed to AddCustomMacrosToList next to the main body.
            var currentResult = result.SelectMany(x => x).ToArray();
            var resultToFeature = new byte[]
            {
                0x02, 0x0B, 0x66, (byte)(virtualGlobalButtonReleaseOffset & 0xff), (byte)((virtualGlobalButtonReleaseOffset >> 8) & 0xff), (byte)((virtualGlobalButtonReleaseOffset >> 16) & 0xff), (byte)((virtualGlobalButtonReleaseOffset >> 24) & 0xff),
                0x14, 0x01, 0x00, 0x00
            };

            if (currentResult.Length != 0)
            {
                // The macro id is (index + 1) | 0x8000 because + binds tighter than |; base index
                // 5 gives 0x8006. A false return from the list is reported as a macro size error
                // and makes the manager return false.
                if (!AddCustomMacrosToList(ref controllerProfile, ref macroCounter, 0, ref currentResult, ref resultToFeature, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError, (ushort)(baseVirtualGlobalDigitalButton.VirtualGlobalButtonIndex + 1 | 0x8000), 0, 0, 0, 0, 0,
                    0, 0, 255, 0, 0x80, 0, false, "skip"))
                {
                    Tracer.TraceWrite($"CompileVirtualGlobalDigitalButtonManager: TotalMacroSizeError!");
                    return false;
                }
            }
            return true;
        }
    }
}
