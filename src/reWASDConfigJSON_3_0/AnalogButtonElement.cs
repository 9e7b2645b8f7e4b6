/*
 * Zones set for one analog button, picked out by ButtonId.
 */
namespace reWASDConfigJSON_3_0
{
    public class AnalogButtonElement
    {
        public long ButtonId { get; set; }

        public string Description { get; set; }

        public List<ZoneElement> Zones { get; set; }
    }
}
