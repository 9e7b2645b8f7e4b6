/*
 * A device group: an Id and a Name held as a plain string.
 */
namespace reWASDConfigJSON_3_0
{
    public class HardwareGroup
    {
        public long Id { get; set; }

        public string Name { get; set; }
    }
}
