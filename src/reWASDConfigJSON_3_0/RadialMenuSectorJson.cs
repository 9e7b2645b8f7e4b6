/*
 * One sector of a radial menu. It belongs to ParentCircleId, may lead to ChildCircleId, and holds
 * a close-on-apply flag, a color and an icon.
 */
namespace reWASDConfigJSON_3_0
{
    public class RadialMenuSectorJson
    {
        public long Id { get; set; }

        public long ParentCircleId { get; set; }

        public long? ChildCircleId { get; set; }

        public bool? IsCloseOnApply { get; set; }

        public string Description { get; set; }

        public List<long> Color { get; set; }

        public RadialMenuIcon RadialMenuIcon { get; set; }
    }
}
