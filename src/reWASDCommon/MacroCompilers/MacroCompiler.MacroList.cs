using System.Collections.Generic;
using BelsaZo;
using JalraLia.NET.Common.Utils;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XB;

namespace reWASDCommon.MacroCompilers
{
    public static partial class MacroCompiler
    {
        /// <summary>
        /// Adds one entry to the profile's button table: the press and release bodies are appended
        /// to the slot's macro bytes at currentMacroIndex, and the entry records their offsets, up
        /// to four button conditions (button with controller mask), the highest variable the
        /// bodies use, the delay, flags and feature flags. dontBindMacro marks a code block that no
        /// button starts (its callers pass no button); the entry is written the same way. Returns
        /// false, adding the size to totalMacroSizeError, when the bytes do not fit below
        /// MaxRewasdMacroTableSize, and false when the button table is full.
        /// </summary>
        public static bool AddCustomMacrosToList(ref REWASD_CONTROLLER_PROFILE controllerProfile, ref uint macroCounter,
            int modeIndex, ref byte[] pressMacro, ref byte[] releaseMacro, ref List<byte[]> slotMacroList,
            ref uint currentMacroIndex, ref uint totalMacroSizeError,
            ushort button0 = 0, ushort controllerMask0 = 0, ushort button1 = 0, ushort controllerMask1 = 0,
            ushort button2 = 0, ushort controllerMask2 = 0, ushort button3 = 0, ushort controllerMask3 = 0,
            ushort maxVarNumber = VarMaxInUse, byte macroDelay = 0, byte flags = 0, uint featureFlags = 0,
            bool dontBindMacro = true, string sourceTrace = "skip")
        {
            return AddMacroToButtonTable(ref controllerProfile, ref macroCounter, modeIndex, pressMacro, releaseMacro,
                ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError,
                new[] { button0, button1, button2, button3 },
                new[] { controllerMask0, controllerMask1, controllerMask2, controllerMask3 },
                maxVarNumber, macroDelay, flags, featureFlags, sourceTrace);
        }

        /// <summary>
        /// The same entry for the hardware-to-virtual-gamepad macros: one button condition
        /// (condVgpMask), the feature flags, and isCodeBlockTobeInsert for a block that runs
        /// without a button condition.
        /// </summary>
        public static bool AddHwMacrosToList(ref REWASD_CONTROLLER_PROFILE controllerProfile, ref uint macroCounter,
            int modeIndex, ref byte[] generalCommands, ref byte[] releaseCommands, ref List<byte[]> slotMacroList,
            ref uint currentMacroIndex, ref uint totalMacroSizeError,
            ushort condVgpMask = 0, ushort controllerMask0 = 0, ushort button1 = 0, ushort controllerMask1 = 0,
            ushort button2 = 0, ushort controllerMask2 = 0, ushort button3 = 0, ushort controllerMask3 = 0,
            ushort maxVarNumber = VarMaxInUse, byte macroDelay = 0, byte flags = 0, uint sff_AutoMap = 0,
            bool isCodeBlockTobeInsert = false, string condVgpBtnNameUInt16ToCaptionString = "skip")
        {
            return AddCustomMacrosToList(ref controllerProfile, ref macroCounter, modeIndex, ref generalCommands,
                ref releaseCommands, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError,
                condVgpMask, controllerMask0, button1, controllerMask1, button2, controllerMask2, button3, controllerMask3,
                maxVarNumber, macroDelay, flags, sff_AutoMap, isCodeBlockTobeInsert, condVgpBtnNameUInt16ToCaptionString);
        }

