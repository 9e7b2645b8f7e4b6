/*
 * Tuning limits and defaults for the virtual keyboard, timers, smoothing, rumble, zones,
 * deflection curves, flick stick and macros, held as public fields that Json.NET serializes.
 * Json.NET creates the object through the implicit parameterless constructor, so any field missing
 * from incoming JSON keeps the value written here. Fields without an initializer start at zero or
 * false. Many values form groups of a default, a minimum and a maximum, or a unit times a count of
 * units that gives a millisecond limit.
 */
using Newtonsoft.Json;

using reWASDCommon.Infrastructure.Enums;

namespace reWASDCommon.Network.HTTP.DataTransferObjects
{
    [JsonObject]
    public class reWASDConstants
    {
        /// <summary>
        /// With no initializer, the rate is the enum value 0, and
        /// VirtualKeyboardRepeatDisabledValueInMs below is 0 ms.
        /// </summary>
        public KeyboardRepeatType VirtualKeyboardRepeatRate;
        public ushort VirtualKeyboardRepeatFastValueInMs = 10;
        public ushort VirtualKeyboardRepeatSlowValueInMs = 50;
        public ushort VirtualKeyboardRepeatRandomValueInMs = 30;
        /// <summary>
        /// A double fraction, unlike the millisecond fields around it.
        /// </summary>
        public double VirtualKeyboardRepeatRandomRange = 0.2;
        public ushort VirtualKeyboardRepeatDisabledValueInMs;
        public bool IsVirtualKeyboardAnalogEnabled;
        public ushort VirtualKeyboardAnalogFastValueInMs = 30;
        public byte VirtualTimerPeriod = 4;
        public byte VirtualTimerRelativePeriod = 2;
        public byte GyroTiltVirtualTimerPeriod = 4;
        public byte GyroTiltVirtualTimerRelativePeriod = 1;
        public byte TouchpadVirtualTimerPeriod = 4;
        /// <summary>
        /// Smoothing runs from 1 to 32. The DS4 touchpad default sits at the minimum, the Steam
        /// trackpad default at the maximum, and gyro at 10.
        /// </summary>
        public byte VirtualMouseSmoothingMin = 1;
        public byte VirtualMouseSmoothingMax = 32;
        public byte DS4TouchpadVirtualMouseSmoothing = 1;
        public byte SteamTrackpadVirtualMouseSmoothing = 32;
        public byte GyroVirtualMouseSmoothing = 10;
        public byte MouseFlickSmoothingOnStick = 10;
        public byte MouseFlickSmoothingOnTrackpad = 24;
        public byte RumblePriority = 1;
        /// <summary>
        /// 0x00ff is 255, and the stick, trigger and gyro relative deadzones all share it.
        /// </summary>
        public ushort VirtualStickRelativeDeadzoneValue = 0x00ff;
        public ushort VirtualTriggerRelativeDeadzoneValue = 0x00ff;
        public ushort GyroRelativeDeadzoneValue = 0x00ff;
        public byte MaxKeyboardScanCodes = 0xEE;
        public byte MaxKeyBytes = 0x04;
        public byte DoNotInherit = 0x55;
        /// <summary>
        /// 0x8000 is 32768. The stick sensitivity, gyro, stick, trigger and mouse zone maxima use
        /// the same value, while bumper zones stop at 0xFF, which is 255.
        /// </summary>
        public ushort TriggerMaxValue = 0x8000;
        /// <summary>
        /// Rumble duration is counted in 10 ms units: 255 units times 10 gives the 2550 ms maximum,
        /// and the 150 ms default is 15 units.
        /// </summary>
        public byte RumbleDurationUnit = 10;
        public uint RumbleDefaultDurationInMS = 150;
        public byte RumbleDurationMaxValueInUnits = 255;
        public ushort RumbleDurationMaxValueInMS = 2550;
        public ushort RumbleDurationMinValueInMS = 100;
        public ushort FindGamepadRumbleDurationInMS = 300;
        public byte FindGamepadRumbleAmplitude = 50;
        /// <summary>
        /// The motor speed defaults of 80 lie under the maximum of 100. Trigger speeds default to
        /// 60, within 10 to 100.
        /// </summary>
        public byte RumbleLeftMotorSpeed = 80;
        public byte RumbleRightMotorSpeed = 80;
        public byte RumbleMotorSpeedMaxValue = 100;
        public byte RumbleLeftTriggerSpeed = 60;
        public byte RumbleRightTriggerSpeed = 60;
        public byte RumbleTriggerSpeedMinValue = 10;
        public byte RumbleTriggerSpeedMaxValue = 100;
        public short StickRotationMinimum = -90;
        public short StickRotationMaximum = 90;
        public ushort DefaultStickSensitivity = 13573;
        public ushort StickSensitivityMaxValue = 0x8000;
        public ushort GyroZonesMaxValue = 0x8000;
        public ushort StickZonesMaxValue = 0x8000;
        public ushort BumperZonesMaxValue = 0xFF;
        public ushort TriggerZonesMaxValue = 0x8000;
        public ushort TriggerZonesMaxValueOld = 1023;
        public ushort MouseZonesMaxValue = 0x8000;
        public ushort VibrationMaxValue = 100;

