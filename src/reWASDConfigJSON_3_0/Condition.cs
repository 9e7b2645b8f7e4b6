/*
 * What a mapping needs: an optional shift, a mask, or hardware.
 */
namespace reWASDConfigJSON_3_0
{
    public class Condition
    {
        public long? ShiftId { get; set; }

        public ConditionMask Mask { get; set; }

        public ConditionHardware Hardware { get; set; }
    }
}
