/*
 * Curve points split into a Horizontal list and a Vertical list.
 */
namespace reWASDConfigJSON_3_0
{
    public class Points
    {
        public List<AnalogButtonId> Horizontal { get; set; }

        public List<AnalogButtonId> Vertical { get; set; }
    }
}
