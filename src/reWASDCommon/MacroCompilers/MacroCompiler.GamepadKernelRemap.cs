/*
 * Builds a gamepad's kernel remap tables, one per layer, from its binding collections.
 * PrepareGamepadHardwareProfileMap checks the request and has PrepareGamepadKernelRemap fill one
 * blank table from the main layer. It throws that table away when it holds hardware mapping the
 * licence does not allow, then clones it into each layer slot of the remap array. On radial menu
 * layers, PrepareGamepadRadialMenuShiftKernelRemap adds further unmapping to the clone.
 * GetGamepadHardwareRemap and ApplyGamepadHardwareRemap turn buttons into slot indexes and codes
 * for both passes. Results come back through ref flags that are only ever set, never cleared, so
 * they build up across calls.
 */
#region Using directives

using JalraLia.NET.Common.Utils;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XB;
using XBEliteWPF.Services.Interfaces;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtilModel;
#endregion

namespace reWASDCommon.MacroCompilers
{
    public static partial class MacroCompiler
    {


        /// <summary>
        /// Fills newKernelRemap from the main layer's bindings in a fixed order: per-button unmap
        /// and remap, trigger deadzones, stick unmapping, stick swap and inversion, stick
        /// deadzones, stick curves, motor scaling, touchpad, and last the table's Buttons, Sticks
        /// and Triggers flags. Each feature is written only when isAdvancedMappingFeatureUnlocked
        /// or a controller-type check allows it. Otherwise skippedAdvancedMapping is set, and the
        /// table entry is left as it was or reset to default. The ref outputs are only ORed or set
        /// to true.
        /// </summary>
        private static void PrepareGamepadKernelRemap(ref BelsaZo.JALRALIA_KERNEL_REMAP newKernelRemap, MainXBBindingCollection bindings, ControllerTypeEnum controllerType, byte controllerIndex, ref bool hwMappingWithoutUnmappingPresent, ref bool unmappingPresent, ref bool skippedAdvancedMapping, ref uint featureFlags, bool controllerTriggerRumbleMotorPresent, bool compileGamepadHardwareToVirtualGamepad, bool isAdvancedMappingFeatureUnlocked = false, string traceWriteTag = "")
        {
            // Bit ORed into the profile-wide featureFlags, and into the affected binding's
            // FeatureFlags, whenever a hardware-level change is written. Nothing in this method
            // clears it.
            const uint AdvancedActionsPresentFlag = 4u;

            // Per-category results gathered over the whole method. At the end they decide the
            // Buttons, Sticks and Triggers table flags and feed the two ref summaries, which keep
            // unmapping apart from hardware remapping.
            bool unmappingButtons = false;
            bool hwMappingButtons = false;
            bool hwMappingStickAxis = false;
            bool unmappingStickAxis = false;
            bool hwMappingTriggers = false;
            bool unmappingTriggers = false;
            bool unmapSonyTouchpad = false;

            foreach (XBBinding binding in bindings)
            {
                // Trace label for this source button. It is built only when tracing is on, so the
                // description lookup is skipped otherwise.
                var btnName = "";
                if (!string.IsNullOrEmpty(traceWriteTag))
                {
                    btnName = $"Gamepad [{controllerType.GetLetter()} {controllerIndex}: {GetGamepadButtonDescriptionForTrace(binding.GamepadButton, controllerType, false)}] ";
                }
                // A binding remapped to Unmapped gets code 0 in its hardware slot. With the
                // feature unlocked, the bit is set here before it is known whether the slot write
                // succeeds.
                if (Equals(binding.RemapedTo, GamepadButtonDescription.Unmapped))
                {
                    if (isAdvancedMappingFeatureUnlocked)
                    {
                        featureFlags |= AdvancedActionsPresentFlag;
                        binding.FeatureFlags |= AdvancedActionsPresentFlag;
                    }

                    // False when the controller type has no slot for this button. The binding then
                    // stays out of the trace and out of the button and trigger flags.
                    if (ApplyGamepadHardwareRemap(ref newKernelRemap, binding.GamepadButton, 0, controllerType))
                    {
                        if (controllerType.IsAllowedHardwareMappingWithoutAdvancedFeature() || isAdvancedMappingFeatureUnlocked)
                        {
                            featureFlags |= AdvancedActionsPresentFlag;
                            binding.FeatureFlags |= AdvancedActionsPresentFlag;
                        }
                        if (!string.IsNullOrEmpty(traceWriteTag))
                        {
                            Tracer.TraceWriteTag(traceWriteTag, $"    Unmap                             [Main   ]  Unmap     -> {btnName}", false);
                        }
                        unmappingButtons = true;

                        // Unmapping a trigger also zeroes its analog trigger entry and one more
                        // button slot, 26 for the left and 27 for the right, besides the button's
                        // own slot. It also marks triggers as unmapped.
                        if (binding.GamepadButton == GamepadButton.BTN_LEFT_TRIGGER)
                        {
                            newKernelRemap.Gamepad.LeftTrigger = 0;
                            unmappingTriggers = true;
                            newKernelRemap.Gamepad.Buttons[26] = 0;
                        }
                        else if (binding.GamepadButton == GamepadButton.BTN_RIGHT_TRIGGER)
                        {
                            newKernelRemap.Gamepad.RightTrigger = 0;
                            unmappingTriggers = true;
                            newKernelRemap.Gamepad.Buttons[27] = 0;
                        }
                    }
                }
                // Checked independently of the Unmapped branch above. A paddle passes only when
                // IsPaddleRemaped is true for its description and target; any other button passes
                // on IsRemaped alone.
                if (binding.RemapedTo != null && binding.IsRemaped)
                {
                    if (!XBUtils.IsPaddle(binding.GamepadButtonDescription) || XBEliteWPF.Utils.XBUtilModel.XBUtils.IsPaddleRemaped(binding.GamepadButtonDescription, binding.RemapedTo))
                    {
                        // Both lookups must succeed. GetGamepadHardwareRemap gives the target's
                        // code (slot index plus one), and ApplyGamepadHardwareRemap stores it, cut
                        // to a byte, in the source's slot. If the target has no slot nothing is
                        // written; if only the source has none, the code is computed but dropped.
                        var hwButtonCode = 0;
                        if (GetGamepadHardwareRemap(binding.RemapedTo.Button, ref hwButtonCode, controllerType)
                                && ApplyGamepadHardwareRemap(ref newKernelRemap, binding.GamepadButton, (byte)hwButtonCode, controllerType))
                        {
                            if (controllerType.IsAllowedHardwareMappingWithoutAdvancedFeature() || isAdvancedMappingFeatureUnlocked)
                            {
                                featureFlags |= AdvancedActionsPresentFlag;
                                binding.FeatureFlags |= AdvancedActionsPresentFlag;
                            }
                            if (!string.IsNullOrEmpty(traceWriteTag))
                            {
                                // The trace names the target button, looked up the same way as the
                                // source label.
                                var bindingMapDescription = GetGamepadButtonDescriptionForTrace(binding.RemapedTo.Button, controllerType, false);
                                Tracer.TraceWriteTag(traceWriteTag, $"    Remap                             [Main   ]  Remap     -> {btnName}to {bindingMapDescription}", false);
                            }
                            hwMappingButtons = true;

                            // For a left-trigger source, the analog entry is cleared, then set to
                            // 34 only if the target code's low byte is 34 or 28. Any other target
                            // leaves it 0. Example: target code 28 gives LeftTrigger 34; target
                            // code 5 gives 0.
                            if (binding.GamepadButton == GamepadButton.BTN_LEFT_TRIGGER)
                            {
                                newKernelRemap.Gamepad.LeftTrigger = 0;
                                hwMappingTriggers = true;

                                switch (hwButtonCode & 0xFF)
                                {
                                    case 34:
                                    case 28:
                                        {
                                            newKernelRemap.Gamepad.LeftTrigger = 34;
                                            break;
                                        }
                                }
                            }
                            else if (binding.GamepadButton == GamepadButton.BTN_RIGHT_TRIGGER)
                            {
                                // Same rule for the right trigger, with 33 or 27 giving
                                // RightTrigger 33 and anything else leaving 0.
                                newKernelRemap.Gamepad.RightTrigger = 0;
                                hwMappingTriggers = true;

                                switch (hwButtonCode & 0xFF)
                                {
                                    case 33:
                                    case 27:
                                        {
                                            newKernelRemap.Gamepad.RightTrigger = 33;
                                            break;
                                        }
                                }
                            }

                            // Whatever the source button, a target code of 27, 28, 33 or 34 also
                            // counts as trigger mapping, so a plain button mapped onto one of them
                            // raises the Triggers flag. The & 0xFF compares the same low byte that
                            // the byte cast stored.
                            switch (hwButtonCode & 0xFF)
                            {
                                case 33:
                                case 34:
                                case 27:
                                case 28:
                                    {
                                        hwMappingTriggers = true;
                                        break;
                                    }
                            }
                        }
                    }
                }
            }

            // Hardware trigger deadzones write no table field here. With the feature unlocked they
            // only set the bit and mark trigger mapping so the Triggers flag is raised; otherwise
            // they are reported as skipped.
            if (bindings.IsHardwareDeadzoneLeftTrigger || bindings.IsHardwareDeadzoneRightTrigger)
            {
                if (isAdvancedMappingFeatureUnlocked)
                {
                    featureFlags |= AdvancedActionsPresentFlag;
                    hwMappingTriggers = true;
                }
                else
                {
                    skippedAdvancedMapping = true;
                }
            }
            // Unmapping a whole stick zeroes both of its axis entries. It is allowed with the
            // feature unlocked or for controller types accepted by the check beside it, even where
            // IsAllowedHardwareMappingWithoutAdvancedFeature is false.
            if (bindings.LeftStickDirectionalGroup.IsUnmapped)
            {
                if (isAdvancedMappingFeatureUnlocked || controllerType.IsAnySteam())
                {
                    featureFlags |= AdvancedActionsPresentFlag;
                    newKernelRemap.Gamepad.LeftStickX = 0;
                    newKernelRemap.Gamepad.LeftStickY = 0;
                    unmappingStickAxis = true;
                    if (!string.IsNullOrEmpty(traceWriteTag))
                    {
                        Tracer.TraceWriteTag(traceWriteTag, $"    Unmap                             [Main   ]  Unmap     -> Gamepad [{controllerType.GetLetter()} {controllerIndex}] LeftStickX axis unmapped", false);
                        Tracer.TraceWriteTag(traceWriteTag, $"    Unmap                             [Main   ]  Unmap     -> Gamepad [{controllerType.GetLetter()} {controllerIndex}] LeftStickY axis unmapped", false);
                    }
                }
                else
                {
                    skippedAdvancedMapping = true;
                }
            }
            // Same rule as the left stick, applied to the right stick's two axis entries.
            if (bindings.RightStickDirectionalGroup.IsUnmapped)
            {
                if (isAdvancedMappingFeatureUnlocked || controllerType.IsAnySteam())
                {
                    featureFlags |= AdvancedActionsPresentFlag;
                    newKernelRemap.Gamepad.RightStickX = 0;
                    newKernelRemap.Gamepad.RightStickY = 0;
                    unmappingStickAxis = true;
                    if (!string.IsNullOrEmpty(traceWriteTag))
                    {
                        Tracer.TraceWriteTag(traceWriteTag, $"    Unmap                             [Main   ]  Unmap     -> Gamepad [{controllerType.GetLetter()} {controllerIndex}] RightStickX axis unmapped", false);
                        Tracer.TraceWriteTag(traceWriteTag, $"    Unmap                             [Main   ]  Unmap     -> Gamepad [{controllerType.GetLetter()} {controllerIndex}] RightStickY axis unmapped", false);
                    }
                }
                else
                {
                    skippedAdvancedMapping = true;
                }
            }
            // Swap and inversion share one gate: the controller type must allow hardware mapping
            // without the feature, or the feature must be unlocked, else the whole group is
            // skipped. Swapping a stick has a stricter second gate in its else-if branch;
            // inversion alone does not.
            if (bindings.IsLeftStickSwapped || bindings.IsRightStickSwapped || bindings.IsLeftStickXInverted || bindings.IsRightStickXInverted || bindings.IsLeftStickYInverted || bindings.IsRightStickYInverted)
            {
                if (controllerType.IsAllowedHardwareMappingWithoutAdvancedFeature() || isAdvancedMappingFeatureUnlocked)
                {
                    featureFlags |= AdvancedActionsPresentFlag;
                    // Unswapped left stick: an inverted X writes code 39 and an inverted Y writes
                    // 40; a non-inverted axis keeps its existing entry. hwMappingStickAxis is set
                    // even when neither axis is inverted, for example when only the right stick is
                    // swapped.
                    if (!bindings.IsLeftStickSwapped)
                    {
                        if (bindings.IsLeftStickXInverted)
                        {
                            newKernelRemap.Gamepad.LeftStickX = 39;
                            if (!string.IsNullOrEmpty(traceWriteTag))
                            {
                                Tracer.TraceWriteTag(traceWriteTag, $"    Remap                             [Main   ]  Remap     -> Gamepad [{controllerType.GetLetter()} {controllerIndex}] LeftStickX axis inverted", false);
                            }
                        }
                        if (bindings.IsLeftStickYInverted)
                        {
                            newKernelRemap.Gamepad.LeftStickY = 40;
                            if (!string.IsNullOrEmpty(traceWriteTag))
                            {
                                Tracer.TraceWriteTag(traceWriteTag, $"    Remap                             [Main   ]  Remap     -> Gamepad [{controllerType.GetLetter()} {controllerIndex}] LeftStickY axis inverted", false);
                            }
                        }
                        hwMappingStickAxis = true;
                    }
                    else if (isAdvancedMappingFeatureUnlocked || controllerType.IsXboxEliteOrOne())
                    {
                        // Swapped left stick: the axis entries take 37 and 38, replaced by 41 and
                        // 42 for an inverted axis, and the trace lines gain " and inverted".
                        // Example: swapped with Y inverted gives LeftStickX 37 and LeftStickY 42.
                        newKernelRemap.Gamepad.LeftStickX = 37;
                        newKernelRemap.Gamepad.LeftStickY = 38;
                        var lx = $"    Remap                             [Main   ]  Remap     -> Gamepad [{controllerType.GetLetter()} {controllerIndex}] LeftStickX axis swapped";
                        var ly = $"    Remap                             [Main   ]  Remap     -> Gamepad [{controllerType.GetLetter()} {controllerIndex}] LeftStickY axis swapped";
                        if (bindings.IsLeftStickXInverted)
                        {
                            newKernelRemap.Gamepad.LeftStickX = 41;
                            lx += " and inverted";
                        }
                        if (bindings.IsLeftStickYInverted)
                        {
                            newKernelRemap.Gamepad.LeftStickY = 42;
                            ly += " and inverted";
                        }
                        if (!string.IsNullOrEmpty(traceWriteTag))
                        {
                            Tracer.TraceWriteTag(traceWriteTag, lx, false);
                            Tracer.TraceWriteTag(traceWriteTag, ly, false);
                        }
                        hwMappingStickAxis = true;
                    }
                    else
                    {
                        // Swap requested but this type fails the stricter gate: the left stick
                        // entries stay as they were, and the right stick is still processed below.
                        skippedAdvancedMapping = true;
                    }

                    // Right stick, unswapped: inversion writes 41 and 42, the same numbers the
                    // left stick uses when swapped and inverted.
                    if (!bindings.IsRightStickSwapped)
                    {
                        if (bindings.IsRightStickXInverted)
                        {
                            newKernelRemap.Gamepad.RightStickX = 41;
                            if (!string.IsNullOrEmpty(traceWriteTag))
                            {
                                Tracer.TraceWriteTag(traceWriteTag, $"    Remap                             [Main   ]  Remap     -> Gamepad [{controllerType.GetLetter()} {controllerIndex}] RightStickX axis inverted", false);
                            }
                        }
                        if (bindings.IsRightStickYInverted)
                        {
                            newKernelRemap.Gamepad.RightStickY = 42;
                            if (!string.IsNullOrEmpty(traceWriteTag))
                            {
                                Tracer.TraceWriteTag(traceWriteTag, $"    Remap                             [Main   ]  Remap     -> Gamepad [{controllerType.GetLetter()} {controllerIndex}] RightStickY axis inverted", false);
                            }
                        }
                        // Set for the unswapped right stick even with no inversion, as on the
                        // left.
                        hwMappingStickAxis = true;
                    }
                    else if (isAdvancedMappingFeatureUnlocked || controllerType.IsXboxEliteOrOne())
                    {
                        // Swapped right stick: 35 and 36, or 39 and 40 for an inverted axis.
                        // Example: swapped with X inverted gives RightStickX 39 and RightStickY
                        // 36.
                        newKernelRemap.Gamepad.RightStickX = 35;
                        newKernelRemap.Gamepad.RightStickY = 36;
                        var rx = $"    Remap                             [Main   ]  Remap     -> Gamepad [{controllerType.GetLetter()} {controllerIndex}] RightStickX axis swapped";
                        var ry = $"    Remap                             [Main   ]  Remap     -> Gamepad [{controllerType.GetLetter()} {controllerIndex}] RightStickY axis swapped";

                        if (bindings.IsRightStickXInverted)
                        {
                            newKernelRemap.Gamepad.RightStickX = 39;
                            rx += " and inverted";
                        }
                        if (bindings.IsRightStickYInverted)
                        {
                            newKernelRemap.Gamepad.RightStickY = 40;
                            ry += " and inverted";
                        }
                        if (!string.IsNullOrEmpty(traceWriteTag))
                        {
                            Tracer.TraceWriteTag(traceWriteTag, rx, false);
                            Tracer.TraceWriteTag(traceWriteTag, ry, false);
                        }
                        hwMappingStickAxis = true;
                    }
                    else
                    {
                        skippedAdvancedMapping = true;
                    }
                }
                else
                {
                    // Neither stick gets swap or inversion codes when the shared gate fails; both
                    // sticks keep their earlier entries.
                    skippedAdvancedMapping = true;
                }
            }
            // Stick hardware deadzones, like trigger deadzones, only set the bit and the Sticks
            // flag when the feature is unlocked. No table field is written for them in this
            // method.
            if (bindings.LeftStickDirectionalGroup.IsHardwareDeadzone || bindings.RightStickDirectionalGroup.IsHardwareDeadzone)
            {
                if (isAdvancedMappingFeatureUnlocked)
                {
                    featureFlags |= AdvancedActionsPresentFlag;
                    hwMappingStickAxis = true;
                }
                else
                {
                    skippedAdvancedMapping = true;
                }
            }

            // Builds the left stick curve in a scratch value: the default curve first, then the
            // binding's Sensitivity copied over it.
            if (bindings.LeftStickDirectionalGroup.Sensitivity != null)
            {
                var JALRALIA_GAMEPAD_STICK_DEFLECTION = BelsaZo.JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
                XBEliteWPF.Utils.XBUtilModel.XBUtils.SetStickCurveDeflectionDefault(ref JALRALIA_GAMEPAD_STICK_DEFLECTION);
                XBEliteWPF.Utils.XBUtilModel.XBUtils.CopyStickDeflectionFromBinding(bindings.LeftStickDirectionalGroup.Sensitivity, ref JALRALIA_GAMEPAD_STICK_DEFLECTION);
                // Without the feature, a first point whose NewValue is 0 on either axis is not
                // kept. Point 0 of both axes is overwritten with point 1, the mapping is reported
                // as skipped, and the changed curve then goes through the checks below.
                if (!isAdvancedMappingFeatureUnlocked)
                {
                    if (JALRALIA_GAMEPAD_STICK_DEFLECTION.HorizontalPoint[0].NewValue == 0 || JALRALIA_GAMEPAD_STICK_DEFLECTION.VerticalPoint[0].NewValue == 0)
                    {
                        skippedAdvancedMapping = true;
                        JALRALIA_GAMEPAD_STICK_DEFLECTION.HorizontalPoint[0].TravelDistance = JALRALIA_GAMEPAD_STICK_DEFLECTION.HorizontalPoint[1].TravelDistance;
                        JALRALIA_GAMEPAD_STICK_DEFLECTION.HorizontalPoint[0].NewValue = JALRALIA_GAMEPAD_STICK_DEFLECTION.HorizontalPoint[1].NewValue;
                        JALRALIA_GAMEPAD_STICK_DEFLECTION.VerticalPoint[0].TravelDistance = JALRALIA_GAMEPAD_STICK_DEFLECTION.VerticalPoint[1].TravelDistance;
                        JALRALIA_GAMEPAD_STICK_DEFLECTION.VerticalPoint[0].NewValue = JALRALIA_GAMEPAD_STICK_DEFLECTION.VerticalPoint[1].NewValue;
                    }
                }
                // A curve that IsStickCurveDeflectionCustom accepts needs the feature. Without it,
                // the table's curve is reset to default instead of being copied.
                if (XBEliteWPF.Utils.XBUtilModel.XBUtils.IsStickCurveDeflectionCustom(ref JALRALIA_GAMEPAD_STICK_DEFLECTION))
                {
                    if (isAdvancedMappingFeatureUnlocked)
                    {
                        featureFlags |= AdvancedActionsPresentFlag;
                        XBEliteWPF.Utils.XBUtilModel.XBUtils.CopyStickDeflection(ref JALRALIA_GAMEPAD_STICK_DEFLECTION, ref newKernelRemap.Gamepad.LeftStickCurve);
                        hwMappingStickAxis = true;
                    }
                    else
                    {
                        skippedAdvancedMapping = true;
                        XBEliteWPF.Utils.XBUtilModel.XBUtils.SetStickCurveDeflectionDefault(ref newKernelRemap.Gamepad.LeftStickCurve);
                    }
                }
                else if (controllerType.IsAllowedHardwareMappingWithoutAdvancedFeature() || isAdvancedMappingFeatureUnlocked)
                {
                    // A non-custom curve on an allowed type is copied into the table. It counts as
                    // hardware stick mapping, and sets the bit, only when it differs from the
                    // default.
                    XBEliteWPF.Utils.XBUtilModel.XBUtils.CopyStickDeflection(ref JALRALIA_GAMEPAD_STICK_DEFLECTION, ref newKernelRemap.Gamepad.LeftStickCurve);
                    if (!XBEliteWPF.Utils.XBUtilModel.XBUtils.IsStickCurveDeflectionDefault(ref JALRALIA_GAMEPAD_STICK_DEFLECTION))
                    {
                        featureFlags |= AdvancedActionsPresentFlag;
                        hwMappingStickAxis = true;
                    }
                }
                else
                {
                    // Neither unlocked nor allowed: the table gets the default curve.
                    XBEliteWPF.Utils.XBUtilModel.XBUtils.SetStickCurveDeflectionDefault(ref newKernelRemap.Gamepad.LeftStickCurve);
                }
            }

            // Right stick curve, handled the same way as the left one but written to
            // RightStickCurve.
            if (bindings.RightStickDirectionalGroup.Sensitivity != null)
            {
                var JALRALIA_GAMEPAD_STICK_DEFLECTION = BelsaZo.JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
                XBEliteWPF.Utils.XBUtilModel.XBUtils.SetStickCurveDeflectionDefault(ref JALRALIA_GAMEPAD_STICK_DEFLECTION);
                XBEliteWPF.Utils.XBUtilModel.XBUtils.CopyStickDeflectionFromBinding(bindings.RightStickDirectionalGroup.Sensitivity, ref JALRALIA_GAMEPAD_STICK_DEFLECTION);
                if (!isAdvancedMappingFeatureUnlocked)
                {
                    if (JALRALIA_GAMEPAD_STICK_DEFLECTION.HorizontalPoint[0].NewValue == 0 || JALRALIA_GAMEPAD_STICK_DEFLECTION.VerticalPoint[0].NewValue == 0)
                    {
                        skippedAdvancedMapping = true;
                        JALRALIA_GAMEPAD_STICK_DEFLECTION.HorizontalPoint[0].TravelDistance = JALRALIA_GAMEPAD_STICK_DEFLECTION.HorizontalPoint[1].TravelDistance;
                        JALRALIA_GAMEPAD_STICK_DEFLECTION.HorizontalPoint[0].NewValue = JALRALIA_GAMEPAD_STICK_DEFLECTION.HorizontalPoint[1].NewValue;
                        JALRALIA_GAMEPAD_STICK_DEFLECTION.VerticalPoint[0].TravelDistance = JALRALIA_GAMEPAD_STICK_DEFLECTION.VerticalPoint[1].TravelDistance;
                        JALRALIA_GAMEPAD_STICK_DEFLECTION.VerticalPoint[0].NewValue = JALRALIA_GAMEPAD_STICK_DEFLECTION.VerticalPoint[1].NewValue;
                    }
                }
                if (XBEliteWPF.Utils.XBUtilModel.XBUtils.IsStickCurveDeflectionCustom(ref JALRALIA_GAMEPAD_STICK_DEFLECTION))
                {
                    if (isAdvancedMappingFeatureUnlocked)
                    {
                        featureFlags |= AdvancedActionsPresentFlag;
                        XBEliteWPF.Utils.XBUtilModel.XBUtils.CopyStickDeflection(ref JALRALIA_GAMEPAD_STICK_DEFLECTION, ref newKernelRemap.Gamepad.RightStickCurve);
                        hwMappingStickAxis = true;
                    }
                    else
                    {
                        skippedAdvancedMapping = true;
                        XBEliteWPF.Utils.XBUtilModel.XBUtils.SetStickCurveDeflectionDefault(ref newKernelRemap.Gamepad.RightStickCurve);
                    }
                }
                else if (controllerType.IsAllowedHardwareMappingWithoutAdvancedFeature() || isAdvancedMappingFeatureUnlocked)
                {
                    XBEliteWPF.Utils.XBUtilModel.XBUtils.CopyStickDeflection(ref JALRALIA_GAMEPAD_STICK_DEFLECTION, ref newKernelRemap.Gamepad.RightStickCurve);
                    if (!XBEliteWPF.Utils.XBUtilModel.XBUtils.IsStickCurveDeflectionDefault(ref JALRALIA_GAMEPAD_STICK_DEFLECTION))
                    {
                        featureFlags |= AdvancedActionsPresentFlag;
                        hwMappingStickAxis = true;
                    }
                }
                else
                {
                    XBEliteWPF.Utils.XBUtilModel.XBUtils.SetStickCurveDeflectionDefault(ref newKernelRemap.Gamepad.RightStickCurve);
                }
            }

            // When compileGamepadHardwareToVirtualGamepad is true, motor scaling is skipped
            // entirely. PrepareGamepadHardwareProfileMap passes its auxHgDsKernelRemapNotInit
            // argument here.
            if (!compileGamepadHardwareToVirtualGamepad)
            {
                // Scaling is written only when some motor is not on at 100: both main motors, plus
                // the trigger motors when controllerTriggerRumbleMotorPresent. Example: main left
                // on at 100 and main right on at 60 enters the block; all at 100 with no trigger
                // motors skips it.
                if (!(bindings.GamepadVibrationMainLeft.TurnedOn && bindings.GamepadVibrationMainLeft.Intensivity == 100 && bindings.GamepadVibrationMainRight.TurnedOn && bindings.GamepadVibrationMainRight.Intensivity == 100 && (!controllerTriggerRumbleMotorPresent || (bindings.GamepadVibrationTriggerLeft.TurnedOn && bindings.GamepadVibrationTriggerLeft.Intensivity == 100 && bindings.GamepadVibrationTriggerRight.TurnedOn && bindings.GamepadVibrationTriggerRight.Intensivity == 100))))
                {
                    // Per motor: off writes 0, on below 100 writes the intensity as a byte, and on
                    // at 100 or more leaves the entry as it was. Example: left off and right at 60
                    // give ScaleFactorLeftMotor 0 and ScaleFactorRightMotor 60.
                    if (isAdvancedMappingFeatureUnlocked)
                    {
                        if (!bindings.GamepadVibrationMainLeft.TurnedOn)
                        {
                            newKernelRemap.Gamepad.ScaleFactorLeftMotor = 0;
                        }
                        else if (bindings.GamepadVibrationMainLeft.Intensivity < 100)
                        {
                            newKernelRemap.Gamepad.ScaleFactorLeftMotor = (byte)bindings.GamepadVibrationMainLeft.Intensivity;
                        }

                        if (!bindings.GamepadVibrationMainRight.TurnedOn)
                        {
                            newKernelRemap.Gamepad.ScaleFactorRightMotor = 0;
                        }
                        else if (bindings.GamepadVibrationMainRight.Intensivity < 100)
                        {
                            newKernelRemap.Gamepad.ScaleFactorRightMotor = (byte)bindings.GamepadVibrationMainRight.Intensivity;
                        }

                        // Trigger motor entries are touched only when the controller is reported
                        // to have them, matching the condition above.
                        if (controllerTriggerRumbleMotorPresent)
                        {
                            if (!bindings.GamepadVibrationTriggerLeft.TurnedOn)
                            {
                                newKernelRemap.Gamepad.ScaleFactorLeftTriggerMotor = 0;
                            }
                            else if (bindings.GamepadVibrationTriggerLeft.Intensivity < 100)
                            {
                                newKernelRemap.Gamepad.ScaleFactorLeftTriggerMotor = (byte)bindings.GamepadVibrationTriggerLeft.Intensivity;
                            }

                            if (!bindings.GamepadVibrationTriggerRight.TurnedOn)
                            {
                                newKernelRemap.Gamepad.ScaleFactorRightTriggerMotor = 0;
                            }
                            else if (bindings.GamepadVibrationTriggerRight.Intensivity < 100)
                            {
                                newKernelRemap.Gamepad.ScaleFactorRightTriggerMotor = (byte)bindings.GamepadVibrationTriggerRight.Intensivity;
                            }
                        }

                        // The Motors flag is set whenever this branch runs, and it later counts
                        // toward hwMappingWithoutUnmappingPresent.
                        SetRemapFlagMotors(ref newKernelRemap.Gamepad.Flags);
                    }
                    else
                    {
                        skippedAdvancedMapping = true;
                    }
                }
            }

            // Touchpad unmapping needs the feature and a touchpad controller type, and
            // IsSonyTouchpadUnmapped is asked about the main collection. Every other case clears
            // the Touchpad flag explicitly.
            if (isAdvancedMappingFeatureUnlocked && controllerType.IsGamepadWithSonyTouchpad() && IsSonyTouchpadUnmapped(bindings, false, 0))
            {
                SetRemapFlagTouchpad(ref newKernelRemap.Gamepad.Flags);
                unmapSonyTouchpad = true;
            }
            else
            {
                ResetRemapFlagTouchpad(ref newKernelRemap.Gamepad.Flags);
            }

            // Each category flag is passed whether anything in that category was mapped or
            // unmapped during this call.
            ChangeRemapFlagButtons(ref newKernelRemap.Gamepad.Flags, hwMappingButtons || unmappingButtons);
            ChangeRemapFlagSticks(ref newKernelRemap.Gamepad.Flags, unmappingStickAxis || hwMappingStickAxis);
            ChangeRemapFlagTriggers(ref newKernelRemap.Gamepad.Flags, unmappingTriggers || hwMappingTriggers);
            // Motor scaling counts as hardware mapping through the Motors flag, while the touchpad
            // counts only as unmapping. Both outputs are ORed, so true values from earlier calls
            // survive.
            hwMappingWithoutUnmappingPresent |= hwMappingButtons || hwMappingTriggers || hwMappingStickAxis || IsRemapFlagMotorsPresent(ref newKernelRemap.Gamepad.Flags);
            unmappingPresent |= unmappingButtons || unmappingTriggers || unmapSonyTouchpad || unmappingStickAxis;

            // With the feature unlocked, controller types passing either check here get the
            // Buttons flag set afterwards, even when no button was mapped or unmapped above.
            if (isAdvancedMappingFeatureUnlocked)
            {
                if (controllerType.IsGamepadWithSonyTouchpad() || controllerType.IsNintendoSwitchJoyCon())
                {
                    SetRemapFlagButtons(ref newKernelRemap.Gamepad.Flags);
                }
            }
        }