        /// <summary>
        /// The low, medium and high zones rise in equal steps: 7849 + 8306 = 16155 and 16155 + 8306
        /// = 24461. The right stick uses steps of 8026 starting from 8689. Each Y field repeats its
        /// X value.
        /// </summary>
        public ushort LeftStickLowZone = 7849;
        public ushort LeftStickMedZone = 16155;
        public ushort LeftStickHighZone = 24461;
        public ushort LeftStickLowZoneY = 7849;
        public ushort LeftStickMedZoneY = 16155;
        public ushort LeftStickHighZoneY = 24461;
        public ushort RightStickLowZone = 8689;
        public ushort RightStickMedZone = 16715;
        public ushort RightStickHighZone = 24741;
        public ushort RightStickLowZoneY = 8689;
        public ushort RightStickMedZoneY = 16715;
        public ushort RightStickHighZoneY = 24741;

        /// <summary>
        /// The trackpad and mouse deadzone minima equal their low zones, which are both 100.
        /// </summary>
        public ushort TrackpadDeadzoneMinimum = 100;
        public ushort TrackpadLowZone = 100;
        /// <summary>
        /// With no initializer, the gyro deadzone minimum is 0.
        /// </summary>
        public ushort GyroDeadzoneMinimum;
        public ushort GyroLowZone = 50;
        public ushort GyroMedZone = 4000;
        public ushort GyroHighZone = 9000;
        public ushort GyroLowZoneY = 50;
        public ushort GyroMedZoneY = 4000;
        public ushort GyroHighZoneY = 9000;
        public ushort TiltLowZone = 500;
        /// <summary>
        /// The tilt medium and high zones reuse the left stick values 16155 and 24461; only the low
        /// zone, 500, differs.
        /// </summary>
        public ushort TiltMedZone = 16155;
        public ushort TiltHighZone = 24461;
        public ushort TiltLowZoneY = 500;
        public ushort TiltMedZoneY = 16155;
        public ushort TiltHighZoneY = 24461;
        public ushort AccelLowZone = 4096;
        public ushort AccelMedZone = 12000;
        public ushort AccelHighZone = 24000;
        public ushort MouseDeadzoneMinimum = 100;
        public ushort MouseLowZone = 100;
        /// <summary>
        /// The mouse low and medium zones are equal at 100; only the high zone, 16000, differs.
        /// </summary>
        public ushort MouseMedZone = 100;
        public ushort MouseHighZone = 16000;
        public ushort MouseLowZoneY = 100;
        public ushort MouseMedZoneY = 100;
        public ushort MouseHighZoneY = 16000;
        /// <summary>
        /// The old low zone 30 times TriggerZoneMultiplier 32 equals 960, which is the current
        /// TriggerLowZone.
        /// </summary>
        public ushort TriggerLowZoneOld = 30;
        public ushort TriggerMedZoneOld = 361;
        public ushort TriggerHighZoneOld = 692;
        public ushort TriggerZoneMultiplier = 32;
        public ushort TriggerLowZone = 960;
        public ushort TriggerMedZone = 11562;
        public ushort TriggerHighZone = 22164;
        public ushort MinLowZone = 10;
        /// <summary>
        /// Defaults against their maxima: sensitivity is 4 of 100, deflection and acceleration are
        /// 8 of 16, and wheel deflection is 13 of 16.
        /// </summary>
        public ushort MouseSensitivity = 4;
        public ushort MouseSensitivityMaxValue = 100;
        public ushort MouseDeflection = 8;
        public ushort MouseDeflectionMaxValue = 16;
        public ushort MouseAcceleration = 8;
        public ushort MouseAccelerationMaxValue = 16;
        public ushort WheelDeflection = 13;
        public ushort WheelDeflectionMaxValue = 16;
        /// <summary>
        /// Flick stick defaults sit within their bounds. Sensitivity is 500 of 2000, and the
        /// threshold is 20000, between 1000 and 32768. Duration is 100, between 0 and 1500, since
        /// its minimum has no initializer.
        /// </summary>
        public ushort FlickStickSensitivity = 500;
        public ushort FlickStickSensitivityMaxValue = 2000;
        public ushort FlickStickThreshold = 20000;
        public ushort FlickStickThresholdMinValue = 1000;
        public ushort FlickStickThresholdMaxValue = 0x8000;
        public uint FlickStickDuration = 100;
        public uint FlickStickDurationMaxValue = 1500;
        public uint FlickStickDurationMinValue;
        /// <summary>
        /// Each deflection preset has two points, and each point pairs a travel distance with a new
        /// value. In the stick Default preset, point 2 keeps 24575 unchanged; Delay lowers 28000 to
        /// 19000, and Aggressive raises 18000 to 26000.
        /// </summary>
        public ushort StickDeflectionDefaultPoint1TravelDistance = 8190;
        public ushort StickDeflectionDefaultPoint1NewValue = 8195;
        public ushort StickDeflectionDefaultPoint2TravelDistance = 24575;
        public ushort StickDeflectionDefaultPoint2NewValue = 24575;
        public ushort StickDeflectionDelayPoint1TravelDistance = 8191;
        public ushort StickDeflectionDelayPoint1NewValue = 8195;
        public ushort StickDeflectionDelayPoint2TravelDistance = 28000;
        public ushort StickDeflectionDelayPoint2NewValue = 19000;
        public ushort StickDeflectionAggressivePoint1TravelDistance = 8192;
        public ushort StickDeflectionAggressivePoint1NewValue = 8195;
        public ushort StickDeflectionAggressivePoint2TravelDistance = 18000;
        public ushort StickDeflectionAggressivePoint2NewValue = 26000;
        public ushort StickDeflectionInstantPoint1TravelDistance = 8193;
        public ushort StickDeflectionInstantPoint1NewValue = 8195;
        public ushort StickDeflectionInstantPoint2TravelDistance = 8200;
        public ushort StickDeflectionInstantPoint2NewValue = 13435;
        public ushort StickDeflectionSmoothPoint1TravelDistance = 17814;
        public ushort StickDeflectionSmoothPoint1NewValue = 17815;
        public ushort StickDeflectionSmoothPoint2TravelDistance = 27852;
        public ushort StickDeflectionSmoothPoint2NewValue = 20000;
        /// <summary>
        /// Gyro Default doubles each travel distance: 8000 becomes 16000 and 16384 becomes 32768.
        /// MinimizedAcceleration gives both of its points the same new value, 17000.
        /// </summary>
        public ushort GyroDeflectionDefaultPoint1TravelDistance = 8000;
        public ushort GyroDeflectionDefaultPoint1NewValue = 16000;
        public ushort GyroDeflectionDefaultPoint2TravelDistance = 16384;
        public ushort GyroDeflectionDefaultPoint2NewValue = 32768;
        public ushort GyroDeflectionAggressivePoint1TravelDistance = 2730;
        public ushort GyroDeflectionAggressivePoint1NewValue = 8195;
        public ushort GyroDeflectionAggressivePoint2TravelDistance = 6000;
        public ushort GyroDeflectionAggressivePoint2NewValue = 26000;
        public ushort GyroDeflectionMinimizedAccelerationPoint1TravelDistance = 8000;
        public ushort GyroDeflectionMinimizedAccelerationPoint1NewValue = 17000;
        public ushort GyroDeflectionMinimizedAccelerationPoint2TravelDistance = 32768;
        public ushort GyroDeflectionMinimizedAccelerationPoint2NewValue = 17000;
        public ushort TouchpadDeflectionDefaultPoint1TravelDistance = 8190;
        public ushort TouchpadDeflectionDefaultPoint1NewValue = 9584;
        public ushort TouchpadDeflectionDefaultPoint2TravelDistance = 28000;
        public ushort TouchpadDeflectionDefaultPoint2NewValue = 32768;

