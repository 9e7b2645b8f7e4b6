/*
 * Compiles one controller's hardware remap for one mode into virtual gamepad macros: mode 0 is the
 * main layer and mode n reads shift collection n-1. It walks the 32 remapped button slots in
 * remap[controllerIndex, modeIndex], marks bindings for auto-mapping and clears hardware entries
 * the virtual gamepad will reproduce. It then builds press/release command pairs for remapped
 * sticks, trackpads, the touchpad, gyro/accelerometer and rumble, usually gated by a virtual
 * global button, and passes each pair to AddHwMacrosToList. The ref counters are shared with the
 * caller and advance as macros are added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelsaZo;
using JalraLia.NET.Common.Utils;
using XBEliteWPF.Utils.XBUtilModel;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XB;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XBBindingDirectionalGroups;
using XBEliteWPF.Infrastructure.KeyBindingsModel.Mask;
using XBEliteWPF.DataModels;

namespace reWASDCommon.MacroCompilers
{
    public static partial class MacroCompiler
    {
        /// <summary>
        /// Returns false on invalid input, on a non-gamepad controller type, or when a stick or
        /// trackpad macro cannot be added. Touchpad, gyro and rumble add failures are only traced,
        /// and the method still returns true. Besides building macros, it changes remap (hardware
        /// entries and flags), AutoMap fields on activators in bindingCollection, and
        /// needAdvancedMappingFeature. Those changes are not rolled back when it returns early.
        /// </summary>
        private static bool CompileGamepadHardwareToVirtualGamepad(
            int layerTotal,
            ref XBEliteWPF.DataModels.ControllerProfileInfo.ControllerProfileInfoCollection[] controllerInfos,
            ref JALRALIA_KERNEL_REMAP[,] remap,
            ref REWASD_CONTROLLER_PROFILE controllerProfile,
            MainXBBindingCollection bindingCollection,
            ref uint currentVirtualGlobalButtonIndex,
            ref VirtualGlobalButtons virtualGlobalButtons,
            ref uint macroCounter,
            int modeIndex,
            ref List<byte[]> slotMacroList,
            ControllerTypeEnum controllerType,
            VirtualGamepadType virtualGamepadType,
            byte controllerIndex,
            ref uint currentMacroIndex,
            ref uint totalMacroSizeError,
            ref bool needAdvancedMappingFeature,
            bool controllerAnalogTriggersPresent,
            bool controllerTouchpadPresent,
            bool controllerMotorRumbleMotorPresent,
            bool controllerTriggerRumbleMotorPresent,
            bool controllerGyroOrAccelPresent,
            bool isAdvancedMappingFeatureUnlocked,
            uint featureFlags,
            Performance performance,
            string traceWriteTag)
        {
            #region validate input

            // Accepted modes are 0 to 19, so a shift mode reads ShiftXBBindingCollections[0..18].
            // Controller index 15 and above is rejected, which keeps 1 << controllerIndex inside
            // the ushort mask built below (index 14 gives bit 14).
            if (controllerType == ControllerTypeEnum.None || controllerIndex >= 15 || modeIndex > 19)
                return false;

            // A controller type that passed the first check but is not a gamepad is also rejected.
            // The tagged trace is written only when a tag is given. The untagged trace at the end
            // of this block is always written.
            if (!controllerType.IsGamepad())
            {
                if (!string.IsNullOrEmpty(traceWriteTag))
                    Tracer.TraceWriteTag(traceWriteTag,
                        @"Compile gamepad hardware to virtual gamepad: invalid controller type", false);
                Tracer.TraceWrite(@"Compile gamepad hardware to virtual gamepad: invalid controller type", false);
                return false;
            }

            #endregion

            #region variables

            // The left stick press/release builders get 5 as their input count. The right stick
            // and the right trackpad get 6.
            const int MAX_INPUTS_PER_DEBOUNCE = 5;
            const int MAX_INPUTS_PER_DOUBLE_TAP = 6;

            // hardware stick axis codes
            const byte STICK_LEFT_X = 35;
            // Each inverted axis code is its plain code plus 4. For example, 35 (left X) becomes
            // 39 when inverted. The switches below use these values to pick the target axis and
            // the inversion flag.
            const byte STICK_LEFT_Y = 36;
            const byte STICK_RIGHT_X = 37;
            const byte STICK_RIGHT_Y = 38;
            const byte STICK_LEFT_X_INVERTED = 39;
            const byte STICK_LEFT_Y_INVERTED = 40;
            const byte STICK_RIGHT_X_INVERTED = 41;
            const byte STICK_RIGHT_Y_INVERTED = 42;

            // virtual stick axis targets
            const byte VIRTUAL_LEFT_STICK_X = 130;
            // These target codes are cast to REWASD_MACRO_COMMAND when the relative-axis variables
            // are resolved, so they must stay in step with that enum.
            const byte VIRTUAL_LEFT_STICK_Y = 131;
            const byte VIRTUAL_RIGHT_STICK_X = 132;
            const byte VIRTUAL_RIGHT_STICK_Y = 133;

            // This is a one-hot mask for this controller: controllerIndex 3 gives 0x0008. It is
            // passed to every press builder and virtual global button request in this method.
            var controllerMask = (ushort)(1 << controllerIndex);
            // Native mode is read only for controller types where IsFlydigiApex2() is true. It is
            // passed only to the right-stick VirtualStickPress call.
            var isNativeMode = controllerType.IsFlydigiApex2() &&
                               bindingCollection.AdditionalStickDirectionalGroup.IsNativeMode;
            // For a joycon pair, mask buttons are collected across the whole mask collection.
            // Otherwise they are filtered to this controllerIndex.
            var isJoyconPair = IsJoyconPair(ref controllerInfos);
            // Any mode above 0 is a shift layer. Mode 2, for example, uses
            // ShiftXBBindingCollections[1].
            var isShift = modeIndex >= 1;

            // This is reset to empty before every AddHwMacrosToList call below, so each macro
            // caption is just "(HwToVirtualGamepad)".
            string globalSubCommandFullStringForTrace = "";

            #endregion

            #region gamepad button to gamepad button

            // These are the buttons used in mask bindings of the layer being compiled. They are
            // used only in the shift branch, to auto-map shift bindings of buttons that masks rely
            // on.
            var uniqueMaskGamepadButtons = isShift
                ? (isJoyconPair
                    ? bindingCollection.ShiftXBBindingCollections[modeIndex - 1].MaskBindingCollection
                        .GetAllUniqueGamepadButtons()
                    : bindingCollection.ShiftXBBindingCollections[modeIndex - 1].MaskBindingCollection
                        .GetAllUniqueGamepadButtons(controllerIndex))
                : (isJoyconPair
                    ? bindingCollection.MaskBindingCollection.GetAllUniqueGamepadButtons()
                    : bindingCollection.MaskBindingCollection.GetAllUniqueGamepadButtons(controllerIndex));

            // Each slot holds 0 for "not remapped", or the destination button index plus one. A
            // value of 1 therefore means destination index 0. Empty slots and values above 35 are
            // skipped, so every later step sees a real destination.
            for (var gamepadButtonIndex = 0;
                 gamepadButtonIndex < 32;
                 gamepadButtonIndex++)
            {
                if (remap[controllerIndex, modeIndex].Gamepad.Buttons[gamepadButtonIndex] == 0)
                    continue;
                if (remap[controllerIndex, modeIndex].Gamepad.Buttons[gamepadButtonIndex] > 35)
                    continue;

                // Both ends are resolved for this controller type. If either has no description,
                // the slot is left as it is.
                var srcGamepadButton = XBUtils.GetGamepadButton((JALRALIA_GAMEPAD_BUTTON)gamepadButtonIndex,
                    controllerType);
                var dstGamepadButton =
                    XBUtils.GetGamepadButton(
                        (JALRALIA_GAMEPAD_BUTTON)(remap[controllerIndex, modeIndex].Gamepad.Buttons[
                                                       gamepadButtonIndex] -
                                                   1), controllerType);

                if (srcGamepadButton == null || dstGamepadButton == null)
                    continue;

                // The auto-map flag starts from the caller's featureFlags. It gains 4u only for a
                // real remap. A paddle counts as remapped only when XBUtils.IsPaddleRemaped says
                // so. Any other button counts whenever source and destination differ.
                var autoMapFeatureFlag = featureFlags;
                if (srcGamepadButton.Button != dstGamepadButton.Button)
                {
                    // For types where IsAnySteam() is true, the destination becomes a clone of the
                    // source. The outer comparison already ran before the clone, so a non-paddle
                    // button still gets the flag. The paddle test then compares the source with
                    // itself.
                    if (controllerType.IsAnySteam())
                        dstGamepadButton = srcGamepadButton.Clone();

                    if (!srcGamepadButton.Button.IsAnyPaddle() ||
                        (srcGamepadButton.Button.IsAnyPaddle() &&
                         XBUtils.IsPaddleRemaped(srcGamepadButton.Button, dstGamepadButton.Button)))
                        SetFeatureFlags(ref autoMapFeatureFlag, 4u);
                }

                // The helper gives the first answer. The next two checks can only turn it off. For
                // a real remap, it is cleared when hardware mapping needs the advanced feature and
                // that feature is locked. For an Unmapped destination, it is cleared when mapping
                // is allowed or the feature is unlocked. The second comparison sees the cloned
                // destination, so for IsAnySteam() types it never fires.
                var doNotConvertToVirtual = IsGamepadButtonDoNotConvertToVirtual(controllerType, srcGamepadButton.Button,
                    dstGamepadButton.Button, virtualGamepadType);
                if (srcGamepadButton.Button != dstGamepadButton.Button)
                {
                    if (!(controllerType.IsAllowedHardwareMappingWithoutAdvancedFeature() ||
                          isAdvancedMappingFeatureUnlocked))
                        doNotConvertToVirtual = false;
                }

                if (Equals(dstGamepadButton, GamepadButtonDescription.Unmapped))
                {
                    if (controllerType.IsAllowedHardwareMappingWithoutAdvancedFeature() ||
                        isAdvancedMappingFeatureUnlocked)
                        doNotConvertToVirtual = false;
                }

                // The key scan code of checkButton decides dstKeyCode.IsGamepad below. Paddles
                // always use their destination. Other remapped buttons use the destination only
                // when hardware mapping is allowed or unlocked. Everything else keeps the source.
                var checkButton = srcGamepadButton.Button;
                if (XBUtils.IsPaddle(srcGamepadButton)) // context based
                {
                    checkButton = dstGamepadButton.Button;
                }
                else if (srcGamepadButton.Button != dstGamepadButton.Button)
                {
                    if (controllerType.IsAllowedHardwareMappingWithoutAdvancedFeature() ||
                        isAdvancedMappingFeatureUnlocked)
                        checkButton = dstGamepadButton.Button;
                }

                // Only a destination whose scan code is a gamepad key lets the later branches turn
                // auto-mapping on.
                var dstKeyCode = KeyScanCodeV2.FindKeyScanCodeByGamepadButton(checkButton);

                // This stays false when no mask buttons were returned.
                var existsInMasksForNonShift = false;
                if (uniqueMaskGamepadButtons != null)
                    existsInMasksForNonShift = uniqueMaskGamepadButtons.Exists(x => x == srcGamepadButton.Button);

                var existsInSingleBindings = false;
                var existsInShiftBinding = false;

                // Three cases come from the main-layer binding. If it has no virtual mapping of
                // its own but jumps to shift, existsInShiftBinding is set. If it has a virtual
                // mapping (a jump to shift counts), existsInSingleBindings is set. Otherwise, on
                // the main layer, with conversion still on, its activator is marked for
                // auto-mapping.
                var srcGamepadButtonMainXbBinding = bindingCollection.TryGetValue(srcGamepadButton.Button);
                if (srcGamepadButtonMainXbBinding != null)
                {
                    existsInShiftBinding = srcGamepadButtonMainXbBinding.IsSingleActivatorVirtualMappingPresentSkipJumpToShiftSkipRumble == false && 
                                           srcGamepadButtonMainXbBinding.SingleActivator.IsJumpToShiftPresent;
                    
                    if (srcGamepadButtonMainXbBinding.IsSingleActivatorVirtualMappingPresentWithJumpToShiftSkipRumble)
                    {
                        existsInSingleBindings = true;
                    }
                    else if (!isShift && !doNotConvertToVirtual)
                    {
                        // These flags are written onto the activator in bindingCollection. The
                        // binding keeps them after this method returns.
                        srcGamepadButtonMainXbBinding.SingleActivator.AutoMapFlagForCompiler = true;
                        srcGamepadButtonMainXbBinding.SingleActivator.AutoMapFeatureFlag = autoMapFeatureFlag;
                    }
                }

                // Main layer: the auto-map decision is refined here, and the shift branch below
                // handles every mode above 0.
                if (!isShift)
                {
                    // This covers an activator whose only virtual mapping is its jump to shift
                    // (present with jump, absent without). It is auto-mapped when the destination
                    // is a gamepad key and conversion is on.
                    if (existsInSingleBindings && srcGamepadButtonMainXbBinding != null &&
                        srcGamepadButtonMainXbBinding.IsSingleActivatorVirtualMappingPresentSkipJumpToShiftSkipRumble == false &&
                        dstKeyCode.IsGamepad &&
                        !doNotConvertToVirtual)
                    {
                        srcGamepadButtonMainXbBinding.SingleActivator.AutoMapFlagForCompiler = true;
                        srcGamepadButtonMainXbBinding.SingleActivator.AutoMapFeatureFlag = autoMapFeatureFlag;
                    }

                    // When the main activator has no mapping of its own but jumps to shift layer n
                    // (1 to 19), the same button is looked up in ShiftXBBindingCollections[n-1].
                    // For example, JumpToShift 3 reads index 2.
                    if (srcGamepadButtonMainXbBinding.IsSingleActivatorVirtualMappingPresentSkipJumpToShiftSkipRumble == false)
                    {
                        if (srcGamepadButtonMainXbBinding?.SingleActivator != null &&
                            srcGamepadButtonMainXbBinding.SingleActivator.JumpToShift >= 1 &&
                            srcGamepadButtonMainXbBinding.SingleActivator.JumpToShift <= 19)
                        {
                            var shiftBinding = bindingCollection
                                .ShiftXBBindingCollections[srcGamepadButtonMainXbBinding.SingleActivator.JumpToShift - 1]
                                .TryGetValue(srcGamepadButton.Button);
                            if (shiftBinding?.SingleActivator != null)
                            {
                                // If the target layer's binding has its own virtual mapping and is
                                // not a do-not-inherit single key, auto-mapping is cleared on the
                                // main activator and its flag value is set to 0.
                                var isDoNotInherit = shiftBinding.SingleActivator.IsOneKeyVirtualMappingPresent &&
                                                     shiftBinding.SingleActivator.MappedKey != null &&
                                                     shiftBinding.SingleActivator.MappedKey.IsDoNotInherit;

                                if (shiftBinding.IsSingleActivatorVirtualMappingPresentSkipJumpToShiftSkipRumble && 
                                    !isDoNotInherit)
                                {
                                    srcGamepadButtonMainXbBinding.SingleActivator.AutoMapFlagForCompiler = false;
                                    srcGamepadButtonMainXbBinding.SingleActivator.AutoMapFeatureFlag = 0;
                                }
                            }
                        }
                    }

                    // for debug output
                    if (srcGamepadButtonMainXbBinding.SingleActivator.AutoMapFlagForCompiler &&
                        !string.IsNullOrEmpty(traceWriteTag))
                    {
                        // Only main-layer activators left with auto-mapping on are traced, and
                        // only when a tag is given.
                        Tracer.TraceWriteTag(traceWriteTag,
                            $@"    Activator  [hidden - activators]  [Main   ]  " +
                            $@"AutoMap      Gamepad [{controllerType.GetLetter()} {controllerIndex}: " +
                            $@"{GetGamepadButtonDescriptionForTrace(srcGamepadButton.Button, controllerType, false)}]  ",
                            false);
                    }
                }
                else // shift
                {
                    // In this branch existsInShiftBindings means the shift activator is a single
                    // key marked do-not-inherit. existsInShiftBindingsForNonShift means the shift
                    // binding has its own virtual mapping without that mark.
                    var existsInShiftBindings = false;
                    var existsInShiftBindingsForNonShift = false;

                    var srcGamepadButtonShiftXbBinding =
                        bindingCollection.ShiftXBBindingCollections[modeIndex - 1].TryGetValue(srcGamepadButton.Button);
                    if (srcGamepadButtonShiftXbBinding != null)
                    {
                        existsInShiftBindings = srcGamepadButtonShiftXbBinding.SingleActivator.IsOneKeyVirtualMappingPresent &&
                                                srcGamepadButtonShiftXbBinding.SingleActivator.MappedKey != null &&
                                                srcGamepadButtonShiftXbBinding.SingleActivator.MappedKey
                                                    .IsDoNotInherit;

                        // A shift binding with its own inherited mapping is left alone. Otherwise
                        // it is auto-mapped when the destination is a gamepad key and conversion
                        // is on, and the test below passes.
                        if (srcGamepadButtonShiftXbBinding.IsSingleActivatorVirtualMappingPresentSkipJumpToShiftSkipRumble && !existsInShiftBindings)
                        {
                            existsInShiftBindingsForNonShift = true;
                        }
                        else if (dstKeyCode.IsGamepad && !doNotConvertToVirtual)
                        {
                            // The first term needs existsInSingleBindings, and the second covers
                            // its absence. So the whole test equals existsInShiftBindings ||
                            // !existsInSingleBindings || existsInShiftBinding.
                            if ((existsInSingleBindings && existsInShiftBindings) ||
                                existsInSingleBindings == false || existsInShiftBinding)
                            {
                                srcGamepadButtonShiftXbBinding.SingleActivator.AutoMapFlagForCompiler = true;
                                srcGamepadButtonShiftXbBinding.SingleActivator.AutoMapFeatureFlag = autoMapFeatureFlag;
                            }
                        }
                    }

                    // This second pass runs for a do-not-inherit shift key, or when neither an own
                    // shift mapping nor a main jump mapping exists. In those cases a button used
                    // by this layer's masks is auto-mapped, provided the shift binding exists and
                    // conversion applies.
                    if (existsInShiftBindings || !(existsInShiftBindingsForNonShift || existsInSingleBindings))
                    {
                        if (existsInMasksForNonShift && srcGamepadButtonShiftXbBinding != null &&
                            dstKeyCode.IsGamepad && !doNotConvertToVirtual)
                        {
                            srcGamepadButtonShiftXbBinding.SingleActivator.AutoMapFlagForCompiler = true;
                            srcGamepadButtonShiftXbBinding.SingleActivator.AutoMapFeatureFlag = autoMapFeatureFlag;
                        }
                    }


                    // for debug output
                    if (srcGamepadButtonShiftXbBinding.SingleActivator.AutoMapFlagForCompiler &&
                        !string.IsNullOrEmpty(traceWriteTag))
                    {
                        Tracer.TraceWriteTag(traceWriteTag,
                            $@"    Activator  [hidden - masks]       [Shift {modeIndex}]  " +
                            $@"AutoMap      Gamepad [{controllerType.GetLetter()} {controllerIndex}: " +
                            $@"{GetGamepadButtonDescriptionForTrace(srcGamepadButton.Button, controllerType, false)}]  ",
                            false);
                    }
                }

                // This applies only to controllers that report analog triggers. A
                // trigger-to-trigger remap clears the slot, sets both the buttons flag and the
                // triggers flag, and zeroes only the source trigger's analog value. For example,
                // left-to-right zeroes LeftTrigger and leaves RightTrigger as it is. The continue
                // skips the digital-button step below.
                if (controllerAnalogTriggersPresent)
                {
                    // DS4/ DualSense (PS) / Sony Edge have physical triggers LEFT_TRIGGER/ RIGHT_TRIGGER and we need to filter this case to make virtual translated triggers working
                    if (srcGamepadButton.Button == GamepadButton.BTN_LEFT_TRIGGER ||
                        srcGamepadButton.Button == GamepadButton.BTN_RIGHT_TRIGGER)
                    {
                        // For xxTrigger analog output mapping to Left/Right trigger, remap to empty too
                        if (dstGamepadButton.Button == GamepadButton.BTN_LEFT_TRIGGER ||
                            dstGamepadButton.Button == GamepadButton.BTN_RIGHT_TRIGGER)
                        {
                            remap[controllerIndex, modeIndex].Gamepad.Buttons[gamepadButtonIndex] = 0;
                            SetRemapFlagButtons(ref remap[controllerIndex, modeIndex].Gamepad.Flags);
                            SetRemapFlagTriggers(ref remap[controllerIndex, modeIndex].Gamepad.Flags);

                            if (srcGamepadButton.Button == GamepadButton.BTN_LEFT_TRIGGER)
                                remap[controllerIndex, modeIndex].Gamepad.LeftTrigger = 0;
                            if (srcGamepadButton.Button == GamepadButton.BTN_RIGHT_TRIGGER)
                                remap[controllerIndex, modeIndex].Gamepad.RightTrigger = 0;
                            continue;
                        }
                    }
                }

                // If the destination is a valid virtual digital button, the hardware slot is
                // always cleared. The buttons flag is set only when conversion to virtual is on.
                if (IsVirtualGamepadDigitalButtonValid(dstGamepadButton.Button))
                {
                    // clear hardware gamepad button
                    remap[controllerIndex, modeIndex].Gamepad.Buttons[gamepadButtonIndex] = 0;
                    if (!doNotConvertToVirtual)
                    {
                        SetRemapFlagButtons(ref remap[controllerIndex, modeIndex].Gamepad.Flags);
                    }
                }
            }

            #endregion

            #region gamepad sticks to virtual global button

            {
                // The axis codes and curves are captured before this region clears the stick
                // fields in remap.
                var gamepadLeftStickX = remap[controllerIndex, modeIndex].Gamepad.LeftStickX;
                var gamepadLeftStickY = remap[controllerIndex, modeIndex].Gamepad.LeftStickY;
                var gamepadRightStickX = remap[controllerIndex, modeIndex].Gamepad.RightStickX;
                var gamepadRightStickY = remap[controllerIndex, modeIndex].Gamepad.RightStickY;

                var leftStickCurve = remap[controllerIndex, modeIndex].Gamepad.LeftStickCurve;
                var rightStickCurve = remap[controllerIndex, modeIndex].Gamepad.RightStickCurve;

                // LEFT_JOYSTICK

                var isLeftStickConvertToVirtual = IsVirtualStickConvertToVirtual(modeIndex,
                    gamepadLeftStickX,
                    gamepadLeftStickY,
                    bindingCollection.LeftStickDirectionalGroup,
                    modeIndex > 0 && modeIndex - 1 < bindingCollection.ShiftXBBindingCollections.Count
                        ? bindingCollection.ShiftXBBindingCollections[modeIndex - 1].LeftStickDirectionalGroup
                        : null);

                // Both axes must be remapped before a stick is converted. A stick with one axis at
                // 0 gets no macro, but its axes are still cleared after both sticks are handled.
                if (gamepadLeftStickX != 0 && gamepadLeftStickY != 0)
                {
                    if (isLeftStickConvertToVirtual == true)
                    {
                        // The 4u flag is added unless both axes are the identity codes 35 and 36.
                        // For example, X = 37 (right X) adds it.
                        uint autoMapFeatureFlag = featureFlags;
                        if (gamepadLeftStickX != STICK_LEFT_X ||
                            gamepadLeftStickY != STICK_LEFT_Y)
                        {
                            SetFeatureFlags(ref autoMapFeatureFlag, 4u);
                        }

                        // clear hardware gamepad buttons
                        remap[controllerIndex, modeIndex].Gamepad.LeftStickX = 0;
                        // The hardware axes are cleared and the sticks flag is set, so from here
                        // on the stick exists only as the virtual macro.
                        remap[controllerIndex, modeIndex].Gamepad.LeftStickY = 0;
                        SetRemapFlagSticks(ref remap[controllerIndex, modeIndex].Gamepad.Flags);

                        // By default both axes go to the virtual left stick with the left curve.
                        // For example, X = 41 gives invertX, targetX 132 and the right curve.
                        // deflectionPointsX is also written by the Y switch, so when Y comes from
                        // the right stick, the right curve is used even if X stays on the left.
                        var invertX = false;
                        var invertY = false;
                        byte targetX = VIRTUAL_LEFT_STICK_X;
                        byte targetY = VIRTUAL_LEFT_STICK_Y;
                        var deflectionPointsX = leftStickCurve;

                        switch (gamepadLeftStickX)
                        {
                            case STICK_LEFT_X_INVERTED:
                                invertX = true;
                                break;
                            case STICK_RIGHT_X:
                                targetX = VIRTUAL_RIGHT_STICK_X;
                                deflectionPointsX = rightStickCurve;
                                break;
                            case STICK_RIGHT_X_INVERTED:
                                invertX = true;
                                targetX = VIRTUAL_RIGHT_STICK_X;
                                deflectionPointsX = rightStickCurve;
                                break;
                        }

                        switch (gamepadLeftStickY)
                        {
                            case STICK_LEFT_Y_INVERTED:
                                invertY = true;
                                break;
                            case STICK_RIGHT_Y:
                                targetY = VIRTUAL_RIGHT_STICK_Y;
                                deflectionPointsX = rightStickCurve;
                                break;
                            case STICK_RIGHT_Y_INVERTED:
                                invertY = true;
                                targetY = VIRTUAL_RIGHT_STICK_Y;
                                deflectionPointsX = rightStickCurve;
                                break;
                        }

                        // The directional group and virtual device settings come from the shift
                        // collection when the mode is above 0 and in range, and from the main
                        // collection otherwise.
                        var bindingCollectionForShiftOrNonShift =
                            modeIndex > 0 && modeIndex - 1 < bindingCollection.ShiftXBBindingCollections.Count
                                ? bindingCollection.ShiftXBBindingCollections[modeIndex - 1].LeftStickDirectionalGroup
                                : bindingCollection.LeftStickDirectionalGroup;
                        
                        var virtualDeviceSettingsBindingCollectionForShiftOrNonShift =
                            modeIndex > 0 && modeIndex - 1 < bindingCollection.ShiftXBBindingCollections.Count
                                ? bindingCollection.ShiftXBBindingCollections[modeIndex - 1].VirtualDeviceSettings
                                : bindingCollection.VirtualDeviceSettings;
                        
                        // Diagonal directions are forced off when controllerType.IsSNES() is true.
                        // With them off, the whole stick becomes one virtual global button with
                        // one press/release pair. With them on, each of the four directions gets
                        // its own button and template.
                        var isDiagonalDirections = bindingCollectionForShiftOrNonShift.IsDiagonalDirections;
                        if (controllerType.IsSNES())
                            isDiagonalDirections = false;
                        if (!isDiagonalDirections)
                        {
                            // Each GetVirtualGlobalButton call advances
                            // currentVirtualGlobalButtonIndex through its ref argument. The order
                            // of calls in this method therefore fixes which index each input
                            // receives.
                            var leftJoystickButton = virtualGlobalButtons.GetVirtualGlobalButton(
                                ref currentVirtualGlobalButtonIndex, controllerMask,
                                VirtualGlobalAnalogButtonEnum.LeftStick, 30);

                            // Only the main layer writes this trace line. It names the virtual
                            // stick chosen by targetX.
                            if (!string.IsNullOrEmpty(traceWriteTag) && modeIndex == 0)
                            {
                                var nameTraceWrite = targetX == VIRTUAL_LEFT_STICK_X
                                    ? "Virtual LeftStick"
                                    : "Virtual RightStick";

                                Tracer.TraceWriteTag(traceWriteTag,
                                    $@"    Virtual                           [Main   ]  Virtual   -> " +
                                    $@"Gamepad [{controllerType.GetLetter()} {controllerIndex}: LeftStick]" +
                                    $@"  (VGB: {leftJoystickButton.VirtualGlobalButtonIndex}) to {nameTraceWrite}",
                                    false);
                            }

                            // The relative-distance variables for each axis are looked up from the
                            // target axis command, with 0 as the second argument. The press
                            // builder and the release builder receive the same four values.
                            var relativeStickDistanceBaseX = GetVarGlobalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)targetX, 0);
                            var relativeStickDistanceLocalX = GetVarLocalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)targetX, 0);
                            var relativeStickDistanceBaseY = GetVarGlobalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)targetY, 0);
                            var relativeStickDistanceLocalY = GetVarLocalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)targetY, 0);

                            // The curve is converted into the form VirtualStickPress expects. It
                            // is passed by ref.
                            var deflectionPoints = PrepareDeflectionPointsForCompiler(ref deflectionPointsX);
                            // This reads the physical stick through m_get_left_stick and drives
                            // targetX/targetY, inverting as decided above. The scale factors are 0
                            // and the special mode is on. Rotation is read from the main left
                            // stick group even on a shift layer.
                            var generalCommands = VirtualStickPress(controllerType, controllerMask,
                                REWASD_MACRO_COMMAND.m_get_left_stick,
                                targetX, targetY,
                                relativeStickDistanceBaseX,
                                relativeStickDistanceLocalX,
                                relativeStickDistanceBaseY,
                                relativeStickDistanceLocalY,
                                ref deflectionPoints, invertX, invertY, MAX_INPUTS_PER_DEBOUNCE, performance,
                                (byte)modeIndex, 0, 0, true,
                                bindingCollection.LeftStickDirectionalGroup.Rotation, false, false, false);
                            var releaseCommands = VirtualStickRelease(targetX, targetY,
                                relativeStickDistanceBaseX,
                                relativeStickDistanceLocalX,
                                relativeStickDistanceBaseY,
                                relativeStickDistanceLocalY,
                                MAX_INPUTS_PER_DEBOUNCE);
                            // The macro condition is the virtual global button index plus one, so
                            // index 0 becomes 1. That keeps it apart from the 0 passed by the
                            // unconditional gyro block below.
                            var joystickButtonIndex = (ushort)(leftJoystickButton.VirtualGlobalButtonIndex + 1);

                            globalSubCommandFullStringForTrace = ""; // to clear debug print for this macro if needed
                            // If the macro cannot be added, the method stops and returns false.
                            // Changes already made to remap, the bindings and the counters remain.
                            if (!AddHwMacrosToList(ref controllerProfile, ref macroCounter,
                                modeIndex, ref generalCommands, ref releaseCommands, ref slotMacroList,
                                ref currentMacroIndex, ref totalMacroSizeError,
                                condVgpMask: joystickButtonIndex,
                                sff_AutoMap: autoMapFeatureFlag,
                                condVgpBtnNameUInt16ToCaptionString:
                                globalSubCommandFullStringForTrace + "(HwToVirtualGamepad)"))
                            {
                                Tracer.TraceWrite("CompileGamepadHardwareToVirtualGamepad: TotalMacroSizeError!",
                                    false);
                                return false;
                            }
                        }
                        else
                        {
                            // In diagonal mode, each of the four left-stick directions becomes a
                            // masked analog template with its own virtual global button.
                            var xbMaskBindingList = new List<GamepadButton>();
                            xbMaskBindingList.Add(GamepadButton.BTN_LEFT_THUMBSTICK_UP);
                            xbMaskBindingList.Add(GamepadButton.BTN_LEFT_THUMBSTICK_DOWN);
                            xbMaskBindingList.Add(GamepadButton.BTN_LEFT_THUMBSTICK_LEFT);
                            xbMaskBindingList.Add(GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT);
                            foreach (var xbMaskBinding in xbMaskBindingList)
                            {
                            var virtualGlobalButton = virtualGlobalButtons.GetVirtualGlobalButton(
                                ref currentVirtualGlobalButtonIndex, controllerMask,
                                GetVirtualGlobalAnalogEnum(xbMaskBinding),
                                30);

                            var lsDeadZone = 32767; // Don't add deadzone for Virtual gamepad
                            VirtualStickSettings virtualGamepadStickSettings = null;
                            // This is recomputed on every direction from layerTotal and
                            // bindingCollection.
                            var maxDeflectionDataTotal = VirtualGamepadGenerateMaxDeflections(layerTotal, bindingCollection);
                            // The output direction starts as the physical direction, then follows
                            // the axis swap and inversion. For example, UP with targetY on the
                            // right stick and invertY gives right thumbstick down. UP on the left
                            // stick with invertY gives left thumbstick down.
                            var CombinedButtonX = GetVirtualGlobalAnalogEnum(xbMaskBinding);
                            switch (xbMaskBinding)
                            {
                                case GamepadButton.BTN_LEFT_THUMBSTICK_UP:
                                if (targetY == VIRTUAL_RIGHT_STICK_Y)
                                    CombinedButtonX = invertY ? 
                                        GetVirtualGlobalAnalogEnum(GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN) :
                                        GetVirtualGlobalAnalogEnum(GamepadButton.BTN_RIGHT_THUMBSTICK_UP);
                                else
                                {
                                    if (invertY)
                                        CombinedButtonX = GetVirtualGlobalAnalogEnum(GamepadButton.BTN_LEFT_THUMBSTICK_DOWN);
                                }

                                break;
                            case GamepadButton.BTN_LEFT_THUMBSTICK_DOWN:
                                if (targetY == VIRTUAL_RIGHT_STICK_Y)
                                    CombinedButtonX = invertY ? 
                                        GetVirtualGlobalAnalogEnum(GamepadButton.BTN_RIGHT_THUMBSTICK_UP) :
                                        GetVirtualGlobalAnalogEnum(GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN);
                                else
                                {
                                    if (invertY)
                                        CombinedButtonX = GetVirtualGlobalAnalogEnum(GamepadButton.BTN_LEFT_THUMBSTICK_UP);
                                }

                                break;
                            case GamepadButton.BTN_LEFT_THUMBSTICK_LEFT:
                                if (targetX == VIRTUAL_RIGHT_STICK_X)
                                    CombinedButtonX = invertX ? 
                                        GetVirtualGlobalAnalogEnum(GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT) :
                                        GetVirtualGlobalAnalogEnum(GamepadButton.BTN_RIGHT_THUMBSTICK_LEFT);
                                else
                                {
                                    if (invertX)
                                        CombinedButtonX = GetVirtualGlobalAnalogEnum(GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT);
                                }

                                break;
                            case GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT:
                                if (targetX == VIRTUAL_RIGHT_STICK_X)
                                    CombinedButtonX = invertX ? 
                                        GetVirtualGlobalAnalogEnum(GamepadButton.BTN_RIGHT_THUMBSTICK_LEFT) :
                                        GetVirtualGlobalAnalogEnum(GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT);
                                else
                                {
                                    if (invertX)
                                        CombinedButtonX = GetVirtualGlobalAnalogEnum(GamepadButton.BTN_LEFT_THUMBSTICK_LEFT);
                                }

                                break;
                            }


                            // When settings exist, the virtual stick settings are taken from the
                            // right stick if X was redirected there, and from the left stick
                            // otherwise. Without settings, null is passed to the template builder.
                            if (virtualDeviceSettingsBindingCollectionForShiftOrNonShift != null)
                            {
                                virtualGamepadStickSettings = targetX == VIRTUAL_RIGHT_STICK_X ? virtualDeviceSettingsBindingCollectionForShiftOrNonShift.VirtualRightStick : virtualDeviceSettingsBindingCollectionForShiftOrNonShift.VirtualLeftStick;

                                lsDeadZone = (int)virtualGamepadStickSettings.MaxDeflection;
                            }

                            if (lsDeadZone >= 32768)
                                lsDeadZone = 32767;

                            // A single-item mask condition for this direction is built. Its first
                            // compiled item is then tied to the direction's virtual global button.
                            // The controller type list and the exception list both name only this
                            // controller.
                            var maskItems = new MaskItemConditionCollection((MaskItem)null);
                            maskItems[0].GamepadButton = xbMaskBinding;
                            maskItems[0].ControllerFamily = ControllerFamily.Gamepad;
                            var maskItemConditionCompilerList = new MaskItemConditionCompilerCollection(maskItems);
                            var maskItemConditionCompilerListFlat = maskItemConditionCompilerList.GetRelevantItemsCollection().ToList();
                            maskItemConditionCompilerListFlat[0].VirtualGlobalButton.SetVirtualGlobalButton(virtualGlobalButton);

                            var controllerTypes = new List<ControllerTypeEnum>() { controllerType};
                            var indexExceptionsList = new List<int>() { 1 << controllerIndex };

                            // This builds the press commands for the direction. Shift changes do
                            // not break it, and the current mode is passed as the last argument.
                            var templGlobalSubCommands = VirtualGamepadStickAnalogDirectionTemplateWithMask(
                                ref maskItemConditionCompilerListFlat,
                                ref controllerTypes,
                                ref indexExceptionsList,
                                maxDeflectionDataTotal,
                                virtualGamepadStickSettings,
                                CombinedButtonX,
                                performance,
                                breakOnShiftChange: false,
                                (byte)modeIndex);

                            // The absolute command for the output direction gives the base command
                            // and a local value. These are turned into the relative-distance
                            // variables that VirtualDirectionRelease needs.
                            var relativeStickDistanceBaseXTmp = GetVirtualStickAbsoluteCommand(CombinedButtonX, out var relativeStickDistanceLocalXTmp);
                            
                            var relativeStickDistanceBaseX = GetVarGlobalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)relativeStickDistanceBaseXTmp, relativeStickDistanceLocalXTmp);
                            var relativeStickDistanceLocalX = GetVarLocalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)relativeStickDistanceBaseXTmp, relativeStickDistanceLocalXTmp);

                            var releaseCommands =
                                VirtualDirectionRelease(relativeStickDistanceBaseXTmp, relativeStickDistanceLocalXTmp,
                                    relativeStickDistanceBaseX, relativeStickDistanceLocalX,
                                    MAX_INPUTS_PER_DEBOUNCE);
                            // The condition index follows the same plus-one rule as the
                            // whole-stick path. A failed add ends the method with false.
                            var buttonMaskIndex = (ushort)(virtualGlobalButton.VirtualGlobalButtonIndex + 1);
                            globalSubCommandFullStringForTrace = "";
                            if (!AddHwMacrosToList(ref controllerProfile,
                                ref macroCounter,
                                (byte)modeIndex,
                                ref templGlobalSubCommands, 
                                ref releaseCommands,
                                ref slotMacroList,
                                ref currentMacroIndex, 
                                ref totalMacroSizeError,
                                condVgpMask: buttonMaskIndex,
                                sff_AutoMap: autoMapFeatureFlag,
                                condVgpBtnNameUInt16ToCaptionString: globalSubCommandFullStringForTrace + "(HwToVirtualGamepad)"))
                            {
                                Tracer.TraceWrite("CompileGamepadHardwareToVirtualGamepad: TotalMacroSizeError!",
                                    false);
                                return false;
                            }
                            }
                        }
                    }
                }

                // RIGHT_JOYSTICK

                var isRightStickConvertToVirtual = IsVirtualStickConvertToVirtual(modeIndex,
                    gamepadRightStickX, 
                    gamepadRightStickY,
                    bindingCollection.RightStickDirectionalGroup, 
                    modeIndex > 0 && modeIndex - 1 < bindingCollection.ShiftXBBindingCollections.Count 
                        ? bindingCollection.ShiftXBBindingCollections[modeIndex - 1].RightStickDirectionalGroup 
                        : null);

                // The right stick is never converted when controllerType.IsSteam() is true. Its
                // axes are still cleared below.
                if (controllerType.IsSteam())
                    isRightStickConvertToVirtual = false;

                // The right stick mirrors the left. It needs both axes remapped, uses identity
                // codes 37 and 38 for the 4u test, clears its own axes, and sets the sticks flag.
                if (gamepadRightStickX != 0 && gamepadRightStickY != 0)
                {
                    if (isRightStickConvertToVirtual == true)
                    {
                        uint autoMapFeatureFlag = featureFlags;
                        if (gamepadRightStickX != STICK_RIGHT_X ||
                            gamepadRightStickY != STICK_RIGHT_Y)
                        {
                            SetFeatureFlags(ref autoMapFeatureFlag, 4u);
                        }

                        // clear hardware gamepad buttons
                        remap[controllerIndex, modeIndex].Gamepad.RightStickX = 0;
                        remap[controllerIndex, modeIndex].Gamepad.RightStickY = 0;
                        SetRemapFlagSticks(ref remap[controllerIndex, modeIndex].Gamepad.Flags);

                        // The right stick defaults to virtual right axes and the right curve. For
                        // example, X = 39 gives invertX, targetX 130 and the left curve. As on the
                        // left, the Y switch can overwrite the curve choice.
                        var invertX = false;
                        var invertY = false;
                        byte targetX = VIRTUAL_RIGHT_STICK_X;
                        byte targetY = VIRTUAL_RIGHT_STICK_Y;
                        var deflectionPointsX = rightStickCurve;

                        switch (gamepadRightStickX)
                        {
                            case STICK_RIGHT_X_INVERTED:
                                invertX = true;
                                break;
                            case STICK_LEFT_X:
                                targetX = VIRTUAL_LEFT_STICK_X;
                                deflectionPointsX = leftStickCurve;
                                break;
                            case STICK_LEFT_X_INVERTED:
                                invertX = true;
                                targetX = VIRTUAL_LEFT_STICK_X;
                                deflectionPointsX = leftStickCurve;
                                break;
                        }

                        switch (gamepadRightStickY)
                        {
                            case STICK_RIGHT_Y_INVERTED:
                                invertY = true;
                                break;
                            case STICK_LEFT_Y:
                                targetY = VIRTUAL_LEFT_STICK_Y;
                                deflectionPointsX = leftStickCurve;
                                break;
                            case STICK_LEFT_Y_INVERTED:
                                invertY = true;
                                targetY = VIRTUAL_LEFT_STICK_Y;
                                deflectionPointsX = leftStickCurve;
                                break;
                        }

                        var bindingCollectionForShiftOrNonShift =
                            modeIndex > 0 && modeIndex - 1 < bindingCollection.ShiftXBBindingCollections.Count
                                ? bindingCollection.ShiftXBBindingCollections[modeIndex - 1]
                                    .RightStickDirectionalGroup
                                : bindingCollection.RightStickDirectionalGroup;
                        
                        var virtualDeviceSettingsBindingCollectionForShiftOrNonShift =
                            modeIndex > 0 && modeIndex - 1 < bindingCollection.ShiftXBBindingCollections.Count
                                ? bindingCollection.ShiftXBBindingCollections[modeIndex - 1].VirtualDeviceSettings
                                : bindingCollection.VirtualDeviceSettings;
                        
                        // As on the left, IsSNES() forces the whole-stick path. Otherwise each
                        // direction is compiled separately.
                        var isDiagonalDirections = bindingCollectionForShiftOrNonShift.IsDiagonalDirections;
                        if (controllerType.IsSNES())
                            isDiagonalDirections = false;
                        if (!isDiagonalDirections)
                        {
                            // This trace also appears only on the main layer. It names the virtual
                            // stick that targetX points at.
                            var rightJoystickButton = virtualGlobalButtons.GetVirtualGlobalButton(
                                ref currentVirtualGlobalButtonIndex, controllerMask,
                                VirtualGlobalAnalogButtonEnum.RightStick, 30);

                            if (!string.IsNullOrEmpty(traceWriteTag) && modeIndex == 0)
                            {
                                var nameTraceWrite = targetX == VIRTUAL_RIGHT_STICK_X
                                    ? "Virtual RightStick"
                                    : "Virtual LeftStick";

                                Tracer.TraceWriteTag(traceWriteTag,
                                    $@"    Virtual                           [Main   ]  Virtual   -> " +
                                    $@"Gamepad [{controllerType.GetLetter()} {controllerIndex}: RightStick] " +
                                    $@"(VGB: {rightJoystickButton.VirtualGlobalButtonIndex}) to {nameTraceWrite}",
                                    false);
                            }
                            var relativeStickDistanceBaseX = GetVarGlobalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)targetX, 0);
                            var relativeStickDistanceLocalX = GetVarLocalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)targetX, 0);
                            var relativeStickDistanceBaseY = GetVarGlobalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)targetY, 0);
                            var relativeStickDistanceLocalY = GetVarLocalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)targetY, 0);
                                
                            
                            var deflectionPoints = PrepareDeflectionPointsForCompiler(ref deflectionPointsX);
                            // The right stick reads m_get_right_stick and passes isNativeMode as
                            // the native-mode argument. It uses an input count of 6. Rotation
                            // comes from the main right stick group.
                            var generalCommands = VirtualStickPress(controllerType, controllerMask,
                                REWASD_MACRO_COMMAND.m_get_right_stick,
                                targetX, targetY,
                                relativeStickDistanceBaseX, 
                                relativeStickDistanceLocalX,
                                relativeStickDistanceBaseY, 
                                relativeStickDistanceLocalY,
                                ref deflectionPoints, invertX, invertY, MAX_INPUTS_PER_DOUBLE_TAP,
                                performance, 
                                (byte)modeIndex, 0, 0, true,
                                bindingCollection.RightStickDirectionalGroup.Rotation, false, isNativeMode, false);
                            var releaseCommands = VirtualStickRelease(targetX, targetY,
                                relativeStickDistanceBaseX, 
                                relativeStickDistanceLocalX,
                                relativeStickDistanceBaseY, 
                                relativeStickDistanceLocalY,
                                MAX_INPUTS_PER_DOUBLE_TAP);
                            var buttonMaskIndex = (ushort)(rightJoystickButton.VirtualGlobalButtonIndex + 1);

                            globalSubCommandFullStringForTrace = ""; // to clear debug print for this macro if needed
                            if (!AddHwMacrosToList(ref controllerProfile, ref macroCounter,
                                modeIndex, ref generalCommands, ref releaseCommands, ref slotMacroList,
                                ref currentMacroIndex, ref totalMacroSizeError,
                                condVgpMask: buttonMaskIndex,
                                sff_AutoMap: autoMapFeatureFlag,
                                condVgpBtnNameUInt16ToCaptionString: globalSubCommandFullStringForTrace + "(HwToVirtualGamepad)"))
                            {
                                Tracer.TraceWrite("CompileGamepadHardwareToVirtualGamepad: TotalMacroSizeError!",
                                    false);
                                return false;
                            }
                        }
                        else
                        {
                            // This is the right-stick diagonal path. The four directions follow
                            // the same steps as the left stick, with the roles of left and right
                            // swapped.
                            var xbMaskBindingList = new List<GamepadButton>();
                            xbMaskBindingList.Add(GamepadButton.BTN_RIGHT_THUMBSTICK_UP);
                            xbMaskBindingList.Add(GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN);
                            xbMaskBindingList.Add(GamepadButton.BTN_RIGHT_THUMBSTICK_LEFT);
                            xbMaskBindingList.Add(GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT);
                            foreach (var xbMaskBinding in xbMaskBindingList)
                            {
                                var virtualGlobalButton = virtualGlobalButtons.GetVirtualGlobalButton(
                                    ref currentVirtualGlobalButtonIndex, controllerMask,
                                    GetVirtualGlobalAnalogEnum(xbMaskBinding),
                                    30);

                                var sDeadZone = 32767; // Don't add deadzone for Virtual gamepad
                                VirtualStickSettings virtualGamepadStickSettings = null;
                                var maxDeflectionDataTotal = VirtualGamepadGenerateMaxDeflections(layerTotal, bindingCollection);
                                var CombinedButtonX = GetVirtualGlobalAnalogEnum(xbMaskBinding);
                                switch (xbMaskBinding)
                                {
                                    case GamepadButton.BTN_RIGHT_THUMBSTICK_UP:
                                        // Redirection to the left stick happens when targetY is
                                        // the left Y axis. For example, UP with invertY then
                                        // becomes left thumbstick down.
                                        if (targetY == VIRTUAL_LEFT_STICK_Y)
                                            CombinedButtonX = invertY ? GetVirtualGlobalAnalogEnum(GamepadButton.BTN_LEFT_THUMBSTICK_DOWN) : GetVirtualGlobalAnalogEnum(GamepadButton.BTN_LEFT_THUMBSTICK_UP); 
                                        else
                                        {
                                            if (invertY)
                                                CombinedButtonX = GetVirtualGlobalAnalogEnum(GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN);
                                        }

                                        break;
                                    case GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN:
                                        if (targetY == VIRTUAL_LEFT_STICK_Y)
                                            CombinedButtonX = invertY ? GetVirtualGlobalAnalogEnum(GamepadButton.BTN_LEFT_THUMBSTICK_UP) : GetVirtualGlobalAnalogEnum(GamepadButton.BTN_LEFT_THUMBSTICK_DOWN); 
                                        else
                                        {
                                            if (invertY)
                                                CombinedButtonX = GetVirtualGlobalAnalogEnum(GamepadButton.BTN_RIGHT_THUMBSTICK_UP);
                                        }

                                        break;
                                    case GamepadButton.BTN_RIGHT_THUMBSTICK_LEFT:
                                        if (targetX == VIRTUAL_LEFT_STICK_X)
                                            CombinedButtonX = invertX ? GetVirtualGlobalAnalogEnum(GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT) : GetVirtualGlobalAnalogEnum(GamepadButton.BTN_LEFT_THUMBSTICK_LEFT); 
                                        else
                                        {
                                            if (invertX)
                                                CombinedButtonX = GetVirtualGlobalAnalogEnum(GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT);
                                        }

                                        break;
                                    case GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT:
                                        if (targetX == VIRTUAL_LEFT_STICK_X)
                                            CombinedButtonX = invertX ? GetVirtualGlobalAnalogEnum(GamepadButton.BTN_LEFT_THUMBSTICK_LEFT) : GetVirtualGlobalAnalogEnum(GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT); 
                                        else
                                        {
                                            if (invertX)
                                                CombinedButtonX = GetVirtualGlobalAnalogEnum(GamepadButton.BTN_RIGHT_THUMBSTICK_LEFT);
                                        }

                                        break;
                                }

                                // The settings pick the virtual left stick when X was redirected
                                // there, and the right stick otherwise.
                                if (virtualDeviceSettingsBindingCollectionForShiftOrNonShift != null)
                                {
                                    virtualGamepadStickSettings = targetX == VIRTUAL_LEFT_STICK_X ? virtualDeviceSettingsBindingCollectionForShiftOrNonShift.VirtualLeftStick : virtualDeviceSettingsBindingCollectionForShiftOrNonShift.VirtualRightStick;

                                    sDeadZone = (int)virtualGamepadStickSettings.MaxDeflection;
                                }

                                if (sDeadZone >= 32768)
                                    sDeadZone = 32767;

                                // Each direction gets its own one-item mask, tied to its own
                                // virtual global button, and is limited to this controller's type
                                // and index bit.
                                var maskItems = new MaskItemConditionCollection((MaskItem)null);
                                maskItems[0].GamepadButton = xbMaskBinding;
                                maskItems[0].ControllerFamily = ControllerFamily.Gamepad;
                                var maskItemConditionCompilerList = new MaskItemConditionCompilerCollection(maskItems);
                                var maskItemConditionCompilerListFlat = maskItemConditionCompilerList.GetRelevantItemsCollection().ToList();
                                maskItemConditionCompilerListFlat[0].VirtualGlobalButton.SetVirtualGlobalButton(virtualGlobalButton);

                                var controllerTypes = new List<ControllerTypeEnum>() { controllerType };
                                var indexExceptionsList = new List<int>() { 1 << controllerIndex };

                                var templGlobalSubCommands = VirtualGamepadStickAnalogDirectionTemplateWithMask(
                                    ref maskItemConditionCompilerListFlat,
                                    ref controllerTypes,
                                    ref indexExceptionsList,
                                    maxDeflectionDataTotal,
                                    virtualGamepadStickSettings,
                                    CombinedButtonX,
                                    performance,
                                    breakOnShiftChange: false,
                                    (byte)modeIndex);

                                var relativeStickDistanceBaseXTmp = GetVirtualStickAbsoluteCommand(CombinedButtonX, out var relativeStickDistanceLocalXTmp);

                                var relativeStickDistanceBaseX =
                                    GetVarGlobalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)
                                        relativeStickDistanceBaseXTmp, relativeStickDistanceLocalXTmp);
                                var relativeStickDistanceLocalX =
                                    GetVarLocalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)
                                        relativeStickDistanceBaseXTmp, relativeStickDistanceLocalXTmp);

                                var releaseCommands =
                                    VirtualDirectionRelease(relativeStickDistanceBaseXTmp,
                                        relativeStickDistanceLocalXTmp,
                                        relativeStickDistanceBaseX, relativeStickDistanceLocalX,
                                        MAX_INPUTS_PER_DOUBLE_TAP);
                                // A failed add here also ends the method with false.
                                var buttonMaskIndex = (ushort)(virtualGlobalButton.VirtualGlobalButtonIndex + 1);
                            
                                globalSubCommandFullStringForTrace = "";
                                if (!AddHwMacrosToList(ref controllerProfile,
                                    ref macroCounter,
                                    (byte)modeIndex,
                                    ref templGlobalSubCommands,
                                    ref releaseCommands,
                                    ref slotMacroList,
                                    ref currentMacroIndex, 
                                    ref totalMacroSizeError,
                                    condVgpMask: buttonMaskIndex,
                                    sff_AutoMap: autoMapFeatureFlag,
                                    condVgpBtnNameUInt16ToCaptionString: globalSubCommandFullStringForTrace + "(HwToVirtualGamepad)"))
                                {
                                    Tracer.TraceWrite("CompileGamepadHardwareToVirtualGamepad: TotalMacroSizeError!",
                                        false);
                                    return false;
                                }
                            }
                        }
                    }
                }


                // clear left stick
                remap[controllerIndex, modeIndex].Gamepad.LeftStickX = 0;
                // Both sticks' axis codes are cleared and the sticks flag is set, whether or not
                // any stick was converted. No hardware stick remap for this mode survives past
                // this point.
                remap[controllerIndex, modeIndex].Gamepad.LeftStickY = 0;

                // clear right stick
                remap[controllerIndex, modeIndex].Gamepad.RightStickX = 0;
                remap[controllerIndex, modeIndex].Gamepad.RightStickY = 0;

                SetRemapFlagSticks(ref remap[controllerIndex, modeIndex].Gamepad.Flags);
            }

            #endregion

            #region gamepad touchpad to virtual global button

            // The trackpad section runs only when controllerType.IsSteam() is true. The first four
            // entries are trackpad-1 directions and the last is the trackpad-2 click. Each one is
            // turned into a masked digital button unless custom bindings take it over.
            if (controllerType.IsSteam())
            {
                // LEFT_TRACKPAD

                var stmButtonList = new List<GamepadButton>();
                    stmButtonList.Add(GamepadButton.BTN_TRACKPAD_1_UP);
                    stmButtonList.Add(GamepadButton.BTN_TRACKPAD_1_DOWN);
                    stmButtonList.Add(GamepadButton.BTN_TRACKPAD_1_LEFT);
                    stmButtonList.Add(GamepadButton.BTN_TRACKPAD_1_RIGHT);
                    stmButtonList.Add(GamepadButton.BTN_TRACKPAD_2_CLICK);
                    foreach (var availableGamepadButton in stmButtonList)
                   {

                    // An entry is compiled by default. On the main layer, a binding with any
                    // virtual mapping, or one marked unmapped, takes it over.
                    var isPresentInMask = true;
                    var isCustomBindingsPresent = false;
                    var bind = bindingCollection.TryGetValue(availableGamepadButton);
                    if (bind != null)
                    {
                        if (bind.IsAnyActivatorVirtualMappingPresent || bind.IsUnmapped)
                        {
                            isCustomBindingsPresent = true;
                        }
                    }

                    if (!isShift)
                    {
                        if (isCustomBindingsPresent)
                        {
                            isPresentInMask = false;
                        }
                    }
                    else
                    {
                        // On a shift layer, if the analog mode of the trackpad group differs
                        // between the main and shift collections, main-layer custom bindings are
                        // disregarded for that direction.
                        if (availableGamepadButton.IsAnyPhysicalTrackPadDirection())
                        {
                            BaseTouchpadDirectionalGroup trackPadGroup;
                            if (availableGamepadButton.IsPhysicalTrackPad1Direction())
                                trackPadGroup = bindingCollection.Touchpad1DirectionalGroup;
                            else
                                trackPadGroup = bindingCollection.Touchpad2DirectionalGroup;

                            BaseTouchpadDirectionalGroup trackPadGroupShift;
                            if (availableGamepadButton.IsPhysicalTrackPad1Direction())
                                trackPadGroupShift =
                                    bindingCollection.ShiftXBBindingCollections[modeIndex - 1].Touchpad1DirectionalGroup;
                            else
                                trackPadGroupShift =
                                    bindingCollection.ShiftXBBindingCollections[modeIndex - 1].Touchpad2DirectionalGroup;

                            if (trackPadGroup.TouchpadAnalogMode != trackPadGroupShift.TouchpadAnalogMode)
                            {
                                isCustomBindingsPresent = false;
                            }
                        }

                        var isExistKeyBindingForShiftLevel = false;
                        var isExistKeyBindingForShiftLevelDoNotInherit = false;

                        // A shift binding counts when it has its own virtual mapping that is not a
                        // do-not-inherit single key, or when it is unmapped.
                        var shiftBind =
                            bindingCollection.ShiftXBBindingCollections[modeIndex - 1].TryGetValue(
                                availableGamepadButton);
                        if (shiftBind != null)
                        {
                            isExistKeyBindingForShiftLevelDoNotInherit =
                                shiftBind.SingleActivator.IsOneKeyVirtualMappingPresent &&
                                shiftBind.SingleActivator.MappedKey != null &&
                                shiftBind.SingleActivator.MappedKey.IsDoNotInherit;

                            if ((shiftBind.IsAnyActivatorVirtualMappingPresent && !isExistKeyBindingForShiftLevelDoNotInherit) ||
                                shiftBind.IsUnmapped)
                            {
                                isExistKeyBindingForShiftLevel = true;
                            }
                        }

                        // The entry is dropped when it is not do-not-inherit and either the shift
                        // layer or the main layer has custom bindings. A do-not-inherit single key
                        // always keeps it.
                        if (!isExistKeyBindingForShiftLevelDoNotInherit &&
                            ((isExistKeyBindingForShiftLevel) || isCustomBindingsPresent))
                        {
                            isPresentInMask = false;
                        }
                    }

                    // main key and shift key?
                    if (isPresentInMask)
                    {
                        // The four directions map to the virtual D-pad digital buttons. The click
                        // uses a fixed code chosen by IsSteamDeck(). A value of 0 is never left in
                        // place, because every list entry has a case.
                        byte virtualButton = 0;
                        switch (availableGamepadButton)
                        {
                            case GamepadButton.BTN_TRACKPAD_1_UP:
                                virtualButton = GetVirtualGamepadDigitalButton(GamepadButton.BTN_DPAD_UP);
                                break;
                            case GamepadButton.BTN_TRACKPAD_1_DOWN:
                                virtualButton = GetVirtualGamepadDigitalButton(GamepadButton.BTN_DPAD_DOWN);
                                break;
                            case GamepadButton.BTN_TRACKPAD_1_LEFT:
                                virtualButton = GetVirtualGamepadDigitalButton(GamepadButton.BTN_DPAD_LEFT);
                                break;
                            case GamepadButton.BTN_TRACKPAD_1_RIGHT:
                                virtualButton = GetVirtualGamepadDigitalButton(GamepadButton.BTN_DPAD_RIGHT);
                                break;
                            case GamepadButton.BTN_TRACKPAD_2_CLICK:
                                virtualButton = controllerType.IsSteamDeck()
                                    ? (byte)25
                                    : (byte)9;
                                break;
                        }

                        // The click gets the TrackPad2Click button. The directions use their
                        // analog enum.
                        var virtualGlobalPhysicalTouchPadOneFinger = availableGamepadButton == GamepadButton.BTN_TRACKPAD_2_CLICK
                                ? virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex,
                                    controllerMask,
                                    VirtualGlobalAnalogButtonEnum.TrackPad2Click, 30)
                                : virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex,
                                    controllerMask,
                                    GetVirtualGlobalAnalogEnum(availableGamepadButton), 30);

                        // The mask item is built with tilt mode off. The virtual global button is
                        // attached only when the compiled list is non-empty.
                        var maskItems = new MaskItemConditionCollection((MaskItem)null);
                        maskItems[0].GamepadButton = availableGamepadButton;
                        maskItems[0].ControllerFamily = ControllerFamily.Gamepad;
                        maskItems[0].IsTiltMode = false;
                        var maskItemsList = new MaskItemConditionCompilerCollection(maskItems);
                        var maskItemConditionCompilerListFlat = maskItemsList.GetRelevantItemsCollection().ToList();
                        if (maskItemConditionCompilerListFlat.Count > 0)
                        {
                            maskItemConditionCompilerListFlat[0].VirtualGlobalButton.SetVirtualGlobalButton(
                                virtualGlobalPhysicalTouchPadOneFinger);
                        }

                        var controllerTypes = new List<ControllerTypeEnum>() { controllerType };
                        var indexExceptionsList = new List<int>() { 1 << controllerIndex };

                        // The digital press template is built as a non-mask item. Shift changes do
                        // not break it, and 0 is passed as its last argument.
                        var generalCommand = VirtualDigitalButtonPressTemplateWithMask(
                            ref maskItemConditionCompilerListFlat,
                            ref controllerTypes,
                            ref indexExceptionsList,
                            virtualButton,
                            performance,
                            isMaskItem: false,
                            breakOnShiftChange: false,
                            0);

                        // The release is a single zero byte. The macro is added only when the
                        // press commands are non-empty. It uses the caller's featureFlags
                        // unchanged, without 4u.
                        var releaseCommands = new byte[1];
                        if (generalCommand != null && generalCommand.Length > 0)
                        {
                            var buttonMaskIndex = (ushort)(virtualGlobalPhysicalTouchPadOneFinger.VirtualGlobalButtonIndex + 1);

                            globalSubCommandFullStringForTrace = "";
                            if (!AddHwMacrosToList(ref controllerProfile,
                                ref macroCounter,
                                (byte)modeIndex,
                                ref generalCommand,
                                ref releaseCommands,
                                ref slotMacroList,
                                ref currentMacroIndex, 
                                ref totalMacroSizeError,
                                condVgpMask: buttonMaskIndex,
                                sff_AutoMap: featureFlags,
                                condVgpBtnNameUInt16ToCaptionString: globalSubCommandFullStringForTrace + "(HwToVirtualGamepad)"))
                            {
                                Tracer.TraceWrite("CompileGamepadHardwareToVirtualGamepad: TotalMacroSizeError!",
                                    false);
                                return false;
                            }
                        }
                    }
                }

                // RIGHT_TRACKPAD

                var isRightTouchPadConvertToVirtual = false;
                // The trackpad group comes from the main collection on mode 0 and from
                // ShiftXBBindingCollections[modeIndex - 1] otherwise.
                var trackPad =
                    modeIndex == 0
                        ? bindingCollection.Touchpad2DirectionalGroup
                        : bindingCollection.ShiftXBBindingCollections[modeIndex - 1].Touchpad2DirectionalGroup;
                // Conversion needs this layer's analog mode, plus at least one of the main
                // Touchpad2 group's four directions passing TrackPadCheckConvertToVirtual for this
                // mode.
                if (trackPad.TouchpadAnalogMode)
                {
                    if (TrackPadCheckConvertToVirtual(bindingCollection,
                            bindingCollection.Touchpad2DirectionalGroup.UpDirection, modeIndex) ||
                        TrackPadCheckConvertToVirtual(bindingCollection,
                            bindingCollection.Touchpad2DirectionalGroup.DownDirection, modeIndex) ||
                        TrackPadCheckConvertToVirtual(bindingCollection,
                            bindingCollection.Touchpad2DirectionalGroup.LeftDirection, modeIndex) ||
                        TrackPadCheckConvertToVirtual(bindingCollection,
                            bindingCollection.Touchpad2DirectionalGroup.RightDirection, modeIndex))
                    {
                        isRightTouchPadConvertToVirtual = true;
                    }
                }

                if (isRightTouchPadConvertToVirtual)
                {
                    // Trackball mode needs friction enabled, a friction of 100 or less, and a
                    // controller type that supports it. It selects the release builder below.
                    var isTrackballMode = trackPad.IsTrackballFriction &&
                                          trackPad.TrackballFriction <= 100 &&
                                          controllerType.IsTrackballFrictionAvailiable();
                    
                    // The right trackpad is gated by a TrackPad2 virtual global button. It is
                    // traced for every mode, not only the main layer.
                    var virtJoyButtonTrackPad = virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex,
                        controllerMask,
                        VirtualGlobalAnalogButtonEnum.TrackPad2, 30);

                    if (!string.IsNullOrEmpty(traceWriteTag))
                        Tracer.TraceWriteTag(traceWriteTag,
                            $@"    Virtual                           [Main   ]  Virtual   -> " +
                            $@"Gamepad [{controllerType.GetLetter()} {controllerIndex}: RightTrackPad]" +
                            $@" (VGB: {virtJoyButtonTrackPad.VirtualGlobalButtonIndex}) to Virtual RightStick",
                            false);

                    // try to convert into right joystick
                    
                    var relativeStickDistanceBaseX = GetVarGlobalVirtualStickRelativeAxisByCommand(
                        REWASD_MACRO_COMMAND.m_virtual_right_stick_x_abs, 0);
                    var relativeStickDistanceLocalX = GetVarLocalVirtualStickRelativeAxisByCommand(
                        REWASD_MACRO_COMMAND.m_virtual_right_stick_x_abs, 0);
                    var relativeStickDistanceBaseY = GetVarGlobalVirtualStickRelativeAxisByCommand(
                        REWASD_MACRO_COMMAND.m_virtual_right_stick_y_abs, 0);
                    var relativeStickDistanceLocalY = GetVarLocalVirtualStickRelativeAxisByCommand(
                        REWASD_MACRO_COMMAND.m_virtual_right_stick_y_abs, 0);

                    // A blank deflection is filled with the default physical-trackpad curve, so
                    // the trackpad does not use a stick curve from remap.
                    var linearCurve = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
                    XBUtils.SetPhysicalTrackPadCurveDeflectionDefault(ref linearCurve);
                    var deflectionPoints = PrepareDeflectionPointsForCompiler(ref linearCurve);
                    // This reads m_get_right_finger and drives the virtual right stick without
                    // inversion, at scale 100 on both axes. Rotation is read from the main
                    // Touchpad2 group.
                    var generalCommands = VirtualStickPress(
                            controllerType,
                            controllerMask,
                            REWASD_MACRO_COMMAND.m_get_right_finger, 
                            VIRTUAL_RIGHT_STICK_X, 
                            VIRTUAL_RIGHT_STICK_Y,
                            relativeStickDistanceBaseX, 
                            relativeStickDistanceLocalX,
                            relativeStickDistanceBaseY, 
                            relativeStickDistanceLocalY,
                            ref deflectionPoints, false, false, 
                            MAX_INPUTS_PER_DOUBLE_TAP, 
                            performance, 
                            (byte)modeIndex, 
                            scaleFactorX: 100, 
                            scaleFactorY: 100,
                            specialMode: true,
                            rotation: bindingCollection.Touchpad2DirectionalGroup.Rotation,
                            additionalStick: false,
                            additionalStickNativeMode: false, 
                            trackballFrictionPresent: isTrackballMode);
                    // Outside trackball mode, the plain stick release is used. In trackball mode,
                    // the trackball release receives this layer's trackPad group along with the
                    // same axis variables.
                    var releaseCommands = !isTrackballMode
                        ? VirtualStickRelease(
                            VIRTUAL_RIGHT_STICK_X,
                            VIRTUAL_RIGHT_STICK_Y,
                            relativeStickDistanceBaseX, 
                            relativeStickDistanceLocalX,
                            relativeStickDistanceBaseY, 
                            relativeStickDistanceLocalY,
                            MAX_INPUTS_PER_DOUBLE_TAP)
                        : VirtualStickReleaseTrackball(
                            controllerType,
                            controllerMask,
                            REWASD_MACRO_COMMAND.m_get_right_finger,
                            trackPad, 
                            VIRTUAL_RIGHT_STICK_X,
                            VIRTUAL_RIGHT_STICK_Y,
                            relativeStickDistanceBaseX,
                            relativeStickDistanceLocalX,
                            relativeStickDistanceBaseY,
                            relativeStickDistanceLocalY,
                            MAX_INPUTS_PER_DOUBLE_TAP, 
                            performance);
                    
                    var buttonMaskIndex = (ushort)(virtJoyButtonTrackPad.VirtualGlobalButtonIndex + 1);

                    globalSubCommandFullStringForTrace = "";
                    // A failed add for the right trackpad ends the method with false, just as the
                    // sticks do.
                    if (!AddHwMacrosToList(ref controllerProfile, 
                        ref macroCounter,
                        (byte)modeIndex, 
                        ref generalCommands, 
                        ref releaseCommands, 
                        ref slotMacroList,
                        ref currentMacroIndex, 
                        ref totalMacroSizeError,
                        condVgpMask: buttonMaskIndex,
                        sff_AutoMap: featureFlags,
                        condVgpBtnNameUInt16ToCaptionString: globalSubCommandFullStringForTrace + "(HwToVirtualGamepad)"))
                    {
                        Tracer.TraceWrite("CompileGamepadHardwareToVirtualGamepad: TotalMacroSizeError!", false);
                        return false;
                    }
                }
            }

            #endregion

            #region Sony DualShock4/DualSense touchpad to virtual global button

            // The rest of the method runs only on the main layer. Each of these sections loops
            // over all layerTotal layers itself.
            if (modeIndex == 0)
            {
                // This block applies only when the profile's virtual type is one of the two
                // compared here and the hardware has a touchpad of the tested kinds. Layers with
                // an unmapped touchpad are collected, and any other layer turns on
                // isUseTouchPadInMacroExist.
                var isSonyVirtualDs4 = controllerProfile.VirtualType == (byte)VirtualGamepadType.SonyDualshock4 ||
                                       controllerProfile.VirtualType == (byte)VirtualGamepadType.DualSense;
                var isUseTouchPadInMacroExist = false;
                var unmappedTouchPadIndexesList = new List<int>();
                if (isSonyVirtualDs4 && (controllerType.IsGamepadWithSonyTouchpad() ||
                                         controllerType.IsEngineControllerWithTouchpad()))
                {
                    // Layer 0 is checked as a main layer and every other layer as a shift layer.
                    for (var layerIndex = 0; layerIndex < layerTotal; layerIndex++)
                    {
                        if (IsSonyTouchpadUnmapped(bindingCollection, layerIndex != 0, layerIndex))
                        {
                            unmappedTouchPadIndexesList.Add(layerIndex);
                        }
                        else
                        {
                            isUseTouchPadInMacroExist = true;
                        }
                    }
                }

                // One-finger and two-finger touch each get a press/release pair and their own
                // virtual global button. A null button is traced. A pair is added only for a
                // non-null, valid button. An add failure is only traced.
                if (isSonyVirtualDs4 && isUseTouchPadInMacroExist)
                {
                    // virtual touch: one finger
                    var generalCommands = SonyPhysicalTouchpadToVirtualOneFingerPress(layerTotal,
                            controllerMask, unmappedTouchPadIndexesList, performance);
                        var releaseCommands = SonyPhysicalTouchpadToVirtualOneFingerRelease(controllerMask);
                
                        var virtJoyButtonPhysicalTouchOneFinger = virtualGlobalButtons.GetVirtualGlobalButton(
                            ref currentVirtualGlobalButtonIndex, controllerMask,
                            VirtualGlobalAnalogButtonEnum.PhysicalTouchOneFinger, 30, false);
                        if (virtJoyButtonPhysicalTouchOneFinger == null)
                        {
                            Tracer.TraceWrite(
                                $@"CompileGamepadHardwareToVirtualGamepad: map DS4/DualSense physical touchpad finger to virtual touchpad failed. " +
                                $@"Gamepad [{controllerType.GetLetter()} {controllerIndex}: OneFinger]", false);
                        }

                        if (virtJoyButtonPhysicalTouchOneFinger != null && virtJoyButtonPhysicalTouchOneFinger.IsValid())
                        {
                            var buttonMaskIndex = (ushort)(virtJoyButtonPhysicalTouchOneFinger.VirtualGlobalButtonIndex + 1);
                            globalSubCommandFullStringForTrace = "";
                            if (!AddHwMacrosToList(ref controllerProfile, ref macroCounter, (byte)modeIndex,
                                ref generalCommands, ref releaseCommands, ref slotMacroList, ref currentMacroIndex,
                                ref totalMacroSizeError,
                                condVgpMask: buttonMaskIndex, 
                                sff_AutoMap: featureFlags,
                                condVgpBtnNameUInt16ToCaptionString: globalSubCommandFullStringForTrace + "(HwToVirtualGamepad)"))
                            {
                                Tracer.TraceWrite("CompileGamepadHardwareToVirtualGamepad: TotalMacroSizeError!",
                                    false);
                            }
                        }

                        // virtual touch: two finger
                        generalCommands = SonyPhysicalTouchpadToVirtualTwoFingersPress(
                            layerTotal,
                            controllerMask, unmappedTouchPadIndexesList, performance);
                        releaseCommands = SonyPhysicalTouchpadToVirtualTwoFingersRelease(controllerMask);

                        var virtJoyButtonPhysicalTouchTwoFinger = virtualGlobalButtons.GetVirtualGlobalButton(
                            ref currentVirtualGlobalButtonIndex, controllerMask,
                            VirtualGlobalAnalogButtonEnum.PhysicalTouchTwoFingers, 30, false);
                        if (virtJoyButtonPhysicalTouchTwoFinger == null)
                        {
                            Tracer.TraceWrite(
                                $@"CompileGamepadHardwareToVirtualGamepad: map DS4/DualSense physical touchpad fingers to virtual touchpad failed. " +
                                $@"Gamepad [{controllerType.GetLetter()} {controllerIndex}: TwoFingers]", false);
                        }

                        if (virtJoyButtonPhysicalTouchTwoFinger != null &&
                            virtJoyButtonPhysicalTouchTwoFinger.IsValid())
                        {
                            var buttonMaskIndex = (ushort)(virtJoyButtonPhysicalTouchTwoFinger.VirtualGlobalButtonIndex + 1);
                            globalSubCommandFullStringForTrace = "";
                            if (!AddHwMacrosToList(ref controllerProfile, ref macroCounter, (byte)modeIndex,
                                ref generalCommands, ref releaseCommands, ref slotMacroList, ref currentMacroIndex,
                                ref totalMacroSizeError,
                                condVgpMask: buttonMaskIndex, 
                                sff_AutoMap: featureFlags,
                                condVgpBtnNameUInt16ToCaptionString: globalSubCommandFullStringForTrace + "(HwToVirtualGamepad)"))
                            {
                                Tracer.TraceWrite("CompileGamepadHardwareToVirtualGamepad: TotalMacroSizeError!",
                                    false);
                            }
                        }
                }

                // This uses IsFlydigi(), not the IsFlydigiApex2() used for native mode. Gyro
                // compilation is skipped when it is true.
                var isFlydigiApex2Controller = controllerType.IsFlydigi();
                
                // Gyro/accelerometer input is forwarded only for the three virtual types compared
                // here. The hardware must report gyro or accel, or be IsSonyDS3().
                if (controllerProfile.VirtualType == (byte)reWASDCommon.Infrastructure.Enums.VirtualGamepadType.SonyDualshock4 ||
                    controllerProfile.VirtualType == (byte)reWASDCommon.Infrastructure.Enums.VirtualGamepadType.DualSense ||
                    controllerProfile.VirtualType == (byte)reWASDCommon.Infrastructure.Enums.VirtualGamepadType.NintendoSwitchPro)
                {
                    if (controllerGyroOrAccelPresent || controllerType.IsSonyDS3())
                    {
                        // gyro or accelerometer exist
                        if (!isFlydigiApex2Controller)
                        {
                            var unmappedGyroAccelIndexesList = new List<int>();
                            var isUseGyroAccelInMacroExist = false;
                            // Layers where the gyro/accel is unmapped are collected. Any other
                            // layer means the macro is needed.
                            for (var layerIndex = 0; layerIndex < layerTotal; layerIndex++)
                            {
                                if (IsGyroAccelUnmapped(controllerType, bindingCollection, isAdvancedMappingFeatureUnlocked,
                                        layerIndex != 0, layerIndex))
                                {
                                    unmappedGyroAccelIndexesList.Add(layerIndex);
                                }
                                else
                                {
                                    isUseGyroAccelInMacroExist = true;
                                }
                            }

                            // For IsSonyDS3() hardware, the macro is kept only when the virtual
                            // type is the last of the three compared above.
                            if (controllerType.IsSonyDS3() && controllerProfile.VirtualType != (byte)reWASDCommon.Infrastructure.Enums.VirtualGamepadType.NintendoSwitchPro)
                            {
                                isUseGyroAccelInMacroExist = false;
                            }
                            
                            if (isUseGyroAccelInMacroExist)
                            {
                                // The gyro macro is inserted as an unconditional code block, with
                                // mode 0 and condition 0. Its release is the single byte 4. An add
                                // failure is only traced.
                                var generalCommands = VirtualGyroPress(layerTotal, controllerMask, unmappedGyroAccelIndexesList, performance);
                                var releaseCommands = new byte[] { 4 };
                                
                                globalSubCommandFullStringForTrace = "";
                                if (!AddHwMacrosToList(ref controllerProfile,
                                    ref macroCounter,
                                    0,
                                    ref generalCommands,
                                    ref releaseCommands,
                                    ref slotMacroList,
                                    ref currentMacroIndex, 
                                    ref totalMacroSizeError,
                                    condVgpMask: 0,
                                    sff_AutoMap: featureFlags,
                                    isCodeBlockTobeInsert: true, // conditional execution OFF
                                    condVgpBtnNameUInt16ToCaptionString: globalSubCommandFullStringForTrace + "(HwToVirtualGamepad)"))
                                {
                                    Tracer.TraceWrite("CompileGamepadHardwareToVirtualGamepad: TotalMacroSizeError!",
                                        false);
                                }
                            }
                        }
                    }
                }

                // Rumble is compiled when the hardware has main rumble motors or is any engine
                // controller. Without the advanced feature, non-default main vibration settings
                // set needAdvancedMappingFeature, and null is passed in place of all four
                // vibration settings.
                if (controllerMotorRumbleMotorPresent || controllerType.IsAnyEngineController())
                {
                    if (!isAdvancedMappingFeatureUnlocked)
                    {
                        if (!bindingCollection.GamepadVibrationMainLeft.IsDefault() ||
                            !bindingCollection.GamepadVibrationMainRight.IsDefault())
                        {
                            needAdvancedMappingFeature = true;
                        }
                    }

                    // The two main-motor pairs differ only in their first two byte codes. Each is
                    // added as an unconditional code block, and only when both its press and
                    // release arrays are non-null.
                    var templHwSubCommands = VirtualMotorPress(virtualGamepadType, 
                        controllerTriggerRumbleMotorPresent,
                        (ushort)(1 << controllerIndex),
                        (byte)54,
                        (byte)84,
                        (byte)103,
                        (byte)104,
                        performance,
                        isAdvancedMappingFeatureUnlocked
                            ? bindingCollection.GamepadVibrationMainLeft
                            : null, isAdvancedMappingFeatureUnlocked
                            ? bindingCollection.GamepadVibrationMainRight
                            : null,
                        isAdvancedMappingFeatureUnlocked
                            ? bindingCollection.GamepadVibrationTriggerLeft
                            : null, isAdvancedMappingFeatureUnlocked
                            ? bindingCollection.GamepadVibrationTriggerRight
                            : null);
                    var releaseHwCommands = VirtualMotorRelease(virtualGamepadType,
                        controllerTriggerRumbleMotorPresent,
                        (ushort)(1 << controllerIndex),
                        (byte)54,
                        (byte)80,
                        isAdvancedMappingFeatureUnlocked
                        ? bindingCollection.GamepadVibrationMainLeft
                        : null, isAdvancedMappingFeatureUnlocked
                        ? bindingCollection.GamepadVibrationMainRight
                        : null,
                        isAdvancedMappingFeatureUnlocked
                            ? bindingCollection.GamepadVibrationTriggerLeft
                            : null, isAdvancedMappingFeatureUnlocked
                            ? bindingCollection.GamepadVibrationTriggerRight
                            : null);
                    // template 202
                    if (templHwSubCommands != null && releaseHwCommands != null)
                    {
                        globalSubCommandFullStringForTrace = "";
                        if (!AddHwMacrosToList(ref controllerProfile, ref macroCounter,
                            modeIndex, ref templHwSubCommands, ref releaseHwCommands, ref slotMacroList,
                            ref currentMacroIndex, ref totalMacroSizeError,
                            // conditional execution OFF
                            isCodeBlockTobeInsert: true,
                            sff_AutoMap: featureFlags,
                            condVgpBtnNameUInt16ToCaptionString: globalSubCommandFullStringForTrace + "(HwToVirtualGamepad)"))
                        {
                            Tracer.TraceWrite("CompileGamepadHardwareToVirtualGamepad: TotalMacroSizeError!", false);
                        }
                    }

                    templHwSubCommands = VirtualMotorPress(virtualGamepadType, 
                        controllerTriggerRumbleMotorPresent,
                        (ushort)(1 << controllerIndex),
                        (byte)55,
                        (byte)85,
                        (byte)103,
                        (byte)104,
                        performance,
                        isAdvancedMappingFeatureUnlocked
                            ? bindingCollection.GamepadVibrationMainLeft
                            : null, isAdvancedMappingFeatureUnlocked
                            ? bindingCollection.GamepadVibrationMainRight
                            : null,
                        isAdvancedMappingFeatureUnlocked
                            ? bindingCollection.GamepadVibrationTriggerLeft
                            : null, isAdvancedMappingFeatureUnlocked
                            ? bindingCollection.GamepadVibrationTriggerRight
                            : null);
                    releaseHwCommands = VirtualMotorRelease(virtualGamepadType,
                        controllerTriggerRumbleMotorPresent,
                        (ushort)(1 << controllerIndex),
                        (byte)55,
                        (byte)81,
                        isAdvancedMappingFeatureUnlocked
                        ? bindingCollection.GamepadVibrationMainLeft
                        : null, isAdvancedMappingFeatureUnlocked
                        ? bindingCollection.GamepadVibrationMainRight
                        : null,
                        isAdvancedMappingFeatureUnlocked
                            ? bindingCollection.GamepadVibrationTriggerLeft
                            : null, isAdvancedMappingFeatureUnlocked
                            ? bindingCollection.GamepadVibrationTriggerRight
                            : null);
                    // template 202
                    if (templHwSubCommands != null && releaseHwCommands != null)
                    {
                        globalSubCommandFullStringForTrace = "";
                        if (!AddHwMacrosToList(ref controllerProfile, ref macroCounter,
                            modeIndex, ref templHwSubCommands, ref releaseHwCommands, ref slotMacroList,
                            ref currentMacroIndex, ref totalMacroSizeError,
                            // conditional execution OFF
                            isCodeBlockTobeInsert: true,
                            sff_AutoMap: featureFlags,
                            condVgpBtnNameUInt16ToCaptionString: globalSubCommandFullStringForTrace + "(HwToVirtualGamepad)"))
                        {
                            Tracer.TraceWrite("CompileGamepadHardwareToVirtualGamepad: TotalMacroSizeError!", false);
                        }
                    }
                }

                // Trigger rumble follows the same pattern. It is compiled when the hardware has
                // trigger motors or the virtual type is the one compared here. Non-default trigger
                // vibration without the feature also sets needAdvancedMappingFeature.
                if (controllerTriggerRumbleMotorPresent || virtualGamepadType == VirtualGamepadType.XboxOneBT)
                {
                    if (!isAdvancedMappingFeatureUnlocked)
                    {
                        if (!bindingCollection.GamepadVibrationTriggerLeft.IsDefault() ||
                            !bindingCollection.GamepadVibrationTriggerRight.IsDefault())
                        {
                            needAdvancedMappingFeature = true;
                        }
                    }
                    var templHwSubCommands = VirtualMotorPress(virtualGamepadType, 
                        controllerTriggerRumbleMotorPresent,
                        (ushort)(1 << controllerIndex),
                        (byte)56,
                        (byte)86,
                        (byte)103,
                        (byte)104,
                        performance,
                        isAdvancedMappingFeatureUnlocked
                            ? bindingCollection.GamepadVibrationMainLeft
                            : null, isAdvancedMappingFeatureUnlocked
                            ? bindingCollection.GamepadVibrationMainRight
                            : null,
                        isAdvancedMappingFeatureUnlocked
                            ? bindingCollection.GamepadVibrationTriggerLeft
                            : null, isAdvancedMappingFeatureUnlocked
                            ? bindingCollection.GamepadVibrationTriggerRight
                            : null);
                    var releaseHwCommands = VirtualMotorRelease(virtualGamepadType,
                        controllerTriggerRumbleMotorPresent,
                        (ushort)(1 << controllerIndex),
                        (byte)56,
                        (byte)82,
                        isAdvancedMappingFeatureUnlocked
                            ? bindingCollection.GamepadVibrationMainLeft
                            : null, isAdvancedMappingFeatureUnlocked
                            ? bindingCollection.GamepadVibrationMainRight
                            : null,
                        isAdvancedMappingFeatureUnlocked
                            ? bindingCollection.GamepadVibrationTriggerLeft
                            : null, isAdvancedMappingFeatureUnlocked
                            ? bindingCollection.GamepadVibrationTriggerRight
                            : null);
                    // template 202
                    if (templHwSubCommands != null && releaseHwCommands != null)
                    {
                        globalSubCommandFullStringForTrace = "";
                        if (!AddHwMacrosToList(ref controllerProfile, ref macroCounter,
                            modeIndex, ref templHwSubCommands, ref releaseHwCommands, ref slotMacroList,
                            ref currentMacroIndex, ref totalMacroSizeError,
                            // conditional execution OFF
                            isCodeBlockTobeInsert: true,
                            sff_AutoMap: featureFlags,
                            condVgpBtnNameUInt16ToCaptionString: globalSubCommandFullStringForTrace + "(HwToVirtualGamepad)"))
                        {
                            Tracer.TraceWrite("CompileGamepadHardwareToVirtualGamepad: TotalMacroSizeError!",
                                false);
                        }
                    }

                    // The second trigger pair uses its own byte codes and the same null checks.
                    // Add failures are only traced.
                    templHwSubCommands = VirtualMotorPress(virtualGamepadType, 
                        controllerTriggerRumbleMotorPresent,
                        (ushort)(1 << controllerIndex),
                        (byte)57,
                        (byte)87,
                        (byte)103,
                        (byte)104,
                        performance,
                        isAdvancedMappingFeatureUnlocked
                            ? bindingCollection.GamepadVibrationMainLeft
                            : null, isAdvancedMappingFeatureUnlocked
                            ? bindingCollection.GamepadVibrationMainRight
                            : null,
                        isAdvancedMappingFeatureUnlocked
                            ? bindingCollection.GamepadVibrationTriggerLeft
                            : null, isAdvancedMappingFeatureUnlocked
                            ? bindingCollection.GamepadVibrationTriggerRight
                            : null);
                    releaseHwCommands = VirtualMotorRelease(virtualGamepadType,
                        controllerTriggerRumbleMotorPresent,
                        (ushort)(1 << controllerIndex),
                        (byte)57,
                        (byte)83, 
                        isAdvancedMappingFeatureUnlocked
                            ? bindingCollection.GamepadVibrationMainLeft
                            : null, isAdvancedMappingFeatureUnlocked
                            ? bindingCollection.GamepadVibrationMainRight
                            : null,
                        isAdvancedMappingFeatureUnlocked
                            ? bindingCollection.GamepadVibrationTriggerLeft
                            : null, isAdvancedMappingFeatureUnlocked
                            ? bindingCollection.GamepadVibrationTriggerRight
                            : null);
                    // template 202
                    if (templHwSubCommands != null && releaseHwCommands != null)
                    {
                        globalSubCommandFullStringForTrace = "";
                        if (!AddHwMacrosToList(ref controllerProfile, ref macroCounter,
                            modeIndex, ref templHwSubCommands, ref releaseHwCommands, ref slotMacroList,
                            ref currentMacroIndex, ref totalMacroSizeError,
                            // conditional execution OFF
                            isCodeBlockTobeInsert: true,
                            sff_AutoMap: featureFlags,
                            condVgpBtnNameUInt16ToCaptionString: globalSubCommandFullStringForTrace + "(HwToVirtualGamepad)"))
                        {
                            Tracer.TraceWrite("CompileGamepadHardwareToVirtualGamepad: TotalMacroSizeError!",
                                false);
                        }
                    }
                }
            }

            #endregion

            // The method reaches true even if touchpad, gyro or rumble macros failed to add,
            // because those failures are only traced.
            return true;
        }
    }
}
