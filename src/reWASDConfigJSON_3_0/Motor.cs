/*
 * Optional Left and Right values for the motors of a rumble.
 */
namespace reWASDConfigJSON_3_0
{
    public class Motor
    {
        public long? Left { get; set; }

        public long? Right { get; set; }
    }
}
