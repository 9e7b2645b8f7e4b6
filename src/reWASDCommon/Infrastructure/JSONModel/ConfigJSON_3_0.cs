/*
 * Converts between the in-memory controller binding model and the 3.0 JSON configuration object
 * graph. The constructor builds the root JSON object once through JsonCreate. The other helpers
 * are used during reading and writing: checkers compare zone thresholds against fixed constants,
 * converters turn JSON enums and description strings into model enums or key scan codes, and the
 * mapping predicates decide whether a binding has anything worth saving. The zone getters find a
 * named zone in a JSON element and add it when asked. The stick zone readers copy Low, Med and
 * High thresholds from those zones into an analog group.
 */
using JalraLia.NET.Common.Utils;
using Manatee.Json;
using Manatee.Json.Schema;
using Newtonsoft.Json.Serialization;
using reWASDCommon.Infrastructure.KeyBindingsModel;
using reWASDConfigJSON_3_0;
using System;
using System.Runtime.InteropServices;
using System.Windows.Input;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.KeyBindingsModel.ControllerBindings;
using XBEliteWPF.Infrastructure.KeyBindingsModel.Mask;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XB;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XBBindingDirectionalGroups;
using XBEliteWPF.Infrastructure.reWASDMapping;
using XBEliteWPF.Utils.XBUtilModel;
using Action = reWASDConfigJSON_3_0.Action;
using ActivatorType = reWASDCommon.Infrastructure.Enums.ActivatorType;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;

namespace reWASDCommon.Infrastructure.JSONModel
{
	public partial class ConfigJSON_3_0
	{
		/// <summary>
		/// Root JSON object built by the constructor; it stays null if JsonCreate throws there.
		/// </summary>
		private reWASDConfigJSON_3_0.RewasdJson _reWASDconfigJson;
		private JsonSchema _jsonSchema;
		private bool _jsonSchemaInit = false;
		private ObservableDictionary<uint, MaskItemCondition> _maskItemConditionDictionary = new ObservableDictionary<uint, MaskItemCondition>();
		private ObservableDictionary<uint, MaskItemConditionCollection> _maskItemConditionCollectionDictionary = new ObservableDictionary<uint, MaskItemConditionCollection>();

		public ConfigJSON_3_0()
        {
			try
			{
				// Any exception from JsonCreate is traced under ".ctor" and swallowed, so
				// construction still succeeds and later code must cope with a null root object.
				_reWASDconfigJson = JsonCreate();
			}
			catch (Exception exc)
			{
				Tracer.TraceException(exc, ".ctor");
			}
        }

        #region Create default objects

        /// <summary>
        /// Builds a dictionary with one ShiftModificator per index, each given both its owning
        /// dictionary and its own index as key.
        /// </summary>
        private ShiftModificatorDictionary CreateDefaultShiftModificatorsCollection()
		{
			ShiftModificatorDictionary shiftModificators = new ShiftModificatorDictionary();

			// The bound is inclusive, so indices 0 through 19 give 20 entries.
			for (int i = 0; i <= 19; i++)
			{
				shiftModificators.Add(i, new ShiftModificator(shiftModificators, i));
			}

			return shiftModificators;
		}

		#endregion

		#region Checkers

		private bool IsLeftTriggerZonesChanged(MainXBBindingCollection bindings)
		{
			// Returns true as soon as any one of the four values differs from its fixed constant;
			// for example Low = 1000 with the other three unchanged still yields true.
			if (bindings.LeftTrigger.Low != 960 ||
				bindings.LeftTrigger.Med != 11562 ||
				bindings.LeftTrigger.High != 22164 ||
				bindings.LeftTrigger.RightDeadZone != 32768)
			{
				return true;
			}

			return false;
		}

		private bool IsRightTriggerZonesChanged(MainXBBindingCollection bindings)
		{
			// Uses the same four constants as IsLeftTriggerZonesChanged, so changing one method
			// without the other makes the triggers disagree.
			if (bindings.RightTrigger.Low != 960 ||
				bindings.RightTrigger.Med != 11562 ||
				bindings.RightTrigger.High != 22164 ||
				bindings.RightTrigger.RightDeadZone != 32768)
			{
				return true;
			}

			return false;
		}

