/*
 * Builds byte macros for Sony DualSense adaptive-trigger effects, plus the press/release macro
 * pair that routes a stick or touchpad group to a virtual stick or a flick stick. Each trigger
 * macro is a chain of 4-byte records joined with SelectMany, ending in a record that carries a
 * one-bit controller mask. The shift-layer compiler picks, per trigger, between a reset, the
 * shift's own effect, or the inherited main settings. The all-controllers reset and the
 * analog-group compiler pass their bytes to AddCustomMacrosToList, which registers them in the
 * profile and updates the shared macro counters and lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalraLia.NET.Common.Utils;
using BelsaZo;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XBBindingDirectionalGroups;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Utils.Extensions;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Infrastructure.KeyBindingsModel;

namespace reWASDCommon.MacroCompilers;

public static partial class MacroCompiler
{
	/// <summary>
	/// For non-DualSense controllers this returns null. Otherwise it returns a possibly empty
	/// array: the left-trigger part comes first, then the right, then any inherited main settings.
	/// A shift trigger that is neither DoNotInherit nor inherited, and that equals the main
	/// settings, adds no bytes.
	/// </summary>
	private static byte[] CompileAdaptiveTriggerSettingsInShift(byte controllerIndex, ControllerTypeEnum controllerType, MainXBBindingCollection bindingCollection, int shiftIndex)
	{
		if (!controllerType.IsAnySonyDualSense())
		{
			return null;
		}
		List<byte[]> list = new List<byte[]>();
		if (bindingCollection.ShiftXBBindingCollections[shiftIndex].AdaptiveLeftTriggerSettings != null)
		{
			// DoNotInherit drops back to a reset, but only when the main layer has left-trigger
			// settings that need to be cleared.
			if (bindingCollection.ShiftXBBindingCollections[shiftIndex].AdaptiveLeftTriggerSettings.IsDoNotInherit)
			{
				if (bindingCollection.IsMainAdaptiveLeftTriggerSettingsPresent())
				{
					list.Add(CompileSonyDualSenseAdaptiveTriggerResetEffects(controllerIndex, Stick.Left));
				}
			}
			else if (!bindingCollection.ShiftXBBindingCollections[shiftIndex].AdaptiveLeftTriggerSettings.IsInherited && !bindingCollection.ShiftXBBindingCollections[shiftIndex].AdaptiveLeftTriggerSettings.EqualTo(bindingCollection.AdaptiveLeftTriggerSettings))
			{
				byte[] array = CompileSonyDualSenseAdaptiveTriggerEffects(controllerIndex, Stick.Left, bindingCollection.ShiftXBBindingCollections[shiftIndex].AdaptiveLeftTriggerSettings);
				if (array != null)
				{
					list.Add(array);
				}
			}
		}
		if (bindingCollection.ShiftXBBindingCollections[shiftIndex].AdaptiveRightTriggerSettings != null)
		{
			if (bindingCollection.ShiftXBBindingCollections[shiftIndex].AdaptiveRightTriggerSettings.IsDoNotInherit)
			{
				if (bindingCollection.IsMainAdaptiveRightTriggerSettingsPresent())
				{
					list.Add(CompileSonyDualSenseAdaptiveTriggerResetEffects(controllerIndex, Stick.Right));
				}
			}
			else if (!bindingCollection.ShiftXBBindingCollections[shiftIndex].AdaptiveRightTriggerSettings.IsInherited && !bindingCollection.ShiftXBBindingCollections[shiftIndex].AdaptiveRightTriggerSettings.EqualTo(bindingCollection.AdaptiveRightTriggerSettings))
			{
				byte[] array2 = CompileSonyDualSenseAdaptiveTriggerEffects(controllerIndex, Stick.Right, bindingCollection.ShiftXBBindingCollections[shiftIndex].AdaptiveRightTriggerSettings);
				if (array2 != null)
				{
					list.Add(array2);
				}
			}
		}
		// A missing or inherited shift setting falls back to CompileAdaptiveTriggerSettings with
		// the flag pair (false, true); the right trigger uses (true, false). Null or empty results
		// are skipped.
		if (bindingCollection.ShiftXBBindingCollections[shiftIndex].AdaptiveLeftTriggerSettings == null || (bindingCollection.ShiftXBBindingCollections[shiftIndex].AdaptiveLeftTriggerSettings?.IsInherited).GetValueOrDefault())
		{
			byte[] array3 = CompileAdaptiveTriggerSettings(controllerIndex, controllerType, bindingCollection, false, true);
			if (array3 != null && array3.Length != 0)
			{
				list.Add(array3);
			}
		}
		if (bindingCollection.ShiftXBBindingCollections[shiftIndex].AdaptiveRightTriggerSettings == null || (bindingCollection.ShiftXBBindingCollections[shiftIndex].AdaptiveRightTriggerSettings?.IsInherited).GetValueOrDefault())
		{
			byte[] array4 = CompileAdaptiveTriggerSettings(controllerIndex, controllerType, bindingCollection, true, false);
			if (array4 != null && array4.Length != 0)
			{
				list.Add(array4);
			}
		}
		return list.SelectMany((byte[] x) => x).ToArray();
	}

	/// <summary>
	/// Emits the same frame as CompileSonyDualSenseAdaptiveTriggerEffects: a first record whose
	/// third byte is the fixed value 5 instead of a Mode, ten zeroing records, and the commit
	/// record. It returns null for any Stick other than Left or Right.
	/// </summary>
	private static byte[] CompileSonyDualSenseAdaptiveTriggerResetEffects(byte controllerIndex, Stick trigger)
	{
		// One-bit mask for the controller slot. For example, index 3 gives 8, which is written as
		// the low/high byte pair 8, 0, and index 9 gives 512, written as 0, 2.
		ushort num = (ushort)(1 << (int)controllerIndex);
		byte b;
		switch (trigger)
		{
		case Stick.Left:
			b = 88;
			break;
		case Stick.Right:
			b = 89;
			break;
		default:
			return null;
		}
		List<byte[]> obj = new List<byte[]>
		{
			new byte[4] { 150, 50, 5, 0 }
		};
		// Writes zero into the ten records with second bytes 51 through 60, so values left over
		// from an earlier effect do not carry over.
		for (int i = 0; i < 10; i++)
		{
			obj.Add(new byte[4] { 150, (byte)(50 + i + 1), 0, 0 });
		}
		// The closing record selects the trigger through b (88 for Left, 89 for Right) and carries
		// the mask split into low and high bytes.
		obj.Add(new byte[4] { b, (byte)(num % 256), (byte)(num / 256), 50 });
		return obj.SelectMany((byte[] x) => x).ToArray();
	}

	/// <summary>
	/// Returns null when the settings are null or the Stick is not Left or Right. The first record
	/// carries Mode in its third byte. All ten parameter records are cleared first, and the records
	/// added later overwrite only the ones that the preset or mode uses.
	/// </summary>
	private static byte[] CompileSonyDualSenseAdaptiveTriggerEffects(byte controllerIndex, Stick trigger, AdaptiveTriggerSettings adaptiveTriggerSettings)
	{
		if (adaptiveTriggerSettings == null)
		{
			return null;
		}
		ushort num = (ushort)(1 << (int)controllerIndex);
		byte b;
		switch (trigger)
		{
		case Stick.Left:
			b = 88;
			break;
		case Stick.Right:
			b = 89;
			break;
		default:
			return null;
		}
		List<byte[]> obj = new List<byte[]>
		{
			new byte[4] { 150, 50, adaptiveTriggerSettings.Mode, 0 }
		};
		for (int i = 0; i < 10; i++)
		{
			obj.Add(new byte[4] { 150, (byte)(50 + i + 1), 0, 0 });
		}
		// The Choppy preset ignores the user's parameters and writes five fixed records, with
		// second bytes 51, 52, 53, 55 and 56.
		if (adaptiveTriggerSettings.Preset == AdaptiveTriggerPreset.Choppy)
		{
			obj.Add(new byte[20]
			{
				150, 51, 2, 0, 150, 52, 39, 0, 150, 53,
				31, 0, 150, 55, 39, 0, 150, 56, 38, 0
			});
		}
		else
		{
			// Each mode writes its parameters into consecutive slots starting at 51. Mode 1 uses
			// StartResistance and Force. Mode 2 adds EndResistance before Force. Mode 38 adds
			// Strength at 56 and Frequency at 59. Any other Mode leaves every parameter at zero.
			// Each value is cast to byte, so only its low 8 bits are kept.
			if (adaptiveTriggerSettings.Mode == 1)
			{
				obj.Add(new byte[8]
				{
					150, 51, (byte)adaptiveTriggerSettings.StartResistance, 0, 150, 52, (byte)adaptiveTriggerSettings.Force, 0
				});
			}
			if (adaptiveTriggerSettings.Mode == 2)
			{
				obj.Add(new byte[12]
				{
					150, 51, (byte)adaptiveTriggerSettings.StartResistance, 0, 150, 52, (byte)adaptiveTriggerSettings.EndResistance, 0, 150, 53,
					(byte)adaptiveTriggerSettings.Force, 0
				});
			}
			if (adaptiveTriggerSettings.Mode == 38)
			{
				obj.Add(new byte[16]
				{
					150, 51, (byte)adaptiveTriggerSettings.StartResistance, 0, 150, 52, (byte)adaptiveTriggerSettings.Force, 0, 150, 56,
					(byte)adaptiveTriggerSettings.Strength, 0, 150, 59, (byte)adaptiveTriggerSettings.Frequency, 0
				});
			}
		}
		obj.Add(new byte[4] { b, (byte)(num % 256), (byte)(num / 256), 50 });
		return obj.SelectMany((byte[] x) => x).ToArray();
	}

	/// <summary>
	/// Returns true at once when no DualSense is present. It returns false only when
	/// AddCustomMacrosToList rejects the macro, and traces that case first. The macro is added with
	/// dontBind set, an empty one-byte release, and the trace tag "skip".
	/// </summary>
	public static bool CompileAllSonyDualSenseAdaptiveTriggerResetEffects(ref REWASD_CONTROLLER_PROFILE controllerProfile, ControllerTypeEnum[] controllerTypes, bool resetLeftTriggers, bool resetRightTriggers, ref uint macroCounter, ref uint totalMacroSizeError, ref List<byte[]> slotMacroList, ref uint currentMacroIndex)
	{
		if (!((IEnumerable<ControllerTypeEnum>)controllerTypes).Any((Func<ControllerTypeEnum, bool>)((ControllerTypeEnum x) => x.IsAnySonyDualSense())))
		{
			return true;
		}
		List<byte[]> list = new List<byte[]>();
		ushort num = 0;
		// The mask uses each controller's position in the array. For example, types {DualSense,
		// other, DualSense} give bits 0 and 2, which is 5.
		for (int i = 0; i < controllerTypes.Length; i++)
		{
			if (controllerTypes[i].IsAnySonyDualSense())
			{
				num |= (ushort)(1 << i);
			}
		}
		// Header record carrying the combined mask of all DualSense controllers. It comes before
		// every per-controller reset.
		list.Add(new byte[11]
		{
			239, (byte)(num % 256), (byte)(num / 256), 6, 0, 20, 2, 0, 6, 245,
			255
		});
		// All left-trigger resets are emitted in controller order before any right-trigger reset,
		// and each reset uses its own one-bit mask.
		if (resetLeftTriggers)
		{
			for (int j = 0; j < controllerTypes.Length; j++)
			{
				if (controllerTypes[j].IsAnySonyDualSense())
				{
					list.Add(CompileSonyDualSenseAdaptiveTriggerResetEffects((byte)j, Stick.Left));
				}
			}
		}
		if (resetRightTriggers)
		{
			for (int k = 0; k < controllerTypes.Length; k++)
			{
				if (controllerTypes[k].IsAnySonyDualSense())
				{
					list.Add(CompileSonyDualSenseAdaptiveTriggerResetEffects((byte)k, Stick.Right));
				}
			}
		}
		byte[] array = list.SelectMany((byte[] x) => x).ToArray();
		if (array.Length != 0)
		{
			byte[] slotMacroData = new byte[1];
			if (!AddCustomMacrosToList(ref controllerProfile, ref macroCounter, 0, ref array, ref slotMacroData, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError, 0, 0, 0, 0, 0, 0, 0, 0, 202, 0, 0, 0u, true, "skip"))
			{
				Tracer.TraceWrite("CompileAllSonyDualSenseAdaptiveTriggerResetEffects: TotalMacroSizeError!");
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// compileAnalogGroup works as a once-only latch: if it is already true, the method returns
	/// true without emitting anything. It is set to true only after the macro pair has been added.
	/// If the group is bound neither to a virtual stick nor to a flick stick, the method returns
	/// true and leaves the latch false. Gyro-tilt groups, and groups of no recognised kind, are
	/// rejected with false.
	/// </summary>
	private static bool CompileBaseAnalogGroupToVirtualStickOrFlickStick(byte controllerIndex, ControllerTypeEnum controllerType, ref REWASD_CONTROLLER_PROFILE controllerProfile, BaseDirectionalAnalogGroup analogGroup, ref uint currentVirtualGlobalButtonIndex, ref VirtualGlobalButtons virtualGlobalButtons, ref List<JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT> deflectionPoints, int modeIndex, ref uint macroCounter, ref uint totalMacroSizeError, ref List<byte[]> slotMacroList, ref uint currentMacroIndex, ref bool compileAnalogGroup, Performance performance, string traceWriteTag, bool specialMode = false, bool additionalStickNativeMode = false)
	{
		if (analogGroup.IsGyroTiltGroup)
		{
			Tracer.TraceWrite("CompileBaseAnalogGroupToVirtualStickOrFlickStick: invalid BaseDirectionalAnalogGroup type!");
			return false;
		}
		ushort controllerIndexBitmask = (ushort)(1 << (int)controllerIndex);
		if (compileAnalogGroup)
		{
			return true;
		}
		bool invertX = false;
		bool invertY = false;
		LayerType layerType = LayerType.LayerMainWithShiftInherits;
		REWASD_MACRO_COMMAND stick;
		short rotation = 0;
		byte varVirtualStickDeflection = 5;
		// Picks the source read command and the deflection variable: 5 for left stick and trackpad
		// 1, 6 for the others. The default 0 is kept for trackpad rotation unless the controller
		// is a Steam type.
		if (analogGroup.IsLeftStickGroup)
		{
			stick = REWASD_MACRO_COMMAND.m_get_left_stick;
			rotation = analogGroup.Rotation;
			varVirtualStickDeflection = 5;
		}
		else if (analogGroup.IsRightStickGroup)
		{
			stick = REWASD_MACRO_COMMAND.m_get_right_stick;
			rotation = analogGroup.Rotation;
			varVirtualStickDeflection = 6;
		}
		else if (analogGroup.IsAdditionalStickGroup)
		{
			stick = REWASD_MACRO_COMMAND.m_get_trigger;
			rotation = analogGroup.Rotation;
			varVirtualStickDeflection = 6;
		}
		else if (analogGroup.IsTrackPad1Group)
		{
			stick = REWASD_MACRO_COMMAND.m_get_left_finger;
			if (controllerType.IsAnySteam())
			{
				rotation = analogGroup.Rotation;
			}
			varVirtualStickDeflection = 5;
		}
		else
		{
			if (!analogGroup.IsTrackPad2Group)
			{
				Tracer.TraceWrite("CompileBaseAnalogGroupToVirtualStickOrFlickStick: invalid BaseDirectionalAnalogGroup type!");
				return false;
			}
			stick = REWASD_MACRO_COMMAND.m_get_right_finger;
			if (controllerType.IsAnySteam())
			{
				rotation = analogGroup.Rotation;
			}
			varVirtualStickDeflection = 6;
		}
		// By default the X and Y axes go to commands 130 and 131. The left and up mappings can
		// move them to 132 and 133 and flip them. For example, left mapped to
		// GamepadButtonRightStickRight gives dstStickX 132 with invertX set. Any mapping not
		// listed keeps the default and is not inverted.
		byte dstStickX = 130;
		byte dstStickY = 131;
		if (analogGroup.LeftDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonLeftStickRight)
		{
			invertX = true;
		}
		else if (analogGroup.LeftDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonRightStickLeft)
		{
			dstStickX = 132;
		}
		else if (analogGroup.LeftDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonRightStickRight)
		{
			dstStickX = 132;
			invertX = true;
		}
		if (analogGroup.UpDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonLeftStickDown)
		{
			invertY = true;
		}
		else if (analogGroup.UpDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonRightStickUp)
		{
			dstStickY = 133;
		}
		else if (analogGroup.UpDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.GamepadButtonRightStickDown)
		{
			dstStickY = 133;
			invertY = true;
		}
		// The destination bytes are reused as REWASD_MACRO_COMMAND values to look up the global
		// and local relative-axis variables for each axis.
		byte varGlobalVirtualStickRelativeAxisByCommand = GetVarGlobalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)dstStickX);
		byte varLocalVirtualStickRelativeAxisByCommand = GetVarLocalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)dstStickX);
		byte varGlobalVirtualStickRelativeAxisByCommand2 = GetVarGlobalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)dstStickY);
		byte varLocalVirtualStickRelativeAxisByCommand2 = GetVarLocalVirtualStickRelativeAxisByCommand((REWASD_MACRO_COMMAND)dstStickY);
		byte[] pressMacro = null;
		byte[] releaseMacro = null;
		// Trackball friction needs all of the following: the option is on, the value is at most
		// 100, the controller supports it, the group is a trackpad, and the group is bound to a
		// virtual stick.
		bool trackballFriction = analogGroup.IsTrackballFriction && analogGroup.TrackballFriction <= 100 && controllerType.IsTrackballFrictionAvailiable() && analogGroup.IsAnyTrackPadGroup && (analogGroup.IsBoundToVirtualLeftStick || analogGroup.IsBoundToVirtualRightStick);
		if (analogGroup.IsBoundToVirtualLeftStick || analogGroup.IsBoundToVirtualRightStick)
		{
			// Spring mode only takes effect for trackpad groups; sticks always use
			// VirtualStickPress. The release macro is the trackball variant only when
			// trackballFriction holds.
			if (analogGroup.IsAnyTrackPadGroup && analogGroup.SpringMode)
			{
				pressMacro = VirtualStickSpringModePress(controllerType, controllerIndexBitmask, stick, dstStickX, dstStickY, varGlobalVirtualStickRelativeAxisByCommand, varLocalVirtualStickRelativeAxisByCommand, varGlobalVirtualStickRelativeAxisByCommand2, varLocalVirtualStickRelativeAxisByCommand2, ref deflectionPoints, invertX, invertY, varVirtualStickDeflection, performance, (byte)modeIndex, (ushort)analogGroup.ScaleFactorX, (ushort)analogGroup.ScaleFactorY, rotation, trackballFriction);
			}
			else
			{
				pressMacro = VirtualStickPress(controllerType, controllerIndexBitmask, stick, dstStickX, dstStickY, varGlobalVirtualStickRelativeAxisByCommand, varLocalVirtualStickRelativeAxisByCommand, varGlobalVirtualStickRelativeAxisByCommand2, varLocalVirtualStickRelativeAxisByCommand2, ref deflectionPoints, invertX, invertY, varVirtualStickDeflection, performance, (byte)modeIndex, (ushort)analogGroup.ScaleFactorX, (ushort)analogGroup.ScaleFactorY, specialMode, rotation, analogGroup.IsAdditionalStickGroup, additionalStickNativeMode, trackballFriction);
			}
			releaseMacro = (trackballFriction ? VirtualStickReleaseTrackball(controllerType, controllerIndexBitmask, stick, analogGroup, dstStickX, dstStickY, varGlobalVirtualStickRelativeAxisByCommand, varLocalVirtualStickRelativeAxisByCommand, varGlobalVirtualStickRelativeAxisByCommand2, varLocalVirtualStickRelativeAxisByCommand2, varVirtualStickDeflection, performance) : VirtualStickRelease(dstStickX, dstStickY, varGlobalVirtualStickRelativeAxisByCommand, varLocalVirtualStickRelativeAxisByCommand, varGlobalVirtualStickRelativeAxisByCommand2, varLocalVirtualStickRelativeAxisByCommand2, varVirtualStickDeflection));
		}
		// Runs after the virtual-stick branch, so if both bindings are set, the flick-stick macros
		// replace the virtual-stick ones. It also forces specialMode, which moves the virtual
		// global button to the flick-stick layer.
		if (analogGroup.IsBoundToFlickStick)
		{
			specialMode = true;
			layerType = LayerType.LayerFlickStick;
			// X is inverted only when left is mapped to MouseFlickRight and right to
			// MouseFlickLeft.
			if (analogGroup.LeftDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.MouseFlickRight && analogGroup.RightDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.MouseFlickLeft)
			{
				invertX = true;
			}
			pressMacro = MouseFlickStickPress(controllerType, analogGroup, controllerIndexBitmask, stick, invertX, varVirtualStickDeflection, performance, rotation, analogGroup.IsAdditionalStickGroup, additionalStickNativeMode);
			int varGlobalFlickStick = 0;
			if (analogGroup.IsLeftStickGroup)
			{
				varGlobalFlickStick = GetVarGlobalFlickStick(VirtualGlobalAnalogButtonEnum.LeftStick);
			}
			else if (analogGroup.IsRightStickGroup)
			{
				varGlobalFlickStick = GetVarGlobalFlickStick(VirtualGlobalAnalogButtonEnum.RightStick);
			}
			else if (analogGroup.IsAdditionalStickGroup)
			{
				varGlobalFlickStick = GetVarGlobalFlickStick(VirtualGlobalAnalogButtonEnum.AdditionalStick);
			}
			else if (analogGroup.IsTrackPad1Group)
			{
				varGlobalFlickStick = GetVarGlobalFlickStick(VirtualGlobalAnalogButtonEnum.TrackPad1);
			}
			else if (analogGroup.IsTrackPad2Group)
			{
				varGlobalFlickStick = GetVarGlobalFlickStick(VirtualGlobalAnalogButtonEnum.TrackPad2);
			}
			// Five-byte release built from the group's flick-stick variable and GetFirstNonZeroBit
			// of the controller bitmask.
			releaseMacro = new byte[5]
			{
				2,
				207,
				(byte)varGlobalFlickStick,
				GetFirstNonZeroBit(controllerIndexBitmask),
				0
			};
		}
		if (pressMacro != null && releaseMacro != null)
		{
			string groupName = "";
			VirtualGlobalAnalogButtonEnum virtualGlobalAnalogButtonEnum = VirtualGlobalAnalogButtonEnum.Invalid;
			// These are separate ifs rather than else-ifs, so if several group flags were true,
			// the last matching one would set the name and the enum.
			if (analogGroup.IsLeftStickGroup)
			{
				groupName = "Left Stick";
				virtualGlobalAnalogButtonEnum = VirtualGlobalAnalogButtonEnum.LeftStick;
			}
			if (analogGroup.IsRightStickGroup)
			{
				groupName = "Right Stick";
				virtualGlobalAnalogButtonEnum = VirtualGlobalAnalogButtonEnum.RightStick;
			}
			if (analogGroup.IsAdditionalStickGroup)
			{
				groupName = "Additional Stick";
				virtualGlobalAnalogButtonEnum = VirtualGlobalAnalogButtonEnum.AdditionalStick;
			}
			if (analogGroup.IsTrackPad1Group)
			{
				groupName = "Left Touchpad";
				virtualGlobalAnalogButtonEnum = VirtualGlobalAnalogButtonEnum.TrackPad1;
			}
			if (analogGroup.IsTrackPad2Group)
			{
				groupName = "Right Touchpad";
				virtualGlobalAnalogButtonEnum = VirtualGlobalAnalogButtonEnum.TrackPad2;
			}
			// The button is looked up or created per controller mask, group and layer. In special
			// mode the layer is layerType; otherwise it is modeIndex. A caller that passes
			// specialMode without a flick binding gets LayerMainWithShiftInherits.
			VirtualGlobalAnalogButton virtualGlobalButton = virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, virtualGlobalAnalogButtonEnum, specialMode ? ((byte)layerType) : ((byte)modeIndex), createVirtualGlobalButtonOnDemand: true);
			if (virtualGlobalButton == null || !virtualGlobalButton.IsValid())
			{
				Tracer.TraceWrite("CompileBaseAnalogGroupToVirtualStickOrFlickStick: invalid VirtualGlobalAnalogButton!");
				return false;
			}
			string sourceTrace = "";
			// Trace lines are written only when a tag is given. sourceTrace is still passed to
			// AddCustomMacrosToList, as an empty string, when no tag is given.
			if (!string.IsNullOrEmpty(traceWriteTag))
			{
				string activatorTrace = ((modeIndex != 0) ? $"    Activator                         [Shift {modeIndex}]  " : "    Activator                         [Main   ]  ");
				sourceTrace = $"Source    -> Gamepad [{controllerType.GetLetter()} {controllerIndex}: {groupName}]  (VGB: {virtualGlobalButton.VirtualGlobalButtonIndex}) ";
				activatorTrace += sourceTrace;
				string mappingTrace = "Mapping";
				mappingTrace += "   -> ";
				mappingTrace += "Single:";
				if (analogGroup.IsBoundToVirtualLeftStick || analogGroup.IsBoundToVirtualRightStick)
				{
					mappingTrace = mappingTrace + (analogGroup.IsBoundToVirtualLeftStick ? " Virtual LeftStick" : " Virtual RightStick");
				}
				if (analogGroup.IsBoundToFlickStick)
				{
					mappingTrace += " FlickStick";
				}
				Tracer.TraceWriteTag(traceWriteTag, activatorTrace);
				Tracer.TraceWriteTag(traceWriteTag, "                                                 " + mappingTrace);
			}
			uint interpretationFlags = 32u;
			// The jump target is the virtual global button index plus one. abortMacro is 8 only in
			// special mode.
			ushort jumpIfZeroGoToMacroIndex = (ushort)(virtualGlobalButton.VirtualGlobalButtonIndex + 1);
			byte abortMacro = ((!specialMode) ? ((byte)0) : ((byte)8));
			if (!AddCustomMacrosToList(ref controllerProfile, ref macroCounter, modeIndex, ref pressMacro, ref releaseMacro, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError, jumpIfZeroGoToMacroIndex, 0, 0, 0, 0, 0, 0, 0, 202, 0, abortMacro, interpretationFlags, dontBindMacro: false, sourceTrace))
			{
				Tracer.TraceWrite("CompileBaseAnalogGroupToVirtualStickOrFlickStick: TotalMacroSizeError!");
				return false;
			}
			// Set only after a successful add, so a later call for the same group returns early
			// without adding a second copy.
			compileAnalogGroup = true;
		}
		return true;
	}
}
