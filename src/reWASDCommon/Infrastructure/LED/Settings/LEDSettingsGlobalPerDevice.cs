/*
 * Holds one device's LED configuration: per-slot settings for four slots (plus microphone slots
 * when the device has a microphone LED), battery-low, battery-critical and device-connected
 * settings, and several on/off and mode flags. Each flag setter and each nested settings object
 * routes its changes into RaiseOnLEDSettingsChanged, so subscribers of one OnLEDSettingsChanged
 * event hear about every change. The capability properties ask the Device enum through extension
 * methods. The device-specific constructor turns on every feature the device permits. The
 * serialization constructor restores saved data, reads slot entries stored under older names and
 * fills in any missing basic settings. LEDSlotsSettings indexes the four slots by Slot and
 * forwards their events to an ISettingsChanger.
 */
using System;
using System.Runtime.Serialization;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.ViewModels.Base;

namespace reWASDCommon.Infrastructure.LED.Settings
{
    /// <summary>
    ///     Settings associated to each physical device
    /// </summary>
    [Serializable]
    public class LEDSettingsGlobalPerDevice : BaseSerializable, ISettingsChanger
    {
        #region Public Parameters
        /// <summary>
        /// List of LED settings for logical slots
        /// </summary>
        public LEDSlotsSettings LedSlotSettings { get; set; } = new LEDSlotsSettings();
        /// <summary>
        /// List of LED settings for microphone logical slots
        /// </summary>
        public LEDSlotsSettings MicrophoneLedSlotSettings { get; set; } = new LEDSlotsSettings();

        /// <summary>
        /// Device for which these settings are for
        /// </summary>
        public LEDSupportedDevice Device { get; set;}

        /// <summary>
        /// Whether the device allows exclusive access to the LED
        /// </summary>
        public bool IsExclusiveLEDAccessAllowed => Device.IsExclusiveLEDAccessAllowed();

        /// <summary>
        /// Capability checks are expression-bodied, so each read asks Device again and the result
        /// follows Device if it is reassigned after construction.
        /// </summary>
        public bool IsPlayerLEDIndicationAllowed => Device.IsPlayerLEDIndicationAllowed();

        public bool IsPlayerLEDCustomIndicationAllowed => Device.IsPlayerLEDCustomIndicationAllowed();

        public bool IsChangeColorOnSlotAndShiftChangeAllowed => Device.IsChangeColorOnSlotAndShiftChangeAllowed();

        /// <summary>
        /// Constructors subscribe to OnSettingsChanged on the instances they create; an instance
        /// assigned later through these setters is not subscribed by this class.
        /// </summary>
        public LEDSettingsBasic BatteryLowLEDSettings { get; set; }
        public LEDSettingsBasic BatteryCriticalLEDSettings { get; set; }
        public LEDSettingsBasic DeviceConnectedLEDSettings { get; set; }

        public bool IsBatteryColorIndicationAllowed => Device.IsBatteryColorIndicationAllowed();
        public bool IsBatteryLowIndicationAllowed => Device.IsBatteryLowIndicationAllowed();
        public bool IsBatteryCriticalIndicationAllowed => Device.IsBatteryCriticalIndicationAllowed();
        public bool IsAllowedOnDeviceConnected => Device.IsAllowedOnDeviceConnected();
        /// <summary>
        /// True when any of five capabilities holds: battery color, custom player LED,
        /// device-connected, battery low or battery critical.
        /// </summary>
        public bool IsAnyHomeLedSettings => Device.IsBatteryColorIndicationAllowed() || Device.IsPlayerLEDCustomIndicationAllowed() 
                                                   || Device.IsAllowedOnDeviceConnected() || Device.IsBatteryLowIndicationAllowed()
                                                   || Device.IsBatteryCriticalIndicationAllowed();

        /// <summary>
        /// Decides whether MicrophoneLedSlotSettings gets initialized; when false it stays a fresh
        /// LEDSlotsSettings whose four slots are null.
        /// </summary>
        public bool HasMicrophoneLed => Device.HasMicrophoneLed();

        #endregion

        #region Setting member variables

