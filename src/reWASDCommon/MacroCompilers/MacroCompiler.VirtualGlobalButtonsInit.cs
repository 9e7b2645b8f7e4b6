/*
 * Builds two byte-coded macro programs over a fixed set of per-layer variables, and registers
 * groups of analog sources in a VirtualGlobalButtons table. The Process compiler emits, for each
 * of up to 12 layers, a chain of records in which a trailing 16-bit length field, low byte first,
 * holds the size of the block placed right after it. It then appends a conditional release block.
 * The Release compiler emits the same resets with no condition. Both address controller index 33
 * and use variables 163+i, 176+i and 189+i for layer i, plus 157 to 162. The Init helpers walk
 * fixed lists of VirtualGlobalAnalogButtonEnum values, share one button index passed by ref, and
 * stop at the first failure.
 */
using JalraLia.NET.Common.Utils;
using System.Collections.Generic;
using System.Linq;

namespace reWASDCommon.MacroCompilers
{
    public static partial class MacroCompiler
    {
        /// <summary>
        /// Returns the whole Process program as one array, or null when layerTotal exceeds 12. The
        /// output order is the select-controllers record, then for each layer five bytes of Set,
        /// five of Save, layerIsOnSet and layerON, then the release header on variable 162, the
        /// release block and two closing bytes. A zero or negative layerTotal skips every loop.
        /// That leaves only the select record, the header and a release block holding the resets of
        /// 158 to 161 and the four-byte record.
        /// </summary>
        public static byte[] CompileVirtualGlobalDigitalButtonCommonFunctionProcess(int layerTotal)
        {
            // Controller index 33 goes into every record built here, and CommonFunctionRelease
            // writes the same literal, so a change here needs the same change there to keep both
            // programs on one controller.
            byte controllerIndex = 33;
            List<byte[]> result = new List<byte[]> { };

            result.Add(new byte[] { 0x96, controllerIndex, 0x00, 0x00 }); // SetSelectedControllers

            // The limit keeps each variable inside its own 13-wide range: with the layer index at
            // most 11, the three layer variables run 163 to 174, 176 to 187 and 189 to 200, so
            // they never overlap each other or 157 to 162. The select record added above is
            // discarded when this returns null.
            if (layerTotal > 12)
            {
                Tracer.TraceWrite($"CompileVirtualGlobalDigitalButtonCommonFunctionProcess: invalid Layers number {layerTotal}");
                return null;
            }

            // Built once and reused by every layer: one 9-byte record per layer, each naming that
            // layer's variable 189+i, so layer 2 gets 191.
            List<byte[]> virtualGlobalDigitalButtonPressWrap = new List<byte[]>();
            for (int layerIndex = 0; layerIndex < layerTotal; layerIndex++)
            {
                virtualGlobalDigitalButtonPressWrap.Add(new byte[] { 0xF6, controllerIndex, (byte)(189 + layerIndex), 0x04, 0x00, 0x98, 0x22, 0x01, 0x00 });
            }

            for (int layerIndex = 0; layerIndex < layerTotal; layerIndex++)
            {
                // For layer 0 these are 163, 176 and 189, and for layer 11 they are 174, 187 and
                // 200, so all of them fit in one byte.
                byte layerPreviousIsOnVar = (byte)(163 + layerIndex);
                byte layerJustTurnedOnVar = (byte)(176 + layerIndex);
                byte layerTurnedVar = (byte)(189 + layerIndex);

                // Both five-byte records end in a zero length placeholder that is patched further
                // down. Set's field gets Save's length, which is always 5, and Save's field gets
                // layerIsOnSet's length. Save also carries the layer index in its third byte.
                byte[] layerSessionButtonSet = new byte[] { 0xD0, 10, 0x00, 0x00, 0x00 };
                byte[] layerSessionButtonSave = new byte[] { 0xD0, 0x01, (byte)layerIndex, 0x00, 0x00 };

                // layerIsOnSet is a reset of the previous-on variable, a 0xF5 record on the turned
                // variable, a reset of the just-turned-on variable and a six-byte closing record
                // whose last two bytes are later set to layerON's length.
                List<byte[]> bytes = new List<byte[]>();
                bytes.Add(CompileVirtualGlobalDigitalButtonResetByVar(layerPreviousIsOnVar, controllerIndex));
                // The length field is the ResetByVar macro-size constant, matching the kind of
                // block placed right after it, written as size % 256 then size / 256; a size of
                // 300 gives 0x2C, 0x01.
                bytes.Add(new byte[] { 0xF5, controllerIndex, layerTurnedVar, (byte)(VirtualGlobalDigitalButtonResetByVarMacroSize % 256), (byte)(VirtualGlobalDigitalButtonResetByVarMacroSize / 256) });
                bytes.Add(CompileVirtualGlobalDigitalButtonResetByVar(layerJustTurnedOnVar, controllerIndex));
                bytes.Add(new byte[] { 0x14, 0x01, 0x00, 0x06, 0x00, 0x00 });

                byte[] layerIsOnSet = bytes.SelectMany(x => x).ToArray();

                // Header on variable 157 whose zero length field is overwritten below with
                // layerIsOffSet's length.
                byte[] layerTurnedIsTrue = new byte[] { 0xF5, controllerIndex, 157, 0x00, 0x00 };

                // layerIsOffSet clears all three of this layer's variables and the shared 158 to
                // 160, then ends in a three-byte record whose last two bytes will hold
                // layerIsOnTurnOn's size.
                bytes = new List<byte[]>();
                bytes.Add(CompileVirtualGlobalDigitalButtonResetByVar(layerPreviousIsOnVar, controllerIndex));
                bytes.Add(CompileVirtualGlobalDigitalButtonResetByVar(layerJustTurnedOnVar, controllerIndex));
                bytes.Add(CompileVirtualGlobalDigitalButtonResetByVar(layerTurnedVar, controllerIndex));

                bytes.Add(CompileVirtualGlobalDigitalButtonResetByVar(158, controllerIndex));
                bytes.Add(CompileVirtualGlobalDigitalButtonResetByVar(159, controllerIndex));
                bytes.Add(CompileVirtualGlobalDigitalButtonResetByVar(160, controllerIndex));
                bytes.Add(new byte[] { 0x06, 0x00, 0x00 });

                byte[] layerIsOffSet = bytes.SelectMany(x => x).ToArray();

                // layerIsOnTurnOn is a press on the previous-on variable, a select record with
                // 0x22 in place of 33, the wrap records, a six-byte record sized by the PressByVar
                // macro-size constant, and a press on the just-turned-on variable. It gets no
                // patched length of its own.
                bytes = new List<byte[]>();

                // On
                bytes.Add(CompileVirtualGlobalDigitalButtonPressByVar(layerPreviousIsOnVar, controllerIndex));
                bytes.Add(new byte[] { 0x96, 0x22, 0x00, 0x00 }); // SetSelectedControllers
                // The wrap records of all layers, not only this one, go into every layer's on
                // block, so that block grows by 9 × layerTotal bytes.
                bytes.Add(virtualGlobalDigitalButtonPressWrap.SelectMany(x => x).ToArray());
                bytes.Add(new byte[] { 0xAA, 0x22, 0x01, 0x00, (byte)(VirtualGlobalDigitalButtonPressByVarMacroSize % 256), (byte)(VirtualGlobalDigitalButtonPressByVarMacroSize / 256) });
                bytes.Add(CompileVirtualGlobalDigitalButtonPressByVar(layerJustTurnedOnVar, controllerIndex));

                byte[] layerIsOnTurnOn = bytes.SelectMany(x => x).ToArray();

                // These patches must come before layerON is built, because
                // SelectMany(...).ToArray() copies the bytes, and a later write to
                // layerTurnedIsTrue or layerIsOffSet would not reach layerON. Patching changes
                // only values, never lengths, so every size read here stays valid.
                layerTurnedIsTrue[layerTurnedIsTrue.Length - 2] = (byte)(layerIsOffSet.Length % 256);
                layerTurnedIsTrue[layerTurnedIsTrue.Length - 1] = (byte)(layerIsOffSet.Length / 256);

                // The 0x00, 0x00 after layerIsOffSet's 0x06 opcode now carry
                // layerIsOnTurnOn.Length.
                layerIsOffSet[layerIsOffSet.Length - 2] = (byte)(layerIsOnTurnOn.Length % 256);
                layerIsOffSet[layerIsOffSet.Length - 1] = (byte)(layerIsOnTurnOn.Length / 256);

                // The order inside layerON is header, off block, then on block, so each length
                // field matches the block directly after it.
                byte[] layerON = new List<byte[]> { layerTurnedIsTrue, layerIsOffSet, layerIsOnTurnOn }.SelectMany(x => x).ToArray();

                // This always becomes 0x05, 0x00, since layerSessionButtonSave is five bytes.
                layerSessionButtonSet[layerSessionButtonSet.Length - 2] = (byte)(layerSessionButtonSave.Length % 256);
                layerSessionButtonSet[layerSessionButtonSet.Length - 1] = (byte)(layerSessionButtonSave.Length / 256);

                // layerIsOnSet's own field can only be set once layerON is complete, because it
                // stores layerON's full length.
                layerSessionButtonSave[layerSessionButtonSave.Length - 2] = (byte)(layerIsOnSet.Length % 256);
                layerSessionButtonSave[layerSessionButtonSave.Length - 1] = (byte)(layerIsOnSet.Length / 256);

                // If layerON were 300 bytes, layerIsOnSet would end in 0x2C, 0x01. A block of
                // 65536 bytes or more does not fit, because the byte cast keeps only the low eight
                // bits of size / 256.
                layerIsOnSet[layerIsOnSet.Length - 2] = (byte)(layerON.Length % 256);
                layerIsOnSet[layerIsOnSet.Length - 1] = (byte)(layerON.Length / 256);

                // The per-layer order Set, Save, layerIsOnSet, layerON keeps every length field
                // pointing at the block that follows it. The arrays are held by reference until
                // the final flatten.
                result.Add(layerSessionButtonSet);
                result.Add(layerSessionButtonSave);
                result.Add(layerIsOnSet);
                result.Add(layerON);
            }

            // Resets every layer variable, three per layer, so a layerTotal of 12 gives 36
            // ResetByVar blocks.
            List<byte[]> prepareAndRelease = new List<byte[]>();
            for (int layerIndex = 0; layerIndex < layerTotal; layerIndex++)
            {
                prepareAndRelease.Add(CompileVirtualGlobalDigitalButtonResetByVar((byte)(163 + layerIndex), controllerIndex));
                prepareAndRelease.Add(CompileVirtualGlobalDigitalButtonResetByVar((byte)(176 + layerIndex), controllerIndex));
                prepareAndRelease.Add(CompileVirtualGlobalDigitalButtonResetByVar((byte)(189 + layerIndex), controllerIndex));
            }

            // The release block adds resets of 158 to 161 and a closing four-byte record, and it
            // is measured as a whole before its header is written.
            List<byte[]> release = new List<byte[]>();
            release.Add(prepareAndRelease.SelectMany(x => x).ToArray());
            release.Add(CompileVirtualGlobalDigitalButtonResetByVar(158, controllerIndex));
            release.Add(CompileVirtualGlobalDigitalButtonResetByVar(159, controllerIndex));
            release.Add(CompileVirtualGlobalDigitalButtonResetByVar(160, controllerIndex));
            release.Add(CompileVirtualGlobalDigitalButtonResetByVar(161, controllerIndex));
            release.Add(new byte[] { 0x14, 0x01, 0x00, 0x00 });

            byte[] releaseBlock = release.SelectMany(x => x).ToArray();

            // Header on variable 162 whose length covers exactly the release block placed after
            // it, low byte first.
            result.Add(new byte[] { 0xF5, controllerIndex, 162, (byte)(releaseBlock.Length % 256), (byte)(releaseBlock.Length / 256) });
            result.Add(releaseBlock);
            // Closing two bytes; the Release compiler ends with 0x08, 0x66 instead.
            result.Add(new byte[] { 0x08, 0x5B });

            // Flattens every piece in the order it was added; only here are the per-layer arrays
            // copied into the output.
            return result.SelectMany(x => x).ToArray();
        }

