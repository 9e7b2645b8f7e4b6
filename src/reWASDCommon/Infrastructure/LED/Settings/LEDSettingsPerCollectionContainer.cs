/*
 * Keeps a list of per-collection LED settings, one per shift index, and raises
 * OnLEDSettingsChanged when any of them changes. Extension methods create, pad, append and wire
 * that list. Entries from SetDefaultLEDSettingsPerCollections and
 * AddDefaultLEDSettingsPerCollectionsIfNeeded get no change handler. Only AddLEDSettings and
 * AttachOnSettingsChanged forward an entry's OnSettingsChanged to the container, so the creators
 * must be followed by AttachOnSettingsChanged for changes to propagate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using JalraLia.NET.Common.Utils;
using Newtonsoft.Json;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Infrastructure.LED;

namespace reWASDCommon.Infrastructure.LED.Settings
{
    public class LEDSettingsPerCollectionContainer : ILEDSettingsPerCollectionContainer, ISettingsChanger
    {
        public event EventHandler OnLEDSettingsChanged;
        public void RaiseOnLEDSettingsChanged()
        {
            OnLEDSettingsChanged?.Invoke(this, EventArgs.Empty);
        }

        public List<LEDSettingsPerCollection> LEDSettings { get; set; }
    }

    public static class ILEDSettingsPerCollectionContainerExtensions
    {
        /// <summary>
        /// Uses shiftIndex as the list position. This matches because every creator here gives an
        /// entry the index equal to its position; an index outside the list throws from the List
        /// indexer.
        /// </summary>
        public static LEDSettingsPerCollection GetShiftSettings(this ILEDSettingsPerCollectionContainer instance, int shiftIndex)
        {
            return instance.LEDSettings[shiftIndex];
        }

        /// <summary>
        /// With forceRecreate true (the default), any existing list is replaced. With false, a list
        /// is built only when none exists. The new list has 12 entries, indexes 0 to 11, each
        /// coloured from the device's default palette.
        /// </summary>
        public static void SetDefaultLEDSettingsPerCollections(this ILEDSettingsPerCollectionContainer instance, bool forceRecreate = true, LEDSupportedDevice device = LEDSupportedDevice.DeviceIndependant, bool isMicrophone = false)
        {
            if (forceRecreate || instance.LEDSettings == null)
            {
                instance.LEDSettings = new List<LEDSettingsPerCollection>();

                for (int i = 0; i < 12; i++)
                {
                    instance.LEDSettings.Add(new LEDSettingsPerCollection(i, GetDefaultColor(i, device), device, isMicrophone));
                }
            }
        }

        /// <summary>
        /// Pads an existing list up to 12 entries and leaves a null list null. For example, a list
        /// of 9 gets entries 9, 10 and 11, and a list of 12 or more is unchanged.
        /// </summary>
        public static void AddDefaultLEDSettingsPerCollectionsIfNeeded(this ILEDSettingsPerCollectionContainer instance, LEDSupportedDevice device = LEDSupportedDevice.DeviceIndependant, bool isMicrophone = false)
        {
            if (instance.LEDSettings != null)
            {
                for (int i = instance.LEDSettings.Count; i < 12; i++)
                {
                    instance.LEDSettings.Add(new LEDSettingsPerCollection(i, GetDefaultColor(i, device), device, isMicrophone));
                }
            }
        }

        public static void AddLEDSettings(this ILEDSettingsPerCollectionContainer instance, LEDSupportedDevice device = LEDSupportedDevice.DeviceIndependant, bool isMicrophone = false)
        {
            // Uses the current count as both index and palette position, so the new entry's index
            // equals the position it is added at. A null list throws here.
            var settings = new LEDSettingsPerCollection(instance.LEDSettings.Count, GetDefaultColor(instance.LEDSettings.Count, device), device, isMicrophone);
            settings.OnSettingsChanged += (object sender, EventArgs args) =>
            {
                instance.RaiseOnLEDSettingsChanged();
            };
            instance.LEDSettings.Add(settings);
        }

        /// <summary>
        /// The device selects the palette (Elite 2, Flydigi, or the general one for all others),
        /// and shift indexes straight into it.
        /// </summary>
        public static Color GetDefaultColor(int shift, LEDSupportedDevice device)
        {
            switch(device)
            {
                case LEDSupportedDevice.XBoxElite2:
                    return LedConstants.EliteColorCollection[shift];
                case LEDSupportedDevice.Flydigi:
                    return LedConstants.FlydigiColorCollection[shift];
                default:
                    return LedConstants.ColorCollection[shift];
            }
        }

        public static void AttachOnSettingsChanged(this ILEDSettingsPerCollectionContainer instance)
        {
            instance.LEDSettings.ForEach(item =>
            {
                item.OnSettingsChanged += (object sender, EventArgs args) =>
                {
                    instance.RaiseOnLEDSettingsChanged();
                };
            });
        }
    }
}
