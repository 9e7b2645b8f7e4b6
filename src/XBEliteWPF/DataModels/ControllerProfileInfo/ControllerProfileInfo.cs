using System;
using reWASDCommon.Infrastructure.Enums;

namespace XBEliteWPF.DataModels.ControllerProfileInfo
{
    /// <summary>
    /// One physical controller as the profile sees it: its id, type and capabilities.
    /// </summary>
    public class ControllerProfileInfo
    {
        public ulong Id { get; set; }

        public ControllerTypeEnum ControllerType { get; set; }

        public ushort VendorId { get; set; }

        public ushort ProductId { get; set; }

        public Guid ContainerId { get; set; }

        public bool AnalogTriggersPresent { get; set; } = true;

        public bool GyroscopePresent { get; set; }

        public bool AccelerometerPresent { get; set; }

        public bool TouchpadPresent { get; set; }

        public bool MotorRumbleMotorPresent { get; set; }

        public bool TriggerRumbleMotorPresent { get; set; }

        /// <summary>
        /// A keyboard or mouse on a PS/2 port.
        /// </summary>
        public bool IsPS2 { get; set; }
    }
}
