/*
 * Builds byte-coded macro programs that drive gyro Y and Z zone virtual buttons for a gamepad, and
 * registers the trackpad virtual buttons. The manager method emits a setup block and then calls
 * CompileGamepadGyroYZAxis once per Y/Z direction. It then builds OR-combined virtual buttons,
 * appends a conditional block and a backward jump, and hands the whole byte stream to
 * AddCustomMacrosToList. Every method takes the caller's running currentVirtualGlobalButtonIndex
 * and virtualGlobalButtons by ref, so the order of calls decides which index value each one sees.
 * Lengths and jump offsets are written little-endian into placeholder bytes once the pieces they
 * measure exist.
 */
using System.Collections.Generic;
using System.Linq;
using JalraLia.NET.Common.Utils;
using BelsaZo;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XBBindingDirectionalGroups;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtilModel;

namespace reWASDCommon.MacroCompilers;
public static partial class MacroCompiler
{
    /// <summary>
    /// Builds the macro for one gyro direction as head, handler, reset and body blocks. It returns
    /// null, after a trace, when the controller is not a gamepad, when the direction is not one of
    /// GyroYPlus, GyroYMinus, GyroZPlus or GyroZMinus, or when any of its four virtual buttons
    /// comes back null or invalid. varSrcRawDeltaFirst and varSrcRawDeltaSecond are variable IDs
    /// placed into deltaMacro; the manager swaps them between the Y and Z calls.
    /// </summary>
    private static byte[] CompileGamepadGyroYZAxis(ref uint currentVirtualGlobalButtonIndex, byte varSrcRawDeltaFirst, byte varSrcRawDeltaSecond, VirtualGlobalAnalogButtonEnum directionGlobalAnalogButtonType, ref VirtualGlobalButtons virtualGlobalButtons, ControllerTypeEnum controllerType, ushort controllerIndexBitmask, int modeIndex)
    {
        List<byte[]> macroList = new List<byte[]>();

        // Checked before any button lookup, so a non-gamepad leaves
        // currentVirtualGlobalButtonIndex and virtualGlobalButtons untouched.
        if (!controllerType.IsGamepad())
        {
            Tracer.TraceWrite("CompileGamepadAnalogSingleAxis: invalid ControllerType");
            return null;
        }

        VirtualGlobalAnalogButtonEnum highDirectionAnalogButtonType;
        VirtualGlobalAnalogButtonEnum medDirectionAnalogButtonType;
        VirtualGlobalAnalogButtonEnum lowDirectionAnalogButtonType;
        // Maps the base direction to its high, medium and low zone buttons on the same axis and
        // sign. Any other enum value ends the method here with null.
        switch (directionGlobalAnalogButtonType)
        {
            case VirtualGlobalAnalogButtonEnum.GyroYPlus:
                highDirectionAnalogButtonType = VirtualGlobalAnalogButtonEnum.GyroHighYPlus;
                medDirectionAnalogButtonType = VirtualGlobalAnalogButtonEnum.GyroMedYPlus;
                lowDirectionAnalogButtonType = VirtualGlobalAnalogButtonEnum.GyroLowYPlus;
                break;
            case VirtualGlobalAnalogButtonEnum.GyroYMinus:
                highDirectionAnalogButtonType = VirtualGlobalAnalogButtonEnum.GyroHighYMinus;
                medDirectionAnalogButtonType = VirtualGlobalAnalogButtonEnum.GyroMedYMinus;
                lowDirectionAnalogButtonType = VirtualGlobalAnalogButtonEnum.GyroLowYMinus;
                break;
            case VirtualGlobalAnalogButtonEnum.GyroZPlus:
                highDirectionAnalogButtonType = VirtualGlobalAnalogButtonEnum.GyroHighZPlus;
                medDirectionAnalogButtonType = VirtualGlobalAnalogButtonEnum.GyroMedZPlus;
                lowDirectionAnalogButtonType = VirtualGlobalAnalogButtonEnum.GyroLowZPlus;
                break;
            case VirtualGlobalAnalogButtonEnum.GyroZMinus:
                highDirectionAnalogButtonType = VirtualGlobalAnalogButtonEnum.GyroHighZMinus;
                medDirectionAnalogButtonType = VirtualGlobalAnalogButtonEnum.GyroMedZMinus;
                lowDirectionAnalogButtonType = VirtualGlobalAnalogButtonEnum.GyroLowZMinus;
                break;
            default:
                Tracer.TraceWrite("CompileGamepadAnalogSingleAxis: invalid DirectionGlobalButtonType");
                return null;
        }

        // Plus directions keep 0xc3 and the two minus directions use 0xc4. Only this byte of
        // deltaMacro differs by sign.
        byte varOpType = 0xc3;
        if (directionGlobalAnalogButtonType == VirtualGlobalAnalogButtonEnum.GyroYMinus ||
            directionGlobalAnalogButtonType == VirtualGlobalAnalogButtonEnum.GyroZMinus)
        {
            varOpType = 0xc4;
        }

        // All four lookups share the ref index in a fixed order: base, high, medium, low. That
        // order is the same order used for directionGlobalAnalogButtonList below.
        VirtualGlobalAnalogButton directionGlobalAnalogButton = virtualGlobalButtons.
            GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, directionGlobalAnalogButtonType, (byte)modeIndex, true);
        VirtualGlobalAnalogButton highDirectionGlobalAnalogButton = virtualGlobalButtons.
            GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, highDirectionAnalogButtonType, (byte)modeIndex, true);
        VirtualGlobalAnalogButton medDirectionGlobalAnalogButton = virtualGlobalButtons.
            GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, medDirectionAnalogButtonType, (byte)modeIndex, true);
        VirtualGlobalAnalogButton lowDirectionGlobalAnalogButton = virtualGlobalButtons.
            GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, lowDirectionAnalogButtonType, (byte)modeIndex, true);

        // A single missing or invalid button rejects the whole direction, so no partial macro is
        // ever emitted.
        if (directionGlobalAnalogButton == null || !directionGlobalAnalogButton.IsValid() ||
            highDirectionGlobalAnalogButton == null || !highDirectionGlobalAnalogButton.IsValid() ||
            medDirectionGlobalAnalogButton == null || !medDirectionGlobalAnalogButton.IsValid() ||
            lowDirectionGlobalAnalogButton == null || !lowDirectionGlobalAnalogButton.IsValid())
        {
            Tracer.TraceWrite("CompileGamepadAnalogSingleAxis: GetVirtualGlobalAnalogButton failed");
            return null;
        }

        // Passed by ref to CompileVirtualGlobalAnalogButtonReset, which builds the reset bytes for
        // all four buttons together.
        var directionGlobalAnalogButtonList = new List<VirtualGlobalAnalogButton>
        {
            directionGlobalAnalogButton,
            highDirectionGlobalAnalogButton,
            medDirectionGlobalAnalogButton,
            lowDirectionGlobalAnalogButton
        };

        // The last two bytes are placeholders. They later receive macroHandlerMacro's length, 5,
        // giving d0 0a 00 05 00.
        byte[] headMacro = { 0xd0, 0x0a, 0x00, 0, 0 };
        // modeIndex is truncated to one byte here, as in the lookups above. The last two bytes
        // later receive resetMacro's length.
        byte[] macroHandlerMacro = { 0xd0, 0x01, (byte)modeIndex, 0x00, 0x00 };

        // The trailing block 06 00 00 supplies the two placeholder bytes at the end of resetMacro,
        // which are later overwritten with bodyMacro's length.
        List<byte[]> resetMacroList = new List<byte[]>();
        resetMacroList.Add(CompileVirtualGlobalAnalogButtonReset(ref directionGlobalAnalogButtonList));
        resetMacroList.Add(new byte[] { 0x06, 0x00, 0x00 });
        byte[] resetMacro = resetMacroList.SelectMany(x => x).ToArray();

        // The base button's 16-bit VirtualGlobalButtonIndex is written twice, low byte first; for
        // example, index 300 becomes 0x2C, 0x01. Indices above 65535 lose their upper bits.
        byte[] directionMacro = new byte[]
        {
            0xaa, 0xa1, 0x01, 0x00,
            0x08, 0x00,
            0x5b, 0x00, 0x00, (byte)(directionGlobalAnalogButton.VirtualGlobalButtonIndex % 256u), (byte)(directionGlobalAnalogButton.VirtualGlobalButtonIndex / 256u),
            0x06, 0x05, 0x00,
            0x5a, 0x00, 0x00, (byte)(directionGlobalAnalogButton.VirtualGlobalButtonIndex % 256u), (byte)(directionGlobalAnalogButton.VirtualGlobalButtonIndex / 256u)
        };

        // Zone levels 3, 2 and 1 go with the high, medium and low buttons respectively.
        byte[] highZonesMacro = CompileSingleAxisZones(0xa1, 3, highDirectionGlobalAnalogButton);
        byte[] medZonesMacro = CompileSingleAxisZones(0xa1, 2, medDirectionGlobalAnalogButton);
        byte[] lowZonesMacro = CompileSingleAxisZones(0xa1, 1, lowDirectionGlobalAnalogButton);

        // The variable IDs are inserted in the order second then first. For the Y calls (0xac,
        // 0xad) this yields 0xad before 0xac; the Z calls reverse that.
        byte[] deltaMacro = new byte[]
        {
            0xae, 0x9e, 0x00, 0x00,
            0x06, 0x00,
            0xb6, 0x5a, varSrcRawDeltaSecond,
            0x06, 0x03, 0x00,
            0xb6, 0x5a, varSrcRawDeltaFirst,
            varOpType, 0x5a,
            0x04, 0x00,
            0x96, 0x5a, 0x00, 0x00
        };

        byte[] setMacro = new byte[]
        {
            0xbf, 0x5a, 0xe1, 0x5a, 0x03, 0xa2, 0xa1
        };

        // The last two bytes are placeholders for the signed backward offset computed just below.
        byte[] loopMacro = new byte[]
        {
            0xbd, 0x9d, 0x9e, 0x03, 0x00,
            0x06, 0x00, 0x00
        };

        // The offset's magnitude covers resetMacro plus all 8 loopMacro bytes, the span from the
        // start of resetMacro to the end of this field. Example: a 20-byte resetMacro gives -28,
        // stored as 0xE4, 0xFF.
        int jumpBack = 0 - (loopMacro.Length + resetMacro.Length);
        loopMacro[loopMacro.Length - 2] = (byte)(jumpBack & 0xff);
        loopMacro[loopMacro.Length - 1] = (byte)((jumpBack >> 8) & 0xff);

        // loopMacro must stay first in the body, because jumpBack counts only loopMacro and
        // resetMacro. Placing anything before it would break that offset.
        byte[] bodyMacro = new List<byte[]>
        {
            loopMacro,
            deltaMacro,
            setMacro,
            directionMacro,
            highZonesMacro,
            medZonesMacro,
            lowZonesMacro
        }.SelectMany(x => x).ToArray();

        // Each block's trailing 16-bit field holds the size of the block that follows it, so the
        // three patches must run after bodyMacro is complete. Only lengths up to 65535 fit.
        headMacro[headMacro.Length - 2] = (byte)(macroHandlerMacro.Length % 256);
        headMacro[headMacro.Length - 1] = (byte)(macroHandlerMacro.Length / 256);
        macroHandlerMacro[macroHandlerMacro.Length - 2] = (byte)(resetMacro.Length % 256);
        macroHandlerMacro[macroHandlerMacro.Length - 1] = (byte)(resetMacro.Length / 256);
        resetMacro[resetMacro.Length - 2] = (byte)(bodyMacro.Length % 256);
        resetMacro[resetMacro.Length - 1] = (byte)(bodyMacro.Length / 256);

        // The order head, handler, reset, body matches the chain of size fields patched above.
        macroList.Add(headMacro);
        macroList.Add(macroHandlerMacro);
        macroList.Add(resetMacro);
        macroList.Add(bodyMacro);

        return macroList.SelectMany(x => x).ToArray();
    }

    /// <summary>
    /// Here controllerIndexBitmask is a source controller!
    /// </summary>
    private static bool CompileGamepadGyroYZZonesVirtualGlobalButtonManager(
        ref uint currentVirtualGlobalButtonIndex,
        BaseDirectionalAnalogGroup analogGroup,
        ref VirtualGlobalButtons virtualGlobalButtons,
        ControllerTypeEnum controllerType,
        ushort controllerIndexBitmask,
        ref REWASD_CONTROLLER_PROFILE controllerProfile,
        ref uint macroCounter, int modeIndex,
        ref uint totalMacroSizeError, ref List<byte[]> slotMacroList, ref uint currentMacroIndex)
    {
        // Emits the whole Y/Z gyro program for one source controller as a single custom macro. The
        // steps are: a setup prefix, a variable-preparation block, four per-direction axis macros,
        // five OR-combined buttons, a conditional block, and a jump back to just after the prefix.
        // It returns false for a non-gamepad or when AddCustomMacrosToList fails.
        List<byte[]> macroList = new List<byte[]>();

        // Returns before any index or profile state is touched.
        if (!controllerType.IsGamepad())
        {
            return false;
        }

        // Carries the YLow, YMed and YHigh thresholds as 16-bit little-endian values, along with
        // the controller bitmask. This same array is reused at the start of conditionMacro below,
        // which is 28 bytes long.
        byte[] code1 = new byte[] {
            0xe8, 0x00, 0x0a, 0x00,
            0xe8, 0x01, 0x0a, 0,

            0x96, 0xa2, (byte)(analogGroup.YLow % 256), (byte)(analogGroup.YLow / 256),
            0x96, 0xa3, (byte)(analogGroup.YMed % 256), (byte)(analogGroup.YMed / 256),
            0x96, 0xa4, (byte)(analogGroup.YHigh % 256), (byte)(analogGroup.YHigh / 256),

            0x2e, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256),
            0xa9, 0x2f, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256),
            0xaa
        };

        // The bit position comes from the first set bit of controllerIndexBitmask, so only that
        // one controller bit is used here even if several are set.
        macroList.Add(SetVarGlobalBitToLocal(0x23, 0x9e, GetFirstNonZeroBit(controllerIndexBitmask))); //0x23 is the GLOBAL_BASE ID

        macroList.Add(code1);

        // Records the byte length of the prefix (the first SetVarGlobalBitToLocal block plus
        // code1). footer0 later jumps back to this point, so this prefix runs once and is not
        // repeated.
        int endOfControllerBfIndexMacroBytes = macroList.SelectMany(x => x).ToArray().Length;

        macroList.Add(SetVarGlobalBitToLocal(0x23, 0x9d, GetFirstNonZeroBit(controllerIndexBitmask))); //0x23 is the GLOBAL_BASE ID
        // Two parallel halves fill variables 0xac and 0xad, one under the 0x2e bitmask prefix and
        // one under 0x2f. These same IDs are the delta sources handed to CompileGamepadGyroYZAxis
        // below.
        byte[] code2 = new byte[]
        {
            0x2e, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), 0xa6, 0xb6, 0xac,
            0xa6, 0xb8, 0xac,
            0xa9, 0xb6, 0xa9,
            0xa6, 0xe9, 0x00,
            0xac, 0xac,

            0x2f, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), 0xa7, 0xb6, 0xad,
            0xa7, 0xb8, 0xad,
            0xaa, 0xb6, 0xaa,
            0xa7, 0xe9, 0x01,
            0xad,

            0xad,

            0x9e, 0xac, 0x00, 0x80,
            0x9e, 0xad, 0x00, 0x80,

            0xb5, 0xac, 0xff, 0xff, 0xff, 0xff,
            0x03, 0x00,
            0x06,
            0x04, 0x00,
            0x96, 0xac, 0x00, 0x00,

            0xb5, 0xad, 0xff, 0xff, 0xff, 0xff,
            0x03, 0x00,
            0x06,
            0x04, 0x00,
            0x96, 0xad, 0x00, 0x00,

            0x9c, 0xac, 0x64, 0x00,
            0x9c, 0xad, 0x64, 0x00,
        };
        macroList.Add(code2);

        // For Y, 0xac is the first source and 0xad the second. Each call advances through the
        // shared ref index and may return null.
        macroList.Add(CompileGamepadGyroYZAxis(ref currentVirtualGlobalButtonIndex, 0xac, 0xad, VirtualGlobalAnalogButtonEnum.GyroYPlus, ref virtualGlobalButtons, controllerType, controllerIndexBitmask, modeIndex));
        macroList.Add(CompileGamepadGyroYZAxis(ref currentVirtualGlobalButtonIndex, 0xac, 0xad, VirtualGlobalAnalogButtonEnum.GyroYMinus, ref virtualGlobalButtons, controllerType, controllerIndexBitmask, modeIndex));

        // For Z, the two sources are swapped relative to the Y calls.
        macroList.Add(CompileGamepadGyroYZAxis(ref currentVirtualGlobalButtonIndex, 0xad, 0xac, VirtualGlobalAnalogButtonEnum.GyroZPlus, ref virtualGlobalButtons, controllerType, controllerIndexBitmask, modeIndex));
        macroList.Add(CompileGamepadGyroYZAxis(ref currentVirtualGlobalButtonIndex, 0xad, 0xac, VirtualGlobalAnalogButtonEnum.GyroZMinus, ref virtualGlobalButtons, controllerType, controllerIndexBitmask, modeIndex));

        // Combines the plus directions of Y and Z into GyroYZPlus, and the minus directions into
        // GyroYZMinus in the next call.
        macroList.Add(CompileOrVirtualGlobalAnalogButtons(ref currentVirtualGlobalButtonIndex, new List<VirtualGlobalAnalogButtonEnum>
            {
                VirtualGlobalAnalogButtonEnum.GyroYPlus,
                VirtualGlobalAnalogButtonEnum.GyroZPlus,
            }, VirtualGlobalAnalogButtonEnum.GyroYZPlus,
            ref virtualGlobalButtons, controllerIndexBitmask, modeIndex));

        macroList.Add(CompileOrVirtualGlobalAnalogButtons(ref currentVirtualGlobalButtonIndex, new List<VirtualGlobalAnalogButtonEnum>
            {
                VirtualGlobalAnalogButtonEnum.GyroYMinus,
                VirtualGlobalAnalogButtonEnum.GyroZMinus,
            }, VirtualGlobalAnalogButtonEnum.GyroYZMinus,
            ref virtualGlobalButtons, controllerIndexBitmask, modeIndex));

        // The Low, Med and High groups each merge all six X, Y and Z buttons of that level into
        // one button.
        macroList.Add(CompileOrVirtualGlobalAnalogButtons(ref currentVirtualGlobalButtonIndex, new List<VirtualGlobalAnalogButtonEnum>
            {
                VirtualGlobalAnalogButtonEnum.GyroLowXPlus,
                VirtualGlobalAnalogButtonEnum.GyroLowXMinus,
                VirtualGlobalAnalogButtonEnum.GyroLowYPlus,
                VirtualGlobalAnalogButtonEnum.GyroLowYMinus,
                VirtualGlobalAnalogButtonEnum.GyroLowZPlus,
                VirtualGlobalAnalogButtonEnum.GyroLowZMinus,
            }, VirtualGlobalAnalogButtonEnum.GyroLow, ref virtualGlobalButtons,
            controllerIndexBitmask, modeIndex));

        macroList.Add(CompileOrVirtualGlobalAnalogButtons(ref currentVirtualGlobalButtonIndex, new List<VirtualGlobalAnalogButtonEnum>
            {
                VirtualGlobalAnalogButtonEnum.GyroMedXPlus,
                VirtualGlobalAnalogButtonEnum.GyroMedXMinus,
                VirtualGlobalAnalogButtonEnum.GyroMedYPlus,
                VirtualGlobalAnalogButtonEnum.GyroMedYMinus,
                VirtualGlobalAnalogButtonEnum.GyroMedZPlus,
                VirtualGlobalAnalogButtonEnum.GyroMedZMinus,
            }, VirtualGlobalAnalogButtonEnum.GyroMed, ref virtualGlobalButtons,
            controllerIndexBitmask, modeIndex));

        macroList.Add(CompileOrVirtualGlobalAnalogButtons(ref currentVirtualGlobalButtonIndex, new List<VirtualGlobalAnalogButtonEnum>
            {
                VirtualGlobalAnalogButtonEnum.GyroHighXPlus,
                VirtualGlobalAnalogButtonEnum.GyroHighXMinus,
                VirtualGlobalAnalogButtonEnum.GyroHighYPlus,
                VirtualGlobalAnalogButtonEnum.GyroHighYMinus,
                VirtualGlobalAnalogButtonEnum.GyroHighZPlus,
                VirtualGlobalAnalogButtonEnum.GyroHighZMinus,
            }, VirtualGlobalAnalogButtonEnum.GyroHigh, ref virtualGlobalButtons,
            controllerIndexBitmask, modeIndex));

        // Starts with the same 0xbd, 0x9d, 0x9e bytes as loopMacro, written in decimal. The last
        // two bytes receive conditionMacro's length: 28 + 6 = 34, giving 0x22, 0x00.
        byte[] header0 = new byte[]
        {
            0xbd, 157, 158, 0, 0
        };

        // Repeats the code1 bytes and follows them with a fixed six-byte tail whose last three
        // bytes equal code5.
        List<byte[]> conditionList = new List<byte[]>();
        conditionList.Add(code1);
        conditionList.Add(new byte[] {
            0xb6, 158, 157,
            20, 4, 0
        });

        byte[] conditionMacro = conditionList.SelectMany(x => x).ToArray();

        header0[header0.Length - 2] = (byte)(conditionMacro.Length % 256);
        header0[header0.Length - 1] = (byte)(conditionMacro.Length / 256);

        macroList.Add(header0);
        macroList.Add(conditionMacro);

        byte[] code5 = new byte[] {
            20, 4, 0
        };
        macroList.Add(code5);

        // codeSize is the total byte count of everything before footer0.
        int codeSize = XBUtils.GetListRangeElementsTotalSize(ref macroList, 0, macroList.Count);

        // The +3 accounts for footer0's own three bytes, so delta is a negative offset from the
        // end of footer0 back to the end of the prefix. Example: a 40-byte prefix and a codeSize
        // of 500 give -463, stored as 0x31, 0xFE.
        int delta = endOfControllerBfIndexMacroBytes - (codeSize + 3);

        // Stores delta as 16 bits, low byte first; only the low 16 bits of the int survive.
        byte[] footer0 = new byte[]
        {
            6,
            (byte)(delta & 0x000000ff),
            (byte)((delta & 0x0000ff00) >> 8)
        };

        macroList.Add(footer0);

        var code5Bytes = macroList.SelectMany(x => x).ToArray();
        if (code5Bytes.Length != 0)
        {
            byte[] CustomProcessNudgeMacroIndex = new byte[1];

            // On failure the method traces and returns false; any ref counters updated by the call
            // keep their values.
            if (!AddCustomMacrosToList(ref controllerProfile, ref macroCounter, 0, ref code5Bytes, ref CustomProcessNudgeMacroIndex, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError, 0, 0, 0, 0,
                    0, 0, 0, 0,
                    0xca, 0, 0, 0, true, "skip"))
            {
                Tracer.TraceWrite("CompileGamepadGyroXZonesVirtualGlobalButtonManager: TotalMacroSizeError!");
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Registers the eight trackpad virtual buttons (the tap, click and virtual-finger variants) in
    /// a fixed order on the shared ref index. It stops at the first failed registration, leaving
    /// earlier ones in place.
    /// </summary>
    private static bool InitTrackPadVirtualGlobalButtons(ref uint currentVirtualGlobalButtonIndex, ref VirtualGlobalButtons virtualGlobalButtons, ControllerTypeEnum controllerType, ushort controllerIndexBitmask)
    {
        // Controllers without trackpad support count as success with nothing registered.
        if (!IsAnyTrackPadAllowed(controllerType))
        {
            return true;
        }

        // Each call receives the running index by ref, so call order decides which value each
        // button sees.
        if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.TrackPad1))
        {
            return false;
        }

        if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.TrackPad1Tap))
        {
            return false;
        }

        if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.TrackPad2))
        {
            return false;
        }

        if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.TrackPad2Tap))
        {
            return false;
        }


        if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.TrackPad2Click))
        {
            return false;
        }

        //other logic

        if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.TrackPad1OneVirtualFinger))
        {
            return false;
        }

        if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.TrackPad2OneVirtualFinger))
        {
            return false;
        }

        if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.TrackPadsTwoVirtualFingers))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Registers eight direction-zone buttons for each of the two trackpads, 16 in all, in a fixed
    /// order. It returns false at the first failure, and earlier registrations stay in place.
    /// </summary>
    private static bool InitTrackPadZonesVirtualGlobalButtons(ref uint currentVirtualGlobalButtonIndex, ref VirtualGlobalButtons virtualGlobalButtons, ControllerTypeEnum controllerType, ushort controllerIndexBitmask)
    {
        // As in InitTrackPadVirtualGlobalButtons, controllers without trackpad support return true
        // and register nothing.
        if (!IsAnyTrackPadAllowed(controllerType))
        {
            return true;
        }

        // TrackPad1 runs through up, down, left and right, then the four diagonals.
        if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.TrackPad1Up))
        {
            return false;
        }

        if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.TrackPad1Down))
        {
            return false;
        }

        if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.TrackPad1Left))
        {
            return false;
        }

        if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.TrackPad1Right))
        {
            return false;
        }

        if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.TrackPad1UpLeft))
        {
            return false;
        }

        if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.TrackPad1UpRight))
        {
            return false;
        }

        if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.TrackPad1DownLeft))
        {
            return false;
        }

        if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.TrackPad1DownRight))
        {
            return false;
        }


        // TrackPad2 follows the same eight-direction order as TrackPad1.
        if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.TrackPad2Up))
        {
            return false;
        }

        if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.TrackPad2Down))
        {
            return false;
        }

        if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.TrackPad2Left))
        {
            return false;
        }

        if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.TrackPad2Right))
        {
            return false;
        }

        if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.TrackPad2UpLeft))
        {
            return false;
        }

        if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.TrackPad2UpRight))
        {
            return false;
        }

        if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.TrackPad2DownLeft))
        {
            return false;
        }

        if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.TrackPad2DownRight))
        {
            return false;
        }

        return true;
    }
}
