/*
 * A hardware input in a condition. DeviceId is always written; the button, stick, axis and
 * description are optional.
 */
namespace reWASDConfigJSON_3_0
{
    public class ConditionHardware
    {
        public long DeviceId { get; set; }

        public long? ButtonId { get; set; }

        public StickEnum? Stick { get; set; }

        public Axis? Axis { get; set; }

        public string Description { get; set; }
    }
}
