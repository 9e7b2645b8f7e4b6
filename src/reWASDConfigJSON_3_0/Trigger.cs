/*
 * Holds two nullable whole numbers, Left and Right, each null when absent.
 */
namespace reWASDConfigJSON_3_0
{
    public class Trigger
    {
        public long? Left { get; set; }

        public long? Right { get; set; }
    }
}
