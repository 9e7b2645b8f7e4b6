/*
 * Builds the byte-coded macro blocks a button binding uses for toggle counters, and dispatches
 * activator compilation for that binding. Each toggle builder emits a six-byte counter header
 * whose last two bytes hold the little-endian length of everything appended after it. It then adds
 * reset blocks for the virtual stick, axes, touchpad and triggers, plus face buttons and D-pad
 * when the device is a virtual DS3, and ends with a one-byte terminator. The release variant can
 * place a jump-to-layer reset block, built per mask condition, right after the header. The
 * activator entry points clear the instance's cached press and release byte arrays, set their own
 * counter field to -1, and delegate to CompileCustomActivator, CompileOnlySingleActivator or
 * CompileAllActivators.
 */
namespace reWASDCommon.MacroCompilers {
    using System.Collections.Generic;
    using System.Linq;
    using reWASDCommon.Infrastructure.Enums;
    using XBEliteWPF.Infrastructure;
    using static MacroCompiler;
    using ActivatorXBBinding = XBEliteWPF.Infrastructure.KeyBindingsModel.ActivatorXB.ActivatorXBBinding;
    using Profile = BelsaZo.REWASD_CONTROLLER_PROFILE;

    public static partial class MacroCompiler {
      public partial class MacroCompilerButtonBinding {
        #region METHOD

