/*
 * For each device profile in a group, this code picks out the bindings that belong to a peripheral
 * and passes each one to ProcessBinding against a ControllerInfo obtained from GetControllerInfo.
 * The bindings come from the main collection or from one shift collection. A binding is picked
 * when its key scan code is in the device's category and it either has an activator virtual
 * mapping or is unmapped. The base-layer pass can add extra bindings: engine peripheral keys that
 * are not yet bound, and, for the slot manager, keys used by slot hotkeys and overlays. A counter
 * starts at the group index and advances once per profile, and the first failure stops everything
 * with false.
 */
using JalraLia.NET.Common.Utils;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Infrastructure.SupportedControllers;
using reWASDCommon.Infrastructure.SupportedControllers.Base;
using reWASDCommon.Infrastructure.SupportedControllers.Buttons;
using reWASDCommon.Infrastructure.SupportedControllers.interfaces;
using System.Collections.Generic;
using System.Linq;
using XBEliteWPF.DataModels.ControllerProfileInfo;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.KeyBindingsModel.ControllerBindings;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XB;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils.Extensions;

namespace reWASDCommon.MacroCompilers
{
	public static partial class MacroCompiler
	{
		public partial class ConfigDataAnalyzer
		{
			/// <summary>
			/// Handles the base layer, so 0 is passed as the layer argument to both
			/// GetControllerInfo and ProcessBinding. Returns true only when every profile gets a
			/// ControllerInfo and ProcessBinding succeeds for every binding. Work done before a
			/// failure is not undone.
			/// </summary>
			private bool AnalyzePeripheral(ref ControllerProfileInfoCollection[] controllerInfos, byte controllerGroupIndex, ControllerProfileInfoCollection controllerProfileInfoCollection, MainXBBindingCollection bindingCollection, LicenseData licenseData, byte keyboardIndex, byte mouseIndex)
			{
				// b is the controller index passed to GetControllerInfo. It advances for every
				// profile, skipped ones included, so each profile keeps its position. For example,
				// with a group index of 2 and profiles [Gamepad, Keyboard], the keyboard gets
				// index 3.
				byte b = controllerGroupIndex;
				foreach (ControllerProfileInfo controllerProfileInfo in controllerProfileInfoCollection.ControllerProfileInfos)
				{
					List<ControllerBinding> list;
					switch (controllerProfileInfo.ControllerType)
					{
					case ControllerTypeEnum.Keyboard:
					case ControllerTypeEnum.EngineController_Keyboard:
						// PS2 keyboards take bindings from every keyboard category; other
						// keyboards take only the standard category.
						if (controllerProfileInfo.IsPS2)
						{
							list = bindingCollection.ControllerBindings.Where((ControllerBinding x) => x.XBBinding.KeyScanCode.IsCategoryAllKeyboardTypes && (x.XBBinding.IsAnyActivatorVirtualMappingPresent || x.XBBinding.IsUnmapped)).ToList();
						}
						else
						{
							list = bindingCollection.ControllerBindings.Where((ControllerBinding x) => x.XBBinding.KeyScanCode.IsCategoryKeyboardStandart && (x.XBBinding.IsAnyActivatorVirtualMappingPresent || x.XBBinding.IsUnmapped)).ToList();
						}
						break;
					// System and consumer keys are treated as separate devices, each filtered by
					// its own scan code category.
					case ControllerTypeEnum.System:
						list = bindingCollection.ControllerBindings.Where((ControllerBinding x) => x.XBBinding.KeyScanCode.IsCategoryKeyboardSystem && (x.XBBinding.IsAnyActivatorVirtualMappingPresent || x.XBBinding.IsUnmapped)).ToList();
						break;
					case ControllerTypeEnum.Consumer:
						list = bindingCollection.ControllerBindings.Where((ControllerBinding x) => x.XBBinding.KeyScanCode.IsCategoryKeyboardConsumer && (x.XBBinding.IsAnyActivatorVirtualMappingPresent || x.XBBinding.IsUnmapped)).ToList();
						break;
					// Plain mice and the two engine mouse/mobile types all use the digital mouse
					// category.
					case ControllerTypeEnum.Mouse:
					case ControllerTypeEnum.EngineController_MouseControllerBase_Lower:
					case ControllerTypeEnum.EngineController_MobileController:
						list = bindingCollection.ControllerBindings.Where((ControllerBinding x) => x.XBBinding.KeyScanCode.IsCategoryMouseDigital && (x.XBBinding.IsAnyActivatorVirtualMappingPresent || x.XBBinding.IsUnmapped)).ToList();
						break;
					// Any other controller type is not a peripheral here: it is skipped, but it
					// still uses up one index.
					default:
						b += 1;
						continue;
					}
					ControllerInfo controllerInfo = GetControllerInfo(ref controllerInfos, b, controllerProfileInfo.Id, controllerProfileInfo.ControllerType, 0, keyboardIndex, mouseIndex);
					// A missing ControllerInfo aborts the whole analysis rather than just this
					// profile.
					if (controllerInfo == null)
					{
						Tracer.TraceWrite("ConfigDataAnalyzer:AnalyzePeripheral: Error! ControllerInfo is NULL", logOnlyToLogFile: false);
						return false;
					}
					// Only for engine peripherals with the mobile controller feature unlocked.
					// Keys the device supports but the profile has not bound get bindings of their
					// own, so they are still processed.
					if (ControllerTypeExtensions.IsAnyEnginePeripheral(controllerProfileInfo.ControllerType) && licenseData.IsMobileControllerFeatureUnlocked)
					{
						List<SupportedKey> list2 = new List<SupportedKey>();
						SupportedControllerInfo controllerInfo2;
						// The TryGetValue result is not checked. If the type is missing,
						// controllerInfo2 stays null, the pattern test fails, and list2 stays
						// empty.
						ControllersHelper.SupportedControllersDictionary.TryGetValue(controllerProfileInfo.ControllerType, out controllerInfo2);
						if (controllerInfo2 is ISupportedPeripheral supportedPeripheral)
						{
							list2 = supportedPeripheral.Keys.ToList();
						}
						if (list2.Count > 0)
						{
							foreach (SupportedKey sk in list2)
							{
								// Keys are matched by a non-empty Description. A key that already
								// has a binding in the list is skipped, so no key is added twice.
								if (!list.Exists(x => x.XBBinding?.KeyScanCode != null && !string.IsNullOrEmpty(x.XBBinding.KeyScanCode.Description) && !string.IsNullOrEmpty(sk.Description) && x.XBBinding.KeyScanCode.Description == sk.Description))
								{
									// The scan code is looked up by the same description. A key
									// with no matching entry in the table is silently skipped.
									KeyScanCodeV2 keyScanCodeV = KeyScanCodeV2.SCAN_CODE_TABLE.FirstOrDefault((KeyScanCodeV2 ksc) => ksc.Description == sk.Description);
									if (keyScanCodeV == null)
									{
										continue;
									}
									// An engine mouse accepts only mouse scan codes, and an engine
									// keyboard accepts only keyboard ones. Other engine
									// peripherals accept any code found.
									if (ControllerTypeExtensions.IsAnyEngineMouse(controllerProfileInfo.ControllerType))
									{
										if (!keyScanCodeV.IsMouse)
										{
											continue;
										}
									}
									else if (ControllerTypeExtensions.IsEngineKeyboard(controllerProfileInfo.ControllerType) && !keyScanCodeV.IsKeyboard)
									{
										continue;
									}
									// The new binding is added only to this local list, which
									// ProcessBinding then walks along with the filtered ones.
									XBBinding xBBinding2 = new XBBinding(bindingCollection, keyScanCodeV);
									list.Add(new ControllerBinding(keyScanCodeV, xBBinding2, bindingCollection.ControllerBindings));
								}
							}
						}
					}
					// The slot manager also needs bindings for keys used by slot hotkeys and
					// overlays, even if the profile leaves them alone.
					if (IsSlotManager)
					{
						// Needs both the slot license and at least one enabled slot. Each slot is
						// then checked again on its own, and skipped if its button collection is
						// null.
						if (licenseData.IsSlotFeatureUnlocked && (HotkeyCollection?.IsAnySlotEnabled ?? false))
						{
							if (HotkeyCollection.IsSlot1Enabled && HotkeyCollection.Slot1AssociatedButtonCollection != null)
							{
								// Only associated buttons that are key scan codes are passed on;
								// null entries are dropped by the null-conditional test.
								CreatePeriperalBindingsOnFly(list, HotkeyCollection.Slot1AssociatedButtonCollection.Where((AssociatedControllerButton x) => x?.IsKeyScanCode ?? false).ToList(), bindingCollection, controllerProfileInfo.ControllerType);
							}
							if (HotkeyCollection.IsSlot2Enabled && HotkeyCollection.Slot2AssociatedButtonCollection != null)
							{
								CreatePeriperalBindingsOnFly(list, HotkeyCollection.Slot2AssociatedButtonCollection.Where((AssociatedControllerButton x) => x?.IsKeyScanCode ?? false).ToList(), bindingCollection, controllerProfileInfo.ControllerType);
							}
							if (HotkeyCollection.IsSlot3Enabled && HotkeyCollection.Slot3AssociatedButtonCollection != null)
							{
								CreatePeriperalBindingsOnFly(list, HotkeyCollection.Slot3AssociatedButtonCollection.Where((AssociatedControllerButton x) => x?.IsKeyScanCode ?? false).ToList(), bindingCollection, controllerProfileInfo.ControllerType);
							}
							if (HotkeyCollection.IsSlot4Enabled && HotkeyCollection.Slot4AssociatedButtonCollection != null)
							{
								CreatePeriperalBindingsOnFly(list, HotkeyCollection.Slot4AssociatedButtonCollection.Where((AssociatedControllerButton x) => x?.IsKeyScanCode ?? false).ToList(), bindingCollection, controllerProfileInfo.ControllerType);
							}
						}
						// The gamepad overlay counts only when overlays are on, gamepad display is
						// on, and the dictionary and its Values are present.
						if ((UserSettingsService?.IsOverlayEnable ?? false) && UserSettingsService.IsOverlayShowGamepadEnable && GamepadOverlayAssociatedButtonCollectionDict?.Values != null)
						{
							CreatePeriperalBindingsOnFly(list, GamepadOverlayAssociatedButtonCollectionDict, bindingCollection, controllerProfileInfo.ControllerType);
						}
						// The mappings overlay feeds two dictionaries, mappings and their
						// descriptions, and each is used only if it is non-null.
						if ((UserSettingsService?.IsOverlayEnable ?? false) && UserSettingsService.IsOverlayShowMappingsEnable)
						{
							if (MappingOverlayAssociatedButtonCollectionDict != null)
							{
								CreatePeriperalBindingsOnFly(list, MappingOverlayAssociatedButtonCollectionDict, bindingCollection, controllerProfileInfo.ControllerType);
							}
							if (MappingDescriptionsOverlayAssociatedButtonCollectionDict != null)
							{
								CreatePeriperalBindingsOnFly(list, MappingDescriptionsOverlayAssociatedButtonCollectionDict, bindingCollection, controllerProfileInfo.ControllerType);
							}
						}
					}
					// An empty list skips processing, but b still advances below.
					if (list.Count > 0)
					{
						foreach (ControllerBinding controllerBinding in list)
						{
							// Null entries and entries without an XBBinding are skipped rather
							// than treated as errors.
							if (controllerBinding == null || controllerBinding.XBBinding == null)
							{
								continue;
							}
							XBBinding xBBinding3 = controllerBinding.XBBinding;
							// Any single ProcessBinding failure ends the analysis with false.
							if (!ProcessBinding(controllerProfileInfo.ControllerType, bindingCollection, licenseData, controllerInfo, 0, xBBinding3))
							{
								Tracer.TraceWrite("ConfigDataAnalyzer:AnalyzePeripheral: Error! ProcessBinding return FALSE", logOnlyToLogFile: false);
								return false;
							}
						}
					}
					// Moves to the next profile's index, matching the increment in the default
					// branch.
					b += 1;
				}
				return true;
			}

