/*
 * Mouse settings of a stick: sensitivity on both axes, flick sensitivity, duration, threshold and
 * smoothing, and general smoothing. All are nullable and omitted when unset.
 */
namespace reWASDConfigJSON_3_0
{
    public class MouseClass
    {
        public long? Sensitivity { get; set; }

        public long? SensitivityY { get; set; }

        public long? FlickSensitivity { get; set; }

        public long? FlickDuration { get; set; }

        public long? FlickThreshold { get; set; }

        public long? FlickSmoothing { get; set; }

        public long? Smoothing { get; set; }
    }
}
