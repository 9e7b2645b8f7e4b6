/*
 * Converts between the engine's controller kinds and the matching ControllerTypeEnum values in
 * both directions. The six pairs match one to one, so a value sent through one method and back
 * through the other comes out unchanged. Any value outside those pairs throws ArgumentException.
 */
using Newtonsoft.Json;
using System;

namespace reWASDCommon.Infrastructure.Enums
{
    public static class EnineControllerTypeExtensions
    {
        /// <summary>
        /// Gamepad maps to the plain EngineController value and each other kind to the suffixed
        /// value of the same name. An unlisted value, such as one cast from a number, reaches the
        /// throwing arm.
        /// </summary>
        public static ControllerTypeEnum ToControllerTypeEnum(this EngineControllerType t) => t switch
        {
            EngineControllerType.Gamepad => ControllerTypeEnum.EngineController,
            EngineControllerType.Touchpad => ControllerTypeEnum.EngineController_Touchpad,
            EngineControllerType.ControlPad => ControllerTypeEnum.EngineController_ControlPad,
            EngineControllerType.Keyboard => ControllerTypeEnum.EngineController_Keyboard,
            EngineControllerType.Mouse => ControllerTypeEnum.EngineController_Mouse,
            EngineControllerType.MouseTouchpad => ControllerTypeEnum.EngineController_MouseTouchpad,
            _ => throw new ArgumentException($"Unhandled {nameof(EngineControllerType)}: " + t.ToString())
        };
        /// <summary>
        /// Every other ControllerTypeEnum member throws here instead of falling back to a default,
        /// so a caller must know the value is an engine kind before converting it.
        /// </summary>
        public static EngineControllerType ToEngineControllerType(this ControllerTypeEnum t) => t switch
        {
            ControllerTypeEnum.EngineController => EngineControllerType.Gamepad,
            ControllerTypeEnum.EngineController_Touchpad => EngineControllerType.Touchpad,
            ControllerTypeEnum.EngineController_ControlPad => EngineControllerType.ControlPad,
            ControllerTypeEnum.EngineController_Keyboard => EngineControllerType.Keyboard,
            ControllerTypeEnum.EngineController_Mouse => EngineControllerType.Mouse,
            ControllerTypeEnum.EngineController_MouseTouchpad => EngineControllerType.MouseTouchpad,
            _ => throw new ArgumentException($"Cannot convert {t.ToString()} to {nameof(EngineControllerType)}")
        };
    }
}
