/*
 * Compiles one physical gamepad button of one controller, in the main layer (modeIndex 0) or in a
 * shift layer, into macro entries of the controller profile. It first gets the button's virtual
 * global buttons from the shared table. It then runs each kind of activator compile once, only to
 * learn which ones succeed. Later it compiles the kinds again and adds them in this order:
 * jump-to-layer, mapping-lock mask, hardware remap, activators, start, release and zero rumble.
 * The ref counters, the slot macro list, the virtual global button table and the need-feature
 * flags are shared with the caller and build up across calls. A temporary AutoMap key is written
 * into the single activator and is reset to NoMap or NoInheritance after the activator entries are
 * added.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using JalraLia.NET.Common.Utils;
using BelsaZo;
using reWASDCommon.Infrastructure;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.KeyBindingsModel.Mask;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XB;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtilModel;

namespace reWASDCommon.MacroCompilers {
	public static partial class MacroCompiler {
        /// <summary>
        /// Returns false only when macroCounter has reached 2048 at an emission step, or when an
        /// add to the macro list fails. Every other path returns true, including a button that
        /// IsGamepadButtonValid rejects. All ref arguments carry over between calls: indexes,
        /// counters, the slot list and the feature flags keep what earlier calls wrote, and this
        /// method's own code sets needMacroFeature only to true.
        /// </summary>
        private static bool CompileGamepadBinding(XBBinding currButton, byte controllerIndex, ulong id, ControllerTypeEnum controllerType,
		ref REWASD_CONTROLLER_PROFILE controllerProfile,
		MainXBBindingCollection bindingCollection,
		ConfigDataAnalyzer configDataAnalyzer,
		ref uint currentVirtualGlobalButtonIndex,
		ref VirtualGlobalButtons virtualGlobalButtons,
		ref uint macroCounter,
		int modeIndex,
		ref bool needMacroFeature,
		ref bool needRapidFireFeature,
		ref bool needAdvancedMappingFeature,
		ref bool needRadialMenuFeature,
		ref uint totalMacroSizeError,
		ref List<byte[]?> slotMacroList,
		ref uint currentMacroIndex,
		ref bool isCheatsExist,
        LicenseData licenseData,
		bool controllerAnalogTriggersPresent,
		bool controllerTriggerRumbleMotorPresent,
		bool joyconPair,
		string traceWriteTag) {

			// compile GamepadBinding:
			// 1) Activators
			// 2) HwRemap

			bool isShift = modeIndex > 0;
			// modeIndex 0 is the main layer, and any higher value is shift layer modeIndex - 1 in
			// ShiftXBBindingCollections; for example, modeIndex 3 gives isShift true and xbLayout
			// 2. In the main layer xbLayout is 0, but every access to a shift collection is
			// guarded by isShift or modeIndex > 0.
			byte xbLayout = isShift ? (byte)(modeIndex - 1) : (byte)0;

            // The gyro tilt mode is passed to the validity checks, to the analog enum lookups and
            // to the trace description of this button.
            bool isGyroTiltMode = bindingCollection.GyroTiltDirectionalGroup.IsTiltMode;
			// The setting is read with 1 as the fallback argument. When it is true, the mask step
			// builds its unlock part even if the button info reports no jump-to-layer, and
			// GetMappingUnLockLayers receives true.
			bool repressButtonForShift = Convert.ToBoolean(RegistryHelper.GetValue("Config", "RepressButtonForShift", 1));
			// One bit per controller: controllerIndex 2 gives mask 4. The same bit, as an int,
			// goes into the list used for the most-relevant-controller check below.
			ushort controllerIndexUshort = (ushort)(1 << controllerIndex);
			// Native mode counts only for controller types accepted by the type check on the left
			// whose additional stick group is in native mode. The result is passed as isNative to
			// every activator compile.
			bool isNative = controllerType.IsFlydigiApex2() && bindingCollection.AdditionalStickDirectionalGroup.IsNativeMode;

			// The layer count bounds the AutoMap layer loop in the mask step. It is also passed to
			// the deflection, jump-to-layer and zero-rumble compiles.
			int totalLayers = configDataAnalyzer.LayerTotal;

			// A button that fails this check produces no entries at all, and the method still
			// returns true.
			if (IsGamepadButtonValid(currButton.GamepadButton, controllerType, isGyroTiltMode)) {
				// This only ever raises the flag; a licensed user or a button with no licensed
				// sequence leaves the caller's value unchanged.
				if (currButton.IsAnyMacroSequenceNeedLicence && !licenseData.IsMacroFeatureUnlocked) {
					needMacroFeature = true;
				}

				// True for a gamepad button that is a direction of physical trackpad 1, on a
				// controller type that one of the two touchpad type checks accepts.
				bool isPhysicalTouchPad1DirectionalGroup = (controllerType.IsGamepadWithSonyTouchpad() || controllerType.IsEngineControllerWithTouchpad()) && currButton.ControllerButton.IsGamepad && currButton.GamepadButton.IsPhysicalTrackPad1Direction();
				bool isClickRequired = false;
				if (isPhysicalTouchPad1DirectionalGroup) {
					// Reads the touchpad 1 group of the current layer. It falls back to the main
					// group when modeIndex is 0 or when modeIndex - 1 is past the end of
					// ShiftXBBindingCollections. A click is required only when the zone needs one
					// for this controller type and the group is in digital mode.
					isClickRequired = modeIndex > 0 && modeIndex - 1 < bindingCollection.ShiftXBBindingCollections.Count
						? bindingCollection.ShiftXBBindingCollections[xbLayout].Touchpad1DirectionalGroup.GetTouchpadZoneClickRequired(controllerType) && bindingCollection.ShiftXBBindingCollections[xbLayout].Touchpad1DirectionalGroup.IsDigitalMode
						: bindingCollection.Touchpad1DirectionalGroup.GetTouchpadZoneClickRequired(controllerType) && bindingCollection.Touchpad1DirectionalGroup.IsDigitalMode;
				}

				// Decides which kind of virtual global button the source gets: an analog one keyed
				// by its analog enum, or a digital one keyed by the button and the mappings layer.
				bool isAnalog = IsVirtualGlobalAnalogEnumValid(currButton.GamepadButton, isGyroTiltMode);

				// Touchpad 1 directions and trackpad taps are always handled as digital, whatever
				// the analog check returned.
				if (isPhysicalTouchPad1DirectionalGroup || currButton.GamepadButton.IsAnyPhysicalTrackPadTap()) {
					isAnalog = false;
				}

				// The analog branch passes the raw modeIndex as the layer byte, while the digital
				// branch maps it through GetMappingsLayer. currentVirtualGlobalButtonIndex is
				// passed by ref into the shared table, so this request and each one below can
				// advance it.
				VirtualGlobalButton virtualGlobalButton = isAnalog
					? new(virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexUshort, GetVirtualGlobalAnalogEnum(currButton.GamepadButton, isGyroTiltMode), (byte)modeIndex, true))
					: new VirtualGlobalButton(virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexUshort, new AssociatedControllerButtonCompiler(currButton.GamepadButton), GetMappingsLayer((byte)modeIndex), true));

				// For digital sources this secondary button replaces virtualGlobalButton as the
				// source of the first relevant item. It stays null exactly when the source is
				// analog.
				VirtualGlobalButton? virtualGlobalButtonClick = null;
				// A touchpad zone that needs a click gets a TouchpadClick case button. Every other
				// digital source gets an UntouchableButton case button, which is the only request
				// here made with false as the last argument.
				if (isPhysicalTouchPad1DirectionalGroup && isClickRequired) {
					virtualGlobalButtonClick = new VirtualGlobalButton(virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexUshort, new AssociatedControllerButtonCompiler(currButton.GamepadButton), (byte)ControllerButtonCaseTypeEnum.TouchpadClick, true));
				}
				else if (!isAnalog) {
					virtualGlobalButtonClick = new VirtualGlobalButton(virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexUshort, new AssociatedControllerButtonCompiler(currButton.GamepadButton), (byte)ControllerButtonCaseTypeEnum.UntouchableButton, false));
				}

				// matched Mask Conditions returns Mapped (instead of Virtual)
				ushort anyDirectionLayerVirtualGlobal = (ushort)(virtualGlobalButton.GetVirtualGlobalButtonIndex() + 1 | 0x8000);
                GamepadButton currGamepadButton = currButton.GamepadButton;
				// These are the masks of the current layer whose conditions name this button and
				// have more than one relevant item. A mask whose only condition is this button
				// does not count.
				List<MaskItem> matchedMaskItemList = isShift
                    ? bindingCollection.ShiftXBBindingCollections[xbLayout].MaskBindingCollection.Where(x => x.MaskConditions.RelevantItemsCount > 1 && x.MaskConditions.IsGamepadButtonPresent(currGamepadButton)).ToList()
                    : bindingCollection.MaskBindingCollection.Where(x => x.MaskConditions.RelevantItemsCount > 1 && x.MaskConditions.IsGamepadButtonPresent(currGamepadButton)).ToList();

				// matched Mask Conditions started with direction, but not only direction
				// so all directions AnyDirection should be -1 and button mappedKey = ws,asd+ (+ is AnyDirection)
				if (matchedMaskItemList.Count > 0) {
					// Clears the high bit only when every matched mask also contains a zone or a
					// direction; a single mask without them keeps 0x8000 set.
					if (matchedMaskItemList.Count(x => x.MaskConditions.IsZoneOrDirectionsPresent()) == matchedMaskItemList.Count) {
						anyDirectionLayerVirtualGlobal = (ushort)(virtualGlobalButton.GetVirtualGlobalButtonIndex() + 1);
					}
				}

				// this need to place Virtual button instead of -1 (all directions)
				if (currGamepadButton.IsAnyZoneOrDirections() && matchedMaskItemList.Count == 0) {
					// Together with the check above, the bit stays set in two cases: when some
					// matched mask lacks zones and directions, or when no mask matched and the
					// button is neither a zone nor a direction.
					anyDirectionLayerVirtualGlobal = (ushort)(virtualGlobalButton.GetVirtualGlobalButtonIndex() + 1);
				}

				// Builds a one-condition collection that describes only this source button as a
				// gamepad input in the current tilt mode. Its relevant items are what every
				// compile call below receives by ref.
				MaskItemConditionCollection gpb = new(null);
				gpb[0].GamepadButton = currButton.GamepadButton;
				gpb[0].ControllerFamily = ControllerFamily.Gamepad;
				gpb[0].IsTiltMode = isGyroTiltMode;
				MaskItemConditionCompilerCollection gpc = new(gpb);

				// Both lists hold one entry because each call handles a single controller. They
				// are passed by ref to the compilers.
				List<ControllerTypeEnum> controllerTypeProvidedCollection = new() { controllerType };
				List<int> controllerIndexProvidedListForMostRelevantControllerCheck = new() { 1 << controllerIndex }; // one controller per function call

				// Keyboard and mouse settings come from the main collection for every modeIndex.
				// The virtual device settings below, by contrast, follow the shift layer.
				KeyboardData virtualKeyboardData = new(bindingCollection.VirtualKeyboardRepeatRate, bindingCollection.VirtualKeyboardRepeatValue);
				MouseData mouseData = new(bindingCollection.MouseSensitivity, bindingCollection.MouseDeflection, bindingCollection.MouseAcceleration, bindingCollection.WheelDeflection);
				// The list is built once, so the same item objects carry the virtual buttons set
				// here into every later compile.
				List<MaskItemConditionCompiler> relevantItemsList = gpc.GetRelevantItemsCollection().ToList();
				if (relevantItemsList.Count > 0) {
					// For digital sources the click button takes this place, so activators are
					// keyed to it rather than to virtualGlobalButton.
					relevantItemsList[0].VirtualGlobalButton.SetVirtualGlobalButton(virtualGlobalButtonClick ?? virtualGlobalButton);
					// Each of the five extra digital buttons is requested with its own case type.
					// It is attached to the item only when the table returns a valid global
					// digital button; otherwise nothing is attached for it.
					if (!isAnalog) {
						// JumpToLayer
						VirtualGlobalButton virtualGlobalDigitalButtonJumpToLayer = new(virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexUshort, new AssociatedControllerButtonCompiler(currButton.GamepadButton), (byte)ControllerButtonCaseTypeEnum.JumpToLayerVirtualMapping, true));
						if (virtualGlobalDigitalButtonJumpToLayer.IsValid() && virtualGlobalDigitalButtonJumpToLayer.IsGlobalDigital) {
							relevantItemsList[0].VirtualGlobalButton.SetJumpToLayerExecutedVirtualGlobalDigitalButton(virtualGlobalDigitalButtonJumpToLayer.VirtualGlobalDigitalButton);
						}

						VirtualGlobalButton virtualGlobalDigitalButtonDouble = new(virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexUshort, new AssociatedControllerButtonCompiler(currButton.GamepadButton), (byte)ControllerButtonCaseTypeEnum.DoubleActivatorVirtualMapping, true));
						if (virtualGlobalDigitalButtonDouble.IsValid() && virtualGlobalDigitalButtonDouble.IsGlobalDigital) {
							relevantItemsList[0].VirtualGlobalButton.SetJumpToLayerExecutedDoubleActivatorVirtualGlobalDigitalButton(virtualGlobalDigitalButtonDouble.VirtualGlobalDigitalButton);
						}

						VirtualGlobalButton virtualGlobalDigitalButtonTriple = new(virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexUshort, new AssociatedControllerButtonCompiler(currButton.GamepadButton), (byte)ControllerButtonCaseTypeEnum.TripleActivatorVirtualMapping, true));
						if (virtualGlobalDigitalButtonTriple.IsValid() && virtualGlobalDigitalButtonTriple.IsGlobalDigital) {
							relevantItemsList[0].VirtualGlobalButton.SetJumpToLayerExecutedTripleActivatorVirtualGlobalDigitalButton(virtualGlobalDigitalButtonTriple.VirtualGlobalDigitalButton);
						}

						VirtualGlobalButton virtualGlobalDigitalButtonSingleToggle = new(virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexUshort, new AssociatedControllerButtonCompiler(currButton.GamepadButton), (byte)ControllerButtonCaseTypeEnum.SingleToggleVirtualMapping, true));
						if (virtualGlobalDigitalButtonSingleToggle.IsValid() && virtualGlobalDigitalButtonSingleToggle.IsGlobalDigital) {
							relevantItemsList[0].VirtualGlobalButton.SetJumpToLayerExecutedSingleToggleActivatorVirtualGlobalDigitalButton(virtualGlobalDigitalButtonSingleToggle.VirtualGlobalDigitalButton);
						}

						// The mapping-lock button uses GetMappingsLockLayer of modeIndex as its
						// case. The mask step below emits nothing unless this button was attached.
						VirtualGlobalButton mappingLockVirtualGlobalDigitalButton = new(virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexUshort, new AssociatedControllerButtonCompiler(currButton.GamepadButton), GetMappingsLockLayer((byte)modeIndex), true));
						if (mappingLockVirtualGlobalDigitalButton.IsValid() && mappingLockVirtualGlobalDigitalButton.IsGlobalDigital) {
							relevantItemsList[0].VirtualGlobalButton.SetMappingLockVirtualGlobalDigitalButton(mappingLockVirtualGlobalDigitalButton.VirtualGlobalDigitalButton);
						}
					}
				}


				// Stick, gyro tilt and trackpad digital directions compile only their selected
				// direction. Touchpad 1 zones always pass false.
				bool onlySelectedDirection = currButton.IsStickDirection || currButton.IsAnyGyroTiltDirection || currButton.IsAnyPhysicalTrackPadDigitalDirection;
				if (isPhysicalTouchPad1DirectionalGroup) {
					onlySelectedDirection = false;
				}

				string tracePrefix = "";
				string traceMsg = "";
				// Trace text is built only for a non-empty tag. The prefix reaches only the second
				// CompileActivators call, and traceMsg labels the activator, start and release
				// entries; other calls get empty strings or "skip".
				if (!string.IsNullOrEmpty(traceWriteTag)) {
					tracePrefix = isShift ? $"    Activator                         [Shift {modeIndex}]  " : "    Activator                         [Main   ]  ";
					traceMsg = $"Source    -> Gamepad [{controllerType.GetLetter()} {controllerIndex}: " + GetGamepadButtonDescriptionForTrace(currButton.GamepadButton, controllerType, isGyroTiltMode) + "]  ";
					tracePrefix += traceMsg;
				}

				// Activator that hidden by Mask, but autobind by AutoMap
				bool isSingleActivatorAutoMapAreadyCompiled = false;
				// Stays false in the main layer. In a shift layer it decides whether the reset key
				// at the end is NoInheritance or NoMap.
				bool doNotInherit = false;
				// AutoMap writes a gamepad scan code into the single activator's MappedKey, so the
				// activator compiles below emit it. isSingleActivatorAutoMapAreadyCompiled records
				// this, so that the key is reset after the activator entries are added.
				if (currButton.SingleActivator.AutoMapFlagForCompiler) {
					GamepadButton gamepadButton2 = currButton.GamepadButton;

					// A paddle always takes its remap target. Any other button takes its target
					// only when it is remapped and either the controller type allows hardware
					// mapping without the advanced feature or that feature is unlocked; otherwise
					// it maps to itself.
					if (XBUtils.IsPaddle(currButton.GamepadButtonDescription)) {
						gamepadButton2 = currButton.RemapedTo.Button;
					}
					else if (currButton.GamepadButton != currButton.RemapedTo.Button) {
						if (controllerType.IsAllowedHardwareMappingWithoutAdvancedFeature() || licenseData.IsAdvancedMappingFeatureUnlocked) {
							gamepadButton2 = currButton.RemapedTo.Button;
						}
					}

					KeyScanCodeV2 skc2 = KeyScanCodeV2.FindKeyScanCodeByGamepadButton(gamepadButton2);
					// A target without a gamepad scan code leaves the activator untouched, and no
					// AutoMap trace is written.
					if (skc2.IsGamepad) {
						doNotInherit = isShift && currButton.IsDoNotInheritPresent;
						currButton.SingleActivator.MappedKey = skc2;
						isSingleActivatorAutoMapAreadyCompiled = true;
						if (!string.IsNullOrEmpty(traceWriteTag)) {
							Tracer.TraceWriteTag(traceWriteTag, "    Activator  [hidden - masks]       [Main   ]  "
								+ "AutoMap      Gamepad [" + controllerType.GetLetter() + " " + controllerIndex + ": " + GetGamepadButtonDescriptionForTrace(currButton.GamepadButton, controllerType, isGyroTiltMode) + "]  "
								);
						}
					}
				}


				ConfigDataAnalyzer cda = configDataAnalyzer;

				// Deflection limits for this button across all totalLayers layers. They are shared
				// by the activator compiles.
				MaxDeflectionData maxDeflectionData = GamepadGenerateMaxDeflections(totalLayers, bindingCollection, currButton.GamepadButton, (byte)modeIndex);

				// Success flags from the first compile pass. They decide which entries are emitted
				// later and which of those get the IsCustomScript flag.
				bool activatorsCompiledSuccess = false;
				bool startActivatorCompiledSuccess = false;
				bool releaseActivatorCompiledSuccess = false;
				bool zeroRumbleCompiledSuccess = false;
				// Passed by ref to the start and release compiles, so any change those compiles
				// make is seen by every later compile here.
				VirtualDeviceSettings scopedVirtualDeviceSettings = isShift ? bindingCollection.ShiftXBBindingCollections[xbLayout].VirtualDeviceSettings : bindingCollection.VirtualDeviceSettings;

				// Activator
				if (currButton.IsAnyActivatorVirtualMappingPresentSkipJumpToLayer) {
					// This first pass runs with empty trace strings and adds nothing. A kind
					// counts as compiled only if it compiles, yields press bytes, macroCounter is
					// below 2048 and the button is still valid. At 2048 or more the flags stay
					// false, so the activator emissions below are skipped rather than reported.
					if (currButton.IsFirstFourActivatorVirtualMappingPresentSkipJumpToLayer) {
						if (currButton.MacroCompilerButtonBinding.CompileActivators(ref controllerProfile, ref relevantItemsList, ref controllerTypeProvidedCollection, ref controllerIndexProvidedListForMostRelevantControllerCheck, controllerAnalogTriggersPresent, controllerTriggerRumbleMotorPresent, joyconPair, ref isCheatsExist, licenseData, mouseData, virtualKeyboardData, maxDeflectionData, scopedVirtualDeviceSettings, ref needMacroFeature, ref needRapidFireFeature, ref needAdvancedMappingFeature, ref needRadialMenuFeature, isNative, cda.Performance, false, matchedMaskItemList.Count > 0, onlySelectedDirection, (byte)modeIndex, "", "")
							&& currButton.MacroCompilerButtonBinding.IsCompiledPressMacroBytesNotNull && macroCounter < 2048 && IsGamepadButtonValid(currButton.GamepadButton, controllerType, isGyroTiltMode)) {
							activatorsCompiledSuccess = true;
						}
					}

					if (currButton.IsStartActivatorVirtualMappingPresentSkipJumpToLayer) {
						if (currButton.MacroCompilerButtonBinding.CompileStartActivator(ref controllerProfile, false, ref relevantItemsList, ref controllerTypeProvidedCollection, ref controllerIndexProvidedListForMostRelevantControllerCheck, controllerAnalogTriggersPresent, controllerTriggerRumbleMotorPresent, joyconPair, ref isCheatsExist, licenseData, mouseData, virtualKeyboardData, maxDeflectionData, ref scopedVirtualDeviceSettings, ref needMacroFeature, ref needRapidFireFeature, ref needAdvancedMappingFeature, ref needRadialMenuFeature, isNative, cda.Performance, false, matchedMaskItemList.Count > 0, onlySelectedDirection, (byte)modeIndex, "", "")
							&& currButton.MacroCompilerButtonBinding.IsCompiledPressMacroBytesNotNull && macroCounter < 2048 && IsGamepadButtonValid(currButton.GamepadButton, controllerType, isGyroTiltMode)) {
								startActivatorCompiledSuccess = true;
							}
					}

					if (currButton.IsReleaseActivatorVirtualMappingPresentSkipJumpToLayer) {
						if (currButton.MacroCompilerButtonBinding.CompileReleaseActivator(ref controllerProfile, false, ref relevantItemsList, ref controllerTypeProvidedCollection, ref controllerIndexProvidedListForMostRelevantControllerCheck, controllerAnalogTriggersPresent, controllerTriggerRumbleMotorPresent, joyconPair, ref isCheatsExist, licenseData, mouseData, virtualKeyboardData, maxDeflectionData, ref scopedVirtualDeviceSettings, ref needMacroFeature, ref needRapidFireFeature, ref needAdvancedMappingFeature, ref needRadialMenuFeature, isNative, cda.Performance, false, matchedMaskItemList.Count > 0, onlySelectedDirection, (byte)modeIndex, "", "")
							&& currButton.MacroCompilerButtonBinding.IsCompiledPressMacroBytesNotNull && macroCounter < 2048 && IsGamepadButtonValid(currButton.GamepadButton, controllerType, isGyroTiltMode)) {
								releaseActivatorCompiledSuccess = true;
							}
					}
				}

				// Zero rumble is checked independently of the activator condition above.
				if (currButton.SingleActivator.IsRumble) {
					if (currButton.MacroCompilerButtonBinding.CompileZeroRumble(totalLayers, ref controllerProfile, ref relevantItemsList, ref controllerTypeProvidedCollection, ref controllerIndexProvidedListForMostRelevantControllerCheck, controllerTriggerRumbleMotorPresent, scopedVirtualDeviceSettings, ref needMacroFeature, ref needRapidFireFeature, ref needAdvancedMappingFeature, ref needRadialMenuFeature, licenseData, cda.Performance, licenseData.IsTurboFeatureUnlocked, licenseData.IsToggleFeatureUnlocked, onlySelectedDirection, (byte)modeIndex, "", "")
						&& currButton.MacroCompilerButtonBinding.IsCompiledPressMacroBytesNotNull && macroCounter < 2048 && IsGamepadButtonValid(currButton.GamepadButton, controllerType, isGyroTiltMode)) {
							zeroRumbleCompiledSuccess = true;
						}
				}

				// Jump-to-layer is not part of this flag. The flag decides whether the
				// jump-to-layer entry is marked IsCustomScript and whether the mask step runs.
				bool mainActivatorCompiledSuccess = activatorsCompiledSuccess || startActivatorCompiledSuccess || releaseActivatorCompiledSuccess || zeroRumbleCompiledSuccess;
				// Trackpad directions on controller types accepted by IsAnySteam skip the
				// jump-to-layer step entirely.
				bool isAnyPhysicalTrackPadDirectionOnSteamWithoutUI = currButton.GamepadButton.IsAnyPhysicalTrackPadDirection() && controllerType.IsAnySteam();

				// JumpToLayer
				if (currButton.IsAnyActivatorJumpToLayerPresent && !isAnyPhysicalTrackPadDirectionOnSteamWithoutUI) {
					// Unlike the activators, this compile has no first pass: its result is added
					// at once, bound through anyDirectionLayerVirtualGlobal in the first
					// connection slot and on Layer.AnyLayer. A failed compile or missing press
					// bytes skips it without error, but reaching 2048 macros fails the whole call.
					if (currButton.MacroCompilerButtonBinding.CompileJumpToLayer(totalLayers, ref controllerProfile, ref relevantItemsList, ref controllerTypeProvidedCollection, ref controllerIndexProvidedListForMostRelevantControllerCheck, controllerTriggerRumbleMotorPresent, licenseData, scopedVirtualDeviceSettings, ref needMacroFeature, ref needRapidFireFeature, ref needAdvancedMappingFeature, ref needRadialMenuFeature, cda.Performance, false, false, onlySelectedDirection, (byte)modeIndex, "", "")
						&& currButton.MacroCompilerButtonBinding.IsCompiledPressMacroBytesNotNull) {
							if (macroCounter < 2048) {
								if (IsGamepadButtonValid(currButton.GamepadButton, controllerType, isGyroTiltMode)) {
									ushort[] macroOsCategoryConnectionIndex = new[] { anyDirectionLayerVirtualGlobal, (ushort)0, (ushort)0, (ushort)0 };
									ushort[] macroOutputConnectionIndex = new ushort[4];
									byte macroInfoFlags = 0;
									// The entry is marked IsCustomScript when any main activator
									// compiled in the first pass. Those entries are added after
									// this one.
									if (mainActivatorCompiledSuccess) {
										macroInfoFlags |= (byte)(ControllerProfile.MacroInfoFlags.IsCustomScript);
                                    }
									// The jump-to-layer entry passes feature flags 0 and is
									// labelled "skip" instead of with a trace message.
									if (!AddMacrosToList(ref controllerProfile, ref macroCounter, modeIndex, ref currButton, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError, macroOsCategoryConnectionIndex, macroOutputConnectionIndex, (byte)Layer.AnyLayer, 0, macroInfoFlags, 0, false, true, false, false, false, "skip")) {
										Tracer.TraceWrite("CompileGamepadBinding: error! TotalMacroSizeError!");
										return false;
									}
								}
							}
							else {
								Tracer.TraceWrite("CompileGamepadBinding: error! macro counter >= REWASD_MAX_MACROS");
								return false;
							}
						}
				}
				// End JumpToLayer

				// Mask
				if (mainActivatorCompiledSuccess && relevantItemsList.Count > 0) {
					if (!isAnalog) {
					// Per-layer digital button info for this controller, found by index, id and
					// type, then matched by gamepad button. If either lookup finds nothing, cddbi
					// stays null and the mask is not built.
					ControllerInfo? controllerInfo = configDataAnalyzer.FindControllerInfo(controllerIndex, id, controllerType);
					ConfigDataDigitalButtonInfo? cddbi = null;
					if (controllerInfo != null) {
						cddbi = controllerInfo.DigitalButtonInfoList.Find(x => x.ControllerButton.GamepadButton == currButton.GamepadButton);
						}

						// This was set on the first relevant item above only when the table
						// returned a valid global digital button.
						VirtualGlobalDigitalButton? resultCompileVirtualGlobalDigitalButton = relevantItemsList[0].VirtualGlobalButton.MappingLockVirtualGlobalDigitalButton;
						// At 2048 macros or more the whole call fails here, even when the mask
						// would not have been built.
						if (macroCounter < 2048) {
							if (resultCompileVirtualGlobalDigitalButton?.IsValid() == true
								&& cddbi != null
								&& virtualGlobalButtonClick?.IsValid() == true) {
								List<byte[]?> compiledMaskActivator = new();
								// A fixed 12-byte head chunk that carries the mapping-lock button
								// index twice, each time as low byte then high byte; for example,
								// index 300 gives 44, 1.
								compiledMaskActivator.Add(new byte[] {
									30, 0, 0,
									(byte)(resultCompileVirtualGlobalDigitalButton.VirtualGlobalButtonIndex % 256), (byte)(resultCompileVirtualGlobalDigitalButton.VirtualGlobalButtonIndex / 256), // virtualButtonIdx little endian
									5, 0,
									90, 0,
									0, // switch by layer
									(byte)(resultCompileVirtualGlobalDigitalButton.VirtualGlobalButtonIndex % 256), (byte)(resultCompileVirtualGlobalDigitalButton.VirtualGlobalButtonIndex / 256),
								});
								// The unlock part is built when the button has a jump-to-layer in
								// some layer, or when the repress setting is on.
								bool isJumpToLayerPresent = cddbi.IsAnyJumpToLayerPresent || repressButtonForShift;
								if (isJumpToLayerPresent) {
									// The byte length of the head chunk alone, which is 12, taken
									// before any layer chunk is added. The skip value below is
									// measured against it.
									int alreadyPacked = compiledMaskActivator.SelectMany(x => x!).ToArray().Length;

									// The layers from which the click button undoes the lock, as
									// the button info gives them for this layer.
									List<byte> mappingUnLockLayers = cddbi.GetMappingUnLockLayers((byte)modeIndex, isJumpToLayerPresent);

									// AutoMap adds more layers: each layer xb other than modeIndex
									// that passes both tests below and is not already in the list.
									if (currButton.SingleActivator.AutoMapFlagForCompiler) {
										for (int xb = 0; xb < totalLayers; ++xb) {
											if (xb != modeIndex) {
												// First test: xb has no virtual mapping, or this
												// layer has none, or this layer has one and xb is
												// marked do-not-inherit. Example: totalLayers 3,
												// modeIndex 0, VirtualMappingsMap [5, 0, 5] and
												// DoNotInherit all false. xb 1 passes because its
												// map is 0; xb 2 fails because both maps are nonzero
												// and xb 2 is not marked.
												if (cddbi.VirtualMappingsMap[xb] == 0 || (cddbi.VirtualMappingsMap[modeIndex] == 0 && cddbi.VirtualMappingsMap[xb] != 0 || cddbi.VirtualMappingsMap[modeIndex] != 0 && cddbi.DoNotInherit[xb])) {
													// Second test: && binds tighter than ||, so xb
													// passes when its hardware remap or unmapped state
													// differs from this layer, when both layers have a
													// jump-to-layer, or when their virtual mappings
													// differ. In the example, xb 1 passes through the
													// differing maps 5 and 0 alone, so layer 1 is added.
													if (cddbi.HwRemapsMap[xb] != cddbi.HwRemapsMap[modeIndex] || cddbi.HwUnmapped[xb] != cddbi.HwUnmapped[modeIndex] || (cddbi.JumpToLayerPresent[xb] && cddbi.JumpToLayerPresent[modeIndex] || cddbi.VirtualMappingsMap[modeIndex] != cddbi.VirtualMappingsMap[xb])) {
														// Keeps each layer once, even if
														// GetMappingUnLockLayers already returned it.
														if (mappingUnLockLayers.All(x => x != xb)) {
															mappingUnLockLayers.Add((byte)xb);
														}
													}
												}
											}
										}
									}

									// One 28-byte chunk is added per unlock layer. Each carries
									// the layer number and both the click index and the
									// mapping-lock index, in low-then-high byte order.
									if (mappingUnLockLayers.Count > 0) {
										foreach (byte layerFrom in mappingUnLockLayers) {
											compiledMaskActivator.Add(new byte[] {
												31, 0, 0,
												(byte)(virtualGlobalButtonClick.GetVirtualGlobalButtonIndex() % 256), (byte)(virtualGlobalButtonClick.GetVirtualGlobalButtonIndex() / 256), // virtualButtonIdx little endian
												8, 0,
												208, 1,
												layerFrom,
												3, 0,
												6,
												13, 0,
												31, 0, 0,
												(byte)(resultCompileVirtualGlobalDigitalButton.VirtualGlobalButtonIndex % 256), (byte)(resultCompileVirtualGlobalDigitalButton.VirtualGlobalButtonIndex / 256), // virtualButtonIdx little endian
												5, 0,
												91, 0,
												0, // [unmask] switch by layer
												(byte)(resultCompileVirtualGlobalDigitalButton.VirtualGlobalButtonIndex % 256), (byte)(resultCompileVirtualGlobalDigitalButton.VirtualGlobalButtonIndex / 256),
												0
											});
										}
										// Three fixed bytes follow the layer chunks, ahead of the
										// computed skip chunk.
										byte[] otherwise = new byte[] {
											20, 4, 0
										};
										compiledMaskActivator.Add(otherwise);
										// recalculate skipTo based on sizes
										int restIndex = XBUtils.GetListRangeElementsTotalSize(ref compiledMaskActivator, 0, compiledMaskActivator.Count);
										// The value is the head length minus the size of all
										// chunks so far plus the three bytes of autoExec, so it is
										// negative whenever restIndex + 3 exceeds alreadyPacked.
										// Example: if the helper sums chunk lengths, one layer
										// chunk gives restIndex 12 + 28 + 3 = 43, so totalSkipByte
										// is 12 - 46 = -34, stored in two's complement as lsb 0xDE
										// and msb 0xFF.
										int totalSkipByte = alreadyPacked - (restIndex + 3);
										byte lsb = (byte)(totalSkipByte & 0xFF);
										byte msb = (byte)((totalSkipByte >> 8) & 0xFF);
										byte[] autoExec = new byte[] { // skip (jumper)
											6,
											lsb,
											msb
										};
										compiledMaskActivator.Add(autoExec);
									}
								}

								// A single zero byte closes the activator script in every case,
								// with or without the unlock part.
								compiledMaskActivator.Add(new byte[] { 0 });

								byte[] maskActivatorCompiled = compiledMaskActivator.SelectMany(x => x!).ToArray();
								// The release script of the mask entry: a 13-byte chunk keyed by
								// the mapping-lock index, passed as the second script of the pair.
								byte[] maskUnLock = new byte[] {
									31, 0, 0,
									(byte)(resultCompileVirtualGlobalDigitalButton.VirtualGlobalButtonIndex % 256), (byte)(resultCompileVirtualGlobalDigitalButton.VirtualGlobalButtonIndex / 256), // virtualButtonIdx little endian
									5, 0,
									91, 0,
									0, // [unmask] switch by layer
									(byte)(resultCompileVirtualGlobalDigitalButton.VirtualGlobalButtonIndex % 256), (byte)(resultCompileVirtualGlobalDigitalButton.VirtualGlobalButtonIndex / 256),
									0
								};
								byte macroInfoFlags = (byte)(ControllerProfile.MacroInfoFlags.IsCustomScript);
								// Added as a custom press/release pair on Layer.AnyLayer, bound
								// through anyDirectionLayerVirtualGlobal and always flagged
								// IsCustomScript.
								if (!AddCustomMacrosToList(ref controllerProfile, ref macroCounter, modeIndex, ref maskActivatorCompiled, ref maskUnLock, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError, anyDirectionLayerVirtualGlobal, 0, 0, 0, 0, 0, 0, 0, (byte)Layer.AnyLayer, 0, macroInfoFlags, 0, false, "skip")) {
									Tracer.TraceWrite("CompileGamepadBinding: error! TotalMacroSizeError!");
									return false;
								}

								// Only the main layer records this value, which is macroCounter
								// minus one taken after the add.
								if (!isShift) {
									currButton.MacroCompilerButtonBinding.LockMappingCounter = (int)macroCounter - 1; // to calculate button disable states
								}
								// end mask
							}
						}
						else {
							Tracer.TraceWrite("CompileGamepadBinding: error! macro counter >= REWASD_MAX_MACROS");
							return false;
						}
					}
				}
				// End Mask

				// HwRemap (CompileGamepadButtonToVirtualGamepad)
				// Main
				if (activatorsCompiledSuccess || startActivatorCompiledSuccess || releaseActivatorCompiledSuccess) {
					// This block is entered only when the activators, start or release compile
					// succeeded; a button with only zero rumble skips it and goes to its own step.
					// The hardware remap runs only for remapped buttons whose target AutoMap did
					// not already write into the activator.
					if (currButton.IsRemaped && !currButton.SingleActivator.AutoMapFlagForCompiler) {
						// The same licence rule as the AutoMap target choice above.
						if (controllerType.IsAllowedHardwareMappingWithoutAdvancedFeature() || licenseData.IsAdvancedMappingFeatureUnlocked) {
							if (CompileGamepadButtonToVirtualGamepad(ref relevantItemsList, currButton.GamepadButtonDescription, currButton.RemapedTo, controllerType, controllerIndex, bindingCollection, licenseData, ref currentVirtualGlobalButtonIndex, ref virtualGlobalButtons, controllerAnalogTriggersPresent, out byte[]? cgtvgCompiledPressMacroBytes, out byte[]? cgtvgCompiledReleaseMacroBytes, cda.Performance)) {
								// Both the press bytes and the release bytes are required. If
								// either is null, nothing is added and the counter below is not
								// recorded.
								if (cgtvgCompiledPressMacroBytes != null && cgtvgCompiledReleaseMacroBytes != null) {
									byte macroInfoFlags = (byte)(ControllerProfile.MacroInfoFlags.IsCustomScript);
									if (!AddCustomMacrosToList(ref controllerProfile, ref macroCounter, modeIndex, ref cgtvgCompiledPressMacroBytes, ref cgtvgCompiledReleaseMacroBytes, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError, anyDirectionLayerVirtualGlobal, 0, 0, 0, 0, 0, 0, 0, (byte)Layer.AnyLayer, 0, macroInfoFlags, 0, false, "skip")) {
										Tracer.TraceWrite("CompileGamepadBinding: error! TotalMacroSizeError!");
										return false;
									}
									if (!isShift) {
										// to take correct state and "collapsing" for physical button if it is remapped
										currButton.MacroCompilerButtonBinding.CompileGamepadButtonToVirtualGamepadCounter = (int)macroCounter - 1;
									}
								}
							}
						}
					}

					// START COMPILE GAMEPAD BUTTON TO VIRTUAL GAMEPAD
					if (activatorsCompiledSuccess) {
						// Recompiled, this time with the trace tag and prefix, so that the binding
						// holds the activators' compiled bytes again when AddMacrosToList takes
						// currButton. The compiles in between run other kinds on the same binding
						// object.
						if (currButton.MacroCompilerButtonBinding.CompileActivators(ref controllerProfile, ref relevantItemsList, ref controllerTypeProvidedCollection, ref controllerIndexProvidedListForMostRelevantControllerCheck, controllerAnalogTriggersPresent, controllerTriggerRumbleMotorPresent, joyconPair, ref isCheatsExist, licenseData, mouseData, virtualKeyboardData, maxDeflectionData, scopedVirtualDeviceSettings, ref needMacroFeature, ref needRapidFireFeature, ref needAdvancedMappingFeature, ref needRadialMenuFeature, isNative, cda.Performance, false, matchedMaskItemList.Count > 0, onlySelectedDirection, (byte)modeIndex, traceWriteTag, tracePrefix) && currButton.MacroCompilerButtonBinding.IsCompiledPressMacroBytesNotNull) {
							if (macroCounter < 2048) {
								if (IsGamepadButtonValid(currButton.GamepadButton, controllerType, isGyroTiltMode)) {
									// When masks matched and IsMacroStopPressMacroResetAndRet is
									// true, non-empty release bytes are swapped for one of two
									// fixed sequences. The choice depends on whether
									// Constants.ShortcutPressTimeInMs exceeds 100.
									if (matchedMaskItemList.Count > 0) {
										byte[]? releaseMacroBytesWithoutSize = currButton.MacroCompilerButtonBinding.CompiledReleaseMacroBytes;
										if (releaseMacroBytesWithoutSize is { Length: > 0 } && currButton.MacroCompilerButtonBinding.IsMacroStopPressMacroResetAndRet()) {
											byte[] virtualGamepadAllowMotors = Constants.ShortcutPressTimeInMs > 100
												? new byte[] {
													0x17, 0x31, 0xAA, 0x31,
													0x01, 0x00, 0x03, 0x00,
													0x14, 0x46, 0x00, 0x14,
													0x14, 0x00, 0x04
												}
												: new byte[] {
													0x14, 0x14, 0x00, 0x04
												};

											currButton.MacroCompilerButtonBinding.ReplaceReleaseMacroBytes(virtualGamepadAllowMotors);
										}
									}

									ushort[] macroOsCategoryConnectionIndex = new[] { anyDirectionLayerVirtualGlobal, (ushort)0, (ushort)0, (ushort)0 };
									ushort[] macroOutputConnectionIndex = new ushort[4];
									byte macroInfoFlags = 0;
									// IsCustomScript marks this entry when a later entry for the
									// same button, whether start, release or zero rumble, also
									// compiled.
									if (startActivatorCompiledSuccess || releaseActivatorCompiledSuccess || zeroRumbleCompiledSuccess) {
										macroInfoFlags |= (byte)(ControllerProfile.MacroInfoFlags.IsCustomScript);
									}
									// Gyro Y/Z directions outside tilt mode are added without
									// interpolation.
									if (currButton.GamepadButton.IsGyroYZDirection() && !isGyroTiltMode) {
										macroInfoFlags |= (byte)(ControllerProfile.MacroInfoFlags.DontUseInterpolation);
									}

									// Feature flags default to 32 unless the button sets its own
									// nonzero flags.
									uint featureFlags = 32U;
									if (currButton.FeatureFlags != 0) {
										featureFlags = currButton.FeatureFlags;
									}

									// proper apply autoMap activator feature flag
									if (isSingleActivatorAutoMapAreadyCompiled && currButton.SingleActivator.AutoMapFeatureFlag != 0 && currButton.FeatureFlags == 0) {
										featureFlags = currButton.SingleActivator.AutoMapFeatureFlag;
									}

									if (!AddMacrosToList(ref controllerProfile, ref macroCounter, modeIndex, ref currButton, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError, macroOsCategoryConnectionIndex, macroOutputConnectionIndex, (byte)Layer.AnyLayer, 0, macroInfoFlags, featureFlags, false, false, false, false, false, traceMsg + "(Activator)")) {
										Tracer.TraceWrite("CompileGamepadBinding: error! TotalMacroSizeError!");
										return false;
									}
								}
							}
							else {
								Tracer.TraceWrite("CompileGamepadBinding: error! macro counter >= REWASD_MAX_MACROS");
								return false;
							}
							// END COMPILE GAMEPAD BUTTON TO VIRTUAL GAMEPAD
						}
					}

					// start compile VGamepad remapping activator
					if (startActivatorCompiledSuccess && currButton.MacroCompilerButtonBinding.CompileStartActivator(ref controllerProfile, false, ref relevantItemsList, ref controllerTypeProvidedCollection, ref controllerIndexProvidedListForMostRelevantControllerCheck, controllerAnalogTriggersPresent, controllerTriggerRumbleMotorPresent, joyconPair, ref isCheatsExist, licenseData, mouseData, virtualKeyboardData, maxDeflectionData, ref scopedVirtualDeviceSettings, ref needMacroFeature, ref needRapidFireFeature, ref needAdvancedMappingFeature, ref needRadialMenuFeature, isNative, cda.Performance, false, matchedMaskItemList.Count > 0, onlySelectedDirection, (byte)modeIndex, "", "") && currButton.MacroCompilerButtonBinding.IsCompiledPressMacroBytesNotNull) {
						// The start activator is recompiled here for the same reason as the
						// activators, but with empty trace strings. Reaching 2048 macros fails the
						// whole call.
						if (macroCounter < 2048) {
							if (IsGamepadButtonValid(currButton.GamepadButton, controllerType, isGyroTiltMode)) {
								// The same release-byte swap as for the activators applies when
								// masks matched.
								if (matchedMaskItemList.Count > 0) {
									byte[]? releaseMacroBytesWithoutSize = currButton.MacroCompilerButtonBinding.CompiledReleaseMacroBytes;
									if (releaseMacroBytesWithoutSize is { Length: > 0 } && currButton.MacroCompilerButtonBinding.IsMacroStopPressMacroResetAndRet()) {
										byte[] virtualGamepadAllowMotors = Constants.ShortcutPressTimeInMs > 100
											? new byte[] {
												0x17, 0x31, 0xAA, 0x31,
												0x01, 0x00, 0x03, 0x00,
												0x14, 0x46, 0x00, 0x14,
												0x14, 0x00, 0x04
											}
											: new byte[] {
												0x14, 0x14, 0x00, 0x04
											};

										currButton.MacroCompilerButtonBinding.ReplaceReleaseMacroBytes(virtualGamepadAllowMotors);
									}
								}

								ushort[] macroOsCategoryConnectionIndex = new[] { anyDirectionLayerVirtualGlobal, (ushort)0, (ushort)0, (ushort)0 };
								ushort[] macroOutputConnectionIndex = new ushort[4];
								byte macroInfoFlags = 0;
								// Marked IsCustomScript when the release activator or zero rumble
								// also compiled.
								if (releaseActivatorCompiledSuccess || zeroRumbleCompiledSuccess) {
									macroInfoFlags |= (byte)(ControllerProfile.MacroInfoFlags.IsCustomScript);
								}

								uint featureFlags = 32U;
								if (currButton.FeatureFlags != 0) {
									featureFlags = currButton.FeatureFlags;
								}

								if (!AddMacrosToList(ref controllerProfile, ref macroCounter, modeIndex, ref currButton, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError, macroOsCategoryConnectionIndex, macroOutputConnectionIndex, (byte)Layer.AnyLayer, 0, macroInfoFlags, featureFlags, false, false, false, true, false, traceMsg + "(Activator)")) {
									Tracer.TraceWrite("CompileGamepadBinding: error! TotalMacroSizeError!");
									return false;
								}
                            }
							// end compile VGamepad remapping activator
						}
                        else {
							Tracer.TraceWrite("CompileGamepadBinding: error! macro counter >= REWASD_MAX_MACROS");
							return false;
                        }
					}

					// start compile VGamepad remapping release activator
					if (releaseActivatorCompiledSuccess && currButton.MacroCompilerButtonBinding.CompileReleaseActivator(ref controllerProfile, false, ref relevantItemsList, ref controllerTypeProvidedCollection, ref controllerIndexProvidedListForMostRelevantControllerCheck, controllerAnalogTriggersPresent, controllerTriggerRumbleMotorPresent, joyconPair, ref isCheatsExist, licenseData, mouseData, virtualKeyboardData, maxDeflectionData, ref scopedVirtualDeviceSettings, ref needMacroFeature, ref needRapidFireFeature, ref needAdvancedMappingFeature, ref needRadialMenuFeature, isNative, cda.Performance, false, matchedMaskItemList.Count > 0, onlySelectedDirection, (byte)modeIndex, "", "") && currButton.MacroCompilerButtonBinding.IsCompiledPressMacroBytesNotNull) {
						// Recompiled the same way just before it is added; reaching 2048 macros
						// fails the whole call.
						if (macroCounter < 2048) {
							if (IsGamepadButtonValid(currButton.GamepadButton, controllerType, isGyroTiltMode)) {
								byte macroInfoFlags = 0;
								// Marked IsCustomScript only when zero rumble also compiled, since
								// that entry is added after this one.
								if (zeroRumbleCompiledSuccess) {
									macroInfoFlags |= (byte)(ControllerProfile.MacroInfoFlags.IsCustomScript);
								}

								uint featureFlags = 32U;
								if (currButton.FeatureFlags != 0) {
									featureFlags = currButton.FeatureFlags;
								}

								// The release activator is added with a one-byte zero press
								// script, and its compiled press bytes are passed as the release
								// script of the pair.
								byte[] emptyPressMacroBytes = new byte[1];
								byte[]? releaseActivatorMacroBytes = currButton.MacroCompilerButtonBinding.CompiledPressMacroBytes;
                                if (!AddCustomMacrosToList(ref controllerProfile, ref macroCounter, modeIndex, ref emptyPressMacroBytes, ref releaseActivatorMacroBytes, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError, anyDirectionLayerVirtualGlobal, 0, 0, 0, 0, 0, 0, 0, (byte)Layer.AnyLayer, 0, macroInfoFlags, featureFlags, false, traceMsg + "(Activator)")) {
									Tracer.TraceWrite("CompileGamepadBinding: error! TotalMacroSizeError!");
									return false;
								}
								if (!isShift) {
									currButton.MacroCompilerButtonBinding.MacroCounterReleaseActivator = (int)macroCounter - 1; // to calc availability of release activators / twinned activators
								}
							}
						}
						else {
							Tracer.TraceWrite("CompileGamepadBinding: error! macro counter >= REWASD_MAX_MACROS");
							return false;
						}
					}
					// END COMPILE VGamepad remapping activator
				}

				// Restores the single activator after the activator adds: a shift layer with
				// do-not-inherit gets NoInheritance, otherwise the key becomes NoMap. An earlier
				// return of false skips this reset.
				if (isSingleActivatorAutoMapAreadyCompiled) {
					currButton.SingleActivator.MappedKey = doNotInherit
						? KeyScanCodeV2.NoInheritance
						: KeyScanCodeV2.NoMap;
				}

				// Single zero rumble
				if (zeroRumbleCompiledSuccess) {
					// Zero rumble is recompiled and added last, with macro info flags 0 and
					// feature flags 0, independently of the activator block above.
					if (currButton.MacroCompilerButtonBinding.CompileZeroRumble(totalLayers, ref controllerProfile, ref relevantItemsList, ref controllerTypeProvidedCollection, ref controllerIndexProvidedListForMostRelevantControllerCheck, controllerTriggerRumbleMotorPresent, scopedVirtualDeviceSettings, ref needMacroFeature, ref needRapidFireFeature, ref needAdvancedMappingFeature, ref needRadialMenuFeature, licenseData, cda.Performance, licenseData.IsTurboFeatureUnlocked, licenseData.IsToggleFeatureUnlocked, onlySelectedDirection, (byte)modeIndex, "", "") && currButton.MacroCompilerButtonBinding.IsCompiledPressMacroBytesNotNull) {
						if (macroCounter < 2048) {
							if (IsGamepadButtonValid(currButton.GamepadButton, controllerType, isGyroTiltMode)) {
								ushort[] macroOsCategoryConnectionIndex = new[] { anyDirectionLayerVirtualGlobal, (ushort)0, (ushort)0, (ushort)0 };
								ushort[] macroOutputConnectionIndex = new ushort[4];
								byte macroInfoFlags = 0;
								if (!AddMacrosToList(ref controllerProfile, ref macroCounter, modeIndex, ref currButton, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError, macroOsCategoryConnectionIndex, macroOutputConnectionIndex, (byte)Layer.AnyLayer, 0, macroInfoFlags, 0, true, false, false, false, false, "skip")) {
									Tracer.TraceWrite("CompileGamepadBinding: error! TotalMacroSizeError!");
									return false;
								}
							}
                        } else {
							Tracer.TraceWrite("CompileGamepadBinding: error! macro counter >= REWASD_MAX_MACROS");
							return false;
                        }
					}
				}
				// END compile GamepadBinding -----------------------------------------------------------
			}

            // A true result means every add that was attempted fit within the limits; kinds that
            // failed to compile were skipped without error.
            return true;
        }
	}
}
