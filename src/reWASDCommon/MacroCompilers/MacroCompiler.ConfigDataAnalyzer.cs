/*
 * Builds a list of per-controller analysis entries from a config and the connected devices, then
 * turns those entries into one tagged byte block. The constructor does all the analysis at once.
 * For every layer it matches each gamepad, keyboard, mouse, built-in keypad and built-in touchpad
 * mouse to its sub-config bindings. It then runs the layer-0 or shift analyzers on them.
 * GetControllerInfo is the shared way entries keyed by controller index and type are created or
 * reused, and FindControllerInfo looks them up again. GenerateControllersDigitalButtonBitmask and
 * ProcessControllersDigitalButtonBitmask then walk the entries in list order, and the second one
 * writes each entry's masks as records closed by a goto record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using JalraLia.NET.Common.Utils;
using BelsaZo;
using reWASDCommon.Infrastructure;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.DataModels;
using XBEliteWPF.DataModels.ControllerProfileInfo;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Services.Interfaces;
using XBEliteWPF.Utils;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtilModel;

namespace reWASDCommon.MacroCompilers
{
    public static partial class MacroCompiler
    {
        public partial class ConfigDataAnalyzer
        {
            /// <summary>
            /// Layers are numbered from 0. Layer 0 uses the base analyzers. A layer i above 0 uses
            /// the shift analyzers with shift index i - 1, so layer 3 is analyzed as shift 2. A
            /// false result from any analyzer is only traced, so construction carries on with the
            /// remaining devices and layers.
            /// </summary>
            public ConfigDataAnalyzer(ConfigData configData, LicenseData licenseData,
                ControllerProfileInfoCollection[] controllerInfos, bool virtualGamepadMapping,
                bool hideOriginalGamepad,
                int virtualGlobalButtonProcessOffset, int virtualGlobalButtonReleaseOffset, Performance performance,
                IUserSettingsService userSettingsService, List<REWASD_CONTROLLER_INFO> fullControllersList = null,
                bool isSlotManager = false, SlotsHotkeyCollection hotkeyCollection = null,
                Dictionary<String, List<AssociatedControllerButton>> gamepadOverlayAssociatedButtonCollectionDict = null,
                Dictionary<String, List<AssociatedControllerButton>> mappingOverlayAssociatedButtonCollectionDict = null,
                Dictionary<String, List<AssociatedControllerButton>> mappingDescriptionsOverlayAssociatedButtonCollectionDict = null)
            {
                // The layer count drives the outer loop below and is also the size handed to every
                // ControllerInfo created in GetControllerInfo.
                _layerTotal = configData.LayersCount;
                _performance = configData.VirtualDevicePerformance;
                _virtualGlobalButtonProcessOffset = virtualGlobalButtonProcessOffset;
                _virtualGlobalButtonReleaseOffset = virtualGlobalButtonReleaseOffset;
                _userSettingsService = userSettingsService;
                _isSlotManager = isSlotManager;
                // The hotkey collection and the three overlay dictionaries are assigned only when
                // supplied. A null argument leaves the field at whatever value it already holds
                // instead of overwriting it with null.
                if (hotkeyCollection is not null)
                {
                    _hotkeyCollection = hotkeyCollection;
                }

                if (gamepadOverlayAssociatedButtonCollectionDict != null)
                {
                    _gamepadOverlayAssociatedButtonCollectionDict = gamepadOverlayAssociatedButtonCollectionDict;
                }

                if (mappingOverlayAssociatedButtonCollectionDict != null)
                {
                    _mappingOverlayAssociatedButtonCollectionDict = mappingOverlayAssociatedButtonCollectionDict;
                }

                if (mappingDescriptionsOverlayAssociatedButtonCollectionDict != null)
                {
                    _mappingDescriptionsOverlayAssociatedButtonCollectionDict =
                        mappingDescriptionsOverlayAssociatedButtonCollectionDict;
                }

                // Joy-Con pairing is detected once, before the loop, and the same flag goes to the
                // gamepad analyzers on every layer. controllerInfos is passed by ref here and to
                // each analyzer below, so any of these calls can replace the array that later
                // loops walk.
                bool isJoyconPair = IsJoyconPair(ref controllerInfos);

                // Starts empty; the generate and process methods later walk this list in the order
                // entries were added.
                _controllerInfoList = new List<ControllerInfo>();

                for (int i = 0; i < _layerTotal; i++)
                {
                    // The four counters restart at zero for every layer. As long as the device
                    // array is unchanged, a device gets the same controller, gamepad, keyboard and
                    // mouse index on each layer.
                    byte controllerIndex = 0;
                    byte gamepadIndex = 0;
                    byte keyboardIndex = 0;
                    byte mouseIndex = 0;

                    // With no devices, nothing is analyzed and no entries are created, but the
                    // loop still runs once per layer.
                    if (controllerInfos == null || controllerInfos.Length == 0)
                    {
                        continue;
                    }

                    // Analyze Complex Masks
                    if (i == 0) // Shift 0
                    {
                        // Layer 0 reads the mask bindings from the first AdditionalData entry
                        // only. Shift layers hand the whole configData to AnalyzeComplexMasksShift
                        // with the layer number i itself, not i - 1 as the per-device shift
                        // analyzers get.
                        if (!AnalyzeComplexMasks(ref controllerInfos, configData.AdditionalData[0].MaskBindingCollection, i, fullControllersList))
                        {
                            Tracer.TraceWrite(
                                "ConfigDataAnalyzer: Error! CompileComplexMasks FALSE");
                        }
                    }
                    else // Shift 1..N
                    {
                        if (!AnalyzeComplexMasksShift(ref controllerInfos, configData, i, fullControllersList))
                        {
                            Tracer.TraceWrite(
                                "ConfigDataAnalyzer: Error! AnalyzeComplexMasksShift FALSE");
                        }
                    }

                    foreach (ControllerProfileInfoCollection controllerInfo in controllerInfos)
                    {
                        // controllerIndex is checked only here, at the start of each collection.
                        // Once it reaches 15 it no longer grows, so every remaining collection on
                        // this layer is skipped. Increments made inside a single collection can
                        // still carry it past 15, for example a built-in keypad and mouse, or a
                        // multi-device keyboard collection.
                        if (controllerIndex >= 15)
                        {
                            continue;
                        }

                        // A gamepad collection counts only if at least one profile has a nonzero
                        // type. A collection whose profiles are all zero is passed over without
                        // consuming a controller index.
                        if (controllerInfo.ControllerFamily == ControllerFamily.Gamepad &&
                            controllerInfo.ControllerProfileInfos.Any(x => x.ControllerType != 0))
                        {
                            MainXBBindingCollection mainXBBindingCollection = null;
                            ulong id = 0;

                            ControllerTypeEnum controllerType = ControllerTypeEnum.Unknown;

                            Guid containerId = Guid.Empty;

                            // These defaults stay in effect only when no profile in the collection
                            // has a gamepad type, and in that case controllerType also stays
                            // Unknown.
                            bool analogTriggersPresent = true;
                            bool gyroscopePresent = true;

                            bool isSubConfigCopyUsed = false;

                            // The first profile whose type is a gamepad supplies id, type,
                            // container and capabilities, and the loop stops there. Later gamepad
                            // profiles in the same collection contribute nothing. Gyro support
                            // counts as present when either a gyroscope or an accelerometer is
                            // reported.
                            foreach (ControllerProfileInfo controllerProfileInfo in controllerInfo.ControllerProfileInfos)
                            {
                                if (controllerProfileInfo.ControllerType.IsGamepad())
                                {
                                    id = controllerProfileInfo.Id;
                                    controllerType = controllerProfileInfo.ControllerType;
                                    containerId = controllerProfileInfo.ContainerId;
                                    analogTriggersPresent = controllerProfileInfo.AnalogTriggersPresent;
                                    gyroscopePresent = controllerProfileInfo.GyroscopePresent ||
                                                            controllerProfileInfo.AccelerometerPresent;
                                    break;
                                }
                            }

                            // Each gamepad uses the sub-config at its own gamepad index. When that
                            // is missing, gamepads after the first fall back to sub-config 0 and
                            // set the copy flag. Example: with two gamepads and only sub-config 0,
                            // gamepad 0 gets its own bindings and gamepad 1 gets the same bindings
                            // with isSubConfigCopyUsed true. Gamepad 0 without a sub-config gets
                            // no bindings.
                            if (configData.IsSubConfigGamepadExist(gamepadIndex))
                            {
                                mainXBBindingCollection =
                                    configData.FindSubConfigGamepad(gamepadIndex)?.MainXBBindingCollection;
                            }
                            else if (gamepadIndex > 0 && configData.IsSubConfigGamepadExist((byte)0))
                            {
                                isSubConfigCopyUsed = true;
                                mainXBBindingCollection =
                                    configData.FindSubConfigGamepad((byte)0)?.MainXBBindingCollection;
                            }

                            // Without bindings, or without a gamepad-type profile, nothing is
                            // analyzed and gamepadIndex does not advance. controllerIndex still
                            // advances further down.
                            if (mainXBBindingCollection != null && controllerType.IsGamepad())
                            {
                                // Analyze default Shift0 bindings
                                if (i == 0) // Shift 0
                                {
                                    // The base gamepad analyzer receives the sub-config copy flag,
                                    // so it can tell fallback bindings from the gamepad's own.
                                    if (!AnalyzeGamepad(ref controllerInfos, controllerIndex, id, controllerType,
                                            mainXBBindingCollection, licenseData, analogTriggersPresent,
                                            gyroscopePresent, isJoyconPair, gamepadIndex, virtualGamepadMapping,
                                            hideOriginalGamepad, isSubConfigCopyUsed))
                                    {
                                        Tracer.TraceWrite(
                                            "ConfigDataAnalyzer: Error! AnalyzeGamepad return FALSE");
                                    }
                                }
                                else // Analyze Gamepad bindings Shift 1..N
                                {
                                    // The gamepad shift analyzer numbers shifts from zero, hence i
                                    // - 1.
                                    if (!AnalyzeGamepadShift(ref controllerInfos, controllerIndex, id, controllerType,
                                            mainXBBindingCollection, licenseData, i - 1, analogTriggersPresent,
                                            gyroscopePresent, isJoyconPair, gamepadIndex, virtualGamepadMapping,
                                            hideOriginalGamepad, isSubConfigCopyUsed))
                                    {
                                        Tracer.TraceWrite(
                                            "ConfigDataAnalyzer: Error! AnalyzeGamepadShift return FALSE");
                                    }
                                }

                                // Only analyzed gamepads consume a gamepad index, so the next
                                // analyzed gamepad looks up the next sub-config.
                                gamepadIndex++;

                                // A built-in keypad is found through the full controller list, as
                                // an entry of type BuiltInKeyboard with the gamepad's ContainerId.
                                // It takes the controller index right after the gamepad.
                                if (controllerType.IsGamepadWithBuiltInAnyKeypad() && fullControllersList != null &&
                                    fullControllersList.Exists(x => (x.Type == (uint)ControllerTypeEnum.BuiltInKeyboard) && (x.ContainerId == containerId)))
                                {
                                    controllerIndex++;
                                    // Find uses the same predicate as the Exists check above, so
                                    // keypadFullInfo is the first BuiltInKeyboard entry with this
                                    // ContainerId.
                                    REWASD_CONTROLLER_INFO keypadFullInfo = fullControllersList.Find(x =>
                                        (x.Type == (uint)ControllerTypeEnum.BuiltInKeyboard) && (x.ContainerId == containerId));
                                    // A one-profile keyboard-family collection is built on the
                                    // spot so the peripheral analyzers can treat the keypad like a
                                    // stand-alone keyboard. Its single profile is typed Consumer
                                    // and carries the keypad's own id, vendor, product and
                                    // container.
                                    ControllerProfileInfoCollection keyboardGenericCollection =
                                        new ControllerProfileInfoCollection
                                        {
                                            ControllerFamily = ControllerFamily.Keyboard,
                                            ControllerProfileInfos = new ControllerProfileInfo[1]
                                        };
                                    keyboardGenericCollection.ControllerProfileInfos[0] =
                                        new ControllerProfileInfo
                                        {
                                            Id = keypadFullInfo.Id,
                                            ControllerType = ControllerTypeEnum.Consumer,
                                            VendorId = keypadFullInfo.VendorId,
                                            ProductId = keypadFullInfo.ProductId,
                                            ContainerId = keypadFullInfo.ContainerId
                                        };

                                    // The entry is registered under the gamepad's id, not the
                                    // keypad's, with type Consumer and gamepad index 0.
                                    // FindControllerInfo's id fallback can therefore reach it
                                    // through the gamepad id. keyboardIndex is passed as it stands
                                    // and the keypad never advances it, so the next stand-alone
                                    // keyboard gets the same keyboard index.
                                    GetControllerInfo(
                                        ref controllerInfos,
                                        controllerIndex,
                                        id,
                                        ControllerTypeEnum.Consumer,
                                        0,
                                        keyboardIndex,
                                        0);

                                    // Analyze default Shift0 bindings
                                    if (i == 0) // Shift 0
                                    {
                                        // The keypad's bindings come from the gamepad's own
                                        // binding collection, not from a keyboard sub-config.
                                        // Unlike the other analyzer calls, a false result here is
                                        // not traced.
                                        AnalyzePeripheral(ref controllerInfos, controllerIndex,
                                            keyboardGenericCollection, mainXBBindingCollection, licenseData,
                                            keyboardIndex, mouseIndex);
                                    }
                                    else // Analyze Gamepad bindings Shift 1..N
                                    {
                                        // On shift layers the keypad takes the gamepad's copy
                                        // flag. A gamepad using sub-config 0 as a fallback
                                        // therefore marks its keypad as a copy too.
                                        AnalyzePeripheralShift(ref controllerInfos, controllerIndex,
                                            keyboardGenericCollection, mainXBBindingCollection, licenseData, i - 1,
                                            keyboardIndex, mouseIndex, isSubConfigCopyUsed);
                                    }
                                }

                                // Same pattern for a built-in touchpad mouse: a BuiltInMouse entry
                                // with the same ContainerId, placed on the next controller index.
                                // That index is one further on when a keypad was added as well.
                                if (controllerType.IsGamepadWithBuiltInMouse() && fullControllersList != null &&
                                    fullControllersList.Exists(x => (x.Type == (uint)ControllerTypeEnum.BuiltInMouse) && (x.ContainerId == containerId)))
                                {
                                    controllerIndex++;
                                    REWASD_CONTROLLER_INFO touchpadmouseFullInfo = fullControllersList.Find(x =>
                                        (x.Type == (uint)ControllerTypeEnum.BuiltInMouse) && (x.ContainerId == containerId));
                                    ControllerProfileInfoCollection mouseGenericCollection =
                                        new ControllerProfileInfoCollection
                                        {
                                            ControllerFamily = ControllerFamily.Mouse,
                                            ControllerProfileInfos = new ControllerProfileInfo[1]
                                        };
                                    mouseGenericCollection.ControllerProfileInfos[0] =
                                        new ControllerProfileInfo
                                        {
                                            Id = touchpadmouseFullInfo.Id,
                                            ControllerType = ControllerTypeEnum.Mouse,
                                            VendorId = touchpadmouseFullInfo.VendorId,
                                            ProductId = touchpadmouseFullInfo.ProductId,
                                            ContainerId = touchpadmouseFullInfo.ContainerId
                                        };

                                    // A copy of the caller's license with advanced mapping forced
                                    // on and the other listed flags carried over unchanged. It is
                                    // used only for the gamepad types the check at the analyzer
                                    // calls below selects; every other gamepad's mouse gets the
                                    // caller's license as passed in.
                                    LicenseData mouseGenericCollectionLicenceData =
                                        new LicenseData
                                        {
                                            IsAdvancedMappingFeatureUnlocked = true,
                                            IsMacroFeatureUnlocked = licenseData.IsMacroFeatureUnlocked,
                                            IsMobileControllerFeatureUnlocked =
                                                licenseData.IsMobileControllerFeatureUnlocked,
                                            IsSlotFeatureUnlocked = licenseData.IsSlotFeatureUnlocked,
                                            IsToggleFeatureUnlocked = licenseData.IsToggleFeatureUnlocked,
                                            IsTurboFeatureUnlocked = licenseData.IsTurboFeatureUnlocked,
                                            IsRadialMenuFeatureUnlocked = licenseData.IsRadialMenuFeatureUnlocked
                                        };

                                    // Registered under the gamepad's id with type Mouse, keyboard
                                    // index 0 and the current mouseIndex. The gamepad branch never
                                    // advances mouseIndex, so a later stand-alone mouse gets the
                                    // same mouse index.
                                    GetControllerInfo(
                                        ref controllerInfos,
                                        controllerIndex,
                                        id,
                                        ControllerTypeEnum.Mouse,
                                        0,
                                        0,
                                        mouseIndex);

                                    // Analyze default Shift0 bindings
                                    if (i == 0) // Shift 0
                                    {
                                        // The mouse bindings again come from the gamepad's binding
                                        // collection, and the return value is not checked.
                                        AnalyzePeripheral(ref controllerInfos, controllerIndex,
                                            mouseGenericCollection, mainXBBindingCollection,
                                            controllerType.IsAzeronCyro() ?
                                                mouseGenericCollectionLicenceData
                                                : licenseData,
                                            keyboardIndex, mouseIndex);
                                    }
                                    else // Analyze Gamepad bindings Shift 1..N
                                    {
                                        AnalyzePeripheralShift(ref controllerInfos, controllerIndex,
                                            mouseGenericCollection, mainXBBindingCollection,
                                            controllerType.IsAzeronCyro() ?
                                                mouseGenericCollectionLicenceData
                                                : licenseData,
                                            i - 1,
                                            keyboardIndex, mouseIndex, isSubConfigCopyUsed);
                                    }
                                }
                            }

                            // Every gamepad collection with a nonzero type advances the controller
                            // index here, whether or not bindings were found. Example: a gamepad
                            // at index 0 with both a built-in keypad and a built-in mouse uses 0,
                            // 1 and 2, and the next collection starts at 3.
                            controllerIndex++;
                        }

                        // This is a separate if rather than an else, but a collection has a single
                        // family, so at most one of the two blocks runs for it.
                        if (controllerInfo.ControllerFamily == ControllerFamily.Keyboard ||
                            controllerInfo.ControllerFamily == ControllerFamily.Mouse)
                        {
                            if (controllerInfo.ControllerProfileInfos.Any(x => x.ControllerType != 0))
                            {
                                MainXBBindingCollection mainXBBindingCollection = null;

                                bool isSubConfigCopyUsed = false;

                                // Keyboards and mice are counted separately. Each looks up its
                                // sub-config by keyboardIndex or mouseIndex, with the same
                                // fallback to sub-config 0 and the same copy flag that gamepads
                                // use.
                                if (controllerInfo.ControllerFamily == ControllerFamily.Keyboard)
                                {
                                    if (configData.IsSubConfigKeyboardExist(keyboardIndex))
                                    {
                                        mainXBBindingCollection =
                                            configData.FindSubConfigKeyboard(keyboardIndex)?.MainXBBindingCollection;
                                    }
                                    else if (keyboardIndex > 0 && configData.IsSubConfigKeyboardExist((byte)0))
                                    {
                                        isSubConfigCopyUsed = true;
                                        mainXBBindingCollection =
                                            configData.FindSubConfigKeyboard((byte)0)?.MainXBBindingCollection;
                                    }
                                }

                                if (controllerInfo.ControllerFamily == ControllerFamily.Mouse)
                                {
                                    if (configData.IsSubConfigMouseExist(mouseIndex))
                                    {
                                        mainXBBindingCollection =
                                            configData.FindSubConfigMouse(mouseIndex)?.MainXBBindingCollection;
                                    }
                                    else if (mouseIndex > 0 && configData.IsSubConfigMouseExist((byte)0))
                                    {
                                        isSubConfigCopyUsed = true;
                                        mainXBBindingCollection =
                                            configData.FindSubConfigMouse((byte)0)?.MainXBBindingCollection;
                                    }
                                }
                                
                                // Without bindings the collection is skipped, and its keyboard or
                                // mouse index is not consumed. Its controller indices are still
                                // consumed below, one per nonzero-type profile.
                                if (mainXBBindingCollection != null)
                                {
                                    // Analyze default Shift0 bindings
                                    if (i == 0) // Shift 0
                                    {
                                        // The whole collection is passed with the controller index
                                        // of its first device, so every device in it is analyzed
                                        // in one call.
                                        if (!AnalyzePeripheral(ref controllerInfos, controllerIndex, controllerInfo, mainXBBindingCollection, licenseData,
                                            keyboardIndex,
                                            mouseIndex))
                                        {
                                            Tracer.TraceWrite(
                                                "ConfigDataAnalyzer: Error! AnalyzePeripheral return FALSE");
                                        }
                                    }
                                    else // Analyze Keyboard\Mouse bindings Shift 1..N
                                    {
                                        if (!AnalyzePeripheralShift(ref controllerInfos, controllerIndex, controllerInfo, mainXBBindingCollection, licenseData,
                                            i - 1,
                                            keyboardIndex, mouseIndex, isSubConfigCopyUsed))
                                        {
                                            Tracer.TraceWrite(
                                                "ConfigDataAnalyzer: Error! AnalyzePeripheralShift return FALSE");
                                        }
                                    }

                                    // Increase index for next controller 
                                    switch (controllerInfo.ControllerFamily)
                                    {
                                        // Only one keyboard or mouse index is used per collection,
                                        // however many devices it holds. The controller index then
                                        // advances by one per nonzero-type profile, so a
                                        // collection with two keyboard profiles moves it from 1 to
                                        // 3.
                                        case ControllerFamily.Keyboard:
                                            keyboardIndex++;
                                            break;
                                        case ControllerFamily.Mouse:
                                            mouseIndex++;
                                            break;
                                    }
                                }

                                // Increase index for next controller 
                                controllerIndex += (byte)(controllerInfo.ControllerProfileInfos.Count(x => x.ControllerType != 0));
                            }
                        }
                    }
                }

            }

            /// <summary>
            /// Each entry, in list order, gets the same running button index by ref. Whatever one
            /// entry advances it by shifts the starting point for the next. The final value is left
            /// in currentVirtualGlobalButtonIndex for the caller.
            /// </summary>
            public void GenerateControllersDigitalButtonBitmask(ref UInt32 currentVirtualGlobalButtonIndex,
                ref VirtualGlobalButtons virtualGlobalButtons,
                bool virtualGamepadMapping,
                bool hideOriginalGamepad,
                String traceWriteTag)
            {
                foreach (ControllerInfo controllerInfo in _controllerInfoList)
                {
                    controllerInfo.GenerateControllerDigitalButtonBitmask(ref currentVirtualGlobalButtonIndex, ref virtualGlobalButtons, virtualGamepadMapping, hideOriginalGamepad, traceWriteTag);
                }
            }

            /// <summary>
            /// Serializes the entries into one byte array of tagged records. Each record starts
            /// with a MapResultDataTypeEnum tag, followed by a slot index and little-endian value
            /// bytes, or by index bitmask bytes and slot numbers.
            /// </summary>
            public byte[] ProcessControllersDigitalButtonBitmask(String traceWriteTag)
            {
                // All is true on an empty list, so the method also returns null when there are no
                // entries.
                if (_controllerInfoList.All(x => x.TotalBaseVirtualGlobalButtons == 0))
                {
                    return null;
                }

                List<byte[]> bytesList = new List<byte[]>();

                // Both slot counters start from fixed values and advance for each emitted
                // controller. The slot numbers therefore depend only on the order and kind of the
                // entries that have nonzero totals.
                byte baseVirtualGlobalButtonIndex = 75; // [hardcoded] 
                byte baseMaskGlobalButtonIndex = 5; // [hardcoded] 

                String traceWriteTagVbg = $"{traceWriteTag} VGB";

                foreach (ControllerInfo controllerInfo in _controllerInfoList)
                {
                    // Entries without base virtual global buttons produce no bytes and consume no
                    // slots.
                    if (controllerInfo.TotalBaseVirtualGlobalButtons == 0)
                    {
                        continue;
                    }

                    // Each emitted controller is traced with its index, id, type, bitmasks and the
                    // slot numbers it will use.
                    Tracer.TraceWriteTag(traceWriteTagVbg, $"---");

                    Tracer.TraceWriteTag(traceWriteTagVbg,
                        $"ControllerIndex {controllerInfo.ControllerIndex} / " +
                        $"Id {controllerInfo.Id} / " +
                        $"Type {XBEliteWPF.Utils.Extensions.ControllerTypeExtensions.GetDescription(controllerInfo.ControllerType)}");

                    Tracer.TraceWriteTag(traceWriteTagVbg,
                        $"ControllerIndexBitmask: [bits: {Convert.ToString(controllerInfo.ControllerIndexBitmask, 2)}]");

                    Tracer.TraceWriteTag(traceWriteTagVbg,
                        $"BaseVirtualGlobalButtons: {controllerInfo.BaseVirtualGlobalButtons}");

                    Tracer.TraceWriteTag(
                        traceWriteTagVbg, $"    Total Base VBG = {controllerInfo.TotalBaseVirtualGlobalButtons}");

                    Tracer.TraceWriteTag(
                        traceWriteTagVbg, $"    BaseVirtual = {baseVirtualGlobalButtonIndex}");

                    Tracer.TraceWriteTag(
                        traceWriteTagVbg, $"        BaseVirtual Value = {controllerInfo.BaseVirtualGlobalButtons}");

                    Tracer.TraceWriteTag(
                        traceWriteTagVbg, $"    BaseMask = {baseMaskGlobalButtonIndex}");

                    // Gamepads and mice share one 21-byte layout. It holds a U64 mask record (tag,
                    // mask slot, 8 bytes) and a U32 record for BaseVirtualGlobalButtons (tag,
                    // virtual slot, 4 bytes). A GAMEPAD_BITMASK record follows (tag, low and high
                    // byte of ControllerIndexBitmask, mask slot, virtual slot). An entry of a type
                    // matching neither branch is traced above but writes nothing and takes no
                    // slots.
                    if (controllerInfo.ControllerType.IsGamepad() || controllerInfo.ControllerType.IsMouse())
                    {
                        // A gamepad writes its GamepadBitmask and a mouse its MouseBitmask.
                        UInt64 mask = controllerInfo.ControllerType.IsGamepad()
                            ? controllerInfo.GamepadBitmask
                            : controllerInfo.MouseBitmask;
                        // Value bytes are written least significant first, so a mask of 0x0102
                        // gives 0x02, 0x01 and six zero bytes. ControllerIndexBitmask is split
                        // with % 256 and / 256 into low and high byte, so 0b110 (6) gives 0x06
                        // then 0x00.
                        bytesList.Add(new byte[]
                        {
                            (byte) MapResultDataTypeEnum.U64,
                            baseMaskGlobalButtonIndex,
                            (byte) (mask & 0xff),
                            (byte) ((mask >> 8) & 0xff),
                            (byte) ((mask >> 16) & 0xff),
                            (byte) ((mask >> 24) & 0xff),
                            (byte) ((mask >> 32) & 0xff),
                            (byte) ((mask >> 40) & 0xff),
                            (byte) ((mask >> 48) & 0xff),
                            (byte) ((mask >> 56) & 0xff),
                            (byte) MapResultDataTypeEnum.U32,
                            baseVirtualGlobalButtonIndex,
                            (byte) ((controllerInfo.BaseVirtualGlobalButtons) & 0xff),
                            (byte) ((controllerInfo.BaseVirtualGlobalButtons >> 8) & 0xff),
                            (byte) ((controllerInfo.BaseVirtualGlobalButtons >> 16) & 0xff),
                            (byte) ((controllerInfo.BaseVirtualGlobalButtons >> 24) & 0xff),
                            (byte) MapResultDataTypeEnum.GAMEPAD_BITMASK,
                            (byte) (controllerInfo.ControllerIndexBitmask % (0xffU + 1)),
                            (byte) (controllerInfo.ControllerIndexBitmask / (0xffU + 1)),
                            baseMaskGlobalButtonIndex,
                            baseVirtualGlobalButtonIndex
                        });

                        // The mask is cast to long only so Convert.ToString can print it in base
                        // 2.
                        Tracer.TraceWriteTag(traceWriteTagVbg,
                            $"        BaseMask Value = " +
                            $"[{Convert.ToString((long)mask, 2)}] 0x{mask:X}");

                        // A gamepad or mouse uses one mask slot and one virtual slot.
                        baseMaskGlobalButtonIndex++;
                        baseVirtualGlobalButtonIndex++;
                    }
                    else if (controllerInfo.ControllerType.IsAnyKeyboardTypes())
                    {
                        // The keyboard layout is 51 bytes. A U32 virtual record comes first, then
                        // four U64 records for KeyboardBitmask[0] to [3] at mask slots base to
                        // base + 3. A KEYBOARD_BITMASK record with the index bitmask bytes, the
                        // first mask slot and the virtual slot closes it. KeyboardBitmask must
                        // hold at least four elements.
                        bytesList.Add(new byte[]
                        {
                            (byte)MapResultDataTypeEnum.U32,
                            baseVirtualGlobalButtonIndex,
                            (byte) ((controllerInfo.BaseVirtualGlobalButtons) & 0xff),
                            (byte) ((controllerInfo.BaseVirtualGlobalButtons >> 8) & 0xff),
                            (byte) ((controllerInfo.BaseVirtualGlobalButtons >> 16) & 0xff),
                            (byte) ((controllerInfo.BaseVirtualGlobalButtons >> 24) & 0xff),
                            (byte) MapResultDataTypeEnum.U64,
                            baseMaskGlobalButtonIndex,
                            (byte) ((controllerInfo.KeyboardBitmask[0]) & 0xff),
                            (byte) ((controllerInfo.KeyboardBitmask[0] >> 8) & 0xff),
                            (byte) ((controllerInfo.KeyboardBitmask[0] >> 16) & 0xff),
                            (byte) ((controllerInfo.KeyboardBitmask[0] >> 24) & 0xff),
                            (byte) ((controllerInfo.KeyboardBitmask[0] >> 32) & 0xff),
                            (byte) ((controllerInfo.KeyboardBitmask[0] >> 40) & 0xff),
                            (byte) ((controllerInfo.KeyboardBitmask[0] >> 48) & 0xff),
                            (byte) ((controllerInfo.KeyboardBitmask[0] >> 56) & 0xff),
                            (byte) MapResultDataTypeEnum.U64,
                            (byte) (baseMaskGlobalButtonIndex + 1),
                            (byte) ((controllerInfo.KeyboardBitmask[1]) & 0xff),
                            (byte) ((controllerInfo.KeyboardBitmask[1] >> 8) & 0xff),
                            (byte) ((controllerInfo.KeyboardBitmask[1] >> 16) & 0xff),
                            (byte) ((controllerInfo.KeyboardBitmask[1] >> 24) & 0xff),
                            (byte) ((controllerInfo.KeyboardBitmask[1] >> 32) & 0xff),
                            (byte) ((controllerInfo.KeyboardBitmask[1] >> 40) & 0xff),
                            (byte) ((controllerInfo.KeyboardBitmask[1] >> 48) & 0xff),
                            (byte) ((controllerInfo.KeyboardBitmask[1] >> 56) & 0xff),
                            (byte) MapResultDataTypeEnum.U64,
                            (byte) (baseMaskGlobalButtonIndex + 2),
                            (byte) ((controllerInfo.KeyboardBitmask[2]) & 0xff),
                            (byte) ((controllerInfo.KeyboardBitmask[2] >> 8) & 0xff),
                            (byte) ((controllerInfo.KeyboardBitmask[2] >> 16) & 0xff),
                            (byte) ((controllerInfo.KeyboardBitmask[2] >> 24) & 0xff),
                            (byte) ((controllerInfo.KeyboardBitmask[2] >> 32) & 0xff),
                            (byte) ((controllerInfo.KeyboardBitmask[2] >> 40) & 0xff),
                            (byte) ((controllerInfo.KeyboardBitmask[2] >> 48) & 0xff),
                            (byte) ((controllerInfo.KeyboardBitmask[2] >> 56) & 0xff),
                            (byte) MapResultDataTypeEnum.U64,
                            (byte) (baseMaskGlobalButtonIndex + 3),
                            (byte) ((controllerInfo.KeyboardBitmask[3]) & 0xff),
                            (byte) ((controllerInfo.KeyboardBitmask[3] >> 8) & 0xff),
                            (byte) ((controllerInfo.KeyboardBitmask[3] >> 16) & 0xff),
                            (byte) ((controllerInfo.KeyboardBitmask[3] >> 24) & 0xff),
                            (byte) ((controllerInfo.KeyboardBitmask[3] >> 32) & 0xff),
                            (byte) ((controllerInfo.KeyboardBitmask[3] >> 40) & 0xff),
                            (byte) ((controllerInfo.KeyboardBitmask[3] >> 48) & 0xff),
                            (byte) ((controllerInfo.KeyboardBitmask[3] >> 56) & 0xff),
                            (byte) MapResultDataTypeEnum.KEYBOARD_BITMASK,
                            (byte) (controllerInfo.ControllerIndexBitmask % (0xffU + 1)),
                            (byte) (controllerInfo.ControllerIndexBitmask / (0xffU + 1)),
                            baseMaskGlobalButtonIndex,
                            baseVirtualGlobalButtonIndex
                        });

                        // Each of the four keyboard mask words is traced in binary and hex.
                        Tracer.TraceWriteTag(traceWriteTagVbg,
                            $"        BaseMask Value [0] = " +
                            $"[bits: {Convert.ToString((long)controllerInfo.KeyboardBitmask[0], 2)}] 0x{controllerInfo.KeyboardBitmask[0]:X}");
                        Tracer.TraceWriteTag(traceWriteTagVbg,
                            $"        BaseMask Value [1] = " +
                            $"[bits: {Convert.ToString((long)controllerInfo.KeyboardBitmask[1], 2)}] 0x{controllerInfo.KeyboardBitmask[1]:X}");
                        Tracer.TraceWriteTag(traceWriteTagVbg,
                            $"        BaseMask Value [2] = " +
                            $"[bits: {Convert.ToString((long)controllerInfo.KeyboardBitmask[2], 2)}] 0x{controllerInfo.KeyboardBitmask[2]:X}");
                        Tracer.TraceWriteTag(traceWriteTagVbg,
                            $"        BaseMask Value [3] = " +
                            $"[bits: {Convert.ToString((long)controllerInfo.KeyboardBitmask[3], 2)}] 0x{controllerInfo.KeyboardBitmask[3]:X}");

                        // A keyboard uses four mask slots but only one virtual slot. Example: a
                        // gamepad then a keyboard; the gamepad gets mask 5 and virtual 75, the
                        // keyboard gets virtual 76 and masks 6 to 9, and a third entry would start
                        // at mask 10 and virtual 77.
                        baseMaskGlobalButtonIndex += 4;
                        baseVirtualGlobalButtonIndex++;
                    }
                }

                Tracer.TraceWriteTag(traceWriteTagVbg,
                        $"---");

                // A fixed three-byte CONTROLLERTYPE record follows the controller records and is
                // written exactly as given.
                byte[] save = new byte[] { (byte)MapResultDataTypeEnum.CONTROLLERTYPE, 0x02, (byte)ControllerTypeEnum.Gamepad };
                bytesList.Add(save);

                // The total covers every controller record plus the three-byte record just added.
                int totalByteCount = XBUtils.GetListRangeElementsTotalSize(ref bytesList, 0, bytesList.Count);

                // The goto offset is the negated length of the whole block, including the goto's
                // own three bytes. Example: one gamepad record (21) plus the CONTROLLERTYPE record
                // (3) gives 24, so indexCount is -27.
                int indexCount = 0x00-(totalByteCount + 3);

                // Only the low 16 bits of the two's-complement value are written, low byte first.
                // For -27 that is 0xFFE5, written as 0xE5 then 0xFF.
                byte indexCountLo = (byte)((indexCount) & 0xff);
                byte indexCountHi = (byte)((indexCount >> 8) & 0xff);

                byte[] endLabelBytes = new byte[] {
                    (byte)MapResultDataTypeEnum.LABEL_GOTO,
                    indexCountLo,
                    indexCountHi,
                };
                // The goto has to stay the last record, because its offset was computed from the
                // size of everything before it.
                bytesList.Add(endLabelBytes);

                // The records are joined in the order they were added to give one flat byte array.
                return bytesList.SelectMany(x => x).ToArray();
            }


            /// <summary>
            /// Returns the ControllerInfo with the given controller index and type,
            /// creating and registering a new one if it does not exist yet
            /// </summary>
            public ControllerInfo GetControllerInfo(ref ControllerProfileInfoCollection[] controllerInfos,
                byte controllerIndex, UInt64 id, ControllerTypeEnum controllerType, byte gamepadIndex,
                byte keyboardIndex = 0, byte mouseIndex = 0)
            {
                // Entries are keyed by the pair of controller index and type, so one index can
                // hold several entries of different types. The id is not part of the key.
                ControllerInfo controllerInfo;

                // Only a newly created entry has its ControllerIndexBitmask adjusted below. An
                // existing entry is returned as it is, even if id or the device indices passed now
                // differ.
                if (!ControllerInfoList.Exists(
                    x => x.ControllerIndex == controllerIndex && (x.ControllerType == controllerType)))
                {
                    // Create new object if is not exist
                    controllerInfo =
                        new ControllerInfo(_layerTotal, controllerIndex, id, controllerType, gamepadIndex, keyboardIndex,
                            mouseIndex);

                    // The bitmask adjustment runs only when some collection holds a profile with
                    // this id. Otherwise the entry keeps the bitmask its constructor gave it.
                    if (controllerInfos.Any(x => x.ControllerProfileInfos.Any(y => y.Id == id)))
                    {
                        // last counts the nonzero-type profiles in the collections ahead of the
                        // one holding the id. last + i is then a device's position among all
                        // nonzero-type profiles. currentControllerTypeBitmask collects one bit per
                        // matching profile, and addControllerTypeBitmaskCount counts the bits set.
                        int last = 0;
                        int currentControllerTypeBitmask = 0;
                        int addControllerTypeBitmaskCount = 0;

                        foreach (ControllerProfileInfoCollection controllerProfileInfoCollection in controllerInfos)
                        {
                            if (controllerProfileInfoCollection.ControllerProfileInfos.All(x => x.Id != id))
                            {
                                // The byte cast wraps the running count at 256.
                                last = (byte)(last + controllerProfileInfoCollection.ControllerProfileInfos.Count(x => x.ControllerType != 0));
                            }
                            else
                            {
                                // Only keyboard and mouse collections can contribute bits. For a
                                // gamepad collection holding the id no bit is set, so the
                                // constructor's bitmask stays.
                                if (controllerProfileInfoCollection.ControllerFamily == ControllerFamily.Keyboard ||
                                    controllerProfileInfoCollection.ControllerFamily == ControllerFamily.Mouse)
                                {
                                    int i = 0;
                                    foreach (ControllerProfileInfo controllerProfileInfo in controllerProfileInfoCollection.ControllerProfileInfos)
                                    {
                                        if (controllerProfileInfo.ControllerType != 0)
                                        {
                                            // Every profile of the requested type in that
                                            // collection gets a bit, not only the one whose id
                                            // matched. Example: one gamepad profile ahead (last =
                                            // 1) and a keyboard collection with two Keyboard
                                            // profiles set bits 1 and 2. That gives 0b110 = 6 with
                                            // a count of 2.
                                            if (controllerProfileInfo.ControllerType == controllerType)
                                            {
                                                currentControllerTypeBitmask |= 1 << (byte)(last + i);
                                                addControllerTypeBitmaskCount++;
                                            }
                                            // i counts only nonzero-type profiles, the same way
                                            // last is accumulated, so positions line up across
                                            // collections.
                                            i++;
                                        }
                                    }
                                }

                                // The bitmask is replaced only when at least two profiles matched;
                                // a single match keeps the constructor's bitmask. Bits at
                                // positions 16 and above are dropped by the UInt16 cast.
                                if (currentControllerTypeBitmask != 0 && addControllerTypeBitmaskCount > 1)
                                {
                                    if (controllerInfo.ControllerIndexBitmask != (UInt16)currentControllerTypeBitmask)
                                    {
                                        Tracer.TraceWrite(
                                            $"ConfigDataAnalyzer:GetControllerInfo: Warning! Change ControllerIndexBitmask for Id {id}: " +
                                            $"Old bitmask {Convert.ToString(controllerInfo.ControllerIndexBitmask, 2)} " +
                                            $"New bitmask {Convert.ToString(currentControllerTypeBitmask, 2)} ");

                                        controllerInfo.SetControllerIndexBitmask((UInt16)currentControllerTypeBitmask);
                                    }
                                }

                                // Only the first collection that contains the id is examined.
                                break;
                            }
                        }
                    }

                    ControllerInfoList.Add(controllerInfo);
                }
                else
                {
                    controllerInfo = ControllerInfoList.FirstOrDefault(x =>
                        (x.ControllerIndex == controllerIndex) && (x.ControllerType == controllerType));
                }

                // A null here is traced and returned, so callers have to handle a null entry.
                if (controllerInfo == null)
                {
                    Tracer.TraceWrite("ConfigDataAnalyzer:GetControllerInfo: Error! ControllerInfo is NULL");
                    return null;
                }

                return controllerInfo;
            }

            /// <summary>
            /// Looks up by controller index and type first, then falls back to id and type, and
            /// returns the first match of either. Entries registered for a built-in keypad or mouse
            /// carry their gamepad's id, so the fallback can reach them. Returns null when neither
            /// lookup matches.
            /// </summary>
            public ControllerInfo FindControllerInfo(byte controllerIndex, UInt64 id,
                ControllerTypeEnum controllerType)
            {
                if (ControllerInfoList.Exists(x => x.ControllerIndex == controllerIndex && (x.ControllerType == controllerType)))
                {
                    return ControllerInfoList.Find(x => x.ControllerIndex == controllerIndex && (x.ControllerType == controllerType));
                }

                if (ControllerInfoList.Exists(x => x.Id == id && (x.ControllerType == controllerType)))
                {
                    return ControllerInfoList.Find(x => x.Id == id && (x.ControllerType == controllerType));
                }

                return null;
            }
        }
    }
}
