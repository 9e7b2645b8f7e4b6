/*
 * Compiles two kinds of hotkey into controller-profile macros: a slot hotkey that switches
 * profiles and an overlay hotkey that fires a hidden service command. Both turn a button
 * combination into mask item conditions and resolve a controller type and id for each condition,
 * with a correction for Joy-Con pairs. They map each button to a virtual global button index and
 * pass up to four indices, plus a short command byte sequence, to AddCustomMacrosToList. The
 * counters, the virtual button table and the macro list are shared by reference with the caller,
 * so the order of calls decides which indices and macro slots each hotkey gets. Both methods
 * return false as soon as a macro cannot be added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalraLia.NET.Common.Utils;
using BelsaZo;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.DataModels.ControllerProfileInfo;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.KeyBindingsModel.Mask;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;
using XBEliteWPF.Infrastructure.reWASDMapping.RewasduserCommands;
using XBEliteWPF.Infrastructure.reWASDMapping.RewasduserCommands.RewasdCommands;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtilModel;

namespace reWASDCommon.MacroCompilers
{
    public static partial class MacroCompiler
    {
        /// <summary>
        /// Builds one macro per converted condition collection; each macro disables three profile
        /// ids and enables one while the slot hotkey combination is held. Returns false on the
        /// first macro that does not fit and true otherwise, including when the combination
        /// converts to nothing.
        /// </summary>
        private static bool CompileSlotHotkey(
            ref REWASD_CONTROLLER_PROFILE controllerProfile,
            Slot slot,
            ushort enableProfileId,
            ushort disableProfileId1,
            ushort disableProfileId2,
            ushort disableProfileId3,
            List<AssociatedControllerButton> slotAssociatedButtonCollection,
            ControllerProfileInfoCollection[] controllerInfos,
            ref uint currentVirtualGlobalButtonIndex,
            ref VirtualGlobalButtons virtualGlobalButtons,
            ref uint macroCounter,
            ref uint totalMacroSizeError,
            ref List<byte[]> slotMacroList,
            ref uint currentMacroIndex)
        {
            var hasJoyCon = IsJoyconPair(ref controllerInfos);
            // Slot1 passes a shift of 0 to AddCustomMacrosToList and every other slot passes 64;
            // nothing else in this method depends on the slot apart from the trace text.
            var startshift = slot == Slot.Slot1 ? 0u : 64u;

            // The converter takes a list of combinations, so the single combination is wrapped as
            // a one-element list.
            var slotHotkeyCollections = new List<List<AssociatedControllerButton>> { slotAssociatedButtonCollection };
            var convertedMaskItemConditions = XBUtils.ConvertSlotHotkeyToMaskItemConditionCollectionList(
                ref slotHotkeyCollections).ToList();
            if (convertedMaskItemConditions.Count > 0)
            {
                // usually for hotkey it should be one MaskItemConditionCompilerCollection 'convertedMaskItemConditions'
                foreach (var maskItemCondition in convertedMaskItemConditions)
                {
                    var compilerCollection = new MaskItemConditionCompilerCollection(maskItemCondition);
                    var conditions = compilerCollection.GetRelevantItemsCollection().ToList();
                    // Fills copyControllerTypes and copyControllerIDs to run alongside conditions
                    // by position; the overlay path calls this with false, false instead of false,
                    // true.
                    GetMaskItemConditionsControllerIndexList(ref controllerInfos, ref conditions,
                        out var copyControllerTypes, out var copyControllerIDs, false, true);
                    // There is one entry per button of the combination because
                    // AddCustomMacrosToList takes four index pairs; virtGlButtonInd1 is never
                    // written, so each second value of a pair is 0.
                    ushort[] virtGlobalButtonInd = { 0, 0, 0, 0 };
                    ushort[] virtGlButtonInd1 = { 0, 0, 0, 0 };
                    int i = 0;
                    // Kept as the untouched prefix so the loop can tell whether any button text
                    // has been appended yet.
                    var overlayTraceLogMessage = $"SlotHotkey {(int)slot + 1}: ";

                    foreach (var item in conditions)
                    {
                        // On a Joy-Con pair, controllerInfos[0] decides which half is the main
                        // gamepad. A button that half lacks is moved to controller id 2, which is
                        // bit 1, so the trace shows "1". Its type comes from the gamepad of
                        // controllerInfos[1].
                        if (hasJoyCon)
                        {
                            // If this is a joycon, we need to determine which controller is a joycon
                            // so we can match it with the correct controller type above
                            var gamePad = controllerInfos[0].ControllerProfileInfos.Where(controllerProfileInfos => controllerProfileInfos.ControllerType.IsGamepad())
                                .Select(controllerProfileInfos => controllerProfileInfos.ControllerType).FirstOrDefault();
                            if ((gamePad == ControllerTypeEnum.NintendoSwitchJoyConL &&
                                 !item.GamepadButton.IsJoyConLeftContainsButton()) ||
                                (gamePad == ControllerTypeEnum.NintendoSwitchJoyConR &&
                                 !item.GamepadButton.IsJoyConRightContainsButton()))
                            {
                                // The id and type lists can be shorter than conditions, so each
                                // write is guarded; when they are short the item keeps its
                                // unresolved values.
                                if (i < copyControllerIDs.Count)
                                {
                                    copyControllerIDs[i] = 2;
                                }
                                if (i < copyControllerTypes.Count)
                                {
                                    copyControllerTypes[i] = controllerInfos[1]
                                        .ControllerProfileInfos
                                        .Where(controllerProfileInfos => controllerProfileInfos.ControllerType.IsGamepad())
                                        .Select(controllerProfileInfos => controllerProfileInfos.ControllerType).FirstOrDefault();
                                }
                            }
                        }

                        var copyTraceLogMessage = overlayTraceLogMessage;
                        // The separator goes in only once earlier text exists. For example,
                        // "SlotHotkey 1: Gamepad [..]" becomes "SlotHotkey 1: Gamepad [..] + "
                        // before the second button. If the first item appended nothing, the second
                        // also gets no separator.
                        if (copyTraceLogMessage != $"SlotHotkey {(int)slot + 1}: ")
                        {
                            overlayTraceLogMessage += " + ";
                        }

                        var bitMask = "";
                        // Lists the set bit positions 0–14 of the controller id, so id 5 gives "0
                        // 2" and id 2 gives "1". Ids 0 and 32767 (all 15 bits set) leave the
                        // string empty.
                        if ((i < copyControllerIDs.Count) && copyControllerIDs[i] != 0 && copyControllerIDs[i] != 32767)
                        {
                            bitMask = "";
                            for (var x = 0; x < 15; x++)
                            {
                                if (Convert.ToBoolean(copyControllerIDs[i] & (1 << x)))
                                {
                                    if (!string.IsNullOrEmpty(bitMask)) bitMask += " ";
                                    bitMask += x.ToString();
                                }
                            }
                        }

                        if (item.ControllerFamily.IsGamepad())
                        {
                            // The returned index is stored plus one so that a button at virtual
                            // index 0 still differs from an unused zero entry; index 4 is stored
                            // as 5.
                            var virtGlobButton = new VirtualGlobalButton(virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, (ushort)0x8000, new AssociatedControllerButtonCompiler(item.GamepadButton), (byte)170, false));
                            virtGlobalButtonInd[i] = (ushort)(virtGlobButton.GetVirtualGlobalButtonIndex() + 1);
                            if (i < copyControllerTypes.Count)
                            {
                                // The trace part is skipped when no type was resolved for this
                                // position, but the virtual button is still registered.
                                overlayTraceLogMessage += $"Gamepad [{copyControllerTypes[i].GetLetter()} {bitMask}: "
                                    + $"{GetGamepadButtonDescriptionForTrace(item.GamepadButton, copyControllerTypes[i], item.IsTiltMode)}]";
                            }
                        }
                        else if (item.ControllerFamily.IsKeyboardOrMouse())
                        {
                            var virtGlobButton = new VirtualGlobalButton(virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, (ushort)0x8000,
                                new AssociatedControllerButtonCompiler(item.KeyScanCode), (byte)170, false));
                            virtGlobalButtonInd[i] = (ushort)(virtGlobButton.GetVirtualGlobalButtonIndex() + 1);
                            if (i < copyControllerTypes.Count)
                            {
                                overlayTraceLogMessage += $"Peripheral [{copyControllerTypes[i].GetLetter()} {bitMask}: " +
                                                          $"0x{KeyScanCodeV2.GetIndex(item.KeyScanCode):X2} - {item.KeyScanCode.Description}]";
                            }
                        }

                        // The high bit is set for every processed item, even one whose family is
                        // neither gamepad nor peripheral. Index 4 becomes 0x8005, and a processed
                        // entry is never 0.
                        virtGlobalButtonInd[i] |= 0x8000;

                        i += 1;
                    }

                    Tracer.TraceWrite($"CompileSlotManagerProfile: {overlayTraceLogMessage}");

                    // Three 231 records disable the three given profile ids and one 230 record
                    // enables enableProfileId. Each id is written low byte first, so 0x0102
                    // becomes 2, 1, and the sequence ends with a 0 byte.
                    var enableProfile = new byte[]
                    {
                231, (byte)(disableProfileId1 & 0xFF), (byte)((disableProfileId1 >> 8) & 0xFF),
                231, (byte)(disableProfileId2 & 0xFF), (byte)((disableProfileId2 >> 8) & 0xFF),
                231, (byte)(disableProfileId3 & 0xFF), (byte)((disableProfileId3 >> 8) & 0xFF),
                230, (byte)(enableProfileId & 0xFF), (byte)((enableProfileId >> 8) & 0xFF),
                0
                    };
                    // A single zero byte is passed as the second macro body.
                    var testMacro = new byte[1];
                    // The press time is converted to units of 10 ms. A configured 1200 ms gives
                    // 120, and 2500 ms gives 250, which still fits a byte; anything outside
                    // 50–2500 ms, such as 3000, falls back to 50.
                    byte cycle = 50;
                    if (reWASDCommon.Infrastructure.Constants.SlotHotkeyPressTimeInMs >= 50 &&
                        reWASDCommon.Infrastructure.Constants.SlotHotkeyPressTimeInMs <= 2500)
                        cycle = (byte)(reWASDCommon.Infrastructure.Constants.SlotHotkeyPressTimeInMs / 10);

                    // All four index pairs are passed together with 0xCA, the cycle, 0x00 and the
                    // slot shift. A false result stops the method and skips any remaining
                    // collections, while macros added earlier stay in the list.
                    if (!AddCustomMacrosToList(ref controllerProfile, ref macroCounter, 0, ref enableProfile, ref testMacro, ref slotMacroList, ref currentMacroIndex,
                        ref totalMacroSizeError, virtGlobalButtonInd[0], virtGlButtonInd1[0], virtGlobalButtonInd[1], virtGlButtonInd1[1],
                        virtGlobalButtonInd[2], virtGlButtonInd1[2], virtGlobalButtonInd[3], virtGlButtonInd1[3], 0xCA, cycle, 0x00, startshift, false, overlayTraceLogMessage)) // change slot           
                    {
                        Tracer.TraceWrite($"SwitchToSlot: TotalMacroSizeError!");
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Compiles the overlay hotkey of one controller, keyed by its CalculateID value, into a
        /// macro that issues the hidden service command matching overlayRewasdHiddenServiceCommand.
        /// uniqueMaskConditionsList belongs to the caller and grows across calls, so a mask already
        /// compiled by an earlier call is not compiled again. Returns false when the command is
        /// missing from the table or a macro does not fit.
        /// </summary>
        private static bool CompileOverlayHotkey(
            ref REWASD_CONTROLLER_PROFILE controllerProfile,
            KeyValuePair<string, List<AssociatedControllerButton>> overlayHotkeyAssociatedButtonCollection,
            RewasdHiddenServiceCommand overlayRewasdHiddenServiceCommand,
            ControllerProfileInfoCollection[] controllerInfos, 
            ref uint currentVirtualGlobalButtonIndex,
            ref VirtualGlobalButtons virtualGlobalButtons, 
            ref uint macroCounter,
            ref uint totalMacroSizeError, 
            ref List<byte[]> slotMacroList,
            ref uint currentMacroIndex,
            List<MaskItemBitMaskWrapper> uniqueMaskConditionsList)
        {
            var hasJoyCon = IsJoyconPair(ref controllerInfos);
            var overlayHotkeyCollections = new List<List<AssociatedControllerButton>> { overlayHotkeyAssociatedButtonCollection.Value };

            // startShift becomes the position of the keyed controller among earlier controllers of
            // the same family. With [Gamepad A, Keyboard K, Gamepad B] and B's id, one gamepad
            // precedes B, so startShift is 1. If no controller matches, it stays 0.
            int startShift = 0;
            byte gamepadsCount = 0;
            byte keyboardsCount = 0;
            byte mousesCount = 0;

            foreach (var controllerInfo in controllerInfos)
            {
                if (controllerInfo.CalculateID() == overlayHotkeyAssociatedButtonCollection.Key)
                {
                    switch (controllerInfo.ControllerFamily)
                    {
                        case ControllerFamily.Gamepad:
                            startShift = gamepadsCount;
                            break;
                        case ControllerFamily.Keyboard:
                            startShift = keyboardsCount;
                            break;
                        case ControllerFamily.Mouse:
                            startShift = mousesCount;
                            break;
                    }
                    // The loop stops at the match, so the counts cover only controllers listed
                    // before it; families other than gamepad, keyboard and mouse are never
                    // counted.
                    break;
                }

                switch (controllerInfo.ControllerFamily)
                {
                    case ControllerFamily.Gamepad:
                        gamepadsCount++;
                        break;
                    case ControllerFamily.Keyboard:
                        keyboardsCount++;
                        break;
                    case ControllerFamily.Mouse:
                        mousesCount++;
                        break;
                }
            }

            // startShift is narrowed to a byte here, so the converter sees only its low 8 bits.
            var overlayHotkeyMaskCompilerCollections = XBUtils.ConvertOverlayHotkeyToMaskItemConditionCollectionList(
                (byte)startShift, 
                ref overlayHotkeyCollections)
                .ToList();

            if (overlayHotkeyMaskCompilerCollections.Count > 0)
            {
                // usually for hotkey it should be one MaskItemConditionCompilerCollection 'convertedMaskItemConditions'
                foreach (var maskItemConditionCollectionItem in overlayHotkeyMaskCompilerCollections)
                {
                    var compilerCollection = new MaskItemConditionCompilerCollection(maskItemConditionCollectionItem);
                    var conditions = compilerCollection.GetRelevantItemsCollection().ToList();
                    GetMaskItemConditionsControllerIndexList(ref controllerInfos, ref conditions,
                        out var controllerTypes, out var controllerIDs, false, false);

                    // A collection that fails validation is skipped before any virtual button is
                    // requested for it.
                    if (!XBUtils.IsMaskItemConditionsValid(conditions, controllerTypes, controllerIDs))
                        continue;

                    ushort[] virtGlobalButtonInd = { 0, 0, 0, 0 };
                    ushort[] virtGlButtonInd1 = { 0, 0, 0, 0 };
                    var i = 0;
                    string overlayTraceLogMessage = "";
                    foreach (var item in conditions)
                    {
                        // Same Joy-Con redirection as in the slot path, but here the id and type
                        // lists are indexed directly by position.
                        if (hasJoyCon)
                        {
                            // If this is a joycon, we need to determine which controller is a joycon
                            // so we can match it with the correct controller type above
                            var gamePad = controllerInfos[0].ControllerProfileInfos.Where(controllerProfileInfos => controllerProfileInfos.ControllerType.IsGamepad())
                                .Select(controllerProfileInfos => controllerProfileInfos.ControllerType).FirstOrDefault();
                            if ((gamePad == ControllerTypeEnum.NintendoSwitchJoyConL &&
                                 !item.GamepadButton.IsJoyConLeftContainsButton()) ||
                                (gamePad == ControllerTypeEnum.NintendoSwitchJoyConR &&
                                 !item.GamepadButton.IsJoyConRightContainsButton()))
                            {
                                controllerIDs[i] = 2;
                                controllerTypes[i] = controllerInfos[1]
                                    .ControllerProfileInfos
                                    .Where(controllerProfileInfos => controllerProfileInfos.ControllerType.IsGamepad())
                                    .Select(controllerProfileInfos => controllerProfileInfos.ControllerType).FirstOrDefault();
                            }
                        }

                        var bitMask = "";
                        // Same bit listing as the slot path: id 6 gives "1 2", and 0 or 32767 give
                        // an empty string.
                        if (controllerIDs[i] != 0 && controllerIDs[i] != 32767)
                        {
                            bitMask = "";
                            for (var x = 0; x < 15; x++)
                            {
                                if (Convert.ToBoolean(controllerIDs[i] & (1 << x)))
                                {
                                    if (!string.IsNullOrEmpty(bitMask)) bitMask += " ";
                                    bitMask += x.ToString();
                                }
                            }
                        }
                        if (item.ControllerFamily.IsGamepad())
                        {
                            var virtGlobButton = new VirtualGlobalButton(virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex, (ushort)0x8000, new AssociatedControllerButtonCompiler(item.GamepadButton), (byte)170, false));
                            virtGlobalButtonInd[i] = (ushort)(virtGlobButton.GetVirtualGlobalButtonIndex() + 1);
                            // Button texts are concatenated without a separator, unlike the slot
                            // trace.
                            overlayTraceLogMessage += $"Gamepad [{controllerTypes[i].GetLetter()} {bitMask}: " + $"{GetGamepadButtonDescriptionForTrace(item.GamepadButton, controllerTypes[i], item.IsTiltMode)}]";
                        }
                        else if (item.ControllerFamily.IsKeyboardOrMouse())
                        {
                            var virtGlobButton =
                                new VirtualGlobalButton(virtualGlobalButtons.GetVirtualGlobalButton(ref currentVirtualGlobalButtonIndex,
                                    (ushort)0x8000, new AssociatedControllerButtonCompiler(item.KeyScanCode), (byte)170, false));
                            virtGlobalButtonInd[i] = (ushort)(virtGlobButton.GetVirtualGlobalButtonIndex() + 1);
                            overlayTraceLogMessage += $"Peripheral [{controllerTypes[i].GetLetter()} {bitMask}: " +
                                $"0x{KeyScanCodeV2.GetIndex(item.KeyScanCode):X2} - {item.KeyScanCode.Description}]";
                        }
                        // As in the slot path, each processed entry ends up non-zero with the high
                        // bit set.
                        virtGlobalButtonInd[i] |= 0x8000;

                        i += 1;
                    }

                    Tracer.TraceWrite($"CompileOverlayHotkey: {overlayTraceLogMessage}");

                    // Takes the first hidden service command in the table whose
                    // RewasdHiddenServiceCommand matches.
                    var rewasdUserCommand = BaseRewasdUserCommand.REWASD_USER_COMMAND_TABLE.FirstOrDefault(x => x is BaseServiceHiddenCommand serviceHiddenCommand
                        && serviceHiddenCommand.RewasdHiddenServiceCommand == overlayRewasdHiddenServiceCommand);
                    // A missing command ends the whole method with false, and macros added for
                    // earlier collections stay in the list.
                    if (rewasdUserCommand == null)
                    {
                        Tracer.TraceWrite($"CompileOverlayHotkey: can't get ServiceHiddenCommand from {nameof(BaseRewasdUserCommand.REWASD_USER_COMMAND_TABLE)}! {nameof(RewasdHiddenServiceCommand)} {overlayRewasdHiddenServiceCommand}");
                        return false;
                    }

                    int cmdCode = rewasdUserCommand.CommandId;
                    // Opcode 210 followed by the command id split into low and high bytes, then a
                    // 0 terminator; id 300 gives 210, 44, 1, 0.
                    var toggleOverlayCommand = new byte[]
                    {
                        210, (byte)(cmdCode % 256), (byte)(cmdCode / 256),
                        0
                    };

                    var testMacro = new byte[1];
                    // Same press-time rule as the slot hotkey, read from the same constant.
                    byte cycle = 50;
                    if (reWASDCommon.Infrastructure.Constants.SlotHotkeyPressTimeInMs >= 50 &&
                        reWASDCommon.Infrastructure.Constants.SlotHotkeyPressTimeInMs <= 2500)
                        cycle = (byte)(reWASDCommon.Infrastructure.Constants.SlotHotkeyPressTimeInMs / 10);

                    // Because of the high bit, this holds whenever at least one condition was
                    // processed; it is false only for an empty condition list.
                    if (virtGlobalButtonInd.Any(x => x != 0))
                    {
                        // Equality is checked with Equals(x, true) against masks recorded by this
                        // and earlier calls. A match skips only this collection, and later
                        // collections are still compiled.
                        if (uniqueMaskConditionsList.Any(x => maskItemConditionCollectionItem.MaskItemBitMaskWrapper.Equals(x, true)))
                        {
                            Tracer.TraceWrite($"CompileOverlayHotkey: Skip duplicate! {overlayTraceLogMessage}");
                            continue;
                        }
                        else
                        {
                            // The mask is recorded before the macro is added, so it is already in
                            // the list if adding fails.
                            uniqueMaskConditionsList.Add(maskItemConditionCollectionItem.MaskItemBitMaskWrapper);
                        }

                        // Uses 0xCA, the cycle, 8 and a shift of 0, where the slot hotkey passes
                        // 0x00 and its slot shift.
                        if (!AddCustomMacrosToList(ref controllerProfile, ref macroCounter, 0, ref toggleOverlayCommand, ref testMacro, ref slotMacroList, ref currentMacroIndex,
                            ref totalMacroSizeError, virtGlobalButtonInd[0], virtGlButtonInd1[0], virtGlobalButtonInd[1], virtGlButtonInd1[1],
                            virtGlobalButtonInd[2], virtGlButtonInd1[2], virtGlobalButtonInd[3], virtGlButtonInd1[3], 0xCA,
                            cycle, 8, 0u, false, overlayTraceLogMessage))
                        {
                            Tracer.TraceWrite($"CompileOverlayHotkey: TotalMacroSizeError!");
                            return false;
                        }
                    }
                }
            }

            // Also reached when no collection survived conversion, validation or the duplicate
            // check.
            return true;
        }
    }
}