        #region Process Common Function
        /// <summary>
        /// Builds the unconditional counterpart of the Process release part: a select record for
        /// controller 33, resets of every layer variable, resets of 158 to 161 and the closing
        /// bytes 0x08, 0x66. Unlike Process, it has no header on 162 and no 0x14 record, and it
        /// returns null before building anything when layerTotal exceeds 12. With layerTotal 0 it
        /// returns the select record, four resets and the closing bytes.
        /// </summary>
        public static byte[] CompileVirtualGlobalDigitalButtonCommonFunctionRelease(int layerTotal)
        {
            if (layerTotal > 12)
            {
                Tracer.TraceWrite($"CompileVirtualGlobalDigitalButtonCommonFunctionRelease: invalid Layers number {layerTotal}");
                return null;
            }

            // Uses the same variable numbering as the Process compiler, 163+i, 176+i and 189+i,
            // with controller 33 passed as a literal.
            List<byte[]> prepareAndRelease = new List<byte[]>();
            for (int layerIndex = 0; layerIndex < layerTotal; layerIndex++)
            {
                prepareAndRelease.Add(CompileVirtualGlobalDigitalButtonResetByVar((byte)(163 + layerIndex), 33));
                prepareAndRelease.Add(CompileVirtualGlobalDigitalButtonResetByVar((byte)(176 + layerIndex), 33));
                prepareAndRelease.Add(CompileVirtualGlobalDigitalButtonResetByVar((byte)(189 + layerIndex), 33));
            }

            var bytes = new List<byte[]> { };
            bytes.Add(new byte[] { 0x96, 33, 0x00, 0x00 }); // SetSelectedControllers

            // All per-layer resets come before the four shared resets, the same order as the
            // Process release block.
            bytes.Add(prepareAndRelease.SelectMany(x => x).ToArray());

            // release
            bytes.Add(CompileVirtualGlobalDigitalButtonResetByVar(158, 33));
            bytes.Add(CompileVirtualGlobalDigitalButtonResetByVar(159, 33));
            bytes.Add(CompileVirtualGlobalDigitalButtonResetByVar(160, 33));
            bytes.Add(CompileVirtualGlobalDigitalButtonResetByVar(161, 33));

            bytes.Add(new byte[] { 0x08, 0x66 });
            return bytes.SelectMany(x => x).ToArray();
        }
        #endregion
        #region Auto Release Init Arrays
        /// <summary>
        /// Registers LeftStick and RightStick, then Tilt when tiltMode is set or Gyro otherwise,
        /// for three InitVirtualGlobalButton calls in all. Returns false at the first call that
        /// fails, and entries registered before that failure are not undone here.
        /// </summary>
        private static bool InitGamepadStickVirtualGlobalButtons(ref uint currentVirtualGlobalButtonIndex, ref VirtualGlobalButtons virtualGlobalButtons, ushort controllerIndexBitmask, bool tiltMode = false)
        {
            // currentVirtualGlobalButtonIndex and virtualGlobalButtons are passed by ref, so each
            // call sees the index the previous call left, and the caller sees the final value.
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.LeftStick))
                return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.RightStick))
                return false;
            if (tiltMode)
            {
                if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.Tilt))
                    return false;
            }
            else
            {
                if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.Gyro))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Registers 24 values for the additional stick in a fixed order: the stick itself, four
        /// straight and four diagonal directions, then High, Med and Low zones, each with four
        /// directions. Returns false at the first failed call. Because the index is shared by ref,
        /// reordering the calls changes which index each value is handed.
        /// </summary>
        private static bool InitGamepadAdditionalStickVirtualGlobalButtons(ref uint currentVirtualGlobalButtonIndex, ref VirtualGlobalButtons virtualGlobalButtons, ushort controllerIndexBitmask)
        {
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.AdditionalStick))
                return false;

            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.AdditionalStickUp))
                return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.AdditionalStickDown))
                return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.AdditionalStickLeft))
                return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.AdditionalStickRight))
                return false;

            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.AdditionalStickUpLeft))
                return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.AdditionalStickDownLeft))
                return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.AdditionalStickUpRight))
                return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.AdditionalStickDownRight))
                return false;

            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.AdditionalStickHigh))
                return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.AdditionalStickHighUp))
                return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.AdditionalStickHighDown))
                return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.AdditionalStickHighLeft))
                return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.AdditionalStickHighRight))
                return false;

            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.AdditionalStickMed))
                return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.AdditionalStickMedUp))
                return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.AdditionalStickMedDown))
                return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.AdditionalStickMedLeft))
                return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.AdditionalStickMedRight))
                return false;

            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.AdditionalStickLow))
                return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.AdditionalStickLowUp))
                return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.AdditionalStickLowDown))
                return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.AdditionalStickLowLeft))
                return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.AdditionalStickLowRight))
                return false;

            return true;
        }

        /// <summary>
        /// Registers four values per trigger, left then right, each as the trigger followed by its
        /// High, Med and Low zones, for eight calls in all, and stops with false on the first
        /// failure.
        /// </summary>
        private static bool InitGamepadTriggerZonesVirtualGlobalButtons(ref uint currentVirtualGlobalButtonIndex, ref VirtualGlobalButtons virtualGlobalButtons, ushort controllerIndexBitmask)
        {
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.LeftTrigger))
                return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.LeftTriggerHigh))
                return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.LeftTriggerMed))
                return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.LeftTriggerLow))
                return false;

            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.RightTrigger))
                return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.RightTriggerHigh))
                return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.RightTriggerMed))
                return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.RightTriggerLow))
                return false;

            return true;
        }

        /// <summary>
        /// Registers 40 values: six buttons and four dpad directions, each followed by Low, Med and
        /// High zones, in the reverse zone order from the trigger helper. Returns false on the
        /// first failure, leaving the shared index where that call left it.
        /// </summary>
        private static bool InitDS3AnalogButtonsZonesVirtualGlobalButtons(ref uint currentVirtualGlobalButtonIndex, ref VirtualGlobalButtons virtualGlobalButtons, ushort controllerIndexBitmask)
        {
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.Button1))
                return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.Button1Low))
                return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.Button1Med))
                return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.Button1High))
                return false;

            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.Button2))
                return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.Button2Low))
                return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.Button2Med))
                return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.Button2High))
                return false;

            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.Button3))
                return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.Button3Low))
                return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.Button3Med))
                return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.Button3High))
                return false;

            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.Button4))
                return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.Button4Low))
                return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.Button4Med))
                return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.Button4High))
                return false;

            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.Button5))
                return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.Button5Low))
                return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.Button5Med))
                return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.Button5High))
                return false;

            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.Button6))
                return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.Button6Low))
                return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.Button6Med))
                return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.Button6High))
                return false;

            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.DpadUp))
                return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.DpadUpLow))
                return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.DpadUpMed))
                return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.DpadUpHigh))
                return false;

            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.DpadDown))
                return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.DpadDownLow))
                return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.DpadDownMed))
                return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.DpadDownHigh))
                return false;

            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.DpadLeft))
                return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.DpadLeftLow))
                return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.DpadLeftMed))
                return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.DpadLeftHigh))
                return false;

            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.DpadRight))
                return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.DpadRightLow))
                return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.DpadRightMed))
                return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.DpadRightHigh))
                return false;

            return true;
        }

        /// <summary>
        /// Registers the two trackpad pressure values, each followed by Low, Med and High zones,
        /// for eight calls in all. Returns false on the first failure and true only when every call
        /// succeeds.
        /// </summary>
        private static bool InitSteamDeckTrackpadPressureZonesVirtualGlobalButtons(ref uint currentVirtualGlobalButtonIndex, ref VirtualGlobalButtons virtualGlobalButtons, ushort controllerIndexBitmask)
        {
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.TrackPad1Pressure))
                return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.TrackPad1PressureLow))
                return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.TrackPad1PressureMed))
                return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.TrackPad1PressureHigh))
                return false;

            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.TrackPad2Pressure))
                return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.TrackPad2PressureLow))
                return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.TrackPad2PressureMed))
                return false;
            if (!virtualGlobalButtons.InitVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerIndexBitmask, VirtualGlobalAnalogButtonEnum.TrackPad2PressureHigh))
                return false;

            return true;
        }
        #endregion
    }
}
