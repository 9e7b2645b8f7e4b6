/*
 * Compiles a profile's radial menu into byte macros in two stages that share one list of
 * RadialMenuSectorInfo entries. The outer CompileRadialMenuSectorMappings walks the main-menu
 * sectors and their submenus. For each sector that carries a virtual mapping, the inner overload
 * reserves a virtual analog button, records the sector in the list and compiles the sector's
 * activators into their own macro. CompileRadialMenuApplyManager then reads the finished list and
 * emits one master macro. That macro holds per-sector blocks keyed by each recorded button index
 * and three backward jumps, and it is registered on layer 0. The list must therefore be filled
 * before the apply manager runs.
 */
using JalraLia.NET.Common.Utils;
using BelsaZo;
using reWASDCommon.Infrastructure.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.KeyBindingsModel.OverlayMenu;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtilModel;

namespace reWASDCommon.MacroCompilers
{
    public static partial class MacroCompiler
    {
        #region Radial Menu

        /// <summary>
        /// Builds the master macro from radialMenuSectorInfoList and registers it through
        /// AddCustomMacrosToList. The byte stream is assembled as a list of small arrays, so sizes
        /// can be measured between appends. The order is: header, main block, jump, sector block,
        /// jump, per-sector impulse blocks, and a closing jump. Returns false when registration
        /// fails.
        /// </summary>
        private static bool CompileRadialMenuApplyManager(ref REWASD_CONTROLLER_PROFILE controllerProfile,
                                                          ConfigData configData,
                                                          ref List<RadialMenuSectorInfo> radialMenuSectorInfoList,
                                                          ref uint macroCounter,
                                                          ref uint totalMacroSizeError,
                                                          ref List<byte[]> slotMacroList,
                                                          ref uint currentMacroIndex)
        {
            // Read from the same source the sector mappings use as their layer index, so the layer
            // number written into the main block matches the layer the sector macros were compiled
            // for. It is truncated to one byte when written.
            int shiftModificatorsNum = configData.GetRadialMenuBaseXbBindingCollection().ShiftModificatorNum;
            List<byte[]> radialMenuMasterBytes = new();
            byte[] radialMenuMasterHeader      = { 0xFF };
            radialMenuMasterBytes.Add(radialMenuMasterHeader);
            // Taken while the list holds only the one-byte header, so it is 1. Every backward jump
            // below is measured to this position, the first byte after the header.
            int MACRO_SIZE_TOTAL = radialMenuMasterBytes.SelectMany(x => x)
                                                        .ToArray()
                                                        .Length;

            // Starts with a 3-byte prefix and receives one 12-byte block per sector, so its length
            // is 3 + 12·n. For example, two sectors give 27 bytes.
            List<byte[]> radialMenuMainListBottleneckBytes = new()
            {
                new byte[] { 0xCF,
                             0x2E,
                             0x00 }
            };

            // Receives the same per-sector arrays without the prefix, so its length is 12·n.
            List<byte[]> radialMenuSectorListBytes = new();

            foreach (var radialMenuSectorInfo in radialMenuSectorInfoList)
            {
                // Twelve bytes per sector, with the virtual button index written twice in
                // little-endian order: low byte via % 256, high byte via / 256. For example, index
                // 300 becomes 0x2C, 0x01. The same array instance is added to both lists.
                byte[] radialMenuSectorInfoBytes =
                {
                    0x1F,
                    0x00,
                    0x00,
                    (byte)(radialMenuSectorInfo.VirtualGlobalButton.VirtualGlobalButtonIndex % 256),
                    (byte)(radialMenuSectorInfo.VirtualGlobalButton.VirtualGlobalButtonIndex / 256),
                    0x05,
                    0x00,
                    0x5B,
                    0x00,
                    0x00,
                    (byte)(radialMenuSectorInfo.VirtualGlobalButton.VirtualGlobalButtonIndex % 256),
                    (byte)(radialMenuSectorInfo.VirtualGlobalButton.VirtualGlobalButtonIndex / 256)
                };

                // Every sector in the list is added here and below, with no index filtering. Only
                // the impulse loop further down skips out-of-range sectors.
                radialMenuMainListBottleneckBytes.Add(radialMenuSectorInfoBytes);
                radialMenuSectorListBytes        .Add(radialMenuSectorInfoBytes);
            }

            byte[] radialMenuMainListBottleneckMacroBytes = radialMenuMainListBottleneckBytes.SelectMany(x => x).ToArray();
            byte[] radialMenuSectorListMacroBytes         = radialMenuSectorListBytes       .SelectMany(x => x).ToArray();

            // The two-byte length field is the bottleneck length plus 6, which is exactly the
            // bytes that follow this block up to the end of the next 6-byte jump block. With two
            // sectors: 27 + 6 = 33, written as 0x21, 0x00.
            radialMenuMasterBytes.Add(new byte[] { 0xD1,
                                                   0x01,
                                                   (byte)shiftModificatorsNum,
                                                   0x03,
                                                   0x00,
                                                   0x06,
                                                   (byte)((radialMenuMainListBottleneckMacroBytes.Length + 6) % 256),
                                                   (byte)((radialMenuMainListBottleneckMacroBytes.Length + 6) / 256) });

            radialMenuMasterBytes.Add(radialMenuMainListBottleneckMacroBytes);

            // Measured after the bottleneck bytes are appended. The current total plus the 6 bytes
            // of the jump block gives the position just past that block. Subtracting it from 1
            // yields a negative distance back to the byte after the header. With two sectors: 1 +
            // 8 + 27 = 36, and 1 − (36 + 6) = −41.
            int jumpPos = MACRO_SIZE_TOTAL -
                          (XBUtils.GetListRangeElementsTotalSize(ref radialMenuMasterBytes,
                                                                 0,
                                                                 radialMenuMasterBytes.Count) + 6);

            // Shifting and masking keep the low 16 bits of the two's-complement value, so −41 is
            // written as 0xD7, 0xFF.
            radialMenuMasterBytes.Add(new byte[] { 0x14,
                                                   0x02,
                                                   0x00,
                                                   0x06,
                                                   (byte)(jumpPos & 0xff),
                                                   (byte)((jumpPos >> 8) & 0xff) });

            // Same layout as the main block, with 0x2E in the second byte and 0x00 in the third.
            // Its length field again covers the sector list plus the 6-byte jump that follows.
            radialMenuMasterBytes.Add(new byte[] { 0xD1,
                                                   0x2E,
                                                   0x00,
                                                   0x03,
                                                   0x00,
                                                   0x06,
                                                   (byte)((radialMenuSectorListMacroBytes.Length + 6) % 256),
                                                   (byte)((radialMenuSectorListMacroBytes.Length + 6) / 256) });

            // With n sectors this appends 12·n bytes. After it, the list totals 1 + 8 + (3 + 12·n)
            // + 6 + 8 + 12·n bytes.
            radialMenuMasterBytes.Add(radialMenuSectorListMacroBytes);

            // Recomputed because the list has grown since the first jump. Continuing the
            // two-sector example: 42 + 8 + 24 = 74, so the offset is 1 − 80 = −79, written as
            // 0xB1, 0xFF.
            int jumpPos1 = MACRO_SIZE_TOTAL -
                           (XBUtils.GetListRangeElementsTotalSize(ref radialMenuMasterBytes,
                                                                  0,
                                                                  radialMenuMasterBytes.Count) + 6);

            radialMenuMasterBytes.Add(new byte[] { 0x14,
                                                   0x02,
                                                   0x00,
                                                   0x06,
                                                   (byte)(jumpPos1 & 0xff),
                                                   (byte)((jumpPos1 >> 8) & 0xff) });

            // Emits an impulse block only for sectors whose main index is not NONE_PRESSED and
            // whose main and sub indices are below their quantity limits. Other sectors keep their
            // blocks in the two lists above but get no impulse block.
            foreach (var radialMenuSectorInfo in radialMenuSectorInfoList)
            {
                if (radialMenuSectorInfo.MainMenuSectorIndex != (int)RadialMenuRailIndexEnum.NONE_PRESSED &&
                    radialMenuSectorInfo.MainMenuSectorIndex < (int)RadialMenuSectorQuantityEnum.MAIN_MENU_SECTORS_QUANTITY &&
                    radialMenuSectorInfo.SubMenuSectorIndex < (int)RadialMenuSectorQuantityEnum.SUB_MENU_SECTORS_QUANTITY)
                {
                    // A sector without a sub-sector is tracked in register 16 with its main index
                    // as the value. A sub-sector uses one register per main sector, starting at
                    // 17. For example, main 2 and sub 3 give register 17 + 2 with value 3, and
                    // main 2 alone gives register 16 with value 2.
                    GlobalVar radialMenuRailGlobalVar = radialMenuSectorInfo.SubMenuSectorIndex == (int)RadialMenuRailIndexEnum.NONE_PRESSED
                        ? GlobalVar.MACRO_TMP_REGISTER_16
                        : GlobalVar.MACRO_TMP_REGISTER_17 + radialMenuSectorInfo.MainMenuSectorIndex;

                    int indexValue = radialMenuSectorInfo.SubMenuSectorIndex == (int)RadialMenuRailIndexEnum.NONE_PRESSED
                        ? radialMenuSectorInfo.MainMenuSectorIndex
                        : radialMenuSectorInfo.SubMenuSectorIndex;

                    // 32 bytes: a 5-byte prefix holding the register and value, a 12-byte run
                    // identical to the sector block above, a 3-byte run, and a second 12-byte run
                    // using 0x1E/0x5A where the first uses 0x1F/0x5B. The button index appears
                    // four times in little-endian order.
                    byte[] radialMenuSectorInfoImpulseMacroBytes =
                    {
                        0xD0,
                        (byte)radialMenuRailGlobalVar,
                        (byte)indexValue,
                        0x0F,
                        0x00,
                        0x1F,
                        0x00,
                        0x00,
                        (byte)(radialMenuSectorInfo.VirtualGlobalButton.VirtualGlobalButtonIndex % 256),
                        (byte)(radialMenuSectorInfo.VirtualGlobalButton.VirtualGlobalButtonIndex / 256),
                        0x05,
                        0x00,
                        0x5B,
                        0x00,
                        0x00,
                        (byte)(radialMenuSectorInfo.VirtualGlobalButton.VirtualGlobalButtonIndex % 256),
                        (byte)(radialMenuSectorInfo.VirtualGlobalButton.VirtualGlobalButtonIndex / 256),
                        0x06,
                        0x0C,
                        0x00,
                        0x1E,
                        0x00,
                        0x00,
                        (byte)(radialMenuSectorInfo.VirtualGlobalButton.VirtualGlobalButtonIndex % 256),
                        (byte)(radialMenuSectorInfo.VirtualGlobalButton.VirtualGlobalButtonIndex / 256),
                        0x05,
                        0x00,
                        0x5A,
                        0x00,
                        0x00,
                        (byte)(radialMenuSectorInfo.VirtualGlobalButton.VirtualGlobalButtonIndex % 256),
                        (byte)(radialMenuSectorInfo.VirtualGlobalButton.VirtualGlobalButtonIndex / 256)
                    };

                    radialMenuMasterBytes.Add(radialMenuSectorInfoImpulseMacroBytes);
                }
            }

            // The closing block is split in two, so its offset can be measured after these 3 bytes
            // are already counted.
            radialMenuMasterBytes.Add(new byte[]
            {
                0x14,
                0x02,
                0x00
            });

            int radialMenuMasterBytesLength = XBUtils.GetListRangeElementsTotalSize(ref radialMenuMasterBytes,
                                                                                    0,
                                                                                    radialMenuMasterBytes.Count);

            // The measured length includes the 3 bytes just appended; adding 3 for the operand
            // block gives the end of the stream. With two sectors that both pass the filter: 80 +
            // 64 + 3 = 147, and 1 − 150 = −149, written as 0x6B, 0xFF.
            int jumpPos2 = MACRO_SIZE_TOTAL - (radialMenuMasterBytesLength + 3);

            byte jumpPosByte2    = (byte)(jumpPos2 & 0xff);
            byte jumpPosByteMsc2 = (byte)((jumpPos2 >> 8) & 0xff);

            byte[] jumpPosBlock = new byte[]
            {
                0x06,
                jumpPosByte2,
                jumpPosByteMsc2
            };

            radialMenuMasterBytes.Add(jumpPosBlock);

            // Flattens all blocks in order into the single array passed to the macro registration.
            byte[] radialMenuMasterMacroBytes = radialMenuMasterBytes.SelectMany(x => x).ToArray();

            if (radialMenuMasterMacroBytes.Length != 0)
            {
                byte[] radialMenuMainListNormalizationMacroBytes = new byte[1];
                // Registers the master macro on layer 0 with no activator condition, no activators
                // mask and the MSK_DFT_NONE mask feature. The ref counters and the slot list are
                // updated by the callee.
                if (!AddCustomMacrosToList(ref controllerProfile,
                                          ref macroCounter,
                                          0,
                                          ref radialMenuMasterMacroBytes,
                                          ref radialMenuMainListNormalizationMacroBytes,
                                          ref slotMacroList,
                                          ref currentMacroIndex,
                                          ref totalMacroSizeError,
                                          0, //iBindingLayerIndex
                                          0,
                                          0,
                                          0,
                                          0,
                                          0,
                                          0,
                                          0, //bActivatorsListMask
                                          (ushort)ActivatorCondition.CONDITION_NONE,//activatorCondition
                                          0,
                                          0,
                                          (uint)BANKEDMASKDATAFEATURE.MSK_DFT_NONE,
                                          true,
                                          "skip"))
                {
                    // A failure is traced and reported as false, so the caller can stop compiling
                    // the profile.
                    Tracer.TraceWrite("CompileLayerManager: TotalMacroSizeError!");
                    return false;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Walks every main-menu sector and, where a virtual mapping exists, compiles it through
        /// the inner overload. Each compiled sector is appended to radialMenuSectorInfoList, which
        /// CompileRadialMenuApplyManager later turns into its blocks. The first failure aborts with
        /// false. Entries appended before the failure stay in the list.
        /// </summary>
        private static bool CompileRadialMenuSectorMappings(ref List<RadialMenuSectorInfo> radialMenuSectorInfoList,
                                                            ref REWASD_CONTROLLER_PROFILE controllerProfile,
                                                            ConfigData configData,
                                                            ref uint currentVirtualGlobalButtonIndex,
                                                            ref VirtualGlobalButtons virtualGlobalButtons,
                                                            ref uint macroCounter,
                                                            ref bool needMacroFeature,
                                                            ref bool needRapidFireFeature,
                                                            ref bool needAdvancedMappingFeature,
                                                            ref bool needRadialMenuFeature,
                                                            ref uint totalMacroSizeError,
                                                            ref List<byte[]> slotMacroList,
                                                            ref uint currentMacroIndex,
                                                            ref bool isCheatsExist,
                                                            LicenseData licenseData,
                                                            Performance performance,
                                                            string traceWriteTag)
        {
            // Used as the mode index for every sector compiled below, so all radial menu sector
            // macros go into the same shift layer.
            int shiftModificatorsKeyNum = configData.GetRadialMenuBaseXbBindingCollection().ShiftModificatorNum;

            // i and menuSectorIndex advance together and are always equal; menuSectorIndex is what
            // is passed on as the main sector index.
            for (int i = 0, menuSectorIndex = 0; i < configData.OverlayMenu.Menu.Sectors.Count; i++, menuSectorIndex++)
            {
                // When a submenu with any virtual mapping exists, only its sub-sectors are
                // compiled, and the continue below skips the main sector's own mapping. A submenu
                // with no virtual mapping falls through to the main-sector check.
                if (configData.OverlayMenu.Menu.Sectors[i].IsSubmenuPresent() &&
                    configData.OverlayMenu.Menu.Sectors[i].Submenu.IsAnySectorVirtualMappingPresent())
                {
                    for (int j = 0, subSectorIndex = 0; j < configData.OverlayMenu.Menu.Sectors[i].Submenu.Sectors.Count; j++, subSectorIndex++)
                    {
                        // A sub-sector with a null binding is treated as having no virtual mapping
                        // and is skipped.
                        if (configData.OverlayMenu.Menu.Sectors[i].Submenu.Sectors[j].XBBinding
                                     ?.IsAnyActivatorVirtualMappingPresent ?? false)
                        {
                            // Sub-sectors are compiled against the main layer's binding collection
                            // (configData[0]) for repeat rates, mouse settings and deflections,
                            // while the layer index is the shift modifier count.
                            if (!CompileRadialMenuSectorMappings(menuSectorIndex,
                                                                 subSectorIndex,
                                                                 configData.LayersCount,
                                                                 ref radialMenuSectorInfoList,
                                                                 configData.OverlayMenu.Menu.Sectors[i].Submenu.Sectors[j],
                                                                 ref controllerProfile,
                                                                 configData[0].MainXBBindingCollection,
                                                                 ref currentVirtualGlobalButtonIndex,
                                                                 ref virtualGlobalButtons,
                                                                 ref macroCounter,
                                                                 shiftModificatorsKeyNum,
                                                                 ref needMacroFeature,
                                                                 ref needRapidFireFeature,
                                                                 ref needAdvancedMappingFeature,
                                                                 ref needRadialMenuFeature,
                                                                 ref totalMacroSizeError,
                                                                 ref slotMacroList,
                                                                 ref currentMacroIndex,
                                                                 ref isCheatsExist,
                                                                 licenseData,
                                                                 performance,
                                                                 traceWriteTag))
                            {
                                Tracer.TraceWrite("CompileRadialMenuSectorMappings: CompileRadialMenuSectorMappings failed");
                                return false;
                            }
                        }
                    }

                    continue;
                }

                // A sector without a submenu is passed with −1 as its sub-sector index. The &&
                // short-circuits, so the inner method runs only when the sector has a virtual
                // mapping.
                if (configData.OverlayMenu.Menu.Sectors[i].IsVirtualMappingPresent() &&
                    !CompileRadialMenuSectorMappings(menuSectorIndex,
                                                     -1,
                                                     configData.LayersCount,
                                                     ref radialMenuSectorInfoList,
                                                     configData.OverlayMenu.Menu.Sectors[i],
                                                     ref controllerProfile,
                                                     configData[0].MainXBBindingCollection,
                                                     ref currentVirtualGlobalButtonIndex,
                                                     ref virtualGlobalButtons,
                                                     ref macroCounter,
                                                     shiftModificatorsKeyNum,
                                                     ref needMacroFeature,
                                                     ref needRapidFireFeature,
                                                     ref needAdvancedMappingFeature,
                                                     ref needRadialMenuFeature,
                                                     ref totalMacroSizeError,
                                                     ref slotMacroList,
                                                     ref currentMacroIndex,
                                                     ref isCheatsExist,
                                                     licenseData,
                                                     performance,
                                                     traceWriteTag))
                {
                    Tracer.TraceWrite("CompileRadialMenuSectorMappings: CompileRadialMenuSectorMappings failed");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Compiles RadialMenuSectorInfo element.
        /// Compilation of the main menu sector and the submenu sector.        
        /// </summary>
        /// <param name="mainMenuSectorIndex">      Sector number of the main radial menu `cross`</param>
        /// <param name="subMenuSectorIndex">       Sector number of the submenu radial menu `cross`</param>
        /// <param name="layerTotal">               Number of available layers</param>
        /// <param name="radialMenuSectorInfoList"> List containing all RadialMenu sector mappings for binding apply</param>
        /// <param name="sectorItem">               Binding</param>
        /// <param name="controllerProfile">        Controller params</param>
        /// <param name="bindingCollection">        Main binding collection</param>
        /// <param name="currentVirtualGlobalButtonIndex">  Number of virtual buttons for mapping macro</param>
        /// <param name="virtualGlobalButtons">     Collection of virtual buttons</param>
        /// <param name="macroCounter">             Counter for the number of macros</param>
        /// <param name="modeIndex">                Layer number</param>
        /// <param name="needMacroFeature">         Check the macro</param>
        /// <param name="needRapidFireFeature">     Check the RapidFire</param>
        /// <param name="needAdvancedMappingFeature">   Check the AdvancedShortcut</param>
        /// <param name="needRadialMenuFeature">        Check the RadialMenu</param>
        /// <param name="totalMacroSizeError">          Counter for macro size error</param>
        /// <param name="slotMacroList">            List of macroses</param>
        /// <param name="currentMacroIndex">        Index of the current macro</param>
        /// <param name="isCheatsExist">            Check the cheat</param>
        /// <param name="licenseData">              License information</param>
        /// <param name="performance">              Performance type</param>
        /// <param name="traceWriteTag">            Need in case of an error during compilation. Contains information about the compiler stage</param>
        private static bool CompileRadialMenuSectorMappings(int mainMenuSectorIndex,
                                                            int subMenuSectorIndex,
                                                            int layerTotal,
                                                            ref List<RadialMenuSectorInfo> radialMenuSectorInfoList,
                                                            SectorItem sectorItem,
                                                            ref REWASD_CONTROLLER_PROFILE controllerProfile,
                                                            MainXBBindingCollection bindingCollection,
                                                            ref uint currentVirtualGlobalButtonIndex,
                                                            ref VirtualGlobalButtons virtualGlobalButtons,
                                                            ref uint macroCounter,
                                                            int modeIndex,
                                                            ref bool needMacroFeature,
                                                            ref bool needRapidFireFeature,
                                                            ref bool needAdvancedMappingFeature,
                                                            ref bool needRadialMenuFeature,
                                                            ref uint totalMacroSizeError,
                                                            ref List<byte[]> slotMacroList,
                                                            ref uint currentMacroIndex,
                                                            ref bool isCheatsExist,
                                                            LicenseData licenseData,
                                                            Performance performance,
                                                            string traceWriteTag)
        {
            // Each main sector owns a stride of 8 enum values, and a sub-sector adds its own
            // index. For example, main 2 alone gives IMITATION_RADIAL_MENU_N + 16, and main 2 with
            // sub 3 gives + 19.
            VirtualGlobalAnalogButtonEnum virtualGlobalButtonIndex = VirtualGlobalAnalogButtonEnum.IMITATION_RADIAL_MENU_N + (mainMenuSectorIndex * 8);
            if (subMenuSectorIndex != (int)RadialMenuRailIndexEnum.NONE_PRESSED)
            {
                virtualGlobalButtonIndex += subMenuSectorIndex;
            }

            // Reserves or looks up an analog virtual button for this enum value in the given mode.
            // currentVirtualGlobalButtonIndex is passed by ref, so the shared counter is advanced
            // by the callee.
            VirtualGlobalAnalogButton virtualGlobalButton = virtualGlobalButtons.GetVirtualGlobalButton(
                ref currentVirtualGlobalButtonIndex,
                (ushort)VirtualGlobalButtonEnum.ANALOG,
                virtualGlobalButtonIndex,
                (byte)modeIndex,
                true);

            RadialMenuSectorInfo radialMenuSectorInfo = new RadialMenuSectorInfo(mainMenuSectorIndex,
                                                                                 subMenuSectorIndex,
                                                                                 sectorItem,
                                                                                 virtualGlobalButton);

            // Recorded before any compilation, so the sector is emitted by the apply manager even
            // when its activators yield no macro or the steps below fail.
            radialMenuSectorInfoList.Add(radialMenuSectorInfo);

            // This only ever raises the flag. A flag already set by an earlier sector is never
            // cleared here.
            if (sectorItem.XBBinding.IsAnyMacroSequenceNeedLicence && !licenseData.IsMacroFeatureUnlocked)
            {
                needMacroFeature = true;
            }

            // Controller types derived from the profile's physical type and id; CompileActivators
            // receives the list by ref.
            List<ControllerTypeEnum> supportedControllers = ControllerTypeExtensions
                .ConvertPhysicalTypesToEnums(ControllerTypeEnum.Unknown, controllerProfile.Type, controllerProfile.Id).ToList();

            // These collections are fresh per sector and are filled by CompileActivators through
            // their ref parameters.
            List<int> virtualKeysSequence = new();

            KeyboardData keyboardData = new(bindingCollection.VirtualKeyboardRepeatRate,
                                            bindingCollection.VirtualKeyboardRepeatValue);

            MouseData mouseData = new(bindingCollection.MouseSensitivity,
                                      bindingCollection.MouseDeflection,
                                      bindingCollection.MouseAcceleration,
                                      bindingCollection.WheelDeflection);

            List<MaskItemConditionCompiler> maskItemConditionList = new();

            string traceWriteTagIn  = "";
            string traceWriteTagIn2 = "";
            // Trace prefixes are built only when a tag was supplied. For main 1, sub 2 in shift
            // layer 3, the prefix reads "Shift 3" followed by the sub-sector source text, and the
            // source part alone is reused for the macro trace.
            if (!string.IsNullOrEmpty(traceWriteTag))
            {
                string mapper = modeIndex == 0 ? "Main" : $"Shift {modeIndex}";
                traceWriteTagIn  = $"    Activator                         [{mapper}   ]  ";
                traceWriteTagIn2 = subMenuSectorIndex != (int)RadialMenuRailIndexEnum.NONE_PRESSED
                    ? $"Source    -> RadialMenuSector [main sector index: {mainMenuSectorIndex}, sub-sector index: {subMenuSectorIndex}] "
                    : $"Source    -> RadialMenuSector [main sector index: {mainMenuSectorIndex}] ";
                traceWriteTagIn += traceWriteTagIn2;
            }

            // Maximum deflections are generated from the layer count and the given binding
            // collection for use by activator compilation.
            MaxDeflectionData maxDeflectionData = VirtualGamepadGenerateMaxDeflections(layerTotal, bindingCollection);

            // Both conditions must hold before a macro is added. A failed activator compile or
            // empty press bytes leave the method returning true with the sector recorded but no
            // macro.
            if (sectorItem.XBBinding.MacroCompilerButtonBinding.CompileActivators(ref controllerProfile,
                                                                                   ref maskItemConditionList,
                                                                                   ref supportedControllers,
                                                                                   ref virtualKeysSequence,
                                                                                   false,
                                                                                   false,
                                                                                   false,
                                                                                   ref isCheatsExist,
                                                                                   licenseData,
                                                                                   mouseData,
                                                                                   keyboardData,
                                                                                   maxDeflectionData,
                                                                                   bindingCollection.VirtualDeviceSettings,
                                                                                   ref needMacroFeature,
                                                                                   ref needRapidFireFeature,
                                                                                   ref needAdvancedMappingFeature,
                                                                                   ref needRadialMenuFeature,
                                                                                   false, //isShortcutParse
                                                                                   performance,
                                                                                   false,
                                                                                   false,
                                                                                   false,
                                                                                   0,
                                                                                   traceWriteTag,
                                                                                   traceWriteTagIn) &&
                sectorItem.XBBinding.MacroCompilerButtonBinding.IsCompiledPressMacroBytesNotNull)
            {
                // At 2048 macros the sector cannot be added, and the whole compilation fails with
                // a trace.
                if (macroCounter < 2048)
                {
                    // A null or invalid virtual button skips macro creation silently, and the
                    // method still returns true.
                    if (virtualGlobalButton?.IsValid() == true)
                    {
                        // The macro is tied to one virtual button, stored as its index plus one in
                        // the first of four slots. For example, index 5 is stored as 6, and the
                        // other three slots stay zero, as do all four analog strengths.
                        ushort indexPlus1 = (ushort)(virtualGlobalButton.VirtualGlobalButtonIndex + 1);

                        ushort[] virtGlobalButtonsIndexes =
                        {
                            indexPlus1,
                            0x0000,
                            0x0000,
                            0x0000
                        };

                        ushort[] virtGlobalAnalogButtonsStrengths =
                        {
                            0x0000,
                            0x0000,
                            0x0000,
                            0x0000
                        };

                        // Bindings with no feature flags fall back to 0x20; otherwise their own
                        // flags are passed through.
                        uint featureFlags = sectorItem.XBBinding.FeatureFlags == 0 ? 0x20 : sectorItem.XBBinding.FeatureFlags;

                        // Copied into a local because a property cannot be passed by ref.
                        var sectorBinding = sectorItem.XBBinding;
                        if (!AddMacrosToList(ref controllerProfile,
                                             ref macroCounter,
                                             modeIndex,
                                             ref sectorBinding,
                                             ref slotMacroList,
                                             ref currentMacroIndex,
                                             ref totalMacroSizeError,
                                             virtGlobalButtonsIndexes,
                                             virtGlobalAnalogButtonsStrengths,
                                             (ushort)ActivatorCondition.CONDITION_NONE,
                                             0,
                                             0,
                                             featureFlags,
                                             false,
                                             false,
                                             false,
                                             false,
                                             false,
                                             traceWriteTagIn2 + "(Activator)"))
                        {
                            // Reported as false so the outer loop stops at this sector.
                            Tracer.TraceWrite("CompileRadialMenuSectorMappings: TotalMacroSizeError!");
                            return false;
                        }
                    }
                }
                else
                {
                    Tracer.TraceWrite("CompileRadialMenuSectorMappings: macro counter >= REWASD_MAX_MACROS");
                    return false;
                }
            }

            // Success also covers the cases where no macro was added because compilation produced
            // nothing or the button was not valid.
            return true;
        }
        #endregion
    }
}
