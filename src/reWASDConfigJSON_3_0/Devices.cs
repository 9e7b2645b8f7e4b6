/*
 * All devices of a config: the hardware devices, their groups and the virtual ones.
 */
namespace reWASDConfigJSON_3_0
{
    public class Devices
    {
        public List<HardwareDevice> Hardware { get; set; }

        public List<HardwareGroup> Groups { get; set; }

        public Virtual Virtual { get; set; }
    }
}
