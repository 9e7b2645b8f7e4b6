/*
 * Holds one touchpad's settings for the JSON config; every property but Id is nullable, so a key
 * missing from the input stays null instead of turning into zero or false.
 */
namespace reWASDConfigJSON_3_0
{
    public class TouchpadElement
    {
        public long Id { get; set; }

        public TouchpadMode? Mode { get; set; }

        public List<ZoneElement> Zones { get; set; }

        public bool? ZoneClickRequired { get; set; }

        public bool? DiagonalZones { get; set; }

        public long? Deadzone { get; set; }

        public bool? SpringMode { get; set; }

        public long? ScaleFactorX { get; set; }

        public long? ScaleFactorY { get; set; }

        public Sensitivity Sensitivity { get; set; }

        public long? Rotation { get; set; }

        public Curves Curves { get; set; }

        public MouseClass Mouse { get; set; }

        public long? TrackballFriction { get; set; }
    }
}
