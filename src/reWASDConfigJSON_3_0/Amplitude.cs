/*
 * Rumble amplitude, split into a trigger part and a motor part.
 */
namespace reWASDConfigJSON_3_0
{
    public class Amplitude
    {
        public Trigger Trigger { get; set; }

        public Motor Motor { get; set; }
    }
}