        /// <summary>
        /// Backing fields for the notifying properties below; writing them directly skips
        /// OnLEDSettingsChanged.
        /// </summary>
        private bool _isExclusiveAccess;
        private bool _isChangeColorOnSlotAndShiftChange;
        private bool _isMicrophoneChangeColorOnSlotAndShiftChange;
        private bool _isBatteryLowIndication;
        private bool _isBatteryCriticalIndication;
        private bool _isDeviceConnectedLED;
        private CustomPlayerLEDMode _customPlayerLEDMode;
        private PlayerLEDMode _playerLedMode;
        #endregion
        /// <summary>
        /// Whether reWASD has exclusive access to the LED or other apps in the system can use it too
        /// </summary>
        public bool IsExclusiveAccess
        {
            get => _isExclusiveAccess;
            set
            {
                // The event is raised only when SetProperty reports that the value changed, so
                // assigning the current value again notifies nobody.
                if (SetProperty(ref _isExclusiveAccess, value))
                {
                    RaiseOnLEDSettingsChanged();
                }
            }
        }

        /// <summary>
        /// What player LED indication to show, default <see cref="CustomPlayerLEDMode.DeviceIsConnected"/>
        /// </summary>
        public CustomPlayerLEDMode CustomPlayerLedMode
        {
            get => _customPlayerLEDMode;
            set
            {
                if (SetProperty(ref _customPlayerLEDMode, value))
                {
                    RaiseOnLEDSettingsChanged();
                }
            }
        }

        /// <summary>
        /// Whether to show game Player number or not, default <see cref="PlayerLEDMode.ControllerConnected"/> 
        /// </summary>
        public PlayerLEDMode PlayerLedMode
        {
            get => _playerLedMode;
            set
            {
                if (SetProperty(ref _playerLedMode, value))
                {
                    RaiseOnLEDSettingsChanged();
                }
            }
        }

        /// <summary>
        /// Whether to show some LED when device is connected to PC
        /// Default: true
        /// </summary>
        public bool IsDeviceConnectedLED
        {
            get => _isDeviceConnectedLED;
            set
            {
                if (SetProperty(ref _isDeviceConnectedLED, value))
                {
                    RaiseOnLEDSettingsChanged();
                }
            }
        }

        /// <summary>
        /// Whether to change LED color on slot/shift change, default: true
        /// </summary>
        public bool IsChangeColorOnSlotAndShiftChange
        {
            get => _isChangeColorOnSlotAndShiftChange;
            set
            {
                if (SetProperty(ref _isChangeColorOnSlotAndShiftChange, value))
                {
                    RaiseOnLEDSettingsChanged();
                }
            }
        }
        /// <summary>
        /// Whether to change microphone LED color on slot/shift change
        /// </summary>
        public bool IsMicrophoneChangeColorOnSlotAndShiftChange
        {
            get => _isMicrophoneChangeColorOnSlotAndShiftChange;
            set
            {
                if (SetProperty(ref _isMicrophoneChangeColorOnSlotAndShiftChange, value))
                {
                    RaiseOnLEDSettingsChanged();
                }
            }
        }
        

        /// <summary>
        /// Whether to indicate a low battery level
        /// </summary>
        public bool IsBatteryLowIndication
        {
            get => _isBatteryLowIndication;
            set
            {
                if (SetProperty(ref _isBatteryLowIndication, value))
                {
                    RaiseOnLEDSettingsChanged();
                }
            }
        }
        
        /// <summary>
        /// Whether to indicate a critical battery level
        /// </summary>
        public bool IsBatteryCriticalIndication
        {
            get => _isBatteryCriticalIndication;
            set
            {
                if (SetProperty(ref _isBatteryCriticalIndication, value))
                {
                    RaiseOnLEDSettingsChanged();
                }
            }
        }
        
