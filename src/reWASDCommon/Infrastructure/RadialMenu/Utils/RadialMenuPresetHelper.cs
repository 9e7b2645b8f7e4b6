/*
 * Keeps one shared radial-menu preset for the overlay: a ConfigData read lazily from
 * DefaultRadialMenu.rewasd in a folder taken from the registry or the common documents path,
 * cached in static fields and rewritten by Save. OverlayPreset reads the file on first use and
 * tries again on each access while _loaded is false, that is, after a missing file or a failed
 * read. CopyPresetBindingsToUserConfig pushes the preset's radial-menu shift bindings into a user
 * config. IsPresetBindingsEqualToUserConfig checks both ways, through CompareBinding, whether the
 * user's mapped radial-menu bindings match the preset's. Both match subconfigs by family and
 * index, for gamepad, keyboard and mouse only.
 */
using JalraLia.NET.Common.Utils;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Infrastructure.JSONModel;
using reWASDCommon.Utils;
using System;
using System.Linq;
using System.Windows;
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.KeyBindingsModel.ControllerBindings;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XB;
using XBEliteWPF.Utils.XBUtilModel;

namespace reWASDCommon.Infrastructure.RadialMenu.Utils
{
    public static class RadialMenuPresetHelper
    {
        /// <summary>
        /// Field initializers run before this body, so the values set here replace the initial
        /// _presetsFolderPath and the new ConfigData in _overlayPreset. _loaded stays false, so the
        /// first OverlayPreset access still reads the file.
        /// </summary>
        static RadialMenuPresetHelper()
        {
            // The registry value wins; the Presets folder under the common documents path is both
            // its default and the fallback when IsPathCorrect rejects the stored path.
            string str = RegistryHelper.GetString("Config",
                              "PresetsFolderPath",
                              System.IO.Path.Combine(Constants.COMMON_DOCUMENTS_DIRECTORY_PATH,
                                                     "Presets"),
                              false);

            if (!UtilsCommon.IsPathCorrect(str)) {
                str = System.IO.Path.Combine(Constants.COMMON_DOCUMENTS_DIRECTORY_PATH,
                                             "Presets");
            }
            _presetsFolderPath = // ...\Documents\reWASD\Presets\OverlayRadialMenu
                str +
                "\\OverlayRadialMenu";

            // This placeholder is what OverlayPreset returns if no read ever gets past the
            // File.Exists check.
            _overlayPreset = XBUtils.CreateConfigData(false);
        }

        /// <summary>
        /// Set to true by a successful read or at the start of Save. While it is false, every
        /// OverlayPreset get calls ReadOverlayPresetFromFile again, touching the disk and tracing
        /// each time.
        /// </summary>
        private static bool _loaded = false;
        private static string _presetsFolderPath = null;
        private static ConfigData _overlayPreset = new ConfigData();

        public static string PresetsFolderPath {
            get { return _presetsFolderPath; }
        }

        public static ConfigData OverlayPreset {
            get {
                if (!_loaded) {
                    ReadOverlayPresetFromFile();
                }
                return _overlayPreset;
            }
        }

        /// <summary>
        /// Only the folder changes: _loaded and the cached preset stay as they are, so a preset
        /// already read from the old folder keeps being returned until Save or an explicit
        /// ReadOverlayPresetFromFile. A null argument yields just \OverlayRadialMenu, since string
        /// concatenation treats null as empty.
        /// </summary>
        public static void SetPresetPath(string pathPresets)
        {
            _presetsFolderPath = pathPresets + "\\OverlayRadialMenu";
        }

        public static void Save(ConfigData configData)
        {
            try {
                // CreateDirectory also creates missing parent folders; an exception here leaves
                // the cache and _loaded untouched.
                if (!System.IO.Directory.Exists(_presetsFolderPath)) {
                    System.IO.Directory.CreateDirectory(_presetsFolderPath);
                }

                // The name and folder must match those in ReadOverlayPresetFromFile, or a saved
                // preset would not be read back.
                string fileName = XBUtils.NormalizeToMaxPathTrimFilename(_presetsFolderPath,
                                                                         "DefaultRadialMenu.rewasd");
                string filePath = System.IO.Path.Combine(_presetsFolderPath,
                                                         fileName);

                ConfigJSON_3_0 cj30 = new ConfigJSON_3_0();
                // The writer leaves out a radial-menu layer equal to the cached preset, so while
                // the preset itself is written no preset is cached and the layer is written whole.
                _overlayPreset = null;
                // Marking the preset as loaded keeps the OverlayPreset getter from reading the old
                // file during the write and replacing the null.
                _loaded = true;
                // A false return only skips GrantAccess; the cache below is set to configData
                // either way.
                if (cj30.WriteBindingsToFile(filePath, configData, out Exception errorException)) {
                    DSUtils.GrantAccess(filePath);
                }
                // The cache holds the caller's own object rather than a copy, so later edits to
                // configData change what OverlayPreset returns.
                _overlayPreset = configData;
            }
            catch (Exception ex) {
                Tracer.TraceWrite($"RadialMenuPresetHelper: Save() got exception");
                Tracer.TraceException(ex, $"Save");
                // This fills the cache only if the exception came after it was set to null; an
                // earlier failure keeps the previous preset.
                _overlayPreset ??= configData;
            }
        }

