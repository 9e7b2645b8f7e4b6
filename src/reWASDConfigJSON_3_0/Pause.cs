/*
 * A pause step in a macro, holding a single Value.
 */
namespace reWASDConfigJSON_3_0
{
    public class Pause
    {
        public long Value { get; set; }
    }
}