        /// <summary>
        /// Adds radial-menu unmapping to one layer's copy of the table: a button that opens a
        /// radial menu, or a stick with a radial menu direction, is cut off in hardware unless the
        /// layer maps it elsewhere. Unlike the main pass, it checks no licence and reports nothing
        /// through ref flags; it only sets the table's Buttons, Triggers and Sticks flags.
        /// </summary>
        private static void PrepareGamepadRadialMenuShiftKernelRemap(ref BelsaZo.JALRALIA_KERNEL_REMAP kernelRemap, BaseXBBindingCollection bindings, ControllerTypeEnum controllerType)
        {
            foreach (XBBinding binding in bindings)
            {
                if (binding.IsAnyActivatorRadialMenuPresent)
                {
                    // Buttons left on their default, or explicitly unmapped, get code 0. A button
                    // remapped to something else keeps the code it inherited from the main-layer
                    // table.
                    if (!binding.IsRemaped || binding.IsUnmapped)
                    {
                        if (ApplyGamepadHardwareRemap(ref kernelRemap, binding.GamepadButton, 0, controllerType))
                        {
                            ChangeRemapFlagButtons(ref kernelRemap.Gamepad.Flags, true);
                            // Triggers are handled as in the main pass, zeroing the analog entry
                            // too, but without clearing the extra slot 26 or 27.
                            if (binding.GamepadButton == GamepadButton.BTN_LEFT_TRIGGER)
                            {
                                kernelRemap.Gamepad.LeftTrigger = 0;
                                ChangeRemapFlagTriggers(ref kernelRemap.Gamepad.Flags, true);
                            }
                            else if (binding.GamepadButton == GamepadButton.BTN_RIGHT_TRIGGER)
                            {
                                kernelRemap.Gamepad.RightTrigger = 0;
                                ChangeRemapFlagTriggers(ref kernelRemap.Gamepad.Flags, true);
                            }
                        }
                    }
                }
            }
            // Stick axes are zeroed only when no direction of the stick is remapped or unmapped,
            // or when the whole stick is unmapped. A stick with some directions remapped keeps its
            // main-layer entries.
            if (bindings.LeftStickDirectionalGroup.IsAnyDirectionRadialMenuMappingPresent)
            {
                if (!bindings.LeftStickDirectionalGroup.IsAnyDirectionRemapedOrUnmapped || bindings.LeftStickDirectionalGroup.IsUnmapped)
                {
                    kernelRemap.Gamepad.LeftStickX = 0;
                    kernelRemap.Gamepad.LeftStickY = 0;
                    ChangeRemapFlagSticks(ref kernelRemap.Gamepad.Flags, true);
                }
            }
            if (bindings.RightStickDirectionalGroup.IsAnyDirectionRadialMenuMappingPresent)
            {
                if (!bindings.RightStickDirectionalGroup.IsAnyDirectionRemapedOrUnmapped || bindings.RightStickDirectionalGroup.IsUnmapped)
                {
                    kernelRemap.Gamepad.RightStickX = 0;
                    kernelRemap.Gamepad.RightStickY = 0;
                    ChangeRemapFlagSticks(ref kernelRemap.Gamepad.Flags, true);
                }
            }
        }

