/*
 * Defines a shorter button table than WiiClassic and WiiRemote: four face buttons, BUTTON_5 and
 * the left trigger, with no d-pad or trigger-zone entries. The left and right stick sets are then
 * added with Union. The other members return fixed identity values and resource keys.
 */
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Infrastructure.SupportedControllers.Base;
using reWASDCommon.Infrastructure.SupportedControllers.Buttons;
using reWASDCommon.Infrastructure.SupportedControllers.Groups;
using System.Collections.Generic;
using System.Linq;
using JalraLia.NET.Common.Localization;

namespace reWASDCommon.Infrastructure.SupportedControllers;

class WiiNunchuk : SupportedGamepad
{
  public override ControllerTypeEnum ControllerType => ControllerTypeEnum.WiiNunchuk;

  public override uint ServiceControllerType => 44;

  public override string Icon => "MiniGamepadWiiNunchuk";

  public override string IconBT => null;

  public override string Image => "GamepadWiiPro";

  /// <summary>
  /// Built anew on each read, like the other Wii tables. Union drops only pairs that are equal in
  /// both key and value. If LeftStick or RightStick ever returned BUTTON_1 through BUTTON_5 or
  /// BTN_LEFT_TRIGGER, ToDictionary would throw ArgumentException, so keep those key sets apart.
  /// BUTTON_5 reuses label id 11816 with the icon IcoWNBtnC. The left trigger uses id 11817 with
  /// IcoWNBtnZ.
  /// </summary>
  public override Dictionary<GamepadButton, SupportedGamepadButton> Buttons => (new KeyValuePair<GamepadButton, SupportedGamepadButton>[]
		{
			new KeyValuePair<GamepadButton, SupportedGamepadButton>(GamepadButton.BUTTON_1, new SupportedGamepadButton("A", "IcoXbBtnA", null, false, null)),
			new KeyValuePair<GamepadButton, SupportedGamepadButton>(GamepadButton.BUTTON_2, new SupportedGamepadButton("B", "IcoXbBtnB", null, false, null)),
			new KeyValuePair<GamepadButton, SupportedGamepadButton>(GamepadButton.BUTTON_3, new SupportedGamepadButton("X", "IcoXbBtnX", null, false, null)),
			new KeyValuePair<GamepadButton, SupportedGamepadButton>(GamepadButton.BUTTON_4, new SupportedGamepadButton("Y", "IcoXbBtnY", null, false, null)),
			new KeyValuePair<GamepadButton, SupportedGamepadButton>(GamepadButton.BUTTON_5, new SupportedGamepadButton(DTLocalization.GetString(11816), "IcoWNBtnC", null, false, null)),
			new KeyValuePair<GamepadButton, SupportedGamepadButton>(GamepadButton.BTN_LEFT_TRIGGER, new SupportedGamepadButton(DTLocalization.GetString(11817), "IcoWNBtnZ", null, false, null))
		}.Union<KeyValuePair<GamepadButton, SupportedGamepadButton>>(new LeftStick().Buttons).Union<KeyValuePair<GamepadButton, SupportedGamepadButton>>(new RightStick().Buttons)).ToDictionary((KeyValuePair<GamepadButton, SupportedGamepadButton> k) => k.Key, (KeyValuePair<GamepadButton, SupportedGamepadButton> v) => v.Value);
}
