/*
 * Recompiles one main-layer gamepad binding into a shift layer and picks one of four outcomes. If
 * the main button is mapped to mouse analog or to a virtual stick direction, it builds deflection
 * curve points and emits an analog or press/release macro keyed to the shift button. If the shift
 * layer's virtual stick or gyro limits differ from the main layer's, it clones the main binding
 * into the shift collection and runs CompileGamepadBinding on the clone. Otherwise it copies the
 * main binding's compiled macros into the shift layer. The profile, counters, slot list and
 * feature flags are passed by ref, so all allocations add to the caller's state.
 */
using System.Collections.Generic;
using JalraLia.NET.Common.Utils;
using BelsaZo;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Utils;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XB;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtilModel;

// ReSharper disable CompareOfFloatsByEqualityOperator
// ReSharper disable once CheckNamespace
namespace reWASDCommon.MacroCompilers;

public static partial class MacroCompiler
{
    /// <summary>
    /// Returns false only when the macro count cap is reached, AddCustomMacrosToList fails, or the
    /// nested CompileGamepadBinding fails. It returns true in every other case, including when
    /// nothing is emitted. recompileInheritedVirtualMapping is both input and output. If the caller
    /// passes true, the macro-copy branch cannot run. A mouse-analog or virtual-stick result still
    /// takes priority over the recompile. shiftIndex selects an entry of ShiftXBBindingCollections,
    /// and all output goes to layer shiftIndex + 1.
    /// </summary>
    private static bool ReCompileGamepadShift(
        ref XBBinding curShiftButton, ref XBBinding curMainButton, ref bool recompileInheritedVirtualMapping,
        byte controllerIndex, ulong id, ControllerTypeEnum controllerType,
        ref REWASD_CONTROLLER_PROFILE controllerProfile, MainXBBindingCollection bindingCollection,
        ConfigDataAnalyzer configDataAnalyzer, ref uint currentVirtualGlobalButtonIndex,
        ref VirtualGlobalButtons virtualGlobalButtons, ref uint macroCounter, int shiftIndex,
        ref bool needMacroFeature,
        ref bool needRapidFireFeature, ref bool needAdvancedMappingFeature, ref bool needRadialMenuFeature,
        ref uint totalMacroSizeError,
        ref List<byte[]> slotMacroList, ref uint currentMacroIndex, ref bool isCheatsExist,
        LicenseData licenseData,
        bool controllerAnalogTriggersPresent, bool controllerTriggerRumbleMotorPresent, bool joyconPair,
        string traceWriteTag)
    {
        // Read from the gyro-tilt group's IsTiltMode and passed to every validity, index and
        // global-analog helper below, so it changes how the same GamepadButton is classified and
        // indexed.
        var isLeftTouchPadInTouchMode = bindingCollection.GyroTiltDirectionalGroup.IsTiltMode;
        // True only for a Flydigi Apex 2 whose additional-stick group is in native mode. It is
        // forwarded unchanged to both byte compilers.
        var isFlydigiTouchMode = controllerType.IsFlydigiApex2() &&
                                 bindingCollection.AdditionalStickDirectionalGroup.IsNativeMode;
        var isDirectionalProcessed = false;
        // These flags are set by the deflection blocks below. Together with
        // recompileInheritedVirtualMapping, they decide which one of the final branches runs.
        var isAnalogProcessed = false;
        var isNoThumbAnalogProcessed = false;

        // One bit per controller slot; for example, controllerIndex 2 gives 1 << 2 = 4. It is the
        // controller mask for every virtual global button request and the button mask for
        // physical-button macros.
        var maskForController = (ushort)(1 << controllerIndex);

        // All eight per-group values start at the global mouse sensitivity cast to a byte. Each
        // Down/Up pair is later chosen by the mapped axis. Down is the default, and Up is used
        // when the main activator maps to the mouse Y axis.
        var analogYDownSensitivityL = (byte)bindingCollection.MouseSensitivity;
        var analogYUpSensitivityL = (byte)bindingCollection.MouseSensitivity;
        var analogYDownSensitivityR = (byte)bindingCollection.MouseSensitivity;
        var analogYUpSensitivityR = (byte)bindingCollection.MouseSensitivity;
        var analogYDownSensitivityA = (byte)bindingCollection.MouseSensitivity;
        var analogYUpSensitivityA = (byte)bindingCollection.MouseSensitivity;
        var analogYDownSensitivityG = (byte)bindingCollection.MouseSensitivity;
        var analogYUpSensitivityG = (byte)bindingCollection.MouseSensitivity;
        // Each of the four groups is checked on its own. A left stick with its own sensitivity and
        // a right stick on the global value end up with different L and R pairs.
        if (!bindingCollection.LeftStickDirectionalGroup.IsUseGlobalMouseSensitivity)
        {
            // Overwrites the Down/Up pair through its ref arguments and starts from the global
            // value.
            GetDirectionalGroupMouseSensitivity((byte)bindingCollection.MouseSensitivity,
                bindingCollection.LeftStickDirectionalGroup, ref analogYDownSensitivityL, ref analogYUpSensitivityL);
        }

        if (!bindingCollection.RightStickDirectionalGroup.IsUseGlobalMouseSensitivity)
        {
            GetDirectionalGroupMouseSensitivity((byte)bindingCollection.MouseSensitivity,
                bindingCollection.RightStickDirectionalGroup, ref analogYDownSensitivityR, ref analogYUpSensitivityR);
        }

        if (!bindingCollection.AdditionalStickDirectionalGroup.IsUseGlobalMouseSensitivity)
        {
            GetDirectionalGroupMouseSensitivity((byte)bindingCollection.MouseSensitivity,
                bindingCollection.AdditionalStickDirectionalGroup, ref analogYDownSensitivityA,
                ref analogYUpSensitivityA);
        }

        if (!bindingCollection.GyroTiltDirectionalGroup.IsUseGlobalMouseSensitivity)
        {
            GetDirectionalGroupMouseSensitivity((byte)bindingCollection.MouseSensitivity,
                bindingCollection.GyroTiltDirectionalGroup, ref analogYDownSensitivityG, ref analogYUpSensitivityG);
        }

        // Passed by ref to the byte compilers. Every deflection block that runs replaces it, so
        // the last one to run decides its contents. It stays empty if none runs.
        var structList = new List<JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT>();

        // Diagonal settings are read per stick from both the main collection and the selected
        // shift collection. A diagonal main direction counts as analog-capable only when both
        // layers enable diagonals. An orthogonal one reaches the virtual-stick block only when
        // both disable them.
        var isMainButtonDiagonalEnabled = bindingCollection.LeftStickDirectionalGroup.IsDiagonalDirections;
        var isShiftButtonDiagonalEnabled = bindingCollection.ShiftXBBindingCollections[shiftIndex]
            .LeftStickDirectionalGroup.IsDiagonalDirections;

        var isMainButtonDiagonalEnabled1 = bindingCollection.RightStickDirectionalGroup.IsDiagonalDirections;
        var isShiftButtonDiagonalEnabled1 = bindingCollection.ShiftXBBindingCollections[shiftIndex]
            .RightStickDirectionalGroup.IsDiagonalDirections;

        var isMainButtonDiagonalEnabled2 = bindingCollection.AdditionalStickDirectionalGroup.IsDiagonalDirections;
        var isShiftButtonDiagonalEnabled2 = bindingCollection.ShiftXBBindingCollections[shiftIndex]
            .AdditionalStickDirectionalGroup.IsDiagonalDirections;

        // On SNES controllers, diagonals are forced off for the left and right sticks only. The
        // additional-stick flags keep their configured values.
        if (controllerType.IsSNES())
        {
            isMainButtonDiagonalEnabled = false;
            isShiftButtonDiagonalEnabled = false;

            isMainButtonDiagonalEnabled1 = false;
            isShiftButtonDiagonalEnabled1 = false;
        }

        // True only when three conditions all hold: the main button has a valid global analog
        // enum, the shift button is mapped, and the main button is in one of the listed stick,
        // scroll, gyro, trigger-zone, DS3-zone or trackpad families. It is checked after both
        // deflection blocks. If it holds and nothing was compiled, a full recompile is forced.
        var isCurrentMainButtonSupportShiftNoThumbAnalog = IsVirtualGlobalAnalogEnumValid(curMainButton.GamepadButton,
            isLeftTouchPadInTouchMode) && !curShiftButton.IsUnmapped && (curMainButton.GamepadButton.IsLeftStick() ||
            (curMainButton.GamepadButton.IsLeftStickDiagonalDirection() && isMainButtonDiagonalEnabled &&
            isShiftButtonDiagonalEnabled) || curMainButton.GamepadButton.IsRightStick() ||
            (curMainButton.GamepadButton.IsRightStickDiagonalDirection() && isMainButtonDiagonalEnabled1 &&
            isShiftButtonDiagonalEnabled1) || curMainButton.GamepadButton.IsAdditionalStick() ||
            (curMainButton.GamepadButton.IsAdditionalStickDiagonalDirection() && isMainButtonDiagonalEnabled2 &&
            isShiftButtonDiagonalEnabled2) || curMainButton.GamepadButton.IsMouseScroll() ||
            curMainButton.GamepadButton.IsGyroTilt() || curMainButton.GamepadButton.IsAnyTriggerZone() ||
            curMainButton.GamepadButton.IsDS3AnalogZone() || curMainButton.GamepadButton.IsAnyPhysicalTrackPadDigitalDirection() ||
            curMainButton.GamepadButton.IsAnyPhysicalTrackPadTap());

        // Curve for the mouse-analog path. The virtual-stick path uses its own csd1, so the two
        // paths never share curve state.
        var csd = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
        // Default sensitivity and rotation. They change only when a matching block below runs. The
        // gyro block never touches rotation, so rotation stays 0 unless a stick block ran first.
        byte analogCurrentSensitivityPercent = (byte)bindingCollection.MouseSensitivity;
        short analogRotationDegrees = 0;

        // Mouse-analog path, entered when the main button is a stick or gyro-tilt direction and
        // its activator maps to a mouse analog key. The family of the shift button, not the main
        // button, picks which group supplies rotation, sensitivity, curve and low value.
        if (curMainButton.IsStickDirection || curMainButton.IsAnyGyroTiltDirection)
        {
            // The same mapped key bytes are checked again inside each block to choose the Y-axis
            // sensitivity.
            if (KeyScanCodeV2.IsMappedKeyByteMouseAnalog(curMainButton.SingleActivator.MappedKeyBytes))
            {
                if (curShiftButton.GamepadButton.IsLeftStickDirection())
                {
                    // Rotation and sensitivity always come from the main collection's left group,
                    // even when the curve is taken from the shift collection.
                    analogRotationDegrees = bindingCollection.LeftStickDirectionalGroup.Rotation;

                    // For example, with the left group on its own settings and the main activator
                    // mapped to mouse Y, the Up value from GetDirectionalGroupMouseSensitivity is
                    // used. Any other mouse analog key uses the Down value.
                    analogCurrentSensitivityPercent = analogYDownSensitivityL;
                    if (KeyScanCodeV2.IsMappedKeyByteMouseAnalogY(curMainButton.SingleActivator.MappedKeyBytes))
                    {
                        analogCurrentSensitivityPercent = analogYUpSensitivityL;
                    }

                    // Reset to defaults first. If the chosen sensitivity is not allowed, the
                    // compiled curve is the default one, and only needAdvancedMappingFeature
                    // records the problem.
                    XBUtils.SetStickCurveDeflectionDefault(ref csd);
                    // Precedence: the shift layer's own sensitivity wins when it is non-null and
                    // not default. If that setting exists but is not allowed, there is no fallback
                    // to the main layer. The main layer's setting is used only when the shift
                    // layer has none or a default one.
                    if (bindingCollection.ShiftXBBindingCollections[shiftIndex].LeftStickDirectionalGroup.Sensitivity !=
                        null && !bindingCollection.ShiftXBBindingCollections[shiftIndex]
                            .LeftStickDirectionalGroup.IsSensitivityDefault())
                    {
                        // The allowance check combines the controller type with the
                        // advanced-mapping license flag.
                        if (bindingCollection.ShiftXBBindingCollections[shiftIndex].LeftStickDirectionalGroup
                            .IsSensitivityAllowedForController(controllerType,
                                licenseData.IsAdvancedMappingFeatureUnlocked))
                        {
                            XBUtils.CopyStickDeflectionFromBinding(bindingCollection.ShiftXBBindingCollections[shiftIndex]
                                .LeftStickDirectionalGroup.Sensitivity, ref csd);
                        }
                        else
                        {
                            // Compilation continues; the caller sees the flag and the default
                            // curve stays in place.
                            needAdvancedMappingFeature = true;
                        }
                    }
                    else if (bindingCollection.LeftStickDirectionalGroup.IsSensitivityAllowedForController(
                                 controllerType,
                                 licenseData.IsAdvancedMappingFeatureUnlocked))
                    {
                        XBUtils.CopyStickDeflectionFromBinding(bindingCollection.LeftStickDirectionalGroup.Sensitivity,
                            ref csd);
                    }
                    else
                    {
                        needAdvancedMappingFeature = true;
                    }

                    // Marks the pair for the mouse-analog branch at the end. This branch takes
                    // priority even if the virtual-stick block also sets its own flag.
                    isAnalogProcessed = true;

                    // YLow replaces XLow only when two conditions both hold: the shift button is a
                    // Y-axis direction, and the main left group uses elliptic zoning. An X-axis
                    // shift button with elliptic zoning on still uses XLow.
                    var isEllipticZoning =
                        curShiftButton.GamepadButton.IsLeftStickDirectionYAxis() &&
                        bindingCollection.LeftStickDirectionalGroup.IsEllipticZoning;

                    // Turns the curve into the point list that CompileVirtualMouseAnalogBytes
                    // reads. The low value is always taken from the main collection's group.
                    structList = PrepareDeflectionPointsForCompiler(ref csd,
                        true,
                        isEllipticZoning
                            ? bindingCollection.LeftStickDirectionalGroup.YLow
                            : bindingCollection.LeftStickDirectionalGroup.XLow);
                }

                // Same steps as the left-stick case, using the right group, its Down/Up pair and
                // its rotation.
                if (curShiftButton.GamepadButton.IsRightStickDirection())
                {
                    analogRotationDegrees = bindingCollection.RightStickDirectionalGroup.Rotation;

                    analogCurrentSensitivityPercent = analogYDownSensitivityR;
                    if (KeyScanCodeV2.IsMappedKeyByteMouseAnalogY(curMainButton.SingleActivator.MappedKeyBytes))
                    {
                        analogCurrentSensitivityPercent = analogYUpSensitivityR;
                    }

                    XBUtils.SetStickCurveDeflectionDefault(ref csd);
                    // Same shift-before-main precedence as the left stick, with no fallback when
                    // the shift setting is disallowed.
                    if (bindingCollection.ShiftXBBindingCollections[shiftIndex].RightStickDirectionalGroup.Sensitivity !=
                        null && !bindingCollection.ShiftXBBindingCollections[shiftIndex]
                            .RightStickDirectionalGroup.IsSensitivityDefault())
                    {
                        if (bindingCollection.ShiftXBBindingCollections[shiftIndex].RightStickDirectionalGroup
                            .IsSensitivityAllowedForController(controllerType,
                                licenseData.IsAdvancedMappingFeatureUnlocked))
                        {
                            XBUtils.CopyStickDeflectionFromBinding(bindingCollection.ShiftXBBindingCollections[shiftIndex]
                                .RightStickDirectionalGroup.Sensitivity, ref csd);
                        }
                        else
                        {
                            needAdvancedMappingFeature = true;
                        }
                    }
                    else if (bindingCollection.RightStickDirectionalGroup.IsSensitivityAllowedForController(
                                 controllerType,
                                 licenseData.IsAdvancedMappingFeatureUnlocked))
                    {
                        XBUtils.CopyStickDeflectionFromBinding(bindingCollection.RightStickDirectionalGroup.Sensitivity,
                            ref csd);
                    }
                    else
                    {
                        needAdvancedMappingFeature = true;
                    }

                    isAnalogProcessed = true;

                    var isEllipticZoning =
                        curShiftButton.GamepadButton.IsRightStickDirectionYAxis() &&
                        bindingCollection.RightStickDirectionalGroup.IsEllipticZoning;

                    structList = PrepareDeflectionPointsForCompiler(ref csd,
                        true,
                        isEllipticZoning
                            ? bindingCollection.RightStickDirectionalGroup.YLow
                            : bindingCollection.RightStickDirectionalGroup.XLow);
                }

                // Same steps again for the additional stick, using the A sensitivity pair.
                if (curShiftButton.GamepadButton.IsAdditionalStickDirection())
                {
                    analogRotationDegrees = bindingCollection.AdditionalStickDirectionalGroup.Rotation;

                    analogCurrentSensitivityPercent = analogYDownSensitivityA;
                    if (KeyScanCodeV2.IsMappedKeyByteMouseAnalogY(curMainButton.SingleActivator.MappedKeyBytes))
                    {
                        analogCurrentSensitivityPercent = analogYUpSensitivityA;
                    }

                    XBUtils.SetStickCurveDeflectionDefault(ref csd);
                    // The additional group follows the same precedence and license rule as the
                    // other sticks.
                    if (bindingCollection.ShiftXBBindingCollections[shiftIndex]
                            .AdditionalStickDirectionalGroup.Sensitivity != null && !bindingCollection
                            .ShiftXBBindingCollections[shiftIndex].AdditionalStickDirectionalGroup
                            .IsSensitivityDefault())
                    {
                        if (bindingCollection.ShiftXBBindingCollections[shiftIndex].AdditionalStickDirectionalGroup
                            .IsSensitivityAllowedForController(controllerType,
                                licenseData.IsAdvancedMappingFeatureUnlocked))
                        {
                            XBUtils.CopyStickDeflectionFromBinding(
                                bindingCollection.ShiftXBBindingCollections[shiftIndex].AdditionalStickDirectionalGroup
                                    .Sensitivity, ref csd);
                        }
                        else
                        {
                            needAdvancedMappingFeature = true;
                        }
                    }
                    else if (bindingCollection.AdditionalStickDirectionalGroup.IsSensitivityAllowedForController(
                                 controllerType,
                                 licenseData.IsAdvancedMappingFeatureUnlocked))
                    {
                        XBUtils.CopyStickDeflectionFromBinding(bindingCollection.AdditionalStickDirectionalGroup
                            .Sensitivity, ref csd);
                    }
                    else
                    {
                        needAdvancedMappingFeature = true;
                    }

                    isAnalogProcessed = true;

                    var isEllipticZoning =
                        curShiftButton.GamepadButton.IsAdditionalStickDirectionYAxis() &&
                        bindingCollection.AdditionalStickDirectionalGroup.IsEllipticZoning;

                    structList = PrepareDeflectionPointsForCompiler(ref csd,
                        true,
                        isEllipticZoning
                            ? bindingCollection.AdditionalStickDirectionalGroup.YLow
                            : bindingCollection.AdditionalStickDirectionalGroup.XLow);
                }

                // Gyro tilt variant. The curve starts from SetGyroCurveDeflectionDefault instead
                // of the stick default, and analogRotationDegrees is left as it was.
                if (curShiftButton.GamepadButton.IsGyroTiltDirection())
                {
                    analogCurrentSensitivityPercent = analogYDownSensitivityG;
                    if (KeyScanCodeV2.IsMappedKeyByteMouseAnalogY(curMainButton.SingleActivator.MappedKeyBytes))
                    {
                        analogCurrentSensitivityPercent = analogYUpSensitivityG;
                    }

                    XBUtils.SetGyroCurveDeflectionDefault(ref csd);
                    // Gyro sensitivity uses the same shift-before-main precedence, but is still
                    // copied with CopyStickDeflectionFromBinding.
                    if (bindingCollection.ShiftXBBindingCollections[shiftIndex].GyroTiltDirectionalGroup.Sensitivity !=
                        null && !bindingCollection.ShiftXBBindingCollections[shiftIndex].GyroTiltDirectionalGroup
                            .IsSensitivityDefault())
                    {
                        if (bindingCollection.ShiftXBBindingCollections[shiftIndex].GyroTiltDirectionalGroup
                            .IsSensitivityAllowedForController(controllerType,
                                licenseData.IsAdvancedMappingFeatureUnlocked))
                        {
                            XBUtils.CopyStickDeflectionFromBinding(bindingCollection.ShiftXBBindingCollections[shiftIndex]
                                .GyroTiltDirectionalGroup.Sensitivity, ref csd);
                        }
                        else
                        {
                            needAdvancedMappingFeature = true;
                        }
                    }
                    else if (bindingCollection.GyroTiltDirectionalGroup.IsSensitivityAllowedForController(
                                 controllerType,
                                 licenseData.IsAdvancedMappingFeatureUnlocked))
                    {
                        XBUtils.CopyStickDeflectionFromBinding(bindingCollection.GyroTiltDirectionalGroup.Sensitivity,
                            ref csd);
                    }
                    else
                    {
                        needAdvancedMappingFeature = true;
                    }

                    isAnalogProcessed = true;

                    // Gyro always passes the main group's XLow, with no elliptic-zoning choice.
                    structList = PrepareDeflectionPointsForCompiler(ref csd, true,
                        bindingCollection.GyroTiltDirectionalGroup.XLow);
                }
            }
        }

        // Curve for the virtual-stick path, kept apart from csd so both paths can run for one pair
        // without mixing curves.
        var csd1 = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
        // Entered in two cases. The first is when the main button is an orthogonal direction of a
        // stick whose diagonals are off in both layers. The second is when the main button is any
        // gyro tilt direction. A diagonal-enabled stick skips this path and can only end in the
        // recompile or macro-copy branch.
        if ((curMainButton.GamepadButton.IsLeftStickDirection() && !isMainButtonDiagonalEnabled &&
             !isShiftButtonDiagonalEnabled) || (curMainButton.GamepadButton.IsRightStickDirection() &&
             !isMainButtonDiagonalEnabled1 && !isShiftButtonDiagonalEnabled1) ||
            (curMainButton.GamepadButton.IsAdditionalStickDirection() && !isMainButtonDiagonalEnabled2 &&
             !isShiftButtonDiagonalEnabled2) || curMainButton.IsAnyGyroTiltDirection)
        {
            // Requires the main activator to map to a virtual gamepad stick direction. The shift
            // button's family then picks the group in the same way as the mouse-analog path.
            if (KeyScanCodeV2.IsMappedVirtualGamepadStickDirection(curMainButton.SingleActivator.MappedKeyBytes))
            {
                if (curShiftButton.GamepadButton.IsLeftStickDirection())
                {
                    // Defaults first, so a disallowed sensitivity leaves a default curve and only
                    // sets needAdvancedMappingFeature.
                    XBUtils.SetStickCurveDeflectionDefault(ref csd1);
                    if (bindingCollection.ShiftXBBindingCollections[shiftIndex].LeftStickDirectionalGroup.Sensitivity !=
                        null && !bindingCollection.ShiftXBBindingCollections[shiftIndex].LeftStickDirectionalGroup
                            .IsSensitivityDefault())
                    {
                        if (bindingCollection.ShiftXBBindingCollections[shiftIndex].LeftStickDirectionalGroup
                            .IsSensitivityAllowedForController(controllerType,
                                licenseData.IsAdvancedMappingFeatureUnlocked))
                        {
                            XBUtils.CopyStickDeflectionFromBinding(bindingCollection.ShiftXBBindingCollections[shiftIndex]
                                .LeftStickDirectionalGroup.Sensitivity, ref csd1);
                        }
                        else
                        {
                            needAdvancedMappingFeature = true;
                        }
                    }
                    else if (bindingCollection.LeftStickDirectionalGroup.IsSensitivityAllowedForController(
                                 controllerType,
                                 licenseData.IsAdvancedMappingFeatureUnlocked))
                    {
                        XBUtils.CopyStickDeflectionFromBinding(bindingCollection.LeftStickDirectionalGroup.Sensitivity,
                            ref csd1);
                    }
                    else
                    {
                        needAdvancedMappingFeature = true;
                    }

                    // Marks the pair for the press/release branch. That branch runs only if no
                    // mouse-analog block also ran.
                    isNoThumbAnalogProcessed = true;
                    // Same YLow/XLow choice as the mouse-analog path: Y-axis shift button plus
                    // elliptic zoning on the main group.
                    var isEllipticZoning =
                        curShiftButton.GamepadButton.IsLeftStickDirectionYAxis() &&
                        bindingCollection.LeftStickDirectionalGroup.IsEllipticZoning;

                    structList = PrepareDeflectionPointsForCompiler(ref csd1,
                        true,
                        isEllipticZoning
                            ? bindingCollection.LeftStickDirectionalGroup.YLow
                            : bindingCollection.LeftStickDirectionalGroup.XLow);
                }

                // Right-stick variant of the same steps.
                if (curShiftButton.GamepadButton.IsRightStickDirection())
                {
                    XBUtils.SetStickCurveDeflectionDefault(ref csd1);
                    if (bindingCollection.ShiftXBBindingCollections[shiftIndex].RightStickDirectionalGroup.Sensitivity !=
                        null && !bindingCollection.ShiftXBBindingCollections[shiftIndex].RightStickDirectionalGroup
                            .IsSensitivityDefault())
                    {
                        if (bindingCollection.ShiftXBBindingCollections[shiftIndex].RightStickDirectionalGroup
                            .IsSensitivityAllowedForController(controllerType,
                                licenseData.IsAdvancedMappingFeatureUnlocked))
                        {
                            XBUtils.CopyStickDeflectionFromBinding(bindingCollection.ShiftXBBindingCollections[shiftIndex]
                                .RightStickDirectionalGroup.Sensitivity, ref csd1);
                        }
                        else
                        {
                            needAdvancedMappingFeature = true;
                        }
                    }
                    else if (bindingCollection.RightStickDirectionalGroup.IsSensitivityAllowedForController(
                                 controllerType,
                                 licenseData.IsAdvancedMappingFeatureUnlocked))
                    {
                        XBUtils.CopyStickDeflectionFromBinding(bindingCollection.RightStickDirectionalGroup.Sensitivity,
                            ref csd1);
                    }
                    else
                    {
                        needAdvancedMappingFeature = true;
                    }

                    isNoThumbAnalogProcessed = true;
                    var isEllipticZoning =
                        curShiftButton.GamepadButton.IsRightStickDirectionYAxis() &&
                        bindingCollection.RightStickDirectionalGroup.IsEllipticZoning;

                    structList = PrepareDeflectionPointsForCompiler(ref csd1,
                        true,
                        isEllipticZoning
                            ? bindingCollection.RightStickDirectionalGroup.YLow
                            : bindingCollection.RightStickDirectionalGroup.XLow);
                }

                // Additional-stick variant of the same steps.
                if (curShiftButton.GamepadButton.IsAdditionalStickDirection())
                {
                    XBUtils.SetStickCurveDeflectionDefault(ref csd1);
                    if (bindingCollection.ShiftXBBindingCollections[shiftIndex]
                            .AdditionalStickDirectionalGroup.Sensitivity != null && !bindingCollection
                            .ShiftXBBindingCollections[shiftIndex].AdditionalStickDirectionalGroup
                            .IsSensitivityDefault())
                    {
                        if (bindingCollection.ShiftXBBindingCollections[shiftIndex].AdditionalStickDirectionalGroup
                            .IsSensitivityAllowedForController(controllerType,
                                licenseData.IsAdvancedMappingFeatureUnlocked))
                        {
                            XBUtils.CopyStickDeflectionFromBinding(
                                bindingCollection.ShiftXBBindingCollections[shiftIndex].AdditionalStickDirectionalGroup
                                    .Sensitivity, ref csd1);
                        }
                        else
                        {
                            needAdvancedMappingFeature = true;
                        }
                    }
                    else if (bindingCollection.AdditionalStickDirectionalGroup.IsSensitivityAllowedForController(
                                 controllerType,
                                 licenseData.IsAdvancedMappingFeatureUnlocked))
                    {
                        XBUtils.CopyStickDeflectionFromBinding(bindingCollection.AdditionalStickDirectionalGroup
                            .Sensitivity, ref csd1);
                    }
                    else
                    {
                        needAdvancedMappingFeature = true;
                    }

                    isNoThumbAnalogProcessed = true;
                    var isEllipticZoning =
                        curShiftButton.GamepadButton.IsAdditionalStickDirectionYAxis() &&
                        bindingCollection.AdditionalStickDirectionalGroup.IsEllipticZoning;

                    structList = PrepareDeflectionPointsForCompiler(ref csd1,
                        true,
                        isEllipticZoning
                            ? bindingCollection.AdditionalStickDirectionalGroup.YLow
                            : bindingCollection.AdditionalStickDirectionalGroup.XLow);
                }

                // Checks IsAnyGyroTiltDirection, while the mouse-analog gyro block checks
                // IsGyroTiltDirection. The curve starts from the gyro default and uses the main
                // gyro group's XLow.
                if (curShiftButton.GamepadButton.IsAnyGyroTiltDirection())
                {
                    XBUtils.SetGyroCurveDeflectionDefault(ref csd1);
                    if (bindingCollection.ShiftXBBindingCollections[shiftIndex].GyroTiltDirectionalGroup.Sensitivity !=
                        null && !bindingCollection.ShiftXBBindingCollections[shiftIndex].GyroTiltDirectionalGroup
                            .IsSensitivityDefault())
                    {
                        if (bindingCollection.ShiftXBBindingCollections[shiftIndex].GyroTiltDirectionalGroup
                            .IsSensitivityAllowedForController(controllerType,
                                licenseData.IsAdvancedMappingFeatureUnlocked))
                        {
                            XBUtils.CopyStickDeflectionFromBinding(bindingCollection.ShiftXBBindingCollections[shiftIndex]
                                .GyroTiltDirectionalGroup.Sensitivity, ref csd1);
                        }
                        else
                        {
                            needAdvancedMappingFeature = true;
                        }
                    }
                    else if (bindingCollection.GyroTiltDirectionalGroup.IsSensitivityAllowedForController(
                                 controllerType,
                                 licenseData.IsAdvancedMappingFeatureUnlocked))
                    {
                        XBUtils.CopyStickDeflectionFromBinding(bindingCollection.GyroTiltDirectionalGroup.Sensitivity,
                            ref csd1);
                    }
                    else
                    {
                        needAdvancedMappingFeature = true;
                    }

                    // The gyro result feeds the same press/release branch as the stick results.
                    isNoThumbAnalogProcessed = true;

                    structList = PrepareDeflectionPointsForCompiler(ref csd1, true,
                        bindingCollection.GyroTiltDirectionalGroup.XLow);
                }
            }
        }
        
        // Check if shift button changes main button sensitivity settings

        if (KeyScanCodeV2.IsMappedVirtualGamepadStickDirection(curMainButton.SingleActivator.MappedKeyBytes))
        {
            // A differing shift-layer MaxDeflection forces a full recompile unless the shift value
            // is 32768. For example, main 20000 with shift 32768 changes nothing, while main 32768
            // with shift 20000 forces the recompile. The null-conditional reads turn a missing
            // settings object into a null that takes part in the comparison.
            if (KeyScanCodeV2.IsMappedVirtualGamepadLeftStickDirection(curMainButton.SingleActivator.MappedKeyBytes))
            {
                if (bindingCollection.VirtualDeviceSettings?.VirtualLeftStick.MaxDeflection !=
                    bindingCollection.ShiftXBBindingCollections[shiftIndex].VirtualDeviceSettings?.VirtualLeftStick
                        .MaxDeflection)
                {
                    if (bindingCollection.ShiftXBBindingCollections[shiftIndex].VirtualDeviceSettings?.VirtualLeftStick
                            .MaxDeflection != 32768)
                    {
                        recompileInheritedVirtualMapping = true;
                    }
                }
            }

            // Same rule for the right virtual stick's MaxDeflection.
            if (KeyScanCodeV2.IsMappedVirtualGamepadRightStickDirection(curMainButton.SingleActivator.MappedKeyBytes))
            {
                if (bindingCollection.VirtualDeviceSettings.VirtualRightStick.MaxDeflection !=
                    bindingCollection.ShiftXBBindingCollections[shiftIndex].VirtualDeviceSettings.VirtualRightStick
                        .MaxDeflection)
                {
                    if (bindingCollection.ShiftXBBindingCollections[shiftIndex].VirtualDeviceSettings
                            .VirtualRightStick.MaxDeflection != 32768)
                    {
                        recompileInheritedVirtualMapping = true;
                    }
                }
            }
        }

        // Gyro rule: a recompile is forced when the shift InitialDeflection differs from the main
        // value and is not 1, or when the shift MaxDeflection differs and is not 50. For example,
        // main max 60 with shift max 50 does not trigger it.
        if (KeyScanCodeV2.IsMappedVirtualGamepadGyro(curMainButton.SingleActivator.MappedKeyBytes))
        {
            if ((bindingCollection.VirtualDeviceSettings.VirtualGyro.InitialDeflection !=
                 bindingCollection.ShiftXBBindingCollections[shiftIndex].VirtualDeviceSettings.VirtualGyro
                     .InitialDeflection &&
                 bindingCollection.ShiftXBBindingCollections[shiftIndex].VirtualDeviceSettings.VirtualGyro
                     .InitialDeflection != 1) ||
                (bindingCollection.VirtualDeviceSettings.VirtualGyro.MaxDeflection !=
                 bindingCollection.ShiftXBBindingCollections[shiftIndex].VirtualDeviceSettings.VirtualGyro
                     .MaxDeflection &&
                 bindingCollection.ShiftXBBindingCollections[shiftIndex].VirtualDeviceSettings.VirtualGyro
                     .MaxDeflection != 50))
            {
                recompileInheritedVirtualMapping = true;
            }
        }

        var csd2 = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
        // The main button is analog-capable, yet neither deflection path produced anything and no
        // virtual limits differ. A recompile is still forced, so the shift layer gets its own
        // compiled binding instead of copied macros.
        if (isCurrentMainButtonSupportShiftNoThumbAnalog && !isAnalogProcessed && !isDirectionalProcessed &&
            !isNoThumbAnalogProcessed && !recompileInheritedVirtualMapping)
        {
            recompileInheritedVirtualMapping = true;
        }

        // Fallback branch. Nothing new is compiled; the main binding's already compiled macros are
        // copied to the shift layer under a mask tied to the main button.
        if (!isAnalogProcessed && !isDirectionalProcessed && !isNoThumbAnalogProcessed &&
            !recompileInheritedVirtualMapping)
        {
            // The main button, not the shift button, is resolved to a virtual global button on
            // layer shiftIndex + 1. The lookup uses its global analog enum when it has one, and
            // otherwise its physical button with GetMappingsLayer. The mask is the index plus one
            // with bit 32768 set; for example, index 5 gives 6 | 32768 = 32774.
            var alwaysActivatedButtonMask = (ushort)((IsVirtualGlobalAnalogEnumValid(curMainButton.GamepadButton,
                isLeftTouchPadInTouchMode)
                ? new VirtualGlobalButton(virtualGlobalButtons.GetVirtualGlobalButton(
                    ref currentVirtualGlobalButtonIndex,
                    maskForController,
                    GetVirtualGlobalAnalogEnum(curMainButton.GamepadButton,
                        isLeftTouchPadInTouchMode),
                    (byte)(shiftIndex + 1), true))
                : new VirtualGlobalButton(virtualGlobalButtons.GetVirtualGlobalButton(
                    ref currentVirtualGlobalButtonIndex,
                    maskForController,
                    new AssociatedControllerButtonCompiler(curMainButton.GamepadButton),
                    GetMappingsLayer((byte)(shiftIndex + 1)), true))).GetVirtualGlobalButtonIndex() + 1u | 32768u);

            // Only the first of four slots is filled, and maskOldCondition stays all zero. Every
            // copy below shares both arrays.
            var maskButton = new ushort[] { alwaysActivatedButtonMask, 0, 0, 0 };
            var maskOldCondition = new ushort[4];
            // A counter of -1 means that part of the main binding was never compiled. Copying
            // requires at least one of the three macro counters.
            if (curMainButton.MacroCompilerButtonBinding.MacroCounter != -1 ||
                curMainButton.MacroCompilerButtonBinding.MacroCounterStartActivator != -1 ||
                curMainButton.MacroCompilerButtonBinding.MacroCounterReleaseActivator != -1)
            {
                // Copies are limited further to bindings with a virtual mapping, the auto-map
                // flag, or rumble. Auto-map alone copies only the three macro counters, not the
                // lock-mapping or virtual-gamepad macros.
                if (curMainButton.IsAnyActivatorVirtualMappingPresentSkipJumpToLayer ||
                    curMainButton.SingleActivator.AutoMapFlagForCompiler || curMainButton.SingleActivator.IsRumble)
                {
                    if (curMainButton.MacroCompilerButtonBinding.LockMappingCounter != -1)
                    {
                        if (curMainButton.IsAnyActivatorVirtualMappingPresentSkipJumpToLayer ||
                            curMainButton.SingleActivator.IsRumble)
                        {
                            // macroCounter is passed by ref to every copy. The copies are made in
                            // a fixed order: lock mapping, virtual gamepad, macro, start
                            // activator, release activator.
                            CopyMainMacrosToShift(ref controllerProfile, ref macroCounter,
                                curMainButton.MacroCompilerButtonBinding.LockMappingCounter,
                                maskButton, maskOldCondition);
                        }
                    }

                    if (curMainButton.MacroCompilerButtonBinding.CompileGamepadButtonToVirtualGamepadCounter != -1)
                    {
                        if (curMainButton.IsAnyActivatorVirtualMappingPresentSkipJumpToLayer ||
                            curMainButton.SingleActivator.IsRumble)
                        {
                            CopyMainMacrosToShift(ref controllerProfile, ref macroCounter,
                                curMainButton.MacroCompilerButtonBinding
                                    .CompileGamepadButtonToVirtualGamepadCounter,
                                maskButton, maskOldCondition);
                        }
                    }

                    if (curMainButton.MacroCompilerButtonBinding.MacroCounter != -1)
                    {
                        CopyMainMacrosToShift(ref controllerProfile, ref macroCounter,
                            curMainButton.MacroCompilerButtonBinding.MacroCounter,
                            maskButton, maskOldCondition);
                    }

                    if (curMainButton.MacroCompilerButtonBinding.MacroCounterStartActivator != -1)
                    {
                        CopyMainMacrosToShift(ref controllerProfile, ref macroCounter,
                            curMainButton.MacroCompilerButtonBinding.MacroCounterStartActivator,
                            maskButton, maskOldCondition);
                    }

                    if (curMainButton.MacroCompilerButtonBinding.MacroCounterReleaseActivator != -1)
                    {
                        CopyMainMacrosToShift(ref controllerProfile, ref macroCounter,
                            curMainButton.MacroCompilerButtonBinding.MacroCounterReleaseActivator,
                            maskButton, maskOldCondition);
                    }
                }
            }

            // Zero-rumble is checked apart from the three macro counters. Its macros are copied
            // even when all three are -1, provided a virtual mapping or rumble is present.
            if (curMainButton.MacroCompilerButtonBinding.ZeroRumbleCounter != -1 &&
                (curMainButton.IsAnyActivatorVirtualMappingPresentSkipJumpToLayer ||
                 curMainButton.SingleActivator.IsRumble))
            {
                CopyMainMacrosToShift(ref controllerProfile, ref macroCounter,
                    curMainButton.MacroCompilerButtonBinding.ZeroRumbleCounter, maskButton, maskOldCondition);
            }
        }
        else if (isAnalogProcessed)
        {
            // Builds the mouse-analog macro from several inputs: the main activator's mapped key
            // cast to one byte, the shift button, the curve points, the performance setting, the
            // chosen sensitivity, wheel deflection and rotation. The curve type is linear and the
            // layer is shiftIndex + 1.
            var analogBytes = MacroCompilerVirtualMouse.CompileVirtualMouseAnalogBytes(maskForController, isLeftTouchPadInTouchMode,
                (byte)curMainButton.SingleActivator.MappedKeyBytes,
                curShiftButton.GamepadButton, ref structList,
                isFlydigiTouchMode, configDataAnalyzer.Performance, analogCurrentSensitivityPercent,
                (byte)bindingCollection.WheelDeflection, REWASD_CURVE_TYPE.XBEliteCurveLinear,
                (byte)(shiftIndex + 1), analogRotationDegrees);

            // A single profile-changed check action. It is passed as the second byte list to
            // AddCustomMacrosToList.
            var jumpList = new[]
            {
                (byte)REWASD_COMPILED_ACTION_TYPE.REWASD_CHECK_PROFILE_CHANGED
            };

            // Null bytes mean nothing to emit. The method then falls through and returns true with
            // no macro added.
            if (analogBytes != null)
            {
                // macroCounter is compared against 2048, which the trace names REWASD_MAX_MACROS.
                // Reaching it fails the whole shift compile.
                if (macroCounter < 2048u)
                {
                    // An invalid shift button for this controller skips emission without error, so
                    // the method still returns true.
                    if (IsGamepadButtonValid(curShiftButton.GamepadButton, controllerType, isLeftTouchPadInTouchMode))
                    {
                        byte flags = 0;
                        // Gyro Y/Z shift directions are flagged to be skipped in non-gyro
                        // profiles, unless the gyro-tilt mode flag read at the start is set.
                        if (curShiftButton.GamepadButton.IsGyroYZDirection() && !isLeftTouchPadInTouchMode)
                        {
                            flags |= (byte)REWASD_CUSTOM_MACRO_FLAGS.MACRO_FLAG_DONT_CHECK_IN_NON_GYRO_PROFILES;
                        }

                        // The triggering button here is the shift button. It is encoded like the
                        // fallback mask: virtual global index plus one with bit 32768 set,
                        // requested on layer shiftIndex + 1.
                        var buttonIndex =
                            (ushort)((IsVirtualGlobalAnalogEnumValid(curShiftButton.GamepadButton,
                                isLeftTouchPadInTouchMode)
                                ? new VirtualGlobalButton(virtualGlobalButtons.GetVirtualGlobalButton(
                                    ref currentVirtualGlobalButtonIndex,
                                    maskForController,
                                    GetVirtualGlobalAnalogEnum(curShiftButton.GamepadButton,
                                        isLeftTouchPadInTouchMode),
                                    (byte)(shiftIndex + 1), true))
                                : new VirtualGlobalButton(virtualGlobalButtons.GetVirtualGlobalButton(
                                    ref currentVirtualGlobalButtonIndex,
                                    maskForController,
                                    new AssociatedControllerButtonCompiler(curShiftButton.GamepadButton),
                                    GetMappingsLayer((byte)(shiftIndex + 1)), true))).GetVirtualGlobalButtonIndex() + 1u |
                             32768u);

                        // Registered with a button mask of 0 and the IDENT remap type. A false
                        // result is reported as a total macro size error and aborts.
                        if (!AddCustomMacrosToList(ref controllerProfile, ref macroCounter, shiftIndex + 1,
                                ref analogBytes, ref jumpList, ref slotMacroList, ref currentMacroIndex,
                                ref totalMacroSizeError,
                                buttonIndex, 0, 0, 0, 0, 0, 0, 0, (ushort)REWASD_REMAP_ACTION_TYPE.REWASD_REMAP_IDENT,
                                0, flags, 0, false, "skip"))
                        {
                            Tracer.TraceWrite("ReCompileGamepadShift: TotalMacroSizeError!", false);
                            return false;
                        }
                    }
                }
                else
                {
                    Tracer.TraceWrite("ReCompileGamepadShift: macro counter >= REWASD_MAX_MACROS", false);
                    return false;
                }
            }
        }
        else if (isNoThumbAnalogProcessed)
        {
            // Press bytes for the virtual stick direction, built from the main activator's mapped
            // keys, the shift button and the curve points.
            var bytes = CompileDirectionToVirtualDirectionPressBytes(maskForController, isLeftTouchPadInTouchMode,
                curMainButton.SingleActivator.MappedKeyBytes,
                curShiftButton.GamepadButton, ref structList,
                isFlydigiTouchMode, configDataAnalyzer.Performance, (byte)(shiftIndex + 1));

            // Release bytes use the same key and shift button, but no curve or performance data.
            var bytesReleaseButton = CompileDirectionToVirtualDirectionReleaseBytes(isLeftTouchPadInTouchMode,
                curMainButton.SingleActivator.MappedKeyBytes,
                curShiftButton.GamepadButton);

            // Both byte lists must exist; if either is null, nothing is emitted and true is
            // returned.
            if (bytes != null && bytesReleaseButton != null)
            {
                // Same 2048 macro cap as the analog branch.
                if (macroCounter < 2048u)
                {
                    if (IsGamepadButtonValid(curShiftButton.GamepadButton, controllerType, isLeftTouchPadInTouchMode))
                    {
                        byte flags = 0;
                        if (curShiftButton.GamepadButton.IsGyroYZDirection() && !isLeftTouchPadInTouchMode)
                        {
                            flags |= (byte)REWASD_CUSTOM_MACRO_FLAGS.MACRO_FLAG_DONT_CHECK_IN_NON_GYRO_PROFILES;
                        }

                        // Unlike the analog branch, this index carries no 32768 bit. The mask
                        // depends on whether the shift button is a global analog or a physical
                        // button.
                        var isGlobalVirtualAnalog = IsVirtualGlobalAnalogEnumValid(curShiftButton.GamepadButton,
                            isLeftTouchPadInTouchMode);

                        // A global button is requested only for global analog shift buttons, so
                        // buttonGlobal is non-null whenever the next line dereferences it.
                        var buttonGlobal = isGlobalVirtualAnalog ? virtualGlobalButtons.GetVirtualGlobalButton(
                                ref currentVirtualGlobalButtonIndex,
                                maskForController,
                                GetVirtualGlobalAnalogEnum(curShiftButton.GamepadButton,
                                    isLeftTouchPadInTouchMode),
                                (byte)(shiftIndex + 1), true)
                            : null;

                        // Example: a physical shift button at index 3 on controller 2 gives index
                        // 4 and mask 4. A global analog button gives its global index plus one and
                        // mask 0.
                        var buttonIndex = isGlobalVirtualAnalog
                            ? (ushort)(buttonGlobal!.VirtualGlobalButtonIndex + 1u)
                            : (ushort)(GetGamepadButtonIndex(curShiftButton.GamepadButton, controllerType,
                                isLeftTouchPadInTouchMode) + 1);

                        var buttonMask = isGlobalVirtualAnalog ? (ushort)0 : maskForController;

                        // The release bytes go where the analog branch passes jumpList. Failure
                        // aborts, just as in the analog branch.
                        if (!AddCustomMacrosToList(ref controllerProfile, ref macroCounter, shiftIndex + 1,
                                ref bytes, ref bytesReleaseButton,
                                ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError, buttonIndex, buttonMask,
                                0, 0, 0, 0, 0, 0, (ushort)REWASD_REMAP_ACTION_TYPE.REWASD_REMAP_IDENT, 0, flags, 0,
                                false, "skip"))
                        {
                            Tracer.TraceWrite("ReCompileGamepadShift: TotalMacroSizeError!", false);
                            return false;
                        }
                    }
                }
                else
                {
                    Tracer.TraceWrite("ReCompileGamepadShift: macro counter >= REWASD_MAX_MACROS", false);
                    return false;
                }
            }
        }
        else if (recompileInheritedVirtualMapping)
        {
            // A clone keeps the main layer's binding unchanged. Pointing HostCollection at the
            // shift collection makes CompileGamepadBinding read the shift layer's settings.
            var newMainButton = curMainButton.Clone();
            newMainButton.HostCollection = bindingCollection.ShiftXBBindingCollections[shiftIndex];

            // Full compile on layer shiftIndex + 1, using the caller's shared counters, slot list,
            // virtual global buttons and feature flags. Any failure it reports aborts this method
            // too.
            if (!CompileGamepadBinding(newMainButton, controllerIndex, id, controllerType,
                    ref controllerProfile, bindingCollection,
                    configDataAnalyzer, ref currentVirtualGlobalButtonIndex, ref virtualGlobalButtons,
                    ref macroCounter, shiftIndex + 1, ref needMacroFeature, ref needRapidFireFeature,
                    ref needAdvancedMappingFeature,
                    ref needRadialMenuFeature, ref totalMacroSizeError, ref slotMacroList, ref currentMacroIndex,
                    ref isCheatsExist, licenseData, controllerAnalogTriggersPresent,
                    controllerTriggerRumbleMotorPresent,
                    joyconPair, traceWriteTag))
            {
                Tracer.TraceWrite("ReCompileGamepadShift: error! CompileGamepadBinding return false", false);
                return false;
            }
        }

        // Reached after any successful branch, and also when a branch emitted nothing because its
        // bytes were null or its shift button was invalid.
        return true;
    }
}