		private bool IsAnalogButtonZonesChanged(ZoneValues zoneValues)
		{
			// Only three thresholds are compared here; analog buttons have no RightDeadZone check.
			if (zoneValues.Low != 10 ||
				zoneValues.Med != 91 ||
				zoneValues.High != 172)
			{
				return true;
			}

			return false;
		}
		
		#endregion

		private ShiftType ConvertShiftType(ShiftTypeJson shiftType)
        {
            // RadialMenu maps to Overlay rather than to a same-named value; every other input,
            // including any enum value not listed, falls back to Common.
            switch (shiftType)
            {
                case ShiftTypeJson.Unlock:
                    return ShiftType.Unlock;
                case ShiftTypeJson.RadialMenu:
                    return ShiftType.Overlay;
                default:
                    return ShiftType.Common;
            }
        }

		private bool ConvertMouseButtonId(long mouseButtonId, out MouseButton mouse)
		{
			// The out value is preset to Left so it is always assigned; callers must check the
			// return value, because an unknown id such as 0 or 6 also leaves Left.
			mouse = MouseButton.Left;
			switch (mouseButtonId)
			{
				case 1:
					mouse = MouseButton.Left;
					return true;
				case 2:
					mouse = MouseButton.Right;
					return true;
				case 3:
					mouse = MouseButton.Middle;
					return true;
				case 4:
					mouse = MouseButton.XButton1;
					return true;
				case 5:
					mouse = MouseButton.XButton2;
					return true;
			}
			return false;
		}

		private KeyScanCodeV2 FindKeyScanCodeByMouseDirection(reWASDConfigJSON_3_0.Direction mouseDirection)
		{
			// Any direction other than the four listed, including an undefined enum value, maps to
			// NoMap.
			return mouseDirection switch
			{
				reWASDConfigJSON_3_0.Direction.Left => KeyScanCodeV2.MouseXLeft, 
				reWASDConfigJSON_3_0.Direction.Right => KeyScanCodeV2.MouseXRight, 
				reWASDConfigJSON_3_0.Direction.Up => KeyScanCodeV2.MouseYUp, 
				reWASDConfigJSON_3_0.Direction.Down => KeyScanCodeV2.MouseYDown, 
				_ => KeyScanCodeV2.NoMap, 
			};
		}

		private KeyScanCodeV2 FindKeyScanCodeByMouseFlickDirection(reWASDConfigJSON_3_0.Direction mouseDirection)
		{
			// Flicks are horizontal only, so Up and Down give NoMap here even though
			// FindKeyScanCodeByMouseDirection accepts them.
			return mouseDirection switch
			{
				reWASDConfigJSON_3_0.Direction.Left => KeyScanCodeV2.MouseFlickLeft, 
				reWASDConfigJSON_3_0.Direction.Right => KeyScanCodeV2.MouseFlickRight, 
				_ => KeyScanCodeV2.NoMap, 
			};
		}

		private KeyScanCodeV2 FindKeyScanCodeByWheelDirection(reWASDConfigJSON_3_0.Direction wheelDirection)
		{
			return wheelDirection switch
			{
				reWASDConfigJSON_3_0.Direction.Left => KeyScanCodeV2.MouseWheelLeft, 
				reWASDConfigJSON_3_0.Direction.Right => KeyScanCodeV2.MouseWheelRight, 
				reWASDConfigJSON_3_0.Direction.Up => KeyScanCodeV2.MouseWheelUp, 
				reWASDConfigJSON_3_0.Direction.Down => KeyScanCodeV2.MouseWheelDown, 
				_ => KeyScanCodeV2.NoMap, 
			};
		}

		private bool GetMouseDirection(string decription, out reWASDConfigJSON_3_0.Direction direction)
		{
			direction = reWASDConfigJSON_3_0.Direction.Left;
			// Matching is exact and case-sensitive; a null or unknown string reaches default and
			// returns false with direction left as Left. Move and flick strings share a direction,
			// so the caller must pick the matching Find method itself.
			switch (decription)
			{
				case "MOUSE_X_LEFT":
				case "MOUSE_FLICK_LEFT":
					direction = reWASDConfigJSON_3_0.Direction.Left;
					return true;
				case "MOUSE_X_RIGHT":
				case "MOUSE_FLICK_RIGHT":
					direction = reWASDConfigJSON_3_0.Direction.Right;
					return true;
				case "MOUSE_Y_UP":
					direction = reWASDConfigJSON_3_0.Direction.Up;
					return true;
				case "MOUSE_Y_DOWN":
					direction = reWASDConfigJSON_3_0.Direction.Down;
					return true;
				default:
					return false;
			}
		}

