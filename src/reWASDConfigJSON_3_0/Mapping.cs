/*
 * One mapping: the condition it needs, a description, and its macro steps, layer jump or hardware
 * part.
 */
namespace reWASDConfigJSON_3_0
{
    public class Mapping
    {
        public Condition Condition { get; set; }

        public string Description { get; set; }

        public List<RewasdJso> Macros { get; set; }

        public JumpToLayer JumpToLayer { get; set; }

        public MappingHardware Hardware { get; set; }
    }
}
