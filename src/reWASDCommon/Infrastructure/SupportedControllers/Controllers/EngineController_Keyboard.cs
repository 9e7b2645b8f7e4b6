/*
 * Declares a controller entry that reuses all of MaxKeyboard's behaviour and overrides only its
 * type tag and its two icon names.
 */
using reWASDCommon.Infrastructure.Enums;

namespace reWASDCommon.Infrastructure.SupportedControllers.Controllers
{
    class EngineController_Keyboard : MaxKeyboard
    {
        /// <summary>
        /// Returns a fixed enum value, so every instance reports the same type.
        /// </summary>
        public override ControllerTypeEnum ControllerType { get { return ControllerTypeEnum.EngineController_Keyboard; } }
        public override string Icon
        {
            get
            {
                return "MiniEngineControllerMobileKeyboard";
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
