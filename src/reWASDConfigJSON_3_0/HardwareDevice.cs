/*
 * One physical device of a config: an Id, an optional kind, type and group, settings for the
 * default layer and for each shift, and keyboard and mouse settings. Nullable fields are left out
 * when written.
 */
namespace reWASDConfigJSON_3_0
{
    public class HardwareDevice
    {
        public long Id { get; set; }

        public DeviceNameVariants? Name { get; set; }

        public HardwareDeviceType? Type { get; set; }

        public long? GroupId { get; set; }

        public bool? ConvertToVirtual { get; set; }

        public HardwareDeviceDefault Default { get; set; }

        public List<HardwareDeviceShift> Shifts { get; set; }

        public VirtualKeyboard Keyboard { get; set; }

        public VirtualMouse Mouse { get; set; }
    }
}
