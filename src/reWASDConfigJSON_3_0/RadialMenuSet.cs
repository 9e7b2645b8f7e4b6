/*
 * A radial-menu sector inside a mask, named by CircleId and SectorId.
 */
namespace reWASDConfigJSON_3_0
{
    public class RadialMenuSet
    {
        public long CircleId { get; set; }

        public long SectorId { get; set; }

        public string Description { get; set; }
    }
}