        /// <summary>
        /// True when the Sony touchpad is unmapped on the layer: on the main layer by the main
        /// collection, on a shift layer by that layer's collection.
        /// </summary>
        private static bool IsSonyTouchpadUnmapped(MainXBBindingCollection bindings, bool isShift, int layerIndex)
        {
            // A shift layer is looked up by index and may be null, which yields false. With
            // isShift false the main collection itself is used.
            BaseXBBindingCollection layer = isShift ? bindings.GetCollectionByLayer(layerIndex) : bindings;
            return layer != null && layer.Touchpad1DirectionalGroup.IsUnmapped;
        }

        /// <summary>
        /// True when the gyro is unmapped on the layer. Unmapping is an advanced mapping, so it
        /// counts only with that feature unlocked.
        /// </summary>
        private static bool IsGyroAccelUnmapped(ControllerTypeEnum controllerType, MainXBBindingCollection bindings,
            bool isAdvancedMappingFeatureUnlocked, bool isShift, int layerIndex)
        {
            // Beyond the licence and a non-null layer, the controller type must also pass
            // IsGyroAvailiable.
            BaseXBBindingCollection layer = isShift ? bindings.GetCollectionByLayer(layerIndex) : bindings;
            return isAdvancedMappingFeatureUnlocked && controllerType.IsGyroAvailiable() && layer != null &&
                   layer.GyroTiltDirectionalGroup.IsUnmapped;
        }

