/*
 * Holds the global LED settings, one LEDSettingsGlobalPerDevice per supported device, and is
 * loaded and saved through its serializable base. After loading, it adds default entries for
 * user-available devices that lack one. It then forwards each entry's change event as its own
 * OnLEDSettingsChanged, so listeners on this object hear changes from any device. The two query
 * methods walk device lists through the indexer and report whether any LED feature is active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using JalraLia.NET.Common.Utils;
using Newtonsoft.Json;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.ViewModels.Base;

namespace reWASDCommon.Infrastructure.LED.Settings
{
    [Serializable]

    public class LEDSettingsGlobal : AppDataUserImpersonalizedSerializable<LEDSettingsGlobal>
    {
        /// <summary>
        /// Keyed by device kind. The indexer, the enumerator and both query methods read from this
        /// dictionary, so they expect an entry for each device they look up.
        /// </summary>
        public ObservableDictionary<LEDSupportedDevice, LEDSettingsGlobalPerDevice> LEDSettingsGlobalDictionary { get; private set; } = new();

        public event EventHandler OnLEDSettingsChanged;
        public void RaiseOnLEDSettingsChanged()
        {
            OnLEDSettingsChanged?.Invoke(this, EventArgs.Empty);
        }

        public LEDSettingsGlobal() : base() { }

        public LEDSettingsGlobal(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public override void OnAfterLoaded()
        {
            base.OnAfterLoaded();

            List<LEDSupportedDevice> devices = LEDSupportedDeviceHelper.GetUserAvailableItems();
            // The fill loop runs when any available device has no entry in the dictionary yet.
            if (devices.Any(d => !LEDSettingsGlobalDictionary.ContainsKey(d)))
            {
                foreach (var device in devices)
                {
                    if (!LEDSettingsGlobalDictionary.ContainsKey(device))
                    {
                        LEDSettingsGlobalDictionary[device] = new LEDSettingsGlobalPerDevice(device);
                    }
                }
            }

            // Runs after the fill, so new entries are also forwarded. A change inside any device's
            // settings therefore reaches subscribers of this global object.
            LEDSettingsGlobalDictionary.ForEachValue(ledSettings =>
            {
                ledSettings.OnLEDSettingsChanged += (s, e) =>
                {
                    RaiseOnLEDSettingsChanged();
                };
            });
        }

        public LEDSettingsGlobalPerDevice this[LEDSupportedDevice key]
        {
            get
            {
                return LEDSettingsGlobalDictionary[key];
            }
            set
            {
                LEDSettingsGlobalDictionary[key] = value;
            }
        }

        /// <summary>
        /// A public GetEnumerator is enough for C# foreach, so callers can iterate device/settings
        /// pairs directly on this object.
        /// </summary>
        public IEnumerator<KeyValuePair<LEDSupportedDevice, LEDSettingsGlobalPerDevice>> GetEnumerator()
        {
            return LEDSettingsGlobalDictionary.GetSimpleEnumerator();
        }

        /// <summary>
        /// Builds the fallback instance with one freshly constructed per-device entry for each
        /// user-available device. It adds no event forwarding itself.
        /// </summary>
        protected override LEDSettingsGlobal GenerateDefaultInstance()
        {
            LEDSettingsGlobal settings = new LEDSettingsGlobal();
            foreach (var device in LEDSupportedDeviceHelper.GetUserAvailableItems())
            {
                settings[device] = new LEDSettingsGlobalPerDevice(device);
            }

            return settings;
        }

        /// <summary>
        /// Checks only the devices reported by the controller collection, in order, and stops at
        /// the first match. The match needs slot/shift colour change (allowed and on), player LED
        /// indication (allowed and not Never), custom player LED indication allowed, or microphone
        /// colour change. An empty list gives false.
        /// </summary>
        public bool IsLEDSettingsEnabled(XBEliteWPF.DataModels.ControllerProfileInfo.ControllerProfileInfoCollection controllerInfo)
        {
            List<LEDSupportedDevice> led_settings_devices = controllerInfo.GetLEDSupportedDevicesEnum(controllerInfo);
            foreach (var device in led_settings_devices)
            {
                if ((this[device].IsChangeColorOnSlotAndShiftChangeAllowed && this[device].IsChangeColorOnSlotAndShiftChange) ||
                    (this[device].IsPlayerLEDIndicationAllowed && this[device].PlayerLedMode != PlayerLEDMode.Never) ||
                    this[device].IsPlayerLEDCustomIndicationAllowed ||
                    this[device].IsMicrophoneChangeColorOnSlotAndShiftChange)
                        return true;
            }
            return false;
        }

        /// <summary>
        /// Applies the same test over every user-available device, except that custom player LED
        /// indication is not one of the checked conditions here.
        /// </summary>
        public bool IsAnyLEDSettingsEnabled()
        {
            List<LEDSupportedDevice> devices = LEDSupportedDeviceHelper.GetUserAvailableItems();
            foreach (var device in devices)
            {
                if ((this[device].IsChangeColorOnSlotAndShiftChangeAllowed && this[device].IsChangeColorOnSlotAndShiftChange) ||
                    (this[device].IsPlayerLEDIndicationAllowed && this[device].PlayerLedMode != PlayerLEDMode.Never) ||
                    this[device].IsMicrophoneChangeColorOnSlotAndShiftChange)
                        return true;
            }
            return false;
        }
    }
}
