/*
 * Optional scroll deltas for scrolling up and scrolling down.
 */
namespace reWASDConfigJSON_3_0
{
    public class Scrolls
    {
        public long? ScrollUpDelta { get; set; }

        public long? ScrollDownDelta { get; set; }
    }
}