        /// <summary>
        /// Single change event for the whole device; slot, microphone-slot and basic settings all
        /// bubble up to it.
        /// </summary>
        public event EventHandler OnLEDSettingsChanged;
        public void RaiseOnLEDSettingsChanged()
        {
            // With no subscribers this does nothing, as during construction, where setters run
            // before anyone can subscribe.
            OnLEDSettingsChanged?.Invoke(this, EventArgs.Empty);
        }
        #region Deserialization code
        /// <summary>
        /// Parameterless constructor with device-independent defaults; Device has not been assigned
        /// here, so HasMicrophoneLed is evaluated for the enum's default value.
        /// </summary>
        public LEDSettingsGlobalPerDevice()
        {
            LedSlotSettings.Init(this, isMicrophone: false);
            if (HasMicrophoneLed)
            {
                MicrophoneLedSlotSettings.Init(this, isMicrophone: true);
            }
            
            // Battery settings are built for DeviceIndependant; DeviceConnectedLEDSettings and
            // PlayerLedMode are not set by this constructor, so DeviceConnectedLEDSettings stays
            // null.
            BatteryLowLEDSettings = new LEDSettingsBasic(LedConstants.ColorBatteryLow,
                LedConstants.ColorModeBatteryLow, false, LEDSupportedDevice.DeviceIndependant);
            BatteryLowLEDSettings.OnSettingsChanged += (sender, args) => RaiseOnLEDSettingsChanged();

            BatteryCriticalLEDSettings = new LEDSettingsBasic(LedConstants.ColorBatteryCritical,
                LedConstants.ColorModeBatteryCritical, false, LEDSupportedDevice.DeviceIndependant);
            BatteryCriticalLEDSettings.OnSettingsChanged += (sender, args) => RaiseOnLEDSettingsChanged();

            CustomPlayerLedMode =
                CustomPlayerLEDMode.DeviceIsConnected;
        }

        /// <summary>
        /// Builds defaults for a specific device and enables each feature that device allows;
        /// Device is assigned first because the capability checks below read it.
        /// </summary>
        public LEDSettingsGlobalPerDevice(LEDSupportedDevice ledSupportedDevice)
        {
            Device = ledSupportedDevice;
            // Slot settings receive the device so each slot's defaults are built for it.
            LedSlotSettings.Init(this, isMicrophone: false, device: Device);
            if (HasMicrophoneLed)
            {
                MicrophoneLedSlotSettings.Init(this, isMicrophone: true, device: Device);
            }

            BatteryLowLEDSettings = new LEDSettingsBasic(LedConstants.ColorBatteryLow,
                LedConstants.ColorModeBatteryLow, false, ledSupportedDevice);
            BatteryLowLEDSettings.OnSettingsChanged += (sender, args) => RaiseOnLEDSettingsChanged();

            BatteryCriticalLEDSettings = new LEDSettingsBasic(LedConstants.ColorBatteryCritical,
                LedConstants.ColorModeBatteryCritical, false, ledSupportedDevice);
            BatteryCriticalLEDSettings.OnSettingsChanged += (sender, args) => RaiseOnLEDSettingsChanged();

            CustomPlayerLedMode =
                CustomPlayerLEDMode.DeviceIsConnected;
            PlayerLedMode = PlayerLEDMode.ControllerConnected;
            // Only devices that allow a device-connected indication get
            // DeviceConnectedLEDSettings; for others it stays null.
            if (IsAllowedOnDeviceConnected)
            {
                IsDeviceConnectedLED = true;
                // XBoxOneSX gets the monochrome connected color and Shimmer; XBoxElite2, Flydigi,
                // DualShock4 and DualSense get the normal color with Rainbow; any other allowed
                // device gets the normal color with Solid.
                var color = ledSupportedDevice == LEDSupportedDevice.XBoxOneSX
                    ? LedConstants.MonochromeColorDeviceConnected
                    : LedConstants.ColorDeviceConnected;
                var connectedIndicationMode = LEDColorMode.Solid;
                switch (ledSupportedDevice)
                {
                    case LEDSupportedDevice.XBoxElite2:
                    case LEDSupportedDevice.Flydigi:
                    case LEDSupportedDevice.DualShock4:
                    case LEDSupportedDevice.DualSense:
                        connectedIndicationMode = LEDColorMode.Rainbow;
                        break;
                    case LEDSupportedDevice.XBoxOneSX:
                        connectedIndicationMode = LEDColorMode.Shimmer;
                        break;
                }

                DeviceConnectedLEDSettings = new LEDSettingsBasic(color, connectedIndicationMode, true, ledSupportedDevice);
                // The color is applied again through SetLEDColor after construction, as the
                // serialization constructor also does.
                DeviceConnectedLEDSettings.SetLEDColor(color);

                DeviceConnectedLEDSettings.OnSettingsChanged += (sender, args) => RaiseOnLEDSettingsChanged();
            }


            // Each remaining flag is set to true only when the device supports it, so unsupported
            // features stay false.
            if (IsChangeColorOnSlotAndShiftChangeAllowed)
            {
                IsChangeColorOnSlotAndShiftChange = true;
            }

            if (IsBatteryLowIndicationAllowed)
            {
                IsBatteryLowIndication = true;
            }

            if (IsBatteryCriticalIndicationAllowed)
            {
                IsBatteryCriticalIndication = true;
            }

            if (IsExclusiveLEDAccessAllowed)
            {
                IsExclusiveAccess = true;
            }
        }

