/*
 * Wraps a single MouseConfig in its Config property.
 */
namespace reWASDConfigJSON_3_0
{
    public class VirtualMouse
    {
        public MouseConfig Config { get; set; }
    }
}
