using System;
using System.Collections.Generic;
using System.Linq;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Infrastructure.LED;
using reWASDCommon.Infrastructure.LED.Settings;
using XBEliteWPF.Infrastructure.KeyBindingsModel.Mask;
using XBEliteWPF.Infrastructure.KeyBindingsModel.OverlayMenu;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XB;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;

namespace XBEliteWPF.Infrastructure.KeyBindingsModel
{
    /// <summary>
    /// A whole config: one SubConfigData per device (gamepads, keyboards, mice, each numbered from
    /// 0 within its family) and the per-layer data shared by all devices in AdditionalData, where
    /// entry n belongs to layer n (0 is the main layer).
    /// </summary>
    public class ConfigData : List<SubConfigData>, IDisposable
    {
        public class AdditionalDataItem
        {
            public AdditionalDataItem(ConfigData configData, int shiftIndex, VirtualDeviceSettings mainVirtualDeviceSettings)
            {
                LEDSettings = new LEDSettingsPerCollection(shiftIndex, LedConstants.ColorCollection[shiftIndex % LedConstants.ColorCollection.Count]);
                MaskBindingCollection = new MaskItemCollection(configData, shiftIndex);
                VirtualDeviceSettings = new VirtualDeviceSettings(shiftIndex, mainVirtualDeviceSettings);
            }

            public LEDSettingsPerCollection LEDSettings { get; set; }

            public MaskItemCollection MaskBindingCollection { get; set; }

            public VirtualDeviceSettings VirtualDeviceSettings { get; set; }
        }

        private VirtualGamepadType _virtualGamepadType = VirtualGamepadType.Xbox360;

        public ConfigData()
        {
            SetLayersCount(1);
        }

        /// <summary>
        /// The virtual gamepad type of the config set last; views without a config of their own
        /// draw icons for it.
        /// </summary>
        public static VirtualGamepadType ConfigGamepadType { get; set; } = VirtualGamepadType.Xbox360;

        public VirtualGamepadType VirtualGamepadType
        {
            get => _virtualGamepadType;
            set
            {
                _virtualGamepadType = value;
                ConfigGamepadType = value;
            }
        }

        public Performance VirtualDevicePerformance { get; set; } = Performance.Normal;

        public bool IsExternal { get; set; }

        public bool IsUdpPresent { get; set; }

        public bool IsVirtualUsbHubPresent { get; set; }

        /// <summary>
        /// The gamepad is converted to the virtual one as a whole.
        /// </summary>
        public bool IsBoundToGamepad { get; set; }

        public OverlayMenuVM OverlayMenu { get; set; }

        public List<AdditionalDataItem> AdditionalData { get; } = new List<AdditionalDataItem>();

        #region Layers

        public int LayersCount => AdditionalData.Count;

        /// <summary>
        /// Sets the number of layers, the main one included, for the shared data and for every
        /// device.
        /// </summary>
        public void SetLayersCount(int layersCount)
        {
            layersCount = Math.Max(1, layersCount);
            while (AdditionalData.Count < layersCount)
            {
                AdditionalData.Add(new AdditionalDataItem(this, AdditionalData.Count, AdditionalData.Count > 0 ? AdditionalData[0].VirtualDeviceSettings : null));
            }

            while (AdditionalData.Count > layersCount)
            {
                AdditionalDataItem last = AdditionalData[AdditionalData.Count - 1];
                last.MaskBindingCollection.Dispose();
                last.VirtualDeviceSettings.Dispose();
                AdditionalData.RemoveAt(AdditionalData.Count - 1);
            }

            foreach (SubConfigData subConfigData in this)
            {
                subConfigData.MainXBBindingCollection.SetLayersCount(layersCount);
            }
        }

        public VirtualDeviceSettings GetShiftVirtualSticks(int shiftModificatorNum) => AdditionalData[shiftModificatorNum].VirtualDeviceSettings;

        public MaskItemCollection GetShiftMaskBindingCollection(int shiftModificatorNum) => AdditionalData[shiftModificatorNum].MaskBindingCollection;

