/*
 * Compiles one .rewasd config into a single controller profile slot. It parses the file, places
 * shared button routines at the top of the profile's macro table, and checks the virtual gamepad
 * and any external output device. It also runs preflight checks that can cancel the apply with a
 * message box, or with an enable-remap dialog returned to the caller. It then compiles global
 * buttons, then layer 0, then each shift layer over the connected controllers. The helpers share
 * the remap grid, the macro list, macroCounter, currentMacroIndex and totalMacroSizeError by
 * reference. Finally the layer manager runs, and the layer-0 remaps and concatenated macros are
 * written into the profile, below the static table limit that was reset at the start and lowered
 * after the shared routines were placed.
 */
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.View.SecondaryWindows;
using BelsaZo;
using Microsoft.Win32;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Management;
using XBEliteWPF.DataModels.ControllerProfileInfo;
using XBEliteWPF.Infrastructure;
using XBEliteWPF.Infrastructure.ExternalDeviceRelations;
using XBEliteWPF.Infrastructure.ExternalDevices;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.XBEliteService;
using XBEliteWPF.Services.Interfaces;
using XBEliteWPF.Utils;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtilModel;

namespace reWASDCommon.MacroCompilers
{
    public static partial class MacroCompiler
    {
        /// <summary>
        /// Returns true only when every stage has run and the slot macros fit below
        /// MaxRewasdMacroTableSize. Each other exit returns false, some with shouldCancelApply set
        /// and, in enable-remap calls, a dialog added to enableRemapResponse. Every need*Feature
        /// flag is reset here and raised by the helpers through ref. The two skipSteam ref flags
        /// are set to true once their check has fired, so passing the same variables into later
        /// calls bypasses those checks. Optional lists may be null; each use below checks for that
        /// before reading them.
        /// </summary>
        public static bool CompileConfigToControllerProfileSlot(
            ref REWASD_CONTROLLER_PROFILE controllerProfile,
            ref uint macroCounter,
            Slot slot,
            string configPath,
            out bool needMacroFeature,
            out bool needAdvancedMappingFeature,
            out bool needRapidFireFeature,
            out bool needMobileControllerFeature,
            out bool needRadialMenuFeature,
            ref string needFeatureAdditionalInfo,
            out uint totalMacroSizeError,
            out List<Byte[]> slotMacroList,
            uint initSlotMacroIndex,
            LicenseData licenseData,
            out bool shouldCancelApply,
            out bool shouldReloadConfig,
            out ApplyResultStatus errorStatus,
            IUserSettingsService userSettingsService,
            ref bool skipSteamExtendedWarning,
            ref bool skipSteamExtendedBsodWarning,
            bool sendStatistics = false,
            ControllerProfileInfoCollection[] controllerInfos = null,
            ObservableCollection<ExternalDeviceRelation> externalDeviceRelationsCollection = null,
            List<Tuple<UInt64, SimpleDeviceInfo>> simpleDeviceInfoList = null,
            List<Tuple<UInt64, uint>> duplicateGamepadCollection = null,
            List<REWASD_CONTROLLER_INFO> fullControllersList = null,
            bool showGuiMessages = true,
            string gameName = "",
            string configName = "",
            EnableRemapBundle enableRemapBundle = null,
            EnableRemapResponse enableRemapResponse = null,
            bool adaptiveLeftTriggerPresent = false,
            bool adaptiveRightTriggerPresent = false,
            bool virtualUsbHubPresent = true)
        {
            // Running count of virtual global buttons, raised through ref by the bitmask generator
            // and the compilers below. At the end, a count above 32767 fails the compile;
            // otherwise the count plus one, capped at 0x7FFF, becomes MaxVirtualButtons.
            uint virtualGlobalButtonCount = 1;

            // MaxRewasdMacroTableSize is a static field that this method lowers once the shared
            // routines are placed. It must be restored first, or each call would lower it again
            // from the previous call's reduced value and leave less room for slot macros.
            MaxRewasdMacroTableSize = MaxRewasdMacroTableSizeInitial;

            // Raised only by the extended-warning check further down, either because a virtual
            // gamepad hides the physical one or because a gamepad sub-config has hardware
            // mappings.
            bool isSteamConflict = false;

            // errorStatus changes only for a parse error, an external device problem or a
            // conflicting steamxbox driver; every other false return leaves it at Success, so
            // callers must rely on the bool result.
            errorStatus = ApplyResultStatus.Success;
            shouldCancelApply = false;
            shouldReloadConfig = false;

            // Shared by ref with the layer compilers; its JumpToShiftHold and JumpToShiftToggle
            // counts, and the object itself, go to the statistics event near the end.
            MacroInfo macroInfo = new MacroInfo();

            // Any helper can raise this through ref; it reaches controllerProfile.CheatsEnabled
            // only after the layer manager has succeeded.
            bool cheatsEnabled = false;

            // These flags start false and are raised by the helpers through ref;
            // needMobileControllerFeature can also be raised just below from the controller types
            // alone, before any mapping is read.
            needMacroFeature = false;
            needAdvancedMappingFeature = false;
            needRapidFireFeature = false;
            needMobileControllerFeature = false;
            needRadialMenuFeature = false;

            // Passed by ref to every macro-producing helper, which records there when the macros
            // outgrow the table.
            totalMacroSizeError = 0;

            // Becomes true once a gamepad's main layer has compiled hardware-to-virtual with a
            // mapped gyro tilt group. After that, later gamepads in layer 0 receive false as their
            // gyro argument; for example, with two gyro pads where the first maps tilt, the second
            // gets false.
            bool gyroTiltDirectionalGroupIsMapped = false;
            // The registry value defaults to 1, so paddle locking is on unless the Config key
            // stores 0. It only feeds the PaddleLockMask bits set in the main-layer pass.
            bool disablePaddlesOnLocked = Convert.ToBoolean(RegistryHelper.GetValue("Config", "DisablePaddlesOnLocked", 1, false));

            // Every branch below leaves the prefix non-empty, so all the tagged traces guarded by
            // IsNullOrEmpty are written on each call. The three built-in config names replace the
            // prefix; other paths may append a bracketed game and config suffix.
            string debugPrefix = " - Apply";
            // Stays "Unknown" when controllerInfos is null or holds no mouse, keyboard or gamepad
            // family. It only serves as the category of the statistics events.
            string controllerFamily = "Unknown";
            // Without controllerInfos the arrays hold 15 default entries, so every id is zero and
            // the per-slot loops below skip all slots. The false argument selects the non-offline
            // view; the offline view (true) is used only to retry the external device lookup.
            var controllerTypes = controllerInfos != null ? controllerInfos.GetControllerTypes(false, fullControllersList) : new ControllerTypeEnum[15];
            // Physical type codes that run parallel to controllerTypes; the per-slot pass after
            // the layers skips entries whose code is 0.
            uint[] types = controllerTypes.ConvertEnumsToPhysicalTypes();
            // Index i of controllerIds, controllerTypes and types describes the same slot; the
            // indexed Where in the extended warning check depends on this pairing.
            var controllerIds = controllerInfos != null ? controllerInfos.GetControllerIds(false, fullControllersList) : new ulong[15];
            // `?.Count > 0` is false for a null list, so a null or empty fullControllersList gives
            // an empty hidden-controller list instead of a call with null.
            List<REWASD_CONTROLLER_INFO> fullControllersListWithHiddenControllers = fullControllersList?.Count > 0 ? UtilsCommon.GetHiddenControllers(fullControllersList) : new List<REWASD_CONTROLLER_INFO>();
            // Used only to find the ExternalDeviceRelation for this game and config: once for the
            // virtual gamepad setup and once more for the external-device statistics.
            ulong[] filteredControllerIdsWithHiddenControllers = UtilsCommon.FilterControllersIdsWithHiddenControllers(controllerIds, controllerTypes, fullControllersListWithHiddenControllers);
            
            // Without the mobile controller license, merely having a keyboard or mouse of a
            // GamepadForMobile type marks the feature as needed. Compilation still goes on, and
            // the flag only reports the need to the caller.
            if (!licenseData.IsMobileControllerFeatureUnlocked)
            {
                if (controllerTypes.Any(t => t == ControllerTypeEnum.Keyboard_GamepadForMobile ||
                                          t == ControllerTypeEnum.Mouse_GamepadForMobile))
                {
                    needMobileControllerFeature = true;
                }
            }

            // Computed once from the whole controller set and passed unchanged to CompileGamepad
            // and CompileGamepadShift for every gamepad in every layer.
            bool isJoyconPair = IsJoyconPair(ref controllerInfos);

            if (controllerInfos != null)
            {
                // Each collection counts once for its family, however many devices it holds.
                int mouseCount = controllerInfos.Count(c => c.ControllerFamily == ControllerFamily.Mouse);
                int keyboardCount = controllerInfos.Count(c => c.ControllerFamily == ControllerFamily.Keyboard);
                int gamepadCount = controllerInfos.Count(c => c.ControllerFamily == ControllerFamily.Gamepad);

                // A single family count above 1 already makes the sum at least 2, so the result is
                // Composite exactly when the three counts add up to 2 or more. For example, one
                // keyboard plus one mouse gives Composite, and a lone gamepad gives Gamepad.
                if (mouseCount > 1 || keyboardCount > 1 || gamepadCount > 1 || keyboardCount + mouseCount + gamepadCount >= 2)
                {
                    controllerFamily = ControllerFamily.Composite.ToString();
                }
                else if (mouseCount == 1)
                {
                    controllerFamily = ControllerFamily.Mouse.ToString();
                }
                else if (keyboardCount == 1)
                {
                    controllerFamily = ControllerFamily.Keyboard.ToString();
                }
                else if (gamepadCount == 1)
                {
                    controllerFamily = ControllerFamily.Gamepad.ToString();
                }
            }

            // Only an exact bare file name matches these three built-in configs; a full path that
            // ends in the same name falls through to the else branch and gets the " - Apply"
            // prefix.
            if (configPath == "LizardMode.rewasd")
            {
                debugPrefix = "LizardMode";
            }
            else if (configPath == "SteamDeckLizardMode.rewasd")
            {
                debugPrefix = "SteamDeckLizardMode";
            }
            else if (configPath == "Default.rewasd")
            {
                debugPrefix = "DefaultConfig";
            }
            else
            {
                // GetDirectoryName returns an empty string for a bare file name, which skips the
                // suffix logic.
                string configDirectory = Path.GetDirectoryName(configPath);
                if (configPath.EndsWith(".rewasd") && !string.IsNullOrEmpty(configDirectory))
                {
                    // Rebuilding the path without its extension lets the last split part be the
                    // config name alone.
                    string configPathWithoutExtension = Path.Combine(configDirectory, Path.GetFileNameWithoutExtension(configPath));
                    if (!string.IsNullOrEmpty(configPathWithoutExtension))
                    {
                        // Splitting is on backslash only, so a path written with forward slashes
                        // never yields a "Controller" part and keeps the plain prefix.
                        string[] pathParts = configPathWithoutExtension.Split(new[] { '\\' }, StringSplitOptions.None);
                        // The file must sit directly inside a folder named exactly "Controller",
                        // with non-empty names for the file and for the folder two levels up, and
                        // the path needs at least four parts.
                        if (pathParts.Length > 3 &&
                            !string.IsNullOrEmpty(pathParts[pathParts.Length - 1]) &&
                            !string.IsNullOrEmpty(pathParts[pathParts.Length - 3]) &&
                            pathParts[pathParts.Length - 2] == "Controller")
                        {
                            // Example: "D:\Data\Racer\Controller\Fast.rewasd" becomes
                            // "D:\Data\Racer\Controller\Fast". Splitting gives five parts; part -2
                            // is "Controller", -3 is "Racer" and -1 is "Fast", so the prefix reads
                            // " - Apply [Racer - Fast]".
                            debugPrefix = debugPrefix + " [" + pathParts[pathParts.Length - 3] + " - " + pathParts[pathParts.Length - 1] + "]";
                        }
                    }
                }
            }

            // Created before the parse so that even the earliest return hands the caller an empty
            // list rather than null.
            slotMacroList = new List<Byte[]>();

            // Offset cursor that starts at the caller's initSlotMacroIndex and is advanced by the
            // helpers as they append macros. The final copy places the concatenated slotMacroList
            // at initSlotMacroIndex.
            uint currentMacroIndex = initSlotMacroIndex;

            // Receives the parsed config; on the normal path it is released with
            // ConfigData.FreeConfigData just before returning true.
            var configData = XBUtils.CreateConfigData(false);

            // Set by ParseConfigFile. A successful parse that still reports false is treated as an
            // empty config in enable-remap mode, which cancels the apply below.
            bool isConfigParsed = false;
            // Both hide options stay false unless a virtual gamepad mapping exists, because the
            // registry is read only inside that block.
            bool hideOriginalGamepad = false;
            bool exclusiveHideXboxOrEliteGamepad = false;
            // Set in the main-layer pass when a gamepad is hidden behind the virtual one. It stays
            // set for the remaining gamepads and for all shift passes, which use it to decide on
            // hardware-to-virtual compilation.
            bool isOriginalGamepadHidden = false;
            // guideButtonUsed and virtualButtonUsed are set through ref by
            // CompileVirtualGlobalButtons, and only the statistics event reads them.
            bool guideButtonUsed = false;
            bool virtualButtonUsed = false;
            bool altTabUsedInVirtualGamepadMapping = false;
            // Set when an IsNVidiaShield2015 pad leaves its trackpad tap or click unmapped; it
            // gates the extra slot fill after the layer passes.
            bool isNVidiaShield = false;

            // Enable-remap mode is on whenever a bundle is passed. It then guarantees a response
            // object, so every dialog branch below can add to it without a null check.
            bool enableRemap = (enableRemapBundle != null);
            if (enableRemap)
            {
                // A caller-supplied response is kept, so dialogs from earlier stages of the caller
                // stay in it.
                if (enableRemapResponse == null)
                    enableRemapResponse = new EnableRemapResponse();
            }

            // Opens the tagged trace block that the summary near the end closes with the reverse
            // arrows.
            if (!string.IsNullOrEmpty(debugPrefix))
            {
                Tracer.TraceWriteTag(debugPrefix, ">>>>>>>>>>>>>>>>>>>>>>>>>>>", false);
                Tracer.TraceWriteTag(debugPrefix, "Config path: \"" + configPath + "\"", false);
                Tracer.TraceWriteTag(debugPrefix, "reWASD version: 7.0.0.8447", false);
            }

            // ParseConfigFile fills jsonInfo. Its mapping, user-command and mask flags later
            // choose the compile flags for gamepads hidden behind a virtual one.
            JsonInfo jsonInfo = new JsonInfo();
            // This is the only exit that reports ConfigParseError. The config is released and the
            // apply is cancelled before anything has been written to the profile.
            if (!ParseConfigFile(configPath, configData, out isConfigParsed, jsonInfo, showGuiMessages))
            {
                if (!string.IsNullOrEmpty(debugPrefix))
                    Tracer.TraceWriteTag(debugPrefix, "ParseConfigFile failed", false);
                Tracer.TraceWrite("CompileConfigToControllerProfileSlot: ParseConfigFile failed", false);
                ConfigData.FreeConfigData(ref configData);
                errorStatus = ApplyResultStatus.ConfigParseError;
                shouldCancelApply = true;
                return false;
            }

            // The layer count sizes the remap grid, the virtual global button tables and the layer
            // loop. Layer 0 is the main layer, and layer n above 0 reads shift collection n - 1.
            int layersCount = configData.LayersCount;
            // Read before compiling so the radial menu stage near the end can be skipped when no
            // jump-to-radial-menu action exists.
            bool jumpToRadialMenuExist = configData.IsJumpToRadialMenuExist();

            // The shared press and release routines are built for the current layer count, so a
            // config with more layers produces longer routines and leaves less room for slot
            // macros.
            byte[] virtualGlobalButtonCommonFunctionProcess = CompileVirtualGlobalDigitalButtonCommonFunctionProcess(layersCount);
            int virtualGlobalButtonCommonFunctionProcessSize = virtualGlobalButtonCommonFunctionProcess.Length;

            byte[] virtualGlobalButtonCommonFunctionRelease = CompileVirtualGlobalDigitalButtonCommonFunctionRelease(layersCount);
            int virtualGlobalButtonCommonFunctionReleaseSize = virtualGlobalButtonCommonFunctionRelease.Length;

            // The process routine is placed at the very top of the table with one spare byte, and
            // the release routine below it with another. Example: with a limit of 10000, a
            // 100-byte process routine lands at 9899 and a 50-byte release routine at 9848.
            int virtualGlobalButtonCommonFunctionProcessPosition = (int)MaxRewasdMacroTableSize - virtualGlobalButtonCommonFunctionProcessSize - 1;
            int virtualGlobalButtonCommonFunctionReleasePosition = virtualGlobalButtonCommonFunctionProcessPosition - virtualGlobalButtonCommonFunctionReleaseSize - 1;

            // Both positions are also given to ConfigDataAnalyzer below, so they must be final
            // before it is built.
            Buffer.BlockCopy(virtualGlobalButtonCommonFunctionProcess, 0, controllerProfile.Macros, virtualGlobalButtonCommonFunctionProcessPosition, virtualGlobalButtonCommonFunctionProcessSize);
            Buffer.BlockCopy(virtualGlobalButtonCommonFunctionRelease, 0, controllerProfile.Macros, virtualGlobalButtonCommonFunctionReleasePosition, virtualGlobalButtonCommonFunctionReleaseSize);
            // The mouse delta and stick update routines go at the fixed offsets their callers use.
            Buffer.BlockCopy(MacroCompilerVirtualMouse.CalculateVirtualMouseDelta(), 0, controllerProfile.Macros, (int)CalculateMouseDeltaOffset, MouseDeltaSize);
            // The mouse delta and stick update writes happen on every call, whether or not the
            // config maps sticks, the mouse or a virtual gamepad.
            Buffer.BlockCopy(VirtualGamepadLeftStickUpdate(), 0, controllerProfile.Macros, (int)VirtualGamepadLeftStickUpdateOffset, VirtualGamepadStickUpdateSize);
            Buffer.BlockCopy(VirtualGamepadRightStickUpdate(), 0, controllerProfile.Macros, (int)VirtualGamepadRightStickUpdateOffset, VirtualGamepadStickUpdateSize);

            // Continuing the example, the limit becomes 9847. The final slot-macro copy proceeds
            // only when its end offset stays below this value, which keeps user macros clear of
            // the shared routines.
            MaxRewasdMacroTableSize = virtualGlobalButtonCommonFunctionReleasePosition - 1;

            // Sized by the layer count and shared by ref with the compilers below.
            // radialMenuVirtualGlobalButtons only reaches CompileVirtualGlobalButtons and
            // CompileLayerManager.
            var virtualGlobalButtons = new VirtualGlobalButtons(layersCount);
            var radialMenuVirtualGlobalButtons = new RadialMenuVirtualGlobalButtons();
            // Filled by CompileRadialMenuSectorMappings and then read by
            // CompileRadialMenuApplyManager, so the two must run in that order.
            var radialMenuSectorMappingInfos = new List<RadialMenuSectorInfo>();

            // One remap record per controller slot (0 to 14) and layer. Helpers write to [slot,
            // layer], each controller info receives its cells through SetRemap, and at the end
            // only the layer-0 cells are deep-cloned into controllerProfile.Remap.
            JALRALIA_KERNEL_REMAP[,] remapStorage = GeneratorUtils.CreateInitialized2DimensionalArray<JALRALIA_KERNEL_REMAP>(15, layersCount);
            for (int i = 0; i < 15; i++)
            {
                for (int j = 0; j < layersCount; j++)
                {
                    remapStorage[i, j] = JALRALIA_KERNEL_REMAP.CreateBlankInstance();
                }
            }

            // In enable-remap mode, a config that parsed but reported no content stops here. The
            // dialog is added only while the user has not yet answered ConfigIsEmpty, but the
            // cancel, the false return and DontReCallEnableRemap happen either way.
            if (enableRemap && !isConfigParsed)
            {
                if (!enableRemapBundle.UserActions.Exists(x => x == EnableRemapButtonAction.ConfigIsEmpty))
                {
                    var enableRemapResponseDialog = new EnableRemapResponseDialog()
                    {
                        Message = DTLocalization.GetString(12209)
                    };

                    var buttonOk = new EnableRemapResponseButton()
                    {
                        Text = DTLocalization.GetString(5004),
                        ButtonAction = EnableRemapButtonAction.ConfigIsEmpty

                    };
                    // The OK button is the default only when the bundle comes from the UI.
                    enableRemapResponseDialog.AddButton(buttonOk, isDefault: enableRemapBundle.IsUI);

                    enableRemapResponse.AddDialog(enableRemapResponseDialog);
                }

                // Set in both cases, so even a call that already carries the user's answer reports
                // that enable-remap should not be retried.
                enableRemapResponse.DontReCallEnableRemap = true;
                shouldCancelApply = true;
                return false;
            }
            
            // Slot and mode broadcast is compiled for every config except the three built-in names
            // above; the flag also goes to CompileLayerManager at the end.
            bool skipSlotModeBroadcast = (configPath == "LizardMode.rewasd" ||
                                          configPath == "SteamDeckLizardMode.rewasd" ||
                                          configPath == "Default.rewasd");

            bool isSlotModeBroadcast = !skipSlotModeBroadcast;

            if (!string.IsNullOrEmpty(debugPrefix))
            {
                Tracer.TraceWriteTag(debugPrefix, "ParseConfigFile return success", false);
                Tracer.TraceWriteTag(debugPrefix, "CompileSlotAndModeBroadcast: " + $"{isSlotModeBroadcast}", false);
            }

            Tracer.TraceWrite("CompileSlotAndModeBroadcast: " + $"{isSlotModeBroadcast}", false);

            // The config reports its dead-end shifts, but only enable-remap calls act on them, and
            // only until the user has answered JumpToLayerDeadEnd once.
            List<int> deadEndShifts = configData.GetDeadEndShifts();
            if (enableRemap && deadEndShifts.Count > 0)
            {
                if (!enableRemapBundle.UserActions.Exists(x => x == EnableRemapButtonAction.JumpToLayerDeadEnd))
                {
                    string shiftDeadEndList = "";

                    // Sorting mutates the returned list, then the numbers are joined with ", "
                    // into the message; for example, shifts 3 and 1 give "1, 3".
                    deadEndShifts.Sort();
                    foreach (int shift in deadEndShifts)
                    {
                        if (!string.IsNullOrEmpty(shiftDeadEndList))
                            shiftDeadEndList += ", ";

                        shiftDeadEndList += shift.ToString();
                    }

                    var enableRemapResponseDialog = new EnableRemapResponseDialog()
                    {
                        Message = DTLocalization.GetString(12423)
                            .Replace("{0}", shiftDeadEndList)
                    };

                    var buttonOk = new EnableRemapResponseButton()
                    {
                        Text = DTLocalization.GetString(11824),
                        ButtonAction = EnableRemapButtonAction.JumpToLayerDeadEnd

                    };
                    // The confirm button is the default. Either answer goes back in the response
                    // while this call cancels; a later call that carries JumpToLayerDeadEnd in
                    // UserActions skips the whole check.
                    enableRemapResponseDialog.AddButton(buttonOk, isDefault: true);

                    var buttonNo = new EnableRemapResponseButton()
                    {
                        Text = DTLocalization.GetString(11584),
                        ButtonAction = EnableRemapButtonAction.NoAction

                    };
                    enableRemapResponseDialog.AddButton(buttonNo, isDefault: false);

                    enableRemapResponse.AddDialog(enableRemapResponseDialog);

                    shouldCancelApply = true;
                    return false;
                }
            }

            // Considered only when a message or dialog can be shown and the controller set has a
            // mouse together with a keyboard or gamepad.
            if ((showGuiMessages || enableRemap) && controllerInfos != null)
            {
                if (controllerInfos.Any(c => c.ControllerFamily == ControllerFamily.Mouse))
                {
                    if (controllerInfos.Any(c => c.ControllerFamily == ControllerFamily.Keyboard ||
                                                 c.ControllerFamily == ControllerFamily.Gamepad))
                    {
                        // TryShowUnmappedMouseWarning writes both shouldCancelApply and
                        // shouldReloadConfig. Only a cancel stops here; a reload request is
                        // returned to the caller with the rest of the results.
                        TryShowUnmappedMouseWarning(configPath, configData, licenseData, debugPrefix, out shouldCancelApply, out shouldReloadConfig, showGuiMessages, enableRemapBundle, enableRemapResponse);
                        if (shouldCancelApply)
                        {
                            Tracer.TraceWrite("TryShowUnmappedMouseWarning return shouldCancelApply", false);
                            return false;
                        }
                    }
                }
            }

            // When no mapping targets a virtual gamepad, this whole block is skipped: external
            // validation, VirtualType and VirtualFlags selection, the hide options and the
            // squareness points. This method then sets none of those profile fields.
            bool isVirtualGamepadMappingPresentLocal = configData.IsVirtualGamepadMappingPresent();

            if (isVirtualGamepadMappingPresentLocal)
            {
                // Zero means none for both values; the device-type checks below reject a zero
                // address or auth id where the device needs one.
                ulong remoteBthAddr = 0;
                ulong authId = 0;

                // Starts from the config's IsExternal flag. Each failed check below clears it and
                // sets ExternalDeviceInvalidParameter, so the config still says external while
                // this flag is false, and the method exits further down.
                bool applyToExternal = configData.IsExternal;
                {
                    ExternalDeviceRelation externalDeviceRelation = null;

                    ExternalDevice externalDevice = null;

                    // The relation is looked up only when the collection, game name and config
                    // name are all present. Otherwise it stays null, which the device check below
                    // turns into an error.
                    if (applyToExternal)
                    {
                        if (externalDeviceRelationsCollection != null &&
                            !string.IsNullOrEmpty(gameName) &&
                            !string.IsNullOrEmpty(configName))
                        {
                            // The lookup first uses the non-offline controller ids, filtered
                            // against the hidden controllers.
                            externalDeviceRelation = GetExternalDeviceRelation(
                                externalDeviceRelationsCollection,
                                gameName,
                                configName,
                                filteredControllerIdsWithHiddenControllers);

                            // When no relation matches, the ids are traced and the lookup is
                            // retried with the offline view of the same controllers.
                            if (externalDeviceRelation == null)
                            {
                                var existIds = filteredControllerIdsWithHiddenControllers.Where(id => id != 0).ToList();
                                // Builds a trace list such as "0x1A2B,0x3C," from the non-zero
                                // ids, keeping the trailing comma.
                                string allExistIdsList = existIds.Aggregate("", (current, id) => current + "0x" + id.ToString("X") + ",");

                                Tracer.TraceWrite("CompileConfigToControllerProfileSlot: ------", false);
                                Tracer.TraceWrite("CompileConfigToControllerProfileSlot: Error! Can't find relations:", false);
                                Tracer.TraceWrite("CompileConfigToControllerProfileSlot: GameName: " + gameName, false);
                                Tracer.TraceWrite("CompileConfigToControllerProfileSlot: ConfigName: " + configName, false);
                                Tracer.TraceWrite("CompileConfigToControllerProfileSlot: ControllerIds: " + allExistIdsList, false);
                                Tracer.TraceWrite("CompileConfigToControllerProfileSlot: ------", false);
                                Tracer.TraceWrite("CompileConfigToControllerProfileSlot: try get relation with offline controllers", false);

                                // Built the same way as the arrays at the top, with the offline
                                // flag set to true, and filtered against the same
                                // hidden-controller list.
                                var controllerIdsOffline = controllerInfos != null ? controllerInfos.GetControllerIds(true, fullControllersList) : new ulong[15];
                                var controllerTypesOffline = controllerInfos != null ? controllerInfos.GetControllerTypes(true, fullControllersList) : new ControllerTypeEnum[15];
                                var filteredControllerIdsWithHiddenControllersOffline = UtilsCommon.FilterControllersIdsWithHiddenControllers(controllerIdsOffline, controllerTypesOffline, fullControllersListWithHiddenControllers);
                                externalDeviceRelation = GetExternalDeviceRelation(externalDeviceRelationsCollection, gameName, configName, filteredControllerIdsWithHiddenControllersOffline);

                                // A second miss is only traced here; the null relation leaves
                                // externalDevice null, and that is reported as an error below.
                                if (externalDeviceRelation == null)
                                {
                                    existIds = filteredControllerIdsWithHiddenControllersOffline.Where(id => id != 0).ToList();
                                    allExistIdsList = existIds.Aggregate("", (current, id) => current + "0x" + id.ToString("X") + ",");
                                    Tracer.TraceWrite("CompileConfigToControllerProfileSlot: ------", false);
                                    Tracer.TraceWrite("CompileConfigToControllerProfileSlot: Error! Can't find relations:", false);
                                    Tracer.TraceWrite("CompileConfigToControllerProfileSlot: ControllerIds: " + allExistIdsList, false);
                                    Tracer.TraceWrite("CompileConfigToControllerProfileSlot: ------", false);
                                }
                            }
                        }
                    }

                    // Without a relation, externalDevice stays null and both the address and the
                    // auth id stay 0.
                    if (externalDeviceRelation != null)
                    {
                        externalDevice = externalDeviceRelation.ExternalDevice;

                        if (externalDeviceRelation.ExternalClient != null)
                        {
                            // A MAC address of 0 is not taken, so the Bluetooth and ESP32 check
                            // below sees 0 and rejects it.
                            if (externalDeviceRelation.ExternalClient.MacAddress > 0)
                            {
                                remoteBthAddr = externalDeviceRelation.ExternalClient.MacAddress;
                            }
                        }

                        // An auth gamepad id is read only for the SonyDualshock4 and XboxOneBT
                        // virtual types.
                        if (externalDeviceRelation.AuthGamepad != null)
                        {
                            if (!string.IsNullOrEmpty(externalDeviceRelation.AuthGamepad.ID))
                            {
                                if (configData.VirtualGamepadType == VirtualGamepadType.SonyDualshock4
                                 || configData.VirtualGamepadType == VirtualGamepadType.XboxOneBT)
                                {
                                    // Convert.ToUInt64 parses the ID as a decimal string and
                                    // throws FormatException for anything else; this method does
                                    // not catch it.
                                    authId = Convert.ToUInt64(externalDeviceRelation.AuthGamepad.ID);
                                }
                            }
                        }
                    }

                    // The checks below do not stop at the first failure. Each one that fires
                    // traces its reason, so one apply can log several.
                    if (applyToExternal)
                    {
                        // A null device means the relation was never found, or it carried no
                        // device.
                        if (externalDevice == null)
                        {
                            Tracer.TraceWrite("CompileConfigToControllerProfileSlot: Error! ExternalDevice is NULL", false);
                            applyToExternal = false;
                            errorStatus = ApplyResultStatus.ExternalDeviceInvalidParameter;
                        }
                        else
                        {
                            // Bluetooth and ESP32 outputs need a non-zero remote Bluetooth
                            // address.
                            if (externalDevice.DeviceType == ExternalDeviceType.Bluetooth || externalDevice.DeviceType == ExternalDeviceType.ESP32)
                            {
                                if (remoteBthAddr == 0)
                                {
                                    Tracer.TraceWrite("CompileConfigToControllerProfileSlot: Bluetooth: Error! RemoteBthAddr is 0", false);
                                    applyToExternal = false;
                                    errorStatus = ApplyResultStatus.ExternalDeviceInvalidParameter;
                                }
                            }

                            // GIMX and ESP32S2 outputs that emulate XboxOneBT need a selected auth
                            // gamepad.
                            if (externalDevice.DeviceType == ExternalDeviceType.GIMX || externalDevice.DeviceType == ExternalDeviceType.ESP32S2)
                            {
                                if (configData.VirtualGamepadType == VirtualGamepadType.XboxOneBT &&
                                    authId == 0)
                                {
                                    Tracer.TraceWrite("CompileConfigToControllerProfileSlot: Error! GamepadAuth is not selected for External XboxOne (GIMX / ESP32-S2)", false);
                                    applyToExternal = false;
                                    errorStatus = ApplyResultStatus.ExternalDeviceInvalidParameter;
                                }
                            }

                            // Runs only when device info is available. The auth gamepad must
                            // appear in it as a valid device; otherwise it is treated as offline.
                            if (authId > 0 && simpleDeviceInfoList != null)
                            {
                                if (!simpleDeviceInfoList.Exists(x => x.Item1 == authId && !x.Item2.InvalidDevice))
                                {
                                    Tracer.TraceWrite("CompileConfigToControllerProfileSlot: Error! GamepadAuth is offline now", false);
                                    applyToExternal = false;
                                    errorStatus = ApplyResultStatus.ExternalDeviceInvalidParameter;
                                }

                                // For XboxOneBT, a valid auth pad that supports exclusive access
                                // is rejected unless some valid entry for the same id has the
                                // Controller_BT type.
                                if (authId > 0 && configData.VirtualGamepadType == VirtualGamepadType.XboxOneBT)
                                {
                                    if (simpleDeviceInfoList.Exists(x => x.Item1 == authId && !x.Item2.InvalidDevice && x.Item2.ExclusiveAccessSupport))
                                    {
                                        if (!simpleDeviceInfoList.Exists(x => x.Item1 == authId && !x.Item2.InvalidDevice && x.Item2.Type == (uint)ControllerTypeEnum.Controller_BT))
                                        {
                                            Tracer.TraceWrite("CompileConfigToControllerProfileSlot: Error! Xbox GamepadAuth without ExclusiveAccess flag", false);
                                            applyToExternal = false;
                                            errorStatus = ApplyResultStatus.ExternalDeviceInvalidParameter;
                                        }
                                    }
                                }
                            }

                            // A Bluetooth output to a console client fails when BluetoothUtils
                            // reports that the Secure Simple Pairing LMP feature is missing.
                            if (externalDevice.DeviceType == ExternalDeviceType.Bluetooth &&
                                externalDeviceRelation != null)
                            {
                                if (externalDeviceRelation.ExternalClient?.IsConsole == true &&
                                    BluetoothUtils.IsLmpSecureSimpleParingIsNotPresent())
                                {
                                    Tracer.TraceWrite("CompileConfigToControllerProfileSlot: Bluetooth: Error! LMP \"Secure Simple Paring\" is required for Console target", false);
                                    applyToExternal = false;
                                    errorStatus = ApplyResultStatus.ExternalDeviceInvalidParameter;
                                }
                            }

                            // Serial-port devices reject port names longer than 16 characters. The
                            // copy loops into GimxPortName below depend on that limit.
                            if (externalDevice.DeviceType == ExternalDeviceType.GIMX ||
                                externalDevice.DeviceType == ExternalDeviceType.ESP32 ||
                                externalDevice.DeviceType == ExternalDeviceType.ESP32S2)
                            {
                                if (externalDevice.SerialPort.Length > 16)
                                {
                                    Tracer.TraceWrite("CompileConfigToControllerProfileSlot: Error! SerialPort length > REWASD_MAX_COM_PORT_NAME_LENGTH", false);
                                    applyToExternal = false;
                                    errorStatus = ApplyResultStatus.ExternalDeviceInvalidParameter;
                                }
                            }
                        }
                    }

                    // An external config that failed validation ends the apply here. Whenever the
                    // status is ExternalDeviceInvalidParameter, the apply is cancelled as well.
                    if (configData.IsExternal && !applyToExternal)
                    {
                        if (errorStatus == ApplyResultStatus.ExternalDeviceInvalidParameter)
                        { 
                            // The device error dialog is added only for non-UI enable-remap calls,
                            // and only while ExternalDeviceError is not yet among the user
                            // actions. DontReCallEnableRemap is set in both cases.
                            if (enableRemap && !enableRemapBundle.IsUI)
                            {
                                if (!enableRemapBundle.UserActions.Exists(x => x == EnableRemapButtonAction.ExternalDeviceError))
                                {
                                    var enableRemapResponseDialog = new EnableRemapResponseDialog()
                                    {
                                        Message = DTLocalization.GetString(12276),
                                    };

                                    var buttonOk = new EnableRemapResponseButton()
                                    {
                                        Text = DTLocalization.GetString(5004),
                                        ButtonAction = EnableRemapButtonAction.ExternalDeviceError

                                    };
                                    // isDefault is always false here, because this branch only
                                    // runs when IsUI is false.
                                    enableRemapResponseDialog.AddButton(buttonOk, isDefault: enableRemapBundle.IsUI);

                                    enableRemapResponse.AddDialog(enableRemapResponseDialog);
                                }

                                enableRemapResponse.DontReCallEnableRemap = true;
                            }

                            shouldCancelApply = true;
                        }

                        // The false return happens whatever the status, including when no dialog
                        // or cancel was produced.
                        Tracer.TraceWrite("CompileConfigToControllerProfileSlot: exit with error!", false);
                        return false;
                    }
                    else if (applyToExternal)
                    {
                        // The auth id is written for every external device type and stays 0 when
                        // no auth gamepad was accepted.
                        controllerProfile.AuthControllerId = authId;

                        if (!string.IsNullOrEmpty(debugPrefix))
                            Tracer.TraceWriteTag(debugPrefix, "ApplyToExternalDevice: " + $"{applyToExternal}", false);

                        string deviceType;
                        // A device type outside the four handled cases throws
                        // ArgumentOutOfRangeException out of this method.
                        switch (externalDevice.DeviceType)
                        {
                            // Only Bluetooth and ESP32 store a remote address.
                            case ExternalDeviceType.Bluetooth:
                                controllerProfile.RemoteBthAddr = remoteBthAddr;
                                controllerProfile.VirtualFlags = 11;
                                deviceType = "Bluetooth";
                                break;

                            case ExternalDeviceType.GIMX:
                                // The port name is upper-cased and copied character by character
                                // (for example "com3" becomes "COM3"). GIMX always runs at 500000
                                // baud.
                                string serialPort = externalDevice.SerialPort.ToUpper();
                                char[] comPortChars = serialPort.ToCharArray();
                                controllerProfile.GimxBaudRate = 500000;
                                for (int i = 0; i < serialPort.Length; i++)
                                {
                                    controllerProfile.GimxPortName[i] = comPortChars[i];
                                }
                                deviceType = "GIMX";
                                break;

                            // ESP32 combines both paths: a Bluetooth address and flags, and a
                            // serial port as well.
                            case ExternalDeviceType.ESP32:
                                controllerProfile.RemoteBthAddr = remoteBthAddr;
                                controllerProfile.VirtualFlags = 1;
                                string serialPort2 = externalDevice.SerialPort.ToUpper();
                                char[] comPortChars2 = serialPort2.ToCharArray();
                                // ESP32 uses the device's own baud rate when it is positive and
                                // falls back to 500000 otherwise.
                                controllerProfile.GimxBaudRate = externalDevice.BaudRate > 0 ? externalDevice.BaudRate : 500000;
                                for (int i = 0; i < serialPort2.Length; i++)
                                {
                                    controllerProfile.GimxPortName[i] = comPortChars2[i];
                                }
                                // With IsSerialPortCH340 set, bit 1 is ORed into GimxPortFlags;
                                // the trace names that flag.
                                if (externalDevice.IsSerialPortCH340)
                                {
                                    Tracer.TraceWrite("CompileConfigToControllerProfileSlot: Serial Port CH340. Set REWASD_GIMX_PORT_FLAG_CH340 flag.", false);
                                    controllerProfile.GimxPortFlags |= 1;
                                }

                                deviceType = "ESP32";
                                break;

                            // Unlike ESP32, this branch stores no RemoteBthAddr and always uses
                            // 500000 baud.
                            case ExternalDeviceType.ESP32S2:
                                string serialPort3 = externalDevice.SerialPort.ToUpper();
                                char[] comPortChars3 = serialPort3.ToCharArray();
                                controllerProfile.GimxBaudRate = 500000;
                                for (int i = 0; i < serialPort3.Length; i++)
                                {
                                    controllerProfile.GimxPortName[i] = comPortChars3[i];
                                }
                                controllerProfile.VirtualFlags = 16;
                                if (externalDevice.IsSerialPortCH340)
                                {
                                    Tracer.TraceWrite("CompileConfigToControllerProfileSlot: Serial Port CH340. Set REWASD_GIMX_PORT_FLAG_CH340 flag.", false);
                                    controllerProfile.GimxPortFlags |= 1;
                                }
                                deviceType = "ESP32S2";
                                break;

                            default:
                                throw new ArgumentOutOfRangeException();
                        }

                        // The flag traced as the game console flag (64) is ORed in for console
                        // clients and for all three serial device types, after the switch has set
                        // the base flags. GIMX sets no base value, so the bit is added to whatever
                        // the profile already held.
                        if (externalDeviceRelation?.ExternalClient?.IsConsole == true ||
                            externalDevice.DeviceType == ExternalDeviceType.GIMX ||
                            externalDevice.DeviceType == ExternalDeviceType.ESP32 ||
                            externalDevice.DeviceType == ExternalDeviceType.ESP32S2)
                        {
                            controllerProfile.VirtualFlags |= 64;
                            Tracer.TraceWrite("CompileConfigToControllerProfileSlot: REWASD_VIRTUAL_FLAG_GAME_CONSOLE", false);
                        }
                        // One summary trace per external apply, with the auth id in hex and the
                        // flags as a decimal number.
                        Tracer.TraceWrite("CompileConfigToControllerProfileSlot: ExternalDevice DeviceType: " + $"{deviceType}" + " " +
                                          "/ AuthControllerId 0x" + $"{controllerProfile.AuthControllerId:X}" + " " +
                                          "/ VirtualFlags " + $"{controllerProfile.VirtualFlags}", false);

                        // Address trace for the two device types that carry one, shown both
                        // colon-separated and in hex.
                        if (externalDevice.DeviceType == ExternalDeviceType.Bluetooth ||
                            externalDevice.DeviceType == ExternalDeviceType.ESP32)
                        {
                            Tracer.TraceWrite("CompileConfigToControllerProfileSlot: Bluetooth: RemoteBthAddr = \"" +
                                              $"{UtilsCommon.MacAddressToString(controllerProfile.RemoteBthAddr, ":")}" + "\" " +
                                              "0x" + $"{controllerProfile.RemoteBthAddr:X}", false);
                        }

                        if (externalDevice.DeviceType == ExternalDeviceType.GIMX ||
                            externalDevice.DeviceType == ExternalDeviceType.ESP32 ||
                            externalDevice.DeviceType == ExternalDeviceType.ESP32S2)

                        {
                            Tracer.TraceWrite("CompileConfigToControllerProfileSlot: SerialPort " + $"{externalDevice.SerialPort}" + " " +
                                              "/ BaudRate " + $"{controllerProfile.GimxBaudRate}", false);
                        }
                    }

                    // Local virtual gamepads start from zero flags. The switch below then assigns
                    // flags for local XboxOneBT and NintendoSwitchPro, so this reset must stay
                    // before it.
                    if (applyToExternal == false)
                    {
                        controllerProfile.VirtualFlags = 0;
                    }

                    // A VirtualGamepadType outside these five cases throws
                    // ArgumentOutOfRangeException, even when the external checks passed.
                    switch (configData.VirtualGamepadType)
                    {
                        case VirtualGamepadType.Xbox360:
                            controllerProfile.VirtualType = 1;
                            break;
                        case VirtualGamepadType.SonyDualshock4:
                            if (applyToExternal)
                            {
                                // An external SonyDualshock4 gets 24 over Bluetooth or ESP32, and
                                // 23 over GIMX or ESP32S2, the same value a local pad gets.
                                switch (externalDevice.DeviceType)
                                {
                                    case ExternalDeviceType.ESP32:
                                    case ExternalDeviceType.Bluetooth:
                                        controllerProfile.VirtualType = 24;
                                        break;
                                    case ExternalDeviceType.GIMX:
                                    case ExternalDeviceType.ESP32S2:
                                        controllerProfile.VirtualType = 23;
                                        break;
                                }
                            }
                            else
                            {
                                controllerProfile.VirtualType = 23;
                                // A local SonyDualshock4 with UDP enabled also sets bit 0x10000 of
                                // GuiContext. The applyToExternal test here is always true inside
                                // this else branch.
                                if (configData.IsUdpPresent && !applyToExternal)
                                {
                                    controllerProfile.GuiContext = controllerProfile.GuiContext | 65536;
                                }
                            }
                            break;

                        case VirtualGamepadType.SonyDualshock3:
                            controllerProfile.VirtualType = 20;
                            break;

                        case VirtualGamepadType.XboxOneBT:
                            controllerProfile.VirtualType = 2;
                            if (!applyToExternal)
                            {
                                controllerProfile.VirtualFlags = 17;
                            }
                            break;

                        // Local NintendoSwitchPro pads only get flags. External ones get the stick
                        // deadzones that follow.
                        case VirtualGamepadType.NintendoSwitchPro:
                            controllerProfile.VirtualType = 48;
                            if (!applyToExternal)
                            {
                                controllerProfile.VirtualFlags = 17;
                            }
                            else
                            {
                                // Each external deadzone defaults to 2400 and is replaced by the
                                // stick's flash deadzone times 16 when that value is not 150 and
                                // at most 1500. For example, 200 gives 3200, 1500 gives 24000, and
                                // 2000 keeps 2400. Since 150 times 16 is also 2400, skipping 150
                                // changes nothing.
                                controllerProfile.SwitchProLeftStickDeadzone = 2400;
                                if (configData.AdditionalData[0].VirtualDeviceSettings?.VirtualLeftStick != null)
                                {
                                    if (configData.AdditionalData[0].VirtualDeviceSettings.VirtualLeftStick.NintendoSwitchProStickFlashDeadzone != 150 &&
                                        configData.AdditionalData[0].VirtualDeviceSettings.VirtualLeftStick.NintendoSwitchProStickFlashDeadzone <= 1500)
                                    {
                                        // The 1500 ceiling keeps the product, at most 24000,
                                        // inside the ushort range.
                                        controllerProfile.SwitchProLeftStickDeadzone = (ushort)(configData.AdditionalData[0].VirtualDeviceSettings.VirtualLeftStick.NintendoSwitchProStickFlashDeadzone * 16);
                                    }
                                }
                                // The trace shows the stored value and that value divided by 16,
                                // for example "3200 (200 * 16)".
                                Tracer.TraceWrite("CompileConfigToControllerProfileSlot: SwitchProLeftStickDeadzone = " + $"{controllerProfile.SwitchProLeftStickDeadzone}" + " " +
                                                  "(" + $"{controllerProfile.SwitchProLeftStickDeadzone / 16}" + " " +
                                                  "* " + $"{16}" + ")", false);

                                // The same rule as the left stick, applied to the virtual right
                                // stick settings.
                                controllerProfile.SwitchProRightStickDeadzone = 2400;
                                if (configData.AdditionalData[0].VirtualDeviceSettings?.VirtualRightStick != null)
                                {
                                    if (configData.AdditionalData[0].VirtualDeviceSettings.VirtualRightStick.NintendoSwitchProStickFlashDeadzone != 150 &&
                                        configData.AdditionalData[0].VirtualDeviceSettings.VirtualRightStick.NintendoSwitchProStickFlashDeadzone <= 1500)
                                    {
                                        controllerProfile.SwitchProRightStickDeadzone = (ushort)(configData.AdditionalData[0].VirtualDeviceSettings.VirtualRightStick.NintendoSwitchProStickFlashDeadzone * 16);
                                    }
                                }
                                Tracer.TraceWrite("CompileConfigToControllerProfileSlot: SwitchProRightStickDeadzone = " + $"{controllerProfile.SwitchProRightStickDeadzone}" + " " +
                                                  "(" + $"{controllerProfile.SwitchProRightStickDeadzone / 16}" + " " +
                                                  "* " + $"{16}" + ")", false);
                            }
                            break;

                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    // Hiding the physical gamepad defaults to on, and the exclusive-hide option to
                    // off.
                    hideOriginalGamepad = Convert.ToBoolean(RegistryHelper.GetValue("Config", "HidePhysicalControllerOnVirtualCreation", 1, false));
                    exclusiveHideXboxOrEliteGamepad = Convert.ToBoolean(RegistryHelper.GetValue("Config", "HidePhysicalXboxOneOrEliteControllerOnVirtualCreation", 0, false));
                    // Exclusive hiding is forced off unless hiding is on and IsWindows10OrHigher
                    // returns true, so later code can trust the two flags together.
                    if (!hideOriginalGamepad || !UtilsNative.IsWindows10OrHigher())
                    {
                        exclusiveHideXboxOrEliteGamepad = false;
                    }

                    if (!applyToExternal)
                    {
                        // Only a local SonyDualshock4 config that asks for the virtual USB hub is
                        // checked.
                        if (configData.IsVirtualUsbHubPresent && configData.VirtualGamepadType == VirtualGamepadType.SonyDualshock4)
                        {
                            bool virtualUsbHubEnabled = UtilsCommon.GetVirtualUsbHubEnabledOption();

                            if (!string.IsNullOrEmpty(debugPrefix))
                            {
                                Tracer.TraceWriteTag(debugPrefix, "VirtualUsbHubEnabled registry = " + $"{virtualUsbHubEnabled}", false);
                                Tracer.TraceWriteTag(debugPrefix, "VirtualUsbHubPresent driver flag = " + $"{virtualUsbHubPresent}", false);
                            }

                            // The mismatch case: the registry option is on, but the caller's
                            // driver flag says no hub is present. Without enable-remap it is only
                            // traced and the apply continues.
                            if (virtualUsbHubEnabled && !virtualUsbHubPresent)
                            {
                                Tracer.TraceWrite("CompileConfigToControllerProfileSlot: VirtualUsbHubEnabled registry = " + $"{virtualUsbHubEnabled}", false);
                                Tracer.TraceWrite("CompileConfigToControllerProfileSlot: VirtualUsbHubPresent driver flag = " + $"{virtualUsbHubPresent}", false);

                                // The dialog is offered only while the ConfirmVirtualUsbHub
                                // confirmation is not turned off in the registry.
                                if (enableRemap &&
                                    RegistryHelper.GetBool(RegistryHelper.CONFIRMATION_REG_PATH, "ConfirmVirtualUsbHub", true))
                                {
                                    if (enableRemapResponse == null)
                                        enableRemapResponse = new EnableRemapResponse();

                                    // The apply is cancelled only while VirtualUsbHubError is not
                                    // yet among the user actions; once the user has answered it,
                                    // the call continues.
                                    if (!enableRemapBundle.UserActions.Exists(x => x == EnableRemapButtonAction.VirtualUsbHubError))
                                    {
                                        EnableRemapResponseDialog enableRemapResponseDialog = new EnableRemapResponseDialog
                                        {
                                            Message = DTLocalization.GetString(12701)
                                                                    .Replace("{0}", DTLocalization.GetString(12700))
                                        };

                                        var buttonYes = new EnableRemapResponseButton
                                        {
                                            Text = DTLocalization.GetString(11824),
                                            ButtonAction = EnableRemapButtonAction.VirtualUsbHubError
                                        };

                                        // The confirm button is the default; the other button maps
                                        // to NoAction.
                                        enableRemapResponseDialog.AddButton(buttonYes, isDefault: true);


                                        var buttonNo = new EnableRemapResponseButton
                                        {
                                            Text = DTLocalization.GetString(5005),
                                            ButtonAction = EnableRemapButtonAction.NoAction
                                        };

                                        enableRemapResponseDialog.AddButton(buttonNo, isDefault: false);

                                        enableRemapResponse.AddDialog(enableRemapResponseDialog);

                                        shouldCancelApply = true;
                                        return false;
                                    }
                                }
                            }
                        }
                    }

                    // Squareness points are filled only when the virtual left stick is squared,
                    // has horizontal points and the profile's left array exists. The constant 15
                    // is passed through as given.
                    if (configData.AdditionalData[0].VirtualDeviceSettings?.VirtualLeftStick?.IsSquared == true)
                    {
                        if (configData.AdditionalData[0].VirtualDeviceSettings?.VirtualLeftStick.SquareSettings?.HorizontalPoint?.Any() == true)
                        {
                            if (controllerProfile.LeftStickSquarenessPoints != null)
                            {
                                if (Tracer.IsTextFileTraceEnabled &&
                                    !string.IsNullOrEmpty(debugPrefix))
                                {
                                    Tracer.TraceWriteTag(debugPrefix, "Virtual Gamepad Left Stick Squareness Points:", false);
                                }

                                // A failure is only traced; the apply continues with whatever
                                // FillStickSquarenessPoints left in the array.
                                if (!FillStickSquarenessPoints(ref controllerProfile.LeftStickSquarenessPoints,
                                    configData.AdditionalData[0].VirtualDeviceSettings.VirtualLeftStick.SquareSettings.HorizontalPoint,
                                    debugPrefix,
                                    15))
                                {
                                    Tracer.TraceWrite("CompileConfigToControllerProfileSlot: FillStickSquarenessPoints failed [Virtual Gamepad Left Stick]", false);

                                    if (Tracer.IsTextFileTraceEnabled &&
                                        !string.IsNullOrEmpty(debugPrefix))
                                    {
                                        Tracer.TraceWriteTag(debugPrefix, "FillStickSquarenessPoints failed", false);
                                    }
                                }
                            }
                        }
                    }

                    // The same rule as the left stick, for the virtual right stick and its own
                    // profile array.
                    if (configData.AdditionalData[0].VirtualDeviceSettings?.VirtualRightStick?.IsSquared == true)
                    {
                        if (configData.AdditionalData[0].VirtualDeviceSettings?.VirtualRightStick.SquareSettings?.HorizontalPoint?.Any() == true)
                        {
                            if (controllerProfile.RightStickSquarenessPoints != null)
                            {
                                if (Tracer.IsTextFileTraceEnabled &&
                                    !string.IsNullOrEmpty(debugPrefix))
                                {
                                    Tracer.TraceWriteTag(debugPrefix, "Virtual Gamepad Right Stick Squareness Points:", false);
                                }

                                if (!FillStickSquarenessPoints(ref controllerProfile.RightStickSquarenessPoints,
                                    configData.AdditionalData[0].VirtualDeviceSettings.VirtualRightStick.SquareSettings.HorizontalPoint,
                                    debugPrefix,
                                    15))
                                {
                                    Tracer.TraceWrite("CompileConfigToControllerProfileSlot: FillStickSquarenessPoints failed [Virtual Gamepad Right Stick]", false);

                                    if (Tracer.IsTextFileTraceEnabled &&
                                        !string.IsNullOrEmpty(debugPrefix))
                                    {
                                        Tracer.TraceWriteTag(debugPrefix, "FillStickSquarenessPoints failed", false);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Configuration summary. The hide flags show their final values, which stay false when
            // no virtual gamepad mapping exists.
            if (!string.IsNullOrEmpty(debugPrefix))
            {
                string virtualMapping = isVirtualGamepadMappingPresentLocal ? "exist" : "not exist";
                string hideOriginalGamepadString = hideOriginalGamepad ? "true" : "false";
                string exclusiveHideXboxOrEliteGamepadString = exclusiveHideXboxOrEliteGamepad ? "true" : "false";

                Tracer.TraceWriteTag(debugPrefix, "JumpToRadialMenuExist: " + $"{jumpToRadialMenuExist}", false);
                Tracer.TraceWriteTag(debugPrefix, "VirtualGamepadMapping: " + $"{virtualMapping}", false);
                Tracer.TraceWriteTag(debugPrefix, "HideOriginalGamepad: " + $"{hideOriginalGamepadString}", false);
                Tracer.TraceWriteTag(debugPrefix, "ExclusiveHideXboxOrEliteGamepad: " + $"{exclusiveHideXboxOrEliteGamepadString}", false);

                // The type name is traced only when a virtual mapping exists, because the type is
                // not used otherwise.
                if (isVirtualGamepadMappingPresentLocal)
                {
                    string virtualGamepadType = "";
                    switch (configData.VirtualGamepadType)
                    {
                        case VirtualGamepadType.Xbox360:
                            virtualGamepadType = "virtual Xbox360";
                            break;
                        case VirtualGamepadType.SonyDualshock4:
                            virtualGamepadType = "virtual DS4";
                            break;
                        case VirtualGamepadType.SonyDualshock3:
                            virtualGamepadType = "virtual DS3";
                            break;
                        case VirtualGamepadType.XboxOneBT:
                            virtualGamepadType = "virtual XboxOne BT";
                            break;
                        case VirtualGamepadType.NintendoSwitchPro:
                            virtualGamepadType = "virtual Nintento Switch Pro";
                            break;
                    }

                    Tracer.TraceWriteTag(debugPrefix, "VirtualGamepadType: " + $"{virtualGamepadType}", false);
                }

                // Any performance value other than High is logged as "Normal".
                string contextPerformance = configData.VirtualDevicePerformance == Performance.High ? "High" : "Normal";
                Tracer.TraceWriteTag(debugPrefix, "VirtualDevicePerformance: " + $"{contextPerformance}", false);

                Tracer.TraceWriteTag(debugPrefix, "", false);
            }

            // The steamxbox driver check runs only for local Xbox360 or XboxOneBT virtual pads,
            // and only while the ref skip flag is clear.
            if (!skipSteamExtendedBsodWarning && isVirtualGamepadMappingPresentLocal)
            {
                if (configData.VirtualGamepadType == VirtualGamepadType.Xbox360 ||
                    configData.VirtualGamepadType == VirtualGamepadType.XboxOneBT)
                {
                    if (!configData.IsExternal)
                    {
                        bool needLoadBsodSteamXbox = false;

                        // Each virtual type selects its own device class key to inspect; the GUIDs
                        // are used exactly as written.
                        string rootKeyPath = configData.VirtualGamepadType == VirtualGamepadType.Xbox360 ?
                            "HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Control\\Class\\{d61ca365-5af4-4486-998b-9db4734c6ca3}" :
                            "HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Control\\Class\\{745a17a0-74d3-11d0-b6fe-00a0c90f57da}";

                        Tracer.TraceWrite("CompileConfigToControllerProfileSlot: check LowerFilters in " + $"{rootKeyPath}", false);

                        try
                        {
                            // LowerFilters is read as a multi-string. A missing value yields null;
                            // any other value kind fails the cast, and the exception is traced and
                            // treated as no match.
                            string[] val = (string[])Registry.GetValue(rootKeyPath, "LowerFilters", null);
                            if (val != null)
                            {
                                // Null entries are dropped, then each filter name is searched
                                // case-insensitively for "steamxbox" anywhere inside it.
                                if (val.Where(_ => _ != null).Any(tr => tr.IndexOf("steamxbox", StringComparison.OrdinalIgnoreCase) != -1))
                                {
                                    needLoadBsodSteamXbox = true;
                                    Tracer.TraceWrite("CompileConfigToControllerProfileSlot: found steamxbox in LowerFilters.", false);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Tracer.TraceException(ex, nameof(CompileConfigToControllerProfileSlot));
                        }

                        // The pad counts as conflicted only when a version was both found and
                        // matched by the rule below.
                        bool isConflictedSteamXbox = false;

                        // Two WMI queries: the first takes the Description of the system driver
                        // named steamxbox, and the second finds the signed PnP driver with that
                        // description and reads its DriverVersion. Each loop stops at the first
                        // row that has the value.
                        if (needLoadBsodSteamXbox)
                        {
                            string driverDescription = "";
                            string driverVersion = "";

                            try
                            {
                                Tracer.TraceWrite("CompileConfigToControllerProfileSlot: try find 'steamxbox' driver in Win32_SystemDriver", false);
                                using (ManagementObjectSearcher mos = new ManagementObjectSearcher("SELECT * FROM Win32_SystemDriver WHERE Name = 'steamxbox'"))
                                {
                                    using (ManagementObjectCollection moc = mos.Get())
                                    {
                                        foreach (ManagementBaseObject result in moc)
                                        {
                                            if (result["Description"] != null)
                                            {
                                                driverDescription = result["Description"].ToString();
                                                Tracer.TraceWrite("CompileConfigToControllerProfileSlot: 'steamxbox' driver description: " + $"{driverDescription}", false);
                                                break;
                                            }
                                        }
                                    }
                                }

                                // With no description, the second query is skipped and the version
                                // stays empty, so no conflict is reported.
                                if (!string.IsNullOrEmpty(driverDescription))
                                {
                                    Tracer.TraceWrite("CompileConfigToControllerProfileSlot: try find 'steamxbox' driver in Win32_PnPSignedDriver", false);
                                    // The description goes into a quoted WQL string, so
                                    // backslashes are doubled before single quotes are escaped;
                                    // for example, a\b's becomes a\\b\'s.
                                    string escapedDriverDescription = driverDescription.Replace("\\", "\\\\").Replace("'", "\\'");
                                    using (ManagementObjectSearcher mos = new ManagementObjectSearcher(new ObjectQuery("SELECT * FROM Win32_PnPSignedDriver WHERE Description = '" + $"{escapedDriverDescription}" + "'")))
                                    {
                                        using (ManagementObjectCollection moc = mos.Get())
                                        {
                                            foreach (ManagementBaseObject result in moc)
                                            {
                                                if (result["DriverVersion"] != null)
                                                {
                                                    driverVersion = result["DriverVersion"].ToString();
                                                    Tracer.TraceWrite("CompileConfigToControllerProfileSlot: 'steamxbox' driver version: " + $"{driverVersion}", false);
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Tracer.TraceException(ex, nameof(CompileConfigToControllerProfileSlot));
                            }

                            if (!string.IsNullOrEmpty(driverVersion))
                            {
                                try
                                {
                                    Version driverVersionParsed = Version.Parse(driverVersion);
                                    if (driverVersionParsed.Major == 0 || (driverVersionParsed.Major == 1 && driverVersionParsed.Minor == 0 && driverVersionParsed.Build == 0 && driverVersionParsed.Revision < 8))
                                    {
                                        isConflictedSteamXbox = true;
                                        Tracer.TraceWrite("CompileConfigToControllerProfileSlot: conflicted 'steamxbox' driver!", false);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Tracer.TraceException(ex, nameof(CompileConfigToControllerProfileSlot));
                                }
                            }

                            // On a conflict the ref skip flag is set so later calls bypass this
                            // check. The apply is cancelled with InvalidSlotConfig, and "SteamOld"
                            // is reported when statistics are on.
                            if (isConflictedSteamXbox)
                            {
                                skipSteamExtendedBsodWarning = true;

                                shouldCancelApply = true;
                                errorStatus = ApplyResultStatus.InvalidSlotConfig;

                                if (sendStatistics)
                                    SenderGoogleAnalytics.SendProfileAppliedEvent(controllerFamily, "SteamOld", -1L);

                                return false;
                            }
                        }
                    }
                }
            }

            // Runs only while the skip flag is clear and a message box or dialog can be shown.
            if (!skipSteamExtendedWarning && (showGuiMessages || enableRemap))
            {
                // Only slots with a non-zero id, whose type satisfies IsProfileCareAboutSteam,
                // count here. Without such a slot, isSteamConflict stays false and nothing else
                // runs.
                if (controllerTypes.Where((type, index) => controllerIds[index] != 0 && IsProfileCareAboutSteam(type)).Any())
                {
                    // Hiding the physical pad behind a virtual one is already a conflict.
                    // Otherwise, a gamepad sub-config with hardware mapping in its main layer or
                    // in a shift layer is a conflict too.
                    if (isVirtualGamepadMappingPresentLocal && hideOriginalGamepad)
                    {
                        isSteamConflict = true;
                    }

                    // Scans the main collection of each gamepad sub-config, then its shift
                    // collections, for hardware mapping; the first hit ends the scan.
                    if (!isSteamConflict)
                    {
                        foreach (
                            var gamepadCollection in
                            configData.Where(sc => sc.IsGamepad).Select(
                                sc => sc.MainXBBindingCollection))
                        {
                            if (gamepadCollection.HasHardwareMapping)
                            {
                                isSteamConflict = true;
                                break;
                            }

                            if (gamepadCollection.ShiftXBBindingCollections
                                .Any(shift => shift.HasHardwareMapping))
                            {
                                isSteamConflict = true;
                                break;
                            }
                        }
                    }
                }

                // On a conflict the message box, the enable-remap dialog and the statistic are
                // handled in turn. Only the dialog stops the apply.
                if (isSteamConflict)
                {
                    // The skip flag is set before anything is shown, so passing the same flag to
                    // later calls suppresses this check even when this apply goes on.
                    skipSteamExtendedWarning = true;
                    if (showGuiMessages)
                    {
                        // The box is shown with the RemindSteamIgnoreRewasd key, the same name the
                        // enable-remap branch reads from the confirmation registry path.
                        MessageBoxWithDoNotShowLogic.Show(System.Windows.Application.Current.MainWindow, DTLocalization.GetString(12109),
                            System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information, "RemindSteamIgnoreRewasd",
                            System.Windows.MessageBoxResult.OK, false, 0d, null, null, null, null, null, null);
                    }

                    // In enable-remap mode, while the confirmation is on and SteamExtended is not
                    // among the user actions, a dialog is added and the call cancels.
                    if (enableRemap &&
                        RegistryHelper.GetBool(RegistryHelper.CONFIRMATION_REG_PATH, "RemindSteamIgnoreRewasd", true))
                    {
                        if (!enableRemapBundle.UserActions.Exists(x => x == EnableRemapButtonAction.SteamExtended))
                        {
                            EnableRemapResponseDialog enableRemapResponseDialog = new EnableRemapResponseDialog {Message = DTLocalization.GetString(12109)};

                            var buttonYes = new EnableRemapResponseButton
                            {
                                Text = DTLocalization.GetString(11824),
                                ButtonAction = EnableRemapButtonAction.SteamExtended
                            };
                            enableRemapResponseDialog.AddButton(buttonYes, isDefault: true);

                            var buttonNo = new EnableRemapResponseButton
                            {
                                Text = DTLocalization.GetString(5005),
                                ButtonAction = EnableRemapButtonAction.NoAction
                            };

                            enableRemapResponseDialog.AddButton(buttonNo, isDefault: false);

                            enableRemapResponse.AddDialog(enableRemapResponseDialog);

                            shouldCancelApply = true;
                            return false;
                        }
                    }

                    // Reached only when the apply goes on; a dialog-cancelled call returns before
                    // reporting "SteamLimitations".
                    if (sendStatistics)
                        SenderGoogleAnalytics.SendProfileAppliedEvent(controllerFamily, "SteamLimitations", -1L);
                }
            }

            // A failed slot broadcast is traced, but the apply continues without it.
            if (isSlotModeBroadcast)
            {
                if (!CompileSlotBroadcast(
                    ref controllerProfile,
                    slot,
                    ref macroCounter,
                    ref totalMacroSizeError,
                    ref slotMacroList,
                    ref currentMacroIndex))
                {
                    Tracer.TraceWrite("CompileConfigToControllerProfileSlot: CompileSlotBroadcast failed. Slot " + $"{slot}", false);
                }
            }

            // Reset effects apply only when a connected controller satisfies IsAnySonyDualSense
            // and the caller reports an adaptive trigger for some side.
            if (controllerTypes.Any(t => t.IsAnySonyDualSense()))
            {
                if (adaptiveLeftTriggerPresent || adaptiveRightTriggerPresent)
                {
                    bool adaptiveLeftTriggerSettingsPresentCurrentLayer = configData.IsAdaptiveLeftTriggerSettingsPresent();
                    bool adaptiveRightTriggerSettingsPresentCurrentLayer = configData.IsAdaptiveRightTriggerSettingsPresent();

                    // A side is reset when the caller reports it but the config has no adaptive
                    // settings for it. For example, with the left trigger reported and only the
                    // right configured, only the left trigger is reset.
                    bool isNeedResetAdaptiveLeftTrigger = adaptiveLeftTriggerPresent && !adaptiveLeftTriggerSettingsPresentCurrentLayer;
                    bool isNeedResetAdaptiveRightTrigger = adaptiveRightTriggerPresent && !adaptiveRightTriggerSettingsPresentCurrentLayer;

                    if (isNeedResetAdaptiveLeftTrigger || isNeedResetAdaptiveRightTrigger)
                    {
                        // Unlike the broadcast, a failure here aborts the apply.
                        if (!CompileAllSonyDualSenseAdaptiveTriggerResetEffects(ref controllerProfile,
                            controllerTypes,
                            isNeedResetAdaptiveLeftTrigger,
                            isNeedResetAdaptiveRightTrigger,
                            ref macroCounter,
                            ref totalMacroSizeError,
                            ref slotMacroList,
                            ref currentMacroIndex))
                        {
                            Tracer.TraceWrite("CompileConfigToControllerProfileSlot: CompileAllSonyDualSenseAdaptiveTriggerResetEffects failed", false);
                            ConfigData.FreeConfigData(ref configData);
                            return false;
                        }
                    }
                }
            }

            // The returned profile replaces controllerProfile. Hiding is requested only when a
            // virtual gamepad mapping exists and hiding is on; exclusive hiding also needs the
            // exclusive option.
            controllerProfile = controllerProfile.FillControllerInfos(controllerInfos, userSettingsService, duplicateGamepadCollection,
                                                                      false, fullControllersList, hideGamepad: isVirtualGamepadMappingPresentLocal && hideOriginalGamepad,
                                                                      exclusiveHideXboxOrEliteGamepad: isVirtualGamepadMappingPresentLocal && hideOriginalGamepad && exclusiveHideXboxOrEliteGamepad,
                                                                      remap: remapStorage, simpleDeviceInfoList: simpleDeviceInfoList);

            // Built after FillControllerInfos, with the two shared routine positions from the
            // start. Every later stage uses its bitmask, global-button and controller-info
            // methods.
            var configDataAnalyzer = new ConfigDataAnalyzer(configData, licenseData, controllerInfos, isVirtualGamepadMappingPresentLocal,
                                                            hideOriginalGamepad, virtualGlobalButtonCommonFunctionProcessPosition,
                                                            virtualGlobalButtonCommonFunctionReleasePosition, configData.VirtualDevicePerformance,
                                                            userSettingsService, fullControllersList);

            // Generating the bitmask can change the virtual global button count and table through
            // ref, so it runs before the bitmask is processed and before
            // CompileVirtualGlobalButtons.
            configDataAnalyzer.GenerateControllersDigitalButtonBitmask(ref virtualGlobalButtonCount, ref virtualGlobalButtons,
                isVirtualGamepadMappingPresentLocal, hideOriginalGamepad, debugPrefix);

            byte[] controllerDigitalButtonBitmask = configDataAnalyzer.ProcessControllersDigitalButtonBitmask(debugPrefix);

            // A null or empty bitmask program adds no macro.
            if (controllerDigitalButtonBitmask != null && controllerDigitalButtonBitmask.Length > 0)
            {
                var commandVarAddr = new byte[] { 0 };

                byte maximumVirtualGlobalDigitalButton = 0;
                // The program is appended as a custom macro. The value 202 matches what the
                // closing trace prints as VarMaxInUse, and a false return is traced as a total
                // macro size error.
                if (!AddCustomMacrosToList(ref controllerProfile, ref macroCounter, 0, ref controllerDigitalButtonBitmask, ref commandVarAddr, ref slotMacroList, ref currentMacroIndex, ref totalMacroSizeError, 0, 0, 0, 0, 0, 0, 0, 0, 202, 0, maximumVirtualGlobalDigitalButton, 0, true, "skip"))
                {
                    Tracer.TraceWrite("CompileConfigToControllerProfileSlot: ProcessControllersDigitalButtonBitmask() TotalMacroSizeError!", false);
                    return false;
                }
            }

            // Global buttons are compiled once for the whole config, before any layer. Their
            // results go into remapStorage and the shared counters, and a false return aborts the
            // apply.
            if (!configDataAnalyzer.CompileVirtualGlobalButtons(
                ref remapStorage,
                ref controllerProfile,
                configData,
                controllerInfos,
                ref virtualGlobalButtonCount,
                ref virtualGlobalButtons,
                ref radialMenuVirtualGlobalButtons,
                userSettingsService,
                licenseData,
                ref needAdvancedMappingFeature,
                ref altTabUsedInVirtualGamepadMapping,
                ref guideButtonUsed,
                ref virtualButtonUsed,
                ref macroCounter,
                ref totalMacroSizeError,
                ref slotMacroList,
                ref currentMacroIndex,
                isVirtualGamepadMappingPresentLocal,
                hideOriginalGamepad,
                exclusiveHideXboxOrEliteGamepad,
                debugPrefix,
                fullControllersList,
                simpleDeviceInfoList))
            {
                Tracer.TraceWrite("CompileConfigToControllerProfileSlot: Error! ConfigDataAnalyzer.CompileVirtualGlobalButtons return False", false);
                return false;
            }

            // Layer 0 compiles the main collections plus complex masks and device-level settings
            // such as hiding, paddles and adaptive triggers. Each later layer compiles its shift
            // collection for the same controllers in the same order, so slot numbers line up
            // across layers.
            for (int layerNumber = 0; layerNumber < layersCount; layerNumber++)
            {
                // controllerIndex is the profile slot and advances per device. The three family
                // indices count compiled devices per family to pick each device's sub-config.
                byte controllerIndex = 0;
                byte gamepadIndex = 0;
                byte keyboardIndex = 0;
                byte mouseIndex = 0;

                // Main layer
                if (layerNumber == 0)
                {
                    if (!string.IsNullOrEmpty(debugPrefix))
                    {
                        Tracer.TraceWriteTag(debugPrefix, "---", false);
                        Tracer.TraceWriteTag(debugPrefix, "\"Compile Main\"", false);
                    }

                    // With no controllers, neither masks nor any per-device mapping are compiled
                    // for the layer.
                    if (controllerInfos != null && controllerInfos.Length > 0)
                    {
                        // The main layer passes -1 as the shift index, since layerNumber is 0
                        // here.
                        if (!CompileComplexMasks(ref controllerInfos,
                            ref controllerProfile,
                            configData,
                            ref virtualGlobalButtonCount,
                            ref virtualGlobalButtons,
                            configData.AdditionalData[0].MaskBindingCollection,
                            configDataAnalyzer,
                            ref macroCounter,
                            layerNumber - 1,
                            ref needMacroFeature,
                            ref needRapidFireFeature,
                            ref needAdvancedMappingFeature,
                            ref needRadialMenuFeature,
                            ref totalMacroSizeError,
                            ref slotMacroList,
                            ref currentMacroIndex,
                            ref cheatsEnabled,
                            licenseData,
                            ref macroInfo,
                            debugPrefix))
                        {
                            Tracer.TraceWrite("CompileConfigToControllerProfileSlot: CompileComplexMasks failed", false);
                            ConfigData.FreeConfigData(ref configData);
                            return false;
                        }

                        foreach (var controller in controllerInfos)
                        {
                            // A device that would land on slot 15 or beyond is skipped entirely
                            // and does not advance any index.
                            if (controllerIndex < 15)
                            {
                                if (controller.ControllerFamily == ControllerFamily.Gamepad)
                                {
                                    // A gamepad group with no known controller type takes no slot,
                                    // because the final increment sits inside this check.
                                    if (controller.ControllerProfileInfos.Any(c => c.ControllerType != ControllerTypeEnum.Unknown))
                                    {
                                        if (!string.IsNullOrEmpty(debugPrefix))
                                        {
                                            Tracer.TraceWriteTag(debugPrefix, "", false);
                                            Tracer.TraceWriteTag(debugPrefix, "--- Gamepad ---", false);
                                            Tracer.TraceWriteTag(debugPrefix, "", false);
                                            Tracer.TraceWriteTag(debugPrefix, "ControllerIndex: " + $"{controllerIndex}", false);
                                        }

                                        MainXBBindingCollection mainXbBindingCollection = null;

                                        ulong controllerId = 0;
                                        ControllerTypeEnum controllerType = ControllerTypeEnum.Unknown;
                                        // These defaults apply when no info in the group is a
                                        // gamepad. controllerType then stays Unknown, nothing is
                                        // compiled, yet the group still takes a slot.
                                        bool analogTriggersPresent = true;
                                        bool motorRumbleMotorPresent = false;
                                        bool triggerRumbleMotorPresent = false;
                                        bool gyroOrAccelPresent = true;
                                        bool touchpadPresent = false;

                                        bool isUseRemoteConfigSettings = false;
                                        Guid containerId = Guid.Empty;
                                        // Only the first gamepad-typed info in the group supplies
                                        // the id, type, capability flags and container id.
                                        foreach (var controllerProfileInfo in controller.ControllerProfileInfos)
                                        {
                                            if (controllerProfileInfo.ControllerType.IsGamepad())
                                            {
                                                if (!string.IsNullOrEmpty(debugPrefix))
                                                {
                                                    Tracer.TraceWriteTag(debugPrefix, "ControllerType: \"" + $"{controllerProfileInfo.ControllerType.GetDescription()}" + "\"", false);
                                                    Tracer.TraceWriteTag(debugPrefix, "Id: 0x" + $"{controllerProfileInfo.Id:X}" + " / " + $"{controllerProfileInfo.Id}", false);
                                                }

                                                controllerId = controllerProfileInfo.Id;
                                                controllerType = controllerProfileInfo.ControllerType;
                                                analogTriggersPresent = controllerProfileInfo.AnalogTriggersPresent;
                                                motorRumbleMotorPresent = controllerProfileInfo.MotorRumbleMotorPresent;
                                                triggerRumbleMotorPresent = controllerProfileInfo.TriggerRumbleMotorPresent;
                                                gyroOrAccelPresent = controllerProfileInfo.GyroscopePresent || controllerProfileInfo.AccelerometerPresent;
                                                touchpadPresent = controllerProfileInfo.TouchpadPresent;
                                                containerId = controllerProfileInfo.ContainerId;

                                                break;
                                            }
                                        }

                                        string analogTriggersPresentString = analogTriggersPresent ? "true" : "false";
                                        Tracer.TraceWriteTag(debugPrefix, "AnalogTriggersPresent: " + $"{analogTriggersPresentString}", false);

                                        string triggerRumbleMotorPresentString = triggerRumbleMotorPresent ? "true" : "false";
                                        Tracer.TraceWriteTag(debugPrefix, "TriggerMotorPresent: " + $"{triggerRumbleMotorPresentString}", false);

                                        string gyroOrAccelPresentString = gyroOrAccelPresent ? "true" : "false";
                                        Tracer.TraceWriteTag(debugPrefix, "GyroOrAccelPresent: " + $"{gyroOrAccelPresentString}", false);

                                        // Each gamepad takes its own sub-config by gamepadIndex. A
                                        // second or later gamepad without one falls back to
                                        // sub-config 0 and is marked with
                                        // isUseRemoteConfigSettings. For example, with one gamepad
                                        // sub-config and two pads, pad 1 reuses sub-config 0 with
                                        // the flag set.
                                        if (configData.IsSubConfigGamepadExist(gamepadIndex))
                                        {
                                            mainXbBindingCollection = configData.FindSubConfigGamepad(gamepadIndex, false)?.MainXBBindingCollection;
                                        }
                                        else
                                        {
                                            if (gamepadIndex > 0)
                                            {
                                                if (configData.IsSubConfigGamepadExist(0))
                                                {
                                                    isUseRemoteConfigSettings = true;
                                                    mainXbBindingCollection = configData.FindSubConfigGamepad(0, false)?.MainXBBindingCollection;
                                                }
                                            }
                                        }

                                        // With no collection the pad is skipped but still takes
                                        // its slot, and gamepadIndex does not advance.
                                        if (mainXbBindingCollection != null)
                                        {
                                            if (controllerType.IsGamepad())
                                            {
                                                if (!string.IsNullOrEmpty(debugPrefix) && mainXbBindingCollection.VirtualKeyboardRepeatRate != KeyboardRepeatType.Disabled)
                                                {
                                                    Tracer.TraceWriteTag(debugPrefix, "Virtual keyboard repeat rate: " + $"{mainXbBindingCollection.VirtualKeyboardRepeatRate.GetDescription()}", false);
                                                }

                                                // Engine controllers without the mobile controller
                                                // license skip hardware-to-virtual compilation, but
                                                // still go through CompileGamepad.
                                                bool controllerTypeUseAdvancedLogic = controllerType.IsAnyEngineController() && !licenseData.IsMobileControllerFeatureUnlocked;

                                                // Once set, isOriginalGamepadHidden stays true for
                                                // every later gamepad and for all shift passes.
                                                if (hideOriginalGamepad && isVirtualGamepadMappingPresentLocal)
                                                {
                                                    isOriginalGamepadHidden = true;
                                                    FillHiddenControllersMask(ref controllerProfile, controllerId, controllerIndex, controllerType, exclusiveHideXboxOrEliteGamepad, simpleDeviceInfoList, controllerProfile.AuthControllerId);
                                                }

                                                // The trackpad check only records the unmapped
                                                // state; the Shield2015 slot fill after the layer
                                                // passes acts on it.
                                                if (controllerType.IsNVidiaShield2015())
                                                {
                                                    if (mainXbBindingCollection.TryGetValue(GamepadButton.BTN_TRACKPAD_1_TAP)?.IsUnmapped == true ||
                                                        mainXbBindingCollection.TryGetValue(GamepadButton.BTN_TRACKPAD_1_CLICK)?.IsUnmapped == true)
                                                    {
                                                        isNVidiaShield = true;
                                                    }
                                                }

                                                // Some types are hidden whether or not a virtual
                                                // mapping exists. A pad of such a type can therefore
                                                // reach FillHiddenControllersMask twice when hiding
                                                // is also active.
                                                if (controllerType.IsGamepadShouldBeAlwaysHidden())
                                                {
                                                    FillHiddenControllersMask(ref controllerProfile, controllerId, controllerIndex, controllerType, exclusiveHideXboxOrEliteGamepad, simpleDeviceInfoList, controllerProfile.AuthControllerId);
                                                }

                                                if (isOriginalGamepadHidden)
                                                {
                                                    // Compile flags are 32 when the parsed JSON has any
                                                    // mapping, user command or mask. Otherwise they are
                                                    // 2 for an external config and 1 for a local one.
                                                    // The shift pass repeats this rule.
                                                    uint compileFlags = 32;
                                                    if (!jsonInfo.IsMappingExist && !jsonInfo.IsUserCommandExist && !jsonInfo.IsMaskExist)
                                                    {
                                                        compileFlags = configData.IsExternal ? 2u : 1u;
                                                    }

                                                    if (!controllerTypeUseAdvancedLogic)
                                                    {
                                                        // A failed hardware-to-virtual compile is only
                                                        // traced. The gyro tilt group is recorded as mapped
                                                        // only after a success on a pad with gyro or
                                                        // accelerometer.
                                                        if (!CompileGamepadHardwareToVirtualGamepad(
                                                                layersCount,
                                                                ref controllerInfos,
                                                                ref remapStorage,
                                                                ref controllerProfile,
                                                                mainXbBindingCollection,
                                                                ref virtualGlobalButtonCount,
                                                                ref virtualGlobalButtons,
                                                                ref macroCounter,
                                                                layerNumber,
                                                                ref slotMacroList,
                                                                controllerType,
                                                                configData.VirtualGamepadType,
                                                                controllerIndex,
                                                                ref currentMacroIndex,
                                                                ref totalMacroSizeError,
                                                                ref needAdvancedMappingFeature,
                                                                analogTriggersPresent,
                                                                touchpadPresent,
                                                                motorRumbleMotorPresent,
                                                                triggerRumbleMotorPresent,
                                                                !gyroTiltDirectionalGroupIsMapped && gyroOrAccelPresent,
                                                                licenseData.IsAdvancedMappingFeatureUnlocked,
                                                                compileFlags,
                                                                configData.VirtualDevicePerformance,
                                                                debugPrefix))
                                                        {
                                                            if (!string.IsNullOrEmpty(debugPrefix))
                                                            {
                                                                Tracer.TraceWriteTag(debugPrefix, "Compile gamepad hardware to virtual gamepad: failed", false);
                                                            }

                                                            Tracer.TraceWrite("CompileConfigToControllerProfileSlot: main CompileHwVirtual return false", false);
                                                        }
                                                        else
                                                        {
                                                            if (gyroOrAccelPresent)
                                                            {
                                                                if (!mainXbBindingCollection.GyroTiltDirectionalGroup.IsUnmapped)
                                                                {
                                                                    gyroTiltDirectionalGroupIsMapped = true;
                                                                }
                                                            }

                                                            if (!string.IsNullOrEmpty(debugPrefix))
                                                            {
                                                                Tracer.TraceWriteTag(debugPrefix, "Compile gamepad hardware to virtual gamepad: success", false);
                                                            }
                                                        }
                                                    }
                                                }
                                                else if (controllerType.IsGamepadWithSonyTouchpad() || controllerType.IsAnyXboxElite())
                                                {
                                                    // Paddles are remapped on the physical pad only when
                                                    // it is not hidden and either has a Sony-style
                                                    // touchpad or is an Elite type. A failure here is
                                                    // also only traced.
                                                    if (!RemapPaddlesOnPhysical(
                                                            layersCount,
                                                            ref remapStorage,
                                                            ref controllerProfile,
                                                            ref virtualGlobalButtonCount,
                                                            ref virtualGlobalButtons,
                                                            mainXbBindingCollection,
                                                            ref macroCounter,
                                                            ref slotMacroList,
                                                            controllerType,
                                                            controllerIndex,
                                                            ref currentMacroIndex,
                                                            ref totalMacroSizeError))
                                                    {
                                                        if (!string.IsNullOrEmpty(debugPrefix))
                                                        {
                                                            Tracer.TraceWriteTag(debugPrefix, "RemapPaddlesOnPhysical: failed", false);
                                                        }

                                                        Tracer.TraceWrite("CompileConfigToControllerProfileSlot: main RemapPaddlesOnPhysical return false", false);
                                                    }
                                                    else if (!string.IsNullOrEmpty(debugPrefix))
                                                    {
                                                        Tracer.TraceWriteTag(debugPrefix, "", false);
                                                        Tracer.TraceWriteTag(debugPrefix, "RemapPaddlesOnPhysical: success", false);
                                                    }
                                                }
                                                // Paddle locking sets the pad's own slot bit whether
                                                // or not the pad is hidden; for example, slot 3 sets
                                                // 0x0008 in PaddleLockMask.
                                                if (disablePaddlesOnLocked && controllerType.IsAnyXboxElite())
                                                {
                                                    controllerProfile.PaddleLockMask |= (ushort)((1) << controllerIndex);
                                                }

                                                // Adaptive trigger settings are compiled for layer 0
                                                // and registered through ProcessOnLayerChange. A
                                                // null or empty macro array adds nothing and sets no
                                                // GuiContext bits.
                                                if (mainXbBindingCollection.IsAnyAdaptiveTriggerSettingsPresent())
                                                {
                                                    if (controllerType.IsAnySonyDualSense())
                                                    {
                                                        byte[] macros = CompileAdaptiveTriggerSettings(controllerIndex, controllerType, mainXbBindingCollection, false, false);
                                                        if (macros != null)
                                                        {
                                                            if (macros.Length > 0)
                                                            {
                                                                // Registration is for layer 0; a failure here aborts
                                                                // the apply.
                                                                if (!ProcessOnLayerChange(controllerIndex, ref controllerProfile, 0, macros, ref macroCounter, ref totalMacroSizeError, ref slotMacroList, ref currentMacroIndex))
                                                                {
                                                                    Tracer.TraceWrite("CompileConfigToControllerProfileSlot: ProcessOnLayerChange failed!", false);
                                                                    return false;
                                                                }

                                                                // GuiContext gets bit 64 for the left trigger and
                                                                // bit 128 for the right, when the main layer or any
                                                                // shift configures that side.
                                                                if (mainXbBindingCollection.IsMainAdaptiveLeftTriggerSettingsPresent() || mainXbBindingCollection.IsAnyShiftAdaptiveLeftTriggerSettingsPresent())
                                                                {
                                                                    controllerProfile.GuiContext |= 64;
                                                                }

                                                                if (mainXbBindingCollection.IsMainAdaptiveRightTriggerSettingsPresent() || mainXbBindingCollection.IsAnyShiftAdaptiveRightTriggerSettingsPresent())
                                                                {
                                                                    controllerProfile.GuiContext |= 128;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }

                                                // CompileGamepad does the main-layer mapping. Unlike
                                                // the hardware-to-virtual and paddle steps, its
                                                // failure aborts the whole apply.
                                                if (!CompileGamepad(
                                                    controllerIndex,
                                                    controllerId,
                                                    controllerType,
                                                    ref remapStorage,
                                                    ref controllerProfile,
                                                    mainXbBindingCollection,
                                                    configDataAnalyzer,
                                                    ref virtualGlobalButtonCount,
                                                    ref virtualGlobalButtons,
                                                    ref macroCounter,
                                                    ref needMacroFeature,
                                                    ref needRapidFireFeature,
                                                    ref needAdvancedMappingFeature,
                                                    ref needMobileControllerFeature,
                                                    ref needRadialMenuFeature,
                                                    ref totalMacroSizeError,
                                                    ref slotMacroList,
                                                    ref currentMacroIndex,
                                                    ref cheatsEnabled,
                                                    licenseData,
                                                    analogTriggersPresent,
                                                    triggerRumbleMotorPresent,
                                                    gyroOrAccelPresent,
                                                    isJoyconPair,
                                                    ref macroInfo,
                                                    isUseRemoteConfigSettings,
                                                    debugPrefix,
                                                    userSettingsService))
                                                {
                                                    if (!string.IsNullOrEmpty(debugPrefix))
                                                    {
                                                        Tracer.TraceWriteTag(debugPrefix, "CompileGamepad: failed", false);
                                                    }

                                                    Tracer.TraceWrite("CompileConfigToControllerProfileSlot: CompileGamepad failed", false);
                                                    ConfigData.FreeConfigData(ref configData);
                                                    return false;
                                                }

                                                // The info is fetched or created for this slot and
                                                // family index, and receives the cells of every
                                                // layer. The shift passes and the per-slot pass
                                                // after the layers push cells again once they
                                                // change.
                                                var controllerInfo = configDataAnalyzer.GetControllerInfo(ref controllerInfos, controllerIndex, controllerId, controllerType, gamepadIndex, 0, 0);

                                                for (int i = 0; i < layersCount; i++)
                                                {
                                                    controllerInfo.SetRemap(remapStorage[controllerIndex, i], (LayerType)i, controllerType);
                                                }

                                                // Advances only for compiled gamepads. A first
                                                // gamepad without a sub-config therefore leaves the
                                                // next gamepad looking up sub-config 0 again.
                                                gamepadIndex++;

                                                // A gamepad with a built-in keypad takes the next
                                                // slot for its BuiltInKeyboard entry, found in
                                                // fullControllersList by the same container id.
                                                if (controllerType.IsGamepadWithBuiltInAnyKeypad())
                                                {
                                                    if (fullControllersList != null &&
                                                        fullControllersList.Exists(x => x.ContainerId == containerId &&
                                                                                        x.Type == (uint)ControllerTypeEnum.BuiltInKeyboard))
                                                    {
                                                        controllerIndex++;

                                                        var consumerRewasdControllerInfo = fullControllersList.Find(x => x.ContainerId == containerId &&
                                                                                                          x.Type == (uint)ControllerTypeEnum.BuiltInKeyboard);

                                                        if (!string.IsNullOrEmpty(debugPrefix))
                                                        {
                                                            Tracer.TraceWriteTag(debugPrefix, "", false);
                                                            Tracer.TraceWriteTag(debugPrefix, "ControllerType: \"" + $"{controllerType.GetDescription()} consumer" + "\"", false);
                                                            Tracer.TraceWriteTag(debugPrefix, "Id: 0x" + $"{consumerRewasdControllerInfo.Id:X}" + " / " + $"{consumerRewasdControllerInfo.Id}", false);
                                                        }

                                                        // The keypad is compiled as a Keyboard-family device
                                                        // of type Consumer, using the gamepad's own binding
                                                        // collection.
                                                        var controller2 = new ControllerProfileInfoCollection
                                                        {
                                                            ControllerFamily = ControllerFamily.Keyboard,
                                                            ControllerProfileInfos = new[] { new ControllerProfileInfo {
                                                                                                Id = consumerRewasdControllerInfo.Id,
                                                                                                ControllerType = ControllerTypeEnum.Consumer,
                                                                                                VendorId = consumerRewasdControllerInfo.VendorId,
                                                                                                ProductId = consumerRewasdControllerInfo.ProductId,
                                                                                                ContainerId = consumerRewasdControllerInfo.ContainerId, } }
                                                        };

                                                        // Uses the current keyboardIndex and mouseIndex
                                                        // without advancing them, so the next real keyboard
                                                        // or mouse still gets its own sub-config.
                                                        if (!CompilePeripheral(ref controllerInfos, controllerIndex, keyboardIndex, mouseIndex, controller2, ref remapStorage,
                                                            ref controllerProfile, mainXbBindingCollection, ref virtualGlobalButtonCount,
                                                            ref virtualGlobalButtons,
                                                            configDataAnalyzer, ref macroCounter, layerNumber, ref needMacroFeature,
                                                            ref needRapidFireFeature, ref needAdvancedMappingFeature, ref needMobileControllerFeature,
                                                            ref needRadialMenuFeature, ref needFeatureAdditionalInfo, ref totalMacroSizeError,
                                                            ref slotMacroList, ref currentMacroIndex, ref cheatsEnabled, licenseData,
                                                            ref macroInfo, debugPrefix))
                                                        {
                                                            Tracer.TraceWrite("CompileConfigToControllerProfileSlot: CompilePeripheral failed", false);
                                                            ConfigData.FreeConfigData(ref configData);
                                                            return false;
                                                        }
                                                    }
                                                }

                                                // A built-in mouse likewise takes the next slot.
                                                // With both a keypad and a mouse, one gamepad fills
                                                // three slots, for example 2, 3 and 4, and the next
                                                // device starts at 5.
                                                if (controllerType.IsGamepadWithBuiltInMouse())
                                                {
                                                    if (fullControllersList != null &&
                                                        fullControllersList.Exists(x => x.ContainerId == containerId &&
                                                                                        x.Type == (uint)ControllerTypeEnum.BuiltInMouse))
                                                    {
                                                        controllerIndex++;

                                                        var mouseRewasdControllerInfo = fullControllersList.Find(x => x.ContainerId == containerId &&
                                                                                                  x.Type == (uint)ControllerTypeEnum.BuiltInMouse);

                                                        if (!string.IsNullOrEmpty(debugPrefix))
                                                        {
                                                            Tracer.TraceWriteTag(debugPrefix, "", false);
                                                            Tracer.TraceWriteTag(debugPrefix, "ControllerType: \"" + $"{controllerType.GetDescription()} mouse" + "\"", false);
                                                            Tracer.TraceWriteTag(debugPrefix, "Id: 0x" + $"{mouseRewasdControllerInfo.Id:X}" + " / " + $"{mouseRewasdControllerInfo.Id}", false);
                                                        }

                                                        var controller2 = new ControllerProfileInfoCollection
                                                        {
                                                            ControllerFamily = ControllerFamily.Mouse,
                                                            ControllerProfileInfos = new[] { new ControllerProfileInfo {
                                                                                                Id = mouseRewasdControllerInfo.Id,
                                                                                                ControllerType = ControllerTypeEnum.Mouse,
                                                                                                VendorId = mouseRewasdControllerInfo.VendorId,
                                                                                                ProductId = mouseRewasdControllerInfo.ProductId,
                                                                                                ContainerId = mouseRewasdControllerInfo.ContainerId, } }
                                                        };

                                                        if (!CompilePeripheral(ref controllerInfos, controllerIndex, keyboardIndex, mouseIndex, controller2, ref remapStorage,
                                                            ref controllerProfile, mainXbBindingCollection, ref virtualGlobalButtonCount,
                                                            ref virtualGlobalButtons,
                                                            configDataAnalyzer, ref macroCounter, layerNumber, ref needMacroFeature,
                                                            ref needRapidFireFeature, ref needAdvancedMappingFeature, ref needMobileControllerFeature,
                                                            ref needRadialMenuFeature, ref needFeatureAdditionalInfo, ref totalMacroSizeError,
                                                            ref slotMacroList, ref currentMacroIndex, ref cheatsEnabled, licenseData,
                                                            ref macroInfo, debugPrefix))
                                                        {
                                                            Tracer.TraceWrite("CompileConfigToControllerProfileSlot: CompilePeripheral failed", false);
                                                            ConfigData.FreeConfigData(ref configData);
                                                            return false;
                                                        }

                                                        // For IsAzeronCyro pads the built-in mouse scroll is
                                                        // routed to the virtual mouse scroll; a failure here
                                                        // aborts the apply.
                                                        if (controllerType.IsAzeronCyro())
                                                        {
                                                            if (!MouseScrollToVirtualMouseScroll(controllerIndex, ref remapStorage, ref controllerProfile, configDataAnalyzer, ref macroCounter, ref totalMacroSizeError, ref slotMacroList, ref currentMacroIndex))
                                                            {
                                                                Tracer.TraceWrite("CompileConfigToControllerProfileSlot: MouseScrollToVirtualMouseScroll failed", false);
                                                                return false;
                                                            }

                                                            // Mouse buttons 0 to 4 and 9 to 12 are marked
                                                            // unmapped on this layer: 0x1F | 0x1E00 = 0x1E1F.
                                                            for (byte i = 0; i <= 4; i++)
                                                            {
                                                                remapStorage[controllerIndex, layerNumber].Mouse.UnmappedButtons |= (ushort)(1 << i);
                                                            }
                                                            for (byte i = 9; i <= 12; i++)
                                                            {
                                                                remapStorage[controllerIndex, layerNumber].Mouse.UnmappedButtons |= (ushort)(1 << i);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        // One increment for the gamepad's own slot, on top of any
                                        // made for built-in devices.
                                        controllerIndex++;
                                    }
                                }
                                else if (controller.ControllerFamily == ControllerFamily.Keyboard ||
                                         controller.ControllerFamily == ControllerFamily.Mouse)
                                {
                                    // Keyboard and mouse groups choose a sub-config the same way
                                    // as gamepads: their own family index, with fallback to index
                                    // 0 for later devices. No remote-settings flag is set for
                                    // them.
                                    if (controller.ControllerProfileInfos.Any(c => c.ControllerType != ControllerTypeEnum.Unknown))
                                    {
                                        MainXBBindingCollection mainXbBindingCollection = null;

                                        if (controller.ControllerFamily == ControllerFamily.Keyboard)
                                        {
                                            if (!string.IsNullOrEmpty(debugPrefix))
                                            {
                                                Tracer.TraceWriteTag(debugPrefix, "", false);
                                                Tracer.TraceWriteTag(debugPrefix, "--- \"Keyboard Group\" ---", false);
                                            }

                                            if (configData.IsSubConfigKeyboardExist(keyboardIndex))
                                            {
                                                mainXbBindingCollection = configData.FindSubConfigKeyboard(keyboardIndex, false)?.MainXBBindingCollection;
                                            }
                                            else
                                            {
                                                if (keyboardIndex > 0)
                                                {
                                                    if (configData.IsSubConfigKeyboardExist(0))
                                                    {
                                                        mainXbBindingCollection = configData.FindSubConfigKeyboard(0, false)?.MainXBBindingCollection;
                                                    }
                                                }
                                            }
                                        }

                                        if (controller.ControllerFamily == ControllerFamily.Mouse)
                                        {
                                            if (!string.IsNullOrEmpty(debugPrefix))
                                            {
                                                Tracer.TraceWriteTag(debugPrefix, "", false);
                                                Tracer.TraceWriteTag(debugPrefix, "--- \"Mouse Group\" ---", false);
                                            }

                                            if (configData.IsSubConfigMouseExist(mouseIndex))
                                            {
                                                mainXbBindingCollection = configData.FindSubConfigMouse(mouseIndex, false)?.MainXBBindingCollection;
                                            }
                                            else
                                            {
                                                if (mouseIndex > 0)
                                                {
                                                    if (configData.IsSubConfigMouseExist(0))
                                                    {
                                                        mainXbBindingCollection = configData.FindSubConfigMouse(0, false)?.MainXBBindingCollection;
                                                    }
                                                }
                                            }
                                        }

                                        // The family index advances only when a collection was
                                        // found and compiled.
                                        if (mainXbBindingCollection != null)
                                        {
                                            if (!string.IsNullOrEmpty(debugPrefix))
                                            {
                                                if (mainXbBindingCollection.VirtualKeyboardRepeatRate != KeyboardRepeatType.Disabled)
                                                {
                                                    Tracer.TraceWriteTag(debugPrefix, "Virtual keyboard repeat rate: " + $"{mainXbBindingCollection.VirtualKeyboardRepeatRate.GetDescription()}", false);
                                                }
                                            }

                                            if (!CompilePeripheral(
                                                ref controllerInfos,
                                                controllerIndex,
                                                keyboardIndex,
                                                mouseIndex,
                                                controller,
                                                ref remapStorage,
                                                ref controllerProfile,
                                                mainXbBindingCollection,
                                                ref virtualGlobalButtonCount,
                                                ref virtualGlobalButtons,
                                                configDataAnalyzer,
                                                ref macroCounter,
                                                layerNumber,
                                                ref needMacroFeature,
                                                ref needRapidFireFeature,
                                                ref needAdvancedMappingFeature,
                                                ref needMobileControllerFeature,
                                                ref needRadialMenuFeature,
                                                ref needFeatureAdditionalInfo,
                                                ref totalMacroSizeError,
                                                ref slotMacroList,
                                                ref currentMacroIndex,
                                                ref cheatsEnabled,
                                                licenseData,
                                                ref macroInfo,
                                                debugPrefix))
                                            {
                                                Tracer.TraceWrite("CompileConfigToControllerProfileSlot: CompilePeripheral failed", false);
                                                ConfigData.FreeConfigData(ref configData);
                                                return false;
                                            }

                                            switch (controller.ControllerFamily)
                                            {
                                                case ControllerFamily.Keyboard:
                                                    keyboardIndex++;
                                                    break;
                                                case ControllerFamily.Mouse:
                                                    mouseIndex++;
                                                    break;
                                            }
                                        }
                                        // The slot advances by the group's count of known-type
                                        // infos; for example, two known devices at slot 2 move the
                                        // next device to slot 4. It advances even when no
                                        // collection was found.
                                        controllerIndex = (byte)(controllerIndex + controller.ControllerProfileInfos.Count(c => c.ControllerType != ControllerTypeEnum.Unknown));
                                    }
                                }
                            }
                        }
                    }
                }

                // Shift layers
                else if (layerNumber >= 1)
                {
                    controllerIndex = 0;
                    gamepadIndex = 0;
                    keyboardIndex = 0;
                    mouseIndex = 0;
                    if (!string.IsNullOrEmpty(debugPrefix))
                    {
                        Tracer.TraceWriteTag(debugPrefix, "", false);
                        Tracer.TraceWriteTag(debugPrefix, "---", false);
                        Tracer.TraceWriteTag(debugPrefix, "\"Compile Shift " + $"{layerNumber}" + "\"", false);
                    }

                    // The shift pass runs over the same controllers, with slot and family indices
                    // counted from zero exactly as in the main pass.
                    if (controllerInfos != null && controllerInfos.Length > 0)
                    {
                        // Complex masks for shift layer n use shift index n - 1; for example,
                        // layer 1 uses 0.
                        if (!CompileComplexMasksShift(
                            ref controllerInfos,
                            ref controllerProfile,
                            configData,
                            ref virtualGlobalButtonCount,
                            ref virtualGlobalButtons,
                            configDataAnalyzer,
                            ref macroCounter,
                            layerNumber - 1,
                            ref needMacroFeature,
                            ref needRapidFireFeature,
                            ref needAdvancedMappingFeature,
                            ref needRadialMenuFeature,
                            ref totalMacroSizeError,
                            ref slotMacroList,
                            ref currentMacroIndex,
                            ref cheatsEnabled,
                            licenseData,
                            ref macroInfo,
                            debugPrefix))
                        {
                            Tracer.TraceWrite("CompileConfigToControllerProfileSlot: CompileComplexMasksShift failed", false);
                            ConfigData.FreeConfigData(ref configData);
                            return false;
                        }

                        foreach (var controller in controllerInfos)
                        {
                            if (controllerIndex < 15)
                            {
                                if (controller.ControllerFamily == ControllerFamily.Gamepad)
                                {
                                    if (controller.ControllerProfileInfos.Any(c => c.ControllerType != ControllerTypeEnum.Unknown))
                                    {
                                        if (!string.IsNullOrEmpty(debugPrefix))
                                        {
                                            Tracer.TraceWriteTag(debugPrefix, "", false);
                                            Tracer.TraceWriteTag(debugPrefix, "--- Gamepad ---", false);
                                            Tracer.TraceWriteTag(debugPrefix, "", false);
                                            Tracer.TraceWriteTag(debugPrefix, "ControllerIndex: " + $"{controllerIndex}", false);
                                        }

                                        // The same first-gamepad-info rule and defaults as the
                                        // main pass, so a pad resolves to the same id and type in
                                        // every layer.
                                        ulong controllerId = 0;
                                        ControllerTypeEnum controllerType = ControllerTypeEnum.Unknown;
                                        bool analogTriggersPresent = true;
                                        bool motorRumbleMotorPresent = false;
                                        bool triggerRumbleMotorPresent = false;
                                        bool gyroOrAccelPresent = true;
                                        bool touchpadPresent = false;

                                        Guid containerId = Guid.Empty;
                                        foreach (var controllerProfileInfo in controller.ControllerProfileInfos)
                                        {
                                            if (controllerProfileInfo.ControllerType.IsGamepad())
                                            {
                                                if (!string.IsNullOrEmpty(debugPrefix))
                                                {
                                                    Tracer.TraceWriteTag(debugPrefix, "ControllerType: \"" + $"{controllerProfileInfo.ControllerType.GetDescription()}" + "\"", false);
                                                    Tracer.TraceWriteTag(debugPrefix, "Id: 0x" + $"{controllerProfileInfo.Id:X}" + " / " + $"{controllerProfileInfo.Id}", false);
                                                }

                                                controllerId = controllerProfileInfo.Id;
                                                controllerType = controllerProfileInfo.ControllerType;
                                                analogTriggersPresent = controllerProfileInfo.AnalogTriggersPresent;
                                                motorRumbleMotorPresent = controllerProfileInfo.MotorRumbleMotorPresent;
                                                triggerRumbleMotorPresent = controllerProfileInfo.TriggerRumbleMotorPresent;
                                                gyroOrAccelPresent = controllerProfileInfo.GyroscopePresent || controllerProfileInfo.AccelerometerPresent;
                                                touchpadPresent = controllerProfileInfo.TouchpadPresent;

                                                containerId = controllerProfileInfo.ContainerId;

                                                break;
                                            }
                                        }

                                        // The sub-config choice repeats the main pass, including
                                        // the remote-settings fallback to sub-config 0.
                                        MainXBBindingCollection mainXbBindingCollection = null;
                                        bool isUseRemoteConfigSettings = false;

                                        if (configData.IsSubConfigGamepadExist(gamepadIndex))
                                        {
                                            mainXbBindingCollection = configData.FindSubConfigGamepad(gamepadIndex, false)?.MainXBBindingCollection;
                                        }
                                        else
                                        {
                                            if (gamepadIndex > 0)
                                            {
                                                if (configData.IsSubConfigGamepadExist(0))
                                                {
                                                    isUseRemoteConfigSettings = true;
                                                    mainXbBindingCollection = configData.FindSubConfigGamepad(0, false)?.MainXBBindingCollection;
                                                }
                                            }
                                        }

                                        if (mainXbBindingCollection != null)
                                        {
                                            if (controllerType.IsGamepad())
                                            {
                                                // Hidden gamepads get hardware-to-virtual compiled
                                                // again for this layer. Hiding masks, paddle
                                                // remapping and paddle locking are left as the main
                                                // pass set them.
                                                bool controllerTypeUseAdvancedLogic = controllerType.IsAnyEngineController() && !licenseData.IsMobileControllerFeatureUnlocked;
                                                {
                                                    if (isOriginalGamepadHidden)
                                                    {
                                                        uint compileFlags = 32;
                                                        if (!jsonInfo.IsMappingExist && !jsonInfo.IsUserCommandExist && !jsonInfo.IsMaskExist)
                                                        {
                                                            compileFlags = configData.IsExternal ? 2u : 1u;
                                                        }

                                                        // The gyro argument here is the pad's raw
                                                        // capability; the main pass's tilt-group rule does
                                                        // not apply in shift layers.
                                                        if (!controllerTypeUseAdvancedLogic)
                                                        {
                                                            if (!CompileGamepadHardwareToVirtualGamepad(
                                                                layersCount,
                                                                ref controllerInfos,
                                                                ref remapStorage,
                                                                ref controllerProfile,
                                                                mainXbBindingCollection,
                                                                ref virtualGlobalButtonCount,
                                                                ref virtualGlobalButtons,
                                                                ref macroCounter,
                                                                layerNumber,
                                                                ref slotMacroList,
                                                                controllerType,
                                                                configData.VirtualGamepadType,
                                                                controllerIndex,
                                                                ref currentMacroIndex,
                                                                ref totalMacroSizeError,
                                                                ref needAdvancedMappingFeature,
                                                                analogTriggersPresent,
                                                                touchpadPresent,
                                                                motorRumbleMotorPresent,
                                                                triggerRumbleMotorPresent,
                                                                gyroOrAccelPresent,
                                                                licenseData.IsAdvancedMappingFeatureUnlocked,
                                                                compileFlags,
                                                                configData.VirtualDevicePerformance,
                                                                debugPrefix))
                                                            {
                                                                if (!string.IsNullOrEmpty(debugPrefix))
                                                                {
                                                                    Tracer.TraceWriteTag(debugPrefix, "Compile gamepad hardware to virtual gamepad in shift: failed", false);
                                                                }

                                                                Tracer.TraceWrite("CompileConfigToControllerProfileSlot: shift CompileHwVirtual return false", false);
                                                            }
                                                        }
                                                    }

                                                    // Shift trigger settings read shift index
                                                    // layerNumber - 1, but are registered with
                                                    // ProcessOnLayerChange under layerNumber itself.
                                                    if (mainXbBindingCollection.IsAnyAdaptiveTriggerSettingsPresent())
                                                    {
                                                        if (controllerType.IsAnySonyDualSense())
                                                        {
                                                            byte[] macros = CompileAdaptiveTriggerSettingsInShift(controllerIndex, controllerType, mainXbBindingCollection, layerNumber - 1);
                                                            if (macros != null)
                                                            {
                                                                if (macros.Length > 0)
                                                                {
                                                                    if (!ProcessOnLayerChange(controllerIndex, ref controllerProfile, layerNumber, macros, ref macroCounter, ref totalMacroSizeError, ref slotMacroList, ref currentMacroIndex))
                                                                    {
                                                                        Tracer.TraceWrite("CompileConfigToControllerProfileSlot: ProcessOnLayerChange failed!", false);
                                                                        return false;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }

                                                    // A layer compiles only if the collection defines
                                                    // that many shifts. For example, with 4 layers and 2
                                                    // shift collections, layers 1 and 2 compile for this
                                                    // pad and layer 3 is skipped.
                                                    if (layerNumber - 1 < mainXbBindingCollection.ShiftXBBindingCollections.Count)
                                                    {
                                                        if (!CompileGamepadShift(
                                                        controllerIndex,
                                                        controllerId,
                                                        controllerType,
                                                        ref controllerProfile,
                                                        mainXbBindingCollection,
                                                        configDataAnalyzer,
                                                        ref virtualGlobalButtonCount,
                                                        ref virtualGlobalButtons,
                                                        ref macroCounter,
                                                        layerNumber - 1,
                                                        ref needMacroFeature,
                                                        ref needRapidFireFeature,
                                                        ref needAdvancedMappingFeature,
                                                        ref needMobileControllerFeature,
                                                        ref needRadialMenuFeature,
                                                        ref totalMacroSizeError,
                                                        ref slotMacroList,
                                                        ref currentMacroIndex,
                                                        ref cheatsEnabled,
                                                        licenseData,
                                                        analogTriggersPresent,
                                                        triggerRumbleMotorPresent,
                                                        gyroOrAccelPresent,
                                                        isJoyconPair,
                                                        ref macroInfo,
                                                        isUseRemoteConfigSettings,
                                                        debugPrefix))
                                                        {
                                                            Tracer.TraceWrite("CompileConfigToControllerProfileSlot: CompileGamepadShift failed", false);
                                                            ConfigData.FreeConfigData(ref configData);
                                                            return false;
                                                        }
                                                    }

                                                    // Only this layer's cell is pushed here.
                                                    var controllerInfo = configDataAnalyzer.GetControllerInfo(ref controllerInfos, controllerIndex, controllerId, controllerType, gamepadIndex, 0, 0);
                                                    controllerInfo.SetRemap(remapStorage[controllerIndex, layerNumber], (LayerType)layerNumber, controllerType);

                                                    // Advances even when this shift was missing from the
                                                    // collection, keeping sub-config selection in step
                                                    // with the main pass.
                                                    gamepadIndex++;

                                                    // Built-in keypad and mouse slots are claimed in the
                                                    // same order as in the main pass, so their slot
                                                    // numbers match layer 0.
                                                    if (controllerType.IsGamepadWithBuiltInAnyKeypad())
                                                    {
                                                        if (fullControllersList != null &&
                                                            fullControllersList.Exists(x => x.ContainerId == containerId &&
                                                                                            x.Type == (uint)ControllerTypeEnum.BuiltInKeyboard))
                                                        {
                                                            controllerIndex++;

                                                            var consumerRewasdControllerInfo = fullControllersList.Find(x => x.ContainerId == containerId &&
                                                                                                              x.Type == (uint)ControllerTypeEnum.BuiltInKeyboard);

                                                            if (!string.IsNullOrEmpty(debugPrefix))
                                                            {
                                                                Tracer.TraceWriteTag(debugPrefix, "", false);
                                                                Tracer.TraceWriteTag(debugPrefix, "ControllerType: \"" + $"{controllerType.GetDescription()} consumer" + "\"", false);
                                                                Tracer.TraceWriteTag(debugPrefix, "Id: 0x" + $"{consumerRewasdControllerInfo.Id:X}" + " / " + $"{consumerRewasdControllerInfo.Id}", false);
                                                            }

                                                            var controller2 = new ControllerProfileInfoCollection
                                                            {
                                                                ControllerFamily = ControllerFamily.Keyboard,
                                                                ControllerProfileInfos = new[] { new ControllerProfileInfo {
                                                                                                    Id = consumerRewasdControllerInfo.Id,
                                                                                                    ControllerType = ControllerTypeEnum.Consumer,
                                                                                                    VendorId = consumerRewasdControllerInfo.VendorId,
                                                                                                    ProductId = consumerRewasdControllerInfo.ProductId,
                                                                                                    ContainerId = consumerRewasdControllerInfo.ContainerId, } }
                                                            };

                                                            // Built-in devices get shift compilation only when
                                                            // the gamepad's collection defines this shift.
                                                            if (layerNumber - 1 < mainXbBindingCollection.ShiftXBBindingCollections.Count)
                                                            {
                                                                if (!CompilePeripheralShift(ref controllerInfos, controllerIndex, keyboardIndex, keyboardIndex, controller2,
                                                                ref remapStorage, ref controllerProfile, mainXbBindingCollection, ref virtualGlobalButtonCount,
                                                                ref virtualGlobalButtons, configDataAnalyzer, ref macroCounter, layerNumber - 1,
                                                                ref needMacroFeature, ref needRapidFireFeature, ref needAdvancedMappingFeature,
                                                                ref needMobileControllerFeature, ref needRadialMenuFeature, ref needFeatureAdditionalInfo,
                                                                ref totalMacroSizeError, ref slotMacroList, ref currentMacroIndex, ref cheatsEnabled,
                                                                licenseData, ref macroInfo, debugPrefix))
                                                                {
                                                                    Tracer.TraceWrite("CompileConfigToControllerProfileSlot: CompilePeripheralShift failed", false);
                                                                    ConfigData.FreeConfigData(ref configData);
                                                                    return false;
                                                                }
                                                            }
                                                        }
                                                    }

                                                    if (controllerType.IsGamepadWithBuiltInMouse())
                                                    {
                                                        if (fullControllersList != null &&
                                                            fullControllersList.Exists(x => x.ContainerId == containerId &&
                                                                                            x.Type == (uint)ControllerTypeEnum.BuiltInMouse))
                                                        {
                                                            controllerIndex++;

                                                            var mouseRewasdControllerInfo = fullControllersList.Find(x => x.ContainerId == containerId &&
                                                                                                      x.Type == (uint)ControllerTypeEnum.BuiltInMouse);

                                                            if (!string.IsNullOrEmpty(debugPrefix))
                                                            {
                                                                Tracer.TraceWriteTag(debugPrefix, "", false);
                                                                Tracer.TraceWriteTag(debugPrefix, "ControllerType: \"" + $"{controllerType.GetDescription()} mouse" + "\"", false);
                                                                Tracer.TraceWriteTag(debugPrefix, "Id: 0x" + $"{mouseRewasdControllerInfo.Id:X}" + " / " + $"{mouseRewasdControllerInfo.Id}", false);
                                                            }

                                                            var controller2 = new ControllerProfileInfoCollection
                                                            {
                                                                ControllerFamily = ControllerFamily.Mouse,
                                                                ControllerProfileInfos = new[] { new ControllerProfileInfo {
                                                                                                    Id = mouseRewasdControllerInfo.Id,
                                                                                                    ControllerType = ControllerTypeEnum.Mouse,
                                                                                                    VendorId = mouseRewasdControllerInfo.VendorId,
                                                                                                    ProductId = mouseRewasdControllerInfo.ProductId,
                                                                                                    ContainerId = mouseRewasdControllerInfo.ContainerId, } }
                                                            };

                                                            if (layerNumber - 1 < mainXbBindingCollection.ShiftXBBindingCollections.Count)
                                                            {
                                                                if (!CompilePeripheralShift(ref controllerInfos, controllerIndex, keyboardIndex, keyboardIndex, controller2,
                                                                ref remapStorage, ref controllerProfile, mainXbBindingCollection, ref virtualGlobalButtonCount,
                                                                ref virtualGlobalButtons, configDataAnalyzer, ref macroCounter, layerNumber - 1,
                                                                ref needMacroFeature, ref needRapidFireFeature, ref needAdvancedMappingFeature,
                                                                ref needMobileControllerFeature, ref needRadialMenuFeature, ref needFeatureAdditionalInfo,
                                                                ref totalMacroSizeError, ref slotMacroList, ref currentMacroIndex, ref cheatsEnabled,
                                                                licenseData, ref macroInfo, debugPrefix))
                                                                {
                                                                    Tracer.TraceWrite("CompileConfigToControllerProfileSlot: CompilePeripheralShift failed", false);
                                                                    ConfigData.FreeConfigData(ref configData);
                                                                    return false;
                                                                }

                                                                // In shift layers an IsAzeronCyro pad marks the same
                                                                // mouse buttons unmapped (0x1E1F), without the
                                                                // scroll redirect done in layer 0.
                                                                if (controllerType.IsAzeronCyro())
                                                                {
                                                                    for (byte i = 0; i <= 4; i++)
                                                                    {
                                                                        remapStorage[controllerIndex, layerNumber].Mouse.UnmappedButtons |= (ushort)((1) << i);
                                                                    }
                                                                    for (byte i = 9; i <= 12; i++)
                                                                    {
                                                                        remapStorage[controllerIndex, layerNumber].Mouse.UnmappedButtons |= (ushort)((1) << i);
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        controllerIndex++;
                                    }
                                }
                                else if (controller.ControllerFamily == ControllerFamily.Keyboard ||
                                         controller.ControllerFamily == ControllerFamily.Mouse)
                                {
                                    if (controller.ControllerProfileInfos.Any(c => c.ControllerType != ControllerTypeEnum.Unknown))
                                    {
                                        MainXBBindingCollection mainXbBindingCollection = null;

                                        // The sub-config is chosen as in the main pass, with the
                                        // same fallback to index 0 for later devices.
                                        switch (controller.ControllerFamily)
                                        {
                                            case ControllerFamily.Keyboard:
                                                if (!string.IsNullOrEmpty(debugPrefix))
                                                {
                                                    Tracer.TraceWriteTag(debugPrefix, "", false);
                                                    Tracer.TraceWriteTag(debugPrefix, "--- \"Keyboard Group\" ---", false);
                                                }

                                                if (configData.IsSubConfigKeyboardExist(keyboardIndex))
                                                {
                                                    mainXbBindingCollection = configData.FindSubConfigKeyboard(keyboardIndex, false)?.MainXBBindingCollection;
                                                }
                                                else
                                                {
                                                    if (keyboardIndex > 0)
                                                    {
                                                        if (configData.IsSubConfigKeyboardExist(0))
                                                        {
                                                            mainXbBindingCollection = configData.FindSubConfigKeyboard(0, false)?.MainXBBindingCollection;
                                                        }
                                                    }
                                                }
                                                break;

                                            case ControllerFamily.Mouse:
                                                if (!string.IsNullOrEmpty(debugPrefix))
                                                {
                                                    Tracer.TraceWriteTag(debugPrefix, "", false);
                                                    Tracer.TraceWriteTag(debugPrefix, "--- \"Mouse Group\" ---", false);
                                                }

                                                if (configData.IsSubConfigMouseExist(mouseIndex))
                                                {
                                                    mainXbBindingCollection = configData.FindSubConfigMouse(mouseIndex, false)?.MainXBBindingCollection;
                                                }
                                                else
                                                {
                                                    if (mouseIndex > 0)
                                                    {
                                                        if (configData.IsSubConfigMouseExist(0))
                                                        {
                                                            mainXbBindingCollection = configData.FindSubConfigMouse(0, false)?.MainXBBindingCollection;
                                                        }
                                                    }
                                                }
                                                break;
                                        }

                                        // The family index advances whenever a collection exists,
                                        // even if it lacks this shift, so later devices pick the
                                        // same sub-configs as in layer 0.
                                        if (mainXbBindingCollection != null)
                                        {
                                            if (layerNumber - 1 < mainXbBindingCollection.ShiftXBBindingCollections.Count)
                                            {
                                                if (!CompilePeripheralShift(ref controllerInfos, controllerIndex, keyboardIndex, mouseIndex, controller, ref remapStorage,
                                                ref controllerProfile, mainXbBindingCollection, ref virtualGlobalButtonCount, ref virtualGlobalButtons, configDataAnalyzer, ref macroCounter,
                                                layerNumber - 1, ref needMacroFeature, ref needRapidFireFeature, ref needAdvancedMappingFeature, ref needMobileControllerFeature,
                                                ref needRadialMenuFeature, ref needFeatureAdditionalInfo, ref totalMacroSizeError, ref slotMacroList, ref currentMacroIndex,
                                                ref cheatsEnabled, licenseData, ref macroInfo, debugPrefix))
                                                {
                                                    Tracer.TraceWrite("CompileConfigToControllerProfileSlot: CompilePeripheralShift failed", false);
                                                    ConfigData.FreeConfigData(ref configData);
                                                    return false;
                                                }
                                            }

                                            switch (controller.ControllerFamily)
                                            {
                                                case ControllerFamily.Keyboard:
                                                    keyboardIndex++;
                                                    break;
                                                case ControllerFamily.Mouse:
                                                    mouseIndex++;
                                                    break;
                                            }
                                        }

                                        // The same slot-advance rule as the main pass keeps every
                                        // device on the slot it had in layer 0.
                                        controllerIndex = (byte)(controllerIndex + controller.ControllerProfileInfos.Count(c => c.ControllerType != ControllerTypeEnum.Unknown));
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Radial menu compilation needs the feature license and a jump-to-radial-menu action.
            if (licenseData.IsRadialMenuFeatureUnlocked && jumpToRadialMenuExist)
            {
                // It also needs at least one sector with virtual mapping and the base binding
                // collection.
                if (configData.OverlayMenu?.IsAnySectorVirtualMappingPresent() == true &&
                    configData.IsRadialMenuBaseXbBindingCollectionPresent())
                {
                    if (!CompileRadialMenuSectorMappings(
                            ref radialMenuSectorMappingInfos,
                            ref controllerProfile,
                            configData,
                            ref virtualGlobalButtonCount,
                            ref virtualGlobalButtons,
                            ref macroCounter,
                            ref needMacroFeature,
                            ref needRapidFireFeature,
                            ref needAdvancedMappingFeature,
                            ref needRadialMenuFeature,
                            ref totalMacroSizeError,
                            ref slotMacroList,
                            ref currentMacroIndex,
                            ref cheatsEnabled,
                            licenseData,
                            configDataAnalyzer.Performance,
                            debugPrefix))
                    {
                        Tracer.TraceWrite("CompileConfigToControllerProfileSlot: CompileRadialMenuSectorMappings failed", false);
                        return false;
                    }

                    // Consumes the sector infos the previous call filled; either failure aborts
                    // the apply.
                    if (!CompileRadialMenuApplyManager(
                            ref controllerProfile,
                            configData,
                            ref radialMenuSectorMappingInfos,
                            ref macroCounter,
                            ref totalMacroSizeError,
                            ref slotMacroList,
                            ref currentMacroIndex))
                    {
                        Tracer.TraceWrite("CompileConfigToControllerProfileSlot: CompileRadialMenuApplyManager failed", false);
                        return false;
                    }
                }
            }


            // Runs only when the layer passes hid no controller and a Shield2015 pad left its
            // trackpad unmapped.
            if (controllerTypes.Any(t => t.IsNVidiaShield2015()) && isNVidiaShield && fullControllersList != null && controllerProfile.HiddenControllersMask == 0)
            {
                // Takes the first slot whose controllerIds entry is 0; when none is free, the
                // target stays slot 0.
                int controllerIndex = 0;
                for (int i = 0; i < controllerIds.Length; i++)
                {
                    if (controllerIds[i] == 0)
                    {
                        controllerIndex = i;
                        break;
                    }
                }

                for (int i = 0; i < controllerTypes.Length; i++)
                {
                    // The loop ends once the target slot is already occupied in the profile, so
                    // entries land only in consecutive empty slots.
                    if (controllerProfile.Id[controllerIndex] != 0)
                    {
                        break;
                    }

                    // For each Shield2015 type with a BTDongle entry of the same id, the
                    // Joystick20015 entry with that id is written into the free slot.
                    if (controllerTypes[i].IsNVidiaShield2015() && fullControllersList.Exists(x => x.Id == controllerIds[i] && x.Type == (uint)ControllerTypeEnum.Joystick20015BTDongle))
                    {
                        var nvidia20015 = fullControllersList.Find(x => x.Id == controllerIds[i] && x.Type == (uint)ControllerTypeEnum.Joystick20015BTDongle);

                        if (fullControllersList.Exists(x => x.Type == (uint)ControllerTypeEnum.Joystick20015 && x.Id == nvidia20015.Id))
                        {
                            var controller2015 = fullControllersList.Find(x => x.Type == (uint)ControllerTypeEnum.Joystick20015 && x.Id == nvidia20015.Id);

                            controllerProfile.Id[controllerIndex] = controller2015.Id;
                            controllerProfile.Type[controllerIndex] = controller2015.Type;
                            // The slot's write mask bit is set; for example, slot 2 gives 0x0004.
                            controllerProfile.WriteControllersMask |= (ushort)((1) << controllerIndex);

                            // All thirteen mouse buttons, bits 0 to 12 (0x1FFF), are marked
                            // unmapped on layer 0, and that mouse record is then copied to every
                            // other layer.
                            for (byte j = 0; j <= 12; j++)
                            {
                                remapStorage[controllerIndex, 0].Mouse.UnmappedButtons |= (ushort)((1) << j);
                            }

                            for (int k = 1; k < layersCount; k++)
                            {
                                remapStorage[controllerIndex, k].Mouse = remapStorage[controllerIndex, 0].Mouse;
                            }

                            controllerIndex++;
                        }
                    }
                }
            }

            // Per-slot pass over every id. Each non-zero id with a non-zero physical type gets
            // gamepad hiding applied again and every layer pushed to its controller info. This
            // also reaches gamepads that had no sub-config in the layer passes.
            for (int i = 0; i < controllerIds.Length; i++)
            {
                if (controllerIds[i] != 0 && types[i] != 0)
                {
                    var controllerTypeEnum = ControllerTypeEnum.Unknown.ConvertPhysicalTypeToEnum(types[i], controllerIds[i]);

                    if (controllerTypeEnum.IsGamepad())
                    {
                        // Engine controllers are never hidden in this pass, whatever their license
                        // state.
                        if (hideOriginalGamepad && isVirtualGamepadMappingPresentLocal)
                        {
                            if (!controllerTypeEnum.IsAnyEngineController())
                            {
                                FillHiddenControllersMask(ref controllerProfile, controllerIds[i], (byte)i, controllerTypeEnum, exclusiveHideXboxOrEliteGamepad, simpleDeviceInfoList, controllerProfile.AuthControllerId);
                            }
                        }
                    }

                    // A slot without a controller info is traced and skipped, leaving its remaps
                    // only in remapStorage.
                    var controllerInfo = configDataAnalyzer.FindControllerInfo((byte)i, controllerIds[i], controllerTypeEnum);

                    if (controllerInfo == null)
                    {
                        Tracer.TraceWrite("CompileConfigToControllerProfileSlot: FindControllerInfo return NULL! " + $"Index {i} / Id: {controllerIds[i]} ControllerType: \"{controllerTypeEnum.GetDescription()}\"", false);
                        continue;
                    }

                    for (int j = 0; j < layersCount; j++)
                    {
                        controllerInfo.SetRemap(remapStorage[i, j], (LayerType)j, controllerTypeEnum);
                    }
                }

            }

            // The layer manager runs after every layer cell is final and receives the slot
            // broadcast flag; its failure aborts the apply.
            if (!CompileLayerManager(layersCount,
                                     ref remapStorage,
                                     ref controllerProfile,
                                     configData,
                                     ref radialMenuVirtualGlobalButtons,
                                     licenseData,
                                     ref macroCounter,
                                     ref totalMacroSizeError,
                                     ref slotMacroList,
                                     ref currentMacroIndex,
                                     isSlotModeBroadcast))
            {
                Tracer.TraceWrite("CompileConfigToControllerProfileSlot: CompileLayerManager failed", false);
                ConfigData.FreeConfigData(ref configData);
                return false;
            }

            if (cheatsEnabled)
            {
                controllerProfile.CheatsEnabled = true;
            }

            // Statistics only. Virtual mapping, rumble and mouse-to-stick usage are gathered from
            // each sub-config, shortcut figures from the mask collections, and all are sent tagged
            // with controllerFamily.
            if (sendStatistics && Enum.TryParse(slot.ToString(), out Slot parsedSlot) && parsedSlot == slot)
            {
                bool virtualMapping = false;
                bool rumble = false;
                bool mouseToStickMapping = false;

                int shortcutCount = 0;

                int shortcutArrayAmount = 0;

                int gamepadIndex = 0;
                int keyboardIndex = 0;
                int mouseIndex = 0;

                int jumpShiftHold = macroInfo.JumpToShiftHold;
                int jumpShiftToggle = macroInfo.JumpToShiftToggle;

                // Items are walked in config order, and each family index advances only when that
                // family's sub-config exists. For example, items gamepad, keyboard, gamepad look
                // up gamepad 0, keyboard 0 and gamepad 1.
                foreach (var item in configData)
                {
                    if (item.IsGamepad)
                    {
                        if (configData.FindSubConfigGamepad(gamepadIndex, false)?.MainXBBindingCollection != null)
                        {
                            var subConfigData = configData.FindSubConfigGamepad(gamepadIndex, false).MainXBBindingCollection;

                            virtualMapping = virtualMapping || subConfigData.HasVirtualMapping;
                            rumble = rumble || subConfigData.HasRumble;
                            mouseToStickMapping = mouseToStickMapping || subConfigData.HasMouseToStick;

                            gamepadIndex++;
                        }
                    }

                    // Keyboard sub-configs count only the controller-bindings virtual mapping.
                    if (item.IsKeyboard)
                    {
                        if (configData.FindSubConfigKeyboard(keyboardIndex, false)?.MainXBBindingCollection != null)
                        {
                            var subConfigData = configData.FindSubConfigKeyboard(keyboardIndex, false).MainXBBindingCollection;

                            virtualMapping = virtualMapping || subConfigData.HasControllerBindingsVirtualMapping;

                            keyboardIndex++;
                        }
                    }

                    if (item.IsMouse)
                    {
                        if (configData.FindSubConfigMouse(mouseIndex, false)?.MainXBBindingCollection != null)
                        {
                            var subConfigData = configData.FindSubConfigMouse(mouseIndex, false).MainXBBindingCollection;

                            // Mouse sub-configs count both kinds of virtual mapping, and their
                            // mouse-to-stick use.
                            virtualMapping = virtualMapping || subConfigData.HasVirtualMapping;
                            virtualMapping = virtualMapping || subConfigData.HasControllerBindingsVirtualMapping;

                            mouseToStickMapping = mouseToStickMapping || subConfigData.HasMouseToStick;

                            mouseIndex++;
                        }
                    }
                }

                // The amounts are added up once, over the non-empty collections. Shortcut count is
                // the highest code seen.
                foreach (var maskCollection in configData.AdditionalData.Where(a => a.MaskBindingCollection != null && a.MaskBindingCollection.Count > 0))
                {
                    int local = maskCollection.MaskBindingCollection.Max(x => x.ShortcutCode);
                    if (shortcutCount < local)
                    {
                        shortcutCount = local;
                    }

                    // Example: two non-empty mask collections with highest codes 5 and 3 and sizes
                    // 4 and 2 give a shortcut count of 5 and an amount of 6.
                    shortcutArrayAmount = shortcutArrayAmount + maskCollection.MaskBindingCollection.Count;
                }

                SenderGoogleAnalytics.SendProfileAppliedEvent(guideButtonUsed, virtualMapping, virtualButtonUsed, macroInfo, mouseToStickMapping, rumble, jumpShiftHold, jumpShiftToggle,
                                                              needMacroFeature, needAdvancedMappingFeature, needRapidFireFeature, needRadialMenuFeature, controllerFamily);

                // "Shortcut" is sent only when some code is above 0. "ShortcutAmount" is sent even
                // when it is 0.
                if (shortcutCount > 0)
                {
                    SenderGoogleAnalytics.SendProfileAppliedEvent(controllerFamily, "Shortcut", shortcutCount);
                }

                SenderGoogleAnalytics.SendProfileAppliedEvent(controllerFamily, "ShortcutAmount", shortcutArrayAmount);

                // For external configs the relation is looked up again with the non-offline ids,
                // to report the device kind.
                if (configData.IsExternal && externalDeviceRelationsCollection != null &&
                    !string.IsNullOrWhiteSpace(gameName) && !string.IsNullOrWhiteSpace(configName))
                {
                    ExternalDeviceRelation externalDeviceRelation =
                        GetExternalDeviceRelation(externalDeviceRelationsCollection, gameName, configName, filteredControllerIdsWithHiddenControllers);

                    var externalDevice = externalDeviceRelation?.ExternalDevice;
                    var externalClient = externalDeviceRelation?.ExternalClient;

                    if (externalDevice != null && externalClient != null)
                    {
                        string stat = "Unknown";
                        if (externalDevice.DeviceType == ExternalDeviceType.GIMX)
                        {
                            stat = "GIMX";
                        }
                        else if (externalDevice.DeviceType == ExternalDeviceType.ESP32)
                        {
                            stat = "ESP32";
                        }
                        else if (externalDevice.DeviceType == ExternalDeviceType.ESP32S2)
                        {
                            stat = "ESP32S2";
                        }
                        else if (externalDevice.DeviceType == ExternalDeviceType.Bluetooth)
                        {
                            // Bluetooth is split into console and non-console clients; any other
                            // device type reports "Unknown".
                            stat = externalClient.IsConsole ? "BT_console" : "BT";
                        }
                        SenderGoogleAnalytics.SendProfileAppliedEvent(controllerFamily, stat, -1L);

                    }
                }
            }

            // Closing summary of table use and masks, always written because the prefix is never
            // empty.
            if (!string.IsNullOrEmpty(debugPrefix))
            {
                Tracer.TraceWriteTag(debugPrefix, "", false);
                Tracer.TraceWriteTag(debugPrefix, "---", false);
                Tracer.TraceWriteTag(debugPrefix, "MacroCounter: " + $"{macroCounter}", false);
                Tracer.TraceWriteTag(debugPrefix, "CurrentMacroIndex: " + $"{currentMacroIndex}", false);
                Tracer.TraceWriteTag(debugPrefix, $"MacroTableSize: Total {ServiceStructSizes.REWASD_CONTROLLER_PROFILE_SIZE_Macros} bytes / For User {MaxRewasdMacroTableSize} bytes", false);
                Tracer.TraceWriteTag(debugPrefix, "VirtualGlobalButtons: " + $"{virtualGlobalButtonCount}", false);
                Tracer.TraceWriteTag(debugPrefix, "VirtualGlobalButtons Function Press: " + $"{virtualGlobalButtonCommonFunctionProcessSize}" + " bytes", false);
                Tracer.TraceWriteTag(debugPrefix, "VirtualGlobalButtons Function Release: " + $"{virtualGlobalButtonCommonFunctionReleaseSize}" + " bytes", false);
                // The fixed numbers 157, 201 and 202 are printed under their variable layout
                // names; 202 is also the value passed with the digital button bitmask macro.
                Tracer.TraceWriteTag(debugPrefix, "VarVirtualGlobalButtonBase: " + $"{157}", false);
                Tracer.TraceWriteTag(debugPrefix, "VarVirtualGlobalButtonMappingLockLayerLast: " + $"{201}", false);
                Tracer.TraceWriteTag(debugPrefix, "VarMaxInUse: " + $"{202}", false);

                if (controllerProfile.AuthControllerId != 0)
                {
                    Tracer.TraceWriteTag(debugPrefix, "AuthControllerId: 0x" + $"{controllerProfile.AuthControllerId:X}", false);
                }

                // Masks are shown in hex and in binary; for example, 0x5 prints as "[bits: 101]".
                Tracer.TraceWriteTag(debugPrefix, "HiddenControllersMask: 0x" + $"{controllerProfile.HiddenControllersMask:X}" + " " +
                                                                          $"[bits: {Convert.ToString(controllerProfile.HiddenControllersMask, 2)}]", false);

                Tracer.TraceWriteTag(debugPrefix, "ExclusiveControllersMask: 0x" + $"{controllerProfile.ExclusiveControllersMask:X}" + " " +
                                                                               $"[bits: {Convert.ToString(controllerProfile.ExclusiveControllersMask, 2)}]", false);
                Tracer.TraceWriteTag(debugPrefix, "", false);
                Tracer.TraceWriteTag(debugPrefix, "<<<<<<<<<<<<<<<<<<<<<<<<<<<", false);
                Tracer.TraceWriteTag(debugPrefix, "", false);
            }


            // A count of 32767 still passes and stores 0x7FFF, since 32768 is not below the cap; a
            // count of 100 stores 101.
            if (virtualGlobalButtonCount > 32767)
            {
                Tracer.TraceWrite("CompileConfigToControllerProfileSlot: error! " + $"MaxVirtualButtons {virtualGlobalButtonCount}" + " > " + $"{0x7FFF}", false);
                ConfigData.FreeConfigData(ref configData);
                return false;
            }
            controllerProfile.MaxVirtualButtons = (virtualGlobalButtonCount + 1) < 0x7FFF ? (ushort)(virtualGlobalButtonCount + 1) : (ushort)0x7FFF;

            // Only the layer-0 cell of each slot is deep-cloned into the profile. The type comes
            // from the profile's own Type and Id, so slots written by the Shield2015 fill get the
            // right type.
            for (int i = 0; i < controllerProfile.Remap.Length; i++)
            {
                controllerProfile.Remap[i] = remapStorage[i, 0].DeepClone(ControllerTypeEnum.Unknown.ConvertPhysicalTypeToEnum(controllerProfile.Type[i], controllerProfile.Id[i]));
            }

            // Joins the macro blocks in the order the helpers appended them. The trace after this
            // reports the end offset, initSlotMacroIndex plus the total length.
            byte[] slotMacros = slotMacroList.SelectMany(byteArray => byteArray).ToArray();

            if (slotMacros != null && slotMacros.Length > 0)
            {
                Tracer.TraceWrite("CompileConfigToControllerProfileSlot: Slot macro size " + $"{initSlotMacroIndex + slotMacros.Length}", false);

                // The end offset must stay strictly below the lowered limit. For example, 1000
                // plus 500 bytes ends at 1500 and fits under 9847; otherwise the method returns
                // false and copies nothing.
                if (initSlotMacroIndex + slotMacros.Length < MaxRewasdMacroTableSize)
                {
                    Buffer.BlockCopy(slotMacros, 0, controllerProfile.Macros, (int)initSlotMacroIndex, slotMacros.Length);
                }
                else
                {
                    ConfigData.FreeConfigData(ref configData);
                    return false;
                }
            }
            // On success the parsed config is released, and the filled profile stays with the
            // caller through ref.
            ConfigData.FreeConfigData(ref configData);
            return true;
        }
    }
}
