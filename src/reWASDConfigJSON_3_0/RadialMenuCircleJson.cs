/*
 * One circle of a radial menu. Sectors lists sector ids, and ParentSectorId names a sector, so
 * circles can nest under sectors. The other fields set the tint, monitor, scale, opening delay and
 * release timeout.
 */
namespace reWASDConfigJSON_3_0
{
    public class RadialMenuCircleJson
    {
        public long Id { get; set; }

        public long? ParentSectorId { get; set; }

        public List<long> Sectors { get; set; }

        public bool? IsTintedBackground { get; set; }

        public long? TintBackground { get; set; }

        public string Monitor { get; set; }

        public long? Scale { get; set; }

        public bool? IsDelayBeforeOpening { get; set; }

        public long? DelayBeforeOpening { get; set; }

        public bool? DelayControlsReleaseInfinity { get; set; }

        public long? DelayControlsReleaseTimeout { get; set; }
    }
}
