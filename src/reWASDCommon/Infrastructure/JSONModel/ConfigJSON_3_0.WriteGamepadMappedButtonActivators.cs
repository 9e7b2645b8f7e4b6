/*
 * Turns the activator bindings of one gamepad button (long, double, triple, start and release)
 * into Mapping entries in the 3.0 JSON config model. It loads the root JSON and, for a shift, the
 * target layer. It then settles one mask id: a caller-supplied complex mask, or a single-button
 * mask that is reused or newly added. For each activator it builds a Condition on that mask and an
 * Activator whose Mode and Params come from the macro sequence and the turbo and toggle flags. It
 * fills Macros from the single mapped key or by walking the macro sequence, then appends the
 * mapping to the shared mappings list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace reWASDCommon.Infrastructure.JSONModel
{
    using reWASDCommon.Infrastructure.Enums;
    using reWASDConfigJSON_3_0;
    using XBEliteWPF.Infrastructure;
    using XBEliteWPF.Infrastructure.KeyBindingsModel;
    using XBEliteWPF.Infrastructure.KeyBindingsModel.ActivatorXB;
    using XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding;
    using XBEliteWPF.Infrastructure.reWASDMapping;
    using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
    using XBEliteWPF.Infrastructure.reWASDMapping.RewasduserCommands;
    using XBEliteWPF.Utils.Extensions;
    using XBEliteWPF.Utils.XBUtilModel;
    using ActivatorType = reWASDCommon.Infrastructure.Enums.ActivatorType;

    public partial class ConfigJSON_3_0
    {
		#region WriteGamepadMappedButtonActivators
		
		/// <summary>
		/// Writes one Mapping per qualifying activator of the binding. When complexMask is true,
		/// complexMaskCounter is used as the mask id as given. Otherwise the mask is found or
		/// created from deviceIndex and the binding's button. isShift with shiftNum sets the layer
		/// id on the condition. If the JSON, the shift or the mask cannot be obtained, the method
		/// returns without writing anything.
		/// </summary>
		private void WriteGamepadMappedButtonActivators(byte deviceIndex, XBEliteWPF.Infrastructure.KeyBindingsModel.XB.XBBinding binding, bool isShift, int shiftNum = 1, bool complexMask = false, uint complexMaskCounter = 0)
		{
			// With nothing to write into there is no work to do; the false argument is passed
			// through to JsonGet as is.
			RewasdJson json = JsonGet(false);
			if (json == null) return;
			
			ShiftShift shiftShift = null;
			if (isShift)
			{
				// For a shift, the layer must already exist with the matching Id; otherwise
				// nothing is written. shiftShift is kept for the NoInheritance case further down.
				List<Shift> shifts = JsonGetShiftList(ref json, true);
				if (shifts == null) return;
				shiftShift = shifts.Find(x => x.ShiftShift.Id == shiftNum)?.ShiftShift;
				if (shiftShift == null) return;
			}
			
			// Both lists are fetched with the create flag set; userCommands is checked for null
			// before use in the user command branch.
			List<Mapping> mappings = JsonGetMappingList(ref json, true);
			List<UserCommandElement> userCommands = JsonGetUserCommandsList(ref json, true);

			uint maskCounter = 0;
			// A single-button mask is shared by every binding on the same device and button, so an
			// existing id is reused when GetSingleButtonMaskCounter finds one. Zero means none was
			// found.
			if (!complexMask)
			{
				maskCounter = GetSingleButtonMaskCounter(deviceIndex, binding.GamepadButton);
				if (maskCounter == 0)
				{
					// New ids follow the count of known mask conditions, e.g. three entries give
					// id 4. If the mask cannot be added, the method stops, since no mapping may
					// point at a missing mask.
					maskCounter = (uint)(_maskItemConditionDictionary.Count + 1);
					List<Mask> masks = JsonGetMaskList(ref json, true);
					if (!JsonAddGamepadSingleButtonMask(deviceIndex, ref masks, maskCounter, binding.GamepadButton)) return;
				}
			}
			else
			{
				maskCounter = complexMaskCounter;
			}

			// A complex mask counter of zero is treated as no mask, and nothing is written.
			if (maskCounter == 0)
				return;

			foreach (var item in binding.ActivatorXBBindingDictionary)
			{
				// Activators with no macro, no virtual mapping and no description have nothing to
				// emit.
				if (item.Value.MacroSequence.Count == 0 && !item.Value.IsVirtualMappingPresent && !item.Value.IsDescriptionPresent)
					continue;

				// Sequences flagged IsSingleActivator are skipped here and get no mapping from
				// this method.
				if (item.Value.MacroSequence.IsSingleActivator)
					continue;

				// A fresh Mapping per activator, tied to the shared mask id and, for a shift, to
				// the layer id.
				var mapping = new Mapping();
				if (mapping.Condition == null) mapping.Condition = new Condition();
				if (isShift) mapping.Condition.ShiftId = shiftNum;
				if (mapping.Condition.Mask == null) mapping.Condition.Mask = new ConditionMask();
				mapping.Condition.Mask.Id = maskCounter;
				if (item.Value.MacroSequence.Count > 0)
					item.Value.MacroSequence.FixMacroSequenceKeys();

				// macroSequenceType decides later whether virtual key entries get a Down/Up pair
				// (Onetime) or a single entry with no action (HoldUntilRelease).
				MacroSequenceType macroSequenceType = MacroSequenceType.Onetime;
				if (item.Value.MacroSequence.Count > 0)
				    macroSequenceType = item.Value.MacroSequence.MacroSequenceType;
				if (item.Value.MacroSequence.Count == 0)
				{
					// With no macro, a real mapped key on a Long, Double or Triple activator is
					// held until release; on any other activator it fires once. User commands are
					// always Onetime.
					if (item.Value.MappedKey is KeyScanCodeV2 && item.Value.MappedKey != KeyScanCodeV2.NoMap)
					{
						if (item.Value.MacroSequence.ActivatorType == ActivatorType.Long 
						    || item.Value.MacroSequence.ActivatorType == ActivatorType.Double
						    || item.Value.MacroSequence.ActivatorType == ActivatorType.Triple)
						{
							macroSequenceType = MacroSequenceType.HoldUntilRelease;
						}
						else
						{
							macroSequenceType = MacroSequenceType.Onetime;
						}
					}
					if (item.Value.MappedKey is BaseRewasdUserCommand)
						macroSequenceType = MacroSequenceType.Onetime;
				}
				
				// Only Long, Double, Triple, Start and Release produce an activator. A `continue`
				// inside this switch moves on to the next dictionary item, so any other activator
				// type is dropped with no mapping.
				switch (item.Value.MacroSequence.ActivatorType)
				{
					case ActivatorType.Long:
						mapping.Condition.Mask.Activator = new Activator() { Type = reWASDConfigJSON_3_0.ActivatorType.Long };
						break;
					case ActivatorType.Double:
						mapping.Condition.Mask.Activator = new Activator() { Type = reWASDConfigJSON_3_0.ActivatorType.Double };
						break;
					case ActivatorType.Triple:
						mapping.Condition.Mask.Activator = new Activator() { Type = reWASDConfigJSON_3_0.ActivatorType.Triple };
						break;
					case ActivatorType.Start:
						// A toggled Start activator gets no mapping of its own.
						if (item.Value.toggleFlagForCompiler)
							continue;
						mapping.Condition.Mask.Activator = new Activator() { Type = reWASDConfigJSON_3_0.ActivatorType.Start };
						break;
					case ActivatorType.Release:
						// Release is skipped for a hold-until-release macro, for turbo and for
						// toggle. Each of these already depends on the release.
						if ((item.Value.MacroSequence.Count > 0 && item.Value.MacroSequence.MacroSequenceType == MacroSequenceType.HoldUntilRelease) || item.Value.turboFlagForCompiler || item.Value.toggleFlagForCompiler)
							continue;
						mapping.Condition.Mask.Activator = new Activator() { Type = reWASDConfigJSON_3_0.ActivatorType.Release };
						break;
					default:
						continue;
				}

				if (mapping.Condition.Mask.Activator == null)
					continue;

				if (!string.IsNullOrEmpty(item.Value.Description))
					mapping.Description = item.Value.Description;

				// Long, Double, Triple and Start use the converter that can fail, and a failure
				// drops the mapping. Release goes through the converter that returns a Mode
				// directly.
				if (item.Value.MacroSequence.ActivatorType == ActivatorType.Long
				    || item.Value.MacroSequence.ActivatorType == ActivatorType.Double
				    || item.Value.MacroSequence.ActivatorType == ActivatorType.Triple
				    || item.Value.MacroSequence.ActivatorType == ActivatorType.Start)
				{
					if (
						!ConvertMacroSequenceType(item.Value.MacroSequence.ActivatorType, macroSequenceType,
							out Mode mode, 
							item.Value.turboFlagForCompiler, item.Value.toggleFlagForCompiler, item.Value.MacroSequence.RepeatCount))
						continue;
					
					mapping.Condition.Mask.Activator.Mode = mode;
					// Every Onetime mode also sets the expert parameter, and Params is created on
					// demand.
					if (mapping.Condition.Mask.Activator.Mode == Mode.Onetime)
					{
						if (mapping.Condition.Mask.Activator.Params == null)
							mapping.Condition.Mask.Activator.Params = new ActivatorParams();
						mapping.Condition.Mask.Activator.Params.expert = true;
					}
				}
				else
				{
					// The conversion uses the same inputs as the other branch: activator type,
					// sequence type, turbo flag, toggle flag and repeat count.
					var convertedType = ConvertMacroSequenceTypeActivator(item.Value.MacroSequence.ActivatorType, macroSequenceType, item.Value.turboFlagForCompiler, item.Value.toggleFlagForCompiler, item.Value.MacroSequence.RepeatCount);

					switch (item.Value.MacroSequence.ActivatorType)
					{
						case ActivatorType.Release:
						case ActivatorType.Start:
							mapping.Condition.Mask.Activator.Mode = convertedType;
							if (convertedType == Mode.Onetime)
							{
								if (mapping.Condition.Mask.Activator.Params == null)
									mapping.Condition.Mask.Activator.Params = new ActivatorParams();
								mapping.Condition.Mask.Activator.Params.expert = true;
							}
							break;
						default:
							continue;
					}
				}

				// Short sequences of one or two items that contain a binding or stick item set the
				// macro parameter.
				if (item.Value.MacroSequence != null && item.Value.MacroSequence.Count > 0 && item.Value.MacroSequence.Count <= 2 && item.Value.MacroSequence.Any(x => x.IsBinding || x.IsGamepadStick))
				{
					if (mapping.Condition.Mask.Activator.Params == null) mapping.Condition.Mask.Activator.Params = new ActivatorParams();
					mapping.Condition.Mask.Activator.Params.macro = true;
				}

				// Repeat count and repeat pause apply only when neither turbo nor toggle is set.
				// Turbo writes its own pause from TurboDelay instead, and toggle writes neither.
				if (item.Value.turboFlagForCompiler == false && item.Value.toggleFlagForCompiler == false)
				{
					if (item.Value.MacroSequence.IsOnetime && item.Value.MacroSequence.RepeatCount > 1)
					{
						if (mapping.Condition.Mask.Activator.Params == null) mapping.Condition.Mask.Activator.Params = new ActivatorParams();
						// Repeat count is capped, e.g. 12000 is written as 9999. A count of 1 or
						// less writes nothing.
						mapping.Condition.Mask.Activator.Params.times = item.Value.MacroSequence.RepeatCount <= 9999 ? item.Value.MacroSequence.RepeatCount : 9999;
					}
					if (item.Value.MacroSequence.IsOnetime && item.Value.MacroSequence.RepeatInterval > 0)
					{
						if (mapping.Condition.Mask.Activator.Params == null) mapping.Condition.Mask.Activator.Params = new ActivatorParams();
						// The repeat interval is capped at 2550, e.g. 3000 is written as 2550 and
						// 400 as 400.
						if (item.Value.MacroSequence.RepeatInterval <= 2550)
						{
							int pause = item.Value.MacroSequence.RepeatInterval;
							mapping.Condition.Mask.Activator.Params.pause = pause;
						}
						else mapping.Condition.Mask.Activator.Params.pause = 2550;
					}
				}
				else
				{
					// Turbo delay is written only within 1 to 60000. Values outside that range
					// leave pause unset.
					if (item.Value.turboFlagForCompiler && item.Value.TurboDelay > 0 && item.Value.TurboDelay <= 60000)
					{
						if (mapping.Condition.Mask.Activator.Params == null) mapping.Condition.Mask.Activator.Params = new ActivatorParams();
						uint pause = item.Value.TurboDelay;
						mapping.Condition.Mask.Activator.Params.pause = pause;
					}
				}

				// Key delay is considered when there is a macro, when there is no virtual mapping,
				// or for NoInheritance. It is never written for a hold-until-release macro.
				if (item.Value.MacroSequence.Count != 0 || !item.Value.IsVirtualMappingPresent || item.Value.MappedKey == KeyScanCodeV2.NoInheritance)
				{
					if (item.Value.MacroSequence.Count <= 0 || !item.Value.MacroSequence.IsHoldUntilRelease)
					{
						// Only delays from 0 to 500 are written, and 10 is left out. For example,
						// 25 writes delay 25, while 10 and 600 write nothing.
						if (item.Value.MacroSequence.KeyDelay >= 0 && item.Value.MacroSequence.KeyDelay <= 500 && item.Value.MacroSequence.KeyDelay != 10)
						{
							if (mapping.Condition.Mask.Activator.Params == null) mapping.Condition.Mask.Activator.Params = new ActivatorParams();
							int delay = item.Value.MacroSequence.KeyDelay;
							mapping.Condition.Mask.Activator.Params.delay = delay;
						}
					}
				}

				// Layers 0 to 19 are accepted, and any other value means no jump. The delay needs
				// both the checkbox and a positive value, and postpone is written only when true
				// and only alongside a delay.
				if (item.Value.JumpToShift >= 0 && item.Value.JumpToShift <= 19)
				{
					mapping.JumpToLayer = new JumpToLayer { Layer = item.Value.JumpToShift };
					if (item.Value.IsDelayBerforeJumpChecked && item.Value.DelayBerforeJump > 0)
					{
						mapping.JumpToLayer.Delay = item.Value.DelayBerforeJump;

						if (item.Value.IsPostponeMapping)
							mapping.JumpToLayer.Postpone = item.Value.IsPostponeMapping;
					}
				}

				// Whenever something will be added below, Macros is created first. That covers any
				// macro sequence and any virtual mapping, so the later Add calls have a list to
				// add to.
				if (item.Value.MacroSequence.Count > 0 || (item.Value.MacroSequence.Count == 0 && item.Value.IsVirtualMappingPresent))
				{
					if (mapping.Macros == null) mapping.Macros = new List<RewasdJso>();
				}

				if (item.Value.MacroSequence.Count == 0 && item.Value.IsVirtualMappingPresent)
				{
					// NoInheritance records the mask in the shift layer's UnheritableMasks instead
					// of emitting a macro. Outside a shift, the return leaves the whole method, so
					// later activators of this binding are not written.
					if (item.Value.MappedKey == KeyScanCodeV2.NoInheritance)
					{
						if (shiftShift == null) return;
						if (shiftShift.UnheritableMasks == null) shiftShift.UnheritableMasks = new List<long>();
						shiftShift.UnheritableMasks.Add(maskCounter);
					}
					else if (item.Value.MappedKey is KeyScanCodeV2 keyScanCode && KeyScanCodeV2.IsValid(keyScanCode))
					{
						// The key's table index is cast to a byte and reused below as the keyboard
						// button id, and as the base for mouse button ids.
						uint scanCode = (byte)KeyScanCodeV2.GetIndex(keyScanCode);
						if (item.Value.MappedKey.IsGamepadOrGyroTilt)
						{
							GamepadButton gamepadButton = KeyScanCodeV2.FindGamepadButtonByKeyScanCode(keyScanCode);

							// Only buttons that map to a known GamepadButtonDescription are
							// emitted. Virtual gamepad output always targets gamepad id 1.
							if (gamepadButton != GamepadButton.BTN_EMPTY &&
							    GamepadButtonDescription.FindGamepadButtonDescriptionByGamepadButton(gamepadButton) !=
							    null)
							{
								var gamepad = new RewasdJso();
								if (gamepad.Gamepad == null) gamepad.Gamepad = new Gamepad();
								// A hold-until-release mapping gets a single entry with no action.
								// Any other type gets Down here and a matching Up after it.
								if (macroSequenceType != MacroSequenceType.HoldUntilRelease)
									gamepad.Gamepad.Action = Action.Down;
								gamepad.Gamepad.Id = 1;
								gamepad.Gamepad.ButtonId = (int) gamepadButton;
								// A stick direction is pushed fully as an absolute value (32767).
								// Touchpad swipe and zoom use a fixed value of 25.
								if (gamepadButton.IsAnyStickDirection())
								{
									gamepad.Gamepad.Value = 32767;
									gamepad.Gamepad.Absolute = true;
								}
								
								if (gamepadButton.IsTouchpadSwipeOrZoom())
								    gamepad.Gamepad.Value = 25;

								string buttonDesription =
									XBUtils.GetGamepadButtonDescription(gamepadButton);
								if (!string.IsNullOrEmpty(buttonDesription))
									gamepad.Gamepad.Description = buttonDesription;
								mapping.Macros.Add(gamepad);
								if (macroSequenceType != MacroSequenceType.HoldUntilRelease)
								{
									var gamepad1 = new RewasdJso();
									if (gamepad1.Gamepad == null) gamepad1.Gamepad = new Gamepad();
									gamepad1.Gamepad.Id = 1;
									gamepad1.Gamepad.ButtonId = (int) gamepadButton;
									gamepad1.Gamepad.Action = Action.Up;
									if (!string.IsNullOrEmpty(buttonDesription))
										gamepad1.Gamepad.Description = buttonDesription;
									mapping.Macros.Add(gamepad1);
								}
							}
						}
						// Keyboard and mouse data share one macro entry, and each part is filled
						// only when its flag is set.
						if (item.Value.MappedKey.IsKeyboard || item.Value.MappedKey.IsMouse)
						{
							var keyboard = new RewasdJso();
							if (item.Value.MappedKey.IsKeyboard)
							{
								if (keyboard.Keyboard == null)
									keyboard.Keyboard = new MacroKeyboard();
								if (macroSequenceType != MacroSequenceType.HoldUntilRelease)
									keyboard.Keyboard.Action = Action.Down;
								keyboard.Keyboard.ButtonId = scanCode;
								keyboard.Keyboard.Description =
									KeyScanCodeV2.SCAN_CODE_TABLE[(int)scanCode].Description;
							}
							if (item.Value.MappedKey.IsMouse)
							{
								if (keyboard.Mouse == null) 
									keyboard.Mouse = new MacroMouse();
								if (item.Value.MappedKey.IsMouseDigital)
								{
									if (macroSequenceType != MacroSequenceType.HoldUntilRelease)
										keyboard.Mouse.Action = Action.Down;
									// Digital mouse buttons sit from table index 248 up and are
									// written 1-based. Index 248 gives button 1 and index 250
									// gives button 3.
									keyboard.Mouse.ButtonId = scanCode - 248 + 1;
								}

								// Direction and wheel are written only when the key's description
								// parses to a direction. Otherwise those fields stay unset.
								if (item.Value.MappedKey.IsMouseDirection &&
								    GetMouseDirection(item.Value.MappedKey.Description,
									    out global::reWASDConfigJSON_3_0.Direction direction))
									keyboard.Mouse.Direction = direction;
								if (item.Value.MappedKey.IsMouseWheel &&
								    GetMouseWheelDirection(item.Value.MappedKey.Description,
									    out global::reWASDConfigJSON_3_0.Direction
										    wheelDirection))
									keyboard.Mouse.Wheel = wheelDirection;
							}

							mapping.Macros.Add(keyboard);
							// The release half of the pair mirrors the press entry with Action.Up.
							// It is built only for mappings that are not held until release.
							if (macroSequenceType != MacroSequenceType.HoldUntilRelease)
							{
								var keyboard1 = new RewasdJso();
								if (item.Value.MappedKey.IsKeyboard)
								{
									if (keyboard1.Keyboard == null)
										keyboard1.Keyboard = new MacroKeyboard();
									keyboard1.Keyboard.Action = Action.Up;
									keyboard1.Keyboard.ButtonId = scanCode;
									keyboard1.Keyboard.Description = KeyScanCodeV2.SCAN_CODE_TABLE[(int)scanCode].Description;
								}
								if (item.Value.MappedKey.IsMouse)
								{
									if (keyboard1.Mouse == null) keyboard1.Mouse = new MacroMouse();
									if (item.Value.MappedKey.IsMouseDigital)
									{
										keyboard1.Mouse.Action = Action.Up;
										keyboard1.Mouse.ButtonId = scanCode - 248 + 1;
									}
									if (item.Value.MappedKey.IsMouseDirection)
									{
										if (GetMouseDirection(item.Value.MappedKey.Description, out global::reWASDConfigJSON_3_0.Direction direction))
											keyboard1.Mouse.Direction = direction;
									}
									if (item.Value.MappedKey.IsMouseWheel)
									{
										if (GetMouseWheelDirection(item.Value.MappedKey.Description, out global::reWASDConfigJSON_3_0.Direction direction))
											keyboard1.Mouse.Wheel = direction;
									}
								}

								mapping.Macros.Add(keyboard1);
							}
						}
					}
					else if (item.Value.MappedKey is BaseRewasdUserCommand command && userCommands != null)
					{
						long id = GetUserCommandId(ref json, command, true);
						if (id != 0)
						{
							var userCommand = new RewasdJso();
							if (userCommand.UserCommand == null) userCommand.UserCommand = new UserCommand();
							userCommand.UserCommand.Id = id;
							mapping.Macros.Add(userCommand);
						}
					}
				}

				// isChecked limits stick compensation to the first compensation item in a
				// sequence.
				bool isChecked = false;
				for (int i = 0; i < item.Value.MacroSequence.Count; i++)
				{
					// Touch swipe and zoom items store their duration divided by 10, e.g. 250
					// becomes 25. Items with zero duration or a button of the wrong kind are
					// dropped. Here the gamepad id is the item's 0-based index plus one.
					if (item.Value.MacroSequence[i].IsTouchSwipe)
					{
						var touchSwipe = (MacroTouchSwipe) item.Value.MacroSequence[i];
						if (touchSwipe.GamepadButton.IsTouchpadSwipe() && touchSwipe.Duration > 0)
						{
							var globalMacro = new RewasdJso();
							if (globalMacro.Gamepad == null) globalMacro.Gamepad = new Gamepad();
							var button = touchSwipe.GamepadButton;
							globalMacro.Gamepad.Id = touchSwipe.GamepadIndex + 1;
							globalMacro.Gamepad.ButtonId = (int) button;
							uint value = touchSwipe.Duration / 10;
							globalMacro.Gamepad.Value = value;
							string description = XBUtils.GetGamepadButtonDescription(button);
							if (description != "")
								globalMacro.Gamepad.Description = description;
							mapping.Macros.Add(globalMacro);
						}
					}
					
					if (item.Value.MacroSequence[i].IsTouchZoom)
					{
						var touchZoom = (MacroTouchZoom) item.Value.MacroSequence[i];
						if (touchZoom.GamepadButton.IsTouchpadZoom() && touchZoom.Duration > 0)
						{
							var globalMacro = new RewasdJso();
							if (globalMacro.Gamepad == null) globalMacro.Gamepad = new Gamepad();
							var button = touchZoom.GamepadButton;
							globalMacro.Gamepad.Id = touchZoom.GamepadIndex + 1;
							globalMacro.Gamepad.ButtonId = (int) button;
							uint value = touchZoom.Duration / 10;
							globalMacro.Gamepad.Value = value;
							string description = XBUtils.GetGamepadButtonDescription(button);
							if (description != "")
								globalMacro.Gamepad.Description = description;
							mapping.Macros.Add(globalMacro);
						}
					}
					
					if (item.Value.MacroSequence[i].IsGamepadStick)
					{
						var gamepadStick = (MacroGamepadStick) item.Value.MacroSequence[i];
						if (gamepadStick.GamepadButtonDescription.Button.IsAnyStickDirection())
						{
							var globalMacro = new RewasdJso();
							if (globalMacro.Gamepad == null) globalMacro.Gamepad = new Gamepad();
							// A negative deflection flips the stick axis and uses the magnitude.
							// For example, -50 on one direction becomes 50 on the opposite one,
							// written as 32767 * 50 / 100 = 16383 in integer arithmetic. Relative
							// sticks clear the Absolute flag.
							short xy = gamepadStick.DeflectionPercentage;
							var button = gamepadStick.GamepadButtonDescription.Button;
							if (xy < 0)
							{
								xy = Math.Abs(xy);
								button = button.RevertStickAxis();
							}
							globalMacro.Gamepad.Id = gamepadStick.GamepadIndex + 1;
							globalMacro.Gamepad.ButtonId = (int) button;
							globalMacro.Gamepad.Value = 32767 * xy / 100;
							globalMacro.Gamepad.Absolute = true;
							if (gamepadStick.Relative)
								globalMacro.Gamepad.Absolute = false;
							string description = XBUtils.GetGamepadButtonDescription(button);
							if (description != "")
								globalMacro.Gamepad.Description = description;
							mapping.Macros.Add(globalMacro);
						}
					}

					// Compensation is written only for Onetime sequences. Each non-zero axis
					// becomes its own entry, using the right direction for X and the up direction
					// for Y.
					if (item.Value.MacroSequence[i].IsGamepadStickCompensation && item.Value.MacroSequence.MacroSequenceType == MacroSequenceType.Onetime && !isChecked)
					{
						var gamepadStickCompensation = (MacroGamepadStickCompensation) item.Value.MacroSequence[i];

						if (gamepadStickCompensation.LeftStickX != 0)
							mapping.Macros.Add(CreateVirtualStickCompensation(gamepadStickCompensation.GamepadIndex, GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT, gamepadStickCompensation.LeftStickX));
						if (gamepadStickCompensation.LeftStickY != 0)
							mapping.Macros.Add(CreateVirtualStickCompensation(gamepadStickCompensation.GamepadIndex, GamepadButton.BTN_LEFT_THUMBSTICK_UP, gamepadStickCompensation.LeftStickY));
						if (gamepadStickCompensation.RightStickX != 0)
							mapping.Macros.Add(CreateVirtualStickCompensation(gamepadStickCompensation.GamepadIndex, GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT, gamepadStickCompensation.RightStickX));
						if (gamepadStickCompensation.RightStickY != 0)
							mapping.Macros.Add(CreateVirtualStickCompensation(gamepadStickCompensation.GamepadIndex, GamepadButton.BTN_RIGHT_THUMBSTICK_UP, gamepadStickCompensation.RightStickY));

						isChecked = true;
					}

					if (item.Value.MacroSequence[i].IsGamepadBinding)
					{
						var gamepadBinding = (MacroGamepadBinding) item.Value.MacroSequence[i];
						var globalMacro = new RewasdJso();
						if (globalMacro.Gamepad == null) globalMacro.Gamepad = new Gamepad();
						globalMacro.Gamepad.Id = gamepadBinding.GamepadIndex + 1;
						globalMacro.Gamepad.ButtonId = (int) gamepadBinding.GamepadButtonDescription.Button;
						
						string description = XBUtils.GetGamepadButtonDescription(gamepadBinding.GamepadButtonDescription.Button);
						if (description != "")
							globalMacro.Gamepad.Description = description;
						
						
						// Hold-until-release sequences leave Action unset. Otherwise Down,
						// SingleDown and Up map directly, and any other key type also leaves
						// Action unset.
						if (item.Value.MacroSequence.MacroSequenceType != MacroSequenceType.HoldUntilRelease)
						{
							if (gamepadBinding.MacroKeyType == MacroKeyType.Down)
							{
								globalMacro.Gamepad.Action = Action.Down;
							}
							else if (gamepadBinding.MacroKeyType == MacroKeyType.SingleDown)
							{
								globalMacro.Gamepad.Action = Action.SingleDown;
							}
							else if (gamepadBinding.MacroKeyType == MacroKeyType.Up)
							{
								globalMacro.Gamepad.Action = Action.Up;
							}
						}

						// A partial trigger press is scaled to the 0–32768 range, e.g. 50 gives
						// 16384. A full 100 and negative deflections write no value.
						if (gamepadBinding.GamepadButtonDescription.Button.IsAnyTriggerPress() && gamepadBinding.DeflectionPercentage >= 0)
						{
							short deflect = gamepadBinding.DeflectionPercentage;
							if (deflect != 100)
							{
								globalMacro.Gamepad.Value = (32768 * deflect) / 100;
								globalMacro.Gamepad.Absolute = true;
							}
						}

						// DS3 analog buttons scale to 0–255 when not at 100, e.g. 40 gives 255 *
						// 40 / 100 = 102.
						if (gamepadBinding.GamepadButtonDescription.Button.IsDS3AnalogButton() && gamepadBinding.DeflectionPercentage != 100)
						{
							var value = gamepadBinding.DeflectionPercentage;
							globalMacro.Gamepad.Value = (255 * value) / 100;
						}

						mapping.Macros.Add(globalMacro);
					}

					if (item.Value.MacroSequence[i].IsKeyBinding)
					{
						var keyBinding = (MacroKeyBinding) item.Value.MacroSequence[i];
						if (KeyScanCodeV2.IsValid(keyBinding.KeyScanCode))
						{
							uint msSC = (byte)KeyScanCodeV2.GetIndex(keyBinding.KeyScanCode);

							// NoInheritance keys inside a macro produce no entry. Gamepad keys
							// inside a macro target gamepad id 1 rather than an item index.
							if (keyBinding.KeyScanCode != KeyScanCodeV2.NoInheritance)
							{
								if (keyBinding.KeyScanCode.IsGamepadOrGyroTilt)
								{
									GamepadButton gamepadButton = KeyScanCodeV2.FindGamepadButtonByKeyScanCode(keyBinding.KeyScanCode);

									if (gamepadButton != GamepadButton.BTN_EMPTY &&
									    GamepadButtonDescription.FindGamepadButtonDescriptionByGamepadButton(gamepadButton) !=
									    null)
									{
										var globalMacro = new RewasdJso();
										if (globalMacro.Gamepad == null) globalMacro.Gamepad = new Gamepad();
										globalMacro.Gamepad.Id = 1;
										globalMacro.Gamepad.ButtonId = (int) gamepadButton;
										
										if (gamepadButton.IsAnyStickDirection())
										{
											globalMacro.Gamepad.Value = 32767;
											globalMacro.Gamepad.Absolute = true;
										}
								
										if (gamepadButton.IsTouchpadSwipeOrZoom())
											globalMacro.Gamepad.Value = 25;

										string buttonDesription =
											XBUtils.GetGamepadButtonDescription(gamepadButton);
										if (!string.IsNullOrEmpty(buttonDesription))
											globalMacro.Gamepad.Description = buttonDesription;
										
										if (item.Value.MacroSequence.MacroSequenceType != MacroSequenceType.HoldUntilRelease)
										{
											if (keyBinding.MacroKeyType == MacroKeyType.Down)
											{
												globalMacro.Gamepad.Action = Action.Down;
											}
											else if (keyBinding.MacroKeyType == MacroKeyType.SingleDown)
											{
												globalMacro.Gamepad.Action = Action.SingleDown;
											}
											else if (keyBinding.MacroKeyType == MacroKeyType.Up)
											{
												globalMacro.Gamepad.Action = Action.Up;
											}
										}
										
										mapping.Macros.Add(globalMacro);
									}
								}
								
								if (keyBinding.KeyScanCode.IsKeyboard || keyBinding.KeyScanCode.IsMouse)
								{
									var globalMacro = new RewasdJso();
									if (keyBinding.KeyScanCode.IsKeyboard)
									{
										if (globalMacro.Keyboard == null) globalMacro.Keyboard = new MacroKeyboard();
										globalMacro.Keyboard.ButtonId = msSC;

										globalMacro.Keyboard.Description = KeyScanCodeV2.SCAN_CODE_TABLE[(int)msSC].Description;
										if (item.Value.MacroSequence.MacroSequenceType != MacroSequenceType.HoldUntilRelease)
										{
											if (keyBinding.MacroKeyType == MacroKeyType.Down)
											{
												globalMacro.Keyboard.Action = Action.Down;
											}
											else if (keyBinding.MacroKeyType == MacroKeyType.SingleDown)
											{
												globalMacro.Keyboard.Action = Action.SingleDown;
											}
											else if (keyBinding.MacroKeyType == MacroKeyType.Up)
											{
												globalMacro.Keyboard.Action = Action.Up;
											}
										}
									}

									if (keyBinding.KeyScanCode.IsMouse)
									{
										if (globalMacro.Mouse == null) globalMacro.Mouse = new MacroMouse();
										if (keyBinding.KeyScanCode.IsMouseDigital)
										{
											// Same 1-based conversion as above: index 249 is
											// written as mouse button 2.
											globalMacro.Mouse.ButtonId = msSC - 248 + 1;
											if (item.Value.MacroSequence.MacroSequenceType != MacroSequenceType.HoldUntilRelease)
											{
												if (keyBinding.MacroKeyType == MacroKeyType.Down)
												{
													globalMacro.Mouse.Action = Action.Down;
												} else if (keyBinding.MacroKeyType == MacroKeyType.SingleDown)
												{
													globalMacro.Mouse.Action = Action.SingleDown;
												} else if (keyBinding.MacroKeyType == MacroKeyType.Up)
												{
													globalMacro.Mouse.Action = Action.Up;
												}
											}
										}
										if (keyBinding.KeyScanCode.IsMouseDirection &&
										    GetMouseDirection(keyBinding.KeyScanCode.Description,
											    out global::reWASDConfigJSON_3_0.Direction direction))
											globalMacro.Mouse.Direction = direction;
										if (keyBinding.KeyScanCode.IsMouseWheel &&
										    GetMouseWheelDirection(keyBinding.KeyScanCode.Description,
											    out global::reWASDConfigJSON_3_0.Direction
												    wheelDirection))
											globalMacro.Mouse.Wheel = wheelDirection;
									}

									mapping.Macros.Add(globalMacro);
								}
							}
						}
					}

					if (item.Value.MacroSequence[i].IsPause)
					{
						var globalMacro = new RewasdJso();
						if (globalMacro.Pause == null) globalMacro.Pause = new Pause();
						var pause = (MacroPause) item.Value.MacroSequence[i];
						// Zero-length pauses are dropped. A pause that directly follows another
						// pause item is added onto the last Pause entry when that entry is a
						// Pause, so 100 then 50 becomes one pause of 150.
						if (pause.Duration > 0)
						{
							uint num = pause.Duration;
							globalMacro.Pause.Value = num;

							if (i > 0 && item.Value.MacroSequence[i - 1].IsPause && mapping.Macros.Count > 0 && mapping.Macros[mapping.Macros.Count - 1].Pause != null)
							{
								Pause lastMacroPause = mapping.Macros[mapping.Macros.Count - 1].Pause;
								if (lastMacroPause != null)
								{
									uint lastNum = Convert.ToUInt32(lastMacroPause.Value);
									lastNum += num;
									lastMacroPause.Value = lastNum;
								}
							}
							else
							{
								mapping.Macros.Add(globalMacro);
							}
						}
					}

					if (item.Value.MacroSequence[i].IsBreak)
					{
						// In sequence types other than Onetime and HoldUntilRelease, this `break`
						// leaves the for loop, so the break item and every item after it are not
						// written.
						if (item.Value.MacroSequence.MacroSequenceType != MacroSequenceType.Onetime &&
							item.Value.MacroSequence.MacroSequenceType != MacroSequenceType.HoldUntilRelease) break;
						var globalMacro = new RewasdJso();
						if (globalMacro.Break == null) globalMacro.Break = new Break();
						mapping.Macros.Add(globalMacro);
					}

					// A rumble at the first position of the sequence is marked with the Macro
					// flag, while later rumbles are not.
					if ((i == 0 && item.Value.MacroSequence[0].IsRumble) || (i > 0 && item.Value.MacroSequence[i].IsRumble))
					{
						var globalMacro = new RewasdJso();
						if (globalMacro.Rumble == null) globalMacro.Rumble = new Rumble();
						if (i == 0)
							globalMacro.Rumble.Macro = true;
						var macroRumble = (MacroRumble) item.Value.MacroSequence[i];
						if (macroRumble.Duration > 0)
						{
							uint value4 = macroRumble.Duration;
							// Duration is capped at 2550, e.g. 4000 is written as 2550.
							if (value4 > 2550)
								value4 = 2550;
							if (value4 > 0)
								globalMacro.Rumble.Duration = value4;

							// Each trigger and motor amplitude is written only within 1 to 100.
							// Amplitude, Trigger and Motor are created only when a value needs
							// them.
							if (macroRumble.TriggerLeft > 0 && macroRumble.TriggerLeft <= 100)
							{
								if (globalMacro.Rumble.Amplitude == null) globalMacro.Rumble.Amplitude = new Amplitude();
								if (globalMacro.Rumble.Amplitude.Trigger == null)
									globalMacro.Rumble.Amplitude.Trigger = new Trigger();
								globalMacro.Rumble.Amplitude.Trigger.Left = macroRumble.TriggerLeft;
							}

							if (macroRumble.TriggerRight > 0 && macroRumble.TriggerRight <= 100)
							{
								if (globalMacro.Rumble.Amplitude == null) globalMacro.Rumble.Amplitude = new Amplitude();
								if (globalMacro.Rumble.Amplitude.Trigger == null)
									globalMacro.Rumble.Amplitude.Trigger = new Trigger();
								globalMacro.Rumble.Amplitude.Trigger.Right = macroRumble.TriggerRight;
							}

							if (macroRumble.MotorLeft > 0 && macroRumble.MotorLeft <= 100)
							{
								if (globalMacro.Rumble.Amplitude == null) globalMacro.Rumble.Amplitude = new Amplitude();
								if (globalMacro.Rumble.Amplitude.Motor == null)
									globalMacro.Rumble.Amplitude.Motor = new Motor();
								globalMacro.Rumble.Amplitude.Motor.Left = macroRumble.MotorLeft;
							}

							if (macroRumble.MotorRight > 0 && macroRumble.MotorRight <= 100)
							{
								if (globalMacro.Rumble.Amplitude == null) globalMacro.Rumble.Amplitude = new Amplitude();
								if (globalMacro.Rumble.Amplitude.Motor == null)
									globalMacro.Rumble.Amplitude.Motor = new Motor();
								globalMacro.Rumble.Amplitude.Motor.Right = macroRumble.MotorRight;
							}

							mapping.Macros?.Add(globalMacro);
						}
					}
				}

				// An empty macro list is reset to null, and the mapping is still added with its
				// condition and parameters.
				if (mapping.Macros != null && mapping.Macros.Count == 0) mapping.Macros = null;
				mappings.Add(mapping);
			}
		}
		
		#endregion
    }
}
