/*
 * Bluetooth DualSense variant that inherits all USB members, overriding only the controller type
 * and the service type, 26.
 */
using reWASDCommon.Infrastructure.Enums;

namespace reWASDCommon.Infrastructure.SupportedControllers
{
    internal class SonyDualSenseBT : SonyDualSenseUSB
    {
        public override ControllerTypeEnum ControllerType => ControllerTypeEnum.SonyDualSenseBT;
        public override uint ServiceControllerType => 26u;
    }
}
