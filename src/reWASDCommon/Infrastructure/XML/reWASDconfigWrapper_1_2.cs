/*
 * Reads a version 1.2 reWASD XML configuration, already deserialized into the rewasd model, into a
 * MainXBBindingCollection. The public entry points load or deserialize the XML and hand the model
 * to ReadBindingsFromFileInternal. That method fills stick and trigger sensitivities, mouse
 * settings, process names and text metadata, then builds an 18-slot thresholds array through
 * GetStickZones, GetTriggerZones and a validation loop. It calls ReadBaseGamepadBindingCollection
 * for the main node and for each shift node to build per-button key, remap and rumble bindings,
 * and stick curves. Last, it brings shift layers in line with the main stick swaps and inversions
 * and copies the thresholds into the bindings. The returned flag reports whether anything read
 * differs from the built-in defaults.
 */
using System;
using System.Collections.Generic;
using JalraLia.NET.Common.Utils;
using System.Xml;
using reWASDConfigXML_1_2;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.KeyBindingsModel.ActivatorXB;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XB;
using XBEliteWPF.Infrastructure.reWASDMapping;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtilModel;
using XBEliteWPF.Utils.Wrappers;
using reWASDCommon.Infrastructure.Enums;
using BelsaZo;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using MacroBinding = XBEliteWPF.Infrastructure.KeyBindingsModel.MacroBinding;

namespace reWASDCommon.Infrastructure.XML
{
	/// <summary>
	/// The read methods work only on locals and on the caller's binding collection. The threshold
	/// table is never modified, and the model built in the constructor is not touched by the reads.
	/// </summary>
	public class reWASDconfigWrapper_1_2
	{
		#region ThresholdConstants

		/// <summary>
		/// Each entry gives a base index into the 18-slot thresholds array, the largest value
		/// accepted for that group, and the tag that the zone loop in ReadBindingsFromFileInternal
		/// switches on. The stick groups accept up to 32768 and the trigger groups up to 1023. The
		/// stick Y thresholds sit 12 slots after the X base of each entry.
		/// </summary>
		private THRESHOLD_DESCRIPTION[] THRESHOLD_DESCRIPTIONS = new[]
		{
			new THRESHOLD_DESCRIPTION(0, 32768, "LeftStickZones"),
			new THRESHOLD_DESCRIPTION(3, 32768, "RightStickZones"),
			new THRESHOLD_DESCRIPTION(6, 1023, "LeftTriggerZones"),
			new THRESHOLD_DESCRIPTION(9, 1023, "RightTriggerZones")
		};

		#endregion

		/// <summary>
		/// Builds a fresh rewasd model stamped as version 1.2, with mouse values matching the
		/// defaults that ReadBindingsFromFileInternal applies when a file omits them.
		/// </summary>
		public reWASDconfigWrapper_1_2()
		{
			// The local array uses the same 18-slot layout and default values that the
			// Is*ZonesChanged checks compare against.
			ushort[] serviceDefaultThresholds = GeneratorUtils.CreateInitializedArray<ushort>(18);
			
			_reWASDconfig = new rewasd();
			// The version is a decimal literal, so it is stored exactly as 1.2 rather than as a
			// binary floating-point approximation.
			_reWASDconfig.version = 1.2M;
			// The model keeps these settings as strings, so the numeric defaults are converted
			// with ToString before they are stored.
			_reWASDconfig.config.mouse_sensitivity.value = ((ushort)4).ToString();
			_reWASDconfig.config.mouse_deflection.value = ((ushort)8).ToString();
			_reWASDconfig.config.mouse_acceleration.value = ((ushort)8).ToString();
			_reWASDconfig.config.wheel_deflection.value = ((ushort)13).ToString();

			// Slots 0-2 hold left stick X low/med/high and slots 3-5 hold right stick X. Slots 6-8
			// and 9-11 hold left and right trigger, and slots 12-17 hold the Y counterparts of the
			// two sticks, as the final copy into the bindings shows.
			serviceDefaultThresholds[0] = 7849;
			serviceDefaultThresholds[1] = 16155;
			serviceDefaultThresholds[2] = 24461;
			
			serviceDefaultThresholds[3] = 8689;
			serviceDefaultThresholds[4] = 16715;
			serviceDefaultThresholds[5] = 24741;
			
			serviceDefaultThresholds[6] = 30;
			serviceDefaultThresholds[7] = 361;
			serviceDefaultThresholds[8] = 692;

			serviceDefaultThresholds[9] = 30;
			serviceDefaultThresholds[10] = 361;
			serviceDefaultThresholds[11] = 692;

			serviceDefaultThresholds[12] = 7849;
			serviceDefaultThresholds[13] = 16155;
			serviceDefaultThresholds[14] = 24461;

			serviceDefaultThresholds[15] = 8689;
			serviceDefaultThresholds[16] = 16715;
			serviceDefaultThresholds[17] = 24741;
		}

		/// <summary>
		/// Creates five entries keyed 0 through 4, each holding a back-reference to the dictionary
		/// and its own number. The shift loop in ReadBindingsFromFileInternal addresses keys 1 to
		/// 4.
		/// </summary>
		private ShiftModificatorDictionary CreateDefaultShiftModificatorsCollection()
		{
			var defaultShiftModificators = new ShiftModificatorDictionary();
			for (int i = 0; i <= 4; i++)
			{
				var shiftModificator = new ShiftModificator(defaultShiftModificators, i);
				
				defaultShiftModificators.Add(i, shiftModificator);
			}

			return defaultShiftModificators;
		}

		/// <summary>
		/// A stick counts as radial when each Y threshold equals its X threshold. For example,
		/// low/med/high of 7849/16155/24461 on both axes is radial, while any mismatch makes the
		/// caller switch to elliptic zoning.
		/// </summary>
		private bool IsLeftStickZonesRadial(ref ushort[] thresholds)
		{
			if (thresholds[0] == thresholds[12] && thresholds[1] == thresholds[13] && thresholds[2] == thresholds[14])
				return true;
			else
				return false;
		}
		/// <summary>
		/// Applies the same test as the left stick to the right stick, comparing X slots 3-5
		/// against Y slots 15-17.
		/// </summary>
		private bool IsRightStickZonesRadial(ref ushort[] thresholds)
		{
			if (thresholds[3] == thresholds[15] && thresholds[4] == thresholds[16] && thresholds[5] == thresholds[17])
				return true;
			else
				return false;
		}

		/// <summary>
		/// Reports a change when any X or Y slot of the left stick differs from the default
		/// 7849/16155/24461.
		/// </summary>
		private bool IsLeftStickZonesChanged(ushort[] thresholds)
		{
			if (thresholds[0] != 7849)
				return true;
			if (thresholds[1] != 16155)
				return true;
			if (thresholds[2] != 24461)
				return true;
			if (thresholds[12] != 7849)
				return true;
			if (thresholds[13] != 16155)
				return true;
			if (thresholds[14] != 24461)
				return true;

			return false;
		}
		/// <summary>
		/// Compares right stick slots 3-5 and 15-17 against the default 8689/16715/24741 values.
		/// </summary>
		private bool IsRightStickZonesChanged(ushort[] thresholds)
		{
			if (thresholds[3] != 8689)
				return true;
			if (thresholds[4] != 16715)
				return true;
			if (thresholds[5] != 24741)
				return true;
			if (thresholds[15] != 8689)
				return true;
			if (thresholds[16] != 16715)
				return true;
			if (thresholds[17] != 24741)
				return true;

			return false;
		}
		
		/// <summary>
		/// Both trigger checks compare against the same 30/361/692 defaults. They run before
		/// ConvertTriggerThresholdsToNewRange, so they see the values in the file's own range.
		/// </summary>
		private bool IsLeftTriggerZonesChanged(ushort[] thresholds)
		{
			if (thresholds[6] != 30)
				return true;
			if (thresholds[7] != 361)
				return true;
			if (thresholds[8] != 692)
				return true;

			return false;
		}

		private bool IsRightTriggerZonesChanged(ushort[] thresholds)
		{
			if (thresholds[9] != 30)
				return true;
			if (thresholds[10] != 361)
				return true;
			if (thresholds[11] != 692)
				return true;

			return false;
		}
		
		/// <summary>
		/// Turns the enum value into its identical text form, so it can be compared with a stick
		/// axis's mapping.hardware.id string. Any value not listed gives an empty string.
		/// </summary>
		private string GetStickAxisMappingHardwareIdString (stickAxisMappingHardwareIdList stickAxisMappingId)
		{
			switch (stickAxisMappingId)
			{
				case stickAxisMappingHardwareIdList.stick_left_x:
					return "stick_left_x";
				case stickAxisMappingHardwareIdList.stick_right_x:
					return "stick_right_x";
				case stickAxisMappingHardwareIdList.stick_left_y:
					return "stick_left_y";
				case stickAxisMappingHardwareIdList.stick_right_y:
					return "stick_right_y";
				case stickAxisMappingHardwareIdList.stick_left_invert_x:
					return "stick_left_invert_x";
				case stickAxisMappingHardwareIdList.stick_right_invert_x:
					return "stick_right_invert_x";
				case stickAxisMappingHardwareIdList.stick_left_invert_y:
					return "stick_left_invert_y";
				case stickAxisMappingHardwareIdList.stick_right_invert_y:
					return "stick_right_invert_y";
				default:
					return "";
			}
		}

		/// <summary>
		/// Fills the ref outputs only when the rumble element has a duration and at least one
		/// amplitude. Otherwise the caller's zero defaults and isRumble = false stay in place.
		/// Amplitudes that are missing for a motor leave that output at zero.
		/// </summary>
		private void ReadButtonRumble(button buttomItem, ref bool isRumble,
			ref ushort rumbleDuration, ref ushort rumbleLeftMotorSpeed, ref ushort rumbleRightMotorSpeed,
			ref ushort rumbleLeftTriggerSpeed, ref ushort rumbleRightTriggerSpeed)
		{
			if (buttomItem.rumble?.duration != null)
			{
				if (buttomItem.rumble?.amplitude?.Count > 0)
				{
					isRumble = true;
					// Convert.ToUInt16 throws on non-numeric text or on values above 65535, and
					// the exception propagates to the caller of the read.
					rumbleDuration = Convert.ToUInt16(buttomItem.rumble.duration.value);
					// A zero duration turns rumble off, but the amplitudes are still read and
					// clamped below.
					if (rumbleDuration == 0)
						isRumble = false;
					// The duration is capped at 255 before the caller multiplies it by 10. For
					// example, a file value of 400 becomes 255, and then 2550.
					if (rumbleDuration > 255)
						rumbleDuration = 255;
					var rumbleAmplitude = GetRumbleAmplitude(buttomItem, rumbleAmplitudeName.motor_left);
					if (rumbleAmplitude != null)
					{
						rumbleLeftMotorSpeed = Convert.ToUInt16(rumbleAmplitude.value);
						if (rumbleLeftMotorSpeed > 100)
							rumbleLeftMotorSpeed = 100;
					}
					
					rumbleAmplitude = GetRumbleAmplitude(buttomItem, rumbleAmplitudeName.motor_right);
					if (rumbleAmplitude != null)
					{
						rumbleRightMotorSpeed = Convert.ToUInt16(rumbleAmplitude.value);
						if (rumbleRightMotorSpeed > 100)
							rumbleRightMotorSpeed = 100;
					}
					
					rumbleAmplitude = GetRumbleAmplitude(buttomItem, rumbleAmplitudeName.trigger_left);
					if (rumbleAmplitude != null)
					{
						rumbleLeftTriggerSpeed = Convert.ToUInt16(rumbleAmplitude.value);
						if (rumbleLeftTriggerSpeed > 100)
							rumbleLeftTriggerSpeed = 100;
					}
					
					rumbleAmplitude = GetRumbleAmplitude(buttomItem, rumbleAmplitudeName.trigger_right);
					if (rumbleAmplitude != null)
					{
						rumbleRightTriggerSpeed = Convert.ToUInt16(rumbleAmplitude.value);
						if (rumbleRightTriggerSpeed > 100)
							rumbleRightTriggerSpeed = 100;
					}
					
					// Rumble with every amplitude at zero is treated as no rumble, even when the
					// duration is non-zero.
					if (rumbleLeftTriggerSpeed == 0 && rumbleRightTriggerSpeed == 0 && rumbleLeftMotorSpeed == 0 && rumbleRightMotorSpeed == 0)
						isRumble = false;
				}
			}
		}

