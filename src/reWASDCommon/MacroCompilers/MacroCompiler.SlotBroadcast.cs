/*
 * Builds special macro entries for a controller profile and loads binding configs from disk.
 * CompileSlotBroadcast and ProcessOnLayerChange each assemble a byte sequence and hand it to
 * AddCustomMacrosToList. They share the caller's macroCounter, currentMacroIndex,
 * totalMacroSizeError and slotMacroList through ref parameters, so successive calls append in
 * order. CopyMainMacrosToShift duplicates an already filled Buttons entry into the next free one
 * with new trigger buttons, advancing the same macroCounter. ParseConfigFile reads a .rewasd file
 * into a ConfigData and reports whether any buttons were mapped.
 */
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox;
using Manatee.Json;
using reWASDCommon.Infrastructure;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Infrastructure.JSONModel;
using reWASDCommon.MacroCompilers;
using reWASDCommon.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.reWASDMapping;
using XBEliteWPF.Infrastructure.reWASDMapping.RewasduserCommands;
using XBEliteWPF.Infrastructure.reWASDMapping.RewasduserCommands.RewasdCommands;
using XBEliteWPF.Utils.XBUtilModel;

#pragma warning disable IDE0060
namespace reWASDCommon.MacroCompilers
{
    public static partial class MacroCompiler
    {
        /// <summary>
        /// Returns false when no matching command entry exists or the macro can't be added.
        /// Otherwise the entry is appended through AddCustomMacrosToList, which advances the shared
        /// counters.
        /// </summary>
        public static bool CompileSlotBroadcast(ref BelsaZo.REWASD_CONTROLLER_PROFILE controllerProfile,
            Slot slot, ref uint macroCounter, 
            ref uint totalMacroSizeError, 
            ref List<byte[]> slotMacroList, 
            ref uint currentMacroIndex)
        {
            ushort[] zeroButtons = { 0, 0, 0, 0 };
            ushort[] allMasks =    { 0, 0, 0, 0 };

            // Pre-set so that a slot value outside Slot1–Slot4 falls through the switch and
            // broadcasts the Slot1 command.
            RewasdHiddenServiceCommand rewasdHiddenServiceCommand = RewasdHiddenServiceCommand.Slot1Activated;

            switch (slot)
            {
                case Slot.Slot1:
                    rewasdHiddenServiceCommand = RewasdHiddenServiceCommand.Slot1Activated;
                    break;
                case Slot.Slot2:
                    rewasdHiddenServiceCommand = RewasdHiddenServiceCommand.Slot2Activated;
                    break;
                case Slot.Slot3:
                    rewasdHiddenServiceCommand = RewasdHiddenServiceCommand.Slot3Activated;
                    break;
                case Slot.Slot4:
                    rewasdHiddenServiceCommand = RewasdHiddenServiceCommand.Slot4Activated;
                    break;
            }

            // Only entries that are BaseServiceHiddenCommand can match. The as-cast yields null
            // for any other entry, so its comparison with the enum value is false.
            var slotBroadcast = BaseRewasdUserCommand.REWASD_USER_COMMAND_TABLE.FirstOrDefault(x => { return (x as BaseServiceHiddenCommand)?.RewasdHiddenServiceCommand == rewasdHiddenServiceCommand; });
            if (slotBroadcast == null)
            {
                Tracer.TraceWrite($"CompileSlotBroadcast: can't get ServiceHiddenCommand from REWASD_USER_COMMAND_TABLE! Slot {slot}", false);
                return false;
            }

            int slotBroadcastCommandId = slotBroadcast.CommandId;
            // The command id is stored little-endian in bytes 1 and 2; for example, id 300 gives
            // 0xD2, 0x2C, 0x01, 0x00.
            byte[] system = { 0xD2, (byte)(slotBroadcastCommandId % 256), (byte)(slotBroadcastCommandId / 256), 0x00 };
            byte[] systemBype = new byte[] { 0 };

            // Mode index 0 and all-zero buttons and masks are passed, so this entry carries no
            // trigger buttons of its own.
            if (!AddCustomMacrosToList(ref controllerProfile, ref macroCounter, 
                0, ref system, ref systemBype, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError, 
                zeroButtons[0], allMasks[0],
                zeroButtons[1], allMasks[1],
                zeroButtons[2], allMasks[2],
                zeroButtons[3], allMasks[3], 0, 0, 0, 0x00, true, "skip"))
            {
                Tracer.TraceWrite("CompileSlotBroadcast: TotalMacroSizeError!", false);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns false for a null name, a missing file or any exception. Otherwise it returns
        /// true, even when the file was not read because it lacks the .rewasd extension or the
        /// expected first character; in that case someButtonsMapped stays false.
        /// </summary>
        public static bool ParseConfigFile(string configFileName, ConfigData configData, out bool someButtonsMapped, JsonInfo jsonInfo = null, bool showGuiMessages = false)
        {
            someButtonsMapped = false;
            var newConfigJson = new ConfigJSON_3_0();
            if (configFileName == null)
            {
                Tracer.TraceWrite("ParseConfigFile: config file name is empty", false);
                return false;
            }

            try
            {
                // These three built-in names skip the existence check, so they reach the read step
                // even without a file on disk.
                if (configFileName != "LizardMode.rewasd" && configFileName != "SteamDeckLizardMode.rewasd" && configFileName != "Default.rewasd" && !File.Exists(configFileName))
                {
                    Tracer.TraceWrite("ParseConfigFile: config file name is not exist", false);
                    return false;
                }

                // The file is parsed only if CheckProfileFirstChar confirms its first character is
                // 0x7B ('{').
                if (configFileName.EndsWith(".rewasd") && XBUtils.CheckProfileFirstChar(configFileName, (char)0x7B))
                {
                    someButtonsMapped = newConfigJson.ReadBindingsFromFile(configFileName, configData, jsonInfo, true);
                }
            }
            catch (Exception ex)
            {
                Tracer.TraceException(ex, "ParseConfigFile");
                // Only access-denied failures are shown to the user, and only when the caller asks
                // for GUI messages. Every exception is traced and returns false.
                if (ex is UnauthorizedAccessException && showGuiMessages)
                {
                    DTMessageBox.Show(string.Format(DTLocalization.GetString(11134), DTLocalization.GetString(0x10B4), ex.Message), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns false when the payload is null or empty or the macro can't be added. Returns
        /// true once the assembled sequence is appended for the given mode.
        /// </summary>
        static bool ProcessOnLayerChange(byte controllerIndex,
            ref BelsaZo.REWASD_CONTROLLER_PROFILE controllerProfile,
            int modeIndex, 
            byte[] processOnModeActivated, 
            ref uint macroCounter,
            ref uint totalMacroSizeError, 
            ref List<byte[]> slotMacroList, 
            ref uint currentMacroIndex)
        {
            if (processOnModeActivated == null || processOnModeActivated.Length == 0) return false;
            
            // Each controller gets one bit; index 3 gives mask 8, written as bytes 0x08, 0x00. An
            // index of 16 or more shifts past the ushort and is lost in the cast.
            ushort controllerMask = (ushort)(1 << controllerIndex);
            
            List<byte[]> macroBytesArray = new List<byte[]>()
            {
                new byte[] { 0xEF, (byte)(controllerMask % 256), (byte)(controllerMask / 256), 0x06, 0x00, 0x14, 0x02, 0x00, 0x06, 0xF5, 0xFF, 0x96, 0x81, 0x00, 0x00 },
            };
            // This is the length of the first chunk only (15 bytes), kept as the target position
            // for the offset computed below.
            int beforeSystemCommandMacrosLen = macroBytesArray.ToArray().SelectMany(x => x).ToArray().Length;
            // modeIndex is cast to a byte, so only values 0–255 survive unchanged.
            macroBytesArray.Add(new byte[] { 0xD0, 0x01, (byte)modeIndex, 0x0A, 0x00, 0x96, 0x81, 0x00, 0x00, 0x14, 0x04, 0x00, 0x06, 0xF1, 0xFF });
            // Encodes 4 plus the payload length as a little-endian 16-bit value; a 10-byte payload
            // gives 0x0E, 0x00.
            macroBytesArray.Add(new byte[] { 0xAE, 0x81, 0x01, 0x00, (byte)((4 + processOnModeActivated.Length) % 256), (byte)((4 + processOnModeActivated.Length) / 256) });
            macroBytesArray.Add(new byte[] { 0x96, 0x81, 0x01, 0x00 });
            macroBytesArray.Add(processOnModeActivated);
            byte[] presetOffset = new byte[] {0x14, 0x04, 0x00};
            macroBytesArray.Add(presetOffset);

            // Sums every chunk appended so far, but not the 3-byte entry added next:
            // 15+15+6+4+N+3, which is 43+N for an N-byte payload.
            int afterSystemCommandMacrosLen = XBUtils.GetListRangeElementsTotalSize(ref macroBytesArray, 0, macroBytesArray.Count);

            // Adding 3 counts the offset entry itself. The result is the distance from the end of
            // the whole sequence back to byte 15, where the second chunk starts; with N=10 it is
            // 15 − 56 = −41.
            var skipLenInverted = beforeSystemCommandMacrosLen - (afterSystemCommandMacrosLen + 3);

            // Negative values split into two's-complement bytes. In the default unchecked context,
            // −41 % 256 is −41 and casts to 0xD7, and (−41 >> 8) & 0xFF is 0xFF, giving 0xFFD7.
            byte skipOFFSET1low = (byte)(skipLenInverted % 256);
            byte skipOFFSET1hi = (byte)((skipLenInverted >> 8) & 0xFF);
            byte[] skipOFFSET1 = { 0x06, skipOFFSET1low, skipOFFSET1hi };

            macroBytesArray.Add(skipOFFSET1);

            byte[] macroSequence = macroBytesArray.ToArray().SelectMany(x => x).ToArray();
            
            if (macroSequence.Length != 0)
            {
                byte[] systemBype = { 0 };
                if (!AddCustomMacrosToList(ref controllerProfile, ref macroCounter, modeIndex, ref macroSequence, ref systemBype, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError,
                        0, 0,
                        0, 0,
                        0, 0,
                        0, 0, 0xCA, 0x00, 0x00,
                        0x00, true, "skip"))
                {
                    Tracer.TraceWrite("ProcessOnLayerChange: TotalMacroSizeError!", false);
                    return false;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Copies the entry at mainMacroCounter into the slot at macroCounter and replaces its four
        /// trigger buttons and controller masks from the given arrays, which need at least four
        /// elements each. On an out-of-range index nothing is written and macroCounter does not
        /// advance.
        /// </summary>
        static void CopyMainMacrosToShift(ref BelsaZo.REWASD_CONTROLLER_PROFILE controllerProfile, ref uint macroCounter, int mainMacroCounter, ushort[] buttons, ushort[] masks)
        {
            if (mainMacroCounter < 0 || mainMacroCounter >= 2048 || macroCounter >= 2048)
            {
                Tracer.TraceWrite("CopyMainMacrosToShift: invalid macro counter (error, skip macro)", false);
                return;
            }

            // Macros, flags, variable count and delay all come from the main entry; only the
            // trigger buttons differ.
            controllerProfile.Buttons[macroCounter].PressMacro = controllerProfile.Buttons[mainMacroCounter].PressMacro;
            controllerProfile.Buttons[macroCounter].ReleaseMacro = controllerProfile.Buttons[mainMacroCounter].ReleaseMacro;
            controllerProfile.Buttons[macroCounter].Flags = controllerProfile.Buttons[mainMacroCounter].Flags;
            controllerProfile.Buttons[macroCounter].FeatureFlags = controllerProfile.Buttons[mainMacroCounter].FeatureFlags;

            controllerProfile.Buttons[macroCounter].Buttons[0].ButtonAndFlags = buttons[0];
            controllerProfile.Buttons[macroCounter].Buttons[0].ControllerMask = masks[0];

            controllerProfile.Buttons[macroCounter].Buttons[1].ButtonAndFlags = buttons[1];
            controllerProfile.Buttons[macroCounter].Buttons[1].ControllerMask = masks[1];

            controllerProfile.Buttons[macroCounter].Buttons[2].ButtonAndFlags = buttons[2];
            controllerProfile.Buttons[macroCounter].Buttons[2].ControllerMask = masks[2];

            controllerProfile.Buttons[macroCounter].Buttons[3].ButtonAndFlags = buttons[3];
            controllerProfile.Buttons[macroCounter].Buttons[3].ControllerMask = masks[3];

            controllerProfile.Buttons[macroCounter].MaxVarNumber = controllerProfile.Buttons[mainMacroCounter].MaxVarNumber;
            controllerProfile.Buttons[macroCounter].MacroDelay = controllerProfile.Buttons[mainMacroCounter].MacroDelay;
            // The profile's button count and the caller's next free index both advance by one, so
            // the next copy or compile writes the following entry instead of overwriting this one.
            controllerProfile.NumMacroButtons++;
            macroCounter++;
        }
    }
}
