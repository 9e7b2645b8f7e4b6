using System.Collections.Generic;
using System.Linq;
using BelsaZo;
using reWASDCommon.MacroCompilers;
using Xunit;

namespace reWASDCommon.Tests
{
    /// <summary>
    /// Compiling a config or the slot-manager profile runs only with WPF (the binding model);
    /// these are the byte emitters and the button table they fill, which load without it.
    /// </summary>
    public class CompilerTests
    {
        /// <summary>
        /// A virtual button goes down and up with the same controller mask (low byte first) and
        /// button; only buttons 0..34 go down, and only skipValidation lets a higher one up.
        /// </summary>
        [Fact]
        public void VirtualButtonPressAndReleaseArePaired()
        {
            Assert.Equal(new byte[] { (byte)REWASD_MACRO_COMMAND.m_virtual_key_down, 0x02, 0x01, 34, 0 },
                MacroCompiler.CompileVirtualGamepadButtonDown(34, 0x0102));
            Assert.Equal(new byte[] { (byte)REWASD_MACRO_COMMAND.m_virtual_key_up, 0x02, 0x01, 34, 0 },
                MacroCompiler.CompileVirtualGamepadButtonUp(34, false, 0x0102));

            Assert.Null(MacroCompiler.CompileVirtualGamepadButtonDown(35));
            Assert.Null(MacroCompiler.CompileVirtualGamepadButtonUp(35));
            Assert.NotNull(MacroCompiler.CompileVirtualGamepadButtonUp(35, skipValidation: true));
        }

        /// <summary>
        /// A virtual trigger's release waits while its axis is locked: the backward jump lands just
        /// after the leading byte, the hold test skips exactly over its pause and the jump to the
        /// release block, which zeroes the axis and ends in a one-tick pause and the 1 that also
        /// closes VirtualStickRelease.
        /// </summary>
        [Fact]
        public void TriggerReleaseHoldsWhileLockedThenZeroes()
        {
            byte[] release = MacroCompiler.VirtualTriggerRelease((byte)REWASD_MACRO_COMMAND.m_virtual_trigger_abs, 1, 32);

            // One lead byte and the 4-byte copy of the lock flag come before the hold test.
            const int holdTest = 5;
            Assert.Equal((byte)REWASD_MACRO_COMMAND.VAR_SET_IF_ZERO, release[holdTest]);
            int skip = release[holdTest + 4] | release[holdTest + 5] << 8;
            int jump = holdTest + 9;
            Assert.Equal((byte)REWASD_MACRO_COMMAND.m_pause_ushort, release[holdTest + 6]);
            Assert.Equal((byte)REWASD_MACRO_COMMAND.m_goto_rel, release[jump]);
            Assert.Equal(holdTest + 6 + skip, jump + 3);
            Assert.Equal(1, jump + 3 + (short)(release[jump + 1] | release[jump + 2] << 8));

            Assert.Equal(new byte[] { (byte)REWASD_MACRO_COMMAND.VAR_SET_IMM, 32, 0, 0 }, release.Skip(jump + 3).Take(4));
            Assert.Equal(new byte[] { (byte)REWASD_MACRO_COMMAND.m_pause_ushort, 1, 0, 1 },
                release.Skip(release.Length - 4));

            Assert.Null(MacroCompiler.VirtualTriggerRelease((byte)REWASD_MACRO_COMMAND.m_virtual_trigger_abs, 0, 32));
        }

        /// <summary>
        /// The layer routine of the slot manager is a chain of blocks, each header carrying the
        /// length of what follows it: walking the lengths from the first layer lands on the release
        /// header, whose length reaches the closing bytes. More than 12 layers are refused.
        /// </summary>
        [Fact]
        public void LayerRoutineLengthsChainThroughEveryLayer()
        {
            const int layers = 3;
            byte[] routine = MacroCompiler.CompileVirtualGlobalDigitalButtonCommonFunctionProcess(layers);

            int at = 4;
            for (int layer = 0; layer < layers; layer++)
            {
                Assert.Equal(new byte[] { 0xD0, 10, 0, 5, 0, 0xD0, 1, (byte)layer }, routine.Skip(at).Take(8));
                int isOnSet = Length(routine, at + 8);
                int layerOn = Length(routine, at + 10 + isOnSet - 2);
                at += 10 + isOnSet + layerOn;
            }

            Assert.Equal(new byte[] { 0xF5, 33, 162 }, routine.Skip(at).Take(3));
            Assert.Equal(routine.Length - 2, at + 5 + Length(routine, at + 3));
            Assert.Equal(new byte[] { 0x08, 0x5B }, routine.Skip(routine.Length - 2));

            Assert.Null(MacroCompiler.CompileVirtualGlobalDigitalButtonCommonFunctionProcess(13));
        }

        /// <summary>
        /// Each button-table entry points at its press and release bytes, laid one after another
        /// in the slot's macro bytes from the caller's start index; bytes that would pass the
        /// table's size add to the error count and add no entry.
        /// </summary>
        [Fact]
        public void ButtonTableEntriesPointIntoTheMacroBytes()
        {
            var profile = REWASD_CONTROLLER_PROFILE.CreateBlankInstance();
            var macros = new List<byte[]>();
            uint counter = 0, index = 55, sizeError = 0;
            byte[] press = { 1, 2, 3 }, release = { 9 }, ret = { (byte)REWASD_MACRO_COMMAND.m_ret };

            Assert.True(MacroCompiler.AddCustomMacrosToList(ref profile, ref counter, 0, ref press, ref release, ref macros,
                ref index, ref sizeError, button0: 7, controllerMask0: 1));
            Assert.True(MacroCompiler.AddCustomMacrosToList(ref profile, ref counter, 0, ref press, ref ret, ref macros,
                ref index, ref sizeError));

            Assert.Equal(2u, counter);
            Assert.Equal(2, profile.NumMacroButtons);
            Assert.Equal(new uint[] { 55, 58, 59, 62 }, new[] { profile.Buttons[0].PressMacro, profile.Buttons[0].ReleaseMacro,
                profile.Buttons[1].PressMacro, profile.Buttons[1].ReleaseMacro });
            Assert.Equal(7, profile.Buttons[0].Buttons[0].ButtonAndFlags);
            Assert.Equal(new byte[] { 1, 2, 3, 9, 1, 2, 3, 0 }, macros.SelectMany(x => x));
            Assert.Equal(63u, index);

            index = (uint)MacroCompiler.MaxRewasdMacroTableSize - 2;
            Assert.False(MacroCompiler.AddCustomMacrosToList(ref profile, ref counter, 0, ref press, ref release, ref macros,
                ref index, ref sizeError));
            Assert.Equal(4u, sizeError);
            Assert.Equal(2u, counter);
        }

        private static int Length(byte[] bytes, int at)
        {
            return bytes[at] | bytes[at + 1] << 8;
        }
    }
}