			/// <summary>
			/// Shift-layer counterpart of AnalyzePeripheral. It reads from
			/// ShiftXBBindingCollections[shiftIndex], which must be a valid index. It adds no
			/// engine keys and no slot or overlay bindings; only bindings already in that shift
			/// collection are processed.
			/// </summary>
			private bool AnalyzePeripheralShift(ref ControllerProfileInfoCollection[] controllerInfos, byte controllerGroupIndex, ControllerProfileInfoCollection controllerProfileInfoCollection, MainXBBindingCollection bindingCollection, LicenseData licenseData, int shiftIndex, byte keyboardIndex, byte mouseIndex, bool isClone)
			{
				// Same index scheme as the base pass: one step per profile, starting at the group
				// index.
				byte b = controllerGroupIndex;
				foreach (ControllerProfileInfo controllerProfileInfo in controllerProfileInfoCollection.ControllerProfileInfos)
				{
					List<ControllerBinding> list;
					switch (controllerProfileInfo.ControllerType)
					{
					case ControllerTypeEnum.Keyboard:
					case ControllerTypeEnum.EngineController_Keyboard:
						if (controllerProfileInfo.IsPS2)
						{
							// Same category and mapping filters as the base layer, applied to the
							// chosen shift collection.
							list = bindingCollection.ShiftXBBindingCollections[shiftIndex].ControllerBindings.Where((ControllerBinding x) => x.XBBinding.KeyScanCode.IsCategoryAllKeyboardTypes && (x.XBBinding.IsAnyActivatorVirtualMappingPresent || x.XBBinding.IsUnmapped)).ToList();
						}
						else
						{
							list = bindingCollection.ShiftXBBindingCollections[shiftIndex].ControllerBindings.Where((ControllerBinding x) => x.XBBinding.KeyScanCode.IsCategoryKeyboardStandart && (x.XBBinding.IsAnyActivatorVirtualMappingPresent || x.XBBinding.IsUnmapped)).ToList();
						}
						break;
					case ControllerTypeEnum.System:
						list = bindingCollection.ShiftXBBindingCollections[shiftIndex].ControllerBindings.Where((ControllerBinding x) => x.XBBinding.KeyScanCode.IsCategoryKeyboardSystem && (x.XBBinding.IsAnyActivatorVirtualMappingPresent || x.XBBinding.IsUnmapped)).ToList();
						break;
					case ControllerTypeEnum.Consumer:
						list = bindingCollection.ShiftXBBindingCollections[shiftIndex].ControllerBindings.Where((ControllerBinding x) => x.XBBinding.KeyScanCode.IsCategoryKeyboardConsumer && (x.XBBinding.IsAnyActivatorVirtualMappingPresent || x.XBBinding.IsUnmapped)).ToList();
						break;
					case ControllerTypeEnum.Mouse:
					case ControllerTypeEnum.EngineController_MouseControllerBase_Lower:
					case ControllerTypeEnum.EngineController_MobileController:
						list = bindingCollection.ShiftXBBindingCollections[shiftIndex].ControllerBindings.Where((ControllerBinding x) => x.XBBinding.KeyScanCode.IsCategoryMouseDigital && (x.XBBinding.IsAnyActivatorVirtualMappingPresent || x.XBBinding.IsUnmapped)).ToList();
						break;
					default:
						// Unsupported types are skipped, but they still take up an index so later
						// profiles line up.
						b += 1;
						continue;
					}
					// The ControllerInfo is still requested with layer 0, so it resolves to the
					// same controller entry as in the base pass.
					ControllerInfo controllerInfo = GetControllerInfo(ref controllerInfos, b, controllerProfileInfo.Id, controllerProfileInfo.ControllerType, 0, keyboardIndex, mouseIndex);
					if (controllerInfo == null)
					{
						Tracer.TraceWrite("ConfigDataAnalyzer:AnalyzePeripheralShift: Error! ControllerInfo is NULL", logOnlyToLogFile: false);
						return false;
					}
					// An empty shift list leaves this profile with nothing to process.
					if (list.Count > 0)
					{
						foreach (ControllerBinding controllerBinding in list)
						{
							if (controllerBinding == null || controllerBinding.XBBinding == null)
							{
								continue;
							}
							XBBinding xBBinding = controllerBinding.XBBinding;
							// Shift layers are numbered from 1 because layer 0 is the base layer.
							// For example, a shiftIndex of 0 is processed as layer 1, and a
							// shiftIndex of 2 as layer 3.
							if (!ProcessBinding(controllerProfileInfo.ControllerType, bindingCollection, licenseData, controllerInfo, (byte)(shiftIndex + 1), xBBinding))
							{
								Tracer.TraceWrite("AnalyzeGamepadShift: Error! ProcessBinding return FALSE", logOnlyToLogFile: false);
								return false;
							}
						}
					}
					// Advances the index for the next profile.
					b += 1;
				}
				// Reached only when every profile in the group has been handled without failure.
				return true;
			}
		}
	}
}
