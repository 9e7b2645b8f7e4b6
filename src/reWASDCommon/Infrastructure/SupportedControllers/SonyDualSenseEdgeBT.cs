/*
 * Bluetooth Edge variant that inherits the USB Edge class, overriding only the controller type and
 * the service type, also 26.
 */
using reWASDCommon.Infrastructure.Enums;

namespace reWASDCommon.Infrastructure.SupportedControllers
{
    internal class SonyDualSenseEdgeBT : SonyDualSenseEdgeUSB
    {
        public override ControllerTypeEnum ControllerType => ControllerTypeEnum.SonyDualSenseEdgeBT;
        public override uint ServiceControllerType => 26u;
    }
}
