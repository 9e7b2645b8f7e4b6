/*
 * Describes one controller model to the rest of the program by overriding SupportedGamepad members
 * with fixed values: an enum identity, a numeric service type, and resource key strings for the
 * icons and the gamepad image. Every member except IsBackVisible is expression-bodied and is
 * computed on each read. IsBackVisible is stored once per instance. The button table joins this
 * model's own entries with the entries of new LeftStick and RightStick instances, then turns the
 * joined sequence into a dictionary keyed by GamepadButton. Labels are either literals such as "A"
 * or come from DTLocalization.GetString with a numeric id, which is called again on every read of
 * Buttons.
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
/// The class has no access modifier, so it is internal and visible only inside its assembly unless
/// that assembly grants friend access. Every public member below overrides SupportedGamepad, and
/// none is added.
/// </summary>
class WiiClassic : SupportedGamepad
{
  /// <summary>
  /// Reports the enum identity. WiiNunchuk and WiiRemote return their own ControllerTypeEnum
  /// members, so code that switches on this value can tell the three apart.
  /// </summary>
  public override ControllerTypeEnum ControllerType => ControllerTypeEnum.WiiClassic;

  /// <summary>
  /// Fixed number, returned as-is on each read and never derived from ControllerType. The three Wii
  /// classes use 45 here, 44 in WiiNunchuk and 43 in WiiRemote. Keep them distinct if anything
  /// matches on this value, since two classes sharing a number could not be told apart by it.
  /// </summary>
  public override uint ServiceControllerType => 45;

  /// <summary>
  /// Resource key string, not a path. Nothing checks the key at compile time, so if the resource is
  /// renamed this string must be updated by hand.
  /// </summary>
  public override string Icon => "MiniGamepadWiiClassic";

  /// <summary>
  /// Returns null instead of a key, so any consumer of IconBT must handle a missing value for this
  /// model.
  /// </summary>
  public override string IconBT => null;

  /// <summary>
  /// Unlike the expression-bodied members, this is a get-only auto-property whose initializer runs
  /// once per instance, and it cannot change after construction. Neither WiiNunchuk nor WiiRemote
  /// overrides it, so both keep the SupportedGamepad implementation.
  /// </summary>
  public override bool IsBackVisible { get; } = false;

  /// <summary>
  /// Second resource key, distinct from Icon. Both are plain strings returned unchanged on each
  /// read.
  /// </summary>
  public override string Image => "GamepadWiiClassic";

  /// <summary>
  /// Expression-bodied, so every read builds new SupportedGamepadButton objects and a new
  /// dictionary. Cache the result if it is read often, and never expect edits to it to persist. The
  /// trigger zone entries (LOW, MED, HIGH) carry a second icon naming the trigger side (LT or RT).
  /// Union compares whole key/value pairs, not keys, so a stick entry whose key repeats one listed
  /// here is not removed. ToDictionary would then throw
  /// ArgumentException. Keys in this array must therefore stay distinct from those of LeftStick and
  /// RightStick. Resulting order is the array entries first, then left stick, then right stick.
  /// </summary>
  public override Dictionary<GamepadButton, SupportedGamepadButton> Buttons => (new KeyValuePair<GamepadButton, SupportedGamepadButton>[]
		{
			new KeyValuePair<GamepadButton, SupportedGamepadButton>(GamepadButton.BUTTON_1, new SupportedGamepadButton("A", "IcoXbBtnA", null, false, null)),
			new KeyValuePair<GamepadButton, SupportedGamepadButton>(GamepadButton.BUTTON_2, new SupportedGamepadButton("B", "IcoXbBtnB", null, false, null)),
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
			new KeyValuePair<GamepadButton, SupportedGamepadButton>(GamepadButton.BTN_LEFT_TRIGGER, new SupportedGamepadButton(DTLocalization.GetString(11817), "IcoWCBtnZL", null, false, null)),
			new KeyValuePair<GamepadButton, SupportedGamepadButton>(GamepadButton.BTN_LEFT_TRIGGER_LOW, new SupportedGamepadButton(DTLocalization.GetString(11697), "UriZoneLow", "UriZoneLowLT", false, null)),
			new KeyValuePair<GamepadButton, SupportedGamepadButton>(GamepadButton.BTN_LEFT_TRIGGER_MED, new SupportedGamepadButton(DTLocalization.GetString(11704), "UriZoneMed", "UriZoneMedLT", false, null)),
			new KeyValuePair<GamepadButton, SupportedGamepadButton>(GamepadButton.BTN_LEFT_TRIGGER_HIGH, new SupportedGamepadButton(DTLocalization.GetString(11711), "UriZoneHigh", "UriZoneHighLT", false, null)),
			new KeyValuePair<GamepadButton, SupportedGamepadButton>(GamepadButton.BTN_RIGHT_TRIGGER, new SupportedGamepadButton(DTLocalization.GetString(11819), "IcoWCBtnZR", null, false, null)),
			new KeyValuePair<GamepadButton, SupportedGamepadButton>(GamepadButton.BTN_RIGHT_TRIGGER_LOW, new SupportedGamepadButton(DTLocalization.GetString(11699), "UriZoneLow", "UriZoneLowRT", false, null)),
			new KeyValuePair<GamepadButton, SupportedGamepadButton>(GamepadButton.BTN_RIGHT_TRIGGER_MED, new SupportedGamepadButton(DTLocalization.GetString(11706), "UriZoneMed", "UriZoneMedRT", false, null)),
			new KeyValuePair<GamepadButton, SupportedGamepadButton>(GamepadButton.BTN_RIGHT_TRIGGER_HIGH, new SupportedGamepadButton(DTLocalization.GetString(11713), "UriZoneHigh", "UriZoneHighRT", false, null))
		}.Union<KeyValuePair<GamepadButton, SupportedGamepadButton>>(new LeftStick().Buttons).Union<KeyValuePair<GamepadButton, SupportedGamepadButton>>(new RightStick().Buttons)).ToDictionary((KeyValuePair<GamepadButton, SupportedGamepadButton> k) => k.Key, (KeyValuePair<GamepadButton, SupportedGamepadButton> v) => v.Value);
}
