using System.Collections.Generic;
using System.Linq;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Infrastructure.KeyBindingsModel;
using XBEliteWPF.Infrastructure.KeyBindingsModel.ControllerBindings;
using XBEliteWPF.Infrastructure.KeyBindingsModel.Mask;
using XBEliteWPF.Infrastructure.KeyBindingsModel.XB;
using XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;

namespace XBEliteWPF.Infrastructure.KeyBindingsModel
{
    /// <summary>
    /// Layer 0 of one device sub-config. It owns the shift layers (layer n sits at index n - 1 of
    /// ShiftXBBindingCollections) and the device-wide settings: mouse, keyboard repeat, trigger,
    /// analog button and vibration settings.
    /// </summary>
    public class MainXBBindingCollection : BaseXBBindingCollection
    {
        public MainXBBindingCollection(SubConfigData subConfigData)
        {
            SubConfigData = subConfigData;
        }

        public List<ShiftXBBindingCollection> ShiftXBBindingCollections { get; set; } = new List<ShiftXBBindingCollection>();

        /// <summary>
        /// Masks are shared by all devices of the config, one collection per layer.
        /// </summary>
        public override MaskItemCollection MaskBindingCollection => SubConfigData?.ConfigData?.AdditionalData[0].MaskBindingCollection;

        #region Layers

        public bool IsExistShiftXBBindingCollections(int layer) => layer > 0 && layer <= ShiftXBBindingCollections.Count;

        public ShiftXBBindingCollection GetShiftXBBindingCollections(int layer) =>
            IsExistShiftXBBindingCollections(layer) ? ShiftXBBindingCollections[layer - 1] : null;

        /// <summary>
        /// 0 gives this collection, n gives shift layer n; a layer that does not exist gives null.
        /// </summary>
        public BaseXBBindingCollection GetCollectionByLayer(int layer) => layer == 0 ? this : GetShiftXBBindingCollections(layer);

        public List<ShiftXBBindingCollection> FilterShiftXBBindingCollections(bool skipRadialMenuShift) =>
            ShiftXBBindingCollections.Where(x => !skipRadialMenuShift || !x.IsRadialMenuShift).ToList();

        /// <summary>
        /// Adds or removes shift layers at the end so that the device has layersCount layers in
        /// all, the main one included.
        /// </summary>
        public void SetLayersCount(int layersCount)
        {
            while (ShiftXBBindingCollections.Count < layersCount - 1)
            {
                ShiftXBBindingCollections.Add(new ShiftXBBindingCollection(this, ShiftXBBindingCollections.Count + 1));
            }

            while (ShiftXBBindingCollections.Count > layersCount - 1 && ShiftXBBindingCollections.Count > 0)
            {
                ShiftXBBindingCollections[ShiftXBBindingCollections.Count - 1].Dispose();
                ShiftXBBindingCollections.RemoveAt(ShiftXBBindingCollections.Count - 1);
            }
        }

        /// <summary>
        /// Makes the left Windows key a hold key for the layer: pressing it in the main layer jumps
        /// to the layer, releasing it there jumps back to the main layer.
        /// </summary>
        public void CreateLWinJumpToLayer(int layer)
        {
            XBBinding mainBinding = GetOrCreateControllerBinding(ControllerBindings, KeyScanCodeV2.LWin);
            if (mainBinding.ActivatorXBBindingDictionary[ActivatorType.Single] == null)
            {
                mainBinding.ActivatorXBBindingDictionary.FillEmpty(ActivatorType.Single);
            }
            mainBinding.ActivatorXBBindingDictionary[ActivatorType.Single].JumpToShift = layer;

            ShiftXBBindingCollection shift = GetShiftXBBindingCollections(layer);
            if (shift == null)
                return;

            XBBinding shiftBinding = GetOrCreateControllerBinding(shift.ControllerBindings, KeyScanCodeV2.LWin);
            if (shiftBinding.ActivatorXBBindingDictionary[ActivatorType.Release] == null)
            {
                shiftBinding.ActivatorXBBindingDictionary.FillEmpty(ActivatorType.Release);
            }
            shiftBinding.ActivatorXBBindingDictionary[ActivatorType.Release].JumpToShift = 0;
        }

        private static XBBinding GetOrCreateControllerBinding(ControllerBindingsCollection controllerBindings, KeyScanCodeV2 keyScanCode)
        {
            bool createOnDemand = controllerBindings.CreateOnDemand;
            controllerBindings.CreateOnDemand = true;
            XBBinding binding = controllerBindings[keyScanCode];
            controllerBindings.CreateOnDemand = createOnDemand;
            return binding;
        }

