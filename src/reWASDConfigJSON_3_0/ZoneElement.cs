/*
 * Holds one zone entry keyed by a ZoneName value.
 */
namespace reWASDConfigJSON_3_0
{
    public class ZoneElement
    {
        public ZoneName Name { get; set; }

        public long? X { get; set; }

        public long? Y { get; set; }
    }
}
