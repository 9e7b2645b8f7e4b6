/*
 * Compiles a button binding's single activator into flat press and release macro byte arrays. When
 * the toggle flag is set and licensed, toggle-counter blocks are compiled first. A trace summary
 * may then be written, and the activator's own CompileActivator runs. The bytes it leaves behind
 * are appended after the toggle blocks, and everything is concatenated into the binding's compiled
 * fields. AnalyzeTriggerRelease is a static helper that appends trigger release entries to a
 * caller's list, plus button and d-pad release entries when a flag asks for them.
 */
using System.Collections.Generic;
using System.Linq;
using BelsaZo;
using JalraLia.NET.Common.Utils;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.Infrastructure.KeyBindingsModel.ActivatorXB;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;

#pragma warning disable CA1416



namespace reWASDCommon.MacroCompilers
{
	public static partial class MacroCompiler
	{
		public partial class MacroCompilerButtonBinding
		{
			/// <summary>
			/// Returns CompileActivator's result and overwrites _compiledPressMacroBytes and
			/// _compiledReleaseMacroBytes. The ref arguments, including _binding.FeatureFlags, go
			/// straight through, so the callee may change them. Press output order is toggle press
			/// block, then activator press bytes. Release output order is toggle release block,
			/// then toggle release without reset, then activator release bytes.
			/// </summary>
			private bool CompileOnlySingleActivator(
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
				Infrastructure.Enums.Performance performance,

				bool isMask = false,
				bool isMaskItem = false,
				bool breakOnShiftChange = false,
				byte modeIndex = 0,

				string traceWriteTag = "",
				string logText = "")
			{
				// The result of comparing VirtualType with 20u is passed to both toggle compilers
				// as isVDualShock.
				bool isVDualShock = controllerProfile.VirtualType == 20u;
				bool isToggleFlagForCompiler = _binding.SingleActivator.toggleFlagForCompiler;

				// The binding's toggle flag counts only when the license unlocks toggle; otherwise
				// no toggle blocks are emitted. The trace text below still reads the unfiltered
				// flag.
				if (!licenseData.IsToggleFeatureUnlocked)
					isToggleFlagForCompiler = false;

				// These hold byte chunks, which are joined in insertion order at the end, so the
				// order of Add calls is the order of the output.
				List<byte[]> resultPressMacro = new List<byte[]>();
				List<byte[]> resultReleaseMacro = new List<byte[]>();

				if (isToggleFlagForCompiler)
				{
					// The press block takes the stick mapping flag, which the release block does
					// not take. The release block instead takes resetShift and maskItemConditions.
					byte[]? compiledPressMacroBytes = CompileToggleCounterCheckMax_PressMacro
						(2,
						_binding.SingleActivator.IsGamepadStickMacroMappingPresent,
						_binding.SingleActivator.IsVirtualTouchpadMacroMappingPresent,
						_binding.SingleActivator.IsGamepadLeftTriggerMacroSequencePresent,
						_binding.SingleActivator.IsGamepadRightTriggerMacroSequencePresent,
						isVDualShock,
						_binding.SingleActivator.IsGamepadButton1MacroSequencePresent,
						_binding.SingleActivator.IsGamepadButton2MacroSequencePresent,
						_binding.SingleActivator.IsGamepadButton3MacroSequencePresent,
						_binding.SingleActivator.IsGamepadButton4MacroSequencePresent,
						_binding.SingleActivator.IsGamepadButton5MacroSequencePresent,
						_binding.SingleActivator.IsGamepadButton6MacroSequencePresent,
						_binding.SingleActivator.IsGamepadDpadDownMacroSequencePresent,
						_binding.SingleActivator.IsGamepadDpadUpMacroSequencePresent,
						_binding.SingleActivator.IsGamepadDpadLeftMacroSequencePresent,
						_binding.SingleActivator.IsGamepadDpadRightMacroSequencePresent);

					resultPressMacro.Add(compiledPressMacroBytes);

					bool resetShift = false;

					// resetShift is set only outside jump-to-layer-only runs, with a jump to shift
					// 0, while in a non-zero mode. For example, JumpToShift 0 with modeIndex 2
					// gives true, while modeIndex 0 gives false.
					if (!onlyJumpToLayer
						&& _binding.SingleActivator.IsJumpToShiftPresent
						&& _binding.SingleActivator.JumpToShift == 0
						&& modeIndex > 0)
						resetShift = true;

					byte[]? compiledReleaseMacroBytes = CompileToggleCounterCheckMax_ReleaseMacro
						(2,
						_binding.SingleActivator.IsVirtualTouchpadMacroMappingPresent,
						_binding.SingleActivator.IsGamepadLeftTriggerMacroSequencePresent,
						_binding.SingleActivator.IsGamepadRightTriggerMacroSequencePresent,
						resetShift,
						ref maskItemConditions,
						isVDualShock,
						_binding.SingleActivator.IsGamepadButton1MacroSequencePresent,
						_binding.SingleActivator.IsGamepadButton2MacroSequencePresent,
						_binding.SingleActivator.IsGamepadButton3MacroSequencePresent,
						_binding.SingleActivator.IsGamepadButton4MacroSequencePresent,
						_binding.SingleActivator.IsGamepadButton5MacroSequencePresent,
						_binding.SingleActivator.IsGamepadButton6MacroSequencePresent,
						_binding.SingleActivator.IsGamepadDpadDownMacroSequencePresent,
						_binding.SingleActivator.IsGamepadDpadUpMacroSequencePresent,
						_binding.SingleActivator.IsGamepadDpadLeftMacroSequencePresent,
						_binding.SingleActivator.IsGamepadDpadRightMacroSequencePresent);

					resultReleaseMacro.Add(compiledReleaseMacroBytes);
					// This chunk is appended after the reset-capable release block, so on release
					// both run, in that order.
					byte[]? compiledReleaseMacroBytesWithoutReset = CompileToggleCounterCheckMaxWithoutReset_ReleaseMacro(1);
					resultReleaseMacro.Add(compiledReleaseMacroBytesWithoutReset);
				}

				// Tracing happens only when a tag is given and the run is not limited to zero
				// rumble; it has no effect on the compiled bytes.
				if (!onlyZeroRumble)
					if (!string.IsNullOrEmpty(traceWriteTag))
					{
						string additionalInfo = "Mapping";

						// A logText containing "[hidden" changes the label to AutoMap and swaps
						// the arrow separator for six spaces.
						if (logText.Contains("[hidden"))
							additionalInfo = "AutoMap";

						additionalInfo += logText.Contains("[hidden") ? "      " : "   -> ";

						// The Unmapped marker is added only for non-mask bindings.
						if (!isMask)
							additionalInfo += Equals(_binding.RemapedTo, GamepadButtonDescription.Unmapped) ? "[Unmapped] " : "";

						additionalInfo += "Single:";

						// NoInheritance replaces the key description. Otherwise the key is shown
						// only for a one-key virtual mapping, with its bytes as two hex digits.
						// For example, MappedKeyBytes 30 prints " (0x1E - " followed by the
						// description.
						if (Equals(_binding.SingleActivator.MappedKey, KeyScanCodeV2.NoInheritance))
							additionalInfo += " Do not inherit";
						else
							additionalInfo += _binding.SingleActivator.IsOneKeyVirtualMappingPresent
								? $" (0x{_binding.SingleActivator.MappedKeyBytes:X2} - {_binding.SingleActivator.MappedKey.Description})"
								: "";

						additionalInfo += _binding.SingleActivator.IsMacroMapping ? " Macro" : "";

						additionalInfo += _binding.SingleActivator.turboFlagForCompiler ? " Turbo" : "";
						additionalInfo += _binding.SingleActivator.toggleFlagForCompiler ? " Toggle" : "";
						additionalInfo += _binding.SingleActivator.IsRumble ? " Rumble" : "";

						// Two lines are written: the raw logText, then the summary indented to
						// line up under it.
						Tracer.TraceWriteTag(traceWriteTag, logText, false);
						Tracer.TraceWriteTag(traceWriteTag, "                                                 " + additionalInfo, false);
					}

				// Does the real compilation. Its press and release bytes are read back from the
				// activator binding's properties right after this call, so those reads must stay
				// after it.
				var result = _binding.SingleActivator.MacroCompilerActivatorBinding.CompileActivator(
					ref controllerProfile,
					onlyZeroRumble,
					onlyJumpToLayer,
					ref maskItemConditions,
					ref controllerTypeList,
					ref controllerBitmaskList,
					controllerAnalogTriggersPresent,
					controllerTriggerRumbleMotorPresent,
					joyconPair,
					ref isCheatsExist,
					licenseData,
					licenseData,
					mouseData,
					keyboardData,
					maxDeflectionData,
					ref virtualDeviceSettings,
					ref _binding.FeatureFlags,
					ref needMacroFeature,
					ref needRapidFireFeature,
					ref needAdvancedMappingFeature,
					ref needRadialMenuFeature,
					additionalStickNativeMode,
					performance,
					breakOnShiftChange,
					modeIndex,
					true,
					isMask,
					isMaskItem,
					false);

				// A null property is skipped, so an activator that leaves no bytes contributes
				// nothing and only toggle chunks remain.
				if (_binding.SingleActivator.MacroCompilerActivatorBinding.ActivatorCompiledPressMacroBytes != null)
					resultPressMacro.Add(_binding.SingleActivator.MacroCompilerActivatorBinding.ActivatorCompiledPressMacroBytes);

				if (_binding.SingleActivator.MacroCompilerActivatorBinding.ActivatorCompiledReleaseMacroBytes != null)
					resultReleaseMacro.Add(_binding.SingleActivator.MacroCompilerActivatorBinding.ActivatorCompiledReleaseMacroBytes);

				// SelectMany joins the chunks end to end. With toggle off and both activator
				// properties null, both results are empty arrays.
				_compiledPressMacroBytes = resultPressMacro.SelectMany(bytes => bytes).ToArray();
				_compiledReleaseMacroBytes = resultReleaseMacro.SelectMany(bytes => bytes).ToArray();

				return result;
			}

