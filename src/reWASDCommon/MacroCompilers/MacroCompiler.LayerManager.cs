/*
 * Turns trackpad mappings and the per-slot layer remap tables into byte-coded macros and registers
 * them with AddCustomMacrosToList. Three trackpad compilers share one pattern: build a press and a
 * release macro, write an optional trace, reserve a virtual global button for the mode, then add
 * the macros keyed to that button's number. CompileLayerManager assembles one looping macro from
 * length-prefixed blocks, and ProcessNewLayer supplies each layer's block. The callers' ref
 * counters (macroCounter, currentMacroIndex, totalMacroSizeError, slotMacroList) are threaded
 * through every add, and a failed add makes the method return false.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using BelsaZo;
using JalraLia.NET.Common.Utils;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XBBindingDirectionalGroups;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtilModel;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Infrastructure.reWASDMapping.RewasduserCommands;
using XBEliteWPF.Infrastructure.reWASDMapping.RewasduserCommands.RewasdCommands;

#endregion

namespace reWASDCommon.MacroCompilers
{
    public static partial class MacroCompiler
    {
        /// <summary>
        /// Activator prefix used in trace output for mode 0; every other mode gets a formatted
        /// "Shift N" label from GetModeActivatorTrace.
        /// </summary>
        private const string MainModeActivatorTrace = "    Activator                         [Main   ]  ";

        /// <summary>
        /// Blank left padding put in front of each "Mapping" trace line written after its activator
        /// line.
        /// </summary>
        private const string MappingTraceIndent = "                                                 ";

        /// <summary>
        /// Returns the main-mode constant for index 0; otherwise formats the index, so modeIndex 2
        /// yields "[Shift 2]".
        /// </summary>
        private static string GetModeActivatorTrace(int modeIndex)
        {
            return modeIndex == 0 ? MainModeActivatorTrace : $"    Activator                         [Shift {modeIndex}]  ";
        }

        private static bool CompileTrackPadToVirtualMouse(byte controllerIndex, ControllerTypeEnum controllerType, ref REWASD_CONTROLLER_PROFILE controllerProfile, BaseDirectionalAnalogGroup analogGroup, ref uint currentVirtualGlobalButtonIndex, ref VirtualGlobalButtons virtualGlobalButtons, ref List<JALRALIA_GAMEPAD_STICK_DEFLECTION_POINT> deflectionPoints, int modeIndex, ref uint macroCounter, ref uint totalMacroSizeError, ref List<byte[]> slotMacroList, ref uint currentMacroIndex, ref bool compileToVirtualMouse, ushort trackpadMouseSensitivity, ushort trackpadMouseSensitivityY, byte trackpadMouseSmoothing, string traceWriteTag, short rotation = 0)
        {
            // One bit per controller index, so controllerIndex 3 gives mask 8; the same mask goes
            // to the macro builders and to the virtual button lookup.
            ushort controllerMask = (ushort)(1 << controllerIndex);
            // The caller-owned flag is set only after a successful add below, so a trackpad
            // already compiled to a virtual mouse is not compiled again.
            if (compileToVirtualMouse)
                return true;

            bool isLeftTrackPad = analogGroup.IsTrackPad1Group;
            bool isInvertedX = false;
            bool isInvertedY = false;
            // The axes count as inverted when the left direction maps to MouseXRight and the up
            // direction maps to MouseYDown; both flags are passed to the press and
            // trackball-release builders.
            if (analogGroup.LeftDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.MouseXRight)
                isInvertedX = true;
            if (analogGroup.UpDirectionValue.SingleActivator.MappedKey == KeyScanCodeV2.MouseYDown)
                isInvertedY = true;

            REWASD_MACRO_COMMAND trackPadCommand = isLeftTrackPad ? REWASD_MACRO_COMMAND.LeftTrackPad : REWASD_MACRO_COMMAND.RightTrackPad;
            byte[] pressMacro = MacroCompilerVirtualMouse.TrackPadSpringVirtualMouse(analogGroup, controllerType, trackPadCommand, controllerMask, ref deflectionPoints, isInvertedX, isInvertedY, trackpadMouseSensitivity, trackpadMouseSensitivityY, trackpadMouseSmoothing, (byte)modeIndex, rotation);
            // The default release macro is a single byte. It is replaced only when trackball
            // friction is on, the friction value is at most 100, and the controller type supports
            // it.
            byte[] releaseMacro = new byte[1];
            if (analogGroup.IsTrackballFriction && analogGroup.TrackballFriction <= 100 && controllerType.IsTrackballFrictionAvailiable())
                releaseMacro = MacroCompilerVirtualMouse.TrackPadSpringVirtualMouseReleaseTrackball(controllerType, analogGroup, trackPadCommand, controllerMask, isInvertedX, isInvertedY);

            // A null press macro is not an error: nothing is traced or registered, and the method
            // still returns true.
            if (pressMacro != null)
            {
                string sourceTrace = "";
                // The source text is kept in sourceTrace even outside this block so it can also be
                // handed to AddCustomMacrosToList.
                if (!string.IsNullOrEmpty(traceWriteTag))
                {
                    string trackPadName = isLeftTrackPad ? "Left TrackPad" : "Right TrackPad";
                    string activatorTrace = GetModeActivatorTrace(modeIndex);
                    sourceTrace = $"Source    -> Gamepad [{controllerType.GetLetter()} {controllerIndex}: {trackPadName}]  ";
                    activatorTrace += sourceTrace;
                    string mappingTrace = "Mapping   -> Single: Virtual Mouse";
                    Tracer.TraceWriteTag(traceWriteTag, activatorTrace, false);
                    Tracer.TraceWriteTag(traceWriteTag, MappingTraceIndent + mappingTrace, false);
                }

                // Reserves, or looks up, the virtual button for this trackpad, controller mask and
                // mode. An invalid or null result skips registration and leaves the flag unset.
                VirtualGlobalAnalogButton virtualButton = virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerMask, isLeftTrackPad ? VirtualGlobalAnalogButtonEnum.TrackPad1VirtualMouse : VirtualGlobalAnalogButtonEnum.TrackPad2VirtualMouse, (byte)modeIndex, true);
                if (virtualButton != null && virtualButton.IsValid())
                {
                    // Virtual button numbers passed to AddCustomMacrosToList are the index plus
                    // one, so index 0 becomes number 1.
                    ushort virtualButtonNumber = (ushort)(virtualButton.VirtualGlobalButtonIndex + 1u);
                    // The same flag value 32 and the same literal arguments are used by all three
                    // trackpad compilers in this file.
                    uint macroFlags = 32u;
                    // When the add fails, the failure is traced and false is returned, and
                    // compileToVirtualMouse stays false.
                    if (!AddCustomMacrosToList(ref controllerProfile, ref macroCounter, modeIndex, ref pressMacro, ref releaseMacro, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError, virtualButtonNumber, 0, 0, 0, 0, 0, 0, 0, 202, 0, 0, macroFlags, false, sourceTrace))
                    {
                        Tracer.TraceWrite("CompileTrackPadToVirtualMouse: TotalMacroSizeError!", false);
                        return false;
                    }
                    // Set only here, after the press and release macros have been added
                    // successfully.
                    compileToVirtualMouse = true;
                }
            }
            return true;
        }

        /// <summary>
        /// Same flow as CompileTrackPadToVirtualMouse, but emits one-finger virtual touchpad macros
        /// with a one-finger virtual button. The release macro is built from the mode index, and
        /// the press macro is built from the performance settings.
        /// </summary>
        private static bool CompileSteamTrackPadToVirtualTouchpad(byte controllerIndex, ControllerTypeEnum controllerType, ref REWASD_CONTROLLER_PROFILE controllerProfile, BaseDirectionalAnalogGroup analogGroup, ref uint currentVirtualGlobalButtonIndex, ref VirtualGlobalButtons virtualGlobalButtons, int modeIndex, ref uint macroCounter, ref uint totalMacroSizeError, ref List<byte[]> slotMacroList, ref uint currentMacroIndex, ref bool compileToVirtualTouchpad, Performance performance, string traceWriteTag)
        {
            ushort controllerMask = (ushort)(1 << controllerIndex);
            // This guard works like the virtual-mouse one: compileToVirtualTouchpad is set only
            // after a successful add further down.
            if (compileToVirtualTouchpad)
                return true;

            bool isLeftTrackPad = analogGroup.IsTrackPad1Group;
            REWASD_MACRO_COMMAND trackPadCommand = isLeftTrackPad ? REWASD_MACRO_COMMAND.LeftTrackPad : REWASD_MACRO_COMMAND.RightTrackPad;
            // Both macros are built before the null check, but only a null press macro cancels
            // registration; a null release macro is still passed on.
            byte[] pressMacro = SteamTrackPadToVirtualOneFingerPress(controllerType, trackPadCommand, controllerMask, performance);
            byte[] releaseMacro = SteamTrackPadToVirtualOneFingerRelease(controllerType, trackPadCommand, controllerMask, modeIndex);

            if (pressMacro != null)
            {
                string sourceTrace = "";
                if (!string.IsNullOrEmpty(traceWriteTag))
                {
                    string trackPadName = isLeftTrackPad ? "Left TrackPad" : "Right TrackPad";
                    string activatorTrace = GetModeActivatorTrace(modeIndex);
                    sourceTrace = $"Source    -> Gamepad [{controllerType.GetLetter()} {controllerIndex}: {trackPadName}]  ";
                    activatorTrace += sourceTrace;
                    string mappingTrace = "Mapping   -> Single: Virtual Touchpad";
                    Tracer.TraceWriteTag(traceWriteTag, activatorTrace, false);
                    Tracer.TraceWriteTag(traceWriteTag, MappingTraceIndent + mappingTrace, false);
                }

                // The button kind follows the trackpad side: TrackPad1OneVirtualFinger for the
                // first trackpad group and TrackPad2OneVirtualFinger for the second.
                VirtualGlobalAnalogButton virtualButton = virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerMask, isLeftTrackPad ? VirtualGlobalAnalogButtonEnum.TrackPad1OneVirtualFinger : VirtualGlobalAnalogButtonEnum.TrackPad2OneVirtualFinger, (byte)modeIndex, true);
                if (virtualButton != null && virtualButton.IsValid())
                {
                    ushort virtualButtonNumber = (ushort)(virtualButton.VirtualGlobalButtonIndex + 1u);
                    uint macroFlags = 32u;
                    if (!AddCustomMacrosToList(ref controllerProfile, ref macroCounter, modeIndex, ref pressMacro, ref releaseMacro, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError, virtualButtonNumber, 0, 0, 0, 0, 0, 0, 0, 202, 0, 0, macroFlags, false, sourceTrace))
                    {
                        Tracer.TraceWrite("CompileSteamTrackPadToVirtualTouchpad: TotalMacroSizeError!", false);
                        return false;
                    }
                    // Later calls for this controller and profile return early through the guard
                    // at the top.
                    compileToVirtualTouchpad = true;
                }
            }
            return true;
        }

        /// <summary>
        /// Two-finger variant that covers both trackpads with one virtual button. It has no guard
        /// flag, so each call tries to register the macros again.
        /// </summary>
        private static bool CompileSteamTrackPadsToVirtualTouchpad(byte controllerIndex, ControllerTypeEnum controllerType, ref REWASD_CONTROLLER_PROFILE controllerProfile, ref uint currentVirtualGlobalButtonIndex, ref VirtualGlobalButtons virtualGlobalButtons, int modeIndex, ref uint macroCounter, ref uint totalMacroSizeError, ref List<byte[]> slotMacroList, ref uint currentMacroIndex, Performance performance, string traceWriteTag)
        {
            ushort controllerMask = (ushort)(1 << controllerIndex);
            // The press macro uses the performance settings and the release macro uses the mode
            // index, as in the one-finger variant.
            byte[] pressMacro = SteamTrackPadToVirtualTwoFingersPress(controllerType, controllerMask, performance);
            byte[] releaseMacro = SteamTrackPadToVirtualTwoFingersRelease(controllerType, controllerMask, modeIndex);

            if (pressMacro != null)
            {
                string sourceTrace = "";
                if (!string.IsNullOrEmpty(traceWriteTag))
                {
                    string activatorTrace = GetModeActivatorTrace(modeIndex);
                    sourceTrace = $"Source    -> Gamepad [{controllerType.GetLetter()} {controllerIndex}: TrackPads]  ";
                    activatorTrace += sourceTrace;
                    string mappingTrace = "Mapping   -> Single: Virtual Touchpad";
                    Tracer.TraceWriteTag(traceWriteTag, activatorTrace, false);
                    Tracer.TraceWriteTag(traceWriteTag, MappingTraceIndent + mappingTrace, false);
                }

                // Unlike the per-trackpad methods, the button kind does not depend on which
                // trackpad group is involved.
                VirtualGlobalAnalogButton virtualButton = virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, controllerMask, VirtualGlobalAnalogButtonEnum.TrackPadsTwoVirtualFingers, (byte)modeIndex, true);
                if (virtualButton != null && virtualButton.IsValid())
                {
                    ushort virtualButtonNumber = (ushort)(virtualButton.VirtualGlobalButtonIndex + 1u);
                    uint macroFlags = 32u;
                    if (!AddCustomMacrosToList(ref controllerProfile, ref macroCounter, modeIndex, ref pressMacro, ref releaseMacro, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError, virtualButtonNumber, 0, 0, 0, 0, 0, 0, 0, 202, 0, 0, macroFlags, false, sourceTrace))
                    {
                        Tracer.TraceWrite("CompileSteamTrackPadsToVirtualTouchpad: TotalMacroSizeError!", false);
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Builds one looping macro and registers it for mode 0. The parts are an initial block, a
        /// loop start, and conditional blocks whose two-byte length fields let a failed check skip
        /// the block. After them come per-layer remap selection, a per-slot check, a short wait and
        /// a backward jump. Returns false on a size error or an empty result.
        /// </summary>
        private static bool CompileLayerManager(int layerTotal, ref JALRALIA_KERNEL_REMAP[,] remap, ref REWASD_CONTROLLER_PROFILE controllerProfile, ConfigData configData, ref RadialMenuVirtualGlobalButtons radialMenuVirtualGlobalButtons, LicenseData licenseData, ref uint macroCounter, ref uint totalMacroSizeError, ref List<byte[]> slotMacroList, ref uint currentMacroIndex, bool compileSlotAndModeBroadcast)
        {
            List<byte[]> macro = new List<byte[]>();
            bool isDelayControls = false;
            int delayControls = 0;
            // Both radial-menu sections below also require the license flag; this value alone does
            // not enable them.
            bool isRadialMenuPresent = configData.IsRadialMenuBaseXbBindingCollectionPresent() && configData.IsJumpToRadialMenuExist();

            // This block is emitted once, before the loop. Its byte length (21) becomes loopStart,
            // which the final jump targets.
            byte[] initBlock = new byte[] { 150, 103, 0, 0, 201, 45, 103, 150, 34, 1, 0, 201, 1, 34, 201, 2, 34, 150, 104, 0, 0 };
            macro.Add(initBlock);
            // Flattens the blocks added so far to measure the loop start offset in bytes.
            int loopStart = macro.SelectMany(x => x).ToArray().Length;

            byte[] globalsCheck = new byte[] { 209, 5, 0, 0, 0 };
            byte[] globalsBody = new byte[] { 207, 5, 0, 200, 2, 32, 8, 201, 3, 32, 200, 1, 32, 8, 201, 2, 32 };
            // Each check record ends with the byte length of the body that follows, low byte
            // first. The 17-byte body here gives 17, 0.
            globalsCheck[globalsCheck.Length - 2] = (byte)(globalsBody.Length % 256);
            globalsCheck[globalsCheck.Length - 1] = (byte)(globalsBody.Length / 256);
            macro.Add(globalsCheck);
            macro.Add(globalsBody);
            // These two records are emitted on every pass of the loop, after the globals block.
            macro.Add(SetVarGlobalToLocal(1, 34, 8));
            macro.Add(SetVarGlobalToLocal(3, 35, 8));

            // The radial-menu block is present only when the feature is unlocked and a radial menu
            // collection with a jump to it exists.
            if (licenseData.IsRadialMenuFeatureUnlocked && isRadialMenuPresent)
            {
                BaseRewasdUserCommand hideRadialMenuCommand = BaseRewasdUserCommand.REWASD_USER_COMMAND_TABLE.FirstOrDefault(x => x is BaseServiceHiddenCommand hiddenCommand && hiddenCommand.RewasdHiddenServiceCommand == RewasdHiddenServiceCommand.OverlayHideRadialMenu);
                // Stays 0 when the command table has no OverlayHideRadialMenu entry. A zero id, or
                // a zero shift number, leaves only the three-byte opening record in the body.
                int hideRadialMenuCommandId = 0;
                if (hideRadialMenuCommand != null)
                    hideRadialMenuCommandId = hideRadialMenuCommand.CommandId;
                int radialMenuShift = configData.GetRadialMenuBaseXbBindingCollection().ShiftModificatorNum;

                byte[] radialMenuCheck = new byte[] { 209, 4, 0, 0, 0 };
                List<byte[]> radialMenuBody = new List<byte[]> { new byte[] { 207, 4, 0 } };
                // Both values are embedded as bytes: the command id split low/high, the shift
                // number cast to a single byte.
                if (hideRadialMenuCommandId != 0 && radialMenuShift != 0)
                {
                    byte[] hideRadialMenu = new byte[] { 206, 46, 0, 20, 10, 0, 210, (byte)(hideRadialMenuCommandId % 256), (byte)(hideRadialMenuCommandId / 256) };
                    // The last two bytes hold the length of hideRadialMenu (9 bytes, so 9, 0),
                    // which ties this record to the block added right after it.
                    byte[] radialMenuShiftCheck = new byte[] { 150, 32, 0, 0, 208, 1, (byte)radialMenuShift, 3, 0, 6, 4, 0, 152, 32, 1, 0, 189, 34, 35, 4, 0, 152, 32, 1, 0, 170, 35, 1, 0, 3, 0, 6, 4, 0, 152, 32, 1, 0, 174, 32, 3, 0, 3, 0, 6, (byte)(hideRadialMenu.Length % 256), (byte)(hideRadialMenu.Length / 256) };
                    radialMenuBody.Add(radialMenuShiftCheck);
                    radialMenuBody.Add(hideRadialMenu);
                }
                // The outer check length covers the whole body, including the optional shift-check
                // and hide records. For example, 3 + 49 + 9 = 61 bytes.
                byte[] radialMenuBodyBytes = radialMenuBody.SelectMany(x => x).ToArray();
                radialMenuCheck[radialMenuCheck.Length - 2] = (byte)(radialMenuBodyBytes.Length % 256);
                radialMenuCheck[radialMenuCheck.Length - 1] = (byte)(radialMenuBodyBytes.Length / 256);
                macro.Add(radialMenuCheck);
                macro.Add(radialMenuBodyBytes);
            }

            // layerSwitch is built from three arrays now but added to the macro only later. Its
            // length must be known first, because the delay records and the skip record before it
            // embed that length.
            byte[] layerChangedCheck = new byte[] { 189, 34, 35, 0, 0 };
            byte[] layerChangedBody = new byte[] { 182, 34, 35, 201, 1, 34 };
            byte[] layerReset = new byte[] { 150, 35, 0, 0, 201, 3, 35 };
            layerChangedCheck[layerChangedCheck.Length - 2] = (byte)(layerChangedBody.Length % 256);
            layerChangedCheck[layerChangedCheck.Length - 1] = (byte)(layerChangedBody.Length / 256);
            // Combined length is 5 + 6 + 7 = 18 bytes, the value the skip fields below refer to.
            byte[] layerSwitch = new List<byte[]> { layerChangedCheck, layerChangedBody, layerReset }.SelectMany(x => x).ToArray();

            if (licenseData.IsRadialMenuFeatureUnlocked && radialMenuVirtualGlobalButtons.IsVirtualGlobalButtonsPresent() && isRadialMenuPresent)
            {
                // The delay is read only when radial-menu virtual buttons exist and the
                // null-conditional chain yields a positive DelayControls.
                if (configData.OverlayMenu?.Menu?.DelayControls > 0)
                {
                    isDelayControls = true;
                    delayControls = configData.OverlayMenu.Menu.DelayControls;
                    // Values above 5000 are clamped. At exactly 5000 the shorter record without an
                    // embedded delay is chosen further down.
                    if (delayControls > 5000)
                        delayControls = 5000;
                }
            }

            // The opening four-byte record is always present, but the block is used only when
            // isDelayControls is true; otherwise delayBlockBytes stays null and its size stays 0.
            List<byte[]> delayBlock = new List<byte[]> { new byte[] { 150, 32, 0, 0 } };
            int delayBlockSize = 0;
            byte[] delayBlockBytes = null;
            if (isDelayControls)
            {
                if (radialMenuVirtualGlobalButtons.VirtualGlobalAnalogButtonsList.Count > 0)
                {
                    // Adds one 11-byte record per valid analog radial-menu button. The record
                    // holds the button index low byte first, so index 300 gives 44, 1. The digital
                    // loop below does the same for digital buttons.
                    foreach (VirtualGlobalAnalogButton analogButton in radialMenuVirtualGlobalButtons.VirtualGlobalAnalogButtonsList.Where(x => x.IsValid()))
                        delayBlock.Add(new byte[] { 31, 0, 0, (byte)(analogButton.VirtualGlobalButtonIndex % 256u), (byte)(analogButton.VirtualGlobalButtonIndex / 256u), 4, 0, 150, 32, 1, 0 });
                }
                if (radialMenuVirtualGlobalButtons.VirtualGlobalDigitalButtonsList.Count > 0)
                {
                    foreach (VirtualGlobalDigitalButton digitalButton in radialMenuVirtualGlobalButtons.VirtualGlobalDigitalButtonsList.Where(x => x.IsValid()))
                        delayBlock.Add(new byte[] { 31, 0, 0, (byte)(digitalButton.VirtualGlobalButtonIndex % 256u), (byte)(digitalButton.VirtualGlobalButtonIndex / 256u), 4, 0, 150, 32, 1, 0 });
                }
                // Both branches end with layerSwitch's length, low then high. Any other delay is
                // embedded the same way, so 1500 ms gives 220, 5.
                if (delayControls == 5000)
                    delayBlock.Add(new byte[] { 174, 32, 0, 0, 3, 0, 6, (byte)(layerSwitch.Length % 256), (byte)(layerSwitch.Length / 256) });
                else
                    delayBlock.Add(new byte[] { 174, 32, 0, 0, 7, 0, 152, 104, 2, 0, 6, 4, 0, 150, 104, 0, 0, 170, 104, (byte)(delayControls % 256), (byte)(delayControls / 256), 9, 0, 174, 32, 0, 0, 3, 0, 6, (byte)(layerSwitch.Length % 256), (byte)(layerSwitch.Length / 256) });
                delayBlockBytes = delayBlock.SelectMany(x => x).ToArray();
                delayBlockSize = delayBlockBytes.Length;
            }

            // The length in this record is the sum of the delay block and layerSwitch, so one skip
            // passes over both. It must match what the next two adds put into the macro.
            macro.Add(new byte[] { 174, 35, 0, 0, (byte)((layerSwitch.Length + delayBlockSize) % 256), (byte)((layerSwitch.Length + delayBlockSize) / 256) });
            if (delayBlockSize > 0 && delayBlockBytes != null)
                macro.Add(delayBlockBytes);
            macro.Add(layerSwitch);

            // Guards the per-layer block. Its length is patched once all layers and the trailing
            // three-byte record are joined.
            byte[] layersCheck = new byte[] { 189, 34, 103, 0, 0 };
            List<byte[]> layers = new List<byte[]>();
            // Generates one block per layer from 0 to layerTotal - 1. Broadcast commands are
            // included only when compileSlotAndModeBroadcast is set.
            for (int layer = 0; layer < layerTotal; layer++)
                layers.Add(ProcessNewLayer(ref remap, ref controllerProfile, LocalVar.Temp3, layer, compileSlotAndModeBroadcast));
            // Appended after every layer block, so it lies inside the guarded range.
            layers.Add(new byte[] { 182, 103, 34 });
            byte[] layersBytes = layers.SelectMany(x => x).ToArray();
            // The length is split into two bytes; a body of 700 bytes gives 188, 2.
            layersCheck[layersCheck.Length - 2] = (byte)(layersBytes.Length % 256);
            layersCheck[layersCheck.Length - 1] = (byte)(layersBytes.Length / 256);
            macro.Add(new List<byte[]> { layersCheck, layersBytes }.SelectMany(x => x).ToArray());

            // Starts the per-slot section. One 23-byte record follows for each occupied slot.
            macro.Add(new byte[] { 150, 33, 0, 0 });
            // Slots are counted by the length of controllerProfile.Id, and Type is indexed in step
            // with it.
            for (int slot = 0; slot < controllerProfile.Id.Length; slot++)
            {
                // A slot counts as occupied only when both its id and its type are non-zero; empty
                // slots add no bytes.
                if (controllerProfile.Id[slot] != 0ul && controllerProfile.Type[slot] != 0u)
                {
                    // A mask with one bit per slot, stored low byte first. For slot 9 that gives
                    // 512, which is stored as 0, 2.
                    ushort slotMask = (ushort)(1 << slot);
                    macro.Add(new byte[] { 239, (byte)(slotMask % 256), (byte)(slotMask / 256), 6, 0, 206, 44, (byte)slot, 6, 12, 0, 209, 44, (byte)slot, 7, 0, 207, 44, (byte)slot, 150, 33, 1, 0 });
                }
            }

            // The same per-layer blocks are emitted a second time, without broadcast commands,
            // behind the skip record below.
            List<byte[]> newControllerLayers = new List<byte[]>();
            for (int layer = 0; layer < layerTotal; layer++)
                newControllerLayers.Add(ProcessNewLayer(ref remap, ref controllerProfile, LocalVar.Temp3, layer, false));
            byte[] newControllerLayersBytes = newControllerLayers.SelectMany(x => x).ToArray();
            macro.Add(new byte[] { 174, 33, 0, 0, (byte)(newControllerLayersBytes.Length % 256), (byte)(newControllerLayersBytes.Length / 256) });
            macro.Add(newControllerLayersBytes);

            // A fixed short wait placed just before the jump back to the loop start.
            byte[] wait = new byte[] { 20, 2, 0 };
            macro.Add(wait);

            // The total byte size of everything added so far. The jump's own three bytes are not
            // included yet.
            int totalSize = XBUtils.GetListRangeElementsTotalSize(ref macro, 0, macro.Count);
            // The offset is measured from the end of the three-byte jump back to loopStart, so it
            // is negative. For a 500-byte total: 21 - 503 = -482.
            int jumpOffset = loopStart - (totalSize + 3);
            // The offset is stored as a 16-bit two's-complement value. For -482 the low byte is 30
            // and the high byte is 254.
            byte jumpLow = (byte)(jumpOffset & 255);
            byte jumpHigh = (byte)((jumpOffset >> 8) & 255);
            byte[] jumpToLoopStart = new byte[] { 6, jumpLow, jumpHigh };
            macro.Add(jumpToLoopStart);

            // All blocks are joined in list order. Every embedded length and the jump offset
            // assume exactly this order.
            byte[] pressMacro = macro.SelectMany(x => x).ToArray();
            if (pressMacro.Length != 0)
            {
                // The release macro is a single default byte; only the press macro carries the
                // loop.
                byte[] releaseMacro = new byte[1];
                // Registered for mode 0 with virtual button 0 and flags 0, with the boolean
                // argument set to true. The source trace is the literal "skip" rather than a
                // gamepad description.
                if (!AddCustomMacrosToList(ref controllerProfile, ref macroCounter, 0, ref pressMacro, ref releaseMacro, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError, 0, 0, 0, 0, 0, 0, 0, 0, 202, 0, 0, 0u, true, "skip"))
                {
                    Tracer.TraceWrite("CompileLayerManager: TotalMacroSizeError!", false);
                    return false;
                }
                return true;
            }
            // Reached only if the joined press macro has no bytes. The caller sees the same false
            // as for a size error.
            return false;
        }

        /// <summary>
        /// Returns one length-prefixed block for a layer. The block holds one record per occupied
        /// slot: a slot mask followed by that slot's remap bytes from remap[slot, layer]. Shift and
        /// toggle command records are added when broadcast is requested.
        /// </summary>
        private static byte[] ProcessNewLayer(ref JALRALIA_KERNEL_REMAP[,] remap, ref REWASD_CONTROLLER_PROFILE controllerProfile, LocalVar currentLayer, int layer, bool compileSlotAndModeBroadcast)
        {
            RewasdHiddenServiceCommand rewasdHiddenServiceCommand;
            List<byte[]> result = new List<byte[]>();
            // For layer 0 both the shift and toggle commands stay Shift0Activated, and no toggle
            // lookup is made.
            RewasdHiddenServiceCommand rewasdHiddenServiceCommandToggle = RewasdHiddenServiceCommand.Shift0Activated;
            if (layer == 0)
            {
                rewasdHiddenServiceCommand = RewasdHiddenServiceCommand.Shift0Activated;
            }
            else
            {
                // For layers above 0 the layer number itself is cast to the shift command value.
                rewasdHiddenServiceCommand = (RewasdHiddenServiceCommand)layer;
                // The toggle command value is offset from 30, so layer 1 maps to 30 and layer 2
                // maps to 31.
                rewasdHiddenServiceCommandToggle = (RewasdHiddenServiceCommand)(30 + layer - 1);
            }

            // The first three bytes hold the layer-variable id and the layer number, each cast to
            // a byte. The last two bytes are placeholders for the body length, patched further
            // down.
            byte[] layerCheck = new byte[] { 204, (byte)currentLayer, (byte)layer, 3, 0, 6, 0, 0 };
            List<byte[]> layerBody = new List<byte[]>();
            // Walks every slot, with the same occupied test as CompileLayerManager, so both
            // methods agree on which slots exist.
            for (int slot = 0; slot < controllerProfile.Id.Length; slot++)
            {
                if (controllerProfile.Id[slot] != 0ul && controllerProfile.Type[slot] != 0u)
                {
                    // A three-byte record with the slot bit low byte first, followed by that
                    // slot's remap bytes. The controller type is derived from the slot's stored
                    // type and id.
                    layerBody.Add(new byte[] { 236, (byte)((1 << slot) % 256), (byte)((1 << slot) / 256) });
                    layerBody.Add(remap[slot, layer].GetBytes(ControllerTypeExtensions.ConvertPhysicalTypeToEnum(ControllerTypeEnum.Unknown, controllerProfile.Type[slot], controllerProfile.Id[slot])));
                }
            }

            // Broadcast commands are looked up by hidden-service value in
            // REWASD_USER_COMMAND_TABLE; the first matching entry wins.
            if (compileSlotAndModeBroadcast)
            {
                BaseRewasdUserCommand shiftCommand = BaseRewasdUserCommand.REWASD_USER_COMMAND_TABLE.FirstOrDefault(x => x is BaseServiceHiddenCommand hiddenCommand && hiddenCommand.RewasdHiddenServiceCommand == rewasdHiddenServiceCommand);
                BaseRewasdUserCommand toggleCommand = null;
                if (shiftCommand != null)
                {
                    int shiftCommandId = shiftCommand.CommandId;
                    // A toggle lookup happens only for layers above 0 whose toggle value is
                    // non-zero.
                    if (layer > 0 && (int)rewasdHiddenServiceCommandToggle != 0)
                        toggleCommand = BaseRewasdUserCommand.REWASD_USER_COMMAND_TABLE.FirstOrDefault(x => x is BaseServiceHiddenCommand hiddenCommand && hiddenCommand.RewasdHiddenServiceCommand == rewasdHiddenServiceCommandToggle);

                    // When a toggle command exists, a conditional record picks between the shift
                    // id and the toggle id, each stored low byte first.
                    if (toggleCommand != null)
                    {
                        int toggleCommandId = toggleCommand.CommandId;
                        layerBody.Add(new byte[] { 208, 45, (byte)layer, 6, 0, 210, (byte)(shiftCommandId % 256), (byte)(shiftCommandId / 256), 6, 3, 0, 210, (byte)(toggleCommandId % 256), (byte)(toggleCommandId / 256) });
                    }
                    else
                    {
                        // Without a toggle command, only the shift command id is emitted.
                        layerBody.Add(new byte[] { 210, (byte)(shiftCommandId % 256), (byte)(shiftCommandId / 256) });
                    }
                }
                else
                {
                    // A missing shift command only produces a trace message. The layer block is
                    // still returned, but without broadcast records.
                    Tracer.TraceWrite($"ShiftToMode: can't get ServiceHiddenCommand from REWASD_USER_COMMAND_TABLE! Layer {layer}", false);
                }
            }

            // The body is flattened to measure its length, which goes into the two placeholder
            // bytes at the end of layerCheck.
            byte[] layerBodyBytes = layerBody.SelectMany(x => x).ToArray();
            layerCheck[layerCheck.Length - 2] = (byte)(layerBodyBytes.Length % 256);
            layerCheck[layerCheck.Length - 1] = (byte)(layerBodyBytes.Length / 256);
            result.Add(layerCheck);
            result.Add(layerBodyBytes);
            return result.SelectMany(x => x).ToArray();
        }

        #region слотовый и модификаторный бродкаст

        /// <summary>
        /// Builds a five-byte check record for one mode bit. The size bytes are left at zero.
        /// </summary>
        public static byte[] CompileProfileModeCheck(byte modeBitIndex)
        {
            // Only bit indexes 0 to 19 are accepted. Larger values return null, so callers must
            // handle a null result.
            if (modeBitIndex > 19)
                return null;

            return new byte[]
            {
                208,                                                     // @00: 208   - command
                1,                                                       // @01: 1     - var
                modeBitIndex,                                            // @02: X     - value
                0, 0                                                     // @03: 0 0   - size
            };
        }

        #endregion
    }
}
