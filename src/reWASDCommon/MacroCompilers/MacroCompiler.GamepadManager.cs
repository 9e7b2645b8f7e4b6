/*
 * Builds this controller's share of the virtual global button table and their macros. Every step
 * receives the same running counters by ref (currentVirtualGlobalButtonIndex, macroCounter,
 * slotMacroList, currentMacroIndex), so the call order fixes which indexes and macro slots each
 * part gets. The analog buttons are reserved first; then the base digital buttons, sticks and gyro
 * are compiled once for all layers. Each layer then compiles only the zone groups its virtual
 * mappings reach, and the trackpads come last. The first failing step is traced and ends the run
 * with false, with no undo of what earlier steps already wrote.
 */
using System.Collections.Generic;
using System.Linq;
using BelsaZo;
using JalraLia.NET.Common.Utils;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XBBindingDirectionalGroups;
using XBEliteWPF.Utils.Extensions;

namespace reWASDCommon.MacroCompilers
{
    public static partial class MacroCompiler
    {
        /// <summary>
        /// The gamepad counterpart of CompilePeripheralsVirtualGlobalButtons and
        /// CompileMouseVirtualGlobalButtonManager: reserves the controller's virtual global analog
        /// buttons in a fixed order, compiles its base digital buttons, the sticks and gyro, then
        /// per layer the trigger, DS3 pressure, Steam Deck pressure, stick and gyro zones that the
        /// layer's virtual mappings use, and last the trackpads. Returns false on the first
        /// failure.
        /// </summary>
        private static bool CompileGamepadVirtualGlobalButtonManager(int layerTotal, ref uint currentVirtualGlobalButtonIndex,
            MainXBBindingCollection bindingCollection, ref VirtualGlobalButtons virtualGlobalButtons,
            ref RadialMenuVirtualGlobalButtons radialMenuVirtualGlobalButtons, ControllerTypeEnum controllerType,
            byte controllerIndex, ref JALRALIA_KERNEL_REMAP[,] remap, ref REWASD_CONTROLLER_PROFILE controllerProfile,
            LicenseData licenseData, ref uint macroCounter, ref uint totalMacroSizeError, ref List<byte[]> slotMacroList,
            ref uint currentMacroIndex, int virtualGlobalButtonProcessOffset, int virtualGlobalButtonReleaseOffset,
            bool analogTriggersPresent)
        {
            // A non-gamepad type returns false before any counter or table is touched.
            if (!controllerType.IsGamepad())
                return false;

            // One bit per controller slot, e.g. controllerIndex 2 gives 1 << 2 = 4. This mask
            // marks the buttons reserved here and picks them back out of the shared dictionary
            // below.
            ushort controllerIndexBitmask = (ushort)(1 << controllerIndex);
            // Tilt mode decides how the gyro is handled. It is passed to
            // GetVirtualGlobalAnalogEnum and the stick init, and it chooses between compiling the
            // gyro as the tilt directional group and compiling it as Y/Z zones. Only one of the
            // two runs for a layer.
            bool isTiltMode = bindingCollection.GyroTiltDirectionalGroup.IsTiltMode;
            // Native mode of the additional stick counts only on one controller type and is passed
            // on to the analog group compiler.
            bool additionalStickNativeMode = controllerType.IsFlydigiApex2() && bindingCollection.AdditionalStickDirectionalGroup.IsNativeMode;
            // These two flags gate both the reservation of their pressure zone buttons here and
            // their per-layer compile further down.
            bool isDS3 = controllerType.IsSonyDS3();
            bool isSteamDeck = controllerType.IsSteamDeck();

            // Init all global buttons. Every call advances the shared index, so the order fixes
            // the indexes.
            if (!InitGamepadStickVirtualGlobalButtons(ref currentVirtualGlobalButtonIndex, ref virtualGlobalButtons, controllerIndexBitmask, isTiltMode) ||
                (controllerType.IsAdditionalStickAvailiable() && !InitGamepadAdditionalStickVirtualGlobalButtons(ref currentVirtualGlobalButtonIndex, ref virtualGlobalButtons, controllerIndexBitmask)) ||
                (analogTriggersPresent && !InitGamepadTriggerZonesVirtualGlobalButtons(ref currentVirtualGlobalButtonIndex, ref virtualGlobalButtons, controllerIndexBitmask)) ||
                (isDS3 && !InitDS3AnalogButtonsZonesVirtualGlobalButtons(ref currentVirtualGlobalButtonIndex, ref virtualGlobalButtons, controllerIndexBitmask)) ||
                (isSteamDeck && !InitSteamDeckTrackpadPressureZonesVirtualGlobalButtons(ref currentVirtualGlobalButtonIndex, ref virtualGlobalButtons, controllerIndexBitmask)))
            {
                // Indexes taken by the init calls that succeeded before the failing one stay
                // advanced in the caller's counter.
                Tracer.TraceWrite("CompileGamepadVirtualGlobalButtonManager: Init virtual global buttons failed", false);
                return false;
            }

            // The controller's base digital buttons (mode 150), as for peripherals.
            foreach (var baseVirtualGlobalDigitalButton in virtualGlobalButtons.VirtualGlobalDigitalButtonsDictionary.Values
                         .Where(x => x != null && x.IsValid() && x.ControllerIndexBitmask == controllerIndexBitmask && x.Mode == 50 + 100).ToList())
            {
                // Only entries with this controller's bitmask and mode 150 are compiled. ToList
                // copies them first, so the loop does not enumerate the dictionary while the
                // compile call, which gets virtualGlobalButtons by ref, runs.
                if (!CompileVirtualGlobalDigitalButtonManager(layerTotal, ref currentVirtualGlobalButtonIndex, bindingCollection,
                        baseVirtualGlobalDigitalButton, ref virtualGlobalButtons, ref radialMenuVirtualGlobalButtons, controllerType,
                        controllerIndex, ref controllerProfile, licenseData, ref macroCounter, ref totalMacroSizeError,
                        ref slotMacroList, ref currentMacroIndex, virtualGlobalButtonProcessOffset, virtualGlobalButtonReleaseOffset))
                {
                    Tracer.TraceWrite("CompileGamepadVirtualGlobalButtonManager: CompileVirtualGlobalDigitalButtonManager failed", false);
                    return false;
                }
            }

            // Sticks and gyro take layerTotal and run once, before any per-layer zones, so their
            // indexes come right after the base digital buttons.
            if (!CompileGamepadSticksAndGyroVirtualGlobalButtonManager(layerTotal, ref currentVirtualGlobalButtonIndex, bindingCollection,
                    ref virtualGlobalButtons, controllerType, controllerIndex, ref remap, ref controllerProfile, ref macroCounter,
                    ref totalMacroSizeError, ref slotMacroList, ref currentMacroIndex))
            {
                Tracer.TraceWrite("CompileGamepadVirtualGlobalButtonManager: CompileGamepadSticksAndGyroVirtualGlobalButtonManager failed", false);
                return false;
            }

            // Layers are walked in order from 0, so a lower layer always consumes indexes before a
            // higher one. A layer that GetCollectionByLayer returns as null is skipped and
            // reserves nothing.
            for (int modeIndex = 0; modeIndex < layerTotal; modeIndex++)
            {
                BaseXBBindingCollection layer = bindingCollection.GetCollectionByLayer(modeIndex);
                if (layer == null)
                    continue;

                // The analog buttons that the layer's virtual mappings resolve to.
                var usedAnalogButtons = layer.Where(x => x.IsAnyActivatorVirtualMappingPresent)
                    .Select(x => GetVirtualGlobalAnalogEnum(x.GamepadButton, isTiltMode))
                    .Where(x => x != VirtualGlobalAnalogButtonEnum.Invalid).ToList();
                // The check is an inclusive range over enum values, so each group's first and last
                // members must enclose all of its zone values. For example, a binding that
                // resolves to any value from LeftStick to LeftStickLowRight turns on the left
                // stick group below.
                bool IsUsed(VirtualGlobalAnalogButtonEnum first, VirtualGlobalAnalogButtonEnum last) =>
                    usedAnalogButtons.Any(x => x >= first && x <= last);

                // Each zone compiler runs only when its hardware flag is set and the layer uses
                // its range. Because of the short-circuit ||, the first compiler that returns
                // false skips the rest and leads to the trace below.
                if ((analogTriggersPresent && IsUsed(VirtualGlobalAnalogButtonEnum.LeftTrigger, VirtualGlobalAnalogButtonEnum.RightTriggerLow) &&
                     !CompileGamepadAnalogTriggerZonesVirtualGlobalButtonManager(ref currentVirtualGlobalButtonIndex, bindingCollection, ref virtualGlobalButtons,
                         ref radialMenuVirtualGlobalButtons, controllerType, controllerIndexBitmask, ref controllerProfile, licenseData, ref macroCounter,
                         modeIndex, ref totalMacroSizeError, ref slotMacroList, ref currentMacroIndex)) ||
                    (isDS3 && IsUsed(VirtualGlobalAnalogButtonEnum.Button1, VirtualGlobalAnalogButtonEnum.DpadRightHigh) &&
                     !CompileDS3AnalogButtonsZonesVirtualGlobalButtonManager(ref currentVirtualGlobalButtonIndex, bindingCollection, ref virtualGlobalButtons,
                         ref radialMenuVirtualGlobalButtons, controllerType, controllerIndexBitmask, ref controllerProfile, licenseData, ref macroCounter,
                         modeIndex, ref totalMacroSizeError, ref slotMacroList, ref currentMacroIndex)) ||
                    (isSteamDeck && IsUsed(VirtualGlobalAnalogButtonEnum.TrackPad1Pressure, VirtualGlobalAnalogButtonEnum.TrackPad2PressureHigh) &&
                     !CompileSteamDeckTrackpadPressureZonesVirtualGlobalButtonManager(ref currentVirtualGlobalButtonIndex, bindingCollection, ref virtualGlobalButtons,
                         ref radialMenuVirtualGlobalButtons, controllerType, controllerIndexBitmask, ref controllerProfile, licenseData, ref macroCounter,
                         modeIndex, ref totalMacroSizeError, ref slotMacroList, ref currentMacroIndex)))
                {
                    // One message covers all three zone kinds, so the trace does not tell which
                    // one failed.
                    Tracer.TraceWrite("CompileGamepadVirtualGlobalButtonManager: analog zones failed", false);
                    return false;
                }

                // The groups are collected in a fixed order: left stick, right stick, additional
                // stick, then tilt. That order is the order in which they consume the shared
                // index.
                var analogGroups = new List<BaseDirectionalAnalogGroup>();
                if (controllerType.IsLeftStickAvailiable() && IsUsed(VirtualGlobalAnalogButtonEnum.LeftStick, VirtualGlobalAnalogButtonEnum.LeftStickLowRight))
                    analogGroups.Add(layer.LeftStickDirectionalGroup);
                if (controllerType.IsRightStickDirectionsAvailiable() && IsUsed(VirtualGlobalAnalogButtonEnum.RightStick, VirtualGlobalAnalogButtonEnum.RightStickLowRight))
                    analogGroups.Add(layer.RightStickDirectionalGroup);
                if (controllerType.IsAdditionalStickAvailiable() && IsUsed(VirtualGlobalAnalogButtonEnum.AdditionalStick, VirtualGlobalAnalogButtonEnum.AdditionalStickLowRight))
                    analogGroups.Add(layer.AdditionalStickDirectionalGroup);
                if (isTiltMode && IsUsed(VirtualGlobalAnalogButtonEnum.Tilt, VirtualGlobalAnalogButtonEnum.TiltLowRight))
                    analogGroups.Add(layer.GyroTiltDirectionalGroup);

                foreach (var analogGroup in analogGroups)
                {
                    // Every group shares one call. Only the additional stick uses the native-mode
                    // flag, and for the other groups it makes no difference.
                    if (!CompileGamepadAnalogGroupZonesVirtualGlobalButtonManager(ref currentVirtualGlobalButtonIndex, layer, analogGroup,
                            ref virtualGlobalButtons, ref radialMenuVirtualGlobalButtons, controllerType, controllerIndexBitmask,
                            ref controllerProfile, licenseData, ref macroCounter, modeIndex, ref totalMacroSizeError, ref slotMacroList,
                            ref currentMacroIndex, additionalStickNativeMode: additionalStickNativeMode))
                    {
                        Tracer.TraceWrite("CompileGamepadVirtualGlobalButtonManager: CompileGamepadAnalogGroupZonesVirtualGlobalButtonManager failed", false);
                        return false;
                    }
                }

                // Outside tilt mode the gyro is compiled as separate Y/Z zones. It still reads the
                // layer's GyroTiltDirectionalGroup, and it needs both a gyro on the controller and
                // a used value in the Gyro..GyroHighZMinus range.
                if (!isTiltMode && controllerType.IsGyroAvailiable() && IsUsed(VirtualGlobalAnalogButtonEnum.Gyro, VirtualGlobalAnalogButtonEnum.GyroHighZMinus) &&
                    !CompileGamepadGyroYZZonesVirtualGlobalButtonManager(ref currentVirtualGlobalButtonIndex, layer.GyroTiltDirectionalGroup,
                        ref virtualGlobalButtons, controllerType, controllerIndexBitmask, ref controllerProfile, ref macroCounter, modeIndex,
                        ref totalMacroSizeError, ref slotMacroList, ref currentMacroIndex))
                {
                    Tracer.TraceWrite("CompileGamepadVirtualGlobalButtonManager: CompileGamepadGyroYZZonesVirtualGlobalButtonManager failed", false);
                    return false;
                }
            }

            // Trackpads are compiled once across every layer, after all per-layer zones, and only
            // for controller types that IsAnyTrackPadAllowed accepts.
            if (IsAnyTrackPadAllowed(controllerType) &&
                !CompileGamepadTrackPadVirtualGlobalButtonManager(layerTotal, ref currentVirtualGlobalButtonIndex, bindingCollection,
                    ref virtualGlobalButtons, controllerType, controllerIndexBitmask, ref controllerProfile, ref macroCounter,
                    ref totalMacroSizeError, ref slotMacroList, ref currentMacroIndex))
            {
                Tracer.TraceWrite("CompileGamepadVirtualGlobalButtonManager: CompileGamepadTrackPadVirtualGlobalButtonManager failed", false);
                return false;
            }

            // Reached only when every init and compile step has succeeded.
            return true;
        }
    }
}