		/// <summary>
		/// Builds a four-point horizontal and vertical response curve from curve points keyed by id
		/// "1" to "4". Each point's travel and value strings go into TravelDistance and NewValue of
		/// the matching slot.
		/// </summary>
		private JALRALIA_GAMEPAD_STICK_DEFLECTION GetStickDeflection(stick currStick)
		{
			var stickDeflection = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
			// With no points on either axis, a fixed two-segment default is used for both axes.
			// Slots 0-1 get travel 8190/value 8195, and slots 2-3 get 24575/24575.
			if (currStick.curves.horizontal.Count == 0 && currStick.curves.vertical.Count == 0)
			{
				stickDeflection.HorizontalPoint[0].TravelDistance = 8190;
				stickDeflection.HorizontalPoint[0].NewValue = 8195;
				stickDeflection.HorizontalPoint[1] = stickDeflection.HorizontalPoint[0];
				stickDeflection.HorizontalPoint[2].TravelDistance = 24575;
				stickDeflection.HorizontalPoint[2].NewValue = 24575;
				stickDeflection.HorizontalPoint[3] = stickDeflection.HorizontalPoint[2];

				stickDeflection.VerticalPoint[0] = stickDeflection.HorizontalPoint[0];
				stickDeflection.VerticalPoint[1] = stickDeflection.HorizontalPoint[1];
				stickDeflection.VerticalPoint[2] = stickDeflection.HorizontalPoint[2];
				stickDeflection.VerticalPoint[3] = stickDeflection.HorizontalPoint[3];
				
				return stickDeflection;
			}

			if (currStick.curves.horizontal.Exists(x => x.id == "1"))
			{
				var point = currStick.curves.horizontal.Find(x => x.id == "1");
				stickDeflection.HorizontalPoint[0].TravelDistance = Convert.ToUInt16(point.travel);
				stickDeflection.HorizontalPoint[0].NewValue = Convert.ToUInt16(point.value);
			}

			// When point "2" exists without "3", the file is treated as a three-point curve. Slot
			// 1 repeats slot 0 and point "2" lands in slot 2. For example, ids 1, 2 and 4 give
			// slots [p1, p1, p2, p4].
			if (currStick.curves.horizontal.Exists(x => x.id == "2"))
			{
				if (!currStick.curves.horizontal.Exists(x => x.id == "3"))
				{
					stickDeflection.HorizontalPoint[1] = stickDeflection.HorizontalPoint[0];
					var point = currStick.curves.horizontal.Find(x => x.id == "2");
					stickDeflection.HorizontalPoint[2].TravelDistance = Convert.ToUInt16(point.travel);
					stickDeflection.HorizontalPoint[2].NewValue = Convert.ToUInt16(point.value);
				}
				else
				{
					var point = currStick.curves.horizontal.Find(x => x.id == "2");
					stickDeflection.HorizontalPoint[1].TravelDistance = Convert.ToUInt16(point.travel);
					stickDeflection.HorizontalPoint[1].NewValue = Convert.ToUInt16(point.value);
				}
			}

			if (currStick.curves.horizontal.Exists(x => x.id == "3"))
			{
				var point = currStick.curves.horizontal.Find(x => x.id == "3");
				stickDeflection.HorizontalPoint[2].TravelDistance = Convert.ToUInt16(point.travel);
				stickDeflection.HorizontalPoint[2].NewValue = Convert.ToUInt16(point.value);
			}

			// Slot 3 first takes slot 2 and is replaced only when point "4" exists, so a curve
			// without a fourth point ends flat at its last point.
			stickDeflection.HorizontalPoint[3] = stickDeflection.HorizontalPoint[2];

			if (currStick.curves.horizontal.Exists(x => x.id == "4"))
			{
				var point = currStick.curves.horizontal.Find(x => x.id == "4");
				stickDeflection.HorizontalPoint[3].TravelDistance = Convert.ToUInt16(point.travel);
				stickDeflection.HorizontalPoint[3].NewValue = Convert.ToUInt16(point.value);
			}

			// The vertical curve repeats the same slot rules as the horizontal one, independently,
			// so the two axes may have different numbers of points.
			if (currStick.curves.vertical.Exists(x => x.id == "1"))
			{
				var point = currStick.curves.vertical.Find(x => x.id == "1");
				stickDeflection.VerticalPoint[0].TravelDistance = Convert.ToUInt16(point.travel);
				stickDeflection.VerticalPoint[0].NewValue = Convert.ToUInt16(point.value);
			}

			if (currStick.curves.vertical.Exists(x => x.id == "2"))
			{
				if (!currStick.curves.vertical.Exists(x => x.id == "3"))
				{
					stickDeflection.VerticalPoint[1] = stickDeflection.VerticalPoint[0];
					var point = currStick.curves.vertical.Find(x => x.id == "2");
					stickDeflection.VerticalPoint[2].TravelDistance = Convert.ToUInt16(point.travel);
					stickDeflection.VerticalPoint[2].NewValue = Convert.ToUInt16(point.value);
				}
				else
				{
					var point = currStick.curves.vertical.Find(x => x.id == "2");
					stickDeflection.VerticalPoint[1].TravelDistance = Convert.ToUInt16(point.travel);
					stickDeflection.VerticalPoint[1].NewValue = Convert.ToUInt16(point.value);
				}
			}

			if (currStick.curves.vertical.Exists(x => x.id == "3"))
			{
				var point = currStick.curves.vertical.Find(x => x.id == "3");
				stickDeflection.VerticalPoint[2].TravelDistance = Convert.ToUInt16(point.travel);
				stickDeflection.VerticalPoint[2].NewValue = Convert.ToUInt16(point.value);
			}

			stickDeflection.VerticalPoint[3] = stickDeflection.VerticalPoint[2];

			if (currStick.curves.vertical.Exists(x => x.id == "4"))
			{
				var point = currStick.curves.vertical.Find(x => x.id == "4");
				stickDeflection.VerticalPoint[3].TravelDistance = Convert.ToUInt16(point.travel);
				stickDeflection.VerticalPoint[3].NewValue = Convert.ToUInt16(point.value);
			}

			return stickDeflection;
		}

		/// <summary>
		/// Writes the raw low/med/high zone values of each stick into the thresholds slots without
		/// range checks. A missing X value leaves its slot unchanged. A missing Y value copies the
		/// X slot, so an axis with no Y data reads as radial.
		/// </summary>
		private void GetStickZones(common currNode, ref ushort[] thresholds)
		{
			var currStickLeft = GetStick(currNode, stickName.left, false);
			if (currStickLeft != null)
			{
				var currZoneLow = GetStickZone(currStickLeft, zoneName.low, false);
				
				if (!string.IsNullOrEmpty(currZoneLow?.value))
				{
					thresholds[0] = Convert.ToUInt16(currZoneLow.value);
				}

				// The Y fallback reads the X slot after it was written, so it takes the file's X
				// value when present and otherwise whatever the slot held before.
				if (!string.IsNullOrEmpty(currZoneLow?.y_value))
				{
					thresholds[12] = Convert.ToUInt16(currZoneLow.y_value);
				}
				else
				{
					thresholds[12] = thresholds[0];
				}

				var currZoneMed = GetStickZone(currStickLeft, zoneName.med, false);
				
				if (!string.IsNullOrEmpty(currZoneMed?.value))
				{
					thresholds[1] = Convert.ToUInt16(currZoneMed.value);
				}

				if (!string.IsNullOrEmpty(currZoneMed?.y_value))
				{
					thresholds[13] = Convert.ToUInt16(currZoneMed.y_value);
				}
				else
				{
					thresholds[13] = thresholds[1];
				}

				var currZoneHigh = GetStickZone(currStickLeft, zoneName.high, false);
				
				if (!string.IsNullOrEmpty(currZoneHigh?.value))
				{
					thresholds[2] = Convert.ToUInt16(currZoneHigh.value);
				}

				if (!string.IsNullOrEmpty(currZoneHigh?.y_value))
				{
					thresholds[14] = Convert.ToUInt16(currZoneHigh.y_value);
				}
				else
				{
					thresholds[14] = thresholds[2];
				}
			}

			var currStickRight = GetStick(currNode, stickName.right, false);
			if (currStickRight != null)
			{
				var currZoneLow = GetStickZone(currStickRight, zoneName.low, false);
				
				if (!string.IsNullOrEmpty(currZoneLow?.value))
				{
					thresholds[3] = Convert.ToUInt16(currZoneLow.value);
				}

				if (!string.IsNullOrEmpty(currZoneLow?.y_value))
				{
					thresholds[15] = Convert.ToUInt16(currZoneLow.y_value);
				}
				else
				{
					thresholds[15] = thresholds[3];
				}

				var currZoneMed = GetStickZone(currStickRight, zoneName.med, false);
				
				if (!string.IsNullOrEmpty(currZoneMed?.value))
				{
					thresholds[4] = Convert.ToUInt16(currZoneMed.value);
				}

				if (!string.IsNullOrEmpty(currZoneMed?.y_value))
				{
					thresholds[16] = Convert.ToUInt16(currZoneMed.y_value);
				}
				else
				{
					thresholds[16] = thresholds[4];
				}

				var currZoneHigh = GetStickZone(currStickRight, zoneName.high, false);
				
				if (!string.IsNullOrEmpty(currZoneHigh?.value))
				{
					thresholds[5] = Convert.ToUInt16(currZoneHigh.value);
				}

				if (!string.IsNullOrEmpty(currZoneHigh?.y_value))
				{
					thresholds[17] = Convert.ToUInt16(currZoneHigh.y_value);
				}
				else
				{
					thresholds[17] = thresholds[5];
				}
			}
		}

		/// <summary>
		/// Triggers have no Y values, so only slots 6-11 are written. A missing zone keeps that
		/// slot's prior value, which is zero in the fresh array built by
		/// ReadBindingsFromFileInternal.
		/// </summary>
		private void GetTriggerZones(common currNode, ref ushort[] thresholds)
		{
			var currTriggerLeft = GetTrigger(currNode, triggerName.left, false);
			if (currTriggerLeft != null)
			{
				var currZoneLow = GetTriggerZone(currTriggerLeft, zoneName.low, false);
				if (!string.IsNullOrEmpty(currZoneLow?.value))
				{
					thresholds[6] = Convert.ToUInt16(currZoneLow.value);
				}

				var currZoneMed = GetTriggerZone(currTriggerLeft, zoneName.med, false);
				if (!string.IsNullOrEmpty(currZoneMed?.value))
				{
					thresholds[7] = Convert.ToUInt16(currZoneMed.value);
				}

				var currZoneHigh = GetTriggerZone(currTriggerLeft, zoneName.high, false);
				if (!string.IsNullOrEmpty(currZoneHigh?.value))
				{
					thresholds[8] = Convert.ToUInt16(currZoneHigh.value);
				}
			}
			var currTriggerRight = GetTrigger(currNode, triggerName.right, false);
			if (currTriggerRight != null)
			{
				var currZoneLow = GetTriggerZone(currTriggerRight, zoneName.low, false);
				if (!string.IsNullOrEmpty(currZoneLow?.value))
				{
					thresholds[9] = Convert.ToUInt16(currZoneLow.value);
				}

				var currZoneMed = GetTriggerZone(currTriggerRight, zoneName.med, false);
				if (!string.IsNullOrEmpty(currZoneMed?.value))
				{
					thresholds[10] = Convert.ToUInt16(currZoneMed.value);
				}

				var currZoneHigh = GetTriggerZone(currTriggerRight, zoneName.high, false);
				if (!string.IsNullOrEmpty(currZoneHigh?.value))
				{
					thresholds[11] = Convert.ToUInt16(currZoneHigh.value);
				}
			}
		}
		