        /// <summary>
        /// Macro delays use 10 ms units: the 200 ms turbo default is 20 units, and 50 key-delay
        /// units times 10 give the 500 ms key-delay maximum.
        /// </summary>
        public byte MacroTurboDelayUnit = 10;
        public uint MacroTurboDelayDefaultInMs = 200;
        public uint MacroTurboDelayMaxValueInMS = 60000;     //60 sec
        public byte MacroKeyDelayUnit = 10;
        public ushort MacroKeyDelayDefaultInMs = 10;
        public byte MacroKeyDelayMaxValueInUnits = 50;
        public ushort MacroKeyDelayMaxValueInMS = 500;
        public ushort MacroKeyDelayMinValueInMS;
        public int MacroRepeatCountMaxValue = 9999;
        /// <summary>
        /// Repeat intervals use 10 ms units, so 255 units times 10 equals the 2550 ms maximum.
        /// </summary>
        public byte MacroRepeatIntervalUnit = 10;
        public byte MacroRepeatIntervalMaxValue = 255;
        public ushort MacroRepeatIntervalMaxValueMS = 2550;
        public byte MacroPauseMinValueInMS = 1;
        public byte MacroPauseDurationUnit = 10;
        public ushort MacroPauseDefaultInMs = 500;
        /// <summary>
        /// 2147483000 is 647 below int.MaxValue, which is 2147483647.
        /// </summary>
        public int MacroPauseMaxValueInMS = 2147483000;
    }
}
