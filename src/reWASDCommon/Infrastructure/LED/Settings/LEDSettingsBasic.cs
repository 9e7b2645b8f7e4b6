/*
 * Holds one LED configuration (colour, colour mode, loop flag, target device, microphone flag and
 * the device's supported colour modes) as a JSON-serializable object that raises property-change
 * notifications. Changes to colour, mode or loop also raise OnSettingsChanged, and edits made
 * inside the current zColor are forwarded through OnColorChanged. The full constructor derives the
 * colour and the supported modes from the device. After a device change, Device and IsMicrophone
 * must be set before SetSupportedLEDColorModes is called. CopyTo moves this state onto another
 * instance.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows.Media;
using JalraLia.NET.Common.ColorStuff;
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.Utils.ExtensionMethods;
using Newtonsoft.Json;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.ViewModels.Base;

namespace reWASDCommon.Infrastructure.LED.Settings
{
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class LEDSettingsBasic : BaseSerializable
    {
        private zColor _ledColor;
        private LEDColorMode _ledColorMode;
        private bool _isLoop;
        private LEDSupportedDevice _device;
        private bool _isMicrophone = false;
        private ObservableCollection<LEDColorMode> _supportedLEDColorModes;

        /// <summary>
        /// False only when the mode is None; any other mode means the settings are to be applied.
        /// </summary>
        public bool IsSettingsShouldBeApplied =>
            !Equals(LEDColorMode, reWASDCommon.Infrastructure.Enums.LEDColorMode.None);

        [JsonProperty("LEDColor")]
        public zColor LEDColor
        {
            get => _ledColor;
            set
            {
                // Unsubscribes from the outgoing colour so that later edits to it no longer raise
                // OnSettingsChanged on this object.
                if (_ledColor != null)
                {
                    _ledColor.PropertyChanged -= OnColorChanged;
                }

                if (SetProperty(ref _ledColor, value))
                {
                    OnSettingsChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LEDColor)));
                }

                _ledColor = value;
                // Subscribes to the new colour so that in-place edits to its channels are reported
                // as a LEDColor change; a null colour leaves no subscription.
                if (_ledColor != null)
                {
                    _ledColor.PropertyChanged += OnColorChanged;
                }
            }
        }

        [JsonProperty("LEDColorMode")]
        public LEDColorMode LEDColorMode
        {
            get => _ledColorMode;
            set
            {
                if (SetProperty(ref _ledColorMode, value))
                {
                    OnSettingsChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LEDColorMode)));
                }
            }
        }

        /// <summary>
        /// Read-only and recomputed from LEDColorMode on every read, so it always matches the
        /// current mode.
        /// </summary>
        [JsonProperty("LEDColorModeName")]
        public string LEDColorModeName => LEDColorMode.TryGetLocalizedDescription();

        [JsonProperty("Device")]
        public LEDSupportedDevice Device
        {
            get => _device;
            set => SetProperty(ref _device, value);
        }

        [JsonProperty("IsLoop")]
        public bool IsLoop
        {
            get => _isLoop;
            set
            {
                if (SetProperty(ref _isLoop, value))
                {
                    OnSettingsChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsLoop)));
                }
            }
        }

        [JsonProperty("IsMicrophone")]
        public bool IsMicrophone
        {
            get => _isMicrophone;
            protected set => SetProperty(ref _isMicrophone, value);
        }

        [JsonProperty("SupportedLEDColorModes")]
        public ObservableCollection<LEDColorMode> SupportedLEDColorModes
        {
            get => _supportedLEDColorModes;
            protected set => SetProperty(ref _supportedLEDColorModes, value);
        }

        public event EventHandler OnSettingsChanged;

        public LEDSettingsBasic()
        {
        }

        /// <summary>
        /// Creating LED Settings with base values
        /// </summary>
        public LEDSettingsBasic(Color color, LEDColorMode ledColorMode = LEDColorMode.None, bool isLoop = true,
            LEDSupportedDevice device = LEDSupportedDevice.DeviceIndependant, bool isMicrophone = false)
        {
            // For monochrome devices the colour argument is ignored and the device's base colour
            // is used instead.
            LEDColor = device.IsMonochromeColor()
                ? new zColor(device.GetMonoChromeBaseColor())
                : new zColor(color);
            LEDColorMode = ledColorMode;
            IsLoop = isLoop;
            Device = device;
            IsMicrophone = isMicrophone;
            // Device and IsMicrophone are assigned first because the supported-mode list is
            // computed from both.
            SupportedLEDColorModes = new ObservableCollection<LEDColorMode>(Device.GetSupportedLEDColorModesColor(isMicrophone));
        }

        protected LEDSettingsBasic(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        /// <summary>
        /// Sets supported LED color modes in case if device was changed
        /// </summary>
        public void SetSupportedLEDColorModes()
        {
            SupportedLEDColorModes = new ObservableCollection<LEDColorMode>(Device.GetSupportedLEDColorModesColor(IsMicrophone));
        }

        public void SetLEDColor(Color color)
        {
            LEDColor = new zColor(color);
        }

        public void SetColorFromString(string colorString)
        {
            // Null, empty or whitespace input leaves the current colour unchanged.
            if (string.IsNullOrWhiteSpace(colorString))
            {
                return;
            }

            // If ColorConverter cannot parse the string, the exception is traced and swallowed, so
            // the previous colour stays in place.
            try
            {
                LEDColor = new zColor((Color)ColorConverter.ConvertFromString(colorString));
            }
            catch (Exception ex)
            {
                Tracer.TraceException(ex, "SetColorFromString");
            }
        }

        public string GetColorString() => LEDColor.ToString();

        private void OnColorChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            OnSettingsChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LEDColor)));
        }

        /// <summary>
        /// True only when R, G and B are each 0.
        /// </summary>
        public bool IsLEDColorZero() => LEDColor.R == 0 && LEDColor.G == 0 && LEDColor.B == 0;

        public int GetDurationMS()
        {
            // A looping effect uses int.MaxValue milliseconds as an effectively unbounded
            // duration; otherwise it lasts 5000 ms, which is five seconds.
            return IsLoop ? int.MaxValue : 5000;
        }

        public void CopyTo(LEDSettingsBasic item)
        {

            // Only the colour goes through the setter, so the target subscribes to the same zColor
            // instance and raises its own OnSettingsChanged. The remaining fields are written
            // directly, which raises no notifications on the target.
            item.LEDColor = _ledColor;
            item._ledColorMode = _ledColorMode; 
            item._isLoop = _isLoop;
            item._device = _device;
            item._isMicrophone = _isMicrophone;
            // The collection is assigned by reference, so both objects share one
            // ObservableCollection.
            item._supportedLEDColorModes = _supportedLEDColorModes;

        }
    }
}