        /// <summary>
        /// Reads slot settings saved as top-level entries named Slot1LEDSettings to
        /// Slot4LEDSettings and puts them into LedSlotSettings; entries with other names are
        /// ignored.
        /// </summary>
        private void GetOldSlotSettings(SerializationInfo info, StreamingContext context)
        {
            var enumerator = info.GetEnumerator();

            while (enumerator.MoveNext())
            {
                var entry = enumerator.Current;

                // The target type comes from the instance Init created, so Slot1LEDSettings must
                // already be non-null, which is why the constructor calls Init before this method.
                var type = LedSlotSettings.Slot1LEDSettings.GetType();

                if (entry.Name == nameof(LedSlotSettings.Slot1LEDSettings))
                {
                    // Replacing the slot object discards the handler Init attached to the previous
                    // object, so a new handler is attached to the restored one.
                    LedSlotSettings.Slot1LEDSettings =
                        (LEDSettingsPerSlot) info.GetValue(entry.Name, type); // deserializer for Slot-Shift setting
                    LedSlotSettings.Slot1LEDSettings.OnLEDSettingsChanged += (sender, args) => RaiseOnLEDSettingsChanged();
                }
                else if (entry.Name == nameof(LedSlotSettings.Slot2LEDSettings))
                {
                    LedSlotSettings.Slot2LEDSettings =
                        (LEDSettingsPerSlot) info.GetValue(entry.Name, type); // deserializer for Slot-Shift setting
                    LedSlotSettings.Slot2LEDSettings.OnLEDSettingsChanged += (sender, args) => RaiseOnLEDSettingsChanged();
                }
                else if (entry.Name == nameof(LedSlotSettings.Slot3LEDSettings))
                {
                    LedSlotSettings.Slot3LEDSettings =
                        (LEDSettingsPerSlot) info.GetValue(entry.Name, type); // deserializer for Slot-Shift setting
                    LedSlotSettings.Slot3LEDSettings.OnLEDSettingsChanged += (sender, args) => RaiseOnLEDSettingsChanged();
                }
                else if (entry.Name == nameof(LedSlotSettings.Slot4LEDSettings))
                {
                    LedSlotSettings.Slot4LEDSettings =
                        (LEDSettingsPerSlot) info.GetValue(entry.Name, type); // deserializer for Slot-Shift setting
                    LedSlotSettings.Slot4LEDSettings.OnLEDSettingsChanged += (sender, args) => RaiseOnLEDSettingsChanged();
                }
            }
        }
        /// <summary>
        /// Restores from serialized data after the base constructor has run, then repairs or fills
        /// in parts the saved data may lack.
        /// </summary>
        protected LEDSettingsGlobalPerDevice(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // forceRecreate is false, so any slot that is already set is kept and only null slots
            // get new defaults before the event wiring.
            LedSlotSettings.Init(this, false, false, Device);
            if (HasMicrophoneLed)
            {
                MicrophoneLedSlotSettings.Init(this, true, false, Device);
            }

            // Must follow Init, because the type lookup needs Slot1LEDSettings to exist.
            GetOldSlotSettings(info, context);

            // A missing battery-low setting is created with LEDColorMode.None and third argument
            // true, unlike the other constructors, and its indication is turned on when the device
            // allows it.
            if (BatteryLowLEDSettings == null)
            {
                BatteryLowLEDSettings = new LEDSettingsBasic(LedConstants.ColorBatteryLow, LEDColorMode.None, true, LEDSupportedDevice.DeviceIndependant);

                if (IsBatteryLowIndicationAllowed)
                    IsBatteryLowIndication = true;
            }

            else if (BatteryLowLEDSettings.SupportedLEDColorModes == null)
                BatteryLowLEDSettings.SetSupportedLEDColorModes();

            // Attached after both branches, so newly created and restored instances both forward
            // changes.
            BatteryLowLEDSettings.OnSettingsChanged += (sender, args) => RaiseOnLEDSettingsChanged();

            // A missing battery-critical setting gets the same defaults as in the other
            // constructors, and its indication is turned on when allowed.
            if (BatteryCriticalLEDSettings == null)
            {
                BatteryCriticalLEDSettings = new LEDSettingsBasic(LedConstants.ColorBatteryCritical, LedConstants.ColorModeBatteryCritical,
                    false, LEDSupportedDevice.DeviceIndependant);

                if (IsBatteryCriticalIndicationAllowed)
                    IsBatteryCriticalIndication = true;
            }

            else if (BatteryCriticalLEDSettings.SupportedLEDColorModes == null)
                BatteryCriticalLEDSettings.SetSupportedLEDColorModes();

            BatteryCriticalLEDSettings.OnSettingsChanged += (sender, args) => RaiseOnLEDSettingsChanged();


            // A missing device-connected setting is created with the normal color and Solid, and
            // IsDeviceConnectedLED is set to true here without checking
            // IsAllowedOnDeviceConnected.
            if (DeviceConnectedLEDSettings == null)
            {
                DeviceConnectedLEDSettings = new LEDSettingsBasic(LedConstants.ColorDeviceConnected, LEDColorMode.Solid, true, Device);
                DeviceConnectedLEDSettings.SetLEDColor(LedConstants.ColorDeviceConnected);
                IsDeviceConnectedLED = true;
            }
                
            else if (DeviceConnectedLEDSettings.SupportedLEDColorModes == null)
                DeviceConnectedLEDSettings.SetSupportedLEDColorModes();

            // As with the battery settings, both new and restored instances are subscribed.
            DeviceConnectedLEDSettings.OnSettingsChanged += (sender, args) => RaiseOnLEDSettingsChanged();
        }