        #endregion

        #region Sub-configs

        private SubConfigData FindSubConfig(ControllerFamily controllerFamily, int index, bool createOnDemand)
        {
            SubConfigData subConfigData = this.FirstOrDefault(x => x.ControllerFamily == controllerFamily && x.Index == index);
            if (subConfigData == null && createOnDemand)
            {
                subConfigData = new SubConfigData(this, controllerFamily, index);
                Add(subConfigData);
            }

            return subConfigData;
        }

        public SubConfigData FindSubConfigGamepad(int index, bool createOnDemand = false) => FindSubConfig(ControllerFamily.Gamepad, index, createOnDemand);
        public SubConfigData FindSubConfigKeyboard(int index, bool createOnDemand = false) => FindSubConfig(ControllerFamily.Keyboard, index, createOnDemand);
        public SubConfigData FindSubConfigMouse(int index, bool createOnDemand = false) => FindSubConfig(ControllerFamily.Mouse, index, createOnDemand);

        public bool IsSubConfigGamepadExist(int index) => FindSubConfigGamepad(index) != null;
        public bool IsSubConfigKeyboardExist(int index) => FindSubConfigKeyboard(index) != null;
        public bool IsSubConfigMouseExist(int index) => FindSubConfigMouse(index) != null;

        public List<SubConfigData> GetSubConfigGamepadList() => this.Where(x => x.IsGamepad).OrderBy(x => x.Index).ToList();
        public List<SubConfigData> GetSubConfigKeyboardList() => this.Where(x => x.IsKeyboard).OrderBy(x => x.Index).ToList();
        public List<SubConfigData> GetSubConfigMouseList() => this.Where(x => x.IsMouse).OrderBy(x => x.Index).ToList();

        #endregion

        #region Queries over the bindings

        /// <summary>
        /// The radial menu lives in the overlay shift layer of the first gamepad.
        /// </summary>
        public ShiftXBBindingCollection GetRadialMenuBaseXbBindingCollection() =>
            FindSubConfigGamepad(0)?.MainXBBindingCollection?.ShiftXBBindingCollections.FirstOrDefault(x => x.IsRadialMenuShift);

        public bool IsRadialMenuBaseXbBindingCollectionPresent() => GetRadialMenuBaseXbBindingCollection() != null;

        /// <summary>
        /// Every binding of layer n of every device, masks of that layer included once per device.
        /// </summary>
        private IEnumerable<XBBinding> EnumLayerBindings(int layer) =>
            this.Select(x => x.MainXBBindingCollection?.GetCollectionByLayer(layer))
                .Where(x => x != null)
                .SelectMany(x => x.EnumAllBindings());

        private static bool IsJumpTo(XBBinding binding, Func<int, bool> target) =>
            binding.ActivatorXBBindingDictionary.Any(x => x.Value.IsJumpToShiftPresent && target(x.Value.JumpToShift));

        public bool IsJumpToRadialMenuExist()
        {
            ShiftXBBindingCollection radialMenuCollection = GetRadialMenuBaseXbBindingCollection();
            if (radialMenuCollection == null)
                return false;

            int radialMenuShift = radialMenuCollection.ShiftModificatorNum;
            return Enumerable.Range(0, LayersCount).Where(layer => layer != radialMenuShift)
                             .Any(layer => EnumLayerBindings(layer).Any(b => IsJumpTo(b, shift => shift == radialMenuShift)));
        }

        /// <summary>
        /// Shift layers that some other layer jumps to but that never jump anywhere else, so they
        /// cannot be left. The radial menu layer closes by itself and is not counted.
        /// </summary>
        public List<int> GetDeadEndShifts()
        {
            int radialMenuShift = GetRadialMenuBaseXbBindingCollection()?.ShiftModificatorNum ?? -1;
            var deadEnds = new List<int>();
            for (int layer = 1; layer < LayersCount; layer++)
            {
                if (layer == radialMenuShift)
                    continue;

                int target = layer;
                bool isEntered = Enumerable.Range(0, LayersCount).Where(other => other != target)
                                           .Any(other => EnumLayerBindings(other).Any(b => IsJumpTo(b, shift => shift == target)));
                bool isLeft = EnumLayerBindings(layer).Any(b => IsJumpTo(b, shift => shift != target));
                if (isEntered && !isLeft)
                    deadEnds.Add(layer);
            }

            return deadEnds;
        }

