/*
 * Supplies a controller definition made of fixed identity values and resource keys, plus a Buttons
 * table with the same keys and labels as WiiClassic. The entries differ only in their icons:
 * BUTTON_2 uses IcoWRBtn2, and the two full-trigger entries use IcoXbBtnLT and IcoXbBtnRT in place
 * of the ZL and ZR icons. The listed array is joined with a new LeftStick and a new RightStick
 * button set and collected into a dictionary keyed by GamepadButton. No member of this class holds
 * state, and each property computes its value when read.
 */
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Infrastructure.SupportedControllers.Base;
using reWASDCommon.Infrastructure.SupportedControllers.Buttons;
using reWASDCommon.Infrastructure.SupportedControllers.Groups;
using System.Collections.Generic;
using System.Linq;
using JalraLia.NET.Common.Localization;

namespace reWASDCommon.Infrastructure.SupportedControllers;

/// <summary>
/// Internal by default, like the other Wii classes. Every member here overrides SupportedGamepad,
/// and none is added, so IsBackVisible keeps the base implementation.
/// </summary>
class WiiRemote : SupportedGamepad
{
  /// <summary>
  /// The enum member returned here is distinct from those returned by WiiClassic and WiiNunchuk, so
  /// a switch on ControllerType separates the three models.
  /// </summary>
  public override ControllerTypeEnum ControllerType => ControllerTypeEnum.WiiRemote;

  /// <summary>
  /// Fixed number, the lowest of the three Wii values (43, 44, 45). It is returned as-is and never
  /// derived from ControllerType, so changing one does not change the other, and both must be
  /// edited together if the model's identity changes.
  /// </summary>
  public override uint ServiceControllerType => 43;

  /// <summary>
  /// Plain string key. Nothing in this class checks that a resource by this name exists, so a
  /// misspelled key compiles without complaint.
  /// </summary>
  public override string Icon => "MiniGamepadWiiRemote";

  /// <summary>
  /// Null rather than a key, as in the other Wii classes, so consumers must accept a missing value
  /// here.
  /// </summary>
  public override string IconBT => null;

  /// <summary>
  /// Plain resource key string, returned unchanged on each read and independent of Icon. Changing
  /// one does not affect the other.
  /// </summary>
  public override string Image => "GamepadWiiNunchuk";