        #endregion
    }


    /// <summary>
    /// LED settings of a single logical slot
    /// </summary>
    [Serializable]
    public class LEDSettingsPerSlot : BaseSerializable, ILEDSettingsPerCollectionContainer, ISettingsChanger
    {
        /// <summary>
        /// Identifies which of the four slots these settings belong to and selects the default
        /// color mode below.
        /// </summary>
        public Slot Slot { get; set; }
        public System.Collections.Generic.List<LEDSettingsPerCollection> LEDSettings { get; set; }
        public event EventHandler OnLEDSettingsChanged;
        public void RaiseOnLEDSettingsChanged() => OnLEDSettingsChanged?.Invoke(this, EventArgs.Empty);
        /// <summary>
        /// Builds default per-collection settings for the device and hooks their change events
        /// through extension methods before the color modes are adjusted.
        /// </summary>
        public LEDSettingsPerSlot(Slot slot, LEDSupportedDevice device = LEDSupportedDevice.DeviceIndependant, bool isMicrophone = false) {
            Slot = slot;
            this.SetDefaultLEDSettingsPerCollections(true, device, isMicrophone);
            this.AttachOnSettingsChanged();
            // For microphone slots only the first collection entry is set to Solid and the
            // slot-based mode is skipped.
            if (isMicrophone)
            {
                LEDSettings[0].LEDColorMode = LEDColorMode.Solid;
                return;
            }
            // Default mode by slot: Slot1 Solid, Slot2 Shimmer, Slot3 Heartbeat, Slot4 Breath; any
            // other Slot value throws, so only these four slots can be constructed.
            var ledColorMode= slot switch
            {
                Slot.Slot1 => LEDColorMode.Solid,
                Slot.Slot2 => LEDColorMode.Shimmer,
                Slot.Slot3 => LEDColorMode.Heartbeat,
                Slot.Slot4 => LEDColorMode.Breath,
                _ => throw new ArgumentOutOfRangeException(nameof(slot), slot, null)
            };
            // Every entry gets the same mode; the null-conditional call skips this when
            // LEDSettings is null.
            LEDSettings?.ForEach((item) => item.LEDColorMode = ledColorMode);
        }

        /// <summary>
        /// Serialization path: calls the defaults helper with false and DeviceIndependant after the
        /// base constructor, then re-attaches change handlers.
        /// </summary>
        protected LEDSettingsPerSlot(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            this.SetDefaultLEDSettingsPerCollections(false, LEDSupportedDevice.DeviceIndependant, false);
            this.AttachOnSettingsChanged();
        }
    }

