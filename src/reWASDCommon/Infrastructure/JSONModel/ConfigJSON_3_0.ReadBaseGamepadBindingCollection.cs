/*
 * Reads one device's part of a version 3.0 JSON profile into a gamepad binding collection, either
 * for the base layer or for one shift. The work runs in a fixed order: the two touchpads, then
 * every gamepad button checked against the mask and mapping lists, then whole-stick axis remaps,
 * then the left, right and additional stick settings, the gyro, and finally the adaptive trigger
 * settings. Buttons are matched by a 1-based device id (deviceIndex + 1) and by the button's
 * numeric value, while hardware elements come from getter helpers keyed by device, element, shift
 * flag and shift number. One result flag runs through every stage, and through ref parameters into
 * some helpers; any stage may set it, and none clears it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using BelsaZo;
using Newtonsoft.Json;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Infrastructure.KeyBindingsModel;
using reWASDConfigJSON_3_0;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.KeyBindingsModel.ActivatorXB;
using XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XB;
using XBEliteWPF.Infrastructure.reWASDMapping;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.Wrappers;
using XBEliteWPF.Utils.XBUtilModel;
using ActivatorType = reWASDCommon.Infrastructure.Enums.ActivatorType;
using JsonActivatorType = reWASDConfigJSON_3_0.ActivatorType;

namespace reWASDCommon.Infrastructure.JSONModel
{
	public partial class ConfigJSON_3_0
	{
		/// <summary>
		/// Fills one binding collection from the profile's masks, mappings and hardware elements,
		/// and returns true only when something differs from the factory defaults. Parts absent
		/// from the profile are set to defaults rather than left as they were, so the collection
		/// always ends up fully initialised. For a shift collection, shiftNum is the shift number used
		/// to look up its own hardware elements.
		/// </summary>
		private bool ReadBaseGamepadBindingCollection(byte deviceIndex, BaseXBBindingCollection bindings, ShiftModificatorDictionary shiftModificators, ref RewasdJson rewasdJson, ref List<Mask> maskList, ref List<Mapping> mappingList, ShiftShift currShift = null)
		{
			// Computed once at the start because the button loop scales each rumble duration by
			// this flag before storing it.
			bool convertPauseUnitsToMs = this.IsConvertPauseUnitsToMs(ref rewasdJson);
			// Starts false and is never reset, so the value returned is the OR of every stage
			// below. Each stage sets it only for a value that differs from its default.
			bool result = false;
			bool isShiftCollection = bindings.IsShiftCollection;
			// Stays 1 for a base collection. The hardware getters still receive it, together with
			// isShiftCollection.
			int shiftNum = 1;
			if (isShiftCollection)
			{
				ShiftXBBindingCollection shiftXBBindingCollection = (ShiftXBBindingCollection)bindings;
				shiftNum = shiftXBBindingCollection.ShiftModificatorNum;
				// A shift whose modifier is a gamepad button needs its shift entry. When currShift
				// is null the method returns before touching the collection, so nothing below runs
				// and the caller sees no change.
				if (shiftModificators[shiftNum].IsGamepad && currShift == null)
				{
					return false;
				}
			}
			// Both sticks start on the global mouse sensitivity. The stick stage later clears this
			// flag only when the profile holds a per-stick value in 1..100 that differs from the
			// global one.
			bindings.LeftStickDirectionalGroup.IsUseGlobalMouseSensitivity = true;
			bindings.RightStickDirectionalGroup.IsUseGlobalMouseSensitivity = true;
			// Touchpad 1. When the element exists, ReadBaseTrackPad fills the group and may set
			// result through its ref parameter.
			TouchpadElement touchpadHardware = this.GetTouchpadHardware(deviceIndex, ref rewasdJson, 1, isShiftCollection, shiftNum);
			if (touchpadHardware != null)
			{
				this.ReadBaseTrackPad(bindings.Touchpad1DirectionalGroup, ref touchpadHardware, ref result);
			}
			else
			{
				// No touchpad element: the group gets a fresh default trackpad curve and
				// sensitivity 13573 on both axes. These values replace whatever the group held, so
				// an earlier read does not carry over.
				JALRALIA_GAMEPAD_STICK_DEFLECTION jalraLia_GAMEPAD_STICK_DEFLECTION = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
				XBUtils.SetPhysicalTrackPadCurveDeflectionDefault(ref jalraLia_GAMEPAD_STICK_DEFLECTION);
				JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE deflection = new JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE(jalraLia_GAMEPAD_STICK_DEFLECTION);
				bindings.Touchpad1DirectionalGroup.Sensitivity = deflection;
				// 13573 is also the value the stick stage below writes as its default and compares
				// against before setting result.
				bindings.Touchpad1DirectionalGroup.XSensitivity = 13573;
				bindings.Touchpad1DirectionalGroup.YSensitivity = 13573;
			}
			// The second touchpad uses the same logic as the first, with index 2.
			TouchpadElement touchpadHardware2 = this.GetTouchpadHardware(deviceIndex, ref rewasdJson, 2, isShiftCollection, shiftNum);
			if (touchpadHardware2 != null)
			{
				this.ReadBaseTrackPad(bindings.Touchpad2DirectionalGroup, ref touchpadHardware2, ref result);
			}
			else
			{
				JALRALIA_GAMEPAD_STICK_DEFLECTION jalraLia_GAMEPAD_STICK_DEFLECTION2 = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
				XBUtils.SetPhysicalTrackPadCurveDeflectionDefault(ref jalraLia_GAMEPAD_STICK_DEFLECTION2);
				JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE deflection2 = new JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE(jalraLia_GAMEPAD_STICK_DEFLECTION2);
				bindings.Touchpad2DirectionalGroup.Sensitivity = deflection2;
				bindings.Touchpad2DirectionalGroup.XSensitivity = 13573;
				bindings.Touchpad2DirectionalGroup.YSensitivity = 13573;
			}
			// Iterates every GamepadButton value in the order Enum.GetValues returns them, which
			// is sorted by the underlying value. The finally block disposes the enumerator if it
			// implements IDisposable.
			IEnumerator enumerator = Enum.GetValues(typeof(GamepadButton)).GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					GamepadButton button = (GamepadButton)enumerator.Current;
					// Placeholder values and the mouse stick and scroll pseudo-buttons get no
					// binding from this loop.
					if (button != GamepadButton.BTN_EMPTY && button != GamepadButton.BTN_LAST_ITEM && !button.IsMouseStick() && !button.IsMouseScroll())
					{
						// Per-button state. flag2 marks that rumble was found, and num2 and the
						// four speed bytes receive its values. flag3 marks that bindings[button]
						// has been built. mask is this button's own mask. flag4 marks the mask as
						// not inheritable for this shift. list holds every mapping on the mask,
						// mapping is its Single-activator mapping, and mapping2 is the hardware
						// remap.
						bool flag2 = false;
						uint num2 = 0U;
						byte leftMotorSpeed = 0;
						byte rightMotorSpeed = 0;
						byte leftTrigerSpeed = 0;
						byte rightTriggerSpeed = 0;
						bool flag3 = false;
						MaskMask mask = null;
						bool flag4 = false;
						List<Mapping> list = null;
						Mapping mapping = null;
						Mapping mapping2 = null;
						// A button without a description entry gets no binding and cannot set
						// result.
						GamepadButtonDescription gamepadButtonDescription = Array.Find<GamepadButtonDescription>(GamepadButtonDescription.GAMEPAD_BUTTON_DESCRIPTIONS, (GamepadButtonDescription ButtonDescription) => ButtonDescription.Button == button);
						if (gamepadButtonDescription != null)
						{
							// text stays empty. It is passed unchanged to every activator reader
							// and to the fallback activator built at the end of the loop body.
							string text = "";
							BaseRewasdMapping baseRewasdMapping = null;
							if (mappingList != null && mappingList.Count > 0)
							{
								// mapping2 is the mapping whose hardware condition names this
								// button of this device and is only used for hardware remaps;
								// activator mappings are found through the mask instead.
								mapping2 = mappingList.Find((Mapping x) => x.Condition?.Hardware?.DeviceId == deviceIndex + 1 && x.Condition.Hardware.ButtonId == (long)button);
							}
							// maskList is read without a null check, so the caller must pass a
							// list, which may be empty. mappingList, by contrast, may be null.
							if (maskList.Count > 0)
							{
								// Only a mask whose set has exactly one entry, for this device and
								// this button, counts as the button's mask. Masks that combine
								// several buttons are not picked up here. If several masks match,
								// Find returns the first.
								mask = maskList.Find((Mask x) => x.MaskMask.Set?.Count == 1 && x.MaskMask.Set[0].DeviceId == deviceIndex + 1 && x.MaskMask.Set[0].ButtonId == (long)button)?.MaskMask;
								if (mask != null)
								{
									if (mappingList != null && mappingList.Count > 0)
									{
										// Both lookups use the mask id. The full list goes to the
										// reader for other activators, and the Single mapping
										// supplies the main activator and the rumble.
										list = mappingList.FindAll((Mapping x) => x.Condition?.Mask?.Id == mask.Id);
										mapping = mappingList.Find((Mapping x) => x.Condition?.Mask?.Id == mask.Id && x.Condition.Mask.Activator?.Type == JsonActivatorType.Single);
									}
									// A mask listed in the shift's UnheritableMasks sets flag4.
									// Every branch below then skips activator reading and stores
									// KeyScanCodeV2.NoInheritance instead.
									if (isShiftCollection && currShift != null && currShift.UnheritableMasks != null && currShift.UnheritableMasks.Exists((long x) => x == mask.Id))
									{
										flag4 = true;
									}
								}
							}
							// Starts as the button's own description. Branches that read a
							// hardware remap replace it with ReadButtonHardwareRemap's result,
							// while zone buttons keep it.
							GamepadButtonDescription gamepadButtonDescription2 = gamepadButtonDescription;
							// The button that triggers this gamepad shift is handled apart from
							// the others. It gets no remap, activators or rumble, and it never
							// sets result.
							if (isShiftCollection && shiftModificators[shiftNum].IsGamepad && object.Equals(shiftModificators[shiftNum].GamepadButton, gamepadButtonDescription.Button))
							{
								// The nullable comparison treats two nulls as equal and a null
								// against a value as unequal. Example: shift set button 5 and mask
								// set button 5, with a described Single mapping, copies the
								// description; shift button 5 and no mask compares 5 with null,
								// and nothing is written.
								long? buttonId = currShift?.Set?[0].ButtonId;
								long? buttonId2 = mask?.Set?[0].ButtonId;
								if (buttonId.GetValueOrDefault() == buttonId2.GetValueOrDefault() & buttonId != null == (buttonId2 != null) && !string.IsNullOrEmpty(((mapping != null) ? mapping.Description : null)))
								{
									// Only the Single activator's description is carried into a
									// fresh binding. Its remap target is the button itself.
									bindings[button] = new XBBinding(bindings, gamepadButtonDescription, gamepadButtonDescription2)
									{
										SingleActivator = 
										{
											Description = mapping.Description
										}
									};
								}
							}
							else if (((list != null && list.Count > 0) || mapping2 != null) || flag4)
							{
								// This branch covers the stick zone range and BUTTON_9/BUTTON_10.
								// The two inner tests split them: BUTTON_9/10 are read like
								// ordinary buttons, and the zone values are read through the zone
								// reader.
								if ((button >= GamepadButton.BTN_LEFT_THUMBSTICK_LOW && button <= GamepadButton.BTN_RIGHT_THUMBSTICK_HIGH) || button == GamepadButton.BUTTON_9 || button == GamepadButton.BUTTON_10)
								{
									if (button == GamepadButton.BUTTON_9 || button == GamepadButton.BUTTON_10)
									{
										// The remap is read even for a not-inheritable button, so
										// a hardware remap there can still set result through
										// IsHardwareRemap below.
										gamepadButtonDescription2 = this.ReadButtonHardwareRemap(gamepadButtonDescription, mapping2);
										if (flag4)
										{
											// The activators are left unread. flag3 stays false,
											// so the fallback after the branches builds the
											// binding with this NoInheritance mapping.
											baseRewasdMapping = KeyScanCodeV2.NoInheritance;
										}
										else
										{
											// The entry is built before the readers run, and flag3
											// stops the fallback at the end of the loop body from
											// replacing it.
											bindings[button] = new XBBinding(bindings, gamepadButtonDescription, gamepadButtonDescription2);
											flag3 = true;
											// The Single activator is read first, then the rest.
											// The second reader gets the whole list, which also
											// contains the Single mapping.
											this.ReadGemapadButtonSingleActivator(ref rewasdJson, ref bindings, mapping, button, gamepadButtonDescription, text);
											this.ReadGamepadButtonOtherActivators(ref rewasdJson, ref bindings, list, button, gamepadButtonDescription);
										}
										// Rumble comes only from the first macro of the Single
										// mapping. It is skipped when that macro has no Rumble or
										// when Rumble.Macro is true; a null Macro counts as not
										// true.
										if (mapping != null)
										{
											int? count = (mapping.Macros != null) ? new int?(mapping.Macros.Count) : null;
											int num3 = 0;
											if (count.GetValueOrDefault() > num3 & count != null)
											{
												Rumble rumble = mapping.Macros[0].Rumble;
												bool flag5;
												if (rumble != null)
												{
													bool? macro = rumble.Macro;
													bool flag6 = true;
													flag5 = (macro.GetValueOrDefault() == flag6 & macro != null);
												}
												else
												{
													flag5 = false;
												}
												bool flag7 = flag5;
												Rumble rumble2 = mapping.Macros[0].Rumble;
												if (rumble2 != null && !flag7)
												{
													// flag2 is set before the call and passed by ref, so
													// ReadGamepadRumble can still clear it. If cleared,
													// no rumble values are applied.
													flag2 = true;
													this.ReadGamepadRumble(rumble2, ref flag2, ref num2, ref leftMotorSpeed, ref rightMotorSpeed, ref leftTrigerSpeed, ref rightTriggerSpeed);
												}
											}
										}
									}
									// Zone buttons read only their Single activator, through the
									// zone reader. The other mappings in list are not read for
									// them.
									if (button >= GamepadButton.BTN_LEFT_THUMBSTICK_LOW && button <= GamepadButton.BTN_RIGHT_THUMBSTICK_HIGH)
									{
										if (flag4)
										{
											baseRewasdMapping = KeyScanCodeV2.NoInheritance;
										}
										else
										{
											bindings[button] = new XBBinding(bindings, gamepadButtonDescription, gamepadButtonDescription2);
											flag3 = true;
											this.ReadStickZoneAndDirectionSingleActivator(ref rewasdJson, ref bindings, mapping, button, gamepadButtonDescription, text, false, false);
										}
										// The rumble step repeats the zone test against the six
										// named low, medium and high values.
										if ((button == GamepadButton.BTN_LEFT_THUMBSTICK_LOW || button == GamepadButton.BTN_LEFT_THUMBSTICK_MED || button == GamepadButton.BTN_LEFT_THUMBSTICK_HIGH || button == GamepadButton.BTN_RIGHT_THUMBSTICK_LOW || button == GamepadButton.BTN_RIGHT_THUMBSTICK_MED || button == GamepadButton.BTN_RIGHT_THUMBSTICK_HIGH) && mapping != null)
										{
											int? count2 = (mapping.Macros != null) ? new int?(mapping.Macros.Count) : null;
											int num4 = 0;
											if (count2.GetValueOrDefault() > num4 & count2 != null)
											{
												Rumble rumble3 = mapping.Macros[0].Rumble;
												bool flag8;
												if (rumble3 != null)
												{
													flag8 = rumble3.Macro == true;
												}
												else
												{
													flag8 = false;
												}
												bool flag9 = flag8;
												Rumble rumble4 = mapping.Macros[0].Rumble;
												if (rumble4 != null && !flag9)
												{
													flag2 = true;
													this.ReadGamepadRumble(rumble4, ref flag2, ref num2, ref leftMotorSpeed, ref rightMotorSpeed, ref leftTrigerSpeed, ref rightTriggerSpeed);
												}
											}
										}
									}
								}
								else if ((button >= GamepadButton.BTN_LEFT_TRIGGER && button <= GamepadButton.BTN_RIGHT_TRIGGER) || button == GamepadButton.BTN_LEFT_TRIGGER_FULL_PULL || button == GamepadButton.BTN_RIGHT_TRIGGER_FULL_PULL)
								{
									// Whole-trigger buttons and full pulls are read like ordinary
									// buttons: hardware remap, Single and other activators, then
									// rumble.
									if (button == GamepadButton.BTN_LEFT_TRIGGER || button == GamepadButton.BTN_RIGHT_TRIGGER || button == GamepadButton.BTN_LEFT_TRIGGER_FULL_PULL || button == GamepadButton.BTN_RIGHT_TRIGGER_FULL_PULL)
									{
										gamepadButtonDescription2 = this.ReadButtonHardwareRemap(gamepadButtonDescription, mapping2);
										if (flag4)
										{
											baseRewasdMapping = KeyScanCodeV2.NoInheritance;
										}
										else
										{
											bindings[button] = new XBBinding(bindings, gamepadButtonDescription, gamepadButtonDescription2);
											flag3 = true;
											this.ReadGemapadButtonSingleActivator(ref rewasdJson, ref bindings, mapping, button, gamepadButtonDescription, text);
											this.ReadGamepadButtonOtherActivators(ref rewasdJson, ref bindings, list, button, gamepadButtonDescription);
										}
										if (mapping != null)
										{
											int? count3 = (mapping.Macros != null) ? new int?(mapping.Macros.Count) : null;
											int num5 = 0;
											if (count3.GetValueOrDefault() > num5 & count3 != null)
											{
												Rumble rumble5 = mapping.Macros[0].Rumble;
												bool flag10;
												if (rumble5 != null)
												{
													flag10 = rumble5.Macro == true;
												}
												else
												{
													flag10 = false;
												}
												bool flag11 = flag10;
												Rumble rumble6 = mapping.Macros[0].Rumble;
												if (rumble6 != null && !flag11)
												{
													flag2 = true;
													this.ReadGamepadRumble(rumble6, ref flag2, ref num2, ref leftMotorSpeed, ref rightMotorSpeed, ref leftTrigerSpeed, ref rightTriggerSpeed);
												}
											}
										}
									}
									// Trigger zones follow the stick zone pattern: no hardware
									// remap, and only the Single activator through the zone
									// reader.
									if (button == GamepadButton.BTN_LEFT_TRIGGER_LOW || button == GamepadButton.BTN_LEFT_TRIGGER_MED || button == GamepadButton.BTN_LEFT_TRIGGER_HIGH || button == GamepadButton.BTN_RIGHT_TRIGGER_LOW || button == GamepadButton.BTN_RIGHT_TRIGGER_MED || button == GamepadButton.BTN_RIGHT_TRIGGER_HIGH)
									{
										if (flag4)
										{
											baseRewasdMapping = KeyScanCodeV2.NoInheritance;
										}
										else
										{
											bindings[button] = new XBBinding(bindings, gamepadButtonDescription, gamepadButtonDescription2);
											flag3 = true;
											this.ReadStickZoneAndDirectionSingleActivator(ref rewasdJson, ref bindings, mapping, button, gamepadButtonDescription, text, false, false);
										}
										if (mapping != null)
										{
											int? count4 = (mapping.Macros != null) ? new int?(mapping.Macros.Count) : null;
											int num6 = 0;
											if (count4.GetValueOrDefault() > num6 & count4 != null)
											{
												Rumble rumble7 = mapping.Macros[0].Rumble;
												bool flag12;
												if (rumble7 != null)
												{
													flag12 = rumble7.Macro == true;
												}
												else
												{
													flag12 = false;
												}
												bool flag13 = flag12;
												Rumble rumble8 = mapping.Macros[0].Rumble;
												if (rumble8 != null && !flag13)
												{
													flag2 = true;
													this.ReadGamepadRumble(rumble8, ref flag2, ref num2, ref leftMotorSpeed, ref rightMotorSpeed, ref leftTrigerSpeed, ref rightTriggerSpeed);
												}
											}
										}
									}
								}
								else
								{
									// For all other buttons, rumble is read first, then the remap
									// and the activators. The order has no effect, because the
									// rumble values are applied only after the binding exists.
									if (mapping != null)
									{
										int? count5 = (mapping.Macros != null) ? new int?(mapping.Macros.Count) : null;
										int num7 = 0;
										if (count5.GetValueOrDefault() > num7 & count5 != null)
										{
											Rumble rumble9 = mapping.Macros[0].Rumble;
											bool flag14;
											if (rumble9 != null)
											{
												bool? macro2 = rumble9.Macro;
												bool flag15 = true;
												flag14 = (macro2.GetValueOrDefault() == flag15 & macro2 != null);
											}
											else
											{
												flag14 = false;
											}
											bool flag16 = flag14;
											Rumble rumble10 = mapping.Macros[0].Rumble;
											if (rumble10 != null && !flag16)
											{
												flag2 = true;
												this.ReadGamepadRumble(rumble10, ref flag2, ref num2, ref leftMotorSpeed, ref rightMotorSpeed, ref leftTrigerSpeed, ref rightTriggerSpeed);
											}
										}
									}
									gamepadButtonDescription2 = this.ReadButtonHardwareRemap(gamepadButtonDescription, mapping2);
									if (flag4)
									{
										baseRewasdMapping = KeyScanCodeV2.NoInheritance;
									}
									else
									{
										bindings[button] = new XBBinding(bindings, gamepadButtonDescription, gamepadButtonDescription2);
										flag3 = true;
										this.ReadGemapadButtonSingleActivator(ref rewasdJson, ref bindings, mapping, button, gamepadButtonDescription, text);
										this.ReadGamepadButtonOtherActivators(ref rewasdJson, ref bindings, list, button, gamepadButtonDescription);
									}
								}
								// A button counts as changed when its fallback mapping is a real
								// one (NoInheritance alone does not count), when it is hardware
								// remapped, or when its built binding holds a virtual mapping.
								// bindings[button] is read here only when flag3 shows that it was
								// built in this pass.
								bool isMapped = (baseRewasdMapping != null && baseRewasdMapping != KeyScanCodeV2.NoInheritance) || this.IsHardwareRemap(gamepadButtonDescription, gamepadButtonDescription2) || (flag3 && bindings[button].IsAnyActivatorVirtualMappingPresent);
								// Found rumble also marks the collection as changed, even when the
								// button has no mapping of its own.
								if (isMapped || flag2)
								{
									result = true;
								}
								// Runs when no branch built the binding, as for a not-inheritable
								// button. The binding then holds only a Single activator carrying
								// baseRewasdMapping.
								if (!flag3)
								{
									bindings[button] = new XBBinding(bindings, gamepadButtonDescription, gamepadButtonDescription2)
									{
										ActivatorXBBindingDictionary =
										{
											[ActivatorType.Single] = new ActivatorXBBinding(gamepadButtonDescription.Button, ActivatorType.Single, null, baseRewasdMapping, text)
										}
									};
								}
								if (flag2)
								{
									// Each motor is marked local only for a speed in 1..100. A
									// speed of 0 leaves the motor unmarked.
									bindings[button].SingleActivator.SetIsRumbleLocal(leftMotorSpeed > 0 && leftMotorSpeed <= 100, rightMotorSpeed > 0 && rightMotorSpeed <= 100, leftTrigerSpeed > 0 && leftTrigerSpeed <= 100, rightTriggerSpeed > 0 && rightTriggerSpeed <= 100);
									// When conversion applies, the duration is multiplied by 10:
									// 25 becomes 250, and without conversion it stays 25.
									bindings[button].SingleActivator.RumbleDuration = (convertPauseUnitsToMs ? (num2 * 10U) : num2);
									if (leftMotorSpeed > 0)
									{
										// Only a positive speed overwrites the stored one. A speed
										// above 100 is still stored, though the call above left
										// that motor unmarked.
										bindings[button].SingleActivator.RumbleLeftMotorSpeed = leftMotorSpeed;
									}
									if (rightMotorSpeed > 0)
									{
										bindings[button].SingleActivator.RumbleRightMotorSpeed = rightMotorSpeed;
									}
									if (leftTrigerSpeed > 0)
									{
										bindings[button].SingleActivator.RumbleLeftTriggerSpeed = leftTrigerSpeed;
									}
									if (rightTriggerSpeed > 0)
									{
										bindings[button].SingleActivator.RumbleRightTriggerSpeed = rightTriggerSpeed;
									}
								}
							}
						}
					}
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			// Whole-stick remaps exist only as mappings, so this stage is skipped for a null or
			// empty mapping list. Stick directions then keep their previous targets.
			if (mappingList != null && mappingList.Count > 0)
			{
				// When both axes of a stick are unmapped, the whole stick group is unmapped
				// before the specific swaps below are applied.
				if (mappingList.Exists((Mapping x) => this.IsStickAxisMapping(x, deviceIndex, StickEnum.Left, reWASDConfigJSON_3_0.Axis.X)) && mappingList.Exists((Mapping x) => this.IsStickAxisMapping(x, deviceIndex, StickEnum.Left, reWASDConfigJSON_3_0.Axis.Y)))
				{
					// Unmapping comes before the swaps below, so a swap found in the same list
					// still sets direction targets afterwards.
					bindings.LeftStickDirectionalGroup.Unmap();
					result = true;
				}
				if (mappingList.Exists((Mapping x) => this.IsStickAxisMapping(x, deviceIndex, StickEnum.Right, reWASDConfigJSON_3_0.Axis.X)) && mappingList.Exists((Mapping x) => this.IsStickAxisMapping(x, deviceIndex, StickEnum.Right, reWASDConfigJSON_3_0.Axis.Y)))
				{
					bindings.RightStickDirectionalGroup.Unmap();
					result = true;
				}
				if (mappingList.Exists((Mapping x) => this.IsStickAxisMapping(x, deviceIndex, StickEnum.Additional, reWASDConfigJSON_3_0.Axis.X)) && mappingList.Exists((Mapping x) => this.IsStickAxisMapping(x, deviceIndex, StickEnum.Additional, reWASDConfigJSON_3_0.Axis.Y)))
				{
					bindings.AdditionalStickDirectionalGroup.Unmap();
					result = true;
				}
				// Each axis remap (onto which stick, inverted or not) stands for one preset swap of
				// stick directions. Checks run in order, so when several are present the later one
				// wins on the same direction values.
				if (mappingList.Exists((Mapping x) => this.IsStickAxisMapping(x, deviceIndex, StickEnum.Left, reWASDConfigJSON_3_0.Axis.Y, StickEnum.Left, true)))
				{
					bindings.LeftStickDirectionalGroup.UpDirectionValue.RemapedTo = GamepadButtonDescription.LeftStickDown;
					bindings.LeftStickDirectionalGroup.DownDirectionValue.RemapedTo = GamepadButtonDescription.LeftStickUp;
					result = true;
				}
				// Example: left Y onto the right stick, not inverted, makes left up and down act
				// as right up and down. The inverted form in the next block crosses them over.
				if (mappingList.Exists((Mapping x) => this.IsStickAxisMapping(x, deviceIndex, StickEnum.Left, reWASDConfigJSON_3_0.Axis.Y, StickEnum.Right, false)))
				{
					bindings.LeftStickDirectionalGroup.UpDirectionValue.RemapedTo = GamepadButtonDescription.RightStickUp;
					bindings.LeftStickDirectionalGroup.DownDirectionValue.RemapedTo = GamepadButtonDescription.RightStickDown;
					result = true;
				}
				if (mappingList.Exists((Mapping x) => this.IsStickAxisMapping(x, deviceIndex, StickEnum.Left, reWASDConfigJSON_3_0.Axis.Y, StickEnum.Right, true)))
				{
					bindings.LeftStickDirectionalGroup.UpDirectionValue.RemapedTo = GamepadButtonDescription.RightStickDown;
					bindings.LeftStickDirectionalGroup.DownDirectionValue.RemapedTo = GamepadButtonDescription.RightStickUp;
					result = true;
				}
				if (mappingList.Exists((Mapping x) => this.IsStickAxisMapping(x, deviceIndex, StickEnum.Left, reWASDConfigJSON_3_0.Axis.X, StickEnum.Left, true)))
				{
					bindings.LeftStickDirectionalGroup.LeftDirectionValue.RemapedTo = GamepadButtonDescription.LeftStickRight;
					bindings.LeftStickDirectionalGroup.RightDirectionValue.RemapedTo = GamepadButtonDescription.LeftStickLeft;
					result = true;
				}
				if (mappingList.Exists((Mapping x) => this.IsStickAxisMapping(x, deviceIndex, StickEnum.Left, reWASDConfigJSON_3_0.Axis.X, StickEnum.Right, false)))
				{
					bindings.LeftStickDirectionalGroup.LeftDirectionValue.RemapedTo = GamepadButtonDescription.RightStickLeft;
					bindings.LeftStickDirectionalGroup.RightDirectionValue.RemapedTo = GamepadButtonDescription.RightStickRight;
					result = true;
				}
				if (mappingList.Exists((Mapping x) => this.IsStickAxisMapping(x, deviceIndex, StickEnum.Left, reWASDConfigJSON_3_0.Axis.X, StickEnum.Right, true)))
				{
					bindings.LeftStickDirectionalGroup.LeftDirectionValue.RemapedTo = GamepadButtonDescription.RightStickRight;
					bindings.LeftStickDirectionalGroup.RightDirectionValue.RemapedTo = GamepadButtonDescription.RightStickLeft;
					result = true;
				}
				// The right stick's swaps mirror the left stick's. The additional stick has only
				// its two self-inversions.
				if (mappingList.Exists((Mapping x) => this.IsStickAxisMapping(x, deviceIndex, StickEnum.Right, reWASDConfigJSON_3_0.Axis.Y, StickEnum.Right, true)))
				{
					bindings.RightStickDirectionalGroup.UpDirectionValue.RemapedTo = GamepadButtonDescription.RightStickDown;
					bindings.RightStickDirectionalGroup.DownDirectionValue.RemapedTo = GamepadButtonDescription.RightStickUp;
					result = true;
				}
				if (mappingList.Exists((Mapping x) => this.IsStickAxisMapping(x, deviceIndex, StickEnum.Right, reWASDConfigJSON_3_0.Axis.Y, StickEnum.Left, false)))
				{
					bindings.RightStickDirectionalGroup.UpDirectionValue.RemapedTo = GamepadButtonDescription.LeftStickUp;
					bindings.RightStickDirectionalGroup.DownDirectionValue.RemapedTo = GamepadButtonDescription.LeftStickDown;
					result = true;
				}
				if (mappingList.Exists((Mapping x) => this.IsStickAxisMapping(x, deviceIndex, StickEnum.Right, reWASDConfigJSON_3_0.Axis.Y, StickEnum.Left, true)))
				{
					bindings.RightStickDirectionalGroup.UpDirectionValue.RemapedTo = GamepadButtonDescription.LeftStickDown;
					bindings.RightStickDirectionalGroup.DownDirectionValue.RemapedTo = GamepadButtonDescription.LeftStickUp;
					result = true;
				}
				if (mappingList.Exists((Mapping x) => this.IsStickAxisMapping(x, deviceIndex, StickEnum.Right, reWASDConfigJSON_3_0.Axis.X, StickEnum.Right, true)))
				{
					bindings.RightStickDirectionalGroup.LeftDirectionValue.RemapedTo = GamepadButtonDescription.RightStickRight;
					bindings.RightStickDirectionalGroup.RightDirectionValue.RemapedTo = GamepadButtonDescription.RightStickLeft;
					result = true;
				}
				if (mappingList.Exists((Mapping x) => this.IsStickAxisMapping(x, deviceIndex, StickEnum.Right, reWASDConfigJSON_3_0.Axis.X, StickEnum.Left, false)))
				{
					bindings.RightStickDirectionalGroup.LeftDirectionValue.RemapedTo = GamepadButtonDescription.LeftStickLeft;
					bindings.RightStickDirectionalGroup.RightDirectionValue.RemapedTo = GamepadButtonDescription.LeftStickRight;
					result = true;
				}
				if (mappingList.Exists((Mapping x) => this.IsStickAxisMapping(x, deviceIndex, StickEnum.Right, reWASDConfigJSON_3_0.Axis.X, StickEnum.Left, true)))
				{
					bindings.RightStickDirectionalGroup.LeftDirectionValue.RemapedTo = GamepadButtonDescription.LeftStickRight;
					bindings.RightStickDirectionalGroup.RightDirectionValue.RemapedTo = GamepadButtonDescription.LeftStickLeft;
					result = true;
				}
				if (mappingList.Exists((Mapping x) => this.IsStickAxisMapping(x, deviceIndex, StickEnum.Additional, reWASDConfigJSON_3_0.Axis.Y, StickEnum.Additional, true)))
				{
					bindings.AdditionalStickDirectionalGroup.UpDirectionValue.RemapedTo = GamepadButtonDescription.AdditionalStickDown;
					bindings.AdditionalStickDirectionalGroup.DownDirectionValue.RemapedTo = GamepadButtonDescription.AdditionalStickUp;
					result = true;
				}
				if (mappingList.Exists((Mapping x) => this.IsStickAxisMapping(x, deviceIndex, StickEnum.Additional, reWASDConfigJSON_3_0.Axis.X, StickEnum.Additional, true)))
				{
					bindings.AdditionalStickDirectionalGroup.LeftDirectionValue.RemapedTo = GamepadButtonDescription.AdditionalStickRight;
					bindings.AdditionalStickDirectionalGroup.RightDirectionValue.RemapedTo = GamepadButtonDescription.AdditionalStickLeft;
					result = true;
				}
			}
			// A null element means the profile holds nothing for that stick, and the stick takes
			// the defaults in its else branch.
			StickElement stickHardware = this.GetStickHardware(deviceIndex, ref rewasdJson, StickEnum.Left, isShiftCollection, shiftNum, false);
			StickElement stickHardware2 = this.GetStickHardware(deviceIndex, ref rewasdJson, StickEnum.Right, isShiftCollection, shiftNum, false);
			StickElement stickHardware3 = this.GetStickHardware(deviceIndex, ref rewasdJson, StickEnum.Additional, isShiftCollection, shiftNum, false);
			StickElement stickHardware4 = this.GetStickHardware(deviceIndex, ref rewasdJson, StickEnum.Gyro, isShiftCollection, shiftNum, false);
			if (stickHardware != null)
			{
				// Diagonal zones change only for an explicit value, and they never set result.
				bool? flag18 = stickHardware.DiagonalZones;
				if (flag18 != null)
				{
					bindings.LeftStickDirectionalGroup.IsDiagonalDirections = flag18.GetValueOrDefault();
				}
				// Sensitivity is accepted only in 1..32768. Zero and larger values are ignored,
				// leaving the group's current value.
				long? num9 = stickHardware.Sensitivity?.X;
				if (num9 != null)
				{
					long num10 = num9.Value;
					ushort num11 = (ushort)num10;
					if (num11 > 0 && num11 <= 32768)
					{
						// Example: 20000 is stored and sets result, 13573 is stored without
						// setting it, and 0 is skipped.
						bindings.LeftStickDirectionalGroup.XSensitivity = num11;
						if (num11 != 13573)
						{
							result = true;
						}
					}
				}
				long? num13 = stickHardware.Sensitivity?.Y;
				if (num13 != null)
				{
					long num14 = num13.Value;
					ushort num15 = (ushort)num14;
					if (num15 > 0 && num15 <= 32768)
					{
						bindings.LeftStickDirectionalGroup.YSensitivity = num15;
						if (num15 != 13573)
						{
							result = true;
						}
					}
				}
				// Rotation is taken only when it is nonzero and within -90..90. result depends on
				// the value read back from the group after the assignment.
				long? num17 = stickHardware.Rotation;
				if (num17 != null)
				{
					long num18 = num17.Value;
					if (num18 != 0L && num18 >= -90L && num18 <= 90L)
					{
						// Example: 45 is stored and sets result if the group keeps it; 0 or 120
						// leave the current rotation.
						bindings.LeftStickDirectionalGroup.Rotation = (short)num18;
						short rotation2 = bindings.LeftStickDirectionalGroup.Rotation;
						if (rotation2 != 0)
						{
							result = true;
						}
					}
				}
				// The curve is built from the element's Curves for this stick, then wrapped before
				// any of its points are read.
				JALRALIA_GAMEPAD_STICK_DEFLECTION stickDeflection = this.GetStickDeflection(stickHardware.Curves, Stick.Left);
				JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE jalraLia_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE = new JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE(stickDeflection);
				// A first horizontal point that has travel but outputs 0 is read as a hardware
				// deadzone. Example: travel 3000 with new value 0 sets XLow to 3000 and marks
				// IsHardwareDeadzone.
				if (jalraLia_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE.HorizontalPoint[0].TravelDistance != 0 && jalraLia_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE.HorizontalPoint[0].NewValue == 0)
				{
					bindings.LeftStickDirectionalGroup.XLow = Convert.ToUInt16(jalraLia_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE.HorizontalPoint[0].TravelDistance);
					bindings.LeftStickDirectionalGroup.IsHardwareDeadzone = true;
					result = true;
				}
				// A custom curve sets result even without a deadzone.
				if (XBUtils.IsStickCurveDeflectionCustom(ref stickDeflection))
				{
					result = true;
				}
				// The curve is stored whether or not it is custom, replacing any curve the group
				// held.
				bindings.LeftStickDirectionalGroup.Sensitivity = jalraLia_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE;
				// Convert.ToUInt16 throws OverflowException for values outside 0..65535. A value
				// in 1..100 that differs from the global sensitivity is stored and clears the
				// global flag; a value equal to the global one leaves the flag set.
				long? num20 = stickHardware.Mouse?.Sensitivity;
				if (num20 != null)
				{
					long num21 = num20.Value;
					ushort num22 = Convert.ToUInt16(num21);
					if (num22 != bindings.LeftStickDirectionalGroup.GlobalMouseSensitivity && num22 > 0 && num22 <= 100)
					{
						bindings.LeftStickDirectionalGroup.MouseSensitivity = num22;
						bindings.LeftStickDirectionalGroup.IsUseGlobalMouseSensitivity = false;
					}
				}
				// The Y mouse sensitivity follows the same rule and clears the same global flag.
				long? num24 = stickHardware.Mouse?.SensitivityY;
				if (num24 != null)
				{
					long num25 = num24.Value;
					ushort num26 = Convert.ToUInt16(num25);
					if (num26 != bindings.LeftStickDirectionalGroup.GlobalMouseSensitivity && num26 > 0 && num26 <= 100)
					{
						bindings.LeftStickDirectionalGroup.MouseSensitivityY = num26;
						bindings.LeftStickDirectionalGroup.IsUseGlobalMouseSensitivity = false;
					}
				}
				// Flick settings are range-checked (sensitivity 1..2000, duration up to 1500,
				// threshold 1000..32768, smoothing 1..32) and stored without setting result.
				long? num28 = stickHardware.Mouse?.FlickSensitivity;
				if (num28 != null)
				{
					long num29 = num28.Value;
					ushort num30 = Convert.ToUInt16(num29);
					if (num30 > 0 && num30 <= 2000)
					{
						bindings.LeftStickDirectionalGroup.FlickStickSensitivity = num30;
					}
				}
				long? num32 = stickHardware.Mouse?.FlickDuration;
				if (num32 != null)
				{
					long num33 = num32.Value;
					ushort num34 = Convert.ToUInt16(num33);
					if (num34 >= 0 && num34 <= 1500)
					{
						bindings.LeftStickDirectionalGroup.FlickStickDuration = num34;
					}
				}
				long? num36 = stickHardware.Mouse?.FlickThreshold;
				if (num36 != null)
				{
					long num37 = num36.Value;
					ushort num38 = Convert.ToUInt16(num37);
					if (num38 >= 1000 && num38 <= 32768)
					{
						bindings.LeftStickDirectionalGroup.FlickStickThreshold = num38;
					}
				}
				long? num40 = stickHardware.Mouse?.FlickSmoothing;
				if (num40 != null)
				{
					long num41 = num40.Value;
					ushort num42 = Convert.ToUInt16(num41);
					if (num42 > 0 && num41 <= 32L)
					{
						bindings.LeftStickDirectionalGroup.MouseFlickSmoothing = num42;
					}
				}
			}
			else
			{
				// Defaults for a left stick missing from the profile: the default stick curve and
				// 13573 on both axes. Diagonal, rotation, deadzone and mouse values keep what the
				// group held.
				JALRALIA_GAMEPAD_STICK_DEFLECTION jalraLia_GAMEPAD_STICK_DEFLECTION2 = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
				XBUtils.SetStickCurveDeflectionDefault(ref jalraLia_GAMEPAD_STICK_DEFLECTION2);
				JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE deflection = new JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE(jalraLia_GAMEPAD_STICK_DEFLECTION2);
				bindings.LeftStickDirectionalGroup.Sensitivity = deflection;
				bindings.LeftStickDirectionalGroup.XSensitivity = 13573;
				bindings.LeftStickDirectionalGroup.YSensitivity = 13573;
			}
			// The right stick is read with the same ranges, deadzone rule and defaults as the left
			// stick.
			if (stickHardware2 != null)
			{
				bool? flag20 = stickHardware2.DiagonalZones;
				if (flag20 != null)
				{
					bindings.RightStickDirectionalGroup.IsDiagonalDirections = flag20.GetValueOrDefault();
				}
				long? num44 = stickHardware2.Sensitivity?.X;
				if (num44 != null)
				{
					long num45 = num44.Value;
					ushort num46 = (ushort)num45;
					if (num46 > 0 && num46 <= 32768)
					{
						bindings.RightStickDirectionalGroup.XSensitivity = num46;
						if (num46 != 13573)
						{
							result = true;
						}
					}
				}
				long? num48 = stickHardware2.Sensitivity?.Y;
				if (num48 != null)
				{
					long num49 = num48.Value;
					ushort num50 = (ushort)num49;
					if (num50 > 0 && num50 <= 32768)
					{
						bindings.RightStickDirectionalGroup.YSensitivity = num50;
						if (num50 != 13573)
						{
							result = true;
						}
					}
				}
				long? num52 = stickHardware2.Rotation;
				if (num52 != null)
				{
					long num53 = num52.Value;
					if (num53 != 0L && num53 >= -90L && num53 <= 90L)
					{
						bindings.RightStickDirectionalGroup.Rotation = (short)num53;
						short rotation4 = bindings.RightStickDirectionalGroup.Rotation;
						if (rotation4 != 0)
						{
							result = true;
						}
					}
				}
				// The deflection here is built for the right stick. The deadzone and custom-curve
				// tests that follow match the left stick's.
				JALRALIA_GAMEPAD_STICK_DEFLECTION stickDeflection2 = this.GetStickDeflection(stickHardware2.Curves, Stick.Right);
				JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE jalraLia_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE2 = new JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE(stickDeflection2);
				if (jalraLia_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE2.HorizontalPoint[0].TravelDistance != 0 && jalraLia_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE2.HorizontalPoint[0].NewValue == 0)
				{
					bindings.RightStickDirectionalGroup.XLow = Convert.ToUInt16(jalraLia_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE2.HorizontalPoint[0].TravelDistance);
					bindings.RightStickDirectionalGroup.IsHardwareDeadzone = true;
					result = true;
				}
				if (XBUtils.IsStickCurveDeflectionCustom(ref stickDeflection2))
				{
					result = true;
				}
				bindings.RightStickDirectionalGroup.Sensitivity = jalraLia_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE2;
				// The same 1..100 and global-value rule applies to the right stick's mouse
				// sensitivity, on its own global flag.
				long? num55 = stickHardware2.Mouse?.Sensitivity;
				if (num55 != null)
				{
					long num56 = num55.Value;
					ushort num57 = Convert.ToUInt16(num56);
					if (num57 != bindings.RightStickDirectionalGroup.GlobalMouseSensitivity && num57 > 0 && num57 <= 100)
					{
						bindings.RightStickDirectionalGroup.MouseSensitivity = num57;
						bindings.RightStickDirectionalGroup.IsUseGlobalMouseSensitivity = false;
					}
				}
				long? num59 = stickHardware2.Mouse?.SensitivityY;
				if (num59 != null)
				{
					long num60 = num59.Value;
					ushort num61 = Convert.ToUInt16(num60);
					if (num61 != bindings.RightStickDirectionalGroup.GlobalMouseSensitivity && num61 > 0 && num61 <= 100)
					{
						bindings.RightStickDirectionalGroup.MouseSensitivityY = num61;
						bindings.RightStickDirectionalGroup.IsUseGlobalMouseSensitivity = false;
					}
				}
				// The right stick's flick values use the same ranges as the left stick's and never
				// set result.
				long? num63 = stickHardware2.Mouse?.FlickSensitivity;
				if (num63 != null)
				{
					long num64 = num63.Value;
					ushort num65 = Convert.ToUInt16(num64);
					if (num65 > 0 && num65 <= 2000)
					{
						bindings.RightStickDirectionalGroup.FlickStickSensitivity = num65;
					}
				}
				long? num67 = stickHardware2.Mouse?.FlickDuration;
				if (num67 != null)
				{
					long num68 = num67.Value;
					ushort num69 = Convert.ToUInt16(num68);
					if (num69 >= 0 && num69 <= 1500)
					{
						bindings.RightStickDirectionalGroup.FlickStickDuration = num69;
					}
				}
				long? num71 = stickHardware2.Mouse?.FlickThreshold;
				if (num71 != null)
				{
					long num72 = num71.Value;
					ushort num73 = Convert.ToUInt16(num72);
					if (num73 >= 1000 && num73 <= 32768)
					{
						bindings.RightStickDirectionalGroup.FlickStickThreshold = num73;
					}
				}
				long? num75 = stickHardware2.Mouse?.FlickSmoothing;
				if (num75 != null)
				{
					long num76 = num75.Value;
					ushort num77 = Convert.ToUInt16(num76);
					if (num77 > 0 && num76 <= 32L)
					{
						bindings.RightStickDirectionalGroup.MouseFlickSmoothing = num77;
					}
				}
			}
			else
			{
				// Defaults for a right stick missing from the profile. They match the left stick's
				// defaults.
				JALRALIA_GAMEPAD_STICK_DEFLECTION jalraLia_GAMEPAD_STICK_DEFLECTION3 = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
				XBUtils.SetStickCurveDeflectionDefault(ref jalraLia_GAMEPAD_STICK_DEFLECTION3);
				JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE deflection2 = new JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE(jalraLia_GAMEPAD_STICK_DEFLECTION3);
				bindings.RightStickDirectionalGroup.Sensitivity = deflection2;
				bindings.RightStickDirectionalGroup.XSensitivity = 13573;
				bindings.RightStickDirectionalGroup.YSensitivity = 13573;
			}
			if (stickHardware3 != null)
			{
				// Native mode is applied first. If it ends up true, either from the profile or
				// because the group already held it, no other additional stick setting is read and
				// this stick cannot set result.
				bool? nativeMode = stickHardware3.NativeMode;
				if (nativeMode != null)
				{
					bindings.AdditionalStickDirectionalGroup.IsNativeMode = nativeMode.GetValueOrDefault();
				}
				if (!bindings.AdditionalStickDirectionalGroup.IsNativeMode)
				{
					bool? flag23 = stickHardware3.DiagonalZones;
					if (flag23 != null)
					{
						bindings.AdditionalStickDirectionalGroup.IsDiagonalDirections = flag23.GetValueOrDefault();
					}
					// Outside native mode, the additional stick uses the same sensitivity,
					// rotation, curve, mouse and flick rules as the left stick.
					long? num79 = stickHardware3.Sensitivity?.X;
					if (num79 != null)
					{
						long num80 = num79.Value;
						ushort num81 = (ushort)num80;
						if (num81 > 0 && num81 <= 32768)
						{
							bindings.AdditionalStickDirectionalGroup.XSensitivity = num81;
							if (num81 != 13573)
							{
								result = true;
							}
						}
					}
					long? num83 = stickHardware3.Sensitivity?.Y;
					if (num83 != null)
					{
						long num84 = num83.Value;
						ushort num85 = (ushort)num84;
						if (num85 > 0 && num85 <= 32768)
						{
							bindings.AdditionalStickDirectionalGroup.YSensitivity = num85;
							if (num85 != 13573)
							{
								result = true;
							}
						}
					}
					long? num87 = stickHardware3.Rotation;
					if (num87 != null)
					{
						long num88 = num87.Value;
						if (num88 != 0L && num88 >= -90L && num88 <= 90L)
						{
							bindings.AdditionalStickDirectionalGroup.Rotation = (short)num88;
							short rotation6 = bindings.AdditionalStickDirectionalGroup.Rotation;
							if (rotation6 != 0)
							{
								result = true;
							}
						}
					}
					// The deflection is built for the additional stick. A zero-output first point
					// again becomes a hardware deadzone and sets result.
					JALRALIA_GAMEPAD_STICK_DEFLECTION stickDeflection3 = this.GetStickDeflection(stickHardware3.Curves, Stick.Additional);
					JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE jalraLia_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE3 = new JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE(stickDeflection3);
					if (jalraLia_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE3.HorizontalPoint[0].TravelDistance != 0 && jalraLia_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE3.HorizontalPoint[0].NewValue == 0)
					{
						bindings.AdditionalStickDirectionalGroup.XLow = Convert.ToUInt16(jalraLia_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE3.HorizontalPoint[0].TravelDistance);
						bindings.AdditionalStickDirectionalGroup.IsHardwareDeadzone = true;
						result = true;
					}
					if (XBUtils.IsStickCurveDeflectionCustom(ref stickDeflection3))
					{
						result = true;
					}
					bindings.AdditionalStickDirectionalGroup.Sensitivity = jalraLia_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE3;
					long? num90 = stickHardware3.Mouse?.Sensitivity;
					if (num90 != null)
					{
						long num91 = num90.Value;
						ushort num92 = Convert.ToUInt16(num91);
						if (num92 != bindings.AdditionalStickDirectionalGroup.GlobalMouseSensitivity && num92 > 0 && num92 <= 100)
						{
							bindings.AdditionalStickDirectionalGroup.MouseSensitivity = num92;
							bindings.AdditionalStickDirectionalGroup.IsUseGlobalMouseSensitivity = false;
						}
					}
					long? num94 = stickHardware3.Mouse?.SensitivityY;
					if (num94 != null)
					{
						long num95 = num94.Value;
						ushort num96 = Convert.ToUInt16(num95);
						if (num96 != bindings.AdditionalStickDirectionalGroup.GlobalMouseSensitivity && num96 > 0 && num96 <= 100)
						{
							bindings.AdditionalStickDirectionalGroup.MouseSensitivityY = num96;
							bindings.AdditionalStickDirectionalGroup.IsUseGlobalMouseSensitivity = false;
						}
					}
					long? num98 = stickHardware3.Mouse?.FlickSensitivity;
					if (num98 != null)
					{
						long num99 = num98.Value;
						ushort num100 = Convert.ToUInt16(num99);
						if (num100 > 0 && num100 <= 2000)
						{
							bindings.AdditionalStickDirectionalGroup.FlickStickSensitivity = num100;
						}
					}
					long? num102 = stickHardware3.Mouse?.FlickDuration;
					if (num102 != null)
					{
						long num103 = num102.Value;
						ushort num104 = Convert.ToUInt16(num103);
						if (num104 >= 0 && num104 <= 1500)
						{
							bindings.AdditionalStickDirectionalGroup.FlickStickDuration = num104;
						}
					}
					long? num106 = stickHardware3.Mouse?.FlickThreshold;
					if (num106 != null)
					{
						long num107 = num106.Value;
						ushort num108 = Convert.ToUInt16(num107);
						if (num108 >= 1000 && num108 <= 32768)
						{
							bindings.AdditionalStickDirectionalGroup.FlickStickThreshold = num108;
						}
					}
					long? num110 = stickHardware3.Mouse?.FlickSmoothing;
					if (num110 != null)
					{
						long num111 = num110.Value;
						ushort num112 = Convert.ToUInt16(num111);
						if (num112 > 0 && num111 <= 32L)
						{
							bindings.AdditionalStickDirectionalGroup.MouseFlickSmoothing = num112;
						}
					}
				}
			}
			else
			{
				// Defaults for a missing additional stick. Native mode keeps its current value.
				JALRALIA_GAMEPAD_STICK_DEFLECTION jalraLia_GAMEPAD_STICK_DEFLECTION4 = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
				XBUtils.SetStickCurveDeflectionDefault(ref jalraLia_GAMEPAD_STICK_DEFLECTION4);
				JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE deflection3 = new JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE(jalraLia_GAMEPAD_STICK_DEFLECTION4);
				bindings.AdditionalStickDirectionalGroup.Sensitivity = deflection3;
				bindings.AdditionalStickDirectionalGroup.XSensitivity = 13573;
				bindings.AdditionalStickDirectionalGroup.YSensitivity = 13573;
			}
			// The gyro stage never sets result. A zero-output first point only sets XLow, without
			// IsHardwareDeadzone.
			if (stickHardware4 != null)
			{
				JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE jalraLia_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE4 = new JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE(this.GetStickDeflection(stickHardware4.Curves, Stick.Gyro));
				if (jalraLia_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE4.HorizontalPoint[0].TravelDistance != 0 && jalraLia_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE4.HorizontalPoint[0].NewValue == 0)
				{
					bindings.GyroTiltDirectionalGroup.XLow = Convert.ToUInt16(jalraLia_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE4.HorizontalPoint[0].TravelDistance);
				}
				bindings.GyroTiltDirectionalGroup.Sensitivity = jalraLia_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE4;
				// Gyro mouse sensitivity follows the same 1..100 and global-value rule as the
				// sticks.
				long? num114 = stickHardware4.Mouse?.Sensitivity;
				if (num114 != null)
				{
					long num115 = num114.Value;
					ushort num116 = Convert.ToUInt16(num115);
					if (num116 != bindings.GyroTiltDirectionalGroup.GlobalMouseSensitivity && num116 > 0 && num116 <= 100)
					{
						bindings.GyroTiltDirectionalGroup.MouseSensitivity = num116;
						bindings.GyroTiltDirectionalGroup.IsUseGlobalMouseSensitivity = false;
					}
				}
				long? num118 = stickHardware4.Mouse?.SensitivityY;
				if (num118 != null)
				{
					long num119 = num118.Value;
					ushort num120 = Convert.ToUInt16(num119);
					if (num120 != bindings.GyroTiltDirectionalGroup.GlobalMouseSensitivity && num120 > 0 && num120 <= 100)
					{
						bindings.GyroTiltDirectionalGroup.MouseSensitivityY = num120;
						bindings.GyroTiltDirectionalGroup.IsUseGlobalMouseSensitivity = false;
					}
				}
				// Smoothing is stored only in 1..32 and only when it is not 10.
				long? num122 = stickHardware4.Mouse?.Smoothing;
				if (num122 != null)
				{
					long num123 = num122.Value;
					ushort num124 = Convert.ToUInt16(num123);
					if (num124 != 10 && num124 > 0 && num124 <= 32)
					{
						bindings.GyroTiltDirectionalGroup.MouseSmoothing = num124;
					}
				}
			}
			else
			{
				// Without a gyro element, only the curve is reset, using the gyro default rather
				// than the stick default. Sensitivities and smoothing keep what the group held.
				JALRALIA_GAMEPAD_STICK_DEFLECTION jalraLia_GAMEPAD_STICK_DEFLECTION5 = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
				XBUtils.SetGyroCurveDeflectionDefault(ref jalraLia_GAMEPAD_STICK_DEFLECTION5);
				JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE deflection4 = new JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE(jalraLia_GAMEPAD_STICK_DEFLECTION5);
				bindings.GyroTiltDirectionalGroup.Sensitivity = deflection4;
			}
			// Trigger elements are fetched per side for this device and shift, like the stick
			// elements.
			TriggerElement triggerHardware = this.GetTriggerHardware(deviceIndex, ref rewasdJson, LeftRightEnum.Left, isShiftCollection, shiftNum);
			TriggerElement triggerHardware2 = this.GetTriggerHardware(deviceIndex, ref rewasdJson, LeftRightEnum.Right, isShiftCollection, shiftNum);
			// Adaptive settings are read only when the element holds them. A missing settings
			// object is first created with preset None, so the reader always has a target.
			if (triggerHardware != null && this.IsAdaptiveTriggerSettingsPresent(triggerHardware))
			{
				if (bindings.AdaptiveLeftTriggerSettings == null)
				{
					bindings.AdaptiveLeftTriggerSettings = new AdaptiveTriggerSettings(AdaptiveTriggerPreset.None);
				}
				this.ReadBaseAdaptiveTriggerSettings(triggerHardware, bindings.AdaptiveLeftTriggerSettings, isShiftCollection);
				// Only non-default adaptive values set result. Creating the object alone does not.
				if (bindings.AdaptiveLeftTriggerSettings.AdaptiveTriggerSettingsNonDefault())
				{
					result = true;
				}
			}
			// The right trigger follows the same steps as the left trigger.
			if (triggerHardware2 != null && this.IsAdaptiveTriggerSettingsPresent(triggerHardware2))
			{
				if (bindings.AdaptiveRightTriggerSettings == null)
				{
					bindings.AdaptiveRightTriggerSettings = new AdaptiveTriggerSettings(AdaptiveTriggerPreset.None);
				}
				this.ReadBaseAdaptiveTriggerSettings(triggerHardware2, bindings.AdaptiveRightTriggerSettings, isShiftCollection);
				if (bindings.AdaptiveRightTriggerSettings.AdaptiveTriggerSettingsNonDefault())
				{
					result = true;
				}
			}
			// True when any stage found a non-default value. The collection is filled in either
			// way, except on the early shift return.
			return result;
		}
	}
}
