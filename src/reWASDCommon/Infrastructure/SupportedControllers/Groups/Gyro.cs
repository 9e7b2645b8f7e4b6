/*
 * Supplies the gyro part of a gamepad's button table, 27 entries in all. It has six motion
 * directions with localized names, three whole-level zones, twelve tilt zones and six lean zones.
 * A controller's Buttons unions this table with its own entries and with the stick groups, so no
 * key here may appear in those. The zone names are fixed English strings; only the directions go
 * through DTLocalization.
 */
using System.Collections.Generic;
using JalraLia.NET.Common.Localization;
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Infrastructure.SupportedControllers.Buttons;

namespace reWASDCommon.Infrastructure.SupportedControllers.Groups
{
    /// <summary>
    /// Gyro tilt and lean directions with their LOW, MED and HIGH zones, laid out like LeftStick.
    /// The directions carry the same labels as the gyro entries of the scan code table (pitch is up
    /// and down, roll is left and right, yaw is the lean).
    /// </summary>
    class Gyro : BaseGamepadGroup
    {
        /// <summary>
        /// The getter builds a new dictionary on each read. Every caller therefore gets its own
        /// copy, and the localization lookups run again each time.
        /// </summary>
        public override Dictionary<GamepadButton, SupportedGamepadButton> Buttons
        {
            get
            {
                // Add throws on a key that is already present. A duplicated GamepadButton here
                // therefore fails the first read instead of overwriting an entry.
                Dictionary<GamepadButton, SupportedGamepadButton> dictionary = new Dictionary<GamepadButton, SupportedGamepadButton>();

                dictionary.Add(GamepadButton.BTN_GYRO_TILT_UP, new SupportedGamepadButton(DTLocalization.GetString(12784), "IcoGyroTiltUp"));
                dictionary.Add(GamepadButton.BTN_GYRO_TILT_DOWN, new SupportedGamepadButton(DTLocalization.GetString(12785), "IcoGyroTiltDown"));
                dictionary.Add(GamepadButton.BTN_GYRO_TILT_RIGHT, new SupportedGamepadButton(DTLocalization.GetString(12786), "IcoGyroTiltRight"));
                dictionary.Add(GamepadButton.BTN_GYRO_TILT_LEFT, new SupportedGamepadButton(DTLocalization.GetString(12787), "IcoGyroTiltLeft"));
                dictionary.Add(GamepadButton.BTN_GYRO_TILT_LEAN_RIGHT, new SupportedGamepadButton(DTLocalization.GetString(12788), "IcoGyroLeanRight"));
                dictionary.Add(GamepadButton.BTN_GYRO_TILT_LEAN_LEFT, new SupportedGamepadButton(DTLocalization.GetString(12789), "IcoGyroLeanLeft"));
                // Zone entries take a third argument. The second argument names the icon of the
                // level and is shared by all zones of that level. The third is set per direction
                // and ends in AllGyro for the three whole-level entries.
                dictionary.Add(GamepadButton.BTN_GYRO_TILT_LOW, new SupportedGamepadButton("Gyro low zone", "UriZoneLow", "UriZoneLowAllGyro"));
                dictionary.Add(GamepadButton.BTN_GYRO_TILT_MED, new SupportedGamepadButton("Gyro medium zone", "UriZoneMed", "UriZoneMedAllGyro"));
                dictionary.Add(GamepadButton.BTN_GYRO_TILT_HIGH, new SupportedGamepadButton("Gyro high zone", "UriZoneHigh", "UriZoneHighAllGyro"));
                // Each level has one zone per tilt direction. For example, the four LOW entries
                // all carry the label Gyro low zone and the icon UriZoneLow, and they differ only
                // in the third argument.
                dictionary.Add(GamepadButton.BTN_GYRO_TILT_LOW_UP, new SupportedGamepadButton("Gyro low zone", "UriZoneLow", "UriZoneLowUpGyro"));
                dictionary.Add(GamepadButton.BTN_GYRO_TILT_LOW_DOWN, new SupportedGamepadButton("Gyro low zone", "UriZoneLow", "UriZoneLowDownGyro"));
                dictionary.Add(GamepadButton.BTN_GYRO_TILT_LOW_LEFT, new SupportedGamepadButton("Gyro low zone", "UriZoneLow", "UriZoneLowLeftGyro"));
                dictionary.Add(GamepadButton.BTN_GYRO_TILT_LOW_RIGHT, new SupportedGamepadButton("Gyro low zone", "UriZoneLow", "UriZoneLowRightGyro"));
                dictionary.Add(GamepadButton.BTN_GYRO_TILT_MED_UP, new SupportedGamepadButton("Gyro medium zone", "UriZoneMed", "UriZoneMedUpGyro"));
                dictionary.Add(GamepadButton.BTN_GYRO_TILT_MED_DOWN, new SupportedGamepadButton("Gyro medium zone", "UriZoneMed", "UriZoneMedDownGyro"));
                dictionary.Add(GamepadButton.BTN_GYRO_TILT_MED_LEFT, new SupportedGamepadButton("Gyro medium zone", "UriZoneMed", "UriZoneMedLeftGyro"));
                dictionary.Add(GamepadButton.BTN_GYRO_TILT_MED_RIGHT, new SupportedGamepadButton("Gyro medium zone", "UriZoneMed", "UriZoneMedRightGyro"));
                dictionary.Add(GamepadButton.BTN_GYRO_TILT_HIGH_UP, new SupportedGamepadButton("Gyro high zone", "UriZoneHigh", "UriZoneHighUpGyro"));
                dictionary.Add(GamepadButton.BTN_GYRO_TILT_HIGH_DOWN, new SupportedGamepadButton("Gyro high zone", "UriZoneHigh", "UriZoneHighDownGyro"));
                dictionary.Add(GamepadButton.BTN_GYRO_TILT_HIGH_LEFT, new SupportedGamepadButton("Gyro high zone", "UriZoneHigh", "UriZoneHighLeftGyro"));
                dictionary.Add(GamepadButton.BTN_GYRO_TILT_HIGH_RIGHT, new SupportedGamepadButton("Gyro high zone", "UriZoneHigh", "UriZoneHighRightGyro"));
                // Lean has only left and right, matching its two directions, so it adds six zones
                // rather than twelve.
                dictionary.Add(GamepadButton.BTN_GYRO_TILT_LEAN_LOW_LEFT, new SupportedGamepadButton("Gyro low zone", "UriZoneLow", "UriZoneLowLeanLeftGyro"));
                dictionary.Add(GamepadButton.BTN_GYRO_TILT_LEAN_LOW_RIGHT, new SupportedGamepadButton("Gyro low zone", "UriZoneLow", "UriZoneLowLeanRightGyro"));
                dictionary.Add(GamepadButton.BTN_GYRO_TILT_LEAN_MED_LEFT, new SupportedGamepadButton("Gyro medium zone", "UriZoneMed", "UriZoneMedLeanLeftGyro"));
                dictionary.Add(GamepadButton.BTN_GYRO_TILT_LEAN_MED_RIGHT, new SupportedGamepadButton("Gyro medium zone", "UriZoneMed", "UriZoneMedLeanRightGyro"));
                dictionary.Add(GamepadButton.BTN_GYRO_TILT_LEAN_HIGH_LEFT, new SupportedGamepadButton("Gyro high zone", "UriZoneHigh", "UriZoneHighLeanLeftGyro"));
                dictionary.Add(GamepadButton.BTN_GYRO_TILT_LEAN_HIGH_RIGHT, new SupportedGamepadButton("Gyro high zone", "UriZoneHigh", "UriZoneHighLeanRightGyro"));

                // Returns 27 entries: 6 directions + 3 whole-level zones + 12 tilt zones + 6 lean
                // zones.
                return dictionary;
            }
        }
    }
}
