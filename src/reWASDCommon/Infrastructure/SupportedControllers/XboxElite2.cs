/*
 * Inherits the full XboxElite button map and mini icons, overriding only controller type, service
 * code and image key.
 */
using reWASDCommon.Infrastructure.Enums;


namespace reWASDCommon.Infrastructure.SupportedControllers
{
    internal class XboxElite2 : XboxElite
    {
        public override ControllerTypeEnum ControllerType => ControllerTypeEnum.XboxElite2;

        public override uint ServiceControllerType => 4;

        public override string Image => "GamepadXBElite2";
    }
}