        public override void Dispose()
        {
            foreach (ShiftXBBindingCollection shift in ShiftXBBindingCollections)
            {
                shift.Dispose();
            }
            ShiftXBBindingCollections.Clear();
            base.Dispose();
        }

        #endregion

        #region Mouse and keyboard

        public ushort MouseSensitivity { get; set; } = 4;
        public ushort MouseDeflection { get; set; } = 8;
        public ushort MouseAcceleration { get; set; } = 8;
        public ushort WheelDeflection { get; set; } = 13;

        public KeyboardRepeatType VirtualKeyboardRepeatRate { get; set; } = KeyboardRepeatType.Native;
        public ushort VirtualKeyboardRepeatValue { get; set; } = 10;

        #endregion

        #region Triggers, analog buttons, vibration

        /// <summary>
        /// Trigger zones default to 960, 11562 and 22164 with the dead zone at 32768.
        /// </summary>
        public ZoneValues LeftTrigger { get; set; } = new ZoneValues(32768, 960);
        public ZoneValues RightTrigger { get; set; } = new ZoneValues(32768, 960);

        public bool IsHardwareDeadzoneLeftTrigger { get; set; }
        public bool IsHardwareDeadzoneRightTrigger { get; set; }

        /// <summary>
        /// Analog buttons use the 0..255 scale: zones 10, 91 and 172.
        /// </summary>
        public ZoneValues LeftBumper { get; set; } = new ZoneValues(255);
        public ZoneValues RightBumper { get; set; } = new ZoneValues(255);
        public ZoneValues DS3CrossAnalog { get; set; } = new ZoneValues(255);
        public ZoneValues DS3CircleAnalog { get; set; } = new ZoneValues(255);
        public ZoneValues DS3SquareAnalog { get; set; } = new ZoneValues(255);
        public ZoneValues DS3TriangleAnalog { get; set; } = new ZoneValues(255);
        public ZoneValues DS3DPADUpAnalog { get; set; } = new ZoneValues(255);
        public ZoneValues DS3DPADDownAnalog { get; set; } = new ZoneValues(255);
        public ZoneValues DS3DPADLeftAnalog { get; set; } = new ZoneValues(255);
        public ZoneValues DS3DPADRightAnalog { get; set; } = new ZoneValues(255);
        public ZoneValues SteamDeckTrackpad1Pressure { get; set; } = new ZoneValues(255);
        public ZoneValues SteamDeckTrackpad2Pressure { get; set; } = new ZoneValues(255);

        public VibrationSettings GamepadVibrationMainLeft { get; set; } = new VibrationSettings();
        public VibrationSettings GamepadVibrationMainRight { get; set; } = new VibrationSettings();
        public VibrationSettings GamepadVibrationTriggerLeft { get; set; } = new VibrationSettings();
        public VibrationSettings GamepadVibrationTriggerRight { get; set; } = new VibrationSettings();

        #endregion

        #region Adaptive triggers

        public bool IsMainAdaptiveLeftTriggerSettingsPresent() => AdaptiveLeftTriggerSettings?.AdaptiveTriggerSettingsNonDefault() == true;

        public bool IsMainAdaptiveRightTriggerSettingsPresent() => AdaptiveRightTriggerSettings?.AdaptiveTriggerSettingsNonDefault() == true;

        /// <summary>
        /// Only shift layers with settings of their own count; inherited ones do not.
        /// </summary>
        public bool IsAnyShiftAdaptiveLeftTriggerSettingsPresent() =>
            ShiftXBBindingCollections.Any(x => x.AdaptiveLeftTriggerSettings?.IsInherited == false && x.AdaptiveLeftTriggerSettings.AdaptiveTriggerSettingsNonDefault());

        public bool IsAnyShiftAdaptiveRightTriggerSettingsPresent() =>
            ShiftXBBindingCollections.Any(x => x.AdaptiveRightTriggerSettings?.IsInherited == false && x.AdaptiveRightTriggerSettings.AdaptiveTriggerSettingsNonDefault());

        public bool IsAnyAdaptiveTriggerSettingsPresent() =>
            IsMainAdaptiveLeftTriggerSettingsPresent() || IsMainAdaptiveRightTriggerSettingsPresent()
            || IsAnyShiftAdaptiveLeftTriggerSettingsPresent() || IsAnyShiftAdaptiveRightTriggerSettingsPresent();

        #endregion
    }
}
