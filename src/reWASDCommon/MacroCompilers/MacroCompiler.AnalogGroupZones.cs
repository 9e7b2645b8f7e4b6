/*
 * Compiles one directional analog group of a gamepad (left, right or additional stick, or gyro
 * tilt) into a looping byte macro that presses virtual global buttons for the group's directions
 * and its LOW, MED and HIGH zones. The main method first requests every needed button with a
 * shared running index. It then builds, in order: a one-time load of sensitivities and thresholds,
 * an axis read with optional rotation, a mode check that chooses between resetting all buttons and
 * running the direction and zone blocks, and a back jump. The helpers below emit those blocks, and
 * the result goes to AddCustomMacrosToList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalraLia.NET.Common.Utils;
using BelsaZo;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XBBindingDirectionalGroups;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XB;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtilModel;

namespace reWASDCommon.MacroCompilers
{
	public static partial class MacroCompiler
	{
		/// <summary>
		/// Returns true once the macro has been handed to the profile. It returns false when the
		/// controller is not a gamepad, the group is none of the four known kinds, any requested
		/// virtual button is null or invalid, or AddCustomMacrosToList fails; each case except the
		/// first also writes a trace line. Nothing reaches slotMacroList before the button checks
		/// pass, but all button requests have already been made with the shared index by then.
		/// </summary>
		private static bool CompileGamepadAnalogGroupZonesVirtualGlobalButtonManager(
			ref uint currentVirtualGlobalButtonIndex,
			BaseXBBindingCollection bindingCollection,
			BaseDirectionalAnalogGroup analogGroup,
			ref VirtualGlobalButtons virtualGlobalButtons,
			ref RadialMenuVirtualGlobalButtons radialMenuVirtualGlobalButtons,
			ControllerTypeEnum controllerType,
			ushort controllerIndexBitmask,
			ref REWASD_CONTROLLER_PROFILE controllerProfile,
			LicenseData licenseData,
			ref uint macroCounter,
			int modeIndex,
			ref uint totalMacroSizeError,
			ref List<byte[]> slotMacroList,
			ref uint currentMacroIndex,
			bool minimizeAngleSensitivity = false,
			bool additionalStickNativeMode = false)
		{
			// Holds the byte blocks in the order they run; the closing back jump is computed from
			// sizes measured over this list, so blocks must be appended in execution order.
			var macroList = new List<byte[]>();

			// Non-gamepad controllers return false without a trace and before any button is
			// requested.
			if (!controllerType.IsGamepad()) return false;

			// Each 16-bit value below is written little-endian as value % 256 then value / 256;
			// for example 1000 becomes the bytes 232, 3.
			ushort xSensitivityU16 = analogGroup.XSensitivity;
			ushort ySensitivityU16 = analogGroup.YSensitivity;

			// Setup block of eight 4-byte moves: the two sensitivities go into variables 163 and
			// 164 and the six zone thresholds into 165 to 170, which the stick-zone command reads
			// later. The reload under minimizeAngleSensitivity further down writes the same two
			// sensitivity pairs and must be kept identical to this one.
			byte[] xSidYSensitivityMacroCommand =
			{
				150, 163, (byte) (ySensitivityU16 % 256), (byte) (ySensitivityU16 / 256), // MOV sX, ySensitivityU16
				150, 164, (byte) (xSensitivityU16 % 256), (byte) (xSensitivityU16 / 256), // MOV sY, xSensitivityU16

				150, 165, (byte) (analogGroup.XLow % 256), (byte) (analogGroup.XLow / 256),   // MOV sXLow, XLow
				150, 166, (byte) (analogGroup.YLow % 256), (byte) (analogGroup.YLow / 256),   // MOV sYLow, YLow
				150, 167, (byte) (analogGroup.XMed % 256), (byte) (analogGroup.XMed / 256),   // MOV sXMed, XMed
				150, 168, (byte) (analogGroup.YMed % 256), (byte) (analogGroup.YMed / 256),   // MOV sYMed, YMed
				150, 169, (byte) (analogGroup.XHigh % 256), (byte) (analogGroup.XHigh / 256), // MOV sXHigh, XHigh
				150, 170, (byte) (analogGroup.YHigh % 256), (byte) (analogGroup.YHigh / 256), // MOV sYHigh, YHigh
			};
			
			macroList.Add(xSidYSensitivityMacroCommand);

			// okSize is the length of the setup block alone (8 × 4 = 32 bytes), taken before
			// anything else is added. The closing back jump targets this offset, so the setup runs
			// once and everything after it repeats on every pass.
			int okSize = macroList.SelectMany(x => x).ToArray().Length;

			// With minimizeAngleSensitivity, each pass starts by forcing both sensitivities to 1,
			// so the first zone and direction computation, which feeds the direction block, uses
			// that value. The real sensitivities are restored inside the zone logic before the
			// zone blocks run.
			if (minimizeAngleSensitivity)
				macroList.Add(new byte[]
				{
					150, 163, 1, 0, // MOV sX, 1
					150, 164, 1, 0  // MOV sY, 1
				});

			// axisIndex is the opcode of the axis read emitted later and differs per group kind;
			// it stays unassigned only on the failing else path, which returns.
			byte axisIndex;

			MacroCompiler.VirtualGlobalAnalogButtonEnum up, down, left, right;
			// Diagonal enums stay Invalid unless a stick group allows diagonals; the tilt branch
			// never assigns them.
			MacroCompiler.VirtualGlobalAnalogButtonEnum upLeft = VirtualGlobalAnalogButtonEnum.Invalid;
			MacroCompiler.VirtualGlobalAnalogButtonEnum upRight = VirtualGlobalAnalogButtonEnum.Invalid;
			MacroCompiler.VirtualGlobalAnalogButtonEnum downLeft = VirtualGlobalAnalogButtonEnum.Invalid;
			MacroCompiler.VirtualGlobalAnalogButtonEnum downRight = VirtualGlobalAnalogButtonEnum.Invalid;

			MacroCompiler.VirtualGlobalAnalogButtonEnum high, highUp, highDown, highLeft, highRight,
				med, medUp, medDown, medLeft, medRight,
				low, lowUp, lowDown, lowLeft, lowRight;

			// Exactly one branch is taken, tested in this order, and each assigns the cardinal,
			// zone and zone-direction enums of its own group kind.
			if (analogGroup.IsLeftStickGroup)
			{
				axisIndex = 42;
				up = VirtualGlobalAnalogButtonEnum.LeftStickUp;
				down = VirtualGlobalAnalogButtonEnum.LeftStickDown;
				left = VirtualGlobalAnalogButtonEnum.LeftStickLeft;
				right = VirtualGlobalAnalogButtonEnum.LeftStickRight;

				high = VirtualGlobalAnalogButtonEnum.LeftStickHigh;
				highUp = VirtualGlobalAnalogButtonEnum.LeftStickHighUp;
				highDown = VirtualGlobalAnalogButtonEnum.LeftStickHighDown;
				highLeft = VirtualGlobalAnalogButtonEnum.LeftStickHighLeft;
				highRight = VirtualGlobalAnalogButtonEnum.LeftStickHighRight;

				med = VirtualGlobalAnalogButtonEnum.LeftStickMed;
				medUp = VirtualGlobalAnalogButtonEnum.LeftStickMedUp;
				medDown = VirtualGlobalAnalogButtonEnum.LeftStickMedDown;
				medLeft = VirtualGlobalAnalogButtonEnum.LeftStickMedLeft;
				medRight = VirtualGlobalAnalogButtonEnum.LeftStickMedRight;

				low = VirtualGlobalAnalogButtonEnum.LeftStickLow;
				lowUp = VirtualGlobalAnalogButtonEnum.LeftStickLowUp;
				lowDown = VirtualGlobalAnalogButtonEnum.LeftStickLowDown;
				lowLeft = VirtualGlobalAnalogButtonEnum.LeftStickLowLeft;
				lowRight = VirtualGlobalAnalogButtonEnum.LeftStickLowRight;

				if (analogGroup.IsDiagonalDirectionsAllowed)
				{
					upLeft = VirtualGlobalAnalogButtonEnum.LeftStickUpLeft;
					upRight = VirtualGlobalAnalogButtonEnum.LeftStickUpRight;
					downLeft = VirtualGlobalAnalogButtonEnum.LeftStickDownLeft;
					downRight = VirtualGlobalAnalogButtonEnum.LeftStickDownRight;
				}
			}
			else if (analogGroup.IsRightStickGroup)
			{
				axisIndex = 43;
				up = VirtualGlobalAnalogButtonEnum.RightStickUp;
				down = VirtualGlobalAnalogButtonEnum.RightStickDown;
				left = VirtualGlobalAnalogButtonEnum.RightStickLeft;
				right = VirtualGlobalAnalogButtonEnum.RightStickRight;

				high = VirtualGlobalAnalogButtonEnum.RightStickHigh;
				highUp = VirtualGlobalAnalogButtonEnum.RightStickHighUp;
				highDown = VirtualGlobalAnalogButtonEnum.RightStickHighDown;
				highLeft = VirtualGlobalAnalogButtonEnum.RightStickHighLeft;
				highRight = VirtualGlobalAnalogButtonEnum.RightStickHighRight;

				med = VirtualGlobalAnalogButtonEnum.RightStickMed;
				medUp = VirtualGlobalAnalogButtonEnum.RightStickMedUp;
				medDown = VirtualGlobalAnalogButtonEnum.RightStickMedDown;
				medLeft = VirtualGlobalAnalogButtonEnum.RightStickMedLeft;
				medRight = VirtualGlobalAnalogButtonEnum.RightStickMedRight;

				low = VirtualGlobalAnalogButtonEnum.RightStickLow;
				lowUp = VirtualGlobalAnalogButtonEnum.RightStickLowUp;
				lowDown = VirtualGlobalAnalogButtonEnum.RightStickLowDown;
				lowLeft = VirtualGlobalAnalogButtonEnum.RightStickLowLeft;
				lowRight = VirtualGlobalAnalogButtonEnum.RightStickLowRight;

				if (analogGroup.IsDiagonalDirectionsAllowed)
				{
					upLeft = VirtualGlobalAnalogButtonEnum.RightStickUpLeft;
					upRight = VirtualGlobalAnalogButtonEnum.RightStickUpRight;
					downLeft = VirtualGlobalAnalogButtonEnum.RightStickDownLeft;
					downRight = VirtualGlobalAnalogButtonEnum.RightStickDownRight;
				}
			}
			else if (analogGroup.IsAdditionalStickGroup)
			{
				axisIndex = 36;
				up = VirtualGlobalAnalogButtonEnum.AdditionalStickUp;
				down = VirtualGlobalAnalogButtonEnum.AdditionalStickDown;
				left = VirtualGlobalAnalogButtonEnum.AdditionalStickLeft;
				right = VirtualGlobalAnalogButtonEnum.AdditionalStickRight;

				high = VirtualGlobalAnalogButtonEnum.AdditionalStickHigh;
				highUp = VirtualGlobalAnalogButtonEnum.AdditionalStickHighUp;
				highDown = VirtualGlobalAnalogButtonEnum.AdditionalStickHighDown;
				highLeft = VirtualGlobalAnalogButtonEnum.AdditionalStickHighLeft;
				highRight = VirtualGlobalAnalogButtonEnum.AdditionalStickHighRight;

				med = VirtualGlobalAnalogButtonEnum.AdditionalStickMed;
				medUp = VirtualGlobalAnalogButtonEnum.AdditionalStickMedUp;
				medDown = VirtualGlobalAnalogButtonEnum.AdditionalStickMedDown;
				medLeft = VirtualGlobalAnalogButtonEnum.AdditionalStickMedLeft;
				medRight = VirtualGlobalAnalogButtonEnum.AdditionalStickMedRight;

				low = VirtualGlobalAnalogButtonEnum.AdditionalStickLow;
				lowUp = VirtualGlobalAnalogButtonEnum.AdditionalStickLowUp;
				lowDown = VirtualGlobalAnalogButtonEnum.AdditionalStickLowDown;
				lowLeft = VirtualGlobalAnalogButtonEnum.AdditionalStickLowLeft;
				lowRight = VirtualGlobalAnalogButtonEnum.AdditionalStickLowRight;

				if (analogGroup.IsDiagonalDirectionsAllowed)
				{
					upLeft = VirtualGlobalAnalogButtonEnum.AdditionalStickUpLeft;
					upRight = VirtualGlobalAnalogButtonEnum.AdditionalStickUpRight;
					downLeft = VirtualGlobalAnalogButtonEnum.AdditionalStickDownLeft;
					downRight = VirtualGlobalAnalogButtonEnum.AdditionalStickDownRight;
				}
			}
			else if (analogGroup.IsGyroTiltGroup)
			{
				axisIndex = 44;
				up = VirtualGlobalAnalogButtonEnum.TiltUp;
				down = VirtualGlobalAnalogButtonEnum.TiltDown;
				left = VirtualGlobalAnalogButtonEnum.TiltLeft;
				right = VirtualGlobalAnalogButtonEnum.TiltRight;

				high = VirtualGlobalAnalogButtonEnum.TiltHigh;
				highUp = VirtualGlobalAnalogButtonEnum.TiltHighUp;
				highDown = VirtualGlobalAnalogButtonEnum.TiltHighDown;
				highLeft = VirtualGlobalAnalogButtonEnum.TiltHighLeft;
				highRight = VirtualGlobalAnalogButtonEnum.TiltHighRight;

				med = VirtualGlobalAnalogButtonEnum.TiltMed;
				medUp = VirtualGlobalAnalogButtonEnum.TiltMedUp;
				medDown = VirtualGlobalAnalogButtonEnum.TiltMedDown;
				medLeft = VirtualGlobalAnalogButtonEnum.TiltMedLeft;
				medRight = VirtualGlobalAnalogButtonEnum.TiltMedRight;

				low = VirtualGlobalAnalogButtonEnum.TiltLow;
				lowUp = VirtualGlobalAnalogButtonEnum.TiltLowUp;
				lowDown = VirtualGlobalAnalogButtonEnum.TiltLowDown;
				lowLeft = VirtualGlobalAnalogButtonEnum.TiltLowLeft;
				lowRight = VirtualGlobalAnalogButtonEnum.TiltLowRight;
			}
			else
			{
				// Any other group kind is rejected before any virtual button is requested.
				Tracer.TraceWrite("CompileGamepadAnalogGroupZonesVirtualGlobalButtonManager: invalid type of BaseDirectionalAnalogGroup",false);
				return false;
			}


			// Buttons are requested in a fixed order (cardinals, then HIGH, MED and LOW with their
			// directions, then diagonals) with the running index passed by ref. The mode index is
			// narrowed to a byte, so under the default unchecked conversion a modeIndex above 255
			// wraps, e.g. 256 becomes 0.
			VirtualGlobalAnalogButton globalButtonUp = virtualGlobalButtons.GetVirtualGlobalButton(
				ref currentVirtualGlobalButtonIndex,controllerIndexBitmask, up, (byte) modeIndex,true);
			VirtualGlobalAnalogButton globalButtonDown = virtualGlobalButtons.GetVirtualGlobalButton(
				ref currentVirtualGlobalButtonIndex,controllerIndexBitmask,down, (byte) modeIndex,true);
			VirtualGlobalAnalogButton globalButtonLeft = virtualGlobalButtons.GetVirtualGlobalButton(
				ref currentVirtualGlobalButtonIndex,controllerIndexBitmask,left, (byte) modeIndex,true);
			VirtualGlobalAnalogButton globalButtonRight = virtualGlobalButtons.GetVirtualGlobalButton(
				ref currentVirtualGlobalButtonIndex,controllerIndexBitmask,right, (byte) modeIndex,true);
			
			VirtualGlobalAnalogButton globalButtonHigh = virtualGlobalButtons.GetVirtualGlobalButton(
				ref currentVirtualGlobalButtonIndex,controllerIndexBitmask,high, (byte) modeIndex,true);
			VirtualGlobalAnalogButton globalButtonHighUp = virtualGlobalButtons.GetVirtualGlobalButton(
				ref currentVirtualGlobalButtonIndex,controllerIndexBitmask,highUp, (byte) modeIndex,true);
			VirtualGlobalAnalogButton globalButtonHighDown = virtualGlobalButtons.GetVirtualGlobalButton(
				ref currentVirtualGlobalButtonIndex,controllerIndexBitmask,highDown, (byte) modeIndex,true);
			VirtualGlobalAnalogButton globalButtonHighLeft = virtualGlobalButtons.GetVirtualGlobalButton(
				ref currentVirtualGlobalButtonIndex,controllerIndexBitmask,highLeft, (byte) modeIndex,true);
			VirtualGlobalAnalogButton globalButtonHighRight = virtualGlobalButtons.GetVirtualGlobalButton(
				ref currentVirtualGlobalButtonIndex,controllerIndexBitmask,highRight, (byte) modeIndex,true);
			
			VirtualGlobalAnalogButton globalButtonMed = virtualGlobalButtons.GetVirtualGlobalButton(
				ref currentVirtualGlobalButtonIndex,controllerIndexBitmask,med, (byte) modeIndex,true);
			VirtualGlobalAnalogButton globalButtonMedUp = virtualGlobalButtons.GetVirtualGlobalButton(
				ref currentVirtualGlobalButtonIndex,controllerIndexBitmask,medUp, (byte) modeIndex,true);
			VirtualGlobalAnalogButton globalButtonMedDown = virtualGlobalButtons.GetVirtualGlobalButton(
				ref currentVirtualGlobalButtonIndex,controllerIndexBitmask,medDown, (byte) modeIndex,true);
			VirtualGlobalAnalogButton globalButtonMedLeft = virtualGlobalButtons.GetVirtualGlobalButton(
				ref currentVirtualGlobalButtonIndex,controllerIndexBitmask,medLeft, (byte) modeIndex,true);
			VirtualGlobalAnalogButton globalButtonMedRight = virtualGlobalButtons.GetVirtualGlobalButton(
				ref currentVirtualGlobalButtonIndex,controllerIndexBitmask,medRight, (byte) modeIndex,true);
			
			VirtualGlobalAnalogButton globalButtonLow = virtualGlobalButtons.GetVirtualGlobalButton(
				ref currentVirtualGlobalButtonIndex,controllerIndexBitmask,low, (byte) modeIndex,true);
			VirtualGlobalAnalogButton globalButtonLowUp = virtualGlobalButtons.GetVirtualGlobalButton(
				ref currentVirtualGlobalButtonIndex,controllerIndexBitmask,lowUp, (byte) modeIndex,true);
			VirtualGlobalAnalogButton globalButtonLowDown = virtualGlobalButtons.GetVirtualGlobalButton(
				ref currentVirtualGlobalButtonIndex,controllerIndexBitmask,lowDown, (byte) modeIndex,true);
			VirtualGlobalAnalogButton globalButtonLowLeft = virtualGlobalButtons.GetVirtualGlobalButton(
				ref currentVirtualGlobalButtonIndex,controllerIndexBitmask,lowLeft, (byte) modeIndex,true);
			VirtualGlobalAnalogButton globalButtonLowRight = virtualGlobalButtons.GetVirtualGlobalButton(
				ref currentVirtualGlobalButtonIndex,controllerIndexBitmask,lowRight, (byte) modeIndex,true);

			VirtualGlobalAnalogButton globalButtonUpLeft = null;
			VirtualGlobalAnalogButton globalButtonUpRight = null;
			VirtualGlobalAnalogButton globalButtonDownLeft = null;
			VirtualGlobalAnalogButton globalButtonDownRight = null;

			// Diagonal buttons are requested only when the group allows diagonals; otherwise all
			// four stay null, which CompileDirections accepts.
			if (analogGroup.IsDiagonalDirectionsAllowed)
			{
				globalButtonUpLeft = virtualGlobalButtons.GetVirtualGlobalButton(
					ref currentVirtualGlobalButtonIndex,controllerIndexBitmask,upLeft, (byte) modeIndex,true);
				globalButtonUpRight = virtualGlobalButtons.GetVirtualGlobalButton(
					ref currentVirtualGlobalButtonIndex,controllerIndexBitmask,upRight, (byte) modeIndex,true);
				globalButtonDownLeft = virtualGlobalButtons.GetVirtualGlobalButton(
					ref currentVirtualGlobalButtonIndex,controllerIndexBitmask,downLeft, (byte) modeIndex,true);
				globalButtonDownRight = virtualGlobalButtons.GetVirtualGlobalButton(
					ref currentVirtualGlobalButtonIndex,controllerIndexBitmask,downRight, (byte) modeIndex,true);

				// Diagonals are validated first; a single null or invalid one fails the whole
				// group.
				if (globalButtonUpLeft == null || !globalButtonUpLeft.IsValid() ||
				    globalButtonUpRight == null || !globalButtonUpRight.IsValid() ||
				    globalButtonDownLeft == null || !globalButtonDownLeft.IsValid() ||
				    globalButtonDownRight == null || !globalButtonDownRight.IsValid())
				{
					Tracer.TraceWrite("CompileGamepadAnalogGroupZonesVirtualGlobalButtonManager: GetVirtualGlobalAnalogButton failed",false);
					return false;
				}
			}

			// All nineteen cardinal and zone buttons must be non-null and valid; failing here
			// returns before any byte block reaches the profile.
			if (globalButtonUp == null || !globalButtonUp.IsValid() ||
			    globalButtonDown == null || !globalButtonDown.IsValid() ||
			    globalButtonLeft == null || !globalButtonLeft.IsValid() ||
			    globalButtonRight == null || !globalButtonRight.IsValid() ||
			    
			    globalButtonHigh == null || !globalButtonHigh.IsValid() ||
			    globalButtonHighUp == null || !globalButtonHighUp.IsValid() ||
			    globalButtonHighDown == null || !globalButtonHighDown.IsValid() ||
			    globalButtonHighLeft == null || !globalButtonHighLeft.IsValid() ||
			    globalButtonHighRight == null || !globalButtonHighRight.IsValid() ||

			    globalButtonMed == null || !globalButtonMed.IsValid() ||
			    globalButtonMedUp == null || !globalButtonMedUp.IsValid() ||
			    globalButtonMedDown == null || !globalButtonMedDown.IsValid() ||
			    globalButtonMedLeft == null || !globalButtonMedLeft.IsValid() ||
			    globalButtonMedRight == null || !globalButtonMedRight.IsValid() ||

			    globalButtonLow == null || !globalButtonLow.IsValid() ||
			    globalButtonLowUp == null || !globalButtonLowUp.IsValid() ||
			    globalButtonLowDown == null || !globalButtonLowDown.IsValid() ||
			    globalButtonLowLeft == null || !globalButtonLowLeft.IsValid() ||
			    globalButtonLowRight == null || !globalButtonLowRight.IsValid())
			{
				Tracer.TraceWrite("CompileGamepadAnalogGroupZonesVirtualGlobalButtonManager: GetVirtualGlobalAnalogButton failed",false);
				return false;
			}

			// Every button of the group, used by the reset block that releases them all on the
			// non-matching mode path; the diagonals join only when they were requested above.
			var allAnalogGroupGlobalButtons = new List<VirtualGlobalAnalogButton>()
			{
				globalButtonUp,
				globalButtonDown,
				globalButtonLeft,
				globalButtonRight,

				globalButtonHigh,
				globalButtonHighUp,
				globalButtonHighDown,
				globalButtonHighLeft,
				globalButtonHighRight,

				globalButtonMed,
				globalButtonMedUp,
				globalButtonMedDown,
				globalButtonMedLeft,
				globalButtonMedRight,

				globalButtonLow,
				globalButtonLowUp,
				globalButtonLowDown,
				globalButtonLowLeft,
				globalButtonLowRight
			};
			if (analogGroup.IsDiagonalDirectionsAllowed)
			{
				allAnalogGroupGlobalButtons.AddRange(new List<VirtualGlobalAnalogButton>()
				{
					globalButtonUpLeft,
					globalButtonUpRight,
					globalButtonDownLeft,
					globalButtonDownRight,
				});
			}

			// Head of each pass: read the group's axes into variables 83 and 84, optionally rotate
			// them, then fill the zone variable 161 and the direction variable 162 that the later
			// blocks test.
			var commandSet = new List<byte[]>();

			// An additional stick outside native mode is read through GetSpecialStickAxis into the
			// same two variables; every other case uses the group's own axis opcode with the
			// controller bitmask as two bytes.
			if (analogGroup is {IsAdditionalStickGroup: true} && !additionalStickNativeMode)
			{
				commandSet.Add(GetSpecialStickAxis(controllerIndexBitmask,83, 84,0,1));
			}
			else
			{
				commandSet.Add(new byte[]
				{
					axisIndex, (byte) (controllerIndexBitmask % 256), (byte) (controllerIndexBitmask / 256), 83, 84 // Copy axis of controllers in bitmask, store in 83, 84
				});
				
				// Only the right stick in additionalStickNativeMode gets the extra
				// ApplyAdditionalStickAxisToAnotherStick step on 83 and 84.
				if (analogGroup.IsRightStickGroup && additionalStickNativeMode)
				{
					commandSet.Add(ApplyAdditionalStickAxisToAnotherStick(controllerIndexBitmask,83, 84));
				}
			}

			// Rotation applies to the three stick kinds only, and only for a non-zero value in
			// -90..90; a value outside that range emits no rotation at all rather than being
			// clamped. Example: Rotation -30 loads 30 as the bytes 30, 0, adds the
			// negative-rotation move, then Rotate XY.
			if ((    analogGroup.IsLeftStickGroup
			         || analogGroup.IsRightStickGroup
			         || analogGroup.IsAdditionalStickGroup) // Copy rotation for sticks only, not gyro/tilt
			    && analogGroup.Rotation != 0 
			    && analogGroup.Rotation >= -90
			    && analogGroup.Rotation <= 90
			)
			{
				var rotationShortValue = Math.Abs(analogGroup.Rotation);
				commandSet.Add(
					new byte[]
					{
					150, 33, (byte) (rotationShortValue % 256), (byte) (rotationShortValue / 256), // MOV RotationSpeed, rotation
					156, 33, 108, 1,   // RotationSpeed, rotation speed setting
					});

				if (analogGroup.Rotation < 0)
				{
					commandSet.Add(new byte[]
					{
						190, 33, // MOV Z0-, RotationSpeed           negative rotation
					});
				}
				
				commandSet.Add(new byte[]
					{
						227, 83, 84, 33, // Rotate XY
					});
			}

			// Emitted after the axis read and any rotation, so the zone and direction variables
			// are computed from the final values of 83 and 84.
			commandSet.Add(new byte[]
			{
				226, 83, 84, 3, // Turbo XY
				163, 161, 162 // CMog ALL zones (LOW, MED, HIGH) in sX sY
			});
			
			macroList.Add(commandSet.SelectMany(x => x).ToArray());

			// do1, if1 and the trailing jump of do2Part each carry a 16-bit length in their last
			// two bytes, patched below once the size of the following block is known. do1 gets the
			// length of if1 (5), if1 gets the length of the reset block, and the reset block's
			// jump gets the length of the zone logic. The layout mirrors CompileGroupZones, so
			// each pass runs either the reset or the direction and zone logic, selected by
			// modeIndex.
			byte[] do1 = { 208, 10, 0, 0, 0 }; // DO analog group defines (total commands length + 5 of this command)
			byte[] if1 = { 208, 1,(byte)modeIndex, 0, 0 }; // IF mode==index: (total commands length + 5 of this command) + (current commands length) - (current macro length)

			var do2commandSet = new List<byte[]>();
			// Releases every button in allAnalogGroupGlobalButtons; the LABEL after it uses opcode
			// 6, the same opcode as the GOTOs in the helpers, and its zero operand is overwritten
			// with the length of the zone logic.
			do2commandSet.Add(CompileVirtualGlobalAnalogButtonReset(ref allAnalogGroupGlobalButtons));
			do2commandSet.Add(new byte[]
			{
				6, 0, 0, // LABEL 0
			});
			// Flattened reset block; its last two bytes are patched below.
			byte[] do2Part = do2commandSet.SelectMany(x => x).ToArray();

			var do1Part = new List<byte[]>();

			// SNES controllers never get diagonal direction blocks, whatever the group says. When
			// IsDiagonalDirections holds but IsDiagonalDirectionsAllowed did not, the diagonal
			// buttons are null and CompileDirections drops all four diagonals.
			bool isAnalogGroupDiagonalDirections = analogGroup.IsDiagonalDirections;
			if (controllerType.IsSNES())
			{
				isAnalogGroupDiagonalDirections = false;
			}
			var directionCommandSet = !isAnalogGroupDiagonalDirections ? 
				CompileDirections(162, globalButtonUp, globalButtonDown, globalButtonLeft, globalButtonRight) : 
				CompileDirections(162, globalButtonUp, globalButtonDown, globalButtonLeft,
					globalButtonRight, isAnalogGroupDiagonalDirections, globalButtonUpLeft, globalButtonUpRight,
					globalButtonDownLeft, globalButtonDownRight) // True Direction in Zone 162 (HIGH)
				;

			// Zone numbers 3, 2 and 1 pair with the HIGH, MED and LOW buttons. Each block compares
			// its own number against zone variable 161, so at most one of the three matches on a
			// pass.
			byte[] zone3CommandSet = CompileGroupZones(162, 161, 3, globalButtonHigh, globalButtonHighUp, globalButtonHighDown, globalButtonHighLeft, globalButtonHighRight,
				83, 84, analogGroup.XHigh, analogGroup.YHigh, 
				0, 0 // 0 value for all zone low border values to cover ALL circle
			); // If HIGH zone cmog to True, false all others

			byte[] zone2CommandSet = CompileGroupZones(162, 161, 2, globalButtonMed, globalButtonMedUp, globalButtonMedDown, globalButtonMedLeft, globalButtonMedRight,
				83, 84, analogGroup.XMed, analogGroup.YMed,
				analogGroup.XHigh, analogGroup.YHigh
			); // If MED zone cmog to True, False all LOW -> HIGH

			byte[] zone1CommandSet = CompileGroupZones(162, 161, 1, globalButtonLow, globalButtonLowUp, globalButtonLowDown, globalButtonLowLeft, globalButtonLowRight,
				83, 84, analogGroup.XLow, analogGroup.YLow,
				analogGroup.XMed, analogGroup.YMed
			); // If LOW zone cmog to True, False all MED -> HIGH
					
			// The direction block runs first on variable 162. The skipped-zone presses must come
			// before the zone blocks, because they test button state left by the previous pass,
			// which the zone blocks would overwrite.
			do1Part.Add(directionCommandSet);

			// Only left and right sticks get skipped-zone presses, and each call adds bytes only
			// when the lower zone's binding has a virtual mapping. The three pairs cover every
			// jump over a lower zone: HIGH over MED, HIGH over LOW and MED over LOW.
			if (analogGroup.IsLeftStickGroup || analogGroup.IsRightStickGroup)
			{
				// correct zone skip problem: trigger from zero to high zone directly
				TriggerSkippedZoneFromDeadzone(ref do1Part, 161, globalButtonHigh, globalButtonMed, analogGroup.MedZoneValue);
				TriggerSkippedZoneFromDeadzone(ref do1Part, 161, globalButtonHigh, globalButtonLow, analogGroup.LowZoneValue);
				TriggerSkippedZoneFromDeadzone(ref do1Part, 161, globalButtonMed, globalButtonLow, analogGroup.LowZoneValue);
			}

			// Restores the real sensitivities and recomputes zone and direction, so the zone
			// blocks below use them while the direction block above used the value 1.
			if (minimizeAngleSensitivity)
			{
				do1Part.Add(new byte[]
				{
					150, 163, (byte) (ySensitivityU16 % 256), (byte) (ySensitivityU16 / 256), // MOV sX, ySensitivityU16
					150, 164, (byte) (xSensitivityU16 % 256), (byte) (xSensitivityU16 / 256), // MOV sY, xSensitivityU16
					226, 83, 84, 3, // Turbo XY
					163, 161, 162 // CMog ALL zones (LOW, MED, HIGH) in sX sY
				});
			}

			do1Part.Add(zone3CommandSet);
			do1Part.Add(zone2CommandSet);
			do1Part.Add(zone1CommandSet);

			var do1Part2 = do1Part.SelectMany(x => x).ToArray();

			// All three patched lengths are 16-bit, so each block must stay below 65536 bytes; a
			// larger size would keep only its low 16 bits and break the jumps.
			do1[do1.Length - 2] = (byte) (if1.Length % 256);
			do1[do1.Length - 1] = (byte) (if1.Length / 256);

			if1[if1.Length - 2] = (byte) (do2Part.Length % 256);
			if1[if1.Length - 1] = (byte) (do2Part.Length / 256);

			// The last two bytes of do2Part are the operand of its trailing opcode 6 command,
			// which is why the reset bytes must come first in do2commandSet.
			do2Part[do2Part.Length - 2] = (byte) (do1Part2.Length % 256);
			do2Part[do2Part.Length - 1] = (byte) (do1Part2.Length / 256);

			macroList.Add(do1);
			macroList.Add(if1);
			macroList.Add(do2Part);
			macroList.Add(do1Part2);

			// Its three bytes count toward gotoOffsetU32, so the back jump is measured from after
			// it.
			byte[] gotoCommandSet = new byte[] {20,4,0};

			macroList.Add(gotoCommandSet); // add also GOTO 4

			// Total size of everything emitted so far, which is the offset where the closing jump
			// begins.
			int gotoOffsetU32 = XBUtils.GetListRangeElementsTotalSize(ref macroList, 0, macroList.Count);

			// Opcode 6 jumps relative to the end of its own 3 bytes, just as the GOTO +5 in
			// CompileDirection skips exactly the 5-byte command after it. Subtracting that end
			// offset from okSize therefore gives a negative jump back to just after the setup
			// block. Example: with 200 bytes emitted, 32 - 203 = -171, stored as 0x55, 0xFF.
			int gotoCalc = okSize - (gotoOffsetU32 + 3); // eol section

			var gotoCalcOffsetLo = (byte) ((gotoCalc >> 0) & 0xFF);
			var gotoCalcOffsetHi = (byte) ((gotoCalc >> 8) & 0xFF);

			var eolCommandSet = new byte[] {6,gotoCalcOffsetLo,gotoCalcOffsetHi};

			macroList.Add(eolCommandSet); // add also EOL

			byte[] customMacroBytes = macroList.SelectMany(x => x).ToArray();

			if (customMacroBytes.Length > 0)
			{
				var commandEndixIndex = new byte[1];

				// Hands the bytes to the profile's macro storage, passing the shared counters by
				// ref. A false result is traced as a total size error and fails the whole group
				// after all button requests have already been made.
				if (!AddCustomMacrosToList(ref controllerProfile,
						ref macroCounter,
						0,
						ref customMacroBytes,
						ref commandEndixIndex,
						ref slotMacroList,
						ref currentMacroIndex,
						ref totalMacroSizeError,
						0,
						0,
						0,
						0,
						0,
						0,
						0,
						0,
						0xCA,
						0,
						0,
						0,
						true,
						"skip"))
				{
					Tracer.TraceWrite("CompileGamepadAnalogGroupZonesVirtualGlobalButtonManager: TotalMacroSizeError!",false);
					return false;
				}
			}

			// Radial-menu activators are registered only for the four cardinal buttons, only in a
			// radial-menu collection with the feature unlocked, and only for directions whose
			// binding exists and has a radial-menu activator; a null binding counts as none
			// through ?? false.
			if (bindingCollection.IsRadialMenuCollection && licenseData.IsRadialMenuFeatureUnlocked)
			{
				if ((analogGroup.UpDirectionValue?.IsAnyActivatorRadialMenuPresent ?? false) && globalButtonUp.IsValid())
					radialMenuVirtualGlobalButtons.Add(globalButtonUp);
				
				if (( analogGroup.DownDirectionValue?.IsAnyActivatorRadialMenuPresent ?? false) && globalButtonDown.IsValid())
					radialMenuVirtualGlobalButtons.Add(globalButtonDown);
				
				if (( analogGroup.LeftDirectionValue?.IsAnyActivatorRadialMenuPresent ?? false) && globalButtonLeft.IsValid())
					radialMenuVirtualGlobalButtons.Add(globalButtonLeft);
				
				if (( analogGroup.RightDirectionValue?.IsAnyActivatorRadialMenuPresent ?? false) && globalButtonRight.IsValid())
					radialMenuVirtualGlobalButtons.Add(globalButtonRight);
			}
			
			return true;
		}
		
		/// <summary>
		/// Emits an 18-byte block for one cardinal direction. The IF tests the direction bit in
		/// directionResult; its length 8 covers the first button command (5) plus the GOTO (3), and
		/// the GOTO's 5 skips the final button command, so each pass runs exactly one of the two
		/// commands. The button index is written little-endian, e.g. index 300 as 44, 1.
		/// </summary>
		private static byte[] CompileDirection(byte directionResult,
			byte directionBitNumber,
			VirtualGlobalAnalogButton directionGlobalAnalogButton)
		{
			return new byte[]
			{
				0xCC, directionResult, directionBitNumber, 0x08, 0x00, // IF var & rawbit > 0
				0x5B, 0x00, 0x00, (byte) (directionGlobalAnalogButton.VirtualGlobalButtonIndex & 0xFF),
				(byte) ((directionGlobalAnalogButton.VirtualGlobalButtonIndex >> 8) & 0xFF), // Down virtual global analog button
				0x06, 0x05, 0x00, // GOTO +5 bytes forward
				
				0x5A, 0x00, 0x00, (byte) (directionGlobalAnalogButton.VirtualGlobalButtonIndex & 0xFF),
				(byte) ((directionGlobalAnalogButton.VirtualGlobalButtonIndex >> 8) & 0xFF), // Release down virtual global analog button
			};
		}

		/// <summary>
		/// Emits a 45-byte block for one diagonal. Variable 0x20 is cleared, and each direction-bit
		/// test may run one SET on it, since each IF's length 4 covers one SET. The 0xAE test on
		/// 0x20, laid out as in CompileGroupZones with operand 2 and length 8, then chooses between
		/// the first button command plus GOTO and the MOV plus final button command; the GOTO's 9
		/// equals 4 + 5. The branch ending in 0x5A also zeroes directionResult, so every direction
		/// test after it on the same pass sees no bits.
		/// </summary>
		private static byte[] CompileDiagonalDirection(byte directionResult,
			byte direction1BitNumber,
			byte direction2BitNumber,
			VirtualGlobalAnalogButton directionGlobalAnalogButton)
		{
			return new byte[]
			{
				0x96, 0x20, 0x00, 0x00, // MOV zero , _result_top00
				
				0xCD, directionResult, direction1BitNumber, 0x04, 0x00, // IF var & rawbit = 0
				0x98, 0x20, 0x01, 0x00, // SET zero , _result_top01
				0xCD, directionResult, direction2BitNumber, 0x04, 0x00, // IF var & rawbit = 0
				0x98, 0x20, 0x01, 0x00, // SET zero , _result_top01
				
				0xAE, 0x20, 0x02, 0x00, // IFZ zero , _result_top02              checking if [zero] is 0 , it means two directions are true
				0x08, 0x00, // IF var=true
				
				0x5B, 0x00, 0x00, (byte) (directionGlobalAnalogButton.VirtualGlobalButtonIndex & 0xFF),
				(byte) ((directionGlobalAnalogButton.VirtualGlobalButtonIndex >> 8) & 0xFF), // Down virtual global analog button
				0x06, 0x09, 0x00, // GOTO +9 bytes forward
				
				0x96, directionResult, 0x00, 0x00, // MOV AXISNAME, VALUE      set result variable to 0 to avoid sending results in this zone -> release
				
				0x5A, 0x00, 0x00, (byte) (directionGlobalAnalogButton.VirtualGlobalButtonIndex & 0xFF),
				(byte) ((directionGlobalAnalogButton.VirtualGlobalButtonIndex >> 8) & 0xFF), // Release down virtual global analog button
			};
		}

		// takes variable length button args, null values are allowed for no diagonals
		private static byte[] CompileDirections(byte directionResult,
			VirtualGlobalAnalogButton directionUpGlobalAnalogButton,
			VirtualGlobalAnalogButton directionDownGlobalAnalogButton,
			VirtualGlobalAnalogButton directionLeftGlobalAnalogButton,
			VirtualGlobalAnalogButton directionRightGlobalAnalogButton,
			bool diagonalDirections = false,
			VirtualGlobalAnalogButton directionUpLeftGlobalAnalogButton = null,
			VirtualGlobalAnalogButton directionUpRightGlobalAnalogButton = null,
			VirtualGlobalAnalogButton directionDownLeftGlobalAnalogButton = null,
			VirtualGlobalAnalogButton directionDownRightGlobalAnalogButton = null)
		{
			// Output is the four diagonal blocks, emitted only when diagonalDirections is set and
			// all four diagonal buttons are non-null, followed by the four cardinal blocks, all
			// testing the same directionResult. Up, down, left and right use the masks 1, 2, 4 and
			// 8, and each diagonal pairs an up/down mask with a left/right one, e.g. UpRight uses
			// 1 and 8.
			var commandSet = new List<byte[]>();

			if (diagonalDirections)
			{
				if (directionUpLeftGlobalAnalogButton != null && directionUpRightGlobalAnalogButton != null
				                                              && directionDownLeftGlobalAnalogButton != null &&
				                                              directionDownRightGlobalAnalogButton != null)
				{
					// Diagonals are emitted before the cardinal tests because the branch that
					// zeroes directionResult must run before the cardinal tests read it.
					commandSet.Add(CompileDiagonalDirection(directionResult, GetFirstNonZeroBit(1),
						GetFirstNonZeroBit(4), directionUpLeftGlobalAnalogButton));
					commandSet.Add(CompileDiagonalDirection(directionResult, GetFirstNonZeroBit(1),
						GetFirstNonZeroBit(8), directionUpRightGlobalAnalogButton));
					commandSet.Add(CompileDiagonalDirection(directionResult, GetFirstNonZeroBit(2),
						GetFirstNonZeroBit(4), directionDownLeftGlobalAnalogButton));
					commandSet.Add(CompileDiagonalDirection(directionResult, GetFirstNonZeroBit(2),
						GetFirstNonZeroBit(8), directionDownRightGlobalAnalogButton));
				}
			}

			// Cardinal tests come last; with no diagonals the output is 4 × 18 = 72 bytes.
			commandSet.Add(CompileDirection(directionResult, GetFirstNonZeroBit(1), directionUpGlobalAnalogButton));
			commandSet.Add(CompileDirection(directionResult, GetFirstNonZeroBit(2), directionDownGlobalAnalogButton));
			commandSet.Add(CompileDirection(directionResult, GetFirstNonZeroBit(4), directionLeftGlobalAnalogButton));
			commandSet.Add(CompileDirection(directionResult, GetFirstNonZeroBit(8), directionRightGlobalAnalogButton));

			return commandSet.SelectMany(x => x).ToArray();
		}

		/// <summary>
		/// Zone block of an analog group: while the zone variable holds this zone's number the
		/// zone button is pressed and its four direction buttons follow the direction bits of the
		/// direction variable; in any other zone all five are released. The zone and direction
		/// variables are what the stick-zone command fills from the thresholds loaded in 165 to
		/// 170, so the X/Y variables, the zone thresholds and the lower borders the callers pass
		/// describe the same zone and are not read again here.
		/// </summary>
		private static byte[] CompileGroupZones(byte directionResult, byte zoneResult, byte zone,
			VirtualGlobalAnalogButton zoneGlobalAnalogButton,
			VirtualGlobalAnalogButton zoneUpGlobalAnalogButton,
			VirtualGlobalAnalogButton zoneDownGlobalAnalogButton,
			VirtualGlobalAnalogButton zoneLeftGlobalAnalogButton,
			VirtualGlobalAnalogButton zoneRightGlobalAnalogButton,
			byte varX, byte varY, ushort xThreshold, ushort yThreshold, ushort xLowBorder, ushort yLowBorder)
		{
			// These same five buttons are passed by ref to the shared reset helper to build the
			// out-of-zone part.
			var zoneButtons = new List<VirtualGlobalAnalogButton>
			{
				zoneGlobalAnalogButton, zoneUpGlobalAnalogButton, zoneDownGlobalAnalogButton,
				zoneLeftGlobalAnalogButton, zoneRightGlobalAnalogButton
			};

			// In-zone part: the zone button command plus the four cardinal tests without
			// diagonals, 5 + 4 × 18 = 77 bytes, so the GOTO below carries 77, 0.
			var inZone = new List<byte[]>
			{
				new byte[]
				{
					0x5A, 0x00, 0x00, (byte) (zoneGlobalAnalogButton.VirtualGlobalButtonIndex & 0xFF),
					(byte) ((zoneGlobalAnalogButton.VirtualGlobalButtonIndex >> 8) & 0xFF), // Press zone virtual global analog button
				},
				CompileDirections(directionResult, zoneUpGlobalAnalogButton, zoneDownGlobalAnalogButton,
					zoneLeftGlobalAnalogButton, zoneRightGlobalAnalogButton),
			}.SelectMany(x => x).ToArray();

			var outOfZone = new List<byte[]>
			{
				CompileVirtualGlobalAnalogButtonReset(ref zoneButtons),
				new byte[] { 0x06, (byte) (inZone.Length % 256), (byte) (inZone.Length / 256) }, // GOTO over the zone block
			}.SelectMany(x => x).ToArray();

			// The 0xAE test compares the zone variable with this zone's number as a 16-bit value,
			// and its length covers the reset block plus its GOTO, so a pass runs either the reset
			// followed by a jump over the in-zone part, or the in-zone part alone.
			return new List<byte[]>
			{
				new byte[] { 0xAE, zoneResult, zone, 0x00, (byte) (outOfZone.Length % 256), (byte) (outOfZone.Length / 256) }, // IF zone == this zone
				outOfZone,
				inZone,
			}.SelectMany(x => x).ToArray();
		}

		/// <summary>
		/// A stick that jumps from the deadzone straight into a higher zone never passes the lower
		/// zone, so a mapping on the lower zone would not fire. When the lower zone is mapped, this
		/// presses its button on the pass where the stick has just left the deadzone: neither the
		/// upper nor the lower button is pressed yet (they still hold the previous pass) and the
		/// zone variable is not 0. The zone blocks that follow release it again unless the stick
		/// is in that zone.
		/// </summary>
		private static void TriggerSkippedZoneFromDeadzone(ref List<byte[]> commandSet, byte zoneResult,
			VirtualGlobalAnalogButton upperZoneGlobalAnalogButton, VirtualGlobalAnalogButton lowerZoneGlobalAnalogButton,
			XBBinding lowerZoneBinding)
		{
			// Emits nothing when the lower zone has no binding or no virtual mapping, so unmapped
			// zones add no bytes.
			if (lowerZoneBinding == null || !lowerZoneBinding.IsAnyActivatorVirtualMappingPresent)
				return;

			// The lower button index is split once because it appears in both the pressed test and
			// the press command.
			byte lowerLow = (byte) (lowerZoneGlobalAnalogButton.VirtualGlobalButtonIndex & 0xFF);
			byte lowerHigh = (byte) ((lowerZoneGlobalAnalogButton.VirtualGlobalButtonIndex >> 8) & 0xFF);
			// Each test's length runs to the end of this 25-byte block: 18 = 7 + 6 + 5 after the
			// first test, 11 = 6 + 5 after the second, and 5 after the deadzone test, so whichever
			// test skips lands just past the press.
			commandSet.Add(new byte[]
			{
				0x1E, 0x00, 0x00, (byte) (upperZoneGlobalAnalogButton.VirtualGlobalButtonIndex & 0xFF),
				(byte) ((upperZoneGlobalAnalogButton.VirtualGlobalButtonIndex >> 8) & 0xFF), 18, 0x00, // IF upper pressed: skip
				0x1E, 0x00, 0x00, lowerLow, lowerHigh, 11, 0x00, // IF lower pressed: skip
				0xAE, zoneResult, 0x00, 0x00, 5, 0x00, // IF still in the deadzone: skip
				0x5A, 0x00, 0x00, lowerLow, lowerHigh, // Press lower zone virtual global analog button
			});
		}
	}
}