        /// <summary>
        /// Builds the release macro that runs when the toggle counter reaches maxCounter. Output
        /// layout: counter header, optional jump-to-layer reset, stick toggle reset, stick axis
        /// reset, optional touchpad two-finger release, optional trigger resets, optional DS3
        /// button and D-pad resets, and the end byte 4. Each optional block is compiled only when
        /// its flag is true. Its length joins the header's length field only in that case, and the
        /// block is appended only in that case. The header therefore describes exactly the bytes
        /// that follow it.
        /// </summary>
        private byte[] CompileToggleCounterCheckMax_ReleaseMacro(
          byte maxCounter,
          bool isVirtualTouchpadPresent,
          bool isGamepadLeftTriggerMacroSequencePresent,
          bool isGamepadRightTriggerMacroSequencePresent,
          bool resetJumpToLayer, // if True:  additional instructions are added to the release macro to jump to layer by the release signal
          ref List<MaskItemConditionCompiler> maskItemConditions,
          bool isVirtualDS3,
          bool isGamepadButton1MacroSequencePresent,
          bool isGamepadButton2MacroSequencePresent,
          bool isGamepadButton3MacroSequencePresent,
          bool isGamepadButton4MacroSequencePresent,
          bool isGamepadButton5MacroSequencePresent,
          bool isGamepadButton6MacroSequencePresent,
          bool isGamepadDpadDownMacroSequencePresent,
          bool isGamepadDpadUpMacroSequencePresent,
          bool isGamepadDpadLeftMacroSequencePresent,
          bool isGamepadDpadRightMacroSequencePresent
        ) {
          // Blocks are collected in order and flattened at the end. The order of Add calls is the
          // byte order of the finished macro.
          var resultReleaseMacro = new List<byte[]>();
          // These two blocks are always present, so their lengths are always part of sizeMacro.
          var resetVirtualStickToggle = ResetVirtualStickToggle();
          var virtualDeviceSettingsOrig = ResetVirtualStickAxis(true);

          // A size of 0 means "not compiled". The append step below relies on it, together with
          // the flag, to skip the block.
          byte[] compileVirtualGamepadTouchpadTwoFingersRelease = null;
          var sizeOfCompiledVirtualGamepadTouchpadTwoFingersMapping = 0;
          if (isVirtualTouchpadPresent) {
            compileVirtualGamepadTouchpadTwoFingersRelease = CompileVirtualGamepadTouchpadTwoFingersRelease();
            sizeOfCompiledVirtualGamepadTouchpadTwoFingersMapping =
                compileVirtualGamepadTouchpadTwoFingersRelease.Length;
          }

          byte[] compiledVirtualGamepadTriggerButtonAbsOfGamepadLeftTriggerMacroSequencePresent = null;
          var sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadLeftTriggerMacroSequencePresent = 0;
          // Each trigger or button reset is the same call with value 0 and minThreshold 32768.
          // Only the GamepadButton differs, so adding another button means copying one compile
          // block, one size line and one append block.
          if (isGamepadLeftTriggerMacroSequencePresent) {
            compiledVirtualGamepadTriggerButtonAbsOfGamepadLeftTriggerMacroSequencePresent =
                CompileVirtualGamepadTriggerButtonAbs( //-32768...00...+32768
                    GamepadButton.BTN_LEFT_TRIGGER,
                    0,
                    additionalStickNativeMode: false,
                    minThreshold: 32768
                );
            sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadLeftTriggerMacroSequencePresent =
                compiledVirtualGamepadTriggerButtonAbsOfGamepadLeftTriggerMacroSequencePresent.Length;
          }

          byte[] compiledVirtualGamepadTriggerButtonAbsOfGamepadRightTriggerMacroSequencePresent = null;
          var sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadRightTriggerMacroSequencePresent = 0;
          if (isGamepadRightTriggerMacroSequencePresent) {
            compiledVirtualGamepadTriggerButtonAbsOfGamepadRightTriggerMacroSequencePresent =
                CompileVirtualGamepadTriggerButtonAbs( //-32768...00...+32768
                    GamepadButton.BTN_RIGHT_TRIGGER,
                    0,
                    additionalStickNativeMode: false,
                    minThreshold: 32768
                );
            sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadRightTriggerMacroSequencePresent =
                compiledVirtualGamepadTriggerButtonAbsOfGamepadRightTriggerMacroSequencePresent.Length;
          }

          // The ten DS3-only blocks start as null with size 0. When isVirtualDS3 is false they
          // stay that way and contribute nothing to the size or to the output.
          byte[] compileVirtualGamepadTriggerButtonAbsOfGamepadButton1MacroSequencePresent = null;
          var sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadButton1MacroSequencePresent = 0;

          byte[] compiledVirtualGamepadTriggerButtonAbsOfGamepadButton2MacroSequencePresent = null;
          var sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadButton2MacroSequencePresent = 0;

          byte[] compiledVirtualGamepadTriggerButtonAbsOfGamepadButton3MacroSequencePresent = null;
          var sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadButton3MacroSequencePresent = 0;

          byte[] compiledVirtualGamepadTriggerButtonAbsOfGamepadButton4MacroSequencePresent = null;
          var sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadButton4MacroSequencePresent = 0;

          byte[] compiledVirtualGamepadTriggerButtonAbsOfGamepadButton5MacroSequencePresent = null;
          var sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadButton5MacroSequencePresent = 0;

          byte[] compiledVirtualGamepadTriggerButtonAbsOfGamepadButton6MacroSequencePresent = null;
          var sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadButton6MacroSequencePresent = 0;

          byte[] compiledVirtualGamepadTriggerButtonAbsOfGamepadDpadDownMacroSequencePresent = null;
          var sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadDpadDownMacroSequencePresent = 0;

          byte[] compiledVirtualGamepadTriggerButtonAbsOfGamepadDpadUpMacroSequencePresent = null;
          var sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadDpadUpMacroSequencePresent = 0;

          byte[] compiledVirtualGamepadTriggerButtonAbsOfGamepadDpadLeftMacroSequencePresent = null;
          var sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadDpadLeftMacroSequencePresent = 0;

          byte[] compiledVirtualGamepadTriggerButtonAbsOfGamepadDpadRightMacroSequencePresent = null;
          var sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadDpadRightMacroSequencePresent = 0;

          // Face button and D-pad resets are only compiled for a virtual DS3. The per-button flags
          // are ignored otherwise.
          if (isVirtualDS3) {
            if (isGamepadButton1MacroSequencePresent) {
              compileVirtualGamepadTriggerButtonAbsOfGamepadButton1MacroSequencePresent =
                  CompileVirtualGamepadTriggerButtonAbs( //-32768...00...+32768
                      GamepadButton.BUTTON_1,
                      0,
                      additionalStickNativeMode: false,
                      minThreshold: 32768
                  );
              sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadButton1MacroSequencePresent =
                  compileVirtualGamepadTriggerButtonAbsOfGamepadButton1MacroSequencePresent.Length;
            }

            if (isGamepadButton2MacroSequencePresent) {
              compiledVirtualGamepadTriggerButtonAbsOfGamepadButton2MacroSequencePresent =
                  CompileVirtualGamepadTriggerButtonAbs( //-32768...00...+32768
                      GamepadButton.BUTTON_2,
                      0,
                      additionalStickNativeMode: false,
                      minThreshold: 32768
                  );
              sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadButton2MacroSequencePresent =
                  compiledVirtualGamepadTriggerButtonAbsOfGamepadButton2MacroSequencePresent.Length;
            }

            if (isGamepadButton3MacroSequencePresent) {
              compiledVirtualGamepadTriggerButtonAbsOfGamepadButton3MacroSequencePresent =
                  CompileVirtualGamepadTriggerButtonAbs( //-32768...00...+32768
                      GamepadButton.BUTTON_3,
                      0,
                      additionalStickNativeMode: false,
                      minThreshold: 32768
                  );
              sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadButton3MacroSequencePresent =
                  compiledVirtualGamepadTriggerButtonAbsOfGamepadButton3MacroSequencePresent.Length;
            }

            if (isGamepadButton4MacroSequencePresent) {
              compiledVirtualGamepadTriggerButtonAbsOfGamepadButton4MacroSequencePresent =
                  CompileVirtualGamepadTriggerButtonAbs( //-32768...00...+32768
                      GamepadButton.BUTTON_4,
                      0,
                      additionalStickNativeMode: false,
                      minThreshold: 32768
                  );
              sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadButton4MacroSequencePresent =
                  compiledVirtualGamepadTriggerButtonAbsOfGamepadButton4MacroSequencePresent.Length;
            }

            if (isGamepadButton5MacroSequencePresent) {
              compiledVirtualGamepadTriggerButtonAbsOfGamepadButton5MacroSequencePresent =
                  CompileVirtualGamepadTriggerButtonAbs( //-32768...00...+32768
                      GamepadButton.BUTTON_5,
                      0,
                      additionalStickNativeMode: false,
                      minThreshold: 32768
                  );
              sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadButton5MacroSequencePresent =
                  compiledVirtualGamepadTriggerButtonAbsOfGamepadButton5MacroSequencePresent.Length;
            }

            if (isGamepadButton6MacroSequencePresent) {
              compiledVirtualGamepadTriggerButtonAbsOfGamepadButton6MacroSequencePresent =
                  CompileVirtualGamepadTriggerButtonAbs( //-32768...00...+32768
                      GamepadButton.BUTTON_6,
                      0,
                      additionalStickNativeMode: false,
                      minThreshold: 32768
                  );
              sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadButton6MacroSequencePresent =
                  compiledVirtualGamepadTriggerButtonAbsOfGamepadButton6MacroSequencePresent.Length;
            }

            if (isGamepadDpadDownMacroSequencePresent) {
              compiledVirtualGamepadTriggerButtonAbsOfGamepadDpadDownMacroSequencePresent =
                  CompileVirtualGamepadTriggerButtonAbs( //-32768...00...+32768
                      GamepadButton.BTN_DPAD_DOWN,
                      0,
                      additionalStickNativeMode: false,
                      minThreshold: 32768
                  );
              sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadDpadDownMacroSequencePresent =
                  compiledVirtualGamepadTriggerButtonAbsOfGamepadDpadDownMacroSequencePresent.Length;
            }

            if (isGamepadDpadUpMacroSequencePresent) {
              compiledVirtualGamepadTriggerButtonAbsOfGamepadDpadUpMacroSequencePresent =
                  CompileVirtualGamepadTriggerButtonAbs( //-32768...00...+32768
                      GamepadButton.BTN_DPAD_UP,
                      0,
                      additionalStickNativeMode: false,
                      minThreshold: 32768
                  );
              sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadDpadUpMacroSequencePresent =
                  compiledVirtualGamepadTriggerButtonAbsOfGamepadDpadUpMacroSequencePresent.Length;
            }

            if (isGamepadDpadLeftMacroSequencePresent) {
              compiledVirtualGamepadTriggerButtonAbsOfGamepadDpadLeftMacroSequencePresent =
                  CompileVirtualGamepadTriggerButtonAbs( //-32768...00...+32768
                      GamepadButton.BTN_DPAD_LEFT,
                      0,
                      additionalStickNativeMode: false,
                      minThreshold: 32768
                  );
              sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadDpadLeftMacroSequencePresent =
                  compiledVirtualGamepadTriggerButtonAbsOfGamepadDpadLeftMacroSequencePresent.Length;
            }

            if (isGamepadDpadRightMacroSequencePresent) {
              compiledVirtualGamepadTriggerButtonAbsOfGamepadDpadRightMacroSequencePresent =
                  CompileVirtualGamepadTriggerButtonAbs(
                      // - 32768...00...+ 32768
                      GamepadButton.BTN_DPAD_RIGHT,
                      0,
                      additionalStickNativeMode: false,
                      minThreshold: 32768
                  );
              sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadDpadRightMacroSequencePresent =
                  compiledVirtualGamepadTriggerButtonAbsOfGamepadDpadRightMacroSequencePresent.Length;
            }
          }

          // Passes maskItemConditions through to the jump-to-layer builder. If no condition
          // qualifies there, the result is an empty array with size 0, and nothing is added below.
          byte[] compiledResetToggleJumpToLayerOnReleaseButton = null;
          var sizeCompiledToggleJumpToLayerOnReleaseButton = 0;
          if (resetJumpToLayer) {
            compiledResetToggleJumpToLayerOnReleaseButton =
                CompileResetToggleJumpToLayerOnReleaseButton(ref maskItemConditions);
            sizeCompiledToggleJumpToLayerOnReleaseButton =
                compiledResetToggleJumpToLayerOnReleaseButton.Length;
          }

          // Terminator of this release macro. CompileToggleInitCode ends its press macro with 1
          // instead.
          var endMacroInstruction = new byte[] { 4 };
          // Body length counted after the header, the end byte included. For example, if the stick
          // reset is 10 bytes, the axis reset 20, one trigger reset 12 and no other optional block
          // is present, then sizeMacro = 10 + 20 + 12 + 1 = 43.
          var sizeMacro = resetVirtualStickToggle.Length + virtualDeviceSettingsOrig.Length +
                          sizeOfCompiledVirtualGamepadTouchpadTwoFingersMapping +
                          sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadLeftTriggerMacroSequencePresent +
                          sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadRightTriggerMacroSequencePresent +
                          sizeCompiledToggleJumpToLayerOnReleaseButton +
                          endMacroInstruction.Length;

          // The DS3 sizes are 0 unless they were compiled above, so this block only adds what will
          // actually be appended.
          if (isVirtualDS3) {
            sizeMacro += sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadButton1MacroSequencePresent;
            sizeMacro += sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadButton2MacroSequencePresent;
            sizeMacro += sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadButton3MacroSequencePresent;
            sizeMacro += sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadButton4MacroSequencePresent;
            sizeMacro += sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadButton5MacroSequencePresent;
            sizeMacro += sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadButton6MacroSequencePresent;
            sizeMacro += sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadDpadDownMacroSequencePresent;
            sizeMacro += sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadDpadUpMacroSequencePresent;
            sizeMacro += sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadDpadLeftMacroSequencePresent;
            sizeMacro += sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadDpadRightMacroSequencePresent;
          }

          // Bytes 4 and 5 hold sizeMacro as a little-endian 16-bit value. For example, 300 becomes
          // 44, 1 (300 & 255 = 44, 300 >> 8 = 1). Only lengths up to 65535 fit in these two bytes.
          var initMacro = new byte[] {
            (byte) 0xAC, // COUNTER
            0,
            maxCounter,
            0,
            (byte) (sizeMacro & 255),
            (byte) (sizeMacro >> 8 & 255)
          };
          // The header must come first, because its length field covers every block appended after
          // it.
          resultReleaseMacro.Add(initMacro);

          // The jump-to-layer reset goes directly after the header, ahead of the stick and axis
          // resets. It is added only when requested and non-empty, matching how its size was
          // counted.
          if (resetJumpToLayer && sizeCompiledToggleJumpToLayerOnReleaseButton > 0 &&
              compiledResetToggleJumpToLayerOnReleaseButton != null) {
            resultReleaseMacro.Add(compiledResetToggleJumpToLayerOnReleaseButton);
          }

          // The two always-present reset blocks follow any jump-to-layer reset.
          resultReleaseMacro.Add(resetVirtualStickToggle);
          resultReleaseMacro.Add(virtualDeviceSettingsOrig);

          // Each append repeats the condition under which that block's size was added to
          // sizeMacro. If one of these conditions were changed, the header length would no longer
          // match the body.
          if (isVirtualTouchpadPresent && sizeOfCompiledVirtualGamepadTouchpadTwoFingersMapping > 0) {
            resultReleaseMacro.Add(compileVirtualGamepadTouchpadTwoFingersRelease);
          }

          if (isGamepadLeftTriggerMacroSequencePresent &&
              sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadLeftTriggerMacroSequencePresent > 0) {
            resultReleaseMacro.Add(compiledVirtualGamepadTriggerButtonAbsOfGamepadLeftTriggerMacroSequencePresent);
          }

          if (isGamepadRightTriggerMacroSequencePresent &&
              sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadRightTriggerMacroSequencePresent > 0) {
            resultReleaseMacro.Add(compiledVirtualGamepadTriggerButtonAbsOfGamepadRightTriggerMacroSequencePresent);
          }

          // DS3 blocks are appended in the same button order they were compiled in: buttons 1 to
          // 6, then D-pad down, up, left and right.
          if (isVirtualDS3) {
            if (isGamepadButton1MacroSequencePresent &&
                sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadButton1MacroSequencePresent > 0) {
              resultReleaseMacro.Add(compileVirtualGamepadTriggerButtonAbsOfGamepadButton1MacroSequencePresent);
            }

            if (isGamepadButton2MacroSequencePresent &&
                sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadButton2MacroSequencePresent > 0) {
              resultReleaseMacro.Add(compiledVirtualGamepadTriggerButtonAbsOfGamepadButton2MacroSequencePresent);
            }

            if (isGamepadButton3MacroSequencePresent &&
                sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadButton3MacroSequencePresent > 0) {
              resultReleaseMacro.Add(compiledVirtualGamepadTriggerButtonAbsOfGamepadButton3MacroSequencePresent);
            }

            if (isGamepadButton4MacroSequencePresent &&
                sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadButton4MacroSequencePresent > 0) {
              resultReleaseMacro.Add(compiledVirtualGamepadTriggerButtonAbsOfGamepadButton4MacroSequencePresent);
            }

            if (isGamepadButton5MacroSequencePresent &&
                sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadButton5MacroSequencePresent > 0) {
              resultReleaseMacro.Add(compiledVirtualGamepadTriggerButtonAbsOfGamepadButton5MacroSequencePresent);
            }

            if (isGamepadButton6MacroSequencePresent &&
                sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadButton6MacroSequencePresent > 0) {
              resultReleaseMacro.Add(compiledVirtualGamepadTriggerButtonAbsOfGamepadButton6MacroSequencePresent);
            }

            if (isGamepadDpadDownMacroSequencePresent &&
                sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadDpadDownMacroSequencePresent > 0) {
              resultReleaseMacro.Add(compiledVirtualGamepadTriggerButtonAbsOfGamepadDpadDownMacroSequencePresent);
            }

            if (isGamepadDpadUpMacroSequencePresent &&
                sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadDpadUpMacroSequencePresent > 0) {
              resultReleaseMacro.Add(compiledVirtualGamepadTriggerButtonAbsOfGamepadDpadUpMacroSequencePresent);
            }

            if (isGamepadDpadLeftMacroSequencePresent &&
                sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadDpadLeftMacroSequencePresent > 0) {
              resultReleaseMacro.Add(compiledVirtualGamepadTriggerButtonAbsOfGamepadDpadLeftMacroSequencePresent);
            }

            if (isGamepadDpadRightMacroSequencePresent &&
                sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadDpadRightMacroSequencePresent > 0) {
              resultReleaseMacro.Add(compiledVirtualGamepadTriggerButtonAbsOfGamepadDpadRightMacroSequencePresent);
            }
          }

          // The terminator is appended last and was already counted in sizeMacro.
          resultReleaseMacro.Add(endMacroInstruction);

          // Concatenates the collected blocks into one contiguous byte array in list order.
          return resultReleaseMacro.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Counter-check release macro with no reset work. It is the counter header with
        /// maxCounter, a body length of 1, and a single 0 byte as that body.
        /// </summary>
        private byte[] CompileToggleCounterCheckMaxWithoutReset_ReleaseMacro(
          byte maxCounter
        ) {
          // The fifth and sixth bytes, 1 and 0, are the little-endian length covering the one
          // trailing 0 byte.
          return new byte[] {
            (byte) 0xAC, // COUNTER
            0,
            maxCounter,
            0,
            1,
            0,
            0
          };
        }

        /// <summary>
        /// Builds the press-side init macro for a toggle, with flags read from the activator
        /// instead of passed separately. The layout matches the release builder except for three
        /// points. There is no jump-to-layer block, a fixed layer-state clearing block follows the
        /// axis reset, and the terminator is 1 instead of 4.
        /// </summary>
        private byte[] CompileToggleInitCode(
          byte maxCounter,
          ActivatorXBBinding activator,
          bool isVirtualDS3
        ) {
          // As in the release builder, the order of Add calls below defines the byte order of the
          // macro.
          var resultPressMacro = new List<byte[]>();
          var resetVirtualStickToggle = ResetVirtualStickToggle();
          var virtualDeviceSettingsOrig = ResetVirtualStickAxis(true);

          byte[] compileVirtualGamepadTouchpadTwoFingersRelease = null;
          var sizeOfCompiledVirtualGamepadTouchpadTwoFingersMapping = 0;
          // The touchpad and trigger flags come from the activator's properties, not from method
          // parameters.
          if (activator.IsVirtualTouchpadMacroMappingPresent) {
            compileVirtualGamepadTouchpadTwoFingersRelease = CompileVirtualGamepadTouchpadTwoFingersRelease();
            sizeOfCompiledVirtualGamepadTouchpadTwoFingersMapping =
                compileVirtualGamepadTouchpadTwoFingersRelease.Length;
          }

          byte[] compiledVirtualGamepadTriggerButtonAbsOfGamepadLeftTriggerMacroSequencePresent = null;
          var sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadLeftTriggerMacroSequencePresent = 0;
          if (activator.IsGamepadLeftTriggerMacroSequencePresent) {
            compiledVirtualGamepadTriggerButtonAbsOfGamepadLeftTriggerMacroSequencePresent =
                CompileVirtualGamepadTriggerButtonAbs(
                    // - 32768...00...+ 32768
                    GamepadButton.BTN_LEFT_TRIGGER,
                    0,
                    additionalStickNativeMode: false,
                    minThreshold: 32768
                );
            sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadLeftTriggerMacroSequencePresent =
                compiledVirtualGamepadTriggerButtonAbsOfGamepadLeftTriggerMacroSequencePresent.Length;
          }

          byte[] compiledVirtualGamepadTriggerButtonAbsOfGamepadRightTriggerMacroSequencePresent = null;
          var sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadRightTriggerMacroSequencePresent = 0;
          if (activator.IsGamepadRightTriggerMacroSequencePresent) {
            compiledVirtualGamepadTriggerButtonAbsOfGamepadRightTriggerMacroSequencePresent =
                CompileVirtualGamepadTriggerButtonAbs(
                    // - 32768...00...+ 32768
                    GamepadButton.BTN_RIGHT_TRIGGER,
                    0,
                    additionalStickNativeMode: false,
                    minThreshold: 32768
                );
            sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadRightTriggerMacroSequencePresent =
                compiledVirtualGamepadTriggerButtonAbsOfGamepadRightTriggerMacroSequencePresent.Length;
          }

          byte[] compiledVirtualGamepadTriggerButtonAbsOfGamepadButton1MacroSequencePresent = null;
          var sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadButton1MacroSequencePresent = 0;

          byte[] compiledVirtualGamepadTriggerButtonAbsOfGamepadButton2MacroSequencePresent = null;
          var sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadButton2MacroSequencePresent = 0;

          byte[] compiledVirtualGamepadTriggerButtonAbsOfGamepadButton3MacroSequencePresent = null;
          var sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadButton3MacroSequencePresent = 0;

          byte[] compiledVirtualGamepadTriggerButtonAbsOfGamepadButton4MacroSequencePresent = null;
          var sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadButton4MacroSequencePresent = 0;

          byte[] compiledVirtualGamepadTriggerButtonAbsOfGamepadButton5MacroSequencePresent = null;
          var sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadButton5MacroSequencePresent = 0;

          byte[] compiledVirtualGamepadTriggerButtonAbsOfGamepadButton6MacroSequencePresent = null;
          var sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadButton6MacroSequencePresent = 0;

          byte[] compiledVirtualGamepadTriggerButtonAbsOfGamepadDpadDownMacroSequencePresent = null;
          var sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadDpadDownMacroSequencePresent = 0;

          byte[] compiledVirtualGamepadTriggerButtonAbsOfGamepadDpadUpMacroSequencePresent = null;
          var sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadDpadUpMacroSequencePresent = 0;

          byte[] compiledVirtualGamepadTriggerButtonAbsOfGamepadDpadLeftMacroSequencePresent = null;
          var sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadDpadLeftMacroSequencePresent = 0;

          byte[] compiledVirtualGamepadTriggerButtonAbsOfGamepadDpadRightMacroSequencePresent = null;
          var sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadDpadRightMacroSequencePresent = 0;

          // DS3-specific resets are compiled only when isVirtualDS3 is true, whatever the
          // activator reports.
          if (isVirtualDS3) {
            if (activator.IsGamepadButton1MacroSequencePresent) {
              compiledVirtualGamepadTriggerButtonAbsOfGamepadButton1MacroSequencePresent =
                  CompileVirtualGamepadTriggerButtonAbs(
                      // - 32768...00...+ 32768
                      GamepadButton.BUTTON_1,
                      0,
                      additionalStickNativeMode: false,
                      minThreshold: 32768
                  );
              sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadButton1MacroSequencePresent =
                  compiledVirtualGamepadTriggerButtonAbsOfGamepadButton1MacroSequencePresent.Length;
            }

            if (activator.IsGamepadButton2MacroSequencePresent) {
              compiledVirtualGamepadTriggerButtonAbsOfGamepadButton2MacroSequencePresent =
                  CompileVirtualGamepadTriggerButtonAbs(
                      // - 32768...00...+ 32768
                      GamepadButton.BUTTON_2,
                      0,
                      additionalStickNativeMode: false,
                      minThreshold: 32768
                  );
              sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadButton2MacroSequencePresent =
                  compiledVirtualGamepadTriggerButtonAbsOfGamepadButton2MacroSequencePresent.Length;
            }

            if (activator.IsGamepadButton3MacroSequencePresent) {
              compiledVirtualGamepadTriggerButtonAbsOfGamepadButton3MacroSequencePresent =
                  CompileVirtualGamepadTriggerButtonAbs(
                      // - 32768...00...+ 32768
                      GamepadButton.BUTTON_3,
                      0,
                      additionalStickNativeMode: false,
                      minThreshold: 32768
                  );
              sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadButton3MacroSequencePresent =
                  compiledVirtualGamepadTriggerButtonAbsOfGamepadButton3MacroSequencePresent.Length;
            }

            if (activator.IsGamepadButton4MacroSequencePresent) {
              compiledVirtualGamepadTriggerButtonAbsOfGamepadButton4MacroSequencePresent =
                  CompileVirtualGamepadTriggerButtonAbs(
                      // - 32768...00...+ 32768
                      GamepadButton.BUTTON_4,
                      0,
                      additionalStickNativeMode: false,
                      minThreshold: 32768
                  );
              sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadButton4MacroSequencePresent =
                  compiledVirtualGamepadTriggerButtonAbsOfGamepadButton4MacroSequencePresent.Length;
            }

            if (activator.IsGamepadButton5MacroSequencePresent) {
              compiledVirtualGamepadTriggerButtonAbsOfGamepadButton5MacroSequencePresent =
                  CompileVirtualGamepadTriggerButtonAbs(
                      // - 32768...00...+ 32768
                      GamepadButton.BUTTON_5,
                      0,
                      additionalStickNativeMode: false,
                      minThreshold: 32768
                  );
              sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadButton5MacroSequencePresent =
                  compiledVirtualGamepadTriggerButtonAbsOfGamepadButton5MacroSequencePresent.Length;
            }

            if (activator.IsGamepadButton6MacroSequencePresent) {
              compiledVirtualGamepadTriggerButtonAbsOfGamepadButton6MacroSequencePresent =
                  CompileVirtualGamepadTriggerButtonAbs(
                      // - 32768...00...+ 32768
                      GamepadButton.BUTTON_6,
                      0,
                      additionalStickNativeMode: false,
                      minThreshold: 32768
                  );
              sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadButton6MacroSequencePresent =
                  compiledVirtualGamepadTriggerButtonAbsOfGamepadButton6MacroSequencePresent.Length;
            }

            if (activator.IsGamepadDpadDownMacroSequencePresent) {
              compiledVirtualGamepadTriggerButtonAbsOfGamepadDpadDownMacroSequencePresent =
                  CompileVirtualGamepadTriggerButtonAbs(
                      // - 32768...00...+ 32768
                      GamepadButton.BTN_DPAD_DOWN,
                      0,
                      additionalStickNativeMode: false,
                      minThreshold: 32768
                  );
              sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadDpadDownMacroSequencePresent =
                  compiledVirtualGamepadTriggerButtonAbsOfGamepadDpadDownMacroSequencePresent.Length;
            }

            if (activator.IsGamepadDpadUpMacroSequencePresent) {
              compiledVirtualGamepadTriggerButtonAbsOfGamepadDpadUpMacroSequencePresent =
                  CompileVirtualGamepadTriggerButtonAbs(
                      // - 32768...00...+ 32768
                      GamepadButton.BTN_DPAD_UP,
                      0,
                      additionalStickNativeMode: false,
                      minThreshold: 32768
                  );
              sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadDpadUpMacroSequencePresent =
                  compiledVirtualGamepadTriggerButtonAbsOfGamepadDpadUpMacroSequencePresent.Length;
            }

            if (activator.IsGamepadDpadLeftMacroSequencePresent) {
              compiledVirtualGamepadTriggerButtonAbsOfGamepadDpadLeftMacroSequencePresent =
                  CompileVirtualGamepadTriggerButtonAbs(
                      // - 32768...00...+ 32768
                      GamepadButton.BTN_DPAD_LEFT,
                      0,
                      additionalStickNativeMode: false,
                      minThreshold: 32768
                  );
              sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadDpadLeftMacroSequencePresent =
                  compiledVirtualGamepadTriggerButtonAbsOfGamepadDpadLeftMacroSequencePresent.Length;
            }

            if (activator.IsGamepadDpadRightMacroSequencePresent) {
              compiledVirtualGamepadTriggerButtonAbsOfGamepadDpadRightMacroSequencePresent =
                  CompileVirtualGamepadTriggerButtonAbs(
                      // - 32768...00...+ 32768
                      GamepadButton.BTN_DPAD_RIGHT,
                      0,
                      additionalStickNativeMode: false,
                      minThreshold: 32768
                  );
              sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadDpadRightMacroSequencePresent =
                  compiledVirtualGamepadTriggerButtonAbsOfGamepadDpadRightMacroSequencePresent.Length;
            }
          }

          // A different terminator value from the release macro's end byte 4.
          var endMacroInstruction = new byte[] { 1 };

          // Six SetVarGlobalFalseWithZeroCheck calls with the pairs (29,135) through (34,140),
          // flattened into one block. This block is always present, so its length is always part
          // of sizeMacro.
          var compiledLayerStateListZeroAll =
              new List<byte[]> {
                SetVarGlobalFalseWithZeroCheck(29, 135),
                SetVarGlobalFalseWithZeroCheck(30, 136),
                SetVarGlobalFalseWithZeroCheck(31, 137),
                SetVarGlobalFalseWithZeroCheck(32, 138),
                SetVarGlobalFalseWithZeroCheck(33, 139),
                SetVarGlobalFalseWithZeroCheck(34, 140)
              }
              .SelectMany(x => x)
              .ToArray();

          // Body length after the header, including the layer-state block and the end byte. Every
          // block appended below must be counted here.
          var sizeMacro = resetVirtualStickToggle.Length +
                          virtualDeviceSettingsOrig.Length +
                          sizeOfCompiledVirtualGamepadTouchpadTwoFingersMapping +
                          sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadLeftTriggerMacroSequencePresent +
                          sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadRightTriggerMacroSequencePresent +
                          compiledLayerStateListZeroAll.Length + endMacroInstruction.Length;

          // DS3 sizes are still 0 here unless they were compiled above.
          if (isVirtualDS3) {
            sizeMacro += sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadButton1MacroSequencePresent;
            sizeMacro += sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadButton2MacroSequencePresent;
            sizeMacro += sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadButton3MacroSequencePresent;
            sizeMacro += sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadButton4MacroSequencePresent;
            sizeMacro += sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadButton5MacroSequencePresent;
            sizeMacro += sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadButton6MacroSequencePresent;
            sizeMacro += sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadDpadDownMacroSequencePresent;
            sizeMacro += sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadDpadUpMacroSequencePresent;
            sizeMacro += sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadDpadLeftMacroSequencePresent;
            sizeMacro += sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadDpadRightMacroSequencePresent;
          }

          // Same header shape as the release macro: maxCounter in the third byte and the body
          // length as low byte, then high byte.
          var initMacro = new byte[] {
            (byte) 0xAC, // COUNTER
            0,
            maxCounter,
            0,
            (byte) (sizeMacro & 255),
            (byte) (sizeMacro >> 8 & 255)
          };
          // The header comes first, then the fixed blocks in this exact order, then the optional
          // ones.
          resultPressMacro.Add(initMacro);
          resultPressMacro.Add(resetVirtualStickToggle);
          resultPressMacro.Add(virtualDeviceSettingsOrig);
          // The layer-state clearing block comes before the optional touchpad, trigger and DS3
          // resets.
          resultPressMacro.Add(compiledLayerStateListZeroAll);

          // Each append re-checks the same activator flag used when the block was compiled, plus a
          // non-zero size.
          if (activator.IsVirtualTouchpadMacroMappingPresent &&
              sizeOfCompiledVirtualGamepadTouchpadTwoFingersMapping > 0) {
            resultPressMacro.Add(compileVirtualGamepadTouchpadTwoFingersRelease);
          }

          if (activator.IsGamepadLeftTriggerMacroSequencePresent &&
              sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadLeftTriggerMacroSequencePresent > 0) {
            resultPressMacro.Add(compiledVirtualGamepadTriggerButtonAbsOfGamepadLeftTriggerMacroSequencePresent);
          }

          if (activator.IsGamepadRightTriggerMacroSequencePresent &&
              sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadRightTriggerMacroSequencePresent > 0) {
            resultPressMacro.Add(compiledVirtualGamepadTriggerButtonAbsOfGamepadRightTriggerMacroSequencePresent);
          }

          if (isVirtualDS3) {
            if (activator.IsGamepadButton1MacroSequencePresent &&
                sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadButton1MacroSequencePresent > 0) {
              resultPressMacro.Add(compiledVirtualGamepadTriggerButtonAbsOfGamepadButton1MacroSequencePresent);
            }

            if (activator.IsGamepadButton2MacroSequencePresent &&
                sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadButton2MacroSequencePresent > 0) {
              resultPressMacro.Add(compiledVirtualGamepadTriggerButtonAbsOfGamepadButton2MacroSequencePresent);
            }

            if (activator.IsGamepadButton3MacroSequencePresent &&
                sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadButton3MacroSequencePresent > 0) {
              resultPressMacro.Add(compiledVirtualGamepadTriggerButtonAbsOfGamepadButton3MacroSequencePresent);
            }

            if (activator.IsGamepadButton4MacroSequencePresent &&
                sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadButton4MacroSequencePresent > 0) {
              resultPressMacro.Add(compiledVirtualGamepadTriggerButtonAbsOfGamepadButton4MacroSequencePresent);
            }

            if (activator.IsGamepadButton5MacroSequencePresent &&
                sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadButton5MacroSequencePresent > 0) {
              resultPressMacro.Add(compiledVirtualGamepadTriggerButtonAbsOfGamepadButton5MacroSequencePresent);
            }

            if (activator.IsGamepadButton6MacroSequencePresent &&
                sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadButton6MacroSequencePresent > 0) {
              resultPressMacro.Add(compiledVirtualGamepadTriggerButtonAbsOfGamepadButton6MacroSequencePresent);
            }

            if (activator.IsGamepadDpadDownMacroSequencePresent &&
                sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadDpadDownMacroSequencePresent > 0) {
              resultPressMacro.Add(compiledVirtualGamepadTriggerButtonAbsOfGamepadDpadDownMacroSequencePresent);
            }

            if (activator.IsGamepadDpadUpMacroSequencePresent &&
                sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadDpadUpMacroSequencePresent > 0) {
              resultPressMacro.Add(compiledVirtualGamepadTriggerButtonAbsOfGamepadDpadUpMacroSequencePresent);
            }

            if (activator.IsGamepadDpadLeftMacroSequencePresent &&
                sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadDpadLeftMacroSequencePresent > 0) {
              resultPressMacro.Add(compiledVirtualGamepadTriggerButtonAbsOfGamepadDpadLeftMacroSequencePresent);
            }

            if (activator.IsGamepadDpadRightMacroSequencePresent &&
                sizeOfCompiledVirtualGamepadTriggerButtonAbsOfGamepadDpadRightMacroSequencePresent > 0) {
              resultPressMacro.Add(compiledVirtualGamepadTriggerButtonAbsOfGamepadDpadRightMacroSequencePresent);
            }
          }

          // The terminator closes the press macro. It was already included in sizeMacro.
          resultPressMacro.Add(endMacroInstruction);

          // Flattens the blocks into one array in list order.
          return resultPressMacro.SelectMany(x => x).ToArray();
        }


        /// <summary>
        /// Appends a CompileSetVar block that sets variable 25 to 0 to the caller's press list. The
        /// list is mutated in place.
        /// </summary>
        private void SetVarPressToZero(ref List<byte[]> resultPressMacro) {
          var varPressSetZero = CompileSetVar(25, 0);
          resultPressMacro.Add(varPressSetZero);
        }

        /// <summary>
        /// Appends a CompileSetVar block that sets variable 25 to 1. This pairs with
        /// SetVarPressToZero on the same variable.
        /// </summary>
        private void SetVarPressToOne(ref List<byte[]> resultPressMacro) {
          var varPressSetOne = CompileSetVar(25, 1);
          resultPressMacro.Add(varPressSetOne);
        }

        /// <summary>
        /// Appends a CompileSetVar block that sets variable 26 to 0 to the release list. Variable
        /// 26 is separate from the press helpers' variable 25.
        /// </summary>
        private void SetVarReleaseToZero(ref List<byte[]> resultReleaseMacro) {
          var varPressSetZero = CompileSetVar(26, 0);
          resultReleaseMacro.Add(varPressSetZero);
        }

        /// <summary>
        /// Appends a CompileSetVar block that sets variable 26 to 1. This pairs with
        /// SetVarReleaseToZero.
        /// </summary>
        private void SetVarReleaseToOne(ref List<byte[]> resultReleaseMacro) {
          var varPressSetOne = CompileSetVar(26, 1);
          resultReleaseMacro.Add(varPressSetOne);
        }

        /// <summary>
        /// For each mask condition with a valid virtual global button that also has a valid
        /// jump-to-layer button, emits a seven-byte MACROJMP header followed by a fixed body.
        /// Conditions failing either check add nothing. An empty or all-invalid list gives an empty
        /// array. The list is only read, never modified.
        /// </summary>
        private byte[] CompileResetToggleJumpToLayerOnReleaseButton(
          ref List<MaskItemConditionCompiler> maskItemConditions
        ) {
          var resultReleaseMacro = new List<byte[]>();
          foreach (var condition in maskItemConditions) {
            // The null-conditional with "?? false" treats a missing VirtualGlobalButton as
            // invalid, so conditions without one are skipped without throwing.
            if (condition.VirtualGlobalButton?.IsValid() ?? false) {
              if (condition.VirtualGlobalButton?.JumpToLayerExecutedVirtualGlobalDigitalButton?.IsValid() == true) {
                // Two indexes are used. The destination index goes into the jump header, and the
                // pressed button index is embedded twice in the body.
                var virtualGlobalButtonDestinationNumber = condition.VirtualGlobalButton.GetVirtualGlobalButtonIndex();
                var virtualGlobalButtonNumberIsPressed = condition.VirtualGlobalButton
                    .JumpToLayerExecutedVirtualGlobalDigitalButton.VirtualGlobalButtonIndex;

                // The pressed index is written as low byte (% 256) then high byte (/ 256) at two
                // positions. For example, index 300 becomes 44, 1. Only indexes 0 to 65535 fit in
                // the two bytes. The remaining bytes are a fixed sequence copied as is.
                var jumpToLayerMacro = new byte[] {
                  31,
                  0,
                  0,
                  (byte) (virtualGlobalButtonNumberIsPressed % 256),
                  (byte) (virtualGlobalButtonNumberIsPressed / 256),
                  5,
                  0,
                  91,
                  0,
                  0,
                  (byte) (virtualGlobalButtonNumberIsPressed % 256),
                  (byte) (virtualGlobalButtonNumberIsPressed / 256),
                  150, 32, 0, 0, 201, 45, 32, 202, 32, 0, 200, 1,
                  35, 8, 201, 2, 35, 201, 3, 32, 206, 4, 0
                };

                // The last two bytes carry the body's length, little-endian, so the jump header
                // describes exactly the block that follows it. The body's length never changes,
                // because only the index bytes vary.
                var jumpToLayerMacroJump = new byte[] {
                  (byte) 0x1E, // MACROJMP
                  0,
                  0,
                  (byte) (virtualGlobalButtonDestinationNumber % 256),
                  (byte) (virtualGlobalButtonDestinationNumber / 256),
                  (byte) (jumpToLayerMacro.Length % 256),
                  (byte) (jumpToLayerMacro.Length / 256)
                };

                // The header must come directly before its body. Reordering these two Adds would
                // detach the length from the bytes it describes.
                resultReleaseMacro.Add(jumpToLayerMacroJump);
                resultReleaseMacro.Add(jumpToLayerMacro);
              }
            }
          }

          // Each qualifying condition contributes one header and one body, concatenated in list
          // order.
          return resultReleaseMacro.SelectMany(x => x).ToArray();
        }

        #region COMPILE_ACTIVATOR

        /// <summary>
        /// Compiles the binding's start activator. It sets _macroCounterStartActivator to -1 and
        /// drops any cached press and release bytes, then delegates to CompileCustomActivator with
        /// the tag "Start". It returns false without compiling when there is no start activator or
        /// its IsVirtualMappingPresentSkipJumpToLayer is false.
        /// </summary>
        public bool CompileStartActivator(
          ref Profile controllerProfile,
          bool onlyJumpToLayer,
          ref List<MaskItemConditionCompiler> maskItemConditions,
          ref List<ControllerTypeEnum> controllerTypeList,
          ref List<int> controllerBitmaskList,
          bool controllerAnalogTriggersPresent,
          bool controllerTriggerRumbleMotorPresent,
          bool joyconPair,
          ref bool isCheatsExist,
          LicenseData licenseData,
          MouseData mouseData,
          KeyboardData keyboardData,
          MaxDeflectionData maxDeflectionData,
          ref VirtualDeviceSettings virtualDeviceSettings,
          ref bool needMacroFeature,
          ref bool needRapidFireFeature,
          ref bool needAdvancedMappingFeature,
          ref bool needRadialMenuFeature,
          bool additionalStickNativeMode,
          Performance performance,
          bool isMask = false,
          bool isMaskItem = false,
          bool breakOnShiftChange = false,
          byte modeIndex = 0,
          string traceWriteTag = "",
          string logText = ""
        ) {
          var result = false;

          // The counter is reset before any check, so even a call that compiles nothing leaves it
          // at -1.
          _macroCounterStartActivator = -1;

          // The cached press and release arrays are cleared unconditionally. After a call that
          // returns false, both are null.
          if (IsCompiledPressMacroBytesNotNull) {
            _compiledPressMacroBytes = null;
          }

          if (IsCompiledReleaseMacroBytesNotNull) {
            _compiledReleaseMacroBytes = null;
          }

          // The null check guards the property access. Compilation happens only when the start
          // activator reports a virtual mapping under IsVirtualMappingPresentSkipJumpToLayer.
          if (_binding.StartActivator != null && _binding.StartActivator.IsVirtualMappingPresentSkipJumpToLayer) {
            result = CompileCustomActivator(
              ref controllerProfile,
              onlyJumpToLayer,
              _binding.StartActivator,
              ref maskItemConditions,
              ref controllerTypeList,
              ref controllerBitmaskList,
              controllerAnalogTriggersPresent,
              controllerTriggerRumbleMotorPresent,
              joyconPair,
              ref isCheatsExist,
              licenseData,
              mouseData,
              keyboardData,
              maxDeflectionData,
              ref virtualDeviceSettings,
              ref needMacroFeature,
              ref needRapidFireFeature,
              ref needAdvancedMappingFeature,
              ref needRadialMenuFeature,
              additionalStickNativeMode,
              performance,
              isMask,
              isMaskItem,
              breakOnShiftChange,
              modeIndex,
              traceWriteTag,
              logText,
              "Start"
            );
          }

          // False unless CompileCustomActivator ran and returned true.
          return result;
        }

        /// <summary>
        /// Same flow as CompileStartActivator but for the release activator. It resets
        /// _macroCounterReleaseActivator, clears both cached arrays, and delegates with the tag
        /// "Release" only when a release activator with a virtual mapping exists.
        /// </summary>
        public bool CompileReleaseActivator(
          ref Profile controllerProfile,
          bool onlyJumpToLayer,
          ref List<MaskItemConditionCompiler> maskItemConditions,
          ref List<ControllerTypeEnum> controllerTypeList,
          ref List<int> controllerBitmaskList,
          bool controllerAnalogTriggersPresent,
          bool controllerTriggerRumbleMotorPresent,
          bool joyconPair,
          ref bool isCheatsExist,
          LicenseData licenseData,
          MouseData mouseData,
          KeyboardData keyboardData,
          MaxDeflectionData maxDeflectionData,
          ref VirtualDeviceSettings virtualDeviceSettings,
          ref bool needMacroFeature,
          ref bool needRapidFireFeature,
          ref bool needAdvancedMappingFeature,
          ref bool needRadialMenuFeature,
          bool additionalStickNativeMode,
          Performance performance,
          bool isMask = false,
          bool isMaskItem = false,
          bool breakOnShiftChange = false,
          byte modeIndex = 0,
          string traceWriteTag = "",
          string logText = ""
        ) {
          var result = false;

          // This reset only touches the release-activator counter. The start counter and the
          // general counter keep their values.
          _macroCounterReleaseActivator = -1;

          if (IsCompiledPressMacroBytesNotNull) {
            _compiledPressMacroBytes = null;
          }

          if (IsCompiledReleaseMacroBytesNotNull) {
            _compiledReleaseMacroBytes = null;
          }

          // Without a release activator, or with one lacking the mapping flag, nothing is compiled
          // and the method returns false.
          if (_binding.ReleaseActivator != null &&
              _binding.ReleaseActivator.IsVirtualMappingPresentSkipJumpToLayer) {
            result = CompileCustomActivator(
              ref controllerProfile,
              onlyJumpToLayer,
              _binding.ReleaseActivator,
              ref maskItemConditions,
              ref controllerTypeList,
              ref controllerBitmaskList,
              controllerAnalogTriggersPresent,
              controllerTriggerRumbleMotorPresent,
              joyconPair,
              ref isCheatsExist,
              licenseData,
              mouseData,
              keyboardData,
              maxDeflectionData,
              ref virtualDeviceSettings,
              ref needMacroFeature,
              ref needRapidFireFeature,
              ref needAdvancedMappingFeature,
              ref needRadialMenuFeature,
              additionalStickNativeMode,
              performance,
              isMask,
              isMaskItem,
              breakOnShiftChange,
              modeIndex,
              traceWriteTag,
              logText,
              "Release"
            );
          }

          return result;
        }

        /// <summary>
        /// Main activator compile path. It resets _macroCounter and the cached byte arrays, then
        /// compiles with CompileOnlySingleActivator when only the single activator exists.
        /// Otherwise it uses CompileAllActivators when any activator has a virtual mapping, and if
        /// neither holds it returns false. Both callees get false for their first two flags,
        /// whereas CompileZeroRumble passes true as the first one.
        /// </summary>
        public bool CompileActivators(
          ref Profile controllerProfile,
          ref List<MaskItemConditionCompiler> maskItemConditions,
          ref List<ControllerTypeEnum> controllerTypeList,
          ref List<int> controllerBitmaskList,
          bool controllerAnalogTriggersPresent,
          bool controllerTriggerRumbleMotorPresent,
          bool joyconPair,
          ref bool isCheatsExist,
          LicenseData licenseData,
          MouseData mouseData,
          KeyboardData keyboardData,
          MaxDeflectionData maxDeflectionData,
          VirtualDeviceSettings virtualDeviceSettings,
          ref bool needMacroFeature,
          ref bool needRapidFireFeature,
          ref bool needAdvancedMappingFeature,
          ref bool needRadialMenuFeature,
          bool additionalStickNativeMode,
          Performance performance,
          bool isMask = false,
          bool isMaskItem = false,
          bool breakOnShiftChange = false,
          byte modeIndex = 0,
          string traceWriteTag = "",
          string logText = ""
        ) {
          var result = false;

          // The counter is reset before the branch, so it is -1 even when neither compile path
          // runs.
          _macroCounter = -1;

          if (IsCompiledPressMacroBytesNotNull) {
            _compiledPressMacroBytes = null;
          }

          if (IsCompiledReleaseMacroBytesNotNull) {
            _compiledReleaseMacroBytes = null;
          }

          // The single-activator check is evaluated first. CompileAllActivators is reached only
          // when more than the single activator exists.
          if (IsOnlySingleActivatorExist()) {
            // virtualDeviceSettings arrives by value and is passed on by ref. A reassignment of it
            // inside the callee stays local to this call and does not reach this method's caller.
            result = CompileOnlySingleActivator(
              ref controllerProfile,
              false,
              false,
              ref maskItemConditions,
              ref controllerTypeList,
              ref controllerBitmaskList,
              controllerAnalogTriggersPresent,
              controllerTriggerRumbleMotorPresent,
              joyconPair,
              ref isCheatsExist,
              licenseData,
              mouseData,
              keyboardData,
              maxDeflectionData,
              ref virtualDeviceSettings,
              ref needMacroFeature,
              ref needRapidFireFeature,
              ref needAdvancedMappingFeature,
              ref needRadialMenuFeature,
              additionalStickNativeMode,
              performance,
              isMask,
              isMaskItem,
              breakOnShiftChange,
              modeIndex,
              traceWriteTag,
              logText
            );
          } else if (_binding.IsAnyActivatorVirtualMappingPresent) {
            // Reached only for bindings with more than one activator kind where at least one has a
            // virtual mapping. The argument list mirrors the single-activator call.
            result = CompileAllActivators(
              ref controllerProfile,
              false,
              false,
              ref maskItemConditions,
              ref controllerTypeList,
              ref controllerBitmaskList,
              controllerAnalogTriggersPresent,
              controllerTriggerRumbleMotorPresent,
              joyconPair,
              ref isCheatsExist,
              licenseData,
              mouseData,
              keyboardData,
              maxDeflectionData,
              ref virtualDeviceSettings,
              ref needMacroFeature,
              ref needRapidFireFeature,
              ref needAdvancedMappingFeature,
              ref needRadialMenuFeature,
              additionalStickNativeMode,
              performance,
              isMask,
              isMaskItem,
              breakOnShiftChange,
              modeIndex,
              traceWriteTag,
              logText
            );
          }

          // False when no branch ran, or whatever the chosen compile method returned.
          return result;
        }

        #endregion

        /// <summary>
        /// Overwrites the cached release macro with the given array, which is stored as is. Passing
        /// null leaves no release macro cached.
        /// </summary>
        public void ReplaceReleaseMacroBytes(byte[] releaseMacro) {
          if (IsCompiledReleaseMacroBytesNotNull) {
            _compiledReleaseMacroBytes = null;
          }

          _compiledReleaseMacroBytes = releaseMacro;
        }

        /// <summary>
        /// Recompiles a rumble-only single activator with reduced inputs. The inputs are a fresh
        /// license object, default keyboard data, an all-zero mouse, and max-deflection data built
        /// from layerTotal. The first flag passed to the compile methods is true here, unlike in
        /// CompileActivators. Analog triggers, joycon pairing, native stick mode and mask flags are
        /// all forced to false.
        /// </summary>
        public bool CompileZeroRumble(
          int layerTotal,
          ref Profile controllerProfile,
          ref List<MaskItemConditionCompiler> maskItemConditions,
          ref List<ControllerTypeEnum> controllerTypeList,
          ref List<int> controllerBitmaskList,
          bool controllerTriggerRumbleMotorPresent,
          VirtualDeviceSettings virtualDeviceSettings,
          ref bool needMacroFeature,
          ref bool needRapidFireFeature,
          ref bool needAdvancedMappingFeature,
          ref bool needRadialMenuFeature,
          LicenseData licenseData,
          Performance performance,
          bool isTurboFeatureUnlocked = false,
          bool isToggleFeatureUnlocked = false,
          bool breakOnShiftChange = false,
          byte modeIndex = 0,
          string traceWriteTag = "",
          string logText = ""
        ) {
          var result = false;

          var isCheatsExist = false;

          // Only the turbo and toggle flags from the parameters and the radial-menu flag from the
          // incoming license are carried over. Every other license flag is false.
          var licenseDataUsed = new LicenseData(
            false,
            isTurboFeatureUnlocked,
            isToggleFeatureUnlocked,
            false,
            false,
            false,
            licenseData.IsRadialMenuFeatureUnlocked
          );

          var keyboardData = default(KeyboardData);

          var mouseData = new MouseData(0, 0, 0, 0);

          var maxDeflectionData = default(MaxDeflectionData);
          // Initialised with layerTotal and fixed constants, so the result does not depend on the
          // caller's own deflection data.
          maxDeflectionData.InitMaxDeflectionData(
            layerTotal,
            32768,
            50,
            1,
            300
          );

          // The early returns come before any state is reset. A binding without a single
          // activator, or one that is not rumble, keeps its cached bytes and _zeroRumbleCounter
          // untouched.
          if (_binding.SingleActivator == null) {
            return false;
          }

          if (_binding.SingleActivator.IsRumble == false) {
            return false;
          }

          // Only reached for rumble single activators. From here on, the cached press and release
          // arrays are cleared, as in the other entry points.
          _zeroRumbleCounter = -1;

          if (IsCompiledPressMacroBytesNotNull) {
            _compiledPressMacroBytes = null;
          }

          if (IsCompiledReleaseMacroBytesNotNull) {
            _compiledReleaseMacroBytes = null;
          }

          // Same branch order as CompileActivators: single activator only first, then any
          // activator with a virtual mapping.
          if (IsOnlySingleActivatorExist()) {
            result = CompileOnlySingleActivator(
              ref controllerProfile,
              true,
              false,
              ref maskItemConditions,
              ref controllerTypeList,
              ref controllerBitmaskList,
              false,
              controllerTriggerRumbleMotorPresent,
              false,
              ref isCheatsExist,
              licenseDataUsed,
              mouseData,
              keyboardData,
              maxDeflectionData,
              ref virtualDeviceSettings,
              ref needMacroFeature,
              ref needRapidFireFeature,
              ref needAdvancedMappingFeature,
              ref needRadialMenuFeature,
              false,
              performance,
              false,
              false,
              breakOnShiftChange,
              modeIndex,
              traceWriteTag,
              logText
            );
          } else if (_binding.IsAnyActivatorVirtualMappingPresent) {
            // Uses the same reduced inputs as the single-activator branch, with the first flag
            // true.
            result = CompileAllActivators(
              ref controllerProfile,
              true,
              false,
              ref maskItemConditions,
              ref controllerTypeList,
              ref controllerBitmaskList,
              false,
              controllerTriggerRumbleMotorPresent,
              false,
              ref isCheatsExist,
              licenseDataUsed,
              mouseData,
              keyboardData,
              maxDeflectionData,
              ref virtualDeviceSettings,
              ref needMacroFeature,
              ref needRapidFireFeature,
              ref needAdvancedMappingFeature,
              ref needRadialMenuFeature,
              false,
              performance,
              false,
              false,
              breakOnShiftChange,
              modeIndex,
              traceWriteTag,
              logText
            );
          }

          // False when neither branch ran or the chosen compile method failed.
          return result;
        }

        #endregion
      }
    }
}
