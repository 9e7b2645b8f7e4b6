/*
 * Hardware side of a mapping: a button or a stick axis, optionally unmapped or inverted, plus a
 * description.
 */
namespace reWASDConfigJSON_3_0
{
    public class MappingHardware
    {
        public long? ButtonId { get; set; }

        public string Description { get; set; }

        public bool? Unmap { get; set; }

        public StickEnum? Stick { get; set; }

        public Axis? Axis { get; set; }

        public bool? Inverted { get; set; }
    }
}