        /// <summary>
        /// Adds the press and release bodies that the binding's MacroCompilerButtonBinding has just
        /// compiled. On the main layer the
        /// entry's index is kept in the binding counter of its kind (zero rumble, jump to layer,
        /// lock mapping, start activator, gamepad button to virtual gamepad, or the activator
        /// itself), so the shift layers can copy it with CopyMainMacrosToShift.
        /// </summary>
        public static bool AddMacrosToList(ref REWASD_CONTROLLER_PROFILE controllerProfile, ref uint macroCounter,
            int modeIndex, ref XBBinding binding, ref List<byte[]> slotMacroList, ref uint currentMacroIndex,
            ref uint totalMacroSizeError, ushort[] buttons, ushort[] controllerMasks, ushort maxVarNumber,
            byte macroDelay, byte flags, uint featureFlags, bool isZeroRumble, bool isJumpToLayer, bool isLockMapping,
            bool isStartActivator, bool isGamepadButtonToVirtualGamepad, string sourceTrace)
        {
            MacroCompilerButtonBinding compiler = binding.MacroCompilerButtonBinding;
            uint entry = macroCounter;
            if (!AddMacroToButtonTable(ref controllerProfile, ref macroCounter, modeIndex,
                    compiler.CompiledPressMacroBytes, compiler.CompiledReleaseMacroBytes, ref slotMacroList,
                    ref currentMacroIndex, ref totalMacroSizeError, buttons, controllerMasks, maxVarNumber, macroDelay,
                    flags, featureFlags, sourceTrace))
                return false;

            if (modeIndex == 0)
            {
                if (isZeroRumble)
                    compiler.ZeroRumbleCounter = (int)entry;
                else if (isJumpToLayer)
                    compiler.JumpToLayerCounter = (int)entry;
                else if (isLockMapping)
                    compiler.LockMappingCounter = (int)entry;
                else if (isStartActivator)
                    compiler.MacroCounterStartActivator = (int)entry;
                else if (isGamepadButtonToVirtualGamepad)
                    compiler.CompileGamepadButtonToVirtualGamepadCounter = (int)entry;
                else
                    compiler.MacroCounter = (int)entry;
            }

            return true;
        }

        private static bool AddMacroToButtonTable(ref REWASD_CONTROLLER_PROFILE controllerProfile, ref uint macroCounter,
            int modeIndex, byte[] pressMacro, byte[] releaseMacro, ref List<byte[]> slotMacroList,
            ref uint currentMacroIndex, ref uint totalMacroSizeError, ushort[] buttons, ushort[] controllerMasks,
            ushort maxVarNumber, byte macroDelay, byte flags, uint featureFlags, string sourceTrace)
        {
            // The button table holds 2048 entries (REWASD_MAX_MACROS).
            if (macroCounter >= 2048u)
            {
                Tracer.TraceWrite("AddMacrosToList: macro counter >= REWASD_MAX_MACROS", false);
                return false;
            }

            // An empty body is a bare return.
            byte[] press = pressMacro is { Length: > 0 } ? pressMacro : new byte[] { (byte)REWASD_MACRO_COMMAND.m_ret };
            byte[] release = releaseMacro is { Length: > 0 } ? releaseMacro : new byte[] { (byte)REWASD_MACRO_COMMAND.m_ret };

            uint newBytes = (uint)(press.Length + release.Length);
            if (currentMacroIndex + newBytes >= MaxRewasdMacroTableSize)
            {
                totalMacroSizeError += newBytes;
                Tracer.TraceWrite($"AddMacrosToList: macro table overflow at {currentMacroIndex} + {newBytes}", false);
                return false;
            }

            ref REWASD_BUTTON_MACRO buttonMacro = ref controllerProfile.Buttons[macroCounter];
            buttonMacro.PressMacro = AppendMacroBody(press, ref slotMacroList, ref currentMacroIndex);
            buttonMacro.ReleaseMacro = AppendMacroBody(release, ref slotMacroList, ref currentMacroIndex);
            for (int i = 0; i < 4; i++)
            {
                buttonMacro.Buttons[i].ButtonAndFlags = buttons[i];
                buttonMacro.Buttons[i].ControllerMask = controllerMasks[i];
            }

            buttonMacro.MaxVarNumber = (byte)maxVarNumber;
            buttonMacro.MacroDelay = macroDelay;
            buttonMacro.Flags = flags;
            buttonMacro.FeatureFlags = featureFlags;

            if (sourceTrace != "skip")
                PrintStatistics(buttonMacro, macroCounter, modeIndex, sourceTrace);

            controllerProfile.NumMacroButtons++;
            macroCounter++;
            return true;
        }

        private static uint AppendMacroBody(byte[] body, ref List<byte[]> slotMacroList, ref uint currentMacroIndex)
        {
            uint offset = currentMacroIndex;
            slotMacroList.Add(body);
            currentMacroIndex += (uint)body.Length;
            return offset;
        }
    }
}
