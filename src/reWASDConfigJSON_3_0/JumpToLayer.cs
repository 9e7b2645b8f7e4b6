/*
 * Target layer of a jump, with an optional Delay and Postpone flag.
 */
namespace reWASDConfigJSON_3_0
{
    public class JumpToLayer
    {
        public long Layer { get; set; }

        public long? Delay { get; set; }

        public bool? Postpone { get; set; }
    }
}