        /// <summary>
        /// The code a kernel remap entry stores for a target button: its hardware index plus one
        /// (0 means unmapped). False when the controller type has no hardware slot for it.
        /// </summary>
        private static bool GetGamepadHardwareRemap(GamepadButton targetButton, ref int hwButtonCode, ControllerTypeEnum controllerType)
        {
            // Uses the same index function and arguments as the source lookup in
            // ApplyGamepadHardwareRemap, so codes and slots share one numbering. Example: index 4
            // gives code 5.
            int index = GetGamepadButtonIndex(targetButton, controllerType, false, true);
            if (index < 0)
                return false;

            hwButtonCode = index + 1;
            return true;
        }

        /// <summary>
        /// Writes hwButtonCode into the source button's slot of the kernel remap table. False when
        /// the controller type has no hardware slot for the source button.
        /// </summary>
        private static bool ApplyGamepadHardwareRemap(ref BelsaZo.JALRALIA_KERNEL_REMAP kernelRemap, GamepadButton sourceButton, byte hwButtonCode, ControllerTypeEnum controllerType)
        {
            // A negative index means there is no slot, and the table is left untouched.
            int index = GetGamepadButtonIndex(sourceButton, controllerType, false, true);
            if (index < 0)
                return false;

            // The byte written here is 0 for unmapping or a target code from
            // GetGamepadHardwareRemap.
            kernelRemap.Gamepad.Buttons[index] = hwButtonCode;
            return true;
        }

