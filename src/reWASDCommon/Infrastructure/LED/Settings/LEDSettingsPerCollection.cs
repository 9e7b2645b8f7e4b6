/*
 * Holds the LED settings for one shift index, starting from a colour that has no colour mode and
 * with looping on. The brush and drawing for that index are worked out from ShiftIndex on first
 * read and then cached. IsDefault checks whether the current settings still match the device's
 * default colour for the index, and ResetToDefaults restores them. JSON serialization is opt-in.
 */
using System;
using System.Runtime.Serialization;
using System.Windows.Media;
using JalraLia.NET.Common.ColorStuff;
using Newtonsoft.Json;
using reWASDCommon.Infrastructure.Enums;
using XBEliteWPF.Utils.Extensions;
using XBEliteWPF.Utils.XBUtilModel;

namespace reWASDCommon.Infrastructure.LED.Settings
{
    /// <summary>
    /// Only members marked JsonProperty are serialized here, and the computed IsDefault is one of
    /// them.
    /// </summary>
    [Serializable]
    [JsonObject(MemberSerialization.OptIn)]
    public class LEDSettingsPerCollection : LEDSettingsBasic
    {
        /// <summary>
        /// Stays null until the first read of CollectionBrush or a set.
        /// </summary>
        private Brush _collectionBrush;
        private Drawing _collectionDrawing;

        [JsonProperty("ShiftIndex")]
        public int ShiftIndex { get; set; }

        [JsonProperty("IsDefault")]
        public bool IsDefault
        {
            get
            {
                // An index past the palettes (all three hold sixteen colours) has no default
                // colour, so its settings are not the defaults.
                if (ShiftIndex < 0 || ShiftIndex >= LedConstants.ColorCollection.Count)
                    return false;
                var defaultColor = GetDefaultLEDColor(ShiftIndex);

                // These are exactly the values ResetToDefaultsByIndex writes, so after a reset
                // with an in-range index this returns true. The colour is compared channel by
                // channel against the default Color.
                return
                    LEDColor.A == defaultColor.A &&
                    LEDColor.R == defaultColor.R &&
                    LEDColor.G == defaultColor.G &&
                    LEDColor.B == defaultColor.B &&
                    LEDColorMode == LEDColorMode.None &&
                    IsLoop == true;
            }
        }

        public Brush CollectionBrush
        {
            // Worked out once from ShiftIndex, so changing ShiftIndex later leaves the old brush
            // until ResetShiftDrawing or ResetToDefaults runs.
            get =>
                _collectionBrush ?? (_collectionBrush = XBUtils.GetBrushForShiftIndex(ShiftIndex));
            set
            {
                // Assigning the same instance raises no change notification.
                if (value == _collectionBrush) return;
                _collectionBrush = value;
                OnPropertyChanged("CollectionBrush");
            }
        }

        public Drawing CollectionDrawing
        {
            get =>
                _collectionDrawing ?? (_collectionDrawing = XBUtils.GetDrawingShiftIndex(ShiftIndex));
            set
            {
                if (value == _collectionDrawing) return;
                _collectionDrawing = value;
                OnPropertyChanged("CollectionDrawing");
            }
        }

        /// <summary>
        ///   <para>Создает новый экземпляр объекта для управления подсветкой</para>
        /// </summary>
        /// <param name="shiftIndex">Индекс шифта</param>
        public LEDSettingsPerCollection(
            int shiftIndex,
            Color color,
            LEDSupportedDevice ledSupportedDevice = LEDSupportedDevice.DeviceIndependant,
            bool isMicrophone = false)
            : base(color, LEDColorMode.None, true, ledSupportedDevice, isMicrophone)
        {
            // The base call passes mode None and true, the same values IsDefault later checks for.
            ShiftIndex = shiftIndex;
        }

        /// <summary>
        /// Reads nothing of this class's own from the serialization info.
        /// </summary>
        protected LEDSettingsPerCollection(
          SerializationInfo info,
          StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Has no bounds check of its own, so both callers validate the index first. Each value
        /// goes through its property setter.
        /// </summary>
        private void ResetToDefaultsByIndex(int index)
        {
            CollectionBrush = XBUtils.GetBrushForShiftIndex(index);
            CollectionDrawing = XBUtils.GetDrawingShiftIndex(index);
            LEDColor = new zColor(GetDefaultLEDColor(index));
            LEDColorMode = LEDColorMode.None;
            IsLoop = true;
        }

        /// <summary>
        /// The colour the constructor gives the index: the device's own palette entry, or the
        /// device's base colour when it is monochrome.
        /// </summary>
        private Color GetDefaultLEDColor(int index) =>
            Device.IsMonochromeColor()
                ? Device.GetMonoChromeBaseColor()
                : ILEDSettingsPerCollectionContainerExtensions.GetDefaultColor(index, Device);

        public void ResetToDefaults()
        {
            // Indexes outside the colour collection, such as -1 or Count, throw instead of
            // resetting.
            if (ShiftIndex < 0 || ShiftIndex >= LedConstants.ColorCollection.Count)
                throw new ArgumentOutOfRangeException();
            ResetToDefaultsByIndex(ShiftIndex);
        }

        public void ResetShiftDrawing()
        {
            if (ShiftIndex < 0 || ShiftIndex >= LedConstants.ColorCollection.Count)
                throw new ArgumentOutOfRangeException();

            // Replaces the cached values, unlike the getters, which keep them.
            CollectionBrush = XBUtils.GetBrushForShiftIndex(ShiftIndex);
            CollectionDrawing = XBUtils.GetDrawingShiftIndex(ShiftIndex);
        }

        public void CopyTo(LEDSettingsPerCollection item)
        {
            item.ShiftIndex = ShiftIndex;
            // The cached brush and drawing are not copied, so the target keeps its own.
            base.CopyTo(item);
        }
    }
}
