/*
 * Turns one button binding into two byte-code streams, one for press and one for release, and
 * stores them in _compiledPressMacroBytes and _compiledReleaseMacroBytes. First, each mapped
 * activator is compiled by its own MacroCompilerActivatorBinding.CompileActivator. The activators
 * are single, long, double and triple, plus start and release in a jump-to-layer pass. Those calls
 * share the profile, mask conditions, controller lists and feature flags through ref parameters.
 * The method then stitches the compiled pieces into two chunk lists, adding counter checks, timed
 * pauses, stop commands and variable resets around them. Distances inside earlier check chunks are
 * rewritten once the code they span has been appended, so the order of appends matters.
 */
using BelsaZo;
using JalraLia.NET.Common.Utils;
using Newtonsoft.Json;
using reWASDCommon.Infrastructure;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using static reWASDCommon.MacroCompilers.MacroCompiler;
using static reWASDCommon.Utils.UtilsCommon;
using static XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes.KeyScanCodeV2;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding;
using XBEliteWPF.Utils;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;

namespace reWASDCommon.MacroCompilers
{
    public static partial class MacroCompiler
    {
        public partial class MacroCompilerButtonBinding
        {
            /// <summary>
            /// Returns true after writing both output fields. It returns false, leaving both fields
            /// as they were, only when the double activator's hold reset compiles to an empty
            /// array. onlyJumpToLayer selects the pass that also handles start and release
            /// activators. onlyZeroRumble is forwarded to every CompileActivator call and
            /// suppresses the trace lines. The ref flags and lists accumulate across all activator
            /// compilations, so the caller sees the combined needs of every activator. A modeIndex
            /// above zero enables the radial-menu and last-mode toggle paths, and
            /// breakOnShiftChange is only passed through to the activator compilers.
            /// </summary>
            private bool CompileAllActivators(ref REWASD_CONTROLLER_PROFILE controllerProfile, bool onlyZeroRumble, bool onlyJumpToLayer, ref List<MacroCompiler.MaskItemConditionCompiler> maskItemConditions, ref List<ControllerTypeEnum> controllerTypeList, ref List<int> controllerBitmaskList,
                bool controllerAnalogTriggersPresent, bool controllerTriggerRumbleMotorPresent, bool joyconPair, ref bool isCheatsExist, LicenseData licenseData, MouseData mouseData, KeyboardData keyboardData,
                MaxDeflectionData maxDeflectionData, ref VirtualDeviceSettings virtualDeviceSettings, ref bool needMacroFeature, ref bool needRapidFireFeature, ref bool needAdvancedMappingFeature,
                ref bool needRadialMenuFeature, bool additionalStickNativeMode, Performance performance, bool isMask = false, bool isMaskItem = false, bool breakOnShiftChange = false, byte modeIndex = 0x0, string traceWriteTag = "", string logText = "")
            {
                // Compares the profile's virtual type with 0x14. The result selects the extra
                // per-button flags for the toggle checks and is forwarded to the trigger-release,
                // double-hold and toggle-init helpers.
                bool isDpadModeMapping = controllerProfile.VirtualType == 0x14;

                // A null activator counts as having no mapping, so every later block keyed on
                // these flags is skipped for it. Many blocks still test the activator for null as
                // well.
                bool singleActivatorMappingPresent = _binding.SingleActivator?.IsVirtualMappingPresent ?? false;
                bool longActivatorMappingPresent = _binding.LongActivator?.IsVirtualMappingPresent ?? false;
                bool doubleActivatorMappingPresent = _binding.DoubleActivator?.IsVirtualMappingPresent ?? false;
                bool tripleActivatorMappingPresent = _binding.TripleActivator?.IsVirtualMappingPresent ?? false;
                bool startActivatorMappingPresent = _binding.StartActivator?.IsVirtualMappingPresent ?? false;
                bool releaseActivatorMappingPresent = _binding.ReleaseActivator?.IsVirtualMappingPresent ?? false;

                // Turbo and toggle flags come from each activator's compiler flags, with a null
                // activator giving false. A true flag therefore implies the activator exists. This
                // is what lets the last-mode toggle test dereference an activator right after
                // checking its toggle flag, with no separate null test.
                bool singleFlag = _binding.SingleActivator?.turboFlagForCompiler ?? false;
                bool longFlag = _binding.LongActivator?.turboFlagForCompiler ?? false;
                bool doublePressFlag = _binding.DoubleActivator?.turboFlagForCompiler ?? false;
                bool tripleFlag = _binding.TripleActivator?.turboFlagForCompiler ?? false;

                bool singleToggleFlag = _binding.SingleActivator?.toggleFlagForCompiler ?? false;
                bool longToggleFlag = _binding.LongActivator?.toggleFlagForCompiler ?? false;
                bool doublePressToggleFlag = _binding.DoubleActivator?.toggleFlagForCompiler ?? false;
                bool tripleToggleFlag = _binding.TripleActivator?.toggleFlagForCompiler ?? false;

                // Taken from the binding as a whole rather than combined from the four local
                // toggle flags. The licence check below clears it together with them, so it can't
                // stay true once toggles are locked.
                bool anyToggleFlag = _binding.IsAnyCompilerToggleFlagPresent;

                // Start and release activators are compiled and emitted only in the jump-to-layer
                // pass; in any other pass they are treated as absent even when mapped. So wherever
                // their flags are true later on, onlyJumpToLayer is already known to be true.
                if (!onlyJumpToLayer)
                {
                    startActivatorMappingPresent = false;
                    releaseActivatorMappingPresent = false;
                }

                // Without the toggle licence every toggle flag is forced off. All toggle-specific
                // code below is then left out, including the counter max checks and the toggle
                // counter sets, and the binding compiles as if no toggle were configured.
                if (!licenseData.IsToggleFeatureUnlocked)
                {
                    anyToggleFlag = false;
                    singleToggleFlag = false;
                    longToggleFlag = false;
                    doublePressToggleFlag = false;
                    tripleToggleFlag = false;
                }

                // Without the turbo licence the turbo flags are cleared here. In addition, every
                // CompileActivator call then receives a licence whose turbo flag is off, because
                // the single and double calls derive theirs from IsTurboFeatureUnlocked and the
                // others pass licenseData unchanged.
                if (!licenseData.IsTurboFeatureUnlocked)
                {
                    singleFlag = false;
                    longFlag = false;
                    doublePressFlag = false;
                    tripleFlag = false;
                }

                //calc counters and variables

                byte counterIndex = 0;

                // Each SIP or AfterJmpIndex value holds the list Count taken right after a check
                // chunk was added. Index minus one is therefore that check chunk, and GetRange(0,
                // index) spans everything up to and including it. A value of -1 means the check
                // was never emitted, and its patch is skipped.
                int singleSIP = -1;
                int singleAfterJmpIndex = -1;

                int doubleSIP = -1;

                int tripleSIP = -1;
                int tripleAfterJmpIndex = -1;

                // Each list element is one compiled chunk. Keeping the chunks separate until the
                // end lets the code measure the byte length of everything after a given check and
                // rewrite that check in place before both lists are flattened into the output
                // fields.
                List<byte[]> resetPressCounterMacro = new List<byte[]>();
                List<byte[]> resetReleaseCounterMacro = new List<byte[]>();

                // Default timing operands, in the units the Constants are converted to below by
                // dividing milliseconds by ten: long 30, double gap 15, single minimum 15 and
                // triple minimum release 25. The two biggest… fields start null and are filled
                // only by the two-pass compiles below.
                byte LONG_DEFAULT_TIME = 0x1e;
                byte DOUBLE_DEFAULT_TIMEDIFF = 0x0f;
                byte SINGLE_DEFAULT_MINTIME = 0x0f;
                byte TRIPLE_DEFAULT_MIN_RELEASE_TIME = 0x19;
                byte[] biggestVirtualGamepadIgnoreMassRadial_PressMacro = null;
                byte[] biggestVirtualGamepadIgnoreMassRadial_ReleaseMacro = null;

                // Each override is range-checked so the divided value fits in a byte: 900 ms gives
                // 90, and a 2500 ms long wait gives 250. For example, a SingleWaitTimeInMs of 200
                // gives a single minimum of 20. A zero, negative or too-large setting keeps the
                // default.
                if (Constants.SingleWaitTimeInMs > 0 && Constants.SingleWaitTimeInMs <= 900)
                {
                    SINGLE_DEFAULT_MINTIME = (byte)(Constants.SingleWaitTimeInMs / 10);
                }

                // The double operand is the gap between the double and single waits, not the
                // double wait itself, and it is taken only when the double wait is the larger of
                // the two. With 350 and 200 ms the operand is (350 - 200) / 10 = 15. With 200 and
                // 200 ms the default of 15 stays.
                if (Constants.DoubleWaitTimeInMs > Constants.SingleWaitTimeInMs && Constants.DoubleWaitTimeInMs > 0 && Constants.DoubleWaitTimeInMs <= 1000)
                {
                    DOUBLE_DEFAULT_TIMEDIFF = (byte)((Constants.DoubleWaitTimeInMs - Constants.SingleWaitTimeInMs) / 10);
                }

                if (Constants.LongWaitTimeInMs > 0 && Constants.LongWaitTimeInMs <= 2500)
                {
                    LONG_DEFAULT_TIME = (byte)(Constants.LongWaitTimeInMs / 10);
                }

                // The triple minimum release time is raised to stay above the single minimum and,
                // when a triple is mapped, above the double gap as well. With a single minimum of
                // 30 it becomes 31; if the double gap is then 40, the second check raises it again
                // to 41. Neither check ever lowers it below the default of 25.
                if (TRIPLE_DEFAULT_MIN_RELEASE_TIME < SINGLE_DEFAULT_MINTIME)
                {
                    TRIPLE_DEFAULT_MIN_RELEASE_TIME = (byte)(SINGLE_DEFAULT_MINTIME + 1);
                }

                if (tripleActivatorMappingPresent && TRIPLE_DEFAULT_MIN_RELEASE_TIME < DOUBLE_DEFAULT_TIMEDIFF)
                {
                    TRIPLE_DEFAULT_MIN_RELEASE_TIME = (byte)(DOUBLE_DEFAULT_TIMEDIFF + 1);
                }

                // Both chunks are built once and appended by reference wherever a stick-axis reset
                // or a two-finger touchpad release is needed on the release path. None of these
                // shared arrays is ever at a recorded check index, so the in-place patches never
                // touch them.
                byte[] virtualGamepadStickAxisReset = ResetVirtualStickAxis(true);
                byte[] virtualGamepadTouchpadTwoFingersRelease = CompileVirtualGamepadTouchpadTwoFingersRelease();

                // Writes two trace lines, the caller's text and a one-line summary of the present
                // activators, only when a tag is given and this is not a zero-rumble pass. The
                // summary lists each present activator's one-key byte and description plus Macro,
                // Turbo, Toggle and, for single only, Rumble markers.
                if (!onlyZeroRumble && !string.IsNullOrEmpty(traceWriteTag))
                {
                    string logMapping = "Mapping";
                    if (logText.Contains("[hidden"))
                    {
                        logMapping = "AutoMap";
                    }
                    // Text containing "[hidden" is labelled AutoMap and padded with spaces instead
                    // of an arrow. index records the prefix length, so the " / " separator is
                    // added before an activator segment only once the line has grown past that
                    // point.
                    logMapping += logText.Contains("[hidden") ? "      " : "   -> ";
                    int index = logMapping.Length;
                    logMapping += object.Equals(_binding.RemapedTo, GamepadButtonDescription.Unmapped) ? "[Unmapped] " : "";
                    if (singleActivatorMappingPresent && _binding.SingleActivator != null)
                    {
                        logMapping += "Single:";
                        logMapping += _binding.SingleActivator.IsOneKeyVirtualMappingPresent ? $" (0x{_binding.SingleActivator.MappedKeyBytes:X2} - {_binding.SingleActivator.MappedKey.Description})" : "";
                        logMapping += _binding.SingleActivator.IsMacroMapping ? " Macro" : "";
                        logMapping += _binding.SingleActivator.turboFlagForCompiler ? " Turbo" : "";
                        logMapping += _binding.SingleActivator.toggleFlagForCompiler ? " Toggle" : "";
                        logMapping += _binding.SingleActivator.IsRumble ? " Rumble" : "";
                    }
                    if (longActivatorMappingPresent && _binding.LongActivator != null)
                    {
                        if (logMapping.Length != index)
                        {
                            logMapping += " / ";
                        }
                        logMapping += "Long:";
                        logMapping += _binding.LongActivator.IsOneKeyVirtualMappingPresent ? $" (0x{_binding.LongActivator.MappedKeyBytes:X2} - {_binding.LongActivator.MappedKey.Description})" : "";
                        logMapping += _binding.LongActivator.IsMacroMapping ? " Macro" : "";
                        logMapping += _binding.LongActivator.turboFlagForCompiler ? " Turbo" : "";
                        logMapping += _binding.LongActivator.toggleFlagForCompiler ? " Toggle" : "";
                    }
                    if (doubleActivatorMappingPresent && _binding.DoubleActivator != null)
                    {
                        if (logMapping.Length != index)
                        {
                            logMapping += " / ";
                        }
                        logMapping += "Double:";
                        logMapping += _binding.DoubleActivator.IsOneKeyVirtualMappingPresent ? $" (0x{_binding.DoubleActivator.MappedKeyBytes:X2} - {_binding.DoubleActivator.MappedKey.Description})" : "";
                        logMapping += _binding.DoubleActivator.IsMacroMapping ? " Macro" : "";
                        logMapping += _binding.DoubleActivator.turboFlagForCompiler ? " Turbo" : "";
                        logMapping += _binding.DoubleActivator.toggleFlagForCompiler ? " Toggle" : "";
                    }
                    if (tripleActivatorMappingPresent && _binding.TripleActivator != null)
                    {
                        if (logMapping.Length != index)
                        {
                            logMapping += " / ";
                        }
                        logMapping += "Triple:";
                        logMapping += _binding.TripleActivator.IsOneKeyVirtualMappingPresent ? $" (0x{_binding.TripleActivator.MappedKeyBytes:X2} - {_binding.TripleActivator.MappedKey.Description})" : "";
                        logMapping += _binding.TripleActivator.IsMacroMapping ? " Macro" : "";
                        logMapping += _binding.TripleActivator.turboFlagForCompiler ? " Turbo" : "";
                        logMapping += _binding.TripleActivator.toggleFlagForCompiler ? " Toggle" : "";
                    }
                    if (startActivatorMappingPresent && _binding.StartActivator != null)
                    {
                        if (logMapping.Length != index)
                        {
                            logMapping += " / ";
                        }
                        logMapping += "Start:";
                        logMapping += _binding.StartActivator.IsOneKeyVirtualMappingPresent ? $" (0x{_binding.StartActivator.MappedKeyBytes:X2} - {_binding.StartActivator.MappedKey.Description})" : "";
                    }
                    if (releaseActivatorMappingPresent && _binding.ReleaseActivator != null)
                    {
                        if (logMapping.Length != index)
                        {
                            logMapping += " / ";
                        }
                        logMapping += "Release:";
                        logMapping += _binding.ReleaseActivator.IsOneKeyVirtualMappingPresent ? $" (0x{_binding.ReleaseActivator.MappedKeyBytes:X2} - {_binding.ReleaseActivator.MappedKey.Description})" : "";
                    }

                    // Both lines use the caller's tag. The summary goes on a second line, behind a
                    // fixed run of spaces.
                    Tracer.TraceWriteTag(traceWriteTag, logText, false);
                    Tracer.TraceWriteTag(traceWriteTag, "                                                 " + logMapping, false);
                }
                // When a double or triple also exists and turbo is licensed, the single activator
                // is compiled twice. The first call runs with turbo off, and its press bytes are
                // saved in biggestVirtualGamepadIgnoreMassRadial_PressMacro. The second call runs
                // with turbo as computed. A long activator turns turbo repeats off, which also
                // skips the first call, and makes both calls pass resetDoublePress as true.
                if (singleActivatorMappingPresent && _binding.SingleActivator != null)
                {
                    bool isNeedTurboRepeats = licenseData.IsTurboFeatureUnlocked;
                    bool resetDoublePress = false;
                    if (longActivatorMappingPresent)
                    {
                        isNeedTurboRepeats = false;
                        resetDoublePress = true;
                    }
                    if ((tripleActivatorMappingPresent || doubleActivatorMappingPresent) && isNeedTurboRepeats)
                    {
                        _binding.SingleActivator.MacroCompilerActivatorBinding.CompileActivator(ref controllerProfile, onlyZeroRumble, onlyJumpToLayer, ref maskItemConditions, ref controllerTypeList, ref controllerBitmaskList,
                            controllerAnalogTriggersPresent, controllerTriggerRumbleMotorPresent, joyconPair, ref isCheatsExist,
                            new LicenseData(licenseData.IsMacroFeatureUnlocked, false, licenseData.IsToggleFeatureUnlocked, licenseData.IsAdvancedMappingFeatureUnlocked, licenseData.IsSlotFeatureUnlocked, licenseData.IsMobileControllerFeatureUnlocked, licenseData.IsRadialMenuFeatureUnlocked),
                            licenseData, mouseData, keyboardData, maxDeflectionData, ref virtualDeviceSettings, ref _binding.FeatureFlags, ref needMacroFeature, ref needRapidFireFeature,
                            ref needAdvancedMappingFeature, ref needRadialMenuFeature, additionalStickNativeMode, performance, breakOnShiftChange, modeIndex, false, isMask, isMaskItem, resetDoublePress);
                        // Read between the two calls, so it holds the press bytes of the
                        // turbo-free compilation. The release path uses them instead of the turbo
                        // version when the single turbo flag is set.
                        biggestVirtualGamepadIgnoreMassRadial_PressMacro = _binding.SingleActivator.MacroCompilerActivatorBinding.ActivatorCompiledPressMacroBytes;
                    }
                    // This compilation is the one whose one-key, press and hold-reset bytes the
                    // rest of the method reads back from MacroCompilerActivatorBinding for the
                    // single activator.
                    _binding.SingleActivator.MacroCompilerActivatorBinding.CompileActivator(ref controllerProfile, onlyZeroRumble, onlyJumpToLayer, ref maskItemConditions, ref controllerTypeList, ref controllerBitmaskList,
                        controllerAnalogTriggersPresent, controllerTriggerRumbleMotorPresent, joyconPair, ref isCheatsExist,
                        new LicenseData(licenseData.IsMacroFeatureUnlocked, isNeedTurboRepeats, licenseData.IsToggleFeatureUnlocked, licenseData.IsAdvancedMappingFeatureUnlocked, licenseData.IsSlotFeatureUnlocked, licenseData.IsMobileControllerFeatureUnlocked, licenseData.IsRadialMenuFeatureUnlocked),
                        licenseData, mouseData, keyboardData, maxDeflectionData, ref virtualDeviceSettings, ref _binding.FeatureFlags, ref needMacroFeature, ref needRapidFireFeature,
                        ref needAdvancedMappingFeature, ref needRadialMenuFeature, additionalStickNativeMode, performance, breakOnShiftChange, modeIndex, false, isMask, isMaskItem, resetDoublePress);

                    // counterIndex ends as 2, 3 or 4 for the highest of single, double and triple
                    // that is present, or stays 0 when none is. The long, start and release
                    // activators never change it. With single and triple present it is 4, so
                    // counterIndex + 2 is 6, counterIndex + 1 is 5 and counterIndex - 1 is 3.
                    counterIndex = 2;
                }
                // Long and start are compiled once, with the caller's licence in both licence
                // slots and false for every trailing flag, including both mask flags. Their turbo
                // therefore follows the licence directly.
                if (longActivatorMappingPresent)
                {
                    _binding.LongActivator?.MacroCompilerActivatorBinding.CompileActivator(ref controllerProfile, onlyZeroRumble, onlyJumpToLayer, ref maskItemConditions, ref controllerTypeList, ref controllerBitmaskList,
                        controllerAnalogTriggersPresent, controllerTriggerRumbleMotorPresent, joyconPair, ref isCheatsExist,
                        licenseData, licenseData, mouseData, keyboardData, maxDeflectionData, ref virtualDeviceSettings, ref _binding.FeatureFlags, ref needMacroFeature, ref needRapidFireFeature,
                        ref needAdvancedMappingFeature, ref needRadialMenuFeature, additionalStickNativeMode, performance, breakOnShiftChange, modeIndex, false, false, false, false);
                }
                if (doubleActivatorMappingPresent && _binding.DoubleActivator != null)
                {
                    bool isNeedTurboRepeats = licenseData.IsTurboFeatureUnlocked;
                    // The same two-pass compile as for single: with a triple present and turbo
                    // licensed, the turbo-free press bytes are kept in
                    // biggestVirtualGamepadIgnoreMassRadial_ReleaseMacro. They are used when the
                    // double's output is emitted from the release stream.
                    if (tripleActivatorMappingPresent && isNeedTurboRepeats)
                    {
                        _binding.DoubleActivator.MacroCompilerActivatorBinding.CompileActivator(ref controllerProfile, onlyZeroRumble, onlyJumpToLayer, ref maskItemConditions, ref controllerTypeList, ref controllerBitmaskList,
                            controllerAnalogTriggersPresent, controllerTriggerRumbleMotorPresent, joyconPair, ref isCheatsExist,
                            new LicenseData(licenseData.IsMacroFeatureUnlocked, false, licenseData.IsToggleFeatureUnlocked, licenseData.IsAdvancedMappingFeatureUnlocked, licenseData.IsSlotFeatureUnlocked, licenseData.IsMobileControllerFeatureUnlocked, licenseData.IsRadialMenuFeatureUnlocked),
                            licenseData, mouseData, keyboardData, maxDeflectionData, ref virtualDeviceSettings, ref _binding.FeatureFlags, ref needMacroFeature, ref needRapidFireFeature,
                            ref needAdvancedMappingFeature, ref needRadialMenuFeature, additionalStickNativeMode, performance, breakOnShiftChange, modeIndex, false, isMask, isMaskItem, false);
                        biggestVirtualGamepadIgnoreMassRadial_ReleaseMacro = _binding.DoubleActivator.MacroCompilerActivatorBinding.ActivatorCompiledPressMacroBytes;
                    }
                    _binding.DoubleActivator.MacroCompilerActivatorBinding.CompileActivator(ref controllerProfile, onlyZeroRumble, onlyJumpToLayer, ref maskItemConditions, ref controllerTypeList, ref controllerBitmaskList,
                        controllerAnalogTriggersPresent, controllerTriggerRumbleMotorPresent, joyconPair, ref isCheatsExist,
                        new LicenseData(licenseData.IsMacroFeatureUnlocked, isNeedTurboRepeats, licenseData.IsToggleFeatureUnlocked, licenseData.IsAdvancedMappingFeatureUnlocked, licenseData.IsSlotFeatureUnlocked, licenseData.IsMobileControllerFeatureUnlocked, licenseData.IsRadialMenuFeatureUnlocked),
                        licenseData, mouseData, keyboardData, maxDeflectionData, ref virtualDeviceSettings, ref _binding.FeatureFlags, ref needMacroFeature, ref needRapidFireFeature,
                        ref needAdvancedMappingFeature, ref needRadialMenuFeature, additionalStickNativeMode, performance, breakOnShiftChange, modeIndex, false, isMask, isMaskItem, false);

                    counterIndex = 3;
                }
                if (tripleActivatorMappingPresent && _binding.TripleActivator != null)
                {
                    // The triple is compiled once with the caller's licence and the caller's mask
                    // flags. It has no turbo-free copy, since no activator follows it.
                    _binding.TripleActivator.MacroCompilerActivatorBinding.CompileActivator(ref controllerProfile, onlyZeroRumble, onlyJumpToLayer, ref maskItemConditions, ref controllerTypeList, ref controllerBitmaskList,
                        controllerAnalogTriggersPresent, controllerTriggerRumbleMotorPresent, joyconPair, ref isCheatsExist,
                        licenseData, licenseData, mouseData, keyboardData, maxDeflectionData, ref virtualDeviceSettings, ref _binding.FeatureFlags, ref needMacroFeature, ref needRapidFireFeature,
                        ref needAdvancedMappingFeature, ref needRadialMenuFeature, additionalStickNativeMode, performance, breakOnShiftChange, modeIndex, false, isMask, isMaskItem, false);
                    counterIndex = 4;
                }
                if (startActivatorMappingPresent)
                {
                    _binding.StartActivator?.MacroCompilerActivatorBinding.CompileActivator(ref controllerProfile, onlyZeroRumble, onlyJumpToLayer, ref maskItemConditions, ref controllerTypeList, ref controllerBitmaskList,
                        controllerAnalogTriggersPresent, controllerTriggerRumbleMotorPresent, joyconPair, ref isCheatsExist,
                        licenseData, licenseData, mouseData, keyboardData, maxDeflectionData, ref virtualDeviceSettings, ref _binding.FeatureFlags, ref needMacroFeature, ref needRapidFireFeature,
                        ref needAdvancedMappingFeature, ref needRadialMenuFeature, additionalStickNativeMode, performance, breakOnShiftChange, modeIndex, false, false, false, false);
                }
                if (releaseActivatorMappingPresent)
                {
                    // Release is present only in the jump-to-layer pass, so whenever this call
                    // runs, both ternaries pick isMask and isMaskItem.
                    _binding.ReleaseActivator?.MacroCompilerActivatorBinding.CompileActivator(ref controllerProfile, onlyZeroRumble, onlyJumpToLayer, ref maskItemConditions, ref controllerTypeList, ref controllerBitmaskList,
                        controllerAnalogTriggersPresent, controllerTriggerRumbleMotorPresent, joyconPair, ref isCheatsExist,
                        licenseData, licenseData, mouseData, keyboardData, maxDeflectionData, ref virtualDeviceSettings, ref _binding.FeatureFlags, ref needMacroFeature, ref needRapidFireFeature,
                        ref needAdvancedMappingFeature, ref needRadialMenuFeature, additionalStickNativeMode, performance, breakOnShiftChange, modeIndex, false, onlyJumpToLayer ? isMask : false, onlyJumpToLayer ? isMaskItem : false, false);
                }

                // Release-activator code goes into the release stream. First comes a stop of the
                // running press macro, added only when single or long is the lone activator among
                // the first four, is not toggled, holds one-key bytes or a hold-until-release
                // macro, and neither single nor long is a swipe or zoom mapping. Then come the
                // release activator's own one-key bytes and a one-unit pause.
                if (releaseActivatorMappingPresent)
                {
                    if (_binding.ReleaseActivator?.MacroCompilerActivatorBinding.IsActivatorCompiledOneKeyMappingBytesNotNull ?? false)
                    {
                        if (((IsOnlySingleActivatorExistInFirst4Activators() && !singleToggleFlag &&
                            ((_binding.SingleActivator?.MacroCompilerActivatorBinding.IsActivatorCompiledOneKeyMappingBytesNotNull ?? false) ||
                            _binding.SingleActivator?.MacroSequence?.IsHoldUntilRelease == true)) ||
                            (IsOnlyLongActivatorExistInFirst4Activators() && !longToggleFlag &&
                            ((_binding.LongActivator?.MacroCompilerActivatorBinding.IsActivatorCompiledOneKeyMappingBytesNotNull ?? false) ||
                            _binding.LongActivator?.MacroSequence?.IsHoldUntilRelease == true))) &&
                            !(_binding.SingleActivator?.IsOneKeySwipeOrZoomMappingPresent ?? false) && !(_binding.LongActivator?.IsOneKeySwipeOrZoomMappingPresent ?? false))
                        {
                            resetReleaseCounterMacro.Add(CommandStopPressMacro);
                        }
                        if (_binding.ReleaseActivator.MacroCompilerActivatorBinding.ActivatorCompiledOneKeyMappingBytes != null)
                        {
                            resetReleaseCounterMacro.Add(_binding.ReleaseActivator.MacroCompilerActivatorBinding.ActivatorCompiledOneKeyMappingBytes);
                        }
                        byte[] pauseOneMs = CompilePause(1);
                        resetReleaseCounterMacro.Add(pauseOneMs);
                    }
                }

                // A toggled single adds teardown chunks to the press stream. There is a rumble
                // stop when the single is a rumble mapping, and reset chunks for counters 38 and
                // 39 for a double or triple that is not itself toggled. Variables 38 and 39 are
                // set to 1 further down, inside the double and triple press paths.
                if ((singleActivatorMappingPresent && _binding.SingleActivator != null) && singleToggleFlag)
                {
                    if (_binding.SingleActivator.IsRumble)
                    {
                        // offRumble is true only when the bitmask from
                        // GetAllXboxEliteOrOneGamepadsBitmask is nonzero and either trigger speed
                        // is nonzero. With speeds 0 and 0, the stop chunk is still added, but with
                        // offRumble false.
                        ushort controllerBitmaskIsRumble = GetAllXboxEliteOrOneGamepadsBitmask(controllerTypeList.ToArray());
                        byte speedLH = (byte)_binding.SingleActivator.RumbleLeftTriggerSpeed;
                        byte speedRH = (byte)_binding.SingleActivator.RumbleRightTriggerSpeed;
                        bool offRumble = controllerBitmaskIsRumble != 0 && (speedLH != 0 || speedRH != 0);

                        byte[] rumbleStopMacro = CompileRumbleStop(offRumble, controllerBitmaskIsRumble);
                        resetPressCounterMacro.Add(rumbleStopMacro);
                    }

                    if (doubleActivatorMappingPresent && !doublePressToggleFlag)
                    {
                        byte[] double_PressCounter = CompileResetCounterAfterHoldActivator(38);
                        resetPressCounterMacro.Add(double_PressCounter);
                    }

                    if (tripleActivatorMappingPresent && !tripleToggleFlag)
                    {
                        byte[] triple_ReleaseCounter = CompileResetCounterAfterHoldActivator(39);
                        resetPressCounterMacro.Add(triple_ReleaseCounter);
                    }
                }

                // For a mask item that also has single, double or triple, the release stream gets
                // this fixed chunk. It names index 0x1B, the same index that the press stream
                // passes to CompileSetVar as 1 and then 0 around the start activator's bytes.
                if (startActivatorMappingPresent)
                {
                    if (_binding.StartActivator?.MacroCompilerActivatorBinding.IsActivatorCompiledOneKeyMappingBytesNotNull ?? false)
                    {
                        if (isMaskItem && (singleActivatorMappingPresent || doubleActivatorMappingPresent || tripleActivatorMappingPresent))
                        {
                            byte[] resetFinishMaskVariable = new byte[] { 0xAE, 0x1B, 0, 0, 7, 0, 20, 20, 0, 0x96, 0x1B, 0, 0 };
                            resetReleaseCounterMacro.Add(resetFinishMaskVariable);
                        }
                    }
                }

                // Without any toggle, the release stream next gets a return-if-press-macro-running
                // chunk. When any turbo exists, a turbo-stop chunk for 36 follows. Hold-reset
                // chunks for counters 29, 30 and 31 then go into the press stream.
                if (!anyToggleFlag)
                {
                    byte[] return_if;
                    byte[] stopTurbo;
                    byte[] resetCount;

                    return_if = CompileReturnIfPressMacroRunning();
                    resetReleaseCounterMacro.Add(return_if);

                    if (_binding.IsAnyTurboPresent)
                    {
                        stopTurbo = CompileStopTurboMacroRunning(36);
                        resetReleaseCounterMacro.Add(stopTurbo);
                    }

                    // Counters 29 and 30 get reset chunks in the press stream only when a double
                    // or triple exists. 29 is for a single that holds and 30 for a long that
                    // holds, where holding means compiled one-key bytes or a non-empty
                    // hold-until-release macro.
                    if (doubleActivatorMappingPresent || tripleActivatorMappingPresent)
                    {
                        if ((_binding.SingleActivator?.MacroCompilerActivatorBinding.IsActivatorCompiledOneKeyMappingBytesNotNull ?? false) ||
                            (_binding.SingleActivator?.MacroSequence?.Count > 0 && _binding.SingleActivator.MacroSequence.IsHoldUntilRelease))
                        {
                            resetCount = CompileResetCounterAfterHoldActivator(29);
                            resetPressCounterMacro.Add(resetCount);
                        }
                    }
                    if (doubleActivatorMappingPresent || tripleActivatorMappingPresent)
                    {
                        if ((_binding.LongActivator?.MacroCompilerActivatorBinding.IsActivatorCompiledOneKeyMappingBytesNotNull ?? false) ||
                            (_binding.LongActivator?.MacroSequence?.Count > 0 && _binding.LongActivator.MacroSequence.IsHoldUntilRelease))
                        {
                            resetCount = CompileResetCounterAfterHoldActivator(30);
                            resetPressCounterMacro.Add(resetCount);
                        }
                    }
                    if (doubleActivatorMappingPresent)
                    {
                        if ((_binding.DoubleActivator?.MacroCompilerActivatorBinding.IsActivatorCompiledOneKeyMappingBytesNotNull ?? false) ||
                            (_binding.DoubleActivator?.MacroSequence?.Count > 0 && _binding.DoubleActivator.MacroSequence.IsHoldUntilRelease))
                        {
                            // The double hold reset on 31 depends on onlyJumpToLayer, the double
                            // activator and the dpad-mode flag. An empty result aborts the whole
                            // compile with false before either output field is assigned.
                            byte[] tripleRelease = CompileResetCounterAfterDoubleHoldActivator(31, onlyJumpToLayer, _binding.DoubleActivator, isDpadModeMapping);
                            if (tripleRelease.Length > 0)
                            {
                                resetPressCounterMacro.Add(tripleRelease);
                            }
                            else
                            {
                                return false;
                            }
                        }
                    }
                }

                // Start-activator code goes into the press stream: its one-key bytes followed by a
                // one-unit pause. For mask items that also have single, double or triple, this is
                // bracketed by setting variable 0x1B to 1 before and to 0 after.
                if (startActivatorMappingPresent)
                {
                    if (_binding.StartActivator?.MacroCompilerActivatorBinding.IsActivatorCompiledOneKeyMappingBytesNotNull ?? false)
                    {
                        if (isMaskItem && (singleActivatorMappingPresent || doubleActivatorMappingPresent || tripleActivatorMappingPresent))
                        {
                            byte[] setMaskVariable = CompileSetVar(0x1B, 1);
                            resetPressCounterMacro.Add(setMaskVariable);
                        }
                        if (_binding.StartActivator.MacroCompilerActivatorBinding.ActivatorCompiledOneKeyMappingBytes != null)
                        {
                            resetPressCounterMacro.Add(_binding.StartActivator.MacroCompilerActivatorBinding.ActivatorCompiledOneKeyMappingBytes);
                        }
                        byte[] pause10ms = CompilePause(1);
                        resetPressCounterMacro.Add(pause10ms);
                        if (isMaskItem && (singleActivatorMappingPresent || doubleActivatorMappingPresent || tripleActivatorMappingPresent))
                        {
                            byte[] setMaskVariable = CompileSetVar(0x1B, 0);
                            resetPressCounterMacro.Add(setMaskVariable);
                        }
                    }
                }

                // With a toggle and any of single, double or triple, counter max checks are added
                // to both streams. The four any-activator flags tell the check builders which
                // virtual stick, touchpad and trigger outputs the activators drive. The ten
                // per-button flags are filled only in dpad mode and stay false otherwise.
                if (anyToggleFlag && (doubleActivatorMappingPresent || tripleActivatorMappingPresent || singleActivatorMappingPresent))
                {
                    bool anyVirtualTouchMacro = ((_binding.SingleActivator?.IsVirtualTouchpadMacroMappingPresent ?? false) || (_binding.LongActivator?.IsVirtualTouchpadMacroMappingPresent ?? false) || (_binding.DoubleActivator?.IsVirtualTouchpadMacroMappingPresent ?? false) || (_binding.TripleActivator?.IsVirtualTouchpadMacroMappingPresent ?? false));
                    bool anyVirtualStickMacro = ((_binding.SingleActivator?.IsGamepadStickMacroMappingPresent ?? false) || (_binding.LongActivator?.IsGamepadStickMacroMappingPresent ?? false) || (_binding.DoubleActivator?.IsGamepadStickMacroMappingPresent ?? false) || (_binding.TripleActivator?.IsGamepadStickMacroMappingPresent ?? false));
                    bool anyVirtualTriggerLTMacro = ((_binding.SingleActivator?.IsGamepadLeftTriggerMacroSequencePresent ?? false) || (_binding.LongActivator?.IsGamepadLeftTriggerMacroSequencePresent ?? false) || (_binding.DoubleActivator?.IsGamepadLeftTriggerMacroSequencePresent ?? false) || (_binding.TripleActivator?.IsGamepadLeftTriggerMacroSequencePresent ?? false));
                    bool anyVirtualTriggerRTMacro = ((_binding.SingleActivator?.IsGamepadRightTriggerMacroSequencePresent ?? false) || (_binding.LongActivator?.IsGamepadRightTriggerMacroSequencePresent ?? false) || (_binding.DoubleActivator?.IsGamepadRightTriggerMacroSequencePresent ?? false) || (_binding.TripleActivator?.IsGamepadRightTriggerMacroSequencePresent ?? false));
                    
                    bool anyVirtualButtonA_MacroSequence = false;
                    bool anyVirtualButtonB_MacroSequence = false;
                    bool anyVirtualButtonX_MacroSequence = false;
                    bool anyVirtualButtonY_MacroSequence = false;
                    bool anyVirtualButtonStartMacroSequence = false;
                    bool anyVirtualButtonBackMacroSequence = false;
                    bool anyVirtualDpadDownMacroSequence = false;
                    bool anyVirtualDpadUpMacroSequence = false;
                    bool anyVirtualDpadLeftMacroSequence = false;
                    bool anyVirtualDpadRightMacroSequence = false;

                    if (isDpadModeMapping)
                    {
                        anyVirtualButtonA_MacroSequence = ((_binding.SingleActivator?.IsGamepadButton1MacroSequencePresent ?? false) || (_binding.LongActivator?.IsGamepadButton1MacroSequencePresent ?? false) || (_binding.DoubleActivator?.IsGamepadButton1MacroSequencePresent ?? false) || (_binding.TripleActivator?.IsGamepadButton1MacroSequencePresent ?? false));
                        anyVirtualButtonB_MacroSequence = ((_binding.SingleActivator?.IsGamepadButton2MacroSequencePresent ?? false) || (_binding.LongActivator?.IsGamepadButton2MacroSequencePresent ?? false) || (_binding.DoubleActivator?.IsGamepadButton2MacroSequencePresent ?? false) || (_binding.TripleActivator?.IsGamepadButton2MacroSequencePresent ?? false));
                        anyVirtualButtonX_MacroSequence = ((_binding.SingleActivator?.IsGamepadButton3MacroSequencePresent ?? false) || (_binding.LongActivator?.IsGamepadButton3MacroSequencePresent ?? false) || (_binding.DoubleActivator?.IsGamepadButton3MacroSequencePresent ?? false) || (_binding.TripleActivator?.IsGamepadButton3MacroSequencePresent ?? false));
                        anyVirtualButtonY_MacroSequence = ((_binding.SingleActivator?.IsGamepadButton4MacroSequencePresent ?? false) || (_binding.LongActivator?.IsGamepadButton4MacroSequencePresent ?? false) || (_binding.DoubleActivator?.IsGamepadButton4MacroSequencePresent ?? false) || (_binding.TripleActivator?.IsGamepadButton4MacroSequencePresent ?? false));
                        anyVirtualButtonStartMacroSequence = ((_binding.SingleActivator?.IsGamepadButton5MacroSequencePresent ?? false) || (_binding.LongActivator?.IsGamepadButton5MacroSequencePresent ?? false) || (_binding.DoubleActivator?.IsGamepadButton5MacroSequencePresent ?? false) || (_binding.TripleActivator?.IsGamepadButton5MacroSequencePresent ?? false));
                        anyVirtualButtonBackMacroSequence = ((_binding.SingleActivator?.IsGamepadButton6MacroSequencePresent ?? false) || (_binding.LongActivator?.IsGamepadButton6MacroSequencePresent ?? false) || (_binding.DoubleActivator?.IsGamepadButton6MacroSequencePresent ?? false) || (_binding.TripleActivator?.IsGamepadButton6MacroSequencePresent ?? false));
                        anyVirtualDpadDownMacroSequence = ((_binding.SingleActivator?.IsGamepadDpadDownMacroSequencePresent ?? false) || (_binding.LongActivator?.IsGamepadDpadDownMacroSequencePresent ?? false) || (_binding.DoubleActivator?.IsGamepadDpadDownMacroSequencePresent ?? false) || (_binding.TripleActivator?.IsGamepadDpadDownMacroSequencePresent ?? false));
                        anyVirtualDpadUpMacroSequence = ((_binding.SingleActivator?.IsGamepadDpadUpMacroSequencePresent ?? false) || (_binding.LongActivator?.IsGamepadDpadUpMacroSequencePresent ?? false) || (_binding.DoubleActivator?.IsGamepadDpadUpMacroSequencePresent ?? false) || (_binding.TripleActivator?.IsGamepadDpadUpMacroSequencePresent ?? false));
                        anyVirtualDpadLeftMacroSequence = ((_binding.SingleActivator?.IsGamepadDpadLeftMacroSequencePresent ?? false) || (_binding.LongActivator?.IsGamepadDpadLeftMacroSequencePresent ?? false) || (_binding.DoubleActivator?.IsGamepadDpadLeftMacroSequencePresent ?? false) || (_binding.TripleActivator?.IsGamepadDpadLeftMacroSequencePresent ?? false));
                        anyVirtualDpadRightMacroSequence = ((_binding.SingleActivator?.IsGamepadDpadRightMacroSequencePresent ?? false) || (_binding.LongActivator?.IsGamepadDpadRightMacroSequencePresent ?? false) || (_binding.DoubleActivator?.IsGamepadDpadRightMacroSequencePresent ?? false) || (_binding.TripleActivator?.IsGamepadDpadRightMacroSequencePresent ?? false));
                    }

                    // The press and release max checks both use counterIndex + 2, and the
                    // release-side increment check uses counterIndex + 1. With single and double
                    // present, counterIndex is 3, so these become 5 and 4.
                    byte[] checkCounterPressIgnoringMass = CompileToggleCounterCheckMax_PressMacro((byte)(counterIndex + 2),
                        anyVirtualStickMacro, anyVirtualTouchMacro, anyVirtualTriggerLTMacro, anyVirtualTriggerRTMacro, isDpadModeMapping,
                        anyVirtualButtonA_MacroSequence, anyVirtualButtonB_MacroSequence, anyVirtualButtonX_MacroSequence, anyVirtualButtonY_MacroSequence,
                        anyVirtualButtonStartMacroSequence, anyVirtualButtonBackMacroSequence,
                        anyVirtualDpadDownMacroSequence, anyVirtualDpadUpMacroSequence, anyVirtualDpadLeftMacroSequence, anyVirtualDpadRightMacroSequence);
                    resetPressCounterMacro.Add(checkCounterPressIgnoringMass);

                    // isLastModeToggle is set only outside the jump pass, with a modeIndex above
                    // zero, when a toggled single, double or triple jumps to shift 0. Each toggle
                    // flag is tested before its activator is dereferenced, and a true flag implies
                    // a non-null activator.
                    bool isLastModeToggle = false; 
                    if(!onlyJumpToLayer && modeIndex > 0) 
                    {
                        if(((singleToggleFlag && _binding.SingleActivator.IsJumpToShiftPresent && _binding.SingleActivator.JumpToShift == 0) ||
                            (doublePressToggleFlag && _binding.DoubleActivator.IsJumpToShiftPresent && _binding.DoubleActivator.JumpToShift == 0) ||
                            (tripleToggleFlag && _binding.TripleActivator.IsJumpToShiftPresent && _binding.TripleActivator.JumpToShift == 0)))
                        {
                            isLastModeToggle = true;
                        }
                    }

                    // The release max check also receives maskItemConditions by ref. Any change it
                    // makes to that list is seen by the radial-menu loops that read it next.
                    byte[] checkCounterReleaseIgnoringMass = CompileToggleCounterCheckMax_ReleaseMacro((byte)(counterIndex + 2),
                        anyVirtualTouchMacro, anyVirtualTriggerLTMacro, anyVirtualTriggerRTMacro, isLastModeToggle, ref maskItemConditions, isDpadModeMapping,
                        anyVirtualButtonA_MacroSequence, anyVirtualButtonB_MacroSequence, anyVirtualButtonX_MacroSequence, anyVirtualButtonY_MacroSequence,
                        anyVirtualButtonStartMacroSequence, anyVirtualButtonBackMacroSequence,
                        anyVirtualDpadDownMacroSequence, anyVirtualDpadUpMacroSequence, anyVirtualDpadLeftMacroSequence, anyVirtualDpadRightMacroSequence);
                    resetReleaseCounterMacro.Add(checkCounterReleaseIgnoringMass);

                    // Appended after the max check, so on release the max check comes before the
                    // increment check.
                    byte[] incrementCounter = CompileToggleCounterCheckMaxWithoutReset_ReleaseMacro((byte)(counterIndex + 1));
                    resetReleaseCounterMacro.Add(incrementCounter);
                }

                // Radial-menu code is built only outside the jump pass, for a modeIndex above
                // zero. checkVarIndex is fixed at 0x22, and radialMenuOnReleaseCode records
                // whether any radial chunk was produced, because that changes how the later checks
                // are emitted.
                bool radialMenuOnReleaseCode = false;
                byte checkVarIndex = 0x22;
                if (modeIndex > 0 && !onlyJumpToLayer)
                {
                    List<byte[]> radialMenuSet_PressMacro = new List<byte[]>();
                    List<byte[]> radialMenuSet_ReleaseMacro = new List<byte[]>();
                    byte[] compiledSetJumpToLayerRadialMenuCodeOutputPress;
                    byte[] compiledSetJumpToLayerRadialMenuCodeOutputRelease;

                    if (doubleActivatorMappingPresent && _binding.DoubleActivator != null)
                    {
                        foreach (MacroCompiler.MaskItemConditionCompiler maskItemCondition in maskItemConditions)
                        {
                            // Every mask condition whose double-executed virtual global button is
                            // valid adds one 20-byte chunk; duplicates in the list add duplicate
                            // chunks.
                            if (maskItemCondition.VirtualGlobalButton?.JumpToLayerExecutedDoubleActivatorVirtualGlobalDigitalButton?.IsValid() == true)
                            {
                                uint virtualGlobalButtonIndex = maskItemCondition.VirtualGlobalButton.JumpToLayerExecutedDoubleActivatorVirtualGlobalDigitalButton.VirtualGlobalButtonIndex;
                                // The button index is split into low and high bytes at offsets 3–4
                                // and again at 10–11. Index 300 gives 44 and 1, and indices from
                                // 65536 upward lose their upper bits in the byte casts. Offset 14
                                // carries counterIndex - 1, which is 2 when double is the highest
                                // activator present. The last four bytes name checkVarIndex with 1
                                // and 0.
                                radialMenuSet_PressMacro.Add(
                                    new byte[] {
                                        0x1F,
                                        0x00,
                                        0x00,
                                        (byte)(virtualGlobalButtonIndex % 256),
                                        (byte)(virtualGlobalButtonIndex / 256),
                                        0x0D,
                                        0x00,
                                        0x5B,
                                        0x00,
                                        0x00,
                                        (byte)(virtualGlobalButtonIndex % 256),
                                        (byte)(virtualGlobalButtonIndex / 256),
                                        0x96,
                                        0x00,
                                        (byte)(counterIndex - 1),
                                        0x00,
                                        0x96,
                                        checkVarIndex,
                                        (byte)1,
                                        (byte)0
                                    });
                            }
                        }
                    }

                    if (tripleActivatorMappingPresent && _binding.TripleActivator != null)
                    {
                        foreach (MacroCompiler.MaskItemConditionCompiler maskItemCondition in maskItemConditions)
                        {
                            // The triple-executed virtual global buttons use the same 20-byte
                            // layout as the double ones. Their chunks are collected separately but
                            // end up in the press stream as well.
                            if (maskItemCondition.VirtualGlobalButton?.JumpToLayerExecutedTripleActivatorVirtualGlobalDigitalButton?.IsValid() == true)
                            {
                                uint virtualGlobalButtonIndex = maskItemCondition.VirtualGlobalButton.JumpToLayerExecutedTripleActivatorVirtualGlobalDigitalButton.VirtualGlobalButtonIndex;
                                radialMenuSet_ReleaseMacro.Add(
                                     new byte[] {
                                        0x1F,
                                        0x00,
                                        0x00,
                                        (byte)(virtualGlobalButtonIndex % 256),
                                        (byte)(virtualGlobalButtonIndex / 256),
                                        0x0D,
                                        0x00,
                                        0x5B,
                                        0x00,
                                        0x00,
                                        (byte)(virtualGlobalButtonIndex % 256),
                                        (byte)(virtualGlobalButtonIndex / 256),
                                        0x96,
                                        0x00,
                                        (byte)(counterIndex - 1),
                                        0x00,
                                        0x96,
                                        checkVarIndex,
                                        (byte)1,
                                        (byte)0
                                    });
                            }
                        }
                    }

                    // Both sets are flattened. When either is non-empty, a chunk naming
                    // checkVarIndex with zeros is placed before them in the press stream, followed
                    // by the double chunks and then the triple chunks. Setting
                    // radialMenuOnReleaseCode then makes the counter and release-time checks below
                    // get a checkVarIndex prefix, with a closing chunk after them.
                    compiledSetJumpToLayerRadialMenuCodeOutputPress = radialMenuSet_PressMacro.SelectMany(x => x).ToArray();
                    compiledSetJumpToLayerRadialMenuCodeOutputRelease = radialMenuSet_ReleaseMacro.SelectMany(x => x).ToArray();

                    if (compiledSetJumpToLayerRadialMenuCodeOutputPress.Length > 0 || compiledSetJumpToLayerRadialMenuCodeOutputRelease.Length > 0)
                    {
                        resetPressCounterMacro.Add(new byte[] { 0x96, checkVarIndex, 0x00, 0x00 });
                        if (compiledSetJumpToLayerRadialMenuCodeOutputPress.Length > 0)
                        {
                            resetPressCounterMacro.Add(compiledSetJumpToLayerRadialMenuCodeOutputPress);
                        }
                        if (compiledSetJumpToLayerRadialMenuCodeOutputRelease.Length > 0)
                        {
                            resetPressCounterMacro.Add(compiledSetJumpToLayerRadialMenuCodeOutputRelease);
                        }
                        radialMenuOnReleaseCode = true;
                    }
                }

                // Counter checks against 2 open the single path on both streams whenever there is
                // a toggle, a double or a triple. Their positions are kept in singleSIP and
                // singleAfterJmpIndex, and bytes 4–5 of each check are rewritten later with the
                // byte length of the code they span.
                if (anyToggleFlag || doubleActivatorMappingPresent || tripleActivatorMappingPresent)
                {
                    byte[] checkCounterPress = CompileCounterCheck(2);
                    if (radialMenuOnReleaseCode)
                    {
                        // The prefix carries checkVarIndex and 1, then the byte length of the
                        // check that follows as little-endian bytes 4–5. Its operand therefore
                        // spans exactly that one check: a check of length N gives N % 256 and N /
                        // 256.
                        resetPressCounterMacro.Add(new byte[] { 0xAE, checkVarIndex, 1, 0x00, (byte)(checkCounterPress.Length % 256), (byte)(checkCounterPress.Length / 256) });
                    }
                    resetPressCounterMacro.Add(checkCounterPress);
                    singleSIP = resetPressCounterMacro.Count;

                    byte[] checkCounterRelease = CompileCounterCheck(2);
                    resetReleaseCounterMacro.Add(checkCounterRelease);
                    singleAfterJmpIndex = resetReleaseCounterMacro.Count;
                }
                // The release-time check is built from the triple minimum release time. Unlike the
                // counter checks, its span is later written into bytes 6–7. With radial code
                // present it gets the same length-carrying prefix.
                if (doubleActivatorMappingPresent || tripleActivatorMappingPresent)
                {
                    byte[] checkReleaseTime = CompileCheckReleaseTime(TRIPLE_DEFAULT_MIN_RELEASE_TIME);
                    if (radialMenuOnReleaseCode)
                    {
                        resetPressCounterMacro.Add(new byte[] { 0xAE, checkVarIndex, 1, 0x00, (byte)(checkReleaseTime.Length % 256), (byte)(checkReleaseTime.Length / 256) });
                    }
                    resetPressCounterMacro.Add(checkReleaseTime);
                    doubleSIP = resetPressCounterMacro.Count;
                }

                // Repeats the chunk that names checkVarIndex with zeros, added before the radial
                // bytes, so that the two guarded checks sit between the two copies.
                if (radialMenuOnReleaseCode)
                {
                    resetPressCounterMacro.Add(new byte[] { 0x96, checkVarIndex, 0x00, 0x00 });
                }

                // The triple counter check uses counterIndex - 1, which is 3 here because a triple
                // makes counterIndex 4. The press and release copies are patched separately once
                // the triple's code on each stream is complete.
                if (tripleActivatorMappingPresent)
                {
                    byte[] checkCounterPressIgnoringMass = CompileCounterCheck((byte)(counterIndex - 1));
                    resetPressCounterMacro.Add(checkCounterPressIgnoringMass);
                    tripleSIP = resetPressCounterMacro.Count;

                    byte[] checkCounterReleaseIgnoringMass = CompileCounterCheck((byte)(counterIndex - 1));
                    resetReleaseCounterMacro.Add(checkCounterReleaseIgnoringMass);
                    tripleAfterJmpIndex = resetReleaseCounterMacro.Count;
                }

                // The triple's press path holds, in this order: an optional
                // return-if-release-running, a stop of the release macro, counter sets that depend
                // on the toggles, setup of variables 39 and 37, and the triple's press bytes,
                // wrapped in press-variable set and clear for a plain triple. It closes with a
                // reset-and-return.
                if (tripleActivatorMappingPresent && _binding.TripleActivator != null)
                {
                    if (!anyToggleFlag)
                    {
                        // The guard is added only when nothing toggles and an untoggled single or
                        // double exists alongside the triple.
                        if ((singleActivatorMappingPresent && !singleToggleFlag) || (doubleActivatorMappingPresent && !doublePressToggleFlag))
                        {
                            byte[] ifInterval = CompileReturnIfReleaseMacroRunning();
                            resetPressCounterMacro.Add(ifInterval);
                        }
                    }
                    resetPressCounterMacro.Add(CommandStopReleaseMacro);
                    // When another activator toggles but the triple does not, the counter is set
                    // to counterIndex + 1 for a one-time macro and to counterIndex + 2 otherwise,
                    // which is 5 or 6. Both values are above zero, so the set is added whenever
                    // this branch runs.
                    if (anyToggleFlag && !tripleToggleFlag)
                    {
                        byte? sipIndex = null;
                        if (_binding.TripleActivator.MacroSequence.Count > 0 && _binding.TripleActivator.MacroSequence.IsOnetime)
                        {
                            sipIndex = (byte)(counterIndex + 1);
                        }
                        else
                        {
                            sipIndex = (byte)(counterIndex + 2);
                        }
                        if (sipIndex > 0)
                        {
                            byte[] tripleReleaseSIP_Index3 = CompileSetCounter(sipIndex.Value);
                            resetPressCounterMacro.Add(tripleReleaseSIP_Index3);
                        }
                    }
                    // A toggled triple sets the counter to counterIndex + 1, which is 5.
                    if (tripleToggleFlag)
                    {
                        byte[] singlePressSIP_count2 = CompileSetCounter((byte)(counterIndex + 1));
                        resetPressCounterMacro.Add(singlePressSIP_count2);
                    }

                    // With a single present, a plain triple paired with a toggled single sets
                    // variable 39 to 1. A plain triple is one that isn't toggled, has no one-key
                    // bytes, no hold-until-release macro and no turbo. The single's toggle
                    // teardown resets 39.
                    if (singleActivatorMappingPresent && !tripleToggleFlag && !_binding.TripleActivator.MacroCompilerActivatorBinding.IsActivatorCompiledOneKeyMappingBytesNotNull && 
                        !_binding.TripleActivator.MacroSequence.IsHoldUntilRelease && !tripleFlag)
                    {
                        if (singleToggleFlag)
                        {
                            byte[] setVarZero2 = CompileSetVar(39, 1);
                            resetPressCounterMacro.Add(setVarZero2);
                        }
                    }
                    // Without a double, variable 37 is set to 0 in the triple's press path. The
                    // triple's release path sets it to 1 further down, and the single's release
                    // code tests it with CompileJmpIfVarZero.
                    if (!doubleActivatorMappingPresent && singleActivatorMappingPresent)
                    {
                        byte[] setReleaseVarZero3 = CompileSetVar(37, 0);
                        resetPressCounterMacro.Add(setReleaseVarZero3);
                    }

                    // SetVarPressToOne and SetVarPressToZero bracket the triple's press bytes only
                    // for a plain triple when nothing toggles anywhere. The same bracketing
                    // pattern is used for double, long and single.
                    if (!tripleToggleFlag && !anyToggleFlag && !_binding.TripleActivator.MacroCompilerActivatorBinding.IsActivatorCompiledOneKeyMappingBytesNotNull &&
                        !_binding.TripleActivator.MacroSequence.IsHoldUntilRelease && !tripleFlag)
                    {
                        SetVarPressToOne(ref resetPressCounterMacro);
                    }

                    if (_binding.TripleActivator.MacroCompilerActivatorBinding.ActivatorCompiledPressMacroBytes != null)
                    {
                        resetPressCounterMacro.Add(_binding.TripleActivator.MacroCompilerActivatorBinding.ActivatorCompiledPressMacroBytes);
                        // A toggled triple mapped to a one-key gamepad output also sets the
                        // counter to counterIndex + 1 and returns right after its press bytes.
                        if (tripleToggleFlag && _binding.TripleActivator.MacroCompilerActivatorBinding.IsActivatorCompiledOneKeyMappingBytesNotNull && _binding.TripleActivator.MappedKey.IsGamepad)
                        {
                            byte[] tripleActivatorToggle = CompileSetCounter((byte)(counterIndex + 1));
                            resetPressCounterMacro.Add(tripleActivatorToggle);
                            resetPressCounterMacro.Add(CommandRet);
                        }
                    }
                    if (!tripleToggleFlag && !anyToggleFlag && !_binding.TripleActivator.MacroCompilerActivatorBinding.IsActivatorCompiledOneKeyMappingBytesNotNull &&
                        !_binding.TripleActivator.MacroSequence.IsHoldUntilRelease && !tripleFlag)
                    {
                        SetVarPressToZero(ref resetPressCounterMacro);
                    }

                    // With a single present, a plain triple sets the counter to counterIndex + 2
                    // (6) and returns. This comes before the reset-and-return that closes the
                    // triple's press path.
                    if (singleActivatorMappingPresent && !tripleToggleFlag && !_binding.TripleActivator.MacroCompilerActivatorBinding.IsActivatorCompiledOneKeyMappingBytesNotNull && 
                        !_binding.TripleActivator.MacroSequence.IsHoldUntilRelease && !tripleFlag)
                    {
                        byte[] setReleaseVarZero2 = CompileSetCounter((byte)(counterIndex + 2));
                        resetPressCounterMacro.Add(setReleaseVarZero2);
                        resetPressCounterMacro.Add(CommandRet);
                    }
                    resetPressCounterMacro.Add(CommandResetAndRet);

                    // Rewrites the triple check's span as the byte length of everything appended
                    // after it, little-endian in bytes 4–5 of the check chunk. If 300 bytes
                    // follow, low is 44 and high is 1, and spans above 65535 keep only their low
                    // 16 bits. Chunks added to the press stream later in this block fall outside
                    // the span.
                    if (tripleSIP >= 0)
                    {
                        int totalOutputLength = resetPressCounterMacro.SelectMany(bytes => bytes).ToArray().Length;
                        int totalOutputLengthSIP = resetPressCounterMacro.GetRange(0, tripleSIP).SelectMany(bytes => bytes).ToArray().Length;

                        int jumpTrip = totalOutputLength - totalOutputLengthSIP;

                        byte low = (byte)(jumpTrip & 0xFF);
                        byte high = (byte)((jumpTrip >> 8) & 0xFF);

                        resetPressCounterMacro[tripleSIP - 1][4] = low;
                        resetPressCounterMacro[tripleSIP - 1][5] = high;
                    }

                    // The triple's release path depends on the case. If another activator toggles,
                    // it is a reset-and-return. With one-key bytes, it is a bare return when
                    // toggled, or otherwise a teardown: stop the press macro, reset a Hold jump,
                    // release stick and touchpad, analyse triggers. A hold-until-release or turbo
                    // triple gets the same teardown; anything else gets reset-and-return.
                    if (anyToggleFlag && !tripleToggleFlag)
                    {
                        resetReleaseCounterMacro.Add(CommandResetAndRet);
                    }
                    else if (_binding.TripleActivator.MacroCompilerActivatorBinding.IsActivatorCompiledOneKeyMappingBytesNotNull)
                    {
                        if (tripleToggleFlag)
                        {
                            resetReleaseCounterMacro.Add(CommandRet);
                        }
                        else
                        {
                            // In the jump pass with both turbo and toggle licensed, a delayed
                            // jump-to-shift whose type is not Hold puts a reset-and-return ahead
                            // of the teardown chunks that still follow it.
                            if (onlyJumpToLayer && licenseData.IsTurboFeatureUnlocked && licenseData.IsToggleFeatureUnlocked &&
                                _binding.TripleActivator.IsJumpToShiftPresent && _binding.TripleActivator.IsDelayBerforeJumpChecked && 
                                _binding.TripleActivator.DelayBerforeJump > 0 && _binding.TripleActivator.GetCurrentShiftType() != ActivatorShiftType.Hold)
                            {
                                resetReleaseCounterMacro.Add(CommandResetAndRet);
                            }
                            // A swipe or zoom one-key triple with an empty macro gets a
                            // reset-and-return before the teardown. When turbo is on, the
                            // two-finger touchpad release is added first.
                            if (_binding.TripleActivator.MacroSequence.Count == 0 && _binding.TripleActivator.IsOneKeySwipeOrZoomMappingPresent)
                            {
                                if (!tripleFlag)
                                {
                                    resetReleaseCounterMacro.Add(CommandResetAndRet);
                                }
                                else
                                {
                                    resetReleaseCounterMacro.Add(virtualGamepadTouchpadTwoFingersRelease);
                                    resetReleaseCounterMacro.Add(CommandResetAndRet);
                                }
                            }
                            resetReleaseCounterMacro.Add(CommandStopPressMacro);
                            if (onlyJumpToLayer && _binding.TripleActivator.IsJumpToShiftPresent && _binding.TripleActivator.GetCurrentShiftType() == ActivatorShiftType.Hold && _binding.TripleActivator.MacroCompilerActivatorBinding.IsActivatorCompiledResetHoldJumpToLayerMappingBytesNotNull)
                            {
                                resetReleaseCounterMacro.Add(_binding.TripleActivator.MacroCompilerActivatorBinding.ActivatorCompiledResetHoldJumpToLayerMappingBytes);
                            }
                            // The stick-axis reset is added unconditionally on this teardown path.
                            // The touchpad release is added only when the triple drives a virtual
                            // touchpad through a tap, a hold macro or turbo.
                            resetReleaseCounterMacro.Add(virtualGamepadStickAxisReset);
                            if (_binding.TripleActivator.IsVirtualTouchpadMacroMappingPresent &&
                                (_binding.TripleActivator.IsOneKeyVirtualTouchpadTapMappingPresent || _binding.TripleActivator.MacroSequence.IsHoldUntilRelease || tripleFlag))
                            {
                                resetReleaseCounterMacro.Add(virtualGamepadTouchpadTwoFingersRelease);
                            }
                            if ((_binding.TripleActivator.MacroSequence?.IsHoldUntilRelease == true) || tripleFlag)
                            {
                                AnalyzeTriggerRelease(ref resetReleaseCounterMacro, _binding.TripleActivator, isDpadModeMapping, false);
                            }
                            resetReleaseCounterMacro.Add(CommandRet);
                        }
                    }

                    else if (_binding.TripleActivator.MacroSequence.IsHoldUntilRelease || tripleFlag)
                    {
                        resetReleaseCounterMacro.Add(CommandStopPressMacro);
                        if (onlyJumpToLayer && _binding.TripleActivator.IsJumpToShiftPresent && _binding.TripleActivator.GetCurrentShiftType() == ActivatorShiftType.Hold && _binding.TripleActivator.MacroCompilerActivatorBinding.IsActivatorCompiledResetHoldJumpToLayerMappingBytesNotNull)
                        {
                            resetReleaseCounterMacro.Add(_binding.TripleActivator.MacroCompilerActivatorBinding.ActivatorCompiledResetHoldJumpToLayerMappingBytes);
                        }
                        resetReleaseCounterMacro.Add(virtualGamepadStickAxisReset);
                        if (_binding.TripleActivator.IsVirtualTouchpadMacroMappingPresent &&
                            (_binding.TripleActivator.IsOneKeyVirtualTouchpadTapMappingPresent || _binding.TripleActivator.MacroSequence.IsHoldUntilRelease || tripleFlag))
                        {
                            resetReleaseCounterMacro.Add(virtualGamepadTouchpadTwoFingersRelease);
                        }
                        AnalyzeTriggerRelease(ref resetReleaseCounterMacro, _binding.TripleActivator, isDpadModeMapping, false);
                        resetReleaseCounterMacro.Add(CommandRet);
                    }
                    else
                    {
                        resetReleaseCounterMacro.Add(CommandResetAndRet);
                    }

                    // The same span rewrite as on the press side, now for the triple counter check
                    // in the release stream. It covers only the release chunks appended since that
                    // check.
                    if (tripleAfterJmpIndex >= 0)
                    {
                        int totalOutputLength2 = resetReleaseCounterMacro.SelectMany(bytes => bytes).ToArray().Length;
                        int totalOutputLengthSIP2 = resetReleaseCounterMacro.GetRange(0, tripleAfterJmpIndex).SelectMany(bytes => bytes).ToArray().Length;

                        int jumpTrip2 = totalOutputLength2 - totalOutputLengthSIP2;

                        byte low = (byte)(jumpTrip2 & 0xFF);
                        byte high = (byte)((jumpTrip2 >> 8) & 0xFF);

                        resetReleaseCounterMacro[tripleAfterJmpIndex - 1][4] = low;
                        resetReleaseCounterMacro[tripleAfterJmpIndex - 1][5] = high;
                    }

                    // Completes the pairing on variable 37: with a single but no double, it is set
                    // to 1 on release after having been set to 0 on press.
                    if (!doubleActivatorMappingPresent && singleActivatorMappingPresent)
                    {
                        byte[] setReleaseVarZero3 = CompileSetVar(37, 1);
                        resetReleaseCounterMacro.Add(setReleaseVarZero3);
                    }
                    // With no double to follow, the triple's press path is closed with a
                    // release-macro stop and a return. These two chunks come after the patched
                    // triple span.
                    if (!doubleActivatorMappingPresent)
                    {
                        resetPressCounterMacro.Add(CommandStopReleaseMacro);
                        resetPressCounterMacro.Add(CommandRet);
                    }
                }

                // The double's section mirrors the triple's. The double's own release teardown is
                // emitted here only when no triple exists. With a triple, the release stream
                // instead waits DOUBLE_DEFAULT_TIMEDIFF and then emits the double's bytes, so a
                // third press can still arrive first.
                if (doubleActivatorMappingPresent && _binding.DoubleActivator != null)
                {
                    if (!anyToggleFlag)
                    {
                        // When nothing toggles, the guard is added for an untoggled single, or for
                        // a triple when the double is untoggled.
                        if ((singleActivatorMappingPresent && !singleToggleFlag) || (tripleActivatorMappingPresent && !doublePressToggleFlag))
                        {
                            byte[] ifDoub = CompileReturnIfReleaseMacroRunning();
                            resetPressCounterMacro.Add(ifDoub);
                        }
                    }

                    resetPressCounterMacro.Add(CommandStopReleaseMacro);
                    if ((tripleActivatorMappingPresent && !tripleToggleFlag) || (singleActivatorMappingPresent && !singleToggleFlag) || (doubleActivatorMappingPresent && !doublePressToggleFlag))
                    {
                        if (!doublePressToggleFlag)
                        {
                            // Without a triple, an untoggled double that holds or has turbo gets
                            // its release teardown here. With a triple, only a press-macro stop is
                            // added.
                            if (!tripleActivatorMappingPresent)
                            {
                                if ((_binding.DoubleActivator.MacroCompilerActivatorBinding.IsActivatorCompiledOneKeyMappingBytesNotNull == true) || 
                                    (_binding.DoubleActivator.MacroSequence?.IsHoldUntilRelease == true) || doublePressFlag)
                                {
                                    // In the jump pass with both licences, a delayed jump whose
                                    // type is not Hold gets no stop chunk at all. A swipe or zoom
                                    // mapping with an empty macro gets only the two-finger
                                    // release, and only when turbo is on.
                                    if (onlyJumpToLayer && licenseData.IsTurboFeatureUnlocked && licenseData.IsToggleFeatureUnlocked &&
                                        _binding.DoubleActivator.IsJumpToShiftPresent && _binding.DoubleActivator.IsDelayBerforeJumpChecked && 
                                        _binding.DoubleActivator.DelayBerforeJump > 0 && _binding.DoubleActivator.GetCurrentShiftType() != ActivatorShiftType.Hold)
                                    {
                                        //don't add release stop
                                    }
                                    else if (_binding.DoubleActivator.MacroSequence?.Count == 0 && _binding.DoubleActivator.IsOneKeySwipeOrZoomMappingPresent)
                                    {
                                        if (doublePressFlag)
                                        {
                                            resetReleaseCounterMacro.Add(virtualGamepadTouchpadTwoFingersRelease);
                                        }
                                    }
                                    else
                                    {
                                        resetReleaseCounterMacro.Add(CommandStopPressMacro);
                                        if (onlyJumpToLayer && _binding.DoubleActivator.IsJumpToShiftPresent && _binding.DoubleActivator.GetCurrentShiftType() == ActivatorShiftType.Hold && _binding.DoubleActivator.MacroCompilerActivatorBinding.IsActivatorCompiledResetHoldJumpToLayerMappingBytesNotNull)
                                        {
                                            resetReleaseCounterMacro.Add(_binding.DoubleActivator.MacroCompilerActivatorBinding.ActivatorCompiledResetHoldJumpToLayerMappingBytes);
                                        }
                                        if (_binding.DoubleActivator.IsVirtualTouchpadMacroMappingPresent &&
                                            (_binding.DoubleActivator.IsOneKeyVirtualTouchpadTapMappingPresent || _binding.DoubleActivator.MacroSequence?.IsHoldUntilRelease == true || doublePressFlag))
                                        {
                                            resetReleaseCounterMacro.Add(virtualGamepadTouchpadTwoFingersRelease);
                                        }
                                        if ((_binding.DoubleActivator.MacroSequence?.IsHoldUntilRelease == true) || doublePressFlag)
                                        {
                                            AnalyzeTriggerRelease(ref resetReleaseCounterMacro, _binding.DoubleActivator, isDpadModeMapping, false);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                resetReleaseCounterMacro.Add(CommandStopPressMacro);
                            }
                        }
                    }
                    // The same pause chunk goes into both streams, and on press it is followed by
                    // a release-macro stop. With a double gap of 15 units, both paths pause for 15
                    // at this point.
                    if (tripleActivatorMappingPresent)
                    {
                        byte[] triple_ReleaseWait = CompilePause(DOUBLE_DEFAULT_TIMEDIFF);
                        resetPressCounterMacro.Add(triple_ReleaseWait);
                        resetPressCounterMacro.Add(CommandStopReleaseMacro);
                        resetReleaseCounterMacro.Add(triple_ReleaseWait);

                        // An untoggled double that holds adds a return-if-double-hold-running
                        // chunk after the release-side wait.
                        if (!doublePressToggleFlag && ((_binding.DoubleActivator.MacroCompilerActivatorBinding.IsActivatorCompiledOneKeyMappingBytesNotNull == true) ||
                            (_binding.DoubleActivator.MacroSequence?.Count > 0 && _binding.DoubleActivator.MacroSequence.IsHoldUntilRelease == true)))
                        {
                            byte[] tripleReleaseSIP_Jmp2 = CompileReturnIfDoubleHoldMacroRunning(onlyJumpToLayer, _binding.DoubleActivator, isDpadModeMapping);
                            resetReleaseCounterMacro.Add(tripleReleaseSIP_Jmp2);
                        }
                    }
                    // doublePressSIP starts at 0 rather than null, so it stays 0 exactly when no
                    // toggle applies. That 0 is what selects the counter fallback for a triple
                    // below. With its own toggle the counter becomes counterIndex + 1. When only
                    // another activator toggles, it becomes + 1 for a one-time macro and + 2
                    // otherwise.
                    byte? doublePressSIP = 0;
                    if (doublePressToggleFlag)
                    {
                        doublePressSIP = (byte)(counterIndex + 1);
                    }
                    if (anyToggleFlag && !doublePressToggleFlag)
                    {
                        if (_binding.DoubleActivator.MacroSequence?.Count > 0 && _binding.DoubleActivator.MacroSequence.IsOnetime)
                        {
                            doublePressSIP = (byte)(counterIndex + 1);
                        }
                        else
                        {
                            doublePressSIP = (byte)(counterIndex + 2);
                        }
                    }
                    if (doublePressSIP > 0)
                    {
                        byte[] doublePressSIP_CounterSet = CompileSetCounter(doublePressSIP.Value);
                        resetPressCounterMacro.Add(doublePressSIP_CounterSet);
                        // A toggle on another activator also makes the release stream set the
                        // counter to counterIndex + 2.
                        if (anyToggleFlag && !doublePressToggleFlag)
                        {
                            byte[] doublePressToggleSIP_CounterSet = CompileSetCounter((byte)(counterIndex + 2));
                            resetReleaseCounterMacro.Add(doublePressToggleSIP_CounterSet);
                        }
                    }

                    // With a triple, the double's output is emitted on release. A toggled double
                    // emits its press bytes, an untoggled one its one-key bytes. A one-time macro
                    // uses the turbo-free bytes saved earlier when the double has turbo and that
                    // pass ran, otherwise its press bytes. SetVarReleaseToOne and
                    // SetVarReleaseToZero wrap the output when nothing toggles.
                    if (tripleActivatorMappingPresent)
                    {
                        if (!doublePressToggleFlag && !anyToggleFlag)
                        {
                            SetVarReleaseToOne(ref resetReleaseCounterMacro);
                        }

                        if (_binding.DoubleActivator.MacroCompilerActivatorBinding.IsActivatorCompiledOneKeyMappingBytesNotNull)
                        {
                            if (doublePressToggleFlag)
                            {
                                if (_binding.DoubleActivator.MacroCompilerActivatorBinding.ActivatorCompiledPressMacroBytes != null)
                                {
                                    resetReleaseCounterMacro.Add(_binding.DoubleActivator.MacroCompilerActivatorBinding.ActivatorCompiledPressMacroBytes);
                                }
                            }
                            else
                            {
                                if (_binding.DoubleActivator.MacroCompilerActivatorBinding.ActivatorCompiledOneKeyMappingBytes != null)
                                {
                                    resetReleaseCounterMacro.Add(_binding.DoubleActivator.MacroCompilerActivatorBinding.ActivatorCompiledOneKeyMappingBytes);
                                }
                            }
                        }
                        else if (_binding.DoubleActivator.MacroSequence?.IsOnetime == true)
                        {
                            if (tripleActivatorMappingPresent && doublePressFlag && biggestVirtualGamepadIgnoreMassRadial_ReleaseMacro != null)
                            {
                                resetReleaseCounterMacro.Add(biggestVirtualGamepadIgnoreMassRadial_ReleaseMacro);
                            }
                            else if (_binding.DoubleActivator.MacroCompilerActivatorBinding.ActivatorCompiledPressMacroBytes != null)
                            {
                                resetReleaseCounterMacro.Add(_binding.DoubleActivator.MacroCompilerActivatorBinding.ActivatorCompiledPressMacroBytes);
                            }
                        }

                        if (!doublePressToggleFlag && !anyToggleFlag)
                        {
                            SetVarReleaseToZero(ref resetReleaseCounterMacro);
                        }

                        // A toggled double ends with a bare return. An untoggled double that holds
                        // first gets a full teardown ending in reset-and-return, and in every
                        // untoggled case another reset-and-return follows.
                        if (doublePressToggleFlag)
                        {
                            resetReleaseCounterMacro.Add(CommandRet);
                        }
                        else
                        {
                            if (_binding.DoubleActivator.MacroCompilerActivatorBinding.IsActivatorCompiledOneKeyMappingBytesNotNull || 
                                (_binding.DoubleActivator.MacroSequence?.Count > 0 && _binding.DoubleActivator.MacroSequence.IsHoldUntilRelease == true))
                            {
                                resetReleaseCounterMacro.Add(CommandStopPressMacro);
                                byte[] pauseOneMsDoubleMacroHoldStop = CompilePause(1);
                                resetReleaseCounterMacro.Add(pauseOneMsDoubleMacroHoldStop);
                                if (onlyJumpToLayer && _binding.DoubleActivator.IsJumpToShiftPresent && _binding.DoubleActivator.GetCurrentShiftType() == ActivatorShiftType.Hold && _binding.DoubleActivator.MacroCompilerActivatorBinding.IsActivatorCompiledResetHoldJumpToLayerMappingBytesNotNull)
                                {
                                    resetReleaseCounterMacro.Add(_binding.DoubleActivator.MacroCompilerActivatorBinding.ActivatorCompiledResetHoldJumpToLayerMappingBytes);
                                }
                                resetReleaseCounterMacro.Add(virtualGamepadStickAxisReset);
                                if (_binding.DoubleActivator.IsVirtualTouchpadMacroMappingPresent &&
                                    (_binding.DoubleActivator.IsOneKeyVirtualTouchpadTapMappingPresent || _binding.DoubleActivator.MacroSequence?.IsHoldUntilRelease == true || doublePressFlag))
                                {
                                    resetReleaseCounterMacro.Add(virtualGamepadTouchpadTwoFingersRelease);
                                }
                                if ((_binding.DoubleActivator.MacroSequence?.IsHoldUntilRelease == true) || doublePressFlag)
                                {
                                    AnalyzeTriggerRelease(ref resetReleaseCounterMacro, _binding.DoubleActivator, isDpadModeMapping, false);
                                }
                                resetReleaseCounterMacro.Add(CommandResetAndRet);
                            }
                            resetReleaseCounterMacro.Add(CommandResetAndRet);
                        }
                    }

                    // With a triple and no toggle counter set, the press stream sets the counter
                    // to counterIndex - 1, which is 3. An untoggled double that holds instead
                    // first sets variable 31 to 1 and uses counterIndex - 2, which is 2.
                    if (tripleActivatorMappingPresent && doublePressSIP == 0)
                    {
                        byte[] doublePressReleaseSIP_CounterSet = CompileSetCounter((byte)(counterIndex - 1));
                        if (!doublePressToggleFlag)
                        {
                            if (_binding.DoubleActivator.MacroCompilerActivatorBinding.IsActivatorCompiledOneKeyMappingBytesNotNull || 
                                (_binding.DoubleActivator.MacroSequence?.Count > 0 && _binding.DoubleActivator.MacroSequence.IsHoldUntilRelease == true))
                            {
                                byte[] setDoublePressToggleVarZero = CompileSetVar(31, 1);
                                resetPressCounterMacro.Add(setDoublePressToggleVarZero);
                                doublePressReleaseSIP_CounterSet = CompileSetCounter((byte)(counterIndex - 2));
                            }
                        }
                        resetPressCounterMacro.Add(doublePressReleaseSIP_CounterSet);
                    }

                    // A toggled single next to a plain double sets variable 38 to 1, matching the
                    // reset of 38 that the single's toggle teardown added earlier.
                    if (singleActivatorMappingPresent && !doublePressToggleFlag && !_binding.DoubleActivator.MacroCompilerActivatorBinding.IsActivatorCompiledOneKeyMappingBytesNotNull &&
                        !_binding.DoubleActivator.MacroSequence.IsHoldUntilRelease && !doublePressFlag)
                    {
                        if (singleToggleFlag)
                        {
                            byte[] singlePressToggleVarZero = CompileSetVar(38, 1);
                            resetPressCounterMacro.Add(singlePressToggleVarZero);
                        }
                    }

                    if (!doublePressToggleFlag && !anyToggleFlag && !_binding.DoubleActivator.MacroCompilerActivatorBinding.IsActivatorCompiledOneKeyMappingBytesNotNull &&
                        !_binding.DoubleActivator.MacroSequence.IsHoldUntilRelease && !doublePressFlag)
                    {
                        SetVarPressToOne(ref resetPressCounterMacro);
                    }

                    // The double's press bytes sit after its counter and variable setup and before
                    // the press-variable clear. This ordering matches the triple's press path.
                    if (_binding.DoubleActivator?.MacroCompilerActivatorBinding.ActivatorCompiledPressMacroBytes != null)
                    {
                        resetPressCounterMacro.Add(_binding.DoubleActivator.MacroCompilerActivatorBinding.ActivatorCompiledPressMacroBytes);
                    }

                    if (!doublePressToggleFlag && !anyToggleFlag && !_binding.DoubleActivator.MacroCompilerActivatorBinding.IsActivatorCompiledOneKeyMappingBytesNotNull &&
                        !_binding.DoubleActivator.MacroSequence.IsHoldUntilRelease && !doublePressFlag)
                    {
                        SetVarPressToZero(ref resetPressCounterMacro);
                    }

                    // For a plain double with a single present, the press stream sets the counter
                    // to counterIndex + 2 and returns after the double's bytes. A further return
                    // is appended unconditionally just below.
                    if (singleActivatorMappingPresent && !doublePressToggleFlag && !_binding.DoubleActivator.MacroCompilerActivatorBinding.IsActivatorCompiledOneKeyMappingBytesNotNull &&
                        !_binding.DoubleActivator.MacroSequence.IsHoldUntilRelease && !doublePressFlag)
                    {
                        byte[] doublePressToggleReleaseSIP_CounterSetHoldStop = CompileSetCounter((byte)(counterIndex + 2));
                        resetPressCounterMacro.Add(doublePressToggleReleaseSIP_CounterSetHoldStop);
                        resetPressCounterMacro.Add(CommandRet);
                    }

                    // When another activator toggles, a one-time double resets the counter to 0
                    // before its return.
                    if (anyToggleFlag && !doublePressToggleFlag)
                    {
                        if (_binding.DoubleActivator.MacroSequence?.Count > 0 && _binding.DoubleActivator.MacroSequence.IsOnetime)
                        {
                            byte[] doublePressToggleReleaseOnetimeSIP_CounterSetReturn = CompileSetCounter(0);
                            resetPressCounterMacro.Add(doublePressToggleReleaseOnetimeSIP_CounterSetReturn);
                        }
                    }
                    resetPressCounterMacro.Add(CommandRet);

                    // Without toggles, a second release teardown for the double is added here
                    // whether or not a triple exists. It covers a Hold jump reset in the jump
                    // pass, and a stick reset for a stick-direction one-key mapping or a
                    // stick-driving hold macro. Touchpad release and trigger analysis follow. The
                    // reset-and-return after it is added in every case.
                    if (!anyToggleFlag)
                    {
                        if (onlyJumpToLayer && _binding.DoubleActivator.IsJumpToShiftPresent && _binding.DoubleActivator.GetCurrentShiftType() == ActivatorShiftType.Hold && _binding.DoubleActivator.MacroCompilerActivatorBinding.IsActivatorCompiledResetHoldJumpToLayerMappingBytesNotNull)
                        {
                            resetReleaseCounterMacro.Add(_binding.DoubleActivator.MacroCompilerActivatorBinding.ActivatorCompiledResetHoldJumpToLayerMappingBytes);
                        }
                        if ((_binding.DoubleActivator.IsOneKeyVirtualMappingPresent && _binding.DoubleActivator.MappedKey?.IsGamepad == true &&
                            IsMappedVirtualGamepadStickDirection(_binding.DoubleActivator.MappedKeyBytes)) ||
                            (_binding.DoubleActivator.IsVirtualMappingPresent && _binding.DoubleActivator.MacroSequence?.Count > 0 && _binding.DoubleActivator.MacroSequence.IsHoldUntilRelease == true && _binding.DoubleActivator.MacroSequence.IsGamepadStickBindingPresent))
                        {
                            resetReleaseCounterMacro.Add(virtualGamepadStickAxisReset);
                        }
                        if (_binding.DoubleActivator.IsVirtualTouchpadMacroMappingPresent &&
                            (_binding.DoubleActivator.IsOneKeyVirtualTouchpadTapMappingPresent || _binding.DoubleActivator.MacroSequence?.IsHoldUntilRelease == true || doublePressFlag))
                        {
                            resetReleaseCounterMacro.Add(virtualGamepadTouchpadTwoFingersRelease);
                        }
                        if ((_binding.DoubleActivator.MacroSequence?.IsHoldUntilRelease == true) || doublePressFlag)
                        {
                            AnalyzeTriggerRelease(ref resetReleaseCounterMacro, _binding.DoubleActivator, isDpadModeMapping, false);
                        }
                    }
                    resetReleaseCounterMacro.Add(CommandResetAndRet);
                }

                // The release-time check is patched before the reset-counter chunk is appended,
                // and the single counter check after it. So the single span includes that chunk
                // and the release-time span does not. singleAfterJmpIndex is rewritten again by
                // the long and single sections, and each later patch replaces the earlier value
                // with a longer span.
                if (doubleActivatorMappingPresent || tripleActivatorMappingPresent)
                {
                    byte[] resetCounter = CompileSetCounter(1);
                    if (doubleSIP >= 0)
                    {
                        int totalOutputLength = resetPressCounterMacro.SelectMany(bytes => bytes).ToArray().Length;
                        int totalOutputLengthSIP = resetPressCounterMacro.GetRange(0, doubleSIP).SelectMany(bytes => bytes).ToArray().Length;

                        int jumpTrip = totalOutputLength - totalOutputLengthSIP;

                        byte low = (byte)(jumpTrip & 0xFF);
                        byte high = (byte)((jumpTrip >> 8) & 0xFF);

                        // Release-time checks keep their span in bytes 6–7, whereas counter checks
                        // use bytes 4–5.
                        resetPressCounterMacro[doubleSIP - 1][6] = low;
                        resetPressCounterMacro[doubleSIP - 1][7] = high;
                    }

                    resetPressCounterMacro.Add(resetCounter);

                    if (singleSIP >= 0)
                    {
                        int totalOutputLength2 = resetPressCounterMacro.SelectMany(bytes => bytes).ToArray().Length;
                        int totalOutputLengthSIP2 = resetPressCounterMacro.GetRange(0, singleSIP).SelectMany(bytes => bytes).ToArray().Length;

                        int jumpTrip2 = totalOutputLength2 - totalOutputLengthSIP2;

                        byte low = (byte)(jumpTrip2 & 0xFF);
                        byte high = (byte)((jumpTrip2 >> 8) & 0xFF);

                        resetPressCounterMacro[singleSIP - 1][4] = low;
                        resetPressCounterMacro[singleSIP - 1][5] = high;
                    }
                    if (singleAfterJmpIndex >= 0)
                    {
                        int totalOutputLength3 = resetReleaseCounterMacro.SelectMany(bytes => bytes).ToArray().Length;
                        int totalOutputLengthSIP3 = resetReleaseCounterMacro.GetRange(0, singleAfterJmpIndex).SelectMany(bytes => bytes).ToArray().Length;

                        int jumpTrip3 = totalOutputLength3 - totalOutputLengthSIP3;

                        byte low = (byte)(jumpTrip3 & 0xFF);
                        byte high = (byte)((jumpTrip3 >> 8) & 0xFF);

                        resetReleaseCounterMacro[singleAfterJmpIndex - 1][4] = low;
                        resetReleaseCounterMacro[singleAfterJmpIndex - 1][5] = high;
                    }
                }

                // The long section's press path pauses for LONG_DEFAULT_TIME before running the
                // long's bytes, for example 50 units for a 500 ms setting. Its release path begins
                // with a press-time check on the same value, whose bytes 6–7 span the long's
                // release branches.
                if (longActivatorMappingPresent && _binding.LongActivator != null)
                {
                    // When long is the only one of the first four activators and is toggled, the
                    // press stream opens this section with toggle init code on counterIndex + 2.
                    if (IsOnlyLongActivatorExistInFirst4Activators() && longToggleFlag)
                    {
                        byte[] compiledToggleInitSetCounterReleaseMacro = CompileToggleInitCode((byte)(counterIndex + 2), _binding.LongActivator, isDpadModeMapping);
                        resetPressCounterMacro.Add(compiledToggleInitSetCounterReleaseMacro);
                    }
                    // Without toggles, the guard is added for an untoggled single, or when triple
                    // and an untoggled double are both present.
                    if (!anyToggleFlag)
                    {
                        if ((singleActivatorMappingPresent && !singleToggleFlag) || (tripleActivatorMappingPresent && doubleActivatorMappingPresent && !doublePressToggleFlag))
                        {
                            byte[] ifLong = CompileReturnIfReleaseMacroRunning();
                            resetPressCounterMacro.Add(ifLong);
                        }
                    }
                    byte[] longPress_Pause = CompilePause(LONG_DEFAULT_TIME);
                    resetPressCounterMacro.Add(longPress_Pause);

                    // Sets the counter before the long's bytes: counterIndex + 1 when long
                    // toggles, counterIndex + 2 when only another activator toggles. When nothing
                    // toggles it stays null, the comparison below is false, and nothing is added.
                    byte? longSIP_count3 = null;
                    if (longToggleFlag)
                    {
                        longSIP_count3 = (byte)(counterIndex + 1);
                    }
                    if (anyToggleFlag && !longToggleFlag)
                    {
                        longSIP_count3 = (byte)(counterIndex + 2);
                    }
                    if (longSIP_count3 > 0)
                    {
                        byte[] longSIP_count3SetCounter = CompileSetCounter(longSIP_count3.Value);
                        resetPressCounterMacro.Add(longSIP_count3SetCounter);
                    }
                    if (!longToggleFlag && !anyToggleFlag && !_binding.LongActivator.MacroCompilerActivatorBinding.IsActivatorCompiledOneKeyMappingBytesNotNull && 
                        !_binding.LongActivator.MacroSequence.IsHoldUntilRelease && !longFlag)
                    {
                        SetVarPressToOne(ref resetPressCounterMacro);
                    }

                    // A one-time long macro next to a double or triple sets the counter to
                    // counterIndex + 2 when nothing toggles.
                    if ((doubleActivatorMappingPresent || tripleActivatorMappingPresent) && !anyToggleFlag && _binding.LongActivator.MacroSequence.Count > 0 && _binding.LongActivator.MacroSequence.IsOnetime)
                    {
                        byte[] singleSIP_count2 = CompileSetCounter((byte)(counterIndex + 2));
                        resetPressCounterMacro.Add(singleSIP_count2);
                    }

                    if (_binding.LongActivator.MacroCompilerActivatorBinding.ActivatorCompiledPressMacroBytes != null)
                    {
                        resetPressCounterMacro.Add(_binding.LongActivator.MacroCompilerActivatorBinding.ActivatorCompiledPressMacroBytes);
                    }

                    if (!longToggleFlag && !anyToggleFlag && !_binding.LongActivator.MacroCompilerActivatorBinding.IsActivatorCompiledOneKeyMappingBytesNotNull && 
                        !_binding.LongActivator.MacroSequence.IsHoldUntilRelease && !longFlag)
                    {
                        SetVarPressToZero(ref resetPressCounterMacro);
                    }

                    resetPressCounterMacro.Add(CommandRet);

                    byte[] singlePressCheck = CompileCheckPressTime(LONG_DEFAULT_TIME);
                    int totalOutputLengthSIP3 = -1;

                    // Rewrites the single counter check to end here, just before the long's
                    // press-time check. Its span then covers every release chunk appended since
                    // that check.
                    if (singleAfterJmpIndex >= 0)
                    {
                        int totalOutputLength = resetReleaseCounterMacro.SelectMany(bytes => bytes).ToArray().Length;
                        int totalOutputLengthSIP = resetReleaseCounterMacro.GetRange(0, singleAfterJmpIndex).SelectMany(bytes => bytes).ToArray().Length;

                        int jumpTrip = totalOutputLength - totalOutputLengthSIP;

                        byte low = (byte)(jumpTrip & 0xFF);
                        byte high = (byte)((jumpTrip >> 8) & 0xFF);

                        resetReleaseCounterMacro[singleAfterJmpIndex - 1][4] = low;
                        resetReleaseCounterMacro[singleAfterJmpIndex - 1][5] = high;
                    }
                    resetReleaseCounterMacro.Add(singlePressCheck);
                    totalOutputLengthSIP3 = resetReleaseCounterMacro.Count;

                    // A long without one-key bytes, or a toggled long, takes the first branch.
                    // There it either tears down a hold or turbo, or returns after an optional
                    // reset of a toggled jump to shift 0. If only another activator toggles, the
                    // long is stopped and torn down with reset-and-return. A plain one-key long is
                    // torn down and returns.
                    if (!_binding.LongActivator.MacroCompilerActivatorBinding.IsActivatorCompiledOneKeyMappingBytesNotNull || longToggleFlag)
                    {
                        if (!longToggleFlag && (_binding.LongActivator.MacroSequence.IsHoldUntilRelease || longFlag))
                        {
                            resetReleaseCounterMacro.Add(CommandStopPressMacro);
                            if (onlyJumpToLayer && _binding.LongActivator.IsJumpToShiftPresent && _binding.LongActivator.GetCurrentShiftType() == ActivatorShiftType.Hold && _binding.LongActivator.MacroCompilerActivatorBinding.IsActivatorCompiledResetHoldJumpToLayerMappingBytesNotNull)
                            {
                                resetReleaseCounterMacro.Add(_binding.LongActivator.MacroCompilerActivatorBinding.ActivatorCompiledResetHoldJumpToLayerMappingBytes);
                            }
                            resetReleaseCounterMacro.Add(virtualGamepadStickAxisReset);
                            if (_binding.LongActivator.IsVirtualTouchpadMacroMappingPresent && 
                                (_binding.LongActivator.IsOneKeyVirtualTouchpadTapMappingPresent || _binding.LongActivator.MacroSequence?.IsHoldUntilRelease == true || longFlag))
                            {
                                resetReleaseCounterMacro.Add(virtualGamepadTouchpadTwoFingersRelease);
                            }
                            if ((_binding.LongActivator.MacroSequence?.IsHoldUntilRelease == true) || longFlag)
                            {
                                AnalyzeTriggerRelease(ref resetReleaseCounterMacro, _binding.LongActivator, isDpadModeMapping, false);
                            }
                            resetReleaseCounterMacro.Add(CommandRet);
                        }
                        else
                        {
                            // Only in the jump pass, with modeIndex above zero and a lone toggled
                            // long that jumps to shift 0. The reset code is wrapped in a prefix so
                            // it is kept separate from the return that follows.
                            if (onlyJumpToLayer && _binding.LongActivator.IsJumpToShiftPresent && _binding.LongActivator.JumpToShift == 0 && modeIndex > 0 && 
                                IsOnlyLongActivatorExistInFirst4Activators() && longToggleFlag)
                            {
                                var resetOnLongRelease = CompileResetToggleJumpToLayerOnReleaseButton(ref maskItemConditions);
                                // The prefix carries the reset chunk's length in bytes 4–5,
                                // little-endian, so its operand spans exactly the reset code that
                                // follows.
                                resetReleaseCounterMacro.Add(new byte[] { 0xAA, 0x00, 0x01, 0x00, (byte)(resetOnLongRelease.Length % 256), (byte)(resetOnLongRelease.Length / 256) });
                                resetReleaseCounterMacro.Add(resetOnLongRelease);
                            }
                            resetReleaseCounterMacro.Add(CommandRet);
                        }
                    }
                    else if (anyToggleFlag && !longToggleFlag)
                    {
                        resetReleaseCounterMacro.Add(CommandStopPressMacro);
                        if (onlyJumpToLayer && _binding.LongActivator.IsJumpToShiftPresent)
                        {
                            if (_binding.LongActivator.GetCurrentShiftType() == ActivatorShiftType.Hold && _binding.LongActivator.MacroCompilerActivatorBinding.IsActivatorCompiledResetHoldJumpToLayerMappingBytesNotNull)
                            {
                                resetReleaseCounterMacro.Add(_binding.LongActivator.MacroCompilerActivatorBinding.ActivatorCompiledResetHoldJumpToLayerMappingBytes);
                            }
                            else
                            {
                                resetReleaseCounterMacro.Add(CompileResetToggleJumpToLayerOnReleaseButton(ref maskItemConditions));
                            }
                        }
                        resetReleaseCounterMacro.Add(virtualGamepadStickAxisReset);
                        if (_binding.LongActivator.IsVirtualTouchpadMacroMappingPresent && 
                            (_binding.LongActivator.IsOneKeyVirtualTouchpadTapMappingPresent || _binding.LongActivator.MacroSequence?.IsHoldUntilRelease == true || longFlag))
                        {
                            resetReleaseCounterMacro.Add(virtualGamepadTouchpadTwoFingersRelease);
                        }
                        if ((_binding.LongActivator.MacroSequence?.IsHoldUntilRelease == true) || longFlag)
                        {
                            AnalyzeTriggerRelease(ref resetReleaseCounterMacro, _binding.LongActivator, isDpadModeMapping, false);
                        }
                        resetReleaseCounterMacro.Add(CommandResetAndRet);
                    }
                    else
                    {
                        // A swipe or zoom one-key long with an empty macro gets a return before
                        // the teardown. When turbo is on, the two-finger touchpad release is added
                        // first.
                        if (_binding.LongActivator.MacroSequence.Count == 0 && _binding.LongActivator.IsOneKeySwipeOrZoomMappingPresent)
                        {
                            if (!longFlag)
                            {
                                resetReleaseCounterMacro.Add(CommandRet);
                            }
                            else
                            {
                                resetReleaseCounterMacro.Add(virtualGamepadTouchpadTwoFingersRelease);
                                resetReleaseCounterMacro.Add(CommandRet);
                            }
                        }
                        resetReleaseCounterMacro.Add(CommandStopPressMacro);
                        // A Hold-type jump uses the compiled hold reset. A toggled long with a
                        // jump of any other type gets the toggle jump reset built from
                        // maskItemConditions.
                        if (onlyJumpToLayer && _binding.LongActivator.IsJumpToShiftPresent)
                        {
                            if (_binding.LongActivator.GetCurrentShiftType() == ActivatorShiftType.Hold && _binding.LongActivator.MacroCompilerActivatorBinding.IsActivatorCompiledResetHoldJumpToLayerMappingBytesNotNull)
                            {
                                resetReleaseCounterMacro.Add(_binding.LongActivator.MacroCompilerActivatorBinding.ActivatorCompiledResetHoldJumpToLayerMappingBytes);
                            }
                            else if (longToggleFlag)
                            {
                                resetReleaseCounterMacro.Add(CompileResetToggleJumpToLayerOnReleaseButton(ref maskItemConditions));
                            }
                        }
                        resetReleaseCounterMacro.Add(virtualGamepadStickAxisReset);
                        if (_binding.LongActivator.IsVirtualTouchpadMacroMappingPresent &&
                            (_binding.LongActivator.IsOneKeyVirtualTouchpadTapMappingPresent || _binding.LongActivator.MacroSequence.IsHoldUntilRelease || longFlag))
                        {
                            resetReleaseCounterMacro.Add(virtualGamepadTouchpadTwoFingersRelease);
                        }
                        if ((_binding.LongActivator.MacroSequence?.IsHoldUntilRelease == true) || longFlag)
                        {
                            AnalyzeTriggerRelease(ref resetReleaseCounterMacro, _binding.LongActivator, isDpadModeMapping, false);
                        }
                        resetReleaseCounterMacro.Add(CommandRet);
                    }

                    // Writes the long release span into bytes 6–7 of the press-time check. The
                    // span covers every chunk added to the release stream since that check.
                    if (totalOutputLengthSIP3 >= 0)
                    {
                        int totalOutputLength = resetReleaseCounterMacro.SelectMany(bytes => bytes).ToArray().Length;
                        int totalOutputLengthSIP = resetReleaseCounterMacro.GetRange(0, totalOutputLengthSIP3).SelectMany(bytes => bytes).ToArray().Length;

                        int jumpTrip = totalOutputLength - totalOutputLengthSIP;

                        byte low = (byte)(jumpTrip & 0xFF);
                        byte high = (byte)((jumpTrip >> 8) & 0xFF);

                        resetReleaseCounterMacro[totalOutputLengthSIP3 - 1][6] = low;
                        resetReleaseCounterMacro[totalOutputLengthSIP3 - 1][7] = high;
                    }

                    // Without a single, the release stream gets a trailing press-macro stop. A
                    // toggled long also gets a jump reset in the jump pass, a touchpad release
                    // when needed, trigger analysis and a virtual-stick reset on 0x30.
                    if (!singleActivatorMappingPresent)
                    {
                        resetReleaseCounterMacro.Add(CommandStopPressMacro);
                        if (longToggleFlag)
                        {
                            if (onlyJumpToLayer && _binding.LongActivator.IsJumpToShiftPresent)
                            {
                                resetReleaseCounterMacro.Add(CompileResetToggleJumpToLayerOnReleaseButton(ref maskItemConditions));
                            }
                            if (_binding.LongActivator.IsVirtualTouchpadMacroMappingPresent)
                            {
                                resetReleaseCounterMacro.Add(virtualGamepadTouchpadTwoFingersRelease);
                            }
                            AnalyzeTriggerRelease(ref resetReleaseCounterMacro, _binding.LongActivator, isDpadModeMapping, false);
                            byte[] resetVgs = CompileResetVirtualStick(0x30);
                            resetReleaseCounterMacro.Add(resetVgs);
                        }
                    }
                }

                // The single section. With double or triple but no long, the release stream checks
                // press time against SINGLE_DEFAULT_MINTIME. The chunks that follow tear down a
                // held single, and the check's bytes 6–7 are patched to span them.
                if (singleActivatorMappingPresent && _binding.SingleActivator != null)
                {
                    if ((doubleActivatorMappingPresent || tripleActivatorMappingPresent) && !longActivatorMappingPresent)
                    {
                        byte[] doublePressCounterCheck = CompileCheckPressTime(SINGLE_DEFAULT_MINTIME);
                        int doublePressSIP = -1;

                        // Rewrites the single counter check once more so that its span ends just
                        // before this press-time check.
                        if (singleAfterJmpIndex >= 0)
                        {
                            int totalOutputLength3 = resetReleaseCounterMacro.SelectMany(bytes => bytes).ToArray().Length;
                            int totalOutputLengthSIP3 = resetReleaseCounterMacro.GetRange(0, singleAfterJmpIndex).SelectMany(bytes => bytes).ToArray().Length;

                            int jumpTrip3 = totalOutputLength3 - totalOutputLengthSIP3;

                            byte low = (byte)(jumpTrip3 & 0xFF);
                            byte high = (byte)((jumpTrip3 >> 8) & 0xFF);

                            resetReleaseCounterMacro[singleAfterJmpIndex - 1][4] = low;
                            resetReleaseCounterMacro[singleAfterJmpIndex - 1][5] = high;
                        }

                        resetReleaseCounterMacro.Add(doublePressCounterCheck);
                        doublePressSIP = resetReleaseCounterMacro.Count;

                        // A single with one-key bytes returns at once when toggled. Otherwise it
                        // gets the full teardown, including trigger analysis with the final
                        // argument set to true.
                        if (_binding.SingleActivator.MacroCompilerActivatorBinding.IsActivatorCompiledOneKeyMappingBytesNotNull)
                        {
                            if (singleToggleFlag)
                            {
                                resetReleaseCounterMacro.Add(CommandRet);
                            }
                            else
                            {
                                if (_binding.SingleActivator.MacroSequence.Count == 0 && _binding.SingleActivator.IsOneKeySwipeOrZoomMappingPresent)
                                {
                                    if (!singleFlag)
                                    {
                                        resetReleaseCounterMacro.Add(CommandRet);
                                    }
                                    else
                                    {
                                        resetReleaseCounterMacro.Add(virtualGamepadTouchpadTwoFingersRelease);
                                        resetReleaseCounterMacro.Add(CommandRet);
                                    }
                                }
                                resetReleaseCounterMacro.Add(CommandStopPressMacro);
                                if (onlyJumpToLayer && _binding.SingleActivator.IsJumpToShiftPresent && _binding.SingleActivator.GetCurrentShiftType() == ActivatorShiftType.Hold && _binding.SingleActivator.MacroCompilerActivatorBinding.IsActivatorCompiledResetHoldJumpToLayerMappingBytesNotNull)
                                {
                                    resetReleaseCounterMacro.Add(_binding.SingleActivator.MacroCompilerActivatorBinding.ActivatorCompiledResetHoldJumpToLayerMappingBytes);
                                }
                                resetReleaseCounterMacro.Add(virtualGamepadStickAxisReset);
                                if (_binding.SingleActivator.IsVirtualTouchpadMacroMappingPresent &&
                                    (_binding.SingleActivator.IsOneKeyVirtualTouchpadTapMappingPresent || _binding.SingleActivator.MacroSequence.IsHoldUntilRelease || singleFlag))
                                {
                                    resetReleaseCounterMacro.Add(virtualGamepadTouchpadTwoFingersRelease);
                                }
                                if ((_binding.SingleActivator.MacroSequence?.IsHoldUntilRelease == true) || singleFlag || _binding.SingleActivator.IsOneKeyVirtualMappingPresent)
                                {
                                    AnalyzeTriggerRelease(ref resetReleaseCounterMacro, _binding.SingleActivator, isDpadModeMapping, true);
                                }
                                resetReleaseCounterMacro.Add(CommandRet);
                            }
                        }
                        else
                        {
                            // A single without one-key bytes is torn down only when it holds until
                            // release. Stick reset applies only to a non-empty hold macro that
                            // drives a gamepad stick.
                            if (_binding.SingleActivator.MacroSequence.IsHoldUntilRelease)
                            {
                                resetReleaseCounterMacro.Add(CommandStopPressMacro);
                                if (onlyJumpToLayer && _binding.SingleActivator.IsJumpToShiftPresent && _binding.SingleActivator.GetCurrentShiftType() == ActivatorShiftType.Hold && _binding.SingleActivator.MacroCompilerActivatorBinding.IsActivatorCompiledResetHoldJumpToLayerMappingBytesNotNull)
                                {
                                    resetReleaseCounterMacro.Add(_binding.SingleActivator.MacroCompilerActivatorBinding.ActivatorCompiledResetHoldJumpToLayerMappingBytes);
                                }
                                if (_binding.SingleActivator.IsVirtualMappingPresent)
                                {
                                    if (_binding.SingleActivator.MacroSequence?.Count > 0 && _binding.SingleActivator.MacroSequence.IsHoldUntilRelease && _binding.SingleActivator.MacroSequence.IsGamepadStickBindingPresent)
                                    {
                                        resetReleaseCounterMacro.Add(virtualGamepadStickAxisReset);
                                    }
                                }
                                if (_binding.SingleActivator.IsVirtualTouchpadMacroMappingPresent)
                                {
                                    resetReleaseCounterMacro.Add(virtualGamepadTouchpadTwoFingersRelease);
                                }
                                AnalyzeTriggerRelease(ref resetReleaseCounterMacro, _binding.SingleActivator, isDpadModeMapping, false);
                                // Relative stick items in a hold macro get their global lock
                                // variable cleared once per distinct variable. Two items that map
                                // to the same locked variable add only one SetVarGlobalFalse
                                // chunk, because usedLockedVarList skips repeats.
                                if (_binding.SingleActivator.MacroSequence.Any(x => x.IsGamepadStick && ((MacroGamepadStick)x).Relative))
                                {
                                    var finalMacro = _binding.SingleActivator.MacroSequence.Where(x => x.IsGamepadStick && ((MacroGamepadStick)x).Relative).ToList();
                                    List<byte> usedLockedVarList = new List<byte>();
                                    foreach (var item in finalMacro)
                                    {
                                        // The lock variable is derived from the item's button in
                                        // three steps: the analog enum, then the relative-axis
                                        // variable, then its locked counterpart. The local
                                        // variable is derived from the locked one.
                                        byte lockedAxis = GetVarGlobalLockedVirtualRelativeAxis(GetVarGlobalVirtualStickRelativeAxis(GetVirtualGlobalAnalogEnum(((MacroGamepadStick)item).GamepadButtonDescription.Button, false)));
                                        byte localLockedVar = GetVarLocalLockedVirtualRelativeAxis(lockedAxis);
                                        if (!usedLockedVarList.Contains(lockedAxis))
                                        {
                                            resetReleaseCounterMacro.Add(SetVarGlobalFalse(lockedAxis, localLockedVar));
                                            usedLockedVarList.Add(lockedAxis);
                                        }
                                    }
                                }
                            }
                            resetReleaseCounterMacro.Add(CommandRet);
                        }
                        if (doublePressSIP >= 0)
                        {
                            int totalOutputLength = resetReleaseCounterMacro.SelectMany(bytes => bytes).ToArray().Length;
                            int totalOutputLengthSIP = resetReleaseCounterMacro.GetRange(0, doublePressSIP).SelectMany(bytes => bytes).ToArray().Length;

                            int jumpTrip = totalOutputLength - totalOutputLengthSIP;

                            byte low = (byte)(jumpTrip & 0xFF);
                            byte high = (byte)((jumpTrip >> 8) & 0xFF);

                            resetReleaseCounterMacro[doublePressSIP - 1][6] = low;
                            resetReleaseCounterMacro[doublePressSIP - 1][7] = high;
                        }
                    }
                    // With double, triple or long present, the single's output is emitted from the
                    // release stream. A one-unit pause and a press-macro stop with hold teardown
                    // come first, unless the single toggles and there is no long.
                    if (doubleActivatorMappingPresent || tripleActivatorMappingPresent || longActivatorMappingPresent)
                    {
                        if (!singleToggleFlag || longActivatorMappingPresent)
                        {
                            byte[] pauseSecondRelease_Wait = CompilePause(1);
                            resetReleaseCounterMacro.Add(pauseSecondRelease_Wait);
                            resetReleaseCounterMacro.Add(CommandStopPressMacro);
                            if (onlyJumpToLayer && _binding.SingleActivator.IsJumpToShiftPresent &&_binding.SingleActivator.GetCurrentShiftType() == ActivatorShiftType.Hold && _binding.SingleActivator.MacroCompilerActivatorBinding.IsActivatorCompiledResetHoldJumpToLayerMappingBytesNotNull)
                            {
                                resetReleaseCounterMacro.Add(_binding.SingleActivator.MacroCompilerActivatorBinding.ActivatorCompiledResetHoldJumpToLayerMappingBytes);
                            }
                            if (_binding.SingleActivator.MacroSequence.IsHoldUntilRelease)
                            {
                                if (_binding.SingleActivator.IsVirtualMappingPresent)
                                {
                                    if (_binding.SingleActivator.MacroSequence?.Count > 0 && _binding.SingleActivator.MacroSequence.IsHoldUntilRelease && _binding.SingleActivator.MacroSequence.IsGamepadStickBindingPresent)
                                    {
                                        resetReleaseCounterMacro.Add(virtualGamepadStickAxisReset);
                                    }
                                }
                                if (_binding.SingleActivator.IsVirtualTouchpadMacroMappingPresent)
                                {
                                    resetReleaseCounterMacro.Add(virtualGamepadTouchpadTwoFingersRelease);
                                }
                                AnalyzeTriggerRelease(ref resetReleaseCounterMacro, _binding.SingleActivator, isDpadModeMapping, false);
                                if (_binding.SingleActivator.MacroSequence.Any(x => x.IsGamepadStick && ((MacroGamepadStick)x).Relative))
                                {
                                    var finalMacro = _binding.SingleActivator.MacroSequence.Where(x => x.IsGamepadStick && ((MacroGamepadStick)x).Relative).ToList();
                                    List<byte> usedLockedVarList = new List<byte>();
                                    foreach (var item in finalMacro)
                                    {
                                        byte lockedAxis = GetVarGlobalLockedVirtualRelativeAxis(GetVarGlobalVirtualStickRelativeAxis(GetVirtualGlobalAnalogEnum(((MacroGamepadStick)item).GamepadButtonDescription.Button, false)));
                                        byte localLockedVar = GetVarLocalLockedVirtualRelativeAxis(lockedAxis);
                                        if (!usedLockedVarList.Contains(lockedAxis))
                                        {
                                            resetReleaseCounterMacro.Add(SetVarGlobalFalse(lockedAxis, localLockedVar));
                                            usedLockedVarList.Add(lockedAxis);
                                        }
                                    }
                                }
                            }
                        }
                        // With double or triple, the release stream pauses for
                        // SINGLE_DEFAULT_MINTIME, and the press stream does too when there is no
                        // long. For a 200 ms single wait, the pause is 20.
                        if (doubleActivatorMappingPresent || tripleActivatorMappingPresent)
                        {
                            byte[] doublePressRelease_Wait = CompilePause(SINGLE_DEFAULT_MINTIME);
                            if (!longActivatorMappingPresent)
                            {
                                resetPressCounterMacro.Add(doublePressRelease_Wait);
                            }
                            resetReleaseCounterMacro.Add(doublePressRelease_Wait);
                        }
                        // doublePressCounter is counterIndex + 1 for a toggled single, or
                        // counterIndex + 2 when only another activator toggles. It starts at 0, so
                        // when nothing toggles it stays 0 and nothing is added. The release stream
                        // always uses counterIndex + 2, and the press stream gets its set only
                        // without a long.
                        byte? doublePressCounter = 0;
                        if (singleToggleFlag)
                        {
                            doublePressCounter = (byte)(counterIndex + 1);
                        }
                        if (anyToggleFlag && !singleToggleFlag)
                        {
                            doublePressCounter = (byte)(counterIndex + 2);
                        }
                        if (doublePressCounter > 0)
                        {
                            byte[] doublePressReleaseCounter_Init = CompileSetCounter(doublePressCounter.Value);
                            byte[] doublePressCounter_Init = CompileSetCounter((byte)(counterIndex + 2));
                            if (!longActivatorMappingPresent)
                            {
                                resetPressCounterMacro.Add(doublePressReleaseCounter_Init);
                            }
                            resetReleaseCounterMacro.Add(doublePressCounter_Init);
                        }
                        // With a triple but no double, a jump-if-variable-37-is-zero chunk comes
                        // before the single's one-key bytes. Its operand is their length, plus one
                        // when the single toggles and a reset-and-return follows. Two one-key
                        // bytes give 2, or 3 when toggled.
                        if (!doubleActivatorMappingPresent && tripleActivatorMappingPresent)
                        {
                            if (_binding.SingleActivator.MacroCompilerActivatorBinding.IsActivatorCompiledOneKeyMappingBytesNotNull)
                            {
                                ushort checkVarToZero = (ushort)_binding.SingleActivator.MacroCompilerActivatorBinding.ActivatorCompiledOneKeyMappingBytes.Length;
                                if (singleToggleFlag)
                                {
                                    checkVarToZero++;
                                }
                                byte[] jmpBackIfVarToZero = CompileJmpIfVarZero(37, checkVarToZero);
                                resetReleaseCounterMacro.Add(jmpBackIfVarToZero);
                                resetReleaseCounterMacro.Add(_binding.SingleActivator.MacroCompilerActivatorBinding.ActivatorCompiledOneKeyMappingBytes);
                                if (singleToggleFlag)
                                {
                                    resetReleaseCounterMacro.Add(CommandResetAndRet);
                                }
                            }
                            else if (_binding.SingleActivator.MacroSequence.IsOnetime)
                            {
                                // A toggled one-time single gets the same jump on 37 with an
                                // operand of 1, followed by only a reset-and-return.
                                if (singleToggleFlag)
                                {
                                    byte[] jmpBackIfVarToZero = CompileJmpIfVarZero(37, 1);
                                    resetReleaseCounterMacro.Add(jmpBackIfVarToZero);
                                    resetReleaseCounterMacro.Add(CommandResetAndRet);
                                }
                            }
                        }

                        // The release variable is set to 1 before the single's release output and
                        // back to 0 after it, only when nothing toggles.
                        if (!singleToggleFlag && !anyToggleFlag)
                        {
                            SetVarReleaseToOne(ref resetReleaseCounterMacro);
                        }

                        if (_binding.SingleActivator.MacroCompilerActivatorBinding.IsActivatorCompiledOneKeyMappingBytesNotNull)
                        {
                            if (singleToggleFlag)
                            {
                                if (_binding.SingleActivator.MacroCompilerActivatorBinding.ActivatorCompiledPressMacroBytes != null)
                                {
                                    resetReleaseCounterMacro.Add(_binding.SingleActivator.MacroCompilerActivatorBinding.ActivatorCompiledPressMacroBytes);
                                }
                            }
                            else
                            {
                                if (_binding.SingleActivator.MacroCompilerActivatorBinding.ActivatorCompiledOneKeyMappingBytes != null)
                                {
                                    // In the jump pass, one-key bytes equal to exactly 0xFF, 0x00
                                    // get an extra SetVarReleaseToZero placed before them.
                                    if (onlyJumpToLayer && CompareTwoByteArrays(_binding.SingleActivator.MacroCompilerActivatorBinding.ActivatorCompiledOneKeyMappingBytes, new byte[] { 0xff, 0x00 }))
                                    {
                                        SetVarReleaseToZero(ref resetReleaseCounterMacro);
                                    }
                                    resetReleaseCounterMacro.Add(_binding.SingleActivator.MacroCompilerActivatorBinding.ActivatorCompiledOneKeyMappingBytes);
                                }
                            }
                        }
                        else if (_binding.SingleActivator.MacroSequence.IsOnetime)
                        {
                            // A toggled one-time single next to a double or triple stops the press
                            // macro before its bytes are emitted again on release.
                            if ((doubleActivatorMappingPresent || tripleActivatorMappingPresent) && singleToggleFlag)
                            {
                                resetReleaseCounterMacro.Add(CommandStopPressMacro);
                            }
                            // A turbo single next to a double or triple uses the turbo-free press
                            // bytes saved by the first compile pass, when that pass ran. Otherwise
                            // the regular press bytes are used.
                            if ((doubleActivatorMappingPresent || tripleActivatorMappingPresent) && singleFlag && biggestVirtualGamepadIgnoreMassRadial_PressMacro != null)
                            {
                                resetReleaseCounterMacro.Add(biggestVirtualGamepadIgnoreMassRadial_PressMacro);
                            }
                            else
                            {
                                if (_binding.SingleActivator.MacroCompilerActivatorBinding.ActivatorCompiledPressMacroBytes != null)
                                {
                                    resetReleaseCounterMacro.Add(_binding.SingleActivator.MacroCompilerActivatorBinding.ActivatorCompiledPressMacroBytes);
                                }
                            }
                        }

                        if (!singleToggleFlag && !anyToggleFlag)
                        {
                            SetVarReleaseToZero(ref resetReleaseCounterMacro);
                        }

                        // A toggled single ends with a bare return; any other single ends with
                        // reset-and-return.
                        resetReleaseCounterMacro.Add(singleToggleFlag ? CommandRet : CommandResetAndRet);
                    }

                    // Without a long, the single's press bytes also go straight into the press
                    // stream. They are guarded by return-if-release-running when nothing toggles
                    // and the conditions below hold, and wrapped in the press variable for a plain
                    // single.
                    if (!longActivatorMappingPresent)
                    {
                        if (!anyToggleFlag)
                        {
                            if (((doubleActivatorMappingPresent || tripleActivatorMappingPresent) && !singleToggleFlag) || (tripleActivatorMappingPresent && doubleActivatorMappingPresent && !doublePressToggleFlag))
                            {
                                byte[] ifSingle = CompileReturnIfReleaseMacroRunning();
                                resetPressCounterMacro.Add(ifSingle);
                            }
                        }
                        if (!singleToggleFlag && !anyToggleFlag && !_binding.SingleActivator.MacroCompilerActivatorBinding.IsActivatorCompiledOneKeyMappingBytesNotNull && 
                            !_binding.SingleActivator.MacroSequence.IsHoldUntilRelease && !singleFlag)
                        {
                            SetVarPressToOne(ref resetPressCounterMacro);
                        }
                        // A toggled single next to a double or triple stops the release macro
                        // first. A one-time untoggled macro next to a double or triple sets the
                        // counter to counterIndex + 2.
                        if ((doubleActivatorMappingPresent || tripleActivatorMappingPresent) && singleToggleFlag)
                        {
                            resetPressCounterMacro.Add(CommandStopReleaseMacro);
                        }
                        if ((doubleActivatorMappingPresent || tripleActivatorMappingPresent) && !anyToggleFlag && _binding.SingleActivator.MacroSequence.Count > 0 && _binding.SingleActivator.MacroSequence.IsOnetime)
                        {
                            byte[] singleSIP_CounterInitOnetime = CompileSetCounter((byte)(counterIndex + 2));
                            resetPressCounterMacro.Add(singleSIP_CounterInitOnetime);
                        }
                        if (_binding.SingleActivator.MacroCompilerActivatorBinding.ActivatorCompiledPressMacroBytes != null)
                        {
                            resetPressCounterMacro.Add(_binding.SingleActivator.MacroCompilerActivatorBinding.ActivatorCompiledPressMacroBytes);
                        }
                        if (!singleToggleFlag && !anyToggleFlag && !_binding.SingleActivator.MacroCompilerActivatorBinding.IsActivatorCompiledOneKeyMappingBytesNotNull && 
                            !_binding.SingleActivator.MacroSequence.IsHoldUntilRelease && !singleFlag)
                        {
                            SetVarPressToZero(ref resetPressCounterMacro);
                        }
                        resetPressCounterMacro.Add(CommandRet);
                    }
                }

                // Closes the press stream with a final return that comes after every section.
                resetPressCounterMacro.Add(CommandRet);

                // The release-stream tail. A toggled lone single only sets the counter to
                // counterIndex + 2. Otherwise the tail stops the press macro and, when nothing
                // toggles, releases what the single, or a lone triple, left held.
                if (IsOnlySingleActivatorExistInFirst4Activators() && singleToggleFlag)
                {
                    byte[] compiledToggleInitPressMacro = CompileSetCounter((byte)(counterIndex + 2));
                    resetReleaseCounterMacro.Add(compiledToggleInitPressMacro);
                }
                else
                {
                    // A lone, plain swipe or zoom single with an empty macro gets a return ahead
                    // of that stop.
                    if (IsOnlySingleActivatorExistInFirst4Activators() && !anyToggleFlag && !singleFlag && 
                        _binding.SingleActivator.MacroSequence.Count == 0 && _binding.SingleActivator.IsOneKeySwipeOrZoomMappingPresent)
                    {
                        resetReleaseCounterMacro.Add(CommandRet);
                    }
                    resetReleaseCounterMacro.Add(CommandStopPressMacro);
                    if (!anyToggleFlag)
                    {
                        if (onlyJumpToLayer && _binding.SingleActivator.IsJumpToShiftPresent && _binding.SingleActivator.GetCurrentShiftType() == ActivatorShiftType.Hold && _binding.SingleActivator.MacroCompilerActivatorBinding.IsActivatorCompiledResetHoldJumpToLayerMappingBytesNotNull)
                        {
                            resetReleaseCounterMacro.Add(_binding.SingleActivator.MacroCompilerActivatorBinding.ActivatorCompiledResetHoldJumpToLayerMappingBytes);
                        }
                        // The stick reset is added for a one-key gamepad stick direction, or for a
                        // non-empty hold macro that drives a gamepad stick.
                        if ((_binding.SingleActivator.IsOneKeyVirtualMappingPresent && _binding.SingleActivator.MappedKey.IsGamepad &&
                            IsMappedVirtualGamepadStickDirection(_binding.SingleActivator.MappedKeyBytes)) ||
                                (_binding.SingleActivator.IsVirtualMappingPresent && _binding.SingleActivator.MacroSequence.Count > 0 && _binding.SingleActivator.MacroSequence.IsHoldUntilRelease && _binding.SingleActivator.MacroSequence.IsGamepadStickBindingPresent))
                        {
                            resetReleaseCounterMacro.Add(virtualGamepadStickAxisReset);
                        }
                        if (_binding.SingleActivator.IsVirtualTouchpadMacroMappingPresent &&
                                (_binding.SingleActivator.IsOneKeyVirtualTouchpadTapMappingPresent || _binding.SingleActivator.MacroSequence.IsHoldUntilRelease || singleFlag))
                        {
                            resetReleaseCounterMacro.Add(virtualGamepadTouchpadTwoFingersRelease);
                        }
                        if ((_binding.SingleActivator.MacroSequence?.IsHoldUntilRelease == true) || singleFlag ||
                            (_binding.SingleActivator.MacroCompilerActivatorBinding.IsActivatorCompiledOneKeyMappingBytesNotNull && _binding.SingleActivator.IsOneKeyVirtualMappingPresent))
                        {
                            AnalyzeTriggerRelease(ref resetReleaseCounterMacro, _binding.SingleActivator, isDpadModeMapping, true);
                        }
                        // A triple that is the only one of the first four activators also gets its
                        // jump, touchpad and trigger teardown here.
                        if (_binding.TripleActivator != null && IsOnlyTripleActivatorExistInFirst4Activators())
                        {
                            if (onlyJumpToLayer && _binding.TripleActivator.IsJumpToShiftPresent && _binding.TripleActivator.GetCurrentShiftType() == ActivatorShiftType.Hold && _binding.TripleActivator.MacroCompilerActivatorBinding.IsActivatorCompiledResetHoldJumpToLayerMappingBytesNotNull)
                            {
                                resetReleaseCounterMacro.Add(_binding.TripleActivator.MacroCompilerActivatorBinding.ActivatorCompiledResetHoldJumpToLayerMappingBytes);
                            }
                            if (_binding.TripleActivator.IsVirtualTouchpadMacroMappingPresent &&
                                (_binding.TripleActivator.IsOneKeyVirtualTouchpadTapMappingPresent || _binding.TripleActivator.MacroSequence?.IsHoldUntilRelease == true || tripleFlag))
                            {
                                resetReleaseCounterMacro.Add(virtualGamepadTouchpadTwoFingersRelease);
                            }
                            if ((_binding.TripleActivator.MacroSequence?.IsHoldUntilRelease == true) || tripleFlag)
                            {
                                AnalyzeTriggerRelease(ref resetReleaseCounterMacro, _binding.TripleActivator, isDpadModeMapping, false);
                            }
                        }
                    }
                }
                resetReleaseCounterMacro.Add(CommandRet);

                // The lists are flattened only now, so every in-place span rewrite above is
                // included. Each output is the concatenation of its chunks in list order.
                _compiledPressMacroBytes = resetPressCounterMacro.SelectMany(bytes => bytes).ToArray();
                _compiledReleaseMacroBytes = resetReleaseCounterMacro.SelectMany(bytes => bytes).ToArray();

                return true;
            }
        }
    }
}
