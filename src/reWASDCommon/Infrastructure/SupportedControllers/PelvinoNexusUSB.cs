namespace reWASDCommon.Infrastructure.SupportedControllers
{
	using global::System.Collections.Generic;
	using global::System.Linq;

	using reWASDCommon.Infrastructure.Enums;
	using reWASDCommon.Infrastructure.SupportedControllers.Base;
	using reWASDCommon.Infrastructure.SupportedControllers.Buttons;
	using reWASDCommon.Infrastructure.SupportedControllers.Groups;

	using static JalraLia.NET.Common.Localization.DTLocalization;

	/// <summary>Defines the <see cref="PelvinoNexusUSB" /></summary>
	internal class PelvinoNexusUSB : SupportedGamepad
	{
		#region Overrides

		/// <summary>Gets the ControllerType</summary>
		public override ControllerTypeEnum ControllerType => ControllerTypeEnum.PelvinoNexusUSB;

		/// <summary>Gets the ServiceControllerType</summary>
		public override uint ServiceControllerType => 1;

		/// <summary>Gets the Icon</summary>
		public override string Icon => "MiniGamepadPelvinoNexus";

		/// <summary>Gets the IconBT</summary>
		public override string IconBT => null;

		/// <summary>Gets the Image</summary>
		public override string Image => "GamepadPelvinoNexus";

		/// <summary>Gets the Buttons</summary>
		public override Dictionary<GamepadButton, SupportedGamepadButton> Buttons =>
			new Dictionary<GamepadButton, SupportedGamepadButton>
			{
				{ GamepadButton.BUTTON_1, new SupportedGamepadButton("A", "IcoXbBtnA") },
				{ GamepadButton.BUTTON_2, new SupportedGamepadButton("B", "IcoXbBtnB") },
				{ GamepadButton.BUTTON_3, new SupportedGamepadButton("X", "IcoXbBtnX") },
				{ GamepadButton.BUTTON_4, new SupportedGamepadButton("Y", "IcoXbBtnY") },
				{ GamepadButton.BUTTON_5, new SupportedGamepadButton(GetString(11816), "IcoXNBtnL") },
				{ GamepadButton.BUTTON_6, new SupportedGamepadButton(GetString(11818), "IcoXNBtnR") },
				{ GamepadButton.BUTTON_7, new SupportedGamepadButton(GetString(11678), "IcoXNBtnMinus") },
				{ GamepadButton.BUTTON_8, new SupportedGamepadButton(GetString(11682), "IcoXNBtnPlus") },
				{ GamepadButton.BUTTON_9, new SupportedGamepadButton(GetString(11683), "IcoXBLThumb") },
				{ GamepadButton.BUTTON_10, new SupportedGamepadButton(GetString(11683), "IcoXBRThumb") },
				{ GamepadButton.BUTTON_11, new SupportedGamepadButton(GetString(12589), "IcoXNBtnButton") },
				{ GamepadButton.BTN_DPAD_UP, new SupportedGamepadButton(GetString(11047), "IcoXBDPADUp") },
				{ GamepadButton.BTN_DPAD_DOWN, new SupportedGamepadButton(GetString(11048), "IcoXBDPADDown") },
				{ GamepadButton.BTN_DPAD_LEFT, new SupportedGamepadButton(GetString(11049), "IcoXBDPADLeft") },
				{ GamepadButton.BTN_DPAD_RIGHT, new SupportedGamepadButton(GetString(11050), "IcoXBDPADRight") },
				{ GamepadButton.BTN_LEFT_TRIGGER, new SupportedGamepadButton(GetString(11817), "IcoXbBtnLT") },
				{ GamepadButton.BTN_LEFT_TRIGGER_LOW, new SupportedGamepadButton(GetString(11697), "UriZoneLow", "UriZoneLowLT") },
				{ GamepadButton.BTN_LEFT_TRIGGER_MED, new SupportedGamepadButton(GetString(11704), "UriZoneMed", "UriZoneMedLT") },
				{ GamepadButton.BTN_LEFT_TRIGGER_HIGH, new SupportedGamepadButton(GetString(11711), "UriZoneHigh", "UriZoneHighLT") },
				{ GamepadButton.BTN_RIGHT_TRIGGER, new SupportedGamepadButton(GetString(11819), "IcoXbBtnRT") },
				{ GamepadButton.BTN_RIGHT_TRIGGER_LOW, new SupportedGamepadButton(GetString(11699), "UriZoneLow", "UriZoneLowRT") },
				{ GamepadButton.BTN_RIGHT_TRIGGER_MED, new SupportedGamepadButton(GetString(11706), "UriZoneMed", "UriZoneMedRT") },
				{ GamepadButton.BTN_RIGHT_TRIGGER_HIGH, new SupportedGamepadButton(GetString(11713), "UriZoneHigh", "UriZoneHighRT") },
			}.Union(new LeftStick().Buttons)
			 .Union(new RightStick().Buttons)
			 .ToDictionary(k => k.Key, v => v.Value);

		#endregion Overrides
	}
}