        /// <summary>
        /// The gamepad counterpart of PreparePeripheralHardwareProfileMap: builds the main layer's
        /// kernel remap table and copies it into every layer; radial menu layers also unmap the
        /// controls that drive the menu. A table that holds hardware mapping the licence does not
        /// cover is not applied: needAdvancedMappingFeature and skippedAdvancedMapping report it.
        /// Exclusive LED access of a DualShock 4 / DualSense sets the LED flag in every layer.
        /// </summary>
        private static void PrepareGamepadHardwareProfileMap(int layerTotal, MainXBBindingCollection bindingCollection,
            ref BelsaZo.JALRALIA_KERNEL_REMAP[,] remap, ref BelsaZo.REWASD_CONTROLLER_PROFILE controllerProfile,
            ControllerTypeEnum controllerType, byte controllerIndex, ref bool needAdvancedMappingFeature,
            ref bool skippedAdvancedMapping, ref bool hwMappingWithoutUnmappingPresent, ref bool unmappingPresent,
            LicenseData licenseData, IUserSettingsService userSettingsService, bool triggersHdRumblePresent,
            bool auxHgDsKernelRemapNotInit, string traceWriteTag)
        {
            // Rejects a null collection, a non-gamepad type or a controllerIndex of 15 or more, so
            // only indexes 0 to 14 reach the remap array. Nothing is written in that case.
            if (bindingCollection == null || controllerIndex >= 15 || !controllerType.IsGamepad())
            {
                Tracer.TraceWrite("PrepareGamepadHardwareProfileMap: invalid parameters");
                return;
            }

            // Slot manager profiles get no gamepad kernel remap, and the remap array stays as the
            // caller passed it.
            if (controllerProfile.IsSlotManagerProfile())
                return;

            // The main table is built once. triggersHdRumblePresent fills the trigger-motor
            // parameter and auxHgDsKernelRemapNotInit the virtual-gamepad one, and feature bits go
            // into controllerProfile.FeatureFlags.
            var newKernelRemap = BelsaZo.JALRALIA_KERNEL_REMAP.CreateBlankInstance();
            PrepareGamepadKernelRemap(ref newKernelRemap, bindingCollection, controllerType, controllerIndex,
                ref hwMappingWithoutUnmappingPresent, ref unmappingPresent, ref skippedAdvancedMapping,
                ref controllerProfile.FeatureFlags, triggersHdRumblePresent, auxHgDsKernelRemapNotInit,
                licenseData.IsAdvancedMappingFeatureUnlocked, traceWriteTag);

            // Only types that fail IsAllowedHardwareMappingWithoutAdvancedFeature lose the whole
            // table when unlicensed. The ref outputs already set by the call above, and the bits
            // in controllerProfile.FeatureFlags, are not undone.
            if (IsGamepadHardwareMappingPresent(ref newKernelRemap) && !licenseData.IsAdvancedMappingFeatureUnlocked &&
                !controllerType.IsAllowedHardwareMappingWithoutAdvancedFeature())
            {
                needAdvancedMappingFeature = true;
                skippedAdvancedMapping = true;
                newKernelRemap = BelsaZo.JALRALIA_KERNEL_REMAP.CreateBlankInstance();
            }

            // Exclusive LED access is read only for the two LED controller types, when the type
            // has an LED device mapping and a settings service was given; otherwise it stays
            // false.
            bool isLedExclusiveAccess = false;
            LEDSupportedDevice? ledSupportedDevice = controllerType.ConvertEnumToLEDSupportedType();
            if (controllerType.IsSonyDS4OrDualSense() && ledSupportedDevice != null && userSettingsService != null)
            {
                isLedExclusiveAccess = userSettingsService.PerDeviceGlobalLedSettings[ledSupportedDevice.Value].IsExclusiveAccess;
            }

            // layerTotal must not exceed the remap array's second dimension. Each layer gets its
            // own deep clone, so radial-menu and LED changes do not leak into other layers or into
            // newKernelRemap.
            for (int layerIndex = 0; layerIndex < layerTotal; layerIndex++)
            {
                var layerRemap = newKernelRemap.DeepClone(controllerType);
                ShiftXBBindingCollection shift = bindingCollection.GetShiftXBBindingCollections(layerIndex);
                // Only shift collections marked as radial menu layers get the extra unmapping;
                // other layers get the main table unchanged.
                if (shift != null && shift.IsRadialMenuCollection)
                {
                    PrepareGamepadRadialMenuShiftKernelRemap(ref layerRemap, shift, controllerType);
                }

                if (isLedExclusiveAccess)
                {
                    // The LED flag is set on each layer's clone, so it shows in every layer when
                    // exclusive access is on.
                    SetRemapFlagLeds(ref layerRemap.Gamepad.Flags);
                }

                // Every layer slot for this controller is overwritten, including layers without a
                // shift collection, which receive the plain main-layer copy.
                remap[controllerIndex, layerIndex] = layerRemap;
            }
        }
    }
}
