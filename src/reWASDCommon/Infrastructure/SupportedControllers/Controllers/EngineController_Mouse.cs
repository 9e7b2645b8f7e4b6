/*
 * Declares a controller entry that inherits all of MaxMouse and overrides only the type tag and
 * the two icon names.
 */
using reWASDCommon.Infrastructure.Enums;

namespace reWASDCommon.Infrastructure.SupportedControllers.Controllers
{
    /// <summary>
    /// The class has no access modifier, so it is internal to its assembly.
    /// </summary>
    class EngineController_Mouse : MaxMouse
    {
        public override ControllerTypeEnum ControllerType { get { return ControllerTypeEnum.EngineController_Mouse; } }
        public override string Icon 
        { 
            get
            {
                return "MiniEngineControllerMobileMouse";
            }
        }
        public override string IconBT
        {
            get
            {
                return "";
            }
        }
    }
}
