/*
 * Stick settings of a device: zones, deadzone, spring mode, noise filter, return time, smoothing,
 * scale factors and curves. Nullable values are omitted when written, so readers must treat a
 * missing value as unset.
 */
namespace reWASDConfigJSON_3_0
{
    public class StickClass
    {
        public List<ZoneElement> Zones { get; set; }

        public long? Deadzone { get; set; }

        public bool? SpringMode { get; set; }

        public long? NoiseFilter { get; set; }

        public long? ReturnTime { get; set; }

        public long? Smoothing { get; set; }

        public long? ScaleFactorX { get; set; }

        public long? ScaleFactorY { get; set; }

        public Curves Curves { get; set; }
    }
}
