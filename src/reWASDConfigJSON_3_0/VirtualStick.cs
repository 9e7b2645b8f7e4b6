/*
 * Holds one virtual stick's settings by LeftRightEnum name; InitialDeflection, InitialSpeed and
 * Acceleration each have a separate Y counterpart, every number is nullable, and Curves stays null
 * when absent.
 */
namespace reWASDConfigJSON_3_0
{
    public class VirtualStick
    {
        public LeftRightEnum Name { get; set; }

        public long? InitialDeflection { get; set; }

        public long? InitialDeflectionY { get; set; }

        public long? MaxDeflection { get; set; }

        public long? InitialSpeed { get; set; }

        public long? InitialSpeedY { get; set; }

        public long? Acceleration { get; set; }

        public long? AccelerationY { get; set; }

        public long? MultiplierX { get; set; }

        public long? MultiplierY { get; set; }

        public long? FlashDeadzone { get; set; }

        public Curves Curves { get; set; }
    }
}
