/*
 * Converts stick, gyro and LED settings held in memory into the version 3.0 JSON config objects,
 * as part of ConfigJSON_3_0. The stick and gyro writers copy a setting into the target object only
 * when it differs from a fixed value, so untouched fields keep whatever the target already held.
 * For a squared stick written outside a shift, WriteVirtualDeviceSticksSettings passes its
 * deflection points to FillStickDeflection. That method may reset an inconsistent curve in place
 * and then records the points as numbered curve entries. WriteLedSettings reads the JSON tree
 * through JsonGet and the Led lookup helpers. It writes the default LED from the first
 * AdditionalData item and one shift element for each later item that has an LED mode.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using JalraLia.NET.Common.ColorStuff;
using Newtonsoft.Json;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Infrastructure.LED;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XBBindingDirectionalGroups;
using XBEliteWPF.Utils.Wrappers;

namespace reWASDCommon.Infrastructure.JSONModel;

public partial class ConfigJSON_3_0
{
	/// <summary>
	/// Writes the four-point curve in stickDeflection into curves.Points, whose Horizontal and
	/// Vertical lists hold entries keyed by Id. It returns at once on a null curves. Otherwise it
	/// makes sure both lists hold entries with Id 1 and 2, repairs a non-ascending curve inside
	/// stickDeflection itself, and then picks one of three layouts. stickDeflection is dereferenced
	/// without a null check, so callers must pass a value.
	/// </summary>
	private void FillStickDeflection(reWASDConfigJSON_3_0.Curves curves, JALRALIA_GAMEPAD_STICK_DEFLECTION_NPROPCHANGE? stickDeflection, BaseDirectionalAnalogGroup? analogGroup = null)
	{
		if (curves == null)
		{
			return;
		}
		if (curves.Points == null)
		{
			curves.Points = new reWASDConfigJSON_3_0.Points();
		}
		if (curves.Points.Horizontal == null)
		{
			curves.Points.Horizontal = new List<reWASDConfigJSON_3_0.AnalogButtonId>();
		}
		if (curves.Points.Vertical == null)
		{
			curves.Points.Vertical = new List<reWASDConfigJSON_3_0.AnalogButtonId>();
		}
		// Ids 1 and 2 are added only when missing, so existing entries are reused and never
		// duplicated; entries with other Ids are left untouched at this point.
		if (!curves.Points.Horizontal.Exists((reWASDConfigJSON_3_0.AnalogButtonId x) => x.Id == 1L))
		{
			curves.Points.Horizontal.Add(new reWASDConfigJSON_3_0.AnalogButtonId
			{
				Id = 1L
			});
		}
		if (!curves.Points.Horizontal.Exists((reWASDConfigJSON_3_0.AnalogButtonId x) => x.Id == 2L))
		{
			curves.Points.Horizontal.Add(new reWASDConfigJSON_3_0.AnalogButtonId
			{
				Id = 2L
			});
		}
		if (!curves.Points.Vertical.Exists((reWASDConfigJSON_3_0.AnalogButtonId x) => x.Id == 1L))
		{
			curves.Points.Vertical.Add(new reWASDConfigJSON_3_0.AnalogButtonId
			{
				Id = 1L
			});
		}
		if (!curves.Points.Vertical.Exists((reWASDConfigJSON_3_0.AnalogButtonId x) => x.Id == 2L))
		{
			curves.Points.Vertical.Add(new reWASDConfigJSON_3_0.AnalogButtonId
			{
				Id = 2L
			});
		}
		// Compares each point with the next one (pairs 0-1, 1-2 and 2-3) on both axes. A drop in
		// TravelDistance or NewValue anywhere means the curve is not ascending, so the whole curve
		// is replaced by a default and the loop stops.
		for (int i = 0; i < 3; i++)
		{
			if (stickDeflection.HorizontalPoint[i].TravelDistance > stickDeflection.HorizontalPoint[i + 1].TravelDistance || stickDeflection.HorizontalPoint[i].NewValue > stickDeflection.HorizontalPoint[i + 1].NewValue || stickDeflection.VerticalPoint[i].TravelDistance > stickDeflection.VerticalPoint[i + 1].TravelDistance || stickDeflection.VerticalPoint[i].NewValue > stickDeflection.VerticalPoint[i + 1].NewValue)
			{
				// The default depends on the analog group: gyro tilt, any trackpad, or the plain
				// stick values when no group is given, as with WriteVirtualDeviceSticksSettings.
				// Only points 0 and 2 are set here; the other points are copied from them below.
				if (analogGroup?.IsGyroTiltGroup == true)
				{
					stickDeflection.HorizontalPoint[0].TravelDistance = 8000;
					stickDeflection.HorizontalPoint[0].NewValue = 16000;
					stickDeflection.HorizontalPoint[2].TravelDistance = 16384;
					stickDeflection.HorizontalPoint[2].NewValue = 32768;
				}
				else if (analogGroup?.IsAnyTrackPadGroup == true)
				{
					stickDeflection.HorizontalPoint[0].TravelDistance = 8190;
					stickDeflection.HorizontalPoint[0].NewValue = 9584;
					stickDeflection.HorizontalPoint[2].TravelDistance = 28000;
					stickDeflection.HorizontalPoint[2].NewValue = 32768;
				}
				else
				{
					stickDeflection.HorizontalPoint[0].TravelDistance = 8190;
					stickDeflection.HorizontalPoint[0].NewValue = 8195;
					stickDeflection.HorizontalPoint[2].TravelDistance = 24575;
					stickDeflection.HorizontalPoint[2].NewValue = 24575;
				}
				// Copying point 0 to 1 and point 2 to 3, then the horizontal points onto the
				// vertical axis, leaves equal pairs on both axes, so a reset curve always takes
				// the two-point branch below. For the plain default this gives (8190, 8195) twice
				// and (24575, 24575) twice.
				stickDeflection.HorizontalPoint[1] = stickDeflection.HorizontalPoint[0];
				stickDeflection.HorizontalPoint[3] = stickDeflection.HorizontalPoint[2];
				stickDeflection.VerticalPoint[0] = stickDeflection.HorizontalPoint[0];
				stickDeflection.VerticalPoint[1] = stickDeflection.HorizontalPoint[1];
				stickDeflection.VerticalPoint[2] = stickDeflection.HorizontalPoint[2];
				stickDeflection.VerticalPoint[3] = stickDeflection.HorizontalPoint[3];
				break;
			}
		}
		// The Id 1 and Id 2 entries are guaranteed by the steps above; each write below still
		// checks for null.
		reWASDConfigJSON_3_0.AnalogButtonId analogButtonId = curves.Points.Horizontal.Find((reWASDConfigJSON_3_0.AnalogButtonId x) => x.Id == 1L);
		reWASDConfigJSON_3_0.AnalogButtonId analogButtonId2 = curves.Points.Vertical.Find((reWASDConfigJSON_3_0.AnalogButtonId x) => x.Id == 1L);
		reWASDConfigJSON_3_0.AnalogButtonId analogButtonId3 = curves.Points.Horizontal.Find((reWASDConfigJSON_3_0.AnalogButtonId x) => x.Id == 2L);
		reWASDConfigJSON_3_0.AnalogButtonId analogButtonId4 = curves.Points.Vertical.Find((reWASDConfigJSON_3_0.AnalogButtonId x) => x.Id == 2L);
		// Two-point layout, tested on the horizontal axis only: point 0 equals point 1 and point 2
		// equals point 3. Id 1 takes point 0 and Id 2 takes point 2, with each axis read from its
		// own points. With the plain default, Id 1 gets Travel 8190 and Value 8195, and Id 2 gets
		// Travel 24575 and Value 24575.
		if (stickDeflection.HorizontalPoint[0].TravelDistance == stickDeflection.HorizontalPoint[1].TravelDistance && stickDeflection.HorizontalPoint[0].NewValue == stickDeflection.HorizontalPoint[1].NewValue && stickDeflection.HorizontalPoint[2].TravelDistance == stickDeflection.HorizontalPoint[3].TravelDistance && stickDeflection.HorizontalPoint[2].NewValue == stickDeflection.HorizontalPoint[3].NewValue)
		{
			if (analogButtonId != null)
			{
				analogButtonId.Value = stickDeflection.HorizontalPoint[0].NewValue;
				analogButtonId.Travel = stickDeflection.HorizontalPoint[0].TravelDistance;
			}
			if (analogButtonId2 != null)
			{
				analogButtonId2.Value = stickDeflection.VerticalPoint[0].NewValue;
				analogButtonId2.Travel = stickDeflection.VerticalPoint[0].TravelDistance;
			}
			if (analogButtonId3 != null)
			{
				analogButtonId3.Value = stickDeflection.HorizontalPoint[2].NewValue;
				analogButtonId3.Travel = stickDeflection.HorizontalPoint[2].TravelDistance;
			}
			if (analogButtonId4 != null)
			{
				analogButtonId4.Value = stickDeflection.VerticalPoint[2].NewValue;
				analogButtonId4.Travel = stickDeflection.VerticalPoint[2].TravelDistance;
			}
		}
		else if (stickDeflection.HorizontalPoint[0].TravelDistance != stickDeflection.HorizontalPoint[1].TravelDistance && stickDeflection.HorizontalPoint[0].NewValue != stickDeflection.HorizontalPoint[1].NewValue && stickDeflection.HorizontalPoint[1].TravelDistance == stickDeflection.HorizontalPoint[2].TravelDistance && stickDeflection.HorizontalPoint[1].NewValue == stickDeflection.HorizontalPoint[2].NewValue && stickDeflection.HorizontalPoint[2].TravelDistance == stickDeflection.HorizontalPoint[3].TravelDistance && stickDeflection.HorizontalPoint[2].NewValue == stickDeflection.HorizontalPoint[3].NewValue)
		{
			// This branch is reached when point 0 differs from point 1 in both travel and value
			// while points 1, 2 and 3 are equal on the horizontal axis. It writes the same two
			// entries as the branch above.
			if (analogButtonId != null)
			{
				analogButtonId.Value = stickDeflection.HorizontalPoint[0].NewValue;
				analogButtonId.Travel = stickDeflection.HorizontalPoint[0].TravelDistance;
			}
			if (analogButtonId2 != null)
			{
				analogButtonId2.Value = stickDeflection.VerticalPoint[0].NewValue;
				analogButtonId2.Travel = stickDeflection.VerticalPoint[0].TravelDistance;
			}
			if (analogButtonId3 != null)
			{
				analogButtonId3.Value = stickDeflection.HorizontalPoint[2].NewValue;
				analogButtonId3.Travel = stickDeflection.HorizontalPoint[2].TravelDistance;
			}
			if (analogButtonId4 != null)
			{
				analogButtonId4.Value = stickDeflection.VerticalPoint[2].NewValue;
				analogButtonId4.Travel = stickDeflection.VerticalPoint[2].TravelDistance;
			}
			// Point 1 is then overwritten with point 0 on both axes, the vertical one taking the
			// horizontal value. For example, points (1000, 2000), (5000, 6000), (5000, 6000),
			// (5000, 6000) give Id 1 = (1000, 2000) and Id 2 = (5000, 6000), and point 1 becomes
			// (1000, 2000).
			stickDeflection.HorizontalPoint[1] = stickDeflection.HorizontalPoint[0];
			stickDeflection.VerticalPoint[1] = stickDeflection.HorizontalPoint[1];
		}
		else
		{
			// Any other shape needs three or four entries. Id 3 is ensured here, and Id 4 only
			// when the check below finds the last point different from the third.
			if (!curves.Points.Horizontal.Exists((reWASDConfigJSON_3_0.AnalogButtonId x) => x.Id == 3L))
			{
				curves.Points.Horizontal.Add(new reWASDConfigJSON_3_0.AnalogButtonId
				{
					Id = 3L
				});
			}
			if (!curves.Points.Vertical.Exists((reWASDConfigJSON_3_0.AnalogButtonId x) => x.Id == 3L))
			{
				curves.Points.Vertical.Add(new reWASDConfigJSON_3_0.AnalogButtonId
				{
					Id = 3L
				});
			}
			// When no Id 4 entries are added here, an Id 4 entry already present in the lists is
			// still found below and overwritten with point 3.
			if (stickDeflection.HorizontalPoint[3].TravelDistance != stickDeflection.HorizontalPoint[2].TravelDistance || stickDeflection.HorizontalPoint[3].NewValue != stickDeflection.HorizontalPoint[2].NewValue || stickDeflection.VerticalPoint[3].TravelDistance != stickDeflection.HorizontalPoint[2].TravelDistance || stickDeflection.VerticalPoint[3].NewValue != stickDeflection.VerticalPoint[2].NewValue)
			{
				if (!curves.Points.Horizontal.Exists((reWASDConfigJSON_3_0.AnalogButtonId x) => x.Id == 4L))
				{
					curves.Points.Horizontal.Add(new reWASDConfigJSON_3_0.AnalogButtonId
					{
						Id = 4L
					});
				}
				if (!curves.Points.Vertical.Exists((reWASDConfigJSON_3_0.AnalogButtonId x) => x.Id == 4L))
				{
					curves.Points.Vertical.Add(new reWASDConfigJSON_3_0.AnalogButtonId
					{
						Id = 4L
					});
				}
			}
			reWASDConfigJSON_3_0.AnalogButtonId analogButtonId5 = curves.Points.Horizontal.Find((reWASDConfigJSON_3_0.AnalogButtonId x) => x.Id == 3L);
			reWASDConfigJSON_3_0.AnalogButtonId analogButtonId6 = curves.Points.Vertical.Find((reWASDConfigJSON_3_0.AnalogButtonId x) => x.Id == 3L);
			reWASDConfigJSON_3_0.AnalogButtonId analogButtonId7 = curves.Points.Horizontal.Find((reWASDConfigJSON_3_0.AnalogButtonId x) => x.Id == 4L);
			reWASDConfigJSON_3_0.AnalogButtonId analogButtonId8 = curves.Points.Vertical.Find((reWASDConfigJSON_3_0.AnalogButtonId x) => x.Id == 4L);
			// In this layout Ids 1 to 4 take horizontal points 0 to 3 in order. The horizontal and
			// vertical entries are both filled from the horizontal points.
			if (analogButtonId != null)
			{
				analogButtonId.Value = stickDeflection.HorizontalPoint[0].NewValue;
				analogButtonId.Travel = stickDeflection.HorizontalPoint[0].TravelDistance;
			}
			if (analogButtonId2 != null)
			{
				analogButtonId2.Value = stickDeflection.HorizontalPoint[0].NewValue;
				analogButtonId2.Travel = stickDeflection.HorizontalPoint[0].TravelDistance;
			}
			if (analogButtonId3 != null)
			{
				analogButtonId3.Value = stickDeflection.HorizontalPoint[1].NewValue;
				analogButtonId3.Travel = stickDeflection.HorizontalPoint[1].TravelDistance;
			}
			if (analogButtonId4 != null)
			{
				analogButtonId4.Value = stickDeflection.HorizontalPoint[1].NewValue;
				analogButtonId4.Travel = stickDeflection.HorizontalPoint[1].TravelDistance;
			}
			if (analogButtonId5 != null)
			{
				analogButtonId5.Value = stickDeflection.HorizontalPoint[2].NewValue;
				analogButtonId5.Travel = stickDeflection.HorizontalPoint[2].TravelDistance;
			}
			if (analogButtonId6 != null)
			{
				analogButtonId6.Value = stickDeflection.HorizontalPoint[2].NewValue;
				analogButtonId6.Travel = stickDeflection.HorizontalPoint[2].TravelDistance;
			}
			if (analogButtonId7 != null)
			{
				analogButtonId7.Value = stickDeflection.HorizontalPoint[3].NewValue;
				analogButtonId7.Travel = stickDeflection.HorizontalPoint[3].TravelDistance;
			}
			if (analogButtonId8 != null)
			{
				analogButtonId8.Value = stickDeflection.HorizontalPoint[3].NewValue;
				analogButtonId8.Travel = stickDeflection.HorizontalPoint[3].TravelDistance;
			}
		}
	}

	/// <summary>
	/// Copies gyro settings into the ref virtualGyro, writing each field only when it differs from
	/// a fixed value (1, 50, 0 and 300, in the order of the checks). A field at that value keeps
	/// whatever virtualGyro already held; for example, a MaxDeflection of 50 is not written but 60
	/// is.
	/// </summary>
	private void WriteVirtualDeviceGyroSettings(ref reWASDConfigJSON_3_0.VirtualStick virtualGyro, VirtualGyroSettings virtualGyroSettings, bool isShift = false)
	{
		if (virtualGyroSettings.InitialDeflection != 1)
		{
			virtualGyro.InitialDeflection = virtualGyroSettings.InitialDeflection;
		}
		if (virtualGyroSettings.MaxDeflection != 50)
		{
			virtualGyro.MaxDeflection = virtualGyroSettings.MaxDeflection;
		}
		if (virtualGyroSettings.Acceleration != 0)
		{
			virtualGyro.Acceleration = virtualGyroSettings.Acceleration;
		}
		if (virtualGyroSettings.MultiplierX != 300)
		{
			virtualGyro.MultiplierX = virtualGyroSettings.MultiplierX;
		}
	}

	/// <summary>
	/// Copies stick settings into the ref virtualStick under the same differs-from-a-fixed-value
	/// rule. The fixed values are 7000, 32768, 8, 1 and 1 for InitialDeflection, MaxDeflection,
	/// InitialSpeed, Acceleration and MultiplierX.
	/// </summary>
	private void WriteVirtualDeviceSticksSettings(ref reWASDConfigJSON_3_0.VirtualStick virtualStick, VirtualStickSettings virtualStickSettings, bool writeExternalNintendoSwitchProStickFlashDeadzone = false, bool isShift = false)
	{
		if (virtualStickSettings.InitialDeflection != 7000)
		{
			virtualStick.InitialDeflection = virtualStickSettings.InitialDeflection;
		}
		if (virtualStickSettings.MaxDeflection != 32768)
		{
			virtualStick.MaxDeflection = virtualStickSettings.MaxDeflection;
		}
		if (virtualStickSettings.InitialSpeed != 8)
		{
			virtualStick.InitialSpeed = virtualStickSettings.InitialSpeed;
		}
		if (virtualStickSettings.Acceleration != 1)
		{
			virtualStick.Acceleration = virtualStickSettings.Acceleration;
		}
		if (virtualStickSettings.MultiplierX != 1)
		{
			virtualStick.MultiplierX = virtualStickSettings.MultiplierX;
		}
		// Y values are written only for a non-radial stick, and each only when it differs from its
		// X counterpart; a radial stick writes no Y fields. For example, InitialSpeed 8 with
		// InitialSpeedY 12 writes InitialSpeedY 12 but no InitialSpeed.
		if (!virtualStickSettings.IsRadial)
		{
			if (virtualStickSettings.InitialDeflectionY != virtualStickSettings.InitialDeflection)
			{
				virtualStick.InitialDeflectionY = virtualStickSettings.InitialDeflectionY;
			}
			if (virtualStickSettings.InitialSpeedY != virtualStickSettings.InitialSpeed)
			{
				virtualStick.InitialSpeedY = virtualStickSettings.InitialSpeedY;
			}
			if (virtualStickSettings.AccelerationY != virtualStickSettings.Acceleration)
			{
				virtualStick.AccelerationY = virtualStickSettings.AccelerationY;
			}
			if (virtualStickSettings.MultiplierY != virtualStickSettings.MultiplierX)
			{
				virtualStick.MultiplierY = virtualStickSettings.MultiplierY;
			}
		}
		// FlashDeadzone is written only when the caller asks for it and the value is neither 150
		// nor above 1500. A value of 1500 is written, 1501 is not.
		if (writeExternalNintendoSwitchProStickFlashDeadzone && virtualStickSettings.NintendoSwitchProStickFlashDeadzone != 150 && virtualStickSettings.NintendoSwitchProStickFlashDeadzone <= 1500)
		{
			virtualStick.FlashDeadzone = virtualStickSettings.NintendoSwitchProStickFlashDeadzone;
		}
		// The curve is written only outside a shift, for a squared stick with SquareSettings
		// present and at least one horizontal point whose NewValue is non-zero. A null
		// HorizontalPoint, or one whose points all have NewValue 0, writes no curve.
		if (!isShift && virtualStickSettings.IsSquared && virtualStickSettings.SquareSettings != null && virtualStickSettings.SquareSettings.HorizontalPoint?.Any((JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT_Wrapper x) => x?.NewValue != 0) == true)
		{
			if (virtualStick.Curves == null)
			{
				virtualStick.Curves = new reWASDConfigJSON_3_0.Curves();
			}
			// Curves is created on demand above. No analog group is passed, so a non-ascending
			// curve is reset to the plain stick default.
			FillStickDeflection(virtualStick.Curves, virtualStickSettings.SquareSettings);
		}
	}

	/// <summary>
	/// Replaces the list contents with the colour's R, G and B components in that order, so the
	/// list ends with exactly three values.
	/// </summary>
	private void LedFillRGB(ref List<long> led, zColor ledColor)
	{
		led.Clear();
		led.Add(ledColor.R);
		led.Add(ledColor.G);
		led.Add(ledColor.B);
	}

	/// <summary>
	/// Maps the LED mode one to one onto the JSON mode; None and any value without a case fall back
	/// to Solid.
	/// </summary>
	private reWASDConfigJSON_3_0.LedDefaultMode LedConvertColorMode(LEDColorMode ledColorMode)
	{
		return ledColorMode switch
		{
			LEDColorMode.Solid => reWASDConfigJSON_3_0.LedDefaultMode.Solid, 
			LEDColorMode.Shimmer => reWASDConfigJSON_3_0.LedDefaultMode.Shimmer, 
			LEDColorMode.Heartbeat => reWASDConfigJSON_3_0.LedDefaultMode.Heartbeat, 
			LEDColorMode.Stroboscope => reWASDConfigJSON_3_0.LedDefaultMode.Stroboscope, 
			LEDColorMode.Rainbow => reWASDConfigJSON_3_0.LedDefaultMode.Rainbow, 
			LEDColorMode.Breath => reWASDConfigJSON_3_0.LedDefaultMode.Breath, 
			LEDColorMode.None => reWASDConfigJSON_3_0.LedDefaultMode.Solid, 
			_ => reWASDConfigJSON_3_0.LedDefaultMode.Solid, 
		};
	}

	/// <summary>
	/// Writes the LED section of the JSON tree from configData.AdditionalData: item 0 drives the
	/// default LED and each later index drives a shift. Returns false when the tree, the Led class
	/// or the shift list cannot be obtained, and true otherwise, including when there is nothing to
	/// write.
	/// </summary>
	private bool WriteLedSettings(ConfigData configData)
	{
		reWASDConfigJSON_3_0.RewasdJson rewasdJson = JsonGet(false);
		if (rewasdJson == null)
		{
			return false;
		}
		// If AdditionalData is empty or every item has mode None, nothing is written, the Led
		// class is not requested, and the result is still true.
		if (!configData.AdditionalData.Any((ConfigData.AdditionalDataItem x) => x.LEDSettings.LEDColorMode != LEDColorMode.None))
		{
			return true;
		}
		// Records whether any item with a ShiftIndex above 0 has an LED mode. Without such an item
		// the shift list is never touched.
		bool flag = configData.AdditionalData.Any((ConfigData.AdditionalDataItem x) => x.LEDSettings.ShiftIndex > 0 && x.LEDSettings.LEDColorMode != LEDColorMode.None);
		if (JsonGetConfigLedClass(ref rewasdJson, writeChanges: true) is not reWASDConfigJSON_3_0.LedClass ledClass)
		{
			return false;
		}
		// The default block needs at least one item, a non-empty ColorCollection and a mode on
		// item 0. If the default class cannot be obtained, the method skips to the shifts instead
		// of failing.
		if (configData.AdditionalData.Count > 0 && LedConstants.ColorCollection.Count > 0 && configData.AdditionalData[0].LEDSettings.LEDColorMode != LEDColorMode.None && JsonGetConfigLedDefaultClass(ref ledClass, writeChanges: true) is reWASDConfigJSON_3_0.LedDefaultClass ledDefaultClass)
		{
			ledDefaultClass.Mode = LedConvertColorMode(configData.AdditionalData[0].LEDSettings.LEDColorMode);
			// Loop is set only when true, so a false IsLoop leaves whatever the class already
			// held.
			if (configData.AdditionalData[0].LEDSettings.IsLoop)
			{
				ledDefaultClass.Loop = true;
			}
			// Colours are written only when item 0's colour differs from ColorCollection[0] in any
			// channel; a matching colour leaves Colors untouched. When written, Colors is cleared
			// and receives a single [R, G, B] list.
			if (configData.AdditionalData[0].LEDSettings.LEDColor.R != LedConstants.ColorCollection[0].R || configData.AdditionalData[0].LEDSettings.LEDColor.G != LedConstants.ColorCollection[0].G || configData.AdditionalData[0].LEDSettings.LEDColor.B != LedConstants.ColorCollection[0].B)
			{
				if (ledDefaultClass.Colors == null)
				{
					ledDefaultClass.Colors = new List<List<long>>();
				}
				ledDefaultClass.Colors.Clear();
				List<long> led = new List<long>();
				LedFillRGB(ref led, configData.AdditionalData[0].LEDSettings.LEDColor);
				ledDefaultClass.Colors.Add(led);
			}
		}
		// With only one item there are no shifts to write, so the shift list is left untouched.
		if (!flag || configData.AdditionalData.Count == 1)
		{
			return true;
		}
		if (JsonGetConfigLedShiftElementList(ref ledClass, writeChanges: true) is not List<reWASDConfigJSON_3_0.LedShiftElement> list)
		{
			return false;
		}
		// Clearing first rebuilds the shift list on each call, so elements from an earlier write
		// do not linger or repeat.
		list.Clear();
		for (int i = 1; i < configData.AdditionalData.Count; i++)
		{
			// Items with mode None and items past the end of ColorCollection produce no element,
			// which leaves a gap in ShiftId. ShiftId is the list index i, not
			// LEDSettings.ShiftIndex. For example, three items where item 1 is None and item 2 is
			// Breath with a non-default colour give one element: ShiftId 2, Mode Breath, Colors
			// [[R, G, B]].
			if (i < configData.AdditionalData.Count && i < LedConstants.ColorCollection.Count && configData.AdditionalData[i].LEDSettings.LEDColorMode != LEDColorMode.None)
			{
				reWASDConfigJSON_3_0.LedShiftElement ledShiftElement = new reWASDConfigJSON_3_0.LedShiftElement
				{
					ShiftId = i,
					Mode = LedConvertColorMode(configData.AdditionalData[i].LEDSettings.LEDColorMode)
				};
				if (configData.AdditionalData[i].LEDSettings.IsLoop)
				{
					ledShiftElement.Loop = true;
				}
				// Each shift uses the same rule as the default LED, compared against
				// ColorCollection[i]: the colour is written only when at least one channel
				// differs.
				if (configData.AdditionalData[i].LEDSettings.LEDColor.R != LedConstants.ColorCollection[i].R || configData.AdditionalData[i].LEDSettings.LEDColor.G != LedConstants.ColorCollection[i].G || configData.AdditionalData[i].LEDSettings.LEDColor.B != LedConstants.ColorCollection[i].B)
				{
					if (ledShiftElement.Colors == null)
					{
						ledShiftElement.Colors = new List<List<long>>();
					}
					ledShiftElement.Colors.Clear();
					List<long> led2 = new List<long>();
					LedFillRGB(ref led2, configData.AdditionalData[i].LEDSettings.LEDColor);
					ledShiftElement.Colors.Add(led2);
				}
				list.Add(ledShiftElement);
			}
		}
		return true;
	}
}
