/*
 * A device's stick, trigger, analog button and touchpad settings for one shift, keyed by ShiftId,
 * without vibration or scrolls.
 */
namespace reWASDConfigJSON_3_0
{
    public class HardwareDeviceShift
    {
        public long ShiftId { get; set; }

        public StickClass Stick { get; set; }

        public List<StickElement> Sticks { get; set; }

        public List<TriggerElement> Triggers { get; set; }

        public List<AnalogButtonElement> AnalogButtons { get; set; }

        public List<TouchpadElement> Touchpads { get; set; }
    }
}
