/*
 * The virtual sticks of a gamepad, used for the default layer.
 */
namespace reWASDConfigJSON_3_0
{
    public class GamepadDefault
    {
        public List<VirtualStick> Sticks { get; set; }
    }
}
