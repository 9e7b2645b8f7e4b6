/*
 * Describes one trigger by its LeftRightEnum name, with a zone list and nullable numbers and
 * flags; the Adaptive values are stored as given, and no range is checked here.
 */
namespace reWASDConfigJSON_3_0
{
    public class TriggerElement
    {
        public LeftRightEnum Name { get; set; }

        public List<ZoneElement> Zones { get; set; }

        public long? HighZoneMax { get; set; }

        public bool? AffectHardware { get; set; }

        public string AdaptiveDescription { get; set; }

        public long? AdaptiveMode { get; set; }

        public long? AdaptiveStartResistance { get; set; }

        public long? AdaptiveEndResistance { get; set; }

        public long? AdaptiveForce { get; set; }

        public long? AdaptiveStrength { get; set; }

        public long? AdaptiveFrequency { get; set; }
    }
}