		/// <summary>
		/// Find-or-create lookup by enum name. With createIfNotExist false it returns null for a
		/// missing entry and leaves the model untouched. With the default true it adds an empty
		/// element to the loaded model first. When names repeat, Find returns the first match.
		/// </summary>
		private trigger GetTrigger(common currNode, triggerName eTriggerName, bool createIfNotExist = true)		
		{
			if (!currNode.trigger.Exists(x => x.name == eTriggerName))
				if (createIfNotExist)
					currNode.trigger.Add(new trigger() { name = eTriggerName });
				else
					return null;
			return currNode.trigger.Find(x => x.name == eTriggerName);
		}

		private zone GetTriggerZone(trigger currTrigger, zoneName eZoneName, bool createIfNotExist = true)		
		{
			if (!currTrigger.zones.Exists(x => x.name == eZoneName))
				if (createIfNotExist)
					currTrigger.zones.Add(new zone() { name = eZoneName});
				else
					return null;
			return currTrigger.zones.Find(x => x.name == eZoneName);
		}
		
		private stick GetStick(common currNode, stickName eStickName, bool createIfNotExist = true)
		{
			if (!currNode.stick.Exists(x => x.name == eStickName))
				if (createIfNotExist)
					currNode.stick.Add(new stick() { name = eStickName});
				else
					return null;
			return currNode.stick.Find(x => x.name == eStickName);
		}

		/// <summary>
		/// Looks in the stick's analog axis list, not the stick itself. Callers that pass true get
		/// a non-null result, at the cost of adding axis elements to the model.
		/// </summary>
		private stickAxis GetStickAxis(stick currStick, axisName eAxisName, bool createIfNotExist = true)		
		{
			if (!currStick.analog.axis.Exists(x => x.name == eAxisName))
				if (createIfNotExist)
					currStick.analog.axis.Add(new stickAxis() { name = eAxisName});
				else
					return null;
			return currStick.analog.axis.Find(x => x.name == eAxisName);
		}

		private zone GetStickZone(stick currStick, zoneName eZoneName, bool createIfNotExist = true)		
		{
			if (!currStick.zones.Exists(x => x.name == eZoneName))
				if (createIfNotExist)
					currStick.zones.Add(new zone() { name = eZoneName});
				else
					return null;
			return currStick.zones.Find(x => x.name == eZoneName);
		}

		private direction GetStickDirection(stick currStick, directionName eDirectionName, bool createIfNotExist = true)		
		{
			if (!currStick.analog.direction.Exists(x => x.name == eDirectionName))
				if (createIfNotExist)
					currStick.analog.direction.Add(new direction() { name = eDirectionName});
				else
					return null;
			return currStick.analog.direction.Find(x => x.name == eDirectionName);
		}

		/// <summary>
		/// Returns null when there is no rumble element, when the amplitude list is empty, or when
		/// no amplitude has the requested name.
		/// </summary>
		private rumbleAmplitude GetRumbleAmplitude(button currButton, rumbleAmplitudeName eRumbleAmplitudeName)	
		{
			if (currButton.rumble == null)
				return null;
			
			if (currButton.rumble.amplitude.Count == 0)
				return null;
			return currButton.rumble.amplitude.Find(x => x.name == eRumbleAmplitudeName);
		}

		/// <summary>
		/// Converts up to four key names into scan-code table indices stored as bytes. The first
		/// matching entry is used, with a name matching either Description or AltDescription. Keys
		/// past the fourth are ignored, and slots with no key keep their zero.
		/// </summary>
		private void ReadAnalogKeyBytes(ref byte[] keyBytes, List<mappingKey> keyList)
		{
			for (int i = 0; i < keyList.Count; i++)
			{
				if (i >= 4)
					break;
				keyBytes[i] = (byte)KeyScanCodeV2.GetIndex(Array.Find(KeyScanCodeV2.SCAN_CODE_TABLE, item => item.Description == keyList[i].name.ToString() || item.AltDescription == keyList[i].name.ToString()));
			}
		}
		
		/// <summary>
		/// Performs the same conversion as the other key readers, but for the trigger analog key
		/// list type.
		/// </summary>
		private void ReadTriggerAnalogKeyBytes(ref byte[] keyBytes, List<triggerAnalogMappingKey> keyList)
		{
			for (int i = 0; i < keyList.Count; i++)
			{
				if (i >= 4)
					break;
				keyBytes[i] = (byte)KeyScanCodeV2.GetIndex(Array.Find(KeyScanCodeV2.SCAN_CODE_TABLE, item => item.Description == keyList[i].name.ToString() || item.AltDescription == keyList[i].name.ToString()));
			}
		}
		
		private void ReadZoneKeyBytes(ref byte[] keyBytes, List<zoneMappingKey> keyList)
		{
			for (int i = 0; i < keyList.Count; i++)
			{
				if (i >= 4)
					break;
				keyBytes[i] = (byte)KeyScanCodeV2.GetIndex(Array.Find(KeyScanCodeV2.SCAN_CODE_TABLE, item => item.Description == keyList[i].name.ToString() || item.AltDescription == keyList[i].name.ToString()));
			}
		}
		
		private void ReadButtonKeyBytes(ref byte[] keyBytes, List<mappingKey> keyList)
		{
			for (int i = 0; i < keyList.Count; i++)
			{
				if (i >= 4)
					break;
				keyBytes[i] = (byte)KeyScanCodeV2.GetIndex(Array.Find(KeyScanCodeV2.SCAN_CODE_TABLE, item => item.Description == keyList[i].name.ToString() || item.AltDescription == keyList[i].name.ToString()));
			}
		}

		/// <summary>
		/// The caller's keyBytes and description stay as they were when the stick or direction
		/// element is missing.
		/// </summary>
		private void ReadStickDirectionKeyBytes(ref byte[] keyBytes, common currNode, stickName eStickName, directionName eDirectionName, ref string mappingDescription)
		{
			var currStick = GetStick(currNode, eStickName, false);
			if (currStick != null)
			{
				var currDirection = GetStickDirection(currStick, eDirectionName, false);
				if (currDirection != null)
				{
					// A mapping with disable_copying set and no keys stores the marker byte 85 in
					// slot 0 instead of key indices. ReadBaseGamepadBindingCollection does not
					// count that marker as a change.
					if (currDirection.mapping.disable_copying && currDirection.mapping.key.Count == 0) keyBytes[0] = 85;
					else
						ReadAnalogKeyBytes(ref keyBytes, currDirection.mapping.key);

					mappingDescription = currDirection.mapping.description;
				}
			}
		}

		private void ReadStickZoneKeyBytes(ref byte[] keyBytes, common currNode, stickName eStickName, zoneName eZoneName, ref string mappingDescription)
		{
			var currStick = GetStick(currNode, eStickName, false);
			if (currStick != null)
			{
				var currZone = GetStickZone(currStick, eZoneName, false);
				if (currZone != null)
				{
					if (currZone.mapping.disable_copying && currZone.mapping.key.Count == 0) keyBytes[0] = 85;
					else
						ReadZoneKeyBytes(ref keyBytes, currZone.mapping.key);

					mappingDescription = currZone.mapping.description;
				}
			}
		}

		private void ReadTriggerZoneKeyBytes(ref byte[] keyBytes, common currNode, triggerName eTriggerName, zoneName eZoneName, ref string mappingDescription)
		{
			var currTrigger = GetTrigger(currNode, eTriggerName, false);
			if (currTrigger != null)
			{
				var currZone = GetTriggerZone(currTrigger, eZoneName, false);
				if (currZone != null)
				{
					if (currZone.mapping.disable_copying && currZone.mapping.key.Count == 0) keyBytes[0] = 85;
					else
						ReadZoneKeyBytes(ref keyBytes, currZone.mapping.key);

					mappingDescription = currZone.mapping.description;
				}
			}
		}

		/// <summary>
		/// "unmap" always yields Unmapped. Any other non-empty id is parsed as a GamepadButton
		/// number and looked up, but only for a main binding. A non-main binding, or an empty id,
		/// keeps currDescr.
		/// </summary>
		private GamepadButtonDescription ReadButtonHardwareRemap(GamepadButtonDescription currDescr, button currButton, bool mainBinding = true)
		{
			var gamepadButtonDescription = currDescr;
			if (!string.IsNullOrEmpty(currButton.mapping.hardware.id))
			{
				if (currButton.mapping.hardware.id == "unmap")
				{
					gamepadButtonDescription = GamepadButtonDescription.Unmapped;
				}
				else if (mainBinding)
				{
					// Convert.ToUInt16 throws on a non-numeric id. An id with no matching
					// description makes Array.Find return null.
					gamepadButtonDescription = Array.Find(GamepadButtonDescription.GAMEPAD_BUTTON_DESCRIPTIONS, item => item.Button == (GamepadButton)Convert.ToUInt16(currButton.mapping.hardware.id));
				}
			}

			return gamepadButtonDescription;
		}
		
		/// <summary>
		/// Any difference between the original and target descriptions counts as a hardware remap,
		/// except for a paddle when XBUtils.IsPaddleRemaped says the target is not a remap for that
		/// paddle.
		/// </summary>
		private bool IsHardwareRemap(GamepadButtonDescription curButtonDescription, GamepadButtonDescription remappedToButtonDescription)
		{
			if (!Equals(curButtonDescription, remappedToButtonDescription))
			{
				if (XBUtils.IsPaddle(curButtonDescription) && !XBUtils.IsPaddleRemaped(curButtonDescription, remappedToButtonDescription))
					return false;
				
				return true;
			}
			else 
			{ 
				return false; 
			}
		}
		
