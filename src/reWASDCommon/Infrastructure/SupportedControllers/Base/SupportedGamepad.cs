/*
 * Describes a gamepad: its button map, a numeric service type used to match devices, and rules for
 * which buttons appear on the controller's back view. IsThisController and IsBackSideButton read
 * abstract and virtual members that each concrete controller supplies.
 */
using Newtonsoft.Json;
using reWASDCommon.Infrastructure.SupportedControllers.Buttons;
using reWASDCommon.Infrastructure.SupportedControllers.Controllers;
using reWASDCommon.Infrastructure.SupportedControllers.Controllers.Interfaces;
using reWASDCommon.Infrastructure.SupportedControllers.interfaces;
using XBEliteWPF.Utils.Extensions;
using reWASDCommon.Infrastructure.Enums;
using System.Collections.Generic;

namespace reWASDCommon.Infrastructure.SupportedControllers.Base
{
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class SupportedGamepad : SupportedControllerInfo, ISupportedGamepad
    {
        [JsonProperty("Buttons")]
        public abstract Dictionary<GamepadButton, SupportedGamepadButton> Buttons { get; }
        public abstract uint ServiceControllerType { get; }

        public virtual bool IsBackVisible => true;


        public SupportedGamepad() : base(SupportedControllerType.Gamepad)
        {

        }

        public virtual string Image => "";
        /// <summary>
        /// Only the service type decides the match. The int argument is compared with the uint
        /// property after both widen to long, so a negative value never matches.
        /// </summary>
        public bool IsThisController(int serviceControllerType, uint productid, uint vendorid)
        {
            if (serviceControllerType == ServiceControllerType)
            {
                return true;
            }
            return false;
        }
        public virtual bool IsBackSideButton(GamepadButton button)
        {
            // A gamepad type that hides its back view has no back-side buttons, whatever the cases
            // below say.
            if (ControllerType.IsGamepad() && !IsBackVisible)
                return false;

            // && binds tighter than ||, so each line is a separate case and any true case makes
            // the button back-side. Triggers other than the right one always qualify here. The
            // right trigger qualifies on every type except SwitchOnlineN64. Paddles qualify only
            // on the listed controller families.
            if (
                ControllerType.IsGameSirG7() &&
                      button == GamepadButton.BUTTON_14 ||
                      ControllerType.IsAzeronCyro() &&
                      button.IsMouseDirection() ||
                      (button.IsAnyTrigger() && button != GamepadButton.BTN_RIGHT_TRIGGER) ||
                      (button == GamepadButton.BTN_RIGHT_TRIGGER && ControllerType != ControllerTypeEnum.SwitchOnlineN64) ||
                      ((button.IsAnyStick() || button.IsAnyStickClick()) && ControllerType.IsAnyAzeron()) ||
                      (button.IsDPAD() && ControllerType.IsAnyAzeron()) ||
                      (button.IsAnyBumper() && (ControllerType.IsPS3Navigation())) ||
                      (button == GamepadButton.BUTTON_11 || button == GamepadButton.BUTTON_12) && ControllerType == ControllerTypeEnum.SwitchOnlineN64 ||
                      ((button == GamepadButton.BUTTON_16 || button == GamepadButton.BUTTON_17)
                      && ControllerType.IsSonyDualSenseEdge()) ||
                      (button.IsAnyPaddle() && (
                      ControllerType.IsAnySteam() || ControllerType.IsAnyXboxElite() || ControllerType.IsFlydigi() || ControllerType.IsGameSirG7() || ControllerType.IsGeneric12BDualTrigger() || ControllerType.IsPowerAMOGAXP5AP())
                      ||
                      ((button == GamepadButton.BUTTON_16 || button == GamepadButton.BUTTON_17) && ControllerType.IsFlydigi())
                      ))
                return true;

            return false;
        }
    }
}
