/*
 * Builds one fixed lookup table of key, mouse and gamepad entries for the partial class
 * KeyScanCodeV2, where an entry's position in the array is part of its meaning. Placeholder
 * entries with KeyScanCodeCategory.Empty and empty names fill the gaps, so every named entry keeps
 * its slot. For the DIK_ entries checked, the slot equals DirectInput's value for that name:
 * DIK_ESCAPE sits at 1, DIK_1 through DIK_0 at 2 to 11, and DIK_NUMPAD7 at 71. After the keyboard
 * block come mouse axes, mouse buttons, gamepad buttons, stick directions, touchpad gestures and
 * gyro tilts. Each entry also carries a KeyScanCodeCategory and a PCKeyCategory.
 */
using reWASDCommon.Infrastructure.Enums;
using System.Collections.Generic;

namespace XBEliteWPF.Infrastructure.reWASDMapping.KeyScanCodes;

public partial class KeyScanCodeV2 : BaseRewasdMapping
{
	/// <summary>
	/// The declared size of 310 must match the number of initializers exactly, or the code will not
	/// compile, so adding or removing an entry means changing this number too. Inserting or
	/// deleting anywhere but the end shifts the slot of every later entry. For example, removing
	/// one of the eleven placeholders between DIK_F12 (slot 88) and DIK_F13 (slot 100) would move
	/// DIK_F13 to 99. Only the array reference is readonly; the entries it holds and their tag
	/// lists can still be changed.
	/// </summary>
	public static readonly KeyScanCodeV2[] SCAN_CODE_TABLE = new KeyScanCodeV2[310]
	{
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, 4403, null, PCKeyCategory.Normal)
		{
			// Only this slot-0 placeholder gets a tag list, holding only NotSelected; the other
			// Empty placeholders set no ControllerButtonTags here. Every entry that sets tags
			// builds its own new List, so changing one entry's list leaves the others unchanged,
			// even where two lists hold the same values, as with DIK_1 and DIK_2.
			ControllerButtonTags = new List<ControllerButtonTag> { ControllerButtonTag.NotSelected }
		},
		new KeyScanCodeV2("DIK_ESCAPE", "", KeyScanCodeCategory.KeyboardStandart, "Esc", null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Control,
				ControllerButtonTag.Gaming
			}
		},
		new KeyScanCodeV2("DIK_1", "", KeyScanCodeCategory.KeyboardStandart, null, null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Typing,
				ControllerButtonTag.Gaming
			}
		},
		new KeyScanCodeV2("DIK_2", "", KeyScanCodeCategory.KeyboardStandart, null, null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Typing,
				ControllerButtonTag.Gaming
			}
		},
		new KeyScanCodeV2("DIK_3", "", KeyScanCodeCategory.KeyboardStandart, null, null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Typing,
				ControllerButtonTag.Gaming
			}
		},
		new KeyScanCodeV2("DIK_4", "", KeyScanCodeCategory.KeyboardStandart, null, null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Typing,
				ControllerButtonTag.Gaming
			}
		},
		new KeyScanCodeV2("DIK_5", "", KeyScanCodeCategory.KeyboardStandart, null, null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Typing
			}
		},
		new KeyScanCodeV2("DIK_6", "", KeyScanCodeCategory.KeyboardStandart, null, null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Typing
			}
		},
		new KeyScanCodeV2("DIK_7", "", KeyScanCodeCategory.KeyboardStandart, null, null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Typing
			}
		},
		new KeyScanCodeV2("DIK_8", "", KeyScanCodeCategory.KeyboardStandart, null, null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Typing
			}
		},
		new KeyScanCodeV2("DIK_9", "", KeyScanCodeCategory.KeyboardStandart, null, null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Typing
			}
		},
		new KeyScanCodeV2("DIK_0", "", KeyScanCodeCategory.KeyboardStandart, null, null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Typing
			}
		},
		new KeyScanCodeV2("DIK_MINUS", "", KeyScanCodeCategory.KeyboardStandart, "-", null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Typing
			}
		},
		new KeyScanCodeV2("DIK_EQUALS", "", KeyScanCodeCategory.KeyboardStandart, "=", null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Typing
			}
		},
		new KeyScanCodeV2("DIK_BACK", "DIK_BACKSPACE", KeyScanCodeCategory.KeyboardStandart, "Backspace", null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Typing
			}
		},
		new KeyScanCodeV2("DIK_TAB", "", KeyScanCodeCategory.KeyboardStandart, "Tab", null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Typing
			}
		},
		new KeyScanCodeV2("DIK_Q", "", KeyScanCodeCategory.KeyboardStandart, null, null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Typing,
				ControllerButtonTag.Gaming
			}
		},
		new KeyScanCodeV2("DIK_W", "", KeyScanCodeCategory.KeyboardStandart, null, null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Typing,
				ControllerButtonTag.Gaming
			}
		},
		new KeyScanCodeV2("DIK_E", "", KeyScanCodeCategory.KeyboardStandart, null, null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Typing,
				ControllerButtonTag.Gaming
			}
		},
		new KeyScanCodeV2("DIK_R", "", KeyScanCodeCategory.KeyboardStandart, null, null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Typing,
				ControllerButtonTag.Gaming
			}
		},
		new KeyScanCodeV2("DIK_T", "", KeyScanCodeCategory.KeyboardStandart, null, null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Typing
			}
		},
		new KeyScanCodeV2("DIK_Y", "", KeyScanCodeCategory.KeyboardStandart, null, null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Typing
			}
		},
		new KeyScanCodeV2("DIK_U", "", KeyScanCodeCategory.KeyboardStandart, null, null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Typing
			}
		},
		new KeyScanCodeV2("DIK_I", "", KeyScanCodeCategory.KeyboardStandart, null, null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Typing
			}
		},
		new KeyScanCodeV2("DIK_O", "", KeyScanCodeCategory.KeyboardStandart, null, null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Typing
			}
		},
		new KeyScanCodeV2("DIK_P", "", KeyScanCodeCategory.KeyboardStandart, null, null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Typing
			}
		},
		new KeyScanCodeV2("DIK_LBRACKET", "", KeyScanCodeCategory.KeyboardStandart, "[", null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Typing
			}
		},
		new KeyScanCodeV2("DIK_RBRACKET", "", KeyScanCodeCategory.KeyboardStandart, "]", null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Typing
			}
		},
		new KeyScanCodeV2("DIK_RETURN", "", KeyScanCodeCategory.KeyboardStandart, "Enter", null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Typing
			}
		},
		new KeyScanCodeV2("DIK_LCONTROL", "", KeyScanCodeCategory.KeyboardStandart, "LCtrl", null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Control,
				ControllerButtonTag.Gaming
			}
		},
		new KeyScanCodeV2("DIK_A", "", KeyScanCodeCategory.KeyboardStandart, null, null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Typing,
				ControllerButtonTag.Gaming
			}
		},
		new KeyScanCodeV2("DIK_S", "", KeyScanCodeCategory.KeyboardStandart, null, null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Typing,
				ControllerButtonTag.Gaming
			}
		},
		new KeyScanCodeV2("DIK_D", "", KeyScanCodeCategory.KeyboardStandart, null, null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Typing,
				ControllerButtonTag.Gaming
			}
		},
		new KeyScanCodeV2("DIK_F", "", KeyScanCodeCategory.KeyboardStandart, null, null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Typing,
				ControllerButtonTag.Gaming
			}
		},
		new KeyScanCodeV2("DIK_G", "", KeyScanCodeCategory.KeyboardStandart, null, null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Typing
			}
		},
		new KeyScanCodeV2("DIK_H", "", KeyScanCodeCategory.KeyboardStandart, null, null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Typing
			}
		},
		new KeyScanCodeV2("DIK_J", "", KeyScanCodeCategory.KeyboardStandart, null, null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Typing
			}
		},
		new KeyScanCodeV2("DIK_K", "", KeyScanCodeCategory.KeyboardStandart, null, null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Typing
			}
		},
		new KeyScanCodeV2("DIK_L", "", KeyScanCodeCategory.KeyboardStandart, null, null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Typing
			}
		},
		new KeyScanCodeV2("DIK_SEMICOLON", "", KeyScanCodeCategory.KeyboardStandart, ";", null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Typing
			}
		},
		new KeyScanCodeV2("DIK_APOSTROPHE", "", KeyScanCodeCategory.KeyboardStandart, "'", null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Typing
			}
		},
		new KeyScanCodeV2("DIK_GRAVE", "", KeyScanCodeCategory.KeyboardStandart, "`", null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Typing
			}
		},
		new KeyScanCodeV2("DIK_LSHIFT", "", KeyScanCodeCategory.KeyboardStandart, "LShift", null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Typing,
				ControllerButtonTag.Gaming
			}
		},
		new KeyScanCodeV2("DIK_BACKSLASH", "", KeyScanCodeCategory.KeyboardStandart, "\\", null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Typing
			}
		},
		new KeyScanCodeV2("DIK_Z", "", KeyScanCodeCategory.KeyboardStandart, null, null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Typing,
				ControllerButtonTag.Gaming
			}
		},
		new KeyScanCodeV2("DIK_X", "", KeyScanCodeCategory.KeyboardStandart, null, null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Typing,
				ControllerButtonTag.Gaming
			}
		},
		new KeyScanCodeV2("DIK_C", "", KeyScanCodeCategory.KeyboardStandart, null, null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Typing,
				ControllerButtonTag.Gaming
			}
		},
		new KeyScanCodeV2("DIK_V", "", KeyScanCodeCategory.KeyboardStandart, null, null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Typing,
				ControllerButtonTag.Gaming
			}
		},
		new KeyScanCodeV2("DIK_B", "", KeyScanCodeCategory.KeyboardStandart, null, null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Typing
			}
		},
		new KeyScanCodeV2("DIK_N", "", KeyScanCodeCategory.KeyboardStandart, null, null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Typing
			}
		},
		new KeyScanCodeV2("DIK_M", "", KeyScanCodeCategory.KeyboardStandart, null, null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Typing
			}
		},
		new KeyScanCodeV2("DIK_COMMA", "", KeyScanCodeCategory.KeyboardStandart, ",", null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Typing
			}
		},
		new KeyScanCodeV2("DIK_PERIOD", "", KeyScanCodeCategory.KeyboardStandart, ".", null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Typing
			}
		},
		new KeyScanCodeV2("DIK_SLASH", "", KeyScanCodeCategory.KeyboardStandart, "/", null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Typing
			}
		},
		new KeyScanCodeV2("DIK_RSHIFT", "", KeyScanCodeCategory.KeyboardStandart, "RShift", null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Typing
			}
		},
		new KeyScanCodeV2("DIK_MULTIPLY", "DIK_NUMPADSTAR", KeyScanCodeCategory.KeyboardStandart, "*", null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Numeric
			}
		},
		new KeyScanCodeV2("DIK_LMENU", "DIK_LALT", KeyScanCodeCategory.KeyboardStandart, "LAlt", null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Control
			}
		},
		new KeyScanCodeV2("DIK_SPACE", "", KeyScanCodeCategory.KeyboardStandart, "Space", null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Typing,
				ControllerButtonTag.Gaming
			}
		},
		new KeyScanCodeV2("DIK_CAPITAL", "DIK_CAPSLOCK", KeyScanCodeCategory.KeyboardStandart, "CapsLock", null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Typing
			}
		},
		new KeyScanCodeV2("DIK_F1", "", KeyScanCodeCategory.KeyboardStandart, null, null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Function
			}
		},
		new KeyScanCodeV2("DIK_F2", "", KeyScanCodeCategory.KeyboardStandart, null, null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Function
			}
		},
		new KeyScanCodeV2("DIK_F3", "", KeyScanCodeCategory.KeyboardStandart, null, null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Function
			}
		},
		new KeyScanCodeV2("DIK_F4", "", KeyScanCodeCategory.KeyboardStandart, null, null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Function
			}
		},
		new KeyScanCodeV2("DIK_F5", "", KeyScanCodeCategory.KeyboardStandart, null, null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Function
			}
		},
		new KeyScanCodeV2("DIK_F6", "", KeyScanCodeCategory.KeyboardStandart, null, null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Function
			}
		},
		new KeyScanCodeV2("DIK_F7", "", KeyScanCodeCategory.KeyboardStandart, null, null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Function
			}
		},
		new KeyScanCodeV2("DIK_F8", "", KeyScanCodeCategory.KeyboardStandart, null, null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Function
			}
		},
		new KeyScanCodeV2("DIK_F9", "", KeyScanCodeCategory.KeyboardStandart, null, null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Function
			}
		},
		new KeyScanCodeV2("DIK_F10", "", KeyScanCodeCategory.KeyboardStandart, null, null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Function
			}
		},
		new KeyScanCodeV2("DIK_NUMLOCK", "", KeyScanCodeCategory.KeyboardStandart, "NumLock", null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Numeric
			}
		},
		new KeyScanCodeV2("DIK_SCROLL", "", KeyScanCodeCategory.KeyboardStandart, "ScrollLock", null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Control
			}
		},
		new KeyScanCodeV2("DIK_NUMPAD7", "", KeyScanCodeCategory.KeyboardStandart, "NumPad 7", "7", PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Numeric
			}
		},
		new KeyScanCodeV2("DIK_NUMPAD8", "", KeyScanCodeCategory.KeyboardStandart, "NumPad 8", "8", PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Numeric
			}
		},
		new KeyScanCodeV2("DIK_NUMPAD9", "", KeyScanCodeCategory.KeyboardStandart, "NumPad 9", "9", PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Numeric
			}
		},
		new KeyScanCodeV2("DIK_SUBTRACT", "DIK_NUMPADMINUS", KeyScanCodeCategory.KeyboardStandart, "NumPad -", "-", PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Numeric
			}
		},
		new KeyScanCodeV2("DIK_NUMPAD4", "", KeyScanCodeCategory.KeyboardStandart, "NumPad 4", "4", PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Numeric
			}
		},
		new KeyScanCodeV2("DIK_NUMPAD5", "", KeyScanCodeCategory.KeyboardStandart, "NumPad 5", "5", PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Numeric
			}
		},
		new KeyScanCodeV2("DIK_NUMPAD6", "", KeyScanCodeCategory.KeyboardStandart, "NumPad 6", "6", PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Numeric
			}
		},
		new KeyScanCodeV2("DIK_ADD", "DIK_NUMPADPLUS", KeyScanCodeCategory.KeyboardStandart, "NumPad +", "+", PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Numeric
			}
		},
		new KeyScanCodeV2("DIK_NUMPAD1", "", KeyScanCodeCategory.KeyboardStandart, "NumPad 1", "1", PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Numeric
			}
		},
		new KeyScanCodeV2("DIK_NUMPAD2", "", KeyScanCodeCategory.KeyboardStandart, "NumPad 2", "2", PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Numeric
			}
		},
		new KeyScanCodeV2("DIK_NUMPAD3", "", KeyScanCodeCategory.KeyboardStandart, "NumPad 3", "3", PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Numeric
			}
		},
		new KeyScanCodeV2("DIK_NUMPAD0", "", KeyScanCodeCategory.KeyboardStandart, "NumPad 0", "0", PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Numeric
			}
		},
		new KeyScanCodeV2("DIK_DECIMAL", "DIK_NUMPADPERIOD", KeyScanCodeCategory.KeyboardStandart, "NumPad .", ".", PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Numeric
			}
		},
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("REWASD_NO_INHERIT", "", KeyScanCodeCategory.GuiReserved, null, 11795, "None", PCKeyCategory.Normal),
		new KeyScanCodeV2("DIK_OEM_102", "", KeyScanCodeCategory.KeyboardStandart, "<>", null, PCKeyCategory.Normal),
		new KeyScanCodeV2("DIK_F11", "", KeyScanCodeCategory.KeyboardStandart, null, null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Function
			}
		},
		new KeyScanCodeV2("DIK_F12", "", KeyScanCodeCategory.KeyboardStandart, null, null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Function
			}
		},
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("DIK_F13", "", KeyScanCodeCategory.KeyboardStandart, null, null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Function
			}
		},
		new KeyScanCodeV2("DIK_F14", "", KeyScanCodeCategory.KeyboardStandart, null, null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Function
			}
		},
		new KeyScanCodeV2("DIK_F15", "", KeyScanCodeCategory.KeyboardStandart, null, null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Function
			}
		},
		new KeyScanCodeV2("DIK_F16", "", KeyScanCodeCategory.KeyboardStandart, null, null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Function
			}
		},
		new KeyScanCodeV2("DIK_F17", "", KeyScanCodeCategory.KeyboardStandart, null, null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Function
			}
		},
		new KeyScanCodeV2("DIK_F18", "", KeyScanCodeCategory.KeyboardStandart, null, null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Function
			}
		},
		new KeyScanCodeV2("DIK_F19", "", KeyScanCodeCategory.KeyboardStandart, null, null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Function
			}
		},
		new KeyScanCodeV2("DIK_F20", "", KeyScanCodeCategory.KeyboardStandart, null, null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Function
			}
		},
		new KeyScanCodeV2("DIK_F21", "", KeyScanCodeCategory.KeyboardStandart, null, null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Function
			}
		},
		new KeyScanCodeV2("DIK_F22", "", KeyScanCodeCategory.KeyboardStandart, null, null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Function
			}
		},
		new KeyScanCodeV2("DIK_F23", "", KeyScanCodeCategory.KeyboardStandart, null, null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Function
			}
		},
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("DIK_F24", "", KeyScanCodeCategory.KeyboardStandart, null, null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Function
			}
		},
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("DIK_PREVTRACK", "", KeyScanCodeCategory.KeyboardConsumer, "PrevTrack", null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag> { ControllerButtonTag.MediaKeyboard }
		},
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("DIK_NEXTTRACK", "", KeyScanCodeCategory.KeyboardConsumer, "NextTrack", null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag> { ControllerButtonTag.MediaKeyboard }
		},
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("DIK_NUMPADENTER", "", KeyScanCodeCategory.KeyboardStandart, "NumPad Enter", "Enter", PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Numeric
			}
		},
		new KeyScanCodeV2("DIK_RCONTROL", "", KeyScanCodeCategory.KeyboardStandart, "RCtrl", null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Control
			}
		},
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("DIK_MUTE", "", KeyScanCodeCategory.KeyboardConsumer, "Mute", null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag> { ControllerButtonTag.MediaKeyboard }
		},
		new KeyScanCodeV2("DIK_CALCULATOR", "", KeyScanCodeCategory.KeyboardConsumer, "Calc", "", PCKeyCategory.Blacklist)
		{
			ControllerButtonTags = new List<ControllerButtonTag> { ControllerButtonTag.MediaKeyboard }
		},
		new KeyScanCodeV2("DIK_PLAYPAUSE", "", KeyScanCodeCategory.KeyboardConsumer, "Play\\Pause", null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag> { ControllerButtonTag.MediaKeyboard }
		},
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("DIK_MEDIASTOP", "", KeyScanCodeCategory.KeyboardConsumer, "Stop", null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag> { ControllerButtonTag.MediaKeyboard }
		},
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("DIK_VOLUMEDOWN", "", KeyScanCodeCategory.KeyboardConsumer, "VolDown", null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag> { ControllerButtonTag.MediaKeyboard }
		},
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("DIK_VOLUMEUP", "", KeyScanCodeCategory.KeyboardConsumer, "VolUp", null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag> { ControllerButtonTag.MediaKeyboard }
		},
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("DIK_WEBHOME", "", KeyScanCodeCategory.KeyboardConsumer, "Web Home", "", PCKeyCategory.Blacklist)
		{
			ControllerButtonTags = new List<ControllerButtonTag> { ControllerButtonTag.MediaKeyboard }
		},
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("DIK_DIVIDE", "DIK_NUMPADSLASH", KeyScanCodeCategory.KeyboardStandart, "NumPad /", "/", PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Numeric
			}
		},
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("DIK_SYSRQ", "", KeyScanCodeCategory.KeyboardStandart, "PrtScr", null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Control
			}
		},
		new KeyScanCodeV2("DIK_RMENU", "DIK_RALT", KeyScanCodeCategory.KeyboardStandart, "RAlt", null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Control
			}
		},
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("DIK_PAUSE", "", KeyScanCodeCategory.KeyboardStandart, "Pause", null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Control
			}
		},
		new KeyScanCodeV2("DIK_BREAK", "", KeyScanCodeCategory.KeyboardStandart, "Break", null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Control
			}
		},
		new KeyScanCodeV2("DIK_HOME", "", KeyScanCodeCategory.KeyboardStandart, "Home", null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Navigation
			}
		},
		new KeyScanCodeV2("DIK_UP", "DIK_UPARROW", KeyScanCodeCategory.KeyboardStandart, "Up", null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Navigation
			}
		},
		new KeyScanCodeV2("DIK_PRIOR", "DIK_PGUP", KeyScanCodeCategory.KeyboardStandart, "PgUp", null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Navigation
			}
		},
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("DIK_LEFT", "DIK_LEFTARROW", KeyScanCodeCategory.KeyboardStandart, "Left", null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Navigation
			}
		},
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("DIK_RIGHT", "DIK_RIGHTARROW", KeyScanCodeCategory.KeyboardStandart, "Right", null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Navigation
			}
		},
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("DIK_END", "", KeyScanCodeCategory.KeyboardStandart, "End", null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Navigation
			}
		},
		new KeyScanCodeV2("DIK_DOWN", "DIK_DOWNARROW", KeyScanCodeCategory.KeyboardStandart, "Down", null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Navigation
			}
		},
		new KeyScanCodeV2("DIK_NEXT", "DIK_PGDN", KeyScanCodeCategory.KeyboardStandart, "PgDn", null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Navigation
			}
		},
		new KeyScanCodeV2("DIK_INSERT", "", KeyScanCodeCategory.KeyboardStandart, "Ins", null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Navigation
			}
		},
		new KeyScanCodeV2("DIK_DELETE", "", KeyScanCodeCategory.KeyboardStandart, "Del", null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Navigation
			}
		},
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("DIK_LWIN", "", KeyScanCodeCategory.KeyboardStandart, "Left Win", null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Control
			}
		},
		new KeyScanCodeV2("DIK_RWIN", "", KeyScanCodeCategory.KeyboardStandart, "Right Win", null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Control
			}
		},
		new KeyScanCodeV2("DIK_APPS", "", KeyScanCodeCategory.KeyboardStandart, "Apps", null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.StandardKeyboard,
				ControllerButtonTag.Control
			}
		},
		new KeyScanCodeV2("DIK_POWER", "", KeyScanCodeCategory.KeyboardSystem, "Power", "", PCKeyCategory.Blacklist)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.System,
				ControllerButtonTag.Function
			}
		},
		new KeyScanCodeV2("DIK_SLEEP", "", KeyScanCodeCategory.KeyboardSystem, "Sleep", "", PCKeyCategory.Blacklist)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.System,
				ControllerButtonTag.Function
			}
		},
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("DIK_WAKE", "", KeyScanCodeCategory.KeyboardSystem, "Wake", null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.System,
				ControllerButtonTag.Function
			}
		},
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("DIK_WEBSEARCH", "", KeyScanCodeCategory.KeyboardConsumer, "WebSearch", null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag> { ControllerButtonTag.MediaKeyboard }
		},
		new KeyScanCodeV2("DIK_WEBFAVORITES", "", KeyScanCodeCategory.KeyboardConsumer, "Favorites", null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.MediaKeyboard,
				ControllerButtonTag.Function
			}
		},
		new KeyScanCodeV2("DIK_WEBREFRESH", "", KeyScanCodeCategory.KeyboardConsumer, "Refresh", null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.MediaKeyboard,
				ControllerButtonTag.Function
			}
		},
		new KeyScanCodeV2("DIK_WEBSTOP", "", KeyScanCodeCategory.KeyboardConsumer, "Web Stop", null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.MediaKeyboard,
				ControllerButtonTag.Function
			}
		},
		new KeyScanCodeV2("DIK_WEBFORWARD", "", KeyScanCodeCategory.KeyboardConsumer, "Forward", null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.MediaKeyboard,
				ControllerButtonTag.Function
			}
		},
		new KeyScanCodeV2("DIK_WEBBACK", "", KeyScanCodeCategory.KeyboardConsumer, "Back", null, PCKeyCategory.Normal)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.MediaKeyboard,
				ControllerButtonTag.Function
			}
		},
		new KeyScanCodeV2("DIK_MYCOMPUTER", "", KeyScanCodeCategory.KeyboardConsumer, "My PC", "", PCKeyCategory.Blacklist)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.MediaKeyboard,
				ControllerButtonTag.Function
			}
		},
		new KeyScanCodeV2("DIK_MAIL", "", KeyScanCodeCategory.KeyboardConsumer, "Mail", "", PCKeyCategory.Blacklist)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.MediaKeyboard,
				ControllerButtonTag.Function
			}
		},
		new KeyScanCodeV2("DIK_MEDIASELECT", "", KeyScanCodeCategory.KeyboardConsumer, "Media", "", PCKeyCategory.Blacklist)
		{
			ControllerButtonTags = new List<ControllerButtonTag>
			{
				ControllerButtonTag.MediaKeyboard,
				ControllerButtonTag.Function
			}
		},
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("MOUSE_X_LEFT", "", KeyScanCodeCategory.MouseAnalog, "Mouse Left", 11747, "", PCKeyCategory.MouseAnalog),
		new KeyScanCodeV2("MOUSE_X_RIGHT", "", KeyScanCodeCategory.MouseAnalog, "Mouse Right", 11748, "", PCKeyCategory.MouseAnalog),
		new KeyScanCodeV2("MOUSE_Y_UP", "", KeyScanCodeCategory.MouseAnalog, "Mouse Down", 11749, "", PCKeyCategory.MouseAnalog),
		new KeyScanCodeV2("MOUSE_Y_DOWN", "", KeyScanCodeCategory.MouseAnalog, "Mouse Up", 11750, "", PCKeyCategory.MouseAnalog),
		new KeyScanCodeV2("MOUSE_WHEEL_LEFT", "", KeyScanCodeCategory.MouseAnalog, "Scroll Left", 11751, "", PCKeyCategory.MouseAnalog),
		new KeyScanCodeV2("MOUSE_WHEEL_RIGHT", "", KeyScanCodeCategory.MouseAnalog, "Scroll Right", 11752, "", PCKeyCategory.MouseAnalog),
		new KeyScanCodeV2("MOUSE_WHEEL_UP", "", KeyScanCodeCategory.MouseAnalog, "Scroll Up", 11754, "", PCKeyCategory.MouseAnalog),
		new KeyScanCodeV2("MOUSE_WHEEL_DOWN", "", KeyScanCodeCategory.MouseAnalog, "Scroll Down", 11753, "", PCKeyCategory.MouseAnalog),
		new KeyScanCodeV2("MOUSE_BTN_1", "", KeyScanCodeCategory.MouseDigital, "Left mouse button", 11742, "", PCKeyCategory.MouseDigital)
		{
			ControllerButtonTags = new List<ControllerButtonTag> { ControllerButtonTag.Mouse }
		},
		new KeyScanCodeV2("MOUSE_BTN_2", "", KeyScanCodeCategory.MouseDigital, "Right mouse button", 11743, "", PCKeyCategory.MouseDigital)
		{
			ControllerButtonTags = new List<ControllerButtonTag> { ControllerButtonTag.Mouse }
		},
		new KeyScanCodeV2("MOUSE_BTN_3", "", KeyScanCodeCategory.MouseDigital, "Middle mouse button", 11744, "", PCKeyCategory.MouseDigital)
		{
			ControllerButtonTags = new List<ControllerButtonTag> { ControllerButtonTag.Mouse }
		},
		new KeyScanCodeV2("MOUSE_BTN_4", "", KeyScanCodeCategory.MouseDigital, "X1 mouse button", 11745, "", PCKeyCategory.MouseDigital)
		{
			ControllerButtonTags = new List<ControllerButtonTag> { ControllerButtonTag.Mouse }
		},
		new KeyScanCodeV2("MOUSE_BTN_5", "", KeyScanCodeCategory.MouseDigital, "X2 mouse button", 11746, "", PCKeyCategory.MouseDigital)
		{
			ControllerButtonTags = new List<ControllerButtonTag> { ControllerButtonTag.Mouse }
		},
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("BTN_A", "BUTTON_1", KeyScanCodeCategory.Gamepad, "A", "", PCKeyCategory.Gamepad),
		new KeyScanCodeV2("BTN_B", "BUTTON_2", KeyScanCodeCategory.Gamepad, "B", "", PCKeyCategory.Gamepad),
		new KeyScanCodeV2("BTN_X", "BUTTON_3", KeyScanCodeCategory.Gamepad, "X", "", PCKeyCategory.Gamepad),
		new KeyScanCodeV2("BTN_Y", "BUTTON_4", KeyScanCodeCategory.Gamepad, "Y", "", PCKeyCategory.Gamepad),
		new KeyScanCodeV2("BTN_LEFT_SHOULDER", "BUTTON_5", KeyScanCodeCategory.Gamepad, "LB", 11816, "", PCKeyCategory.Gamepad),
		new KeyScanCodeV2("BTN_RIGHT_SHOULDER", "BUTTON_6", KeyScanCodeCategory.Gamepad, "RB", 11818, "", PCKeyCategory.Gamepad),
		new KeyScanCodeV2("BTN_BACK", "BUTTON_7", KeyScanCodeCategory.Gamepad, "Back", 11675, "", PCKeyCategory.Gamepad),
		new KeyScanCodeV2("BTN_START", "BUTTON_8", KeyScanCodeCategory.Gamepad, "Start", 11681, "", PCKeyCategory.Gamepad),
		new KeyScanCodeV2("BTN_LEFT_THUMB", "BUTTON_9", KeyScanCodeCategory.Gamepad, "Click", 11683, "", PCKeyCategory.Gamepad),
		new KeyScanCodeV2("BTN_RIGHT_THUMB", "BUTTON_10", KeyScanCodeCategory.Gamepad, "Click", 11683, "", PCKeyCategory.Gamepad),
		new KeyScanCodeV2("BTN_XBOX", "BUTTON_11", KeyScanCodeCategory.Gamepad, "Home", 11684, "", PCKeyCategory.Gamepad),
		new KeyScanCodeV2("BTN_CAPTURE", "BUTTON_12", KeyScanCodeCategory.Gamepad, "Capture", 11687, "", PCKeyCategory.Gamepad),
		new KeyScanCodeV2("", "", KeyScanCodeCategory.Empty, null, null, PCKeyCategory.Normal),
		new KeyScanCodeV2("BTN_DPAD_UP", "BTN_DPAD_UP", KeyScanCodeCategory.Gamepad, "Up", 11047, "", PCKeyCategory.Gamepad),
		new KeyScanCodeV2("BTN_DPAD_DOWN", "BTN_DPAD_DOWN", KeyScanCodeCategory.Gamepad, "Down", 11048, "", PCKeyCategory.Gamepad),
		new KeyScanCodeV2("BTN_DPAD_LEFT", "BTN_DPAD_LEFT", KeyScanCodeCategory.Gamepad, "Left", 11049, "", PCKeyCategory.Gamepad),
		new KeyScanCodeV2("BTN_DPAD_RIGHT", "BTN_DPAD_RIGHT", KeyScanCodeCategory.Gamepad, "Right", 11050, "", PCKeyCategory.Gamepad),
		new KeyScanCodeV2("BTN_LEFT_TRIGGER", "BTN_LEFT_TRIGGER", KeyScanCodeCategory.Gamepad, "LT", 11817, "", PCKeyCategory.Gamepad),
		new KeyScanCodeV2("BTN_RIGHT_TRIGGER", "BTN_RIGHT_TRIGGER", KeyScanCodeCategory.Gamepad, "RT", 11819, "", PCKeyCategory.Gamepad),
		new KeyScanCodeV2("BTN_LEFT_THUMBSTICK_UP", "BTN_LEFT_THUMBSTICK_UP", KeyScanCodeCategory.Gamepad, "Left Stick Up", 11723, "", PCKeyCategory.GamepadStick),
		new KeyScanCodeV2("BTN_LEFT_THUMBSTICK_DOWN", "BTN_LEFT_THUMBSTICK_DOWN", KeyScanCodeCategory.Gamepad, "Left Stick Down", 11724, "", PCKeyCategory.GamepadStick),
		new KeyScanCodeV2("BTN_LEFT_THUMBSTICK_LEFT", "BTN_LEFT_THUMBSTICK_LEFT", KeyScanCodeCategory.Gamepad, "Left Stick Left", 11725, "", PCKeyCategory.GamepadStick),
		new KeyScanCodeV2("BTN_LEFT_THUMBSTICK_RIGHT", "BTN_LEFT_THUMBSTICK_RIGHT", KeyScanCodeCategory.Gamepad, "Left Stick Right", 11726, "", PCKeyCategory.GamepadStick),
		new KeyScanCodeV2("BTN_RIGHT_THUMBSTICK_UP", "BTN_RIGHT_THUMBSTICK_UP", KeyScanCodeCategory.Gamepad, "Right Stick Up", 11727, "", PCKeyCategory.GamepadStick),
		new KeyScanCodeV2("BTN_RIGHT_THUMBSTICK_DOWN", "BTN_RIGHT_THUMBSTICK_DOWN", KeyScanCodeCategory.Gamepad, "Right Stick Down", 11728, "", PCKeyCategory.GamepadStick),
		new KeyScanCodeV2("BTN_RIGHT_THUMBSTICK_LEFT", "BTN_RIGHT_THUMBSTICK_LEFT", KeyScanCodeCategory.Gamepad, "Right Stick Left", 11729, "", PCKeyCategory.GamepadStick),
		new KeyScanCodeV2("BTN_RIGHT_THUMBSTICK_RIGHT", "BTN_RIGHT_THUMBSTICK_RIGHT", KeyScanCodeCategory.Gamepad, "Right Stick Right", 11730, "", PCKeyCategory.GamepadStick),
		new KeyScanCodeV2("BTN_TOUCHPAD_TAP_LEFT", "BTN_TOUCHPAD_TAP_LEFT", KeyScanCodeCategory.Gamepad, "Left tap", 11250, "", PCKeyCategory.GamepadTouchpad),
		new KeyScanCodeV2("BTN_TOUCHPAD_TAP_RIGHT", "BTN_TOUCHPAD_TAP_RIGHT", KeyScanCodeCategory.Gamepad, "Right tap", 11251, "", PCKeyCategory.GamepadTouchpad),
		new KeyScanCodeV2("BTN_TOUCHPAD_TAP_CENTER", "BTN_TOUCHPAD_TAP_CENTER", KeyScanCodeCategory.Gamepad, "Center tap", 11252, "", PCKeyCategory.GamepadTouchpad),
		new KeyScanCodeV2("BTN_TOUCHPAD_MULTI_TAP", "BTN_TOUCHPAD_MULTI_TAP", KeyScanCodeCategory.Gamepad, "Multi-tap", 11253, "", PCKeyCategory.Blacklist),
		new KeyScanCodeV2("BTN_TOUCHPAD_ZOOM_IN", "BTN_TOUCHPAD_ZOOM_IN", KeyScanCodeCategory.Gamepad, "Touchpad zoom in", 11254, "", PCKeyCategory.Blacklist),
		new KeyScanCodeV2("BTN_TOUCHPAD_ZOOM_OUT", "BTN_TOUCHPAD_ZOOM_OUT", KeyScanCodeCategory.Gamepad, "Touchpad zoom out", 11255, "", PCKeyCategory.Blacklist),
		new KeyScanCodeV2("BTN_TOUCHPAD_SWIPE_ONE_FINGER_UP", "BTN_TOUCHPAD_SWIPE_ONE_FINGER_UP", KeyScanCodeCategory.Gamepad, "Touchpad swipe one finger up", 11256, "", PCKeyCategory.GamepadTouchpad),
		new KeyScanCodeV2("BTN_TOUCHPAD_SWIPE_ONE_FINGER_DOWN", "BTN_TOUCHPAD_SWIPE_ONE_FINGER_DOWN", KeyScanCodeCategory.Gamepad, "Touchpad swipe one finger down", 11257, "", PCKeyCategory.GamepadTouchpad),
		new KeyScanCodeV2("BTN_TOUCHPAD_SWIPE_ONE_FINGER_LEFT", "BTN_TOUCHPAD_SWIPE_ONE_FINGER_LEFT", KeyScanCodeCategory.Gamepad, "Touchpad swipe one finger left", 11258, "", PCKeyCategory.GamepadTouchpad),
		new KeyScanCodeV2("BTN_TOUCHPAD_SWIPE_ONE_FINGER_RIGHT", "BTN_TOUCHPAD_SWIPE_ONE_FINGER_RIGHT", KeyScanCodeCategory.Gamepad, "Touchpad swipe one finger right", 11259, "", PCKeyCategory.GamepadTouchpad),
		new KeyScanCodeV2("BTN_TOUCHPAD_SWIPE_TWO_FINGERS_UP", "BTN_TOUCHPAD_SWIPE_TWO_FINGERS_UP", KeyScanCodeCategory.Gamepad, "Touchpad swipe two fingers up", 11260, "", PCKeyCategory.Blacklist),
		new KeyScanCodeV2("BTN_TOUCHPAD_SWIPE_TWO_FINGERS_DOWN", "BTN_TOUCHPAD_SWIPE_TWO_FINGERS_DOWN", KeyScanCodeCategory.Gamepad, "Touchpad swipe two fingers down", 11261, "", PCKeyCategory.Blacklist),
		new KeyScanCodeV2("BTN_TOUCHPAD_SWIPE_TWO_FINGERS_LEFT", "BTN_TOUCHPAD_SWIPE_TWO_FINGERS_LEFT", KeyScanCodeCategory.Gamepad, "Touchpad swipe two fingers left", 11262, "", PCKeyCategory.Blacklist),
		new KeyScanCodeV2("BTN_TOUCHPAD_SWIPE_TWO_FINGERS_RIGHT", "BTN_TOUCHPAD_SWIPE_TWO_FINGERS_RIGHT", KeyScanCodeCategory.Gamepad, "Touchpad swipe two fingers right", 11263, "", PCKeyCategory.Blacklist),
		new KeyScanCodeV2("BTN_TOUCH_LEFT", "BTN_VIRTUAL_TOUCHPAD_LEFT", KeyScanCodeCategory.Gamepad, "Touchpad left direction", 11914, "", PCKeyCategory.Blacklist),
		new KeyScanCodeV2("BTN_TOUCH_UP", "BTN_VIRTUAL_TOUCHPAD_UP", KeyScanCodeCategory.Gamepad, "Touchpad up direction", 11915, "", PCKeyCategory.Blacklist),
		new KeyScanCodeV2("BTN_TOUCH_RIGHT", "BTN_VIRTUAL_TOUCHPAD_RIGHT", KeyScanCodeCategory.Gamepad, "Touchpad right direction", 11916, "", PCKeyCategory.Blacklist),
		new KeyScanCodeV2("BTN_TOUCH_DOWN", "BTN_VIRTUAL_TOUCHPAD_DOWN", KeyScanCodeCategory.Gamepad, "Touchpad down direction", 11917, "", PCKeyCategory.Blacklist),
		new KeyScanCodeV2("MOUSE_FLICK_LEFT", "", KeyScanCodeCategory.MouseAnalog, "Flick Left", 12260, "", PCKeyCategory.MouseAnalog),
		new KeyScanCodeV2("MOUSE_FLICK_RIGHT", "", KeyScanCodeCategory.MouseAnalog, "Flick Right", 12261, "", PCKeyCategory.MouseAnalog),
		new KeyScanCodeV2("BTN_TOUCH_CLICK", "BTN_TRACKPAD_1_CLICK", KeyScanCodeCategory.Gamepad, "Touch click", 11741, "", PCKeyCategory.Gamepad),
		new KeyScanCodeV2("BTN_GYRO_TILT_UP", "BTN_GYRO_TILT_UP", KeyScanCodeCategory.VirtualGamepad, "Gyro Pitch Plus", 12784, "", PCKeyCategory.GamepadGyroTilt),
		new KeyScanCodeV2("BTN_GYRO_TILT_DOWN", "BTN_GYRO_TILT_DOWN", KeyScanCodeCategory.VirtualGamepad, "Gyro Pitch Minus", 12785, "", PCKeyCategory.GamepadGyroTilt),
		new KeyScanCodeV2("BTN_GYRO_TILT_RIGHT", "BTN_GYRO_TILT_RIGHT", KeyScanCodeCategory.VirtualGamepad, "Gyro Roll Plus", 12786, "", PCKeyCategory.GamepadGyroTilt),
		new KeyScanCodeV2("BTN_GYRO_TILT_LEFT", "BTN_GYRO_TILT_LEFT", KeyScanCodeCategory.VirtualGamepad, "Gyro Roll Minus", 12787, "", PCKeyCategory.GamepadGyroTilt),
		new KeyScanCodeV2("BTN_GYRO_TILT_LEAN_RIGHT", "BTN_GYRO_TILT_LEAN_RIGHT", KeyScanCodeCategory.VirtualGamepad, "Gyro Yaw Plus", 12788, "", PCKeyCategory.GamepadGyroTilt),
		new KeyScanCodeV2("BTN_GYRO_TILT_LEAN_LEFT", "BTN_GYRO_TILT_LEAN_LEFT", KeyScanCodeCategory.VirtualGamepad, "Gyro Yaw Minus", 12789, "", PCKeyCategory.GamepadGyroTilt)
	};
}