		private bool GetMouseWheelDirection(string decription, out reWASDConfigJSON_3_0.Direction direction)
		{
			direction = reWASDConfigJSON_3_0.Direction.Left;
			// Same contract as GetMouseDirection, but only for the four wheel description strings.
			switch (decription)
			{
				case "MOUSE_WHEEL_LEFT":
					direction = reWASDConfigJSON_3_0.Direction.Left;
					return true;
				case "MOUSE_WHEEL_RIGHT":
					direction = reWASDConfigJSON_3_0.Direction.Right;
					return true;
				case "MOUSE_WHEEL_UP":
					direction = reWASDConfigJSON_3_0.Direction.Up;
					return true;
				case "MOUSE_WHEEL_DOWN":
					direction = reWASDConfigJSON_3_0.Direction.Down;
					return true;
				default:
					return false;
			}
		}

		private Mode ConvertMacroSequenceTypeActivator(ActivatorType activatorType, MacroSequenceType macroSequenceType, bool isTurbo, bool isToggle, int repeatCount = 1)
		{
			// Single, Long, Double and Triple activators, and any turbo macro, always map to
			// Onetime here; only Start and Release activators can reach Repeat or Toggle.
			if ((activatorType == ActivatorType.Single ||
				activatorType == ActivatorType.Long ||
				activatorType == ActivatorType.Double ||
				activatorType == ActivatorType.Triple) || isTurbo)
			{
				// Worked case: Long activator with any other arguments returns Onetime here
				// without looking at the sequence type.
				return Mode.Onetime;
			}

			if (activatorType == ActivatorType.Start ||
				activatorType == ActivatorType.Release)
			{
				// Clearing the local copy only affects the checks below; the caller's value is
				// untouched.
				isToggle = false;
			}

			// Worked case: Start activator, Onetime sequence, no turbo, repeatCount 3 gives
			// Repeat; the same with repeatCount 1 gives Onetime.
			if (isTurbo == false &&
				isToggle == false &&
				macroSequenceType == MacroSequenceType.Onetime)
			{
				if (repeatCount > 1)
				{
					return Mode.Repeat;
				}
				else
				{
					return Mode.Onetime;
				}
			}

			if (isToggle)
			{
				return Mode.Toggle;
			}

			return Mode.Onetime;
		}

		private bool ConvertMacroSequenceType(ActivatorType activatorType, MacroSequenceType macroSequenceType, out Mode mode, bool isTurbo, bool isToggle, int repeatCount = 1)
		{
			// Preset so mode is assigned on every path, including the rejections that return
			// false.
			mode = reWASDConfigJSON_3_0.Mode.Onetime;

			// The | operator binds tighter than &&, so this reads as Release && (HoldUntilRelease
			// | isTurbo): a Release activator is rejected when it holds until release or is turbo.
			if (activatorType == ActivatorType.Release &&
				macroSequenceType == MacroSequenceType.HoldUntilRelease |
				isTurbo)
			{
				return false;
			}

			// Toggle combined with a Start or Release activator is rejected, again leaving mode as
			// Onetime.
			if (isToggle)
			{
				if (activatorType == ActivatorType.Start ||
					activatorType == ActivatorType.Release)
				{
					return false;
				}
			}

			if (isTurbo == false && isToggle == false)
            {
				// Sequence types other than the two handled here fall through to the final Onetime
				// assignment.
				switch (macroSequenceType)
				{
					case MacroSequenceType.HoldUntilRelease:
						mode = Mode.HoldUntilRelease;
						return true;
					case MacroSequenceType.Onetime:
						// Worked case: Onetime with repeatCount 2 becomes Repeat; the default
						// repeatCount of 1 stays Onetime.
						if (repeatCount > 1)
						{
							mode = Mode.Repeat;
						}
						else
						{
							mode = Mode.Onetime;
						}
						return true;
				}
			}

			// Turbo is tested before toggle, so when both flags are set the result is Turbo.
			if (isTurbo)
			{
				mode = Mode.Turbo;
				return true;
			}

			if (isToggle)
			{
				mode = Mode.Toggle;
				return true;
			}

			mode = Mode.Onetime;
			return true;
		}