        public static void ReadOverlayPresetFromFile()
        {
            try {
                string fileName = XBUtils.NormalizeToMaxPathTrimFilename(_presetsFolderPath,
                                                                         "DefaultRadialMenu.rewasd");
                string filePath = System.IO.Path.Combine(_presetsFolderPath,
                                                         fileName);
                // A missing file leaves _overlayPreset as it was, so the getter returns the
                // previous or placeholder preset and tries again on the next access.
                if (System.IO.File.Exists(filePath)) {
                    // The new object is assigned before reading, so if ReadBindingsFromFile
                    // throws, the cache keeps whatever the read put in before it failed, while
                    // _loaded is false.
                    _overlayPreset = XBUtils.CreateConfigData(false);
                    ConfigJSON_3_0 cj30 = new ConfigJSON_3_0();
                    // The preset is the source of CopyPresetBindingsToUserConfig, so it is read
                    // without it (which would ask OverlayPreset again while _loaded is false).
                    cj30.ReadBindingsFromFile(filePath,
                                              _overlayPreset,
                                              readRadialMenuPreset: false);
                    _loaded = true;
                }
                else {
                    Tracer.TraceWrite($"RadialMenuPresetHelper: ReadOverlayPresetFromFile(): preset file is NOT exist. Path = {filePath}");
                    _loaded = false;
                }
            }
            catch (Exception ex) {
                Tracer.TraceWrite($"RadialMenuPresetHelper: ReadOverlayPresetFromFile() got exception");
                Tracer.TraceException(ex, $"ReadOverlayPresetFromFile");
                _loaded = false;
            }
        }