		/// <summary>
		/// Builds one binding per GamepadButton (except BTN_EMPTY) from the node's button, stick or
		/// trigger elements, then applies stick unmapping and deflection curves. It is used for the
		/// main node and for each shift node. It returns true when any key, hardware remap,
		/// unmapping, hardware deadzone or custom curve differs from the defaults.
		/// </summary>
		private bool ReadBaseGamepadBindingCollection(common currNode, BaseXBBindingCollection bindings, ShiftModificatorDictionary shiftModificators, bool mainBinding = true)
		{
			var isConfigChanged = false;
			bindings.LeftStickDirectionalGroup.IsUseGlobalMouseSensitivity = true;
			bindings.RightStickDirectionalGroup.IsUseGlobalMouseSensitivity = true;
			// The per-button locals are reset on each pass, so a button with no element gets zero
			// keys, no rumble, an empty description and no remap.
			foreach (GamepadButton button in Enum.GetValues(typeof(GamepadButton)))
			{
				if (button == GamepadButton.BTN_EMPTY)
					continue;
				var isRumble = false;
				ushort rumbleduration = 0;
				ushort rumbleLeftMotorSpeed = 0;
				ushort rumbleRightMotorSpeed = 0;
				ushort rumbleLeftTriggerSpeed = 0;
				ushort rumbleRightTriggerSpeed = 0;
				var curButtonDescription = Array.Find(GamepadButtonDescription.GAMEPAD_BUTTON_DESCRIPTIONS, item => item.Button == button);
				if (curButtonDescription != null)
				{
					var description = "";
					// Slot 0 of the key buffer also drives change detection, and the four slots
					// drive the hold-key and macro logic below.
					byte[] keyBytes = { 0, 0, 0, 0 };
					var remappedToButtonDescription = curButtonDescription;

					// These range tests rely on the declared order of GamepadButton values. Every
					// value between BTN_LEFT_THUMBSTICK_LOW and BTN_RIGHT_THUMBSTICK_RIGHT is read
					// from stick elements, and BUTTON_9/BUTTON_10 are read from the left and right
					// stick click.
					if ((button >= GamepadButton.BTN_LEFT_THUMBSTICK_LOW && button <= GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT) ||
					    (curButtonDescription.Button == GamepadButton.BUTTON_9 ||
					     curButtonDescription.Button == GamepadButton.BUTTON_10))
					{
						// The stick click has its own button element under the stick. It supplies
						// keys, a hardware remap, a description and rumble, just like a regular
						// button.
						if (curButtonDescription.Button == GamepadButton.BUTTON_9)
						{
							var currStickLeft = GetStick(currNode, stickName.left, false);
							if (currStickLeft != null)
							{
								if (currStickLeft.button.mapping.disable_copying &&
								    currStickLeft.button.mapping.key.Count == 0) keyBytes[0] = 85;
								else
									ReadButtonKeyBytes(ref keyBytes, currStickLeft.button.mapping.key);

								remappedToButtonDescription =
									ReadButtonHardwareRemap(curButtonDescription, currStickLeft.button, mainBinding);
								description = currStickLeft.button.mapping.description;
								ReadButtonRumble(currStickLeft.button, ref isRumble, ref rumbleduration, ref rumbleLeftMotorSpeed,
									ref rumbleRightMotorSpeed, ref rumbleLeftTriggerSpeed, ref rumbleRightTriggerSpeed);
							}
						}

						if (curButtonDescription.Button == GamepadButton.BUTTON_10)
						{
							var currStickRight = GetStick(currNode, stickName.right, false);
							if (currStickRight != null)
							{
								if (currStickRight.button.mapping.disable_copying &&
								    currStickRight.button.mapping.key.Count == 0) keyBytes[0] = 85;
								else
									ReadButtonKeyBytes(ref keyBytes, currStickRight.button.mapping.key);

								remappedToButtonDescription =
									ReadButtonHardwareRemap(curButtonDescription, currStickRight.button, mainBinding);
								description = currStickRight.button.mapping.description;
								ReadButtonRumble(currStickRight.button, ref isRumble, ref rumbleduration, ref rumbleLeftMotorSpeed,
									ref rumbleRightMotorSpeed, ref rumbleLeftTriggerSpeed, ref rumbleRightTriggerSpeed);
							}
						}

						// The zone and direction entries reuse the stick helpers. Only keys and
						// the description are read, so they never get a hardware remap or rumble.
						if (curButtonDescription.Button == GamepadButton.BTN_LEFT_THUMBSTICK_LOW)
							ReadStickZoneKeyBytes(ref keyBytes, currNode, stickName.left, zoneName.low, ref description);
						if (curButtonDescription.Button == GamepadButton.BTN_LEFT_THUMBSTICK_MED)
							ReadStickZoneKeyBytes(ref keyBytes, currNode, stickName.left, zoneName.med, ref description);
						if (curButtonDescription.Button == GamepadButton.BTN_LEFT_THUMBSTICK_HIGH)
							ReadStickZoneKeyBytes(ref keyBytes, currNode, stickName.left, zoneName.high, ref description);
						
						if (curButtonDescription.Button == GamepadButton.BTN_RIGHT_THUMBSTICK_LOW)
							ReadStickZoneKeyBytes(ref keyBytes, currNode, stickName.right, zoneName.low, ref description);
						if (curButtonDescription.Button == GamepadButton.BTN_RIGHT_THUMBSTICK_MED)
							ReadStickZoneKeyBytes(ref keyBytes, currNode, stickName.right, zoneName.med, ref description);
						if (curButtonDescription.Button == GamepadButton.BTN_RIGHT_THUMBSTICK_HIGH)
							ReadStickZoneKeyBytes(ref keyBytes, currNode, stickName.right, zoneName.high, ref description);
						
						if (curButtonDescription.Button == GamepadButton.BTN_LEFT_THUMBSTICK_UP)
							ReadStickDirectionKeyBytes(ref keyBytes, currNode, stickName.left, directionName.up, ref description);
						if (curButtonDescription.Button == GamepadButton.BTN_LEFT_THUMBSTICK_DOWN)
							ReadStickDirectionKeyBytes(ref keyBytes, currNode, stickName.left, directionName.down, ref description);
						if (curButtonDescription.Button == GamepadButton.BTN_LEFT_THUMBSTICK_LEFT)
							ReadStickDirectionKeyBytes(ref keyBytes, currNode, stickName.left, directionName.left, ref description);
						if (curButtonDescription.Button == GamepadButton.BTN_LEFT_THUMBSTICK_RIGHT)
							ReadStickDirectionKeyBytes(ref keyBytes, currNode, stickName.left, directionName.right, ref description);
						if (curButtonDescription.Button == GamepadButton.BTN_RIGHT_THUMBSTICK_UP)
							ReadStickDirectionKeyBytes(ref keyBytes, currNode, stickName.right, directionName.up, ref description);
						if (curButtonDescription.Button == GamepadButton.BTN_RIGHT_THUMBSTICK_DOWN)
							ReadStickDirectionKeyBytes(ref keyBytes, currNode, stickName.right, directionName.down,
								ref description);
						if (curButtonDescription.Button == GamepadButton.BTN_RIGHT_THUMBSTICK_LEFT)
							ReadStickDirectionKeyBytes(ref keyBytes, currNode, stickName.right, directionName.left, ref description);
						if (curButtonDescription.Button == GamepadButton.BTN_RIGHT_THUMBSTICK_RIGHT)
							ReadStickDirectionKeyBytes(ref keyBytes, currNode, stickName.right, directionName.right, ref description);
					}
					else if (button >= GamepadButton.BTN_LEFT_TRIGGER && button <= GamepadButton.BTN_RIGHT_TRIGGER_HIGH)
					{
						if (curButtonDescription.Button == GamepadButton.BTN_LEFT_TRIGGER)
						{
							var currTriggerLeft = GetTrigger(currNode, triggerName.left, false);
							if (currTriggerLeft != null)
							{
								// A trigger with analog keys takes its keys and description from
								// the analog mapping. Otherwise it uses the trigger's button
								// mapping. Either way, the hardware remap always comes from the
								// button mapping.
								if (currTriggerLeft.analog.mapping.key.Count > 0)
								{
									ReadTriggerAnalogKeyBytes(ref keyBytes, currTriggerLeft.analog.mapping.key);
									description = currTriggerLeft.analog.mapping.description;
								}
								else
								{
									if (currTriggerLeft.button.mapping.disable_copying && currTriggerLeft.button.mapping.key.Count == 0) keyBytes[0] = 85;
									else
										ReadButtonKeyBytes(ref keyBytes, currTriggerLeft.button.mapping.key);

									description = currTriggerLeft.button.mapping.description;
								}
								remappedToButtonDescription =
									ReadButtonHardwareRemap(curButtonDescription, currTriggerLeft.button, mainBinding);
							}
						}

						if (curButtonDescription.Button == GamepadButton.BTN_RIGHT_TRIGGER)
						{
							var currTriggerRight = GetTrigger(currNode, triggerName.right, false);
							if (currTriggerRight != null)
							{
								if (currTriggerRight.analog.mapping.key.Count > 0)
								{
									ReadTriggerAnalogKeyBytes(ref keyBytes, currTriggerRight.analog.mapping.key);
									description = currTriggerRight.analog.mapping.description;
								}
								else
								{
									if (currTriggerRight.button.mapping.disable_copying && currTriggerRight.button.mapping.key.Count == 0) keyBytes[0] = 85;
									else
										ReadButtonKeyBytes(ref keyBytes, currTriggerRight.button.mapping.key);

									description = currTriggerRight.button.mapping.description;
								}
								remappedToButtonDescription =
									ReadButtonHardwareRemap(curButtonDescription, currTriggerRight.button, mainBinding);
							}
						}
						
						// Trigger zone entries only read keys and a description from the matching
						// zone element.
						if (curButtonDescription.Button == GamepadButton.BTN_LEFT_TRIGGER_LOW)
							ReadTriggerZoneKeyBytes(ref keyBytes, currNode, triggerName.left, zoneName.low, ref description);
						if (curButtonDescription.Button == GamepadButton.BTN_LEFT_TRIGGER_MED)
							ReadTriggerZoneKeyBytes(ref keyBytes, currNode, triggerName.left, zoneName.med, ref description);
						if (curButtonDescription.Button == GamepadButton.BTN_LEFT_TRIGGER_HIGH)
							ReadTriggerZoneKeyBytes(ref keyBytes, currNode, triggerName.left, zoneName.high, ref description);
						if (curButtonDescription.Button == GamepadButton.BTN_RIGHT_TRIGGER_LOW)
							ReadTriggerZoneKeyBytes(ref keyBytes, currNode, triggerName.right, zoneName.low, ref description);
						if (curButtonDescription.Button == GamepadButton.BTN_RIGHT_TRIGGER_MED)
							ReadTriggerZoneKeyBytes(ref keyBytes, currNode, triggerName.right, zoneName.med, ref description);
						if (curButtonDescription.Button == GamepadButton.BTN_RIGHT_TRIGGER_HIGH)
							ReadTriggerZoneKeyBytes(ref keyBytes, currNode, triggerName.right, zoneName.high, ref description);
					}
				
					else if (currNode.button.Exists(x => x.id == ((ushort)curButtonDescription.Button).ToString()))
					{
						// Regular buttons are matched by their numeric GamepadButton value written
						// as a decimal string in the element's id.
						var currButton = currNode.button.Find(x => x.id == ((ushort)curButtonDescription.Button).ToString());
					
						if (currButton.mapping.disable_copying && currButton.mapping.key.Count == 0) keyBytes[0] = 85;
						else
							ReadButtonKeyBytes(ref keyBytes, currButton.mapping.key);
					
						remappedToButtonDescription = ReadButtonHardwareRemap(curButtonDescription, currButton, mainBinding);
						description = currButton.mapping.description;
						ReadButtonRumble(currButton, ref isRumble, ref rumbleduration, ref rumbleLeftMotorSpeed,
							ref rumbleRightMotorSpeed, ref rumbleLeftTriggerSpeed, ref rumbleRightTriggerSpeed);
					}
					// Slot 0 holding zero (no key) or the 85 marker does not count as a change, so
					// a button is flagged only for a real first key or a hardware remap.
					if ((keyBytes[0] != 0 && keyBytes[0] != 85) || IsHardwareRemap(curButtonDescription, remappedToButtonDescription))
						isConfigChanged = true;

					// Picks one key for direct mapping. Bytes in 240-247 are passed over while
					// looking for others, and a single byte outside that range wins. Two such
					// bytes give 0. For example, {241,30,0,0} gives 30, {241,242,0,0} keeps 241,
					// and {30,31,0,0} gives 0. A zero in slot 0 followed by a key also gives 0.
					var holdRemoveKey = keyBytes[0];
					for (int i = 1; i < 4; i++)
					{
						if (keyBytes[i] != 0) 
						{ 
							if(keyBytes[i] < 240 || keyBytes[i] > 247)
							{ 
								if(holdRemoveKey >= 240 && holdRemoveKey <= 247)
									holdRemoveKey = keyBytes[i];
								else
								{
									holdRemoveKey = 0;
									break;
								}
							}
						}
					}

					// A macro is built unless the chosen key is in 240-247. Keys are added only
					// when the chosen key is 0. For example, {30,31,0,0} yields Down 30 and Down
					// 31, a lone key such as 30 leaves the macro empty, and {241,242} leaves it
					// null.
					MacroBinding.MacroSequence currMacro = null;
					if (holdRemoveKey < 240 || holdRemoveKey > 247)
					{
						currMacro = new MacroBinding.MacroSequence(button, MacroSequenceType.HoldUntilRelease,
							ActivatorType.Single) {KeyDelaySilentChange = 10};
						for (int i = 0; i < 4; i++)
						{
							if (keyBytes[i] != 0 && holdRemoveKey == 0) 
							{ 
								if(keyBytes[i] < 240 || keyBytes[i] > 247)
								{
									currMacro.Add(new MacroBinding.MacroKeyBinding(keyBytes[i], MacroKeyType.Down));
									if (i > 0) currMacro.MacroSequenceType = MacroSequenceType.HoldUntilRelease;
								}
							}
						}
					}

					// The binding is replaced, not merged, and its single activator receives the
					// macro, the scan code for the chosen key index, and the description.
					bindings[button] = new XBBinding(bindings, curButtonDescription, remappedToButtonDescription);
					bindings[button].ActivatorXBBindingDictionary[ActivatorType.Single] =
						new ActivatorXBBinding(curButtonDescription.Button, ActivatorType.Single,
							currMacro, KeyScanCodeV2.GetKeyScanCodeByIndex(holdRemoveKey), description);
					// Each motor's local rumble flag is set only for speeds 1-100. The stored
					// duration is ten times the file value, so a file value of 25 becomes 250.
					if(isRumble)
					{
						bindings[button].SingleActivator.SetIsRumbleLocal(
							rumbleLeftMotorSpeed > 0 && rumbleLeftMotorSpeed <= 100,
							rumbleRightMotorSpeed > 0 && rumbleRightMotorSpeed <= 100,
							rumbleLeftTriggerSpeed > 0 && rumbleLeftTriggerSpeed <= 100,
							rumbleRightTriggerSpeed > 0 && rumbleRightTriggerSpeed <= 100);

						bindings[button].SingleActivator.RumbleDuration = (ushort)(rumbleduration * 10);
						bindings[button].SingleActivator.RumbleLeftMotorSpeed = rumbleLeftMotorSpeed;
						bindings[button].SingleActivator.RumbleRightMotorSpeed = rumbleRightMotorSpeed;
						bindings[button].SingleActivator.RumbleLeftTriggerSpeed = rumbleLeftTriggerSpeed;
						bindings[button].SingleActivator.RumbleRightTriggerSpeed = rumbleRightTriggerSpeed;
					}
				}
			}

			// The left stick is unmapped only when both its x and y axes carry the "unmap"
			// hardware id.
			var currStick = GetStick(currNode, stickName.left, false);
			if (currStick != null)
			{
				// Passing true adds missing x and y axis elements to the loaded model, so both
				// lookups return non-null here.
				var curAxisX = GetStickAxis(currStick, axisName.x, true);
				var curAxisY = GetStickAxis(currStick, axisName.y, true);
				if (curAxisX != null && curAxisY != null && curAxisX.mapping.hardware.id == "unmap" && curAxisY.mapping.hardware.id == "unmap")
				{
					bindings.LeftStickDirectionalGroup.Unmap();
					isConfigChanged = true;
				}

				// A first horizontal point with non-zero travel and zero output is read as a
				// hardware deadzone. Its travel goes into XLow, for example travel 4000 with value
				// 0 gives XLow 4000. The zone copy at the end of ReadBindingsFromFileInternal
				// later assigns XLow again from the thresholds.
				var leftStickDeflection = new JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE(GetStickDeflection(currStick));
				if (leftStickDeflection.HorizontalPoint[0].TravelDistance != 0 && leftStickDeflection.HorizontalPoint[0].NewValue == 0)
				{
					bindings.LeftStickDirectionalGroup.XLow = Convert.ToUInt16(leftStickDeflection.HorizontalPoint[0].TravelDistance);
					bindings.LeftStickDirectionalGroup.IsHardwareDeadzone = true;
					isConfigChanged = true;
				}
				
				// A second curve is built so that IsStickCurveDeflectionCustom can take it by ref
				// without touching the instance stored in Sensitivity.
				var leftStickCurveDeflection = GetStickDeflection(currStick);
				if (XBUtils.IsStickCurveDeflectionCustom(ref leftStickCurveDeflection))
					isConfigChanged = true;
				
				bindings.LeftStickDirectionalGroup.Sensitivity = leftStickDeflection;
			}
			else
			{
				// With no stick element, the stick gets the XBUtils default curve, and no change
				// is reported for it.
				var leftStickDeflection = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
				XBUtils.SetStickCurveDeflectionDefault(ref leftStickDeflection);
				var leftStickDeflectionNPropChange = new JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE(leftStickDeflection); 
				bindings.LeftStickDirectionalGroup.Sensitivity = leftStickDeflectionNPropChange;
			}

			// The right stick repeats the same unmap, deadzone and curve steps as the left stick.
			currStick = GetStick(currNode, stickName.right, false);
			if (currStick != null)
			{
				var curAxisX = GetStickAxis(currStick, axisName.x, true);
				var curAxisY = GetStickAxis(currStick, axisName.y, true);
				if (curAxisX != null && curAxisY != null && curAxisX.mapping.hardware.id == "unmap" && curAxisY.mapping.hardware.id == "unmap")
				{
					bindings.RightStickDirectionalGroup.Unmap();
					isConfigChanged = true;
				}

				var rightStickDeflection = new JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE(GetStickDeflection(currStick));
				if (rightStickDeflection.HorizontalPoint[0].TravelDistance != 0 && rightStickDeflection.HorizontalPoint[0].NewValue == 0)
				{
					bindings.RightStickDirectionalGroup.XLow = Convert.ToUInt16(rightStickDeflection.HorizontalPoint[0].TravelDistance);
					bindings.RightStickDirectionalGroup.IsHardwareDeadzone = true;
					isConfigChanged = true;
				}

				var rightStickCurveDeflection = GetStickDeflection(currStick);
				if (XBUtils.IsStickCurveDeflectionCustom(ref rightStickCurveDeflection))
					isConfigChanged = true;
				
				bindings.RightStickDirectionalGroup.Sensitivity = rightStickDeflection;
			}
			else
			{
				var rightStickDeflection = JALRALIA_GAMEPAD_STICK_DEFLECTION.CreateBlankInstance();
				XBUtils.SetStickCurveDeflectionDefault(ref rightStickDeflection);
				var rightStickDeflectionNPropChange = new JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE(rightStickDeflection); 
				bindings.RightStickDirectionalGroup.Sensitivity = rightStickDeflectionNPropChange;
			}

			return isConfigChanged;
		}
		/// <summary>
		/// Fills bindings in this order: sensitivities, trigger limits, mouse settings, process
		/// names and text, zone thresholds, main button bindings, axis inversions, shift layers and
		/// their reconciliation, and finally the threshold copy. Conversion errors from
		/// Convert.ToUInt16 propagate out of it. It returns true when any value read differs from
		/// its default.
		/// </summary>
		private bool ReadBindingsFromFileInternal(rewasd rewasdXml, MainXBBindingCollection bindings)
		{
			var isConfigChanged = false;

			// The shift modificator dictionary is passed to every ReadBaseGamepadBindingCollection
			// call and updated with the shift buttons read below.
			var shiftModificators = CreateDefaultShiftModificatorsCollection();
			var thresholds = GeneratorUtils.CreateInitializedArray<ushort>(18);
			
			// 13573 is the default sensitivity on every stick axis. A file value replaces it only
			// within 1-32768 and counts as a change only when it differs from 13573.
			bindings.LeftStickDirectionalGroup.XSensitivity = 13573;
			bindings.LeftStickDirectionalGroup.YSensitivity = 13573;
			bindings.RightStickDirectionalGroup.XSensitivity = 13573;
			bindings.RightStickDirectionalGroup.YSensitivity = 13573;
			
			var currStickLeft = GetStick(rewasdXml.common, stickName.left, false);
			var currStickRight = GetStick(rewasdXml.common, stickName.right, false);
			
			if (currStickLeft != null)
			{
				if (!string.IsNullOrEmpty(currStickLeft.x_sensitivity))
				{
					var val = Convert.ToUInt16(currStickLeft.x_sensitivity);
					if (val > 0 && val <= 32768)
					{
						bindings.LeftStickDirectionalGroup.XSensitivity = val;
						if (val != 13573)
							isConfigChanged = true;
					}
				}

				if (!string.IsNullOrEmpty(currStickLeft.y_sensitivity))
				{
					var val = Convert.ToUInt16(currStickLeft.y_sensitivity);
					if (val > 0 && val <= 32768)
					{
						bindings.LeftStickDirectionalGroup.YSensitivity = val;
						if (val != 13573)
							isConfigChanged = true;
					}
				}
			}

			if (currStickRight != null)
			{
				if (!string.IsNullOrEmpty(currStickRight.x_sensitivity))
				{
					var val = Convert.ToUInt16(currStickRight.x_sensitivity);
					if (val > 0 && val <= 32768)
					{
						bindings.RightStickDirectionalGroup.XSensitivity = val;
						if (val != 13573)
							isConfigChanged = true;
					}
				}

				if (!string.IsNullOrEmpty(currStickRight.y_sensitivity))
				{
					var val = Convert.ToUInt16(currStickRight.y_sensitivity);
					if (val > 0 && val <= 32768)
					{
						bindings.RightStickDirectionalGroup.YSensitivity = val;
						if (val != 13573)
							isConfigChanged = true;
					}
				}
			}
			
			var currTriggerLeft = GetTrigger(rewasdXml.common, triggerName.left, false);
			if (currTriggerLeft != null)
			{
				// hardware_apply sets the hardware deadzone flag for that trigger and always
				// counts as a change.
				if (currTriggerLeft.hardware_apply)
				{
					bindings.IsHardwareDeadzoneLeftTrigger = true;
					isConfigChanged = true;
				}

				if (!string.IsNullOrEmpty(currTriggerLeft.max))
				{
					var val = Convert.ToUInt16(currTriggerLeft.max);
					// Only 1-1022 is accepted, and the value is scaled by 32. For example, 512
					// becomes a RightDeadZone of 16384, and the largest, 1022, gives 32704, which
					// fits a ushort.
					if (val > 0 && val < 1023)
					{
						bindings.LeftTrigger.RightDeadZone = (ushort)(val * 32);
					}
				}
			}

			var currTriggerRight = GetTrigger(rewasdXml.common, triggerName.right, false);
			if (currTriggerRight != null)
			{
				if (currTriggerRight.hardware_apply)
				{
					bindings.IsHardwareDeadzoneRightTrigger = true;
					isConfigChanged = true;
				}

				if (!string.IsNullOrEmpty(currTriggerRight.max))
				{
					var val = Convert.ToUInt16(currTriggerRight.max);
					if (val > 0 && val < 1023)
					{
						bindings.RightTrigger.RightDeadZone = (ushort)(val * 32);
					}
				}
			}
			
			// The mouse defaults are applied first and then replaced by valid file values. These
			// settings never set isConfigChanged.
			bindings.MouseSensitivity = 4;
			bindings.MouseDeflection = 8;
			bindings.MouseAcceleration = 8;
			bindings.WheelDeflection = 13;
			
			if (!string.IsNullOrEmpty(rewasdXml.config.mouse_sensitivity?.value))
			{
				var val = Convert.ToUInt16(rewasdXml.config.mouse_sensitivity.value);
				if (val > 0 && val <= 100)
				{
					bindings.MouseSensitivity = val;
				}
			}

			if (!string.IsNullOrEmpty(rewasdXml.config.mouse_deflection?.value))
			{
				var val = Convert.ToUInt16(rewasdXml.config.mouse_deflection.value);
				if (val > 0 && val <= 16)
				{
					bindings.MouseDeflection = val;
				}
			}

			if (!string.IsNullOrEmpty(rewasdXml.config.wheel_deflection?.value))
			{
				var val = Convert.ToUInt16(rewasdXml.config.wheel_deflection.value);
				if (val > 0 && val <= 16)
				{
					bindings.WheelDeflection = val;
				}
			}
			
			if (!string.IsNullOrEmpty(rewasdXml.config.mouse_acceleration?.value))
			{
				var val = Convert.ToUInt16(rewasdXml.config.mouse_acceleration.value);
				// Acceleration has no lower bound, so 0 is accepted here, unlike the other mouse
				// settings that require at least 1.
				if (val <= 16)
				{
					bindings.MouseAcceleration = val;
				}
			}
			
			// The list is cleared before reading, so process names from an earlier read into the
			// same collection do not carry over.
			if (bindings.ProcessNames == null)
				bindings.ProcessNames = new List<string>();
			
			bindings.ProcessNames.Clear();
			if (!string.IsNullOrEmpty(rewasdXml.config.process_name?.Value))
			{
				var str = rewasdXml.config.process_name.Value;
				int next;
				var index = 0;
				// Splits on ';' and trims each part. For example, "a.exe; b.exe;" yields "a.exe"
				// and "b.exe", and the trailing separator adds nothing because the remaining index
				// equals the length.
				do
				{
					next = str.IndexOf(';', index);
					if (next >= 0)
					{
						bindings.ProcessNames.Add(str.Substring(index, next - index).Trim());
						index = next + 1;
					}
					else
					{
						if (index < str.Length)
							bindings.ProcessNames.Add(str.Substring(index, str.Length - index).Trim());
					}
				}
				while (next > 0);
			}
			
			
			if (!string.IsNullOrEmpty(rewasdXml.config.comment?.Value))
			{
				bindings.Comment = rewasdXml.config.comment.Value;
			}
			
			// Without app_name, the name is taken from a comment beginning "Custom configuration
			// to play ", for example "Custom configuration to play Racer" gives "Racer". Otherwise
			// it falls back to "Game".
			if (!string.IsNullOrEmpty(rewasdXml.config.app_name?.Value))
			{
				bindings.AppName = rewasdXml.config.app_name.Value;
			}
			else
			{
				if (!string.IsNullOrEmpty(bindings.Comment) && bindings.Comment.StartsWith("Custom configuration to play "))
				{
					var appName = bindings.Comment;
					bindings.AppName = appName.Remove(0, "Custom configuration to play ".Length);
				}
				else
				{
					bindings.AppName = "Game";
				}
			}

			if (!string.IsNullOrEmpty(rewasdXml.config.author?.Value))
			{
				bindings.Author = rewasdXml.config.author.Value;
			}

			// These raw reads feed only the radial test just below. The validation loop that
			// follows then overwrites every threshold slot.
			GetStickZones(rewasdXml.common, ref thresholds);
			GetTriggerZones(rewasdXml.common, ref thresholds);

			// Radial versus elliptic is decided on raw file values, before range checks and
			// defaults. Elliptic zoning counts as a change.
			if (IsLeftStickZonesRadial(ref thresholds))
			{
				bindings.LeftStickDirectionalGroup.IsEllipticZoning = false;
				bindings.LeftStickDirectionalGroup.IsRadialZoning = true;
			}
			else
			{
				bindings.LeftStickDirectionalGroup.IsRadialZoning = false; 
				bindings.LeftStickDirectionalGroup.IsEllipticZoning = true;
				isConfigChanged = true;
			}
			if (IsRightStickZonesRadial(ref thresholds))
			{
				bindings.RightStickDirectionalGroup.IsEllipticZoning = false;
				bindings.RightStickDirectionalGroup.IsRadialZoning = true;
			}
			else
			{
				bindings.RightStickDirectionalGroup.IsRadialZoning = false; 
				bindings.RightStickDirectionalGroup.IsEllipticZoning = true;
				isConfigChanged = true;
			}

			// For each group, builds three validated values, plus three Y values for sticks, and
			// writes them at the group's base index and at base + 12. A value that is missing,
			// zero or above the group maximum is replaced by that zone's default.
			for (var i = 0; i < THRESHOLD_DESCRIPTIONS.Length; i++)
			{
				var valueOffset = 0;
				var valueEllipseOffset = 0;
				
				var valueList = new List<ushort>(3);
				var valueEllipseList = new List<ushort>(3);
				
				switch (THRESHOLD_DESCRIPTIONS[i].Description)
				{
					case "LeftStickZones":
						currStickLeft = GetStick(rewasdXml.common, stickName.left, false);
						if (currStickLeft != null)
						{
							var currZoneLow = GetStickZone(currStickLeft, zoneName.low, false);
							if (!string.IsNullOrEmpty(currZoneLow?.value))
							{
								var val = Convert.ToUInt16(currZoneLow.value);
								// An invalid X value replaces both lists' entries with the
								// default, so its Y value is ignored even when that Y value is
								// valid.
								if (val > 0 && val <= THRESHOLD_DESCRIPTIONS[i].MaxValue)
								{
									valueList.Add(val);
									// A valid X value with an invalid or missing Y value makes the
									// Y entry copy X, keeping that zone radial.
									if (!string.IsNullOrEmpty(currZoneLow?.y_value))
									{
										var valX = Convert.ToUInt16(currZoneLow.y_value);
										if (valX > 0 && valX <= THRESHOLD_DESCRIPTIONS[i].MaxValue)
										{
											valueEllipseList.Add(valX);
										}
										else
										{
											valueEllipseList.Add(val);
										}
									}
									else
									{
										valueEllipseList.Add(val);
									}
								}
								else
								{
									valueList.Add(7849);
									valueEllipseList.Add(7849);
								}
							}
							else
							{
								valueList.Add(7849);
								valueEllipseList.Add(7849);
							}

							var currZoneMed = GetStickZone(currStickLeft, zoneName.med, false);
							if (!string.IsNullOrEmpty(currZoneMed?.value))
							{
								var val = Convert.ToUInt16(currZoneMed.value);
								if (val > 0 && val <= THRESHOLD_DESCRIPTIONS[i].MaxValue)
								{
									valueList.Add(val);
									if (!string.IsNullOrEmpty(currZoneMed?.y_value))
									{
										var valX = Convert.ToUInt16(currZoneMed.y_value);
										if (valX > 0 && valX <= THRESHOLD_DESCRIPTIONS[i].MaxValue)
										{
											valueEllipseList.Add(valX);
										}
										else
										{
											valueEllipseList.Add(val);
										}
									}
									else
									{
										valueEllipseList.Add(val);
									}
								}
								else
								{
									valueList.Add(16155);
									valueEllipseList.Add(16155);
								}
							}
							else
							{
								valueList.Add(16155);
								valueEllipseList.Add(16155);
							}
							
							var currZoneHigh = GetStickZone(currStickLeft, zoneName.high, false);
							if (!string.IsNullOrEmpty(currZoneHigh?.value))
							{
								var val = Convert.ToUInt16(currZoneHigh.value);
								if (val > 0 && val <= THRESHOLD_DESCRIPTIONS[i].MaxValue)
								{
									valueList.Add(val);
									if (!string.IsNullOrEmpty(currZoneHigh?.y_value))
									{
										var valX = Convert.ToUInt16(currZoneHigh.y_value);
										if (valX > 0 && valX <= THRESHOLD_DESCRIPTIONS[i].MaxValue)
										{
											valueEllipseList.Add(valX);
										}
										else
										{
											valueEllipseList.Add(val);
										}
									}
									else
									{
										valueEllipseList.Add(val);
									}
								}
								else
								{
									valueList.Add(24461);
									valueEllipseList.Add(24461);
								}
							}
							else
							{
								valueList.Add(24461);
								valueEllipseList.Add(24461);
							}
						}
						else
						{
							valueList.Add(7849);
							valueList.Add(16155);
							valueList.Add(24461);
							valueEllipseList.Add(7849);
							valueEllipseList.Add(16155);
							valueEllipseList.Add(24461);
						}

						// These empty-list checks add defaults only if nothing was added above.
						if (valueList.Count == 0)
						{
							valueList.Add(7849);
							valueList.Add(16155);
							valueList.Add(24461);
						}
						if (valueEllipseList.Count == 0)
						{
							valueEllipseList.Add(7849);
							valueEllipseList.Add(16155);
							valueEllipseList.Add(24461);
						}
						
						break;
					case "RightStickZones":
						currStickRight = GetStick(rewasdXml.common, stickName.right, false);
						if (currStickRight != null)
						{
							var currZoneLow = GetStickZone(currStickRight, zoneName.low, false);
							if (!string.IsNullOrEmpty(currZoneLow?.value))
							{
								var val = Convert.ToUInt16(currZoneLow.value);
								if (val > 0 && val <= THRESHOLD_DESCRIPTIONS[i].MaxValue)
								{
									valueList.Add(val);
									if (!string.IsNullOrEmpty(currZoneLow?.y_value))
									{
										var valX = Convert.ToUInt16(currZoneLow.y_value);
										if (valX > 0 && valX <= THRESHOLD_DESCRIPTIONS[i].MaxValue)
										{
											valueEllipseList.Add(valX);
										}
										else
										{
											valueEllipseList.Add(val);
										}
									}
									else
									{
										valueEllipseList.Add(val);
									}
								}
								else
								{
									valueList.Add(8689);
									valueEllipseList.Add(8689);
								}
							}
							else
							{
								valueList.Add(8689);
								valueEllipseList.Add(8689);
							}

							var currZoneMed = GetStickZone(currStickRight, zoneName.med, false);
							if (!string.IsNullOrEmpty(currZoneMed?.value))
							{
								var val = Convert.ToUInt16(currZoneMed.value);
								if (val > 0 && val <= THRESHOLD_DESCRIPTIONS[i].MaxValue)
								{
									valueList.Add(val);
									if (!string.IsNullOrEmpty(currZoneMed?.y_value))
									{
										var valX = Convert.ToUInt16(currZoneMed.y_value);
										if (valX > 0 && valX <= THRESHOLD_DESCRIPTIONS[i].MaxValue)
										{
											valueEllipseList.Add(valX);
										}
										else
										{
											valueEllipseList.Add(val);
										}
									}
									else
									{
										valueEllipseList.Add(val);
									}
								}
								else
								{
									valueList.Add(16715);
									valueEllipseList.Add(16715);
								}
							}
							else
							{
								valueList.Add(16715);
								valueEllipseList.Add(16715);
							}
							
							var currZoneHigh = GetStickZone(currStickRight, zoneName.high, false);
							if (!string.IsNullOrEmpty(currZoneHigh?.value))
							{
								var val = Convert.ToUInt16(currZoneHigh.value);
								if (val > 0 && val <= THRESHOLD_DESCRIPTIONS[i].MaxValue)
								{
									valueList.Add(val);
									if (!string.IsNullOrEmpty(currZoneHigh?.y_value))
									{
										var valX = Convert.ToUInt16(currZoneHigh.y_value);
										if (valX > 0 && valX <= THRESHOLD_DESCRIPTIONS[i].MaxValue)
										{
											valueEllipseList.Add(valX);
										}
										else
										{
											valueEllipseList.Add(val);
										}
									}
									else
									{
										valueEllipseList.Add(val);
									}
								}
								else
								{
									valueList.Add(24741);
									valueEllipseList.Add(24741);
								}
							}
							else
							{
								valueList.Add(24741);
								valueEllipseList.Add(24741);
							}
						}
						else
						{
							valueList.Add(8689);
							valueList.Add(16715);
							valueList.Add(24741);
							valueEllipseList.Add(8689);
							valueEllipseList.Add(16715);
							valueEllipseList.Add(24741);
						}

						if (valueList.Count == 0)
						{
							valueList.Add(8689);
							valueList.Add(16715);
							valueList.Add(24741);
						}
						if (valueEllipseList.Count == 0)
						{
							valueEllipseList.Add(8689);
							valueEllipseList.Add(16715);
							valueEllipseList.Add(24741);
						}
						
						break;
					// Trigger groups fill only valueList. Their Y list stays empty, so nothing is
					// written at base + 12, which keeps writes inside the 18-slot array.
					case "LeftTriggerZones":
						currTriggerLeft = GetTrigger(rewasdXml.common, triggerName.left, false);
						if (currTriggerLeft != null)
						{
							var currZoneLow = GetTriggerZone(currTriggerLeft, zoneName.low, false);
							if (!string.IsNullOrEmpty(currZoneLow?.value))
							{
								var val = Convert.ToUInt16(currZoneLow.value);
								if (val > 0 && val <= THRESHOLD_DESCRIPTIONS[i].MaxValue)
								{
									valueList.Add(val);
								}
								else
								{
									valueList.Add(30);
								}
							}
							else
							{
								valueList.Add(30);
							}
							
							var currZoneMed = GetTriggerZone(currTriggerLeft, zoneName.med, false);
							if (!string.IsNullOrEmpty(currZoneMed?.value))
							{
								var val = Convert.ToUInt16(currZoneMed.value);
								if (val > 0 && val <= THRESHOLD_DESCRIPTIONS[i].MaxValue)
								{
									valueList.Add(val);
								}
								else
								{
									valueList.Add(361);
								}
							}
							else
							{
								valueList.Add(361);
							}

							var currZoneHigh = GetTriggerZone(currTriggerLeft, zoneName.high, false);
							if (!string.IsNullOrEmpty(currZoneHigh?.value))
							{
								var val = Convert.ToUInt16(currZoneHigh.value);
								if (val > 0 && val <= THRESHOLD_DESCRIPTIONS[i].MaxValue)
								{
									valueList.Add(val);
								}
								else
								{
									valueList.Add(692);
								}
							}
							else
							{
								valueList.Add(692);
							}
						}
						else
						{
							valueList.Add(30);
							valueList.Add(361);
							valueList.Add(692);
						}

						if (valueList.Count == 0)
						{
							valueList.Add(30);
							valueList.Add(361);
							valueList.Add(692);
						}
						
						break;
					case "RightTriggerZones":
						currTriggerRight = GetTrigger(rewasdXml.common, triggerName.right, false);
						if (currTriggerRight != null)
						{
							var currZoneLow = GetTriggerZone(currTriggerRight, zoneName.low, false);
							if (!string.IsNullOrEmpty(currZoneLow?.value))
							{
								var val = Convert.ToUInt16(currZoneLow.value);
								if (val > 0 && val <= THRESHOLD_DESCRIPTIONS[i].MaxValue)
								{
									valueList.Add(val);
								}
								else
								{
									valueList.Add(30);
								}
							}
							else
							{
								valueList.Add(30);
							}
							
							var currZoneMed = GetTriggerZone(currTriggerRight, zoneName.med, false);
							if (!string.IsNullOrEmpty(currZoneMed?.value))
							{
								var val = Convert.ToUInt16(currZoneMed.value);
								if (val > 0 && val <= THRESHOLD_DESCRIPTIONS[i].MaxValue)
								{
									valueList.Add(val);
								}
								else
								{
									valueList.Add(361);
								}
							}
							else
							{
								valueList.Add(361);
							}

							var currZoneHigh = GetTriggerZone(currTriggerRight, zoneName.high, false);
							if (!string.IsNullOrEmpty(currZoneHigh?.value))
							{
								var val = Convert.ToUInt16(currZoneHigh.value);
								if (val > 0 && val <= THRESHOLD_DESCRIPTIONS[i].MaxValue)
								{
									valueList.Add(val);
								}
								else
								{
									valueList.Add(692);
								}
							}
							else
							{
								valueList.Add(692);
							}
						}
						else
						{
							valueList.Add(30);
							valueList.Add(361);
							valueList.Add(692);
						}

						if (valueList.Count == 0)
						{
							valueList.Add(30);
							valueList.Add(361);
							valueList.Add(692);
						}
						break;
				}

				if (valueList.Count > 3)
				{
					throw new Exception("Too many zone limits specified for key " + THRESHOLD_DESCRIPTIONS[i].Description);
				}

				// Only the X or trigger values are sorted. For example, file values low 20000, med
				// 10000, high 25000 become X slots 10000/20000/25000, while the Y slots keep the
				// file order.
				valueList.Sort();
				foreach (ushort value in valueList)
				{
					thresholds[THRESHOLD_DESCRIPTIONS[i].Offset + valueOffset] = value;
					valueOffset++;
				}

				foreach (ushort valueEllipse in valueEllipseList)
				{
					thresholds[THRESHOLD_DESCRIPTIONS[i].Offset + valueEllipseOffset + 12] = valueEllipse;
					valueEllipseOffset++;
				}
				

				// Fills any slot past the last written value by repeating the previous slot when
				// that slot is within the group maximum. This runs only when fewer than three
				// values were written.
				for (; valueOffset < 3; valueOffset++)
				{
					if (thresholds[THRESHOLD_DESCRIPTIONS[i].Offset + valueOffset -1] <= THRESHOLD_DESCRIPTIONS[i].MaxValue)
						thresholds[THRESHOLD_DESCRIPTIONS[i].Offset + valueOffset] = thresholds[THRESHOLD_DESCRIPTIONS[i].Offset + valueOffset -1];
					if (thresholds[THRESHOLD_DESCRIPTIONS[i].Offset + valueOffset -1 + 12] <= THRESHOLD_DESCRIPTIONS[i].MaxValue)
						thresholds[THRESHOLD_DESCRIPTIONS[i].Offset + valueOffset + 12] = thresholds[THRESHOLD_DESCRIPTIONS[i].Offset + valueOffset -1 + 12];
				}
			}
			

			// The change checks run on validated values but before the trigger range conversion,
			// so they compare against the defaults as stored in the file.
			if (IsLeftStickZonesChanged(thresholds) || IsRightStickZonesChanged(thresholds) || IsLeftTriggerZonesChanged(thresholds) || IsRightTriggerZonesChanged(thresholds))
			{
				isConfigChanged = true;
			}

			// The main collection reads hardware remaps (mainBinding true) and overwrites the
			// per-button bindings, including any earlier Unmap of a stick group.
			if (ReadBaseGamepadBindingCollection(rewasdXml.common, bindings, shiftModificators, true))
				isConfigChanged = true;

			// An axis whose hardware id names the inverted form of the same axis swaps that axis's
			// two direction remaps. For example, "stick_left_invert_y" sends Up to LeftStickDown
			// and Down to LeftStickUp.
			if (currStickLeft != null)
			{
				var curAxisY = GetStickAxis(currStickLeft, axisName.y, false);
				if (curAxisY != null && curAxisY.mapping.hardware.id == GetStickAxisMappingHardwareIdString(stickAxisMappingHardwareIdList.stick_left_invert_y))
				{
					bindings.LeftStickDirectionalGroup.UpDirectionValue.RemapedTo = GamepadButtonDescription.LeftStickDown;
					bindings.LeftStickDirectionalGroup.DownDirectionValue.RemapedTo = GamepadButtonDescription.LeftStickUp;
					isConfigChanged = true;
				}
				var curAxisX = GetStickAxis(currStickLeft, axisName.x, false);
				if (curAxisX != null && curAxisX.mapping.hardware.id == GetStickAxisMappingHardwareIdString(stickAxisMappingHardwareIdList.stick_left_invert_x))
				{
					bindings.LeftStickDirectionalGroup.LeftDirectionValue.RemapedTo = GamepadButtonDescription.LeftStickRight;
					bindings.LeftStickDirectionalGroup.RightDirectionValue.RemapedTo = GamepadButtonDescription.LeftStickLeft;
					isConfigChanged = true;
				}
			}
			if (currStickRight != null)
			{
				var curAxisY = GetStickAxis(currStickRight, axisName.y, false);
				if (curAxisY != null && curAxisY.mapping.hardware.id == GetStickAxisMappingHardwareIdString(stickAxisMappingHardwareIdList.stick_right_invert_y))
				{
					bindings.RightStickDirectionalGroup.UpDirectionValue.RemapedTo = GamepadButtonDescription.RightStickDown;
					bindings.RightStickDirectionalGroup.DownDirectionValue.RemapedTo = GamepadButtonDescription.RightStickUp;
					isConfigChanged = true;
				}
				var curAxisX = GetStickAxis(currStickRight, axisName.x, false);
				if (curAxisX != null && curAxisX.mapping.hardware.id == GetStickAxisMappingHardwareIdString(stickAxisMappingHardwareIdList.stick_right_invert_x))
				{
					bindings.RightStickDirectionalGroup.LeftDirectionValue.RemapedTo = GamepadButtonDescription.RightStickRight;
					bindings.RightStickDirectionalGroup.RightDirectionValue.RemapedTo = GamepadButtonDescription.RightStickLeft;
					isConfigChanged = true;
				}
			}
			
			// Shift elements are taken in file order as shift numbers 1 to 4. Any further elements
			// are ignored.
			if (rewasdXml.shifts.Count > 0)
			{
				int shiftModificatorOffet = 1;
				foreach (shift currShift in rewasdXml.shifts)
				{
					if (shiftModificatorOffet > 4)
					{
						break;
					}

					if (!string.IsNullOrEmpty(currShift.button_id))
					{
						// The button_id is parsed as a GamepadButton number. A button that cannot
						// act as a shift modifier is replaced by NotSelected before it is stored.
						var curButtonDescription = Array.Find(GamepadButtonDescription.GAMEPAD_BUTTON_DESCRIPTIONS, item => item.Button == (GamepadButton)Convert.ToUInt16(currShift.button_id));
						if(!curButtonDescription.Button.IsShiftModifierable())
							curButtonDescription = GamepadButtonDescription.NotSelected;

						shiftModificators[shiftModificatorOffet].GamepadButton = curButtonDescription.Button;

						// Any main binding on the shift button gets NoMap, so pressing it only
						// switches layers.
						foreach (var singleBinding in bindings.ButtonMappings)
						{
							if (Equals(singleBinding.GamepadButton,curButtonDescription.Button))
							{
								singleBinding.SingleActivator.MappedKey = KeyScanCodeV2.NoMap;
							}
						}
					}
					
					// A shift node is read only when the collection already holds a layer with
					// that number. Otherwise the element is skipped, but the number still
					// advances.
					if (bindings.IsExistShiftXBBindingCollections(shiftModificatorOffet))
					{
						if (ReadBaseGamepadBindingCollection(currShift, bindings.GetShiftXBBindingCollections(shiftModificatorOffet), shiftModificators))
							isConfigChanged = true;
					}
					
					shiftModificatorOffet++;
				}
			}

			// For each shift layer, a stick counts as compatible with the main layer when its four
			// directions and its click still carry their default hardware remaps. Only compatible
			// sticks inherit the main layer's swap and inversion.
			foreach (var shiftBinding in bindings.ShiftXBBindingCollections)
			{
				var isLeftStickDefaultHwRemap = XBUtils.IsStickDirectionDefaultHwRemap(shiftBinding.LeftStickDirectionalGroup, Stick.Left);
				var isRightStickDefaultHwRemap = XBUtils.IsStickDirectionDefaultHwRemap(shiftBinding.RightStickDirectionalGroup, Stick.Right);
				var isLeftStickClickDefaultHwRemap = Equals(shiftBinding[GamepadButton.BUTTON_9].RemapedTo, GamepadButtonDescription.LeftStickClick);
				var isRightStickClickDefaultHwRemap = Equals(shiftBinding[GamepadButton.BUTTON_10].RemapedTo, GamepadButtonDescription.RightStickClick);
				var isLeftStickBindCompatibleMain = isLeftStickDefaultHwRemap && isLeftStickClickDefaultHwRemap;
				var isRightStickBindCompatibleMain = isRightStickDefaultHwRemap && isRightStickClickDefaultHwRemap;

				if (isLeftStickBindCompatibleMain)
				{
					if (bindings.IsLeftStickSwapped || bindings.IsLeftStickXInverted || bindings.IsLeftStickYInverted)
					{
						shiftBinding.CopyInheritedValuesFromMainLeftStick();
					}
				}
                if (isRightStickBindCompatibleMain)
                {
                	if (bindings.IsRightStickSwapped || bindings.IsRightStickXInverted || bindings.IsRightStickYInverted)
                	{
                		shiftBinding.CopyInheritedValuesFromMainRightStick();
                	}
                }

                if (bindings.IsLeftStickSwapped || bindings.IsRightStickSwapped)
                {
                	var leftStickGroup = shiftBinding.LeftStickDirectionalGroup;
                	var rightStickGroup = shiftBinding.RightStickDirectionalGroup;
                
                	// The left stick's remaps are saved before the left group is overwritten, so
                	// the right stick can still receive the left stick's original targets when
                	// both sides swap.
                	var leftStickLeft = leftStickGroup.LeftDirectionValue.RemapedTo;
                	var leftStickUp = leftStickGroup.UpDirectionValue.RemapedTo;
                	var leftStickRight = leftStickGroup.RightDirectionValue.RemapedTo;
                	var leftStickDown = leftStickGroup.DownDirectionValue.RemapedTo;
                	var leftStickClick = shiftBinding[GamepadButton.BUTTON_9].RemapedTo;

                	// A swapped, compatible left stick takes the right stick's current remaps when
                	// the right stick is compatible as well. Otherwise it takes the plain right
                	// stick targets.
                	if (bindings.IsLeftStickSwapped && isLeftStickBindCompatibleMain)
                	{
                		if (isRightStickBindCompatibleMain)
                		{
                			leftStickGroup.LeftDirectionValue.RemapedTo = rightStickGroup.LeftDirectionValue.RemapedTo;
                			leftStickGroup.UpDirectionValue.RemapedTo = rightStickGroup.UpDirectionValue.RemapedTo;
                			leftStickGroup.RightDirectionValue.RemapedTo = rightStickGroup.RightDirectionValue.RemapedTo;
                			leftStickGroup.DownDirectionValue.RemapedTo = rightStickGroup.DownDirectionValue.RemapedTo;

                			shiftBinding[GamepadButton.BUTTON_9].RemapedTo = shiftBinding[GamepadButton.BUTTON_10].RemapedTo;
                		}
                		else
                		{
                			leftStickGroup.LeftDirectionValue.RemapedTo = GamepadButtonDescription.RightStickLeft;
                			leftStickGroup.RightDirectionValue.RemapedTo = GamepadButtonDescription.RightStickRight;
                			leftStickGroup.UpDirectionValue.RemapedTo = GamepadButtonDescription.RightStickUp;
                			leftStickGroup.DownDirectionValue.RemapedTo = GamepadButtonDescription.RightStickDown;
                			shiftBinding[GamepadButton.BUTTON_9].RemapedTo = GamepadButtonDescription.RightStickClick;
                		}
                	}

                	// Mirrors the left-side swap, using the saved left values so that a two-way
                	// swap exchanges the sticks instead of copying one onto both.
                	if (bindings.IsRightStickSwapped && isRightStickBindCompatibleMain)
                	{
                		if (isLeftStickBindCompatibleMain)
                		{
                			rightStickGroup.LeftDirectionValue.RemapedTo = leftStickLeft;
                			rightStickGroup.UpDirectionValue.RemapedTo = leftStickUp;
                			rightStickGroup.RightDirectionValue.RemapedTo = leftStickRight;
                			rightStickGroup.DownDirectionValue.RemapedTo = leftStickDown;

                			shiftBinding[GamepadButton.BUTTON_10].RemapedTo = leftStickClick;
                		}
                		else
                		{
                			rightStickGroup.LeftDirectionValue.RemapedTo = GamepadButtonDescription.LeftStickLeft;
                			rightStickGroup.RightDirectionValue.RemapedTo = GamepadButtonDescription.LeftStickRight;
                			rightStickGroup.UpDirectionValue.RemapedTo = GamepadButtonDescription.LeftStickUp;
                			rightStickGroup.DownDirectionValue.RemapedTo = GamepadButtonDescription.LeftStickDown;
                			shiftBinding[GamepadButton.BUTTON_10].RemapedTo = GamepadButtonDescription.LeftStickClick;
                		}
                	}
                }
                
				// Inversion runs after the swap, so it acts on the already swapped direction
				// remaps of the shift layer.
				if (isLeftStickBindCompatibleMain)
				{
					if (bindings.IsLeftStickXInverted || bindings.IsLeftStickYInverted)
					{
						if (bindings.IsLeftStickXInverted)
						{
							shiftBinding.LeftStickDirectionalGroup.InvertStickX(false, true);
						}
						if (bindings.IsLeftStickYInverted)
						{
							shiftBinding.LeftStickDirectionalGroup.InvertStickY(false, true);
						}
					}
				}
				if (isRightStickBindCompatibleMain)
				{
					if (bindings.IsRightStickXInverted || bindings.IsRightStickYInverted)
					{
						if (bindings.IsRightStickXInverted)
						{
							shiftBinding.RightStickDirectionalGroup.InvertStickX(false, true);
						}
						if (bindings.IsRightStickYInverted)
						{
							shiftBinding.RightStickDirectionalGroup.InvertStickY(false, true);
						}
					}
				}
			}
			
			// The conversion runs on the whole array after all change checks. Only the trigger Low
			// slots among the converted values are copied into bindings below.
			XBUtils.ConvertTriggerThresholdsToNewRange(ref thresholds);
			
			// Overwrites any XLow set from a hardware deadzone curve with the validated low
			// threshold.
			bindings.LeftStickDirectionalGroup.XLow = thresholds[0];
			bindings.LeftStickDirectionalGroup.XMed = thresholds[1];
			bindings.LeftStickDirectionalGroup.XHigh = thresholds[2];
			bindings.LeftStickDirectionalGroup.YLow = thresholds[12];
			bindings.LeftStickDirectionalGroup.YMed = thresholds[13];
			bindings.LeftStickDirectionalGroup.YHigh = thresholds[14];
			bindings.RightStickDirectionalGroup.XLow = thresholds[3];
			bindings.RightStickDirectionalGroup.XMed = thresholds[4];
			bindings.RightStickDirectionalGroup.XHigh = thresholds[5];
			bindings.RightStickDirectionalGroup.YLow = thresholds[15];
			bindings.RightStickDirectionalGroup.YMed = thresholds[16];
			bindings.RightStickDirectionalGroup.YHigh = thresholds[17];
			bindings.LeftTrigger.Low = thresholds[6];
			bindings.RightTrigger.Low = thresholds[9];
			
			return isConfigChanged;
		}
		/// <summary>
		/// Exceptions from loading or parsing the file propagate to the caller.
		/// </summary>
		public bool ReadBindingsFromFile(string fileName, MainXBBindingCollection bindings)
		{
			var rewasdXml = rewasd.LoadFromFile(fileName);
			return ReadBindingsFromFileInternal(rewasdXml, bindings);
		}

