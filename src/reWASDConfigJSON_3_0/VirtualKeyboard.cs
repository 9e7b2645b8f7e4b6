/*
 * Wraps a single KeyboardConfig in its Config property.
 */
namespace reWASDConfigJSON_3_0
{
    public class VirtualKeyboard
    {
        public KeyboardConfig Config { get; set; }
    }
}