        /// <summary>
        /// Looks for a main-layer key or mouse button binding of key that jumps to layer.
        /// </summary>
        public bool IsMainJumpToLayerExist(int layer, KeyScanCodeV2 key, out XBBinding xbBinding)
        {
            xbBinding = this.Where(x => x.MainXBBindingCollection != null)
                            .SelectMany(x => x.MainXBBindingCollection.ControllerBindings)
                            .Select(x => x.XBBinding)
                            .FirstOrDefault(b => Equals(b.KeyScanCode, key) && IsJumpTo(b, shift => shift == layer));
            return xbBinding != null;
        }

        /// <summary>
        /// Looks for any main-layer binding that jumps to layer: key and mouse button bindings,
        /// and gamepad buttons too when includeGamepadButtons is set. With exceptKey set, bindings
        /// of key are left out.
        /// </summary>
        public bool IsMainJumpToLayerExist(int layer, out XBBinding xbBinding, bool includeGamepadButtons, bool exceptKey, KeyScanCodeV2 key)
        {
            IEnumerable<MainXBBindingCollection> mainCollections = this.Where(x => x.MainXBBindingCollection != null).Select(x => x.MainXBBindingCollection);
            IEnumerable<XBBinding> candidates = mainCollections.SelectMany(x => x.ControllerBindings).Select(x => x.XBBinding);
            if (includeGamepadButtons)
            {
                candidates = candidates.Concat(mainCollections.SelectMany(x => x));
            }

            xbBinding = candidates.FirstOrDefault(b => (!exceptKey || !Equals(b.KeyScanCode, key)) && IsJumpTo(b, shift => shift == layer));
            return xbBinding != null;
        }

        /// <summary>
        /// True when the config drives a virtual gamepad: some layer of some device maps to it, or
        /// the gamepad is converted to the virtual one as a whole.
        /// </summary>
        public bool IsVirtualGamepadMappingPresent()
        {
            return IsBoundToGamepad || this.Where(x => x.MainXBBindingCollection != null).Any(x =>
                Enumerable.Range(0, LayersCount).Select(layer => x.MainXBBindingCollection.GetCollectionByLayer(layer)).Any(c =>
                    c != null && (c.HasVirtualGamepadMapping || c.HasMaskVirtualGamepadMapping || c.HasControllerBindingsVirtualGamepadMapping)));
        }

        public bool IsVirtualGamepad => IsVirtualGamepadMappingPresent();

        public bool IsAdaptiveLeftTriggerSettingsPresent() =>
            GetSubConfigGamepadList().Any(x => x.MainXBBindingCollection.IsMainAdaptiveLeftTriggerSettingsPresent() || x.MainXBBindingCollection.IsAnyShiftAdaptiveLeftTriggerSettingsPresent());

        public bool IsAdaptiveRightTriggerSettingsPresent() =>
            GetSubConfigGamepadList().Any(x => x.MainXBBindingCollection.IsMainAdaptiveRightTriggerSettingsPresent() || x.MainXBBindingCollection.IsAnyShiftAdaptiveRightTriggerSettingsPresent());

        #endregion

        public void Dispose()
        {
            foreach (SubConfigData subConfigData in this)
            {
                subConfigData.Dispose();
            }
            Clear();

            foreach (AdditionalDataItem item in AdditionalData)
            {
                item.MaskBindingCollection.Dispose();
                item.VirtualDeviceSettings.Dispose();
            }
            AdditionalData.Clear();
            OverlayMenu = null;
        }

        public static void FreeConfigData(ref ConfigData configData)
        {
            configData?.Dispose();
            configData = null;
        }
    }
}
