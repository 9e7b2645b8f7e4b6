/*
 * Holds one vibration entry by LeftRightEnum name; Amplitude and the four Instead flags are
 * nullable, so absent keys stay null.
 */
namespace reWASDConfigJSON_3_0
{
    public class VibrationSetting
    {
        public LeftRightEnum Name { get; set; }

        public long? Amplitude { get; set; }

        public bool? TurnedOff { get; set; }

        public bool? InsteadMotorLeft { get; set; }

        public bool? InsteadMotorRight { get; set; }

        public bool? InsteadTriggerLeft { get; set; }

        public bool? InsteadTriggerRight { get; set; }
    }
}
