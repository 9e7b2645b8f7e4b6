/*
 * Builds the slot manager profile inside a REWASD_CONTROLLER_PROFILE_EX and writes its macro
 * table. It fills the controller infos and places two common virtual-button routines at the top of
 * the table. It then collects byte macros in a fixed order: the digital button bitmask, one shared
 * macro for Mode 150 buttons, overlay hotkeys, slot hotkeys and Elite slot switches. Every helper
 * shares, by ref, the virtual button index, macro counter, current macro index, size error total
 * and slotMacroList, which is copied into the table once at the end. Null inputs, a failed
 * bitmask, shared macro or button init, too many virtual buttons or an oversized table return
 * false; the other steps only trace their failures.
 */
using JalraLia.NET.Common.Utils;
using BelsaZo;
using reWASDCommon.Infrastructure.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using XBEliteWPF.DataModels;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.KeyBindingsModel.Mask;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Infrastructure.XBEliteService;
using XBEliteWPF.Services.Interfaces;
using XBEliteWPF.Utils;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtilModel;


namespace reWASDCommon.MacroCompilers;


public static partial class MacroCompiler
{
	public static bool CompileSlotManagerProfile(
		ref REWASD_CONTROLLER_PROFILE_EX controllerProfileEx,
		LicenseData licenseData,
		XBEliteWPF.DataModels.ControllerProfileInfo.ControllerProfileInfoCollection[] controllerInfos,
		List<Tuple<ulong, uint>> duplicateGamepadCollection,
		SlotsHotkeyCollection hotkeyCollection,
		Dictionary<string, List<AssociatedControllerButton>> gamepadOverlayAssociatedButtonCollectionDict,
		Dictionary<string, List<AssociatedControllerButton>> mappingOverlayAssociatedButtonCollectionDict,
		Dictionary<string, List<AssociatedControllerButton>> mappingDescriptionsOverlayAssociatedButtonCollectionDict,
		IUserSettingsService userSettingsService,
		List<REWASD_CONTROLLER_INFO> fullControllersList = null,
		List<Tuple<ulong, SimpleDeviceInfo>> simpleDeviceInfoList = null)
	{
		// Numbering starts at 1, and every later step allocates from this one counter through ref,
		// so indices stay unique across the whole profile.
		uint virtualGlobalButtonIndex = 1u;
		// MaxRewasdMacroTableSize is static and is lowered further down, so it is reset here;
		// otherwise each call would start from the previous call's reduced limit.
		MaxRewasdMacroTableSize = MaxRewasdMacroTableSizeInitial;
		uint macroCounter = 0u;
		List<byte[]> slotMacroList = new List<byte[]>();
		// Macros are assembled in slotMacroList and only copied into the table at MacroStartIndex
		// at the end; this index tracks where the next one will land.
		uint currentMacroIndex = MacroStartIndex;
		uint totalMacroSizeError = 0u;
		// ServiceProfileIds is indexed 0 to 3 when slot hotkeys are compiled, so a null array is
		// rejected before anything is written.
		if (controllerProfileEx.ServiceProfileIds == null)
		{
			Tracer.TraceWrite("CompileSlotManagerProfile: ServiceProfileIds is null");
			return false;
		}
		if (controllerInfos == null)
		{
			Tracer.TraceWrite("CompileSlotManagerProfile: ControllerInfos is null");
			return false;
		}
		// SlotsWrapperId goes into the upper 32 bits and the lower half is cleared; for an id of 5
		// this gives 0x0000000500000000, and the next lines set bit 0 to make 0x0000000500000001.
		ulong guiContext = (ulong)controllerProfileEx.SlotsWrapperId << 32 & 0xFFFFFFFF00000000uL;
		controllerProfileEx.SlotManagerProfile = REWASD_CONTROLLER_PROFILE.CreateBlankInstance();
		// FillControllerInfos returns the profile, so the result is assigned back; isSlotManager
		// is true and no gamepad hiding is requested.
		controllerProfileEx.SlotManagerProfile = controllerProfileEx.SlotManagerProfile.FillControllerInfos(controllerInfos, userSettingsService, duplicateGamepadCollection, isSlotManager: true, fullControllersList, hideGamepad: false, exclusiveHideXboxOrEliteGamepad: false, null, simpleDeviceInfoList);
		controllerProfileEx.SlotManagerProfile.Enabled = true;
		controllerProfileEx.SlotManagerProfile.GuiContext = guiContext;
		controllerProfileEx.SlotManagerProfile.GuiContext |= 1uL;
		controllerProfileEx.SlotManagerProfile.BroadcastFlags |= 2;
		// Fixed values go into fixed reserved slots of the macro table before any user macro is
		// placed.
		controllerProfileEx.SlotManagerProfile.Macros[MacroRetIndex] = 0;
		controllerProfileEx.SlotManagerProfile.Macros[MacroResetAndRetIndex] = 1;
		controllerProfileEx.SlotManagerProfile.Macros[MacroStopPressMacroIndex] = 2;
		controllerProfileEx.SlotManagerProfile.Macros[MacroStopPressMacroAndRetIndex] = 3;
		controllerProfileEx.SlotManagerProfile.Macros[MacroStopPressMacroResetAndRetIndex] = 4;
		controllerProfileEx.SlotManagerProfile.Macros[MacroExecuteReleaseIndex] = 0;
		// The config is built as for a non-free user, and its layer count sizes the common
		// routines and the virtual button set.
		ConfigData presetData = XBUtils.CreateConfigData(isFreeUser: false);
		int layersCount = presetData.LayersCount;
		byte[] virtualGlobalButtonCommonFunctionProcess = CompileVirtualGlobalDigitalButtonCommonFunctionProcess(layersCount);
		int virtualGlobalButtonCommonFunctionProcessSize = virtualGlobalButtonCommonFunctionProcess.Length;
		byte[] virtualGlobalButtonCommonFunctionRelease = CompileVirtualGlobalDigitalButtonCommonFunctionRelease(layersCount);
		int virtualGlobalButtonCommonFunctionReleaseSize = virtualGlobalButtonCommonFunctionRelease.Length;
		// The common process routine goes at the very end of the table, with the release routine
		// just below it, one byte apart. With a 1000-byte table, a 40-byte process and a 30-byte
		// release, virtualGlobalButtonCommonFunctionProcessPosition is 959, virtualGlobalButtonCommonFunctionReleasePosition is 928, and user space ends at 927.
		int virtualGlobalButtonCommonFunctionProcessPosition = (int)MaxRewasdMacroTableSize - virtualGlobalButtonCommonFunctionProcessSize - 1;
		int virtualGlobalButtonCommonFunctionReleasePosition = virtualGlobalButtonCommonFunctionProcessPosition - virtualGlobalButtonCommonFunctionReleaseSize - 1;
		Buffer.BlockCopy(virtualGlobalButtonCommonFunctionProcess, 0, controllerProfileEx.SlotManagerProfile.Macros, virtualGlobalButtonCommonFunctionProcessPosition, virtualGlobalButtonCommonFunctionProcessSize);
		Buffer.BlockCopy(virtualGlobalButtonCommonFunctionRelease, 0, controllerProfileEx.SlotManagerProfile.Macros, virtualGlobalButtonCommonFunctionReleasePosition, virtualGlobalButtonCommonFunctionReleaseSize);
		// Shrinking the limit keeps user macros from being written over the two common routines,
		// whose offsets virtualGlobalButtonCommonFunctionProcessPosition and virtualGlobalButtonCommonFunctionReleasePosition go to the analyzer.
		MaxRewasdMacroTableSize = virtualGlobalButtonCommonFunctionReleasePosition - 1;
		VirtualGlobalButtons virtualGlobalButtons = new VirtualGlobalButtons(layersCount);
		JALRALIA_KERNEL_REMAP[,] gamepadRemaps = GeneratorUtils.CreateInitialized2DimensionalArray<JALRALIA_KERNEL_REMAP>(15, layersCount);
		for (int i = 0; i < 15; i++)
		{
			for (int j = 0; j < layersCount; j++)
			{
				gamepadRemaps[i, j] = JALRALIA_KERNEL_REMAP.CreateBlankInstance();
			}
		}
		// Slot hotkeys reach the analyzer only when the slot feature is unlocked, and the three
		// overlay dictionaries only when overlays are enabled; otherwise null is passed. The two
		// common routine offsets are also handed over.
		ConfigDataAnalyzer configDataAnalyzer = new ConfigDataAnalyzer(presetData, licenseData, controllerInfos, virtualGamepadMapping: false, hideOriginalGamepad: false, virtualGlobalButtonCommonFunctionProcessPosition, virtualGlobalButtonCommonFunctionReleasePosition, presetData.VirtualDevicePerformance, userSettingsService, fullControllersList, isSlotManager: true, licenseData.IsSlotFeatureUnlocked ? hotkeyCollection : null, userSettingsService.IsOverlayEnable ? gamepadOverlayAssociatedButtonCollectionDict : null, userSettingsService.IsOverlayEnable ? mappingOverlayAssociatedButtonCollectionDict : null, userSettingsService.IsOverlayEnable ? mappingDescriptionsOverlayAssociatedButtonCollectionDict : null);
		// Index and button set go in by ref, so buttons created while building the bitmask advance
		// the shared counter and are visible to the Mode 150 pass below.
		configDataAnalyzer.GenerateControllersDigitalButtonBitmask(ref virtualGlobalButtonIndex, ref virtualGlobalButtons, virtualGamepadMapping: false, hideOriginalGamepad: false, " - ApplySlotManager");
		byte[] controllerDigitalButtonBitmask = configDataAnalyzer.ProcessControllersDigitalButtonBitmask(" - ApplySlotManager");
		if (controllerDigitalButtonBitmask != null && controllerDigitalButtonBitmask.Length != 0)
		{
			byte[] macroHeader = new byte[1];
			// The bitmask becomes a macro with a one-byte zero header; AddCustomMacrosToList
			// updates the counter, list, current index and size error through ref, and a false
			// return stops the whole compile.
			if (!AddCustomMacrosToList(ref controllerProfileEx.SlotManagerProfile, ref macroCounter, 0, ref controllerDigitalButtonBitmask, ref macroHeader, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError, 0, 0, 0, 0, 0, 0, 0, 0, 202, 0, 0, 0u, true, "skip"))
			{
				Tracer.TraceWrite("CompileSlotManagerProfile: ProcessControllersDigitalButtonBitmask() TotalMacroSizeError!");
				return false;
			}
		}
		// These two lists remember gamepad buttons and key scan codes that already have a shared
		// virtual button.
		List<GamepadButton> source = new List<GamepadButton>();
		List<KeyScanCodeV2> source2 = new List<KeyScanCodeV2>();
		// Only valid Mode 150 entries created by the analyzer take part in sharing.
		List<KeyValuePair<uint, VirtualGlobalDigitalButton>> list2 = (from x in virtualGlobalButtons.VirtualGlobalDigitalButtonsDictionary
			where x.Value != null && x.Value.IsValid() && x.Value.Mode == 150
			select x).ToList();
		List<byte[]> sharedButtonsMacro = new List<byte[]>();
		// Each physical gamepad button or key scan code is handled once. linkedButtons collects every Mode
		// 150 virtual button bound to it, so they all share one new virtual button.
		foreach (KeyValuePair<uint, VirtualGlobalDigitalButton> baseVirtualGlobalDigitalButton in list2)
		{
			List<KeyValuePair<uint, VirtualGlobalDigitalButton>> linkedButtons = null;
			if (baseVirtualGlobalDigitalButton.Value.ControllerButton.IsGamepad)
			{
				if (source.Contains(baseVirtualGlobalDigitalButton.Value.ControllerButton.GamepadButton))
				{
					continue;
				}
				source.Add(baseVirtualGlobalDigitalButton.Value.ControllerButton.GamepadButton);
				linkedButtons = (from x in virtualGlobalButtons.VirtualGlobalDigitalButtonsDictionary
					where x.Value != null && x.Value.IsValid() && x.Value.Mode == 150 && x.Value.ControllerButton.IsGamepad && x.Value.ControllerButton.GamepadButton == baseVirtualGlobalDigitalButton.Value.ControllerButton.GamepadButton
					select x).ToList();
			}
			if (baseVirtualGlobalDigitalButton.Value.ControllerButton.IsKeyScanCode)
			{
				if (source2.Contains(baseVirtualGlobalDigitalButton.Value.ControllerButton.KeyScanCode))
				{
					continue;
				}
				source2.Add(baseVirtualGlobalDigitalButton.Value.ControllerButton.KeyScanCode);
				linkedButtons = (from x in virtualGlobalButtons.VirtualGlobalDigitalButtonsDictionary
					where x.Value != null && x.Value.IsValid() && x.Value.Mode == 150 && x.Value.ControllerButton.IsKeyScanCode && ReferenceEquals(x.Value.ControllerButton.KeyScanCode, baseVirtualGlobalDigitalButton.Value.ControllerButton.KeyScanCode)
					select x).ToList();
			}
			// A button that is neither gamepad nor scan code leaves linkedButtons null and is
			// skipped.
			if ((linkedButtons?.Count ?? 0) <= 0)
			{
				continue;
			}
			// A new virtual button is allocated from the shared index; unlike the overlay and slot
			// steps, a failure here aborts the compile.
			if (!virtualGlobalButtons.InitVirtualGlobalButton(ref virtualGlobalButtonIndex, 32768, baseVirtualGlobalDigitalButton.Value.ControllerButton, 170, out var virtualGlobalButton))
			{
				Tracer.TraceWrite("CompileSlotManagerProfile: InitSpecialVirtualGlobalButton failed. SlotManager");
				return false;
			}
			// Per physical button the block holds a 4-byte item, one 11-byte item per linked
			// button and a closing 19-byte item.
			sharedButtonsMacro.Add(new byte[4] { 150, 32, 0, 0 });
			{
				foreach (KeyValuePair<uint, VirtualGlobalDigitalButton> linkedButton in linkedButtons)
				{
					// The linked button's key is split little-endian into bytes 3 and 4; a key of
					// 300 gives 44 and 1.
					sharedButtonsMacro.Add(new byte[11]
					{
						31, 0, 0, (byte)(linkedButton.Key % 256),
						(byte)(linkedButton.Key / 256), 4, 0, 152, 32, 1,
						0
					});
				}
				// The new virtual button's index appears twice, low byte first; index 513 gives 1
				// and 2 in both places.
				sharedButtonsMacro.Add(new byte[19]
				{
					170, 32, 1, 0, 8, 0, 91, 0, 0,
					(byte)(virtualGlobalButton.VirtualGlobalButtonIndex % 256),
					(byte)(virtualGlobalButton.VirtualGlobalButtonIndex / 256),
					6, 5, 0, 90, 0, 0,
					(byte)(virtualGlobalButton.VirtualGlobalButtonIndex % 256),
					(byte)(virtualGlobalButton.VirtualGlobalButtonIndex / 256)
				});
				continue;
			}
		}
		// Runs only when at least one shared button was built, so an empty sharedButtonsMacro adds no macro.
		if (sharedButtonsMacro.Count > 0)
		{
			// This 3-byte item is counted in the total below, so the final offset spans it as
			// well.
			byte[] item = new byte[3] { 20, 4, 0 };
			sharedButtonsMacro.Add(item);
			int listRangeElementsTotalSize = XBUtils.GetListRangeElementsTotalSize(ref sharedButtonsMacro, 0, sharedButtonsMacro.Count);
			// The offset covers every earlier byte of the block plus the 3-byte item being added;
			// with 37 bytes so far it is -40, stored as low 0xD8 and high 0xFF.
			int jumpBackOffset = 0 - (listRangeElementsTotalSize + 3);
			byte jumpBackLow = (byte)(jumpBackOffset & 0xFF);
			byte jumpBackHigh = (byte)((jumpBackOffset >> 8) & 0xFF);
			byte[] item2 = new byte[3] { 6, jumpBackLow, jumpBackHigh };
			sharedButtonsMacro.Add(item2);
		}
		// All parts are joined into one byte array so the shared buttons form a single macro.
		byte[] array4 = sharedButtonsMacro.SelectMany((byte[] x) => x).ToArray();
		if (array4 != null && array4.Length != 0)
		{
			// This macro uses header value 3, unlike the zero header of the bitmask macro.
			byte[] macroHeader2 = new byte[1] { 3 };
			if (!AddCustomMacrosToList(ref controllerProfileEx.SlotManagerProfile, ref macroCounter, 0, ref array4, ref macroHeader2, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError, 0, 0, 0, 0, 0, 0, 0, 0, 202, 0, 0, 0u, true, "skip"))
			{
				Tracer.TraceWrite("CompileSlotManagerProfile: Compile Base virtual buttons to SlotManager virtual buttons failed! TotalMacroSizeError!");
				return false;
			}
		}
		if (userSettingsService.IsOverlayEnable)
		{
			// Each overlay kind keeps its own exclusion list, shared by every entry of that
			// dictionary, and a failed hotkey is only traced.
			if (userSettingsService.IsOverlayShowGamepadEnable && gamepadOverlayAssociatedButtonCollectionDict.Count > 0)
			{
				List<MaskItemBitMaskWrapper> excludeControllerButtons = new List<MaskItemBitMaskWrapper>();
				Tracer.TraceWrite("CompileSlotManagerProfile: CompileOverlayHotkey OverlayShowGamepad");
				foreach (KeyValuePair<string, List<AssociatedControllerButton>> gamepadOverlayAssociatedButtonCollection in gamepadOverlayAssociatedButtonCollectionDict)
				{
					if (!CompileOverlayHotkey(ref controllerProfileEx.SlotManagerProfile, gamepadOverlayAssociatedButtonCollection, RewasdHiddenServiceCommand.OverlayShowGamepad, controllerInfos, ref virtualGlobalButtonIndex, ref virtualGlobalButtons, ref macroCounter, ref totalMacroSizeError, ref slotMacroList, ref currentMacroIndex, excludeControllerButtons))
					{
						Tracer.TraceWrite("CompileSlotManagerProfile: CompileOverlayHotkey: OverlayShowGamepad failed");
					}
				}
			}
			if (userSettingsService.IsOverlayShowMappingsEnable && mappingOverlayAssociatedButtonCollectionDict.Count > 0)
			{
				List<MaskItemBitMaskWrapper> excludeControllerButtons2 = new List<MaskItemBitMaskWrapper>();
				Tracer.TraceWrite("CompileSlotManagerProfile: CompileOverlayHotkey OverlayShowMappings");
				foreach (KeyValuePair<string, List<AssociatedControllerButton>> item3 in mappingOverlayAssociatedButtonCollectionDict)
				{
					if (!CompileOverlayHotkey(ref controllerProfileEx.SlotManagerProfile, item3, RewasdHiddenServiceCommand.OverlayShowMappings, controllerInfos, ref virtualGlobalButtonIndex, ref virtualGlobalButtons, ref macroCounter, ref totalMacroSizeError, ref slotMacroList, ref currentMacroIndex, excludeControllerButtons2))
					{
						Tracer.TraceWrite("CompileSlotManagerProfile: CompileOverlayHotkey: OverlayShowMappings failed");
					}
				}
			}
			if (userSettingsService.IsOverlayShowMappingsEnable && mappingDescriptionsOverlayAssociatedButtonCollectionDict.Count > 0)
			{
				List<MaskItemBitMaskWrapper> excludeControllerButtons3 = new List<MaskItemBitMaskWrapper>();
				Tracer.TraceWrite("CompileSlotManagerProfile: CompileOverlayHotkey OverlayShowMappingDescriptions");
				foreach (KeyValuePair<string, List<AssociatedControllerButton>> item4 in mappingDescriptionsOverlayAssociatedButtonCollectionDict)
				{
					if (!CompileOverlayHotkey(ref controllerProfileEx.SlotManagerProfile, item4, RewasdHiddenServiceCommand.OverlayShowMappingDescriptions, controllerInfos, ref virtualGlobalButtonIndex, ref virtualGlobalButtons, ref macroCounter, ref totalMacroSizeError, ref slotMacroList, ref currentMacroIndex, excludeControllerButtons3))
					{
						Tracer.TraceWrite("CompileSlotManagerProfile: CompileOverlayHotkey: OverlayShowMappingDescriptions failed");
					}
				}
			}
		}
		if (licenseData.IsSlotFeatureUnlocked && hotkeyCollection != null)
		{
			// Slot hotkeys are compiled in passes by how many associated buttons are set, three
			// first, then two, then one; a slot whose collection has no set buttons or more than
			// three is never compiled. A Slot2 combo of three buttons is thus built before a Slot1
			// combo of one.
			for (int setButtonCount = 3; setButtonCount > 0; setButtonCount--)
			{
				// The slot's own service profile id goes first and the other three follow in index
				// order; for Slot3 this is ids 2, 0, 1 and 3.
				if (hotkeyCollection.IsSlot1Enabled && hotkeyCollection.Slot1AssociatedButtonCollection.Count((AssociatedControllerButton x) => x.IsSet) == setButtonCount && !CompileSlotHotkey(ref controllerProfileEx.SlotManagerProfile, Slot.Slot1, controllerProfileEx.ServiceProfileIds[0], controllerProfileEx.ServiceProfileIds[1], controllerProfileEx.ServiceProfileIds[2], controllerProfileEx.ServiceProfileIds[3], hotkeyCollection.Slot1AssociatedButtonCollection.Convert(), controllerInfos, ref virtualGlobalButtonIndex, ref virtualGlobalButtons, ref macroCounter, ref totalMacroSizeError, ref slotMacroList, ref currentMacroIndex))
				{
					Tracer.TraceWrite("CompileSlotManagerProfile: CompileSlotHotkey for Slot1 failed");
				}
				if (hotkeyCollection.IsSlot2Enabled && hotkeyCollection.Slot2AssociatedButtonCollection.Count((AssociatedControllerButton x) => x.IsSet) == setButtonCount && !CompileSlotHotkey(ref controllerProfileEx.SlotManagerProfile, Slot.Slot2, controllerProfileEx.ServiceProfileIds[1], controllerProfileEx.ServiceProfileIds[0], controllerProfileEx.ServiceProfileIds[2], controllerProfileEx.ServiceProfileIds[3], hotkeyCollection.Slot2AssociatedButtonCollection.Convert(), controllerInfos, ref virtualGlobalButtonIndex, ref virtualGlobalButtons, ref macroCounter, ref totalMacroSizeError, ref slotMacroList, ref currentMacroIndex))
				{
					Tracer.TraceWrite("CompileSlotManagerProfile: CompileSlotHotkey for Slot2 failed");
				}
				if (hotkeyCollection.IsSlot3Enabled && hotkeyCollection.Slot3AssociatedButtonCollection.Count((AssociatedControllerButton x) => x.IsSet) == setButtonCount && !CompileSlotHotkey(ref controllerProfileEx.SlotManagerProfile, Slot.Slot3, controllerProfileEx.ServiceProfileIds[2], controllerProfileEx.ServiceProfileIds[0], controllerProfileEx.ServiceProfileIds[1], controllerProfileEx.ServiceProfileIds[3], hotkeyCollection.Slot3AssociatedButtonCollection.Convert(), controllerInfos, ref virtualGlobalButtonIndex, ref virtualGlobalButtons, ref macroCounter, ref totalMacroSizeError, ref slotMacroList, ref currentMacroIndex))
				{
					Tracer.TraceWrite("CompileSlotManagerProfile: CompileSlotHotkey for Slot3 failed");
				}
				if (hotkeyCollection.IsSlot4Enabled && hotkeyCollection.Slot4AssociatedButtonCollection.Count((AssociatedControllerButton x) => x.IsSet) == setButtonCount && !CompileSlotHotkey(ref controllerProfileEx.SlotManagerProfile, Slot.Slot4, controllerProfileEx.ServiceProfileIds[3], controllerProfileEx.ServiceProfileIds[0], controllerProfileEx.ServiceProfileIds[1], controllerProfileEx.ServiceProfileIds[2], hotkeyCollection.Slot4AssociatedButtonCollection.Convert(), controllerInfos, ref virtualGlobalButtonIndex, ref virtualGlobalButtons, ref macroCounter, ref totalMacroSizeError, ref slotMacroList, ref currentMacroIndex))
				{
					Tracer.TraceWrite("CompileSlotManagerProfile: CompileSlotHotkey for Slot4 failed");
				}
			}
		}
		int controllerPosition = 0;
		int eliteCount = 0;
		// Type holds one physical type per controller position; non-Elite positions still advance
		// controllerPosition.
		uint[] type = controllerProfileEx.SlotManagerProfile.Type;
		// controllerPosition counts every controller position, and eliteCount counts only Elite controllers. Up to
		// four Elites get switch inputs 6 to 9 in turn, each marked by the bit of its position.
		// For example, an Elite at position 1 gets mask 2.
		foreach (uint physicalType in type)
		{
			ControllerTypeEnum controllerTypeEnum = ControllerTypeEnum.Unknown.ConvertPhysicalTypeToEnum(physicalType, 0uL);
			if (controllerTypeEnum.IsAnyXboxElite() && eliteCount < 4)
			{
				eliteCount++;
				byte nextSlotInput = 0;
				switch (eliteCount)
				{
				case 1:
					nextSlotInput = 6;
					break;
				case 2:
					nextSlotInput = 7;
					break;
				case 3:
					nextSlotInput = 8;
					break;
				case 4:
					nextSlotInput = 9;
					break;
				}
				// The mask has one bit, at the controller's position, so the switch applies only
				// to that controller; it also receives every service profile id.
				if (nextSlotInput >= 6 && nextSlotInput <= 9 && !CompileEliteControllerSlotSwitch(ref controllerProfileEx.SlotManagerProfile, controllerTypeEnum, (ushort)(1 << controllerPosition), controllerProfileEx.ServiceProfileIds, nextSlotInput, ref virtualGlobalButtonIndex, ref virtualGlobalButtons, ref macroCounter, ref totalMacroSizeError, ref slotMacroList, ref currentMacroIndex))
				{
					Tracer.TraceWrite("CompileSlotManagerProfile: CompileEliteControllerSlotSwitch failed");
				}
			}
			controllerPosition++;
		}
		if (!string.IsNullOrEmpty(" - ApplySlotManager"))
		{
			Tracer.TraceWriteTag(" - ApplySlotManager", "");
			Tracer.TraceWriteTag(" - ApplySlotManager", "---");
			Tracer.TraceWriteTag(" - ApplySlotManager", $"CompileSlotManagerProfile: MacroCounter: {macroCounter}");
			Tracer.TraceWriteTag(" - ApplySlotManager", $"CompileSlotManagerProfile: CurrentMacroIndex: {currentMacroIndex}");
			Tracer.TraceWriteTag(" - ApplySlotManager", $"CompileSlotManagerProfile: MacroTableSize: Total {ServiceStructSizes.REWASD_CONTROLLER_PROFILE_SIZE_Macros} bytes / For User {MaxRewasdMacroTableSize} bytes");
			Tracer.TraceWriteTag(" - ApplySlotManager", $"CompileSlotManagerProfile: VirtualGlobalButtons: {virtualGlobalButtonIndex}");
			Tracer.TraceWriteTag(" - ApplySlotManager", "---");
			Tracer.TraceWriteTag(" - ApplySlotManager", "");
		}
		// The check runs after every step has allocated buttons; an index above 32767 fails the
		// compile before anything is copied.
		if (virtualGlobalButtonIndex > 32767)
		{
			Tracer.TraceWrite($"CompileSlotManagerProfile: error! MaxVirtualButtons {virtualGlobalButtonIndex} > {32767}");
			return false;
		}
		// MaxVirtualButtons is one more than the last index, capped at 32767; an index of 120
		// gives 121, and 32766 or 32767 gives 32767.
		controllerProfileEx.SlotManagerProfile.MaxVirtualButtons = (ushort)((virtualGlobalButtonIndex + 1 < 32767) ? (virtualGlobalButtonIndex + 1) : 32767u);
		byte[] slotMacros = slotMacroList.SelectMany((byte[] bytes) => bytes).ToArray();
		if (slotMacros.Length != 0)
		{
			Tracer.TraceWrite($"CompileSlotManagerProfile: Slot macro size {MacroStartIndex + slotMacros.Length}");
			// The end of the macros must stay strictly below the reduced limit, so they never
			// reach the two common routines; with the limit 927 from the example above, a table
			// ending at 927 or beyond fails.
			if (MacroStartIndex + slotMacros.Length < MaxRewasdMacroTableSize)
			{
				Buffer.BlockCopy(slotMacros, 0, controllerProfileEx.SlotManagerProfile.Macros, MacroStartIndex, slotMacros.Length);
			}
			else
			{
				Tracer.TraceWrite("CompileSlotManagerProfile: Error! MACRO_TABLE_SIZE " + MaxRewasdMacroTableSize + " < TotalMacroSize " + (MacroStartIndex + slotMacros.Length));
				// The overflow is also reported as an error event carrying the total size before
				// returning false.
				SenderGoogleAnalytics.SendComboEditorError("TotalSizeError", Convert.ToUInt32(MacroStartIndex + slotMacros.Length));
				return false;
			}
		}
		return true;
	}
}
