/*
 * A rumble step: an optional duration, a macro flag and an amplitude.
 */
namespace reWASDConfigJSON_3_0
{
    public class Rumble
    {
        public long? Duration { get; set; }

        public bool? Macro { get; set; }

        public Amplitude Amplitude { get; set; }
    }
}
