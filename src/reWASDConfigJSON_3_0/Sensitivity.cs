/*
 * Optional X and Y sensitivity values of a stick.
 */
namespace reWASDConfigJSON_3_0
{
    public class Sensitivity
    {
        public long? X { get; set; }

        public long? Y { get; set; }
    }
}
