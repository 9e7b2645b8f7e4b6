/*
 * Compiles this button binding's activators into the press and release macro byte arrays kept in
 * _compiledPressMacroBytes and _compiledReleaseMacroBytes. CompileJumpToLayer handles bindings
 * with a jump-to-layer activator: when toggle or turbo is locked, it first rewrites JumpToShift
 * values and saves the old ones. It then hands off to CompileOnlySingleActivator or
 * CompileAllActivators, and afterwards puts the saved values back. The three stick methods pass
 * the work to the single activator's MacroCompilerActivatorBinding and copy its bytes out.
 * CompileCustomActivator does the same for one given activator and picks either its one-key
 * mapping bytes or its macro bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalraLia.NET.Common.Utils;
using BelsaZo;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.KeyBindingsModel.ActivatorXB;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XB;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using reWASDCommon.Infrastructure.Enums;

namespace reWASDCommon.MacroCompilers
{
    public static partial class MacroCompiler
    {
        public partial class MacroCompilerButtonBinding
        {
            #region *** Jump To Layer ***

            /// <summary>
            /// Leaves the binding unchanged and returns false when no activator has jump-to-layer.
            /// Otherwise it returns the flag from the compile branch that ran. It returns false
            /// when there are several activators and none has a virtual mapping, because then no
            /// compile runs at all.
            /// </summary>
            public bool CompileJumpToLayer(int layerTotal, ref REWASD_CONTROLLER_PROFILE controllerProfile, ref List<MaskItemConditionCompiler> maskItemConditions, ref List<ControllerTypeEnum> controllerTypeList,
                ref List<int> controllerBitmaskList, bool controllerTriggerRumbleMotorPresent, LicenseData licenseData, VirtualDeviceSettings virtualDeviceSettings, ref bool needMacroFeature,
                ref bool needRapidFireFeature, ref bool needAdvancedMappingFeature, ref bool needRadialMenuFeature, Performance performance, bool isMask = false, bool isMaskItem = false,
                bool breakOnShiftChange = false, byte modeIndex = 0, string traceWriteTag = "", string logText = "")
            {
                var compiled = false;
                // Gets the overlays flag by ref from the compile call; the flag stays local and is
                // not passed back to the caller.
                var tempOverlaysFeature = false;
                // Keeps only the turbo, toggle and radial-menu unlock values from licenseData and
                // sets the other four constructor arguments to false. The compile below runs with
                // this reduced license, not the caller's.
                var tempLicenseData = new LicenseData(false, licenseData.IsTurboFeatureUnlocked, licenseData.IsToggleFeatureUnlocked, false, false, false, licenseData.IsRadialMenuFeatureUnlocked);
                // The keyboard, mouse and deflection data are created fresh here, so the compile
                // uses default inputs rather than anything the caller holds.
                var keyboardData = new KeyboardData();
                var mouseData = new MouseData(0, 0, 0, 0);
                var maxDeflectionData = new MaxDeflectionData();
                // The deflection data is set up for layerTotal layers before being passed to the
                // compile call.
                maxDeflectionData.InitMaxDeflectionData(layerTotal);


                // This return comes before the counter and the compiled bytes are reset, so on
                // this path bytes from an earlier compile stay in place.
                if (!_binding.IsAnyActivatorJumpToLayerPresent) return false;

                // Reset to -1 on every call that gets past the early return.
                _jmpToLayerCounter = -1;

                // Old output is cleared first, so it is not left behind when no compile branch
                // below runs.
                if (IsCompiledPressMacroBytesNotNull) _compiledPressMacroBytes = null;

                if (IsCompiledReleaseMacroBytesNotNull) _compiledReleaseMacroBytes = null;

                // The same condition guards the restore block further down. Because licenseData is
                // not changed in between, every save made here has a matching restore after
                // compiling.
                if (!licenseData.IsToggleFeatureUnlocked || !licenseData.IsTurboFeatureUnlocked)
                {
                    // Mode 0 changes other objects, not the jumping activators themselves: the
                    // shift counterpart of each jumping activator, and the Release activator of
                    // the layer it jumps to.
                    if (modeIndex == 0)
                    {
                        foreach (var pair in _binding.ActivatorXBBindingDictionary)
                        {
                            // Start and Release entries, null values, and activators with
                            // JumpToShift of zero or less are skipped. This includes values
                            // already set to -1 by this code.
                            if (pair.Key == ActivatorType.Start
                                || pair.Key == ActivatorType.Release
                                || pair.Value == null
                                || pair.Value.JumpToShift <= 0)
                                continue;

                            // Looks up the binding on the target layer; for example, a JumpToShift
                            // of 2 gets this button's binding on layer 2.
                            var binding = pair.Value.GetXBBindingByLayer(pair.Value.JumpToShift);
                            var shiftActivatorXBBinding = pair.Value.ShiftActivatorXBBinding;
                            // This runs before the null check on binding, so the shift
                            // counterpart's jump is turned off (set to -1, old value saved,
                            // flagged for restore) even when the target layer has no binding.
                            if (shiftActivatorXBBinding != null && shiftActivatorXBBinding.IsJumpToShiftPresent)
                            {
                                shiftActivatorXBBinding.MacroCompilerActivatorBinding.JumpToShiftSave = shiftActivatorXBBinding.JumpToShift;
                                shiftActivatorXBBinding.JumpToShift = -1;
                                shiftActivatorXBBinding.MacroCompilerActivatorBinding.JumpToShiftRestore = true;
                            }

                            if (binding == null) continue;

                            // hasRelease records whether a Release activator existed before
                            // FillEmpty was called, so the restore step can tell an added
                            // activator from an existing one.
                            var hasRelease = binding.ActivatorXBBindingDictionary.HasRelease;
                            if (!hasRelease)
                                binding.ActivatorXBBindingDictionary.FillEmpty(ActivatorType.Release);

                            if (binding.ActivatorXBBindingDictionary.TryGetValue(ActivatorType.Release) is { } releaseActivator)
                            {
                                // The target layer's Release activator gets JumpToShift 0 while
                                // compiling. DeleteActivator is true only when FillEmpty supplied
                                // this activator here.
                                releaseActivator.MacroCompilerActivatorBinding.JumpToShiftSave = releaseActivator.JumpToShift;
                                releaseActivator.JumpToShift = 0;
                                releaseActivator.MacroCompilerActivatorBinding.JumpToShiftRestore = true;
                                releaseActivator.MacroCompilerActivatorBinding.DeleteActivator = !hasRelease;
                            }
                        }
                    }

                    // Modes above 0 work on this binding itself. Every qualifying activator has
                    // its JumpToShift saved and set to -1, and then this binding's own Release
                    // activator is prepared.
                    if (modeIndex > 0)
                    {
                        foreach (var pair in _binding.ActivatorXBBindingDictionary)
                        {
                            if (pair.Key == ActivatorType.Start
                                || pair.Key == ActivatorType.Release
                                || pair.Value == null
                                || pair.Value.JumpToShift <= 0)
                                continue;

                            pair.Value.MacroCompilerActivatorBinding.JumpToShiftSave = pair.Value.JumpToShift;
                            pair.Value.JumpToShift = -1;
                            pair.Value.MacroCompilerActivatorBinding.JumpToShiftRestore = true;
                        }

                        // Same Release handling as in mode 0, but on this binding instead of a
                        // target-layer binding.
                        var hasRelease1 = _binding.ActivatorXBBindingDictionary.HasRelease;
                        if (!hasRelease1)
                            _binding.ActivatorXBBindingDictionary.FillEmpty(ActivatorType.Release);

                        if (_binding.ActivatorXBBindingDictionary.TryGetValue(ActivatorType.Release) is { } releaseAct)
                        {
                            releaseAct.MacroCompilerActivatorBinding.JumpToShiftSave = releaseAct.JumpToShift;
                            releaseAct.JumpToShift = 0;
                            releaseAct.MacroCompilerActivatorBinding.JumpToShiftRestore = true;
                            releaseAct.MacroCompilerActivatorBinding.DeleteActivator = !hasRelease1;
                        }
                    }
                }

                // Both branches pass the same local license, mouse, keyboard and deflection
                // objects. They share the caller's ref lists and feature flags, so those can be
                // updated by the compile.
                if (IsOnlySingleActivatorExist())
                {
                    compiled = CompileOnlySingleActivator(ref controllerProfile, false, true, ref maskItemConditions, ref controllerTypeList, ref controllerBitmaskList, false, controllerTriggerRumbleMotorPresent, false,
                        ref tempOverlaysFeature, tempLicenseData, mouseData, keyboardData, maxDeflectionData, ref virtualDeviceSettings, ref needMacroFeature, ref needRapidFireFeature, ref needAdvancedMappingFeature,
                        ref needRadialMenuFeature,
                        false, performance, isMask, isMaskItem, breakOnShiftChange, modeIndex, traceWriteTag, logText);
                }
                else
                {
                    // With several activators, a compile runs only when some activator has a
                    // virtual mapping. Otherwise compiled stays false and both byte fields stay
                    // null, since they were cleared above.
                    if (_binding.IsAnyActivatorVirtualMappingPresent)
                    {
                        compiled = CompileAllActivators(ref controllerProfile, false, true, ref maskItemConditions, ref controllerTypeList, ref controllerBitmaskList, false, controllerTriggerRumbleMotorPresent, false,
                            ref tempOverlaysFeature, tempLicenseData, mouseData, keyboardData, maxDeflectionData, ref virtualDeviceSettings, ref needMacroFeature, ref needRapidFireFeature, ref needAdvancedMappingFeature,
                            ref needRadialMenuFeature,
                            false, performance, isMask, isMaskItem, breakOnShiftChange, modeIndex, traceWriteTag, logText);
                    }
                }

                // Restore jumpToShift-instruction of activators
                if (!licenseData.IsToggleFeatureUnlocked || !licenseData.IsTurboFeatureUnlocked)
                {
                    // In mode 0 the jumping activators kept their JumpToShift values. The same
                    // entries therefore pass this filter again, and GetXBBindingByLayer finds the
                    // same target layers as in the save step.
                    if (modeIndex == 0)
                    {
                        foreach (var pair in _binding.ActivatorXBBindingDictionary)
                        {
                            if (pair.Key == ActivatorType.Start
                                || pair.Key == ActivatorType.Release
                                || pair.Value == null
                                || pair.Value.JumpToShift <= 0)
                                continue;

                            // The flag is cleared before the saved value is written back, so a
                            // shift counterpart reached again through another activator is not
                            // restored twice. The saved value is reset to -1 afterwards.
                            if (pair.Value.ShiftActivatorXBBinding is { } shiftActivatorXBBinding && shiftActivatorXBBinding.MacroCompilerActivatorBinding.JumpToShiftRestore)
                            {
                                shiftActivatorXBBinding.MacroCompilerActivatorBinding.JumpToShiftRestore = false;
                                shiftActivatorXBBinding.JumpToShift = shiftActivatorXBBinding.MacroCompilerActivatorBinding.JumpToShiftSave;
                                shiftActivatorXBBinding.MacroCompilerActivatorBinding.JumpToShiftSave = -1;
                            }

                            var binding = pair.Value.GetXBBindingByLayer(pair.Value.JumpToShift);
                            // A Release activator that was added during the save step
                            // (DeleteActivator set) is passed to FillEmpty again. An existing one
                            // gets its saved JumpToShift back. Only the second case clears the
                            // restore flag.
                            if (binding != null && binding.ActivatorXBBindingDictionary.HasRelease && binding.ActivatorXBBindingDictionary[ActivatorType.Release].MacroCompilerActivatorBinding.DeleteActivator)
                                binding.ActivatorXBBindingDictionary.FillEmpty(ActivatorType.Release);
                            else if (binding != null && binding.ActivatorXBBindingDictionary.TryGetValue(ActivatorType.Release) is { } releaseActivator && releaseActivator.MacroCompilerActivatorBinding.JumpToShiftRestore)
                            {
                                releaseActivator.MacroCompilerActivatorBinding.JumpToShiftRestore = false;
                                releaseActivator.JumpToShift = releaseActivator.MacroCompilerActivatorBinding.JumpToShiftSave;
                                releaseActivator.MacroCompilerActivatorBinding.JumpToShiftSave = -1;
                            }
                        }
                    }

                    // This filter does not check JumpToShift > 0, because the save step set those
                    // values to -1. The JumpToShiftRestore flag selects the activators to restore
                    // instead.
                    if (modeIndex > 0)
                    {
                        foreach (var pair in _binding.ActivatorXBBindingDictionary)
                        {
                            if (pair.Key == ActivatorType.Start
                                || pair.Key == ActivatorType.Release)
                                continue;

                            if (pair.Value?.MacroCompilerActivatorBinding.JumpToShiftRestore == true)
                            {
                                pair.Value.MacroCompilerActivatorBinding.JumpToShiftRestore = false;
                                pair.Value.JumpToShift = pair.Value.MacroCompilerActivatorBinding.JumpToShiftSave;
                                pair.Value.MacroCompilerActivatorBinding.JumpToShiftSave = -1;
                            }
                        }

                        // Same Release restore as in mode 0, but on this binding's own Release
                        // activator.
                        if (_binding.ActivatorXBBindingDictionary.HasRelease && _binding.ActivatorXBBindingDictionary[ActivatorType.Release].MacroCompilerActivatorBinding.DeleteActivator)
                            _binding.ActivatorXBBindingDictionary.FillEmpty(ActivatorType.Release);
                        else if (_binding.ActivatorXBBindingDictionary.TryGetValue(ActivatorType.Release) is { } releaseAct && releaseAct.MacroCompilerActivatorBinding.JumpToShiftRestore)
                        {
                            releaseAct.MacroCompilerActivatorBinding.JumpToShiftRestore = false;
                            releaseAct.JumpToShift = releaseAct.MacroCompilerActivatorBinding.JumpToShiftSave;
                            releaseAct.MacroCompilerActivatorBinding.JumpToShiftSave = -1;
                        }
                    }
                }

                // This is the compile branch's result, or false when neither branch ran; it does
                // not report whether the restore steps succeeded.
                return compiled;
            }

            #endregion

            #region *** KeyBindings Mapping ***

            #region *** Stick Mouse ***

            /// <summary>
            /// Clears the old output, writes an optional trace, and compiles the single activator's
            /// mouse-analog mapping. It then copies that activator's press and release bytes into
            /// this binding's fields.
            /// </summary>
            public bool CompileStickMouse(ushort controllerIndexBitmask, bool isTiltMode, ref List<JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT> deflectionPoints, bool additionalStickNativeMode, Performance performance,
                byte mouseSensitivity = 4, byte wheelDeflection = 13, string traceWriteTag = "", string logText = "", REWASD_CURVE_TYPE curve = REWASD_CURVE_TYPE.XBEliteCurveLinear,
                byte modeIndex = 0, short rotation = 0)
            {
                var pressMacrosCompileBytes = new List<byte[]>();
                var releaseMacrosCompileBytes = new List<byte[]>();

                if (IsCompiledPressMacroBytesNotNull) _compiledPressMacroBytes = null;
                if (IsCompiledReleaseMacroBytesNotNull) _compiledReleaseMacroBytes = null;


                // Trace lines are written only when a tag is given. The logText line comes first,
                // then a padded summary such as "Mapping   -> [Unmapped] Single:" followed by the
                // key bytes in hex and the key description.
                if (!string.IsNullOrEmpty(traceWriteTag))
                {
                    var sb = "Mapping";
                    sb += "   -> ";
                    sb += Equals(_binding.RemapedTo, GamepadButtonDescription.Unmapped) ? "[Unmapped] " : "";
                    sb += "Single:";
                    sb += _binding.SingleActivator.IsOneKeyVirtualMappingPresent ? $" (0x{_binding.SingleActivator.MappedKeyBytes:X2} - {_binding.SingleActivator.MappedKey.Description})" : "";
                    Tracer.TraceWriteTag(traceWriteTag, logText);
                    Tracer.TraceWriteTag(traceWriteTag, "                                                 " + sb);
                }

                // The deflection points list is passed by ref, so the activator compile can add to
                // or replace the caller's list.
                var isCompiled = _binding.SingleActivator.MacroCompilerActivatorBinding.CompileMouseAnalog(controllerIndexBitmask, isTiltMode, ref deflectionPoints, additionalStickNativeMode, performance, mouseSensitivity, wheelDeflection,
                    curve, modeIndex, rotation);
                if (_binding.SingleActivator.MacroCompilerActivatorBinding.ActivatorCompiledPressMacroBytes != null)
                    pressMacrosCompileBytes.Add(_binding.SingleActivator.MacroCompilerActivatorBinding.ActivatorCompiledPressMacroBytes);

                if (_binding.SingleActivator.MacroCompilerActivatorBinding.ActivatorCompiledReleaseMacroBytes != null)
                    releaseMacrosCompileBytes.Add(_binding.SingleActivator.MacroCompilerActivatorBinding.ActivatorCompiledReleaseMacroBytes);


                // SelectMany with ToArray flattens the list into a new array. The list holds at
                // most one array here, so the result is a copy of the activator's bytes, or an
                // empty array when they were null. For example, press bytes [a, b] with null
                // release bytes give [a, b] and an empty array.
                _compiledPressMacroBytes = pressMacrosCompileBytes.SelectMany(bytes => bytes).ToArray();
                _compiledReleaseMacroBytes = releaseMacrosCompileBytes.SelectMany(bytes => bytes).ToArray();


                return isCompiled;
            }
            #endregion


            #region *** Stick Keyboard ***

            /// <summary>
            /// Same steps as CompileStickMouse, but this one compiles the keyboard-analog mapping
            /// using the keyboardData supplied by the caller.
            /// </summary>
            public bool CompileStickKeyboard(ushort controllerIndexBitmask, bool isTiltMode, KeyboardData keyboardData, ref List<JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT> deflectionPoints, string traceWriteTag = "", string logText = "", byte modeIndex = 0)
            {
                var pressMacrosCompileBytes = new List<byte[]>();
                var releaseMacrosCompileBytes = new List<byte[]>();

                if (IsCompiledPressMacroBytesNotNull) _compiledPressMacroBytes = null;
                if (IsCompiledReleaseMacroBytesNotNull) _compiledReleaseMacroBytes = null;


                if (!string.IsNullOrEmpty(traceWriteTag))
                {
                    var sb = "Mapping";
                    sb += "   -> ";
                    sb += Equals(_binding.RemapedTo, GamepadButtonDescription.Unmapped) ? "[Unmapped] " : "";
                    sb += "Single:";
                    sb += _binding.SingleActivator.IsOneKeyVirtualMappingPresent ? $" (0x{_binding.SingleActivator.MappedKeyBytes:X2} - {_binding.SingleActivator.MappedKey.Description})" : "";
                    Tracer.TraceWriteTag(traceWriteTag, logText);
                    Tracer.TraceWriteTag(traceWriteTag, "                                                 " + sb);
                }

                // Only the single activator is compiled; any other activators on the binding are
                // ignored by this method.
                var isCompiled = _binding.SingleActivator.MacroCompilerActivatorBinding.CompileKeyboardAnalog(controllerIndexBitmask, isTiltMode, keyboardData, ref deflectionPoints, modeIndex);
                if (_binding.SingleActivator.MacroCompilerActivatorBinding.ActivatorCompiledPressMacroBytes != null)
                    pressMacrosCompileBytes.Add(_binding.SingleActivator.MacroCompilerActivatorBinding.ActivatorCompiledPressMacroBytes);

                if (_binding.SingleActivator.MacroCompilerActivatorBinding.ActivatorCompiledReleaseMacroBytes != null)
                    releaseMacrosCompileBytes.Add(_binding.SingleActivator.MacroCompilerActivatorBinding.ActivatorCompiledReleaseMacroBytes);


                // When an activator byte array is null, the matching field ends up as an empty
                // array, not null.
                _compiledPressMacroBytes = pressMacrosCompileBytes.SelectMany(bytes => bytes).ToArray();
                _compiledReleaseMacroBytes = releaseMacrosCompileBytes.SelectMany(bytes => bytes).ToArray();

                return isCompiled;
            }

            #endregion

            #region *** Stick Direction to virtual direction ***
            /// <summary>
            /// Same steps as the other stick methods, using the activator's compile of stick
            /// direction into virtual direction.
            /// </summary>
            public bool CompileStickDirectionToVirtualDirection(ushort controllerIndexBitmask, bool isTiltMode, ref List<JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT> deflectionPoints, bool additionalStickNativeMode, Performance performance,
                string traceWriteTag = "", string logText = "", byte modeIndex = 0)
            {
                var pressMacrosCompileBytes = new List<byte[]>();
                var releaseMacrosCompileBytes = new List<byte[]>();

                if (IsCompiledPressMacroBytesNotNull) _compiledPressMacroBytes = null;
                if (IsCompiledReleaseMacroBytesNotNull) _compiledReleaseMacroBytes = null;


                if (!string.IsNullOrEmpty(traceWriteTag))
                {
                    var sb = "Mapping";
                    sb += "   -> ";
                    sb += Equals(_binding.RemapedTo, GamepadButtonDescription.Unmapped) ? "[Unmapped] " : "";
                    sb += "Single:";
                    sb += _binding.SingleActivator.IsOneKeyVirtualMappingPresent ? $" (0x{_binding.SingleActivator.MappedKeyBytes:X2} - {_binding.SingleActivator.MappedKey.Description})" : "";
                    Tracer.TraceWriteTag(traceWriteTag, logText);
                    Tracer.TraceWriteTag(traceWriteTag, "                                                 " + sb);
                }

                // additionalStickNativeMode and performance are passed straight through to the
                // activator compile.
                var isCompiled = _binding.SingleActivator.MacroCompilerActivatorBinding.CompileStickDirectionToVirtualDirection(controllerIndexBitmask, isTiltMode, ref deflectionPoints, additionalStickNativeMode, performance, modeIndex);
                if (_binding.SingleActivator.MacroCompilerActivatorBinding.ActivatorCompiledPressMacroBytes != null)
                    pressMacrosCompileBytes.Add(_binding.SingleActivator.MacroCompilerActivatorBinding.ActivatorCompiledPressMacroBytes);

                if (_binding.SingleActivator.MacroCompilerActivatorBinding.ActivatorCompiledReleaseMacroBytes != null)
                    releaseMacrosCompileBytes.Add(_binding.SingleActivator.MacroCompilerActivatorBinding.ActivatorCompiledReleaseMacroBytes);


                // Both fields are set on every call, so after this method they are never null.
                _compiledPressMacroBytes = pressMacrosCompileBytes.SelectMany(bytes => bytes).ToArray();
                _compiledReleaseMacroBytes = releaseMacrosCompileBytes.SelectMany(bytes => bytes).ToArray();


                return isCompiled;
            }
            #endregion

            #endregion

            #region *** Support methods ***

            /// <summary>
            /// Compiles the given activator, then sets this binding's compiled bytes from it.
            /// licenseData is passed in two argument positions. _binding.FeatureFlags is passed by
            /// ref, so the activator compile can change the binding's feature flags.
            /// </summary>
            private bool CompileCustomActivator(ref REWASD_CONTROLLER_PROFILE controllerProfile, bool onlyJumpToLayer, ActivatorXBBinding activator, ref List<MaskItemConditionCompiler> maskItemConditions,
                ref List<ControllerTypeEnum> controllerTypeList, ref List<int> controllerBitmaskList, bool controllerAnalogTriggersPresent, bool controllerTriggerRumbleMotorPresent,
                bool joyconPair, ref bool isCheatsExist, LicenseData licenseData, MouseData mouseData, KeyboardData keyboardData, MaxDeflectionData maxDeflectionData,
                ref VirtualDeviceSettings virtualDeviceSettings, ref bool needMacroFeature, ref bool needRapidFireFeature, ref bool needAdvancedMappingFeature, ref bool needRadialMenuFeature,
                bool additionalStickNativeMode,
                Performance performance, bool isMask = false, bool isMaskItem = false, bool breakOnShiftChange = false, byte modeIndex = 0, string traceWriteTag = "", string logText = "", string activatorName = "")
            {
                var pressMacrosCompileBytes = new List<byte[]>();
                var releaseMacrosCompileBytes = new List<byte[]>();

                #region TraceHeader 
                // When logText contains "[hidden", the prefix becomes "AutoMap" with spaces in
                // place of the arrow. The Unmapped tag is left out for masks, and NoInheritance is
                // shown as " Do not inherit". For example, a turbo activator named "Long" with no
                // one-key mapping on a mapped button logs "Mapping   -> Long: Turbo".
                if (!string.IsNullOrEmpty(traceWriteTag))
                {
                    var sb = "Mapping";
                    if (logText.Contains("[hidden")) sb = "AutoMap";
                    sb += logText.Contains("[hidden") ? "      " : "   -> ";
                    sb += isMask ? "" : Equals(_binding.RemapedTo, GamepadButtonDescription.Unmapped) ? "[Unmapped] " : "";
                    sb += activatorName;
                    sb += ":";
                    if (Equals(activator.MappedKey, KeyScanCodeV2.NoInheritance))
                        sb += " Do not inherit";
                    else
                        sb += activator.IsOneKeyVirtualMappingPresent ? $" (0x{activator.MappedKeyBytes:X2} - {activator.MappedKey.Description})" : "";
                    sb += activator.IsMacroMapping ? " Macro" : "";
                    sb += activator.turboFlagForCompiler ? " Turbo" : "";
                    sb += activator.toggleFlagForCompiler ? " Toggle" : "";
                    sb += activator.IsRumble ? " Rumble" : "";
                    Tracer.TraceWriteTag(traceWriteTag, logText);
                    Tracer.TraceWriteTag(traceWriteTag, "                                                 " + sb);
                }
                #endregion

                var isCompiled = activator.MacroCompilerActivatorBinding.CompileActivator(ref controllerProfile, false, onlyJumpToLayer,
                    ref maskItemConditions, ref controllerTypeList, ref controllerBitmaskList, controllerAnalogTriggersPresent, controllerTriggerRumbleMotorPresent, joyconPair,
                    ref isCheatsExist, licenseData, licenseData, mouseData, keyboardData, maxDeflectionData, ref virtualDeviceSettings, ref _binding.FeatureFlags, ref needMacroFeature, ref needRapidFireFeature, ref needAdvancedMappingFeature,
                    ref needRadialMenuFeature,
                    additionalStickNativeMode,
                    performance, breakOnShiftChange, modeIndex, true, isMask, isMaskItem);

                // Release activators always start on the one-key path.
                var jumpToNextLayer = activator.IsReleaseActivator;

                // A Start activator also takes the one-key path when it maps exactly one key, has
                // no turbo, and that key is not a touchpad, mouse-analog, stick or gyro-tilt key.
                if (activator.IsStartActivator
                    && activator.IsOneKeyVirtualMappingPresent
                    && !activator.turboFlagForCompiler
                    && activator.MappedKey is KeyScanCodeV2 keyScanCode
                    && keyScanCode.PCKeyCategory != PCKeyCategory.GamepadTouchpad
                    && keyScanCode.PCKeyCategory != PCKeyCategory.MouseAnalog
                    && keyScanCode.PCKeyCategory != PCKeyCategory.GamepadStick
                    && keyScanCode.PCKeyCategory != PCKeyCategory.GamepadGyroTilt)
                {
                    jumpToNextLayer = true;
                }

                // Without compiled one-key bytes, neither activator kind can use that path and
                // both fall back to the macro bytes.
                if (!activator.MacroCompilerActivatorBinding.IsActivatorCompiledOneKeyMappingBytesNotNull) jumpToNextLayer = false;

                // One-key path: press output is the one-key bytes followed by one zero byte, and
                // release output is a single zero byte. For example, 4 one-key bytes give a 5-byte
                // press array ending in 0 and a release array of [0].
                if (jumpToNextLayer)
                {
                    pressMacrosCompileBytes.Add(activator.MacroCompilerActivatorBinding.ActivatorCompiledOneKeyMappingBytes);
                    pressMacrosCompileBytes.Add(new byte[1]);
                    releaseMacrosCompileBytes.Add(new byte[1]);
                }
                else
                {
                    // Macro path: any non-null press or release bytes are copied; a null array
                    // leads to an empty output array.
                    if (activator.MacroCompilerActivatorBinding.ActivatorCompiledPressMacroBytes != null)
                        pressMacrosCompileBytes.Add(activator.MacroCompilerActivatorBinding.ActivatorCompiledPressMacroBytes);
                    if (activator.MacroCompilerActivatorBinding.ActivatorCompiledReleaseMacroBytes != null)
                        releaseMacrosCompileBytes.Add(activator.MacroCompilerActivatorBinding.ActivatorCompiledReleaseMacroBytes);
                }

                // Both fields are overwritten on every call, so there is no need to clear them
                // first, unlike the other methods.
                _compiledPressMacroBytes = pressMacrosCompileBytes.SelectMany(bytes => bytes).ToArray();
                _compiledReleaseMacroBytes = releaseMacrosCompileBytes.SelectMany(bytes => bytes).ToArray();


                // The result comes from CompileActivator alone, whichever byte path was taken.
                return isCompiled;
            }

            #endregion
        }
    }
}
