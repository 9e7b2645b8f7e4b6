/*
 * Settings for one stick, chosen by Name: zones, sensitivity, curves, diagonal zones, rotation,
 * tilt and mouse settings. Name is a non-nullable enum, so it is always written.
 */
namespace reWASDConfigJSON_3_0
{
    public class StickElement
    {
        public StickEnum Name { get; set; }

        public bool? NativeMode { get; set; }

        public List<ZoneElement> Zones { get; set; }

        public Sensitivity Sensitivity { get; set; }

        public Curves Curves { get; set; }

        public bool? DiagonalZones { get; set; }

        public long? Rotation { get; set; }

        public bool? Tilt { get; set; }

        public MouseClass Mouse { get; set; }
    }
}