		private bool IsZeroRumbleExist(XBBinding binding)
		{
			bool isIntensityValid = false;
			bool isChannelValid = false;

			// A null binding or a missing single activator counts as no rumble.
			if (binding?.SingleActivator == null)
			{
				return false;
			}

			// Returns true only when rumble is enabled, the duration is between 1 and 2550 and at
			// least one of the four channels is enabled with a speed of 1 to 100. For example,
			// duration 3000 with the left motor at 50 gives false.
			if (binding.SingleActivator.IsRumble &&
				binding.SingleActivator.RumbleDuration > 0)
			{
				uint duration = binding.SingleActivator.RumbleDuration;

				if ((binding.SingleActivator.IsRumbleLeftTrigger &&
					binding.SingleActivator.RumbleLeftTriggerSpeed > 0 &&
					binding.SingleActivator.RumbleLeftTriggerSpeed <= 100) ||
					(binding.SingleActivator.IsRumbleRightTrigger &&
					binding.SingleActivator.RumbleRightTriggerSpeed > 0 &&
					binding.SingleActivator.RumbleRightTriggerSpeed <= 100) ||
					(binding.SingleActivator.IsRumbleLeftMotor &&
					binding.SingleActivator.RumbleLeftMotorSpeed > 0 &&
					binding.SingleActivator.RumbleLeftMotorSpeed <= 100) ||
					(binding.SingleActivator.IsRumbleRightMotor &&
					binding.SingleActivator.RumbleRightMotorSpeed > 0 &&
					binding.SingleActivator.RumbleRightMotorSpeed <= 100))
				{
					if (duration <= 2550)
					{
						isIntensityValid = true;
					}

					if (binding.SingleActivator.IsRumbleLeftTrigger &&
						binding.SingleActivator.RumbleLeftTriggerSpeed > 0 &&
						binding.SingleActivator.RumbleLeftTriggerSpeed <= 100)
					{
						isChannelValid = true;
					}

					if (binding.SingleActivator.IsRumbleRightTrigger &&
						binding.SingleActivator.RumbleRightTriggerSpeed > 0 &&
						binding.SingleActivator.RumbleRightTriggerSpeed <= 100)
					{
						isChannelValid = true;
					}

					if (binding.SingleActivator.IsRumbleLeftMotor &&
						binding.SingleActivator.RumbleLeftMotorSpeed > 0 &&
						binding.SingleActivator.RumbleLeftMotorSpeed <= 100)
					{
						isChannelValid = true;
					}

					if (binding.SingleActivator.IsRumbleRightMotor &&
						binding.SingleActivator.RumbleRightMotorSpeed > 0 &&
						binding.SingleActivator.RumbleRightMotorSpeed <= 100)
					{
						isChannelValid = true;
					}
				}
			}

			if (isIntensityValid && isChannelValid)
			{
				return true;
			}

			return false;
		}
		
		private bool IsComplexMaskMappingExist(XBBinding binding)
		{
			// The null-conditional with == true makes a null binding return false instead of
			// throwing.
			if (binding?.IsAnyActivatorVirtualMappingPresent == true)
			{
				return true;
			}

			return false;
		}