		/// <summary>
		/// Unlike ReadBindingsFromFile, any exception from deserializing or reading is caught,
		/// traced, handed back through exception, and turned into a false result. A false result
		/// can therefore mean either no changes or a failure, and exception tells them apart.
		/// </summary>
		public bool ReadBindingsFromXmlContent(string xmlContent, MainXBBindingCollection bindings, out Exception exception)
		{
			exception = null;
			
			try
			{
				var rewasdXml = rewasd.Deserialize(xmlContent);
				return ReadBindingsFromFileInternal(rewasdXml, bindings);
			}
			catch (Exception e)
			{
				exception = e;
				Tracer.TraceWrite("reWASDconfigWrapper_1_2: ReadBindingsFromXmlContent: Exception: " + e.Message);
			}

			return false;
		}
		
		/// <summary>
		/// Returns the inner text of the first element with the given tag name anywhere in the
		/// file. Any load or parse error is swallowed and yields false with an empty value.
		/// </summary>
		public bool GetNodeValue(string fileName, string nodeName, out string value)
		{
			value = "";
			try
			{
				var xmlDoc = new XmlDocument();
				xmlDoc.Load(fileName);
				var nodes = xmlDoc.GetElementsByTagName(nodeName);
				if (nodes.Count > 0)
				{
					value = nodes[0].InnerText;
					return true;
				}
			}
			catch (Exception)
			{
			}
			return false;
		}

		/// <summary>
		/// Set only by the constructor, and not read by the methods shown here.
		/// </summary>
		private rewasd _reWASDconfig { get; set; }
		
		/// <summary>
		/// Adds a single-argument TryGetValue that returns null for a missing key instead of
		/// throwing, alongside the inherited out-parameter form.
		/// </summary>
		private class ShiftModificatorDictionary : Dictionary<int,ShiftModificator>
		{
			public ShiftModificator TryGetValue(int key)
			{
				if (!ContainsKey(key))
				{
					return null;
				}
				
				return this[key];
			}
		}
		
		/// <summary>
		/// Stores its shift number and the dictionary it belongs to. ReadBindingsFromFileInternal
		/// assigns the button that activates the shift.
		/// </summary>
		private class ShiftModificator : AssociatedControllerButton
		{
			public int ShiftModificatorNum { get; set; }
			public ShiftModificatorDictionary HostCollection { get; set; }
			
			public string Description { get; set; }
			public bool IsToggle { get; set; }

			public ShiftModificator(ShiftModificatorDictionary hostCollection, int shiftModificatorNum)
			{
				HostCollection = hostCollection;
				ShiftModificatorNum = shiftModificatorNum;
			}
		}
	}
}
