/*
 * Optional mouse sensitivity, deflection, wheel deflection and acceleration values.
 */
namespace reWASDConfigJSON_3_0
{
    public class MouseConfig
    {
        public long? Sensitivity { get; set; }

        public long? Deflection { get; set; }

        public long? WheelDeflection { get; set; }

        public long? Acceleration { get; set; }
    }
}
