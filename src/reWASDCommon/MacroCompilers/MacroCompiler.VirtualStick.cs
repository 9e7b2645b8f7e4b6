/*
 * Builds byte-coded virtual stick programs by joining fixed instruction blocks with variable slot
 * numbers picked at run time. Size and offset fields are written as two little-endian bytes, and
 * they are filled in only after the blocks they measure exist. The two press builders share one
 * layout: one-time setup, then a loop that reads input, processes X and Y, checks movement, writes
 * the output, waits on a timer, may add a mode block, and jumps back to the loop start. The
 * release builder writes the axis outputs once, optionally after waiting in a short loop while
 * locked relative axes are set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelsaZo;
using Newtonsoft.Json.Linq;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Utils;
using XBEliteWPF.Utils;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtilModel;

namespace reWASDCommon.MacroCompilers;

public static partial class MacroCompiler
{
	/// <summary>
	/// Returns the flattened program, or null when command is not a stick, finger or trigger read.
	/// m_get_trigger only adds read instructions when additionalStick is set and
	/// additionalStickNativeMode is not. The blocks are built as separate arrays so their lengths
	/// can be measured before they are added to macro.
	/// </summary>
	private static byte[] VirtualStickPress(ControllerTypeEnum controllerType, ushort controllerIndexBitmask, REWASD_MACRO_COMMAND command, byte dstStickX, byte dstStickY, byte varGlobalX, byte varLocalX, byte varGlobalY, byte varLocalY, ref List<JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT> deflectionPoints, bool invertX, bool invertY, byte varVirtualStickDeflection, Performance performance, byte modeIndex = 0, ushort scaleFactorX = 0, ushort scaleFactorY = 0, bool specialMode = false, short rotation = 0, bool additionalStick = false, bool additionalStickNativeMode = false, bool trackballFrictionPresent = false)
	{
		List<byte[]> macro = new List<byte[]>();
		// Rotation is used only when it is nonzero and within -90..90, so 120 or -91 is ignored
		// with no error.
		bool applyRotation = rotation != 0 && rotation >= -90 && rotation <= 90;
		// The byte cast keeps only the low 8 bits, so a list of 256 points would encode as 0.
		byte deflectionPointCount = (byte)deflectionPoints.Count;
		byte varScratch = 81;
		byte varCurvedDeflection = 82;
		byte varDeflection = 90;
		byte varX = 83;
		byte varPrevX = 86;
		byte varDeltaX = 85;
		byte varY = 84;
		byte varPrevY = 88;
		byte varDeltaY = 87;
		byte varCounter = 89;
		// When the deflection slot is 6, every scratch slot moves from 81..90 to 92..101. The two
		// sets do not overlap.
		if (varVirtualStickDeflection == 6)
		{
			varScratch = 92;
			varCurvedDeflection = 93;
			varDeflection = 101;
			varX = 94;
			varPrevX = 97;
			varDeltaX = 96;
			varY = 95;
			varPrevY = 99;
			varDeltaY = 98;
			varCounter = 100;
		}
		byte opInvertX = 192;
		byte varInvertX = varVirtualStickDeflection;
		byte opInvertY = 192;
		byte varInvertY = varVirtualStickDeflection;
		// When an axis is not inverted, both its instruction byte and its operand byte are
		// byte.MaxValue, so the 14-byte processing block keeps the same size either way.
		if (!invertX)
		{
			opInvertX = byte.MaxValue;
			varInvertX = byte.MaxValue;
		}
		if (!invertY)
		{
			opInvertY = byte.MaxValue;
			varInvertY = byte.MaxValue;
		}
		// The destination stick bytes are cast back to commands to look up their absolute and
		// gyro-relative slots. This is why dstStickX and dstStickY must hold command values.
		byte varGlobalAbsoluteX = GetVarGlobalVirtualStickAbsoluteAxisByCommand((REWASD_MACRO_COMMAND)dstStickX);
		byte varLocalAbsoluteX = GetVarLocalVirtualStickAbsoluteAxisByCommand((REWASD_MACRO_COMMAND)dstStickX);
		byte varGlobalAbsoluteY = GetVarGlobalVirtualStickAbsoluteAxisByCommand((REWASD_MACRO_COMMAND)dstStickY);
		byte varLocalAbsoluteY = GetVarLocalVirtualStickAbsoluteAxisByCommand((REWASD_MACRO_COMMAND)dstStickY);
		byte varGyroRelativeX = GetVarGlobalVirtualStickGyroRelativeAxisByCommand((REWASD_MACRO_COMMAND)dstStickX);
		byte varGyroRelativeY = GetVarGlobalVirtualStickGyroRelativeAxisByCommand((REWASD_MACRO_COMMAND)dstStickY);
		bool lockedRelativeAxes = false;
		byte varGlobalLockedVirtualRelativeAxisX = GetVarGlobalLockedVirtualRelativeAxis(varGlobalX);
		byte varGlobalLockedVirtualRelativeAxisY = GetVarGlobalLockedVirtualRelativeAxis(varGlobalY);
		byte varLocalLockedVirtualRelativeAxisX = GetVarLocalLockedVirtualRelativeAxis(varGlobalLockedVirtualRelativeAxisX);
		byte varLocalLockedVirtualRelativeAxisY = GetVarLocalLockedVirtualRelativeAxis(varGlobalLockedVirtualRelativeAxisY);
		// The locked-axis gate is added only when all four looked-up slots are nonzero. A single
		// zero slot turns it off.
		if (varGlobalLockedVirtualRelativeAxisX != 0 && varLocalLockedVirtualRelativeAxisX != 0 && varGlobalLockedVirtualRelativeAxisY != 0 && varLocalLockedVirtualRelativeAxisY != 0)
		{
			lockedRelativeAxes = true;
		}
		ushort travelDistance = 4000;
		// The default of 4000 is replaced only when the first point has NewValue 0 and a larger
		// TravelDistance. For example, 6000 is written as the bytes 112, 23. Both this and the
		// point count are read before InitDeflection receives the list by reference.
		if (deflectionPoints.Count > 0 && deflectionPoints[0].NewValue == 0 && deflectionPoints[0].TravelDistance > 4000)
		{
			travelDistance = deflectionPoints[0].TravelDistance;
		}
		// This holds two four-byte entries, one for varPrevX and one for varPrevY, each followed
		// by two zero bytes. They sit before loopStart, so they run once per press.
		byte[] resetPrevious = new byte[8] { 150, varPrevX, 0, 0, 150, varPrevY, 0, 0 };
		// The single trackball-friction byte goes ahead of every other setup instruction.
		if (trackballFrictionPresent)
		{
			macro.Add(new byte[1] { 5 });
		}
		macro.Add(resetPrevious);
		macro.Add(InitDeflection(ref deflectionPoints));
		// loopStart is the byte offset where the repeating part begins. It equals the flattened
		// size of the setup emitted so far, and the final backward jump targets it.
		int loopStart = macro.SelectMany((byte[] x) => x).ToArray().Length;
		// In special mode this 11-byte block, which carries modeIndex and the timer period, runs
		// on every pass. The same flag suppresses the trailing mode block further down.
		if (specialMode)
		{
			macro.Add(new byte[11]
			{
				208, 1, modeIndex, 6, 0, 20, GetVirtualTimerPeriod(performance), 0, 6, 245,
				byte.MaxValue
			});
		}
		List<byte[]> readCommands = new List<byte[]>();
		if (command != REWASD_MACRO_COMMAND.m_get_trigger)
		{
			switch (command)
			{
			case REWASD_MACRO_COMMAND.m_get_left_stick:
			case REWASD_MACRO_COMMAND.m_get_right_stick:
				{
					// The controller bitmask is split low byte first, so 0x0102 is emitted as 2,
					// 1.
					readCommands.Add(new byte[5]
					{
						(byte)command,
						(byte)(controllerIndexBitmask % 256),
						(byte)(controllerIndexBitmask / 256),
						varX,
						varY
					});
					// Only the right stick in native additional-stick mode gets the extra axis
					// merge, and it runs right after the raw read into varX and varY.
					if (command == REWASD_MACRO_COMMAND.m_get_right_stick && additionalStickNativeMode)
					{
						readCommands.Add(ApplyAdditionalStickAxisToAnotherStick(controllerIndexBitmask, varX, varY));
					}
					if (applyRotation)
					{
						// Rotation goes into slot 33 as its absolute value in two bytes. For
						// example, -30 is written as 30, 0. The sign is handled by the optional
						// two-byte block that follows.
						readCommands.Add(new byte[8]
						{
							150,
							33,
							(byte)(Math.Abs(rotation) % 256),
							(byte)(Math.Abs(rotation) / 256),
							156,
							33,
							108,
							1
						});
						// Negative angles add one more instruction on slot 33 before the rotate
						// step uses it with varX and varY.
						if (rotation < 0)
						{
							readCommands.Add(new byte[2] { 190, 33 });
						}
						readCommands.Add(new byte[4] { 227, varX, varY, 33 });
					}
					// This tail is shared by every read path. It derives varDeflection from varX
					// and varY, copies it into varCurvedDeflection, and passes that slot along
					// with deflectionPointCount to the curve step.
					readCommands.Add(new byte[11]
					{
						222, varX, varY, varDeflection, 182, varCurvedDeflection, varDeflection, 224, varCurvedDeflection, deflectionPointCount,
						50
					});
					break;
				}
			case REWASD_MACRO_COMMAND.m_get_left_finger:
			case REWASD_MACRO_COMMAND.m_get_right_finger:
				{
					// Steam Deck trackpads go through a converter, using slots 2 and 3 for the
					// left finger and 5 and 6 for the right. Other controllers use the plain
					// six-byte read, which also fills varCounter.
					if (controllerType.IsSteamDeck())
					{
						readCommands.Add(ConvertSteamDeckTrackpadToSteamTrackpad(controllerIndexBitmask, varX, varY, (command == REWASD_MACRO_COMMAND.m_get_left_finger) ? ((byte)2) : ((byte)5), (command == REWASD_MACRO_COMMAND.m_get_left_finger) ? ((byte)3) : ((byte)6)));
					}
					else
					{
						readCommands.Add(new byte[6]
						{
							(byte)command,
							(byte)(controllerIndexBitmask % 256),
							(byte)(controllerIndexBitmask / 256),
							varX,
							varY,
							varCounter
						});
					}
					// This block embeds the scale factors as little-endian words, so 300 is
					// written as 44, 1. It has a fixed length of 66 bytes, which the locked-axis
					// skip depends on through readBlock.Length.
					readCommands.Add(new byte[66]
					{
						150, varCounter, 0, 0, 174, varX, 0, 0, 3, 0,
						6, 4, 0, 152, varCounter, 1, 0, 174, varY, 0,
						0, 3, 0, 6, 4, 0, 152, varCounter, 1, 0,
						174, varCounter, 2, 0, 3, 0, 6, 1, 0, 0,
						164, varX, byte.MaxValue, 127, 164, varY, byte.MaxValue, 127, 190, varY, 156, varX,
						(byte)(scaleFactorX % 256),
						(byte)(scaleFactorX / 256),
						158,
						varX,
						100,
						0,
						156,
						varY,
						(byte)(scaleFactorY % 256),
						(byte)(scaleFactorY / 256),
						158,
						varY,
						100,
						0
					});
					if (applyRotation)
					{
						readCommands.Add(new byte[8]
						{
							150,
							33,
							(byte)(Math.Abs(rotation) % 256),
							(byte)(Math.Abs(rotation) / 256),
							156,
							33,
							108,
							1
						});
						if (rotation < 0)
						{
							readCommands.Add(new byte[2] { 190, 33 });
						}
						readCommands.Add(new byte[4] { 227, varX, varY, 33 });
					}
					readCommands.Add(new byte[11]
					{
						222, varX, varY, varDeflection, 182, varCurvedDeflection, varDeflection, 224, varCurvedDeflection, deflectionPointCount,
						50
					});
					break;
				}
			// Unsupported commands return null even though setup bytes were already added to
			// macro. Callers must handle a null program.
			default:
				return null;
			}
		}
		else if (additionalStick && !additionalStickNativeMode)
		{
			readCommands.Add(GetSpecialStickAxis(controllerIndexBitmask, varX, varY, 0, 1));
			if (applyRotation)
			{
				readCommands.Add(new byte[8]
				{
					150,
					33,
					(byte)(Math.Abs(rotation) % 256),
					(byte)(Math.Abs(rotation) / 256),
					156,
					33,
					108,
					1
				});
				if (rotation < 0)
				{
					readCommands.Add(new byte[2] { 190, 33 });
				}
				readCommands.Add(new byte[4] { 227, varX, varY, 33 });
			}
			readCommands.Add(new byte[11]
			{
				222, varX, varY, varDeflection, 182, varCurvedDeflection, varDeflection, 224, varCurvedDeflection, deflectionPointCount,
				50
			});
		}
		byte[] readBlock = readCommands.SelectMany((byte[] x) => x).ToArray();
		List<byte[]> parts = new List<byte[]>();
		// The X processing pairs this 14-byte block with the 28-byte one below it. The Y version
		// is byte for byte the same except that it uses varY and its own invert pair.
		parts.Add(new byte[14]
		{
			182, varVirtualStickDeflection, varX, opInvertX, varInvertX, 182, varScratch, varVirtualStickDeflection, 195, varVirtualStickDeflection,
			2, 0, 191, varScratch
		});
		parts.Add(new byte[28]
		{
			174, varDeflection, 0, 0, 9, 0, 185, varScratch, varCurvedDeflection, 186,
			varScratch, varDeflection, 6, 4, 0, 150, varScratch, 0, 0, 195, varVirtualStickDeflection, 2,
			0, 192, varScratch, 182, varX, varScratch
		});
		byte[] processX = parts.SelectMany((byte[] x) => x).ToArray();
		parts = new List<byte[]>();
		parts.Add(new byte[14]
		{
			182, varVirtualStickDeflection, varY, opInvertY, varInvertY, 182, varScratch, varVirtualStickDeflection, 195, varVirtualStickDeflection,
			2, 0, 191, varScratch
		});
		parts.Add(new byte[28]
		{
			174, varDeflection, 0, 0, 9, 0, 185, varScratch, varCurvedDeflection, 186,
			varScratch, varDeflection, 6, 4, 0, 150, varScratch, 0, 0, 195, varVirtualStickDeflection, 2,
			0, 192, varScratch, 182, varY, varScratch
		});
		byte[] processY = parts.SelectMany((byte[] x) => x).ToArray();
		// The trailing two bytes are placeholders. They are patched later with the length of
		// deltaBlock, the block that follows.
		byte[] travelCheck = new byte[6]
		{
			170,
			varDeflection,
			(byte)(travelDistance % 256),
			(byte)(travelDistance / 256),
			0,
			0
		};
		// The last two bytes are placeholders that later receive outputBlock's length.
		byte[] deltaBlock = new byte[52]
		{
			182, varCounter, varX, 184, varCounter, varPrevX, 191, varCounter, 182, varDeltaX,
			varCounter, 182, varCounter, varY, 184, varCounter, varPrevY, 191, varCounter, 182,
			varDeltaY, varCounter, 150, varCounter, 0, 0, 170, varDeltaX, 232, 3,
			4, 0, 152, varCounter, 1, 0, 170, varDeltaY, 232, 3,
			4, 0, 152, varCounter, 1, 0, 174, varCounter, 2, 0,
			0, 0
		};
		parts = new List<byte[]>();
		// For each axis, this block writes through the absolute, global/local and gyro-relative
		// slots before it reaches the destination stick. Its fixed size is 60 bytes.
		parts.Add(new byte[60]
		{
			182, 103, varX, 182, 104, varY, 182, varPrevX, varX, 182,
			varLocalAbsoluteX, varX, 201, varGlobalAbsoluteX, varLocalAbsoluteX, 200, varGlobalX, varLocalX, 8, 183,
			varX, varLocalX, 200, varGyroRelativeX, 32, 8, 183, varX, 32, dstStickX,
			0, 128, varX, 182, varPrevY, varY, 182, varLocalAbsoluteY, varY, 201,
			varGlobalAbsoluteY, varLocalAbsoluteY, 200, varGlobalY, varLocalY, 8, 183, varY, varLocalY, 200,
			varGyroRelativeY, 32, 8, 183, varY, 32, dstStickY, 0, 128, varY
		});
		byte[] outputBlock = parts.SelectMany((byte[] x) => x).ToArray();
		// Patching has to wait until outputBlock is built. With the sizes above, travelCheck ends
		// in 52, 0 and deltaBlock ends in 60, 0.
		travelCheck[travelCheck.Length - 2] = (byte)(deltaBlock.Length % 256);
		travelCheck[travelCheck.Length - 1] = (byte)(deltaBlock.Length / 256);
		deltaBlock[deltaBlock.Length - 2] = (byte)(outputBlock.Length % 256);
		deltaBlock[deltaBlock.Length - 1] = (byte)(outputBlock.Length / 256);
		parts = new List<byte[]> { travelCheck, deltaBlock, outputBlock };
		byte[] movementBlock = parts.SelectMany((byte[] x) => x).ToArray();
		// The gate's last two bytes are the combined size of readBlock, processX, processY and
		// movementBlock. That is why all four are finished before macro receives any of them, and
		// why their order here must match the sum.
		if (lockedRelativeAxes)
		{
			macro.Add(SetVarGlobalToLocal(varGlobalLockedVirtualRelativeAxisX, varLocalLockedVirtualRelativeAxisX));
			macro.Add(SetVarGlobalToLocal(varGlobalLockedVirtualRelativeAxisY, varLocalLockedVirtualRelativeAxisY));
			macro.Add(new byte[9]
			{
				183, varLocalLockedVirtualRelativeAxisX, varLocalLockedVirtualRelativeAxisY, 170, varLocalLockedVirtualRelativeAxisX, 1, 0, (byte)((readBlock.Length + processX.Length + processY.Length + movementBlock.Length) % 256),
				(byte)((readBlock.Length + processX.Length + processY.Length + movementBlock.Length) / 256)
			});
		}
		macro.Add(readBlock);
		macro.Add(processX);
		macro.Add(processY);
		macro.Add(movementBlock);
		// The timer period comes from the performance setting and runs after each pass's output.
		byte[] timer = new byte[3]
		{
			20,
			GetVirtualTimerPeriod(performance),
			0
		};
		macro.Add(timer);
		// The mode block is added only outside special mode and only when modeIndex is 1..19. An
		// index of 0 or 20 produces nothing.
		if (!specialMode && modeIndex >= 1 && modeIndex <= 19)
		{
			byte[] modeHeader = new byte[5] { 208, 1, modeIndex, 0, 0 };
			byte[] modeBody = new byte[61]
			{
				5, 150, varVirtualStickDeflection, 0, 0, 182, varLocalAbsoluteX, varVirtualStickDeflection, 201, varGlobalAbsoluteX,
				varLocalAbsoluteX, 200, varGlobalX, varLocalX, 8, 183, varVirtualStickDeflection, varLocalX, 200, varGyroRelativeX,
				32, 8, 183, varVirtualStickDeflection, 32, dstStickX, 0, 128, varVirtualStickDeflection, 150,
				varVirtualStickDeflection, 0, 0, 182, varLocalAbsoluteY, varVirtualStickDeflection, 201, varGlobalAbsoluteY, varLocalAbsoluteY,
				200, varGlobalY, varLocalY, 8, 183, varVirtualStickDeflection, varLocalY, 200, varGyroRelativeY,
				32, 8, 183, varVirtualStickDeflection, 32, dstStickY, 0, 128, varVirtualStickDeflection,
				20, 1, 0, 0
			};
			// The header's last two bytes receive the body length, 61, so they become 61, 0.
			modeHeader[modeHeader.Length - 2] = (byte)(modeBody.Length % 256);
			modeHeader[modeHeader.Length - 1] = (byte)(modeBody.Length / 256);
			macro.Add(modeHeader);
			macro.Add(modeBody);
		}
		// The jump is relative to the byte after itself, which is why its own 3 bytes are added.
		// For example, with loopStart 20 and 200 bytes so far, the offset is 20 - 203 = -183.
		int listRangeElementsTotalSize = XBUtils.GetListRangeElementsTotalSize(ref macro, 0, macro.Count);
		int jumpOffset = loopStart - (listRangeElementsTotalSize + 3);
		// The negative offset is stored in two's complement, low byte first, so -183 becomes 73,
		// 255.
		byte jumpLow = (byte)(jumpOffset & 0xFF);
		byte jumpHigh = (byte)((jumpOffset >> 8) & 0xFF);
		byte[] jumpBack = new byte[3] { 6, jumpLow, jumpHigh };
		macro.Add(jumpBack);
		return macro.SelectMany((byte[] x) => x).ToArray();
	}

	/// <summary>
	/// This follows VirtualStickPress but accepts only finger reads and returns null for anything
	/// else. It also captures a first trackpad sample before the loop, applies rotation to the
	/// output instead of the input, uses slot 32 for the angle, and has no gyro-relative slots or
	/// special mode.
	/// </summary>
	private static byte[] VirtualStickSpringModePress(ControllerTypeEnum controllerType, ushort controllerIndexBitmask, REWASD_MACRO_COMMAND command, byte dstStickX, byte dstStickY, byte varGlobalX, byte varLocalX, byte varGlobalY, byte varLocalY, ref List<JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT> deflectionPoints, bool invertX, bool invertY, byte varVirtualStickDeflection, Performance performance, byte modeIndex = 0, ushort scaleFactorX = 0, ushort scaleFactorY = 0, short rotation = 0, bool trackballFrictionPresent = false)
	{
		List<byte[]> macro = new List<byte[]>();
		bool applyRotation = rotation != 0 && rotation >= -90 && rotation <= 90;
		// springValue is written twice into resetPrevious, once in each of its first two four-byte
		// entries.
		byte springValue = 32;
		byte deflectionPointCount = (byte)deflectionPoints.Count;
		byte varScratch = 81;
		byte varCurvedDeflection = 82;
		byte varDeflection = 90;
		byte varX = 83;
		byte varPrevX = 86;
		byte varDeltaX = 85;
		byte varY = 84;
		byte varPrevY = 88;
		byte varDeltaY = 87;
		byte varCounter = 89;
		if (varVirtualStickDeflection == 6)
		{
			varScratch = 92;
			varCurvedDeflection = 93;
			varDeflection = 101;
			varX = 94;
			varPrevX = 97;
			varDeltaX = 96;
			varY = 95;
			varPrevY = 99;
			varDeltaY = 98;
			varCounter = 100;
		}
		byte opInvertX = 192;
		byte varInvertX = varVirtualStickDeflection;
		byte opInvertY = 192;
		byte varInvertY = varVirtualStickDeflection;
		if (!invertX)
		{
			opInvertX = byte.MaxValue;
			varInvertX = byte.MaxValue;
		}
		if (!invertY)
		{
			opInvertY = byte.MaxValue;
			varInvertY = byte.MaxValue;
		}
		byte varGlobalAbsoluteX = GetVarGlobalVirtualStickAbsoluteAxisByCommand((REWASD_MACRO_COMMAND)dstStickX);
		byte varLocalAbsoluteX = GetVarLocalVirtualStickAbsoluteAxisByCommand((REWASD_MACRO_COMMAND)dstStickX);
		byte varGlobalAbsoluteY = GetVarGlobalVirtualStickAbsoluteAxisByCommand((REWASD_MACRO_COMMAND)dstStickY);
		byte varLocalAbsoluteY = GetVarLocalVirtualStickAbsoluteAxisByCommand((REWASD_MACRO_COMMAND)dstStickY);
		bool lockedRelativeAxes = false;
		byte varGlobalLockedVirtualRelativeAxisX = GetVarGlobalLockedVirtualRelativeAxis(varGlobalX);
		byte varGlobalLockedVirtualRelativeAxisY = GetVarGlobalLockedVirtualRelativeAxis(varGlobalY);
		byte varLocalLockedVirtualRelativeAxisX = GetVarLocalLockedVirtualRelativeAxis(varGlobalLockedVirtualRelativeAxisX);
		byte varLocalLockedVirtualRelativeAxisY = GetVarLocalLockedVirtualRelativeAxis(varGlobalLockedVirtualRelativeAxisY);
		if (varGlobalLockedVirtualRelativeAxisX != 0 && varLocalLockedVirtualRelativeAxisX != 0 && varGlobalLockedVirtualRelativeAxisY != 0 && varLocalLockedVirtualRelativeAxisY != 0)
		{
			lockedRelativeAxes = true;
		}
		ushort travelDistance = 4000;
		if (deflectionPoints.Count > 0 && deflectionPoints[0].NewValue == 0 && deflectionPoints[0].TravelDistance > 4000)
		{
			travelDistance = deflectionPoints[0].TravelDistance;
		}
		// The first eight bytes carry springValue. The last eight match the previous-position
		// entries of the non-spring builder.
		byte[] resetPrevious = new byte[16]
		{
			232, 0, springValue, 0, 232, 1, springValue, 0, 150, varPrevX,
			0, 0, 150, varPrevY, 0, 0
		};
		// Only finger commands emit this one-time read into slots 168 and 169. Other commands skip
		// it here and then hit the null return in the next switch.
		switch (command)
		{
		case REWASD_MACRO_COMMAND.m_get_left_finger:
		case REWASD_MACRO_COMMAND.m_get_right_finger:
			macro.Add(controllerType.IsSteamDeck() ? ConvertSteamDeckTrackpadToSteamTrackpad(controllerIndexBitmask, 168, 169, (command == REWASD_MACRO_COMMAND.m_get_left_finger) ? ((byte)2) : ((byte)5), (command == REWASD_MACRO_COMMAND.m_get_left_finger) ? ((byte)3) : ((byte)6)) : new byte[6]
			{
				(byte)command,
				(byte)(controllerIndexBitmask % 256),
				(byte)(controllerIndexBitmask / 256),
				168,
				169,
				89
			});
			// This follow-up instruction on slot 169 also runs once, before loopStart.
			macro.Add(new byte[2] { 190, 169 });
			break;
		}
		if (trackballFrictionPresent)
		{
			macro.Add(new byte[1] { 5 });
		}
		macro.Add(resetPrevious);
		macro.Add(InitDeflection(ref deflectionPoints));
		int loopStart = macro.SelectMany((byte[] x) => x).ToArray().Length;
		List<byte[]> readCommands = new List<byte[]>();
		switch (command)
		{
		case REWASD_MACRO_COMMAND.m_get_left_finger:
		case REWASD_MACRO_COMMAND.m_get_right_finger:
			// Inside the loop, each pass reads into slots 165 and 166, separate from the 168 and
			// 169 captured at setup, so both samples stay available to the next block.
			readCommands.Add(controllerType.IsSteamDeck() ? ConvertSteamDeckTrackpadToSteamTrackpad(controllerIndexBitmask, 165, 166, (command == REWASD_MACRO_COMMAND.m_get_left_finger) ? ((byte)2) : ((byte)5), (command == REWASD_MACRO_COMMAND.m_get_left_finger) ? ((byte)3) : ((byte)6)) : new byte[6]
			{
				(byte)command,
				(byte)(controllerIndexBitmask % 256),
				(byte)(controllerIndexBitmask / 256),
				165,
				166,
				varCounter
			});
			// This 73-byte block combines the current and stored samples through slots 171 and 172
			// into varX and varY. It then applies both scale factors and ends with the same
			// deflection and curve tail used by the other builder.
			readCommands.Add(new byte[73]
			{
				150, 89, 0, 0, 190, 166, 183, 89, 165, 183,
				89, 166, 174, 89, 0, 0, 3, 0, 6, 1,
				0, 0, 182, 171, 165, 184, 171, 168, 182, 168,
				165, 233, 0, 171, 171, 182, varX, 171, 182, 172,
				166, 184, 172, 169, 182, 169, 166, 233, 1, 172,
				172, 182, varY, 172, 156, varX, (byte)(scaleFactorX % 256),
				(byte)(scaleFactorX / 256),
				156,
				varY,
				(byte)(scaleFactorY % 256),
				(byte)(scaleFactorY / 256),
				222,
				varX,
				varY,
				varDeflection,
				182,
				varCurvedDeflection,
				varDeflection,
				224,
				varCurvedDeflection,
				deflectionPointCount,
				50
			});
			break;
		// Any non-finger command reaches this return and null is returned, discarding the setup
		// already added.
		default:
			return null;
		}
		byte[] readBlock = readCommands.SelectMany((byte[] x) => x).ToArray();
		List<byte[]> parts = new List<byte[]>();
		parts.Add(new byte[14]
		{
			182, varVirtualStickDeflection, varX, opInvertX, varInvertX, 182, varScratch, varVirtualStickDeflection, 195, varVirtualStickDeflection,
			2, 0, 191, varScratch
		});
		parts.Add(new byte[28]
		{
			174, varDeflection, 0, 0, 9, 0, 185, varScratch, varCurvedDeflection, 186,
			varScratch, varDeflection, 6, 4, 0, 150, varScratch, 0, 0, 195, varVirtualStickDeflection, 2,
			0, 192, varScratch, 182, varX, varScratch
		});
		byte[] processX = parts.SelectMany((byte[] x) => x).ToArray();
		parts = new List<byte[]>();
		parts.Add(new byte[14]
		{
			182, varVirtualStickDeflection, varY, opInvertY, varInvertY, 182, varScratch, varVirtualStickDeflection, 195, varVirtualStickDeflection,
			2, 0, 191, varScratch
		});
		parts.Add(new byte[28]
		{
			174, varDeflection, 0, 0, 9, 0, 185, varScratch, varCurvedDeflection, 186,
			varScratch, varDeflection, 6, 4, 0, 150, varScratch, 0, 0, 195, varVirtualStickDeflection, 2,
			0, 192, varScratch, 182, varY, varScratch
		});
		byte[] processY = parts.SelectMany((byte[] x) => x).ToArray();
		byte[] travelCheck = new byte[6]
		{
			170,
			varDeflection,
			(byte)(travelDistance % 256),
			(byte)(travelDistance / 256),
			0,
			0
		};
		byte[] deltaBlock = new byte[52]
		{
			182, varCounter, varX, 184, varCounter, varPrevX, 191, varCounter, 182, varDeltaX,
			varCounter, 182, varCounter, varY, 184, varCounter, varPrevY, 191, varCounter, 182,
			varDeltaY, varCounter, 150, varCounter, 0, 0, 170, varDeltaX, 232, 3,
			4, 0, 152, varCounter, 1, 0, 170, varDeltaY, 232, 3,
			4, 0, 152, varCounter, 1, 0, 174, varCounter, 2, 0,
			0, 0
		};
		parts = new List<byte[]>();
		// This output block has 38 bytes and uses no gyro-relative slots. The destination writes
		// are appended separately after the optional rotation.
		parts.Add(new byte[38]
		{
			182, 103, varX, 182, 104, varY, 182, varPrevX, varX, 182,
			varLocalAbsoluteX, varX, 201, varGlobalAbsoluteX, varLocalAbsoluteX, 200, varGlobalX, varLocalX, 8, 183,
			varX, varLocalX, 182, varPrevY, varY, 182, varLocalAbsoluteY, varY, 201, varGlobalAbsoluteY,
			varLocalAbsoluteY, 200, varGlobalY, varLocalY, 8, 183, varY, varLocalY
		});
		List<byte[]> outputParts = parts;
		// Rotation uses slot 32 here and acts on the values about to be written, not on the raw
		// read.
		if (applyRotation)
		{
			outputParts.Add(new byte[8]
			{
				150,
				32,
				(byte)(Math.Abs(rotation) % 256),
				(byte)(Math.Abs(rotation) / 256),
				156,
				32,
				108,
				1
			});
			if (rotation < 0)
			{
				outputParts.Add(new byte[2] { 190, 32 });
			}
			outputParts.Add(new byte[4] { 227, varX, varY, 32 });
			// With trackball friction, the same rotation is also applied to slots 103 and 104,
			// which the output block's opening instructions reference alongside varX and varY.
			if (trackballFrictionPresent)
			{
				outputParts.Add(new byte[4] { 227, 103, 104, 32 });
			}
		}
		// The destination stick writes come last, so they see the rotated values.
		outputParts.Add(new byte[8]
		{
			dstStickX, 0, 128, varX, dstStickY, 0, 128, varY
		});
		byte[] outputBlock = outputParts.SelectMany((byte[] x) => x).ToArray();
		// The output length varies: 46 bytes without rotation, 58 with a positive angle, and 60
		// with a negative one, plus 4 with trackball friction.
		travelCheck[travelCheck.Length - 2] = (byte)(deltaBlock.Length % 256);
		travelCheck[travelCheck.Length - 1] = (byte)(deltaBlock.Length / 256);
		deltaBlock[deltaBlock.Length - 2] = (byte)(outputBlock.Length % 256);
		deltaBlock[deltaBlock.Length - 1] = (byte)(outputBlock.Length / 256);
		parts = new List<byte[]> { travelCheck, deltaBlock, outputBlock };
		byte[] movementBlock = parts.SelectMany((byte[] x) => x).ToArray();
		if (lockedRelativeAxes)
		{
			macro.Add(SetVarGlobalToLocal(varGlobalLockedVirtualRelativeAxisX, varLocalLockedVirtualRelativeAxisX));
			macro.Add(SetVarGlobalToLocal(varGlobalLockedVirtualRelativeAxisY, varLocalLockedVirtualRelativeAxisY));
			macro.Add(new byte[9]
			{
				183, varLocalLockedVirtualRelativeAxisX, varLocalLockedVirtualRelativeAxisY, 170, varLocalLockedVirtualRelativeAxisX, 1, 0, (byte)((readBlock.Length + processX.Length + processY.Length + movementBlock.Length) % 256),
				(byte)((readBlock.Length + processX.Length + processY.Length + movementBlock.Length) / 256)
			});
		}
		macro.Add(readBlock);
		macro.Add(processX);
		macro.Add(processY);
		macro.Add(movementBlock);
		byte[] timer = new byte[3]
		{
			20,
			GetVirtualTimerPeriod(performance),
			0
		};
		macro.Add(timer);
		// The 47-byte mode body leaves out the gyro-relative steps that the 61-byte version
		// contains.
		if (modeIndex >= 1 && modeIndex <= 19)
		{
			byte[] modeHeader = new byte[5] { 208, 1, modeIndex, 0, 0 };
			byte[] modeBody = new byte[47]
			{
				5, 150, varVirtualStickDeflection, 0, 0, 182, varLocalAbsoluteX, varVirtualStickDeflection, 201, varGlobalAbsoluteX,
				varLocalAbsoluteX, 200, varGlobalX, varLocalX, 8, 183, varVirtualStickDeflection, varLocalX, dstStickX, 0,
				128, varVirtualStickDeflection, 150, varVirtualStickDeflection, 0, 0, 182, varLocalAbsoluteY, varVirtualStickDeflection, 201,
				varGlobalAbsoluteY, varLocalAbsoluteY, 200, varGlobalY, varLocalY, 8, 183, varVirtualStickDeflection, varLocalY, dstStickY, 0,
				128, varVirtualStickDeflection, 20, 1, 0, 0
			};
			modeHeader[modeHeader.Length - 2] = (byte)(modeBody.Length % 256);
			modeHeader[modeHeader.Length - 1] = (byte)(modeBody.Length / 256);
			macro.Add(modeHeader);
			macro.Add(modeBody);
		}
		// The jump back is computed the same way as in VirtualStickPress, relative to the byte
		// after the three-byte jump.
		int listRangeElementsTotalSize = XBUtils.GetListRangeElementsTotalSize(ref macro, 0, macro.Count);
		int jumpOffset = loopStart - (listRangeElementsTotalSize + 3);
		byte jumpLow = (byte)(jumpOffset & 0xFF);
		byte jumpHigh = (byte)((jumpOffset >> 8) & 0xFF);
		byte[] jumpBack = new byte[3] { 6, jumpLow, jumpHigh };
		macro.Add(jumpBack);
		return macro.SelectMany((byte[] x) => x).ToArray();
	}

	/// <summary>
	/// This produces a one-shot sequence framed by a leading byte 2 and a trailing byte 1. When
	/// locked relative axes are present, a waiting loop comes before the axis writes. varVirtual
	/// serves as the temporary slot for both axes.
	/// </summary>
	private static byte[] VirtualStickRelease(byte dstStickX, byte dstStickY, byte varGlobalX, byte varLocalX, byte varGlobalY, byte varLocalY, byte varVirtual)
	{
		List<byte[]> macro = new List<byte[]>();
		byte varGlobalAbsoluteX = GetVarGlobalVirtualStickAbsoluteAxisByCommand((REWASD_MACRO_COMMAND)dstStickX);
		byte varLocalAbsoluteX = GetVarLocalVirtualStickAbsoluteAxisByCommand((REWASD_MACRO_COMMAND)dstStickX);
		byte varGlobalAbsoluteY = GetVarGlobalVirtualStickAbsoluteAxisByCommand((REWASD_MACRO_COMMAND)dstStickY);
		byte varLocalAbsoluteY = GetVarLocalVirtualStickAbsoluteAxisByCommand((REWASD_MACRO_COMMAND)dstStickY);
		byte varGyroRelativeX = GetVarGlobalVirtualStickGyroRelativeAxisByCommand((REWASD_MACRO_COMMAND)dstStickX);
		byte varGyroRelativeY = GetVarGlobalVirtualStickGyroRelativeAxisByCommand((REWASD_MACRO_COMMAND)dstStickY);
		bool lockedRelativeAxes = false;
		byte varGlobalLockedVirtualRelativeAxisX = GetVarGlobalLockedVirtualRelativeAxis(varGlobalX);
		byte varGlobalLockedVirtualRelativeAxisY = GetVarGlobalLockedVirtualRelativeAxis(varGlobalY);
		byte varLocalLockedVirtualRelativeAxisX = GetVarLocalLockedVirtualRelativeAxis(varGlobalLockedVirtualRelativeAxisX);
		byte varLocalLockedVirtualRelativeAxisY = GetVarLocalLockedVirtualRelativeAxis(varGlobalLockedVirtualRelativeAxisY);
		if (varGlobalLockedVirtualRelativeAxisX != 0 && varLocalLockedVirtualRelativeAxisX != 0 && varGlobalLockedVirtualRelativeAxisY != 0 && varLocalLockedVirtualRelativeAxisY != 0)
		{
			lockedRelativeAxes = true;
		}
		byte[] start = new byte[1] { 2 };
		macro.Add(start);
		// loopStart is 1, so the backward jump lands just after the opening byte.
		int loopStart = start.Length;
		// The loop, its 12-byte body and its jump exist only when all four locked-axis slots are
		// nonzero. Otherwise the axis writes follow the opening byte directly.
		if (lockedRelativeAxes)
		{
			macro.Add(SetVarGlobalToLocal(varGlobalLockedVirtualRelativeAxisX, varLocalLockedVirtualRelativeAxisX));
			macro.Add(SetVarGlobalToLocal(varGlobalLockedVirtualRelativeAxisY, varLocalLockedVirtualRelativeAxisY));
			macro.Add(new byte[12]
			{
				183, varLocalLockedVirtualRelativeAxisX, varLocalLockedVirtualRelativeAxisY, 174, varLocalLockedVirtualRelativeAxisX, 0, 0, 6, 0, 20,
				1, 0
			});
			// For example, if each SetVarGlobalToLocal call returned 3 bytes, the total would be 1
			// + 3 + 3 + 12 = 19. The offset would then be 1 - 22 = -21, emitted as 235, 255.
			int listRangeElementsTotalSize = XBUtils.GetListRangeElementsTotalSize(ref macro, 0, macro.Count);
			int jumpOffset = loopStart - (listRangeElementsTotalSize + 3);
			byte jumpLow = (byte)(jumpOffset & 0xFF);
			byte jumpHigh = (byte)((jumpOffset >> 8) & 0xFF);
			byte[] jumpBack = new byte[3] { 6, jumpLow, jumpHigh };
			macro.Add(jumpBack);
		}
		// releaseBody comes after the backward jump, so it is not part of the waiting loop. It
		// writes each axis through the same absolute, global/local and gyro-relative steps as the
		// press mode body.
		byte[] releaseBody = new byte[59]
		{
			150, varVirtual, 0, 0, 182, varLocalAbsoluteX, varVirtual, 201, varGlobalAbsoluteX, varLocalAbsoluteX,
			200, varGlobalX, varLocalX, 8, 183, varVirtual, varLocalX, 200, varGyroRelativeX, 32,
			8, 183, varVirtual, 32, dstStickX, 0, 128, varVirtual, 150, varVirtual,
			0, 0, 182, varLocalAbsoluteY, varVirtual, 201, varGlobalAbsoluteY, varLocalAbsoluteY, 200, varGlobalY,
			varLocalY, 8, 183, varVirtual, varLocalY, 200, varGyroRelativeY, 32, 8, 183,
			varVirtual, 32, dstStickY, 0, 128, varVirtual, 20, 1, 0
		};
		macro.Add(releaseBody);
		// The closing byte 1 ends the sequence that the opening byte 2 started.
		byte[] end = new byte[1] { 1 };
		macro.Add(end);
		return macro.SelectMany((byte[] x) => x).ToArray();
	}
}
