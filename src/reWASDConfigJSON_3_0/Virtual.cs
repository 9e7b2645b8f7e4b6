/*
 * Groups a list of GamepadElement entries with one VirtualMouse entry.
 */
namespace reWASDConfigJSON_3_0
{
    public class Virtual
    {
        public List<GamepadElement> Gamepads { get; set; }

        public VirtualMouse Mouse { get; set; }
    }
}