		private bool IsComplexMaskDescriptionExist(XBBinding binding)
		{
			if (binding?.IsAnyActivatorDescriptionPresent == true)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Unlike the Complex checks, this dereferences binding directly, so it must not be null.
		/// </summary>
		private bool IsMappingExist(XBBinding binding, bool checkHardware)
		{
			if (binding.IsAnyActivatorVirtualMappingPresent)
			{
				return true;
			}

			// Remapping to the Unmapped sentinel counts as a mapping, so an explicit unmap is
			// kept.
			if (Equals(binding.RemapedTo, GamepadButtonDescription.Unmapped))
			{
				return true;
			}

			// Hardware remaps count only when checkHardware is set; without it, a plain remap
			// returns false.
			if (checkHardware)
            {
				if (binding.RemapedTo is not null && binding.IsRemaped)
				{
					// A paddle whose remap XBUtils does not count as a real remap is treated as
					// unmapped.
					if (XBUtils.IsPaddle(binding.GamepadButtonDescription) && !XBUtils.IsPaddleRemaped(binding.GamepadButtonDescription, binding.RemapedTo))
                    {
						return false;
                    }
					return true;
				}
			}

			return false;
		}

		private bool IsPeripheralMappingExist(ControllerBinding binding)
		{
			// Peripheral variant: binding and its XBBinding must be non-null, and hardware remaps
			// are never considered here, only virtual mappings and the Unmapped sentinel.
			if (binding.XBBinding.IsAnyActivatorVirtualMappingPresent)
			{
				return true;
			}

			if (Equals(binding.XBBinding.RemapedTo, GamepadButtonDescription.Unmapped))
			{
				return true;
			}

			return false;
		}

		private bool IsPeripheralHWMappingExist(ControllerBinding binding)
		{
			// Only an explicit unmap counts as a peripheral hardware mapping.
			if (Equals(binding.XBBinding.RemapedTo, GamepadButtonDescription.Unmapped))
			{
				return true;
			}

			return false;
		}

		private bool IsHWMappingExist(XBBinding binding)
		{
			// Same hardware test as IsMappingExist with checkHardware set, but without counting
			// virtual mappings.
			if (Equals(binding.RemapedTo, GamepadButtonDescription.Unmapped))
			{
				return true;
			}

			if (binding.RemapedTo is not null && binding.IsRemaped)
			{
				if (XBUtils.IsPaddle(binding.GamepadButtonDescription) && !XBUtils.IsPaddleRemaped(binding.GamepadButtonDescription, binding.RemapedTo))
				{
					return false;
				}
				return true;
			}

			return false;
		}

		private ZoneElement GetTriggerZone(TriggerElement currTrigger, ZoneName eZoneName, bool createIfNotExist = true)
		{
			// A null element or a null Zones list returns null even when creation is requested.
			if (currTrigger?.Zones != null)
			{
				if (!currTrigger.Zones.Exists(x => x.Name == eZoneName))
				{
					if (createIfNotExist)
					{
						// With createIfNotExist the JSON is changed in place, so a reader should
						// pass false to avoid adding empty zones. If names repeat, Find returns
						// the first match.
						currTrigger.Zones.Add(new ZoneElement { Name = eZoneName });
					}
					else
					{
						return null;
					}
				}

				return currTrigger.Zones.Find(x => x.Name == eZoneName);
			}

			return null;
		}

		private ZoneElement GetAnalogButtonZone(AnalogButtonElement currAnalogButton, ZoneName eZoneName, bool createIfNotExist = true)
		{
			// Same find-or-append rule as GetTriggerZone, applied to an analog button element.
			if (currAnalogButton?.Zones != null)
			{
				if (!currAnalogButton.Zones.Exists(x => x.Name == eZoneName))
				{
					if (createIfNotExist)
					{
						currAnalogButton.Zones.Add(new ZoneElement { Name = eZoneName });
					}
					else
					{
						return null;
					}
				}

				return currAnalogButton.Zones.Find(x => x.Name == eZoneName);
			}

			return null;
		}

		private ZoneElement GetStickZone(StickElement currStick, ZoneName eZoneName, bool createIfNotExist = true)
		{
			// Same find-or-append rule, applied to a StickElement.
			if (currStick?.Zones != null)
			{
				if (!currStick.Zones.Exists(x => x.Name == eZoneName))
				{
					if (createIfNotExist)
					{
						currStick.Zones.Add(new ZoneElement { Name = eZoneName });
					}
					else
					{
						return null;
					}
				}

				return currStick.Zones.Find(x => x.Name == eZoneName);
			}

			return null;
		}

		private ZoneElement GetStickZone(StickClass currStick, ZoneName eZoneName, bool createIfNotExist = true)
		{
			// Overload of the same rule for StickClass, which has its own Zones list.
			if (currStick?.Zones != null)
			{
				if (!currStick.Zones.Exists(x => x.Name == eZoneName))
				{
					if (createIfNotExist)
					{
						currStick.Zones.Add(new ZoneElement { Name = eZoneName });
					}
					else
					{
						return null;
					}
				}

				return currStick.Zones.Find(x => x.Name == eZoneName);
			}

			return null;
		}

		private void GetAnalogGroupZones(byte deviceIndex, ref RewasdJson json, StickEnum stickType, BaseDirectionalAnalogGroup analogGroup)
		{
			// Does nothing when the stick is not found, so the group keeps the values it already
			// had.
			var currStick = GetStickHardware(deviceIndex, ref json, stickType, false, 1, false);
			if (currStick != null)
			{
				// Passing false keeps reading from adding empty zones to the JSON.
				var zone = GetStickZone(currStick, ZoneName.Low, false);
				long val;
				if (zone?.X != null)
				{
					val = zone.X.Value;
					// The cast to ushort keeps only the low 16 bits, so for example 70000 becomes
					// 4464.
					analogGroup.XLow = (ushort)(val);
				}

				if (zone?.Y != null)
				{
					val = zone.Y.Value;

					// A stored Y value only applies when the group allows its zone shape to
					// change; it then switches the group to elliptic zoning. Worked case: Low X =
					// 5000 and Y = 7000 with shape change allowed gives XLow 5000, YLow 7000 and
					// elliptic zoning on; when not allowed, YLow becomes 5000.
					if (analogGroup.IsZonesShapeChangeAllowed == true)
					{
						if (analogGroup.IsEllipticZoning == false)
						{
							analogGroup.IsEllipticZoning = true;
							analogGroup.IsRadialZoning = false;
						}

						analogGroup.YLow = (ushort)(val);
					}
					else
					{
						analogGroup.YLow = analogGroup.XLow;
					}
				}
				else
				{
					// When Y is missing, Y mirrors X, which may be the earlier XLow if X was also
					// missing.
					analogGroup.YLow = analogGroup.XLow;
				}

				// The Med and High zones follow exactly the same X, Y and mirroring rules as Low.
				var zone2 = GetStickZone(currStick, ZoneName.Med, false);
				if (zone2?.X != null)
				{
					val = zone2.X.Value;
					analogGroup.XMed = (ushort)(val);
				}

				if (zone2?.Y != null)
				{
					val = zone2.Y.Value;

					if (analogGroup.IsZonesShapeChangeAllowed == true)
					{
						if (analogGroup.IsEllipticZoning == false)
						{
							analogGroup.IsEllipticZoning = true;
							analogGroup.IsRadialZoning = false;
						}

						analogGroup.YMed = (ushort)(val);
					}
					else
					{
						analogGroup.YMed = analogGroup.XMed;
					}
				}
				else
				{
					analogGroup.YMed = analogGroup.XMed;
				}

				var zone3 = GetStickZone(currStick, ZoneName.High, false);
				if (zone3?.X != null)
				{
					val = zone3.X.Value;
					analogGroup.XHigh = (ushort)(val);
				}

				if (zone3?.Y != null)
				{
					val = zone3.Y.Value;

					if (analogGroup.IsZonesShapeChangeAllowed == true)
					{
						if (analogGroup.IsEllipticZoning == false)
						{
							analogGroup.IsEllipticZoning = true;
							analogGroup.IsRadialZoning = false;
						}

						analogGroup.YHigh = (ushort)(val);
					}
					else
					{
						analogGroup.YHigh = analogGroup.XHigh;
					}
				}
				else
				{
					analogGroup.YHigh = analogGroup.XHigh;
				}
			}
		}

		private void GetStickClassZones(BaseDirectionalAnalogGroup analogGroup, ref reWASDConfigJSON_3_0.StickClass stickClass)
		{
			// Same logic as GetAnalogGroupZones, but the StickClass is passed in instead of looked
			// up; the ref parameter is never reassigned here.
			if (stickClass != null)
			{
				var zone = GetStickZone(stickClass, ZoneName.Low, false);
				long val;
				if (zone?.X != null)
				{
					val = zone.X.Value;
					analogGroup.XLow = (ushort)(val);
				}

				if (zone?.Y != null)
				{
					val = zone.Y.Value;

					if (analogGroup.IsZonesShapeChangeAllowed == true)
					{
						if (analogGroup.IsEllipticZoning == false)
						{
							analogGroup.IsEllipticZoning = true;
							analogGroup.IsRadialZoning = false;
						}

						analogGroup.YLow = (ushort)(val);
					}
					else
					{
						analogGroup.YLow = analogGroup.XLow;
					}
				}
				else
				{
					analogGroup.YLow = analogGroup.XLow;
				}

				var zone2 = GetStickZone(stickClass, ZoneName.Med, false);
				if (zone2?.X != null)
				{
					val = zone2.X.Value;
					analogGroup.XMed = (ushort)(val);
				}

				if (zone2?.Y != null)
				{
					val = zone2.Y.Value;

					if (analogGroup.IsZonesShapeChangeAllowed == true)
					{
						if (analogGroup.IsEllipticZoning == false)
						{
							analogGroup.IsEllipticZoning = true;
							analogGroup.IsRadialZoning = false;
						}

						analogGroup.YMed = (ushort)(val);
					}
					else
					{
						analogGroup.YMed = analogGroup.XMed;
					}
				}
				else
				{
					analogGroup.YMed = analogGroup.XMed;
				}

				var zone3 = GetStickZone(stickClass, ZoneName.High, false);
				if (zone3?.X != null)
				{
					val = zone3.X.Value;
					analogGroup.XHigh = (ushort)(val);
				}

				if (zone3?.Y != null)
				{
					val = zone3.Y.Value;

					if (analogGroup.IsZonesShapeChangeAllowed == true)
					{
						if (analogGroup.IsEllipticZoning == false)
						{
							analogGroup.IsEllipticZoning = true;
							analogGroup.IsRadialZoning = false;
						}

						analogGroup.YHigh = (ushort)(val);
					}
					else
					{
						analogGroup.YHigh = analogGroup.XHigh;
					}
				}
				else
				{
					analogGroup.YHigh = analogGroup.XHigh;
				}
			}
		}

		private bool IsHardwareRemap(GamepadButtonDescription curButtonDescription, GamepadButtonDescription remappedToButtonDescription)
        {
			// Identical descriptions are not a hardware remap; a different one is, except for a
			// paddle whose remap XBUtils does not recognise.
			if (!Equals(curButtonDescription, remappedToButtonDescription))
			{
				if (XBUtils.IsPaddle(curButtonDescription) && !XBUtils.IsPaddleRemaped(curButtonDescription, remappedToButtonDescription))
				{
					return false;
				}
				return true;
			}

			return false;
        }

		private GamepadButtonDescription ReadButtonHardwareRemap(GamepadButtonDescription currDescr, reWASDConfigJSON_3_0.Mapping currButton)
        {
			GamepadButtonDescription result = currDescr;
			long? val;
			// val holds the condition's button id. If any link in the chain is null, val is null
			// and the lifted comparison is false, so currDescr is returned unchanged.
			if ((val = currButton?.Condition?.Hardware?.ButtonId) == (int)currDescr.Button)
			{
				// An Unmap entry wins over any ButtonId in the same hardware block.
				if (currButton.Hardware?.Unmap != null)
				{
					result = GamepadButtonDescription.Unmapped;
				}
				else if ((val = currButton.Hardware?.ButtonId).HasValue)
				{
					long remapButtonId = (long)val;
					// When no description has that button number, Array.Find returns the type's
					// default value.
					result = Array.Find(GamepadButtonDescription.GAMEPAD_BUTTON_DESCRIPTIONS, (GamepadButtonDescription item) => (int)item.Button == remapButtonId);
				}
			}
			return result;
		}

		private bool IsRepeatMacroSequenceType(string xmlMacroSequenceType)
		{
			// Exact, case-sensitive comparison; null or "Repeat" returns false.
			if (xmlMacroSequenceType == "repeat")
			{
				return true;
			}

			return false;
		}

		private bool IsToggleMacroSequenceType(string xmlMacroSequenceType)
		{
			// Same exact-match rule as IsRepeatMacroSequenceType, for "toggle".
			if (xmlMacroSequenceType == "toggle")
			{
				return true;
			}

			return false;
		}

		private bool IsTurboMacroSequenceType(string xmlMacroSequenceType)
		{
			// Same exact-match rule, for "turbo".
			if (xmlMacroSequenceType == "turbo")
			{
				return true;
			}

			return false;
		}

		private MacroKeyType ConvertActivatorKeyAction(Action? action, MacroSequenceType macroSequenceType)
		{
			if (action == null)
			{
				// A missing action means a plain press only for hold-until-release sequences; for
				// any other sequence type it is invalid.
				if (macroSequenceType == MacroSequenceType.HoldUntilRelease)
				{
					return MacroKeyType.Down;
				}
				else
				{
					return MacroKeyType.InvalidType;
				}

			}

			if (action != null)
			{
				// Enum values other than Down, Up and SingleDown fall out of the switch to
				// InvalidType.
				switch (action)
				{
					case Action.Down:
						return MacroKeyType.Down;
					case Action.Up:
						return MacroKeyType.Up;
					case Action.SingleDown:
						return MacroKeyType.SingleDown;
				}
			}

			return MacroKeyType.InvalidType;
		}
	}
}
