/*
 * Compiles one activator, either its macro sequence or its single mapped key or user command, into
 * byte scripts for press, release and one-key mapping, plus an optional hold layer-jump reset
 * script, all stored in the _activatorCompiled* fields. CompileActivator clears those fields,
 * rejects impossible flag combinations and gates features by license, reporting missing ones
 * through ref flags and featureFlags bits. It then runs one of three passes: rumble-only,
 * layer-jump-only, or the general pass that emits the mapping, the sequence items and the turbo,
 * toggle, repeat and break loops. Jump offsets come from the byte sizes of chunks already
 * collected, so chunk order matters.
 */
using BelsaZo;
using reWASDCommon.Infrastructure.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding;
using XBEliteWPF.Infrastructure.reWASDMapping;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Infrastructure.reWASDMapping.RewasduserCommands;
using XBEliteWPF.Infrastructure.reWASDMapping.RewasduserCommands.RewasdCommands;
using XBEliteWPF.Utils;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtilModel;

namespace reWASDCommon.MacroCompilers
{
    public static partial class MacroCompiler
    {
        public partial class MacroCompilerActivatorBinding
        {
            /// <summary>
            /// Every output goes through the _activatorCompiled* fields and the ref flags; the bool
            /// result only says whether a pass produced press bytes. onlyZeroRumble is tested
            /// before onlyJumpToLayer, and each selects a pass that returns before the general code
            /// runs. featureFlags only gains bits here (4, 8 and 16 are OR-ed in), and
            /// isCheatsExist and the need* flags are only ever set to true, never cleared, so
            /// values left by earlier calls are kept. modeIndex is the layer being compiled and is
            /// compared against JumpToShift targets in the layer pass.
            /// </summary>
            public bool CompileActivator(
                ref REWASD_CONTROLLER_PROFILE controllerProfile,
                bool onlyZeroRumble,
                bool onlyJumpToLayer,
                ref List<MaskItemConditionCompiler> maskItemConditions,
                ref List<ControllerTypeEnum> controllerTypeList,
                ref List<int> controllerBitmaskList,
                bool controllerAnalogTriggersPresent,
                bool controllerTriggerRumbleMotorPresent,
                bool joyconPair,
                ref bool isCheatsExist,
                LicenseData compilerFeatureFlags,
                LicenseData licenseData,
                MouseData mouseData,
                KeyboardData keyboardData,
                MaxDeflectionData maxDeflectionData,
                ref VirtualDeviceSettings virtualDeviceSettings,
                ref uint featureFlags,
                ref bool needMacroFeature,
                ref bool needRapidFireFeature,
                ref bool needAdvancedMappingFeature,
                ref bool needRadialMenuFeature,
                bool additionalStickNativeMode,
                reWASDCommon.Infrastructure.Enums.Performance performance,
                bool breakOnShiftChange = false,
                byte modeIndex = 0,
                bool bAddFinalReturnByte = true,
                bool isMask = false,
                bool isMaskItem = false,
                bool oneKeyCustomPauseOnRelease = false)
            {
                // The test reads the activator's raw flags, before compilerFeatureFlags or
                // licenseData can switch either off. It also runs ahead of the cache clearing
                // below, so an activator rejected here keeps whatever compiled arrays an earlier
                // call left in the fields, unlike every later false return.
                if (_activator.turboFlagForCompiler && _activator.toggleFlagForCompiler)
                {
                    //we can not has turbo and toggle at once
                    return false;
                }

                // Each cached output is reset before any new bytes are built. Every later return
                // false therefore leaves the fields null instead of holding bytes from a previous
                // compile, and because each successful path assigns only the fields it produces,
                // any field a path does not touch also stays null.
                if (this.IsActivatorCompiledPressMacroBytesNotNull)
                {
                    _activatorCompiledPressMacroBytes = null;
                }

                if (this.IsActivatorCompiledReleaseMacroBytesNotNull)
                {
                    _activatorCompiledReleaseMacroBytes = null;
                }

                if (this.IsActivatorCompiledOneKeyMappingBytesNotNull)
                {
                    _activatorCompiledOneKeyMappingBytes = null;
                }

                // The hold-reset script is written only by the layer-jump pass, and only when hold
                // shift records were built there, so clearing it here is what keeps a compile
                // without hold records from reporting an old reset script.
                if (this.IsActivatorCompiledResetHoldJumpToLayerMappingBytesNotNull)
                {
                    _activatorCompiledResetHoldJumpToLayerMappingBytes = null;
                }

                // With no sequence items and no virtual mapping there is nothing to emit. The
                // caches were already cleared, so the caller sees null outputs together with the
                // false result, and no license flag or featureFlags bit is touched on this path.
                if (_activator.MacroSequence.Count == 0 && !_activator.IsVirtualMappingPresent)
                {
                    return false;
                }

                // VirtualType is compared against 20 as given. The resulting flag enables the
                // DS3-specific branches later: an analog button mapped onto itself, absolute
                // values for DS3 analog buttons in sequences, and the extra release resets for
                // BUTTON_1 to BUTTON_6 and the four D-pad directions.
                bool isVirtualDS3Profile = controllerProfile.VirtualType == 20;
                // True only with exactly one mask condition that is a gamepad gyro-tilt button;
                // two conditions, or a single keyboard condition, give false. When true, a
                // global-to-local bit copy built from the first controller bitmask and a
                // seven-byte tilt record are placed at the start of the press script, and the
                // turbo loop repeats both after its mask checks.
                bool controllerContainsAnyWheels = maskItemConditions.Count == 1 && maskItemConditions[0].ControllerButton.IsGamepad && maskItemConditions[0].ControllerButton.GamepadButton.IsGyroTilt();

                // keyBindingsCount counts items whose IsGamepadBinding is set, and
                // gamepadBindingsCount counts IsGamepadStick items; plain keyboard key items enter
                // neither count. Sums of these counters decide advanced-mapping licensing and
                // isCheatsExist below, and gamepadBindingsCount later decides whether turbo
                // release resets stick axes.
                int keyBindingsCount = _activator.MacroSequence.Count(m => m.IsGamepadBinding);
                int gamepadBindingsCount = _activator.MacroSequence.Count(m => m.IsGamepadStick);
                int touchSwipeCount = _activator.MacroSequence.Count(m => m.IsTouchSwipe);
                int touchZoomCount = _activator.MacroSequence.Count(m => m.IsTouchZoom);
                // touchpadCount counts gamepad button items whose button is a one- or two-finger
                // touch. The casts to MacroGamepadBinding are evaluated only after
                // IsGamepadBinding is true, because && stops at its first false operand, so other
                // item types never reach the cast.
                int touchpadCount = _activator.MacroSequence.Count(m => m.IsGamepadBinding && (((MacroGamepadBinding)m).GamepadButtonDescription.Button.IsTouchpadOneFingerTouch() ||
                    ((MacroGamepadBinding)m).GamepadButtonDescription.Button.IsTouchpadTwoFingersTouch()));

                // License gating for the sequence runs only in the general pass; the rumble-only
                // and layer-jump-only passes skip it and report only what they check themselves,
                // such as the rapid-fire and radial-menu needs in the layer pass.
                if (!onlyZeroRumble && !onlyJumpToLayer)
                {
                    // Entered when the sequence holds any gamepad button, stick or touch item
                    // while advanced mapping is locked. Both tests below return false after
                    // setting needAdvancedMappingFeature, so a sequence that fails them produces
                    // no output at all, not even a one-key script.
                    if ((keyBindingsCount + gamepadBindingsCount + touchSwipeCount + touchZoomCount) > 0 && !licenseData.IsAdvancedMappingFeatureUnlocked)
                    {
                        // Halving keyBindingsCount counts a button once across its down and up
                        // items. Example: one button down and up plus one stick item gives 2 / 2 +
                        // 1 = 2, which is above 1 and needs the feature, while the button pair
                        // alone gives 1 and passes. Integer division also makes three button items
                        // count as 1.
                        if (_activator.MacroSequence.IsOnetime && ((keyBindingsCount / 2) + gamepadBindingsCount + touchSwipeCount + touchZoomCount) > 1)
                        {
                            //advanced mapping multiple onetime binding
                            needAdvancedMappingFeature = true;
                            return false;
                        }

                        // Hold-until-release sums without halving, so a button down and up (two
                        // items) already exceeds 1 and needs the feature, while a single down item
                        // passes. The same unhalved sum decides isCheatsExist for hold sequences
                        // further down.
                        if (_activator.MacroSequence.IsHoldUntilRelease && (keyBindingsCount + gamepadBindingsCount + touchSwipeCount + touchZoomCount) > 1)
                        {
                            //advanced mapping multiple hold until release binding
                            needAdvancedMappingFeature = true;
                            return false;
                        }
                    }

                    // Touch input needs both advanced mapping and macro, and this block runs when
                    // either is locked. Each exit sets only the need flag of the feature that is
                    // actually locked, so the caller can tell which unlock is missing, and each
                    // exit returns false.
                    if (!licenseData.IsAdvancedMappingFeatureUnlocked || !licenseData.IsMacroFeatureUnlocked)
                    {
                        if (touchSwipeCount > 0)
                        {
                            // A swipe survives this first test only when its Duration is exactly
                            // 250 and it is not a two-finger swipe; a swipe with any other
                            // duration, or any two-finger swipe, exits here.
                            if (_activator.MacroSequence.Any(x => x.IsTouchSwipe && (((MacroTouchSwipe)x).Duration != 250 || ((MacroTouchSwipe)x).GamepadButton.IsTouchpadTwoFingersSwipe())))
                            {
                                //need advanced mapping and macro for touch swipe modification
                                if (!licenseData.IsMacroFeatureUnlocked)
                                {
                                    needMacroFeature = true;
                                }

                                if (!licenseData.IsAdvancedMappingFeatureUnlocked)
                                {
                                    needAdvancedMappingFeature = true;
                                }

                                return false;
                            }
                        }

                        // Zoom items have no exempt form, so any zoom exits here whenever either
                        // feature is locked, regardless of its duration.
                        if (touchZoomCount > 0)
                        {
                            //need advanced mapping and macro for touch zoom
                            if (!licenseData.IsMacroFeatureUnlocked)
                            {
                                needMacroFeature = true;
                            }

                            if (!licenseData.IsAdvancedMappingFeatureUnlocked)
                            {
                                needAdvancedMappingFeature = true;
                            }

                            return false;
                        }

                        // Swipes that passed the 250 test above are still counted in
                        // touchSwipeCount here, so with either feature locked every touch, swipe
                        // or zoom item ends compilation with false. The Count > 0 part always
                        // holds once any of these counters is positive.
                        if ((touchpadCount + touchZoomCount + touchSwipeCount) > 0 && _activator.MacroSequence.Count > 0)
                        {
                            //need advanced mapping and macro for touchpad, swipe and zoom
                            if (!licenseData.IsMacroFeatureUnlocked)
                            {
                                needMacroFeature = true;
                            }

                            if (!licenseData.IsAdvancedMappingFeatureUnlocked)
                            {
                                needAdvancedMappingFeature = true;
                            }

                            return false;
                        }
                    }

                    // This runs after the gating exits, so it only sees sequences that may still
                    // compile. With advanced mapping unlocked it adds bit 4 to featureFlags;
                    // otherwise it reports the need but does not return, so for example a single
                    // button down and up keeps compiling while the lock is reported.
                    if ((keyBindingsCount + gamepadBindingsCount + touchSwipeCount + touchZoomCount) > 0)
                    {
                        if (licenseData.IsAdvancedMappingFeatureUnlocked)
                        {
                            featureFlags |= 4u;
                        }
                        else
                        {
                            needAdvancedMappingFeature = true;
                        }
                    }
                }

                // Local copies let the checks below switch turbo or toggle off for this compile
                // without changing the activator itself. Repeat values are the exception: the
                // clamp and the turbo/toggle reset write back to MacroSequence as well, so those
                // changes outlive this call.
                bool isTurboFlag = _activator.turboFlagForCompiler;
                bool isToggleFlag = _activator.toggleFlagForCompiler;
                int repeatCount = _activator.MacroSequence.RepeatCount;
                int repeatInterval = _activator.MacroSequence.RepeatInterval;

                // Repeat counts are capped at 9999 in the local copy and in the model, so a stored
                // 12000 becomes 9999 and later compiles and the macro check below see the capped
                // value.
                if (repeatCount > 9999)
                {
                    repeatCount = 9999;
                    _activator.MacroSequence.RepeatCount = 9999;
                }

                // compilerFeatureFlags switches turbo and toggle off silently, without setting
                // needRapidFireFeature, unlike the licenseData checks below, which both drop the
                // flag and report it.
                if (!compilerFeatureFlags.IsTurboFeatureUnlocked)
                {
                    isTurboFlag = false;
                }

                if (!compilerFeatureFlags.IsToggleFeatureUnlocked)
                {
                    isToggleFlag = false;
                }

                // In the general pass a locked turbo or toggle is reported and dropped, and
                // compilation continues as a plain binding rather than failing. Both features
                // report through the same needRapidFireFeature flag, so the caller cannot tell
                // which of the two was requested.
                if (!onlyZeroRumble && !onlyJumpToLayer)
                {
                    //turbo or toggle are not available
                    if (isTurboFlag && !licenseData.IsTurboFeatureUnlocked)
                    {
                        needRapidFireFeature = true;
                        isTurboFlag = false;
                    }

                    if (isToggleFlag && !licenseData.IsToggleFeatureUnlocked)
                    {
                        needRapidFireFeature = true;
                        isToggleFlag = false;
                    }
                }

                // Start and release activators never toggle, and release activators also never
                // turbo, so after this a release activator always compiles with both flags off,
                // whatever the activator requested and whatever the license allows.
                if (_activator.IsStartActivator || _activator.IsReleaseActivator)
                {
                    isToggleFlag = false;

                    if (_activator.IsReleaseActivator)
                    {
                        isTurboFlag = false;
                    }
                }

                // breakCount also sizes the counter compare in the break header (breakCount + 2)
                // and bounds the chain of segment jumps built at each break item; pauseCount only
                // feeds the macro license check and isCheatsExist.
                int breakCount = _activator.MacroSequence.Count(m => m.IsBreak);
                int pauseCount = _activator.MacroSequence.Count(m => m.IsPause);
                int loopCounter = 0;
                // positionToReplaceLoopCounterJump is a chunk index into bytesList, not a byte
                // offset. It marks where the jump for the next break is inserted and where the
                // repeat body is measured from; it stays 0 unless a repeat counter or a break
                // moves it.
                int positionToReplaceLoopCounterJump = 0;

                // Break items cannot be combined with turbo or toggle. The test uses the flags
                // after compiler and license gating, so a sequence with breaks and an unlicensed
                // turbo compiles as a plain sequence instead of failing, with needRapidFireFeature
                // already set.
                if ((isTurboFlag || isToggleFlag) && breakCount > 0)
                {
                    return false;
                }

                // Turbo and toggle replace sequence repetition: count and interval are forced to 1
                // and 0 in both the locals and the model, and bit 16 plus isCheatsExist record the
                // use. Because the model changes, the macro check below no longer sees the
                // original repeat count, so repeat 5 under turbo does not count toward the macro
                // feature.
                if (isTurboFlag || isToggleFlag)
                {
                    _activator.MacroSequence.RepeatCount = 1;
                    _activator.MacroSequence.RepeatInterval = 0;
                    repeatCount = 1;
                    repeatInterval = 0;
                    isCheatsExist = true;
                    featureFlags |= 16u;
                }

                if (!onlyZeroRumble && !onlyJumpToLayer)
                {
                    // Any sequence with more than one item counts as a macro, so even a button
                    // down followed by its up sets bit 8 or needMacroFeature. A locked macro
                    // feature does not return here; it only reports, and the sequence items are
                    // then skipped later because the item loop requires the feature.
                    if (_activator.MacroSequence.RepeatCount > 1 || pauseCount > 0 || breakCount > 0 || _activator.MacroSequence.Count > 1)
                    {
                        if (licenseData.IsMacroFeatureUnlocked)
                        {
                            featureFlags |= 8u;
                        }
                        else
                        {
                            needMacroFeature = true;
                        }
                    }
                }

                // isCheatsExist is set in every pass, including the rumble and layer-jump passes,
                // whenever the sequence repeats or contains a pause item.
                if (_activator.MacroSequence.RepeatCount > 1 || pauseCount > 0)
                {
                    isCheatsExist = true;
                }

                // For one-time sequences, more than one keyboard key pair or more than one gamepad
                // input marks isCheatsExist; unlike the license checks, keyboard key items count
                // here.
                if (_activator.MacroSequence.IsOnetime)
                {
                    // Example: two keys each pressed and released are four key items, and 4 / 2 =
                    // 2 is above 1; a single key down and up gives 1 and does not mark it.
                    if ((_activator.MacroSequence.Count(m => m.IsKeyBinding) / 2) > 1)
                    {
                        isCheatsExist = true;
                    }

                    if (((keyBindingsCount / 2) + gamepadBindingsCount + touchSwipeCount + touchZoomCount) > 1)
                    {
                        isCheatsExist = true;
                    }
                }

                // Hold-until-release uses the unhalved sum again, matching the advanced-mapping
                // check above, so a button down and up is already enough.
                if (_activator.MacroSequence.IsHoldUntilRelease && (keyBindingsCount + gamepadBindingsCount + touchSwipeCount + touchZoomCount) > 1)
                {
                    isCheatsExist = true;
                }

                // Shared bookkeeping for the rest of the method. downKeysList and
                // downKeysWithTimingList track the keyboard key currently down, starting at timing
                // 50; the NeverEnded dictionary holds keys passed to CompileLoopGoto with timing
                // 0; the gamepad lists collect held buttons, touches and sticks for the
                // hold-until-release release script. These collections are passed by ref to the
                // loop helpers, which may change them.
                List<MacroKeyBinding> downKeysList = new List<MacroKeyBinding>();
                Dictionary<KeyScanCodeV2, UInt32> downKeysWithTimingList = new Dictionary<KeyScanCodeV2, UInt32>();
                Dictionary<KeyScanCodeV2, UInt32> downKeysWithTimingListForNeverEndedButtons = new Dictionary<KeyScanCodeV2, UInt32>();
                List<MacroGamepadBinding> downGamepadButtonsList = new List<MacroGamepadBinding>();
                List<MacroGamepadBinding> downGamepadButtonsListForCurveReset = new List<MacroGamepadBinding>();
                List<MacroGamepadStick> downGamepadSticksList = new List<MacroGamepadStick>();
                // The three byte lists collect chunks for the press script, the release script and
                // the one-key script. Chunks are flattened only at the end, and several jump
                // offsets are computed from the byte size of chunks already added, so inserting or
                // removing a chunk ahead of such a jump changes where it lands.
                List<byte[]> bytesList = new List<byte[]>();
                List<byte[]> releaseTriggersList = new List<byte[]>();
                List<byte[]> oneKeyMappingBytesList = new List<byte[]>();
                // One-byte terminators, appended as given. 0 ends the press, one-key and most
                // release scripts; the general pass ends a hold, mapped-key or turbo release
                // script with 4 when the sequence has no break items and with 3 when it has some,
                // and a single analog-mouse mapping also gets 4.
                byte[] finalTicksByte = { 0 };
                byte[] finalTicksWithMappingResetByte = { 3 };
                byte[] finalTicksWithMappingResetForVirtualButtonsByte = { 4 };
                // Becomes the return value of the general pass and is set only when the final
                // press script has at least one byte, so a general compile that emits nothing
                // returns false even when one-key bytes were built.
                bool isBytesListContainStickPressOrHoldUntilReleaseWithStickModifier = false;
                // Counts chunks added since the last pause. Sequence loops add 1 per key, button
                // or rumble chunk and reset it to 0 on every pause; once it exceeds 30 after a
                // checked item, a pause of CompilePauseDuration(10) is inserted and the count
                // restarts.
                uint pressFirstHoldSelfRedirectDataPosition = 0;
                // Byte sizes used as jump targets. loopBypass is the length of the turbo prefix
                // record, so the turbo loop's closing jump lands just after it;
                // loopBypassZeroRumble is the size of the press script before the sequence items,
                // which is where the toggle loop's closing jump lands.
                int loopBypass = 0;
                int loopBypassZeroRumble = 0;
                // Slot numbers written as the second byte of several four-byte records. Different
                // activator types pick different numbers, so each type keeps its own slot; both
                // stay 0 when no branch assigns them.
                byte tempStartReleaseCounterBytePosition = 0;
                byte tempStartReleasePowerBytePosition = 0;

                //setup temp position after jmp number
                if (!isToggleFlag)
                {
                    // && binds tighter than ||, so this reads (non-empty hold-until-release
                    // sequence) or (empty sequence with a mapped byte other than 0 and 85). Only
                    // single and long activators get the record, with slot 29 or 30; other
                    // activator types leave the position at 0 and emit nothing here.
                    if (_activator.MacroSequence.Count > 0 && _activator.MacroSequence.IsHoldUntilRelease ||
                        (_activator.MacroSequence.Count == 0 && _activator.MappedKeyBytes != 0 && _activator.MappedKeyBytes != 85))
                    {
                        if (_activator.IsSingleActivator)
                        {
                            tempStartReleasePowerBytePosition = 29;
                        }

                        if (_activator.IsLongActivator)
                        {
                            tempStartReleasePowerBytePosition = 30;
                        }

                        if (tempStartReleasePowerBytePosition > 0)
                        {
                            // This four-byte record opens the press script and counts as one chunk
                            // for the pause limiter. Toggle compiles never get it, because the
                            // whole block is skipped when isToggleFlag is set.
                            byte[] tempStartReleasePowerBytes =
                            {
                                150,
                                tempStartReleasePowerBytePosition,
                                1,
                                0
                            };
                            bytesList.Add(tempStartReleasePowerBytes);
                            pressFirstHoldSelfRedirectDataPosition++;
                        }
                    }
                }

                // A turbo one-time sequence gets its own record with slot 36. Its length goes into
                // loopBypass, so the jump that closes the turbo loop targets the first byte after
                // this record and the record stays outside the repeated part.
                if (isTurboFlag)
                {
                    if (_activator.MacroSequence.Count > 0 && _activator.MacroSequence.IsOnetime)
                    {
                        tempStartReleasePowerBytePosition = 36;
                        byte[] tempStartReleasePowerBytes =
                        {
                            150,
                            tempStartReleasePowerBytePosition,
                            1,
                            0
                        };
                        bytesList.Add(tempStartReleasePowerBytes);
                        pressFirstHoldSelfRedirectDataPosition++;
                        loopBypass += tempStartReleasePowerBytes.Length;
                    }
                }

                // A sequence with breaks gets a 16-byte header of three records, each carrying the
                // counter slot for this activator type: 19 to 24 for single, long, double, triple,
                // start and release in that order. The middle record embeds breakCount + 2, so two
                // breaks write 4. Later checks win when several type flags are set, and the header
                // counts as three chunks.
                if (breakCount > 0)
                {
                    if (_activator.IsSingleActivator)
                    {
                        tempStartReleaseCounterBytePosition = 19;
                    }

                    if (_activator.IsLongActivator)
                    {
                        tempStartReleaseCounterBytePosition = 20;
                    }

                    if (_activator.IsDoubleActivator)
                    {
                        tempStartReleaseCounterBytePosition = 21;
                    }

                    if (_activator.IsTripleActivator)
                    {
                        tempStartReleaseCounterBytePosition = 22;
                    }

                    if (_activator.IsStartActivator)
                    {
                        tempStartReleaseCounterBytePosition = 23;
                    }

                    if (_activator.IsReleaseActivator)
                    {
                        tempStartReleaseCounterBytePosition = 24;
                    }

                    byte[] tempStartReleaseCounterBytes =
                    {
                        174,
                        tempStartReleaseCounterBytePosition,
                        0,
                        0,
                        6,
                        0,
                        172,
                        tempStartReleaseCounterBytePosition,
                        (byte)(breakCount + 2),
                        0,
                        4,
                        0,
                        150,
                        tempStartReleaseCounterBytePosition,
                        1,
                        0
                    };
                    bytesList.Add(tempStartReleaseCounterBytes);
                    pressFirstHoldSelfRedirectDataPosition += 3;
                }

                //Tilt Triggers
                byte[] tiltTriggersBytes =
                {
                    174,
                    159,
                    0,
                    0,
                    1,
                    0,
                    0
                };

                // Only the gyro-tilt case reaches here. The bit copy, built with local slot 159
                // from the first controller bitmask, goes to the press script only, while the
                // seven-byte tilt record is added to both press and one-key scripts; the same
                // array instance sits in both lists and is copied out when they are flattened.
                if (controllerContainsAnyWheels)
                {
                    bytesList.Add(SetVarGlobalBitToLocal(36, 159, GetFirstNonZeroBit((ushort)controllerBitmaskList[0])));

                    bytesList.Add(tiltTriggersBytes);
                    oneKeyMappingBytesList.Add(tiltTriggersBytes);
                }

                // Rumble-only pass: every branch below returns, so none of the general code after
                // this block runs. Non-rumble activators get only a terminator; rumble activators
                // get a timed rumble chunk, or, for a toggle with an empty sequence, a rumble loop
                // closed by a backward jump.
                if (onlyZeroRumble)
                {
                    if (_activator.IsRumble)
                    {
                        // The timed rumble is built when the sequence has items or toggle is off;
                        // the only case sent to the looping form below is a toggle with an empty
                        // sequence.
                        if (_activator.MacroSequence.Count > 0 || !isToggleFlag)
                        {
                            //some checks to ignore anything after rumble
                            if (_activator.RumbleDuration == 0)
                            {
                                // A zero RumbleDuration returns false with the caches already
                                // cleared, so this activator contributes nothing in the rumble
                                // pass.
                                return false;
                            }

                            List<byte[]> tempRumbleContainingList = new List<byte[]>();

                            // Motor speeds are passed only for motors the activator enables, and
                            // disabled motors get 0. Trigger motor speeds are passed alongside
                            // controllerTriggerRumbleMotorPresent, which CompileRumble receives
                            // unchanged, together with all controller bitmasks.
                            byte[] rumbleBytes = CompileRumble(controllerBitmaskList,
                                _activator.IsRumbleLeftMotor ? (byte)_activator.RumbleLeftMotorSpeed : (byte)0,
                                _activator.IsRumbleRightMotor ? (byte)_activator.RumbleRightMotorSpeed : (byte)0,
                                controllerTriggerRumbleMotorPresent,
                                _activator.IsRumbleLeftTrigger ? (byte)_activator.RumbleLeftTriggerSpeed : (byte)0,
                                _activator.IsRumbleRightTrigger ? (byte)_activator.RumbleRightTriggerSpeed : (byte)0);

                            tempRumbleContainingList.Add(rumbleBytes);

                            // Without turbo the chunk is rumble, a pause of RumbleDuration and a
                            // stop, with no jump, so it runs once per activation.
                            if (!isTurboFlag)
                            {
                                byte[] durationBytes = CompilePauseDuration(_activator.RumbleDuration);
                                tempRumbleContainingList.Add(durationBytes);

                                byte[] stopBytes = CompileRumbleStop();
                                tempRumbleContainingList.Add(stopBytes);
                            }
                            else
                            {
                                // With turbo but a one-key virtual mapping or a macro mapping
                                // present, the chunk takes the same one-shot shape as without
                                // turbo: no turbo delay, no mask checks and no backward jump.
                                if (_activator.IsOneKeyVirtualMappingPresent || _activator.IsMacroMapping)
                                {
                                    byte[] durationBytes = CompilePauseDuration(_activator.RumbleDuration);
                                    tempRumbleContainingList.Add(durationBytes);

                                    byte[] stopBytes = CompileRumbleStop();
                                    tempRumbleContainingList.Add(stopBytes);
                                }
                                else
                                {
                                    // Pure turbo rumble loops: rumble, pause, stop, then the turbo
                                    // delay (TurboDelay, or 10 when it is 0), optional mask
                                    // compare records, and finally a jump back to the first byte
                                    // of this chunk.
                                    byte[] durationBytes = CompilePauseDuration(_activator.RumbleDuration);
                                    tempRumbleContainingList.Add(durationBytes);

                                    byte[] stopBytes = CompileRumbleStop();
                                    tempRumbleContainingList.Add(stopBytes);

                                    if (_activator.TurboDelay > 0)
                                    {
                                        byte[] turboDelay = CompilePauseDuration(_activator.TurboDelay);
                                        tempRumbleContainingList.Add(turboDelay);
                                    }
                                    else
                                    {
                                        byte[] turboDelay = CompilePauseDuration((uint)10);
                                        tempRumbleContainingList.Add(turboDelay);
                                    }

                                    // Mask records are added only when IsMaskItemConditionsValid
                                    // accepts the three parallel lists. maskLoopCount indexes
                                    // controllerTypeList and controllerBitmaskList by each
                                    // condition's position, so it is advanced even for skipped
                                    // conditions to keep the lists aligned.
                                    if (maskItemConditions.Count > 0)
                                    {
                                        if (XBUtils.IsMaskItemConditionsValid(maskItemConditions, controllerTypeList, controllerBitmaskList))
                                        {
                                            int maskLoopCount = 0;

                                            foreach (MaskItemConditionCompiler compilerMaskItem in maskItemConditions)
                                            {
                                                // indexOnController stays -1 when the condition is
                                                // neither a valid gamepad button nor a valid
                                                // keyboard or mouse key; such conditions add no
                                                // record and only advance maskLoopCount.
                                                int indexOnController = -1;

                                                int realBitmask = controllerBitmaskList[maskLoopCount];

                                                if (compilerMaskItem.ControllerFamily.IsGamepad() && IsGamepadButtonValid(compilerMaskItem.GamepadButton, controllerTypeList[maskLoopCount], compilerMaskItem.IsTiltMode))
                                                {
                                                    // A global virtual button is compared by its global
                                                    // index with bitmask 0, in place of a button index
                                                    // on a particular controller.
                                                    if (compilerMaskItem.VirtualGlobalButton.IsGlobal)
                                                    {
                                                        indexOnController = (int)compilerMaskItem.VirtualGlobalButton.GetVirtualGlobalButtonIndex();
                                                        realBitmask = 0;
                                                    }
                                                    else
                                                    {
                                                        // The gamepad button index is truncated to a byte;
                                                        // global indexes are not, so only they can fill the
                                                        // high byte of the compare record.
                                                        indexOnController = (byte)MacroCompiler.GetGamepadButtonIndex(
                                                            compilerMaskItem.GamepadButton,
                                                            controllerTypeList[maskLoopCount],
                                                            compilerMaskItem.IsTiltMode,
                                                            false,
                                                            false
                                                        );
                                                    }
                                                }
                                                else if (compilerMaskItem.ControllerFamily.IsKeyboardOrMouse() && KeyScanCodeV2.IsPeripheralValid(compilerMaskItem.KeyScanCode))
                                                {
                                                    if (compilerMaskItem.VirtualGlobalButton.IsGlobal)
                                                    {
                                                        indexOnController = (int)compilerMaskItem.VirtualGlobalButton.GetVirtualGlobalButtonIndex();
                                                        realBitmask = 0;
                                                    }
                                                    else
                                                    {
                                                        // Keyboard and mouse indexes are one less than the
                                                        // mouse service button or key index, truncated to a
                                                        // byte: an index of 30 becomes 29, and an index of 0
                                                        // wraps to 255 through the unchecked byte cast.
                                                        indexOnController = (byte)((compilerMaskItem.KeyScanCode.IsMouse ?
                                                            (UInt16)KeyScanCodeV2.GetMouseServiceButton(compilerMaskItem.KeyScanCode) :
                                                            (UInt16)KeyScanCodeV2.GetIndex(compilerMaskItem.KeyScanCode)) - 1);
                                                    }
                                                }

                                                if (indexOnController == -1)
                                                {
                                                    maskLoopCount++;
                                                    continue;
                                                }

                                                // An 18-byte compare record with bitmask and index
                                                // split into low and high bytes, low byte first.
                                                // Example: bitmask 3 and global index 300 give 3, 0
                                                // and 44, 1.
                                                byte[] tiltMaskComapreBytes = new byte[]
                                                {
                                                    30,
                                                    (byte)(realBitmask % 256),
                                                    (byte)(realBitmask / 256),
                                                    (byte)(indexOnController % 256),
                                                    (byte)(indexOnController / 256),
                                                    11,
                                                    0,
                                                    80,
                                                    255,
                                                    127,
                                                    1,
                                                    0,
                                                    81,
                                                    255,
                                                    127,
                                                    1,
                                                    0,
                                                    0
                                                };

                                                maskLoopCount++;

                                                tempRumbleContainingList.Add(tiltMaskComapreBytes);
                                            }
                                        }
                                    }

                                    // The jump offset is minus the chunk size minus 3, the size of
                                    // the jump record itself, which points back to the first byte
                                    // of this chunk. Example: a 45-byte chunk gives -48, stored
                                    // through the & 255 masks as low 208 and high 255, the two's
                                    // complement 0xFFD0.
                                    int rumbleSelfRedirectJumpSize = XBUtils.GetListRangeElementsTotalSize(ref tempRumbleContainingList, 0, tempRumbleContainingList.Count);
                                    int rumbleSelfRedirectJumpNewSize = 0 - (rumbleSelfRedirectJumpSize + 3);
                                    byte rumbleSelfRedirectJumpNewSizeLow = (byte)(rumbleSelfRedirectJumpNewSize & 255);
                                    byte rumbleSelfRedirectJumpNewSizeHigh = (byte)((rumbleSelfRedirectJumpNewSize >> 8) & 255);

                                    byte[] selfRedirectJump = new byte[]
                                    {
                                        6,
                                        rumbleSelfRedirectJumpNewSizeLow,
                                        rumbleSelfRedirectJumpNewSizeHigh
                                    };

                                    tempRumbleContainingList.Add(selfRedirectJump);
                                }
                            }

                            // The chunk is flattened into one array so it can be added whole to
                            // the press script and, for a single mapped key with an empty
                            // sequence, reused unchanged as the one-key script.
                            byte[] tempRumbleContainingArray = tempRumbleContainingList.SelectMany(x => x).ToArray();
                            bytesList.Add(tempRumbleContainingArray);

                            if (_activator.MacroSequence.Count == 0 && _activator.MappedKeyBytes != 0 && _activator.MappedKeyBytes != 85)
                            {
                                oneKeyMappingBytesList.Add(tempRumbleContainingArray);
                            }

                            // The rumble pass's release script is only the 0 terminator.
                            releaseTriggersList.Add(finalTicksByte);

                            // All three caches are set from the lists here; the hold-reset cache
                            // stays null in this pass.
                            _activatorCompiledPressMacroBytes = bytesList.SelectMany(bytes => bytes).ToArray();
                            _activatorCompiledReleaseMacroBytes = releaseTriggersList.SelectMany(bytes => bytes).ToArray();
                            _activatorCompiledOneKeyMappingBytes = oneKeyMappingBytesList.SelectMany(bytes => bytes).ToArray();

                            return true;
                        }
                        else
                        {
                            //rumble is on hold until release
                            List<byte[]> tempRumbleContainingList = new List<byte[]>();
                            // Toggle with an empty sequence: a four-byte record with slot 28 comes
                            // first, then rumble and a pause of 10. The backward jump is computed
                            // against the whole press list with the record length added back, so
                            // when nothing precedes this chunk it lands right after the record and
                            // repeats only rumble and pause.
                            byte[] startReleaseRumbleBytes = { 150, 28, 1, 0 };
                            tempRumbleContainingList.Add(startReleaseRumbleBytes);
                            var tempRumbleContainingStartSize = startReleaseRumbleBytes.Length;

                            byte[] rumbleBytes = CompileRumble(controllerBitmaskList,
                                _activator.IsRumbleLeftMotor ? (byte)_activator.RumbleLeftMotorSpeed : (byte)0,
                                _activator.IsRumbleRightMotor ? (byte)_activator.RumbleRightMotorSpeed : (byte)0,
                                controllerTriggerRumbleMotorPresent,
                                _activator.IsRumbleLeftTrigger ? (byte)_activator.RumbleLeftTriggerSpeed : (byte)0,
                                _activator.IsRumbleRightTrigger ? (byte)_activator.RumbleRightTriggerSpeed : (byte)0);

                            tempRumbleContainingList.Add(rumbleBytes);

                            byte[] durationBytes = CompilePauseDuration((uint)10);
                            tempRumbleContainingList.Add(durationBytes);

                            byte[] tempRumbleContainingArray = tempRumbleContainingList.SelectMany(x => x).ToArray();
                            bytesList.Add(tempRumbleContainingArray);

                            // Example: if rumble takes 10 bytes and the pause 3, the list holds 17
                            // bytes and the offset is 4 - (17 + 3) = -16, stored as 240 and 255.
                            // Anything already in bytesList before this chunk, such as the tilt
                            // records, enters the size too.
                            int rumbleSelfRedirectJumpSize = XBUtils.GetListRangeElementsTotalSize(ref bytesList, 0, bytesList.Count);
                            int rumbleSelfRedirectJumpNewSize = tempRumbleContainingStartSize - (rumbleSelfRedirectJumpSize + 3);
                            byte rumbleSelfRedirectJumpNewSizeLow = (byte)(rumbleSelfRedirectJumpNewSize & 255);
                            byte rumbleSelfRedirectJumpNewSizeHigh = (byte)((rumbleSelfRedirectJumpNewSize >> 8) & 255);

                            byte[] selfRedirectJump = new byte[]
                            {
                                6,
                                rumbleSelfRedirectJumpNewSizeLow,
                                rumbleSelfRedirectJumpNewSizeHigh
                            };

                            bytesList.Add(selfRedirectJump);

                            // The one-key script gets only the slot record, without the rumble or
                            // the loop.
                            oneKeyMappingBytesList.Add(startReleaseRumbleBytes);

                            releaseTriggersList.Add(finalTicksByte);

                            _activatorCompiledPressMacroBytes = bytesList.SelectMany(bytes => bytes).ToArray();
                            _activatorCompiledReleaseMacroBytes = releaseTriggersList.SelectMany(bytes => bytes).ToArray();
                            _activatorCompiledOneKeyMappingBytes = oneKeyMappingBytesList.SelectMany(bytes => bytes).ToArray();

                            return true;
                        }
                    }
                    else
                    {
                        // Activators without rumble still succeed in this pass with a two-byte
                        // terminator: 255, 0, or 255, 255 for start and release activators. The
                        // same array goes to the press and one-key scripts.
                        byte[] finalBytes = new byte[] { 255, 0 };

                        if (_activator.IsStartActivator || _activator.IsReleaseActivator)
                        {
                            finalBytes[1] = 255;
                        }

                        bytesList.Add(finalBytes);
                        oneKeyMappingBytesList.Add(finalBytes);
                        releaseTriggersList.Add(finalTicksByte);

                        _activatorCompiledPressMacroBytes = bytesList.SelectMany(bytes => bytes).ToArray();
                        _activatorCompiledReleaseMacroBytes = releaseTriggersList.SelectMany(bytes => bytes).ToArray();
                        _activatorCompiledOneKeyMappingBytes = oneKeyMappingBytesList.SelectMany(bytes => bytes).ToArray();

                        return true;
                    }
                }

                // Layer-jump-only pass. ret blocks the jump when licensing forbids it; every
                // branch of this pass returns true, including the blocked one, which emits only
                // the terminator.
                if (onlyJumpToLayer)
                {
                    bool ret = false;
                    var resetHoldJumpToLayerBytesList = new List<byte[]>();

                    //start Jump To Triggers
                    if (modeIndex == 0 && _activator.GetCurrentShiftType() != ActivatorShiftType.Hold && _activator.JumpToShift > 0)
                    {
                        // At modeIndex 0, a non-hold shift with a positive target needs both
                        // toggle and turbo. If either is locked the need is always reported, but
                        // only custom shifts and toggle shifts on start or release activators are
                        // blocked; other shifts still compile.
                        if (!licenseData.IsToggleFeatureUnlocked || !licenseData.IsTurboFeatureUnlocked)
                        {
                            if (_activator.GetCurrentShiftType() == ActivatorShiftType.Custom)
                            {
                                ret = true;
                            }

                            if (_activator.GetCurrentShiftType() == ActivatorShiftType.Toggle &&
                                (_activator.IsStartActivator || _activator.IsReleaseActivator))
                            {
                                ret = true;
                            }

                            needRapidFireFeature = true;
                        }
                    }

                    // At any other layer every jump needs both features, except a release
                    // activator jumping to 0 and a target of -1.
                    if (modeIndex > 0)
                    {
                        if (!(_activator.JumpToShift == 0 && _activator.IsReleaseActivator) && _activator.JumpToShift != -1)
                        {
                            if (!licenseData.IsToggleFeatureUnlocked || !licenseData.IsTurboFeatureUnlocked)
                            {
                                ret = true;
                                needRapidFireFeature = true;
                            }
                        }
                    }

                    // Targets outside 0 to 19, a target of -1, or a blocked jump fall to the
                    // terminator branch at the end of this pass; for example JumpToShift 20
                    // compiles no layer bytes.
                    if (_activator.JumpToShift != -1 && _activator.JumpToShift >= 0 && _activator.JumpToShift <= 19 && !ret)
                    {
                        //resetting variables start
                        if (!licenseData.IsRadialMenuFeatureUnlocked && _activator.HostCollection?.SubConfigData?.MainXBBindingCollection?.GetCollectionByLayer(_activator.JumpToShift)?.IsRadialMenuCollection == true)
                        {
                            // A radial-menu target layer without the radial menu license only
                            // reports the need; the jump still compiles.
                            needRadialMenuFeature = true;
                        }

                        // These flags decide whether a mask activator's reset variable is wrapped
                        // around the reset script below.
                        bool resetVariablesActivator = false;
                        bool resetHoldVariableForNextMode = false;
                        bool resetVariablesActivatorNextModeSetVariable = false;
                        // True when the host dictionary also holds long, double or triple
                        // activators; it also controls whether the leading release record is
                        // emitted in the wrapped layout.
                        bool HasFinalActionOnHoldForCurrentActivator = (_activator.HostDictionary.HasLong || _activator.HostDictionary.HasDouble || _activator.HostDictionary.HasTriple);

                        // Only single activators set these. A toggle at modeIndex 0 sets
                        // resetVariablesActivator and, when the target layer has long, double or
                        // triple activators, the next-mode flag. From another layer jumping back
                        // to 0, the reset applies only if layer 0's single activator targets this
                        // layer.
                        if (_activator.IsSingleActivator)
                        {
                            resetVariablesActivator = modeIndex == 0 && _activator.GetCurrentShiftType() == ActivatorShiftType.Toggle;

                            if (modeIndex == 0 && _activator.IsJumpToShiftPresent && _activator.GetCurrentShiftType() == ActivatorShiftType.Toggle)
                            {
                                var nextclayerBinding = _activator.GetXBBindingByLayer(_activator.JumpToShift);

                                if (nextclayerBinding?.ActivatorXBBindingDictionary != null)
                                {
                                    if (nextclayerBinding.ActivatorXBBindingDictionary.HasLong || nextclayerBinding.ActivatorXBBindingDictionary.HasDouble || nextclayerBinding.ActivatorXBBindingDictionary.HasTriple)
                                    {
                                        resetVariablesActivatorNextModeSetVariable = true;
                                    }
                                }
                            }

                            if (modeIndex > 0 && _activator.IsJumpToShiftPresent && _activator.JumpToShift == 0)
                            {
                                var nextclayerBinding = _activator.GetXBBindingByLayer(0);

                                if (nextclayerBinding?.ActivatorXBBindingDictionary != null)
                                {
                                    if (nextclayerBinding.ActivatorXBBindingDictionary.HasSingle && nextclayerBinding.ActivatorXBBindingDictionary[ActivatorType.Single].JumpToShift == modeIndex)
                                    {
                                        resetVariablesActivator = true;

                                        if (nextclayerBinding.ActivatorXBBindingDictionary.HasLong || nextclayerBinding.ActivatorXBBindingDictionary.HasDouble || nextclayerBinding.ActivatorXBBindingDictionary.HasTriple)
                                        {
                                            resetHoldVariableForNextMode = true;
                                        }
                                    }
                                }
                            }
                        }

                        var jmpToLayerBytesList = new List<byte[]>();

                        // For each mask condition whose global button and jump-executed variable
                        // are valid, a seven-byte header is built carrying the button variable low
                        // byte first and, in its last two bytes, the byte length of the reset
                        // records that follow, so the header always matches what it wraps.
                        foreach (var maskItemCondition in maskItemConditions)
                        {
                            var maskItemGlobalVariable = maskItemCondition.VirtualGlobalButton;

                            if (maskItemGlobalVariable?.IsValid() == true &&
                                maskItemGlobalVariable?.JumpToLayerExecutedVirtualGlobalDigitalButton?.IsValid() == true)
                            {
                                var currentButtonVar = maskItemGlobalVariable.GetVirtualGlobalButtonIndex();
                                var jumpToLayerVar = maskItemGlobalVariable.JumpToLayerExecutedVirtualGlobalDigitalButton.VirtualGlobalButtonIndex;
                                // Each 12-byte reset record names the jump-executed variable
                                // twice, low byte first.
                                var resetTempDigitalButtonHoldUntilRelease = new List<byte[]>()
                                {
                                    new byte[] { 30, 0, 0, (byte)(jumpToLayerVar % 256), (byte)(jumpToLayerVar / 256), 5, 0, 90, 0, 0, (byte)(jumpToLayerVar % 256), (byte)(jumpToLayerVar / 256) }
                                };

                                // A double or triple activator at modeIndex 0 also resets its own
                                // double or triple executed variable, but only when the same
                                // activator type on the target layer has a virtual mapping that
                                // skips the layer jump and this one does not.
                                if (_activator.IsDoubleActivator || _activator.IsTripleActivator)
                                {
                                    if (modeIndex == 0 && _activator.JumpToShift > 0)
                                    {
                                        var nextLayerBinding = _activator.GetXBBindingByLayer(_activator.JumpToShift);

                                        if (nextLayerBinding != null)
                                        {
                                            var nextLayerActivator = nextLayerBinding.ActivatorXBBindingDictionary.TryGetValue(_activator.ActivatorType);

                                            if (nextLayerActivator != null && !_activator.IsVirtualMappingPresentSkipJumpToLayer && nextLayerActivator.IsVirtualMappingPresentSkipJumpToLayer)
                                            {
                                                uint activatorVar = 0;

                                                if (_activator.IsDoubleActivator &&
                                                    maskItemGlobalVariable.JumpToLayerExecutedDoubleActivatorVirtualGlobalDigitalButton?.IsValid() == true)
                                                {
                                                    activatorVar = maskItemGlobalVariable.JumpToLayerExecutedDoubleActivatorVirtualGlobalDigitalButton.VirtualGlobalButtonIndex;
                                                }

                                                if (_activator.IsTripleActivator &&
                                                    maskItemGlobalVariable.JumpToLayerExecutedTripleActivatorVirtualGlobalDigitalButton?.IsValid() == true)
                                                {
                                                    activatorVar = maskItemGlobalVariable.JumpToLayerExecutedTripleActivatorVirtualGlobalDigitalButton.VirtualGlobalButtonIndex;
                                                }

                                                // activatorVar stays 0 when the matching executed
                                                // variable is missing or invalid, and then no extra
                                                // record is added.
                                                if (activatorVar > 0)
                                                {
                                                    resetTempDigitalButtonHoldUntilRelease.Add(new byte[] { 30, 0, 0, (byte)(activatorVar % 256), (byte)(activatorVar / 256), 5, 0, 90, 0, 0, (byte)(activatorVar % 256), (byte)(activatorVar / 256) });
                                                }
                                            }
                                        }
                                    }
                                }

                                byte[] resetTempDigitalButtonHoldUntilReleaseResult =
                                        resetTempDigitalButtonHoldUntilRelease.SelectMany(bytes => bytes).ToArray();
                                jmpToLayerBytesList.Add(
                                    new byte[]
                                    {
                                        31,
                                        0,
                                        0,
                                        (byte)(currentButtonVar % 256), (byte)(currentButtonVar / 256),
                                        (byte)(resetTempDigitalButtonHoldUntilReleaseResult.Length % 256),
                                        (byte)(resetTempDigitalButtonHoldUntilReleaseResult.Length / 256),
                                    });
                                jmpToLayerBytesList.Add(resetTempDigitalButtonHoldUntilReleaseResult);
                            }
                        }

                        // The target is cast to a byte for the toggle record; the 0 to 19 range
                        // check above keeps the cast exact.
                        if (modeIndex == 0 && _activator.JumpToShift > 0)
                        {
                            if (_activator.GetCurrentShiftType() == ActivatorShiftType.Toggle)
                            {
                                //setting next mode variable to JumpToValue
                                jmpToLayerBytesList.Add(new byte[] { 206, 45, (byte)_activator.JumpToShift });
                            }
                            else
                            {
                                //reset next mode variable
                                jmpToLayerBytesList.Add(new byte[] { 150, 32, 0, 0, 201, 45, 32 });
                            }
                        }

                        // A 20-byte reset script whose third record embeds the target layer. Its
                        // length enters the wrapping header below, so changing this array also
                        // changes that header's length field.
                        var resetVariablesScriptBytes = new byte[]
                        {
                            150, 32, 0, 0,
                            202, 32, (byte)_activator.JumpToShift,
                            200, 1, 35, 8,
                            201, 2, 35,
                            201, 3, 32,
                            206, 4, 0
                        };

                        // These stay 0 and null unless the first mask condition offers a valid
                        // single-toggle executed variable; only then is the wrapped layout used.
                        uint resetVariablesActivatorCurrentVariableForNextMode = 0;
                        byte[] releaseDigitalButtonVariableForMaskActivatorsResult = null;
                        byte[] resetDigitalButtonVariableForMaskActivatorsResult = null;
                        bool resetDigitalButtonVariableForNextMode = resetHoldVariableForNextMode | resetVariablesActivatorNextModeSetVariable | HasFinalActionOnHoldForCurrentActivator;

                        // Requires a toggle reset, at least one cause needing the digital button
                        // reset, and at least one mask condition; only the first mask condition's
                        // variable is consulted.
                        if (resetVariablesActivator && resetDigitalButtonVariableForNextMode && maskItemConditions.Count > 0)
                        {
                            //here it uses masks locks, so only mask item locks for press will be resetted, and activator will be not active
                            if (maskItemConditions[0].VirtualGlobalButton.JumpToLayerExecutedSingleToggleActivatorVirtualGlobalDigitalButton?.IsValid() == true)
                            {
                                resetVariablesActivatorCurrentVariableForNextMode = maskItemConditions[0].VirtualGlobalButton.JumpToLayerExecutedSingleToggleActivatorVirtualGlobalDigitalButton.VirtualGlobalButtonIndex;
                            }

                            // A variable index of 0 is treated as absent, so no press or reset
                            // records are built and the plain layout is used.
                            if (resetVariablesActivatorCurrentVariableForNextMode > 0)
                            {
                                releaseDigitalButtonVariableForMaskActivatorsResult = CompileVirtualGlobalDigitalButtonReset(resetVariablesActivatorCurrentVariableForNextMode);
                                resetDigitalButtonVariableForMaskActivatorsResult = CompileVirtualGlobalDigitalButtonPress(resetVariablesActivatorCurrentVariableForNextMode);
                            }
                        }

                        // Layout: optional release record (omitted when long, double or triple
                        // activators exist), a seven-byte header, the press record, the reset
                        // script, a three-byte jump and the release record again. The header
                        // length spans press, script and jump; the jump length spans the trailing
                        // release record. Example: a 6-byte press record gives 20 + 6 + 3 = 29.
                        if (releaseDigitalButtonVariableForMaskActivatorsResult != null && resetDigitalButtonVariableForMaskActivatorsResult != null)
                        {
                            if (!HasFinalActionOnHoldForCurrentActivator)
                            {
                                jmpToLayerBytesList.Add(releaseDigitalButtonVariableForMaskActivatorsResult);
                            }
                            jmpToLayerBytesList.Add(new byte[]
                            {
                                30,
                                0,
                                0,
                                (byte)(resetVariablesActivatorCurrentVariableForNextMode % 256), (byte)(resetVariablesActivatorCurrentVariableForNextMode / 256),
                                (byte)((resetVariablesScriptBytes.Length + resetDigitalButtonVariableForMaskActivatorsResult.Length + 3) % 256),
                                (byte)((resetVariablesScriptBytes.Length + resetDigitalButtonVariableForMaskActivatorsResult.Length + 3) / 256),
                            });
                            jmpToLayerBytesList.Add(resetDigitalButtonVariableForMaskActivatorsResult);
                            jmpToLayerBytesList.Add(resetVariablesScriptBytes);
                            jmpToLayerBytesList.Add(new byte[]
                            {
                                6,
                                (byte)(releaseDigitalButtonVariableForMaskActivatorsResult.Length % 256),
                                (byte)(releaseDigitalButtonVariableForMaskActivatorsResult.Length / 256)
                            });
                            jmpToLayerBytesList.Add(releaseDigitalButtonVariableForMaskActivatorsResult);
                        }
                        else
                        {
                            // Without the mask variable the reset script is emitted unwrapped.
                            jmpToLayerBytesList.Add(resetVariablesScriptBytes);
                        }

                        // Hold shifts on other than start or release activators get reset records
                        // on release. Each mask condition with all four variables valid yields a
                        // header and a body of three executed-variable resets plus a 23-byte
                        // record whose target byte is 0 instead of JumpToShift.
                        if (_activator.GetCurrentShiftType() == ActivatorShiftType.Hold && !_activator.IsStartActivator && !_activator.IsReleaseActivator)
                        {
                            foreach (var maskItemCondition in maskItemConditions)
                            {
                                var maskItemGlobalVariable = maskItemCondition.VirtualGlobalButton;

                                if (maskItemGlobalVariable?.IsValid() == true &&
                                    maskItemGlobalVariable?.JumpToLayerExecutedVirtualGlobalDigitalButton?.IsValid() == true &&
                                    maskItemGlobalVariable?.JumpToLayerExecutedDoubleActivatorVirtualGlobalDigitalButton?.IsValid() == true &&
                                    maskItemGlobalVariable?.JumpToLayerExecutedTripleActivatorVirtualGlobalDigitalButton?.IsValid() == true)
                                {
                                    var currentButtonVar = maskItemGlobalVariable.GetVirtualGlobalButtonIndex();
                                    var jumpToLayerVar = maskItemGlobalVariable.JumpToLayerExecutedVirtualGlobalDigitalButton.VirtualGlobalButtonIndex;
                                    var jumpToLayerDoubleActivatorVar = maskItemGlobalVariable.JumpToLayerExecutedDoubleActivatorVirtualGlobalDigitalButton.VirtualGlobalButtonIndex;
                                    var jumpToLayerTripleActivatorVar = maskItemGlobalVariable.JumpToLayerExecutedTripleActivatorVirtualGlobalDigitalButton.VirtualGlobalButtonIndex;

                                    // The same header and body arrays go into the layer body, the
                                    // release script and the hold-reset list, so all three carry
                                    // identical records.
                                    var jmpToLayerVariablesToRestete = new List<byte[]>()
                                    {
                                        CompileVirtualGlobalDigitalButtonReset(jumpToLayerVar),
                                        CompileVirtualGlobalDigitalButtonReset(jumpToLayerDoubleActivatorVar),
                                        CompileVirtualGlobalDigitalButtonReset(jumpToLayerTripleActivatorVar),
                                        new byte[]
                                        {
                                            150, 32, 0, 0,
                                            201, 45, 32,
                                            202, 32, 0,
                                            200, 1, 35, 8,
                                            201, 2, 35,
                                            201, 3, 32,
                                            206, 4, 0
                                        }
                                    };

                                    byte[] jmpToLayerVariablesToResteByte = jmpToLayerVariablesToRestete.SelectMany(bytes => bytes).ToArray();

                                    var maskItemTempVariableBytes = new byte[]
                                    {
                                        30, 0, 0, (byte)(currentButtonVar % 256), (byte)(currentButtonVar / 256),
                                        (byte)(jmpToLayerVariablesToResteByte.Length % 256),
                                        (byte)(jmpToLayerVariablesToResteByte.Length / 256)
                                    };

                                    jmpToLayerBytesList.Add(maskItemTempVariableBytes);
                                    jmpToLayerBytesList.Add(jmpToLayerVariablesToResteByte);
                                    releaseTriggersList.Add(maskItemTempVariableBytes);
                                    releaseTriggersList.Add(jmpToLayerVariablesToResteByte);
                                    resetHoldJumpToLayerBytesList.Add(maskItemTempVariableBytes);
                                    resetHoldJumpToLayerBytesList.Add(jmpToLayerVariablesToResteByte);
                                }
                            }
                        }

                        // rumbleJumpTempBytes is the whole layer-jump body built so far; its
                        // length is what the mode compare and the delay loop's exit jump span.
                        byte[] rumbleJumpTempBytes = jmpToLayerBytesList.SelectMany(x => x).ToArray();

                        //setting jump task crosscompiler
                        var jumpToLayerCrossCompilingList = new List<byte[]>();

                        // DelayBerforeJump is used only when its checkbox is set and the value is
                        // positive. Without both toggle and turbo licenses the delay is dropped,
                        // the need reported, and the jump compiles without it.
                        bool needCrossCompiling = _activator.IsDelayBerforeJumpChecked;
                        int crosscompilingDely = _activator.DelayBerforeJump;

                        if (needCrossCompiling && crosscompilingDely > 0)
                        {
                            if (!licenseData.IsToggleFeatureUnlocked || !licenseData.IsTurboFeatureUnlocked)
                            {
                                needRapidFireFeature = true;
                                needCrossCompiling = false;
                                crosscompilingDely = 0;
                            }
                        }

                        if (needCrossCompiling && crosscompilingDely > 0)
                        {
                            // A non-hold shift, or any delay of 10 or less, becomes a plain pause.
                            // A longer delay on a hold shift becomes a counted loop using slots 33
                            // and 34, which also contains one record per valid mask variable.
                            if (_activator.GetCurrentShiftType() != ActivatorShiftType.Hold || _activator.DelayBerforeJump <= 10)
                            {
                                jumpToLayerCrossCompilingList.Add(CompilePauseDuration((uint)_activator.DelayBerforeJump));
                            }
                            else
                            {
                                // Slot 34 holds the loop counter and slot 33 the temporary value;
                                // the eight-byte initialization writes 1 into 33 and 0 into 34.
                                byte selfRedirectLoopCounter = 34;
                                byte temporaryPosition = 33;
                                jumpToLayerCrossCompilingList.Add(new byte[] { 150, temporaryPosition, 1, 0, 150, selfRedirectLoopCounter, 0, 0 });
                                // sizeBeforeEndCross is the size of that eight-byte
                                // initialization, the target of the backward jump below, so the
                                // initialization stays outside the repeated part.
                                var sizeBeforeEndCross = jumpToLayerCrossCompilingList.SelectMany(x => x).ToArray().Length;

                                foreach (var maskItemCondition in maskItemConditions)
                                {
                                    var maskItemGlobalVariable = maskItemCondition.VirtualGlobalButton;

                                    if (maskItemGlobalVariable?.IsValid() == true)
                                    {
                                        var currentButtonVar = maskItemGlobalVariable.GetVirtualGlobalButtonIndex();

                                        // Each valid mask variable adds an 11-byte record that
                                        // names the variable and writes 0 into slot 33.
                                        jumpToLayerCrossCompilingList.Add(
                                            new byte[]
                                            {
                                                30, 0, 0, (byte)(currentButtonVar % 256), (byte)(currentButtonVar / 256),
                                                4, 0, 150, temporaryPosition, 0, 0
                                            });
                                    }
                                }

                                // The 19-byte tail embeds DelayBerforeJump low byte first; a delay
                                // of 300 writes 44 and 1.
                                jumpToLayerCrossCompilingList.Add(
                                    new byte[]
                                    {
                                        174, temporaryPosition, 0, 0, 19, 0,
                                        152, selfRedirectLoopCounter, 10, 0,
                                        20, 10, 0,
                                        170, selfRedirectLoopCounter, (byte)(_activator.DelayBerforeJump % 256), (byte)(_activator.DelayBerforeJump / 256), 3, 0
                                    });

                                // Offset = 8 - (total + 3). Example: 8 bytes of initialization,
                                // one 11-byte mask record and the 19-byte tail give 38, so the
                                // offset is 8 - 41 = -33, stored as 223 and 255.
                                int tempOldLayerJumpSize = XBUtils.GetListRangeElementsTotalSize(ref jumpToLayerCrossCompilingList, 0, jumpToLayerCrossCompilingList.Count);
                                int WwayLayerJumpNewSize = sizeBeforeEndCross - (tempOldLayerJumpSize + 3);
                                byte WwayLayerJumpNewSizeLow = (byte)(WwayLayerJumpNewSize & 255);
                                byte WwayLayerJumpNewSizeHigh = (byte)((WwayLayerJumpNewSize >> 8) & 255);

                                //cycle check for press
                                jumpToLayerCrossCompilingList.Add(new byte[]
                                {
                                    6,
                                    WwayLayerJumpNewSizeLow,
                                    WwayLayerJumpNewSizeHigh
                                });

                                //cycle exit and delayed release condition
                                jumpToLayerCrossCompilingList.Add(new byte[] { 6, 3, 0, 6, (byte)(rumbleJumpTempBytes.Length % 256), (byte)(rumbleJumpTempBytes.Length / 256) });
                            }
                        }

                        // True exactly when a delay part was produced, plain or looped. It decides
                        // whether the delay bytes are placed between the compare and the body and
                        // whether they are counted in the length fields.
                        bool hasVariablesForResetAfterJump = jumpToLayerCrossCompilingList.Count > 0;

                        byte[] rumbleJumpTempCrosscompilerBytes = hasVariablesForResetAfterJump ? jumpToLayerCrossCompilingList.SelectMany(x => x).ToArray() : null;

                        // A five-byte compare on modeIndex whose length field spans the delay part
                        // and the body that follow it. Example: a 60-byte body and a 3-byte pause
                        // give 63, 0; without a delay only the 60 is stored.
                        byte[] ifEqualToNextModeValueJump = new byte[]
                        {
                            209,
                            1,
                            modeIndex,
                            (byte)(
                                hasVariablesForResetAfterJump ?
                                ((rumbleJumpTempBytes.Length + rumbleJumpTempCrosscompilerBytes.Length) % 256) :
                                (rumbleJumpTempBytes.Length % 256)
                            ),
                            (byte)(
                                hasVariablesForResetAfterJump ?
                                ((rumbleJumpTempBytes.Length + rumbleJumpTempCrosscompilerBytes.Length) / 256) :
                                (rumbleJumpTempBytes.Length / 256)
                            )
                        };

                        // With mask conditions, a header before the compare writes 0 into slot 34,
                        // adds an 11-byte record per jump-executed variable, and ends in a
                        // six-byte record whose length spans compare, delay and body: for a
                        // 60-byte body and 3-byte pause, 5 + 60 + 3 = 68.
                        bool resetMaskVariables = maskItemConditions.Count > 0;

                        var combinedBytesList = new List<byte[]>();

                        if (resetMaskVariables)
                        {
                            var maskItemVariablesList = new List<byte[]>();
                            maskItemVariablesList.Add(new byte[] { 150, 34, 0, 0 });

                            // Release activators of a mask also use slot 33: it is written with 0
                            // first, each variable gets a second record naming slot 33, and a
                            // ten-byte record naming slots 33 and 34 follows the loop.
                            if (isMask && _activator.IsReleaseActivator)
                            {
                                maskItemVariablesList.Add(new byte[] { 150, 33, 0, 0 });
                            }

                            foreach (var maskItemCondition in maskItemConditions)
                            {
                                var maskItemGlobalVariable = maskItemCondition.VirtualGlobalButton;

                                if (maskItemGlobalVariable?.JumpToLayerExecutedVirtualGlobalDigitalButton?.IsValid() == true)
                                {
                                    var jumpToLayerVar = maskItemGlobalVariable.JumpToLayerExecutedVirtualGlobalDigitalButton.VirtualGlobalButtonIndex;

                                    maskItemVariablesList.Add(
                                        new byte[]
                                        {
                                            31, 0, 0,
                                            (byte)(jumpToLayerVar % 256),
                                            (byte)(jumpToLayerVar / 256),
                                            4, 0, 152, 34, 1, 0
                                        }
                                    );

                                    if (isMask && _activator.IsReleaseActivator)
                                    {
                                        maskItemVariablesList.Add(
                                            new byte[]
                                            {
                                                30, 0, 0,
                                                (byte)(jumpToLayerVar % 256),
                                                (byte)(jumpToLayerVar / 256),
                                                4, 0, 152, 33, 1, 0
                                            }
                                        );
                                    }
                                }
                            }

                            if (isMask && _activator.IsReleaseActivator)
                            {
                                maskItemVariablesList.Add(new byte[] { 174, 33, 0, 0, 4, 0, 150, 34, 0, 0 });
                            }

                            if (hasVariablesForResetAfterJump)
                            {
                                maskItemVariablesList.Add
                                (
                                    new byte[]
                                    {
                                        170,
                                        34,
                                        1,
                                        0,
                                        (byte)((ifEqualToNextModeValueJump.Length + rumbleJumpTempBytes.Length + rumbleJumpTempCrosscompilerBytes.Length) % 256),
                                        (byte)((ifEqualToNextModeValueJump.Length + rumbleJumpTempBytes.Length + rumbleJumpTempCrosscompilerBytes.Length) / 256),
                                    }
                                );
                            }
                            else
                            {
                                maskItemVariablesList.Add
                                (
                                    new byte[]
                                    {
                                        170,
                                        34,
                                        1,
                                        0,
                                        (byte)((ifEqualToNextModeValueJump.Length + rumbleJumpTempBytes.Length) % 256),
                                        (byte)((ifEqualToNextModeValueJump.Length + rumbleJumpTempBytes.Length) / 256),
                                    }
                                );
                            }

                            byte[] maskItemVariablesListResult = maskItemVariablesList.SelectMany(x => x).ToArray();
                            combinedBytesList.Add(maskItemVariablesListResult);
                        }

                        // Order is mask header, compare, delay, body; the lengths stored in the
                        // earlier parts assume exactly this order.
                        combinedBytesList.Add(ifEqualToNextModeValueJump);

                        if (hasVariablesForResetAfterJump)
                        {
                            combinedBytesList.Add(rumbleJumpTempCrosscompilerBytes);
                        }

                        combinedBytesList.Add(rumbleJumpTempBytes);

                        byte[] rumbleJumpBytes = combinedBytesList.SelectMany(x => x).ToArray();

                        bytesList.Add(rumbleJumpBytes);
                        oneKeyMappingBytesList.Add(rumbleJumpBytes);

                        // With bAddFinalReturnByte false the press and one-key scripts end without
                        // the 0 terminator.
                        if (bAddFinalReturnByte)
                        {
                            bytesList.Add(finalTicksByte);
                            oneKeyMappingBytesList.Add(finalTicksByte);
                        }

                        // The release script resets the three executed variables for each mask
                        // condition with all four variables valid. For hold shifts the release
                        // list already holds the hold records added above, so both sets end up in
                        // it.
                        foreach (var maskItemCondition in maskItemConditions)
                        {
                            var maskItemGlobalVariable = maskItemCondition.VirtualGlobalButton;

                            if (maskItemGlobalVariable?.IsValid() == true &&
                                maskItemGlobalVariable?.JumpToLayerExecutedVirtualGlobalDigitalButton?.IsValid() == true &&
                                maskItemGlobalVariable.JumpToLayerExecutedDoubleActivatorVirtualGlobalDigitalButton?.IsValid() == true &&
                                maskItemGlobalVariable.JumpToLayerExecutedTripleActivatorVirtualGlobalDigitalButton?.IsValid() == true
                            )
                            {
                                var currentButtonVar = maskItemGlobalVariable.GetVirtualGlobalButtonIndex();
                                var jumpToLayerVar = maskItemGlobalVariable.JumpToLayerExecutedVirtualGlobalDigitalButton.VirtualGlobalButtonIndex;
                                var jumpToLayerDoubleActivatorVar = maskItemGlobalVariable.JumpToLayerExecutedDoubleActivatorVirtualGlobalDigitalButton.VirtualGlobalButtonIndex;
                                var jumpToLayerTripleActivatorVar = maskItemGlobalVariable.JumpToLayerExecutedTripleActivatorVirtualGlobalDigitalButton.VirtualGlobalButtonIndex;

                                var jmpToLayerVariablesToRestete = new List<byte[]>()
                                {
                                    CompileVirtualGlobalDigitalButtonReset(jumpToLayerVar),
                                    CompileVirtualGlobalDigitalButtonReset(jumpToLayerDoubleActivatorVar),
                                    CompileVirtualGlobalDigitalButtonReset(jumpToLayerTripleActivatorVar)
                                };

                                byte[] jmpToLayerVariablesToResteByte = jmpToLayerVariablesToRestete.SelectMany(bytes => bytes).ToArray();

                                releaseTriggersList.Add(
                                    new byte[]
                                    {
                                        30, 0, 0, (byte)(currentButtonVar % 256), (byte)(currentButtonVar / 256),
                                        (byte)(jmpToLayerVariablesToResteByte.Length % 256),
                                        (byte)(jmpToLayerVariablesToResteByte.Length / 256)
                                    }
                                );

                                releaseTriggersList.Add(jmpToLayerVariablesToResteByte);
                            }
                        }

                        // The release script always ends with the 0 terminator in this pass,
                        // whatever bAddFinalReturnByte says.
                        releaseTriggersList.Add(finalTicksByte);

                        _activatorCompiledPressMacroBytes = bytesList.SelectMany(bytes => bytes).ToArray();
                        _activatorCompiledReleaseMacroBytes = releaseTriggersList.SelectMany(bytes => bytes).ToArray();
                        _activatorCompiledOneKeyMappingBytes = oneKeyMappingBytesList.SelectMany(bytes => bytes).ToArray();

                        // The hold-reset cache is set only when hold records were built; otherwise
                        // it stays null from the reset at the top.
                        if (resetHoldJumpToLayerBytesList.Count > 0)
                        {
                            _activatorCompiledResetHoldJumpToLayerMappingBytes = resetHoldJumpToLayerBytesList.SelectMany(bytes => bytes).ToArray();
                        }

                        return true;
                    }
                    else
                    {
                        // Out-of-range, -1 or blocked jumps still return true, with a two-byte
                        // terminator whose second byte is 255 for start and release activators and
                        // 0 otherwise.
                        byte[] finalBytes = new byte[] { 255, 0 };

                        if (_activator.IsStartActivator || _activator.IsReleaseActivator)
                        {
                            finalBytes[1] = 255;
                        }

                        bytesList.Add(finalBytes);
                        oneKeyMappingBytesList.Add(finalBytes);
                        releaseTriggersList.Add(finalTicksByte);

                        _activatorCompiledPressMacroBytes = bytesList.SelectMany(bytes => bytes).ToArray();
                        _activatorCompiledReleaseMacroBytes = releaseTriggersList.SelectMany(bytes => bytes).ToArray();
                        _activatorCompiledOneKeyMappingBytes = oneKeyMappingBytesList.SelectMany(bytes => bytes).ToArray();

                        return true;
                    }
                }

                // A repeating sequence starts with a loop-counter record.
                // positionToReplaceLoopCounterJump then holds the chunk index right after it,
                // where the repeat body is measured from and where the first break jump is
                // inserted; an empty counter record leaves the index at 0.
                if (repeatCount > 1)
                {
                    byte[] loopCounterBytes = CompileRepeatSetLoopCounter((uint)repeatCount);

                    if (loopCounterBytes.Length > 0)
                    {
                        bytesList.Add(loopCounterBytes);
                        positionToReplaceLoopCounterJump = bytesList.Count;
                    }
                }

                //process mapping separately
                if (_activator.MacroSequence.Count == 0)
                {
                    // A KeyScanCodeV2 mapping other than NoInheritance is compiled here unless
                    // MappedKeyBytes is 0 or 85, the two values excluded throughout this method.
                    // One of four kinds is chosen in order: analog mouse, virtual gyro, virtual
                    // gamepad, or keyboard and digital mouse.
                    if (_activator.MappedKey is KeyScanCodeV2 buttonWithScanCode &&
                        buttonWithScanCode != KeyScanCodeV2.NoInheritance &&
                        _activator.MappedKeyBytes != 0 && _activator.MappedKeyBytes != 85)
                    {
                        //start processing runtime button with map key
                        //+++ analog mouse bytes
                        if (KeyScanCodeV2.IsMappedKeyByteMouseAnalog(_activator.MappedKeyBytes))
                        {
                            // Analog mouse: an analog trigger on a controller with analog triggers
                            // follows the trigger's curve, while every other source goes through
                            // the digital mouse compiler with sensitivity, deflection,
                            // acceleration and wheel values.
                            byte[] analogMouseDataBytes;

                            if (controllerAnalogTriggersPresent &&
                                (_activator.GamepadButton == GamepadButton.BTN_LEFT_TRIGGER ||
                                 _activator.GamepadButton == GamepadButton.BTN_RIGHT_TRIGGER))
                            {
                                // The trigger curve starts from the default deflection curve and
                                // is reshaped only when RightDeadZone is between 1 and 32768:
                                // travel Low maps to 0, and the other three points sit at
                                // RightDeadZone with output 32768. Example: Low 2000 and
                                // RightDeadZone 30000 give 0 at 2000 and 32768 from 30000.
                                JALRALIA_GAMEPAD_STICK_DEFLECTION triggersCurve = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
                                XBUtils.SetStickCurveDeflectionDefault(ref triggersCurve);

                                // Only the first controller's bitmask is used, cast to UInt16, so
                                // other controllers in the list do not affect the analog mouse
                                // bytes.
                                UInt16 realBitmask = (UInt16)controllerBitmaskList[0];

                                var currentCollection = _activator.HostDictionary?.HostXBBinding?.HostCollection?.SubConfigData?.MainXBBindingCollection;

                                if (currentCollection != null)
                                {
                                    UInt16 triggersHoldFrom = 0;
                                    UInt16 triggersMarter = 0;

                                    if (_activator.GamepadButton == GamepadButton.BTN_LEFT_TRIGGER)
                                    {
                                        triggersHoldFrom = currentCollection.LeftTrigger.Low;
                                        triggersMarter = currentCollection.LeftTrigger.RightDeadZone;
                                    }

                                    if (_activator.GamepadButton == GamepadButton.BTN_RIGHT_TRIGGER)
                                    {
                                        triggersHoldFrom = currentCollection.RightTrigger.Low;
                                        triggersMarter = currentCollection.RightTrigger.RightDeadZone;
                                    }

                                    // Outside 1 to 32768, or without a collection, the default
                                    // curve is kept unchanged.
                                    if (triggersMarter > 0 && triggersMarter <= 32768)
                                    {
                                        triggersCurve.HorizontalPoint[0].TravelDistance = triggersHoldFrom;
                                        triggersCurve.HorizontalPoint[0].NewValue = 0;
                                        triggersCurve.HorizontalPoint[1].TravelDistance = triggersMarter;
                                        triggersCurve.HorizontalPoint[1].NewValue = 32768;
                                        triggersCurve.HorizontalPoint[2].TravelDistance = triggersMarter;
                                        triggersCurve.HorizontalPoint[2].NewValue = 32768;
                                        triggersCurve.HorizontalPoint[3].TravelDistance = triggersMarter;
                                        triggersCurve.HorizontalPoint[3].NewValue = 32768;
                                    }
                                }

                                //prepaing token
                                var curveCpp = PrepareDeflectionPointsForCompiler(ref triggersCurve, false, 0);

                                analogMouseDataBytes = CompileMouseAnalogBytes(
                                    realBitmask,
                                    false,
                                    ref curveCpp,
                                    additionalStickNativeMode,
                                    performance,
                                    (byte)mouseData.MouseSensitivity,
                                    (byte)mouseData.WheelDeflection,
                                    REWASD_CURVE_TYPE.XBEliteCurveParabolic,
                                    0,
                                    0);
                            }
                            else
                            {
                                analogMouseDataBytes = CompileMouseDigitalBytes(ref maskItemConditions,
                                        ref controllerTypeList,
                                        ref controllerBitmaskList,
                                        (byte)mouseData.MouseSensitivity,
                                        (byte)mouseData.MouseDeflection,
                                        (byte)mouseData.MouseAcceleration,
                                        (byte)mouseData.WheelDeflection,
                                        REWASD_CURVE_TYPE.XBEliteCurveParabolic);
                            }

                            // A null result adds nothing to the press script. For a wheel the
                            // one-key script gets a six-byte record instead of the mouse bytes.
                            if (analogMouseDataBytes != null)
                            {
                                bytesList.Add(analogMouseDataBytes);

                                if (buttonWithScanCode.IsMouseWheel)
                                {
                                    // The fifth byte is MappedKeyBytes - 240 + 66; a mapped byte
                                    // of 250 gives 76.
                                    byte wheelClearBit = (byte)(_activator.MappedKeyBytes - 240 + 66);
                                    oneKeyMappingBytesList.Add(new byte[]
                                    {
                                        150,
                                        79,
                                        120,
                                        0,
                                        wheelClearBit,
                                        79,
                                    });
                                }
                            }
                        }
                        //--- analog mouse bytes
                        //+++ virtual gyro bytes
                        else if (KeyScanCodeV2.IsMappedKeyByteVirtualGyro(_activator.MappedKeyBytes))
                        {
                            // Virtual gyro: when FindVirtualGyroCommandByKeyScanCode returns 0
                            // nothing is emitted for this mapping.
                            var command = FindVirtualGyroCommandByKeyScanCode(buttonWithScanCode);

                            if (command != 0)
                            {
                                byte[] gyroCommandBytes;
                                // Any of the three plus directions selects GYRO_PITCH_PLUS and
                                // every other direction GYRO_PITCH_MINUS, whichever axis the key
                                // names; only the digital template receives this value, while
                                // command carries the axis.
                                var globalVirtualStickCommand = buttonWithScanCode == KeyScanCodeV2.VirtualGyroPitchPlus || buttonWithScanCode == KeyScanCodeV2.VirtualGyroRollPlus || buttonWithScanCode == KeyScanCodeV2.VirtualGyroYawPlus ? VirtualGlobalAnalogButtonEnum.GYRO_PITCH_PLUS : VirtualGlobalAnalogButtonEnum.GYRO_PITCH_MINUS;

                                // Analog triggers reuse the curve reshaping from the mouse case
                                // and pass register 3 for the left trigger and 4 for the right.
                                if (controllerAnalogTriggersPresent &&
                                    (_activator.GamepadButton == GamepadButton.BTN_LEFT_TRIGGER ||
                                     _activator.GamepadButton == GamepadButton.BTN_RIGHT_TRIGGER))
                                {
                                    UInt16 realBitmask = (UInt16)controllerBitmaskList[0];
                                    byte templeTriggerRegister = 0;
                                    UInt16 leftTriggerHoldFrom = 0;
                                    UInt16 leftTriggerMarter = 0;
                                    JALRALIA_GAMEPAD_STICK_DEFLECTION triggersCurve = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
                                    XBUtils.SetStickCurveDeflectionDefault(ref triggersCurve);

                                    var currentCollection = _activator.HostDictionary?.HostXBBinding?.HostCollection?.SubConfigData?.MainXBBindingCollection;

                                    if (currentCollection != null)
                                    {
                                        if (_activator.GamepadButton == GamepadButton.BTN_LEFT_TRIGGER)
                                        {
                                            leftTriggerHoldFrom = currentCollection.LeftTrigger.Low;
                                            leftTriggerMarter = currentCollection.LeftTrigger.RightDeadZone;
                                        }

                                        if (_activator.GamepadButton == GamepadButton.BTN_RIGHT_TRIGGER)
                                        {
                                            leftTriggerHoldFrom = currentCollection.RightTrigger.Low;
                                            leftTriggerMarter = currentCollection.RightTrigger.RightDeadZone;
                                        }

                                        if (leftTriggerMarter > 0 && leftTriggerMarter <= 32768)
                                        {
                                            triggersCurve.HorizontalPoint[0].TravelDistance = leftTriggerHoldFrom;
                                            triggersCurve.HorizontalPoint[0].NewValue = 0;
                                            triggersCurve.HorizontalPoint[1].TravelDistance = leftTriggerMarter;
                                            triggersCurve.HorizontalPoint[1].NewValue = 32768;
                                            triggersCurve.HorizontalPoint[2].TravelDistance = leftTriggerMarter;
                                            triggersCurve.HorizontalPoint[2].NewValue = 32768;
                                            triggersCurve.HorizontalPoint[3].TravelDistance = leftTriggerMarter;
                                            triggersCurve.HorizontalPoint[3].NewValue = 32768;
                                        }
                                    }

                                    //prepaing token
                                    var curveCpp = PrepareDeflectionPointsForCompiler(ref triggersCurve, false, 0);

                                    if (_activator.GamepadButton == GamepadButton.BTN_LEFT_TRIGGER)
                                    {
                                        templeTriggerRegister = 3;
                                    }

                                    if (_activator.GamepadButton == GamepadButton.BTN_RIGHT_TRIGGER)
                                    {
                                        templeTriggerRegister = 4;
                                    }

                                    gyroCommandBytes = MacroCompiler.VirtualGyroAnalogDirectionPress(
                                         _activator.GamepadButton,
                                         realBitmask,
                                         false,
                                         command,
                                         false,
                                         ref curveCpp,
                                         maxDeflectionData,
                                         templeTriggerRegister,
                                         modeIndex,
                                         additionalStickNativeMode,
                                         performance,
                                         breakOnShiftChange);
                                }
                                else
                                {
                                    // Other sources use the mask-aware digital template with the
                                    // virtual gyro settings from virtualDeviceSettings.
                                    gyroCommandBytes = MacroCompiler.VirtualGyroDigitalTemplateWithMask(ref maskItemConditions, ref controllerTypeList, ref controllerBitmaskList, maxDeflectionData, virtualDeviceSettings.VirtualGyro, globalVirtualStickCommand, performance, command, breakOnShiftChange, modeIndex);
                                }

                                if (gyroCommandBytes != null)
                                {
                                    bytesList.Add(gyroCommandBytes);
                                    // The one-key script for a gyro mapping is a single 255 byte
                                    // rather than the gyro bytes, and nothing is added when the
                                    // gyro bytes are null.
                                    oneKeyMappingBytesList.Add(new byte[] { 255 });
                                }
                            }
                        }
                        //--- virtual gyro bytes
                        //+++ virtual gamepad bytes
                        else if (KeyScanCodeV2.IsMappedVirtualGamepad(_activator.MappedKeyBytes))
                        {
                            // Virtual gamepad: MappedKeyBytes is turned back into a key scan code
                            // and then into the gamepad button it stands for; NoMap stops here
                            // with nothing added.
                            KeyScanCodeV2 keyScanCode = KeyScanCodeV2.GetKeyScanCodeByIndex(_activator.MappedKeyBytes);

                            if (keyScanCode != KeyScanCodeV2.NoMap)
                            {
                                GamepadButton originGamepadButton = KeyScanCodeV2.FindGamepadButtonByKeyScanCode(keyScanCode);

                                //start: VirtualGamepadTouchpad
                                if (originGamepadButton.IsAnyVirtualTouchpad())
                                {
                                    //single finger touch press
                                    if (originGamepadButton.IsTouchpadOneFingerTouch() || originGamepadButton.IsTouchpadTwoFingersTouch())
                                    {
                                        // Touchpad touches: press in both scripts, then a one-key
                                        // pause and release. A null press returns false; the
                                        // caches were cleared at the top, and the chunks built so
                                        // far are dropped.
                                        byte[] mappingBytes = originGamepadButton.IsTouchpadTwoFingersTouch() ? MacroCompiler.CompileVirtualGamepadTouchpadTwoFingersPress() : MacroCompiler.CompileVirtualGamepadTouchpadOneFingerPress(originGamepadButton);

                                        if (mappingBytes == null)
                                        {
                                            return false;
                                        }

                                        bytesList.Add(mappingBytes);
                                        oneKeyMappingBytesList.Add(mappingBytes);

                                        // The one-key pause is 20 when oneKeyCustomPauseOnRelease
                                        // is set and 10 otherwise; start and release activators
                                        // always get 20.
                                        var timingRelease = oneKeyCustomPauseOnRelease ? (byte)20 : (byte)10;
                                        byte[] Custom20MsPauseInOneKeyMode = CompilePauseDuration(timingRelease);

                                        if (_activator.IsStartActivator || _activator.IsReleaseActivator)
                                        {
                                            Custom20MsPauseInOneKeyMode = CompilePauseDuration((byte)20);
                                        }

                                        oneKeyMappingBytesList.Add(Custom20MsPauseInOneKeyMode);

                                        byte[] finalBytes = MacroCompiler.CompileVirtualGamepadTouchpadTwoFingersRelease();
                                        oneKeyMappingBytesList.Add(finalBytes);

                                        // Plain mappings put the touch into
                                        // downGamepadButtonsListForCurveReset, which is later
                                        // passed to CompileLoopGoto.
                                        if (!isTurboFlag && !isToggleFlag)
                                        {
                                            var mappedUserGamepadButton = GamepadButtonDescription.FindGamepadButtonDescriptionByGamepadButton(originGamepadButton);
                                            downGamepadButtonsListForCurveReset.Add(new MacroGamepadBinding(mappedUserGamepadButton, MacroKeyType.Down));
                                        }
                                    }

                                    //touchpad swipe
                                    else if (originGamepadButton.IsTouchpadOneFingerSwipe() || originGamepadButton.IsTouchpadTwoFingersSwipe() || originGamepadButton.IsTouchpadZoom())
                                    {
                                        // Swipes and zoom use a fixed duration of 250 with the
                                        // hold flag off and share the one-key pause and release
                                        // pattern of touches.
                                        byte[] mappingBytes = null;

                                        if (originGamepadButton.IsTouchpadOneFingerSwipe())
                                        {
                                            mappingBytes = MacroCompiler.CompileVirtualGamepadTouchpadSwipeOneFinger(false, ref maskItemConditions, ref controllerTypeList, ref controllerBitmaskList, originGamepadButton, (ulong)250);
                                        }
                                        else if (originGamepadButton.IsTouchpadTwoFingersSwipe())
                                        {
                                            mappingBytes = MacroCompiler.CompileVirtualGamepadTouchpadSwipeTwoFingers(false, ref maskItemConditions, ref controllerTypeList, ref controllerBitmaskList, originGamepadButton, (ulong)250);
                                        }
                                        else if (originGamepadButton.IsTouchpadZoom())
                                        {
                                            mappingBytes = MacroCompiler.CompileVirtualGamepadTouchpadZoom(false, ref maskItemConditions, ref controllerTypeList, ref controllerBitmaskList, originGamepadButton, (ulong)250);
                                        }

                                        bytesList.Add(mappingBytes);
                                        oneKeyMappingBytesList.Add(mappingBytes);

                                        var timingRelease = oneKeyCustomPauseOnRelease ? (byte)20 : (byte)10;
                                        byte[] Custom20MsPauseInOneKeyMode = CompilePauseDuration(timingRelease);

                                        if (_activator.IsStartActivator || _activator.IsReleaseActivator)
                                        {
                                            Custom20MsPauseInOneKeyMode = CompilePauseDuration((byte)20);
                                        }

                                        oneKeyMappingBytesList.Add(Custom20MsPauseInOneKeyMode);

                                        byte[] reseBytes = MacroCompiler.CompileVirtualGamepadTouchpadTwoFingersRelease();
                                        oneKeyMappingBytesList.Add(reseBytes);
                                    }
                                    //we need to press no buttons in other cases
                                }
                                //--- VirtualGamepadTouchpad
                                else
                                {
                                    //start: analog trigger to virtual stick or trigger
                                    if (controllerAnalogTriggersPresent &&
                                        (_activator.GamepadButton == GamepadButton.BTN_LEFT_TRIGGER ||
                                         _activator.GamepadButton == GamepadButton.BTN_RIGHT_TRIGGER) &&
                                        (originGamepadButton == GamepadButton.BTN_LEFT_TRIGGER ||
                                         originGamepadButton == GamepadButton.BTN_RIGHT_TRIGGER ||
                                         originGamepadButton.IsAnyStickDirection()) &&
                                        _activator.IsSingleActivator && !isToggleFlag && !isTurboFlag)
                                    {
                                        // Analog trigger to virtual stick or trigger: only a plain
                                        // single activator on a controller with analog triggers,
                                        // mapping either trigger onto a trigger or a stick
                                        // direction.
                                        UInt16 realBitmask = (UInt16)controllerBitmaskList[0];
                                        byte triggerActiveVariable = 0;
                                        byte virtualStickCounter = 0;
                                        byte templeTriggerRegister = 0;
                                        bool isNegative = false;
                                        byte[] pressBytes = null;
                                        byte[] releaseBytes = null;
                                        //start analog curve

                                        bool useCurveDeflection = false;

                                        // Same curve reshaping as above, but useCurveDeflection
                                        // records whether it happened, because the trigger-output
                                        // path passes the raw Low and RightDeadZone values instead
                                        // of the prepared curve.
                                        UInt16 leftTriggerHoldFrom = 0;
                                        UInt16 leftTriggerMarter = 0;
                                        JALRALIA_GAMEPAD_STICK_DEFLECTION triggersCurve = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
                                        XBUtils.SetStickCurveDeflectionDefault(ref triggersCurve);

                                        var currentCollection = _activator.HostDictionary?.HostXBBinding?.HostCollection?.SubConfigData?.MainXBBindingCollection;

                                        if (currentCollection != null)
                                        {
                                            if (_activator.GamepadButton == GamepadButton.BTN_LEFT_TRIGGER)
                                            {
                                                leftTriggerHoldFrom = currentCollection.LeftTrigger.Low;
                                                leftTriggerMarter = currentCollection.LeftTrigger.RightDeadZone;
                                            }

                                            if (_activator.GamepadButton == GamepadButton.BTN_RIGHT_TRIGGER)
                                            {
                                                leftTriggerHoldFrom = currentCollection.RightTrigger.Low;
                                                leftTriggerMarter = currentCollection.RightTrigger.RightDeadZone;
                                            }

                                            if (leftTriggerMarter > 0 && leftTriggerMarter <= 32768)
                                            {
                                                useCurveDeflection = true;

                                                triggersCurve.HorizontalPoint[0].TravelDistance = leftTriggerHoldFrom;
                                                triggersCurve.HorizontalPoint[0].NewValue = 0;
                                                triggersCurve.HorizontalPoint[1].TravelDistance = leftTriggerMarter;
                                                triggersCurve.HorizontalPoint[1].NewValue = 32768;
                                                triggersCurve.HorizontalPoint[2].TravelDistance = leftTriggerMarter;
                                                triggersCurve.HorizontalPoint[2].NewValue = 32768;
                                                triggersCurve.HorizontalPoint[3].TravelDistance = leftTriggerMarter;
                                                triggersCurve.HorizontalPoint[3].NewValue = 32768;
                                            }
                                        }

                                        //prepaing token
                                        var curveCpp = PrepareDeflectionPointsForCompiler(ref triggersCurve, false, 0);
                                        //end analog curve

                                        if (_activator.GamepadButton == GamepadButton.BTN_LEFT_TRIGGER)
                                        {
                                            // Both triggers use active variable 36; only the
                                            // register differs, 3 for left and 4 for right, as in
                                            // the other trigger branches.
                                            templeTriggerRegister = 3;
                                            triggerActiveVariable = 36;
                                        }

                                        if (_activator.GamepadButton == GamepadButton.BTN_RIGHT_TRIGGER)
                                        {
                                            templeTriggerRegister = 4;
                                            triggerActiveVariable = 36;
                                        }

                                        // Stick-direction outputs are compiled with the prepared
                                        // curve; trigger outputs go to the digital branch below.
                                        if (originGamepadButton.IsAnyStickDirection())
                                        {
                                            if (IsVirtualGlobalAnalogEnumValid(originGamepadButton, false))
                                            {
                                                var globalVirtualStickCommand = GetVirtualGlobalAnalogEnum(originGamepadButton, false);

                                                // virtualStickCounter selects the axis: left
                                                // vertical 131, left horizontal 130, right vertical
                                                // 133, right horizontal 132. Left and down
                                                // directions set isNegative. It stays 0 for any
                                                // other key, and then nothing is compiled.
                                                if (Equals(keyScanCode, KeyScanCodeV2.GamepadButtonLeftStickUp) ||
                                                    Equals(keyScanCode, KeyScanCodeV2.GamepadButtonLeftStickDown))
                                                {
                                                    virtualStickCounter = 131;
                                                }

                                                if (Equals(keyScanCode, KeyScanCodeV2.GamepadButtonLeftStickLeft) ||
                                                    Equals(keyScanCode, KeyScanCodeV2.GamepadButtonLeftStickRight))
                                                {
                                                    virtualStickCounter = 130;
                                                }

                                                if (Equals(keyScanCode, KeyScanCodeV2.GamepadButtonLeftStickLeft) ||
                                                    Equals(keyScanCode, KeyScanCodeV2.GamepadButtonLeftStickDown))
                                                {
                                                    isNegative = true;
                                                }

                                                if (Equals(keyScanCode, KeyScanCodeV2.GamepadButtonRightStickUp) ||
                                                    Equals(keyScanCode, KeyScanCodeV2.GamepadButtonRightStickDown))
                                                {
                                                    virtualStickCounter = 133;
                                                }

                                                if (Equals(keyScanCode, KeyScanCodeV2.GamepadButtonRightStickLeft) ||
                                                    Equals(keyScanCode, KeyScanCodeV2.GamepadButtonRightStickRight))
                                                {
                                                    virtualStickCounter = 132;
                                                }

                                                if (Equals(keyScanCode, KeyScanCodeV2.GamepadButtonRightStickLeft) ||
                                                    Equals(keyScanCode, KeyScanCodeV2.GamepadButtonRightStickDown))
                                                {
                                                    isNegative = true;
                                                }

                                                if (triggerActiveVariable != 0 && virtualStickCounter != 0)
                                                {
                                                    // Both axis variables come from the same counter and
                                                    // trigger index, so the press and release records
                                                    // name matching variables.
                                                    byte varGlobalAxis =
                                                        MacroCompiler.GetVarGlobalVirtualStickRelativeAxisByCommand(
                                                            (REWASD_MACRO_COMMAND)virtualStickCounter,
                                                            GetTriggerIndex(_activator.GamepadButton));

                                                    byte varLocalAxis =
                                                        MacroCompiler.GetVarLocalVirtualStickRelativeAxisByCommand(
                                                            (REWASD_MACRO_COMMAND)virtualStickCounter,
                                                            GetTriggerIndex(_activator.GamepadButton));

                                                    pressBytes =
                                                        MacroCompiler.VirtualDirectionPress(
                                                                _activator.GamepadButton,
                                                                realBitmask,
                                                                false,
                                                                virtualStickCounter,
                                                                isNegative,
                                                                GetTriggerIndex(_activator.GamepadButton),
                                                                varGlobalAxis,
                                                                varLocalAxis,
                                                                ref curveCpp,
                                                                templeTriggerRegister,
                                                                modeIndex,
                                                                additionalStickNativeMode,
                                                                performance);

                                                    releaseBytes =
                                                        MacroCompiler.VirtualDirectionRelease(
                                                            virtualStickCounter,
                                                            GetTriggerIndex(_activator.GamepadButton),
                                                            varGlobalAxis,
                                                            varLocalAxis,
                                                            templeTriggerRegister);

                                                    // Deflection comes from the stick settings and is
                                                    // capped at 32767.
                                                    int deflectionValue = 32767;

                                                    if (virtualDeviceSettings != null)
                                                    {
                                                        if (originGamepadButton.IsLeftStickDirection())
                                                        {
                                                            deflectionValue = (int)(virtualDeviceSettings.VirtualLeftStick.MaxDeflection);
                                                        }

                                                        if (originGamepadButton.IsRightStickDirection())
                                                        {
                                                            deflectionValue = (int)(virtualDeviceSettings.VirtualRightStick.MaxDeflection);
                                                        }

                                                        if (deflectionValue >= 32768)
                                                        {
                                                            deflectionValue = 32767;
                                                        }
                                                    }

                                                    // Positive directions use deflection - 1 and
                                                    // negative ones -deflection. Example: MaxDeflection
                                                    // 40000 is capped to 32767, giving 32766 for a
                                                    // positive direction and -32767 for a negative one.
                                                    int key = deflectionValue - 1;

                                                    //subract for negative values
                                                    if (!IsVirtualStickCommandPositive(globalVirtualStickCommand))
                                                    {
                                                        key = 0 - deflectionValue;
                                                    }

                                                    // The one-key script does not use the trigger curve:
                                                    // it sets the stick direction absolutely, pauses 10
                                                    // or 20, and sets the direction back to 0.
                                                    byte[] pressBytesForTempMapping =
                                                            MacroCompiler.CompileVirtualGamepadStickAbsoluteDirection(
                                                                globalVirtualStickCommand,
                                                                key);

                                                    if (pressBytesForTempMapping != null)
                                                    {
                                                        oneKeyMappingBytesList.Add(pressBytesForTempMapping);
                                                    }

                                                    var timingRelease = oneKeyCustomPauseOnRelease ? (byte)20 : (byte)10;
                                                    byte[] Custom20MsPauseInOneKeyMode = CompilePauseDuration(timingRelease);

                                                    oneKeyMappingBytesList.Add(Custom20MsPauseInOneKeyMode);

                                                    byte[] releaseBytesForTempMapping =
                                                            MacroCompiler.CompileVirtualGamepadStickAbsoluteDirection(
                                                                globalVirtualStickCommand,
                                                                0);

                                                    if (releaseBytesForTempMapping != null)
                                                    {
                                                        oneKeyMappingBytesList.Add(releaseBytesForTempMapping);
                                                    }
                                                }
                                            }
                                        }
                                        else if (IsVirtualGamepadDigitalButtonValid(originGamepadButton, controllerProfile.VirtualType))
                                        {
                                            // For digital outputs only the two triggers set
                                            // virtualStickCounter to 128; any other button leaves
                                            // it 0, so this branch adds nothing for it.
                                            byte gamepadDigitalButton = GetVirtualGamepadDigitalButton(originGamepadButton, 1);

                                            if (originGamepadButton == GamepadButton.BTN_LEFT_TRIGGER ||
                                                originGamepadButton == GamepadButton.BTN_RIGHT_TRIGGER)
                                            {
                                                virtualStickCounter = 128;
                                            }

                                            if (triggerActiveVariable != 0 && virtualStickCounter != 0)
                                            {
                                                pressBytes =
                                                    MacroCompiler.VirtualTriggerPressWithMask(
                                                        realBitmask,
                                                        ref maskItemConditions,
                                                        ref controllerTypeList,
                                                        ref controllerBitmaskList,
                                                        triggerActiveVariable,
                                                        GetTriggerIndex(_activator.GamepadButton),
                                                        virtualStickCounter,
                                                        GetTriggerIndex(originGamepadButton),
                                                        templeTriggerRegister,
                                                        performance,
                                                        useCurveDeflection,
                                                        leftTriggerHoldFrom,
                                                        leftTriggerMarter);

                                                releaseBytes =
                                                    MacroCompiler.VirtualTriggerRelease(
                                                        virtualStickCounter,
                                                        GetTriggerIndex(originGamepadButton),
                                                        templeTriggerRegister);

                                                byte[] pressBytesForTempMapping = MacroCompiler.CompileVirtualGamepadButtonDown(gamepadDigitalButton, 32768);
                                                oneKeyMappingBytesList.Add(pressBytesForTempMapping);

                                                var timingRelease = oneKeyCustomPauseOnRelease ? (byte)20 : (byte)10;
                                                byte[] Custom20MsPauseInOneKeyMode = CompilePauseDuration(timingRelease);

                                                oneKeyMappingBytesList.Add(Custom20MsPauseInOneKeyMode);

                                                // A 14-byte release record built inline with the
                                                // register, the counter, the output trigger index
                                                // minus one and the digital button.
                                                byte[] releaseBytesForTempMapping = new byte[] { 150, templeTriggerRegister, 0, 0, virtualStickCounter, 0, 128, templeTriggerRegister, (byte)(GetTriggerIndex(originGamepadButton) - 1),
                                                    91, 0, 128, gamepadDigitalButton, 0 };
                                                oneKeyMappingBytesList.Add(releaseBytesForTempMapping);
                                            }
                                        }

                                        // Press goes to the press script and release to the
                                        // release script only when both were built.
                                        if (triggerActiveVariable != 0 && virtualStickCounter != 0 && pressBytes != null && releaseBytes != null)
                                        {
                                            bytesList.Add(pressBytes);
                                            releaseTriggersList.Add(releaseBytes);
                                        }
                                    }
                                    ///DS3 support
                                    else if (isVirtualDS3Profile && controllerTypeList[0].IsSonyDS3() &&
                                        _activator.GamepadButton.IsDS3AnalogButton() && originGamepadButton == _activator.GamepadButton && _activator.IsSingleActivator && !isToggleFlag && !isTurboFlag)
                                    {
                                        // DS3 path: virtual DS3 profile, first controller a DS3,
                                        // and an analog button mapped onto itself on a plain
                                        // single activator. It uses fixed variable 36, counter 128
                                        // and register 3, with a one-key press, pause and inline
                                        // release like the trigger branch.
                                        UInt16 realBitmask = (UInt16)controllerBitmaskList[0];
                                        byte[] pressBytes = null;
                                        byte[] releaseBytes = null;

                                        if (IsVirtualGamepadDigitalButtonValid(originGamepadButton, controllerProfile.VirtualType))
                                        {
                                            byte gamepadDigitalButton = GetVirtualGamepadDigitalButton(originGamepadButton, 1);
                                            pressBytes = MacroCompiler.VirtualDS3PressWithMask(
                                                realBitmask,
                                                ref maskItemConditions,
                                                ref controllerTypeList,
                                                ref controllerBitmaskList,
                                                36,
                                                GetTriggerIndex(_activator.GamepadButton),
                                                128,
                                                GetTriggerIndex(originGamepadButton),
                                                3,
                                                performance);

                                            releaseBytes =
                                                MacroCompiler.VirtualDS3Release(
                                                    128,
                                                    GetTriggerIndex(originGamepadButton),
                                                    3);

                                            byte[] pressBytesForTempMapping = MacroCompiler.CompileVirtualGamepadButtonDown(gamepadDigitalButton, 32768);
                                            oneKeyMappingBytesList.Add(pressBytesForTempMapping);

                                            var timingRelease = oneKeyCustomPauseOnRelease ? (byte)20 : (byte)10;
                                            byte[] Custom20MsPauseInOneKeyMode = CompilePauseDuration(timingRelease);

                                            oneKeyMappingBytesList.Add(Custom20MsPauseInOneKeyMode);

                                            //ds3 safety L2 check
                                            byte[] releaseBytesForTempMapping = new byte[] { 150,
                                                    3,
                                                    0,
                                                    0,
                                                    128,
                                                    0,
                                                    128,
                                                    3,
                                                    (byte)(GetTriggerIndex(originGamepadButton) - 1),
                                                    91,
                                                    0,
                                                    128,
                                                    gamepadDigitalButton,
                                                    0 };

                                            oneKeyMappingBytesList.Add(releaseBytesForTempMapping);
                                        }

                                        // As in the trigger branch, press and release records are
                                        // added only when both exist.
                                        if (pressBytes != null && releaseBytes != null)
                                        {
                                            bytesList.Add(pressBytes);
                                            releaseTriggersList.Add(releaseBytes);
                                        }
                                    }
                                    else if (originGamepadButton.IsAnyStickDirection())
                                    {
                                        // Stick direction from any other source; directions
                                        // without a virtual global analog value emit nothing.
                                        if (IsVirtualGlobalAnalogEnumValid(originGamepadButton, false))
                                        {
                                            VirtualGlobalAnalogButtonEnum globalVirtualStickCommand = GetVirtualGlobalAnalogEnum(originGamepadButton, false);

                                            // Toggles first add a running-variable record, and
                                            // long toggles also reset stick 48 and add a record
                                            // naming slot 48 ahead of it.
                                            if (isToggleFlag)
                                            {
                                                if (_activator.IsLongActivator)
                                                {
                                                    bytesList.Add(CompileResetVirtualStick(48));
                                                    byte[] temporaryCounter = { 150, 48, 1, 0 };
                                                    bytesList.Add(temporaryCounter);
                                                }

                                                byte rumningFlagVariable = GetVirtualStickRunningVar(globalVirtualStickCommand);
                                                byte[] delayedButtonVariable = { 150, rumningFlagVariable, 1, 0 };
                                                bytesList.Add(delayedButtonVariable);
                                            }

                                            // Same deflection rules as the trigger branch;
                                            // stickTabSettings stays null when no virtual device
                                            // settings exist, and the template then receives null.
                                            int deflectionValue = 32767;
                                            VirtualStickSettings stickTabSettings = null;

                                            if (virtualDeviceSettings != null)
                                            {
                                                if (originGamepadButton.IsLeftStickDirection())
                                                {
                                                    stickTabSettings = virtualDeviceSettings.VirtualLeftStick;
                                                    deflectionValue = (int)(stickTabSettings.MaxDeflection);
                                                }

                                                if (originGamepadButton.IsRightStickDirection())
                                                {
                                                    stickTabSettings = virtualDeviceSettings.VirtualRightStick;
                                                    deflectionValue = (int)(stickTabSettings.MaxDeflection);
                                                }

                                                if (deflectionValue >= 32768)
                                                {
                                                    deflectionValue = 32767;
                                                }
                                            }

                                            int key = deflectionValue - 1;

                                            //subract for negative values
                                            if (!IsVirtualStickCommandPositive(globalVirtualStickCommand))
                                            {
                                                key = 0 - deflectionValue;
                                            }

                                            // Plain mappings use the mask-aware stick template;
                                            // turbo or toggle use a fixed absolute direction. The
                                            // one-key script always uses the absolute direction, a
                                            // pause and a reset to 0.
                                            byte[] pressBytesForTempMapping;

                                            //don't create curve for macro, cause it means advanced mapping variant
                                            if (!isTurboFlag && !isToggleFlag)
                                            {
                                                pressBytesForTempMapping = MacroCompiler.VirtualGamepadStickAnalogDirectionTemplateWithMask(
                                                    ref maskItemConditions,
                                                    ref controllerTypeList,
                                                    ref controllerBitmaskList,
                                                    maxDeflectionData,
                                                    stickTabSettings,
                                                    globalVirtualStickCommand,
                                                    performance,
                                                    breakOnShiftChange,
                                                    modeIndex);
                                            }
                                            else
                                            {
                                                pressBytesForTempMapping =
                                                    MacroCompiler.CompileVirtualGamepadStickAbsoluteDirection(
                                                        globalVirtualStickCommand,
                                                        key);
                                            }

                                            if (pressBytesForTempMapping != null)
                                            {
                                                bytesList.Add(pressBytesForTempMapping);
                                            }

                                            byte[] pressBytesForTempMappingForStartActivator =
                                                MacroCompiler.CompileVirtualGamepadStickAbsoluteDirection(
                                                    globalVirtualStickCommand,
                                                    key);

                                            if (pressBytesForTempMappingForStartActivator != null)
                                            {
                                                oneKeyMappingBytesList.Add(pressBytesForTempMappingForStartActivator);
                                            }

                                            var timingRelease = oneKeyCustomPauseOnRelease ? (byte)20 : (byte)10;
                                            byte[] Custom20MsPauseInOneKeyMode = CompilePauseDuration(timingRelease);

                                            oneKeyMappingBytesList.Add(Custom20MsPauseInOneKeyMode);

                                            byte[] releaseBytesForTempMapping =
                                                MacroCompiler.CompileVirtualGamepadStickAbsoluteDirection(
                                                    globalVirtualStickCommand,
                                                    0);

                                            if (releaseBytesForTempMapping != null)
                                            {
                                                oneKeyMappingBytesList.Add(releaseBytesForTempMapping);
                                            }
                                        }
                                    }
                                    else if (IsVirtualGamepadDigitalButtonValid(originGamepadButton, controllerProfile.VirtualType))
                                    {
                                        byte virtualGamepadDigitalButton = GetVirtualGamepadDigitalButton(originGamepadButton, 1);

                                        // A mouse-scroll source is compiled as a one-shot press:
                                        // the press list is cleared, dropping any prefix chunks
                                        // added before, then filled with down, a record of the
                                        // three-byte pause form with 50, up and the terminator.
                                        // The one-key cache is not assigned and stays null.
                                        if (_activator.GamepadButton.IsMouseScroll())
                                        {
                                            bytesList.Clear();

                                            bytesList.Add(CompileVirtualGamepadButtonDown(virtualGamepadDigitalButton, 32768));
                                            bytesList.Add(new byte[] { 20, 50, 0 });
                                            bytesList.Add(CompileVirtualGamepadButtonUp(virtualGamepadDigitalButton, skipValidation: false, 32768));
                                            bytesList.Add(finalTicksByte);

                                            _activatorCompiledPressMacroBytes = bytesList.SelectMany(bytes => bytes).ToArray();
                                            _activatorCompiledReleaseMacroBytes = releaseTriggersList.SelectMany(bytes => bytes).ToArray();

                                            return true;
                                        }

                                        // Plain mappings use the mask-aware button template, which
                                        // also receives isMaskItem and modeIndex; turbo or toggle
                                        // use a plain button down.
                                        byte[] pressBytesForTempMapping;

                                        //don't create curve for macro, cause it means advanced mapping variant
                                        if (!isTurboFlag && !isToggleFlag)
                                        {
                                            pressBytesForTempMapping = MacroCompiler.VirtualDigitalButtonPressTemplateWithMask(
                                                ref maskItemConditions,
                                                ref controllerTypeList,
                                                ref controllerBitmaskList,
                                                virtualGamepadDigitalButton, performance, isMaskItem, breakOnShiftChange, modeIndex);
                                        }
                                        else
                                        {
                                            pressBytesForTempMapping = MacroCompiler.CompileVirtualGamepadButtonDown(virtualGamepadDigitalButton, 32768);
                                        }

                                        bytesList.Add(pressBytesForTempMapping);

                                        byte[] pressBytesForTempMappingForStartActivator = MacroCompiler.CompileVirtualGamepadButtonDown(virtualGamepadDigitalButton, 32768);
                                        oneKeyMappingBytesList.Add(pressBytesForTempMappingForStartActivator);

                                        var timingRelease = oneKeyCustomPauseOnRelease ? (byte)20 : (byte)10;
                                        byte[] Custom20MsPauseInOneKeyMode = CompilePauseDuration(timingRelease);

                                        // Start and release activators always pause 20 in the
                                        // one-key script, overriding oneKeyCustomPauseOnRelease.
                                        if (_activator.IsStartActivator || _activator.IsReleaseActivator)
                                        {
                                            Custom20MsPauseInOneKeyMode = CompilePauseDuration((byte)20);
                                        }

                                        oneKeyMappingBytesList.Add(Custom20MsPauseInOneKeyMode);

                                        byte[] releaseBytesForTempMapping = MacroCompiler.CompileVirtualGamepadButtonUp(virtualGamepadDigitalButton, skipValidation: false, 32768);
                                        oneKeyMappingBytesList.Add(releaseBytesForTempMapping);
                                    }
                                    //we need to press no buttons in other cases
                                }
                            }
                        }
                        //--- virtual gamepad bytes
                        //+++ keyboard and mouse digital buttons
                        else if (KeyScanCodeV2.IsMappedKeyByteMouseDigitalOrKeyboard(_activator.MappedKeyBytes))
                        {
                            // Keyboard or digital mouse: a two-byte press record whose second byte
                            // is the key byte, or for mouse buttons the key byte minus 248, so 249
                            // gives 1. The one-key script presses, pauses 10 or 20 and releases.
                            bool isMouseDigital = KeyScanCodeV2.IsMappedKeyByteMouseDigital(_activator.MappedKeyBytes);

                            byte[] keyPressBytes = new byte[]
                            {
                                isMouseDigital ? (byte)64 : (byte)60,
                                isMouseDigital ? (byte)(_activator.MappedKeyBytes - 248) : (byte)_activator.MappedKeyBytes
                            };
                            bytesList.Add(keyPressBytes);
                            oneKeyMappingBytesList.Add(keyPressBytes);

                            var timingRelease = oneKeyCustomPauseOnRelease ? (byte)20 : (byte)10;
                            byte[] keyPauseBytes = CompilePauseDuration(timingRelease);
                            oneKeyMappingBytesList.Add(keyPauseBytes);

                            byte[] keyReleaseBytes = new byte[]
                            {
                                isMouseDigital ? (byte)65 : (byte)61,
                                isMouseDigital ? (byte)(_activator.MappedKeyBytes - 248) : (byte)_activator.MappedKeyBytes
                            };
                            oneKeyMappingBytesList.Add(keyReleaseBytes);

                            // A mouse-scroll source gets a one-shot press, pause, release and
                            // terminator, replacing anything added to the press script before. The
                            // one-key cache is not assigned on this return and stays null.
                            if (_activator.GamepadButton.IsMouseScroll())
                            {
                                bytesList.Clear();
                                bytesList.Add(keyPressBytes);
                                bytesList.Add(keyPauseBytes);
                                bytesList.Add(keyReleaseBytes);
                                bytesList.Add(finalTicksByte);

                                _activatorCompiledPressMacroBytes = bytesList.SelectMany(bytes => bytes).ToArray();
                                _activatorCompiledReleaseMacroBytes = releaseTriggersList.SelectMany(bytes => bytes).ToArray();

                                return true;
                            }

                            // A plain digital mouse mapping is placed in the never-ended
                            // dictionary with timing 0, which goes to CompileLoopGoto, instead of
                            // the timing loop used for keyboard keys.
                            if (!isTurboFlag && !isToggleFlag && isMouseDigital)
                            {
                                downKeysWithTimingListForNeverEndedButtons.Add(buttonWithScanCode, 0);
                            }
                        }
                        //--- keyboard and mouse digital buttons

                        if (KeyScanCodeV2.IsMappedKeyByteKeyboard(_activator.MappedKeyBytes) || (isTurboFlag && KeyScanCodeV2.IsMappedKeyByteMouseDigitalOrKeyboard(_activator.MappedKeyBytes)))
                        {
                            // Keyboard keys, or with turbo also mouse buttons, get timing
                            // handling. Without turbo the key enters the timing dictionary at 50
                            // before the pause loop.
                            if (!isTurboFlag)
                            {
                                downKeysWithTimingList.Add(buttonWithScanCode, 50);

                                UInt32 keyTiming = 50;

                                // The loop ends once CompileLoopPause has lowered keyTiming to 0
                                // through its ref parameter; null or empty results add nothing.
                                while (keyTiming > 0)
                                {
                                    byte[] cbytes = CompileLoopPause(ref keyTiming, ref downKeysWithTimingList);

                                    if (cbytes != null)
                                    {
                                        if (cbytes.Length > 0)
                                        {
                                            bytesList.Add(cbytes);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // With turbo, each pass ends with a pause of 10 and the release
                                // record, so every repetition of the turbo loop both presses and
                                // releases the key. The pause resets the chunk counter.
                                byte[] pause10 = CompilePauseDuration((uint)10);
                                bytesList.Add(pause10);
                                pressFirstHoldSelfRedirectDataPosition = 0;

                                byte[] mouseTempData = null;

                                if (KeyScanCodeV2.IsMappedKeyByteMouseDigitalOrKeyboard(_activator.MappedKeyBytes))
                                {
                                    mouseTempData = new byte[] {
                                        KeyScanCodeV2.IsMappedKeyByteMouseDigital(_activator.MappedKeyBytes) ? (byte)65 : (byte)61,
                                        KeyScanCodeV2.IsMappedKeyByteMouseDigital(_activator.MappedKeyBytes) ? (byte)(_activator.MappedKeyBytes - 248) : (byte)_activator.MappedKeyBytes,
                                    };
                                }

                                if (mouseTempData != null)
                                {
                                    bytesList.Add(mouseTempData);
                                }
                            }
                        }

                        //+++ virtual gamepad release in turbo mode
                        if (KeyScanCodeV2.IsMappedVirtualGamepad(_activator.MappedKeyBytes) && isTurboFlag)
                        {
                            // Turbo virtual gamepad mappings likewise end with a pause of 10 and a
                            // release: a touchpad release, the stick set to 0, or a button up.
                            KeyScanCodeV2 keyScanCode = KeyScanCodeV2.GetKeyScanCodeByIndex(_activator.MappedKeyBytes);

                            if (keyScanCode != KeyScanCodeV2.NoMap)
                            {
                                GamepadButton originGamepadButton = KeyScanCodeV2.FindGamepadButtonByKeyScanCode(keyScanCode);

                                if (originGamepadButton.IsAnyVirtualTouchpad())
                                {
                                    byte[] pause10 = CompilePauseDuration((uint)10);
                                    bytesList.Add(pause10);
                                    pressFirstHoldSelfRedirectDataPosition = 0;

                                    bytesList.Add(MacroCompiler.CompileVirtualGamepadTouchpadTwoFingersRelease());
                                }
                                else if (originGamepadButton.IsAnyStickDirection())
                                {
                                    if (IsVirtualGlobalAnalogEnumValid(originGamepadButton, false))
                                    {
                                        VirtualGlobalAnalogButtonEnum globalVirtualStickCommand = GetVirtualGlobalAnalogEnum(originGamepadButton, false);

                                        byte[] pause10 = CompilePauseDuration((uint)10);

                                        if (pause10.Length > 0)
                                        {
                                            bytesList.Add(pause10);
                                            pressFirstHoldSelfRedirectDataPosition = 0;
                                        }

                                        byte[] pressBytesForTempMapping = CompileVirtualGamepadStickAbsoluteDirection(globalVirtualStickCommand, 0);
                                        if (pressBytesForTempMapping != null)
                                        {
                                            bytesList.Add(pressBytesForTempMapping);
                                        }
                                    }
                                }
                                else if (IsVirtualGamepadDigitalButtonValid(originGamepadButton, controllerProfile.VirtualType))
                                {
                                    byte virtualGamepadDigitalButton = GetVirtualGamepadDigitalButton(originGamepadButton, 1);

                                    byte[] pause10 = CompilePauseDuration((uint)10);
                                    bytesList.Add(pause10);
                                    pressFirstHoldSelfRedirectDataPosition = 0;

                                    byte[] releaseBytesForTempMapping = MacroCompiler.CompileVirtualGamepadButtonUp(virtualGamepadDigitalButton, skipValidation: false, 32768);
                                    bytesList.Add(releaseBytesForTempMapping);
                                }
                            }
                        }
                        //--- virtual gamepad release in turbo mode
                    }

                    // User commands take the place of a key mapping; each case adds bytes to the
                    // press script and most also to the one-key script.
                    if (_activator.MappedKey is BaseRewasdUserCommand userCommand)
                    {
                        if (userCommand is SimpleServiceUserCommand currentCommandData)
                        {
                            switch (currentCommandData.RewasdUserServiceCommand)
                            {
                                // The gyro reset is a constant 28-byte record, used as given in
                                // both scripts.
                                case RewasdUserServiceCommand.VirtualGyroReset:
                                    {
                                        var gyroResetData = new byte[] {
                                            151, 60, 0, 0, 128, 63,
                                            151, 61, 0, 0, 0, 0,
                                            151, 62, 0, 0, 0, 0,
                                            151, 63, 0, 0, 0, 0,
                                            136, 0, 128, 60
                                        };

                                        bytesList.Add(gyroResetData);
                                        oneKeyMappingBytesList.Add(gyroResetData);
                                        break;
                                    }
                                // Joy-Con pairs get one fixed record; otherwise each gamepad mask
                                // condition adds a record with its own controller bitmask, low
                                // byte first. counter advances for every condition so it stays
                                // aligned with controllerBitmaskList. The stick-axis reset goes to
                                // the press script only.
                                case RewasdUserServiceCommand.TiltReset:
                                    {
                                        if (joyconPair)
                                        {
                                            var joyconGyroResetData = new byte[] { 217, 255, 127 };

                                            bytesList.Add(joyconGyroResetData);
                                            oneKeyMappingBytesList.Add(joyconGyroResetData);
                                        }
                                        else
                                        {
                                            int counter = 0;

                                            foreach (var maskItemCondition in maskItemConditions)
                                            {
                                                if (maskItemCondition.ControllerFamily == ControllerFamily.Gamepad)
                                                {
                                                    var gyroResetData = new byte[] {
                                                        217,
                                                        (byte)(controllerBitmaskList[counter] % 256),
                                                        (byte)(controllerBitmaskList[counter] / 256),
                                                    };
                                                    bytesList.Add(gyroResetData);
                                                    oneKeyMappingBytesList.Add(gyroResetData);
                                                }
                                                counter++;
                                            }
                                        }

                                        bytesList.Add(MacroCompiler.ResetVirtualStickAxis(true));
                                        break;
                                    }
                                // Joy-Con pairs invert bits 0 and 1 of global 35.
                                case RewasdUserServiceCommand.GyroSwitch:
                                    {
                                        if (joyconPair)
                                        {
                                            var inveritedFaceButtonData = MacroCompiler.InvertVarGlobalBit(35, 0);

                                            bytesList.Add(inveritedFaceButtonData);
                                            oneKeyMappingBytesList.Add(inveritedFaceButtonData);

                                            inveritedFaceButtonData = MacroCompiler.InvertVarGlobalBit(35, 1);

                                            bytesList.Add(inveritedFaceButtonData);
                                            oneKeyMappingBytesList.Add(inveritedFaceButtonData);
                                        }
                                        else
                                        {
                                            List<byte> processedBytesList = new List<byte>();

                                            int counter = 0;

                                            foreach (var maskItemCondition in maskItemConditions)
                                            {
                                                // Otherwise, for each non-Flydigi gamepad condition,
                                                // every bit below 15 reported by
                                                // GetNonZeroBitsFromBitmask is inverted once across
                                                // all controllers: if the first reports 0 and 1 and
                                                // the second 1, records are made for 0 and 1 only.
                                                bool isFlydigi = controllerTypeList[counter].IsFlydigi();

                                                if (maskItemCondition.ControllerFamily == ControllerFamily.Gamepad && !isFlydigi)
                                                {
                                                    foreach (var bitNumber in
                                                        MacroCompiler.GetNonZeroBitsFromBitmask((UInt16)controllerBitmaskList[counter])
                                                            .Where(bitNumber => bitNumber < 15)
                                                        )
                                                    {
                                                        if (!processedBytesList.Exists(x => x == bitNumber))
                                                        {
                                                            var inveritedFaceButtonData = MacroCompiler.InvertVarGlobalBit(35, bitNumber);

                                                            if (inveritedFaceButtonData != null)
                                                            {
                                                                processedBytesList.Add(bitNumber);
                                                                bytesList.Add(inveritedFaceButtonData);
                                                                oneKeyMappingBytesList.Add(inveritedFaceButtonData);
                                                            }
                                                        }
                                                    }
                                                }
                                                counter++;
                                            }
                                        }

                                        break;
                                    }
                                // Tilt on, off and toggle first emit the same reset records as
                                // TiltReset, including the stick-axis reset in the press script.
                                case RewasdUserServiceCommand.GyroTiltToggleOnOff:
                                case RewasdUserServiceCommand.GyroTiltTurnOn:
                                case RewasdUserServiceCommand.GyroTiltTurnOff:
                                    {
                                        if (joyconPair)
                                        {
                                            var joyconGyroResetData = new byte[] { 217, 255, 127 };

                                            bytesList.Add(joyconGyroResetData);
                                            oneKeyMappingBytesList.Add(joyconGyroResetData);
                                        }
                                        else
                                        {
                                            int counter = 0;

                                            foreach (var maskItemCondition in maskItemConditions)
                                            {
                                                if (maskItemCondition.ControllerFamily == ControllerFamily.Gamepad)
                                                {
                                                    var gyroResetData = new byte[]
                                                    {
                                                        217,
                                                        (byte)(controllerBitmaskList[counter] % 256),
                                                        (byte)(controllerBitmaskList[counter] / 256),
                                                    };
                                                    bytesList.Add(gyroResetData);
                                                    oneKeyMappingBytesList.Add(gyroResetData);
                                                }
                                                counter++;
                                            }
                                        }

                                        bytesList.Add(MacroCompiler.ResetVirtualStickAxis(true));

                                        byte[] gyroVariableData = null;

                                        // Then global 36 bits change: toggle inverts, TurnOn
                                        // resets and TurnOff sets each bit, using bits 0 and 1 for
                                        // Joy-Con pairs and otherwise each controller bit below 15
                                        // once across all controllers.
                                        if (joyconPair)
                                        {
                                            if (currentCommandData.RewasdUserServiceCommand == RewasdUserServiceCommand.GyroTiltToggleOnOff)
                                            {
                                                gyroVariableData = MacroCompiler.InvertVarGlobalBit(36, 0);
                                            }
                                            else if (currentCommandData.RewasdUserServiceCommand == RewasdUserServiceCommand.GyroTiltTurnOn)
                                            {
                                                gyroVariableData = MacroCompiler.ResetVarGlobalBit(36, 0);
                                            }
                                            else if (currentCommandData.RewasdUserServiceCommand == RewasdUserServiceCommand.GyroTiltTurnOff)
                                            {
                                                gyroVariableData = MacroCompiler.SetVarGlobalBit(36, 0);
                                            }

                                            if (gyroVariableData != null)
                                            {
                                                bytesList.Add(gyroVariableData);
                                                oneKeyMappingBytesList.Add(gyroVariableData);
                                            }

                                            if (currentCommandData.RewasdUserServiceCommand == RewasdUserServiceCommand.GyroTiltToggleOnOff)
                                            {
                                                gyroVariableData = MacroCompiler.InvertVarGlobalBit(36, 1);
                                            }
                                            else if (currentCommandData.RewasdUserServiceCommand == RewasdUserServiceCommand.GyroTiltTurnOn)
                                            {
                                                gyroVariableData = MacroCompiler.ResetVarGlobalBit(36, 1);
                                            }
                                            else if (currentCommandData.RewasdUserServiceCommand == RewasdUserServiceCommand.GyroTiltTurnOff)
                                            {
                                                gyroVariableData = MacroCompiler.SetVarGlobalBit(36, 1);
                                            }

                                            if (gyroVariableData != null)
                                            {
                                                bytesList.Add(gyroVariableData);
                                                oneKeyMappingBytesList.Add(gyroVariableData);
                                            }
                                        }
                                        else
                                        {
                                            List<byte> processedBytesList = new List<byte>();

                                            int counter = 0;

                                            foreach (var maskItemCondition in maskItemConditions)
                                            {
                                                if (maskItemCondition.ControllerFamily == ControllerFamily.Gamepad)
                                                {
                                                    foreach (var bitNumber in
                                                        MacroCompiler.GetNonZeroBitsFromBitmask((UInt16)controllerBitmaskList[counter])
                                                            .Where(bitNumber => bitNumber < 15)
                                                        )
                                                    {
                                                        if (!processedBytesList.Exists(x => x == bitNumber))
                                                        {
                                                            if (currentCommandData.RewasdUserServiceCommand == RewasdUserServiceCommand.GyroTiltToggleOnOff)
                                                            {
                                                                gyroVariableData = MacroCompiler.InvertVarGlobalBit(36, bitNumber);
                                                            }
                                                            else if (currentCommandData.RewasdUserServiceCommand == RewasdUserServiceCommand.GyroTiltTurnOn)
                                                            {
                                                                gyroVariableData = MacroCompiler.ResetVarGlobalBit(36, bitNumber);
                                                            }
                                                            else if (currentCommandData.RewasdUserServiceCommand == RewasdUserServiceCommand.GyroTiltTurnOff)
                                                            {
                                                                gyroVariableData = MacroCompiler.SetVarGlobalBit(36, bitNumber);
                                                            }

                                                            if (gyroVariableData != null)
                                                            {
                                                                processedBytesList.Add(bitNumber);
                                                                bytesList.Add(gyroVariableData);
                                                                oneKeyMappingBytesList.Add(gyroVariableData);
                                                            }
                                                        }
                                                    }
                                                }
                                                counter++;
                                            }
                                        }

                                        break;
                                    }
                                // Per gamepad mask condition an 11-byte record with the controller
                                // bitmask goes to both scripts; counter advances for every
                                // condition to keep the parallel lists aligned.
                                case RewasdUserServiceCommand.TurnWirelessGamepadOff:
                                    {
                                        int compileTurnWirelessOff = 0;

                                        foreach (var maskItemCondition in maskItemConditions)
                                        {
                                            if (maskItemCondition.ControllerFamily == ControllerFamily.Gamepad)
                                            {
                                                // Joy-Con controllers first get an eight-byte header
                                                // carrying the 21-byte body length, low byte first,
                                                // followed by that body, in the press script only.
                                                if (controllerTypeList[compileTurnWirelessOff].IsNintendoSwitchJoyCon())
                                                {
                                                    var buttonsBytes = new byte[] {
                                                        150, 32, 0, 0,
                                                        150, 33, 0, 0,
                                                        150, 34, 0, 0,
                                                        215,
                                                        (byte)(controllerBitmaskList[compileTurnWirelessOff] % 256),
                                                        (byte)(controllerBitmaskList[compileTurnWirelessOff] / 256),
                                                        32, 33, 34, 20, 50, 0
                                                    };

                                                    byte[] largeBytesList = new byte[] {
                                                        213,
                                                        (byte)(controllerBitmaskList[compileTurnWirelessOff] % 256),
                                                        (byte)(controllerBitmaskList[compileTurnWirelessOff] / 256),
                                                        3, 0,
                                                        6,
                                                        (byte)(buttonsBytes.Length % 256),
                                                        (byte)(buttonsBytes.Length / 256)
                                                    };

                                                    bytesList.Add(largeBytesList);
                                                    bytesList.Add(buttonsBytes);
                                                }

                                                byte[] smallBytesList = new byte[] {
                                                    213,
                                                    (byte)(controllerBitmaskList[compileTurnWirelessOff] % 256),
                                                    (byte)(controllerBitmaskList[compileTurnWirelessOff] / 256),
                                                    3, 0,
                                                    6,
                                                    3, 0,
                                                    211,
                                                    (byte)(controllerBitmaskList[compileTurnWirelessOff] % 256),
                                                    (byte)(controllerBitmaskList[compileTurnWirelessOff] / 256)
                                                };
                                                bytesList.Add(smallBytesList);
                                                oneKeyMappingBytesList.Add(smallBytesList);
                                            }
                                            compileTurnWirelessOff++;
                                        }
                                        break;
                                    }
                                // Reconnect is a single constant byte in both scripts.
                                case RewasdUserServiceCommand.ReconnectToExternalTarget:
                                    {
                                        byte[] reconnectServiceData = { 220 };
                                        bytesList.Add(reconnectServiceData);
                                        oneKeyMappingBytesList.Add(reconnectServiceData);
                                        break;
                                    }
                                // Other service commands add nothing here; the terminator below is
                                // still appended.
                                default:
                                    break;
                            }
                        }
                        else if (userCommand is MacroUserCommand castedMacroCommand)
                        {
                            //start macro processing
                            for (int i = 0; i < castedMacroCommand.MacroSequence.Count; i++)
                            {
                                // A macro user command compiles only the key items of its own
                                // sequence, with the same down-key tracking as the activator's
                                // sequence; its other items emit nothing, apart from the KeyDelay
                                // pauses placed between items.
                                BaseMacroBinding macro = null;

                                if (castedMacroCommand.MacroSequence[i].IsKeyBinding)
                                {
                                    macro = (BaseMacroBinding)castedMacroCommand.MacroSequence[i];

                                    // keyCode is the key index truncated to a byte; only indexes
                                    // below 240 are tracked for timing, although every key still
                                    // gets its down or up record.
                                    var keyCode = (byte)KeyScanCodeV2.GetIndex(((MacroKeyBinding)macro).KeyScanCode);

                                    //Keys and buttons pressing
                                    if (macro.MacroKeyType == MacroKeyType.Down && keyCode < 240 &&
                                        downKeysList.FirstOrDefault(b => b.KeyScanCode == ((MacroKeyBinding)macro).KeyScanCode && b.MacroKeyType == macro.MacroKeyType) == null)
                                    {
                                        // A new down key replaces the tracked one, so at most one
                                        // key is tracked at a time. For hold-until-release, judged
                                        // by the activator's sequence and not the command's,
                                        // replaced keys move to the never-ended dictionary with
                                        // timing 0.
                                        if (_activator.MacroSequence.IsHoldUntilRelease)
                                        {
                                            //releasing previous keys, practically it is not a release, it is nonebuttons
                                            foreach (var holdUntilReleaseKey in downKeysWithTimingList)
                                            {
                                                downKeysWithTimingListForNeverEndedButtons[holdUntilReleaseKey.Key] = 0;
                                            }
                                        }

                                        downKeysList.Clear();
                                        downKeysWithTimingList.Clear();

                                        downKeysList.Add((MacroKeyBinding)macro);
                                        downKeysWithTimingList.Add(((MacroKeyBinding)macro).KeyScanCode, 50);
                                    }

                                    //clearing downKeysList
                                    if (macro.MacroKeyType == MacroKeyType.Up)
                                    {
                                        //find copy of the key in list with key down
                                        MacroKeyBinding copyOfMacroKeyBindingFromDownKeyList = downKeysList.FirstOrDefault(b => b.KeyScanCode == ((MacroKeyBinding)macro).KeyScanCode && b.MacroKeyType == MacroKeyType.Down);

                                        // An up item stops tracking only when its key is the one
                                        // tracked as down; an up for any other key leaves the
                                        // tracked key in place.
                                        if (copyOfMacroKeyBindingFromDownKeyList != null)
                                        {
                                            downKeysList.Remove(copyOfMacroKeyBindingFromDownKeyList);
                                            downKeysWithTimingList.Remove(copyOfMacroKeyBindingFromDownKeyList.KeyScanCode);
                                        }
                                    }

                                    byte[] keyPressBytesForTempDigitalButtonMacro = null;

                                    if (macro.MacroKeyType == MacroKeyType.Down || macro.MacroKeyType == MacroKeyType.SingleDown)
                                    {
                                        //key down or single down
                                        keyPressBytesForTempDigitalButtonMacro = CompileKeyDown((MacroKeyBinding)castedMacroCommand.MacroSequence[i]);
                                    }

                                    // Up records are emitted only when the command's sequence type
                                    // is not the default value; down and single-down records are
                                    // emitted for any type.
                                    if (macro.MacroKeyType == MacroKeyType.Up && castedMacroCommand.MacroSequence.MacroSequenceType != default(MacroSequenceType))
                                    {
                                        //key up
                                        keyPressBytesForTempDigitalButtonMacro = CompileKeyUp((MacroKeyBinding)castedMacroCommand.MacroSequence[i]);
                                    }

                                    // Each emitted key record counts as one chunk for the pause
                                    // limiter.
                                    if (keyPressBytesForTempDigitalButtonMacro != null && keyPressBytesForTempDigitalButtonMacro.Length > 0)
                                    {
                                        bytesList.Add(keyPressBytesForTempDigitalButtonMacro);
                                        pressFirstHoldSelfRedirectDataPosition += 1;
                                    }
                                }

                                //macro seq pause
                                if (
                                    (castedMacroCommand.MacroSequence.IsOnetime &&
                                    ((i + 1) < castedMacroCommand.MacroSequence.Count) &&
                                    (castedMacroCommand.MacroSequence[i + 1].IsKeyBinding ||
                                    castedMacroCommand.MacroSequence[i + 1].IsGamepadBinding ||
                                    castedMacroCommand.MacroSequence[i + 1].IsGamepadStick) &&
                                    castedMacroCommand.MacroSequence.KeyDelay > 0) || (
                                    castedMacroCommand.MacroSequence.RepeatCount > 1 && castedMacroCommand.MacroSequence.IsOnetime &&
                                    ((i + 1) < castedMacroCommand.MacroSequence.Count) &&
                                    (castedMacroCommand.MacroSequence[i + 1].IsBreak || castedMacroCommand.MacroSequence[i + 1].MacroItemType == MacroItemType.InvalidType) &&
                                    castedMacroCommand.MacroSequence.KeyDelay > 0 &&
                                    macro?.MacroKeyType == MacroKeyType.Up) ||
                                    (castedMacroCommand.MacroSequence.RepeatCount > 1 |
                                    isTurboFlag |
                                    isToggleFlag) && castedMacroCommand.MacroSequence.IsOnetime && i + 1 == castedMacroCommand.MacroSequence.Count &&
                                    castedMacroCommand.MacroSequence.KeyDelay > 0 && macro?.MacroKeyType == MacroKeyType.Up)
                                {
                                    // A KeyDelay pause follows an item in three cases: a one-time
                                    // sequence whose next item is a key, button or stick; a
                                    // repeating one-time sequence where an up precedes a break or
                                    // invalid item; or a final up in a one-time sequence that
                                    // repeats or runs under turbo or toggle. The pause resets the
                                    // chunk counter.
                                    byte[] CustomPauseInOneKeyMode = CompilePauseDuration((uint)castedMacroCommand.MacroSequence.KeyDelay);
                                    bytesList.Add(CustomPauseInOneKeyMode);
                                    pressFirstHoldSelfRedirectDataPosition = 0;
                                }

                                //Cycle break or limiter
                                if (pressFirstHoldSelfRedirectDataPosition > 30)
                                {
                                    // More than 30 chunks since the last pause insert a pause of
                                    // 10 and restart the count; an empty pause leaves the counter
                                    // unchanged.
                                    byte[] pause10 = CompilePauseDuration((uint)10);

                                    if (pause10.Length > 0)
                                    {
                                        bytesList.Add(pause10);
                                        pressFirstHoldSelfRedirectDataPosition = 0;
                                    }
                                }
                            }
                            //--- end macro processing
                        }
                        else
                        {
                            // Other commands become a three-byte record with the command id low
                            // byte first; id 300 gives 210, 44, 1.
                            int commandId = userCommand.CommandId;
                            byte[] userCommandBytes = null;

                            // Command 132 instead gets a 17-byte record embedding its id, and a
                            // matching three-byte record is added to the release script.
                            if (commandId == 132)
                            {
                                userCommandBytes = new byte[] { 206, 46, 0, 210, (byte)(commandId % 256), (byte)(commandId / 256), 209, 47, 0, 6, 0, 20, 10, 0, 206, 5, 0 };
                                releaseTriggersList.Add(new byte[] { 207, 46, 0 });
                            }
                            else
                            {
                                userCommandBytes = new byte[] { 210, (byte)(commandId % 256), (byte)(commandId / 256) };
                            }

                            bytesList.Add(userCommandBytes);
                            oneKeyMappingBytesList.Add(userCommandBytes);
                        }

                        // A terminator follows the mapped key or command bytes whenever the
                        // sequence is empty, even when no mapping branch matched.
                        bytesList.Add(finalTicksByte);
                    }
                }

                // Toggle loops jump back to this size, the first byte after everything built so
                // far, so only the sequence items compiled below are repeated. Example: 12 bytes
                // already in the list make 12 the landing point of the closing jump.
                if (isToggleFlag)
                {
                    loopBypassZeroRumble = XBUtils.GetListRangeElementsTotalSize(ref bytesList, 0, bytesList.Count);
                }

                // Sequence items are compiled only with the macro license; without it the press
                // script holds only the prefixes and loop scaffolding around an empty body.
                if (licenseData.IsMacroFeatureUnlocked)
                {
                    for (int i = 0; i < _activator.MacroSequence.Count; i++)
                    {
                        // Keys, gamepad buttons, sticks and touch items are handled here; pauses,
                        // rumbles and breaks are tested separately below.
                        if (_activator.MacroSequence[i].IsKeyBinding || _activator.MacroSequence[i].IsGamepadBinding || _activator.MacroSequence[i].IsGamepadStick ||
                            _activator.MacroSequence[i].IsTouchSwipe || _activator.MacroSequence[i].IsTouchZoom)
                        {
                            BaseMacroBinding macro = null;

                            if (_activator.MacroSequence[i].IsKeyBinding)
                            {
                                // Same tracking rules as in the user-command loop: only the first
                                // down of a key index below 240 is tracked, with timing 50, and an
                                // up stops tracking its own key.
                                macro = (MacroKeyBinding)_activator.MacroSequence[i];

                                var keyCode = (byte)KeyScanCodeV2.GetIndex(((MacroKeyBinding)macro).KeyScanCode);

                                //Keys and buttons pressing
                                if (macro.MacroKeyType == MacroKeyType.Down && keyCode < 240 &&
                                    downKeysList.FirstOrDefault(b => b.KeyScanCode == ((MacroKeyBinding)macro).KeyScanCode && b.MacroKeyType == macro.MacroKeyType) == null)
                                {
                                    if (_activator.MacroSequence.IsHoldUntilRelease)
                                    {
                                        //releasing previous keys, practically it is not a release, it is nonebuttons
                                        foreach (var holdUntilReleaseKey in downKeysWithTimingList)
                                        {
                                            downKeysWithTimingListForNeverEndedButtons[holdUntilReleaseKey.Key] = 0;
                                        }
                                    }

                                    downKeysList.Clear();
                                    downKeysWithTimingList.Clear();

                                    downKeysList.Add((MacroKeyBinding)macro);
                                    downKeysWithTimingList.Add(((MacroKeyBinding)macro).KeyScanCode, 50);
                                }

                                //clearing downKeysList
                                if (macro.MacroKeyType == MacroKeyType.Up)
                                {
                                    MacroKeyBinding copyOfMacroKeyBindingFromDownKeyList = downKeysList.FirstOrDefault(b => b.KeyScanCode == ((MacroKeyBinding)macro).KeyScanCode && b.MacroKeyType == MacroKeyType.Down);

                                    if (copyOfMacroKeyBindingFromDownKeyList != null)
                                    {
                                        downKeysList.Remove(copyOfMacroKeyBindingFromDownKeyList);
                                        downKeysWithTimingList.Remove(copyOfMacroKeyBindingFromDownKeyList.KeyScanCode);
                                    }
                                }

                                byte[] keyPressBytesForTempDigitalButtonMacro = null;

                                if (macro.MacroKeyType == MacroKeyType.Down || macro.MacroKeyType == MacroKeyType.SingleDown)
                                {
                                    keyPressBytesForTempDigitalButtonMacro = CompileKeyDown((MacroKeyBinding)_activator.MacroSequence[i]);
                                }

                                if (macro.MacroKeyType == MacroKeyType.Up && _activator.MacroSequence.MacroSequenceType != default(MacroSequenceType))
                                {
                                    keyPressBytesForTempDigitalButtonMacro = CompileKeyUp((MacroKeyBinding)_activator.MacroSequence[i]);
                                }

                                if (keyPressBytesForTempDigitalButtonMacro != null && keyPressBytesForTempDigitalButtonMacro.Length > 0)
                                {
                                    bytesList.Add(keyPressBytesForTempDigitalButtonMacro);
                                    pressFirstHoldSelfRedirectDataPosition += 1;
                                }
                            }
                            else if (_activator.MacroSequence[i].IsGamepadBinding)
                            {
                                // Gamepad button items: touches first, then any other button valid
                                // on the virtual profile; buttons that are neither emit nothing.
                                macro = (MacroGamepadBinding)_activator.MacroSequence[i];

                                //start gamepad button
                                if (macro.GamepadBinding.GamepadButtonDescription.Button.IsTouchpadOneFingerTouch()
                                    || macro.GamepadBinding.GamepadButtonDescription.Button.IsTouchpadTwoFingersTouch())
                                {
                                    // Down and single-down press one or two fingers; an up
                                    // releases both fingers only for a non-default sequence type.
                                    // Hold-until-release sequences record the touch for the
                                    // release stage.
                                    GamepadButton gamepadButtonTouchpad = macro.GamepadBinding.GamepadButtonDescription.Button;
                                    byte[] reseBytes = null;

                                    if (macro.MacroKeyType == MacroKeyType.Down || macro.MacroKeyType == MacroKeyType.SingleDown)
                                    {
                                        reseBytes = gamepadButtonTouchpad.IsTouchpadTwoFingersTouch() ? MacroCompiler.CompileVirtualGamepadTouchpadTwoFingersPress() : MacroCompiler.CompileVirtualGamepadTouchpadOneFingerPress(gamepadButtonTouchpad);
                                    }

                                    if (macro.MacroKeyType == MacroKeyType.Up && _activator.MacroSequence.MacroSequenceType != default(MacroSequenceType))
                                    {
                                        reseBytes = MacroCompiler.CompileVirtualGamepadTouchpadTwoFingersRelease();
                                    }

                                    if (reseBytes != null && reseBytes.Length > 0)
                                    {
                                        bytesList.Add(reseBytes);
                                        pressFirstHoldSelfRedirectDataPosition += 1;
                                    }

                                    if (_activator.MacroSequence.IsHoldUntilRelease)
                                    {
                                        downGamepadButtonsListForCurveReset.Add((MacroGamepadBinding)macro);
                                    }
                                }
                                else if (IsVirtualGamepadDigitalButtonValid(macro.GamepadBinding.GamepadButtonDescription.Button, controllerProfile.VirtualType))
                                {
                                    // Triggers and, on a DS3 profile, DS3 analog buttons are set
                                    // to an absolute value, while every other button is a digital
                                    // down or up.
                                    byte gamepadDigitalButton = GetVirtualGamepadDigitalButton(macro.GamepadBinding.GamepadButtonDescription.Button, 1);
                                    byte[] virtualButtonBytes = null;

                                    if (macro.MacroKeyType == MacroKeyType.Down || macro.MacroKeyType == MacroKeyType.SingleDown)
                                    {
                                        if (macro.GamepadBinding.GamepadButtonDescription.Button.IsAnyTriggerPress() ||
                                            (isVirtualDS3Profile && macro.GamepadBinding.GamepadButtonDescription.Button.IsDS3AnalogButton()))
                                        {
                                            //analog triggers
                                            short deflectionPercents = ((MacroGamepadBinding)macro).DeflectionPercentage;

                                            // Without the advanced-mapping license any positive
                                            // DS3 analog deflection is raised to 100 percent;
                                            // triggers keep their percentage.
                                            if (!licenseData.IsAdvancedMappingFeatureUnlocked)
                                            {
                                                if (isVirtualDS3Profile && macro.GamepadBinding.GamepadButtonDescription.Button.IsDS3AnalogButton() && deflectionPercents > 0)
                                                {
                                                    deflectionPercents = 100;
                                                }
                                            }

                                            // Absolute value = 32768 * percent / 100 in integer
                                            // arithmetic: 50 gives 16384 and 100 gives 32768.
                                            virtualButtonBytes = MacroCompiler.CompileVirtualGamepadTriggerButtonAbs(macro.GamepadBinding.GamepadButtonDescription.Button, (UInt16)(32768 * deflectionPercents / 100));
                                        }
                                        else
                                        {
                                            //digital button mapping
                                            virtualButtonBytes = MacroCompiler.CompileVirtualGamepadButtonDown(gamepadDigitalButton, 32768);
                                        }
                                    }

                                    // Ups set triggers and DS3 analog buttons back to 0 and
                                    // release digital buttons, again only for a non-default
                                    // sequence type.
                                    if (macro.MacroKeyType == MacroKeyType.Up && _activator.MacroSequence.MacroSequenceType != default(MacroSequenceType))
                                    {
                                        if (macro.GamepadBinding.GamepadButtonDescription.Button.IsAnyTriggerPress() || (isVirtualDS3Profile && macro.GamepadBinding.GamepadButtonDescription.Button.IsDS3AnalogButton()))
                                        {
                                            //analog triggers
                                            virtualButtonBytes = MacroCompiler.CompileVirtualGamepadTriggerButtonAbs(macro.GamepadBinding.GamepadButtonDescription.Button, 0);
                                        }
                                        else
                                        {
                                            //digital button mapping
                                            virtualButtonBytes = MacroCompiler.CompileVirtualGamepadButtonUp(gamepadDigitalButton, skipValidation: false, 32768);
                                        }
                                    }

                                    if (virtualButtonBytes != null && virtualButtonBytes.Length > 0)
                                    {
                                        bytesList.Add(virtualButtonBytes);
                                        pressFirstHoldSelfRedirectDataPosition += 1;
                                    }

                                    // Hold-until-release records held buttons so the release
                                    // script can zero triggers and, on a DS3 profile, DS3 buttons.
                                    if (_activator.MacroSequence.IsHoldUntilRelease)
                                    {
                                        downGamepadButtonsList.Add((MacroGamepadBinding)macro);
                                    }
                                }
                                //--- end gamepad button
                            }
                            else if (_activator.MacroSequence[i].IsTouchSwipe)
                            {
                                //start touch swipe - should be only gamepad
                                var touchSwipe = (MacroTouchSwipe)(_activator.MacroSequence[i]);

                                // Swipes compile only with a positive duration and a swipe button;
                                // a pause of 10 follows and resets the chunk counter. The
                                // hold-until-release flag and mask lists are passed to the swipe
                                // compiler.
                                if (touchSwipe.Duration > 0 && touchSwipe.GamepadButton.IsTouchpadSwipe())
                                {
                                    byte[] processedBytes = touchSwipe.GamepadButton.IsTouchpadOneFingerSwipe() ? MacroCompiler.CompileVirtualGamepadTouchpadSwipeOneFinger(_activator.MacroSequence.IsHoldUntilRelease, ref maskItemConditions, ref controllerTypeList, ref controllerBitmaskList, touchSwipe.GamepadButton, touchSwipe.Duration) : MacroCompiler.CompileVirtualGamepadTouchpadSwipeTwoFingers(_activator.MacroSequence.IsHoldUntilRelease, ref maskItemConditions, ref controllerTypeList, ref controllerBitmaskList, touchSwipe.GamepadButton, touchSwipe.Duration);

                                    if (processedBytes != null && processedBytes.Length > 0)
                                    {
                                        bytesList.Add(processedBytes);
                                    }

                                    byte[] reseBytes = CompilePauseDuration((uint)10);
                                    if (reseBytes != null && reseBytes.Length > 0)
                                    {
                                        bytesList.Add(reseBytes);
                                        pressFirstHoldSelfRedirectDataPosition = 0;
                                    }
                                }
                                //---end TouchSwipe
                            }
                            else if (_activator.MacroSequence[i].IsTouchZoom)
                            {
                                //start touch zoom - should be only gamepad
                                var touchZoom = (MacroTouchZoom)(_activator.MacroSequence[i]);

                                // Zoom follows the same rules as swipes: positive duration, zoom
                                // button, then a pause of 10.
                                if (touchZoom.Duration > 0 && touchZoom.GamepadButton.IsTouchpadZoom())
                                {
                                    byte[] processedBytes = MacroCompiler.CompileVirtualGamepadTouchpadZoom(_activator.MacroSequence.IsHoldUntilRelease, ref maskItemConditions, ref controllerTypeList, ref controllerBitmaskList, touchZoom.GamepadButton, touchZoom.Duration);

                                    if (processedBytes != null && processedBytes.Length > 0)
                                    {
                                        bytesList.Add(processedBytes);
                                    }

                                    byte[] reseBytes = CompilePauseDuration((uint)10);
                                    if (reseBytes != null && reseBytes.Length > 0)
                                    {
                                        bytesList.Add(reseBytes);
                                        pressFirstHoldSelfRedirectDataPosition = 0;
                                    }
                                }
                                //---end TouchZoom
                            }
                            else if (_activator.MacroSequence[i].IsGamepadStick)
                            {
                                //start adjust gamepad stick deflection
                                var gamepadStickBinding = (MacroGamepadStick)_activator.MacroSequence[i];

                                // Stick items compile only for a stick direction that maps to a
                                // virtual global analog value; other stick items emit nothing.
                                if (gamepadStickBinding.GamepadButtonDescription.Button.IsAnyStickDirection() &&
                                    IsVirtualGlobalAnalogEnumValid(gamepadStickBinding.GamepadButtonDescription.Button, false))
                                {
                                    short deflectionPercents = gamepadStickBinding.DeflectionPercentage;
                                    var virtualStickCommand = gamepadStickBinding.GamepadButtonDescription.Button;

                                    // A negative percentage reverses the axis with RevertStickAxis
                                    // but keeps its sign, so -50 gives -16383 on the reversed
                                    // direction.
                                    if (deflectionPercents < 0)
                                    {
                                        virtualStickCommand = virtualStickCommand.RevertStickAxis();
                                    }

                                    // Without the advanced-mapping license deflection is forced to
                                    // +100 or -100, and relative items to 0, which later makes
                                    // them emit nothing.
                                    if (!licenseData.IsAdvancedMappingFeatureUnlocked)
                                    {
                                        if (deflectionPercents > 0)
                                        {
                                            deflectionPercents = 100;
                                        }

                                        if (deflectionPercents < 0)
                                        {
                                            deflectionPercents = -(100);
                                        }

                                        if (gamepadStickBinding.Relative)
                                        {
                                            deflectionPercents = 0;
                                        }
                                    }

                                    var globalVirtualStickCommand = GetVirtualGlobalAnalogEnum(virtualStickCommand, false);

                                    // Deflection = 32767 * percent / 100 with integer division: 50
                                    // gives 16383, -100 gives -32767.
                                    Int32 commandDeflection = (Int32)(32767 * deflectionPercents / 100);

                                    byte[] macroStickBytes;

                                    if (gamepadStickBinding.Relative)
                                    {
                                        // Relative moves with 0 deflection emit nothing, not even
                                        // the axis lock records.
                                        if (commandDeflection != 0)
                                        {
                                            byte varGlobalLockedAxis = MacroCompiler.GetVarGlobalLockedVirtualRelativeAxis(MacroCompiler.GetVarGlobalVirtualStickRelativeAxis(globalVirtualStickCommand));
                                            byte varLocalLockedAxis = (byte)MacroCompiler.GetVarLocalLockedVirtualRelativeAxis(varGlobalLockedAxis);
                                            bool isRelativeAxisLockAvailable = varGlobalLockedAxis != 0 && varLocalLockedAxis != 0;

                                            // When a lock variable exists for the axis, a wait
                                            // loop comes first: copy the global lock to local,
                                            // test it, and jump back to the loop start; then the
                                            // lock is set. After the move the lock is cleared
                                            // again.
                                            if (isRelativeAxisLockAvailable)
                                            {
                                                var isVirtualStickAxisFreeToUse = new List<byte[]>()
                                                {
                                                    MacroCompiler.SetVarGlobalToLocal(varGlobalLockedAxis, varLocalLockedAxis, 8),
                                                    new byte[] { 174, varLocalLockedAxis, 0, 0, 6, 0, 20, 1, 0 },
                                                };

                                                int virtualStickAxisFreeToUseResultSize = XBUtils.GetListRangeElementsTotalSize(ref isVirtualStickAxisFreeToUse, 0, isVirtualStickAxisFreeToUse.Count);
                                                // Offset = -(size + 3), back to the first byte of
                                                // the wait loop. Example: a 15-byte loop body gives
                                                // -18, stored as 238 and 255.
                                                int virtualStickAxisFreeToUseResultNewSize = 0 - (virtualStickAxisFreeToUseResultSize + 3);
                                                byte virtualStickAxisFreeToUseResultBytePositionLow = (byte)(virtualStickAxisFreeToUseResultNewSize & 255);
                                                byte virtualStickAxisFreeToUseResultBytePositionHigh = (byte)((virtualStickAxisFreeToUseResultNewSize >> 8) & 255);

                                                byte[] virtualStickCounterJmpByValueByte = new byte[]
                                                {
                                                    6, virtualStickAxisFreeToUseResultBytePositionLow, virtualStickAxisFreeToUseResultBytePositionHigh
                                                };

                                                isVirtualStickAxisFreeToUse.Add(virtualStickCounterJmpByValueByte);
                                                isVirtualStickAxisFreeToUse.Add(MacroCompiler.SetVarGlobalTrue(varGlobalLockedAxis, varLocalLockedAxis));

                                                bytesList.Add(isVirtualStickAxisFreeToUse.SelectMany(bytes => bytes).ToArray());
                                            }

                                            // The last argument is true only when the activator's
                                            // own control is a gamepad mouse zone.
                                            macroStickBytes = MacroCompiler.CompileVirtualGamepadStickRelativeDirection(
                                                globalVirtualStickCommand,
                                                commandDeflection,
                                                false,
                                                false,
                                                _activator.ControllerButton.IsGamepad && _activator.ControllerButton.GamepadButton.IsMouseZone()
                                            );

                                            if (macroStickBytes != null && macroStickBytes.Length > 0)
                                            {
                                                bytesList.Add(macroStickBytes);
                                            }

                                            if (isRelativeAxisLockAvailable)
                                            {
                                                bytesList.Add(MacroCompiler.SetVarGlobalFalse(varGlobalLockedAxis, varLocalLockedAxis));
                                            }
                                        }
                                    }
                                    else
                                    {
                                        macroStickBytes = MacroCompiler.CompileVirtualGamepadStickAbsoluteDirection(
                                            globalVirtualStickCommand,
                                            commandDeflection);

                                        if (macroStickBytes != null && macroStickBytes.Length > 0)
                                        {
                                            bytesList.Add(macroStickBytes);
                                        }
                                    }

                                    // Hold-until-release records the stick so the release script
                                    // resets its axis.
                                    if (_activator.MacroSequence.IsHoldUntilRelease)
                                    {
                                        downGamepadSticksList.Add(gamepadStickBinding);
                                    }

                                    // Every stick item is followed by a pause of 10, which resets
                                    // the chunk counter.
                                    byte[] CustomPauseInOneKeyMode = CompilePauseDuration((uint)10);

                                    if (CustomPauseInOneKeyMode != null && CustomPauseInOneKeyMode.Length > 0)
                                    {
                                        bytesList.Add(CustomPauseInOneKeyMode);
                                        pressFirstHoldSelfRedirectDataPosition = 0;
                                    }
                                }
                                //--- end adjust gamepad stick deflection
                            }

                            //macro seq pause
                            if (
                                (_activator.MacroSequence.IsOnetime &&
                                ((i + 1) < _activator.MacroSequence.Count) &&
                                (_activator.MacroSequence[i + 1].IsKeyBinding ||
                                _activator.MacroSequence[i + 1].IsGamepadBinding ||
                                _activator.MacroSequence[i + 1].IsGamepadStick) &&
                                _activator.MacroSequence.KeyDelay > 0) || (
                                _activator.MacroSequence.RepeatCount > 1 && _activator.MacroSequence.IsOnetime &&
                                ((i + 1) < _activator.MacroSequence.Count) &&
                                (_activator.MacroSequence[i + 1].IsBreak || _activator.MacroSequence[i + 1].MacroItemType == MacroItemType.InvalidType) &&
                                _activator.MacroSequence.KeyDelay > 0 &&
                                macro?.MacroKeyType == MacroKeyType.Up) ||
                                (_activator.MacroSequence.RepeatCount > 1 |
                                isTurboFlag |
                                isToggleFlag) && _activator.MacroSequence.IsOnetime && i + 1 == _activator.MacroSequence.Count &&
                                _activator.MacroSequence.KeyDelay > 0 && macro?.MacroKeyType == MacroKeyType.Up)
                            {
                                // Same three KeyDelay cases as for user commands, tested against
                                // the activator's sequence. macro stays null for touch and stick
                                // items, so the two cases that need an up item never match them.
                                byte[] CustomPauseInOneKeyMode = CompilePauseDuration((uint)_activator.MacroSequence.KeyDelay);
                                bytesList.Add(CustomPauseInOneKeyMode);
                                pressFirstHoldSelfRedirectDataPosition = 0;
                            }

                            //Cycle break or limiter
                            if (pressFirstHoldSelfRedirectDataPosition > 30)
                            {
                                // More than 30 chunks since the last pause insert a pause of 10
                                // here too.
                                byte[] pause10 = CompilePauseDuration((uint)10);

                                if (pause10.Length > 0)
                                {
                                    bytesList.Add(pause10);
                                    pressFirstHoldSelfRedirectDataPosition = 0;
                                }
                            }
                        }

                        // Pause items are handled for every sequence, independent of the item
                        // kinds above.
                        if (_activator.MacroSequence[i].IsPause)
                        {
                            var macroPause = (MacroPause)(_activator.MacroSequence[i]);

                            // With no key tracked as down, the pause compiles directly. With a key
                            // down, it is split into CompileLoopPause calls that receive the
                            // timing dictionary, and any remainder under 10 becomes a short
                            // three-byte record.
                            if (downKeysList.Count == 0)
                            {
                                byte[] pauseBytes = CompilePause(macroPause);

                                if (pauseBytes != null && pauseBytes.Length > 0)
                                {
                                    bytesList.Add(pauseBytes);
                                    pressFirstHoldSelfRedirectDataPosition = 0;
                                }
                            }
                            else
                            {
                                uint itemsCountInCycle = GetPauseDuration(macroPause);
                                // totalPause is the part not covered by GetPauseDuration units of
                                // 10: if Duration is 125 and GetPauseDuration returns 12, 125 -
                                // 120 = 5 becomes the record 20, 5, 0.
                                uint totalPause = macroPause.Duration - itemsCountInCycle * 10u;
                                var lastCyclesItemsCount = itemsCountInCycle;

                                // The loop stops as soon as a call leaves the count unchanged, so
                                // it cannot run forever.
                                while (itemsCountInCycle > 0)
                                {
                                    byte[] pausePress = CompileLoopPause(ref itemsCountInCycle, ref downKeysWithTimingList);

                                    if (pausePress != null && pausePress.Length > 0)
                                    {
                                        bytesList.Add(pausePress);
                                        pressFirstHoldSelfRedirectDataPosition = 0;
                                    }

                                    //hack to ignore big K (separately) value
                                    if (lastCyclesItemsCount - itemsCountInCycle == 0)
                                    {
                                        break;
                                    }

                                    lastCyclesItemsCount = itemsCountInCycle;
                                }

                                if (totalPause > 0 && totalPause < 10)
                                {
                                    bytesList.Add(new byte[] { 20, (byte)totalPause, 0 });
                                    pressFirstHoldSelfRedirectDataPosition = 0;
                                }
                            }
                        }

                        // Rumble items: with no key down, rumble, a pause of GetRumbleDuration *
                        // 10 and a stop.
                        if (_activator.MacroSequence[i].IsRumble)
                        {
                            if (downKeysList.Count == 0)
                            {
                                byte[] rumbleBytes = CompileRumble((MacroRumble)(_activator.MacroSequence[i]));

                                if (rumbleBytes != null && rumbleBytes.Length > 0)
                                {
                                    bytesList.Add(rumbleBytes);
                                    pressFirstHoldSelfRedirectDataPosition += 1;
                                }

                                byte[] durationBytes =
                                    CompilePauseDuration(
                                        GetRumbleDuration((MacroRumble)(_activator.MacroSequence[i])) * 10);

                                if (durationBytes != null && durationBytes.Length > 0)
                                {
                                    bytesList.Add(durationBytes);
                                    pressFirstHoldSelfRedirectDataPosition = 0;
                                }

                                byte[] rumbleStopBytes = CompileRumbleStop();
                                if (rumbleStopBytes.Length > 0)
                                {
                                    bytesList.Add(rumbleStopBytes);
                                    pressFirstHoldSelfRedirectDataPosition += 1;
                                }
                            }
                            else
                            {
                                // With a key down, CompileLoopPauseWithRumble is called repeatedly
                                // with the timing dictionary until the duration stops falling,
                                // then a stop record follows.
                                uint rumbleDuration = GetRumbleDuration((MacroRumble)(_activator.MacroSequence[i]));
                                var lastCyclesItemsCount = rumbleDuration;

                                while (rumbleDuration > 0)
                                {
                                    byte[] rumblePauseBytes = CompileLoopPauseWithRumble(ref rumbleDuration, ref downKeysWithTimingList, (MacroRumble)(_activator.MacroSequence[i]));

                                    if (rumblePauseBytes != null && rumblePauseBytes.Length > 0)
                                    {
                                        bytesList.Add(rumblePauseBytes);
                                        pressFirstHoldSelfRedirectDataPosition = 0;
                                    }

                                    //hack to ignore big K value
                                    if (lastCyclesItemsCount - rumbleDuration == 0)
                                    {
                                        break;
                                    }

                                    lastCyclesItemsCount = rumbleDuration;
                                }
                                byte[] rumbleStopBytes = CompileRumbleStop();
                                if (rumbleStopBytes.Length > 0)
                                {
                                    bytesList.Add(rumbleStopBytes);
                                    pressFirstHoldSelfRedirectDataPosition += 1;
                                }
                            }
                        }

                        //break or release
                        if (_activator.MacroSequence[i].IsBreak)
                        {
                            //not break or release in one key mode or shift
                            if (isTurboFlag || isToggleFlag)
                            {
                                // This exit cannot be reached after the early return for breaks
                                // with turbo or toggle.
                                return false;
                            }

                            // Hold-until-release segments end with a counter increment, the
                            // remaining key timings and the releases from CompileLoopGoto.
                            if (_activator.MacroSequence.Count > 0 && _activator.MacroSequence.IsHoldUntilRelease ||
                                (_activator.MacroSequence.Count == 0 && _activator.MappedKeyBytes != 0 && _activator.MappedKeyBytes != 85))
                            {
                                if (_activator.MacroSequence.Count > 0 && _activator.MacroSequence.IsHoldUntilRelease)
                                {
                                    byte[] startReleaseBytes =
                                    {
                                        152,
                                        tempStartReleaseCounterBytePosition,
                                        1,
                                        0
                                    };
                                    bytesList.Add(startReleaseBytes);
                                }

                                // Each pass flushes the smallest remaining key timing; the loop
                                // ends when GetMinNonZeroKeyTiming returns 0.
                                while (true)
                                {
                                    uint timingForRelease = GetMinNonZeroKeyTiming(ref downKeysWithTimingList);

                                    if (timingForRelease == 0)
                                    {
                                        break;
                                    }

                                    byte[] releaseBytes = CompileLoopPause(ref timingForRelease, ref downKeysWithTimingList);

                                    if (releaseBytes != null)
                                    {
                                        if (releaseBytes.Length > 0)
                                        {
                                            bytesList.Add(releaseBytes);
                                        }
                                    }
                                }

                                // CompileLoopGoto receives every held-input list, so each segment
                                // releases what it pressed before the next one starts.
                                byte[] releaseOtherBytes = CompileLoopGoto(ref downKeysWithTimingList,
                                    ref downKeysWithTimingListForNeverEndedButtons, ref downGamepadButtonsList,
                                    ref downGamepadButtonsListForCurveReset, ref downGamepadSticksList,
                                    ref maskItemConditions, ref controllerTypeList, ref controllerBitmaskList,
                                    keyboardData, breakOnShiftChange, modeIndex, isVirtualDS3Profile);
                                if (releaseOtherBytes != null && releaseOtherBytes.Length > 0)
                                {
                                    bytesList.Add(releaseOtherBytes);
                                }
                            }

                            // A repeating sequence closes this segment's loop with a negative
                            // offset equal to the segment size measured from
                            // positionToReplaceLoopCounterJump; a 40-byte segment gives -40. The
                            // interval defaults to 10 when RepeatInterval is 0.
                            if (repeatCount > 1)
                            {
                                int byteListSize = XBUtils.GetListRangeElementsTotalSize(ref bytesList, 0, positionToReplaceLoopCounterJump);
                                int byteListSizeAfterLoopCounter = XBUtils.GetListRangeElementsTotalSize(ref bytesList, 0, bytesList.Count) - byteListSize;
                                byte[] loopingCycleForMacros = repeatInterval > 0 ?
                                CompileRepeatLoopCounter((uint)repeatInterval, 0 - byteListSizeAfterLoopCounter) :
                                CompileRepeatLoopCounter(10u, 0 - byteListSizeAfterLoopCounter);

                                if (loopingCycleForMacros != null && loopingCycleForMacros.Length > 0)
                                {
                                    bytesList.Add(loopingCycleForMacros);
                                }
                            }

                            // Every break then appends a record with the counter slot and value 1,
                            // records naming slots 25 and 26 with 0, and a terminator, so each
                            // segment ends on its own.
                            byte[] releaseCounterAfterBreakBytes = { 152, tempStartReleaseCounterBytePosition, 1, 0 };
                            bytesList.Add(releaseCounterAfterBreakBytes);

                            byte[] maskItemVariablesBytes = { 150, 25, 0, 0 };
                            bytesList.Add(maskItemVariablesBytes);

                            byte[] virtualStickVariablesBytes = { 150, 26, 0, 0 };
                            bytesList.Add(virtualStickVariablesBytes);

                            bytesList.Add(finalTicksByte);

                            // loopCounter counts breaks seen and never exceeds breakCount, so a
                            // jump is inserted for every break.
                            loopCounter++;

                            // The jump goes at the segment's start index, ahead of its chunks, and
                            // carries the segment size and compare value loopCounter + 1: the
                            // first break compares with 2, the second with 3, against a header
                            // that embeds breakCount + 2.
                            if (loopCounter <= breakCount)
                            {
                                int byteListSize = XBUtils.GetListRangeElementsTotalSize(ref bytesList, 0, positionToReplaceLoopCounterJump);
                                int byteListSizeAfterLoopCounter = XBUtils.GetListRangeElementsTotalSize(ref bytesList, 0, bytesList.Count) - byteListSize;
                                byte[] jumpToNextMacrosBytes = CompileJmpGreatOrEqualToNextMacros(tempStartReleaseCounterBytePosition, (byte)(loopCounter + 1), byteListSizeAfterLoopCounter);
                                // Insert shifts later chunks, but the sizes were measured first,
                                // so the jump's length covers exactly the segment that follows it.
                                bytesList.Insert(positionToReplaceLoopCounterJump, jumpToNextMacrosBytes);

                                if (repeatCount > 1)
                                {
                                    byte[] loopCounterBytes = CompileRepeatSetLoopCounter((uint)repeatCount);

                                    if (loopCounterBytes != null && loopCounterBytes.Length > 0)
                                    {
                                        bytesList.Add(loopCounterBytes);
                                    }
                                }

                                // The next segment starts after the new loop counter, at the
                                // current end of the list.
                                positionToReplaceLoopCounterJump = bytesList.Count;
                            }

                            // After the last break, a record with the counter slot and value 1 is
                            // appended.
                            if (loopCounter == breakCount)
                            {
                                bytesList.Add(new byte[] { 150, tempStartReleaseCounterBytePosition, 1, 0 });
                            }

                            //clearing everying after break
                            downKeysList.Clear();
                            // Clearing all tracking gives the next segment a fresh start.
                            downKeysWithTimingList.Clear();
                            downKeysWithTimingListForNeverEndedButtons.Clear();
                            downGamepadButtonsList.Clear();
                            downGamepadButtonsListForCurveReset.Clear();
                            downGamepadSticksList.Clear();
                        }
                    }
                }

                //applying new keys
                if (!isTurboFlag && !isToggleFlag)
                {
                    // Plain compiles close a hold-until-release sequence not ending in a break, or
                    // a single mapped key, by flushing key timings and adding CompileLoopGoto's
                    // releases. The Count > 0 test comes first, so an empty sequence never reads
                    // MacroSequence[Count - 1].
                    if ((_activator.MacroSequence.Count > 0 && _activator.MacroSequence.IsHoldUntilRelease && !_activator.MacroSequence[_activator.MacroSequence.Count - 1].IsBreak) ||
                        (_activator.MacroSequence.Count == 0 && _activator.MappedKeyBytes != 0 && _activator.MappedKeyBytes != 85))
                    {
                        while (true)
                        {
                            uint press5 = GetMinNonZeroKeyTiming(ref downKeysWithTimingList);

                            if (press5 == 0)
                            {
                                break;
                            }

                            byte[] cbytes1 = CompileLoopPause(ref press5, ref downKeysWithTimingList);

                            if (cbytes1 != null)
                            {
                                if (cbytes1.Length > 0)
                                {
                                    bytesList.Add(cbytes1);
                                }
                            }
                        }

                        byte[] cbytes3 = CompileLoopGoto(ref downKeysWithTimingList,
                            ref downKeysWithTimingListForNeverEndedButtons, ref downGamepadButtonsList,
                            ref downGamepadButtonsListForCurveReset, ref downGamepadSticksList,
                            ref maskItemConditions, ref controllerTypeList, ref controllerBitmaskList,
                            keyboardData, breakOnShiftChange, modeIndex, isVirtualDS3Profile);

                        if (cbytes3 != null)
                        {
                            if (cbytes3.Length > 0)
                            {
                                bytesList.Add(cbytes3);
                            }
                        }
                    }

                    // Repeating sequences close with a loop jump over everything after the loop
                    // counter.
                    if (repeatCount > 1)
                    {
                        //gamepad stick compensation macros add before the loop jump
                        if (_activator.MacroSequence.Count > 0 && _activator.MacroSequence.IsOnetime)
                        {
                            // For one-time sequences the last stick compensation item is compiled
                            // before that jump, so it sits inside the repeated part.
                            if (_activator.MacroSequence.Any(x => x.IsGamepadStickCompensation) && licenseData.IsMacroFeatureUnlocked)
                            {
                                var compensationMacrosStick = _activator.MacroSequence.Last(x => x.IsGamepadStickCompensation);
                                if (compensationMacrosStick != null)
                                {
                                    var gamepadStickCompensationMacro = (MacroGamepadStickCompensation)compensationMacrosStick;
                                    CompileCompensation(ref gamepadStickCompensationMacro, 1, ref bytesList, licenseData.IsAdvancedMappingFeatureUnlocked);
                                }
                            }
                        }

                        int byteListSize = XBUtils.GetListRangeElementsTotalSize(ref bytesList, 0, positionToReplaceLoopCounterJump);
                        int byteListSizeAfterLoopCounter = XBUtils.GetListRangeElementsTotalSize(ref bytesList, 0, bytesList.Count) - byteListSize;

                        // Nothing is closed when no bytes follow the loop counter.
                        if (byteListSizeAfterLoopCounter > 0)
                        {
                            byte[] loopingCycleForMacros = repeatInterval > 0 ?
                            CompileRepeatLoopCounter((uint)repeatInterval, 0 - byteListSizeAfterLoopCounter) :
                            CompileRepeatLoopCounter(10u, 0 - byteListSizeAfterLoopCounter);

                            if (loopingCycleForMacros != null && loopingCycleForMacros.Length > 0)
                            {
                                bytesList.Add(loopingCycleForMacros);
                            }
                        }
                    }

                    //gamepad stick compensation macros add for last macro step
                    if (repeatCount < 2 && _activator.MacroSequence.Count > 0 && _activator.MacroSequence.IsOnetime)
                    {
                        // Without repetition the last compensation item is appended once at the
                        // end instead.
                        if (_activator.MacroSequence.Any(x => x.IsGamepadStickCompensation) && licenseData.IsMacroFeatureUnlocked)
                        {
                            var compensationMacrosStick = _activator.MacroSequence.Last(x => x.IsGamepadStickCompensation);
                            if (compensationMacrosStick != null)
                            {
                                var gamepadStickCompensationMacro = (MacroGamepadStickCompensation)compensationMacrosStick;
                                CompileCompensation(ref gamepadStickCompensationMacro, 1, ref bytesList, licenseData.IsAdvancedMappingFeatureUnlocked);
                            }
                        }
                    }
                }
                else if (isTurboFlag)
                {
                    //start isTurboFlag
                    if (_activator.MacroSequence.Count > 0 && _activator.MacroSequence.IsOnetime)
                    {
                        // Turbo loop tail: compensation for one-time sequences, then the turbo
                        // delay, mask compare records, the tilt records again and the backward
                        // jump.
                        if (_activator.MacroSequence.Any(x => x.IsGamepadStickCompensation) && licenseData.IsMacroFeatureUnlocked)
                        {
                            var compensationMacrosStick = _activator.MacroSequence.Last(x => x.IsGamepadStickCompensation);
                            if (compensationMacrosStick != null)
                            {
                                var gamepadStickCompensationMacro = (MacroGamepadStickCompensation)compensationMacrosStick;
                                CompileCompensation(ref gamepadStickCompensationMacro, 1, ref bytesList, licenseData.IsAdvancedMappingFeatureUnlocked);
                            }
                        }
                    }

                    // The turbo delay is TurboDelay, or 10 when it is 0.
                    if (_activator.TurboDelay == 0)
                    {
                        byte[] cbytes5 = CompilePauseDuration((uint)10);
                        bytesList.Add(cbytes5);
                    }
                    else
                    {
                        byte[] cbytes5 = CompilePauseDuration(_activator.TurboDelay);
                        bytesList.Add(cbytes5);
                    }

                    if (maskItemConditions.Count > 0)
                    {
                        if (XBUtils.IsMaskItemConditionsValid(maskItemConditions,
                                controllerTypeList, controllerBitmaskList))
                        {
                            int maskLoopCount = 0;

                            foreach (var compilerMaskItem in maskItemConditions)
                            {
                                int indexOnController = -1;
                                // Same index resolution and alignment rules as the rumble turbo
                                // path, but the compare record here is eight bytes instead of
                                // eighteen.
                                int realBitmask = controllerBitmaskList[maskLoopCount];

                                if (compilerMaskItem.ControllerFamily.IsGamepad() && IsGamepadButtonValid(compilerMaskItem.GamepadButton, controllerTypeList[maskLoopCount], compilerMaskItem.IsTiltMode))
                                {
                                    if (compilerMaskItem.VirtualGlobalButton.IsGlobal)
                                    {
                                        indexOnController = (int)compilerMaskItem.VirtualGlobalButton.GetVirtualGlobalButtonIndex();
                                        realBitmask = 0;
                                    }
                                    else
                                    {
                                        indexOnController = (byte)MacroCompiler.GetGamepadButtonIndex(
                                            compilerMaskItem.GamepadButton,
                                            controllerTypeList[maskLoopCount],
                                            compilerMaskItem.IsTiltMode,
                                            false,
                                            false
                                        );
                                    }
                                }
                                else if (compilerMaskItem.ControllerFamily.IsKeyboardOrMouse() && KeyScanCodeV2.IsPeripheralValid(compilerMaskItem.KeyScanCode))
                                {
                                    if (compilerMaskItem.VirtualGlobalButton.IsGlobal)
                                    {
                                        indexOnController = (int)compilerMaskItem.VirtualGlobalButton.GetVirtualGlobalButtonIndex();
                                        realBitmask = 0;
                                    }
                                    else
                                    {
                                        indexOnController = (byte)((compilerMaskItem.KeyScanCode.IsMouse ?
                                            (UInt16)KeyScanCodeV2.GetMouseServiceButton(compilerMaskItem.KeyScanCode) :
                                            (UInt16)KeyScanCodeV2.GetIndex(compilerMaskItem.KeyScanCode)) - 1);
                                    }
                                }

                                if (indexOnController == -1)
                                {
                                    maskLoopCount++;
                                    continue;
                                }

                                byte[] maskCompareBytes = new byte[]
                                {
                                    30,
                                    (byte)(realBitmask % 256),
                                    (byte)(realBitmask / 256),
                                    (byte)(indexOnController % 256),
                                    (byte)(indexOnController / 256),
                                    1,
                                    0,
                                    0
                                };

                                maskLoopCount++;
                                bytesList.Add(maskCompareBytes);
                            }

                            // The tilt records are repeated only when the mask conditions were
                            // valid.
                            if (controllerContainsAnyWheels)
                            {
                                bytesList.Add(SetVarGlobalBitToLocal(36, 159, GetFirstNonZeroBit((ushort)controllerBitmaskList[0])));
                                bytesList.Add(tiltTriggersBytes);
                            }
                        }
                    }

                    //setting up self-redirect jump command after over all constructions ^^^ to read how much bytes it takes
                    int tempTurboTriggersJumpSize = XBUtils.GetListRangeElementsTotalSize(ref bytesList, 0, bytesList.Count);
                    // Offset = loopBypass - (total + 3). With loopBypass 4 and 60 bytes in the
                    // list it is 4 - 63 = -59, stored as 197 and 255; with loopBypass 0 the jump
                    // lands on the first byte of the script.
                    int tempTurboTriggersJumpNewSize = loopBypass - (tempTurboTriggersJumpSize + 3);
                    byte tempTurboTurboTriggersJumpNewSizeLow = (byte)(tempTurboTriggersJumpNewSize & 255);
                    byte tempTurboTurboTriggersJumpNewSizeHigh = (byte)((tempTurboTriggersJumpNewSize >> 8) & 255);

                    //cycle for hold
                    byte[] tempTurboTriggersJump = new byte[]
                    {
                        6,
                        tempTurboTurboTriggersJumpNewSizeLow,
                        tempTurboTurboTriggersJumpNewSizeHigh
                    };

                    bytesList.Add(tempTurboTriggersJump);
                    //end isTurboFlag
                }
                else if (isToggleFlag)
                {
                    // Toggle loop: the closing pause is 10 unless the repeat settings below change
                    // it.
                    uint togglePause = 10;
                    byte[] keyboardRepeatBytes = null;

                    // A single keyboard mapping below 240 with key repeat enabled adds a press
                    // before the closing part.
                    if (_activator.MacroSequence.Count == 0 && _activator.MappedKeyBytes != 0 && _activator.MappedKeyBytes != 85 && _activator.MappedKeyBytes < 240 &&
                        keyboardData.VirtualKeyboardRepeatRate != KeyboardRepeatType.Disabled)
                    {
                        bytesList.Add(new byte[] { 60, (byte)_activator.MappedKeyBytes });

                        // Default repeat adds an eight-byte record in place of the pause; slow
                        // repeat at 50 makes the pause 50 instead of 10.
                        if (keyboardData.VirtualKeyboardRepeatRate == default(KeyboardRepeatType))
                        {
                            keyboardRepeatBytes = new byte[] { 214, 24, 0, 36, 0, 32, 22, 32 };
                        }
                        else if (keyboardData.VirtualKeyboardRepeatRate == KeyboardRepeatType.Slow && keyboardData.VirtualKeyboardRepeatValueInMs == 50)
                        {
                            togglePause = 50;
                        }
                    }

                    // Only an empty sequence with a mapped byte of 240 or more skips the loop;
                    // everything else gets the repeat record or pause and the jump back to
                    // loopBypassZeroRumble.
                    if (_activator.MacroSequence.Count != 0 || _activator.MappedKeyBytes == 0 || _activator.MappedKeyBytes == 85 || _activator.MappedKeyBytes < 240)
                    {
                        if (keyboardRepeatBytes != null)
                        {
                            bytesList.Add(keyboardRepeatBytes);
                        }
                        else
                        {
                            bytesList.Add(CompilePauseDuration(togglePause));
                        }

                        int toggleJumpSize = XBUtils.GetListRangeElementsTotalSize(ref bytesList, 0, bytesList.Count);
                        // Example: loopBypassZeroRumble 12 and 30 bytes in the list give 12 - 33 =
                        // -21, stored as 235 and 255.
                        int toggleJumpNewSize = loopBypassZeroRumble - (toggleJumpSize + 3);
                        byte toggleJumpNewSizeLow = (byte)(toggleJumpNewSize & 255);
                        byte toggleJumpNewSizeHigh = (byte)((toggleJumpNewSize >> 8) & 255);

                        bytesList.Add(new byte[] { 6, toggleJumpNewSizeLow, toggleJumpNewSizeHigh });
                    }
                }

                //lets concat bytes
                if (bytesList.Count > 0)
                {
                    // Assembly of the general pass; the press script ends with the 0 terminator
                    // unless bAddFinalReturnByte is false.
                    if (bAddFinalReturnByte)
                    {
                        bytesList.Add(finalTicksByte);
                    }

                    // && binds tighter than ||: the block runs for turbo, or for a non-toggle
                    // compile that is a single mapped key or a hold-until-release sequence.
                    if (((_activator.MacroSequence.Count == 0 && _activator.MappedKeyBytes != 0 &&
                        _activator.MappedKeyBytes != 85) || _activator.MacroSequence.IsHoldUntilRelease) && !isToggleFlag || isTurboFlag)
                    {
                        // A single touchpad touch mapping releases both fingers on release.
                        if (_activator.MacroSequence.Count == 0 && KeyScanCodeV2.IsMappedVirtualGamepadTouchpad(_activator.MappedKeyBytes))
                        {
                            KeyScanCodeV2 keyScanCode = KeyScanCodeV2.GetKeyScanCodeByIndex(_activator.MappedKeyBytes);

                            if (keyScanCode != KeyScanCodeV2.NoMap)
                            {
                                GamepadButton originGamepadButton = KeyScanCodeV2.FindGamepadButtonByKeyScanCode(keyScanCode);

                                if (originGamepadButton.IsTouchpadOneFingerTouch()
                                    || originGamepadButton.IsTouchpadTwoFingersTouch())
                                {
                                    releaseTriggersList.Add(MacroCompiler.CompileVirtualGamepadTouchpadTwoFingersRelease());
                                }
                            }
                        }

                        // A single stick direction mapping sets the direction back to 0 on
                        // release.
                        if (_activator.MacroSequence.Count == 0 && KeyScanCodeV2.IsMappedVirtualGamepadStickDirection(_activator.MappedKeyBytes))
                        {
                            KeyScanCodeV2 keyScanCode = KeyScanCodeV2.GetKeyScanCodeByIndex(_activator.MappedKeyBytes);

                            if (keyScanCode != KeyScanCodeV2.NoMap)
                            {
                                GamepadButton originGamepadButton = KeyScanCodeV2.FindGamepadButtonByKeyScanCode(keyScanCode);

                                if (IsVirtualGlobalAnalogEnumValid(originGamepadButton, false))
                                {
                                    byte[] releaseBytesForTempMapping = CompileVirtualGamepadStickAbsoluteDirection(GetVirtualGlobalAnalogEnum(originGamepadButton, false), 0);

                                    if (releaseBytesForTempMapping != null)
                                    {
                                        releaseTriggersList.Add(releaseBytesForTempMapping);
                                    }
                                }
                            }
                        }

                        // Hold-until-release releases what the sequence left held: sticks,
                        // triggers, DS3 buttons and touches.
                        if (_activator.MacroSequence.IsHoldUntilRelease)
                        {
                            // For each stick axis used by a held stick, one zero reset is emitted,
                            // named by the axis's right or up direction.
                            List<GamepadButton> downGamepadStickAxisList = new List<GamepadButton>();

                            if (downGamepadSticksList != null)
                            {
                                // Stick resets are built only when every held stick maps to a
                                // virtual global analog value.
                                if (downGamepadSticksList.All(x => IsVirtualGlobalAnalogEnumValid(x.GamepadButtonDescription.Button, false)))
                                {
                                    if (downGamepadSticksList.Any(
                                            x => !x.Relative && x.GamepadButtonDescription.Button == GamepadButton.BTN_LEFT_THUMBSTICK_LEFT ||
                                                 x.GamepadButtonDescription.Button == GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT))
                                    {
                                        downGamepadStickAxisList.Add(GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT);
                                    }

                                    if (downGamepadSticksList.Any(
                                            x => !x.Relative && x.GamepadButtonDescription.Button == GamepadButton.BTN_LEFT_THUMBSTICK_UP ||
                                                 x.GamepadButtonDescription.Button == GamepadButton.BTN_LEFT_THUMBSTICK_DOWN))
                                    {
                                        downGamepadStickAxisList.Add(GamepadButton.BTN_LEFT_THUMBSTICK_UP);
                                    }

                                    if (downGamepadSticksList.Any(
                                            x => !x.Relative && x.GamepadButtonDescription.Button == GamepadButton.BTN_RIGHT_THUMBSTICK_LEFT ||
                                                 x.GamepadButtonDescription.Button == GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT))
                                    {
                                        downGamepadStickAxisList.Add(GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT);
                                    }

                                    if (downGamepadSticksList.Any(
                                            x => !x.Relative && x.GamepadButtonDescription.Button == GamepadButton.BTN_RIGHT_THUMBSTICK_UP ||
                                                 x.GamepadButtonDescription.Button == GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN))
                                    {
                                        downGamepadStickAxisList.Add(GamepadButton.BTN_RIGHT_THUMBSTICK_UP);
                                    }

                                    if (downGamepadStickAxisList.Count > 0)
                                    {
                                        foreach (var AxisInList in downGamepadStickAxisList)
                                        {
                                            //releasing all used left/right axis - now reset them all
                                            byte[] resetBytes = MacroCompiler.CompileVirtualGamepadStickAbsoluteDirection(
                                                        GetVirtualGlobalAnalogEnum(AxisInList, false),
                                                        0);

                                            if (resetBytes != null)
                                            {
                                                releaseTriggersList.Add(resetBytes);
                                            }
                                        }
                                    }

                                    // Held relative sticks share one reset, with 255.
                                    if (downGamepadSticksList.Any(x => x.Relative))
                                    {
                                        byte[] resetBytes = MacroCompiler.ResetVirtualGamepadStickRelativeDirection(255);

                                        if (resetBytes != null)
                                        {
                                            releaseTriggersList.Add(resetBytes);
                                        }
                                    }
                                }
                            }
                            //----- same from down gamepad list

                            if (downGamepadButtonsList != null)
                            {
                                // Held triggers get a zero absolute value on release.
                                if (downGamepadButtonsList.Any(x => { return x.GamepadButtonDescription.Button == GamepadButton.BTN_LEFT_TRIGGER; }))
                                {
                                    byte[] resetBytes =
                                        MacroCompiler.CompileVirtualGamepadTriggerButtonAbs(GamepadButton.BTN_LEFT_TRIGGER, 0);

                                    if (resetBytes != null)
                                    {
                                        releaseTriggersList.Add(resetBytes);
                                    }
                                }

                                if (downGamepadButtonsList.Any(x =>
                                {
                                    return x.GamepadButtonDescription.Button ==
                                        GamepadButton.BTN_RIGHT_TRIGGER;
                                }))
                                {
                                    byte[] resetBytes =
                                        MacroCompiler.CompileVirtualGamepadTriggerButtonAbs(GamepadButton.BTN_RIGHT_TRIGGER, 0);

                                    if (resetBytes != null)
                                    {
                                        releaseTriggersList.Add(resetBytes);
                                    }
                                }

                                // On a DS3 profile the same is done for BUTTON_1 to BUTTON_6 and
                                // the four D-pad directions.
                                if (isVirtualDS3Profile)
                                {
                                    if (downGamepadButtonsList.Any(x =>
                                    {
                                        return x.GamepadButtonDescription.Button ==
                                            GamepadButton.BUTTON_1;
                                    }))
                                    {
                                        byte[] resetBytes =
                                            MacroCompiler.CompileVirtualGamepadTriggerButtonAbs(GamepadButton.BUTTON_1, 0);

                                        if (resetBytes != null)
                                        {
                                            releaseTriggersList.Add(resetBytes);
                                        }
                                    }

                                    if (downGamepadButtonsList.Any(x =>
                                    {
                                        return x.GamepadButtonDescription.Button ==
                                            GamepadButton.BUTTON_2;
                                    }))
                                    {
                                        byte[] resetBytes =
                                            MacroCompiler.CompileVirtualGamepadTriggerButtonAbs(GamepadButton.BUTTON_2, 0);

                                        if (resetBytes != null)
                                        {
                                            releaseTriggersList.Add(resetBytes);
                                        }
                                    }

                                    if (downGamepadButtonsList.Any(x =>
                                    {
                                        return x.GamepadButtonDescription.Button ==
                                            GamepadButton.BUTTON_3;
                                    }))
                                    {
                                        byte[] resetBytes =
                                            MacroCompiler.CompileVirtualGamepadTriggerButtonAbs(GamepadButton.BUTTON_3, 0);

                                        if (resetBytes != null)
                                        {
                                            releaseTriggersList.Add(resetBytes);
                                        }
                                    }

                                    if (downGamepadButtonsList.Any(x =>
                                    {
                                        return x.GamepadButtonDescription.Button ==
                                            GamepadButton.BUTTON_4;
                                    }))
                                    {
                                        byte[] resetBytes =
                                            MacroCompiler.CompileVirtualGamepadTriggerButtonAbs(GamepadButton.BUTTON_4, 0);

                                        if (resetBytes != null)
                                        {
                                            releaseTriggersList.Add(resetBytes);
                                        }
                                    }

                                    if (downGamepadButtonsList.Any(x =>
                                    {
                                        return x.GamepadButtonDescription.Button ==
                                            GamepadButton.BUTTON_5;
                                    }))
                                    {
                                        byte[] resetBytes =
                                            MacroCompiler.CompileVirtualGamepadTriggerButtonAbs(GamepadButton.BUTTON_5, 0);

                                        if (resetBytes != null)
                                        {
                                            releaseTriggersList.Add(resetBytes);
                                        }
                                    }

                                    if (downGamepadButtonsList.Any(x =>
                                    {
                                        return x.GamepadButtonDescription.Button ==
                                            GamepadButton.BUTTON_6;
                                    }))
                                    {
                                        byte[] resetBytes =
                                            MacroCompiler.CompileVirtualGamepadTriggerButtonAbs(GamepadButton.BUTTON_6, 0);

                                        if (resetBytes != null)
                                        {
                                            releaseTriggersList.Add(resetBytes);
                                        }
                                    }

                                    if (downGamepadButtonsList.Any(x =>
                                    {
                                        return x.GamepadButtonDescription.Button ==
                                            GamepadButton.BTN_DPAD_DOWN;
                                    }))
                                    {
                                        byte[] resetBytes =
                                            MacroCompiler.CompileVirtualGamepadTriggerButtonAbs(GamepadButton.BTN_DPAD_DOWN, 0);

                                        if (resetBytes != null)
                                        {
                                            releaseTriggersList.Add(resetBytes);
                                        }
                                    }

                                    if (downGamepadButtonsList.Any(x =>
                                    {
                                        return x.GamepadButtonDescription.Button ==
                                            GamepadButton.BTN_DPAD_UP;
                                    }))
                                    {
                                        byte[] resetBytes =
                                            MacroCompiler.CompileVirtualGamepadTriggerButtonAbs(GamepadButton.BTN_DPAD_UP, 0);

                                        if (resetBytes != null)
                                        {
                                            releaseTriggersList.Add(resetBytes);
                                        }
                                    }

                                    if (downGamepadButtonsList.Any(x =>
                                    {
                                        return x.GamepadButtonDescription.Button ==
                                            GamepadButton.BTN_DPAD_LEFT;
                                    }))
                                    {
                                        byte[] resetBytes =
                                            MacroCompiler.CompileVirtualGamepadTriggerButtonAbs(GamepadButton.BTN_DPAD_LEFT, 0);

                                        if (resetBytes != null)
                                        {
                                            releaseTriggersList.Add(resetBytes);
                                        }
                                    }

                                    if (downGamepadButtonsList.Any(x =>
                                    {
                                        return x.GamepadButtonDescription.Button ==
                                            GamepadButton.BTN_DPAD_RIGHT;
                                    }))
                                    {
                                        byte[] resetBytes =
                                            MacroCompiler.CompileVirtualGamepadTriggerButtonAbs(GamepadButton.BTN_DPAD_RIGHT, 0);

                                        if (resetBytes != null)
                                        {
                                            releaseTriggersList.Add(resetBytes);
                                        }
                                    }
                                }
                            }
                            //----- end down gamepad button list

                            //reset touchpad at the end to release all touches
                            if ((touchpadCount + touchZoomCount + touchSwipeCount) > 0 && _activator.MacroSequence.Count > 0)
                            {
                                // Touch, swipe or zoom items in a sequence end the release part
                                // with the one-byte record 2 and a two-finger release.
                                releaseTriggersList.Add(new byte[] { 2 });
                                releaseTriggersList.Add(MacroCompiler.CompileVirtualGamepadTouchpadTwoFingersRelease());
                            }
                        }

                        //start process mouse analog release for one key mapping
                        if (_activator.MacroSequence.Count == 0 && KeyScanCodeV2.IsMappedKeyByteMouseAnalog(_activator.MappedKeyBytes))
                        {
                            // A single analog-mouse mapping gets terminator 4 here; the no-break
                            // case below adds another.
                            releaseTriggersList.Add(finalTicksWithMappingResetForVirtualButtonsByte);
                        }
                        //--- end process mouse analog release for one key mapping

                        if (_activator.MacroSequence.Count == 0 && KeyScanCodeV2.IsMappedVirtualGamepadTouchpadSwipe(_activator.MappedKeyBytes))
                        {
                            // A single swipe mapping adds the 0 terminator.
                            releaseTriggersList.Add(finalTicksByte);
                        }

                        // The release script gets terminator 4 without breaks and 3 with breaks.
                        if (breakCount == 0)
                        {
                            // Turbo one-time sequences with no release chunks yet get trigger
                            // releases from AnalyzeTriggerRelease.
                            if (isTurboFlag && _activator.MacroSequence.Count > 0 && _activator.MacroSequence.IsOnetime && releaseTriggersList.Count == 0)
                            {
                                MacroCompiler.MacroCompilerButtonBinding.AnalyzeTriggerRelease(ref releaseTriggersList, _activator, isVirtualDS3Profile, false);

                                // If the sequence has stick items, the stick resets follow.
                                if (gamepadBindingsCount > 0)
                                {
                                    if (_activator.MacroSequence.Any(x => x.IsGamepadStick && ((MacroGamepadStick)x).Relative))
                                    {
                                        var relativeSticksList = _activator.MacroSequence.Where(x => x.IsGamepadStick && ((MacroGamepadStick)x).Relative).ToList();
                                        var processedLockedAxisList = new List<byte>();

                                        // Relative axis locks are cleared once per lock variable,
                                        // even when several sticks share it.
                                        foreach (var relativeStick in relativeSticksList)
                                        {
                                            byte varGlobalLockedAxis = MacroCompiler.GetVarGlobalLockedVirtualRelativeAxis(MacroCompiler.GetVarGlobalVirtualStickRelativeAxis(GetVirtualGlobalAnalogEnum(((MacroGamepadStick)relativeStick).GamepadButtonDescription.Button, false)));
                                            byte varLocalLockedAxis = (byte)MacroCompiler.GetVarLocalLockedVirtualRelativeAxis(varGlobalLockedAxis);

                                            if (!processedLockedAxisList.Contains(varGlobalLockedAxis))
                                            {
                                                releaseTriggersList.Add(MacroCompiler.SetVarGlobalFalse(varGlobalLockedAxis, varLocalLockedAxis));
                                                processedLockedAxisList.Add(varGlobalLockedAxis);
                                            }
                                        }
                                    }

                                    // The stick-axis reset sits between the one-byte records 2 and
                                    // 1.
                                    releaseTriggersList.Add(new byte[] { 2 });
                                    releaseTriggersList.Add(MacroCompiler.ResetVirtualStickAxis(true));
                                    releaseTriggersList.Add(new byte[] { 1 });
                                }
                            }

                            // Checked after the block above, so the touch release is added only
                            // when that block left the release list empty.
                            if (isTurboFlag && _activator.MacroSequence.Count > 0 && _activator.MacroSequence.IsOnetime && (touchSwipeCount + touchZoomCount) > 0 && releaseTriggersList.Count == 0)
                            {
                                releaseTriggersList.Add(new byte[] { 2 });
                                releaseTriggersList.Add(MacroCompiler.CompileVirtualGamepadTouchpadTwoFingersRelease());
                                releaseTriggersList.Add(new byte[] { 1 });
                            }

                            releaseTriggersList.Add(finalTicksWithMappingResetForVirtualButtonsByte);
                        }
                        else
                        {
                            // Sequences with breaks end the release script with 3 instead of 4.
                            releaseTriggersList.Add(finalTicksWithMappingResetByte);
                        }
                    }

                    // The release cache is assigned only when the press script has bytes.
                    _activatorCompiledPressMacroBytes = bytesList.SelectMany(bytes => bytes).ToArray();

                    if (_activatorCompiledPressMacroBytes.Length > 0)
                    {
                        _activatorCompiledReleaseMacroBytes = releaseTriggersList.SelectMany(bytes => bytes).ToArray();
                        // Only then does the general pass return true.
                        isBytesListContainStickPressOrHoldUntilReleaseWithStickModifier = true;
                    }
                }

                //lets concat bytes for one key mapping
                if (oneKeyMappingBytesList.Count > 0)
                {
                    // The one-key script is assigned whenever any one-key chunk exists,
                    // independent of the press result.
                    if (bAddFinalReturnByte)
                    {
                        oneKeyMappingBytesList.Add(finalTicksByte);
                    }

                    // With bAddFinalReturnByte false the one-key script ends without the 0
                    // terminator.
                    _activatorCompiledOneKeyMappingBytes = oneKeyMappingBytesList.SelectMany(bytes => bytes).ToArray();
                }

                // False here means the general pass emitted no press bytes; the one-key cache may
                // still have been set above.
                return isBytesListContainStickPressOrHoldUntilReleaseWithStickModifier;
            }
        }
    }
}