    /// <summary>
    /// Holds the four slot settings and lets callers reach them by Slot value, either typed through
    /// the indexer or untyped through GetValueByKey.
    /// </summary>
    public class LEDSlotsSettings : JalraLia.NET.Common.Interfaces.IIndexable<LEDSettingsPerSlot, Slot>, JalraLia.NET.Common.Interfaces.IIndexable
    {
        public LEDSettingsPerSlot Slot1LEDSettings { get; set; }
        public LEDSettingsPerSlot Slot2LEDSettings { get; set; }
        public LEDSettingsPerSlot Slot3LEDSettings { get; set; }
        public LEDSettingsPerSlot Slot4LEDSettings { get; set; }
        /// <summary>
        /// Returns null for any key that is not a Slot; a Slot outside the four known values still
        /// throws through the indexer.
        /// </summary>
        public object GetValueByKey(object key)
        {
            if (key is Slot enumKey)
            {
                return this[enumKey];
            }
            return null;
        }

        /// <summary>
        /// Maps each Slot to its property; both get and set throw ArgumentOutOfRangeException for
        /// any other value.
        /// </summary>
        public LEDSettingsPerSlot this[Slot key]
        {
            get => key switch
            {
                Slot.Slot1 => Slot1LEDSettings,
                Slot.Slot2 => Slot2LEDSettings,
                Slot.Slot3 => Slot3LEDSettings,
                Slot.Slot4 => Slot4LEDSettings,
                _ => throw new ArgumentOutOfRangeException(nameof(key), key, null)
            };
            set
            {
                switch (key)
                {
                    case Slot.Slot1:
                        Slot1LEDSettings = value;
                        break;
                    case Slot.Slot2:
                        Slot2LEDSettings = value;
                        break;
                    case Slot.Slot3:
                        Slot3LEDSettings = value;
                        break;
                    case Slot.Slot4:
                        Slot4LEDSettings = value;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(key), key, null);
                }
            }
        }

        /// <summary>
        /// Creates the slots first, then wires them, because the wiring dereferences all four
        /// slots.
        /// </summary>
        public void Init(ISettingsChanger settingsChanger, bool isMicrophone, bool forceRecreate = true, LEDSupportedDevice device = LEDSupportedDevice.DeviceIndependant)
        {
            CreateSlots(isMicrophone, forceRecreate, device);
            AttachOnSettingsChanged(settingsChanger);
        }
        /// <summary>
        /// With forceRecreate true all four slots are replaced by defaults; with false only null
        /// slots are created, so existing slots are kept.
        /// </summary>
        private void CreateSlots(bool isMicrophone, bool forceRecreate, LEDSupportedDevice device)
        {
            if (forceRecreate || Slot1LEDSettings == null)
            {
                Slot1LEDSettings = new LEDSettingsPerSlot(Slot.Slot1, device, isMicrophone: isMicrophone);
            }
            if (forceRecreate || Slot2LEDSettings == null)
            {
                Slot2LEDSettings = new LEDSettingsPerSlot(Slot.Slot2, device, isMicrophone: isMicrophone);
            }
            if (forceRecreate || Slot3LEDSettings == null)
            {
                Slot3LEDSettings = new LEDSettingsPerSlot(Slot.Slot3, device, isMicrophone: isMicrophone);
            }
            if (forceRecreate || Slot4LEDSettings == null)
            {
                Slot4LEDSettings = new LEDSettingsPerSlot(Slot.Slot4, device, isMicrophone: isMicrophone);
            }
        }
        /// <summary>
        /// Each call adds one handler to each of the four current slot objects, and each handler
        /// forwards to the given changer's RaiseOnLEDSettingsChanged.
        /// </summary>
        private void AttachOnSettingsChanged(ISettingsChanger settingsChanger)
        {
            Slot1LEDSettings.OnLEDSettingsChanged += (sender, args) => settingsChanger.RaiseOnLEDSettingsChanged();
            Slot2LEDSettings.OnLEDSettingsChanged += (sender, args) => settingsChanger.RaiseOnLEDSettingsChanged();
            Slot3LEDSettings.OnLEDSettingsChanged += (sender, args) => settingsChanger.RaiseOnLEDSettingsChanged();
            Slot4LEDSettings.OnLEDSettingsChanged += (sender, args) => settingsChanger.RaiseOnLEDSettingsChanged();
        }
    }
}
