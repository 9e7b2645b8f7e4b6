/*
 * Device input settings for the default layer: sticks, triggers, analog buttons, touchpads,
 * vibration and scrolls. The per-shift class repeats only the first five.
 */
namespace reWASDConfigJSON_3_0
{
    public class HardwareDeviceDefault
    {
        public StickClass Stick { get; set; }

        public List<StickElement> Sticks { get; set; }

        public List<TriggerElement> Triggers { get; set; }

        public List<AnalogButtonElement> AnalogButtons { get; set; }

        public List<TouchpadElement> Touchpads { get; set; }

        public List<Vibration> Vibration { get; set; }

        public Scrolls Scrolls { get; set; }
    }
}
