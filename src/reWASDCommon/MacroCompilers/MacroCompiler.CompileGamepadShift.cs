/*
 * Compiles one shift layer of a controller's bindings into the controller profile and the slot's
 * macro list. It returns false when a helper reports failure or the macro limit is reached, and
 * true otherwise. First it resets the shift's group macro counters and runs
 * InheritGroupMappingsToShift. It then visits every entry of
 * GamepadButtonDescription.GAMEPAD_BUTTON_DESCRIPTIONS and sends each shift binding down one path:
 * a rebuild of the main binding, a whole-group builder (virtual mouse, stick, flick stick,
 * touchpad), a per-direction macro, or CompileGamepadBinding. Local *Compiled flags build each
 * whole-group macro at most once per call, and FlickStickCompiled flags on the main groups persist
 * across calls.
 */
using System.Collections.Generic;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Infrastructure;
using JalraLia.NET.Common.Utils;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XB;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XBBindingDirectionalGroups;
using XBEliteWPF.Utils.XBUtilModel;
using BelsaZo;
using XBEliteWPF.Utils.Extensions;

namespace reWASDCommon.MacroCompilers
{
    public static partial class MacroCompiler
    {
        /// <summary>
        /// Returns true when the shift layer compiled and false on a hard failure. Some cases that
        /// cannot produce macro bytes are skipped without failing. shiftIndex selects
        /// bindingCollection.ShiftXBBindingCollections[shiftIndex] and is passed to every helper as
        /// shiftIndex + 1, so shift 0 goes out as 1 and shift 2 as 3. The ref arguments are running
        /// totals shared with the caller and the other compile helpers: macroCounter,
        /// currentMacroIndex, slotMacroList and totalMacroSizeError grow as macros are added, and
        /// currentVirtualGlobalButtonIndex grows as virtual global buttons are handed out. The
        /// need* flags carry feature requirements back, and macroInfo collects data from each
        /// visited binding.
        /// </summary>
        private static bool CompileGamepadShift(byte controllerIndex, ulong id, ControllerTypeEnum controllerType, ref REWASD_CONTROLLER_PROFILE controllerProfile, MainXBBindingCollection bindingCollection, ConfigDataAnalyzer configDataAnalyzer, ref uint currentVirtualGlobalButtonIndex, ref VirtualGlobalButtons virtualGlobalButtons, ref uint macroCounter, int shiftIndex, ref bool needMacroFeature, ref bool needRapidFireFeature, ref bool needAdvancedMappingFeature, ref bool needMobileControllerFeature, ref bool needRadialMenuFeature, ref uint totalMacroSizeError, ref List<byte[]> slotMacroList, ref uint currentMacroIndex, ref bool isCheatsExist, LicenseData licenseData, bool controllerAnalogTriggersPresent, bool controllerTriggerRumbleMotorPresent, bool controllerGyroPresent, bool joyconPair, ref MacroInfo macroInfo, bool isClone, string traceWriteTag)
        {
            // One bit per controller: index 0 gives 1, index 3 gives 8. Only indices 0 to 15 fit
            // into the ushort. The same mask goes to every macro generator and to every virtual
            // global button request in this method, so all macros built here are tied to this one
            // controller.
            ushort controllerMask = (ushort)(1 << (int)controllerIndex);
            // Read once from the main collection's gyro tilt group and used for the whole layer.
            // It selects the tilt or gyro variant of the button index lookups, the virtual global
            // button kinds (Tilt or Gyro), the trace descriptions and the gyro macro flag bit
            // further down.
            bool isTiltMode = bindingCollection.GyroTiltDirectionalGroup.IsTiltMode;
            // True only when controllerType.IsFlydigiApex2() holds and the main collection's
            // additional stick group is in native mode. It is forwarded to the stick, direction,
            // virtual gyro and flick-stick generators, and it keeps the additional stick from
            // being compiled as a virtual stick in this shift.
            bool isApex2NativeMode = controllerType.IsFlydigiApex2() && bindingCollection.AdditionalStickDirectionalGroup.IsNativeMode;
            // Once-per-call guards for whole-group macros. The loop visits each direction of a
            // group as a separate button, but a virtual stick, gyro mouse or trackpad macro covers
            // the whole group. The first direction that succeeds sets the flag, and later
            // directions of that group jump straight to populateMacroInfo. A flag stays false when
            // its generator returns null bytes, so the next direction of the same group tries the
            // build again.
            bool leftStickCompiled = false;
            bool rightStickCompiled = false;
            bool additionalStickCompiled = false;
            bool gyroMouseCompiled = false;
            bool gyroStickCompiled = false;
            bool touchpad1Compiled = false;
            bool touchpad2Compiled = false;
            // Cached controller-type check used only for the gyro yaw decision just below; the
            // additional-stick branches further down make their own IsFlydigi() calls.
            bool isFlydigi = controllerType.IsFlydigi();
            // RegistryHelper.GetValue is given 0 as its fallback for the IsGyroYawDefault value
            // under Config. The bit below is set when that value equals exactly 1 or isFlydigi
            // holds; any other value, such as 0 or 2, leaves the profile byte as it was.
            if (RegistryHelper.GetValue<int>("Config", "IsGyroYawDefault", 0, false) == 1 || isFlydigi)
            {
                // ORs in this controller's bit so bits already set for other controllers stay
                // intact. The byte cast holds only indices 0 to 7: index 2 ORs in 4 and index 7
                // ORs in 128. The meaning of variable 35 is not shown here.
                controllerProfile.ProfileVariables[35] |= (byte)(1 << (int)controllerIndex);
            }
            // Every group macro counter of this shift starts at -1, which marks a group that has
            // no whole-group macro recorded. The gyro virtual mouse path replaces the gyro counter
            // with the real macro number. The post-loop touchpad check compares the main
            // collection's counters against -1 in the same way, so a stale value would make a
            // group look compiled when it is not.
            bindingCollection.ShiftXBBindingCollections[shiftIndex].LeftStickDirectionalGroupMacroCounter = -1;
            bindingCollection.ShiftXBBindingCollections[shiftIndex].RightStickDirectionalGroupMacroCounter = -1;
            bindingCollection.ShiftXBBindingCollections[shiftIndex].AdditionalStickDirectionalGroupMacroCounter = -1;
            bindingCollection.ShiftXBBindingCollections[shiftIndex].GyroTiltDirectionalGroupMacroCounter = -1;
            bindingCollection.ShiftXBBindingCollections[shiftIndex].LeftTouchpadDirectionalGroupMacroCounter = -1;
            bindingCollection.ShiftXBBindingCollections[shiftIndex].RightTouchpadDirectionalGroupMacroCounter = -1;
            // InheritGroupMappingsToShift runs before any button is visited and gets the same
            // running counters by ref, so any macros or virtual buttons it adds are counted ahead
            // of the loop's. If it returns false, the else branch at the end traces the failure
            // and the method returns false without visiting a single button.
            if (InheritGroupMappingsToShift(controllerIndex, controllerType, ref controllerProfile, bindingCollection, ref currentVirtualGlobalButtonIndex, ref virtualGlobalButtons, ref macroCounter, shiftIndex, ref needAdvancedMappingFeature, ref totalMacroSizeError, ref slotMacroList, ref currentMacroIndex, licenseData, controllerGyroPresent, configDataAnalyzer.Performance, traceWriteTag))
            {
                // Buttons are visited in the order of GAMEPAD_BUTTON_DESCRIPTIONS. That order
                // decides which direction of a group reaches a whole-group builder first. It
                // therefore also decides whose FeatureFlags become that macro's executor flags and
                // whose trace text is written.
                foreach (GamepadButtonDescription gamepadButtonDescription in GamepadButtonDescription.GAMEPAD_BUTTON_DESCRIPTIONS)
                {
                    // TryGetValue yields null for a button with no shift binding. Such a button is
                    // skipped entirely: nothing is compiled and nothing is added to macroInfo.
                    XBBinding binding = bindingCollection.ShiftXBBindingCollections[shiftIndex].TryGetValue(gamepadButtonDescription.Button);
                    // The button is dropped when SkipAnalyzeGamepadButton rules it out, given the
                    // controller's trigger, gyro, tilt, pairing and clone state. In a radial-menu
                    // shift, any left, right or additional stick direction, or trackpad 1 or 2
                    // direction, is also dropped when its shift group
                    // IsBoundToRadialMenuDirections. Example: left-stick-up in a radial-menu shift
                    // whose left stick group is bound to radial directions is skipped. The same
                    // binding in a shift that is not a radial-menu shift is kept.
                    if (binding != null && !SkipAnalyzeGamepadButton(binding.GamepadButton, controllerIndex, controllerType, controllerAnalogTriggersPresent, controllerGyroPresent, isTiltMode, joyconPair, isClone) && (!bindingCollection.ShiftXBBindingCollections[shiftIndex].IsRadialMenuShift || ((!binding.GamepadButton.IsLeftStickDirection() || !bindingCollection.ShiftXBBindingCollections[shiftIndex].LeftStickDirectionalGroup.IsBoundToRadialMenuDirections) && (!binding.GamepadButton.IsRightStickDirection() || !bindingCollection.ShiftXBBindingCollections[shiftIndex].RightStickDirectionalGroup.IsBoundToRadialMenuDirections)) && ((!binding.GamepadButton.IsAdditionalStickDirection() || !bindingCollection.ShiftXBBindingCollections[shiftIndex].AdditionalStickDirectionalGroup.IsBoundToRadialMenuDirections) && ((!binding.GamepadButton.IsPhysicalTrackPad1Direction() || !bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad1DirectionalGroup.IsBoundToRadialMenuDirections) && (!binding.GamepadButton.IsPhysicalTrackPad2Direction() || !bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad2DirectionalGroup.IsBoundToRadialMenuDirections)))))
                    {
                        // Runs only while the turbo license is locked and no earlier binding has
                        // raised needRapidFireFeature, so once raised it stays raised for the rest
                        // of the loop. A turbo flag sets it to true, which is
                        // !IsTurboFeatureUnlocked inside this branch. A toggle flag then sets it
                        // to !IsToggleFeatureUnlocked. The toggle check runs second, so when one
                        // binding has both flags the toggle license sets the final value.
                        if (!licenseData.IsTurboFeatureUnlocked && !needRapidFireFeature)
                        {
                            if (binding.IsAnyCompilerTurboFlagPresent)
                            {
                                needRapidFireFeature = !licenseData.IsTurboFeatureUnlocked;
                            }
                            if (binding.IsAnyCompilerToggleFlagPresent)
                            {
                                needRapidFireFeature = !licenseData.IsToggleFeatureUnlocked;
                            }
                        }
                        // For a controller type matched by IsAnyEngineController() without the
                        // mobile controller license, the method only raises
                        // needMobileControllerFeature. The binding is neither compiled nor added
                        // to macroInfo, because populateMacroInfo sits inside the else branch.
                        if (!licenseData.IsMobileControllerFeatureUnlocked && controllerType.IsAnyEngineController())
                        {
                            needMobileControllerFeature = true;
                        }
                        else
                        {
                            // Passed by ref to ReCompileGamepadShift. The generic
                            // CompileGamepadBinding call near the end runs only while this is
                            // false.
                            bool reCompiled = false;
                            // This branch handles a shift binding that adds nothing of its own: no
                            // activator has a virtual mapping, the single activator is not rumble,
                            // and the binding is neither remapped nor unmapped. The question here
                            // is whether to rebuild the main binding's macros for this shift
                            // through ReCompileGamepadShift. When neither the main binding's state
                            // nor the group checks below call for a rebuild, nothing is compiled
                            // for this button.
                            if (!binding.IsAnyActivatorVirtualMappingPresent && !binding.SingleActivator.IsRumble && !binding.IsRemapedOrUnmapped)
                            {
                                // The main collection's binding for the same button. Without one
                                // there is nothing to rebuild, and the button goes straight to
                                // populateMacroInfo.
                                XBBinding mainBinding = bindingCollection.TryGetValue(gamepadButtonDescription.Button);
                                if (mainBinding != null)
                                {
                                    // needRecompile forces the rebuild even when the main binding
                                    // has no macro counters. skipRecompile vetoes the rebuild even
                                    // when the main binding's state calls for it. Both start false
                                    // and are set only by the group comparisons that follow.
                                    bool needRecompile = false;
                                    bool skipRecompile = false;
                                    // Left stick case: the main layer routes the left stick group
                                    // to a virtual left or right stick, but the shift group does
                                    // not. If the shift group maps any direction to a virtual
                                    // output, the main binding is rebuilt. Otherwise the diagonal
                                    // settings of the two layers decide. When both settings are
                                    // equal, neither flag is set, and the main binding's macro
                                    // counters alone decide.
                                    if (gamepadButtonDescription.Button.IsLeftStickDirection() && (bindingCollection.LeftStickDirectionalGroup.IsBoundToVirtualLeftStick || bindingCollection.LeftStickDirectionalGroup.IsBoundToVirtualRightStick) && !bindingCollection.ShiftXBBindingCollections[shiftIndex].LeftStickDirectionalGroup.IsBoundToVirtualLeftStick && !bindingCollection.ShiftXBBindingCollections[shiftIndex].LeftStickDirectionalGroup.IsBoundToVirtualRightStick)
                                    {
                                        if (bindingCollection.ShiftXBBindingCollections[shiftIndex].LeftStickDirectionalGroup.IsAnyDirectionVirtualMappingPresent)
                                        {
                                            needRecompile = true;
                                        }
                                        else
                                        {
                                            // Only diagonal mode is compared here, because the
                                            // shift group has no virtual direction mapping that
                                            // would force a rebuild on its own.
                                            bool mainDiagonal = bindingCollection.LeftStickDirectionalGroup.IsDiagonalDirections;
                                            bool shiftDiagonal = bindingCollection.ShiftXBBindingCollections[shiftIndex].LeftStickDirectionalGroup.IsDiagonalDirections;
                                            // For controller types where IsSNES() holds, the
                                            // diagonal settings are ignored. Both are forced
                                            // false, so neither the veto nor the forced rebuild
                                            // can fire.
                                            if (controllerType.IsSNES())
                                            {
                                                mainDiagonal = false;
                                                shiftDiagonal = false;
                                            }
                                            // Example: main IsDiagonalDirections true and shift
                                            // false sets skipRecompile, so no rebuild happens even
                                            // if the main binding has a macro counter other than
                                            // -1. The reverse (main false, shift true) sets
                                            // needRecompile instead.
                                            if (mainDiagonal && !shiftDiagonal)
                                            {
                                                skipRecompile = true;
                                            }
                                            if (!mainDiagonal && shiftDiagonal)
                                            {
                                                needRecompile = true;
                                            }
                                        }
                                    }
                                    // The same comparison for the right stick group, including the
                                    // vote from the shift group's virtual mappings and the
                                    // diagonal override for IsSNES() controller types.
                                    if (gamepadButtonDescription.Button.IsRightStickDirection() && (bindingCollection.RightStickDirectionalGroup.IsBoundToVirtualLeftStick || bindingCollection.RightStickDirectionalGroup.IsBoundToVirtualRightStick) && !bindingCollection.ShiftXBBindingCollections[shiftIndex].RightStickDirectionalGroup.IsBoundToVirtualLeftStick && !bindingCollection.ShiftXBBindingCollections[shiftIndex].RightStickDirectionalGroup.IsBoundToVirtualRightStick)
                                    {
                                        if (bindingCollection.ShiftXBBindingCollections[shiftIndex].RightStickDirectionalGroup.IsAnyDirectionVirtualMappingPresent)
                                        {
                                            needRecompile = true;
                                        }
                                        else
                                        {
                                            bool mainDiagonal = bindingCollection.RightStickDirectionalGroup.IsDiagonalDirections;
                                            bool shiftDiagonal = bindingCollection.ShiftXBBindingCollections[shiftIndex].RightStickDirectionalGroup.IsDiagonalDirections;
                                            if (controllerType.IsSNES())
                                            {
                                                mainDiagonal = false;
                                                shiftDiagonal = false;
                                            }
                                            if (mainDiagonal && !shiftDiagonal)
                                            {
                                                skipRecompile = true;
                                            }
                                            if (!mainDiagonal && shiftDiagonal)
                                            {
                                                needRecompile = true;
                                            }
                                        }
                                    }
                                    // The same comparison for the additional stick, made only when
                                    // controllerType.IsFlydigi() holds. Unlike the left and right
                                    // sticks there is no IsSNES() override, so the diagonal
                                    // settings always count here.
                                    if (controllerType.IsFlydigi() && gamepadButtonDescription.Button.IsAdditionalStickDirection() && (bindingCollection.AdditionalStickDirectionalGroup.IsBoundToVirtualLeftStick || bindingCollection.AdditionalStickDirectionalGroup.IsBoundToVirtualRightStick) && !bindingCollection.ShiftXBBindingCollections[shiftIndex].AdditionalStickDirectionalGroup.IsBoundToVirtualLeftStick && !bindingCollection.ShiftXBBindingCollections[shiftIndex].AdditionalStickDirectionalGroup.IsBoundToVirtualRightStick)
                                    {
                                        if (bindingCollection.ShiftXBBindingCollections[shiftIndex].AdditionalStickDirectionalGroup.IsAnyDirectionVirtualMappingPresent)
                                        {
                                            needRecompile = true;
                                        }
                                        else
                                        {
                                            bool mainDiagonal = bindingCollection.AdditionalStickDirectionalGroup.IsDiagonalDirections;
                                            bool shiftDiagonal = bindingCollection.ShiftXBBindingCollections[shiftIndex].AdditionalStickDirectionalGroup.IsDiagonalDirections;
                                            if (mainDiagonal && !shiftDiagonal)
                                            {
                                                skipRecompile = true;
                                            }
                                            if (!mainDiagonal && shiftDiagonal)
                                            {
                                                needRecompile = true;
                                            }
                                        }
                                    }
                                    // Gyro tilt has no diagonal comparison. A rebuild is forced
                                    // only when the main group feeds a virtual stick, the shift
                                    // group does not, and the shift group still maps some
                                    // direction to a virtual output. In every other case the flags
                                    // keep whatever the stick checks set.
                                    if (gamepadButtonDescription.Button.IsGyroTiltDirection() && (bindingCollection.GyroTiltDirectionalGroup.IsBoundToVirtualLeftStick || bindingCollection.GyroTiltDirectionalGroup.IsBoundToVirtualRightStick) && bindingCollection.ShiftXBBindingCollections[shiftIndex].GyroTiltDirectionalGroup.IsAnyDirectionVirtualMappingPresent && !bindingCollection.ShiftXBBindingCollections[shiftIndex].GyroTiltDirectionalGroup.IsBoundToVirtualLeftStick && !bindingCollection.ShiftXBBindingCollections[shiftIndex].GyroTiltDirectionalGroup.IsBoundToVirtualRightStick)
                                    {
                                        needRecompile = true;
                                    }
                                    // Because | binds tighter than &&, this reads ((main binding
                                    // needs a rebuild) | needRecompile) && !skipRecompile &&
                                    // !ReCompileGamepadShift(...). The main binding needs a
                                    // rebuild when a macro, start-activator or release-activator
                                    // counter is not -1 and it has a virtual mapping
                                    // (jump-to-layer aside), an auto-map flag or rumble. It also
                                    // needs one when its zero-rumble counter is not -1 and it has
                                    // such a mapping or rumble. Example: MacroCounter 5 with
                                    // IsRumble true and no veto calls ReCompileGamepadShift. A
                                    // false return aborts the whole layer.
                                    if (((mainBinding.MacroCompilerButtonBinding.MacroCounter != -1 || mainBinding.MacroCompilerButtonBinding.MacroCounterStartActivator != -1 || mainBinding.MacroCompilerButtonBinding.MacroCounterReleaseActivator != -1) && (mainBinding.IsAnyActivatorVirtualMappingPresentSkipJumpToLayer || mainBinding.SingleActivator.AutoMapFlagForCompiler || mainBinding.SingleActivator.IsRumble) || (mainBinding.MacroCompilerButtonBinding.ZeroRumbleCounter != -1 && (mainBinding.IsAnyActivatorVirtualMappingPresentSkipJumpToLayer || mainBinding.SingleActivator.IsRumble))) | needRecompile && !skipRecompile && !MacroCompiler.ReCompileGamepadShift(ref binding, ref mainBinding, ref reCompiled, controllerIndex, id, controllerType, ref controllerProfile, bindingCollection, configDataAnalyzer, ref currentVirtualGlobalButtonIndex, ref virtualGlobalButtons, ref macroCounter, shiftIndex, ref needMacroFeature, ref needRapidFireFeature, ref needAdvancedMappingFeature, ref needRadialMenuFeature, ref totalMacroSizeError, ref slotMacroList, ref currentMacroIndex, ref isCheatsExist, licenseData, controllerAnalogTriggersPresent, controllerTriggerRumbleMotorPresent, joyconPair, traceWriteTag))
                                    {
                                        Tracer.TraceWrite("CompileConfigToControllerProfileSlot: ReCompileGamepadShift return false", false);
                                        return false;
                                    }
                                }
                            }
                            else
                            {
                                // The shift binding has its own mapping. First case: an analog
                                // source mapped to an analog mouse axis. An analog source is any
                                // stick direction, any gyro tilt direction, or a trackpad
                                // direction whose shift group is in analog mode. Every path inside
                                // this block ends in populateMacroInfo or in a false return, so
                                // such a binding never reaches CompileGamepadBinding.
                                if ((binding.IsStickDirection || binding.IsAnyGyroTiltDirection || (binding.IsPhysicalTrackPad1Direction && bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad1DirectionalGroup.TouchpadAnalogMode) || (binding.IsPhysicalTrackPad2Direction && bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad2DirectionalGroup.TouchpadAnalogMode)) && KeyScanCodeV2.IsMappedKeyByteMouseAnalog(binding.SingleActivator.MappedKeyBytes))
                                {
                                    // Gyro outside tilt mode, with the shift group bound to an
                                    // inverted mouse, is compiled as one virtual-mouse macro for
                                    // the whole group rather than per direction. Later gyro
                                    // directions find gyroMouseCompiled set and only update
                                    // macroInfo.
                                    if (binding.GamepadButton.IsGyroTiltDirection() && !isTiltMode && bindingCollection.ShiftXBBindingCollections[shiftIndex].GyroTiltDirectionalGroup.IsBoundToAnyInvertedMouse)
                                    {
                                        if (gyroMouseCompiled)
                                        {
                                            goto populateMacroInfo;
                                        }
                                        // Sensitivity and smoothing come from the shift group.
                                        // PrepareDirectionalGroupDeflectionShift also receives the
                                        // main collection's gyro group alongside it.
                                        GyroTiltDirectionalGroup gyroTiltDirectionalGroup = bindingCollection.ShiftXBBindingCollections[shiftIndex].GyroTiltDirectionalGroup;
                                        JALRALIA_GAMEPAD_STICK_DEFLECTION gyroDeflection = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
                                        List<JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT> gyroDeflectionPoints = new List<JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT>();
                                        // Both axes start at the global sensitivity. Separate X
                                        // and Y values replace it only when the shift group opts
                                        // out of the global value. Every value, smoothing
                                        // included, is cast to byte before it reaches the
                                        // generator.
                                        byte gyroSensitivityX = (byte)gyroTiltDirectionalGroup.GlobalMouseSensitivity;
                                        byte gyroSensitivityY = (byte)gyroTiltDirectionalGroup.GlobalMouseSensitivity;
                                        byte gyroSmoothing = (byte)gyroTiltDirectionalGroup.MouseSmoothing;
                                        // The returned list replaces the empty one created above.
                                        // The call also fills gyroDeflection through ref and may
                                        // raise needAdvancedMappingFeature. The gyro and stick
                                        // calls pass true as the first boolean; the trackpad
                                        // virtual-mouse calls pass false.
                                        gyroDeflectionPoints = MacroCompiler.PrepareDirectionalGroupDeflectionShift(controllerType, gyroTiltDirectionalGroup, bindingCollection.GyroTiltDirectionalGroup, ref gyroDeflection, licenseData, ref needAdvancedMappingFeature, true, false, false);
                                        if (!gyroTiltDirectionalGroup.IsUseGlobalMouseSensitivity)
                                        {
                                            gyroSensitivityX = (byte)gyroTiltDirectionalGroup.MouseSensitivity;
                                            gyroSensitivityY = (byte)gyroTiltDirectionalGroup.MouseSensitivityY;
                                        }
                                        bool gyroInvertX = false;
                                        bool gyroInvertY = false;
                                        // Inversion is read from where the shift group's left and
                                        // up directions point. Left mapped to MouseXRight flips X,
                                        // and up mapped to MouseYUp flips Y. Any other mapping
                                        // leaves that axis as it is.
                                        if (gyroTiltDirectionalGroup.LeftDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.MouseXRight)
                                        {
                                            gyroInvertX = true;
                                        }
                                        if (gyroTiltDirectionalGroup.UpDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.MouseYUp)
                                        {
                                            gyroInvertY = true;
                                        }
                                        // Only the press side is generated. The release side is a
                                        // one-byte array created just below. The shift number goes
                                        // in as shiftIndex + 1.
                                        byte[] gyroPressBytes = MacroCompiler.GyroVirtualMouse(controllerMask, ref gyroDeflectionPoints, gyroInvertX, gyroInvertY, gyroSensitivityX, gyroSensitivityY, gyroSmoothing, configDataAnalyzer.Performance, (byte)(shiftIndex + 1));
                                        byte[] gyroReleaseBytes = new byte[1];
                                        // When GyroVirtualMouse returns null, nothing is added and
                                        // gyroMouseCompiled stays false. The next gyro direction
                                        // in the loop then retries the same build.
                                        if (gyroPressBytes != null && gyroReleaseBytes != null)
                                        {
                                            string gyroSourceTrace = "";
                                            // Trace text is built only when a trace tag is given.
                                            // Otherwise gyroSourceTrace stays empty and is still
                                            // passed to AddCustomMacrosToList.
                                            if (!string.IsNullOrEmpty(traceWriteTag))
                                            {
                                                string gyroActivatorTrace = string.Format("    {0,-33} ", "Activator") + string.Format("[Shift {0}]  ", shiftIndex + 1);
                                                gyroSourceTrace = "Source    -> " + string.Format("Gamepad [{0} {1}: ", controllerType.GetLetter(), controllerIndex) + string.Format("{0}]  ", "Gyro");
                                                gyroActivatorTrace += gyroSourceTrace;
                                                string gyroMappingTrace = "Mapping";
                                                gyroMappingTrace += "   -> ";
                                                gyroMappingTrace += "Single:";
                                                gyroMappingTrace += " Virtual Mouse";
                                                Tracer.TraceWriteTag(traceWriteTag, gyroActivatorTrace, false);
                                                Tracer.TraceWriteTag(traceWriteTag, "                                                 " + gyroMappingTrace, false);
                                            }
                                            // Records which macro number this group's virtual
                                            // mouse receives, replacing the -1 set at the start.
                                            // The value is read before AddCustomMacrosToList,
                                            // which takes macroCounter by ref.
                                            bindingCollection.ShiftXBBindingCollections[shiftIndex].GyroTiltDirectionalGroupMacroCounter = (int)macroCounter;
                                            // Requests the Gyro virtual global button for this
                                            // controller mask and shift and stores it one-based.
                                            // Virtual index 0 becomes 1 and index 7 becomes 8.
                                            // Every button index handed to a macro list in this
                                            // method gets the same +1.
                                            ushort gyroButtonIndex = (ushort)(virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerMask, MacroCompiler.VirtualGlobalAnalogButtonEnum.Gyro, (byte)(shiftIndex + 1), true).VirtualGlobalButtonIndex + 1U);
                                            // The binding's own FeatureFlags are used when
                                            // nonzero, and 0 falls back to 32. Every macro added
                                            // in this method applies the same default, and the
                                            // binding supplying the flags is the direction that
                                            // triggered the build.
                                            uint gyroExecutorFlags = binding.FeatureFlags != 0U ? binding.FeatureFlags : 32U;
                                            // Adds the press/release pair to the profile and
                                            // slotMacroList, advancing the ref counters. A false
                                            // result is traced as TotalMacroSizeError and aborts
                                            // the layer.
                                            if (!MacroCompiler.AddCustomMacrosToList(ref controllerProfile, ref macroCounter, (byte)(shiftIndex + 1), ref gyroPressBytes, ref gyroReleaseBytes, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError, gyroButtonIndex, 0, 0, 0, 0, 0, 0, 0, 202, 0, 0, gyroExecutorFlags, false, gyroSourceTrace))
                                            {
                                                Tracer.TraceWrite("CompileGamepadShift: TotalMacroSizeError!", false);
                                                return false;
                                            }
                                            // Set only after a successful add, so a null generator
                                            // result or a failed add leaves the group open for
                                            // another attempt or aborts.
                                            gyroMouseCompiled = true;
                                        }
                                        goto populateMacroInfo;
                                    }
                                    // Trackpad 1 bound to an inverted mouse, where the shift group
                                    // allows a virtual mouse in analog mode, gets one whole-pad
                                    // macro from CompileTrackPadToVirtualMouse. That helper sets
                                    // touchpad1Compiled through ref. The main trackpad 1 group's
                                    // Rotation is passed, not the shift group's.
                                    if (bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad1DirectionalGroup.IsAnalogModeVirtualMouseAllowed(controllerType) && binding.GamepadButton.IsPhysicalTrackPad1Direction() && bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad1DirectionalGroup.IsBoundToAnyInvertedMouse)
                                    {
                                        if (!touchpad1Compiled)
                                        {
                                            BaseTouchpadDirectionalGroup touchpad1Group = bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad1DirectionalGroup;
                                            JALRALIA_GAMEPAD_STICK_DEFLECTION touchpad1Deflection = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
                                            List<JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT> touchpad1DeflectionPoints = new List<JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT>();
                                            // Same global-or-per-axis sensitivity rule as the gyro
                                            // mouse. The deflection preparation passes false as
                                            // its first boolean, unlike the gyro and stick calls.
                                            byte touchpad1SensitivityX = (byte)touchpad1Group.GlobalMouseSensitivity;
                                            byte touchpad1SensitivityY = (byte)touchpad1Group.GlobalMouseSensitivity;
                                            byte touchpad1Smoothing = (byte)touchpad1Group.MouseSmoothing;
                                            touchpad1DeflectionPoints = MacroCompiler.PrepareDirectionalGroupDeflectionShift(controllerType, touchpad1Group, bindingCollection.Touchpad1DirectionalGroup, ref touchpad1Deflection, licenseData, ref needAdvancedMappingFeature, false, false, false);
                                            if (!touchpad1Group.IsUseGlobalMouseSensitivity)
                                            {
                                                touchpad1SensitivityX = (byte)touchpad1Group.MouseSensitivity;
                                                touchpad1SensitivityY = (byte)touchpad1Group.MouseSensitivityY;
                                            }
                                            // Success goes to populateMacroInfo, and a false
                                            // return aborts the whole layer. Once
                                            // touchpad1Compiled is set, later trackpad 1
                                            // directions skip the build and only update macroInfo.
                                            if (MacroCompiler.CompileTrackPadToVirtualMouse(controllerIndex, controllerType, ref controllerProfile, touchpad1Group, ref currentVirtualGlobalButtonIndex, ref virtualGlobalButtons, ref touchpad1DeflectionPoints, shiftIndex + 1, ref macroCounter, ref totalMacroSizeError, ref slotMacroList, ref currentMacroIndex, ref touchpad1Compiled, touchpad1SensitivityX, touchpad1SensitivityY, touchpad1Smoothing, traceWriteTag, bindingCollection.Touchpad1DirectionalGroup.Rotation))
                                            {
                                                goto populateMacroInfo;
                                            }
                                            Tracer.TraceWrite("CompileConfigToControllerProfileSlot: CompileTrackPadToVirtualMouse return false!", false);
                                            return false;
                                        }
                                        goto populateMacroInfo;
                                    }
                                    // The same whole-pad virtual mouse build for trackpad 2,
                                    // guarded by touchpad2Compiled and using the main trackpad 2
                                    // group's Rotation.
                                    if (bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad2DirectionalGroup.IsAnalogModeVirtualMouseAllowed(controllerType) && binding.GamepadButton.IsPhysicalTrackPad2Direction() && bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad2DirectionalGroup.IsBoundToAnyInvertedMouse)
                                    {
                                        if (!touchpad2Compiled)
                                        {
                                            BaseTouchpadDirectionalGroup touchpad2Group = bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad2DirectionalGroup;
                                            JALRALIA_GAMEPAD_STICK_DEFLECTION touchpad2Deflection = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
                                            List<JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT> touchpad2DeflectionPoints = new List<JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT>();
                                            byte touchpad2SensitivityX = (byte)touchpad2Group.GlobalMouseSensitivity;
                                            byte touchpad2SensitivityY = (byte)touchpad2Group.GlobalMouseSensitivity;
                                            byte touchpad2Smoothing = (byte)touchpad2Group.MouseSmoothing;
                                            touchpad2DeflectionPoints = MacroCompiler.PrepareDirectionalGroupDeflectionShift(controllerType, touchpad2Group, bindingCollection.Touchpad2DirectionalGroup, ref touchpad2Deflection, licenseData, ref needAdvancedMappingFeature, false, false, false);
                                            if (!touchpad2Group.IsUseGlobalMouseSensitivity)
                                            {
                                                touchpad2SensitivityX = (byte)touchpad2Group.MouseSensitivity;
                                                touchpad2SensitivityY = (byte)touchpad2Group.MouseSensitivityY;
                                            }
                                            if (MacroCompiler.CompileTrackPadToVirtualMouse(controllerIndex, controllerType, ref controllerProfile, touchpad2Group, ref currentVirtualGlobalButtonIndex, ref virtualGlobalButtons, ref touchpad2DeflectionPoints, shiftIndex + 1, ref macroCounter, ref totalMacroSizeError, ref slotMacroList, ref currentMacroIndex, ref touchpad2Compiled, touchpad2SensitivityX, touchpad2SensitivityY, touchpad2Smoothing, traceWriteTag, bindingCollection.Touchpad2DirectionalGroup.Rotation))
                                            {
                                                goto populateMacroInfo;
                                            }
                                            Tracer.TraceWrite("CompileConfigToControllerProfileSlot: CompileTrackPadToVirtualMouse return false!", false);
                                            return false;
                                        }
                                        goto populateMacroInfo;
                                    }
                                    // Per-direction mouse path for bindings the whole-group cases
                                    // did not take. The defaults are the collection's
                                    // MouseSensitivity, rotation 0 and an empty deflection list,
                                    // and the stick and gyro blocks below replace them. A trackpad
                                    // direction that reaches this point matches none of those
                                    // blocks and keeps all three defaults.
                                    byte mouseSensitivity = (byte)bindingCollection.MouseSensitivity;
                                    JALRALIA_GAMEPAD_STICK_DEFLECTION mouseDeflection = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
                                    List<JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT> mouseDeflectionPoints = new List<JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT>();
                                    short rotationDegreesLayeredChange = 0;
                                    // Left stick: rotation comes from the main group, and
                                    // deflection points are prepared from the shift and main
                                    // groups. Sensitivity comes from the shift group: its global
                                    // value, or its X value, replaced by its Y value when the
                                    // mapped key is a mouse Y axis.
                                    if (binding.GamepadButton.IsLeftStickDirection())
                                    {
                                        rotationDegreesLayeredChange = bindingCollection.LeftStickDirectionalGroup.Rotation;
                                        // Elliptic zoning is requested only for Y-axis directions,
                                        // and only when the main left stick group enables it.
                                        // X-axis directions always pass false.
                                        bool compilerSmoothingGroupIsEllipticZoning = binding.GamepadButton.IsLeftStickDirectionYAxis() && bindingCollection.LeftStickDirectionalGroup.IsEllipticZoning;
                                        mouseDeflectionPoints = MacroCompiler.PrepareDirectionalGroupDeflectionShift(controllerType, bindingCollection.ShiftXBBindingCollections[shiftIndex].LeftStickDirectionalGroup, bindingCollection.LeftStickDirectionalGroup, ref mouseDeflection, licenseData, ref needAdvancedMappingFeature, true, compilerSmoothingGroupIsEllipticZoning, false);
                                        if (!bindingCollection.ShiftXBBindingCollections[shiftIndex].LeftStickDirectionalGroup.IsUseGlobalMouseSensitivity)
                                        {
                                            mouseSensitivity = (byte)bindingCollection.ShiftXBBindingCollections[shiftIndex].LeftStickDirectionalGroup.MouseSensitivity;
                                            // Example: per-axis sensitivities of 40 for X and 60
                                            // for Y. A direction mapped to the mouse Y axis ends
                                            // up with 60, and one mapped to the X axis keeps 40.
                                            if (KeyScanCodeV2.IsMappedKeyByteMouseAnalogY(binding.SingleActivator.MappedKeyBytes))
                                            {
                                                mouseSensitivity = (byte)bindingCollection.ShiftXBBindingCollections[shiftIndex].LeftStickDirectionalGroup.MouseSensitivityY;
                                            }
                                        }
                                        else
                                        {
                                            mouseSensitivity = (byte)bindingCollection.ShiftXBBindingCollections[shiftIndex].LeftStickDirectionalGroup.GlobalMouseSensitivity;
                                        }
                                    }
                                    // Right stick: the same rules as the left stick, using the
                                    // right stick groups and the main right group's rotation and
                                    // elliptic zoning.
                                    if (binding.GamepadButton.IsRightStickDirection())
                                    {
                                        rotationDegreesLayeredChange = bindingCollection.RightStickDirectionalGroup.Rotation;
                                        bool compilerSmoothingGroupIsEllipticZoning2 = binding.GamepadButton.IsRightStickDirectionYAxis() && bindingCollection.RightStickDirectionalGroup.IsEllipticZoning;
                                        mouseDeflectionPoints = MacroCompiler.PrepareDirectionalGroupDeflectionShift(controllerType, bindingCollection.ShiftXBBindingCollections[shiftIndex].RightStickDirectionalGroup, bindingCollection.RightStickDirectionalGroup, ref mouseDeflection, licenseData, ref needAdvancedMappingFeature, true, compilerSmoothingGroupIsEllipticZoning2, false);
                                        if (!bindingCollection.ShiftXBBindingCollections[shiftIndex].RightStickDirectionalGroup.IsUseGlobalMouseSensitivity)
                                        {
                                            mouseSensitivity = (byte)bindingCollection.ShiftXBBindingCollections[shiftIndex].RightStickDirectionalGroup.MouseSensitivity;
                                            if (KeyScanCodeV2.IsMappedKeyByteMouseAnalogY(binding.SingleActivator.MappedKeyBytes))
                                            {
                                                mouseSensitivity = (byte)bindingCollection.ShiftXBBindingCollections[shiftIndex].RightStickDirectionalGroup.MouseSensitivityY;
                                            }
                                        }
                                        else
                                        {
                                            mouseSensitivity = (byte)bindingCollection.ShiftXBBindingCollections[shiftIndex].RightStickDirectionalGroup.GlobalMouseSensitivity;
                                        }
                                    }
                                    // Additional stick, only when controllerType.IsFlydigi()
                                    // holds. The same rules apply, using the additional stick
                                    // groups and the main additional group's rotation.
                                    if (controllerType.IsFlydigi() && binding.GamepadButton.IsAdditionalStickDirection())
                                    {
                                        rotationDegreesLayeredChange = bindingCollection.AdditionalStickDirectionalGroup.Rotation;
                                        bool compilerSmoothingGroupIsEllipticZoning3 = binding.GamepadButton.IsAdditionalStickDirectionYAxis() && bindingCollection.AdditionalStickDirectionalGroup.IsEllipticZoning;
                                        mouseDeflectionPoints = MacroCompiler.PrepareDirectionalGroupDeflectionShift(controllerType, bindingCollection.ShiftXBBindingCollections[shiftIndex].AdditionalStickDirectionalGroup, bindingCollection.AdditionalStickDirectionalGroup, ref mouseDeflection, licenseData, ref needAdvancedMappingFeature, true, compilerSmoothingGroupIsEllipticZoning3, false);
                                        if (!bindingCollection.ShiftXBBindingCollections[shiftIndex].AdditionalStickDirectionalGroup.IsUseGlobalMouseSensitivity)
                                        {
                                            mouseSensitivity = (byte)bindingCollection.ShiftXBBindingCollections[shiftIndex].AdditionalStickDirectionalGroup.MouseSensitivity;
                                            if (KeyScanCodeV2.IsMappedKeyByteMouseAnalogY(binding.SingleActivator.MappedKeyBytes))
                                            {
                                                mouseSensitivity = (byte)bindingCollection.ShiftXBBindingCollections[shiftIndex].AdditionalStickDirectionalGroup.MouseSensitivityY;
                                            }
                                        }
                                        else
                                        {
                                            mouseSensitivity = (byte)bindingCollection.ShiftXBBindingCollections[shiftIndex].AdditionalStickDirectionalGroup.GlobalMouseSensitivity;
                                        }
                                    }
                                    // Gyro tilt: deflection and sensitivity come from the gyro
                                    // groups, elliptic zoning is always false, and rotation stays
                                    // at 0 because no gyro rotation is read.
                                    if (binding.GamepadButton.IsAnyGyroTiltDirection())
                                    {
                                        mouseDeflectionPoints = MacroCompiler.PrepareDirectionalGroupDeflectionShift(controllerType, bindingCollection.ShiftXBBindingCollections[shiftIndex].GyroTiltDirectionalGroup, bindingCollection.GyroTiltDirectionalGroup, ref mouseDeflection, licenseData, ref needAdvancedMappingFeature, true, false, false);
                                        if (!bindingCollection.ShiftXBBindingCollections[shiftIndex].GyroTiltDirectionalGroup.IsUseGlobalMouseSensitivity)
                                        {
                                            mouseSensitivity = (byte)bindingCollection.ShiftXBBindingCollections[shiftIndex].GyroTiltDirectionalGroup.MouseSensitivity;
                                            if (KeyScanCodeV2.IsMappedKeyByteMouseAnalogY(binding.SingleActivator.MappedKeyBytes))
                                            {
                                                mouseSensitivity = (byte)bindingCollection.ShiftXBBindingCollections[shiftIndex].GyroTiltDirectionalGroup.MouseSensitivityY;
                                            }
                                        }
                                        else
                                        {
                                            mouseSensitivity = (byte)bindingCollection.ShiftXBBindingCollections[shiftIndex].GyroTiltDirectionalGroup.GlobalMouseSensitivity;
                                        }
                                    }
                                    // Trace strings stay empty without a tag. mouseSourceTrace is
                                    // still handed to AddMacrosToList.
                                    string mouseActivatorTrace = string.Empty;
                                    string mouseSourceTrace = string.Empty;
                                    if (!string.IsNullOrEmpty(traceWriteTag))
                                    {
                                        mouseActivatorTrace = string.Format("    {0,-33} ", "Activator") + string.Format("[Shift {0}]  ", shiftIndex + 1);
                                        mouseSourceTrace = "Source    -> " + string.Format("Gamepad [{0} {1}: ", controllerType.GetLetter(), controllerIndex) + string.Format("{0}]  ", GetGamepadButtonDescriptionForTrace(binding.GamepadButton, controllerType, isTiltMode));
                                        mouseActivatorTrace += mouseSourceTrace;
                                    }
                                    // CompileStickMouse reports success as a bool, and its output
                                    // is checked through IsCompiledPressMacroBytesNotNull. When it
                                    // fails or leaves no press bytes, the binding is skipped
                                    // without error. Wheel deflection comes from the collection,
                                    // the curve type is fixed to linear, and rotation is the value
                                    // chosen above.
                                    if (!binding.MacroCompilerButtonBinding.CompileStickMouse(controllerMask, isTiltMode, ref mouseDeflectionPoints, isApex2NativeMode, configDataAnalyzer.Performance, mouseSensitivity, (byte)bindingCollection.WheelDeflection, traceWriteTag, mouseActivatorTrace, REWASD_CURVE_TYPE.XBEliteCurveLinear, (byte)(shiftIndex + 1), rotationDegreesLayeredChange) || !binding.MacroCompilerButtonBinding.IsCompiledPressMacroBytesNotNull)
                                    {
                                        goto populateMacroInfo;
                                    }
                                    // The limit is checked only once bytes exist, just before
                                    // adding. With macroCounter already at 2048 the layer fails;
                                    // at 2047 one more macro is still accepted.
                                    if (macroCounter >= 2048U)
                                    {
                                        Tracer.TraceWrite("CompileGamepadShift: macro counter >= REWASD_MAX_MACROS", false);
                                        return false;
                                    }
                                    // A button with no valid index for this controller type and
                                    // tilt mode is skipped silently after its bytes were
                                    // generated.
                                    if (!IsGamepadButtonValid(binding.GamepadButton, controllerType, isTiltMode))
                                    {
                                        goto populateMacroInfo;
                                    }
                                    // Bit value 2 is set only for gyro Y/Z directions outside tilt
                                    // mode. All other directions pass 0.
                                    byte mouseMacroFlags = 0;
                                    if (binding.GamepadButton.IsGyroYZDirection() && !isTiltMode)
                                    {
                                        mouseMacroFlags |= 2;
                                    }
                                    // An analog source with a virtual global button uses that
                                    // button, one-based, with a zero controller mask. Any other
                                    // source uses its physical button index plus one with this
                                    // controller's mask. Example: physical index 4 on controller 1
                                    // gives button 5 with mask 2. Only the first of the four slots
                                    // is filled.
                                    bool mouseUsesVirtualGlobalButton = IsVirtualGlobalAnalogEnumValid(binding.GamepadButton, isTiltMode);
                                    MacroCompiler.VirtualGlobalAnalogButton mouseVirtualButton = (mouseUsesVirtualGlobalButton ? virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerMask, GetVirtualGlobalAnalogEnum(binding.GamepadButton, isTiltMode), (byte)(shiftIndex + 1), true) : null);
                                    ushort[] mouseButtons = new ushort[]
                                    {
                                        mouseUsesVirtualGlobalButton ? ((ushort)(mouseVirtualButton.VirtualGlobalButtonIndex + 1U)) : ((ushort)(GetGamepadButtonIndex(binding.GamepadButton, controllerType, isTiltMode, false, false) + 1)),
                                        0,
                                        0,
                                        0
                                    };
                                    ushort[] mouseControllerMasks = new ushort[]
                                    {
                                        mouseUsesVirtualGlobalButton ? (ushort)0 : controllerMask,
                                        0,
                                        0,
                                        0
                                    };
                                    // AddMacrosToList takes the binding itself by ref instead of
                                    // explicit press and release arrays. A false result is traced
                                    // as TotalMacroSizeError and aborts the layer.
                                    uint mouseExecutorFlags = binding.FeatureFlags != 0U ? binding.FeatureFlags : 32U;
                                    if (MacroCompiler.AddMacrosToList(ref controllerProfile, ref macroCounter, (byte)(shiftIndex + 1), ref binding, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError, mouseButtons, mouseControllerMasks, 202, 0, mouseMacroFlags, mouseExecutorFlags, false, false, false, false, false, mouseSourceTrace))
                                    {
                                        goto populateMacroInfo;
                                    }
                                    Tracer.TraceWrite("CompileGamepadShift: TotalMacroSizeError!", false);
                                    return false;
                                }
                                // Second case: a direction source mapped to a virtual gamepad
                                // direction, a mouse flick stick or a virtual gamepad gyro. Stick
                                // directions qualify only when their shift group is not diagonal,
                                // gyro tilt directions always qualify, and trackpad directions
                                // need analog mode. A diagonal stick group skips this block and
                                // continues to the generic path.
                                if (((binding.GamepadButton.IsLeftStickDirection() && !bindingCollection.ShiftXBBindingCollections[shiftIndex].LeftStickDirectionalGroup.IsDiagonalDirections) || (binding.GamepadButton.IsRightStickDirection() && !bindingCollection.ShiftXBBindingCollections[shiftIndex].RightStickDirectionalGroup.IsDiagonalDirections) || (binding.GamepadButton.IsAdditionalStickDirection() && !bindingCollection.ShiftXBBindingCollections[shiftIndex].AdditionalStickDirectionalGroup.IsDiagonalDirections) || binding.IsAnyGyroTiltDirection || (binding.IsPhysicalTrackPad1Direction && bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad1DirectionalGroup.TouchpadAnalogMode) || (binding.IsPhysicalTrackPad2Direction && bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad2DirectionalGroup.TouchpadAnalogMode)) && (KeyScanCodeV2.IsMappedVirtualGamepadDirection(binding.SingleActivator.MappedKeyBytes) || KeyScanCodeV2.IsMappedKeyByteMouseFlickStick(binding.SingleActivator.MappedKeyBytes) || KeyScanCodeV2.IsMappedVirtualGamepadGyro(binding.SingleActivator.MappedKeyBytes)))
                                {
                                    // Deflection points are prepared for the group the button
                                    // belongs to. Each matching block overwrites the list, and a
                                    // button matching none keeps the empty list.
                                    JALRALIA_GAMEPAD_STICK_DEFLECTION gamepadDeflection = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
                                    List<JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT> gamepadDeflectionPoints = new List<JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT>();
                                    if (binding.GamepadButton.IsLeftStickDirection())
                                    {
                                        // The first boolean is true only while the shift group is
                                        // not bound to a virtual stick, so a group gets different
                                        // preparation depending on whether it drives a virtual
                                        // stick as a whole. The second boolean requests elliptic
                                        // zoning for Y-axis directions when the main group has it
                                        // enabled.
                                        gamepadDeflectionPoints = MacroCompiler.PrepareDirectionalGroupDeflectionShift(controllerType, bindingCollection.ShiftXBBindingCollections[shiftIndex].LeftStickDirectionalGroup, bindingCollection.LeftStickDirectionalGroup, ref gamepadDeflection, licenseData, ref needAdvancedMappingFeature, !bindingCollection.ShiftXBBindingCollections[shiftIndex].LeftStickDirectionalGroup.IsBoundToVirtualLeftStick && !bindingCollection.ShiftXBBindingCollections[shiftIndex].LeftStickDirectionalGroup.IsBoundToVirtualRightStick, binding.GamepadButton.IsLeftStickDirectionYAxis() && bindingCollection.LeftStickDirectionalGroup.IsEllipticZoning, false);
                                    }
                                    if (binding.GamepadButton.IsRightStickDirection())
                                    {
                                        gamepadDeflectionPoints = MacroCompiler.PrepareDirectionalGroupDeflectionShift(controllerType, bindingCollection.ShiftXBBindingCollections[shiftIndex].RightStickDirectionalGroup, bindingCollection.RightStickDirectionalGroup, ref gamepadDeflection, licenseData, ref needAdvancedMappingFeature, !bindingCollection.ShiftXBBindingCollections[shiftIndex].RightStickDirectionalGroup.IsBoundToVirtualLeftStick && !bindingCollection.ShiftXBBindingCollections[shiftIndex].RightStickDirectionalGroup.IsBoundToVirtualRightStick, binding.GamepadButton.IsRightStickDirectionYAxis() && bindingCollection.RightStickDirectionalGroup.IsEllipticZoning, false);
                                    }
                                    if (controllerType.IsFlydigi() && binding.GamepadButton.IsAdditionalStickDirection())
                                    {
                                        gamepadDeflectionPoints = MacroCompiler.PrepareDirectionalGroupDeflectionShift(controllerType, bindingCollection.ShiftXBBindingCollections[shiftIndex].AdditionalStickDirectionalGroup, bindingCollection.AdditionalStickDirectionalGroup, ref gamepadDeflection, licenseData, ref needAdvancedMappingFeature, !bindingCollection.ShiftXBBindingCollections[shiftIndex].AdditionalStickDirectionalGroup.IsBoundToVirtualLeftStick && !bindingCollection.ShiftXBBindingCollections[shiftIndex].AdditionalStickDirectionalGroup.IsBoundToVirtualRightStick, binding.GamepadButton.IsAdditionalStickDirectionYAxis() && bindingCollection.AdditionalStickDirectionalGroup.IsEllipticZoning, false);
                                    }
                                    // Gyro tilt always passes true first and never requests
                                    // elliptic zoning.
                                    if (binding.GamepadButton.IsAnyGyroTiltDirection())
                                    {
                                        gamepadDeflectionPoints = MacroCompiler.PrepareDirectionalGroupDeflectionShift(controllerType, bindingCollection.ShiftXBBindingCollections[shiftIndex].GyroTiltDirectionalGroup, bindingCollection.GyroTiltDirectionalGroup, ref gamepadDeflection, licenseData, ref needAdvancedMappingFeature, true, false, false);
                                    }
                                    // Trackpad points are prepared only when the shift group
                                    // allows a virtual stick in analog mode. Otherwise the list
                                    // stays as the blocks above left it.
                                    if (bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad1DirectionalGroup.IsAnalogModeVirtualStickAllowed(controllerType) && binding.GamepadButton.IsPhysicalTrackPad1Direction())
                                    {
                                        gamepadDeflectionPoints = MacroCompiler.PrepareDirectionalGroupDeflectionShift(controllerType, bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad1DirectionalGroup, bindingCollection.Touchpad1DirectionalGroup, ref gamepadDeflection, licenseData, ref needAdvancedMappingFeature, !bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad1DirectionalGroup.IsBoundToVirtualLeftStick && !bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad1DirectionalGroup.IsBoundToVirtualRightStick, false, false);
                                    }
                                    if (bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad2DirectionalGroup.IsAnalogModeVirtualStickAllowed(controllerType) && binding.GamepadButton.IsPhysicalTrackPad2Direction())
                                    {
                                        gamepadDeflectionPoints = MacroCompiler.PrepareDirectionalGroupDeflectionShift(controllerType, bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad2DirectionalGroup, bindingCollection.Touchpad2DirectionalGroup, ref gamepadDeflection, licenseData, ref needAdvancedMappingFeature, !bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad2DirectionalGroup.IsBoundToVirtualLeftStick && !bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad2DirectionalGroup.IsBoundToVirtualRightStick, false, false);
                                    }
                                    // Whole-group virtual stick for the left stick. It is built
                                    // once, from the first left-stick direction that reaches here,
                                    // and one press/release pair covers all four directions.
                                    if (binding.GamepadButton.IsLeftStickDirection() && (bindingCollection.ShiftXBBindingCollections[shiftIndex].LeftStickDirectionalGroup.IsBoundToVirtualLeftStick || bindingCollection.ShiftXBBindingCollections[shiftIndex].LeftStickDirectionalGroup.IsBoundToVirtualRightStick))
                                    {
                                        if (leftStickCompiled)
                                        {
                                            goto populateMacroInfo;
                                        }
                                        bool leftInvertX = false;
                                        bool leftInvertY = false;
                                        // Axis commands and inversion follow the targets of the
                                        // shift group's left and up directions. X starts at 130: a
                                        // left direction mapped to GamepadButtonLeftStickRight
                                        // inverts X, GamepadButtonRightStickLeft switches X to
                                        // 132, and GamepadButtonRightStickRight does both. Y
                                        // starts at 131 and follows the same pattern with 133.
                                        // Example: up mapped to GamepadButtonRightStickDown gives
                                        // Y command 133 with inversion.
                                        byte leftXCommand = 130;
                                        byte leftYCommand = 131;
                                        if (bindingCollection.ShiftXBBindingCollections[shiftIndex].LeftStickDirectionalGroup.LeftDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonLeftStickRight)
                                        {
                                            leftInvertX = true;
                                        }
                                        else if (bindingCollection.ShiftXBBindingCollections[shiftIndex].LeftStickDirectionalGroup.LeftDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonRightStickLeft)
                                        {
                                            leftXCommand = 132;
                                        }
                                        else if (bindingCollection.ShiftXBBindingCollections[shiftIndex].LeftStickDirectionalGroup.LeftDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonRightStickRight)
                                        {
                                            leftXCommand = 132;
                                            leftInvertX = true;
                                        }
                                        if (bindingCollection.ShiftXBBindingCollections[shiftIndex].LeftStickDirectionalGroup.UpDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonLeftStickDown)
                                        {
                                            leftInvertY = true;
                                        }
                                        else if (bindingCollection.ShiftXBBindingCollections[shiftIndex].LeftStickDirectionalGroup.UpDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonRightStickUp)
                                        {
                                            leftYCommand = 133;
                                        }
                                        else if (bindingCollection.ShiftXBBindingCollections[shiftIndex].LeftStickDirectionalGroup.UpDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonRightStickDown)
                                        {
                                            leftYCommand = 133;
                                            leftInvertY = true;
                                        }
                                        // Each axis command selects its own global and local
                                        // variable slots. The press and release generators receive
                                        // the same four values, so both sides address the same
                                        // variables.
                                        byte leftGlobalX = MacroCompiler.GetVarGlobalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)leftXCommand, 0);
                                        byte leftLocalX = MacroCompiler.GetVarLocalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)leftXCommand, 0);
                                        byte leftGlobalY = MacroCompiler.GetVarGlobalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)leftYCommand, 0);
                                        byte leftLocalY = MacroCompiler.GetVarLocalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)leftYCommand, 0);
                                        // The source is read with m_get_left_stick, the constant 5
                                        // goes to both press and release, and the main left
                                        // group's Rotation is used. A null result from either
                                        // generator skips the binding without failing and leaves
                                        // leftStickCompiled clear.
                                        byte[] leftPressBytes = MacroCompiler.VirtualStickPress(controllerType, controllerMask, REWASD_MACRO_COMMAND.m_get_left_stick, leftXCommand, leftYCommand, leftGlobalX, leftLocalX, leftGlobalY, leftLocalY, ref gamepadDeflectionPoints, leftInvertX, leftInvertY, 5, configDataAnalyzer.Performance, (byte)(shiftIndex + 1), 0, 0, false, bindingCollection.LeftStickDirectionalGroup.Rotation, false, false, false);
                                        byte[] leftReleaseBytes = MacroCompiler.VirtualStickRelease(leftXCommand, leftYCommand, leftGlobalX, leftLocalX, leftGlobalY, leftLocalY, 5);
                                        if (leftPressBytes == null || leftReleaseBytes == null)
                                        {
                                            goto populateMacroInfo;
                                        }
                                        // The virtual global button is requested only after both
                                        // byte arrays exist, so a group whose bytes failed
                                        // requests no button.
                                        MacroCompiler.VirtualGlobalAnalogButton leftStickButton = virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerMask, MacroCompiler.VirtualGlobalAnalogButtonEnum.LeftStick, (byte)(shiftIndex + 1), true);
                                        string leftSourceTrace = "";
                                        // Trace lines are built only with a tag. The mapping line
                                        // names the virtual stick the shift group is bound to.
                                        if (!string.IsNullOrEmpty(traceWriteTag))
                                        {
                                            string leftActivatorTrace = string.Format("    {0,-33} ", "Activator") + string.Format("[Shift {0}]  ", shiftIndex + 1);
                                            leftSourceTrace = "Source    -> " + string.Format("Gamepad [{0} {1}: ", controllerType.GetLetter(), controllerIndex) + string.Format("{0}]  (VGB: {1}) ", "LeftStick", leftStickButton.VirtualGlobalButtonIndex);
                                            leftActivatorTrace += leftSourceTrace;
                                            string leftMappingTrace = "Mapping";
                                            leftMappingTrace += "   -> ";
                                            leftMappingTrace += "Single:";
                                            leftMappingTrace += (bindingCollection.ShiftXBBindingCollections[shiftIndex].LeftStickDirectionalGroup.IsBoundToVirtualLeftStick ? " Virtual LeftStick" : " Virtual RightStick");
                                            Tracer.TraceWriteTag(traceWriteTag, leftActivatorTrace, false);
                                            Tracer.TraceWriteTag(traceWriteTag, "                                                 " + leftMappingTrace, false);
                                        }
                                        uint leftExecutorFlags = binding.FeatureFlags != 0U ? binding.FeatureFlags : 32U;
                                        ushort leftButtonIndex = (ushort)(leftStickButton.VirtualGlobalButtonIndex + 1U);
                                        // leftStickCompiled is set only after the macro is added.
                                        // A failed add aborts the layer with a TotalMacroSizeError
                                        // trace.
                                        if (MacroCompiler.AddCustomMacrosToList(ref controllerProfile, ref macroCounter, (byte)(shiftIndex + 1), ref leftPressBytes, ref leftReleaseBytes, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError, leftButtonIndex, 0, 0, 0, 0, 0, 0, 0, 202, 0, 0, leftExecutorFlags, false, leftSourceTrace))
                                        {
                                            leftStickCompiled = true;
                                            goto populateMacroInfo;
                                        }
                                        Tracer.TraceWrite("CompileGamepadShift: TotalMacroSizeError!", false);
                                        return false;
                                    }
                                    else if (binding.GamepadButton.IsRightStickDirection() && (bindingCollection.ShiftXBBindingCollections[shiftIndex].RightStickDirectionalGroup.IsBoundToVirtualLeftStick || bindingCollection.ShiftXBBindingCollections[shiftIndex].RightStickDirectionalGroup.IsBoundToVirtualRightStick))
                                    {
                                        if (rightStickCompiled)
                                        {
                                            goto populateMacroInfo;
                                        }
                                        bool rightInvertX = false;
                                        bool rightInvertY = false;
                                        byte rightXCommand = 132;
                                        byte rightYCommand = 133;
                                        // Example: the shift group's left direction mapped to
                                        // GamepadButtonLeftStickRight gives X command 130 with
                                        // inversion. Mapped to GamepadButtonRightStickRight, it
                                        // keeps 132 and only inverts.
                                        if (bindingCollection.ShiftXBBindingCollections[shiftIndex].RightStickDirectionalGroup.LeftDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonRightStickRight)
                                        {
                                            rightInvertX = true;
                                        }
                                        else if (bindingCollection.ShiftXBBindingCollections[shiftIndex].RightStickDirectionalGroup.LeftDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonLeftStickLeft)
                                        {
                                            rightXCommand = 130;
                                        }
                                        else if (bindingCollection.ShiftXBBindingCollections[shiftIndex].RightStickDirectionalGroup.LeftDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonLeftStickRight)
                                        {
                                            rightXCommand = 130;
                                            rightInvertX = true;
                                        }
                                        if (bindingCollection.ShiftXBBindingCollections[shiftIndex].RightStickDirectionalGroup.UpDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonRightStickDown)
                                        {
                                            rightInvertY = true;
                                        }
                                        else if (bindingCollection.ShiftXBBindingCollections[shiftIndex].RightStickDirectionalGroup.UpDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonLeftStickUp)
                                        {
                                            rightYCommand = 131;
                                        }
                                        else if (bindingCollection.ShiftXBBindingCollections[shiftIndex].RightStickDirectionalGroup.UpDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonLeftStickDown)
                                        {
                                            rightYCommand = 131;
                                            rightInvertY = true;
                                        }
                                        byte rightGlobalX = MacroCompiler.GetVarGlobalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)rightXCommand, 0);
                                        byte rightLocalX = MacroCompiler.GetVarLocalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)rightXCommand, 0);
                                        byte rightGlobalY = MacroCompiler.GetVarGlobalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)rightYCommand, 0);
                                        byte rightLocalY = MacroCompiler.GetVarLocalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)rightYCommand, 0);
                                        byte[] rightPressBytes = MacroCompiler.VirtualStickPress(controllerType, controllerMask, REWASD_MACRO_COMMAND.m_get_right_stick, rightXCommand, rightYCommand, rightGlobalX, rightLocalX, rightGlobalY, rightLocalY, ref gamepadDeflectionPoints, rightInvertX, rightInvertY, 6, configDataAnalyzer.Performance, (byte)(shiftIndex + 1), 0, 0, false, bindingCollection.RightStickDirectionalGroup.Rotation, false, isApex2NativeMode, false);
                                        byte[] rightReleaseBytes = MacroCompiler.VirtualStickRelease(rightXCommand, rightYCommand, rightGlobalX, rightLocalX, rightGlobalY, rightLocalY, 6);
                                        if (rightPressBytes == null || rightReleaseBytes == null)
                                        {
                                            goto populateMacroInfo;
                                        }
                                        MacroCompiler.VirtualGlobalAnalogButton rightStickButton = virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerMask, MacroCompiler.VirtualGlobalAnalogButtonEnum.RightStick, (byte)(shiftIndex + 1), true);
                                        string rightSourceTrace = "";
                                        if (!string.IsNullOrEmpty(traceWriteTag))
                                        {
                                            string rightActivatorTrace = string.Format("    {0,-33} ", "Activator") + string.Format("[Main   ]  ", new object[0]);
                                            rightSourceTrace = "Source    -> " + string.Format("Gamepad [{0} {1}: ", controllerType.GetLetter(), controllerIndex) + string.Format("{0}] (VGB: {1}) ", "RightStick", rightStickButton.VirtualGlobalButtonIndex);
                                            rightActivatorTrace += rightSourceTrace;
                                            string rightMappingTrace = "Mapping";
                                            rightMappingTrace += "   -> ";
                                            rightMappingTrace += "Single:";
                                            rightMappingTrace += (bindingCollection.ShiftXBBindingCollections[shiftIndex].RightStickDirectionalGroup.IsBoundToVirtualLeftStick ? " Virtual LeftStick" : " Virtual RightStick");
                                            Tracer.TraceWriteTag(traceWriteTag, rightActivatorTrace, false);
                                            Tracer.TraceWriteTag(traceWriteTag, "                                                 " + rightMappingTrace, false);
                                        }
                                        uint rightExecutorFlags = binding.FeatureFlags != 0U ? binding.FeatureFlags : 32U;
                                        ushort rightButtonIndex = (ushort)(rightStickButton.VirtualGlobalButtonIndex + 1U);
                                        if (MacroCompiler.AddCustomMacrosToList(ref controllerProfile, ref macroCounter, (byte)(shiftIndex + 1), ref rightPressBytes, ref rightReleaseBytes, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError, rightButtonIndex, 0, 0, 0, 0, 0, 0, 0, 202, 0, 0, rightExecutorFlags, false, rightSourceTrace))
                                        {
                                            rightStickCompiled = true;
                                            goto populateMacroInfo;
                                        }
                                        Tracer.TraceWrite("CompileGamepadShift: TotalMacroSizeError!", false);
                                        return false;
                                    }
                                    else if (controllerType.IsFlydigi() && !isApex2NativeMode && binding.GamepadButton.IsAdditionalStickDirection() && (bindingCollection.ShiftXBBindingCollections[shiftIndex].AdditionalStickDirectionalGroup.IsBoundToVirtualLeftStick || bindingCollection.ShiftXBBindingCollections[shiftIndex].AdditionalStickDirectionalGroup.IsBoundToVirtualRightStick))
                                    {
                                        if (additionalStickCompiled)
                                        {
                                            goto populateMacroInfo;
                                        }
                                        bool additionalInvertX = false;
                                        bool additionalInvertY = false;
                                        byte additionalXCommand = 132;
                                        byte additionalYCommand = 133;
                                        if (bindingCollection.ShiftXBBindingCollections[shiftIndex].AdditionalStickDirectionalGroup.LeftDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonRightStickRight)
                                        {
                                            additionalInvertX = true;
                                        }
                                        else if (bindingCollection.ShiftXBBindingCollections[shiftIndex].AdditionalStickDirectionalGroup.LeftDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonLeftStickLeft)
                                        {
                                            additionalXCommand = 130;
                                        }
                                        else if (bindingCollection.ShiftXBBindingCollections[shiftIndex].AdditionalStickDirectionalGroup.LeftDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonLeftStickRight)
                                        {
                                            additionalXCommand = 130;
                                            additionalInvertX = true;
                                        }
                                        if (bindingCollection.ShiftXBBindingCollections[shiftIndex].AdditionalStickDirectionalGroup.UpDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonRightStickDown)
                                        {
                                            additionalInvertY = true;
                                        }
                                        else if (bindingCollection.ShiftXBBindingCollections[shiftIndex].AdditionalStickDirectionalGroup.UpDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonLeftStickUp)
                                        {
                                            additionalYCommand = 131;
                                        }
                                        else if (bindingCollection.ShiftXBBindingCollections[shiftIndex].AdditionalStickDirectionalGroup.UpDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonLeftStickDown)
                                        {
                                            additionalYCommand = 131;
                                            additionalInvertY = true;
                                        }
                                        byte additionalGlobalX = MacroCompiler.GetVarGlobalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)additionalXCommand, 0);
                                        byte additionalLocalX = MacroCompiler.GetVarLocalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)additionalXCommand, 0);
                                        byte additionalGlobalY = MacroCompiler.GetVarGlobalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)additionalYCommand, 0);
                                        byte additionalLocalY = MacroCompiler.GetVarLocalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)additionalYCommand, 0);
                                        byte[] additionalPressBytes = MacroCompiler.VirtualStickPress(controllerType, controllerMask, REWASD_MACRO_COMMAND.m_get_trigger, additionalXCommand, additionalYCommand, additionalGlobalX, additionalLocalX, additionalGlobalY, additionalLocalY, ref gamepadDeflectionPoints, additionalInvertX, additionalInvertY, 6, configDataAnalyzer.Performance, (byte)(shiftIndex + 1), 0, 0, false, bindingCollection.AdditionalStickDirectionalGroup.Rotation, true, false, false);
                                        byte[] additionalReleaseBytes = MacroCompiler.VirtualStickRelease(additionalXCommand, additionalYCommand, additionalGlobalX, additionalLocalX, additionalGlobalY, additionalLocalY, 6);
                                        if (additionalPressBytes == null || additionalReleaseBytes == null)
                                        {
                                            goto populateMacroInfo;
                                        }
                                        MacroCompiler.VirtualGlobalAnalogButton additionalStickButton = virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerMask, MacroCompiler.VirtualGlobalAnalogButtonEnum.AdditionalStick, (byte)(shiftIndex + 1), true);
                                        string additionalSourceTrace = "";
                                        if (!string.IsNullOrEmpty(traceWriteTag))
                                        {
                                            string additionalActivatorTrace = string.Format("    {0,-33} ", "Activator") + string.Format("[Main   ]  ", new object[0]);
                                            additionalSourceTrace = "Source    -> " + string.Format("Gamepad [{0} {1}: ", controllerType.GetLetter(), controllerIndex) + string.Format("{0}] (VGB: {1}) ", "AdditionalStick", additionalStickButton.VirtualGlobalButtonIndex);
                                            additionalActivatorTrace += additionalSourceTrace;
                                            string additionalMappingTrace = "Mapping";
                                            additionalMappingTrace += "   -> ";
                                            additionalMappingTrace += "Single:";
                                            additionalMappingTrace += (bindingCollection.ShiftXBBindingCollections[shiftIndex].AdditionalStickDirectionalGroup.IsBoundToVirtualLeftStick ? " Virtual LeftStick" : " Virtual RightStick");
                                            Tracer.TraceWriteTag(traceWriteTag, additionalActivatorTrace, false);
                                            Tracer.TraceWriteTag(traceWriteTag, "                                                 " + additionalMappingTrace, false);
                                        }
                                        // No extra macro flag bits are set for the additional
                                        // stick.
                                        byte additionalMacroFlags = 0;
                                        uint additionalExecutorFlags = binding.FeatureFlags != 0U ? binding.FeatureFlags : 32U;
                                        ushort additionalButtonIndex = (ushort)(additionalStickButton.VirtualGlobalButtonIndex + 1U);
                                        if (MacroCompiler.AddCustomMacrosToList(ref controllerProfile, ref macroCounter, (byte)(shiftIndex + 1), ref additionalPressBytes, ref additionalReleaseBytes, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError, additionalButtonIndex, 0, 0, 0, 0, 0, 0, 0, 202, 0, additionalMacroFlags, additionalExecutorFlags, false, additionalSourceTrace))
                                        {
                                            additionalStickCompiled = true;
                                            goto populateMacroInfo;
                                        }
                                        Tracer.TraceWrite("CompileGamepadShift: TotalMacroSizeError!", false);
                                        return false;
                                    }
                                    else if (binding.GamepadButton.IsGyroTiltDirection() && (bindingCollection.ShiftXBBindingCollections[shiftIndex].GyroTiltDirectionalGroup.IsBoundToVirtualLeftStick || bindingCollection.ShiftXBBindingCollections[shiftIndex].GyroTiltDirectionalGroup.IsBoundToVirtualRightStick))
                                    {
                                        if (gyroStickCompiled)
                                        {
                                            goto populateMacroInfo;
                                        }
                                        bool gyroStickInvertX = false;
                                        bool gyroStickInvertY = false;
                                        byte gyroStickXCommand = 132;
                                        byte gyroStickYCommand = 133;
                                        if (bindingCollection.ShiftXBBindingCollections[shiftIndex].GyroTiltDirectionalGroup.LeftDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonRightStickRight)
                                        {
                                            gyroStickInvertX = true;
                                        }
                                        else if (bindingCollection.ShiftXBBindingCollections[shiftIndex].GyroTiltDirectionalGroup.LeftDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonLeftStickLeft)
                                        {
                                            gyroStickXCommand = 130;
                                        }
                                        else if (bindingCollection.ShiftXBBindingCollections[shiftIndex].GyroTiltDirectionalGroup.LeftDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonLeftStickRight)
                                        {
                                            gyroStickXCommand = 130;
                                            gyroStickInvertX = true;
                                        }
                                        if (bindingCollection.ShiftXBBindingCollections[shiftIndex].GyroTiltDirectionalGroup.UpDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonRightStickDown)
                                        {
                                            gyroStickInvertY = true;
                                        }
                                        else if (bindingCollection.ShiftXBBindingCollections[shiftIndex].GyroTiltDirectionalGroup.UpDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonLeftStickUp)
                                        {
                                            gyroStickYCommand = 131;
                                        }
                                        else if (bindingCollection.ShiftXBBindingCollections[shiftIndex].GyroTiltDirectionalGroup.UpDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonLeftStickDown)
                                        {
                                            gyroStickYCommand = 131;
                                            gyroStickInvertY = true;
                                        }
                                        byte gyroStickGlobalX = MacroCompiler.GetVarGlobalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)gyroStickXCommand, 0);
                                        byte gyroStickLocalX = MacroCompiler.GetVarLocalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)gyroStickXCommand, 0);
                                        byte gyroStickGlobalY = MacroCompiler.GetVarGlobalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)gyroStickYCommand, 0);
                                        byte gyroStickLocalY = MacroCompiler.GetVarLocalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)gyroStickYCommand, 0);
                                        byte[] gyroStickPressBytes = MacroCompiler.GyroTiltVirtualStickRelativePress(isTiltMode, controllerMask, bindingCollection.ShiftXBBindingCollections[shiftIndex].GyroTiltDirectionalGroup, gyroStickXCommand, gyroStickYCommand, gyroStickGlobalX, gyroStickLocalX, gyroStickGlobalY, gyroStickLocalY, ref gamepadDeflectionPoints, gyroStickInvertX, gyroStickInvertY, configDataAnalyzer.Performance, (byte)(shiftIndex + 1));
                                        byte[] gyroStickReleaseBytes = MacroCompiler.GyroTiltVirtualStickRelativeRelease(isTiltMode, gyroStickXCommand, gyroStickYCommand, gyroStickGlobalX, gyroStickLocalX, gyroStickGlobalY, gyroStickLocalY);
                                        if (gyroStickPressBytes == null || gyroStickReleaseBytes == null)
                                        {
                                            goto populateMacroInfo;
                                        }
                                        string gyroStickSourceTrace = "";
                                        if (!string.IsNullOrEmpty(traceWriteTag))
                                        {
                                            string gyroStickActivatorTrace = string.Format("    {0,-33} ", "Activator") + string.Format("[Main   ]  ", new object[0]);
                                            gyroStickSourceTrace = "Source    -> " + string.Format("Gamepad [{0} {1}: ", controllerType.GetLetter(), controllerIndex) + string.Format("{0}]  ", "RightStick");
                                            gyroStickActivatorTrace += gyroStickSourceTrace;
                                            string gyroStickMappingTrace = "Mapping";
                                            gyroStickMappingTrace += "   -> ";
                                            gyroStickMappingTrace += "Single:";
                                            gyroStickMappingTrace += (bindingCollection.ShiftXBBindingCollections[shiftIndex].GyroTiltDirectionalGroup.IsBoundToVirtualLeftStick ? " Virtual LeftStick" : " Virtual RightStick");
                                            Tracer.TraceWriteTag(traceWriteTag, gyroStickActivatorTrace, false);
                                            Tracer.TraceWriteTag(traceWriteTag, "                                                 " + gyroStickMappingTrace, false);
                                        }
                                        // The virtual global button kind is Tilt in tilt mode and
                                        // Gyro otherwise, stored one-based like every other button
                                        // index here.
                                        ushort gyroStickButtonIndex = (ushort)((isTiltMode ? virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerMask, MacroCompiler.VirtualGlobalAnalogButtonEnum.Tilt, (byte)(shiftIndex + 1), true) : virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerMask, MacroCompiler.VirtualGlobalAnalogButtonEnum.Gyro, (byte)(shiftIndex + 1), true)).VirtualGlobalButtonIndex + 1U);
                                        uint gyroStickExecutorFlags = binding.FeatureFlags != 0U ? binding.FeatureFlags : 32U;
                                        if (MacroCompiler.AddCustomMacrosToList(ref controllerProfile, ref macroCounter, (byte)(shiftIndex + 1), ref gyroStickPressBytes, ref gyroStickReleaseBytes, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError, gyroStickButtonIndex, 0, 0, 0, 0, 0, 0, 0, 202, 0, 0, gyroStickExecutorFlags, false, gyroStickSourceTrace))
                                        {
                                            gyroStickCompiled = true;
                                            goto populateMacroInfo;
                                        }
                                        Tracer.TraceWrite("CompileGamepadShift: TotalMacroSizeError!", false);
                                        return false;
                                    }
                                    else if (bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad1DirectionalGroup.IsAnalogModeVirtualStickAllowed(controllerType) && binding.GamepadButton.IsPhysicalTrackPad1Direction() && (bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad1DirectionalGroup.IsBoundToVirtualLeftStick || bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad1DirectionalGroup.IsBoundToVirtualRightStick || (bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad1DirectionalGroup.IsBoundToFlickStick && !bindingCollection.Touchpad1DirectionalGroup.FlickStickCompiled)))
                                    {
                                        // For a flick stick the local guard is replaced by the
                                        // main group's shared flag, so that flag, not
                                        // touchpad1Compiled, decides whether to build.
                                        bool isBoundToFlickStick = bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad1DirectionalGroup.IsBoundToFlickStick;
                                        if (isBoundToFlickStick)
                                        {
                                            touchpad1Compiled = bindingCollection.Touchpad1DirectionalGroup.FlickStickCompiled;
                                        }
                                        if (touchpad1Compiled)
                                        {
                                            goto populateMacroInfo;
                                        }
                                        // The helper sets touchpad1Compiled by ref and receives
                                        // the running counters. A false return aborts the layer.
                                        if (!MacroCompiler.CompileBaseAnalogGroupToVirtualStickOrFlickStick(controllerIndex, controllerType, ref controllerProfile, bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad1DirectionalGroup, ref currentVirtualGlobalButtonIndex, ref virtualGlobalButtons, ref gamepadDeflectionPoints, shiftIndex + 1, ref macroCounter, ref totalMacroSizeError, ref slotMacroList, ref currentMacroIndex, ref touchpad1Compiled, configDataAnalyzer.Performance, traceWriteTag, false, isApex2NativeMode))
                                        {
                                            Tracer.TraceWrite("CompileConfigToControllerProfileSlot: CompileBaseAnalogGroupToVirtualStickOrFlickStick return false!", false);
                                            return false;
                                        }
                                        if (isBoundToFlickStick)
                                        {
                                            bindingCollection.Touchpad1DirectionalGroup.FlickStickCompiled = true;
                                            goto populateMacroInfo;
                                        }
                                        goto populateMacroInfo;
                                    }
                                    else if (bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad2DirectionalGroup.IsAnalogModeVirtualStickAllowed(controllerType) && binding.GamepadButton.IsPhysicalTrackPad2Direction() && (bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad2DirectionalGroup.IsBoundToVirtualLeftStick || bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad2DirectionalGroup.IsBoundToVirtualRightStick || (bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad2DirectionalGroup.IsBoundToFlickStick && !bindingCollection.Touchpad2DirectionalGroup.FlickStickCompiled)))
                                    {
                                        bool isBoundToFlickStick2 = bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad2DirectionalGroup.IsBoundToFlickStick;
                                        if (isBoundToFlickStick2)
                                        {
                                            touchpad2Compiled = bindingCollection.Touchpad2DirectionalGroup.FlickStickCompiled;
                                        }
                                        if (touchpad2Compiled)
                                        {
                                            goto populateMacroInfo;
                                        }
                                        if (!MacroCompiler.CompileBaseAnalogGroupToVirtualStickOrFlickStick(controllerIndex, controllerType, ref controllerProfile, bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad2DirectionalGroup, ref currentVirtualGlobalButtonIndex, ref virtualGlobalButtons, ref gamepadDeflectionPoints, shiftIndex + 1, ref macroCounter, ref totalMacroSizeError, ref slotMacroList, ref currentMacroIndex, ref touchpad2Compiled, configDataAnalyzer.Performance, traceWriteTag, false, isApex2NativeMode))
                                        {
                                            Tracer.TraceWrite("CompileConfigToControllerProfileSlot: CompileBaseAnalogGroupToVirtualStickOrFlickStick return false!", false);
                                            return false;
                                        }
                                        if (isBoundToFlickStick2)
                                        {
                                            bindingCollection.Touchpad2DirectionalGroup.FlickStickCompiled = true;
                                            goto populateMacroInfo;
                                        }
                                        goto populateMacroInfo;
                                    }
                                    else if (binding.GamepadButton.IsLeftStickDirectionXAxis() && bindingCollection.ShiftXBBindingCollections[shiftIndex].LeftStickDirectionalGroup.IsBoundToFlickStick && !bindingCollection.LeftStickDirectionalGroup.FlickStickCompiled)
                                    {
                                        if (bindingCollection.LeftStickDirectionalGroup.FlickStickCompiled)
                                        {
                                            goto populateMacroInfo;
                                        }
                                        if (!MacroCompiler.CompileBaseAnalogGroupToVirtualStickOrFlickStick(controllerIndex, controllerType, ref controllerProfile, bindingCollection.ShiftXBBindingCollections[shiftIndex].LeftStickDirectionalGroup, ref currentVirtualGlobalButtonIndex, ref virtualGlobalButtons, ref gamepadDeflectionPoints, shiftIndex + 1, ref macroCounter, ref totalMacroSizeError, ref slotMacroList, ref currentMacroIndex, ref leftStickCompiled, configDataAnalyzer.Performance, traceWriteTag, false, isApex2NativeMode))
                                        {
                                            Tracer.TraceWrite("CompileConfigToControllerProfileSlot: CompileBaseAnalogGroupToVirtualStickOrFlickStick return false!", false);
                                            return false;
                                        }
                                        bindingCollection.LeftStickDirectionalGroup.FlickStickCompiled = true;
                                        goto populateMacroInfo;
                                    }
                                    else if (binding.GamepadButton.IsRightStickDirectionXAxis() && bindingCollection.ShiftXBBindingCollections[shiftIndex].RightStickDirectionalGroup.IsBoundToFlickStick && !bindingCollection.RightStickDirectionalGroup.FlickStickCompiled)
                                    {
                                        if (bindingCollection.RightStickDirectionalGroup.FlickStickCompiled)
                                        {
                                            goto populateMacroInfo;
                                        }
                                        if (!MacroCompiler.CompileBaseAnalogGroupToVirtualStickOrFlickStick(controllerIndex, controllerType, ref controllerProfile, bindingCollection.ShiftXBBindingCollections[shiftIndex].RightStickDirectionalGroup, ref currentVirtualGlobalButtonIndex, ref virtualGlobalButtons, ref gamepadDeflectionPoints, shiftIndex + 1, ref macroCounter, ref totalMacroSizeError, ref slotMacroList, ref currentMacroIndex, ref rightStickCompiled, configDataAnalyzer.Performance, traceWriteTag, false, isApex2NativeMode))
                                        {
                                            Tracer.TraceWrite("CompileConfigToControllerProfileSlot: CompileBaseAnalogGroupToVirtualStickOrFlickStick return false!", false);
                                            return false;
                                        }
                                        bindingCollection.RightStickDirectionalGroup.FlickStickCompiled = true;
                                        goto populateMacroInfo;
                                    }
                                    else if (controllerType.IsFlydigi() && binding.GamepadButton.IsAdditionalStickDirectionXAxis() && bindingCollection.ShiftXBBindingCollections[shiftIndex].AdditionalStickDirectionalGroup.IsBoundToFlickStick && !bindingCollection.AdditionalStickDirectionalGroup.FlickStickCompiled)
                                    {
                                        if (bindingCollection.AdditionalStickDirectionalGroup.FlickStickCompiled)
                                        {
                                            goto populateMacroInfo;
                                        }
                                        if (!MacroCompiler.CompileBaseAnalogGroupToVirtualStickOrFlickStick(controllerIndex, controllerType, ref controllerProfile, bindingCollection.ShiftXBBindingCollections[shiftIndex].AdditionalStickDirectionalGroup, ref currentVirtualGlobalButtonIndex, ref virtualGlobalButtons, ref gamepadDeflectionPoints, shiftIndex + 1, ref macroCounter, ref totalMacroSizeError, ref slotMacroList, ref currentMacroIndex, ref additionalStickCompiled, configDataAnalyzer.Performance, traceWriteTag, false, isApex2NativeMode))
                                        {
                                            Tracer.TraceWrite("CompileConfigToControllerProfileSlot: CompileBaseAnalogGroupToVirtualStickOrFlickStick return false!", false);
                                            return false;
                                        }
                                        bindingCollection.AdditionalStickDirectionalGroup.FlickStickCompiled = true;
                                        goto populateMacroInfo;
                                    }
                                    else
                                    {
                                        // Final fallback for this case. A virtual gamepad
                                        // direction mapping is compiled onto the binding by
                                        // CompileStickDirectionToVirtualDirection. It is then
                                        // added with the same button, mask, flag and limit rules
                                        // as the mouse path. A null result or an invalid button
                                        // skips the binding silently.
                                        if (KeyScanCodeV2.IsMappedVirtualGamepadDirection(binding.SingleActivator.MappedKeyBytes))
                                        {
                                            string directionActivatorTrace = string.Empty;
                                            string directionSourceTrace = string.Empty;
                                            if (!string.IsNullOrEmpty(traceWriteTag))
                                            {
                                                directionActivatorTrace = string.Format("    {0,-33} ", "Activator") + string.Format("[Shift {0}]  ", shiftIndex + 1);
                                                directionSourceTrace = "Source    -> " + string.Format("Gamepad [{0} {1}: ", controllerType.GetLetter(), controllerIndex) + string.Format("{0}]  ", GetGamepadButtonDescriptionForTrace(binding.GamepadButton, controllerType, isTiltMode));
                                                directionActivatorTrace += directionSourceTrace;
                                            }
                                            if (binding.MacroCompilerButtonBinding.CompileStickDirectionToVirtualDirection(controllerMask, isTiltMode, ref gamepadDeflectionPoints, isApex2NativeMode, configDataAnalyzer.Performance, traceWriteTag, directionActivatorTrace, (byte)(shiftIndex + 1)) && binding.MacroCompilerButtonBinding.IsCompiledPressMacroBytesNotNull)
                                            {
                                                // Same 2048 ceiling as the mouse path, checked after
                                                // the bytes are produced.
                                                if (macroCounter >= 2048U)
                                                {
                                                    Tracer.TraceWrite("CompileGamepadShift: macro counter >= REWASD_MAX_MACROS", false);
                                                    return false;
                                                }
                                                if (IsGamepadButtonValid(binding.GamepadButton, controllerType, isTiltMode))
                                                {
                                                    byte directionMacroFlags = 0;
                                                    if (binding.GamepadButton.IsGyroYZDirection() && !isTiltMode)
                                                    {
                                                        directionMacroFlags |= 2;
                                                    }
                                                    bool directionUsesVirtualGlobalButton = IsVirtualGlobalAnalogEnumValid(binding.GamepadButton, isTiltMode);
                                                    MacroCompiler.VirtualGlobalAnalogButton directionVirtualButton = (directionUsesVirtualGlobalButton ? virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerMask, GetVirtualGlobalAnalogEnum(binding.GamepadButton, isTiltMode), (byte)(shiftIndex + 1), true) : null);
                                                    ushort[] directionButtons = new ushort[]
                                                    {
                                                        directionUsesVirtualGlobalButton ? ((ushort)(directionVirtualButton.VirtualGlobalButtonIndex + 1U)) : ((ushort)(GetGamepadButtonIndex(binding.GamepadButton, controllerType, isTiltMode, false, false) + 1)),
                                                        0,
                                                        0,
                                                        0
                                                    };
                                                    ushort[] directionControllerMasks = new ushort[]
                                                    {
                                                        directionUsesVirtualGlobalButton ? (ushort)0 : controllerMask,
                                                        0,
                                                        0,
                                                        0
                                                    };
                                                    uint directionExecutorFlags = binding.FeatureFlags != 0U ? binding.FeatureFlags : 32U;
                                                    if (!MacroCompiler.AddMacrosToList(ref controllerProfile, ref macroCounter, (byte)(shiftIndex + 1), ref binding, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError, directionButtons, directionControllerMasks, 202, 0, directionMacroFlags, directionExecutorFlags, false, false, false, false, false, directionSourceTrace))
                                                    {
                                                        Tracer.TraceWrite("CompileGamepadShift: TotalMacroSizeError!", false);
                                                        return false;
                                                    }
                                                }
                                            }
                                        }
                                        // A virtual gamepad gyro mapping gets a macro here only
                                        // for stick directions. Gyro tilt and trackpad sources
                                        // with that mapping produce none.
                                        if (KeyScanCodeV2.IsMappedVirtualGamepadGyro(binding.SingleActivator.MappedKeyBytes) && binding.IsStickDirection)
                                        {
                                            // Maximum deflections are generated from
                                            // configDataAnalyzer.LayerTotal and the whole
                                            // collection, not only from this shift.
                                            MaxDeflectionData maxDeflectionData = VirtualGamepadGenerateMaxDeflections(configDataAnalyzer.LayerTotal, bindingCollection);
                                            byte virtualGyroCommand = MacroCompiler.FindVirtualGyroCommandByKeyScanCode((KeyScanCodeV2)binding.SingleActivator.MappedKey);
                                            // Left and down on each of the three sticks count as
                                            // negative directions. Example:
                                            // BTN_RIGHT_THUMBSTICK_DOWN is negative and gets stick
                                            // argument 6. BTN_THUMBSTICK_3_DOWN is negative and
                                            // gets 5, because only right-stick directions pass 6.
                                            bool isNegativeDirection = binding.GamepadButton == GamepadButton.BTN_LEFT_THUMBSTICK_LEFT || binding.GamepadButton == GamepadButton.BTN_LEFT_THUMBSTICK_DOWN || binding.GamepadButton == GamepadButton.BTN_RIGHT_THUMBSTICK_LEFT || binding.GamepadButton == GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN || binding.GamepadButton == GamepadButton.BTN_THUMBSTICK_3_LEFT || binding.GamepadButton == GamepadButton.BTN_THUMBSTICK_3_DOWN;
                                            byte[] virtualGyroPressBytes = MacroCompiler.VirtualGyroAnalogDirectionPress(binding.GamepadButton, controllerMask, isNegativeDirection, virtualGyroCommand, false, ref gamepadDeflectionPoints, maxDeflectionData, (byte)(binding.GamepadButton.IsRightStickDirection() ? 6 : 5), (byte)(shiftIndex + 1), isApex2NativeMode, configDataAnalyzer.Performance, true);
                                            // Only the press bytes come from the generator; the
                                            // release side is a one-byte array. A null press skips
                                            // the binding without failing.
                                            byte[] virtualGyroReleaseBytes = new byte[1];
                                            if (virtualGyroPressBytes == null || virtualGyroReleaseBytes == null)
                                            {
                                                goto populateMacroInfo;
                                            }
                                            string virtualGyroSourceTrace = "";
                                            if (!string.IsNullOrEmpty(traceWriteTag))
                                            {
                                                string virtualGyroActivatorTrace = string.Format("    {0,-33} ", "Activator") + string.Format("[Shift {0}]  ", shiftIndex + 1);
                                                virtualGyroSourceTrace = "Source    -> " + string.Format("Gamepad [{0} {1}: ", controllerType.GetLetter(), controllerIndex) + string.Format("{0}]  ", GetGamepadButtonDescriptionForTrace(binding.GamepadButton, controllerType, isTiltMode));
                                                virtualGyroActivatorTrace += virtualGyroSourceTrace;
                                                string virtualGyroMappingTrace = "Mapping";
                                                virtualGyroMappingTrace += "   -> ";
                                                virtualGyroMappingTrace += "Single:";
                                                // The mapping trace shows the mapped key bytes in
                                                // hex and the key description only when the single
                                                // activator has a one-key virtual mapping. Otherwise
                                                // it ends at Single:.
                                                virtualGyroMappingTrace += (binding.SingleActivator.IsOneKeyVirtualMappingPresent ? string.Format(" (0x{0:X2} - {1})", binding.SingleActivator.MappedKeyBytes, binding.SingleActivator.MappedKey.Description) : "");
                                                Tracer.TraceWriteTag(traceWriteTag, virtualGyroActivatorTrace, false);
                                                Tracer.TraceWriteTag(traceWriteTag, "                                                 " + virtualGyroMappingTrace, false);
                                            }
                                            // The button is chosen as in the mouse path, and only
                                            // its first element is handed to
                                            // AddCustomMacrosToList.
                                            bool virtualGyroUsesVirtualGlobalButton = IsVirtualGlobalAnalogEnumValid(binding.GamepadButton, isTiltMode);
                                            MacroCompiler.VirtualGlobalAnalogButton virtualGyroButton = (virtualGyroUsesVirtualGlobalButton ? virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerMask, GetVirtualGlobalAnalogEnum(binding.GamepadButton, isTiltMode), (byte)(shiftIndex + 1), true) : null);
                                            ushort[] virtualGyroButtons = new ushort[]
                                            {
                                                virtualGyroUsesVirtualGlobalButton ? ((ushort)(virtualGyroButton.VirtualGlobalButtonIndex + 1U)) : ((ushort)(GetGamepadButtonIndex(binding.GamepadButton, controllerType, isTiltMode, false, false) + 1)),
                                                0,
                                                0,
                                                0
                                            };
                                            uint virtualGyroExecutorFlags = binding.FeatureFlags != 0U ? binding.FeatureFlags : 32U;
                                            if (MacroCompiler.AddCustomMacrosToList(ref controllerProfile, ref macroCounter, (byte)(shiftIndex + 1), ref virtualGyroPressBytes, ref virtualGyroReleaseBytes, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError, virtualGyroButtons[0], 0, 0, 0, 0, 0, 0, 0, 202, 0, 0, virtualGyroExecutorFlags, false, virtualGyroSourceTrace))
                                            {
                                                goto populateMacroInfo;
                                            }
                                            Tracer.TraceWrite("CompileGamepad: TotalMacroSizeError!", false);
                                            return false;
                                        }
                                        // Reached when no branch above produced a macro; the
                                        // binding is still recorded in macroInfo.
                                        goto populateMacroInfo;
                                    }
                                }
                                // Third case: a trackpad direction in analog mode mapped to a
                                // virtual touchpad direction. A pad whose shift group
                                // IsBoundToDS4Touchpad and allows a virtual touchpad gets one
                                // whole-pad macro. Any other such binding is only recorded in
                                // macroInfo and never reaches CompileGamepadBinding.
                                if (((binding.IsPhysicalTrackPad1Direction && bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad1DirectionalGroup.TouchpadAnalogMode) || (binding.IsPhysicalTrackPad2Direction && bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad2DirectionalGroup.TouchpadAnalogMode)) && KeyScanCodeV2.IsMappedVirtualTouchpadDirection(binding.SingleActivator.MappedKeyBytes))
                                {
                                    if (bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad1DirectionalGroup.IsAnalogModeVirtualTouchpadAllowed(controllerType) && binding.GamepadButton.IsPhysicalTrackPad1Direction() && bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad1DirectionalGroup.IsBoundToDS4Touchpad)
                                    {
                                        // Short-circuits on touchpad1Compiled, so only the first
                                        // trackpad 1 direction builds. A false return from the
                                        // builder aborts the layer.
                                        if (touchpad1Compiled || MacroCompiler.CompileSteamTrackPadToVirtualTouchpad(controllerIndex, controllerType, ref controllerProfile, bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad1DirectionalGroup, ref currentVirtualGlobalButtonIndex, ref virtualGlobalButtons, shiftIndex + 1, ref macroCounter, ref totalMacroSizeError, ref slotMacroList, ref currentMacroIndex, ref touchpad1Compiled, configDataAnalyzer.Performance, traceWriteTag))
                                        {
                                            goto populateMacroInfo;
                                        }
                                        Tracer.TraceWrite("CompileConfigToControllerProfileSlot: error! CompileSteamTrackPadToVirtualTouchpad return false!", false);
                                        return false;
                                    }
                                    // All in one condition: anything other than a trackpad 2
                                    // direction whose shift group is permitted and bound goes to
                                    // populateMacroInfo. An already compiled pad or a successful
                                    // build goes there too. Only a failed build reaches the error.
                                    if (!bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad2DirectionalGroup.IsAnalogModeVirtualTouchpadAllowed(controllerType) || !binding.GamepadButton.IsPhysicalTrackPad2Direction() || !bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad2DirectionalGroup.IsBoundToDS4Touchpad || touchpad2Compiled || MacroCompiler.CompileSteamTrackPadToVirtualTouchpad(controllerIndex, controllerType, ref controllerProfile, bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad2DirectionalGroup, ref currentVirtualGlobalButtonIndex, ref virtualGlobalButtons, shiftIndex + 1, ref macroCounter, ref totalMacroSizeError, ref slotMacroList, ref currentMacroIndex, ref touchpad2Compiled, configDataAnalyzer.Performance, traceWriteTag))
                                    {
                                        goto populateMacroInfo;
                                    }
                                    Tracer.TraceWrite("CompileConfigToControllerProfileSlot: error! CompileSteamTrackPadToVirtualTouchpad return false!", false);
                                    return false;
                                }
                                // Generic path for every other binding with its own mapping.
                                // CompileGamepadBinding compiles it for shiftIndex + 1 with the
                                // same running counters and feature flags, and a false result
                                // aborts the layer.
                                if (!reCompiled && !MacroCompiler.CompileGamepadBinding(binding, controllerIndex, id, controllerType, ref controllerProfile, bindingCollection, configDataAnalyzer, ref currentVirtualGlobalButtonIndex, ref virtualGlobalButtons, ref macroCounter, (byte)(shiftIndex + 1), ref needMacroFeature, ref needRapidFireFeature, ref needAdvancedMappingFeature, ref needRadialMenuFeature, ref totalMacroSizeError, ref slotMacroList, ref currentMacroIndex, ref isCheatsExist, licenseData, controllerAnalogTriggersPresent, controllerTriggerRumbleMotorPresent, joyconPair, traceWriteTag))
                                {
                                    Tracer.TraceWrite("CompileGamepadShift: error! CompileGamepadBinding return false", false);
                                    return false;
                                }
                            }
                        // Every binding that passed the engine-license check ends here, whether or
                        // not a macro was added. macroInfo therefore reflects the visited
                        // bindings, not only the compiled ones.
                        populateMacroInfo:
                            XBUtils.PopulateMacroInfo(ref macroInfo, binding);
                        }
                    }
                }
                // After the loop, decides whether both trackpads are merged into one virtual
                // touchpad for this shift. A pad inherits the main layer's touchpad when its shift
                // group allows one and the main pad was compiled (counter not -1) and
                // IsBoundToDS4Touchpad. The shift pad must also be in analog mode, with no virtual
                // mapping of its own, and not unmapped.
                bool touchpad1ToVirtualTouchpad = bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad1DirectionalGroup.IsAnalogModeVirtualTouchpadAllowed(controllerType) && bindingCollection.LeftTouchpadDirectionalGroupMacroCounter != -1 && bindingCollection.Touchpad1DirectionalGroup.IsBoundToDS4Touchpad && bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad1DirectionalGroup.TouchpadAnalogMode && !bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad1DirectionalGroup.IsAnyDirectionVirtualMappingPresent && !bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad1DirectionalGroup.IsUnmapped;
                bool touchpad2ToVirtualTouchpad = bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad2DirectionalGroup.IsAnalogModeVirtualTouchpadAllowed(controllerType) && bindingCollection.RightTouchpadDirectionalGroupMacroCounter != -1 && bindingCollection.Touchpad2DirectionalGroup.IsBoundToDS4Touchpad && bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad2DirectionalGroup.TouchpadAnalogMode && !bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad2DirectionalGroup.IsAnyDirectionVirtualMappingPresent && !bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad2DirectionalGroup.IsUnmapped;
                // True when both shift pads are bound, when one is bound and the other inherits,
                // or when both inherit. Example: shift pad 1 bound with shift pad 2 inheriting
                // gives true. Shift pad 1 bound with pad 2 neither bound nor inheriting gives
                // false.
                bool compileTouchpadsToVirtualTouchpad = (bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad1DirectionalGroup.IsBoundToDS4Touchpad && bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad2DirectionalGroup.IsBoundToDS4Touchpad);
                compileTouchpadsToVirtualTouchpad |= (bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad1DirectionalGroup.IsBoundToDS4Touchpad && touchpad2ToVirtualTouchpad);
                compileTouchpadsToVirtualTouchpad |= (bindingCollection.ShiftXBBindingCollections[shiftIndex].Touchpad2DirectionalGroup.IsBoundToDS4Touchpad && touchpad1ToVirtualTouchpad);
                compileTouchpadsToVirtualTouchpad |= (touchpad1ToVirtualTouchpad && touchpad2ToVirtualTouchpad);
                // Only controller types matched by IsAnySteam() get the merged macro. A false
                // merge condition just skips it, while a false return from
                // CompileSteamTrackPadsToVirtualTouchpad fails the layer.
                if (controllerType.IsAnySteam() && compileTouchpadsToVirtualTouchpad && !MacroCompiler.CompileSteamTrackPadsToVirtualTouchpad(controllerIndex, controllerType, ref controllerProfile, ref currentVirtualGlobalButtonIndex, ref virtualGlobalButtons, shiftIndex + 1, ref macroCounter, ref totalMacroSizeError, ref slotMacroList, ref currentMacroIndex, configDataAnalyzer.Performance, traceWriteTag))
                {
                    Tracer.TraceWrite("CompileGamepadShift: CompileSteamTrackPadsToVirtualTouchpad return false!", false);
                    return false;
                }
            }
            else
            {
                Tracer.TraceWrite("CompileConfigToControllerProfileSlot: InheritGroupMappingsToShift return false!", false);
                return false;
            }
            // Reached only when inheritance, every visited binding and the touchpad merge finished
            // without a hard failure.
            return true;
        }
    }
}
