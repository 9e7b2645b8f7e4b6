/*
 * One virtual gamepad: its Id and Type, optional flags for external, UDP, USB hub and performance,
 * default sticks, and per-shift stick lists. Each of those lists is a GamepadDefault with a
 * ShiftId.
 */
namespace reWASDConfigJSON_3_0
{
    public class GamepadElement
    {
        public long Id { get; set; }

        public GamepadType Type { get; set; }

        public bool? External { get; set; }

        public bool? Udp { get; set; }

        public bool? VirtualUsbHub { get; set; }

        public VirtualDevicePerformanceType? VirtualDevicePerformance { get; set; }

        public GamepadDefault Default { get; set; }

        public List<GamepadShift> Shifts { get; set; }
    }
}
