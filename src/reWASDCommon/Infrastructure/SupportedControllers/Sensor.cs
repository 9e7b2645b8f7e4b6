/*
 * Describes a sensor device as a controller with constant type, icon and image names. Its button
 * table holds eight numbered buttons plus the gyro group's entries.
 */
using reWASDCommon.Infrastructure.Enums;
using reWASDCommon.Infrastructure.SupportedControllers.Base;
using reWASDCommon.Infrastructure.SupportedControllers.Buttons;
using reWASDCommon.Infrastructure.SupportedControllers.Buttons.VirtualToReal;
using reWASDCommon.Infrastructure.SupportedControllers.Groups;
using System.Collections.Generic;
using System.Linq;

namespace reWASDCommon.Infrastructure.SupportedControllers
{
	class Sensor : SupportedGamepad
	{
		public override ControllerTypeEnum ControllerType => ControllerTypeEnum.Sensor;
		public override uint ServiceControllerType => 1610612736;
		public override string Icon => "MiniGamepadSensor";
		public override string IconBT => null;
		public override string Image => "GamepadSensor";
		public override bool IsBackVisible => false;

		public override Dictionary<GamepadButton, SupportedGamepadButton> Buttons
		{
			get
			{
				// All eight entries pass the same three trailing arguments. Each entry gets a new
				// RealButton, so no two buttons share an instance. Labels are plain literals
				// rather than DTLocalization strings. Union with the gyro group drops only pairs
				// that are equal as a whole.
				IEnumerable<KeyValuePair<GamepadButton, SupportedGamepadButton>> ls = new Dictionary<GamepadButton, SupportedGamepadButton>
				{
					{ GamepadButton.BUTTON_1, new SupportedGamepadButton("Button 1", "IcoABtnButton1", null, false, new RealButton()) },
					{ GamepadButton.BUTTON_2, new SupportedGamepadButton("Button 2", "IcoABtnButton2", null, false, new RealButton()) },
					{ GamepadButton.BUTTON_3, new SupportedGamepadButton("Button 3", "IcoABtnButton3", null, false, new RealButton()) },
					{ GamepadButton.BUTTON_4, new SupportedGamepadButton("Button 4", "IcoABtnButton4", null, false, new RealButton()) },
					{ GamepadButton.BUTTON_5, new SupportedGamepadButton("Button 5", "IcoABtnButton5", null, false, new RealButton()) },
					{ GamepadButton.BUTTON_6, new SupportedGamepadButton("Button 6", "IcoABtnButton6", null, false, new RealButton()) },
					{ GamepadButton.BUTTON_7, new SupportedGamepadButton("Button 7", "IcoABtnButton7", null, false, new RealButton()) },
					{ GamepadButton.BUTTON_8, new SupportedGamepadButton("Button 8", "IcoABtnButton8", null, false, new RealButton()) },
				}
				.Union(new Gyro().Buttons);

				// ToDictionary throws ArgumentException if the gyro group supplies one of BUTTON_1
				// to BUTTON_8 with a different value. Otherwise it yields a fresh dictionary on
				// every read.
				return ls.ToDictionary(k => k.Key, v => v.Value);
			}
		}
	}
}
