/*
 * Compiles one controller slot's bindings into profile macros. It walks the fixed
 * GAMEPAD_BUTTON_DESCRIPTIONS table and sends each bound button down the first path that claims
 * it: analog-to-mouse, analog-to-virtual-stick, flick stick, virtual gamepad direction or virtual
 * gyro, touchpad-to-virtual-touchpad, or else the general CompileGamepadBinding. The macro
 * counter, macro index, slot macro list, virtual global button cursor and size error all come in
 * by ref and advance in place as macros are added. Per-group "already compiled" flags let a
 * directional group emit a single macro even though each of its directions is a separate binding,
 * and the group macro counters on bindingCollection record where those macros landed. A failed add
 * aborts the whole compile with false, while a builder that yields nothing only drops that
 * binding; after the loop, one combined touchpad step may run.
 */
#pragma warning disable CA1416 // Проверка совместимости платформы
#pragma warning disable IDE1006 // Стили именования

using System.Collections.Generic;
using BelsaZo;
using JalraLia.NET.Common.Utils;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Services.Interfaces;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtilModel;
using reWASDCommon.Infrastructure.Enums;

namespace reWASDCommon.MacroCompilers;

public static partial class MacroCompiler
{
    /// <summary>
    /// Each call handles one controller slot. The ref parameters are cursors and accumulators
    /// shared with the caller and with the helpers called below. They advance in place and are
    /// never rewound, so a false return leaves them part-way through. isClone, joyconPair and the
    /// hardware presence flags are only passed on to SkipAnalyzeGamepadButton and
    /// CompileGamepadBinding. This method itself only ever sets the need*Feature flags to true and
    /// never clears them, so they accumulate across calls.
    /// </summary>
    private static bool CompileGamepad(byte controllerIndex, ulong id, ControllerTypeEnum controllerType, ref JALRALIA_KERNEL_REMAP[,] remap, ref REWASD_CONTROLLER_PROFILE controllerProfile
        , MainXBBindingCollection bindingCollection, ConfigDataAnalyzer configDataAnalyzer
        , ref uint currentVirtualGlobalButtonIndex, ref VirtualGlobalButtons virtualGlobalButtons, ref uint macroCounter, ref bool needMacroFeature, ref bool needRapidFireFeature
        , ref bool needAdvancedMappingFeature, ref bool needMobileControllerFeature, ref bool needRadialMenuFeature, ref uint totalMacroSizeError, ref List<byte[]> slotMacroList, ref uint currentMacroIndex, ref bool isCheatsExist
        , LicenseData licenseData, bool controllerAnalogTriggersPresent, bool controllerTriggerRumbleMotorPresent, bool controllerGyroPresent, bool joyconPair
        , ref MacroInfo macroInfo, bool isClone, string traceWriteTag
        , IUserSettingsService userSettingsService)
    {
        // Bit mask for this controller slot. It serves as the direction entry for physical-button
        // sources and as the owner in every GetVirtualGlobalButton call. Index 3 gives 1 << 3 = 8.
        // The shift is done in int and then cast to ushort, so an index of 16 or more would yield
        // 0.
        var gamepadBit = (ushort)(1 << controllerIndex);
        // These flags make a directional group emit one macro. Its directions arrive as separate
        // bindings, and the first one to compile marks the group so later directions break out.
        // The stick flags are shared by the virtual-stick and flick-stick branches. The touchpad
        // flags are checked by the virtual-mouse, virtual-stick and virtual-touchpad branches.
        // Once one path marks a group, the others skip it.
        var isStickLeftVirtualStickAlreadyCompiled = false;
        var isStickRightVirtualStickAlreadyCompiled = false;
        var isAdditionalStickVirtualStickAlreadyCompiled = false;
        var isGyroTiltVirtualStickAlreadyCompiled = false;
        // Kept apart from the gyro virtual-stick flag, so the gyro virtual-mouse path and the gyro
        // virtual-stick path are each guarded on their own.
        var isGyroTiltVirtualMouseAlreadyCompiled = false;
        var isLeftHandTouchpadVirtualTouchpadAlreadyCompiled = false;
        var isRightHandTouchpadVirtualTouchpadAlreadyCompiled = false;
        // Holds the gyro-tilt group's IsTiltMode, not a sensitivity value. It is the switch passed
        // as mouseSensitivityAll to the skip, validity, index and trace helpers. It also picks the
        // Tilt virtual global button over the Gyro one. When true, the gyro virtual-mouse branch
        // and the varFlags bit for gyro YZ directions are not used.
        var mouseSensitivityAll = bindingCollection.GyroTiltDirectionalGroup.IsTiltMode;
        // True only when the controller type check passes and the additional stick group is in
        // native mode. When true, it disables the separate additional-stick virtual-stick branch.
        // It is also forwarded to the stick-mouse, virtual-direction, virtual-gyro and
        // virtual-stick/flick compilers, and to the right-stick press as
        // additionalStickNativeMode.
        var isFlydigiApex2 = controllerType.IsFlydigiApex2() &&
                             bindingCollection.AdditionalStickDirectionalGroup.IsNativeMode;

        // The power-down timeout is written only when the option is on and the value fits a byte
        // in 1..255. For example, 120 writes byte 120 at PowerDownTimeout[controllerIndex]. A
        // value of 0 or 300 leaves whatever that slot already holds.
        if (userSettingsService.TurnOffControllerOption)
        {
            var turnOffControllerTimeOutValue = userSettingsService.TurnOffControllerTimeout;
            if (turnOffControllerTimeOutValue > 0 && turnOffControllerTimeOutValue <= 255)
                controllerProfile.PowerDownTimeout[controllerIndex] = (byte)turnOffControllerTimeOutValue;
        }

        // For the controller family matched by this check, the yaw bit below is set regardless of
        // the registry value.
        var isDefaultYawVariableNeeded = controllerType.IsFlydigi();
        // The registry value is read with a default of 0, so a missing value leaves the bit alone.
        // The bit is ORed into profile variable 35, one bit per slot: slot 2 adds value 4. Bits
        // set earlier for other slots are kept, because nothing here clears them.
        if (RegistryHelper.GetValue("Config", "IsGyroYawDefault", 0, false) == 1 ||
            isDefaultYawVariableNeeded)
        {
            controllerProfile.ProfileVariables[35] |= (int)(1 << controllerIndex);
        }

        // Same scheme for profile variable 36, driven only by the registry value. A missing value
        // leaves the bit clear, and slot 0 adds value 1.
        if (RegistryHelper.GetValue("Config", "IsGyroInitialStateOffDefault", 0, false) == 1)
        {
            controllerProfile.ProfileVariables[36] |= (int)(1 << controllerIndex);
        }

        // Each analog group gets a Min/Max sensitivity pair that starts from the collection-wide
        // MouseSensitivity. In the stick-to-mouse branch, the Min value serves mappings to a mouse
        // X axis, and the Max value is swapped in when the mapped key is a mouse Y axis. The gyro
        // and touchpad pairs go to GyroVirtualMouse and CompileTrackPadToVirtualMouse instead.
        byte mouseSensitivityMinVMouseLeftStickSensitivityMode = (byte)bindingCollection.MouseSensitivity;
        byte mouseSensitivityMaxVMouseLeftStickSensitivityMode = (byte)bindingCollection.MouseSensitivity;
        byte mouseSensitivityMinVMouseRightStickSensitivityMode = (byte)bindingCollection.MouseSensitivity;
        byte mouseSensitivityMaxVMouseRightStickSensitivityMode = (byte)bindingCollection.MouseSensitivity;
        byte mouseSensitivityMinVMouseAdditionalStickSensitivityMode = (byte)bindingCollection.MouseSensitivity;
        byte mouseSensitivityMaxVMouseAdditionalStickSensitivityMode = (byte)bindingCollection.MouseSensitivity;
        byte mouseSensitivityMinVMouseGyroTiltSensitivityMode = (byte)bindingCollection.MouseSensitivity;
        byte mouseSensitivityMaxVMouseGyroTiltSensitivityMode = (byte)bindingCollection.MouseSensitivity;
        byte mouseSensitivityMinVMouseTouchpad1SensitivityMode = (byte)bindingCollection.MouseSensitivity;
        byte mouseSensitivityMaxVMouseTouchpad1SensitivityMode = (byte)bindingCollection.MouseSensitivity;
        byte mouseSensitivityMinVMouseTouchpad2SensitivityMode = (byte)bindingCollection.MouseSensitivity;
        byte mouseSensitivityMaxVMouseTouchpad2SensitivityMode = (byte)bindingCollection.MouseSensitivity;

        // Smoothing exists only for the gyro group and the two touchpads. These values reach only
        // the virtual-mouse builders, not the per-direction stick-mouse compile.
        var mouseSmoothingVMouseGyroTiltSensitivityMode =
            (byte)bindingCollection.GyroTiltDirectionalGroup.MouseSmoothing;
        var mouseSmoothingVMouseTouchpad1SensitivityMode =
            (byte)bindingCollection.Touchpad1DirectionalGroup.MouseSmoothing;
        var mouseSmoothingVMouseTouchpad2SensitivityMode =
            (byte)bindingCollection.Touchpad2DirectionalGroup.MouseSmoothing;

        // A group that opts out of the global sensitivity overwrites its own pair through
        // GetDirectionalGroupMouseSensitivity, which also receives the global value. Groups that
        // use the global value keep the defaults set above. Each call gets only its own pair by
        // ref, so the six calls do not touch each other's values.
        if (!bindingCollection.LeftStickDirectionalGroup.IsUseGlobalMouseSensitivity)
            GetDirectionalGroupMouseSensitivity((byte)bindingCollection.MouseSensitivity,
                bindingCollection.LeftStickDirectionalGroup,
                ref mouseSensitivityMinVMouseLeftStickSensitivityMode, ref mouseSensitivityMaxVMouseLeftStickSensitivityMode);
        if (!bindingCollection.RightStickDirectionalGroup.IsUseGlobalMouseSensitivity)
            GetDirectionalGroupMouseSensitivity((byte) bindingCollection.MouseSensitivity, bindingCollection.RightStickDirectionalGroup,
                ref mouseSensitivityMinVMouseRightStickSensitivityMode, ref mouseSensitivityMaxVMouseRightStickSensitivityMode);
        if (!bindingCollection.AdditionalStickDirectionalGroup.IsUseGlobalMouseSensitivity)
            GetDirectionalGroupMouseSensitivity((byte)bindingCollection.MouseSensitivity, bindingCollection.AdditionalStickDirectionalGroup,
                ref mouseSensitivityMinVMouseAdditionalStickSensitivityMode, ref mouseSensitivityMaxVMouseAdditionalStickSensitivityMode);
        if (!bindingCollection.GyroTiltDirectionalGroup.IsUseGlobalMouseSensitivity)
            GetDirectionalGroupMouseSensitivity((byte)bindingCollection.MouseSensitivity, bindingCollection.GyroTiltDirectionalGroup,
                ref mouseSensitivityMinVMouseGyroTiltSensitivityMode, ref mouseSensitivityMaxVMouseGyroTiltSensitivityMode);
        if (!bindingCollection.Touchpad1DirectionalGroup.IsUseGlobalMouseSensitivity)
            GetDirectionalGroupMouseSensitivity((byte)bindingCollection.MouseSensitivity, bindingCollection.Touchpad1DirectionalGroup,
                ref mouseSensitivityMinVMouseTouchpad1SensitivityMode, ref mouseSensitivityMaxVMouseTouchpad1SensitivityMode);
        if (!bindingCollection.Touchpad2DirectionalGroup.IsUseGlobalMouseSensitivity)
            GetDirectionalGroupMouseSensitivity((byte) bindingCollection.MouseSensitivity, bindingCollection.Touchpad2DirectionalGroup, 
                ref mouseSensitivityMinVMouseTouchpad2SensitivityMode, ref mouseSensitivityMaxVMouseTouchpad2SensitivityMode);

        // Every group counter is reset to -1 before the loop. A group compiled into a virtual
        // mouse, virtual stick, flick stick or virtual touchpad overwrites its counter with
        // macroCounter, so -1 afterwards means no such macro was built for that group in this
        // pass. The stick, additional-stick and gyro branches record the counter before their add.
        // The touchpad and flick branches record it after their compiler returns.
        bindingCollection.LeftStickDirectionalGroupMacroCounter = -1;
        bindingCollection.RightStickDirectionalGroupMacroCounter = -1;
        bindingCollection.AdditionalStickDirectionalGroupMacroCounter = -1;
        bindingCollection.GyroTiltDirectionalGroupMacroCounter = -1;
        bindingCollection.LeftTouchpadDirectionalGroupMacroCounter = -1;
        bindingCollection.RightTouchpadDirectionalGroupMacroCounter = -1;

        // The table fixes the visiting order, and so decides which direction of a directional
        // group compiles that group's shared macro first.
        foreach (var description in GamepadButtonDescription.GAMEPAD_BUTTON_DESCRIPTIONS)
        {

            // Buttons with no binding in this collection give null and are skipped.
            var binding = bindingCollection.TryGetValue(description.Button);
            if (binding == null)
                continue;

            // Filtered buttons leave through continue, which skips the do block and also skips
            // PopulateMacroInfo for that binding.
            if (SkipAnalyzeGamepadButton(binding.GamepadButton,  controllerIndex, controllerType, controllerAnalogTriggersPresent,
                    controllerGyroPresent, mouseSensitivityAll, joyconPair, isClone))
                continue;

            // The rapid-fire need is raised when any binding carries a turbo or toggle compiler
            // flag, but only while the license lacks turbo. Once the flag is true, later bindings
            // skip this test. With turbo unlocked, this method never raises it.
            if (!licenseData.IsTurboFeatureUnlocked && !needRapidFireFeature)
            {
                if (binding.IsAnyCompilerTurboFlagPresent)
                    needRapidFireFeature = true;
                if (binding.IsAnyCompilerToggleFlagPresent)
                    needRapidFireFeature = true;
            }

            // Without the mobile-controller license, bindings on engine controllers are not
            // compiled at all. The need flag is raised and continue skips both compiling and
            // PopulateMacroInfo. This repeats for every binding, so such a controller contributes
            // no macros from this loop.
            if (!licenseData.IsMobileControllerFeatureUnlocked &&
                controllerType.IsAnyEngineController())
            {
                needMobileControllerFeature = true;
                
                continue;
            }

            // The do/while(false) block is a breakable scope. Every break below ends the current
            // binding and jumps to PopulateMacroInfo, skipping the general CompileGamepadBinding
            // at the bottom. Only a binding that falls through all three specialised stages
            // reaches that call. A return false anywhere inside aborts the whole compile.
            do
            {
                // A stick group's diagonal mode keeps its directions out of the second stage
                // below, so they go on as ordinary button bindings through CompileGamepadBinding.
                var isLeftStickDiagonal = bindingCollection.LeftStickDirectionalGroup.IsDiagonalDirections;
                var isRightStickDiagonal = bindingCollection.RightStickDirectionalGroup.IsDiagonalDirections;
                var isAdditionalStickDiagonal =
                    bindingCollection.AdditionalStickDirectionalGroup.IsDiagonalDirections;
                // For this controller type, the left and right stick directions always pass the
                // second stage's direction test, whatever the groups say. The additional stick
                // keeps its own setting.
                if (controllerType.IsSNES())
                {
                    isLeftStickDiagonal = false;
                    isRightStickDiagonal = false;
                }
                // First stage: analog sources mapped to a mouse axis. Touchpad directions count
                // only while their group is in analog mode. If the mapped key is not a mouse
                // analog key, control falls through to the second stage.
                if (binding.IsStickDirection ||
                    binding.IsAnyGyroTiltDirection ||
                    (binding.IsPhysicalTrackPad1Direction && bindingCollection.Touchpad1DirectionalGroup.TouchpadAnalogMode) ||
                    (binding.IsPhysicalTrackPad2Direction && bindingCollection.Touchpad2DirectionalGroup.TouchpadAnalogMode)
                    )
                {
                    // Every branch inside this test ends in break or return false, so a
                    // mouse-analog binding never reaches the later stages or
                    // CompileGamepadBinding.
                    if (KeyScanCodeV2.IsMappedKeyByteMouseAnalog(binding.SingleActivator.MappedKeyBytes))
                    {
                        // In gyro mode (not tilt) with the group bound to an inverted mouse, the
                        // whole gyro group becomes one virtual-mouse macro instead of
                        // per-direction stick-mouse macros. Tilt mode and other gyro mappings go
                        // to the else branch below.
                        if (binding.GamepadButton.IsGyroTiltDirection() && !mouseSensitivityAll 
                                                                        && bindingCollection.GyroTiltDirectionalGroup.IsBoundToAnyInvertedMouse)
                        {

                            // A later gyro direction finds the flag set and breaks. It adds
                            // nothing and also skips CompileGamepadBinding for that direction.
                            if (isGyroTiltVirtualMouseAlreadyCompiled)
                                break;
                            // The blank deflection struct is filled through ref, and the returned
                            // point list replaces the empty list created just after it. The
                            // trailing true differs from the false that the touchpad calls pass.
                            var tiltStandartMaxDeflection = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
                            var maxDeflectionPointsList = new List<JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT>();

                            maxDeflectionPointsList = PrepareDirectionalGroupDeflection(
                                controllerType,
                                bindingCollection.GyroTiltDirectionalGroup, ref tiltStandartMaxDeflection, licenseData,
                                ref needAdvancedMappingFeature, true);

                            // Inversion is read only from the group's Left and Up entries. Left
                            // mapped to MouseXRight sets the positive-left flag, and Up mapped to
                            // MouseYUp sets positive-down. Any other mapping leaves both false,
                            // and the Right and Down entries are never looked at.
                            bool GyroTiltMouseIsPositiveLeft = false;
                            bool GyroTiltMouseIsPositiveDown = false;

                            if (bindingCollection.GyroTiltDirectionalGroup.LeftDirectionValue.SingleActivator.MappedKey ==
                                KeyScanCodeV2.MouseXRight)
                                GyroTiltMouseIsPositiveLeft = true;

                            if (bindingCollection.GyroTiltDirectionalGroup.UpDirectionValue.SingleActivator.MappedKey ==
                                KeyScanCodeV2.MouseYUp)
                                GyroTiltMouseIsPositiveDown = true;

                            // Builds the press payload from the point list, the gyro sensitivity
                            // pair, the gyro smoothing and the Performance setting. A null result
                            // ends this binding without a macro and without setting the compiled
                            // flag, so the next gyro direction in the table tries again.
                            var result = GyroVirtualMouse(
                                gamepadBit,
                                ref maxDeflectionPointsList,
                                GyroTiltMouseIsPositiveLeft,
                                GyroTiltMouseIsPositiveDown,
                                mouseSensitivityMinVMouseGyroTiltSensitivityMode,
                                mouseSensitivityMaxVMouseGyroTiltSensitivityMode,
                                mouseSmoothingVMouseGyroTiltSensitivityMode,
                                configDataAnalyzer.Performance);

                            // A one-byte array is passed as the second payload for this macro.
                            var gamepadProfileData = new byte[1];

                            if (result == null || gamepadProfileData == null)
                                break;

                            // activatorString stays empty unless a trace tag is given. It is also
                            // handed to AddCustomMacrosToList, so the macro carries a description
                            // only in traced compiles.
                            var activatorString = string.Empty;
                            if (!string.IsNullOrEmpty(traceWriteTag))
                            {
                                const string mainActivatorName = "    Activator                         [Main   ]  ";
                                activatorString =
                                    $"Source    -> Gamepad [{controllerType.GetLetter()} {controllerIndex}: " + $"Gyro]" +
                                    "  ";
                                var totalActivatorDescription = mainActivatorName + activatorString;

                                const string mappingInfoGlobal = "Mapping";
                                // обрабатываем маппинги
                                var mappingInfo = mappingInfoGlobal;
                                mappingInfo += "   -> ";
                                // Флаг маппинга единичной кнопки
                                mappingInfo += "Single:";
                                mappingInfo += " Virtual Mouse";

                                Tracer.TraceWriteTag(traceWriteTag, totalActivatorDescription);
                                // The mapping line is indented by 49 spaces beneath the activator
                                // line.
                                Tracer.TraceWriteTag(traceWriteTag, "".PadLeft(49, ' ') + mappingInfo);
                            }

                            // Recorded before the add, so it holds the macroCounter value from
                            // just before this macro is added.
                            bindingCollection.GyroTiltDirectionalGroupMacroCounter = (int)macroCounter;

                            // The macro's source is the Gyro virtual global button's index plus
                            // one, so index 4 becomes source 5. GetVirtualGlobalButton receives
                            // currentVirtualGlobalButtonIndex by ref.
                            var source = (ushort)(virtualGlobalButtons
                                                      .GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex,
                                                          gamepadBit,
                                                          VirtualGlobalAnalogButtonEnum.Gyro, 0, true)
                                                      .VirtualGlobalButtonIndex +
                                                  1);
                            // Non-zero binding flags are used as they are, and zero falls back to
                            // 32. Every macro in this method applies the same rule.
                            var featureFlags = (uint)(binding.FeatureFlags != 0
                                ? binding.FeatureFlags
                                : 32);
                            // A false return is logged as the total-size error and aborts the
                            // whole compile. The compiled flag is set only after a successful add.
                            if (!AddCustomMacrosToList(
                                    ref controllerProfile, ref macroCounter, 0, ref result, ref gamepadProfileData
                                    , ref slotMacroList
                                    , ref currentMacroIndex, ref totalMacroSizeError, source, 0, 0,
                                    0, 0, 0, 0, 0,
                                    202, 0, 0, featureFlags, false, activatorString
                                ))
                            {
                                Tracer.TraceWrite("CompileGamepad: TotalMacroSizeError!");
                                return false;
                            }
                            isGyroTiltVirtualMouseAlreadyCompiled = true;
                            break;
                        }

                        // Touchpad 1 becomes a virtual mouse when its group allows that in analog
                        // mode for this controller type and is bound to an inverted mouse. This
                        // branch never sets the left-hand flag itself; it passes it by ref to
                        // CompileTrackPadToVirtualMouse and checks it first, so a second direction
                        // of the same pad breaks out.
                        if (bindingCollection.Touchpad1DirectionalGroup.IsAnalogModeVirtualMouseAllowed(controllerType) &&
                                 binding.GamepadButton.IsPhysicalTrackPad1Direction() && bindingCollection.Touchpad1DirectionalGroup.IsBoundToAnyInvertedMouse)
                        {
                            if (isLeftHandTouchpadVirtualTouchpadAlreadyCompiled)
                                break;

                            var bindingTouchGroup = bindingCollection.Touchpad1DirectionalGroup;
                            var tiltStandartMaxDeflection = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
                            var maxDeflectionPointsList = new List<JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT>();

                            // The trailing flag is false for touchpads, unlike the gyro and stick
                            // calls.
                            maxDeflectionPointsList = PrepareDirectionalGroupDeflection(
                                controllerType,
                                bindingTouchGroup, ref tiltStandartMaxDeflection, licenseData,
                                ref needAdvancedMappingFeature, false);

                            // The pad gets its own sensitivity pair, its own smoothing and its
                            // group's rotation. A false return aborts the whole compile.
                            if (!CompileTrackPadToVirtualMouse(
                                    controllerIndex
                                    , controllerType
                                    , ref controllerProfile
                                    , bindingTouchGroup
                                    , ref currentVirtualGlobalButtonIndex
                                    , ref virtualGlobalButtons
                                    , ref maxDeflectionPointsList
                                    , 0
                                    , ref macroCounter
                                    , ref totalMacroSizeError
                                    , ref slotMacroList
                                    , ref currentMacroIndex
                                    , ref isLeftHandTouchpadVirtualTouchpadAlreadyCompiled
                                    , mouseSensitivityMinVMouseTouchpad1SensitivityMode
                                    , mouseSensitivityMaxVMouseTouchpad1SensitivityMode
                                    , mouseSmoothingVMouseTouchpad1SensitivityMode
                                    , traceWriteTag
                                    , bindingCollection.Touchpad1DirectionalGroup.Rotation
                                ))
                            {
                                Tracer.TraceWrite("CompileGamepad: CompileTrackPadToVirtualMouse return false!");
                                return false;
                            }
                            // Recorded after the call, so it holds the counter value once this
                            // pad's macros are in, unlike the gyro counter above.
                            bindingCollection.LeftTouchpadDirectionalGroupMacroCounter = (int)macroCounter;

                            break;
                        }
                        else if (bindingCollection.Touchpad2DirectionalGroup.IsAnalogModeVirtualMouseAllowed(controllerType) &&
                                 binding.GamepadButton.IsPhysicalTrackPad2Direction() && bindingCollection.Touchpad2DirectionalGroup.IsBoundToAnyInvertedMouse)
                        {
                            // The mirror of the touchpad 1 branch, with touchpad 2's flag,
                            // sensitivity pair, smoothing and rotation, and its result recorded in
                            // the right touchpad counter.
                            if (isRightHandTouchpadVirtualTouchpadAlreadyCompiled)
                                break;

                            var bindingTouchGroup = bindingCollection.Touchpad2DirectionalGroup;
                            var tiltStandartMaxDeflection = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
                            var maxDeflectionPointsList = new List<JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT>();

                            maxDeflectionPointsList = PrepareDirectionalGroupDeflection(
                                controllerType,
                                bindingTouchGroup, ref tiltStandartMaxDeflection, licenseData,
                                ref needAdvancedMappingFeature, false);

                            if (!CompileTrackPadToVirtualMouse(
                                    controllerIndex
                                    , controllerType
                                    , ref controllerProfile
                                    , bindingTouchGroup
                                    , ref currentVirtualGlobalButtonIndex
                                    , ref virtualGlobalButtons
                                    , ref maxDeflectionPointsList
                                    , 0
                                    , ref macroCounter
                                    , ref totalMacroSizeError
                                    , ref slotMacroList
                                    , ref currentMacroIndex
                                    , ref isRightHandTouchpadVirtualTouchpadAlreadyCompiled
                                    , mouseSensitivityMinVMouseTouchpad2SensitivityMode
                                    , mouseSensitivityMaxVMouseTouchpad2SensitivityMode,
                                    mouseSmoothingVMouseTouchpad2SensitivityMode,
                                    traceWriteTag
                                    , bindingCollection.Touchpad2DirectionalGroup.Rotation
                                ))
                            {
                                Tracer.TraceWrite("CompileGamepad: CompileTrackPadToVirtualMouse return false!");
                                return false;
                            }
                            bindingCollection.RightTouchpadDirectionalGroupMacroCounter = (int)macroCounter;
                            break;
                        }
                        else
                        {
                            // Per-direction stick-to-mouse compile. The defaults here are the
                            // global sensitivity, an empty point list and zero rotation. A
                            // touchpad direction keeps all three, because none of the four group
                            // blocks below matches it.
                            var mouseSensitivity = (byte) bindingCollection.MouseSensitivity;
                            var deflections = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
                            var maxDeflectionPointsList = new List<JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT>();

                            short rotation = 0;
                            // The four blocks are separate ifs, and each one overwrites the point
                            // list, sensitivity and rotation. If more than one matched, the last
                            // would win.
                            if (binding.GamepadButton.IsLeftStickDirection())
                            {
                                rotation = bindingCollection.LeftStickDirectionalGroup.Rotation;
                                // Elliptic zoning is passed only for Y-axis directions of a group
                                // that enables it. X-axis directions always pass false.
                                var isEllipticZoningYaxis = binding.GamepadButton.IsLeftStickDirectionYAxis() &&
                                                            bindingCollection.LeftStickDirectionalGroup.IsEllipticZoning;
                                maxDeflectionPointsList = PrepareDirectionalGroupDeflection(controllerType,
                                    bindingCollection.LeftStickDirectionalGroup, ref deflections, licenseData, ref needAdvancedMappingFeature, true, isEllipticZoningYaxis);
                                // Example: left stick right mapped to a mouse X axis uses the left
                                // group's Min value. Left stick up mapped to a mouse Y axis passes
                                // the Y test and uses Max instead.
                                mouseSensitivity = mouseSensitivityMinVMouseLeftStickSensitivityMode;

                                if (KeyScanCodeV2.IsMappedKeyByteMouseAnalogY(binding.SingleActivator.MappedKeyBytes))
                                    mouseSensitivity =
                                        mouseSensitivityMaxVMouseLeftStickSensitivityMode;
                            }

                            if (binding.GamepadButton.IsRightStickDirection())
                            {
                                rotation = bindingCollection.RightStickDirectionalGroup.Rotation;
                                var isEllipticZoningYaxis = binding.GamepadButton.IsRightStickDirectionYAxis() &&
                                                            bindingCollection.RightStickDirectionalGroup.IsEllipticZoning;
                                maxDeflectionPointsList = PrepareDirectionalGroupDeflection(controllerType,
                                    bindingCollection.RightStickDirectionalGroup, ref deflections, licenseData, ref needAdvancedMappingFeature, true, isEllipticZoningYaxis);
                                mouseSensitivity = mouseSensitivityMinVMouseRightStickSensitivityMode;

                                if (KeyScanCodeV2.IsMappedKeyByteMouseAnalogY(binding.SingleActivator.MappedKeyBytes))
                                    mouseSensitivity =
                                        mouseSensitivityMaxVMouseRightStickSensitivityMode;
                            }

                            if (binding.GamepadButton.IsAdditionalStickDirection())
                            {
                                rotation = bindingCollection.AdditionalStickDirectionalGroup.Rotation;
                                var isEllipticZoningYaxis = binding.GamepadButton.IsAdditionalStickDirectionYAxis() &&
                                                            bindingCollection.AdditionalStickDirectionalGroup.IsEllipticZoning;
                                maxDeflectionPointsList = PrepareDirectionalGroupDeflection(controllerType,
                                    bindingCollection.AdditionalStickDirectionalGroup, ref deflections, licenseData, ref needAdvancedMappingFeature, true, isEllipticZoningYaxis);
                                mouseSensitivity = mouseSensitivityMinVMouseAdditionalStickSensitivityMode;
                                if (KeyScanCodeV2.IsMappedKeyByteMouseAnalogY(binding.SingleActivator.MappedKeyBytes))
                                    mouseSensitivity =
                                        mouseSensitivityMaxVMouseAdditionalStickSensitivityMode;
                            }

                            // Gyro directions keep rotation 0, and their deflection is prepared
                            // without the elliptic flag. The sensitivity choice follows the same
                            // Min/Max rule as the sticks.
                            if (binding.GamepadButton.IsAnyGyroTiltDirection())
                            {
                                maxDeflectionPointsList = PrepareDirectionalGroupDeflection(controllerType,
                                    bindingCollection.GyroTiltDirectionalGroup, ref deflections, licenseData, ref needAdvancedMappingFeature, true);
                                mouseSensitivity = mouseSensitivityMinVMouseGyroTiltSensitivityMode;
                                if (KeyScanCodeV2.IsMappedKeyByteMouseAnalogY(binding.SingleActivator.MappedKeyBytes))
                                    mouseSensitivity =
                                        mouseSensitivityMaxVMouseGyroTiltSensitivityMode;
                            }

                            // totalActivatorDescription goes to CompileStickMouse and
                            // activatorString to AddMacrosToList. Both stay empty when tracing is
                            // off.
                            var activatorString = string.Empty;
                            var totalActivatorDescription = string.Empty;
                            if (!string.IsNullOrEmpty(traceWriteTag))
                            {
                                const string mainActivatorName = "    Activator                         [Main   ]  ";
                                activatorString =
                                    $"Source    -> Gamepad [{controllerType.GetLetter()} {controllerIndex}: " + $"{GetGamepadButtonDescriptionForTrace(binding.GamepadButton, controllerType, mouseSensitivityAll)}" +
                                    "]  ";
                                totalActivatorDescription = mainActivatorName + activatorString;
                            }
                            // CompileStickMouse fills the binding's MacroCompilerButtonBinding.
                            // The curve is fixed to linear, and the wheel deflection comes from
                            // the collection. A false return ends this binding without a macro.
                            if (!binding.MacroCompilerButtonBinding.CompileStickMouse(
                                    gamepadBit,
                                    mouseSensitivityAll,
                                    ref maxDeflectionPointsList,
                                    isFlydigiApex2,
                                    configDataAnalyzer.Performance,
                                    mouseSensitivity,
                                    (byte) bindingCollection.WheelDeflection,
                                    traceWriteTag, totalActivatorDescription, REWASD_CURVE_TYPE.XBEliteCurveLinear,0,
                                    rotation
                                    )
                                )
                                break;

                            // Even after a successful compile, null press bytes leave nothing to
                            // add, so the binding ends here.
                            if (!binding.MacroCompilerButtonBinding.IsCompiledPressMacroBytesNotNull)
                                break;

                            // The limit is checked after the press bytes exist and before the add.
                            // Reaching 2048, which the trace reports as the macro maximum, aborts
                            // the whole compile rather than skipping this binding.
                            if (macroCounter >= 2048)
                            {
                                Tracer.TraceWrite("CompileGamepad: macro counter >= REWASD_MAX_MACROS");
                                return false;
                            }

                            // A button that is not valid for this controller type is dropped
                            // without error, after CompileStickMouse has already run.
                            if(!IsGamepadButtonValid(binding.GamepadButton, controllerType, mouseSensitivityAll))
                                break;
                            
                            byte varFlags = 0;
                            // Bit value 2 is set only for gyro YZ directions in gyro mode. In
                            // every other case varFlags stays 0.
                            if (binding.GamepadButton.IsGyroYZDirection() && !mouseSensitivityAll)
                                varFlags |= 2;

                            // When the button maps to a virtual global analog enum, the source is
                            // that virtual global button's index plus one, with direction 0.
                            // Otherwise the source is the physical button index plus one, with
                            // gamepadBit as direction. For example, physical index 9 on slot 1
                            // gives source 10 and direction 2. Only the first of the four entries
                            // is filled.
                            var isVirtualGlobalAnalogEnumValid = IsVirtualGlobalAnalogEnumValid(binding.GamepadButton, mouseSensitivityAll);
                            var virtualGlobalButtonAnalog = isVirtualGlobalAnalogEnumValid
                                // пришли от стика - пытаемся запомнить "волатил" индекс
                                ? virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex,
                                    gamepadBit, GetVirtualGlobalAnalogEnum(binding.GamepadButton, mouseSensitivityAll),
                                    0, true)
                                : null;

                            ushort[] _sources =
                            {
                                isVirtualGlobalAnalogEnumValid
                                    ? (ushort)(virtualGlobalButtonAnalog.VirtualGlobalButtonIndex + 1)
                                    : (ushort)(GetGamepadButtonIndex(binding.GamepadButton, controllerType,
                                        mouseSensitivityAll) + 1), 0,
                                0, 0
                            };
                            ushort[] _dirs =
                            {
                                isVirtualGlobalAnalogEnumValid ? (ushort)0 : gamepadBit, 0, 0, 0
                            };
                            var featureFlags = (uint)(binding.FeatureFlags != 0
                                ? binding.FeatureFlags
                                : 32);
                            // AddMacrosToList takes the binding by ref and reads its compiled
                            // press bytes. All the trailing booleans are false here, and a failure
                            // aborts the compile.
                            if (!AddMacrosToList(ref controllerProfile, ref macroCounter, 0, ref binding, ref slotMacroList
                                    , ref currentMacroIndex,
                                    ref totalMacroSizeError,
                                    _sources,
                                    _dirs,
                                    202, 0, varFlags, featureFlags, false,
                                    false,
                                    false,
                                    false, false,
                                    activatorString
                                ))
                            {
                                Tracer.TraceWrite("CompileGamepad: TotalMacroSizeError!");
                                return false;
                            }
                            break;
                        }
                    }
                }

                // Second stage. It takes stick directions whose group is not diagonal, every gyro
                // tilt direction, and touchpad directions in analog mode. A diagonal stick
                // direction skips this stage and the touchpad stage and reaches
                // CompileGamepadBinding.
                if ((binding.GamepadButton.IsLeftStickDirection() && !isLeftStickDiagonal) ||
                    (binding.GamepadButton.IsRightStickDirection() && !isRightStickDiagonal) ||
                    (binding.GamepadButton.IsAdditionalStickDirection() && !isAdditionalStickDiagonal)
                    || binding.IsAnyGyroTiltDirection ||
                    (binding.IsPhysicalTrackPad1Direction && bindingCollection.Touchpad1DirectionalGroup.TouchpadAnalogMode) ||
                    (binding.IsPhysicalTrackPad2Direction && bindingCollection.Touchpad2DirectionalGroup.TouchpadAnalogMode)
                    )
                {
                    // Only virtual-gamepad direction, flick-stick and virtual-gyro mappings are
                    // handled here. Once inside, the block always ends in break, so none of these
                    // bindings reaches CompileGamepadBinding. Other mappings fall through to the
                    // touchpad stage.
                    if (KeyScanCodeV2.IsMappedVirtualGamepadDirection(binding.SingleActivator.MappedKeyBytes)
                        || KeyScanCodeV2.IsMappedKeyByteMouseFlickStick(binding.SingleActivator.MappedKeyBytes)
                        || KeyScanCodeV2.IsMappedVirtualGamepadGyro(binding.SingleActivator.MappedKeyBytes)
                        )
                    {

                        // The point list for the current direction's group is prepared before any
                        // branch runs, so every branch below gets the deflection of the group that
                        // owns this direction, including the branches that compile a whole group.
                        // The flag argument is false when the group is bound to a virtual left or
                        // right stick and true otherwise. The gyro call always passes true.
                        var maxDeflectionPointsConverted = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
                        var maxDeflectionPointsList = new List<JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT>();

                        if (binding.GamepadButton.IsLeftStickDirection())
                            maxDeflectionPointsList = PrepareDirectionalGroupDeflection(controllerType,
                                bindingCollection.LeftStickDirectionalGroup, ref maxDeflectionPointsConverted, licenseData
                                , ref needAdvancedMappingFeature
                                , !bindingCollection.LeftStickDirectionalGroup.IsBoundToVirtualLeftStick &&
                                  !bindingCollection.LeftStickDirectionalGroup.IsBoundToVirtualRightStick, 
                                  binding.GamepadButton.IsLeftStickDirectionYAxis() &&
                                  bindingCollection.LeftStickDirectionalGroup.IsEllipticZoning);

                        if (binding.GamepadButton.IsRightStickDirection())
                            maxDeflectionPointsList = PrepareDirectionalGroupDeflection(controllerType,
                                bindingCollection.RightStickDirectionalGroup, ref maxDeflectionPointsConverted,
                                licenseData, ref needAdvancedMappingFeature
                                , 
                                !bindingCollection.RightStickDirectionalGroup.IsBoundToVirtualLeftStick &&
                                  !bindingCollection.RightStickDirectionalGroup.IsBoundToVirtualRightStick,
                                  binding.GamepadButton.IsRightStickDirectionYAxis() &&
                                  bindingCollection.RightStickDirectionalGroup.IsEllipticZoning);

                        if (binding.GamepadButton.IsAdditionalStickDirection())
                            maxDeflectionPointsList = PrepareDirectionalGroupDeflection(controllerType,
                                bindingCollection.AdditionalStickDirectionalGroup, ref maxDeflectionPointsConverted,
                                licenseData, ref needAdvancedMappingFeature
                                , 
                                !bindingCollection.AdditionalStickDirectionalGroup.IsBoundToVirtualLeftStick &&
                                  !bindingCollection.AdditionalStickDirectionalGroup.IsBoundToVirtualRightStick,
                                  binding.GamepadButton.IsAdditionalStickDirectionYAxis() &&
                                  bindingCollection.AdditionalStickDirectionalGroup.IsEllipticZoning);

                        if (binding.GamepadButton.IsAnyGyroTiltDirection())
                            maxDeflectionPointsList = PrepareDirectionalGroupDeflection(controllerType,
                                bindingCollection.GyroTiltDirectionalGroup, ref maxDeflectionPointsConverted, licenseData, ref needAdvancedMappingFeature, true);


                        // Touchpad deflection is prepared only when the pad allows virtual-stick
                        // analog mode. Otherwise the list stays empty for the branches below.
                        if (bindingCollection.Touchpad1DirectionalGroup.IsAnalogModeVirtualStickAllowed(controllerType) &&
                            binding.GamepadButton.IsPhysicalTrackPad1Direction())
                            maxDeflectionPointsList = PrepareDirectionalGroupDeflection(controllerType,
                                bindingCollection.Touchpad1DirectionalGroup, ref maxDeflectionPointsConverted,
                                licenseData, ref needAdvancedMappingFeature
                                , 
                                !bindingCollection.Touchpad1DirectionalGroup.IsBoundToVirtualLeftStick &&
                                  !bindingCollection.Touchpad1DirectionalGroup.IsBoundToVirtualRightStick,
                                false);

                        if (bindingCollection.Touchpad2DirectionalGroup.IsAnalogModeVirtualStickAllowed(controllerType) &&
                            binding.GamepadButton.IsPhysicalTrackPad2Direction())
                            maxDeflectionPointsList = PrepareDirectionalGroupDeflection(controllerType,
                                bindingCollection.Touchpad2DirectionalGroup, ref maxDeflectionPointsConverted,
                                licenseData, ref needAdvancedMappingFeature
                                , 
                                !bindingCollection.Touchpad2DirectionalGroup.IsBoundToVirtualLeftStick &&
                                  !bindingCollection.Touchpad2DirectionalGroup.IsBoundToVirtualRightStick,
                                false);

                        // A left stick group bound to either virtual stick compiles once, into a
                        // press/release pair that reads the physical left stick and writes the
                        // absolute axes chosen below.
                        if (binding.GamepadButton.IsLeftStickDirection() &&
                            (bindingCollection.LeftStickDirectionalGroup.IsBoundToVirtualLeftStick ||
                             bindingCollection.LeftStickDirectionalGroup.IsBoundToVirtualRightStick
                            ))
                        {
                            if (isStickLeftVirtualStickAlreadyCompiled)
                                break;

                            var isLeftSource = false;
                            var isUpSource = false;
                            // The defaults write the same stick of the virtual gamepad. Mapping a
                            // direction to the opposite direction sets the invert flag, and mapping
                            // it to the right stick switches the target axis. Any other mapping
                            // keeps the defaults.
                            byte sourceLocalAbsX = (byte)REWASD_MACRO_COMMAND.m_virtual_left_stick_x_abs;
                            byte sourceLocalAbsY = (byte)REWASD_MACRO_COMMAND.m_virtual_left_stick_y_abs;

                            // Example: Left mapped to RightStickRight sets target right-stick X
                            // and isLeftSource. Up mapped to LeftStickDown keeps left-stick Y and
                            // sets isUpSource. Only the Left and Up entries are read, so the Right
                            // and Down mappings never change the axes.
                            if (bindingCollection.LeftStickDirectionalGroup.LeftDirectionValue.SingleActivator
                                    .MappedKey == KeyScanCodeV2.GamepadButtonLeftStickRight)
                                isLeftSource = true;
                            else if (bindingCollection.LeftStickDirectionalGroup.LeftDirectionValue.SingleActivator
                                         .MappedKey == KeyScanCodeV2.GamepadButtonRightStickLeft)
                                sourceLocalAbsX = (byte)REWASD_MACRO_COMMAND.m_virtual_right_stick_x_abs;
                            else if (bindingCollection.LeftStickDirectionalGroup.LeftDirectionValue.SingleActivator
                                         .MappedKey == KeyScanCodeV2.GamepadButtonRightStickRight)
                            {
                                sourceLocalAbsX = (byte)REWASD_MACRO_COMMAND.m_virtual_right_stick_x_abs;
                                isLeftSource = true;
                            }

                            if (bindingCollection.LeftStickDirectionalGroup.UpDirectionValue.SingleActivator.MappedKey ==
                                KeyScanCodeV2.GamepadButtonLeftStickDown)
                                isUpSource = true;
                            else if (bindingCollection.LeftStickDirectionalGroup.UpDirectionValue.SingleActivator
                                         .MappedKey == KeyScanCodeV2.GamepadButtonRightStickUp)
                                sourceLocalAbsY = (byte)REWASD_MACRO_COMMAND.m_virtual_right_stick_y_abs;
                            else if (bindingCollection.LeftStickDirectionalGroup.UpDirectionValue.SingleActivator
                                         .MappedKey == KeyScanCodeV2.GamepadButtonRightStickDown)
                            {
                                sourceLocalAbsY = (byte)REWASD_MACRO_COMMAND.m_virtual_right_stick_y_abs;
                                isUpSource = true;
                            }

                            // The relative-axis variable indices are derived from the chosen
                            // target commands, so they follow any switch to the other stick. The
                            // press and release builders receive the same four values.
                            var varGlobIndexRelativeAxisX =
                                GetVarGlobalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)sourceLocalAbsX);
                            var varLocalIndexRelativeAxisX =
                                GetVarLocalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)sourceLocalAbsX);
                            var varGlobIndexRelativeAxisY =
                                GetVarGlobalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)sourceLocalAbsY);
                            var varLocalIndexRelativeAxisY =
                                GetVarLocalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)sourceLocalAbsY);

                            // The left stick passes 5 as the stick index, and the right and
                            // additional stick branches pass 6. Press and release get the same
                            // value.
                            const byte gamepadStickIndex = 5;
                            // Reads the physical left stick with specialMode on and applies the
                            // left group's rotation. The point list is the one prepared for the
                            // left stick group above.
                            var result = VirtualStickPress(
                                controllerType,
                                gamepadBit, REWASD_MACRO_COMMAND.m_get_left_stick, sourceLocalAbsX, sourceLocalAbsY,
                                varGlobIndexRelativeAxisX, varLocalIndexRelativeAxisX, varGlobIndexRelativeAxisY,
                                varLocalIndexRelativeAxisY, ref maxDeflectionPointsList, isLeftSource, isUpSource,
                                gamepadStickIndex, configDataAnalyzer.Performance, 0, 0, 0,
                                specialMode: true,
                                rotation: bindingCollection.LeftStickDirectionalGroup.Rotation
                            );
                            var resultRelease = VirtualStickRelease(sourceLocalAbsX, sourceLocalAbsY, varGlobIndexRelativeAxisX,
                                varLocalIndexRelativeAxisX, varGlobIndexRelativeAxisY, varLocalIndexRelativeAxisY,
                                gamepadStickIndex);

                            // If either builder returns null, the binding ends without a macro and
                            // the compiled flag stays clear, so the next left-stick direction
                            // retries.
                            if (result is null || resultRelease is null)
                                break;

                            // The virtual global button is fetched before the trace so its index
                            // can appear in the activator text. The three stick branches pass 50
                            // here, where the gyro calls pass 0.
                            var virtualGlobalButton = virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex,
                                gamepadBit, VirtualGlobalAnalogButtonEnum.LeftStick, 50, true);

                            var activatorString = string.Empty;
                            if (!string.IsNullOrEmpty(traceWriteTag))
                            {
                                const string mainActivatorName = "    Activator                         [Main   ]  ";
                                activatorString =
                                    $"Source    -> Gamepad [{controllerType.GetLetter()} {controllerIndex}: " + $"LeftStick] " +
                                    $" (VGB: {virtualGlobalButton.VirtualGlobalButtonIndex}) ";
                                var totalActivatorDescription = mainActivatorName + activatorString;

                                const string mappingInfoGlobal = "Mapping";
                                // обрабатываем маппинги
                                var mappingInfo = mappingInfoGlobal;
                                mappingInfo += "   -> ";
                                // Флаг маппинга единичной кнопки
                                mappingInfo += "Single:";
                                mappingInfo += bindingCollection.LeftStickDirectionalGroup.IsBoundToVirtualLeftStick
                                    ? " Virtual LeftStick"
                                    : " Virtual RightStick";

                                Tracer.TraceWriteTag(traceWriteTag, totalActivatorDescription);
                                Tracer.TraceWriteTag(traceWriteTag, "".PadLeft(49, ' ') + mappingInfo);
                            }

                            // Recorded before the add, as in the gyro virtual-mouse branch.
                            bindingCollection.LeftStickDirectionalGroupMacroCounter = (int)macroCounter;

                            var featureFlags = (uint)(binding.FeatureFlags != 0
                                ? binding.FeatureFlags
                                : 32);
                            // The source is the virtual global button index plus one. In the
                            // argument list, the value after 202, 0 is 8 in the three stick
                            // branches and 0 in the gyro and virtual-gyro ones.
                            var source = (ushort)(virtualGlobalButton.VirtualGlobalButtonIndex + 1);
                            if (!AddCustomMacrosToList(ref controllerProfile, ref macroCounter, 0, ref result, ref resultRelease
                                    , ref slotMacroList
                                    , ref currentMacroIndex, ref totalMacroSizeError, source, 0, 0,
                                    0, 0, 0, 0, 0, 202, 0, 8,
                                    featureFlags, false, activatorString
                                ))
                            {
                                Tracer.TraceWrite("CompileGamepad: TotalMacroSizeError!");
                                return false;
                            }

                            // Set only after a successful add, so a failed or null build leaves
                            // the group open for the next direction.
                            isStickLeftVirtualStickAlreadyCompiled = true;
                            break;
                        }

                        // Mirror of the left stick branch. It defaults to the right-stick target
                        // axes and uses left-stick keys where that branch uses right-stick keys:
                        // Left mapped to LeftStickLeft switches X to the left stick, and
                        // LeftStickRight switches and inverts.
                        if (binding.GamepadButton.IsRightStickDirection() &&
                            (bindingCollection.RightStickDirectionalGroup.IsBoundToVirtualLeftStick ||
                             bindingCollection.RightStickDirectionalGroup.IsBoundToVirtualRightStick
                            ))
                        {
                            if (isStickRightVirtualStickAlreadyCompiled)
                                break;

                            var isLeftSource = false;
                            var isUpSource = false;
                            byte sourceLocalAbsX = (byte)REWASD_MACRO_COMMAND.m_virtual_right_stick_x_abs;
                            byte sourceLocalAbsY = (byte)REWASD_MACRO_COMMAND.m_virtual_right_stick_y_abs;

                            if (bindingCollection.RightStickDirectionalGroup.LeftDirectionValue.SingleActivator
                                    .MappedKey == KeyScanCodeV2.GamepadButtonRightStickRight)
                                isLeftSource = true;
                            else if (bindingCollection.RightStickDirectionalGroup.LeftDirectionValue.SingleActivator
                                         .MappedKey == KeyScanCodeV2.GamepadButtonLeftStickLeft)
                                sourceLocalAbsX = (byte)REWASD_MACRO_COMMAND.m_virtual_left_stick_x_abs;
                            else if (bindingCollection.RightStickDirectionalGroup.LeftDirectionValue.SingleActivator
                                         .MappedKey == KeyScanCodeV2.GamepadButtonLeftStickRight)
                            {
                                sourceLocalAbsX = (byte)REWASD_MACRO_COMMAND.m_virtual_left_stick_x_abs;
                                isLeftSource = true;
                            }

                            if (bindingCollection.RightStickDirectionalGroup.UpDirectionValue.SingleActivator.MappedKey ==
                                KeyScanCodeV2.GamepadButtonRightStickDown)
                                isUpSource = true;
                            else if (bindingCollection.RightStickDirectionalGroup.UpDirectionValue.SingleActivator
                                         .MappedKey == KeyScanCodeV2.GamepadButtonLeftStickUp)
                                sourceLocalAbsY = (byte)REWASD_MACRO_COMMAND.m_virtual_left_stick_y_abs;
                            else if (bindingCollection.RightStickDirectionalGroup.UpDirectionValue.SingleActivator
                                         .MappedKey == KeyScanCodeV2.GamepadButtonLeftStickDown)
                            {
                                sourceLocalAbsY = (byte)REWASD_MACRO_COMMAND.m_virtual_left_stick_y_abs;
                                isUpSource = true;
                            }

                            var varGlobIndexRelativeAxisX =
                                GetVarGlobalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)sourceLocalAbsX);
                            var varLocalIndexRelativeAxisX =
                                GetVarLocalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)sourceLocalAbsX);
                            var varGlobIndexRelativeAxisY =
                                GetVarGlobalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)sourceLocalAbsY);
                            var varLocalIndexRelativeAxisY =
                                GetVarLocalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)sourceLocalAbsY);

                            const byte gamepadStickIndex = 6;
                            // Reads the physical right stick. Unlike the left stick press, it also
                            // forwards the native-mode flag as additionalStickNativeMode.
                            var result = VirtualStickPress(
                                controllerType, gamepadBit, REWASD_MACRO_COMMAND.m_get_right_stick, sourceLocalAbsX, sourceLocalAbsY,
                                varGlobIndexRelativeAxisX, varLocalIndexRelativeAxisX, varGlobIndexRelativeAxisY,
                                varLocalIndexRelativeAxisY, ref maxDeflectionPointsList,
                                isLeftSource, isUpSource, gamepadStickIndex, configDataAnalyzer.Performance, 0, 0, 0,
                                specialMode: true, rotation: bindingCollection.RightStickDirectionalGroup.Rotation, additionalStickNativeMode: isFlydigiApex2
                            );
                            var resultRelease = VirtualStickRelease(sourceLocalAbsX, sourceLocalAbsY, varGlobIndexRelativeAxisX,
                                varLocalIndexRelativeAxisX, varGlobIndexRelativeAxisY, varLocalIndexRelativeAxisY,
                                gamepadStickIndex);

                            if (result is null || resultRelease is null)
                                break;

                            var virtualGlobalButton = virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex,
                                gamepadBit, VirtualGlobalAnalogButtonEnum.RightStick, 50, true);

                            var activatorString = string.Empty;
                            if (!string.IsNullOrEmpty(traceWriteTag))
                            {
                                const string mainActivatorName = "    Activator                         [Main   ]  ";
                                activatorString =
                                    $"Source    -> Gamepad [{controllerType.GetLetter()} {controllerIndex}: " +
                                    $"RightStick] (VGB: {virtualGlobalButton.VirtualGlobalButtonIndex}) ";
                                var totalActivatorDescription = mainActivatorName + activatorString;

                                const string mappingInfoGlobal = "Mapping";
                                // обрабатываем маппинги
                                var mappingInfo = mappingInfoGlobal;
                                mappingInfo += "   -> ";
                                // Флаг маппинга единичной кнопки
                                mappingInfo += "Single:";
                                mappingInfo += bindingCollection.RightStickDirectionalGroup.IsBoundToVirtualLeftStick
                                    ? " Virtual LeftStick"
                                    : " Virtual RightStick";

                                Tracer.TraceWriteTag(traceWriteTag, totalActivatorDescription);
                                Tracer.TraceWriteTag(traceWriteTag, "".PadLeft(49, ' ') + mappingInfo);
                            }

                            bindingCollection.RightStickDirectionalGroupMacroCounter = (int)macroCounter;

                            var featureFlags = (uint)(binding.FeatureFlags != 0
                                ? binding.FeatureFlags
                                : 32);
                            var source = (ushort)(virtualGlobalButton.VirtualGlobalButtonIndex + 1);
                            if (!AddCustomMacrosToList(ref controllerProfile, ref macroCounter, 0, ref result,
                                    ref resultRelease, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError, source, 0, 0,
                                    0, 0, 0, 0, 0, 202, 0, 8,
                                    featureFlags, false, activatorString
                                ))
                            {
                                Tracer.TraceWrite("CompileGamepad: TotalMacroSizeError!");
                                return false;
                            }

                            // Shares this flag with the right-stick flick branch below, so a group
                            // compiled here is not compiled again as a flick stick.
                            isStickRightVirtualStickAlreadyCompiled = true;
                            break;
                        }

                        // The separate additional-stick branch runs only for the controller family
                        // that also forces the yaw bit, and only outside native mode. In native
                        // mode, such directions fall through to the remaining checks of this
                        // stage.
                        if (controllerType.IsFlydigi() && !isFlydigiApex2 && binding.GamepadButton.IsAdditionalStickDirection() &&
                            (bindingCollection.AdditionalStickDirectionalGroup.IsBoundToVirtualLeftStick ||
                             bindingCollection.AdditionalStickDirectionalGroup.IsBoundToVirtualRightStick
                            ))
                        {
                            if (isAdditionalStickVirtualStickAlreadyCompiled)
                                break;

                            var isLeftSource = false;
                            var isUpSource = false;
                            // Defaults target the virtual right stick, with the same invert and
                            // switch rules as the right stick branch.
                            byte sourceLocalAbsX = (byte)REWASD_MACRO_COMMAND.m_virtual_right_stick_x_abs;
                            byte sourceLocalAbsY = (byte)REWASD_MACRO_COMMAND.m_virtual_right_stick_y_abs;

                            if (bindingCollection.AdditionalStickDirectionalGroup.LeftDirectionValue.SingleActivator
                                    .MappedKey == KeyScanCodeV2.GamepadButtonRightStickRight)
                                isLeftSource = true;
                            else if (bindingCollection.AdditionalStickDirectionalGroup.LeftDirectionValue.SingleActivator
                                         .MappedKey == KeyScanCodeV2.GamepadButtonLeftStickLeft)
                                sourceLocalAbsX = (byte)REWASD_MACRO_COMMAND.m_virtual_left_stick_x_abs;
                            else if (bindingCollection.AdditionalStickDirectionalGroup.LeftDirectionValue.SingleActivator
                                         .MappedKey == KeyScanCodeV2.GamepadButtonLeftStickRight)
                            {
                                sourceLocalAbsX = (byte)REWASD_MACRO_COMMAND.m_virtual_left_stick_x_abs;
                                isLeftSource = true;
                            }

                            if (bindingCollection.AdditionalStickDirectionalGroup.UpDirectionValue.SingleActivator
                                    .MappedKey == KeyScanCodeV2.GamepadButtonRightStickDown)
                                isUpSource = true;
                            else if (bindingCollection.AdditionalStickDirectionalGroup.UpDirectionValue.SingleActivator
                                         .MappedKey == KeyScanCodeV2.GamepadButtonLeftStickUp)
                                sourceLocalAbsY = (byte)REWASD_MACRO_COMMAND.m_virtual_left_stick_y_abs;
                            else if (bindingCollection.AdditionalStickDirectionalGroup.UpDirectionValue.SingleActivator
                                         .MappedKey == KeyScanCodeV2.GamepadButtonLeftStickDown)
                            {
                                sourceLocalAbsY = (byte)REWASD_MACRO_COMMAND.m_virtual_left_stick_y_abs;
                                isUpSource = true;
                            }

                            var varGlobIndexRelativeAxisX =
                                GetVarGlobalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)sourceLocalAbsX);
                            var varLocalIndexRelativeAxisX =
                                GetVarLocalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)sourceLocalAbsX);
                            var varGlobIndexRelativeAxisY =
                                GetVarGlobalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)sourceLocalAbsY);
                            var varLocalIndexRelativeAxisY =
                                GetVarLocalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)sourceLocalAbsY);

                            // Uses 6, the same stick index as the right stick.
                            const byte gamepadStickIndex = 6;


                            // Reads through m_get_trigger with additionalStick set, and applies
                            // the additional group's rotation.
                            var result = VirtualStickPress(
                                controllerType,
                                gamepadBit, REWASD_MACRO_COMMAND.m_get_trigger, sourceLocalAbsX, sourceLocalAbsY,
                                varGlobIndexRelativeAxisX, varLocalIndexRelativeAxisX, varGlobIndexRelativeAxisY,
                                varLocalIndexRelativeAxisY, ref maxDeflectionPointsList,
                                isLeftSource, isUpSource, gamepadStickIndex, configDataAnalyzer.Performance, 0, 0, 0,
                                specialMode: true, rotation: bindingCollection.AdditionalStickDirectionalGroup.Rotation,
                                additionalStick: true
                            );
                            var resultRelease = VirtualStickRelease(sourceLocalAbsX, sourceLocalAbsY, varGlobIndexRelativeAxisX,
                                varLocalIndexRelativeAxisX, varGlobIndexRelativeAxisY, varLocalIndexRelativeAxisY,
                                gamepadStickIndex);

                            if (result is null || resultRelease is null)
                                break;

                            var virtualGlobalButton = virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex,
                                gamepadBit, VirtualGlobalAnalogButtonEnum.AdditionalStick, 50, true);

                            var activatorString = string.Empty;
                            if (!string.IsNullOrEmpty(traceWriteTag))
                            {
                                const string mainActivatorName = "    Activator                         [Main   ]  ";
                                activatorString =
                                    $"Source    -> Gamepad [{controllerType.GetLetter()} {controllerIndex}: " +
                                    $"AdditionalStick] (VGB: {virtualGlobalButton.VirtualGlobalButtonIndex}) ";
                                var totalActivatorDescription = mainActivatorName + activatorString;

                                const string mappingInfoGlobal = "Mapping";
                                // обрабатываем маппинги
                                var mappingInfo = mappingInfoGlobal;
                                mappingInfo += "   -> ";
                                // Флаг маппинга единичной кнопки
                                mappingInfo += "Single:";
                                mappingInfo += bindingCollection.AdditionalStickDirectionalGroup.IsBoundToVirtualLeftStick
                                    ? " Virtual LeftStick"
                                    : " Virtual RightStick";

                                Tracer.TraceWriteTag(traceWriteTag, totalActivatorDescription);
                                Tracer.TraceWriteTag(traceWriteTag, "".PadLeft(49, ' ') + mappingInfo);
                            }

                            // Recorded before the add, like the other stick branches.
                            bindingCollection.AdditionalStickDirectionalGroupMacroCounter = (int)macroCounter;

                            var featureFlags = (uint)(binding.FeatureFlags != 0
                                ? binding.FeatureFlags
                                : 32);
                            var source = (ushort)(virtualGlobalButton.VirtualGlobalButtonIndex + 1);
                            if (!AddCustomMacrosToList(ref controllerProfile, ref macroCounter, 0, ref result,
                                    ref resultRelease, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError, source, 0, 0,
                                    0, 0, 0, 0, 0, 202, 0, 8,
                                    featureFlags, false, activatorString
                                ))
                            {
                                Tracer.TraceWrite("CompileGamepad: TotalMacroSizeError!");
                                return false;
                            }

                            isAdditionalStickVirtualStickAlreadyCompiled = true;
                            break;
                        }

                        // Gyro directions bound to a virtual stick use the relative gyro press and
                        // release builders instead of VirtualStickPress. Its defaults write the
                        // virtual right stick.
                        if (binding.GamepadButton.IsGyroTiltDirection() &&
                            (bindingCollection.GyroTiltDirectionalGroup.IsBoundToVirtualLeftStick ||
                             bindingCollection.GyroTiltDirectionalGroup.IsBoundToVirtualRightStick
                            ))
                        {
                            // Guarded by its own flag, separate from the gyro virtual-mouse flag,
                            // so the two gyro paths are tracked independently.
                            if (isGyroTiltVirtualStickAlreadyCompiled)
                                break;

                            // Axis selection matches the right stick branch. Left mapped to
                            // RightStickRight inverts X. LeftStickLeft or LeftStickRight switch X
                            // to the left stick, and the latter also inverts. The Up entry works
                            // the same way for Y.
                            var isLeftSource = false;
                            var isUpSource = false;
                            byte sourceLocalAbsX = (byte)REWASD_MACRO_COMMAND.m_virtual_right_stick_x_abs;
                            byte sourceLocalAbsY = (byte)REWASD_MACRO_COMMAND.m_virtual_right_stick_y_abs;

                            if (bindingCollection.GyroTiltDirectionalGroup.LeftDirectionValue.SingleActivator
                                    .MappedKey == KeyScanCodeV2.GamepadButtonRightStickRight)
                                isLeftSource = true;
                            else if (bindingCollection.GyroTiltDirectionalGroup.LeftDirectionValue.SingleActivator
                                         .MappedKey == KeyScanCodeV2.GamepadButtonLeftStickLeft)
                                sourceLocalAbsX = (byte)REWASD_MACRO_COMMAND.m_virtual_left_stick_x_abs;
                            else if (bindingCollection.GyroTiltDirectionalGroup.LeftDirectionValue.SingleActivator
                                         .MappedKey == KeyScanCodeV2.GamepadButtonLeftStickRight)
                            {
                                sourceLocalAbsX = (byte)REWASD_MACRO_COMMAND.m_virtual_left_stick_x_abs;
                                isLeftSource = true;
                            }

                            if (bindingCollection.GyroTiltDirectionalGroup.UpDirectionValue.SingleActivator
                                    .MappedKey == KeyScanCodeV2.GamepadButtonRightStickDown)
                                isUpSource = true;
                            else if (bindingCollection.GyroTiltDirectionalGroup.UpDirectionValue.SingleActivator
                                         .MappedKey == KeyScanCodeV2.GamepadButtonLeftStickUp)
                                sourceLocalAbsY = (byte)REWASD_MACRO_COMMAND.m_virtual_left_stick_y_abs;
                            else if (bindingCollection.GyroTiltDirectionalGroup.UpDirectionValue.SingleActivator
                                         .MappedKey == KeyScanCodeV2.GamepadButtonLeftStickDown)
                            {
                                sourceLocalAbsY = (byte)REWASD_MACRO_COMMAND.m_virtual_left_stick_y_abs;
                                isUpSource = true;
                            }

                            var varGlobIndexRelativeAxisX =
                                GetVarGlobalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)sourceLocalAbsX);
                            var varLocalIndexRelativeAxisX =
                                GetVarLocalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)sourceLocalAbsX);
                            var varGlobIndexRelativeAxisY =
                                GetVarGlobalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)sourceLocalAbsY);
                            var varLocalIndexRelativeAxisY =
                                GetVarLocalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)sourceLocalAbsY);

                            // The gyro-specific builders take the tilt/gyro switch and the whole
                            // group, with no stick index or rotation. The release builder does not
                            // receive the point list.
                            var result = GyroTiltVirtualStickRelativePress(mouseSensitivityAll,
                                gamepadBit,
                                bindingCollection.GyroTiltDirectionalGroup, sourceLocalAbsX,
                                sourceLocalAbsY, varGlobIndexRelativeAxisX, varLocalIndexRelativeAxisX,
                                varGlobIndexRelativeAxisY, varLocalIndexRelativeAxisY, ref maxDeflectionPointsList, isLeftSource,
                                isUpSource, configDataAnalyzer.Performance
                            );
                            var resultRelease = GyroTiltVirtualStickRelativeRelease(mouseSensitivityAll,
                                sourceLocalAbsX,
                                sourceLocalAbsY, varGlobIndexRelativeAxisX, varLocalIndexRelativeAxisX,
                                varGlobIndexRelativeAxisY, varLocalIndexRelativeAxisY
                            );

                            if (result is null || resultRelease is null)
                                break;

                            var activatorString = string.Empty;
                            if (!string.IsNullOrEmpty(traceWriteTag))
                            {
                                const string mainActivatorName = "    Activator                         [Main   ]  ";
                                activatorString =
                                    $"Source    -> Gamepad [{controllerType.GetLetter()} {controllerIndex}: " +
                                    $"RightStick" + "]  ";
                                var totalActivatorDescription = mainActivatorName + activatorString;

                                const string mappingInfoGlobal = "Mapping";
                                // обрабатываем маппинги
                                var mappingInfo = mappingInfoGlobal;
                                mappingInfo += "   -> ";
                                // Флаг маппинга единичной кнопки
                                mappingInfo += "Single:";
                                mappingInfo += bindingCollection.GyroTiltDirectionalGroup.IsBoundToVirtualLeftStick
                                    ? " Virtual LeftStick"
                                    : " Virtual RightStick";

                                Tracer.TraceWriteTag(traceWriteTag, totalActivatorDescription);
                                Tracer.TraceWriteTag(traceWriteTag, "".PadLeft(49, ' ') + mappingInfo);
                            }

                            // The counter is recorded before GetVirtualGlobalButton runs and
                            // before the add. The source picks the Tilt virtual global button in
                            // tilt mode and the Gyro one otherwise, plus one.
                            bindingCollection.GyroTiltDirectionalGroupMacroCounter = (int)macroCounter;
                            var source = (ushort)((
                                (mouseSensitivityAll
                                    ? virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex,
                                        gamepadBit, VirtualGlobalAnalogButtonEnum.Tilt, 0, true)
                                    : virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex,
                                        gamepadBit, VirtualGlobalAnalogButtonEnum.Gyro, 0, true))
                                .VirtualGlobalButtonIndex) + 1);

                            var featureFlags = (uint)(binding.FeatureFlags != 0
                                ? binding.FeatureFlags
                                : 32);
                            if (!AddCustomMacrosToList(
                                    ref controllerProfile, ref macroCounter, 0, ref result, ref resultRelease
                                    , ref slotMacroList
                                    , ref currentMacroIndex, ref totalMacroSizeError, source, 0, 0,
                                    0, 0, 0, 0, 0,
                                    202, 0, 0, featureFlags, false, activatorString
                                ))
                            {
                                Tracer.TraceWrite("CompileGamepad: TotalMacroSizeError!");
                                return false;
                            }

                            // Set only after a successful add, so later gyro directions break out
                            // at the check above.
                            isGyroTiltVirtualStickAlreadyCompiled = true;
                            break;
                        }


                        // Touchpad 1 bound to a virtual stick or flick stick compiles once through
                        // CompileBaseAnalogGroupToVirtualStickOrFlickStick, with the left-hand
                        // flag passed by ref. The pad must allow virtual-stick analog mode for
                        // this controller type.
                        if (bindingCollection.Touchpad1DirectionalGroup.IsAnalogModeVirtualStickAllowed(controllerType) &&
                            binding.GamepadButton.IsPhysicalTrackPad1Direction() &&
                            (bindingCollection.Touchpad1DirectionalGroup.IsBoundToVirtualLeftStick ||
                             bindingCollection.Touchpad1DirectionalGroup.IsBoundToVirtualRightStick ||
                             bindingCollection.Touchpad1DirectionalGroup.IsBoundToFlickStick
                            ))
                        {
                            if (isLeftHandTouchpadVirtualTouchpadAlreadyCompiled)
                                break;


                            // The inherit check runs for shift 0 and is forwarded together with
                            // the native-mode flag.
                            var isInherit = IsSteamTrackpadInheritVirtualStickFromMainToShift(0, bindingCollection.Touchpad1DirectionalGroup);



                            // A false return aborts the whole compile, the same as a size error.
                            if (!CompileBaseAnalogGroupToVirtualStickOrFlickStick(
                                    controllerIndex
                                    , controllerType
                                    , ref controllerProfile
                                    , bindingCollection.Touchpad1DirectionalGroup
                                    , ref currentVirtualGlobalButtonIndex
                                    , ref virtualGlobalButtons
                                    , ref maxDeflectionPointsList
                                    , 0
                                    , ref macroCounter
                                    , ref totalMacroSizeError
                                    , ref slotMacroList
                                    , ref currentMacroIndex
                                    , ref isLeftHandTouchpadVirtualTouchpadAlreadyCompiled
                                    , configDataAnalyzer.Performance, traceWriteTag,
                                    isInherit, isFlydigiApex2
                                ))
                            {
                                Tracer.TraceWrite(
                                    "CompileGamepad: CompileBaseAnalogGroupToVirtualStickOrFlickStick return false!");
                                return false;
                            }

                            // Recorded after the call returns.
                            bindingCollection.LeftTouchpadDirectionalGroupMacroCounter = (int)macroCounter;
                            break;
                        }

                        if (bindingCollection.Touchpad2DirectionalGroup.IsAnalogModeVirtualStickAllowed(controllerType) &&
                            binding.GamepadButton.IsPhysicalTrackPad2Direction() &&
                            (bindingCollection.Touchpad2DirectionalGroup.IsBoundToVirtualLeftStick ||
                             bindingCollection.Touchpad2DirectionalGroup.IsBoundToVirtualRightStick ||
                             bindingCollection.Touchpad2DirectionalGroup.IsBoundToFlickStick
                            ))
                        {
                            // The mirror of the touchpad 1 branch, using touchpad 2's group and
                            // right-hand flag.
                            if (isRightHandTouchpadVirtualTouchpadAlreadyCompiled)
                                break;

                            var isInherit = IsSteamTrackpadInheritVirtualStickFromMainToShift(0, bindingCollection.Touchpad2DirectionalGroup);

                            if (!CompileBaseAnalogGroupToVirtualStickOrFlickStick(
                                    controllerIndex
                                    , controllerType
                                    , ref controllerProfile
                                    , bindingCollection.Touchpad2DirectionalGroup
                                    , ref currentVirtualGlobalButtonIndex
                                    , ref virtualGlobalButtons
                                    , ref maxDeflectionPointsList
                                    , 0
                                    , ref macroCounter
                                    , ref totalMacroSizeError
                                    , ref slotMacroList
                                    , ref currentMacroIndex
                                    , ref isRightHandTouchpadVirtualTouchpadAlreadyCompiled
                                    , configDataAnalyzer.Performance, traceWriteTag,
                                    isInherit, isFlydigiApex2
                                ))
                            {
                                Tracer.TraceWrite(
                                    "CompileGamepad: CompileBaseAnalogGroupToVirtualStickOrFlickStick return false!");
                                return false;
                            }

                            bindingCollection.RightTouchpadDirectionalGroupMacroCounter = (int)macroCounter;
                            break;
                        }

                        // If 'flick' bind
                        if (binding.GamepadButton.IsLeftStickDirectionXAxis() &&
                            bindingCollection.LeftStickDirectionalGroup.IsBoundToFlickStick)
                        {
                            // Only X-axis directions start the flick compile. It shares the left
                            // stick's compiled flag with the virtual-stick branch and passes it by
                            // ref. Y-axis directions of a flick group fall to the checks below and
                            // end at the final break, adding nothing unless their mapping matches
                            // one of those checks.
                            if (isStickLeftVirtualStickAlreadyCompiled)
                                break;

                            // Stick groups use the inherit check that also takes the controller
                            // type, while touchpads use the other one.
                            var isInherit = IsVirtualStickInheritFromMainToShift(controllerType, 0, bindingCollection.LeftStickDirectionalGroup);
                            if (!CompileBaseAnalogGroupToVirtualStickOrFlickStick(
                                    controllerIndex
                                    , controllerType, ref controllerProfile, bindingCollection.LeftStickDirectionalGroup
                                    , ref currentVirtualGlobalButtonIndex
                                    , ref virtualGlobalButtons
                                    , ref maxDeflectionPointsList
                                    , 0
                                    , ref macroCounter
                                    , ref totalMacroSizeError
                                    , ref slotMacroList
                                    , ref currentMacroIndex
                                    , ref isStickLeftVirtualStickAlreadyCompiled
                                    , configDataAnalyzer.Performance, traceWriteTag,
                                    isInherit, isFlydigiApex2
                                ))
                            {
                                Tracer.TraceWrite(
                                    "CompileGamepad: CompileBaseAnalogGroupToVirtualStickOrFlickStick return false!");
                                return false;
                            }

                            // Recorded after the call returns, as in the touchpad branches.
                            bindingCollection.LeftStickDirectionalGroupMacroCounter = (int)macroCounter;
                            break;
                        }

                        if (binding.GamepadButton.IsRightStickDirectionXAxis() &&
                            bindingCollection.RightStickDirectionalGroup.IsBoundToFlickStick)
                        {
                            // Same rule for the right stick: only X-axis directions compile,
                            // sharing the right stick's virtual-stick flag.
                            if (isStickRightVirtualStickAlreadyCompiled)
                                break;

                            var isInherit = IsVirtualStickInheritFromMainToShift(controllerType, 0, bindingCollection.RightStickDirectionalGroup);
                            if (!CompileBaseAnalogGroupToVirtualStickOrFlickStick(
                                    controllerIndex
                                    , controllerType, ref controllerProfile, bindingCollection.RightStickDirectionalGroup
                                    , ref currentVirtualGlobalButtonIndex
                                    , ref virtualGlobalButtons
                                    , ref maxDeflectionPointsList
                                    , 0
                                    , ref macroCounter
                                    , ref totalMacroSizeError
                                    , ref slotMacroList
                                    , ref currentMacroIndex
                                    , ref isStickRightVirtualStickAlreadyCompiled
                                    , configDataAnalyzer.Performance, traceWriteTag,
                                    isInherit, isFlydigiApex2

                                ))
                            {
                                Tracer.TraceWrite(
                                    "CompileGamepad: CompileBaseAnalogGroupToVirtualStickOrFlickStick return false!");
                                return false;
                            }

                            bindingCollection.RightStickDirectionalGroupMacroCounter = (int)macroCounter;
                            break;
                        }

                        if (binding.GamepadButton.IsAdditionalStickDirectionXAxis() &&
                            bindingCollection.AdditionalStickDirectionalGroup.IsBoundToFlickStick)
                        {
                            // Same rule for the additional stick. Unlike its virtual-stick branch,
                            // this flick branch has no controller-type condition.
                            if (isAdditionalStickVirtualStickAlreadyCompiled)
                                break;

                            var isInherit = IsVirtualStickInheritFromMainToShift(controllerType, 0, bindingCollection.AdditionalStickDirectionalGroup);
                            if (!CompileBaseAnalogGroupToVirtualStickOrFlickStick(
                                    controllerIndex
                                    , controllerType, ref controllerProfile,
                                    bindingCollection.AdditionalStickDirectionalGroup
                                    , ref currentVirtualGlobalButtonIndex
                                    , ref virtualGlobalButtons
                                    , ref maxDeflectionPointsList
                                    , 0
                                    , ref macroCounter
                                    , ref totalMacroSizeError
                                    , ref slotMacroList
                                    , ref currentMacroIndex
                                    , ref isAdditionalStickVirtualStickAlreadyCompiled
                                    , configDataAnalyzer.Performance, traceWriteTag,
                                    isInherit
                                    , isFlydigiApex2
                                ))
                            {
                                Tracer.TraceWrite(
                                    "CompileGamepad: CompileBaseAnalogGroupToVirtualStickOrFlickStick return false!");
                                return false;
                            }

                            bindingCollection.AdditionalStickDirectionalGroupMacroCounter = (int)macroCounter;
                            break;
                        }

                        // Virtual-gamepad direction mappings compile per direction with no
                        // compiled flag, so each direction of a group can add its own macro. A
                        // group already handled by a branch above has left through break before
                        // reaching this point.
                        if (KeyScanCodeV2.IsMappedVirtualGamepadDirection(binding.SingleActivator.MappedKeyBytes))
                        {
                            var activatorString = string.Empty;
                            var totalActivatorDescription = string.Empty;
                            if (!string.IsNullOrEmpty(traceWriteTag))
                            {
                                const string mainActivatorName = "    Activator                         [Main   ]  ";
                                activatorString =
                                    $"Source    -> Gamepad [{controllerType.GetLetter()} {controllerIndex}: " + $"{GetGamepadButtonDescriptionForTrace(binding.GamepadButton, controllerType, mouseSensitivityAll)}" +
                                    "]  ";
                                totalActivatorDescription = mainActivatorName + activatorString;
                            }

                            // The compile and non-null press bytes are both required. If either is
                            // missing, nothing is added and control goes on to the virtual-gyro
                            // test.
                            if (binding.MacroCompilerButtonBinding.CompileStickDirectionToVirtualDirection(
                                    gamepadBit,
                                    mouseSensitivityAll,
                                    ref maxDeflectionPointsList,
                                    isFlydigiApex2,
                                    configDataAnalyzer.Performance,
                                    traceWriteTag, totalActivatorDescription
                                )
                                && binding.MacroCompilerButtonBinding.IsCompiledPressMacroBytesNotNull
                               )
                            {
                                // Same macro limit as in the first stage. Reaching it aborts the
                                // whole compile.
                                if (macroCounter >= 2048)
                                {
                                    Tracer.TraceWrite("CompileGamepad: macro counter >= REWASD_MAX_MACROS");
                                    return false;
                                }

                                // An invalid button adds nothing and raises no error.
                                if(IsGamepadButtonValid(binding.GamepadButton, controllerType, mouseSensitivityAll))
                                {
                                    byte varFlags = 0;
                                    if (binding.GamepadButton.IsGyroYZDirection() && !mouseSensitivityAll)
                                        varFlags |= 2;

                                    // Same source rule as in the first stage: a virtual global
                                    // analog button index plus one with direction 0, or a physical
                                    // index plus one with gamepadBit.
                                    var isVirtualGlobalAnalogEnumValid = IsVirtualGlobalAnalogEnumValid(binding.GamepadButton, mouseSensitivityAll);
                                    var virtualGlobalButtonAnalog = isVirtualGlobalAnalogEnumValid
                                        // пришли от стика - пытаемся запомнить "волатил" индекс
                                        ? virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex,
                                            gamepadBit, GetVirtualGlobalAnalogEnum(binding.GamepadButton, mouseSensitivityAll),
                                            0, true)
                                        : null;

                                    ushort[] _sources =
                                    {
                                        isVirtualGlobalAnalogEnumValid
                                            ? (ushort)(virtualGlobalButtonAnalog.VirtualGlobalButtonIndex + 1)
                                            : (ushort)(GetGamepadButtonIndex(binding.GamepadButton, controllerType,
                                                mouseSensitivityAll) + 1), 0,
                                        0, 0
                                    };
                                    ushort[] _dirs =
                                    {
                                        isVirtualGlobalAnalogEnumValid ? (ushort)0 : gamepadBit, 0, 0, 0
                                    };
                                    var featureFlags = (uint)(binding.FeatureFlags != 0
                                        ? binding.FeatureFlags
                                        : 32);
                                    if (!AddMacrosToList(ref controllerProfile, ref macroCounter, 0, ref binding, ref slotMacroList
                                            , ref currentMacroIndex,
                                            ref totalMacroSizeError,
                                            _sources,
                                            _dirs,
                                            202, 0, varFlags, featureFlags, false, false,
                                            false,
                                            false, false,
                                            activatorString
                                        ))
                                    {
                                        Tracer.TraceWrite("CompileGamepad: TotalMacroSizeError!");
                                        return false;
                                    }
                                }
                            }
                        }

                        // Virtual-gyro mappings compile only for stick directions. Gyro or
                        // touchpad directions mapped to a virtual gyro add nothing and end at the
                        // final break.
                        if (KeyScanCodeV2.IsMappedVirtualGamepadGyro(binding.SingleActivator.MappedKeyBytes))
                        {
                            if (binding.IsStickDirection)
                            {
                                // Max deflections are generated across LayerTotal layers for the
                                // whole collection, not only for this group.
                                var maxDeflectionData = VirtualGamepadGenerateMaxDeflections(configDataAnalyzer.LayerTotal, bindingCollection);

                                var virtualGyroCommand = FindVirtualGyroCommandByKeyScanCode((KeyScanCodeV2)binding.SingleActivator.MappedKey);
                                // Left and down directions of the three sticks count as negative,
                                // and right and up as positive. The destination direction is
                                // always passed as not negative.
                                var isNegative = binding.GamepadButton == reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_LEFT_THUMBSTICK_LEFT ||
                                                binding.GamepadButton == reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_LEFT_THUMBSTICK_DOWN ||
                                                binding.GamepadButton == reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_RIGHT_THUMBSTICK_LEFT ||
                                                binding.GamepadButton == reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN ||
                                                binding.GamepadButton == reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_THUMBSTICK_3_LEFT ||
                                                binding.GamepadButton == reWASDCommon.Infrastructure.Enums.GamepadButton.BTN_THUMBSTICK_3_DOWN;
                                // Right stick directions use 6, and left and additional stick
                                // directions use 5. The additional stick gets 6 in the
                                // virtual-stick branch but 5 here.
                                var gamepadStickIndex = binding.GamepadButton.IsRightStickDirection() ? (byte)6 : (byte)5;

                                // The trailing argument is true, and the native-mode flag and
                                // Performance setting are forwarded. A null result ends the
                                // binding without a macro.
                                var gamepadProfileData = VirtualGyroAnalogDirectionPress(
                                    binding.GamepadButton, 
                                    gamepadBit, 
                                    isNegative, 
                                    virtualGyroCommand, 
                                    dstDirectionNegavite: false,
                                    ref maxDeflectionPointsList, 
                                    maxDeflectionData,
                                    gamepadStickIndex, 
                                    0,
                                    isFlydigiApex2, 
                                    configDataAnalyzer.Performance, true);

                                // A one-byte array is passed as the second payload for this macro.
                                var emptyPayload = new byte[1];

                                if (gamepadProfileData == null || emptyPayload == null)
                                    break;

                                var activatorString = string.Empty;
                                if (!string.IsNullOrEmpty(traceWriteTag))
                                {
                                    const string mainActivatorName = "    Activator                         [Main   ]  ";
                                    activatorString =
                                        $"Source    -> Gamepad [{controllerType.GetLetter()} {controllerIndex}: " + $"{GetGamepadButtonDescriptionForTrace(binding.GamepadButton, controllerType, mouseSensitivityAll)}" +
                                        "]  ";
                                    var totalActivatorDescription = mainActivatorName + activatorString;

                                    const string mappingInfoGlobal = "Mapping";
                                    // обрабатываем маппинги
                                    var mappingInfo = mappingInfoGlobal;
                                    mappingInfo += "   -> ";
                                    // Флаг маппинга единичной кнопки
                                    mappingInfo += "Single:";

                                    // When one virtual key is mapped, the trace shows the mapped
                                    // key bytes in hex (X2 prints at least two uppercase digits)
                                    // and the key's description. Otherwise nothing is appended.
                                    mappingInfo += binding.SingleActivator.IsOneKeyVirtualMappingPresent
                                        ? $" (0x{binding.SingleActivator.MappedKeyBytes:X2} - {binding.SingleActivator.MappedKey.Description})"
                                        : "";

                                    Tracer.TraceWriteTag(traceWriteTag, totalActivatorDescription);
                                    Tracer.TraceWriteTag(traceWriteTag, "".PadLeft(49, ' ') + mappingInfo);
                                }
                                // Same source rule as above, but only the first source entry is
                                // passed and no direction array is given.
                                var isVirtualGlobalAnalogEnumValid = IsVirtualGlobalAnalogEnumValid(binding.GamepadButton, mouseSensitivityAll);
                                var virtualGlobalButtonAnalog = isVirtualGlobalAnalogEnumValid
                                    // пришли от стика - пытаемся запомнить "волатил" индекс
                                    ? virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex,
                                        gamepadBit, GetVirtualGlobalAnalogEnum(binding.GamepadButton, mouseSensitivityAll),
                                        0, true)
                                    : null;

                                ushort[] _sources =
                                {
                                    isVirtualGlobalAnalogEnumValid
                                        ? (ushort)(virtualGlobalButtonAnalog.VirtualGlobalButtonIndex + 1)
                                        : (ushort)(GetGamepadButtonIndex(binding.GamepadButton, controllerType,
                                            mouseSensitivityAll) + 1), 0,
                                    0, 0
                                };
                                var featureFlags = (uint)(binding.FeatureFlags != 0
                                    ? binding.FeatureFlags
                                    : 32);
                                // Both the press payload and the one-byte payload go to
                                // AddCustomMacrosToList, and a false return aborts the compile.
                                if (!AddCustomMacrosToList(ref controllerProfile, ref macroCounter, 0, ref gamepadProfileData, ref emptyPayload
                                        , ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError,
                                        _sources[0], 0, 0,
                                        0, 0, 0, 0, 0, 202, 0, 0, featureFlags, false,
                                        activatorString))
                                {

                                    Tracer.TraceWrite("CompileGamepad: TotalMacroSizeError!");
                                    return false;
                                }
                            }
                        }

                        // Unconditional: every binding that passed the mapping test ends here,
                        // unless an earlier break or return already fired.
                        break;
                    }
                }

                // Third stage: touchpad directions in analog mode mapped to a virtual touchpad
                // direction. Any other binding falls through to CompileGamepadBinding.
                if (binding.GamepadButton.IsPhysicalTrackPad1Direction() && bindingCollection.Touchpad1DirectionalGroup.TouchpadAnalogMode ||
                    binding.GamepadButton.IsPhysicalTrackPad2Direction() && bindingCollection.Touchpad2DirectionalGroup.TouchpadAnalogMode
                   )
                {
                    
                    // Inside this test the block always ends in break, so virtual-touchpad
                    // mappings never reach CompileGamepadBinding, even when neither pad qualifies.
                    if (KeyScanCodeV2.IsMappedVirtualTouchpadDirection(binding.SingleActivator.MappedKeyBytes))
                    {
                        // Single-pad compile for touchpad 1 bound to the virtual touchpad. The
                        // left-hand flag is passed by ref, and the counter is recorded after the
                        // call.
                        if (bindingCollection.Touchpad1DirectionalGroup.IsAnalogModeVirtualTouchpadAllowed(controllerType) &&
                            binding.GamepadButton.IsPhysicalTrackPad1Direction() && bindingCollection.Touchpad1DirectionalGroup.IsBoundToDS4Touchpad)
                        {
                            if (isLeftHandTouchpadVirtualTouchpadAlreadyCompiled)
                                break;

                            if (!CompileSteamTrackPadToVirtualTouchpad(
                                    controllerIndex
                                    , controllerType
                                    , ref controllerProfile
                                    , bindingCollection.Touchpad1DirectionalGroup
                                    , ref currentVirtualGlobalButtonIndex
                                    , ref virtualGlobalButtons
                                    , 0
                                    , ref macroCounter
                                    , ref totalMacroSizeError
                                    , ref slotMacroList
                                    , ref currentMacroIndex
                                    , ref isLeftHandTouchpadVirtualTouchpadAlreadyCompiled
                                    , configDataAnalyzer.Performance, traceWriteTag
                                ))
                            {
                                Tracer.TraceWrite("CompileGamepad: CompileSteamTrackPadToVirtualTouchpad return false!");
                                return false;
                            }

                            bindingCollection.LeftTouchpadDirectionalGroupMacroCounter = (int)macroCounter;
                            break;
                        }

                        // Touchpad 2 checks its flag inside the condition. When the flag is set,
                        // control reaches the closing break, which has the same effect as touchpad
                        // 1's separate check.
                        if (bindingCollection.Touchpad2DirectionalGroup.IsAnalogModeVirtualTouchpadAllowed(controllerType) &&
                            binding.GamepadButton.IsPhysicalTrackPad2Direction() && bindingCollection.Touchpad2DirectionalGroup.IsBoundToDS4Touchpad &&
                            !isRightHandTouchpadVirtualTouchpadAlreadyCompiled)
                        {
                            if (!CompileSteamTrackPadToVirtualTouchpad(
                                    controllerIndex
                                    , controllerType
                                    , ref controllerProfile
                                    , bindingCollection.Touchpad2DirectionalGroup
                                    , ref currentVirtualGlobalButtonIndex
                                    , ref virtualGlobalButtons
                                    , 0
                                    , ref macroCounter
                                    , ref totalMacroSizeError
                                    , ref slotMacroList
                                    , ref currentMacroIndex
                                    , ref isRightHandTouchpadVirtualTouchpadAlreadyCompiled
                                    , configDataAnalyzer.Performance, traceWriteTag
                                ))
                            {
                                Tracer.TraceWrite("CompileGamepad: CompileSteamTrackPadToVirtualTouchpad return false!");
                                return false;
                            }

                            bindingCollection.RightTouchpadDirectionalGroupMacroCounter = (int)macroCounter;
                            break;
                        }

                        break;
                    }
                }


                // General compiler for every binding that the three stages did not take. It
                // receives the same shared cursors, feature flags and license data. Its failure
                // aborts the whole compile.
                if (!CompileGamepadBinding(binding, controllerIndex, id, controllerType, ref controllerProfile
                        , bindingCollection, configDataAnalyzer
                        , ref currentVirtualGlobalButtonIndex, ref virtualGlobalButtons, ref macroCounter, 0,
                        ref needMacroFeature, ref needRapidFireFeature
                        , ref needAdvancedMappingFeature, ref needRadialMenuFeature, ref totalMacroSizeError, ref slotMacroList, ref currentMacroIndex, ref isCheatsExist
                        ,licenseData, controllerAnalogTriggersPresent, controllerTriggerRumbleMotorPresent, joyconPair, traceWriteTag))
                {
                    Tracer.TraceWrite("CompileGamepad: error! CompileGamepadBinding return false");
                    return false;
                }
            } while (false);

            // Runs for every binding that entered the do block, whether it compiled, broke out
            // early or went through CompileGamepadBinding. Bindings skipped by continue never
            // reach it.
            XBUtils.PopulateMacroInfo(ref macroInfo, binding);
        }




        // потому что группа нужна общая
        if (bindingCollection.Touchpad1DirectionalGroup.IsAnalogModeVirtualTouchpadAllowed(controllerType) &&
            bindingCollection.Touchpad2DirectionalGroup.IsAnalogModeVirtualTouchpadAllowed(controllerType) &&
            bindingCollection.Touchpad1DirectionalGroup.IsBoundToDS4Touchpad &&
            bindingCollection.Touchpad2DirectionalGroup.IsBoundToDS4Touchpad)
        {

            // Runs once after the loop, and only when both pads allow the virtual touchpad and are
            // both bound to it. It uses the cursors the loop has already advanced, and its failure
            // also aborts.
            if (!CompileSteamTrackPadsToVirtualTouchpad(controllerIndex, controllerType, ref controllerProfile,
                    ref currentVirtualGlobalButtonIndex, ref virtualGlobalButtons, 0, ref macroCounter,
                    ref totalMacroSizeError, ref slotMacroList, ref currentMacroIndex, configDataAnalyzer.Performance,
                    traceWriteTag))
            {
                Tracer.TraceWrite("CompileGamepad: CompileSteamTrackPadsToVirtualTouchpad return false!");
                return false;
            }
        }



        // Reached only when every binding and the optional combined touchpad step succeeded. All
        // ref state holds its advanced values for the caller.
        return true;
    }
}
