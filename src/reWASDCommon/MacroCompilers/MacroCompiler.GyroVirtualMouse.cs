/*
 * Builds byte-code macros that turn gyro readings into virtual mouse motion, either for both axes
 * or for one tilt direction. Each builder collects fixed instruction blocks in a List<byte[]> and
 * flattens them into one array at the end. Block lengths are written into two-byte fields of the
 * blocks placed before them, low byte first (value % 256, then value / 256), so a block must be
 * final before its length is taken. Both builders use the same order: deflection and variable
 * setup, a recorded start offset, per-run calculation, a length-prefixed output block, a timer
 * block, an optional profile mode check, a clearing block, and a closing three-byte block whose
 * offset points back to the recorded start.
 */
using BelsaZo;
using reWASDCommon.Infrastructure.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtilModel;

namespace reWASDCommon.MacroCompilers
{
    public static partial class MacroCompiler
    {
        /// <summary>
        /// Emits the two-axis program. X and Y pass through near-identical blocks that differ only
        /// in the variable bytes they touch, the sensitivity each carries and the invert byte
        /// chosen for each. deflectionPoints goes by ref to InitDeflection, and its count is cast
        /// to a byte, so only counts up to 255 are carried as they are.
        /// </summary>
        private static Byte[] GyroVirtualMouse(ushort controllerIndexBitmask, ref List<JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT> deflectionPoints, Boolean invertX, Boolean invertY, ushort sensitivityX, ushort sensitivityY, byte smoothing, Performance performance, byte modeIndex = 0)
        {
            List<Byte[]> macro = new List<byte[]>();
            // Smoothing values outside 1..32, including 0, fall back to 10. For example, 0 gives
            // 10, 20 stays 20 and 40 gives 10. The result is written twice into arctanInitMacro.
            var smoothingF = smoothing > 0 && smoothing <= 32 ? smoothing : (byte)10;
            if (smoothingF > 32)
                smoothingF = 32;
            var deflectionListCount = (byte)deflectionPoints.Count;
            // The invert flags change only the byte placed before the axis variable in
            // invertXMacro and invertYMacro. X uses 67, or 66 when inverted, and Y uses 69, or 68
            // when inverted.
            var invertVarX = (byte)67;
            var invertVarY = (byte)69;
            if (invertX)
                invertVarX = (byte)66;
            if (invertY)
                invertVarY = (byte)68;
            // The controller mask is split into its low byte and then its high byte, so a mask of
            // 0x0102 gives 0x02, 0x01. This 36-byte block is emitted three times: in the setup,
            // inside initialGyroAssingment and after loopClear.
            var arctanInitMacro = new byte[]
            {
                0xE8, 0x00, smoothingF, 0x00, //set int32 32bit, written in descending
                0xE8, 0x01, smoothingF, 0x00, //set int32 32bit, written in descending
                0x2d, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), 0xA9, //get input x
                0x96, 0x56, 0x00, 0x00, //set var global 32bit 0:0x55 ax:bitmask
                0x96, 0x55, 0x00, 0x00, //set var global 32bit 0:0x55 ay:bitmask
                0x96, 0x58, 0x00, 0x00, //set var global 32bit 0:0x55 guys:bitmask
                0x96, 0x57, 0x00, 0x00, //set var global 32bit 0:0x55 guyx:bitmask
                0x96, 0x60, 0x00, 0x00, //set var global 32bit for atanm 
                0x96, 0x62, 0x00, 0x00, //set var global 32bit for atanm 
            };
            // This 17-byte block ends both of its reads in 0xA8. It is byte-for-byte what
            // GyroDirectionSource returns for a non-lean YZ button with varSrc 168. Like
            // arctanInitMacro, it is emitted three times.
            var gyroDeflectionAngleInitMacro = new byte[]
            {
                0xAE, 0x9D, 0x00, 0x00, 07, 0x00, 0x2F, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), 0xa8, 0x6, 0x04, 0x00, 0x2e, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256),  0xa8, //get gyro angle
            };
            macro.Add(InitDeflection(ref deflectionPoints));
            macro.Add(arctanInitMacro);
            macro.Add(SetVarGlobalBitToLocal(35, 158, GetFirstNonZeroBit(controllerIndexBitmask)));
            macro.Add(new byte[] { 0xb6, 0x9D, 0x9E }); //set varglobal 9e to y
            macro.Add(gyroDeflectionAngleInitMacro);
            macro.Add(SetVarGlobalBitToLocal(36, 160, GetFirstNonZeroBit(controllerIndexBitmask)));
            // Records the byte offset at which the next block begins. Everything before it is
            // emitted once, ahead of the section that the closing block's offset is measured back
            // to.
            var arctanThresholdStart = macro.ToArray().SelectMany(x => x).ToArray().Length;
            macro.Add(SetVarGlobalBitToLocal(36, 159, GetFirstNonZeroBit(controllerIndexBitmask)));
            macro.Add(SetVarGlobalBitToLocal(35, 157, GetFirstNonZeroBit(controllerIndexBitmask)));
            var evalThreshold = new byte[] { 0xBD, 0x9D, 0x9E, 0x00, 0x00 }; //threshold thumb y,x,68bit
            var initialGyroAssingment = new List<byte[]>()
            {
                new byte[]{0xb6, 0x9E,0x9D},
                arctanInitMacro,
                gyroDeflectionAngleInitMacro,
            }.SelectMany(x => x).ToArray();
            // The last two bytes of evalThreshold hold the length of initialGyroAssingment, which
            // is appended right after it. That length is 3 + 36 + 17 = 56, written as 0x38, 0x00.
            evalThreshold[evalThreshold.Length - 2] = (byte)(initialGyroAssingment.Length % 256);
            evalThreshold[evalThreshold.Length - 1] = (byte)(initialGyroAssingment.Length / 256);
            macro.Add(evalThreshold);
            macro.Add(initialGyroAssingment);

            // X and Y are read differently. X uses the two-part gyro read into 0xA5, while Y uses
            // a single 0x2d read into 0xA6. Both then run the same move, divide, move and multiply
            // sequence on their own variables (0xAB/0xA8 for X, 0xAC/0xA9 for Y).
            var calcXApproximateMacro = new byte[]
            {
                0xAE, 0x9D, 0x00, 0x00, 07, 0x00, 0x2F, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), 0xa5, 0x6, 0x04, 0x00, 0x2E, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), 0xa5, //get gyro angle
                0xB6, 0xAB, 0xA5, //move gyro integer to temp var
                0xB8, 0xAB, 0xA8, //divide by gyro deflection
                0xB6, 0xA8, 0xA5, //move back to 
                0xE9, 0x00, 0xAB, //multiplitcation by 0xFF
                0xab //swap
            };
            var calcYApproximateMacro = new byte[]
            {
                0x2d, (byte)(controllerIndexBitmask % 256), (byte)(controllerIndexBitmask / 256), 0xa6, //set input y,64bit
                0xB6, 0xAC, 0xA6, //move gyro integer to temp var
                0xB8, 0xAC, 0xA9, //divide by gyro deflection
                0xB6, 0xA9, 0xA6, //move back to 
                0xE9, 0x01, 0xAC, //multiplitcation by 0xFF
                0xAC, //swap
            };
            macro.Add(calcXApproximateMacro);
            macro.Add(calcYApproximateMacro);
            // The sensitivity is stored low byte first, so 300 becomes 0x2C, 0x01. The X pipeline
            // keeps it in 0x52 and the Y pipeline in 0x5D. deflectionListCount is embedded in each
            // pipeline, which ties them to the points InitDeflection wrote.
            var anglesMacro = new byte[]
            {
                0x96,0x52, (byte)(sensitivityX % 256), (byte)(sensitivityX / 256), //set var global 32bit 0:0x50 var for sens for input mouse output virtual,xbox report y
                //approx
                0xB6, 0xAD, 0xAB, //swap ravg approx
                //arctan
                0xBF, 0xAD, 0x9C,
                0xAD, 0x00,
                0x80, 0x9E, 0xAD,
                0xB4,0x00,0x9F, 0xAD, 0x00, 0x00, 0x01, 0x00, //left shift
                0xC1, 0xAD,//arctan
                0xB6, 0x20, 0xAD,
                0xE0, 0xAD, deflectionListCount, 0x32,
                0xAE, 0xAD, 0x00,0x00, 0x03, 0x00,
                0x06,0x07, 0x00,
                0x96,0x52, 0x00, 0x00, 0x06,0x0A, 0x00,//set var global 32bit 0:0x50 mouse y integer=
                0xB9, 0x52,0xAD, //multiply sens=x.threshold
                0xBA, 0x52, 0x20, //divide to
                0x98, 0x52,0x01,0x00, //if set int16 1=virtual,0=xbox report x
                0xB9, 0xAB, 0x52, //add atan+virtual
                0xb7, 0x60, 0xAB,
                0xb6, 0xAB, 0x60,
                0x9F, 0xAB, 0x00, 0x00, 0x40, 0x00, //and with 0x40 virtual x bit
                0xB6, 0x20, 0xAB,
                0x9D, 0x20, 0x00, 0x00, 0x40, 0x00,
                0xB8, 0x60, 0x20,
            };
            var anglesYMacro = new byte[]
            {
                0x96,0x5D, (byte)(sensitivityY % 256), (byte)(sensitivityY / 256),
                0xB6, 0xAD, 0xAC, //swap ravg approx
                //arctan
                0xBF, 0xAD, 0x9C,
                0xAD, 0x00,
                0x80, 0x9E, 0xAD,
                0xB4, 0x00, 0x9F, 0xAD, 0x00, 0x00, 0x01, 0x00, //left shift
                0xC1, 0xAD,//arctan
                0xB6, 0x20, 0xAD,
                0xE0, 0xAD, deflectionListCount, 0x32,
                0xAE, 0xAD, 0x00, 0x00, 0x03, 0x00,
                0x06,0x07, 0x00,
                0x96,0x5D, 0x00, 0x00, 0x06,0x0A, 0x00,//set var global 32bit 0:0x50 mouse y integer=
                0xB9, 0x5D,0xAD, //multiply sens=x.threshold
                0xBA, 0x5D, 0x20, //divide to
                0x98, 0x5D,0x01,0x00, //if set int16 1=virtual,0=xbox report x
                0xB9, 0xAC, 0x5D, //add atan+virtual
                0xB7, 0x62, 0xAC,
                0xB6, 0xAC, 0x62,
                0x9F, 0xAC, 0x00, 0x00, 0x40, 0x00, //and with 0x40 virtual x bit
                0xB6, 0x20, 0xAC,
                0x9D, 0x20, 0x00, 0x00, 0x40, 0x00,
                0xB8, 0x62, 0x20,
            };
            var invertXMacro = new byte[] { invertVarX, 0xAB };
            var invertYMacro = new byte[] { invertVarY, 0xAC };
            // The order of the parts fixes the output sequence: X angles, X invert, Y angles, Y
            // invert. The total length of this array is written into the block emitted just before
            // it, so the array must not change after it is built.
            var outputMacro = new List<Byte[]>()
            {
                anglesMacro,invertXMacro,anglesYMacro,invertYMacro
            }.SelectMany(x => x).ToArray();
            // The final two bytes of this 9-byte block carry outputMacro's length, low byte first.
            macro.Add(new byte[] { 0xAE, 0x9F, 0x00, 0x00, 3, 0x0, 0x06, (byte)(outputMacro.Length % 256), (byte)(outputMacro.Length / 256) });
            macro.Add(outputMacro);
            // The middle byte is the period returned by GetGyroTiltVirtualTimerPeriod for the
            // chosen performance setting.
            var gyroDeflectionOutput = new byte[] { 0x14, GetGyroTiltVirtualTimerPeriod(performance), 0x00 };
            macro.Add(gyroDeflectionOutput);
            // modeIndex is a byte, so the lower bound always holds, and only values above 19 leave
            // out the mode check. The default of 0 includes it.
            if (modeIndex >= 0 && modeIndex <= 19)
            {
                var profilemodeCheck = CompileProfileModeCheck(modeIndex);
                // map is the two bytes 0x05, 0x00. Its length of 2 goes into the last two bytes of
                // the array from CompileProfileModeCheck, which is treated as ending in a two-byte
                // length slot.
                var map = new List<byte[]> { new byte[] { 0x05 }, new byte[1] }.SelectMany(x => x).ToArray();
                profilemodeCheck[profilemodeCheck.Length - 2] = (byte)(map.Length % 256);
                profilemodeCheck[profilemodeCheck.Length - 1] = (byte)(map.Length / 256);
                macro.Add(profilemodeCheck);
                macro.Add(map);
            }
            // The last two bytes of loopClear hold 36 + 17 = 53 (0x35, 0x00), the combined length
            // of the two init blocks appended right after it.
            var loopClear = new byte[] { 0xBD, 0x9F, 0xA0, 0x06, 0x00, 0xB6, 0xA0, 0x9F, 0x06, 0x03, 0x00, 0x06, 0x00, 0x00 };
            var loohClearSize = arctanInitMacro.Length + gyroDeflectionAngleInitMacro.Length;
            loopClear[loopClear.Length - 2] = (byte)(loohClearSize % 256);
            loopClear[loopClear.Length - 1] = (byte)(loohClearSize / 256);
            macro.Add(loopClear);
            macro.Add(arctanInitMacro);
            macro.Add(gyroDeflectionAngleInitMacro);
            var evalThresholdLenght = XBUtils.GetListRangeElementsTotalSize(ref macro, 0, macro.Count);
            // This treats evalThresholdLenght as the byte count of everything emitted so far.
            // Adding 3 covers the closing block itself, so loopValue is the signed difference
            // between arctanThresholdStart and the end of the program. For example, a start of 100
            // and a total of 400 give -303.
            var loopValue = arctanThresholdStart - (evalThresholdLenght + 3);
            // The low and then high byte of the Int32 keep the two's-complement form in 16 bits,
            // so -303 is stored as 0xD1, 0xFE.
            var b1 = (byte)(loopValue & 0xFF);
            var b2 = (byte)((loopValue >> 8) & 0xFF);
            var continueArray = new Byte[] { 0x06, b1, b2 };
            macro.Add(continueArray);
            return macro.ToArray().SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Builds the single-direction variant: one angle pipeline with its sensitivity in 0x52,
        /// followed by commandMacro carrying the caller's command byte. Unlike the two-axis
        /// builder, smoothing is fixed at 0x0A in a shorter 16-byte init block. The threshold
        /// section is emitted only for YZ-direction buttons.
        /// </summary>
        public static byte[] GyroVirtualMouseDirection(ushort controllerIndexBitmask, ref List<JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT> deflectionPoints, GamepadButton gamepadButton, ushort sensitivity, byte command, Performance performance, byte modeIndex)
        {
            List<Byte[]> macro = new List<byte[]>();
            var deflectionListCount = (byte)deflectionPoints.Count;
            var arctanInitMacro = new byte[]
            {
                0xE8, 0x00, 0x0A, 0x00, //set int32 32bit, written in descending
                0x96, 0x56, 0x00, 0x00, //set var global 32bit 0:0x55 ax:bitmask
                0x96, 0x55, 0x00, 0x00, //set var global 32bit 0:0x55 ay:bitmask
                0x96, 0x60, 0x00, 0x00, //set var global 32bit for atanm 
            };
            // With varSrc 168 (0xA8), a non-lean YZ button produces the same 17 bytes as the
            // two-axis angle init block. This array is emitted three times, like the init block.
            var gyroDirectionSource = GyroDirectionSource(controllerIndexBitmask, gamepadButton, 168);
            macro.Add(InitDeflection(ref deflectionPoints));
            macro.Add(arctanInitMacro);
            macro.Add(SetVarGlobalBitToLocal(35, 158, GetFirstNonZeroBit(controllerIndexBitmask)));
            macro.Add(new byte[] { 0xb6, 0x9D, 0x9E }); //set varglobal 9e to y
            macro.Add(gyroDirectionSource);
            macro.Add(SetVarGlobalBitToLocal(36, 160, GetFirstNonZeroBit(controllerIndexBitmask)));
            var arctanThresholdStart = macro.ToArray().SelectMany(x => x).ToArray().Length;
            macro.Add(SetVarGlobalBitToLocal(36, 159, GetFirstNonZeroBit(controllerIndexBitmask)));
            // For buttons that are not YZ-direction, only the 0x9F copy follows the recorded
            // start, and no threshold or reassignment block is emitted.
            if (gamepadButton.IsGyroYZDirection())
            {
                macro.Add(SetVarGlobalBitToLocal(35, 157, GetFirstNonZeroBit(controllerIndexBitmask)));
                var evalThreshold = new byte[] { 0xBD, 0x9D, 0x9E, 0x00, 0x00 }; //threshold thumb y,x,68bit
                var initialGyroAssingment = new List<byte[]>()
                {
                    new byte[]{0xb6, 0x9E,0x9D},
                    arctanInitMacro,
                    gyroDirectionSource,
                }.SelectMany(x => x).ToArray();
                // The length is 3 + 16 + the length of gyroDirectionSource. For a YZ button it is
                // 3 + 16 + 17 = 36, written as 0x24, 0x00.
                evalThreshold[evalThreshold.Length - 2] = (byte)(initialGyroAssingment.Length % 256);
                evalThreshold[evalThreshold.Length - 1] = (byte)(initialGyroAssingment.Length / 256);
                macro.Add(evalThreshold);
                macro.Add(initialGyroAssingment);
            }

            // Right, up and lean-right pick 0xC3. Every other button, including left, down and
            // lean-left, picks 0xC4. This byte is placed before 0xAC in calcApproximateMacro.
            var assignVarLeftMacro = (byte)(gamepadButton == GamepadButton.BTN_GYRO_TILT_RIGHT || gamepadButton == GamepadButton.BTN_GYRO_TILT_UP || gamepadButton == GamepadButton.BTN_GYRO_TILT_LEAN_RIGHT ? 0xc3 : 0xc4);

            var calcApproximateMacro = new byte[]
            {
                0xB6, 0xAB, 0xA5, //move gyro integer to temp var
                0xB8, 0xAB, 0xA8, //divide by gyro deflection
                0xB6, 0xA8, 0xA5, //move back to 
                0xB6, 0xAC, 0xAB,
                assignVarLeftMacro, 0xAC, 0x04, 0x00,
                0x96, 0xAC, 0x00, 0x00,
                0xE9, 0x00, 0xAC, //multiplitcation by 0xFF
                0xAB //swap
            };
            // The second read targets 165 (0xA5), the variable that calcApproximateMacro moves
            // into 0xAB and then divides by 0xA8 from the first read.
            macro.Add(GyroDirectionSource(controllerIndexBitmask, gamepadButton, 165));
            macro.Add(calcApproximateMacro);
            var anglesMacro = new byte[]
            {
                0x96,0x52, (byte)(sensitivity % 256), (byte)(sensitivity / 256), //set var global 32bit 0:0x50 var for sens for input mouse output virtual,xbox report y
                //approx
                0xB6, 0xAD, 0xAB, //swap ravg approx
                //arctan
                0xBF, 0xAD, 0x9C,
                0xAD, 0x00,
                0x80, 0x9E, 0xAD,
                0xB4,0x00,0x9F,0xAD, 0x00, 0x00, 0x01, 0x00, //left shift
                0xC1, 0xAD,//arctan
                0xB6, 0x20, 0xAD,
                0xE0, 0xAD, deflectionListCount, 0x32,
                0xAE, 0xAD, 0x00,0x00, 0x03, 0x00,
                0x06,0x07, 0x00,
                0x96,0x52, 0x00, 0x00, 0x06,0x0A, 0x00,//set var global 32bit 0:0x50 mouse y integer=
                0xB9, 0x52,0xAD, //multiply sens=x*threshold
                0xBA, 0x52, 0x20, //divide to
                0x98, 0x52,0x01,0x00, //if set int16 1=virtual,0=xbox report x
                0xB9, 0xAB, 0x52, //add atan+virtual
                0xb7, 0x60, 0xAB,
                0xb6, 0xAB, 0x60,
                0x9F, 0xAB, 0x00, 0x00, 0x40, 0x00, //and with 0x40 virtual x bit
                0xB6, 0x20, 0xAB,
                0x9D, 0x20, 0x00, 0x00, 0x40, 0x00,
                0xB8, 0x60, 0x20,
            };
            // command is the only caller-supplied byte in this block. It sits between the two 0xAC
            // operands, after 0xAB is copied into 0xAC.
            var commandMacro = new byte[] { 0xB6, 0xAC, 0xAB, 0xBF, 0xAC, command, 0xAC };
            var outputMacroArray = new List<Byte[]>()
            {
                anglesMacro,commandMacro
            }.SelectMany(x => x).ToArray();
            // The final two bytes carry outputMacroArray's length, low byte first, in the same
            // layout as the two-axis builder.
            macro.Add(new byte[] { 0xAE, 0x9F, 0x00, 0x00, 3, 0x0, 0x06, (byte)(outputMacroArray.Length % 256), (byte)(outputMacroArray.Length / 256) });
            macro.Add(outputMacroArray);
            var gyroDeflectionOutput = new byte[] { 0x14, GetGyroTiltVirtualTimerPeriod(performance), 0x00 };
            macro.Add(gyroDeflectionOutput);
            
            if (modeIndex >= 0 && modeIndex <= 19)
            {
                var profilemodeCheck = CompileProfileModeCheck(modeIndex);
                var map = new List<byte[]> { new byte[] { 0x05 }, new byte[1] }.SelectMany(x => x).ToArray();
                profilemodeCheck[profilemodeCheck.Length - 2] = (byte)(map.Length % 256);
                profilemodeCheck[profilemodeCheck.Length - 1] = (byte)(map.Length / 256);
                macro.Add(profilemodeCheck);
                macro.Add(map);
            }
            
            var loopClear = new byte[] { 0xBD, 0x9F, 0xA0, 0x06, 0x00, 0xB6, 0xA0, 0x9F, 0x06, 0x03, 0x00, 0x06, 0x00, 0x00 };
            // The size depends on the button: 16 + 17 = 33 for YZ buttons, and 16 + 4 = 20 for the
            // single 4-byte read.
            var loohClearSize = arctanInitMacro.Length + gyroDirectionSource.Length;
            loopClear[loopClear.Length - 2] = (byte)(loohClearSize % 256);
            loopClear[loopClear.Length - 1] = (byte)(loohClearSize / 256);
            macro.Add(loopClear);
            macro.Add(arctanInitMacro);
            macro.Add(gyroDirectionSource);
            var evalThresholdLenght = XBUtils.GetListRangeElementsTotalSize(ref macro, 0, macro.Count);
            // This uses the same backward offset as the two-axis builder. It is measured from the
            // end of the three-byte closing block to arctanThresholdStart and stored low byte
            // first.
            var loopValue = arctanThresholdStart - (evalThresholdLenght + 3);
            var b1 = (byte)(loopValue & 0xFF);
            var b2 = (byte)((loopValue >> 8) & 0xFF);
            var continueArray = new Byte[] { 0x06, b1, b2 };
            macro.Add(continueArray);
            return macro.ToArray().SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// Returns the read sequence for the button's axis, with varSrc as the destination byte of
        /// every read. Buttons that are not YZ-direction get one 4-byte 0x2d read. YZ buttons get a
        /// 17-byte pair of reads: 0x2f before 0x2e for non-lean buttons, and the reverse order for
        /// lean buttons. The mask bytes are again low then high.
        /// </summary>
        private static Byte[] GyroDirectionSource(ushort controllerIndexBitmask, GamepadButton gamepadButton, byte varSrc)
        {
            var bitmaskByteFF = (byte)(controllerIndexBitmask % 256);
            var bitmaskByteTest = (byte)(controllerIndexBitmask / 256);
            return !gamepadButton.IsGyroYZDirection() ?
              new byte[] { 0x2d, bitmaskByteFF, bitmaskByteTest, varSrc } :
              !gamepadButton.IsGyroLean() ?
              new byte[] { 0xae, 0x9d, 0x00, 0x00, 07, 0x00, 0x2f, bitmaskByteFF, bitmaskByteTest, varSrc, 0x6, 0x04, 0x00, 0x2e, bitmaskByteFF, bitmaskByteTest, varSrc } :
              new byte[] { 0xae, 0x9d, 0x00, 0x00, 07, 0x00, 0x2e, bitmaskByteFF, bitmaskByteTest, varSrc, 0x6, 0x04, 0x00, 0x2f, bitmaskByteFF, bitmaskByteTest, varSrc };
        }

        /// <summary>
        /// Reports whether any remap flag is set on the gamepad part of a kernel remap. It passes
        /// that remap's Gamepad.Flags by ref to IsAnyRemapFlagPresent and returns its answer
        /// unchanged.
        /// </summary>
        private static bool IsGamepadHardwareMappingPresent(ref JALRALIA_KERNEL_REMAP newKernelRemap)
        {
            return IsAnyRemapFlagPresent(ref newKernelRemap.Gamepad.Flags);
        }
    }
}
