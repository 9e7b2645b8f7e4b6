/*
 * One curve point: an Id with an optional Travel and Value.
 */
namespace reWASDConfigJSON_3_0
{
    public class AnalogButtonId
    {
        public long Id { get; set; }

        public long? Travel { get; set; }

        public long? Value { get; set; }
    }
}