  /// <summary>
  /// Rebuilt on each read with new button objects, so reference comparisons between two reads never
  /// match. Each trigger has three zone entries (LOW, MED, HIGH) whose second icon names the side,
  /// LT or RT. Keys must not repeat within the array or against LeftStick and RightStick. Union
  /// only removes pairs equal in both key and value, so a duplicated key reaches
  /// ToDictionary and throws ArgumentException. Stick entries follow the listed ones
  /// in enumeration order.
  /// </summary>
  public override Dictionary<GamepadButton, SupportedGamepadButton> Buttons => (new KeyValuePair<GamepadButton, SupportedGamepadButton>[]
		{
			new KeyValuePair<GamepadButton, SupportedGamepadButton>(GamepadButton.BUTTON_1, new SupportedGamepadButton("A", "IcoXbBtnA", null, false, null)),
			new KeyValuePair<GamepadButton, SupportedGamepadButton>(GamepadButton.BUTTON_2, new SupportedGamepadButton("B", "IcoWRBtn2", null, false, null)),
			new KeyValuePair<GamepadButton, SupportedGamepadButton>(GamepadButton.BUTTON_3, new SupportedGamepadButton("X", "IcoXbBtnX", null, false, null)),
			new KeyValuePair<GamepadButton, SupportedGamepadButton>(GamepadButton.BUTTON_4, new SupportedGamepadButton("Y", "IcoXbBtnY", null, false, null)),
			new KeyValuePair<GamepadButton, SupportedGamepadButton>(GamepadButton.BUTTON_5, new SupportedGamepadButton(DTLocalization.GetString(11816), "IcoXbBtnLB", null, false, null)),
			new KeyValuePair<GamepadButton, SupportedGamepadButton>(GamepadButton.BUTTON_6, new SupportedGamepadButton(DTLocalization.GetString(11818), "IcoXbBtnRB", null, false, null)),
			new KeyValuePair<GamepadButton, SupportedGamepadButton>(GamepadButton.BUTTON_7, new SupportedGamepadButton(DTLocalization.GetString(11675), "IcoXb360BtnBack", null, false, null)),
			new KeyValuePair<GamepadButton, SupportedGamepadButton>(GamepadButton.BUTTON_8, new SupportedGamepadButton(DTLocalization.GetString(11681), "IcoXb360BtnStart", null, false, null)),
			new KeyValuePair<GamepadButton, SupportedGamepadButton>(GamepadButton.BUTTON_9, new SupportedGamepadButton(DTLocalization.GetString(11683), "IcoXBLThumb", null, false, null)),
			new KeyValuePair<GamepadButton, SupportedGamepadButton>(GamepadButton.BUTTON_10, new SupportedGamepadButton(DTLocalization.GetString(11683), "IcoXBRThumb", null, false, null)),
			new KeyValuePair<GamepadButton, SupportedGamepadButton>(GamepadButton.BUTTON_11, new SupportedGamepadButton("Xbox", "IcoXbButton", null, false, null)),
			new KeyValuePair<GamepadButton, SupportedGamepadButton>(GamepadButton.BTN_DPAD_UP, new SupportedGamepadButton(DTLocalization.GetString(11047), "IcoXBDPADUp", null, false, null)),
			new KeyValuePair<GamepadButton, SupportedGamepadButton>(GamepadButton.BTN_DPAD_DOWN, new SupportedGamepadButton(DTLocalization.GetString(11048), "IcoXBDPADDown", null, false, null)),
			new KeyValuePair<GamepadButton, SupportedGamepadButton>(GamepadButton.BTN_DPAD_LEFT, new SupportedGamepadButton(DTLocalization.GetString(11049), "IcoXBDPADLeft", null, false, null)),
			new KeyValuePair<GamepadButton, SupportedGamepadButton>(GamepadButton.BTN_DPAD_RIGHT, new SupportedGamepadButton(DTLocalization.GetString(11050), "IcoXBDPADRight", null, false, null)),
			new KeyValuePair<GamepadButton, SupportedGamepadButton>(GamepadButton.BTN_LEFT_TRIGGER, new SupportedGamepadButton(DTLocalization.GetString(11817), "IcoXbBtnLT", null, false, null)),
			new KeyValuePair<GamepadButton, SupportedGamepadButton>(GamepadButton.BTN_LEFT_TRIGGER_LOW, new SupportedGamepadButton(DTLocalization.GetString(11697), "UriZoneLow", "UriZoneLowLT", false, null)),
			new KeyValuePair<GamepadButton, SupportedGamepadButton>(GamepadButton.BTN_LEFT_TRIGGER_MED, new SupportedGamepadButton(DTLocalization.GetString(11704), "UriZoneMed", "UriZoneMedLT", false, null)),
			new KeyValuePair<GamepadButton, SupportedGamepadButton>(GamepadButton.BTN_LEFT_TRIGGER_HIGH, new SupportedGamepadButton(DTLocalization.GetString(11711), "UriZoneHigh", "UriZoneHighLT", false, null)),
			new KeyValuePair<GamepadButton, SupportedGamepadButton>(GamepadButton.BTN_RIGHT_TRIGGER, new SupportedGamepadButton(DTLocalization.GetString(11819), "IcoXbBtnRT", null, false, null)),
			new KeyValuePair<GamepadButton, SupportedGamepadButton>(GamepadButton.BTN_RIGHT_TRIGGER_LOW, new SupportedGamepadButton(DTLocalization.GetString(11699), "UriZoneLow", "UriZoneLowRT", false, null)),
			new KeyValuePair<GamepadButton, SupportedGamepadButton>(GamepadButton.BTN_RIGHT_TRIGGER_MED, new SupportedGamepadButton(DTLocalization.GetString(11706), "UriZoneMed", "UriZoneMedRT", false, null)),
			new KeyValuePair<GamepadButton, SupportedGamepadButton>(GamepadButton.BTN_RIGHT_TRIGGER_HIGH, new SupportedGamepadButton(DTLocalization.GetString(11713), "UriZoneHigh", "UriZoneHighRT", false, null))
		}.Union<KeyValuePair<GamepadButton, SupportedGamepadButton>>(new LeftStick().Buttons).Union<KeyValuePair<GamepadButton, SupportedGamepadButton>>(new RightStick().Buttons)).ToDictionary((KeyValuePair<GamepadButton, SupportedGamepadButton> k) => k.Key, (KeyValuePair<GamepadButton, SupportedGamepadButton> v) => v.Value);
}