        /// <summary>
        /// Nothing happens unless both configs have a radial-menu base collection. The ref
        /// parameter is never reassigned; only the object it refers to changes, and user bindings
        /// the preset doesn't define are kept.
        /// </summary>
        public static void CopyPresetBindingsToUserConfig(ref ConfigData configData)
        {
            if (configData?.IsRadialMenuBaseXbBindingCollectionPresent() == true) {
                if (OverlayPreset?.IsRadialMenuBaseXbBindingCollectionPresent() == true) {
                    // The loop runs over the preset's subconfigs, so a user subconfig with no
                    // preset counterpart is left untouched; families other than the three in the
                    // switch leave sd null and are skipped.
                    foreach (SubConfigData temp in OverlayPreset) {
                        if (temp is not null) {
                            SubConfigData sd = null;
                            switch (temp.ControllerFamily) {
                                case ControllerFamily.Gamepad:
                                    if (configData.IsSubConfigGamepadExist(temp.Index)) {
                                        sd = configData.FindSubConfigGamepad(temp.Index);
                                    }
                                    break;
                                case ControllerFamily.Keyboard:
                                    if (configData.IsSubConfigKeyboardExist(temp.Index)) {
                                        sd = configData.FindSubConfigKeyboard(temp.Index);
                                    }
                                    break;
                                case ControllerFamily.Mouse:
                                    if (configData.IsSubConfigMouseExist(temp.Index)) {
                                        sd = configData.FindSubConfigMouse(temp.Index);
                                    }
                                    break;
                            }
                            if (sd is not null) {
                                // Only the first shift collection marked IsRadialMenuShift on each
                                // side is used.
                                var tempShiftXBBindingCollection =
                                    temp.MainXBBindingCollection.ShiftXBBindingCollections
                                                                .FirstOrDefault(x => x.IsRadialMenuShift);
                                var shiftXBBindingCollection =
                                    sd.MainXBBindingCollection.ShiftXBBindingCollections
                                                              .FirstOrDefault(x => x.IsRadialMenuShift);

                                if (tempShiftXBBindingCollection != null && shiftXBBindingCollection != null) {
                                    foreach (XBBinding binding in tempShiftXBBindingCollection) {
                                        // A clone, re-hosted in the user collection, is stored so
                                        // that the cached preset's own objects don't end up in the
                                        // user config; the GamepadButton indexer replaces any
                                        // binding already there.
                                        XBBinding tempBinding = binding.Clone();
                                        tempBinding.HostCollection = shiftXBBindingCollection;
                                        shiftXBBindingCollection[binding.GamepadButton] = tempBinding;
                                    }

                                    // The user collection gets a ControllerBindings collection if
                                    // it had none, so the copy loop below has a target.
                                    shiftXBBindingCollection.ControllerBindings ??=
                                        new ControllerBindingsCollection(shiftXBBindingCollection, false);
                                    // CreateOnDemand is switched on only for the copy loop and
                                    // then set back to this saved value, so the caller keeps the
                                    // setting it had before.
                                    bool createOnDemand = shiftXBBindingCollection.ControllerBindings.CreateOnDemand;
                                    shiftXBBindingCollection.ControllerBindings.CreateOnDemand = true;

                                    foreach (var controllerBinding in tempShiftXBBindingCollection.ControllerBindings) {
                                        XBBinding tempBinding = controllerBinding.XBBinding.Clone();
                                        tempBinding.HostCollection = shiftXBBindingCollection;
                                        // Controller bindings are keyed by KeyScanCode, unlike the
                                        // GamepadButton key used above.
                                        shiftXBBindingCollection.ControllerBindings[controllerBinding.XBBinding.KeyScanCode] =
                                            tempBinding;
                                    }

                                    shiftXBBindingCollection.ControllerBindings.CreateOnDemand =
                                        createOnDemand;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds the binding in otherCollection associated with the same ControllerButton, and
        /// requires equal virtual mappings, equal hardware mappings and the same presence of an
        /// activator description. Only the presence of a description is compared, not its text, and
        /// a missing binding gives false.
        /// </summary>
        private static bool CompareBinding(XBBinding bindingToCompare, ShiftXBBindingCollection otherCollection)
        {
            var otherBinding = otherCollection.GetXBBindingByAssociatedControllerButton(bindingToCompare.ControllerButton);
            if (otherBinding is null) {
                return false;
            }
            if (!otherBinding.EqualsByVirtualMappings(bindingToCompare)) {
                return false;
            }
            if (!otherBinding.EqualsByHardwareMappings(bindingToCompare)) {
                return false;
            }
            if (otherBinding.IsAnyActivatorDescriptionPresent != bindingToCompare.IsAnyActivatorDescriptionPresent) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true when the user config has no radial-menu base collection or is null, and
        /// false when it has one but the preset lacks one. Otherwise each user subconfig's
        /// radial-menu shift collection is compared both ways with its preset counterpart, counting
        /// only bindings that pass the three-flag filter below.
        /// </summary>
        public static bool IsPresetBindingsEqualToUserConfig(ref ConfigData configData)
        {
            if (configData?.IsRadialMenuBaseXbBindingCollectionPresent() == true) {
                if (OverlayPreset is null 
                    || !OverlayPreset.IsRadialMenuBaseXbBindingCollectionPresent()) {
                    return false;
                }
            }

            if (configData?.IsRadialMenuBaseXbBindingCollectionPresent() == true) {
                if (OverlayPreset?.IsRadialMenuBaseXbBindingCollectionPresent() == true) {
                    // Only the user's subconfigs are visited, so a preset subconfig with no user
                    // counterpart is never checked.
                    foreach (SubConfigData temp in configData) {
                        if (temp is not null) {
                            SubConfigData sd = null;
                            switch (temp.ControllerFamily) {
                                case ControllerFamily.Gamepad:
                                    if (OverlayPreset.IsSubConfigGamepadExist(temp.Index)) {
                                        sd = OverlayPreset.FindSubConfigGamepad(temp.Index);
                                    }
                                    break;
                                case ControllerFamily.Keyboard:
                                    if (OverlayPreset.IsSubConfigKeyboardExist(temp.Index)) {
                                        sd = OverlayPreset.FindSubConfigKeyboard(temp.Index);
                                    }
                                    break;
                                case ControllerFamily.Mouse:
                                    if (OverlayPreset.IsSubConfigMouseExist(temp.Index)) {
                                        sd = OverlayPreset.FindSubConfigMouse(temp.Index);
                                    }
                                    break;
                            }

                            // Null-conditional access means a missing main or shift collection on
                            // either side gives null instead of throwing.
                            var tempShiftXBBindingCollection =
                                temp.MainXBBindingCollection?.ShiftXBBindingCollections
                                                             ?.FirstOrDefault(x => x.IsRadialMenuShift);
                            var shiftXBBindingCollection =
                                sd?.MainXBBindingCollection?.ShiftXBBindingCollections
                                                           ?.FirstOrDefault(x => x.IsRadialMenuShift);

                            // A user subconfig without a radial-menu shift collection counts as
                            // equal, whatever the preset holds for it.
                            if (tempShiftXBBindingCollection is not null) {
                                bool tempShiftXBBindingCollectionExistNotEmptyBindings = 
                                        tempShiftXBBindingCollection.Any(x => x?.IsAnyActivatorVirtualMappingPresentSkipJumpToLayer == true
                                                                           || x?.IsAnyActivatorDescriptionPresent == true
                                                                           || x?.IsRemapedOrUnmapped == true)
                                     || tempShiftXBBindingCollection.ControllerBindings.Any(x => x?.XBBinding?.IsAnyActivatorVirtualMappingPresentSkipJumpToLayer == true
                                                                                              || x?.XBBinding?.IsAnyActivatorDescriptionPresent == true
                                                                                              || x?.XBBinding?.IsRemapedOrUnmapped == true);
                                // A user collection whose bindings all fail the filter matches
                                // even when the preset has no counterpart; a single binding that
                                // passes, with no counterpart, gives false.
                                if (tempShiftXBBindingCollectionExistNotEmptyBindings
                                    && shiftXBBindingCollection is null) {
                                    return false;
                                }
                                // Checking in both directions means neither side may hold a
                                // filtered binding the other lacks. Example: the user remaps
                                // button A, and the preset has the same A plus B with a
                                // description; the first two loops pass, and the third finds no B
                                // in the user collection and returns false.
                                if (shiftXBBindingCollection is not null) {
                                    // Compare All temp bindings with shiftXBBindingCollection bindings
                                    foreach (XBBinding bindingToCompare in tempShiftXBBindingCollection.Where(x => x?.IsAnyActivatorVirtualMappingPresentSkipJumpToLayer == true
                                                                                                                || x?.IsAnyActivatorDescriptionPresent == true
                                                                                                                || x?.IsRemapedOrUnmapped == true)) {
                                        if (!CompareBinding(bindingToCompare,
                                                            shiftXBBindingCollection)) {
                                            return false;
                                        }
                                    }
                                    // Controller bindings go to CompareBinding through their
                                    // XBBinding, with the same ControllerButton lookup as ordinary
                                    // bindings.
                                    foreach (var controllerBinding in tempShiftXBBindingCollection.ControllerBindings.Where(x => x?.XBBinding?.IsAnyActivatorVirtualMappingPresentSkipJumpToLayer == true
                                                                                                                               || x?.XBBinding?.IsAnyActivatorDescriptionPresent == true
                                                                                                                               || x?.XBBinding?.IsRemapedOrUnmapped == true)) {
                                        if (!CompareBinding(controllerBinding.XBBinding,
                                                            shiftXBBindingCollection)) {
                                            return false;
                                        }
                                    }

                                    // Compare All shiftXBBindingCollection bindings with temp bindings
                                    foreach (XBBinding bindingToCompare in shiftXBBindingCollection.Where(x => x?.IsAnyActivatorVirtualMappingPresentSkipJumpToLayer == true
                                                                                                             || x?.IsAnyActivatorDescriptionPresent == true
                                                                                                             || x?.IsRemapedOrUnmapped == true)) {
                                        if (!CompareBinding(bindingToCompare,
                                                            tempShiftXBBindingCollection)) {
                                            return false;
                                        }
                                    }
                                    foreach (var controllerBinding in shiftXBBindingCollection.ControllerBindings.Where(x => x?.XBBinding?.IsAnyActivatorVirtualMappingPresentSkipJumpToLayer == true
                                                                                                                           || x?.XBBinding?.IsAnyActivatorDescriptionPresent == true
                                                                                                                           || x?.XBBinding?.IsRemapedOrUnmapped == true)) {
                                        if (!CompareBinding(controllerBinding.XBBinding,
                                                            tempShiftXBBindingCollection)) {
                                            return false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Reached only when no mismatch was found in any visited subconfig.
            return true;
        }
    }
}