			/// <summary>
			/// Appends one CompileVirtualGamepadTriggerButtonAbs entry, with arguments 0, false and
			/// 32768, for each matching control. The fixed order is left trigger, right trigger,
			/// buttons 1 to 6, then d-pad down, up, left and right. Triggers are always checked;
			/// the rest only when isVirtualDS3 is true. Nothing is removed from the list.
			/// </summary>
			public static void AnalyzeTriggerRelease(
				ref List<byte[]> resultReleaseMacro,
				ActivatorXBBinding activator,
				bool isVirtualDS3,
				bool checkMappedKey = false)
			{
				// A control matches when its macro sequence flag is set. With checkMappedKey it
				// also matches when the mapped key is a gamepad key equal to that control. A null
				// MappedKey makes the ?. test false, so it only falls back to the flag.
				if (activator.IsGamepadLeftTriggerMacroSequencePresent
					|| (checkMappedKey 
						&& activator.MappedKey?.IsGamepad == true
						&& activator.MappedKey == KeyScanCodeV2.GamepadButtonTriggerLeft))
					resultReleaseMacro.Add(CompileVirtualGamepadTriggerButtonAbs(GamepadButton.BTN_LEFT_TRIGGER, 0, false, 32768));

				if (activator.IsGamepadRightTriggerMacroSequencePresent
					|| (checkMappedKey
						&& activator.MappedKey?.IsGamepad == true
						&& activator.MappedKey == KeyScanCodeV2.GamepadButtonTriggerRight))
					resultReleaseMacro.Add(CompileVirtualGamepadTriggerButtonAbs(GamepadButton.BTN_RIGHT_TRIGGER, 0, false, 32768));

				// Only the two trigger checks above apply when isVirtualDS3 is false, so buttons
				// and d-pad get no release entries.
				if (isVirtualDS3)
				{
					if (activator.IsGamepadButton1MacroSequencePresent
						|| (checkMappedKey
						&& activator.MappedKey?.IsGamepad == true
						&& activator.MappedKey == KeyScanCodeV2.GamepadButton1))
						resultReleaseMacro.Add(CompileVirtualGamepadTriggerButtonAbs(GamepadButton.BUTTON_1, 0, false, 32768));

					if (activator.IsGamepadButton2MacroSequencePresent
						|| (checkMappedKey
						&& activator.MappedKey?.IsGamepad == true
						&& activator.MappedKey == KeyScanCodeV2.GamepadButton2))
						resultReleaseMacro.Add(CompileVirtualGamepadTriggerButtonAbs(GamepadButton.BUTTON_2, 0, false, 32768));

					if (activator.IsGamepadButton3MacroSequencePresent
						|| (checkMappedKey
						&& activator.MappedKey?.IsGamepad == true
						&& activator.MappedKey == KeyScanCodeV2.GamepadButton3))
						resultReleaseMacro.Add(CompileVirtualGamepadTriggerButtonAbs(GamepadButton.BUTTON_3, 0, false, 32768));

					if (activator.IsGamepadButton4MacroSequencePresent
						|| (checkMappedKey
						&& activator.MappedKey?.IsGamepad == true
						&& activator.MappedKey == KeyScanCodeV2.GamepadButton4))
						resultReleaseMacro.Add(CompileVirtualGamepadTriggerButtonAbs(GamepadButton.BUTTON_4, 0, false, 32768));

					if (activator.IsGamepadButton5MacroSequencePresent
						|| (checkMappedKey
						&& activator.MappedKey?.IsGamepad == true
						&& activator.MappedKey == KeyScanCodeV2.GamepadButton5))
						resultReleaseMacro.Add(CompileVirtualGamepadTriggerButtonAbs(GamepadButton.BUTTON_5, 0, false, 32768));

					if (activator.IsGamepadButton6MacroSequencePresent
						|| (checkMappedKey
						&& activator.MappedKey?.IsGamepad == true
						&& activator.MappedKey == KeyScanCodeV2.GamepadButton6))
						resultReleaseMacro.Add(CompileVirtualGamepadTriggerButtonAbs(GamepadButton.BUTTON_6, 0, false, 32768));

					if (activator.IsGamepadDpadDownMacroSequencePresent
						|| (checkMappedKey
						&& activator.MappedKey?.IsGamepad == true
						&& activator.MappedKey == KeyScanCodeV2.GamepadButtonDpadDown))
						resultReleaseMacro.Add(CompileVirtualGamepadTriggerButtonAbs(GamepadButton.BTN_DPAD_DOWN, 0, false, 32768));

					if (activator.IsGamepadDpadUpMacroSequencePresent
						|| (checkMappedKey
						&& activator.MappedKey?.IsGamepad == true
						&& activator.MappedKey == KeyScanCodeV2.GamepadButtonDpadUp))
						resultReleaseMacro.Add(CompileVirtualGamepadTriggerButtonAbs(GamepadButton.BTN_DPAD_UP, 0, false, 32768));

					if (activator.IsGamepadDpadLeftMacroSequencePresent
						|| (checkMappedKey
						&& activator.MappedKey?.IsGamepad == true
						&& activator.MappedKey == KeyScanCodeV2.GamepadButtonDpadLeft))
						resultReleaseMacro.Add(CompileVirtualGamepadTriggerButtonAbs(GamepadButton.BTN_DPAD_LEFT, 0, false, 32768));

					if (activator.IsGamepadDpadRightMacroSequencePresent
						|| (checkMappedKey
						&& activator.MappedKey?.IsGamepad == true
						&& activator.MappedKey == KeyScanCodeV2.GamepadButtonDpadRight))
						resultReleaseMacro.Add(CompileVirtualGamepadTriggerButtonAbs(GamepadButton.BTN_DPAD_RIGHT, 0, false, 32768));
				}
			}
		}
	}
}
